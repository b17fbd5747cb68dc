/*
 * Checks that a MotionSetting written by WriteToText and read by ReadFromText returns the same
 * pack and motion objects through the shared LanroviaDataManager. It also checks that CloneSetting
 * copies a setting and Clear empties it. Each test registers its packs under fresh names and
 * removes them again in finally, because the manager is a single shared instance.
 */
using System;
using System.IO;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.DataManager;
using Xunit;
using DanceLeaf = Lanrovia.Common.DanceMotion.DanceMotion;

namespace Lanrovia.Common.Tests.Settings
{
    public class SettingsMotionSettingTests
    {
        // A pack with unique names registered in the shared data manager for one test.
        static MotionPack Pack(string name, params DanceLeaf[] motions)
        {
            // A Guid file name keeps this pack apart from any other pack in the shared manager.
            var pack = new MotionPack { FileName = Guid.NewGuid() + ".mpk" };
            pack.PackNames.Add(new ModelStringData(MchaLanguageID.English, name));
            pack.Motions.AddRange(motions);
            // Asserted so a refused registration stops the test here instead of at a later lookup.
            Assert.True(LanroviaDataManager.GetManager().AddMotionPack(pack));
            return pack;
        }

        [Fact]
        public void SettingWrittenAsTextReadsBackThroughTheDataManager()
        {
            string id = Guid.NewGuid().ToString("N");
            // The id prefix gives motion names that no other registered pack can have.
            DanceLeaf a = new DanceLeaf(id + "a", 4), b = new DanceLeaf(id + "b", 4), c = new DanceLeaf(id + "c", 4);
            MotionPack p1 = Pack(id + "p1", a, b), p2 = Pack(id + "p2", c);
            try
            {
                var setting = new MotionSetting { SettingName = "mine", IsHInv = true };
                setting.UseMotionPacks.Add(p1);
                setting.UseMotions.Add(b);
                setting.UseMotions.Add(c);
                var sw = new StringWriter();
                setting.WriteToText(sw);
                var read = new MotionSetting();
                read.UseMotions.Add(a);
                // The text read back is prefixed with a comment line and two lines naming "none".
                // Because the result must be exactly p1 and {b, c}, unresolved names add nothing,
                // and the motion a that was already in read is replaced.
                read.ReadFromText(new StringReader("# x\nUseMotionPack\tnone\nUseMotion\tnone\n" + sw));

                Assert.Equal(("mine", true), (read.SettingName, read.IsHInv));
                Assert.Same(p1, Assert.Single(read.UseMotionPacks));
                Assert.True(read.UseMotions.SetEquals(new[] { b, c }));
                // c is in UseMotions but its pack p2 is not in UseMotionPacks, so UseMotionList
                // holds only b.
                Assert.Equal(new IDanceMotionLeaf[] { b }, read.UseMotionList);
                read.UseMotionPacks.Add(p2);
                // Adding p2 brings c into the list, so UseMotionList is worked out from the
                // current packs each time.
                Assert.Equal(new IDanceMotionLeaf[] { b, c }, read.UseMotionList);
            }
            finally
            {
                // Removing both packs keeps the shared manager as it was for later tests.
                LanroviaDataManager.GetManager().RemoveMotionPack(p1);
                LanroviaDataManager.GetManager().RemoveMotionPack(p2);
            }
        }

        [Fact]
        public void CloneSettingCopiesEverythingAndClearEmpties()
        {
            var pack = new MotionPack();
            var motion = new DanceLeaf("m", 4);
            var setting = new MotionSetting { SettingName = "s", IsHInv = true };
            setting.UseMotionPacks.Add(pack);
            setting.UseMotions.Add(motion);

            var clone = setting.CloneSetting();
            setting.Clear();

            Assert.Equal(("s", true), (clone.SettingName, clone.IsHInv));
            Assert.Same(pack, Assert.Single(clone.UseMotionPacks));
            Assert.Same(motion, Assert.Single(clone.UseMotions));
            Assert.Empty(setting.UseMotionPacks);
            Assert.Empty(setting.UseMotions);
        }
    }
}
