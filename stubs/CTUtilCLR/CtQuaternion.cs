/*
 * Stand-in for the 3D engine's managed wrapper CTUtilCLR: its rotation quaternion, a value type
 * with the vector part in X, Y, Z and the scalar part in W. * is the Hamilton product, so q1 * q2
 * applies q2 first and then q1.
 */
using System;

namespace CTUtilCLR
{
    public struct CtQuaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public CtQuaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// The rotation by radians about axis (right-handed). The axis need not be of length 1; a
        /// zero axis gives the identity.
        /// </summary>
        public CtQuaternion(CtVector3D axis, double radians)
        {
            float length = axis.Length;
            if (length > 0f)
            {
                double s = Math.Sin(radians / 2.0) / length;
                X = (float)(axis.X * s);
                Y = (float)(axis.Y * s);
                Z = (float)(axis.Z * s);
                W = (float)Math.Cos(radians / 2.0);
            }
            else
            {
                X = 0f;
                Y = 0f;
                Z = 0f;
                W = 1f;
            }
        }

        public static CtQuaternion operator *(CtQuaternion a, CtQuaternion b)
        {
            return new CtQuaternion(
                a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
                a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
                a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
                a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        }

        /// <summary>
        /// Spherical interpolation from q0 (t = 0) to q1 (t = 1) along the shorter arc: q1 is
        /// negated first when the two lie more than 90 degrees apart in 4D.
        /// </summary>
        public static CtQuaternion Slerp(CtQuaternion q0, CtQuaternion q1, float t)
        {
            double dot = (double)q0.X * q1.X + (double)q0.Y * q1.Y + (double)q0.Z * q1.Z + (double)q0.W * q1.W;
            if (dot < 0.0)
            {
                dot = -dot;
                q1 = new CtQuaternion(-q1.X, -q1.Y, -q1.Z, -q1.W);
            }

            double k0;
            double k1;
            if (dot > 0.9995)
            {
                // Nearly the same rotation: a linear blend, normalised below, avoids dividing by
                // a sine close to zero.
                k0 = 1.0 - t;
                k1 = t;
            }
            else
            {
                double theta = Math.Acos(dot);
                double sinTheta = Math.Sin(theta);
                k0 = Math.Sin((1.0 - t) * theta) / sinTheta;
                k1 = Math.Sin(t * theta) / sinTheta;
            }

            double x = k0 * q0.X + k1 * q1.X;
            double y = k0 * q0.Y + k1 * q1.Y;
            double z = k0 * q0.Z + k1 * q1.Z;
            double w = k0 * q0.W + k1 * q1.W;
            if (dot > 0.9995)
            {
                double length = Math.Sqrt(x * x + y * y + z * z + w * w);
                if (length > 0.0)
                {
                    x /= length;
                    y /= length;
                    z /= length;
                    w /= length;
                }
            }
            return new CtQuaternion((float)x, (float)y, (float)z, (float)w);
        }
    }
}
