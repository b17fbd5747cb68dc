using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Torsavia.UI
{
    /// <summary>
    /// A check box whose text is drawn in DisableColor while it is disabled.
    /// </summary>
    public class CmCheckBox : CheckBox
    {
        public Color DisableColor { get; set; } = Color.Gray;

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (Enabled)
            {
                base.OnPaint(pevent);
                return;
            }
            var g = pevent.Graphics;
            g.Clear(BackColor);
            var state = Checked ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled;
            Size glyph = CheckBoxRenderer.GetGlyphSize(g, state);
            CheckBoxRenderer.DrawCheckBox(g, new Point(0, (Height - glyph.Height) / 2), state);
            TextRenderer.DrawText(g, Text, Font, new Rectangle(glyph.Width + 3, 0, Width - glyph.Width - 3, Height),
                DisableColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>
    /// The work that FormAsyncTask runs; it gets the dialog to report progress to.
    /// </summary>
    public delegate void CsAsyncTask(FormAsyncTask form);
}
