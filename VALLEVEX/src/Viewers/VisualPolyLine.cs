using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Viewers
{
    /// <summary>
    /// A light polyline: its Points are drawn with one frozen pen when the element renders. It
    /// takes no room in layout and is not hit-tested.
    /// </summary>
    public class VisualPolyLine : FrameworkElement
    {
        public IList<Point> Points;
        public SolidColorBrush _stroke;
        public Pen _pen;

        public VisualPolyLine(SolidColorBrush Stroke, string name)
        {
            _stroke = Stroke;
            Name = name;
            Focusable = false;
            IsHitTestVisible = false;
            ClipToBounds = false;
            Points = new Collection<Point>();
            // The pen is one unit wide with bevel joins, frozen like the other polylines' pens.
            _pen = new Pen(Stroke, 1) { LineJoin = PenLineJoin.Bevel }.GetAsFrozen() as Pen;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A line needs two points; fewer draw nothing.
            if (Points.Count < 2)
                return;

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(Points[0], false, false);
                for (int i = 1; i < Points.Count; i++)
                    context.LineTo(Points[i], true, false);
            }
            geometry.Freeze();
            drawingContext.DrawGeometry(null, _pen, geometry);
        }
    }
}
