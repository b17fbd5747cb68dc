/*
 * Holds one bone's rotation as a quaternion, optionally built from three Euler angles that are
 * also kept as properties. Interpolation and mirroring both work on the quaternion alone, and the
 * states they return leave the angle properties at their default values.
 */
using CTUtilCLR;
namespace Lanrovia.Common
{
    /// <summary>
    /// アニメーション時の各ボーンの状態を保持するためのクラス
    /// Quaternionに加えて代表でIKからのコントロールなどX,Y,Z情報も保持しておく
    /// </summary>
    public struct BoneState
    {
        static public readonly BoneState Zero;

        public Angle Xrotation
        {
            get;
            private set;
        }

        public Angle Yrotation
        {
            get;
            private set;
        }

        public Angle Zrotation
        {
            get;
            private set;
        }

        public CtQuaternion Rotate
        {
            get;
            set;
        }

        public BoneState(Angle x, Angle y, Angle z)
            : this()
        {
            Xrotation = x;
            Yrotation = y;
            Zrotation = z;
            
            var rx = x.Radian;
            var ry = y.Radian;
            var rz = z.Radian;

            // The Z, Y and X axis quaternions are multiplied in that order. Reordering them gives
            // a different orientation for the same three angles.
            var rotation
                = (new CtQuaternion(new CtVector3D(0f, 0f, 1f), rz))
                * (new CtQuaternion(new CtVector3D(0f, 1f, 0f), ry))
                * (new CtQuaternion(new CtVector3D(1f, 0f, 0f), rx));

            Rotate = rotation;
        }

        public BoneState(CtQuaternion rotate)
            : this()
        {
            Rotate = rotate;
        }

        static public BoneState Interpolate(BoneState item1, BoneState item2, double t)
        {
            // Only Rotate is set, so Xrotation, Yrotation and Zrotation of the result stay at
            // their defaults and do not describe the interpolated pose.
            BoneState result = new BoneState();

            CtQuaternion q0 = item1.Rotate;
            CtQuaternion q1 = item2.Rotate;

            /// 球状線形補完を行う
            result.Rotate = CtQuaternion.Slerp(q0, q1, (float)t);
            return result;
        }

        /// <summary>
        /// ボーンの水平反転した状態を作成して返す
        /// つまり左手をこのインスタンスで示して返せば右手になる
        /// </summary>
        /// <returns></returns>
        public BoneState GetHorizontalInversion()
        {
            // Negating Y and Z while keeping X and W mirrors the rotation across the plane normal
            // to X. For example, a turn of +30° about Y becomes −30°, while a turn about X is
            // unchanged. The result also carries no Euler angles.
            CtQuaternion inv = Rotate;
            inv.Y = -inv.Y;
            inv.Z = -inv.Z;
            return new BoneState(inv);
        }
    }
}
