/*
 * Checks the static text and image resources of LanroviaUIResourceManager. The tests cover which
 * languages ship, switching between them, language IDs, merging extra text tables and recording
 * requested keys. They also cover translating controls, tool tips and menus in place, building
 * open-file filters, and loading and serialising images. Each test first sets the language it
 * needs, and the class resets Japanese on dispose because this state is shared with the other UI
 * test classes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.Song;
using Lanrovia.Common.UI;
using PririVel.UIControl2D;
using Xunit;
using R = Lanrovia.Common.UI.LanroviaUIResourceManager;

namespace Lanrovia.Common.Tests.UI
{
    /// <summary>The UI tests share the language state and the display, so they run one at a time.</summary>
    [CollectionDefinition("UI")]
    public class UICollection { }

    [Collection("UI")]
    public class UILocalisationTests : IDisposable
    {
        public void Dispose() => R.InitalizeTextResource(R.LanguageKey_Japanese);

        [Fact]
        public void ShippedLanguagesLoadAndSwitch()
        {
            R.InitalizeTextResource("English");
            var seen = new List<string>();
            // The handler reads a text when the event fires, so the list records which language
            // was already active at that moment.
            EventHandler changed = (s, e) => seen.Add(R.GetText("OMP_FormChangeLang_QEnd"));
            R.CurrentLanguageChanged += changed;
            try
            {
                // The Japanese UI keys are their own Japanese text, and English maps them to
                // translations.
                Assert.Equal(new[] { "English", "Japanese" }, R.EnumLanguageSettings().OrderBy(k => k));
                Assert.Equal("Supported Files", R.GetText("読み込み可能ファイル"));
                Assert.Equal("Do you want to quit the application now?", R.GetText("OMP_FormChangeLang_QEnd"));
                R.CurrentLanguage = "Japanese";
                // Setting the same language a second time raises no second event, so seen holds a
                // single Japanese string.
                R.CurrentLanguage = "Japanese";
                Assert.Equal(new[] { "アプリケーションを終了しますか？" }, seen);
                Assert.Equal("日本語", R.CurrentLanguageExpression);
                // In Japanese, a key comes back unchanged.
                Assert.Equal("読み込み可能ファイル", R.GetText("読み込み可能ファイル"));
            }
            finally { R.CurrentLanguageChanged -= changed; }
        }

        [Theory]
        [InlineData("Japanese", MchaLanguageID.Japanese, "ja")]
        [InlineData("English", MchaLanguageID.English, "en")]
        [InlineData("Chinese", MchaLanguageID.Chinese, "ja")]
        [InlineData("Germany", MchaLanguageID.Germany, "ja")]
        [InlineData("French", MchaLanguageID.English, "en")]
        public void LanguageIdPicksTheModelString(string language, MchaLanguageID id, string expected)
        {
            // French is not among the mapped names and ends up with the English ID.
            R.InitalizeTextResource(language);
            Assert.Equal(id, R.CurrentLanguageID);
            // With these entries, English and French pick "en" and the other languages pick "ja".
            // A list holding only an entry with empty text gives an empty string.
            var texts = new List<ModelStringData> { new ModelStringData(2, ""), new ModelStringData(0, "ja"), new ModelStringData(1, "en") };
            Assert.Equal(expected, R.GetText(texts));
            Assert.Equal("", R.GetText(new List<ModelStringData> { new ModelStringData(3, "") }));
        }

        [Fact]
        public void TextResourcesMergeUntilTheLanguageReloads()
        {
            R.InitalizeTextResource("English");
            // In the extra table, the --- line is skipped and {0} and {1} are filled from the
            // format arguments. A duplicate key keeps its last value, the line with three fields
            // is dropped, and nothing after the _/_ line is read.
            R.LoadUITextResources(new StringReader(
                "---\tcomment\nuiPair\t{1} of {0}\nuiDup\tfirst\nuiDup\tsecond\nuiTriple\ta\tb\n_/_\nuiAfter\tx\n"));
            // Loading adds to the shipped English texts rather than replacing them.
            Assert.Equal("Supported Files", R.GetText("読み込み可能ファイル"));
            Assert.Equal("2 of 1", R.GetText("uiPair", 1, 2));
            // Keys that were not loaded come back as themselves.
            Assert.Equal(new[] { "second", "uiTriple", "uiAfter", "---", "uiMissing" },
                new[] { "uiDup", "uiTriple", "uiAfter", "---", "uiMissing" }.Select(R.GetText));
            // Reinitialising the language discards the merged keys.
            R.InitalizeTextResource("English");
            Assert.Equal("uiDup", R.GetText("uiDup"));
        }

        [Fact]
        public void WriteCalledStringKeysListsTheNonAsciiKeysWithTheirText()
        {
            R.InitalizeTextResource("English");
            // Every key passed to GetText is recorded, whether or not it has a translation.
            R.GetText("新規リスト");
            R.GetText("未訳のキー");
            R.GetText("uiAsciiKey");
            var writer = new StringWriter();
            // Only non-ASCII keys are written, each as the key, a tab and its current text; an
            // untranslated key is paired with itself.
            R.WriteCalledStringKeys(writer);
            var lines = writer.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Contains("新規リスト\tNew List", lines);
            Assert.Contains("未訳のキー\t未訳のキー", lines);
            Assert.DoesNotContain(lines, l => l.StartsWith("uiAsciiKey"));
        }

        [Fact]
        public void ReplaceTextsTranslateControlsToolTipsAndMenus()
        {
            R.InitalizeTextResource("English");
            // The nested inner panel checks that translation walks into child controls, while the
            // TextBox holds user text and must keep it.
            var panel = new Panel { Text = "言語の変更" };
            var inner = new Panel();
            var label = new Label { Text = "キャンセル" };
            var box = new TextBox { Text = "キャンセル" };
            var slider = new HSliderBarWithLabel { Label = "処理中" };
            inner.Controls.Add(label);
            panel.Controls.AddRange(new Control[] { inner, box, slider });
            var tip = new ToolTip();
            tip.SetToolTip(label, "新規リスト");
            var sub = new ToolStripMenuItem("処理中");
            var item = new ToolStripMenuItem("キャンセル", null, sub);
            var strip = new ToolStrip(item) { Text = "新規リスト" };

            // Each call changes the given objects in place. The tool-tip call takes the panel to
            // find the controls whose tips it translates, and the menu call also reaches drop-down
            // items.
            R.ReplaceControlText(panel);
            R.ReplaceToolTipText(tip, panel);
            R.ReplacMenuText(strip);

            Assert.Equal(("Change Language", "Cancel", "キャンセル", "Processing"), (panel.Text, label.Text, box.Text, slider.Label));
            Assert.Equal("New List", tip.GetToolTip(label));
            Assert.Equal(("New List", "Cancel", "Processing"), (strip.Text, item.Text, sub.Text));
            panel.Dispose();
            strip.Dispose();
        }

        [Fact]
        public void OpenFileDialogFiltersAreInTheCurrentLanguage()
        {
            R.InitalizeTextResource("English");
            // The audio filter is built from the decoders registered when it is requested. The
            // decoder manager is global, so the made-up extension is removed again in finally.
            AudioDecoderManager.Manager.RegisterAudioDecoder(".UiTst", null);
            try
            {
                using (var audio = R.GetAudioFileOpenDialog())
                using (var model = R.GetModelFileOpenDialog())
                using (var stage = R.GetStageFileOpenDialog())
                {
                    Assert.StartsWith("Supported Files|", audio.Filter);
                    // The extension appears in lower case in the combined pattern, and in upper
                    // case without the dot as its own entry.
                    Assert.Contains("*.uitst;", audio.Filter);
                    Assert.Contains("|UITST|*.uitst|", audio.Filter);
                    Assert.StartsWith("Supported Files|*.pmd;*.pmx;*.mcha;*.dmcha;*.vrm|", model.Filter);
                    Assert.Contains("|MMD Model Files|*.pmd;*.pmx|", model.Filter);
                    Assert.StartsWith("Supported Files|*.mstg;*.dmstg|", stage.Filter);
                }
            }
            finally { AudioDecoderManager.Manager.UnRegisterAudioDecoder(".UiTst"); }
        }

        [Fact]
        public void ImageResourcesLoadFromTheImgFolderAndWriteToAStream()
        {
            // Reads the images from ImageResourceDirectory, where uitest.png is a 3x2 image.
            R.LoadImageResources();
            Assert.Equal(new Size(3, 2), R.GetImageResource("uitest.png").Size);
            // Adding under a name that is already loaded keeps the first image, and adding a file
            // that does not exist adds nothing, so only uitest.png and memory.png remain.
            R.AddImageResource("uitest.png", new Bitmap(5, 5));
            R.AddImageResource("uitest.png");
            R.AddImageResource("missing.png");
            R.AddImageResource("memory.png", new Bitmap(5, 4));
            Assert.Null(R.GetImageResource("missing.png"));
            Assert.Equal(new Size(3, 2), R.GetImageResource("uitest.png").Size);

            var stream = new MemoryStream();
            // Stream layout traced here: an Int32 count of 2, then every name, then for each image
            // an Int64 length followed by that many bytes.
            R.WriteToStream(new BinaryWriter(stream));
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            Assert.Equal((2, "uitest.png", "memory.png"), (reader.ReadInt32(), reader.ReadString(), reader.ReadString()));
            // A file-backed image is written as the file's original bytes, while an image added
            // from memory is written in a form Bitmap can decode again.
            byte[] file = File.ReadAllBytes(Path.Combine(R.ImageResourceDirectory, "uitest.png"));
            Assert.Equal(file, reader.ReadBytes((int)reader.ReadInt64()));
            Assert.Equal(new Size(5, 4), new Bitmap(new MemoryStream(reader.ReadBytes((int)reader.ReadInt64()))).Size);
            // Resources are static, so they are cleared for later tests.
            R.ClearResources();
        }
    }
}
