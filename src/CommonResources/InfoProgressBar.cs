/*
 * Paints a background colour, then a bar whose share of the width is Value over Maximum, then an
 * optional caption centered over both. Setting Caption, Maximum or Value repaints at once, and
 * double buffering with all painting done in WM_PAINT avoids flicker.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CommonResources
{
    /// <summary>
    /// Barra di occupazione con una didascalia disegnata sopra
    /// </summary>
    public class InfoProgressBar : Control
    {
        private int maximum = 100;
        private int value;
        private string caption;

        public Color BackGroundColor { get; set; } = Color.Lime;
        public Color BarColor { get; set; } = Color.Firebrick;
        public Color CaptionColor { get; set; } = Color.Black;
        public Font CaptionFont { get; set; } = SystemFonts.DefaultFont;
        public bool UseGradient { get; set; }

        public InfoProgressBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; Invalidate(); }
        }

        public int Maximum
        {
            get { return maximum; }
            set { maximum = value; Invalidate(); }
        }

        public int Value
        {
            get { return value; }
            set { this.value = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle all = ClientRectangle;
            using (Brush b = new SolidBrush(BackGroundColor))
                e.Graphics.FillRectangle(b, all);
            // Value is capped at Maximum, and the product is computed as long so it cannot
            // overflow. For example, width 200, value 30 and maximum 120 give 200*30/120 = 50
            // pixels. A Maximum of zero or less gives no bar, and a negative Value gives a width
            // of zero or less, which is skipped.
            int width = maximum > 0 ? (int)((long)all.Width * System.Math.Min(value, maximum) / maximum) : 0;
            if (width > 0)
            {
                Rectangle bar = new Rectangle(0, 0, width, all.Height);
                using (Brush b = UseGradient ? (Brush)new LinearGradientBrush(bar, ControlPaint.Light(BarColor), BarColor, LinearGradientMode.Vertical) : new SolidBrush(BarColor))
                    e.Graphics.FillRectangle(b, bar);
            }
            if (!string.IsNullOrEmpty(caption))
                TextRenderer.DrawText(e.Graphics, caption, CaptionFont, all, CaptionColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
