/*
 * Draws a string as glyph geometry filled with Fill and outlined with Stroke. Setting Text,
 * directly or through SetOutlinedText, invalidates layout and drawing; MeasureOverride and
 * OnRender then each build a fresh FormattedText from the current settings, so the measured size
 * and the drawn shape match. The font, brush and limit properties do not refresh the element
 * themselves; their values are read on the next measure or render.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Text drawn filled with an outline, so a caption stays readable over any video.
    /// </summary>
    public class OutlinedText : FrameworkElement
    {
        private string mText = string.Empty;

        /// <summary>
        /// The caption's action, location and scroll, as SetOutlinedText was last given them.
        /// </summary>
        public string action { get; private set; }
        public string location { get; private set; }
        public int scroll { get; private set; }

        public string Text
        {
            get { return mText; }
            set
            {
                // A null value becomes an empty string, so FormattedText is always given a string.
                mText = value ?? string.Empty;
                // The size depends on the text, so layout is invalidated as well as rendering.
                InvalidateMeasure();
                InvalidateVisual();
            }
        }

        public FontFamily Font { get; set; } = SystemFonts.MessageFontFamily;
        public double FontSize { get; set; } = 12;
        public bool Bold { get; set; }
        public Brush Fill { get; set; } = Brushes.White;
        public Brush Stroke { get; set; } = Brushes.Black;
        public ushort StrokeThickness { get; set; } = 1;
        /// <summary>
        /// Wrapping width and clipping height of the text; 0 means no limit.
        /// </summary>
        public double MaxTextWidth { get; set; }
        public double MaxTextHeight { get; set; }

        public void SetOutlinedText(string action, string content, string location, int scroll)
        {
            this.action = action;
            this.location = location;
            this.scroll = scroll;
            Text = content;
        }

        private FormattedText CreateText()
        {
            // PixelsPerDip comes from this element's DPI, so glyphs scale correctly on high-DPI
            // screens.
            FormattedText text = new FormattedText(mText, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(Font, FontStyles.Normal, Bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal),
                FontSize, Fill, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // A value of 0 or less leaves FormattedText unbounded.
            if (MaxTextWidth > 0)
            {
                text.MaxTextWidth = MaxTextWidth;
            }
            if (MaxTextHeight > 0)
            {
                text.MaxTextHeight = MaxTextHeight;
            }
            return text;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            FormattedText text = CreateText();
            // The available size is ignored; for example, MaxTextWidth 100 wraps long text into
            // lines at most 100 wide.
            return new Size(text.Width, text.Height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The pen straddles each glyph edge, so half the stroke may fall outside the measured
            // size.
            drawingContext.DrawGeometry(Fill, new Pen(Stroke, StrokeThickness), CreateText().BuildGeometry(new Point(0, 0)));
        }
    }
}
