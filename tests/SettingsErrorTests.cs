/*
 * Checks that the error manager writes a TorsaviaError_*.txt log and raises ErrorEvent, that its
 * two dialogs show the right form and return the user's choice, and that KeyMapData needs the
 * exact modifiers. WithLog points XDG_DESKTOP_DIR at a fresh folder for the duration of one call,
 * then reads the one log that call left there. OnForm watches for a form from a timer on the test
 * thread's message loop. This works because a modal dialog keeps pumping that loop, so the timer
 * can inspect and close the dialog while ShowErrorDialog or ShowErrorDialogEx is still blocked
 * inside the call.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Lanrovia.Common.Tests.Settings
{
    /// <summary>
    /// Environment variables and the error event are process-wide, and xUnit does not run tests of
    /// one named collection in parallel with each other, so these tests cannot overwrite each
    /// other's desktop folder.
    /// </summary>
    [Collection("Settings globals")]
    public class SettingsErrorTests
    {
        // Runs body with the desktop folder (where the error log goes) pointed at a temp folder and
        // returns the log's text.
        static string WithLog(Action body)
        {
            // The old value, which may be null, is kept so the finally block can put it back even
            // when body throws.
            string saved = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
            using (var dir = new SettingsTempDir())
            {
                try
                {
                    Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", dir.Path);
                    body();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", saved);
                }
                // Assert.Single fails the test when the call wrote no log or more than one.
                return File.ReadAllText(Assert.Single(Directory.GetFiles(dir.Path, "TorsaviaError_*.txt")));
            }
        }

        // Acts on the first open form that match accepts, from a timer of this thread's message loop.
        static Timer OnForm(Func<Form, bool> match, Action<Form> act)
        {
            // This is the Windows Forms timer, so Tick runs on this thread whenever its message
            // loop is pumped, which includes while a modal box is open.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(match);
                if (form != null)
                {
                    // Stopped before act, so a later tick cannot find the same form again while it
                    // is closing.
                    timer.Stop();
                    act(form);
                }
            };
            timer.Start();
            // Returned so the caller's using block disposes the timer after the call under test
            // returns.
            return timer;
        }

        [Fact]
        public void WriteErrorLogsTheMessageAndExceptionAndRaisesErrorEvent()
        {
            string got = null;
            Exception gotEx = null;
            // Records what ErrorEvent hands to subscribers, for the tuple comparison below.
            ErrorHandler handler = (m, e) => { got = m; gotEx = e; };
            var ex = new InvalidOperationException("boom");
            LanroviaErrorManager.ErrorEvent += handler;
            try
            {
                string log = WithLog(() => LanroviaErrorManager.WriteError("cannot load", ex));
                Assert.Contains("cannot load", log);
                Assert.Contains("boom", log);
                Assert.Equal(("cannot load", ex), (got, gotEx));
            }
            finally
            {
                // ErrorEvent is static, so the handler is removed even on failure, or later tests
                // would write into these locals.
                LanroviaErrorManager.ErrorEvent -= handler;
            }
        }

        [Fact]
        public void ShowErrorDialogLogsThenShowsTheMessageBox()
        {
            bool shown = false;
            string caption = LanroviaErrorManager.ApplicationName;
            // Mono draws the box's message itself, so only its caption can be seen here.
            using (OnForm(f => f.Text == caption, f => { shown = true; f.Close(); }))
            {
                string log = WithLog(() => LanroviaErrorManager.ShowErrorDialog("disk full", MessageBoxIcon.Warning));
                Assert.Contains("disk full", log);
            }
            // Checked after the using block, because the flag is set only if the timer really
            // found and closed the box.
            Assert.True(shown);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ShowErrorDialogExReturnsTheShowNextChoice(bool untick)
        {
            string label = null;
            using (OnForm(f => f is FormErrorMotion, f =>
            {
                // All control texts are joined so the message can be found without knowing which
                // control shows it.
                label = string.Join("|", f.Controls.Cast<Control>().Select(c => c.Text));
                if (untick) ((FormErrorMotion)f).IsNextShow = false;
                // Clicking the form's only button closes it and lets ShowErrorDialogEx return the
                // IsNextShow value.
                f.Controls.OfType<Button>().Single().PerformClick();
            }))
            {
                // Left ticked the call returns true; unticked it returns false.
                Assert.Equal(!untick, LanroviaErrorManager.ShowErrorDialogEx("motion broken"));
            }
            Assert.Contains("motion broken", label);
        }

        [Theory]
        [InlineData(true, false, false, Keys.A | Keys.Shift, true)]
        [InlineData(true, false, false, Keys.A, false)]
        [InlineData(true, false, false, Keys.A | Keys.Shift | Keys.Control, false)]
        [InlineData(true, false, false, Keys.B | Keys.Shift, false)]
        [InlineData(false, true, false, Keys.A | Keys.Alt, true)]
        [InlineData(false, false, true, Keys.A | Keys.Alt, false)]
        [InlineData(false, false, true, Keys.A | Keys.Control, true)]
        public void KeyMapMatchesKeyAndExactModifiers(bool shift, bool alt, bool ctrl, Keys pressed, bool expected)
        {
            // With a Shift-only map for A, A|Shift matches, A alone and A|Shift|Control fail, and
            // B|Shift fails on the key. With a Control-only map, A|Control matches but A|Alt does
            // not.
            Assert.Equal(expected, new KeyMapData(Keys.A, shift, alt, ctrl).IsCheck(new PreviewKeyDownEventArgs(pressed)));
        }
    }
}
