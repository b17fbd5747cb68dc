/*
 * Exercises the shared WinForms controls by calling their protected input and paint handlers
 * directly. Covered are the scene selector's click-to-select, scrolling and thumbnail sizing, the
 * labelled slider's drag, track click and label drawing, and the check box's disabled colour. Also
 * covered are the tab-separated skin files and the tab container, tab owner and movie-setting base
 * classes as a caller would subclass them. Mouse input is synthesised, so no real pointer is
 * needed, although the selector test still shows a form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CTUtilCLR;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.UI;
using PririVel.UIControl2D;
using Torsavia.Movie;
using Torsavia.UI;
using Xunit;

namespace Lanrovia.Common.Tests.UI
{
    [Collection("UI")]
    public class UIControlTests
    {
        /// <summary>
        /// OnMouseClick is protected on Control, so reflection is used to deliver a left single
        /// click at the given client coordinates to a control this test does not subclass.
        /// </summary>
        static void ClickAt(Control control, int x, int y)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void SceneSelectorClickSelectsTheCellUnderThePointer()
        {
            // Five states with 64x36 thumbnails need more height than the 250-pixel selector
            // offers, so the scroll bar is expected to be enabled with a maximum of 360.
            var states = Enumerable.Range(0, 5).Select(i => new LanroviaSceneState { ThumnailImage = new Bitmap(64, 36) }).ToList();
            using (var form = new Form { ClientSize = new Size(420, 300) })
            {
                var selector = new LanroviaSceneSelector { Size = new Size(400, 250) };
                form.Controls.Add(selector);
                // Showing the form first gives the selector and its children handles before the
                // states are set.
                form.Show();
                selector.SetStateList(states);
                // The selector is expected to hold exactly one PictureBox that receives the clicks
                // and one VScrollBar; Single fails if either is missing or duplicated.
                var picture = selector.Controls.OfType<PictureBox>().Single();
                var bar = selector.Controls.OfType<VScrollBar>().Single();
                int changed = 0;
                selector.SelectedStateChanged += (s, e) => changed++;

                // Clicking the same point twice selects states[3] but raises SelectedStateChanged
                // only once, so reselecting the current state is not reported.
                ClickAt(picture, 200, 150);
                ClickAt(picture, 200, 150);
                Assert.Equal((true, 360, 1), (bar.Enabled, bar.Maximum, changed));
                Assert.Same(states[3], selector.SelectedState);
                // After scrolling the bar to 100, a click near the top-left lands on states[2] and
                // counts as the second change.
                bar.Value = 100;
                ClickAt(picture, 20, 30);
                Assert.Same(states[2], selector.SelectedState);
                // GetThumnailImageSize keeps the source aspect ratio: 640x360 gives 144x81 (16:9),
                // and portrait 300x400 gives 78x104 (3:4).
                Assert.Equal(new Size(144, 81), selector.GetThumnailImageSize(new Size(640, 360)));
                Assert.Equal(new Size(78, 104), selector.GetThumnailImageSize(new Size(300, 400)));

                // With only two states everything fits: the bar becomes disabled with value 0, and
                // neither a click at (20, 200) below the cells nor a wheel notch (delta -120)
                // changes anything. The selection stays states[2], although that state is no
                // longer in the list, and no event is raised.
                selector.SetStateList(states.Take(2).ToList());
                ClickAt(picture, 20, 200);
                typeof(Control).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(picture, new object[] { new MouseEventArgs(MouseButtons.None, 0, 20, 20, -120) });
                Assert.Equal((false, 0, 2), (bar.Enabled, bar.Value, changed));
                Assert.Same(states[2], selector.SelectedState);
            }
        }

        /// <summary>
        /// Subclass that exposes the protected mouse and paint handlers; every synthetic event is
        /// at y = 21, inside the 31-pixel height the tests use.
        /// </summary>
        class Slider : HSliderBarWithLabel
        {
            public void Press(int x) => OnMouseDown(At(x));
            public void Drag(int x) => OnMouseMove(At(x));
            public void Release(int x) => OnMouseUp(At(x));
            public void Tap(int x) => OnMouseClick(At(x));
            static MouseEventArgs At(int x) => new MouseEventArgs(MouseButtons.Left, 1, x, 21, 0);

            /// <summary>
            /// Paints the control onto a fresh white bitmap of its own size by calling OnPaint
            /// directly, so the output can be compared pixel by pixel.
            /// </summary>
            public Bitmap Draw()
            {
                var bmp = new Bitmap(Width, Height);
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    OnPaint(new PaintEventArgs(g, ClientRectangle));
                }
                return bmp;
            }
        }

        [Fact]
        public void SliderDragAndTrackClickSetValueWithinRange()
        {
            // The range starts at the default 0 to 100. The final tap at x = 115 after narrowing
            // it to 20..40 yields 30, the middle of that range.
            using (var slider = new Slider { Size = new Size(226, 31), Value = 25 })
            {
                var values = new List<float>();
                slider.ValueChanged += (s, e) => values.Add(slider.Value);
                // Eleven calls record only four values. The drag past the end at x = 1000 clamps
                // to 100 and the tap at x = 10 gives 0, while the move after Release and the range
                // change record nothing.
                slider.Press(63);
                slider.Drag(115);
                slider.Drag(1000);
                slider.Release(1000);
                slider.Drag(50);
                slider.Press(10);
                slider.Release(10);
                slider.Tap(10);
                slider.Minimum = 20;
                slider.Maximum = 40;
                slider.Tap(115);
                Assert.Equal(new[] { 50f, 100f, 0f, 30f }, values);
            }
        }

        [Theory]
        [InlineData(1, false, "Speed : 3.1")]
        [InlineData(7, false, "Speed : 3.14159")]
        [InlineData(1, true, "Speed : x3")]
        public void SliderLabelShowsTheFormattedValue(int places, bool transform, string expected)
        {
            // The value is shown with at most DecimalPlaces digits, so 1 place gives 3.1 and 7
            // places stop at 3.14159. A ValueTransform replaces the number text entirely, here
            // rounding to x3.
            using (var slider = new Slider { Size = new Size(226, 31), Label = "Speed", DecimalPlaces = places, Value = 3.14159f })
            {
                if (transform) slider.ValueTransform = v => "x" + Math.Round(v);
                Bitmap drawn = slider.Draw();
                // The reference draws the expected label in generic sans-serif 9, black and
                // antialiased at (3, 2), and the control must produce the same pixels.
                var wanted = new Bitmap(226, 31);
                using (var g = Graphics.FromImage(wanted))
                {
                    g.Clear(Color.White);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.DrawString(expected, new Font(FontFamily.GenericSansSerif, 9), Brushes.Black, new PointF(3, 2));
                }
                // Only the top 12 rows are compared, so nothing the control draws below them
                // affects the result.
                for (int y = 0; y < 12; y++)
                    for (int x = 0; x < 226; x++)
                        Assert.Equal(wanted.GetPixel(x, y), drawn.GetPixel(x, y));
            }
        }

        [Fact]
        public void DisabledCmCheckBoxDrawsItsTextInDisableColor()
        {
            // Wide W glyphs give many text pixels, and the white background with a red
            // DisableColor makes them easy to tell apart from other drawing.
            using (var box = new CmCheckBox { Text = "WWWWWW", Size = new Size(120, 20), BackColor = Color.White, DisableColor = Color.Red })
            {
                Func<int> redPixels = () =>
                {
                    var bmp = new Bitmap(120, 20);
                    box.DrawToBitmap(bmp, new Rectangle(0, 0, 120, 20));
                    int n = 0;
                    for (int y = 0; y < 20; y++)
                        for (int x = 0; x < 120; x++)
                        {
                            Color c = bmp.GetPixel(x, y);
                            // Counts only strongly red pixels; antialiased edges blended toward
                            // white fall outside these bounds.
                            if (c.R > 200 && c.G < 80 && c.B < 80) n++;
                        }
                    return n;
                };
                Assert.Equal(0, redPixels());
                box.Enabled = false;
                // No red pixels while enabled and more than 20 once disabled, so DisableColor is
                // used only in the disabled state.
                Assert.True(redPixels() > 20);
            }
        }

        [Fact]
        public void SkinsSetColoursAndImagesByFieldName()
        {
            // The skin files are written to a fresh temp folder: an img subfolder holding a 4x3
            // PNG, player.tsv with one field name and value per tab-separated line, and tab.tsv.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "img"));
            new Bitmap(4, 3).Save(Path.Combine(dir, "img", "play.png"), ImageFormat.Png);
            // These lines cover each colour form: r,g,b; a, r, g, b with spaces; #RRGGBB; and a
            // colour name in tab.tsv. They also hold an image path relative to the skin folder, an
            // unknown field and a line without a tab; the last two must be skipped without failing
            // the load.
            File.WriteAllLines(Path.Combine(dir, "player.tsv"), new[] {
                "PlayerTextColor\t10,20,30", "LeftPanelBackColor\t128, 1, 2, 3", "RightPanelTextColor\t#FF8000",
                "PlayButtonImage\timg/play.png", "NoSuchField\t1,2,3", "no tab here" });
            File.WriteAllLines(Path.Combine(dir, "tab.tsv"), new[] { "TabTextColor\tRed", "TabImage\timg/play.png" });

            // OmpPlayerSkin is given the folder and finds player.tsv in it, while TabOwnerSkin is
            // given the file itself.
            var player = new OmpPlayerSkin(dir);
            var tab = new TabOwnerSkin(Path.Combine(dir, "tab.tsv"));

            // LeftPanelBorderColor is never set, so it keeps its default Gray; likewise
            // TabSelectedTextColor below stays Wheat.
            Assert.Equal(new[] { Color.FromArgb(10, 20, 30), Color.FromArgb(128, 1, 2, 3), Color.FromArgb(255, 128, 0), Color.Gray },
                new[] { player.PlayerTextColor, player.LeftPanelBackColor, player.RightPanelTextColor, player.LeftPanelBorderColor });
            Assert.Equal(new Size(4, 3), player.GetImage("PlayButtonImage").Size);
            // GetImage gives null for an image field that was not set, for a field holding a
            // colour, and for a name that is not a field.
            Assert.Equal(new Bitmap[] { null, null, null }, new[] { "PauseButtonImage", "PlayerTextColor", "NoSuchField" }.Select(player.GetImage));
            Assert.Equal((Color.Red, Color.Wheat, new Size(4, 3)), (tab.TabTextColor, tab.TabSelectedTextColor, tab.TabImage.Size));
        }

        /// <summary>
        /// Minimal subclasses that check the abstract tab bases and interfaces can be implemented
        /// from outside and dispatch to the overrides.
        /// </summary>
        class Page : LanroviaTabContainer
        {
            public readonly Panel Panel = new Panel();
            public SizeF Activated;
            public override Control TabUserControl => Panel;
            public override void TabActivate(SizeF clientSize) => Activated = clientSize;
        }

        class CanvasPage : LanroviaTabContainerWithCommonCanvas
        {
            public CanvasPage(CtWmControl canvas) : base(canvas) { }
            public SizeF Activated;
            /// <summary>
            /// Adding the canvas size (1, 2) to the client size shows that the base constructor
            /// stored the canvas in wmControl.
            /// </summary>
            public override void TabActivate(SizeF clientSize) => Activated = clientSize + wmControl.Size;
        }

        class Owner : ILanroviaTabOwner { }

        class MovieSetting : TorsaviaMovieWriterSettingCtrl
        {
            public void Change() => OnSettingUpdated();
        }

        [Fact]
        public void TabPagesOwnerAndMovieSettingsWorkForTheCallersSubclasses()
        {
            var page = new Page();
            var canvasPage = new CanvasPage(new CtWmControl { Size = new Size(1, 2) });
            // Both calls go through the interface, so the results show that interface dispatch
            // reaches each override.
            foreach (ILanroviaTabContainer p in new ILanroviaTabContainer[] { page, canvasPage }) p.TabActivate(new SizeF(10, 20));
            Assert.Equal((new SizeF(10, 20), new SizeF(11, 22)), (page.Activated, canvasPage.Activated));
            Assert.Equal((Control)page.Panel, ((ILanroviaTabContainer)page).TabUserControl);
            // CanvasPage does not override TabUserControl, and the inherited value is null.
            Assert.Null(canvasPage.TabUserControl);

            var owner = new Owner();
            // SetTabOwnerManager stores the owner in static state, which is read back through
            // TabOwner.
            LanroviaTabOwnerManager.SetTabOwnerManager(owner);
            Assert.Same(owner, LanroviaTabOwnerManager.TabOwner);

            int updates = 0;
            var setting = new MovieSetting();
            setting.SettingUpdated += (s, e) => updates++;
            // OnSettingUpdated is protected, and calling it once raises SettingUpdated exactly
            // once.
            setting.Change();
            Assert.Equal(1, updates);
        }
    }
}
