/*
 * Draws a horizontal slider on a PictureBox: a 3-pixel track inset by a fixed margin at each end,
 * and a 10-pixel round grip whose x position is Value's fraction of the Minimum..Maximum range.
 * Pressing within 7 pixels of the grip centre starts a drag and records where in the grip the
 * press landed. Moves then recompute Value from the pointer, and mouse-up ends the drag. Every
 * Value change raises ValueChanged and repaints at once. The grip darkens while dragged and
 * lightens under the pointer, and subclasses can shift it vertically by overriding
 * getGripCenterPosition.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PririVel.UIControl2D
{
    [DefaultEvent("ValueChanged")]

    public partial class HSliderBar : PictureBox,ISliderBar
    {
        /// <summary>
        /// Defaults give a 0 to 100 range. Minimum must differ from Maximum, since both the grip
        /// position and the drag mapping divide by their difference.
        /// </summary>
        float minimum = 0.0f;
        float maximum = 100.0f;

        public float Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                minimum = value;
                Invalidate();
            }
        }

        public float Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                maximum = value;
                Invalidate();
            }
        }

        float value;

        public float Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // Value is stored as given, without clamping; only mouse input is held within
                // Minimum..Maximum. ValueChanged fires on every set, and Refresh repaints
                // synchronously so the grip follows a drag.
                this.value = value;
                if (ValueChanged != null) { ValueChanged(this, EventArgs.Empty); }
                Refresh();
            }
        }

        public event EventHandler ValueChanged;

        /// <summary>
        /// Pixels left empty at each end of the track; the grip centre runs from widthMargin to
        /// width minus widthMargin.
        /// </summary>
        int widthMargin = 10;

        /// <summary>
        /// True from a press on the grip until the next mouse-up; while it is set, mouse moves drag
        /// the grip instead of updating the hover state.
        /// </summary>
        bool gripBar;
        /// <summary>
        /// Offset of the press point from the grip centre, subtracted in changeGrip so the grip
        /// keeps its place under the pointer.
        /// </summary>
        System.Drawing.Point gripDownPos;
        bool gripHover;
        Color gripColor = Color.CornflowerBlue;

        public HSliderBar()
        {
            InitializeComponent();
        }

        private void HSliderBar_Load(object sender, EventArgs e)
        {
            BackColor = Color.Transparent;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Refresh();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Refresh();
            base.OnLostFocus(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            drawBar(g, ClientRectangle);
        }

        protected void drawBar(Graphics g,Rectangle rect)
        {
            Pen p;
            if (Focused)
            {
                p = new Pen(Color.Gray, 3.0f);
            }
            else
            {
                p = new Pen(Color.DarkGray, 3.0f);
            }
            // The track is centred vertically in rect, while the grip's y comes separately from
            // getGripCenterPosition, so an override must keep the two in line.
            g.DrawLine(p, new Point(widthMargin, rect.Height / 2 + rect.Y), new Point(rect.Width - widthMargin, rect.Height / 2 + rect.Y));

            p.Dispose();

           
            using (Pen ellipsePen = new Pen(Color.Gray, 1.5f))
            {             
                Brush ellipseBrushStand = new SolidBrush(getGripColor(gripBar, gripHover));

                Point centerPos = getGripCenterPosition();
                Rectangle ellipseRect = new Rectangle(centerPos.X - 5, centerPos.Y - 5, 10, 10);
                g.FillEllipse(ellipseBrushStand, ellipseRect);
                g.DrawEllipse(ellipsePen, ellipseRect);

                ellipseBrushStand.Dispose();
            }
         
        }

        private Color getGripColor(bool isGrabbed, bool isHovered)
        {
            //つかまれていない・ホバーされていない時は、色変化はなし
            Color res = gripColor;

            //つかまれているときは暗くなる。。
            if (isGrabbed)
            {
                // With CornflowerBlue (100,149,237), a grabbed grip becomes (50,99,187) and a
                // hovered one (150,199,255), with the blue clamped from 287.
                res = Color.FromArgb(clampColor(gripColor.R - 50), clampColor(gripColor.G - 50), clampColor(gripColor.B - 50));
            }
            //ホバーされているときは明るくなる。
            else if (isHovered)
            {
                res = Color.FromArgb(clampColor(gripColor.R + 50), clampColor(gripColor.G + 50), clampColor(gripColor.B + 50));
            }
            return res;
        }

        public Color GripColor
        {
            get
            {
                return gripColor;
            }
            set
            {
                gripColor = value;
            }
        }

        private int clampColor(int n)
        {
            return clamp(n, 0, 255);
        }

        private int clamp(int n, int min, int max)
        {
            int res = n;
            if (res < min)
            {
                res = min;
            }
            if (res > max)
            {
                res = max;
            }
            return res;
        }

        protected virtual System.Drawing.Point getGripCenterPosition()
        {
            // Example: width 226, range 0..100 and Value 25 give ratio 0.25 and x = (226 - 20) *
            // 0.25, truncated to 51, plus 10, which is 61.
            float ratio = (value - minimum) / (maximum - minimum);
            return new Point((int)((ClientSize.Width - widthMargin * 2) * ratio) + widthMargin, ClientSize.Height / 2);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();

            if (isMouseHoverGrip(e))
            {
                Point gripPos = getGripCenterPosition();

                gripBar = true;
                // A press 3 pixels right of the centre stores X = 3.
                gripDownPos = new Point(e.X - gripPos.X, e.Y - gripPos.Y);
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (gripBar)
            {
                changeGrip(e);
            }
            else
            {
                gripHover = isMouseHoverGrip(e);
            }

            base.OnMouseMove(e);
            Refresh();

        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            gripBar = false;

            base.OnMouseUp(e);
            Refresh();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (!gripBar)
            {

                // Moves the grip to the clicked x, less the offset stored at the last press on the
                // grip.
                changeGrip(e);
            }

            base.OnMouseClick(e);
            Refresh();

        }

        private void changeGrip(MouseEventArgs e)
        {
            // This is the inverse of getGripCenterPosition. Pointer x 61 with offset 0 on a
            // 226-wide bar gives (61 - 10) / 206, about 0.248, so Value is about 24.8. Positions
            // past either end clamp to 0 or 1.
            float ratio = (float)(e.X - gripDownPos.X - widthMargin) / (ClientSize.Width - widthMargin * 2);
            ratio = Math.Max(ratio, 0.0f);
            ratio = Math.Min(ratio, 1.0f);

            Value = (maximum - minimum) * ratio + minimum;
        }

        private bool isMouseHoverGrip(MouseEventArgs e)
        {
            Point gripPos = getGripCenterPosition();

            // The 7-pixel hit radius is a little wider than the 5-pixel radius the grip is drawn
            // with.
            return Math.Sqrt((e.X - gripPos.X) * (e.X - gripPos.X) + (e.Y - gripPos.Y) * (e.Y - gripPos.Y)) < 7;
        }
    }
}
