/*
 * Handles mouse input on the strip canvas for three gestures: a right-button drag with Shift held
 * draws a caliper, a middle-button drag pans the signal, and a beat step jumps to the next beat.
 * BeginCaliperDrag stores the drag origin and starting sample and takes mouse capture.
 * OnStripMouseMove then either sizes the caliper and calls RefreshLayout, or pans by moving
 * ActualSample. RefreshLayout rebuilds the caliper's sample range and time text, then redraws the
 * amplitude markers and labels for each checked channel. OnStripMouseDown sets the beat menu items
 * from the beats currently on screen and releases any mouse capture.
 */
namespace VALLEVEX.Viewers.StripViewer {
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using DisplayMetrics;
    using VALLEVEX.Data.Static;
    #endregion
    #region Partial Class
    public partial class StripViewer {

        /// <summary>
        /// MouseDown nello Strip
        /// </summary>
        private void OnStripMouseDown(object sender, MouseButtonEventArgs e) {
            // The context gets the viewer and, below, the number of samples on screen, so that
            // IsBeatOnScreen can test each beat.
            var context = new ClickContext {Viewer = this};
            pointerPosition = e.GetPosition(stripCanvas);
            ResetPointerTarget(stripCanvas, null);
            // The canvas width divided by the value TransformValueForChannel returns for Scale and
            // the sample rate, truncated to an int.
            context.samplesonscreen = (int)(stripCanvas.ActualWidth / TransformValueForChannel(Scale, FileData.SampleRate));
            var beats = Collections.GlobalBeatsList.FindAll(context.IsBeatOnScreen);
            // Delete needs at least one beat on screen and more than two beats in the global list.
            deleteBeatMenuItem.IsEnabled = beats.Count > 0 && Collections.GlobalBeatsList.Count > 2;
            changeAnnotationMenuItem.IsEnabled = showInTemplateMenuItem.IsEnabled = beats.Count != 0;

            // With Shift held the event is marked handled, so it stops bubbling to later handlers.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                e.Handled = true;

            // A click while the caliper holds capture only ends that capture and skips the canvas
            // release below.
            if (caliper.IsMouseCaptured) {
                caliper.ReleaseMouseCapture();
                return;
            }

            if (stripCanvas.IsMouseCaptured)
                stripCanvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// Inizio del trascinamento nello Strip
        /// </summary>
        private void BeginCaliperDrag(object sender, MouseButtonEventArgs e) {
            // Y is -10 to match the caliper's top edge set in OnStripMouseMove; only X is used
            // later.
            dragOrigin = new Point(e.GetPosition(stripCanvas).X, -10d);
            // Kept so panning can add its offset to the sample that was showing when the drag
            // began.
            dragStartSample = ActualSample;
            // The canvas must hold capture for middle-button panning, which OnStripMouseMove
            // checks.
            if (!ReferenceEquals(GetMouseTarget(), caliper))
                stripCanvas.CaptureMouse();
            else
                caliper.CaptureMouse();
        }

        /// <summary>
        /// MouseMove nel controllo Strip
        /// </summary>
        private void OnStripMouseMove(object sender, MouseEventArgs e) {
            if (!FileData.IsInitialized)
                return;

            if (e.RightButton == MouseButtonState.Pressed &&
                (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) {
                var current = e.GetPosition(stripCanvas);
                Panel.SetZIndex(caliper, 90);
                IsCaliperVisible = true;
                stripCanvas.Cursor = Cursors.Cross;
                double range;
                double start;
                // Orders the two X values so start is the left edge and range is the right edge,
                // not a width. For example, origin 200 and current 150 give start 150, range 200
                // and a width of 50.
                if (dragOrigin.X < current.X) {
                    start = dragOrigin.X;
                    range = current.X;
                }
                else {
                    start = current.X;
                    range = dragOrigin.X;
                }

                var position = -10d;
                // The caliper runs from 10 px above the canvas to 20 px below it, so its height is
                // ActualHeight + 30.
                var location = stripCanvas.ActualHeight + 20d;
                var width = range - start;
                var height = location - position;
                caliper.SetValue(Canvas.TopProperty, position);
                caliper.SetValue(Canvas.LeftProperty, start);
                caliper.Width = Math.Abs(width);
                caliper.Height = Math.Abs(height);
                Panel.SetZIndex(caliper, 90);
                // Passes the right edge, not the width, as RefreshLayout expects left and right
                // abscissas.
                RefreshLayout(start, range);
                return;
            }

            // Panning needs the middle button, canvas capture from BeginCaliperDrag, and Zoom
            // equal to 1.
            if (e.MiddleButton != MouseButtonState.Pressed || !stripCanvas.IsMouseCaptured || Zoom != 1)
                return;

            stripCanvas.Cursor = Cursors.Hand;
            // Dragging right makes the increment negative, so ActualSample moves back in time.
            var increment = dragOrigin.X - e.GetPosition(stripCanvas).X;
            var millimeters = ScreenMetrics.WidthPixelsToMillimeters(increment);
            // Millimetres divided by Scale, times the sample rate, gives a sample offset. For
            // example, 10 mm with Scale 25 and rate 500 gives 10 / 25 * 500 = 200 samples.
            ActualSample = dragStartSample + (long)(millimeters / Scale * GetSampleRate());
        }

        /// <summary>
        /// Crea il marker di un punto dell'onda
        /// </summary>
        private Ellipse CreateMarker() {
            var marker = new Ellipse {
                                         Fill = Brushes.Blue,
                                         Width = 6,
                                         Height = 6,
                                         Cursor = Cursors.Arrow,
                                         Opacity = 0.8
                                     };

            // Z-index -1 puts the marker under siblings with the default z-index of 0.
            Panel.SetZIndex(marker, -1);

            return marker;
        }

        /// <summary>
        /// Crea un'etichetta di testo
        /// </summary>
        private UIElement CreateLabel(string text, double x1, double y1) {
            var tb = new TextBlock();
            ApplyLabelBrush(tb, GetLabelBrush());
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.HorizontalAlignment = HorizontalAlignment.Center;
            tb.Text = text;
            tb.Foreground = SystemColors.WindowTextBrush;
            var border = new Border();
            border.VerticalAlignment = VerticalAlignment.Center;
            border.HorizontalAlignment = HorizontalAlignment.Center;
            // The label is placed through its Margin, not through Canvas.Left and Canvas.Top.
            border.Margin = new Thickness(x1, y1, 0, 0);
            border.BorderThickness = new Thickness(1, 1, 1, 1);
            border.Child = tb;
            border.Cursor = Cursors.Arrow;
            Panel.SetZIndex(border, 99);
            return border;
        }

        /// <summary>
        /// Aggiorna caliper, marker ed etichette di ampiezza
        /// </summary>
        /// <param name="left">ascissa del bordo sinistro del caliper</param>
        /// <param name="right">ascissa del bordo destro del caliper</param>
        private void RefreshLayout(double left, double right) {
            if (!IsCaliperVisible)
                return;

            SetCaliperText(caliper, string.Format(Resources2.StringTable.GetString(124386),
                                                  TransformValue(caliper.ActualWidth) / Scale * 1000d, footerText));
            // For example, 2000 samples on screen over a 1000 px canvas gives 2 samples per pixel.
            // A caliper at left 100 with sampleBase 5000 starts at sample 5200, and a width of 50
            // px ends it 100 samples later, at 5300.
            var samplesPerPixel = SamplesOnScreen / stripCanvas.ActualWidth;
            var start = (long)((double)caliper.GetValue(Canvas.LeftProperty) * samplesPerPixel + sampleBase);
            // A negative start is clamped to sample 0.
            start = start > -1 ? start : 0;
            var length = (long)(caliper.ActualWidth * samplesPerPixel);
            caliper.StartSample = (int)start;
            caliper.EndSample = (int)(start + length);
            var duration = (int)ComputeDuration(start, length);
            // The duration text is appended only when the computed duration is positive; otherwise
            // an empty string is added.
            caliper.MsText = (string)ConcatStrings(GetCaliperText(caliper),
                                                   duration > 0
                                                       ? duration.ToString((string)FormatString(string.Concat(headerText, (string)GetLocalizedString(124414), firstLabel), new object[0]))
                                                       : string.Empty);

            // Markers and labels from the previous call are removed first, so they don't pile up
            // on the canvas during a drag.
            foreach (var marker in gainItems)
                stripCanvas.Children.Remove(marker);
            gainItems.Clear();
            foreach (var label in labels)
                stripCanvas.Children.Remove(label);
            labels.Clear();

            // Without traces, the method stops with the old markers and labels already cleared.
            if (channelTraces == null || channelTraces.Length <= 0)
                return;

            var channel = 0;
            var visibleChannel = 0;
            // channel counts every combo item and indexes channelTraces, so each item needs a
            // trace at its position. visibleChannel counts only the drawn channels and picks that
            // channel's marker pair in gainItems, at indexes 2n and 2n+1.
            foreach (CheckBox channelBox in chnnelsCombo.Items) {
                var trace = channelTraces[channel];
                // Both caliper edges must fall between 0 and the X of the trace's last point.
                if (channelBox.IsChecked.Value && left >= 0 && left <= trace.Last().X &&
                    right >= 0 && right <= trace.Last().X) {
                    gainItems.Add(CreateMarker());
                    gainItems.Add(CreateMarker());
                    Ellipse leftMarker = null;
                    var leftLevel = 0d;

                    // Finds the first segment that spans the left edge and crosses it with a
                    // vertical line at that X to get the trace's height there.
                    for (var i = 0; i < trace.Count - 1; i++) {
                        if (!(trace[i].X <= left) || !(trace[i + 1].X >= left))
                            continue;
                        var segment = new Line {X1 = trace[i].X, X2 = trace[i + 1].X, Y1 = trace[i].Y, Y2 = trace[i + 1].Y};
                        var cursorLine = new Line {X1 = left, X2 = left, Y1 = 0d, Y2 = stripCanvas.ActualHeight};
                        var crossing = GetLineIntersection(segment, cursorLine);
                        if (!crossing.HasValue)
                            continue;
                        leftMarker = (Ellipse)gainItems[visibleChannel * 2];
                        leftMarker.Margin = new Thickness(left - leftMarker.Width / 2d, crossing.Value.Y - leftMarker.Height / 2d, 0d, 0d);
                        leftLevel = crossing.Value.Y;
                        break;
                    }

                    // The right marker and the label are placed only if a crossing was found at
                    // the left edge.
                    if (leftMarker != null) {
                        for (var i = 0; i < trace.Count - 1; i++) {
                            if (!(trace[i].X <= right) || !(trace[i + 1].X >= right))
                                continue;
                            var segment = new Line {X1 = trace[i].X, X2 = trace[i + 1].X, Y1 = trace[i].Y, Y2 = trace[i + 1].Y};
                            var cursorLine = new Line {X1 = right, X2 = right, Y1 = stripCanvas.ActualHeight, Y2 = 0d};
                            var crossing = GetLineIntersection(segment, cursorLine);
                            if (!crossing.HasValue)
                                continue;
                            var rightMarker = (Ellipse)gainItems[visibleChannel * 2 + 1];
                            rightMarker.Margin = new Thickness(right - rightMarker.Width / 2d, crossing.Value.Y - rightMarker.Height / 2d, 0d, 0d);
                            // WPF Y grows downward, so leftLevel minus the right Y is positive
                            // when the right point sits higher. The scaled difference is divided
                            // by Gain.
                            var text = string.Format((string)GetLocalizedString(124424),
                                                     ApplyScaleTransform(leftLevel - crossing.Value.Y) / Gain, amplitudeLabelFormat);
                            // The label sits 49 px right of the right edge and 10 px above the
                            // crossing.
                            labels.Add(CreateLabel(text, right + 49d, crossing.Value.Y - 10d));
                            break;
                        }
                    }
                    visibleChannel++;
                }
                channel++;
            }

            foreach (var marker in gainItems)
                stripCanvas.Children.Add(marker);

            // Dividing by the canvas render transform's scale factors cancels that scaling for the
            // labels, so their text keeps its size.
            var transform = new MatrixTransform(1.0 / stripCanvas.RenderTransform.Value.M11, 0, 0,
                                                1d / stripCanvas.RenderTransform.Value.M22, 1, 1);
            foreach (var p in labels) {
                p.RenderTransform = transform;
                stripCanvas.Children.Add(p);
            }
        }

        /// <summary>
        /// Abilatizione visualizzazione intervalli RR
        /// </summary>
        private void ToggleRRVisibility(object sender, RoutedEventArgs e) {
            IsRRVisible = !IsRRVisible;
        }

        /// <summary>
        /// Sposta la visualizzazione al battito successivo
        /// </summary>
        private bool MoveToNextBeat() {
            var previousIndex = Collections.GlobalBeatsList.IndexOf(ActualSample);

            // At the last beat the view stays put and false is returned.
            if (previousIndex + 1 >= Collections.GlobalBeatsList.Count)
                return false;

            ActualSample = Collections.GlobalBeatsList[(int)previousIndex + 1].refSample;

            return true;
        }
    }
    #endregion
}
