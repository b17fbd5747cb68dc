using System;
using CTUtilCLR;
using Lanrovia.Common.DanceMotion;
using Xunit;

namespace Lanrovia.Common.Tests.Motion
{
    /// <summary>Small poses and motions for the motion tests: ROOT and the left wrist turned about Y.</summary>
    internal static class MotionKit
    {
        public static CtQuaternion Q(float x, float y, float z, double degree)
        {
            return new CtQuaternion(new CtVector3D(x, y, z), Angle.DegToRad(degree));
        }

        public static DancePose Pose(float bodyX, double rootY, double leftWristY = 0)
        {
            return new DancePose(new[] { BoneNames.ROOT, BoneNames.L_WRIST, BoneNames.R_WRIST },
                new[] { new BoneState(Q(0, 1, 0, rootY)), new BoneState(Q(0, 1, 0, leftWristY)), new BoneState(Q(0, 0, 0, 0)) },
                new string[0], new SkinState[0], new CtVector3D(bodyX, 0, 0));
        }

        /// <summary>A leaf with a fresh name, so its hash meets no cache of an earlier run.</summary>
        public static Lanrovia.Common.DanceMotion.DanceMotion Leaf(int beats, params DancePose[] poses)
        {
            return new Lanrovia.Common.DanceMotion.DanceMotion("m" + Guid.NewGuid().ToString("N"), beats, poses, null);
        }

        /// <summary>The turn about Y of a bone, in degrees.</summary>
        public static double TurnY(DancePose pose, string bone = BoneNames.ROOT)
        {
            CtQuaternion q = pose[bone].Rotate;
            return Angle.RadToDeg(2 * Math.Atan2(q.Y, q.W));
        }

        public static void Near(CtQuaternion expected, CtQuaternion actual)
        {
            Assert.Equal(new[] { expected.X, expected.Y, expected.Z, expected.W }, new[] { actual.X, actual.Y, actual.Z, actual.W },
                (a, b) => Math.Abs(a - b) < 1e-4);
        }
    }
}
