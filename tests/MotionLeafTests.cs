/*
 * Covers a single leaf motion: how its poses spread over its beats and clamp at both ends, how its
 * hash follows its content, and how representation names fall back. It also covers how mirroring
 * swaps sides and how a pack lock blanks poses for anyone but the pack's user.
 */
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DanceMotion;
using Xunit;
using static Lanrovia.Common.Tests.Motion.MotionKit;

namespace Lanrovia.Common.Tests.Motion
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel. This class needs that because it
    /// swaps the static MotionPack.UserInfoProvider.
    /// </summary>
    [Collection("Motion")]
    public class MotionLeafTests
    {
        [Fact]
        public void LeafPlaysItsPosesSpreadOverItsBeats()
        {
            DancePose p0 = Pose(0, 0), p1 = Pose(2, 90), p2 = Pose(2, 180);
            // Three poses over four beats sit at beats 0, 2 and 4. Beat 1 is halfway from p0 to
            // p1: 45 degrees and body X 1. Beat 3 is halfway to p2, 135. Times before 0 or from 4
            // on return the end pose objects themselves.
            var m = Leaf(4, p0, p1, p2);

            Assert.Same(p0, m.GetPose(-1));
            Assert.Same(p0, m.GetPose(0));
            Assert.Equal(45, TurnY(m.GetPose(1)), 3);
            Assert.Equal(1, m.GetPose(1).BodyPosition.X, 5);
            Assert.Equal(135, TurnY(m.GetPose(3)), 3);
            Assert.Same(p2, m.GetPose(4));
            Assert.Same(p2, m.GetPose(9));
        }

        [Fact]
        public void MotionHashFollowsNameBeatsAndPoses()
        {
            // Equal name, beats and poses give equal hashes. Changing any one of the three, even
            // one angle from 90 to 80, changes the hash.
            var a = new Lanrovia.Common.DanceMotion.DanceMotion("a", 2, new[] { Pose(0, 0), Pose(0, 90) }, null);
            Assert.Equal(a.MotionHash, new Lanrovia.Common.DanceMotion.DanceMotion("a", 2, new[] { Pose(0, 0), Pose(0, 90) }, null).MotionHash);
            Assert.NotEqual(a.MotionHash, new Lanrovia.Common.DanceMotion.DanceMotion("b", 2, new[] { Pose(0, 0), Pose(0, 90) }, null).MotionHash);
            Assert.NotEqual(a.MotionHash, new Lanrovia.Common.DanceMotion.DanceMotion("a", 3, new[] { Pose(0, 0), Pose(0, 90) }, null).MotionHash);
            Assert.NotEqual(a.MotionHash, new Lanrovia.Common.DanceMotion.DanceMotion("a", 2, new[] { Pose(0, 0), Pose(0, 80) }, null).MotionHash);
        }

        [Fact]
        public void RepresentNameFallsBackToEnglishThenName()
        {
            var m = Leaf(1, Pose(0, 0));
            // With no names set, the motion's Name is used. Once English is set it stands in for
            // any language without its own entry, and a second Japanese set replaces the first.
            Assert.Equal(m.Name, m.GetRepresentName(MchaLanguageID.Japanese));
            m.SetRepresentName(MchaLanguageID.English, "Step");
            Assert.Equal("Step", m.GetRepresentName(MchaLanguageID.Japanese));
            m.SetRepresentName(MchaLanguageID.Japanese, "ステップ");
            m.SetRepresentName(MchaLanguageID.Japanese, "すてっぷ");
            Assert.Equal("すてっぷ", m.GetRepresentName(MchaLanguageID.Japanese));
            Assert.Equal("Step", m.GetRepresentName(MchaLanguageID.Chinese));
        }

        [Fact]
        public void MirroredLeafSwapsLeftAndRightAndNegatesX()
        {
            DancePose p0 = Pose(1, 20, 30), p1 = Pose(3, 60, 30);
            p0.FootState = DancePoseFootState.LeftOnGround;
            var m = Leaf(2, p0, p1);

            m.IsHorizontialInversed = true;
            // Mirrored, ROOT's 20 becomes −20 and the right wrist takes the left wrist's 30 as
            // −30. The left wrist takes the right's zero turn, body X 1 becomes −1 and the foot
            // flag swaps sides. Beat 1 mirrors the halfway pose of 40 and X 2.
            DancePose first = m.GetPose(0), mid = m.GetPose(1);
            Assert.Equal(-20, TurnY(first), 3);
            Assert.Equal(-30, TurnY(first, BoneNames.R_WRIST), 3);
            Assert.Equal(0, TurnY(first, BoneNames.L_WRIST), 3);
            Assert.Equal(-1, first.BodyPosition.X);
            Assert.Equal(DancePoseFootState.RightOnGround, first.FootState);
            Assert.Equal(-40, TurnY(mid), 3);
            Assert.Equal(-2, mid.BodyPosition.X, 5);

            m.IsHorizontialInversed = false;
            // Switching mirroring off hands back the stored pose object again.
            Assert.Same(p0, m.GetPose(0));
        }

        [Fact]
        public void CryptLockedPackPlaysBlankPoseUnlessProviderIsThePacksUser()
        {
            var m = Leaf(2, Pose(0, 30), Pose(0, 60));
            m.ParentMotionPack = new MotionPack(new MotionPackUserInfo { UserName = "owner" });
            // The provider is static, so it is put back in finally; otherwise later tests would
            // see this test's user.
            IMotionPackUserInfoProvider saved = MotionPack.UserInfoProvider;
            try
            {
                foreach (string user in new[] { null, "someone else" })
                {
                    MotionPack.UserInfoProvider = user == null ? null : new MotionPackUserInfo { UserName = user };
                    // With no provider, and with a user name other than the pack's, the pose comes
                    // back marked CryptLocked with a W of 0 on ROOT instead of the 45-degree
                    // blend.
                    DancePose locked = m.GetPose(1);
                    Assert.Equal(DancePoseState.CryptLocked, locked.PoseState);
                    Assert.Equal(0, locked[BoneNames.ROOT].Rotate.W);
                }

                MotionPack.UserInfoProvider = new MotionPackUserInfo { UserName = "owner" };
                DancePose open = m.GetPose(1);
                Assert.Equal(DancePoseState.Normal, open.PoseState);
                Assert.Equal(45, TurnY(open), 3);
            }
            finally
            {
                MotionPack.UserInfoProvider = saved;
            }
        }
    }
}
