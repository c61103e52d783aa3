using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Four corner handles on an element (an image put into the summary template); dragging a
    /// handle changes the element's width and height.
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        const double HandleSize = 8;
        const double MinimumSize = HandleSize * 2;

        readonly VisualCollection visualChildren;
        readonly Thumb topLeft, topRight, bottomLeft, bottomRight;

        public ResizingAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            visualChildren = new VisualCollection(this);

            topLeft = CreateHandle(Cursors.SizeNWSE, -1, -1);
            topRight = CreateHandle(Cursors.SizeNESW, 1, -1);
            bottomLeft = CreateHandle(Cursors.SizeNESW, -1, 1);
            bottomRight = CreateHandle(Cursors.SizeNWSE, 1, 1);
        }

        /// <summary>
        /// horizontal / vertical: -1 when the handle sits on the left / top edge, 1 on the right /
        /// bottom edge; dragging away from the element makes it larger.
        /// </summary>
        Thumb CreateHandle(Cursor cursor, int horizontal, int vertical)
        {
            Thumb handle = new Thumb();
            handle.Width = HandleSize;
            handle.Height = HandleSize;
            handle.Cursor = cursor;
            handle.DragDelta += delegate(object sender, DragDeltaEventArgs e)
            {
                FrameworkElement element = AdornedElement as FrameworkElement;
                if (element == null)
                    return;

                double width = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
                double height = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;

                element.Width = Math.Max(width + horizontal * e.HorizontalChange, MinimumSize);
                element.Height = Math.Max(height + vertical * e.VerticalChange, MinimumSize);
            };
            visualChildren.Add(handle);
            return handle;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double width = AdornedElement.DesiredSize.Width;
            double height = AdornedElement.DesiredSize.Height;
            double half = HandleSize / 2;

            topLeft.Arrange(new Rect(-half, -half, HandleSize, HandleSize));
            topRight.Arrange(new Rect(width - half, -half, HandleSize, HandleSize));
            bottomLeft.Arrange(new Rect(-half, height - half, HandleSize, HandleSize));
            bottomRight.Arrange(new Rect(width - half, height - half, HandleSize, HandleSize));

            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get { return visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }
    }
}
