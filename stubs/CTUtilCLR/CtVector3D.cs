/*
 * Stand-in for the 3D engine's managed wrapper CTUtilCLR: its 3D vector. A value type, so a copy
 * can be changed without touching the original; * between two vectors is the dot product and ^
 * the cross product.
 */
using System;

namespace CTUtilCLR
{
    public struct CtVector3D
    {
        public float X;
        public float Y;
        public float Z;

        public CtVector3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static CtVector3D Zero
        {
            get { return new CtVector3D(0f, 0f, 0f); }
        }

        /// <summary>0 is X, 1 is Y, 2 is Z.</summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new IndexOutOfRangeException("CtVector3D index must be 0, 1 or 2.");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: X = value; break;
                    case 1: Y = value; break;
                    case 2: Z = value; break;
                    default: throw new IndexOutOfRangeException("CtVector3D index must be 0, 1 or 2.");
                }
            }
        }

        public float Length
        {
            get { return (float)Math.Sqrt((double)X * X + (double)Y * Y + (double)Z * Z); }
        }

        /// <summary>Scales this vector to length 1; a zero vector stays zero.</summary>
        public void Normalize()
        {
            float length = Length;
            if (length > 0f)
            {
                X /= length;
                Y /= length;
                Z /= length;
            }
        }

        public static float GetDistance(CtVector3D a, CtVector3D b)
        {
            return (a - b).Length;
        }

        public static CtVector3D Lerp(CtVector3D a, CtVector3D b, float t)
        {
            return a + (b - a) * t;
        }

        public float[] ToArray()
        {
            return new float[] { X, Y, Z };
        }

        public static CtVector3D operator +(CtVector3D a, CtVector3D b)
        {
            return new CtVector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static CtVector3D operator -(CtVector3D a, CtVector3D b)
        {
            return new CtVector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static CtVector3D operator *(CtVector3D v, float s)
        {
            return new CtVector3D(v.X * s, v.Y * s, v.Z * s);
        }

        public static CtVector3D operator *(float s, CtVector3D v)
        {
            return new CtVector3D(v.X * s, v.Y * s, v.Z * s);
        }

        public static CtVector3D operator /(CtVector3D v, float s)
        {
            return new CtVector3D(v.X / s, v.Y / s, v.Z / s);
        }

        /// <summary>Dot product.</summary>
        public static float operator *(CtVector3D a, CtVector3D b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        /// <summary>Cross product.</summary>
        public static CtVector3D operator ^(CtVector3D a, CtVector3D b)
        {
            return new CtVector3D(
                a.Y * b.Z - a.Z * b.Y,
                a.Z * b.X - a.X * b.Z,
                a.X * b.Y - a.Y * b.X);
        }
    }
}
