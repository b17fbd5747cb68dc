/*
 * Stand-in for the 3D engine's managed wrapper CTUtilCLR: its 4x4 matrix, reduced to the rotation
 * the library builds. Vectors are rows multiplied on the left (v * M), so a rotation matrix here is
 * the transpose of the column-vector one.
 */
using System;

namespace CTUtilCLR
{
    public sealed class CtMatrix4x4
    {
        // m[row, column]
        private readonly float[,] m = new float[4, 4];

        private CtMatrix4x4()
        {
            for (int i = 0; i < 4; i++)
            {
                m[i, i] = 1f;
            }
        }

        /// <summary>
        /// The right-handed rotation by radians about axis (normalised here). A zero axis or a
        /// zero angle gives the identity.
        /// </summary>
        public static CtMatrix4x4 Rotate(CtVector3D axis, double radians)
        {
            CtMatrix4x4 r = new CtMatrix4x4();
            float length = axis.Length;
            if (length <= 0f || radians == 0.0)
            {
                return r;
            }

            double x = axis.X / length;
            double y = axis.Y / length;
            double z = axis.Z / length;
            double c = Math.Cos(radians);
            double s = Math.Sin(radians);
            double t = 1.0 - c;

            // Row i is the image of the i-th unit vector (Rodrigues' formula).
            r.m[0, 0] = (float)(t * x * x + c);
            r.m[0, 1] = (float)(t * x * y + s * z);
            r.m[0, 2] = (float)(t * x * z - s * y);
            r.m[1, 0] = (float)(t * x * y - s * z);
            r.m[1, 1] = (float)(t * y * y + c);
            r.m[1, 2] = (float)(t * y * z + s * x);
            r.m[2, 0] = (float)(t * x * z + s * y);
            r.m[2, 1] = (float)(t * y * z - s * x);
            r.m[2, 2] = (float)(t * z * z + c);
            return r;
        }

        /// <summary>The direction v times m: the upper 3x3 part only, no translation.</summary>
        public static CtVector3D Mulv3xM4N(CtVector3D v, CtMatrix4x4 m)
        {
            float[,] a = m.m;
            return new CtVector3D(
                v.X * a[0, 0] + v.Y * a[1, 0] + v.Z * a[2, 0],
                v.X * a[0, 1] + v.Y * a[1, 1] + v.Z * a[2, 1],
                v.X * a[0, 2] + v.Y * a[1, 2] + v.Z * a[2, 2]);
        }
    }
}
