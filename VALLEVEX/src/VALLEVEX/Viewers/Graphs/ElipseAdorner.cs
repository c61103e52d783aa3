/*
 * Draws a red segment between two points over the adorned element, edged by black lines one unit
 * to each side, with a black-outlined red circle of radius 3 at each end. The one-argument
 * constructor leaves both points at (0,0).
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace VALLEVEX.Viewers.Graphs
{
    public class ElipseAdorner : Adorner
    {
        Point startPoint;
        Point endPoint;

        public ElipseAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        /// <summary>A segment from start to end with a circle at each end.</summary>
        public ElipseAdorner(UIElement adornedElement, Point startPoint, Point endPoint)
            : base(adornedElement)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            // Lets mouse input pass through the overlay to the element beneath it.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Negative Y values are raised to 0, and the fields keep the clamped value, so start
            // (10,-5) becomes (10,0).
            if (endPoint.Y < 0)
            {
                endPoint.Y = 0;
            }

            if (startPoint.Y < 0)
            {
                startPoint.Y = 0;
            }

            drawingContext.DrawLine(new Pen(Brushes.Red, 1), new Point(startPoint.X, startPoint.Y), new Point(endPoint.X, endPoint.Y));
            drawingContext.DrawLine(new Pen(Brushes.Black, 1), new Point(startPoint.X - 1, startPoint.Y), new Point(endPoint.X - 1, endPoint.Y));
            drawingContext.DrawLine(new Pen(Brushes.Black, 1), new Point(startPoint.X + 1, startPoint.Y), new Point(endPoint.X + 1, endPoint.Y));
            // The circle is centred at the point's X and one unit below its Y, so (10,0) gives a
            // centre of (10,1).
            drawingContext.DrawEllipse(Brushes.Red, new Pen(Brushes.Black, 1), new Point(startPoint.X + 1 - 1, startPoint.Y + 1), 3, 3);
            drawingContext.DrawEllipse(Brushes.Red, new Pen(Brushes.Black, 1), new Point(endPoint.X + 1 - 1, endPoint.Y + 1), 3, 3);
        }
    }
}
