/*
 * Round-trips CmOmmFile, which bundles a music path, beats, poses, camera works, lip timings and
 * settings. ComposeOmm builds one of each and the data manager tests reuse it. These tests write
 * the file, move it or its music, and read it back with a camera controller for its camera works.
 * They also cover finding the music when the recorded paths fail and refusing a file of a newer
 * version.
 */
using System;
using System.IO;
using CTUtilCLR;
using Lanrovia.Common.CameraWork;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Model;
using Lanrovia.Common.Song;
using Xunit;

namespace Lanrovia.Common.Tests.Data
{
    public class DataOmmFileTests
    {
        /// <summary>
        /// Beats are added with index 2 first so readers show whether order is kept; the music path
        /// need not point at an existing file.
        /// </summary>
        internal static CmOmmFile ComposeOmm(string musicFile)
        {
            var omm = new CmOmmFile { MusicFileAbsolutePath = musicFile };
            omm.Beats.Add(new BeatInfo(2, 1.0f) { BeatNumber = 1 });
            omm.Beats.Add(new BeatInfo(1, 0.5f) { BeatNumber = 0 });
            var bones = new[] { "OMP.Head", "OMP.Neck" };
            var states = new[] { new BoneState { Rotate = new CtQuaternion(0.1f, 0.2f, 0.3f, 0.9f) }, new BoneState { Rotate = new CtQuaternion(0, 0, 0, 1) } };
            omm.Poses.Add(new DancePose(bones, states, new string[0], new SkinState[0], new CtVector3D(1, 2, 3)) { FootState = DancePoseFootState.LeftOnGround });
            var cam = new CtCameraController();
            omm.CameraWorks.Add(new CameraWorkContainer(0.25, "pan", new LinearCameraWork(cam) { StartPos = new CtVector3D(1, 2, 3), EndPos = new CtVector3D(4, 5, 6), BeatCount = 8 }));
            omm.Lips.Add(new CmLip { StartTime = 0.5, Duration = 0.25, Text = "か" });
            omm.Settings.Duration = 1.5;
            omm.Settings.WriteApplication = "tests";
            omm.Settings.MusicFileHash = "abc123";
            return omm;
        }

        [Fact]
        public void WrittenOmmReadsBackEqualAfterItAndItsMusicAreMoved()
        {
            var root = DataTestSupport.NewTempDir();
            var music = DataTestSupport.CopyData("song.mp3", Path.Combine(root, "a", "music"));
            var written = Path.Combine(root, "a", "dance.omm");
            ComposeOmm(music).Write(written);
            Directory.Move(Path.Combine(root, "a"), Path.Combine(root, "b"));
            var moved = Path.Combine(root, "b", "dance.omm");

            // With true, OmmFileName becomes the path read from; the music, moved along with the
            // omm, is found at its new place under b.
            var omm = new CmOmmFile(moved, new CtCameraController(), true);

            Assert.Equal(Path.Combine(root, "b", "music", "song.mp3"), omm.MusicFileAbsolutePath);
            Assert.Equal(moved, omm.OmmFileName);
            // Beats come back in written order, unlike the song information built from them, which
            // sorts them.
            Assert.Equal(new[] { (1.0f, 2, 1), (0.5f, 1, 0) }, omm.Beats.ConvertAll(b => (b.Time, b.BeatIndex, b.BeatNumber)));
            var pose = Assert.Single(omm.Poses);
            Assert.Equal(new[] { "OMP.Head", "OMP.Neck" }, pose.BoneNames);
            Assert.Equal((0.1f, 0.2f, 0.3f, 0.9f), (pose["OMP.Head"].Rotate.X, pose["OMP.Head"].Rotate.Y, pose["OMP.Head"].Rotate.Z, pose["OMP.Head"].Rotate.W));
            Assert.Equal((1f, 2f, 3f, DancePoseFootState.LeftOnGround), (pose.BodyPosition.X, pose.BodyPosition.Y, pose.BodyPosition.Z, pose.FootState));
            var cw = Assert.Single(omm.CameraWorks);
            var linear = Assert.IsType<LinearCameraWork>(cw.CameraWork);
            Assert.Equal(("pan", 0.25, 8, 4f, 6f), (cw.Name, cw.StartTime, linear.BeatCount, linear.EndPos.X, linear.EndPos.Z));
            var lip = Assert.Single(omm.Lips);
            Assert.Equal((0.5, 0.25, "か"), (lip.StartTime, lip.Duration, lip.Text));
            Assert.Equal((1.5, "tests", "abc123"), (omm.Settings.Duration, omm.Settings.WriteApplication, omm.Settings.MusicFileHash));
            Directory.Delete(root, true);
        }

        [Fact]
        public void MusicIsLookedForBesideTheOmmWhenItsPathsFail()
        {
            var root = DataTestSupport.NewTempDir();
            var music = DataTestSupport.CopyData("song.mp3", Path.Combine(root, "a", "music"));
            var written = Path.Combine(root, "a", "dance.omm");
            ComposeOmm(music).Write(written);
            // Moving the music beside the omm breaks its recorded path, leaving the omm's own
            // folder to search.
            File.Move(music, Path.Combine(root, "a", "song.mp3"));

            // read where it was written: the music beside it
            Assert.Equal(Path.Combine(root, "a", "song.mp3"), new CmOmmFile(written, new CtCameraController()).MusicFileAbsolutePath);

            // read elsewhere, without replacing the recorded name
            Directory.Move(Path.Combine(root, "a"), Path.Combine(root, "b"));
            // With false, OmmFileName keeps the path recorded at writing, under a, while the music
            // is still found beside the file read.
            var omm = new CmOmmFile(Path.Combine(root, "b", "dance.omm"), new CtCameraController(), false);
            Assert.Equal(Path.Combine(root, "b", "song.mp3"), omm.MusicFileAbsolutePath);
            Assert.Equal(written, omm.OmmFileName);
            Directory.Delete(root, true);
        }

        [Fact]
        public void OmmOfNewerVersionIsRefusedWithAMessage()
        {
            var root = DataTestSupport.NewTempDir();
            var file = Path.Combine(root, "new.omm");
            ComposeOmm(Path.Combine(root, "song.mp3")).Write(file);
            var bytes = File.ReadAllBytes(file);
            // Writes a higher version number at offset 7.
            BitConverter.GetBytes(1.5f).CopyTo(bytes, 7); // after "omm" and the header length
            File.WriteAllBytes(file, bytes);

            CmOmmFile omm = null;
            // One message box is shown and closed, and the object is left empty: no music path,
            // beats or camera works.
            var boxes = DataTestSupport.CloseBoxesDuring(() => omm = new CmOmmFile(file, new CtCameraController()));

            Assert.Equal(1, boxes);
            Assert.Equal("", omm.MusicFileAbsolutePath);
            Assert.Empty(omm.Beats);
            Assert.Empty(omm.CameraWorks);
            Directory.Delete(root, true);
        }
    }
}
