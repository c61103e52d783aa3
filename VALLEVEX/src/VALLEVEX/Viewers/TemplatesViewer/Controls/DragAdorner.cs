namespace VALLEVEX.Viewers.TemplatesViewer.Controls
{
    /// <summary>
    /// Shows a see-through copy of a dragged element over the drag scope. LeftOffset and TopOffset
    /// place the copy, in the scope's coordinates.
    /// </summary>
    public class DragAdorner : System.Windows.Documents.Adorner
    {
        private readonly System.Windows.UIElement _child;
        private double _leftOffset;
        private double _topOffset;

        /// <param name="owner">The element whose adorner layer shows the copy.</param>
        /// <param name="adornElement">The dragged element.</param>
        /// <param name="useVisualBrush">True paints the element's look; false shows a plain box of its size.</param>
        /// <param name="opacity">Opacity of the copy.</param>
        public DragAdorner(System.Windows.UIElement owner, System.Windows.UIElement adornElement,
            bool useVisualBrush, double opacity)
            : base(owner)
        {
            System.Diagnostics.Debug.Assert(owner != null);
            System.Diagnostics.Debug.Assert(adornElement != null);
            System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle();
            rectangle.RadiusX = 3;
            rectangle.RadiusY = 3;
            rectangle.Width = adornElement.RenderSize.Width;
            rectangle.Height = adornElement.RenderSize.Height;
            if (useVisualBrush)
            {
                // The brush paints the element's current look.
                rectangle.Fill = new System.Windows.Media.VisualBrush(adornElement);
            }
            else
            {
                rectangle.Fill = System.Windows.SystemColors.HighlightBrush;
            }
            rectangle.Opacity = opacity;
            _child = rectangle;
            AddVisualChild(_child);
            IsHitTestVisible = false;
        }

        public double LeftOffset
        {
            get { return _leftOffset; }
            set
            {
                _leftOffset = value;
                UpdatePosition();
            }
        }

        public double TopOffset
        {
            get { return _topOffset; }
            set
            {
                _topOffset = value;
                UpdatePosition();
            }
        }

        private void UpdatePosition()
        {
            System.Windows.Documents.AdornerLayer layer = Parent as System.Windows.Documents.AdornerLayer;
            if (layer != null)
                layer.Update(AdornedElement);
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            _child.Arrange(new System.Windows.Rect(_child.DesiredSize));
            return finalSize;
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return _child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        public override System.Windows.Media.GeneralTransform GetDesiredTransform(System.Windows.Media.GeneralTransform transform)
        {
            System.Windows.Media.GeneralTransformGroup result = new System.Windows.Media.GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new System.Windows.Media.TranslateTransform(_leftOffset, _topOffset));
            return result;
        }
    }
}
