// A short example of the library in use: builds a dance and a camera work, writes them with beats
// and a song into an .omm file, imports it into a new playlist and prints what came back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CTUtilCLR;
using Lanrovia.Common;
using Lanrovia.Common.CameraWork;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Song;
using Lanrovia.Common.UI;
using Lanrovia.Maker;

namespace Lanrovia.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The mp3 path comes from the first argument, or else test.mp3 beside the executable.
            // It is made absolute because it is stored below as MusicFileAbsolutePath.
            string mp3 = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test.mp3"));
            string work = Path.Combine(Path.GetTempPath(), "lanrovia-example");
            Directory.CreateDirectory(work);

            // Text resources and the .mp3 decoder are set up before any of the data manager calls
            // below.
            LanroviaUIResourceManager.InitalizeTextResource(LanroviaUIResourceManager.LanguageKey_English);
            AudioDecoderManager.Manager.RegisterAudioDecoder(".mp3", new Mp3AudioDecoder());

            // Two short dances from poses, joined by an auto-lerp sequence.
            var wave = new DanceMotion("wave", 2, new[] { Pose(0, 0), Pose(0, 80), Pose(0, 0) }, null);
            // Each dance spreads three poses over two beats, so its middle pose falls on beat 1.
            // "turn" rotates the root through 0, 90 and 180 degrees.
            var turn = new DanceMotion("turn", 2, new[] { Pose(0, 0), Pose(90, 0), Pose(180, 0) }, null);
            var dance = new DanceMotionAutoLerpSequence(new IDanceMotion[] { wave, turn });

            // Beats every half second, the dance sampled at the .omm's frame rate, one camera work.
            var omm = new CmOmmFile { MusicFileAbsolutePath = mp3 };
            // The loop runs to BeatCount inclusive, so a dance of N beats gets N+1 beat marks and
            // the last one closes the final beat. Beat i sits at i * 0.5 seconds and its first
            // value cycles 1, 2, 3, 4.
            for (int i = 0; i <= dance.BeatCount; i++)
            {
                omm.Beats.Add(new BeatInfo(i % 4 + 1, i * 0.5f));
            }
            omm.Settings.Duration = dance.BeatCount * 0.5;
            // One pose is taken every 1 / DanceFrameRate seconds. ComputeBeatTime turns each time
            // into a beat position: with beats every 0.5 s, t = 0.75 lands past beat 1 by half the
            // 0.5 s span and gives 1.5.
            for (double t = 0; t <= omm.Settings.Duration; t += 1 / omm.DanceFrameRate)
            {
                omm.Poses.Add(dance.GetPose(TimeManager.ComputeBeatTime(t, omm.Beats)));
            }
            var camCtrl = new CtCameraController();
            var camWork = new ParameterCameraWork(camCtrl);
            // Both parameters are built on camCtrl, the same controller later passed to AddOmmFile
            // and to the reading CmOmmFile.
            camWork.AddParameter(new CameraWorkParameter(camCtrl, "Head", false, new CtVector3D(0, 15, -30)), 0);
            camWork.AddParameter(new CameraWorkParameter(camCtrl, "Head", false, new CtVector3D(20, 15, -20)), 30);
            omm.CameraWorks.Add(new CameraWorkContainer(0, "orbit", camWork));
            string ommFile = Path.Combine(work, "example.omm");
            omm.Write(ommFile);

            // Import into a new playlist and save it.
            var manager = LanroviaDataManager.GetManager();
            var playList = manager.CreateNewPlayList();
            playList.FileName = Path.Combine(work, "example.playlist");
            manager.AddPlayList(playList);
            manager.AddOmmFile(ommFile, playList, false, camCtrl);
            LanroviaDataManager.SavePlaylistInformation(work);

            // The playlist was created empty just above, so its first entry is read back as the
            // song just imported.
            var song = playList[0].SongInformation;
            // The file is read again with the same camera controller so that its camera works can
            // be rebuilt from it.
            var read = new CmOmmFile(ommFile, camCtrl);
            Console.WriteLine("Song: {0} ({1})", song.SongName, Path.GetFileName(song.MusicFileName));
            Console.WriteLine("Beats: {0}", song.Beats.Count);
            foreach (var cw in read.CameraWorks)
            {
                Console.WriteLine("Camera work: {0} at {1}s, {2}", cw.Name, cw.StartTime, cw.CameraWork.GetType().Name);
            }
            Console.WriteLine("Playlist: {0} saved to {1}", playList.ListName, playList.FileName);
            var played = new DanceMotionAutoLerpSequence(read);
            foreach (double beat in new[] { 0.0, 1.0, 2.5, 3.5 })
            {
                // beat * 0.5 is the time in seconds of that beat in the half-second grid written
                // above; for example, beat 2.5 gives 1.25.
                DancePose pose = played.GetPoseFromPoseArray(beat * 0.5);
                Console.WriteLine("Beat {0}: {1}", beat, string.Join(", ",
                    new[] { BoneNames.ROOT, BoneNames.L_UPPERARM }.Select(b => b + " " + Describe(pose[b].Rotate))));
            }
        }

        /// <summary>
        /// Builds a two-bone pose: the root turns about Y and the left upper arm about Z. Degrees
        /// are converted to radians, so 90 becomes π/2.
        /// </summary>
        private static DancePose Pose(double rootDegrees, double armDegrees)
        {
            return new DancePose(new[] { BoneNames.ROOT, BoneNames.L_UPPERARM }, new[] {
                new BoneState(new CtQuaternion(new CtVector3D(0, 1, 0), rootDegrees * Math.PI / 180)),
                new BoneState(new CtQuaternion(new CtVector3D(0, 0, 1), armDegrees * Math.PI / 180)) });
        }

        /// <summary>
        /// For a unit quaternion the rotation angle is 2·acos(|W|). Abs makes q and -q read the
        /// same, and Min keeps rounding above 1 out of Acos. For example, W ≈ 0.707 gives 90 deg.
        /// </summary>
        private static string Describe(CtQuaternion q)
        {
            return string.Format("{0:F0} deg", 2 * Math.Acos(Math.Min(1, Math.Abs(q.W))) * 180 / Math.PI);
        }
    }
}
