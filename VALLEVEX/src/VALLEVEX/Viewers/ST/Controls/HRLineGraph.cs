/*
 * Draws the graph as stroked lines, with the noisy-region rendering underneath, and leaves a gap
 * wherever a point's Y is NaN. Each render builds one StreamGeometry from FilteredPoints, shifted
 * by Offset when IsTranslated is set.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace VALLEVEX.Viewers.ST.Controls
{
    public partial class HRLineGraph : LineGraph
    {
        protected override void OnRenderCore(DrawingContext dc, RenderState state)
        {
            if (DataSource == null) return;
            if (FilteredPoints.HasPoints)
            {
                if (IsTranslated)
                    dc.PushTransform(new TranslateTransform(Offset.X, Offset.Y));
                DDDNoisyRegionsRenderFor.RenderNR(dc, RenderSize);
                Pen dpb_cap = LinePen;
                // A NaN Y here makes the first valid point open a figure instead of drawing a line
                // to it.
                Point lastPoint = new Point(0, double.NaN);
                var streamGeometry = new StreamGeometry();
                using (StreamGeometryContext ctx = streamGeometry.Open())
                {
                    #region Building the lines

                    foreach (var point in FilteredPoints)
                    {
                        // For Y values 1, NaN, 3, 4 this gives two figures: the lone point 1, then
                        // a segment from 3 to 4.
                        if (Double.IsNaN(point.Y))
                        {
                            lastPoint = point;
                            continue;
                        }
                        if (double.IsNaN(lastPoint.Y))
                        {
                            // The figure is neither filled nor closed, so each run stays an open
                            // polyline.
                            ctx.BeginFigure(point, false, false);
                        }
                        else
                        {
                            ctx.LineTo(point, true, true);
                        }
                        lastPoint = point;
                    }

                    #endregion Building the lines
                }
                streamGeometry.Freeze();
                // The null brush means the geometry is stroked with the pen only.
                dc.DrawGeometry(null, dpb_cap, streamGeometry);
                // This removes the translation pushed at the start.
                if (IsTranslated)
                {
                    dc.Pop();
                }
            }
        }

        public HRLineGraph()
        {
            InitializeGraph(this);
        }
    }
}
