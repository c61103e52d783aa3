/*
 * Pans a zoomed view by dragging with the left mouse button, moving the ViewTransform's Offset.
 * Mouse handlers are hooked on the element's parent Border. A press records the start position and
 * offset, the first move captures the mouse, each move passes the distance travelled to PanBy, and
 * the release ends the drag. isMouseDown, isDragging and startOffset carry the drag state between
 * these handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace PanInteraction
{
    partial class ContentPanner
    {
        private bool isMouseDown;
        private FrameworkElement element;
        private ViewTransform transform;
        private bool isDragging;
        private Border border;
        private Point startMousePosition;
        private Point startOffset;
        private ModifierKeys panModifiers;

        public ContentPanner(FrameworkElement element, ViewTransform transform)
        {
            RegisterInstance(this);
            this.element = element;
            // The element must sit directly inside a Border, because events come from that Border
            // and positions are measured against it.
            border = element.Parent as Border;
            if (border == null)
                throw new ArgumentException("invalid parameter being passed in constructor.");
            this.transform = transform;
            border.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            border.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
            border.MouseMove += new MouseEventHandler(OnMouseMove);
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Panning starts only when zoomed in beyond 1; at 1 or below, or when Zoom is NaN, the
            // press is ignored.
            if (!(transform.Zoom > 1d))
                return;
            // With the next check, a press is accepted only when exactly panModifiers are held: if
            // Control is required, Control+Shift passes this test but fails the next.
            ModifierKeys modifiers = Keyboard.Modifiers & panModifiers;
            if (e.Handled || modifiers != panModifiers)
                return;
            if (modifiers != Keyboard.Modifiers)
                return;
            border.Cursor = Cursors.Hand;
            startMousePosition = e.GetPosition(border);
            Point p = transform.Offset;
            startOffset = new Point(p.X, p.Y);
            isMouseDown = true;
            Trace.WriteLine("Start Draging (original move current) at:" + DateTime.Now);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!isMouseDown)
                return;
            if (!isDragging)
            {
                isDragging = true;
                element.Cursor = Cursors.Hand;
                // SubTree capture keeps move and release events coming to the element after the
                // cursor leaves it.
                Mouse.Capture(element, CaptureMode.SubTree);
            }
            PanBy(startMousePosition - e.GetPosition(border));
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                Mouse.Capture(element, CaptureMode.None);
                // Only a real drag consumes the release; a click without movement leaves it
                // unhandled.
                e.Handled = true;
                element.Cursor = Cursors.Arrow;
                isDragging = false;
            }
            isMouseDown = false;
        }

        public void PanBy(Vector delta)
        {
            // The offset follows the cursor: pressed at (100,50) and now at (130,40), delta is
            // (-30,10), so the offset becomes startOffset plus (30,-10).
            transform.Offset = new Point(startOffset.X - delta.X, startOffset.Y - delta.Y);
            element.InvalidateVisual();
        }
    }
}
