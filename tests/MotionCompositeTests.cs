/*
 * Checks pose blending and the three composite motions (lerp, reverse and sequence) against
 * MotionKit leaves whose ROOT turns about Y. TurnY reads each turn back, so a blend of two turns
 * about the same axis shows up as a straight blend of their degrees. Assert.Same marks where a
 * composite hands back its source's own pose object.
 */
using CTUtilCLR;
using Lanrovia.Common.DanceMotion;
using Xunit;
using static Lanrovia.Common.Tests.Motion.MotionKit;

namespace Lanrovia.Common.Tests.Motion
{
    [Collection("Motion")]
    public class MotionCompositeTests
    {
        [Fact]
        public void PoseInterpolationBlendsBonesSkinsAndBody()
        {
            var full = new DancePose(new[] { BoneNames.ROOT, BoneNames.HEAD }, new[] { new BoneState(Q(0, 1, 0, 40)), new BoneState(Q(0, 1, 0, 80)) },
                new[] { "あ" }, new[] { new SkinState(1) }, new CtVector3D(0, 0, 0)) { FootState = DancePoseFootState.LeftOnGround };
            var rootOnly = new DancePose(new[] { BoneNames.ROOT }, new[] { new BoneState(Q(0, 1, 0, 0)) },
                new string[0], new SkinState[0], new CtVector3D(4, 2, 0));

            // The first pose lacks HEAD and skins, yet the result lists ROOT then HEAD. HEAD comes
            // out at 0.25 × 80 = 20, so a bone missing from one side blends from no turn. The body
            // goes 4 + 0.25 × (0 − 4) = 3 and 2 + 0.25 × (0 − 2) = 1.5, and mixed foot states give
            // Auto.
            DancePose mid = DancePose.Interpolate(rootOnly, full, 0.25);
            Assert.Equal(new[] { BoneNames.ROOT, BoneNames.HEAD }, mid.BoneNames);
            Assert.Equal(10, TurnY(mid), 3);
            Assert.Equal(20, TurnY(mid, BoneNames.HEAD), 3);
            Assert.Equal(new[] { 3f, 1.5f, 0f }, mid.BodyPosition.ToArray());
            Assert.Equal(DancePoseFootState.Auto, mid.FootState);
            // A skin missing from the second pose counts as weight 0: 1 + 0.25 × (0 − 1) = 0.75.
            Assert.Equal(0.75f, DancePose.Interpolate(full, rootOnly, 0.25).GetSkinState("あ").Weight, 5);
        }

        [Fact]
        public void LerpBlendsFromPreviousMotionsEndOverTheFirstBeat()
        {
            var prev = Leaf(2, Pose(0, 0), Pose(0, 80));
            var main = Leaf(2, Pose(0, 0), Pose(0, 40));
            var lerp = new DanceMotionLerp(prev, main);

            Assert.Equal(80, TurnY(lerp.GetPose(0)), 3);
            // At 0.5, main is at 10 (a quarter of 40), blended halfway from prev's end of 80,
            // giving 45. At 1.5 the first beat is over and only main counts, 30.
            Assert.Equal(45, TurnY(lerp.GetPose(0.5)), 3);
            Assert.Equal(30, TurnY(lerp.GetPose(1.5)), 3);
            Assert.Same(prev.LastPose, lerp.FirstPose);
            Assert.Same(main.LastPose, lerp.LastPose);
            Assert.Equal(2, lerp.BeatCount);
            Assert.Equal("Lerp(" + prev.Name + " -> " + main.Name + ")", lerp.Name);
        }

        [Fact]
        public void ReversePlaysTheSourceBackwards()
        {
            var src = Leaf(2, Pose(0, 0), Pose(0, 40));
            var rev = new DanceMotionReverse(src);

            // Time runs backward: 0.5 reads the source at beat 1.5, which is 30. Past the end it
            // clamps to the source's first pose.
            Assert.Equal(30, TurnY(rev.GetPose(0.5)), 3);
            Assert.Same(src.LastPose, rev.FirstPose);
            Assert.Same(src.FirstPose, rev.LastPose);
            Assert.Same(src.FirstPose, rev.GetPose(3));
            Assert.Equal("Rev:" + src.Name, rev.MotionHash);
        }

        [Fact]
        public void SequencePlaysMotionsOneAfterAnother()
        {
            var a = Leaf(2, Pose(0, 0), Pose(0, 40));
            var b = Leaf(1, Pose(0, 100), Pose(0, 120));
            var seq = new DanceMotionSequence(new IDanceMotion[] { a, b });

            Assert.Equal(3, seq.BeatCount);
            Assert.Equal(20, TurnY(seq.GetPose(1)), 3);
            // At beat 2 the second motion starts with no blend, so its first pose of 100 shows.
            Assert.Equal(100, TurnY(seq.GetPose(2)), 3);
            Assert.Equal(110, TurnY(seq.GetPose(2.5)), 3);
            Assert.Same(b.LastPose, seq.GetPose(3));
            Assert.Same(a.FirstPose, seq.FirstPose);
            Assert.Same(b.LastPose, seq.LastPose);
        }
    }
}
