/*
 * Draws a vertical marker line at horizontal offset X over the full height of the adorned element.
 * X is a dependency property, so changing it triggers a redraw. The DenDelSemDat field chooses
 * between a band of green lines and a single red line.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace VALLEVEX.Viewers.Graphs
{
    public class MarkerAdorner : Adorner
    {
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register(
                "X",
                typeof(double),
                typeof(MarkerAdorner),
                new FrameworkPropertyMetadata(
                    (double)0,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        private double DenDelSemDat;

        public MarkerAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        public MarkerAdorner(UIElement adornedElement, double x)
            : base(adornedElement)
        {
            X = x;
            // Mouse input passes through the marker to the element beneath it.
            IsHitTestVisible = false;
        }

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Only the element's height is used, so each line runs from its bottom edge to its
            // top.
            Rect adornerRect = new Rect(this.AdornedElement.RenderSize);

            int i = 0;

            // At 2 or more, a half-transparent green line is drawn at each whole-unit step from X,
            // so 3 gives lines at X, X+1 and X+2. The method then returns without drawing the red
            // line.
            if (DenDelSemDat >= 2)
            {
                for (i = 0; i < DenDelSemDat; i++)
                {
                    drawingContext.DrawLine(
                new Pen(new SolidColorBrush(Color.FromArgb(128, 0, 255, 00)), 1),
                new Point(X + i, adornerRect.Height),
                new Point(X + i, 0)
            );
                }
                return;
            }

            // Below 2, a single half-transparent red line marks X.
            drawingContext.DrawLine(
                new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 255, 0, 0)), 1),
                new Point(X, adornerRect.Height),
                new Point(X, 0)
            );
        }
    }
}
