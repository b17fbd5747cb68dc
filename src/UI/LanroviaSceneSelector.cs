/*
 * Lays scene states out as a scrollable grid of fixed-size cells, each showing the state's
 * thumbnail scaled to fit, and lets the user pick one by clicking. All drawing happens in the
 * PictureBox Paint handler, and the scroll bar's Value is the pixel offset subtracted from every
 * cell's Y. UpdateScrollBarState must follow any change to the list, the cell size or the control
 * size. Selection always goes through SelectedState, which raises SelectedStateChanged and
 * repaints.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;

using CTUtilCLR;
using Lanrovia.Common.DataManager;


namespace Lanrovia.Common.UI
{
    /// <summary>
    /// シーン選択用コントロール。
    /// 
    /// シーンの差分をサムネイル付きで表示して、それを選択させるのに使用します。
    /// </summary>
    public partial class LanroviaSceneSelector : UserControl
    {


        #region メンバ変数

        /// <summary>
        /// After SetStateList this holds the caller's list itself, not a copy. Later edits by the
        /// caller appear on the next repaint but do not update the scroll range.
        /// </summary>
        private List<LanroviaSceneState> stateList = new List<LanroviaSceneState>();

        /// <summary>
        /// Width and height in pixels of one grid cell; the column count is the picture box width
        /// divided by this width.
        /// </summary>
        private Size selectorSize = new Size(160, 120);

        private LanroviaSceneState selectedState;

        #endregion


        public LanroviaSceneSelector()
            : base()
        {
            InitializeComponent();
        }



        #region プロパティ

        public List<LanroviaSceneState> GetStateList() {
            return stateList;
        }

        public void SetStateList(List<LanroviaSceneState> value) {
            stateList = value;
            // The current selection is kept, even if it is not in the new list.
            UpdateScrollBarState();
            picMainScreen.Refresh();
        }

        /// <summary>LanroviaSceneSelector.SelectorSize プロパティ
        /// </summary>
        public Size SelectorSize {
            get { return selectorSize; }
            set {
                selectorSize = value;
                UpdateScrollBarState();
                picMainScreen.Refresh();
            }
        }

        public LanroviaSceneState SelectedState {
            get {
                return selectedState;
            }
            set {
                // The event fires on every assignment, even when the value is unchanged; the click
                // handler avoids that by checking first. Refresh repaints at once rather than
                // waiting, as Invalidate would.
                selectedState = value;
                if (SelectedStateChanged != null) {
                    SelectedStateChanged(this, EventArgs.Empty);
                }
                picMainScreen.Refresh();
            }
        }

        #endregion



        /// <summary>
        /// シーン選択状態が変更された時に呼び出されます。
        /// </summary>
        public event EventHandler SelectedStateChanged;


        #region 描画制御

        private void LanroviaSceneSelector_Load(object sender, EventArgs e)
        {
            // Runs the resize layout once so the scroll bar and picture box are placed before the
            // first paint.
            LanroviaSceneSelector_Resize(sender, e);
            // The designer code does not wire MouseWheel, so it is hooked here.
            picMainScreen.MouseWheel += new MouseEventHandler(picMainScreen_MouseWheel);
        }

        void picMainScreen_MouseWheel(object sender, MouseEventArgs e)
        {
            // A downward notch has a Delta of -120, which adds 24 to Value. CtMath.Clamp is given
            // the range 0 to Maximum - LargeChange, and setting Value raises ValueChanged, which
            // repaints. A disabled bar means everything fits, so the wheel does not scroll.
            if (!vScroll.Enabled) return;
            int value = vScroll.Value - e.Delta / 5;
            value = CtMath.Clamp(value, 0, vScroll.Maximum - vScroll.LargeChange);
            vScroll.Value = value;
        }

        private void LanroviaSceneSelector_Resize(object sender, EventArgs e)
        {
            // Below 51 pixels wide the layout is left untouched.
            if (Width > 50)
            {
                vScroll.Location = new Point(ClientSize.Width - vScroll.Width, 0);
                vScroll.Size = new Size(vScroll.Width, ClientSize.Height);

                picMainScreen.Location = new Point(0, 0);
                picMainScreen.Size = new Size(vScroll.Left, vScroll.Height);

                UpdateScrollBarState();
                picMainScreen.Invalidate();
            }
        }

        private int totalItemHeight()
        {
            try
            {
                // With 2 columns, 5 states and 120-pixel cells: (5 + 1) / 2 = 3 rows, so 360
                // pixels. A box narrower than one cell still has one column, as in
                // getSelectorRegion.
                int columnCount = Math.Max(1, picMainScreen.ClientSize.Width / selectorSize.Width);
                return ((stateList.Count + columnCount - 1) / columnCount) * selectorSize.Height;
            }
            catch
            {
            }
            return 1;
        }

        public void UpdateScrollBarState()
        {
            int total = totalItemHeight();
            // Value then spans pixel offsets; for example, 600 pixels of content in a 239-pixel
            // box gives Maximum 600 and LargeChange 239. When everything fits, the bar is disabled
            // and scrolled back to the top.
            if (total > picMainScreen.ClientSize.Height)
            {
                vScroll.Enabled = true;
                vScroll.Maximum = total;
                vScroll.LargeChange = picMainScreen.ClientSize.Height;
            }
            else
            {
                vScroll.Enabled = false;
                vScroll.Value = 0;
            }
        }

        private Rectangle getSelectorRegion(int index)
        {
            // Math.Max keeps at least one column here, as in totalItemHeight. Example: a
            // 330-pixel width and 160x120 cells give 2 columns. Index 3 then lands at column 1,
            // row 1, which is (160, 120), and a scroll Value of 50 moves it to (160, 70).
            int columnCount = Math.Max(1, picMainScreen.ClientSize.Width / selectorSize.Width);

            int ofsX = index % columnCount;
            int ofsY = index / columnCount;

            Rectangle rect = new Rectangle();
            rect.X = ofsX * selectorSize.Width;
            rect.Y = ofsY * selectorSize.Height;
            rect.Width = selectorSize.Width;
            rect.Height = selectorSize.Height;
            rect.Y -= vScroll.Value;

            return rect;
        }

        public Size GetThumnailImageSize(Size baseImageSize) {
            Rectangle selectorRegion = getSelectorRegion(0);

            float imgAspect = (float)baseImageSize.Width / baseImageSize.Height;
            float sclAspect = (float)selectorSize.Width / selectorSize.Height;

            Rectangle imgRect = new Rectangle();
            // The image is fitted by its limiting side inside the cell less 16 pixels. A 640x360
            // image in a 160x120 cell is relatively wider (1.78 > 1.33), so it gets 144 by 81. A
            // 300x400 image is taller, so it gets 104 high and 78 wide.
            if (imgAspect > sclAspect)
            {
                float margin = selectorRegion.Width - 16;

                imgRect.Width = (int)(margin);
                imgRect.Height = (int)(margin / imgAspect);
                imgRect.X = (selectorRegion.Left + selectorRegion.Right) / 2 - imgRect.Width / 2;
                imgRect.Y = (selectorRegion.Top + selectorRegion.Bottom) / 2 - imgRect.Height / 2;
            }
            else
            {
                float margin = selectorRegion.Height - 16;

                imgRect.Height = (int)(margin);
                imgRect.Width = (int)(margin * imgAspect);
                imgRect.X = (selectorRegion.Left + selectorRegion.Right) / 2 - imgRect.Width / 2;
                imgRect.Y = (selectorRegion.Top + selectorRegion.Bottom) / 2 - imgRect.Height / 2;
            }

            return new Size(imgRect.Width, imgRect.Height);
        }

        private void picMainScreen_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                if (!Enabled)
                {
                    g.Clear(Color.LightGray);
                }

                for (int i = 0; i < stateList.Count; i++)
                {
                    LanroviaSceneState state = stateList[i];
                    Rectangle selectorRegion = getSelectorRegion(i);


                    if (selectorRegion.Bottom >= 0)
                    {
                        // 所定の領域外なら表示を行わない
                        if (selectorRegion.Top <= picMainScreen.ClientSize.Height)
                        {
                            // 領域外を書かないようにクリップ矩形を設定
                            g.SetClip(selectorRegion);

                            // 背景を塗る
                            Rectangle frame = selectorRegion;
                            frame.X += 2;
                            frame.Y += 2;
                            frame.Width -= 4;
                            frame.Height -= 4;

                            if (state == selectedState)
                            {
                                g.FillRectangle(Brushes.CornflowerBlue, frame);
                            }


                            // おおよそアスペクト比が保てる範囲でリサイズしながら表示する
                            if (state.ThumnailImage != null)
                            {
                                // GetThumnailImageSize returns only the size, so the image is
                                // centred again in this cell.
                                Size imgSize = GetThumnailImageSize(state.ThumnailImage.Size);
                                Rectangle imgRect = new Rectangle();
                                imgRect.Width = imgSize.Width;
                                imgRect.Height = imgSize.Height;
                                imgRect.X = (selectorRegion.Left + selectorRegion.Right) / 2 - imgRect.Width / 2;
                                imgRect.Y = (selectorRegion.Top + selectorRegion.Bottom) / 2 - imgRect.Height / 2;

                                g.DrawImage(state.ThumnailImage, imgRect,
                                    new Rectangle(0, 0, state.ThumnailImage.Width, state.ThumnailImage.Height),
                                    GraphicsUnit.Pixel);
                            }

                            // 枠を描く
                            g.DrawRectangle(Pens.Gray, frame);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void picMainScreen_MouseClick(object sender, MouseEventArgs e)
        {
            // Hit-testing uses the same cell geometry as painting, so clicks match what is drawn.
            // Clicking the selected cell or empty space leaves the selection as it is.
            for (int i = 0; i < stateList.Count; i++)
            {
                LanroviaSceneState state = stateList[i];
                Rectangle selectorRegion = getSelectorRegion(i);

                if (selectorRegion.Bottom >= 0)
                {
                    // 所定の領域外なら表示を行わない
                    if (selectorRegion.Top <= picMainScreen.ClientSize.Height)
                    {
                        // 領域内でマウスがクリックされているか
                        bool inBounds = selectorRegion.Contains(e.Location);

                        // クリック判定
                        if (inBounds && selectedState != state)
                        {
                            SelectedState = state;
                        }
                    }
                }
            }

            // Focusing the picture box lets it receive mouse wheel input, which Windows sends to
            // the focused control.
            picMainScreen.Focus();
        }

        private void picMainScreen_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private void vScroll_Scroll(object sender, ScrollEventArgs e)
        {
            // Setting Value in code raises ValueChanged but not Scroll, so both handlers
            // invalidate to cover user drags and wheel scrolling.
            picMainScreen.Invalidate();
        }

        private void vScroll_ValueChanged(object sender, EventArgs e)
        {
            picMainScreen.Invalidate();
        }

        #endregion
    }
}
