/*
 * Drives the library's modal dialogs as a user would and checks their outcome: the language
 * changer, the character information dialog with its tabs and web links, the output warning dialog
 * and the asynchronous task dialog. ShowDialog blocks the test thread, so each test first builds a
 * UiDriver. Its timer steps run inside the dialog's message loop, inspect and click controls, and
 * hand any failure back through Check once ShowDialog returns. Text assertions rely on the English
 * resources, and each test restores Japanese afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.UI;
using Torsavia.UI;
using Xunit;
using R = Lanrovia.Common.UI.LanroviaUIResourceManager;

namespace Lanrovia.Common.Tests.UI
{
    /// <summary>
    /// Acts as the user while a modal dialog runs: one step per timer tick, each retried until it
    /// returns true. A failing step or a timeout closes every open form, and Check rethrows it.
    /// </summary>
    sealed class UiDriver
    {
        /// <summary>
        /// Set by a failing tick and read by Check after the modal loop ends; null means every step
        /// that ran passed.
        /// </summary>
        Exception error;

        public UiDriver(params Func<bool>[] steps)
        {
            // A Windows Forms timer ticks on the UI thread, so its steps run inside whatever modal
            // loop ShowDialog is pumping and can touch controls directly.
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            int step = 0;
            // A single 10-second deadline covers all steps together, not each step separately.
            DateTime end = DateTime.Now.AddSeconds(10);
            timer.Tick += (s, e) =>
            {
                try
                {
                    // Checked before the step runs, so a step that keeps returning false, such as
                    // one waiting for a form that never opens, ends in a TimeoutException naming
                    // the step index.
                    if (DateTime.Now > end) throw new TimeoutException("UI step " + step);
                    if (steps[step]()) step++;
                    // Once the last step passes, the timer stops and the dialog is left to close
                    // through whatever the steps clicked.
                    if (step == steps.Length) timer.Stop();
                }
                catch (Exception ex)
                {
                    error = ex;
                    timer.Stop();
                    // The list is copied first because closing forms changes OpenForms. The newest
                    // forms close first, so a message box closes before the dialog under it, and
                    // BeginInvoke defers each Close until this tick handler has returned.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToList()) f.BeginInvoke((Action)f.Close);
                }
            };
            timer.Start();
        }

        public void Check()
        {
            if (error != null) throw new Exception("UI step failed", error);
        }

        /// <summary>
        /// Returns the most recently opened form whose runtime type name matches, or null while
        /// none is open; matching by name needs no reference to the form's type.
        /// </summary>
        public static Form Open(string typeName) => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == typeName);

        /// <summary>
        /// Searches the whole control tree; Single throws if the name is missing or appears more
        /// than once.
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>Clicks later, from the message loop, so a dialog it opens does not block the timer.</summary>
        public static void Click(Button button) => button.BeginInvoke((Action)button.PerformClick);

        /// <summary>
        /// Returns false while no message box is open, so the step is retried on later ticks until
        /// one appears; the button is chosen by its text.
        /// </summary>
        public static bool AnswerMessageBox(string button)
        {
            Form box = Open("MessageBoxForm");
            if (box == null) return false;
            Click(box.Controls.OfType<Button>().Single(b => b.Text == button));
            return true;
        }
    }

    [Collection("UI")]
    public class UIDialogTests : IDisposable
    {
        /// <summary>
        /// Runs after every test and restores Japanese, because the current language is static and
        /// shared with the other UI tests.
        /// </summary>
        public void Dispose() => R.InitalizeTextResource(R.LanguageKey_Japanese);

        [Fact]
        public void ChangeLangOffersOtherLanguagesAndKeepsTheConfirmedChoice()
        {
            // With English current, the dialog opens on English, and its OK button is enabled only
            // while a different language is selected.
            R.InitalizeTextResource("English");
            using (var dlg = new FormChangeLang())
            {
                ComboBox list = null;
                Button ok = null;
                var okEnabled = new List<bool>();
                // The first step makes all its checks in one tick and queues the OK click. The
                // confirmation box that click raises is answered by the later steps.
                var drive = new UiDriver(
                    () =>
                    {
                        list = UiDriver.Find<ComboBox>(dlg, "cbLang");
                        ok = UiDriver.Find<Button>(dlg, "bOK");
                        Assert.Equal(new[] { "English", "Japanese" }, list.Items.Cast<string>().OrderBy(x => x));
                        Assert.Equal(("Change Language", "English"), (dlg.Text, list.SelectedItem));
                        // OK is recorded three times, with English, then Japanese, then English
                        // again selected, and is expected to read false, true, false.
                        okEnabled.Add(ok.Enabled);
                        list.SelectedItem = "Japanese";
                        okEnabled.Add(ok.Enabled);
                        list.SelectedItem = "English";
                        okEnabled.Add(ok.Enabled);
                        list.SelectedItem = "Japanese";
                        UiDriver.Click(ok);
                        return true;
                    },
                    () => UiDriver.AnswerMessageBox("No"),
                    () =>
                    {
                        // After No, the dialog is still visible and Language is still empty, so a
                        // choice only takes effect once confirmed; the second OK asks again.
                        Assert.Equal((true, ""), (dlg.Visible, dlg.Language));
                        UiDriver.Click(ok);
                        return true;
                    },
                    () => UiDriver.AnswerMessageBox("Yes"));
                // ShowDialog returns only when the dialog closes after the Yes answer; Check then
                // rethrows any step failure before the result is read.
                var result = dlg.ShowDialog();
                drive.Check();
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(new[] { false, true, false }, okEnabled);
                // After the dialog closes, Language holds the confirmed choice.
                Assert.Equal("Japanese", dlg.Language);
            }
        }

        [Fact]
        public void CharInfoDialogShowsTheHeaderAndOnlyTheTabsWithData()
        {
            // Fills every field the dialog shows, including permission and licence data, to
            // compare with a character that has almost none.
            var full = new CharacterInfo
            {
                Name = "Alice", Version = "1.2", Author = "Bob", Contact = "bob@example.com", Reference = "Ref",
                Copyrights = { "A", "B" }, Descriptions = { "one", "two" },
                VrmPermission = new VRMPermissionInfo { allowedUserName = "Everyone", violentUssageName = "Allow", sexualUssageName = "Disallow", commercialUssageName = "Allow" },
                VrmLicense = new VRMLicenseInfo { licenseName = "CC_BY" },
            };
            // Descriptions is null and there is no permission info, so only the licence tab should
            // remain for this character.
            var bare = new CharacterInfo { Name = "Carol", Contact = "c", Descriptions = null, VrmLicense = new VRMLicenseInfo { licenseName = "Other" } };
            using (var a = new FormCharInfoDialog(full))
            using (var b = new FormCharInfoDialog(bare))
            {
                a.Show();
                b.Show();
                var header = new[] { "lTitle", "lVersion", "lCopyright", "lAuthor", "lRef" };
                Assert.Equal(new[] { "Alice", "Version: 1.2", "(c) A, B", "Author: Bob (bob@example.com)", "Reference: Ref" }, header.Select(n => a.Controls[n].Text));
                // Missing fields leave their labels empty, except the author label, which still
                // shows the contact as " (c)" after an empty author.
                Assert.Equal(new[] { "Carol", "", "", " (c)", "" }, header.Select(n => b.Controls[n].Text));
                // The tab control keeps only the tabs that have data: description, permission and
                // licence for the full record, and the licence tab alone for the sparse one.
                Assert.Equal(new[] { "tabDesc", "tabPermission", "tabLicense" }, UiDriver.Find<TabControl>(a, "tabExtra").TabPages.Cast<TabPage>().Select(p => p.Name));
                Assert.Equal(new[] { "tabLicense" }, UiDriver.Find<TabControl>(b, "tabExtra").TabPages.Cast<TabPage>().Select(p => p.Name));
                // Each description line is followed by CR LF, including the last one.
                Assert.Equal("one\r\ntwo\r\n", UiDriver.Find<TextBox>(a, "tDesc").Text);
                var rows = UiDriver.Find<ListView>(a, "lvPermission").Items.Cast<ListViewItem>();
                // The second column of each permission row holds the value, in the order allowed
                // user, violent use, sexual use and commercial use.
                Assert.Equal(new[] { "Everyone", "Allow", "Disallow", "Allow" }, rows.Select(r => r.SubItems[1].Text));
                // A known licence name is expanded to a full title with the code in parentheses;
                // an unknown name, as in the second dialog, is shown as given.
                Assert.Equal("Creative Commons CC BY License(CC_BY)", UiDriver.Find<Label>(a, "lLicenseType").Text);
                Assert.Equal("Other", UiDriver.Find<Label>(b, "lLicenseType").Text);
            }
        }

        [Theory]
        [InlineData("https://example.com/licence", true)]
        [InlineData("http://example.com/licence", true)]
        [InlineData("file:///tmp/licence", false)]
        [InlineData("example.com/licence", false)]
        public void CharInfoLinksOpenOnlyAbsoluteWebAddresses(string url, bool opens)
        {
            // Mono looks an address up on PATH as a program before it tries a browser, so a script
            // at PATH/<address> records each address that was passed on.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string log = Path.Combine(dir, "opened.txt");
            // The licence link always points at this address. Its arrival in the log shows that
            // the clicks have been processed, whether or not the permission link opened.
            const string sentinel = "https://example.com/sentinel";
            foreach (string address in new[] { url, sentinel })
            {
                // The address becomes a relative path under dir, so its slashes turn into nested
                // folders ending in an executable script named after the last segment, for example
                // dir/https:/example.com/licence.
                string file = Path.Combine(dir, address);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Each script appends its own address as a line to the shared log.
                File.WriteAllText(file, "#!/bin/sh\necho '" + address + "' >> '" + log + "'\n");
                Process.Start(new ProcessStartInfo("chmod", "+x " + file) { UseShellExecute = false }).WaitForExit();
            }
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepending dir lets these scripts be found before anything else on PATH; the old
            // value is put back in finally.
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            var info = new CharacterInfo
            {
                VrmPermission = new VRMPermissionInfo { allowedUserName = "", violentUssageName = "", sexualUssageName = "", commercialUssageName = "", otherPermissionUrl = url },
                VrmLicense = new VRMLicenseInfo { licenseName = "", otherLicenseUrl = sentinel },
            };
            try
            {
                using (var dlg = new FormCharInfoDialog(info))
                {
                    dlg.Show();
                    var onLinkClicked = typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
                    foreach (var link in new[] { UiDriver.Find<LinkLabel>(dlg, "llOtherPermission"), UiDriver.Find<LinkLabel>(dlg, "llLicense") })
                    {
                        // OnLinkClicked is protected, so it is invoked by reflection with the
                        // label's first link, which raises LinkClicked as a real click would.
                        onLinkClicked.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                    }
                    // Waits up to 100 times 50 ms for the sentinel, then 100 ms more so that a
                    // permission launch still under way can reach the log.
                    for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains(sentinel)); i++) Thread.Sleep(50);
                    Thread.Sleep(100);
                    // Sorting by l != url puts the tested address first, since false orders before
                    // true, so the log must hold either both addresses or the sentinel alone.
                    Assert.Equal(opens ? new[] { url, sentinel } : new[] { sentinel }, File.ReadAllLines(log).OrderBy(l => l != url));
                }
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
        }

        /// <summary>
        /// Test content whose warning text is the language ID followed by its name, so the dialog's
        /// messages show which language it asked for.
        /// </summary>
        class Content : ILanroviaContentObject
        {
            public Content(string name, bool warns) { ContentName = name; IsHasOutputWarningMessage = warns; }
            public string ContentName { get; }
            public string ContentFileName => ContentName;
            public string ThumbnailFileName => "";
            public Bitmap ThumbnailBitmap { get; } = new Bitmap(8, 8);
            public bool IsRemovableContent => false;
            public bool IsHasOutputWarningMessage { get; }
            public string GetOutputWarningMessage(MchaLanguageID langId) => langId + ": " + ContentName;
        }

        [Fact]
        public void OutputWarningDialogShowsOneRowPerWarningContent()
        {
            R.InitalizeTextResource("English");
            var a = new Content("a", true);
            var c = new Content("c", true);
            Form dlg = null;
            // The step waits for the warning dialog and checks one label, thumbnail and message
            // per warning content, their order and their stacking. It then closes the dialog with
            // its only button.
            var drive = new UiDriver(() =>
            {
                dlg = UiDriver.Open("FormWarningDialog");
                if (dlg == null) return false;
                Assert.Equal("Notes on Using the Content", dlg.Text);
                // Only a and c appear, because the null entry and b, which has no warning, produce
                // no row.
                Assert.Equal(new[] { "a", "c" }, dlg.Controls.OfType<Label>().Select(l => l.Text));
                Assert.Equal(new[] { a.ThumbnailBitmap, c.ThumbnailBitmap }, dlg.Controls.OfType<PictureBox>().Select(p => p.BackgroundImage));
                var messages = dlg.Controls.OfType<TextBox>().ToList();
                Assert.Equal(new[] { "English: a", "English: c" }, messages.Select(t => t.Text));
                // The rows stack downward, and the button sits below the last message.
                Assert.True(dlg.Controls.OfType<Button>().Single().Top > messages[1].Bottom);
                Assert.True(messages[1].Top > messages[0].Bottom);
                UiDriver.Click(dlg.Controls.OfType<Button>().Single());
                return true;
            });
            // The owner is null, and the list includes a null entry and a content without a
            // warning, both of which must be skipped.
            var result = R.ShowOutputWarningDialog(null, new List<ILanroviaContentObject> { a, null, new Content("b", false), c });
            drive.Check();
            Assert.Equal(DialogResult.OK, result);

            // This step fails as soon as it runs, but ticks only run while a message loop is
            // pumped, as a shown dialog would do. With no warning, the call returns OK without
            // showing anything, so Check finds no error.
            drive = new UiDriver(() => throw new Exception("a dialog was shown for no warning"));
            result = R.ShowOutputWarningDialog(null, new List<ILanroviaContentObject> { new Content("b", false) });
            drive.Check();
            Assert.Equal(DialogResult.OK, result);
        }

        [Fact]
        public void AsyncTaskShowsProgressAndClosesWithOkWhenTheTaskEnds()
        {
            R.InitalizeTextResource("English");
            var seen = new ManualResetEventSlim();
            // The task reports progress through its form argument and then blocks until the driver
            // has seen the message, so the dialog cannot close before the label is checked. The
            // 5000 ms cap stops a failed check from hanging the task.
            using (var dlg = new FormAsyncTask(f => { f.ProgressMessage = "step 1"; seen.Wait(5000); }, null))
            {
                var drive = new UiDriver(() =>
                {
                    // Retried until the progress message set by the task shows in the label.
                    if (UiDriver.Find<Label>(dlg, "lProgressMessage").Text != "step 1") return false;
                    // With no title given, the dialog uses the Processing text, and the cancel
                    // button is hidden for a task created without the cancel flag.
                    Assert.Equal(("Processing", false), (dlg.Text, UiDriver.Find<Button>(dlg, "bCancel").Visible));
                    seen.Set();
                    return true;
                });
                var result = dlg.ShowDialog();
                drive.Check();
                // When the task returns normally, the dialog closes by itself with OK.
                Assert.Equal(DialogResult.OK, result);
                Assert.True(seen.IsSet);
            }
        }

        [Fact]
        public void AsyncTaskThatThrowsClosesWithAbort()
        {
            using (var dlg = new FormAsyncTask(f => { throw new InvalidOperationException("task failed"); }, null))
            {
                // An exception in the task closes the dialog with Abort, and ShowDialog returns
                // that result rather than throwing.
                Assert.Equal(DialogResult.Abort, dlg.ShowDialog());
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AsyncTaskCancelOrCloseAsksTheTaskToStop(bool byCancelButton)
        {
            var canceled = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            using (var dlg = new FormAsyncTask(f =>
            {
                // The task polls IsCanceled every 10 ms for up to about 5 seconds, signals once it
                // sees the request, and then keeps running until it is released.
                for (int i = 0; i < 500 && !f.IsCanceled; i++) Thread.Sleep(10);
                if (f.IsCanceled) canceled.Set();
                release.Wait(5000);
            }, "uiTitle", true))
            {
                var drive = new UiDriver(
                    () =>
                    {
                        var cancel = UiDriver.Find<Button>(dlg, "bCancel");
                        // A custom title is shown as given, and the cancel button is visible when
                        // the third argument is true.
                        Assert.Equal(("uiTitle", true), (dlg.Text, cancel.Visible));
                        // Either the cancel button or closing the window must set IsCanceled.
                        if (byCancelButton) UiDriver.Click(cancel);
                        else dlg.Close();
                        return true;
                    },
                    () =>
                    {
                        if (!canceled.IsSet) return false;
                        // The dialog is still visible after the cancel request while the task runs
                        // on, so cancelling only asks the task to stop and does not close the
                        // dialog.
                        Assert.True(dlg.Visible);
                        release.Set();
                        return true;
                    });
                var result = dlg.ShowDialog();
                drive.Check();
                // Once the task ends, the dialog closes with OK rather than Cancel, and IsCanceled
                // stays true.
                Assert.Equal(DialogResult.OK, result);
                Assert.True(dlg.IsCanceled);
            }
        }
    }
}
