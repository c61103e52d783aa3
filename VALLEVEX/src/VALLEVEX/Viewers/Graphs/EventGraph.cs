using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using static VALLEVEX.Data.Static.Collections;

namespace VALLEVEX.Viewers.Graphs
{
    /// <summary>
    /// Where the events of one type lie in the recording: a bar per event over the time axis, with
    /// a marker at the current position. A click moves the position to the event under the
    /// cursor, or to the clicked time.
    /// </summary>
    public class EventGraph : FrameworkElement
    {
        public static readonly DependencyProperty EventTypeProperty =
            DependencyProperty.Register(nameof(EventType), typeof(EventType), typeof(EventGraph),
                new FrameworkPropertyMetadata(EventType.Not_Event, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CurrentBeatRefSampleProperty =
            DependencyProperty.Register(nameof(CurrentBeatRefSample), typeof(long), typeof(EventGraph),
                new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public EventType EventType
        {
            get => (EventType)GetValue(EventTypeProperty);
            set => SetValue(EventTypeProperty, value);
        }

        public long CurrentBeatRefSample
        {
            get => (long)GetValue(CurrentBeatRefSampleProperty);
            set => SetValue(CurrentBeatRefSampleProperty, value);
        }

        public EventGraph()
        {
            ClipToBounds = true;
        }

        public void Refresh()
        {
            InvalidateVisual();
        }

        private EventCollection FindCollection()
        {
            if (GlobalEventCollectionList == null)
                return null;
            EventType type = EventType;
            return GlobalEventCollectionList.Find(c => c.eventType == type);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(RenderSize));
            if (!FileData.IsInitialized || FileData.ChannelLength <= 0 || !(ActualWidth > 0))
                return;

            double xScale = ActualWidth / FileData.ChannelLength;
            EventCollection events = FindCollection();
            if (events != null)
            {
                foreach (EventObj eventObj in events)
                {
                    double x = eventObj.startSample * xScale;
                    // Short events still get a one-pixel bar.
                    double width = System.Math.Max(1.0, (eventObj.endSample - eventObj.startSample) * xScale);
                    drawingContext.DrawRectangle(eventObj.print ? Brushes.DarkOrange : Brushes.SteelBlue, null,
                        new Rect(x, 0, width, ActualHeight));
                }
            }

            double markerX = CurrentBeatRefSample * xScale;
            drawingContext.DrawLine(new Pen(Brushes.Red, 1), new Point(markerX, 0), new Point(markerX, ActualHeight));
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (!FileData.IsInitialized || !(ActualWidth > 0))
                return;
            long sample = (long)(e.GetPosition(this).X / ActualWidth * FileData.ChannelLength);
            EventCollection events = FindCollection();
            if (events != null)
            {
                // Within two pixels of an event counts as on it.
                long tolerance = (long)(2 * FileData.ChannelLength / ActualWidth);
                EventObj hit = events.Find(ev => sample >= ev.startSample - tolerance && sample <= ev.endSample + tolerance);
                if (hit != null)
                    sample = hit.startSample;
            }
            CurrentBeatRefSample = sample;
        }
    }
}
