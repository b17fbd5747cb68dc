/*
 * Checks dance motion analysis against a stub model: the trajectories, displacement, intensity and
 * facing directions it derives, how two analyses compare in angle, mirrored and reversed motions,
 * and the per-motion cache file. Track records each motion's hash as the motion is made, so
 * Dispose can delete its cache file, because analysing a motion leaves a file named by its hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Stubs;
using Xunit;
using static Lanrovia.Common.Tests.Motion.MotionKit;

namespace Lanrovia.Common.Tests.Motion
{
    /// <summary>
    /// The analysis caches to LocalApplicationData/Torsavia/MotionAnalyze/hash.dad as written; each
    /// motion here has a fresh name, and its cache file is deleted afterwards.
    /// </summary>
    [Collection("Motion")]
    public class MotionAnalysisTests : IDisposable
    {
        private readonly StubDanceModel model = new StubDanceModel();
        private readonly DanceMotionInformationFactory factory = new DanceMotionInformationFactory();
        /// <summary>
        /// Hashes of the motions made in this test, kept for Dispose.
        /// </summary>
        private readonly List<string> hashes = new List<string>();

        private T Track<T>(T motion) where T : IDanceMotion
        {
            hashes.Add(motion.MotionHash);
            return motion;
        }

        private static string CacheFile(string hash)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Torsavia", "MotionAnalyze", hash + ".dad");
        }

        public void Dispose()
        {
            // File.Delete does not throw for an absent file, so motions that were never analysed
            // need no check.
            hashes.ForEach(hash => File.Delete(CacheFile(hash)));
        }

        [Fact]
        public void AnalysisSamplesTheModelEveryFifthOfABeat()
        {
            var walk = Track(Leaf(2, Pose(0, 0), Pose(2, 0)));
            DanceMotionInformation info = factory.CreateDanceMotionInformation(model, walk);

            // Two beats sampled every fifth of a beat give 2 × 5 + 1 = 11 samples, both ends
            // included.
            Assert.Equal(11, info.PositionTrajectory.Count);
            Assert.Equal(11, info.LeftHandTrajectory.Count);
            Assert.Equal(2, info.Displacement.X, 3);
            Assert.Equal((2 * 2 + 2 + 2 + (2 + 2) * 1.3) / 2, info.Intensity, 3);
            Assert.True(info.IsRepeatable);
            Assert.Equal(new[] { 0f, 5f, 0f }, info.InitialPoseVectors[0].ToArray());
            Assert.Equal(new[] { 1f, -9f, 0f }, info.LastPoseVectors[1].ToArray());
            Assert.Equal(-1, info.InitialDirection.Z, 5);
            // The analysis leaves the model without a pose set.
            Assert.Null(model.Pose);
            // Creating the information through the factory writes the cache file.
            Assert.True(File.Exists(CacheFile(walk.MotionHash)));
        }

        [Fact]
        public void FacingDecidesAngleDiffsAndSameDirection()
        {
            DanceMotionInformation walk = new DanceMotionInformation(model, Track(Leaf(2, Pose(0, 0), Pose(2, 0))));
            DanceMotionInformation turn = new DanceMotionInformation(model, Track(Leaf(2, Pose(0, 0), Pose(0, 90))));

            // A motion that ends facing another way is not repeatable.
            Assert.False(turn.IsRepeatable);
            Assert.Equal(-1, turn.LastDirection.X, 3);
            Assert.Equal(-1, turn.LastRootDirection.X, 3);
            // The comparison is one-way: walk's end facing matches turn's start, but turn's end,
            // turned 90 degrees, is π/2 from walk's start.
            Assert.Equal(0, DanceMotionInformation.GetAngleDiff(walk, turn), 3);
            Assert.Equal(Math.PI / 2, DanceMotionInformation.GetAngleDiff(turn, walk), 3);
            Assert.Equal(63 * Math.PI / 180, DanceMotionInformation.GetRootAngleDiff(turn, walk), 3);
            Assert.True(DanceMotionInformation.IsSameDirection(walk, turn));
            Assert.False(DanceMotionInformation.IsSameDirection(turn, walk));
            // Changing the last limit from π/3 to π/2 turns the same pair from different to same
            // direction.
            Assert.False(DanceMotionInformation.IsSameDirection(turn, walk, Math.PI, Math.PI / 3));
            Assert.True(DanceMotionInformation.IsSameDirection(turn, walk, Math.PI, Math.PI / 2));
        }

        [Fact]
        public void MirroredLeafAndReverseHaveTheirOwnInformation()
        {
            var walk = Track(Leaf(2, Pose(0, 0), Pose(2, 0)));
            var turn = Track(Leaf(2, Pose(0, 0), Pose(0, 90)));
            walk.CreateDanceMotionInformation(model, factory);
            turn.CreateDanceMotionInformation(model, factory);

            // Set after analysis, the inversion makes GetDanceMotionInformation return mirrored
            // data, so the last direction flips from −1 to 1 on X.
            turn.IsHorizontialInversed = true;
            DanceMotionInformation mirrored = turn.GetDanceMotionInformation(model);
            Assert.Equal(1, mirrored.LastDirection.X, 3);
            Assert.Equal(7, mirrored.LeftHandTrajectory[10].Z, 2);
            // Mirroring turn's end direction to +X keeps it π/2 from walk's start.
            Assert.Equal(Math.PI / 2, DanceMotionInformation.GetAngleDiff(turn, walk, model), 3);
            Assert.False(DanceMotionInformation.IsSameDirection(turn, walk, 1, 2, model));
            var late = Track(Leaf(2, Pose(0, 0), Pose(0, 90)));
            // Inverted before analysis: the flag survives creation, and the information is already
            // mirrored.
            late.IsHorizontialInversed = true;
            late.CreateDanceMotionInformation(model, factory);
            Assert.True(late.IsHorizontialInversed);
            Assert.Equal(1, late.GetDanceMotionInformation(model).LastDirection.X, 3);
            // Removing the information for this model makes the getter return null.
            late.RemoveDanceMotionInformation(model);
            Assert.Null(late.GetDanceMotionInformation(model));

            // Reversing walk is expected to run its displacement backwards, to −2 on X, and to
            // stay repeatable.
            var back = Track(new DanceMotionReverse(walk));
            back.CreateDanceMotionInformation(model, factory);
            Assert.Equal(-2, back.GetDanceMotionInformation(model).Displacement.X, 3);
            Assert.True(back.IsRepeatable);
        }

        [Fact]
        public void CacheIsReadBackAndAStaleVersionIsRebuilt()
        {
            var turn = Track(Leaf(2, Pose(0, 0), Pose(0, 90)));
            DanceMotionInformation first = new DanceMotionInformation(model, turn);

            // A mirrored analysis placed in the cache is read back instead of being computed,
            // which shows as X = 1.
            using (var bw = new BinaryWriter(File.Create(CacheFile(turn.MotionHash))))
                first.CreateHorizontalInversion().WriteToBinary(bw);
            Assert.Equal(1, new DanceMotionInformation(model, turn).LastDirection.X, 3);

            using (var bw = new BinaryWriter(File.Create(CacheFile(turn.MotionHash))))
                bw.Write(1f);
            Assert.Equal(-1, new DanceMotionInformation(model, turn).LastDirection.X, 3);
            // The rebuilt result has the full 11 samples.
            Assert.Equal(11, new DanceMotionInformation(model, turn).HeadTrajectory.Count);
            using (var bw = new BinaryWriter(File.Create(CacheFile(turn.MotionHash))))
            {
                first.WriteToBinary(bw);
                bw.BaseStream.SetLength(100); // cut short inside the second sample
            }
            // A truncated cache is rebuilt as well, instead of returning part of the samples.
            Assert.Equal(11, new DanceMotionInformation(model, turn).HeadTrajectory.Count);
        }
    }
}
