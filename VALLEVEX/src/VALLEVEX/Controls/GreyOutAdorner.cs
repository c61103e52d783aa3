/*
 * Draws a grey overlay at alpha 127 of 255, about half opacity, across the whole render area of
 * the adorned element.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace VALLEVEX.Controls
{
    public class GreyOutAdorner : Adorner
    {
        public GreyOutAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Returns without drawing while the element is under one pixel wide, as it is before
            // its first layout.
            if (AdornedElement.RenderSize.Width < 1)
                return;

            var brush = new SolidColorBrush(Color.FromArgb(127, 85, 85, 85));

            drawingContext.DrawRectangle(brush, null, new Rect(AdornedElement.RenderSize));
        }
    }
}
