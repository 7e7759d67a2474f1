/*
 * Paints, in this order, an optional stretched background image, a fill tinted by Opacity, an
 * optional border, and then word-wrapped text placed by TextAlign. Changing Text repaints the
 * control, and the ResizeRedraw style also repaints it on every resize.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonComponents
{
    /// <summary>
    /// Riquadro trasparente che mostra il suo testo
    /// </summary>
    public class TranspControl : Control
    {
        public Image BackImage { get; set; }
        public Color FillColor { get; set; } = Color.Transparent;
        public Color GlassColor { get; set; } = Color.Transparent;
        public bool GlassMode { get; set; }
        public int LineWidth { get; set; }
        public int Opacity { get; set; }
        public ContentAlignment TextAlign { get; set; } = ContentAlignment.MiddleLeft;
        public Color TextColor { get; set; } = Color.Black;
        public Color TranspKey { get; set; } = Color.Transparent;

        public TranspControl()
        {
            // SupportsTransparentBackColor lets BackColor be transparent, and UserPaint sends all
            // drawing through OnPaint.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = ClientRectangle;
            if (BackImage != null)
                e.Graphics.DrawImage(BackImage, r);
            // Opacity is a percentage that becomes the alpha value, so 50 gives 50*255/100 = 127
            // after integer division.
            if (Opacity > 0)
                using (Brush b = new SolidBrush(Color.FromArgb(Opacity * 255 / 100, FillColor)))
                    e.Graphics.FillRectangle(b, r);
            // The border uses GlassColor in glass mode and TextColor otherwise. Width and height
            // are reduced by one so the right and bottom edges fall inside the client area.
            if (LineWidth > 0)
                using (Pen p = new Pen(GlassMode ? GlassColor : TextColor, LineWidth))
                    e.Graphics.DrawRectangle(p, 0, 0, r.Width - 1, r.Height - 1);
            // The horizontal flag comes from the column of TextAlign, and vertical centering comes
            // only from the Middle row. The Top and Bottom rows add no vertical flag.
            TextFormatFlags flags = TextFormatFlags.WordBreak;
            if (TextAlign == ContentAlignment.MiddleRight || TextAlign == ContentAlignment.TopRight || TextAlign == ContentAlignment.BottomRight)
                flags |= TextFormatFlags.Right;
            else if (TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.BottomCenter)
                flags |= TextFormatFlags.HorizontalCenter;
            if (TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.MiddleRight)
                flags |= TextFormatFlags.VerticalCenter;
            TextRenderer.DrawText(e.Graphics, Text, Font, r, TextColor, flags);
        }
    }
}
