namespace VALLEVEX.Viewers.StripViewer
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// A short text in a white box over the adorned element. The place of the box is given by the
    /// derived adorner.
    /// </summary>
    public abstract class TextAdorner : Adorner
    {
        private readonly string text;

        protected TextAdorner(UIElement adornedElement, string text)
            : base(adornedElement)
        {
            this.text = text ?? string.Empty;
        }

        /// <summary>The top left corner of the box, for the element's size and the text's size.</summary>
        protected abstract Point GetBoxPosition(Size elementSize, Size textSize);

        protected override void OnRender(DrawingContext drawingContext)
        {
            FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12.0, Brushes.Black);
            Size textSize = new Size(formattedText.Width + 6.0, formattedText.Height + 2.0);
            Point position = GetBoxPosition(AdornedElement.RenderSize, textSize);
            drawingContext.DrawRoundedRectangle(Brushes.White, new Pen(Brushes.Black, 1.0), new Rect(position, textSize), 3.0, 3.0);
            drawingContext.DrawText(formattedText, new Point(position.X + 3.0, position.Y + 1.0));
        }
    }

    /// <summary>Shows the strip's zoom in the top right corner.</summary>
    public class ZoomTextAdorner : TextAdorner
    {
        public ZoomTextAdorner(UIElement adornedElement, double zoom)
            : base(adornedElement, string.Format(CultureInfo.CurrentCulture, "x{0:0.##}", zoom))
        {
        }

        protected override Point GetBoxPosition(Size elementSize, Size textSize)
        {
            return new Point(elementSize.Width - textSize.Width - 2.0, 2.0);
        }
    }

    /// <summary>Shows a time in the top left corner.</summary>
    public class TimeTextAdorner : TextAdorner
    {
        public TimeTextAdorner(UIElement adornedElement, string time)
            : base(adornedElement, time)
        {
        }

        protected override Point GetBoxPosition(Size elementSize, Size textSize)
        {
            return new Point(2.0, 2.0);
        }
    }
}

namespace VALLEVEX.Viewers.Graphs
{
    using System.Windows;
    using VALLEVEX.Viewers.StripViewer;

    /// <summary>Shows a heart rate text at a point of a graph.</summary>
    public class HrTextAdorner : TextAdorner
    {
        private readonly Point point;

        public HrTextAdorner(UIElement adornedElement, string text, Point point)
            : base(adornedElement, text)
        {
            this.point = point;
        }

        protected override Point GetBoxPosition(Size elementSize, Size textSize)
        {
            return point;
        }
    }
}
