/*
 * Exercises playlists and content folders against their text formats. The playlist test edits
 * order through the move and remove calls, saves to a string, rewrites the folder part of each
 * path and loads the text back, resolving entries through objects registered with the shared data
 * manager. The content-folder tests build or write a folder tree, load it back from a file, and
 * search it by content file and by name.
 */
using System;
using System.IO;
using System.Linq;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.Song;
using Xunit;

namespace Lanrovia.Common.Tests.Data
{
    /// <summary>
    /// Tests in this collection share the process-wide manager from GetManager, and xUnit runs one
    /// collection's tests one after another, so these registrations are not mixed with those of a
    /// parallel test.
    /// </summary>
    [Collection("LanroviaDataManager")]
    public class DataPlayListTests
    {
        [Fact]
        public void PlaylistIsEditedSavedAndLoadedBackByObjectFileNames()
        {
            var manager = LanroviaDataManager.GetManager();
            var dir = DataTestSupport.NewTempDir();
            // A fresh id in every file name keeps these objects from matching anything else
            // registered in the shared manager.
            var id = Guid.NewGuid().ToString("N");
            var a = new LanroviaPlayableObject { SongInformation = new SongInformation { SongName = "a" }, SavedFileName = Path.Combine(dir, id + "-a.lpo") };
            var b = new LanroviaPlayableObject { SongInformation = new SongInformation { SongName = "b" }, SavedFileName = Path.Combine(dir, id + "-b.lpo") };
            var c = new LanroviaPlayableObject { SongInformation = new SongInformation { SongName = "c" }, SavedFileName = Path.Combine(dir, id + "-c.lpo") };
            // Only a and b are registered; c stays unregistered, so the load below has one entry
            // it cannot resolve.
            manager.AddPlayableObject(a);
            manager.AddPlayableObject(b);
            try
            {
                var list = new LanroviaPlayList { ListName = "order" };
                list.AddPlayableObject(a);
                list.AddPlayableObject(b);
                list.AddPlayableObject(c);
                // Moves at an end are expected to do nothing: [a,b,c] stays as is for a up and c
                // down, c up gives [a,c,b], then a down gives [c,a,b].
                list.MovePlayableObjectUpward(a);
                list.MovePlayableObjectDownward(c);
                list.MovePlayableObjectUpward(c);
                list.MovePlayableObjectDownward(a);
                Assert.Equal(new[] { c, a, b }, list);
                // Removing c leaves [a,b], and moving a down swaps it to the end, giving [b,a].
                list.RemovePlayableObject(c);
                list.MovePlayableObjectDownward(a);
                Assert.Equal(new[] { b, a }, list);
                list.AddPlayableObject(c);
                var sw = new StringWriter();
                list.SaveToFile(sw);

                var loaded = new LanroviaPlayList();
                // Every saved path has its folder replaced by one that does not exist, yet b and a
                // still load, so entries are matched by file name and not by full path.
                Assert.True(loaded.LoadFromFile(new StringReader(sw.ToString().Replace(dir, "/moved/root"))));

                Assert.Equal("order", loaded.ListName);
                Assert.Equal(new[] { b, a }, loaded); // c is not a loaded object
                // Text that starts with the playable object header is refused by the playlist
                // loader, which returns false.
                Assert.False(new LanroviaPlayList().LoadFromFile(new StringReader("Lanrovia Playable Object File Ver 1.0\n")));
            }
            finally
            {
                // Both objects are unregistered even when an assert fails, since the manager
                // outlives this test.
                manager.RemovePlayableObject(a);
                manager.RemovePlayableObject(b);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FileReplaceRewritesPathsUnderTheMovedRootOnly()
        {
            var dir = DataTestSupport.NewTempDir();
            var file = Path.Combine(dir, "list.txt");
            // The Name line holds the old root too, and the last path shares the root only as a
            // text prefix.
            File.WriteAllLines(file, new[] { "Lanrovia PlayList File Ver 1.0", "Name\t/old/root", "Path\t/old/root/a.lpo", "Path\t/other/b.lpo", "Path\t/old/rootless/c.lpo" });

            LanroviaPlayList.FileReplace(file, "/old/root", "/new/place");

            // Only /old/root/a.lpo is rewritten: the Name line, the path under /other and the one
            // under /old/rootless stay unchanged, so a prefix that runs on into a longer folder
            // name does not count.
            Assert.Equal(new[] { "Lanrovia PlayList File Ver 1.0", "Name\t/old/root", "Path\t/new/place/a.lpo", "Path\t/other/b.lpo", "Path\t/old/rootless/c.lpo" }, File.ReadAllLines(file));
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// These tests use no data manager, only folder objects and their own temp files.
    /// </summary>
    public class DataContentFolderTests
    {
        [Fact]
        public void ContentFileWrittenLoadsBackWithItsRemovableFiles()
        {
            var dir = DataTestSupport.NewTempDir();
            var file = Path.Combine(dir, "content.txt");
            var root = new LanroviaContentFolder("root");
            root.AddContent(new ContentFileInfo("Alpha", "/c/alpha.omm", "/c/alpha.png", true));
            root.AddContent(new ContentFileInfo("Fixed", "/c/fixed.omm", "", false));
            // Same file reuses Alpha's content file name; the count check below expects it to be
            // turned away.
            root.AddContent(new ContentFileInfo("Same file", "/c/alpha.omm", "", true));
            var sub = new LanroviaContentFolder("sub");
            sub.AddContent(new ContentFileInfo("Beta", "/c/b.omm", "", true));
            root.AddContent(sub);

            root.WriteToFile(file);
            var loaded = LanroviaContentFolder.LoadContentFile(file, "default");

            // root holds Alpha, Fixed and sub (3) after the duplicate was rejected; the loaded
            // tree holds only Alpha and sub (2), so the non-removable Fixed entry is not carried
            // through the file.
            Assert.Equal((3, 2), (root.Count, loaded.Count));
            Assert.Equal("root", loaded.FolderName);
            var alpha = loaded.Get(0);
            Assert.Equal(("sub", "Beta"), (loaded.Get(1).ContentName, ((LanroviaContentFolder)loaded.Get(1)).Get(0).ContentName));
            Assert.Equal(("Alpha", "/c/alpha.omm", "/c/alpha.png", true), (alpha.ContentName, alpha.ContentFileName, alpha.ThumbnailFileName, alpha.IsRemovableContent));
            // A missing file yields an empty folder named by the second argument.
            var missing = LanroviaContentFolder.LoadContentFile(Path.Combine(dir, "missing.txt"), "default");
            Assert.Equal(("default", 0), (missing.FolderName, missing.Count));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void NestedContentIsFoundByFileOrNameAndNamesAreMadeUnique()
        {
            var dir = DataTestSupport.NewTempDir();
            var file = Path.Combine(dir, "content.txt");
            // The second FOLDER line opens sub inside root, so Beta lands in sub, which is root's
            // second child.
            File.WriteAllLines(file, new[] { "FOLDER\troot", "FILE\tAlpha\t/c/a.omm\t", "FOLDER\tsub", "FILE\tBeta\t/c/b.omm\t" });
            var root = LanroviaContentFolder.LoadContentFile(file, "default");
            var sub = (LanroviaContentFolder)root.Get(1);

            // Both searches descend into subfolders: Beta is found from root through sub.
            Assert.Same(sub.Get(0), root.FindObject("/c/b.omm"));
            Assert.Same(sub.Get(0), root.FindObjectByName("Beta"));
            Assert.Same(root.Get(0), root.FindObjectByName("Alpha"));
            Assert.Null(root.FindObject("/c/none.omm"));
            Assert.Null(root.FindObjectByName("None"));
            var names = new System.Collections.Generic.List<string>();
            // Only file names are collected, across both levels; the folder name sub is not
            // included.
            root.GetContainNameList(ref names);
            Assert.Equal(new[] { "Alpha", "Beta" }, names);
            // A free name comes back unchanged; a taken one gets a number appended, Beta2 first,
            // and Beta3 once Beta2 exists in sub.
            Assert.Equal(("Gamma", "Beta2"), (root.GetUniqueName("Gamma"), root.GetUniqueName("Beta")));
            sub.AddContent(new ContentFileInfo("Beta2", "/c/b2.omm", "", true));
            Assert.Equal("Beta3", root.GetUniqueName("Beta"));
            // Twenty draws check that GetRandom only returns direct children of root.
            Assert.All(Enumerable.Range(0, 20).Select(i => root.GetRandom()), o => Assert.Contains(o, root.Children));
            Directory.Delete(dir, true);
        }
    }
}
