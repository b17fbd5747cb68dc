/*
 * Checks playable objects: their text save and load, how a loaded song is found among songs
 * registered in the shared data manager, the hash string, and the camera-work timeline measured in
 * seconds and in beats. SaveAndLoad writes an object to a string and reads it into a new one, and
 * Cam builds a linear camera work starting at a given second. Songs registered for a test are
 * removed in finally blocks, since the manager persists across tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CTUtilCLR;
using Lanrovia.Common.CameraWork;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Model;
using Lanrovia.Common.Song;
using Xunit;

namespace Lanrovia.Common.Tests.Data
{
    [Collection("LanroviaDataManager")]
    public class DataPlayableObjectTests
    {
        readonly LanroviaDataManager manager = LanroviaDataManager.GetManager();

        static CameraWorkContainer Cam(double start, string name)
        {
            return new CameraWorkContainer(start, name, new LinearCameraWork(new CtCameraController()));
        }

        static LanroviaPlayableObject SaveAndLoad(LanroviaPlayableObject po)
        {
            var sw = new StringWriter();
            po.SaveToFile(sw);
            var loaded = new LanroviaPlayableObject();
            // LoadFromFile reports success as a bool, so a refused text fails here instead of
            // handing back an empty object.
            Assert.True(loaded.LoadFromFile(new StringReader(sw.ToString())));
            return loaded;
        }

        [Fact]
        public void SavedPlayableObjectLoadsBackWithItsSongDanceCameraWorksAndLips()
        {
            var si = new SongInformation { SongName = "saved" };
            si.SetFileHash(Guid.NewGuid().ToString("N"));
            // Registered before si so that a lookup by name alone could pick it; the loaded object
            // must still get si, matched by its hash.
            var other = new SongInformation { SongName = "saved" }; // same name, other hash
            manager.AddSongInformation(other);
            manager.AddSongInformation(si);
            var po = new LanroviaPlayableObject
            {
                SongInformation = si,
                AssignedDance = new DanceMotion.DanceMotion("assigned", 4),
                CandiateDance = new DanceMotion.DanceMotion("candidate", 4),
                DanceAndCamWorkFilePath = "/omm/dance.omm",
            };
            // The works are given out of start order; after loading they are expected sorted by
            // start time.
            po.SetCameraWorks(new List<CameraWorkContainer> { Cam(2.0, "late"), Cam(0.5, "early") });
            po.SongLips.Add(new CmLip { StartTime = 1.0, Duration = 0.5, Text = "あ" });
            try
            {
                var loaded = SaveAndLoad(po);

                Assert.Same(si, loaded.SongInformation);
                Assert.Equal(("assigned", "/omm/dance.omm"), (loaded.AssignedDanceText, loaded.DanceAndCamWorkFilePath));
                // Loaded camera works stay binary until ReadFromBinary rebuilds them with a camera
                // controller.
                Assert.True(loaded.IsHasCameraWorkBinary);
                loaded.ReadFromBinary(new CtCameraController());
                Assert.Equal(new[] { ("early", 0.5), ("late", 2.0) }, loaded.CameraWorks.Select(c => (c.Name, c.StartTime)));
                var lip = Assert.Single(loaded.SongLips);
                Assert.Equal((1.0, 0.5, "あ"), (lip.StartTime, lip.Duration, lip.Text));
            }
            finally
            {
                manager.RemoveSongInformation(si);
                manager.RemoveSongInformation(other);
            }
        }

        [Fact]
        public void SongWithoutHashIsMatchedByNameAndOtherFilesAreRefused()
        {
            // A unique name keeps the lookup by name from hitting songs that other tests
            // registered.
            var si = new SongInformation { SongName = "named " + Guid.NewGuid().ToString("N") };
            manager.AddSongInformation(si);
            try
            {
                Assert.Same(si, SaveAndLoad(new LanroviaPlayableObject { SongInformation = si }).SongInformation);
                // A playlist header and empty input both make LoadFromFile return false.
                Assert.False(new LanroviaPlayableObject().LoadFromFile(new StringReader("Lanrovia PlayList File Ver 1.0\n")));
                Assert.False(new LanroviaPlayableObject().LoadFromFile(new StringReader("")));
            }
            finally
            {
                manager.RemoveSongInformation(si);
            }
        }

        [Fact]
        public void HashStringFollowsDanceAndCameraWorks()
        {
            var po = new LanroviaPlayableObject { SongInformation = new SongInformation { SongName = "hash" } };
            // With no dance assigned, the hash string is empty.
            Assert.Equal("", po.GetHashString());
            po.AssignedDance = new DanceMotion.DanceMotion("d", 4);
            var plain = po.GetHashString();
            po.SetCameraWorks(new List<CameraWorkContainer> { Cam(0, "a") });
            var withCamera = po.GetHashString();
            Assert.NotEqual(plain, withCamera);
            // The hash is stable across calls, and it changes when a camera work's start time
            // changes.
            Assert.Equal(withCamera, po.GetHashString());
            po.CameraWorks[0].StartTime = 1;
            Assert.NotEqual(withCamera, po.GetHashString());
        }

        [Fact]
        public void CameraWorkTimelineFollowsAudioAndBeatTime()
        {
            var si = new SongInformation();
            // Four beats half a second apart: beat i falls at i times 0.5 s.
            si.Beats.AddRange(new[] { 0f, 0.5f, 1.0f, 1.5f }.Select((t, i) => new BeatInfo(i, t)));
            var po = new LanroviaPlayableObject { SongInformation = si };
            // There are no camera works yet, so no container is found.
            Assert.Null(po.GetCameraWorkContainer(1.0));
            po.SetCameraWorks(new List<CameraWorkContainer> { Cam(2.0, "c"), Cam(0.25, "a"), Cam(1.0, "b") });
            // Containers are sorted to a (0.25), b (1.0), c (2.0), and each time picks the last
            // one started; 0.0, before the first start, still gets a, and 9.0, past the end, keeps
            // c.
            Assert.Equal(new[] { "a", "a", "b", "b", "c", "c" }, new[] { 0.0, 0.5, 1.0, 1.9, 2.0, 9.0 }.Select(t => po.GetCameraWorkContainer(t).Name));
            si.Duration = 2.0;
            // The last container ends at the song's end: 2.0 s at 0.5 s per beat is beat 4.
            Assert.Equal(4, po.GetCameraWorkEndBeatTime(po.CameraWorks[2]));

            var omm = new CmOmmFile();
            omm.Beats.AddRange(new[] { 0f, 0.5f, 1.0f }.Select((t, i) => new BeatInfo(i, t)));
            omm.Settings.Duration = 1.25;
            omm.CameraWorks.Add(Cam(0.25, "first"));
            omm.CameraWorks.Add(new CameraWorkContainer(0.75, "param", new ParameterCameraWork(new CtCameraController())));
            omm.Lips.Add(new CmLip());
            // From here the camera works and lips come from omm, and the last end beat uses omm's
            // duration of 1.25 s.
            po.OmmFile = omm;

            // Start beats are seconds over the 0.5 s beat spacing: 0.25 gives 0.5 and 0.75 gives
            // 1.5.
            Assert.Equal(new[] { ("first", 0.5), ("param", 1.5) }, po.CameraWorks.Select(c => (c.Name, c.StartBeatTime)));
            // A parameter camera work taken from the file is expected to become
            // parameter-controllable.
            Assert.True(((ParameterCameraWork)po.CameraWorks[1].CameraWork).IsParamControllable);
            // A camera work ends where the next one starts (1.5); the last one ends at 1.25 s,
            // which is beat 2.5.
            Assert.Equal(1.5, po.GetCameraWorkEndBeatTime(po.CameraWorks[0]));
            Assert.Equal(2.5, po.GetCameraWorkEndBeatTime(po.CameraWorks[1]));
            Assert.Same(omm.Lips, po.Lips);
        }
    }
}
