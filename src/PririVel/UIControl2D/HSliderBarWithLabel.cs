/*
 * Extends the slider with a text line above the track showing Label, a colon and the current
 * value. Painting reserves a 12-pixel strip at the top, draws the bar below it and moves the grip
 * down to match, so drawing and hit testing agree.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PririVel.UIControl2D
{
    public class HSliderBarWithLabel : HSliderBar
    {
        String label = "SliderBar";
        int labelHeight = 12;
        Font labelFont = new Font(FontFamily.GenericSansSerif, 9);
        int decimalPlaces = 2;
        private ViewValueTransform valueTransform;

        public HSliderBarWithLabel()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) labelFont.Dispose();
            base.Dispose(disposing);
        }

        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }



        public ViewValueTransform ValueTransform
        {
            get
            {
                return valueTransform;
            }
            set
            {
                valueTransform = value;
            }
        }

        public int DecimalPlaces
        {
            get
            {
                return decimalPlaces;
            }
            set
            {
                decimalPlaces = value;
            }
        }


        /// <summary>
        /// base.OnPaint is not called, so the bar is drawn only once, in the area under the label
        /// strip.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            drawBar(g, new Rectangle(0, labelHeight, ClientSize.Width, ClientSize.Height - labelHeight));

            string valueText = string.Empty;

            // A ValueTransform, when set, overrides DecimalPlaces entirely.
            if(valueTransform != null)
            {
                valueText = valueTransform(Value);
            }
            else
            {
                // Counts 0 to 4 pick matching formats, and any other count, negatives included,
                // gives 5 places; for example, 3.14159 with 2 places shows "3.14".
                switch (decimalPlaces)
                {
                    case 0: valueText = Value.ToString("0"); break;
                    case 1: valueText = Value.ToString("0.0"); break;
                    case 2: valueText = Value.ToString("0.00"); break;
                    case 3: valueText = Value.ToString("0.000"); break;
                    case 4: valueText = Value.ToString("0.0000"); break;
                    default: valueText = Value.ToString("0.00000"); break;
                }
            }





            g.DrawString(label + " : " + valueText, labelFont, Brushes.Black, new PointF(3, 2));
        }

        protected override Point getGripCenterPosition()
        {
            // Keeps the base x but centres y under the label: a height of 31 gives (31 - 12) / 2 +
            // 12 = 21, the same line drawBar draws for that rectangle.
            return new Point(base.getGripCenterPosition().X, (ClientSize.Height - labelHeight) / 2 + labelHeight);
        }


    }
}
