/*
 * Exercises DanceMotionAutoLerpSequence. It covers blending from one motion into the next,
 * mirroring flagged entries, and the dance text the sequence writes and parses back through the
 * shared motion registry. It also covers swapping in embedded motions of equal length and playing
 * a frame array by time instead of by beats.
 */
using System;
using System.Linq;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.DataManager;
using Lanrovia.Maker;
using Xunit;
using static Lanrovia.Common.Tests.Motion.MotionKit;

namespace Lanrovia.Common.Tests.Motion
{
    [Collection("Motion")]
    public class MotionSequenceTests
    {
        [Fact]
        public void AutoLerpSequenceBlendsIntoTheNextMotionOverTheLastBeat()
        {
            var a = Leaf(2, Pose(0, 0), Pose(0, 40));
            var b = Leaf(2, Pose(0, 20), Pose(0, 60));
            // The true flag mirrors b, so b plays from −20 to −60. Over a's last beat the pose
            // blends from a toward mirrored b's start: at 1.5, a is at 30, and halfway toward −20
            // gives 5.
            var seq = new DanceMotionAutoLerpSequence(new IDanceMotion[] { a, b }, new[] { false, true });

            Assert.Equal(10, TurnY(seq.GetPose(0.5)), 3);
            DancePose blend = seq.GetPose(1.5);
            Assert.Equal(5, TurnY(blend), 3);
            Assert.Equal(DancePoseFootState.Auto, blend.FootState);
            // Beat 3 is mirrored b at its midpoint, −40. From beat 4 on the pose clamps at −60,
            // which is also where a following lerp starts.
            Assert.Equal(-40, TurnY(seq.GetPose(3)), 3);
            Assert.Equal(-60, TurnY(seq.GetPose(4)), 3);
            Assert.Equal(-60, TurnY(seq.GetPose(5)), 3);
            Assert.Equal(0, TurnY(seq.FirstPose), 3);
            Assert.Equal(-60, TurnY(seq.LastPose), 3);
            Assert.Equal(-60, TurnY(new DanceMotionLerp(seq, a).GetPose(0)), 3);
            Assert.True(seq.RequireBeatTime);
            // The same motion twice still plays the first entry unmirrored and the last one
            // mirrored.
            var twice = new DanceMotionAutoLerpSequence(new IDanceMotion[] { b, b }, new[] { false, true });
            Assert.Equal(20, TurnY(twice.FirstPose), 3);
            Assert.Equal(-60, TurnY(twice.LastPose), 3);
        }

        [Fact]
        public void DanceTextRestoresTheSequenceFromRegisteredMotions()
        {
            var a = Leaf(2, Pose(0, 0), Pose(0, 40));
            var b = Leaf(1, Pose(0, 20), Pose(0, 60));
            // The parser looks motions up in the shared data manager, so both leaves are
            // registered first.
            LanroviaDataManager.GetManager().AddMotion(a);
            LanroviaDataManager.GetManager().AddMotion(b);
            var seq = new DanceMotionAutoLerpSequence(new IDanceMotion[] { a, b, a }, new[] { false, true, false });

            // After the prefix and the count, each entry is written as beats, name and mirror
            // flag.
            Assert.Equal("DanceMotionAutoLerpSequence_F3:3:2:" + a.Name + ":False:1:" + b.Name + ":True:2:" + a.Name + ":False", seq.ToString());
            var restored = DanceMotionAutoLerpSequence.CreateMotionSequenceFromDanceText(seq.Name);
            Assert.Equal(seq.Name, restored.Name);
            Assert.Equal(new IDanceMotion[] { a, b, a }, restored.GetMotionList());

            // Two shorter forms also parse: the bare prefix with names only, and _F2 with beats
            // and name per entry. An unknown prefix gives null, and an unregistered name throws
            // with the MD5 string of that name as its message.
            Assert.Equal(new IDanceMotion[] { a, b }, DanceMotionAutoLerpSequence.CreateMotionSequenceFromDanceText("DanceMotionAutoLerpSequence:2:" + a.Name + ":" + b.Name).GetMotionList());
            Assert.Equal(new IDanceMotion[] { b, a }, DanceMotionAutoLerpSequence.CreateMotionSequenceFromDanceText("DanceMotionAutoLerpSequence_F2:2:1:" + b.Name + ":2:" + a.Name).GetMotionList());
            Assert.Null(DanceMotionAutoLerpSequence.CreateMotionSequenceFromDanceText("OtherSequence:1:2:" + a.Name));
            var e = Assert.Throws<Exception>(() => DanceMotionAutoLerpSequence.CreateMotionSequenceFromDanceText("DanceMotionAutoLerpSequence_F3:1:2:nowhere:False"));
            Assert.Equal(Api.GetMD5String("nowhere"), e.Message);
        }

        [Theory]
        [InlineData(DanceMotionMotionChangeStartPosition.Start, 1, "CBA")]
        [InlineData(DanceMotionMotionChangeStartPosition.Start, -1, "CBC")]
        [InlineData(DanceMotionMotionChangeStartPosition.Middle, 1, "ABC")]
        public void EmbeddedMotionsReplaceMotionsOfTheSameBeatCount(DanceMotionMotionChangeStartPosition pos, int changeTimes, string expected)
        {
            var a = Leaf(2, Pose(0, 0));
            var b = Leaf(1, Pose(0, 0));
            var c = Leaf(2, Pose(0, 0));
            var baseSeq = new DanceMotionAutoLerpSequence(new IDanceMotion[] { a, b, a }, new[] { false, true, false });

            var seq = DanceMotionAutoLerpSequence.CreateMotionSequenceWithEmmbededMotions(baseSeq, new[] { c }.ToList(), 1, changeTimes, pos);
            // Only the 2-beat entries can take c, so the 1-beat b is never replaced. Start with 1
            // replaces the first a, −1 replaces every match, and Middle with 1 replaces the later
            // a.
            Assert.Equal(expected, string.Concat(seq.GetMotionList().Select(m => m == a ? "A" : m == b ? "B" : "C")));
            // Name fields 4, 7 and 10 hold the flags, which stay as they were in the base
            // sequence.
            Assert.Equal("False:True:False", string.Join(":", seq.Name.Split(':').Where((s, i) => i > 1 && i % 3 == 1)));
            // A plain leaf passed in place of a sequence gives null.
            Assert.Null(DanceMotionAutoLerpSequence.CreateMotionSequenceWithEmmbededMotions(a, new[] { c }.ToList(), 1, changeTimes, pos));
        }

        [Fact]
        public void PoseArrayFromOmmFilePlaysByAudioTime()
        {
            var omm = new CmOmmFile { DanceFrameRate = 10 };
            omm.Poses.AddRange(new[] { Pose(0, 0), Pose(0, 20), Pose(0, 40) });
            var seq = new DanceMotionAutoLerpSequence(omm);

            // Built from a frame array at 10 frames per second, the sequence is timed in seconds.
            // 0.05 is halfway from frame 0 to 1 (10 degrees), 0.15 is halfway from 1 to 2 (30),
            // 0.2 is the last frame itself, and negative time clamps to the first.
            Assert.False(seq.RequireBeatTime);
            Assert.Same(omm.Poses[0], seq.GetPose(-1));
            Assert.Equal(10, TurnY(seq.GetPose(0.05)), 3);
            Assert.Equal(30, TurnY(seq.GetPose(0.15)), 3);
            Assert.Same(omm.Poses[2], seq.GetPose(0.2));
            Assert.Same(omm.Poses[2], seq.LastPose);
        }
    }
}
