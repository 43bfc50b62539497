using System.ComponentModel;

namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    /// <summary>
    /// Label that draws a symbol with a subscript, optionally followed by a separator and a second
    /// symbol with its own subscript, for example K<sub>oc</sub> or V<sub>wc</sub>/V<sub>sed</sub>.
    /// The text is aligned within the label by TextAlign; Text is kept for accessibility only.
    /// </summary>
    public class SubscriptLabel : Label
    {
        /// <summary>
        /// Subscripts are drawn at this fraction of the label's font size.
        /// </summary>
        private const float SubscriptScale = 0.7f;

        private string baseText;
        private string subscriptText;
        private string separatorText;
        private string baseText2;
        private string subscriptText2;

        [DefaultValue(null)]
        public string BaseText
        {
            get => baseText;
            set { baseText = value; Invalidate(); }
        }

        [DefaultValue(null)]
        public string SubscriptText
        {
            get => subscriptText;
            set { subscriptText = value; Invalidate(); }
        }

        [DefaultValue(null)]
        public string SeparatorText
        {
            get => separatorText;
            set { separatorText = value; Invalidate(); }
        }

        [DefaultValue(null)]
        public string BaseText2
        {
            get => baseText2;
            set { baseText2 = value; Invalidate(); }
        }

        [DefaultValue(null)]
        public string SubscriptText2
        {
            get => subscriptText2;
            set { subscriptText2 = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            using var subscriptFont = new Font(Font.FontFamily, Font.Size * SubscriptScale, Font.Style, Font.Unit);
            using var brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText);
            using var format = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces };

            // Each piece is drawn in turn: base text on the baseline, subscript lowered by half
            // the base font's height.
            var pieces = new List<(string Text, Font Font, bool Lowered)>
            {
                (BaseText, Font, false),
                (SubscriptText, subscriptFont, true),
                (SeparatorText, Font, false),
                (BaseText2, Font, false),
                (SubscriptText2, subscriptFont, true)
            };
            pieces.RemoveAll(p => string.IsNullOrEmpty(p.Text));

            float lowering = Font.GetHeight(g) * 0.5f;
            float width = pieces.Sum(p => g.MeasureString(p.Text, p.Font, PointF.Empty, format).Width);
            float height = Font.GetHeight(g) + (pieces.Any(p => p.Lowered) ? subscriptFont.GetHeight(g) * 0.5f : 0);

            var area = new RectangleF(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
            float x = TextAlign switch
            {
                ContentAlignment.TopRight or ContentAlignment.MiddleRight or ContentAlignment.BottomRight => area.Right - width,
                ContentAlignment.TopCenter or ContentAlignment.MiddleCenter or ContentAlignment.BottomCenter => area.Left + (area.Width - width) / 2,
                _ => area.Left
            };
            float y = TextAlign switch
            {
                ContentAlignment.BottomLeft or ContentAlignment.BottomCenter or ContentAlignment.BottomRight => area.Bottom - height,
                ContentAlignment.MiddleLeft or ContentAlignment.MiddleCenter or ContentAlignment.MiddleRight => area.Top + (area.Height - height) / 2,
                _ => area.Top
            };

            foreach (var (text, font, lowered) in pieces)
            {
                g.DrawString(text, font, brush, x, lowered ? y + lowering : y, format);
                x += g.MeasureString(text, font, PointF.Empty, format).Width;
            }
        }
    }
}
