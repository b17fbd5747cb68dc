/*
 * Stores an angle as a signed 64-bit count where one full turn spans the whole long range, so
 * integer overflow on addition and subtraction wraps angles modulo one turn. Radian and Degree
 * convert to and from doubles in the signed range. The interpolation helpers use this wrapping
 * arithmetic to choose which way round to go.
 */
using System;

namespace Lanrovia.Common
{
	// 1 full circle = 2^64 (2 ^ 63 for negative part, 2 ^ 63 for positive part)
	public struct Angle
	{
		public static readonly Angle Deg000 = new Angle(0);
		/// <summary>
		/// long.MinValue is half a turn, and negating it wraps back to itself, so -Deg180 ==
		/// Deg180.
		/// </summary>
		public static readonly Angle Deg180 = new Angle(long.MinValue);
		public static readonly Angle Deg090 = new Angle(0x4000000000000000);
		public static readonly Angle Deg045 = new Angle(0x2000000000000000);

		/// <summary>
		/// Holds the fraction of a turn times 2^64, covering [-180, 180) degrees.
		/// </summary>
		private long _data;

		public Angle(long data)
		{
			_data = data;
		}

		public long Data
		{
			get { return _data; }
			set { _data = value; }
		}

		public double Radian
		{
			get { return (2 * Math.PI) * (_data / Math.Pow(2, 64)); }
			set
			{
				value /= (2 * Math.PI);

				if (value >= 1)
					value -= Math.Floor(value);

				if (value < -1)
					value += Math.Floor(-value);

				if (value >= 0.5)
					value -= 1;

				if (value < -0.5)
					value += 1;

				// The two negations cancel, so this stores value times 2^64.
				_data = (long)(-2 * value * -Math.Pow(2, 63));
			}
		}

		public double Degree
		{
			get { return 360 * (_data / Math.Pow(2, 64)); }
			set
			{
				value /= 360;

				// Reduces the turn fraction into [-0.5, 0.5); for example, 270 degrees gives 0.75,
				// then -0.25, stored as -2^62.
				if (value >= 1)
					value -= Math.Floor(value);

				if (value < -1)
					value += Math.Floor(-value);

				if (value >= 0.5)
					value -= 1;

				if (value < -0.5)
					value += 1;

				_data = (long)(-2 * value * -Math.Pow(2, 63));
			}
		}

		public double UnsignedRadian
		{
			get
			{
				var r = Radian;
				// Shifts the negative half up by one turn, giving [0, 2π).
				return r >= 0 ? r : r + 2 * Math.PI;
			}
		}

		public double UnsignedDegree
		{
			get
			{
				var d = Degree;
				return d >= 0 ? d : d + 360;
			}
		}

		public override bool Equals(object obj)
		{
			return obj is Angle ? this == (Angle)obj : false;
		}

		public override int GetHashCode()
		{
			return _data.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0} deg", Degree);
		}

		public static Angle operator +(Angle a1, Angle a2)
		{
			return new Angle(a1._data + a2._data);
		}

		public static Angle operator -(Angle a1, Angle a2)
		{
			return new Angle(a1._data - a2._data);
		}

		public static Angle operator *(int coef, Angle a)
		{
			// The integer product wraps like the other operators, so the result stays modulo one
			// turn.
			return new Angle(coef * a._data);
		}

		public static Angle operator *(double coef, Angle a)
		{
			return new Angle((long)(coef * a._data));
		}

		public static Angle operator /(Angle a, double b)
		{
			return new Angle((long)(a._data / b));
		}

		public static Angle operator /(Angle a, int b)
		{
			return new Angle(a._data / b);
		}

		public static Angle operator -(Angle a)
		{
			return new Angle(-a._data);
		}

		public static bool operator ==(Angle a1, Angle a2)
		{
			return a1._data == a2._data;
		}

		public static bool operator !=(Angle a1, Angle a2)
		{
			return a1._data != a2._data;
		}

		public static Angle FromRadian(double rad)
		{
			return new Angle { Radian = rad };
		}

		public static Angle FromDegree(double deg)
		{
			return new Angle { Degree = deg };
		}

		public static double RadToDeg(double rad)
		{
			return 180 * rad / Math.PI;
		}

		public static double DegToRad(double deg)
		{
			return Math.PI * deg / 180;
		}

		public static Angle Interpolate(Angle from, Angle to, double t)
		{
			// to - from wraps to the shorter signed difference, so going from 350 to 10 degrees
			// passes through 0, and t = 0.5 gives 0.
			return from + t * (to - from);
		}

		public static Angle PositiveInterpolate(Angle from, Angle to, double t)
		{
			// Moves toward increasing angle by the unsigned difference: from 10 to 350 at t = 0.5
			// gives 180.
			return FromDegree(from.Degree + t * (to - from).UnsignedDegree);
		}

		public static Angle NegativeInterpolate(Angle from, Angle to, double t)
		{
			// Moves toward decreasing angle instead: from 10 to 350 at t = 0.5 gives 0.
			return FromDegree(from.Degree - t * (from - to).UnsignedDegree);
		}
	}
}
