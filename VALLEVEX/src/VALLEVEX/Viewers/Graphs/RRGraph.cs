using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Static;
using static VALLEVEX.Data.Static.Collections;

namespace VALLEVEX.Viewers.Graphs
{
    /// <summary>
    /// RR trend of the recording: the RR interval of every beat over time (0 to 2 s high), with a
    /// marker at the current position. A click moves the position to the beat under the cursor.
    /// </summary>
    public class RRGraph : FrameworkElement
    {
        /// <summary>Highest RR shown, in milliseconds.</summary>
        private const double MaxRrInMs = 2000.0;

        public static readonly DependencyProperty CurrentBeatRefSampleProperty =
            DependencyProperty.Register(nameof(CurrentBeatRefSample), typeof(long), typeof(RRGraph),
                new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public long CurrentBeatRefSample
        {
            get => (long)GetValue(CurrentBeatRefSampleProperty);
            set => SetValue(CurrentBeatRefSampleProperty, value);
        }

        public RRGraph()
        {
            ClipToBounds = true;
            Nerves.BeatDeletedEventHandler += (a, b) => Refresh();
        }

        public void Refresh()
        {
            InvalidateVisual();
        }

        /// <summary>Moves to the next longer (up) or shorter RR interval.</summary>
        public void NextRR(bool up)
        {
            CurrentBeatRefSample = GlobalRRCollection.NextRR(up);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
            BeatCollection beats = GlobalBeatsList;
            if (!FileData.IsInitialized || FileData.ChannelLength <= 0 || beats == null || beats.Count < 2 || !(ActualWidth > 0))
                return;

            double xScale = ActualWidth / FileData.ChannelLength;
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                for (int i = 1; i < beats.Count; i++)
                {
                    double y = ActualHeight - Math.Min(beats[i].rrINmS, MaxRrInMs) / MaxRrInMs * ActualHeight;
                    var point = new Point(beats[i].refSample * xScale, y);
                    if (i == 1)
                        context.BeginFigure(point, false, false);
                    else
                        context.LineTo(point, true, false);
                }
            }
            geometry.Freeze();
            drawingContext.DrawGeometry(null, new Pen(Brushes.Blue, 1), geometry);

            double markerX = CurrentBeatRefSample * xScale;
            drawingContext.DrawLine(new Pen(Brushes.Red, 1), new Point(markerX, 0), new Point(markerX, ActualHeight));
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (!FileData.IsInitialized || GlobalBeatsList == null || GlobalBeatsList.Count == 0 || !(ActualWidth > 0))
                return;
            long sample = (long)(e.GetPosition(this).X / ActualWidth * FileData.ChannelLength);
            int index = GlobalBeatsList.IndexOf(sample);
            if (index >= 0 && index < GlobalBeatsList.Count)
                CurrentBeatRefSample = GlobalBeatsList[index].refSample;
        }
    }
}
