/*
 * Turns the strip viewer's caliper into actions and keeps its on-screen decorations in step. The
 * caliper's StartSample and EndSample drive everything here: they pick the HR window for the
 * single maximum or minimum HR event, and the sample range for user events and noisy regions, all
 * stored in the shared global Collections. Zoom, time and caliper text are WPF adorners, and each
 * update removes any adorner of the same type before adding a fresh one. Handlers that edit
 * collections save and restore or set ActualSample, then refresh the event view or redraw the
 * strips.
 */
namespace VALLEVEX.Viewers.StripViewer
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using VALLEVEX.Data;
    using VALLEVEX.Data.Collections;
    using VALLEVEX.Data.Objects;
    using VALLEVEX.Data.Static;
    using VALLEVEX.Viewers;
    using VALLEVEX.Viewers.StripViewer.Controls;

    /// <summary>
    /// Interaction logic for StripViewer.xaml
    /// </summary>
    public partial class StripViewer : UserControl
    {
        /// <summary>
        /// Only the first collection in GlobalEventCollectionList whose eventType is Max_HR is
        /// rebuilt. It and the kept Max_HR list are emptied, one maximum over the caliper window of
        /// GlobalHRCollection is added and also recorded with SetMaximum, and the loop stops. With
        /// no such collection, only the view refresh and the move of ActualSample happen.
        /// </summary>
        void ApplyMaxHrEvents(object sender, RoutedEventArgs e)
        {
            EventObj item;

            GetSelectedIndex(MainWindow.Instance.EventViewer.EventsList);
            foreach (EventCollection analysisChannelsCollection in Collections.GlobalEventCollectionList)
            {
                if (analysisChannelsCollection.eventType != EventType.Max_HR)
                    continue;

                // Clearing both lists before the single Add leaves that collection holding just
                // the new maximum event.
                analysisChannelsCollection.Clear();
                Collections.GlobalKeptEventCollectionList[EventType.Max_HR].Clear();
                // The length passed is EndSample minus StartSample; the caliper sets EndSample
                // from StartSample plus its width, so the length is never negative.
                item = (EventObj)GetMaximumEvent(Collections.GlobalHRCollection, caliper.StartSample, caliper.EndSample - caliper.StartSample);
                analysisChannelsCollection.Add(item);
                Collections.GlobalHRCollection.SetMaximum(item);
                break;
            }
            UpdateEventView(MainWindow.Instance.EventViewer);
            // After the refresh, the viewer's position is moved to the caliper's end sample.
            ActualSample = caliper.EndSample;
        }

        /// <summary>
        /// Works like ApplyMaxHrEvents but for Min_HR, using GetMinimumEvent and SetMinimum.
        /// </summary>
        void ApplyMinHrEvents(object sender, RoutedEventArgs e)
        {
            EventObj item;

            GetSelectedIndex(MainWindow.Instance.EventViewer.EventsList);
            foreach (EventCollection analysisChannelsCollection in Collections.GlobalEventCollectionList)
            {
                if (analysisChannelsCollection.eventType != EventType.Min_HR)
                    continue;

                analysisChannelsCollection.Clear();
                Collections.GlobalKeptEventCollectionList[EventType.Min_HR].Clear();
                // As with the maximum, the length is taken from the caliper's ends.
                item = (EventObj)GetMinimumEvent(Collections.GlobalHRCollection, caliper.StartSample, caliper.EndSample - caliper.StartSample);
                analysisChannelsCollection.Add(item);
                Collections.GlobalHRCollection.SetMinimum(item);
                break;
            }

            UpdateEventView(MainWindow.Instance.EventViewer);
            ActualSample = caliper.EndSample;
        }

        /// <summary>
        /// Intersects the infinite lines through each Line's two endpoints, not the segments, so
        /// the point may lie outside both. Returns null when both lines are vertical.
        /// </summary>
        private Point? GetLineIntersection(Line line1, Line line2)
        {
            double m1, m2;

            double dx1 = line1.X2 - line1.X1;
            double dx2 = line2.X2 - line2.X1;

            // Line1 is vertical, so x is fixed at its X1 and y comes from line2's point-slope
            // form. For example, line1 at x=3 and line2 from (0,1) to (2,5) give m2=2 and
            // y=2*3-2*0+1=7.
            if (dx1 == 0.0)
            {
                if (dx2 == 0.0) { return null; }

                double x = line1.X1;
                m2 = (line2.Y2 - line2.Y1) / dx2;

                double y = m2 * x - m2 * line2.X1 + line2.Y1;

                return new Point(x, y);
            }
            if (dx2 == 0.0)
            {
                if (dx1 == 0.0) { return null; }

                double x = line2.X1;
                m1 = (line1.Y2 - line1.Y1) / dx1;

                double y = m1 * x - m1 * line1.X1 + line1.Y1;

                return new Point(x, y);
            }

            // y = m1 * x + b1
            m1 = (line1.Y2 - line1.Y1) / dx1;
            m2 = (line2.Y2 - line2.Y1) / dx2;

            double x3 = (m1 * line1.X1 - m2 * line2.X1 - line1.Y1 + line2.Y1) / (m1 - m2);
            double y3 = m1 * x3 - m1 * line1.X1 + line1.Y1;

            return new Point(x3, y3);
        }

        #region Methods

        /// <summary>
        /// Plus on the main keyboard or numpad raises Zoom by 0.25, minus lowers it by 0.25, and
        /// Escape resets it to 1. Other keys do nothing.
        /// </summary>
        void HandleZoomKey(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.OemPlus) || (e.Key == Key.Add))
            {
                Zoom += 0.25;
            }
            else if ((e.Key == Key.OemMinus) || (e.Key == Key.Subtract))
            {
                Zoom -= 0.25;
            }
            else if ((e.Key == Key.Escape))
            {
                Zoom = 1;
            }
        }

        /// <summary>
        /// Shows the current Zoom on the element. After any earlier ZoomTextAdorner is removed, one
        /// new one is added, and clicking it resets Zoom to 1.
        /// </summary>
        private void AddZoomTextAdorners(UIElement element)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            Adorner[] adorners = layer.GetAdorners(element);

            // GetAdorners returns null when the element has no adorners, so there is nothing to
            // remove.
            if (null == adorners)
            {
                ZoomTextAdorner adorner = new ZoomTextAdorner(element, Zoom);
                adorner.MouseDown += ResetZoomOnMouseDown;
                layer.Add(adorner);
                return;
            }

            foreach (var item in adorners)
            {
                if (item is ZoomTextAdorner)
                {
                    layer.Remove(item);
                }
            }

            ZoomTextAdorner adorner1 = new ZoomTextAdorner(element, Zoom);
            adorner1.MouseDown += ResetZoomOnMouseDown;
            layer.Add(adorner1);
        }

        void ResetZoomOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Zoom = 1;
        }

        /// <summary>
        /// Add TextBlock Time to Ecghb or Ecg1/Ecg2 grid
        /// </summary>
        private void AddTimeTextAdorner(UIElement element, string time)
        {
            // Same replace pattern as the zoom adorner. Any TimeTextAdorner on the element is
            // removed, while other adorner types stay.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            Adorner[] adorners = layer.GetAdorners(element);

            if (null == adorners)
            {
                layer.Add(new TimeTextAdorner(element, time));
                return;
            }

            foreach (var item in adorners)
            {
                if (!(item is TimeTextAdorner))
                    continue;
                layer.Remove(item);
            }

            layer.Add(new TimeTextAdorner(element, time));
        }

        /// <summary>
        ///  Add Caliper Time to Ecghb or Ecg1/Ecg2 grid
        /// </summary>
        private void UpdateCaliperAdorner(UIElement element, string time, Point startPoint)
        {
            // Only CaliperAdorner instances are removed. The new one is added whether or not the
            // element had adorners before.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            Adorner[] adorners = layer.GetAdorners(element);

            if (adorners != null)
            {
                foreach (var item in adorners)
                {
                    CaliperAdorner ca = item as CaliperAdorner;
                    if (ca != null)
                        layer.Remove(item);
                }
            }

            layer.Add(new CaliperAdorner(element, time, startPoint, true));
        }

        void ShowEventsInCaliperRange(object sender, RoutedEventArgs e)
        {
            long startSample, endSample;
            long actualSample = ActualSample;

            // The caliper can be dragged either way, so its ends are ordered first. For example,
            // StartSample 500 and EndSample 200 give the range 200 to 500.
            if (caliper.StartSample > caliper.EndSample)
            {
                endSample = caliper.StartSample;
                startSample = caliper.EndSample;
            }
            else
            {
                startSample = caliper.StartSample;
                endSample = caliper.EndSample;
            }

            AddUserEventAt(MainWindow.Instance.EventViewer, startSample, endSample);
            // The position saved before the call is restored, so adding the event leaves the view
            // where it was.
            ActualSample = actualSample;
        }

        void AddNoisyRegionFromCaliper(object sender, RoutedEventArgs e)
        {
            var actualSample = ActualSample;
            // Same ordering as ShowEventsInCaliperRange, done with conditionals: the smaller end
            // becomes the start and the larger the end.
            var startSample = caliper.StartSample > caliper.EndSample ? caliper.EndSample : caliper.StartSample;
            
            var endSample = caliper.StartSample > caliper.EndSample ? caliper.StartSample : caliper.EndSample;
            Collections.AddNoisyRegion(startSample,endSample, true, true, Collections.NoisyRegionCollectionType.Both);
            
            ActualSample = actualSample;
            // Redraws the strips after the position is restored, so the new noisy region appears.
            RenderStrips();
        }

        /// <summary>
        /// Sets every caliper-related menu item and separator listed here to Collapsed. Nothing in
        /// this method shows them again.
        /// </summary>
        internal void UpdateContextMenuVisibility()
        {
            caliperContextMenuDelete.Visibility = Visibility.Collapsed;
            changeRangeAnnotationMenuItem.Visibility = Visibility.Collapsed;
            sepCaliperSetMaxMin.Visibility = Visibility.Collapsed;
            addUserEventMenuItem.Visibility = Visibility.Collapsed;
            addUserSeparator.Visibility = Visibility.Collapsed;
            addNoisyMenuItem.Visibility = Visibility.Collapsed;
            addNoisySeparatorItem.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region TwoChannelsSelect
        /// <summary>
        /// Entry i sets the CheckBox at index i in chnnelsCombo, so the combo needs at least as
        /// many items as the list, each a CheckBox.
        /// </summary>
        internal void SetChannelCheckStates(List<bool> channelsToAnalysis)
        {
            for (var i = 0; i < channelsToAnalysis.Count; i++)
            {
                (chnnelsCombo.Items[i] as CheckBox).IsChecked = channelsToAnalysis[i];
            }

            // Runs once, after all boxes are set, so the analysis channels are rebuilt from the
            // final states.
            UpdateAnalysisChannelsCollection();
        }
        #endregion

        #region DockStuff
        private void OnDockPanelMouseUp(object sender, MouseButtonEventArgs e)
        {
            FocusDockPanel();
        }
        private void OnDockPanelMouseDown(object sender, MouseButtonEventArgs e)
        {
            FocusDockPanel();
        }
        private void FocusDockPanel()
        {
            // Focus only succeeds on a focusable element, so Focusable is set first.
            stripViewerDockPanel.Focusable = true;
            stripViewerDockPanel.Focus();
        }
        #endregion
    }
}
