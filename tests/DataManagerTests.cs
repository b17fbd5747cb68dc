/*
 * Tests the shared LanroviaDataManager singleton and the turning of omm files into songs. The
 * tests cover building a SongInformation and playable object from an omm, importing it into a
 * playlist, and loading songs on the background loader thread. They also cover the registries of
 * playlists, songs, motion packs, models and play history, and saving playlists to text files.
 * Every test works on the one manager, so tests that subscribe add their handlers before a try and
 * remove them in finally. They filter events by their own file or playlist and use unique names or
 * remove what they added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CTUtilCLR;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Song;
using Lanrovia.Stubs;
using Xunit;

namespace Lanrovia.Common.Tests.Data
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, keeping them from using the shared
    /// manager at the same time.
    /// </summary>
    [Collection("LanroviaDataManager")]
    public class DataManagerTests
    {
        readonly LanroviaDataManager manager = LanroviaDataManager.GetManager();

        /// <summary>
        /// A decoder whose decoding and information loading both throw IOException, to check that
        /// song creation survives a failing decoder.
        /// </summary>
        class ThrowingDecoder : IAudioDecoder
        {
            public string DecoderName { get { return "throws"; } }
            public byte[] Decode(string fileName, int channel, int smaplerate, int samplebits) { throw new IOException(); }
            public AudioFileInformation LoadInformation(string fileName) { throw new IOException(); }
            public void ReleaseResources() { }
        }

        /// <summary>
        /// Returns null for names ending in none, standing for a file that fails to load, and
        /// otherwise a song named after the file name.
        /// </summary>
        class TestLoader : ISongLoader
        {
            public SongInformation Load(string fileName)
            {
                return fileName.EndsWith("none") ? null : new SongInformation { SongName = Path.GetFileName(fileName) };
            }
        }

        /// <summary>
        /// Beats were added with time 1.0 first, yet the song lists (0.5, 0) before (1.0, 1), so
        /// they are sorted by time. FileHash carries Settings.MusicFileHash, and the object points
        /// at the omm file it was written to.
        /// </summary>
        [Fact]
        public void OmmBecomesASongWithTagsAndSortedBeatsAndAPlayableObject()
        {
            DataTestSupport.RegisterMp3Decoder();
            var dir = DataTestSupport.NewTempDir();
            var omm = DataOmmFileTests.ComposeOmm(DataTestSupport.CopyData("song.mp3", dir));
            omm.Write(Path.Combine(dir, "dance.omm"));

            var po = omm.CreateLanroviaPlayableObject();

            var si = po.SongInformation;
            Assert.Equal(("Test Song", "Lanrovia Tester", "Test Album", "abc123"), (si.SongName, si.Artist, si.Album, si.FileHash));
            Assert.Equal(new[] { (0.5f, 0), (1.0f, 1) }, si.Beats.Select(b => (b.Time, b.BeatNumber)));
            Assert.Equal(Path.Combine(dir, "dance.omm"), po.DanceAndCamWorkFilePath);
            Assert.True(po.IsOmmDataObject);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// With the decoder throwing, the song still gets the file name without extension as its
        /// name and keeps both beats. The decoder is removed afterwards because
        /// AudioDecoderManager.Manager is shared.
        /// </summary>
        [Fact]
        public void SongIsStillMadeWhenTheDecoderFails()
        {
            AudioDecoderManager.Manager.RegisterAudioDecoder(".omfail", new ThrowingDecoder());
            var omm = DataOmmFileTests.ComposeOmm("/nowhere/broken.omfail");

            var si = omm.CreateSongInformation();

            Assert.Equal("broken", si.SongName);
            Assert.Equal(2, si.Beats.Count);
            AudioDecoderManager.Manager.UnRegisterAudioDecoder(".omfail");
        }

        /// <summary>
        /// The list counts in the event names give the order: LoadFinishing runs before the object
        /// joins the list, LoadFinished after it, then LoadFinished2. Handlers compare file names
        /// so loads by other tests are not recorded.
        /// </summary>
        [Fact]
        public void AddOmmFileImportsIntoThePlaylistRaisingItsEventsInOrder()
        {
            DataTestSupport.RegisterMp3Decoder();
            var dir = DataTestSupport.NewTempDir();
            var file = Path.Combine(dir, "import.omm");
            DataOmmFileTests.ComposeOmm(DataTestSupport.CopyData("song.mp3", dir)).Write(file);
            var list = new LanroviaPlayList();
            var events = new List<string>();
            EventHandler<SongLoadedEventArgs> started = (s, e) => { if (e.Task.FileName == file) events.Add("LoadStarted"); };
            LanroviaPlayableObjectLoadFinishHandle finishing = o => { if (o.DanceAndCamWorkFilePath == file) events.Add("LoadFinishing" + list.ObjectCount); };
            LanroviaPlayableObjectLoadFinishHandle finished = o => { if (o.DanceAndCamWorkFilePath == file) events.Add("LoadFinished" + list.ObjectCount); };
            EventHandler<SongLoadedEventArgs> finished2 = (s, e) => { if (e.Task.FileName == file) events.Add("LoadFinished2"); };
            manager.LoadStarted += started; manager.LoadFinishing += finishing; manager.LoadFinished += finished; manager.LoadFinished2 += finished2;
            try
            {
                // The true argument becomes AutoListAndPlay on the created object.
                manager.AddOmmFile(file, list, true, new CtCameraController());
            }
            finally
            {
                manager.LoadStarted -= started; manager.LoadFinishing -= finishing; manager.LoadFinished -= finished; manager.LoadFinished2 -= finished2;
            }

            Assert.Equal(new[] { "LoadStarted", "LoadFinishing0", "LoadFinished1", "LoadFinished2" }, events);
            var po = Assert.Single(list);
            Assert.Equal(("Test Song", true), (po.SongInformation.SongName, po.AutoListAndPlay));
            Assert.Contains(po.SongInformation, manager.AddedSongInformationList);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Two tasks go to the loader thread, one that loads and one whose loader returns null.
        /// LoadFinished2 fires for both, the second with a null object, and only the first reaches
        /// the list. The events run Started, Finishing for one task and then the next. The Guid
        /// name keeps this song apart from others.
        /// </summary>
        [Fact]
        public void BackgroundLoaderLoadsTasksIntoThePlaylistUntilExited()
        {
            var list = new LanroviaPlayList();
            var name = "bg-" + Guid.NewGuid().ToString("N");
            var events = new List<string>();
            var done = new List<SongLoadedEventArgs>();
            int posted = 0;
            EventHandler<SongLoadedEventArgs> onPosted = (s, e) => { if (e.Task.PlayList == list) posted++; };
            EventHandler<SongLoadedEventArgs> started = (s, e) => { if (e.Task.PlayList == list) events.Add("Started"); };
            // Null is accepted because the failed task reaches LoadFinishing without an object.
            LanroviaPlayableObjectLoadFinishHandle finishing = o => { if (o == null || o.SongInformation.SongName == name) events.Add("Finishing"); };
            EventHandler<SongLoadedEventArgs> finished2 = (s, e) => { if (e.Task.PlayList == list) lock (done) { done.Add(e); Monitor.Pulse(done); } };
            manager.LoadTaskPosted += onPosted; manager.LoadStarted += started; manager.LoadFinishing += finishing; manager.LoadFinished2 += finished2;
            manager.InitializeLoader();
            try
            {
                // The lock is held before the tasks are added, so a pulse from the loader thread
                // cannot come before this thread waits. Monitor.Wait releases the lock while
                // waiting and returns false after 5 seconds, failing the test instead of hanging.
                lock (done)
                {
                    manager.AddLoadTask(new SongLoadTask("/music/" + name, new TestLoader(), list, true));
                    manager.AddLoadTask(new SongLoadTask("/music/none", new TestLoader(), list, false));
                    while (done.Count < 2) Assert.True(Monitor.Wait(done, 5000));
                }
            }
            finally
            {
                manager.ExitLoader();
                manager.LoadTaskPosted -= onPosted; manager.LoadStarted -= started; manager.LoadFinishing -= finishing; manager.LoadFinished2 -= finished2;
            }

            var po = Assert.Single(list);
            Assert.Same(po, done[0].PlayableObj);
            Assert.Equal((name, true), (po.SongInformation.SongName, po.AutoListAndPlay));
            Assert.Null(done[1].PlayableObj);
            Assert.Equal(2, posted);
            Assert.Equal(new[] { "Started", "Finishing", "Started", "Finishing" }, events);
            // The loader thread sits in a private field, so reflection reads it; Join returning
            // within 5 seconds shows ExitLoader ended it.
            var thread = (Thread)typeof(LanroviaDataManager).GetField("loadObjectThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            Assert.True(thread.Join(5000));
        }

        /// <summary>
        /// A taken playlist name gets a number from 2 on. Removing a playable object takes it from
        /// the registry and its playlist, drops its song and deletes its saved file; a second
        /// removal returns false. Motion packs are found by name in a language: a Chinese lookup
        /// matches the English name, but a Japanese one does not. Leaves go when their pack is
        /// removed.
        /// </summary>
        [Fact]
        public void RegistryKeepsPlaylistsSongsMotionPacksAndHistoryAndTellsOfChanges()
        {
            var id = Guid.NewGuid().ToString("N");
            int songChanged = 0, packChanged = 0;
            EventHandler onSong = (s, e) => songChanged++, onPack = (s, e) => packChanged++;
            var previous = manager.CurrentPlayList;
            manager.SongObjectChanged += onSong; manager.MotionPackChanged += onPack;
            try
            {
                var list = manager.CreateNewPlayList(id);
                manager.AddPlayList(list);
                var list2 = manager.CreateNewPlayList(id);
                manager.AddPlayList(list2);
                Assert.Equal((id, id + "2", id + "3"), (list.ListName, list2.ListName, manager.CreateNewPlayList(id).ListName));
                Assert.Same(list, manager.GetPlayList(id));
                Assert.Same(list2, manager.GetPlayList(manager.PlayListCount - 1));
                Assert.Null(manager.GetPlayList(id + "x"));
                manager.CurrentPlayList = list;
                Assert.Same(list, manager.CurrentPlayList);

                var dir = DataTestSupport.NewTempDir();
                var si = new SongInformation(id, Path.Combine(dir, id + ".mp3")) { SavedFileName = Path.Combine(dir, "si.txt") };
                var po = new LanroviaPlayableObject { SongInformation = si, SavedFileName = Path.Combine(dir, "po.txt") };
                File.WriteAllText(po.SavedFileName, "");
                manager.AddSongInformation(si);
                manager.AddPlayableObject(po);
                list.AddPlayableObject(po);
                Assert.True(manager.IsContainSameFileSongInformation(si.MusicFileName));
                Assert.Contains(po, manager.PlayableObjectList);
                Assert.True(manager.RemovePlayableObject(po));
                Assert.False(manager.RemovePlayableObject(po));
                Assert.Empty(list);
                Assert.DoesNotContain(si, manager.SongInformationList);
                Assert.False(File.Exists(po.SavedFileName));
                Assert.Equal(8, songChanged); // 2 lists, current, song, object, list entry; removal from the list and the registry
                Assert.True(manager.RemovePlayList(list));
                Assert.True(manager.RemovePlayList(list2));
                Directory.Delete(dir, true);

                var leaf = new DanceMotion.DanceMotion("leaf-" + id, 4);
                leaf.SetRepresentName(MchaLanguageID.Japanese, "表示" + id);
                var pack = new MotionPack { FileName = "pack-" + id + ".mpk" };
                pack.PackNames.Add(new ModelStringData((int)MchaLanguageID.English, "Pack " + id));
                pack.PackNames.Add(new ModelStringData((int)MchaLanguageID.Japanese, "パック" + id));
                pack.Motions.Add(leaf);
                Assert.True(manager.AddMotionPack(pack));
                // A pack with an existing FileName is refused.
                Assert.False(manager.AddMotionPack(new MotionPack { FileName = pack.FileName }));
                Assert.Same(pack, manager.GetMotionPack("Pack " + id, MchaLanguageID.Chinese));
                Assert.Same(pack, manager.GetMotionPack("パック" + id, MchaLanguageID.Japanese));
                Assert.Null(manager.GetMotionPack("Pack " + id, MchaLanguageID.Japanese));
                Assert.Same(leaf, manager.GetLeaf("leaf-" + id));
                Assert.Same(leaf, manager.GetLeafByRepName("表示" + id, MchaLanguageID.Japanese));
                // Under English, the leaf's own name serves as its represented name.
                Assert.Same(leaf, manager.GetLeafByRepName("leaf-" + id, MchaLanguageID.English));
                manager.RemoveMotionPack(pack);
                Assert.Null(manager.GetLeaf("leaf-" + id));
                // Two changes over the accepted add, the refused add and the removal.
                Assert.Equal(2, packChanged);

                var model = new StubDanceModel();
                manager.AddModel(model);
                Assert.Same(model, manager.GetModel(manager.ModelListCount - 1));
                manager.AddPlayHistory(new PlayHistory(id, 30, PlayHistoryCategory.Song));
                Assert.Contains(manager.PlayHistoryList, h => h.ContentsName == id && h.PlayDuration == 30);
                manager.ClearPlayHistory();
                Assert.Equal(0, manager.PlayHistoryCount);
            }
            finally
            {
                manager.SongObjectChanged -= onSong; manager.MotionPackChanged -= onPack;
                // CurrentPlayList is restored because the manager outlives this test.
                manager.CurrentPlayList = previous;
            }
        }

        /// <summary>
        /// SavePlaylistInformation is static and creates the folder it is given. The list file
        /// holds a header, the name and a Path line for the listed object's saved file. The object
        /// with an AssignedDance is written with an AssignedDance line. The other object, in no
        /// list and with no assigned dance, gets no file.
        /// </summary>
        [Fact]
        public void SavePlaylistInformationWritesPlaylistsAndChangedObjects()
        {
            var dir = DataTestSupport.NewTempDir();
            var list = new LanroviaPlayList { ListName = "saved", FileName = Path.Combine(dir, "list.txt") };
            var si = new SongInformation { SongName = "saved song" };
            var changed = new LanroviaPlayableObject { SongInformation = si, AssignedDance = new DanceMotion.DanceMotion("assigned", 4), SavedFileName = Path.Combine(dir, "changed.txt") };
            var unchanged = new LanroviaPlayableObject { SongInformation = si, SavedFileName = Path.Combine(dir, "unchanged.txt") };
            manager.AddPlayList(list);
            manager.AddPlayableObject(changed);
            manager.AddPlayableObject(unchanged);
            list.AddPlayableObject(changed);
            try
            {
                LanroviaDataManager.SavePlaylistInformation(Path.Combine(dir, "music"));

                Assert.True(Directory.Exists(Path.Combine(dir, "music")));
                Assert.Equal(new[] { "Lanrovia PlayList File Ver 1.0", "Name\tsaved", "Path\t" + changed.SavedFileName }, File.ReadAllLines(list.FileName));
                Assert.Contains("AssignedDance\tassigned", File.ReadAllLines(changed.SavedFileName));
                Assert.False(File.Exists(unchanged.SavedFileName));
            }
            finally
            {
                // Cleanup sits in finally so the shared manager keeps none of these objects or the
                // list.
                manager.RemovePlayableObject(changed);
                manager.RemovePlayableObject(unchanged);
                manager.RemovePlayList(list);
                Directory.Delete(dir, true);
            }
        }
    }
}
