using System;
using System.Windows;
using System.Windows.Media;

namespace PanInteraction
{
    /// <summary>
    /// The zoom and pan of an element's content, applied as the element's render transform. The
    /// zoom is 1 or more; the offset is held so that the zoomed content still covers the element.
    /// </summary>
    public class ViewTransform
    {
        private readonly FrameworkElement element;
        private double zoom = 1.0;
        private Point offset;

        public ViewTransform(FrameworkElement element)
        {
            this.element = element;
        }

        /// <summary>Raised after the transform was applied again.</summary>
        public event EventHandler Changed;

        public double Zoom
        {
            get { return zoom; }
            set
            {
                zoom = Math.Max(1.0, value);
                Update();
            }
        }

        /// <summary>Translation of the zoomed content, in pixels of the element.</summary>
        public Point Offset
        {
            get { return offset; }
            set
            {
                offset = value;
                Update();
            }
        }

        /// <summary>Applies zoom and offset to the element, for its present size.</summary>
        public void Update()
        {
            double minX = element.ActualWidth * (1.0 - zoom);
            double minY = element.ActualHeight * (1.0 - zoom);
            offset = new Point(Math.Min(0.0, Math.Max(minX, offset.X)), Math.Min(0.0, Math.Max(minY, offset.Y)));
            element.RenderTransform = new MatrixTransform(zoom, 0.0, 0.0, zoom, offset.X, offset.Y);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Resets the pan, so the content starts at the element's top left corner.</summary>
        public void ResetOffset()
        {
            offset = new Point();
        }
    }
}
