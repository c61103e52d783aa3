/*
 * Draws the millimetre grids and markers for a multi-channel strip display and turns keyboard,
 * wheel and mouse input into beat navigation, beat editing and seeking. Grid lines go onto WPF
 * canvases as Line shapes stacked by z-index, or into one GDI+ bitmap that is frozen and shown as
 * an Image. Input handlers act only when the strip canvas has a context menu, and keyboard input
 * also needs the canvas to hold focus, which a mouse press gives it. A double-click seeks to the
 * nearest beat, while a single press records a drag origin and captures the mouse until the button
 * is released.
 */
namespace VALLEVEX.Viewers.StripViewer
{
    using PanInteraction;
    using DisplayMetrics;
    using VALLEVEX.Controls;
    using VALLEVEX.Data;
    using VALLEVEX.Data.Static;
    using Rendering;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    
    public partial class StripViewer : UserControl
    {
        #region Member functions
        /// <summary>
        /// Draws a 12-pixel-wide step pulse on the gain canvas: flat for 3 px, up by height, across
        /// 6 px, down, then flat for 3 px. Negative Y points upward, and the Margin puts the
        /// pulse's baseline start at (left, top).
        /// </summary>
        private void DrawMarker(double height, double left, double top)
        {
            Polyline marker = new Polyline
                                  {
                                      Stroke = Brushes.Black,
                                      StrokeThickness = 1.0,
                                      SnapsToDevicePixels = true
                                  };
            marker.Points.Add(new Point(0.0, 0.0));
            marker.Points.Add(new Point(3.0, 0.0));
            marker.Points.Add(new Point(3.0, -height));
            marker.Points.Add(new Point(9.0, -height));
            marker.Points.Add(new Point(9.0, 0.0));
            marker.Points.Add(new Point(12.0, 0.0));
            // Aliased edges together with SnapsToDevicePixels keep the 1 px stroke sharp instead
            // of blurred across two pixel rows.
            RenderOptions.SetEdgeMode(marker, EdgeMode.Aliased);
            marker.Margin = new Thickness(left, top, 0.0, 0.0);
            gainCanvas.Children.Add(marker);
        }

        /// <summary>
        /// Splits the canvas height into equal channel bands and draws, for each band, a centre
        /// line plus 5 mm major lines above and below it, with four minor lines in each 5 mm gap.
        /// </summary>
        private void DrawHorizontalGrid(Canvas canvas)
        {
            int channels = GetChannels();
            double step = ScreenMetrics.HeightMillimetersToPixels(5.0);
            Brush gridBrush = (Brush)Brushes.LightGray.GetAsFrozen();
            // For example, a 400 px canvas with 2 channels and a 20 px step gives halfChannel 100,
            // lineCount 5, centres at 100 and 300, and a separator at 200.
            double halfChannel = canvas.ActualHeight / channels / 2.0;
            // Truncation keeps every major line inside its own band, so the band's edge may be
            // left with a gap smaller than one step.
            int lineCount = (int)(halfChannel / step);
            for (int channel = 0; channel < channels; channel++)
            {
                double center = halfChannel + halfChannel * 2.0 * channel;
                double y = center;
                DrawLine(canvas, 0.0, y, canvas.ActualWidth, y, gridBrush, 1.5, 55);
                for (int i = 0; i < lineCount; i++)
                {
                    y -= step;
                    DrawLine(canvas, 0.0, y, canvas.ActualWidth, y, gridBrush, 1.5, 55);
                    // Walking upward, the four minor lines fill the gap back down toward the
                    // previous major line, at fifths of the step.
                    for (int j = 1; j < 5; j++)
                    {
                        double minorY = y + step / 5.0 * j;
                        DrawLine(canvas, 0.0, minorY, canvas.ActualWidth, minorY, gridBrush, 0.5, 50);
                    }
                }

                y = center;
                for (int i = 0; i < lineCount; i++)
                {
                    y += step;
                    DrawLine(canvas, 0.0, y, canvas.ActualWidth, y, gridBrush, 1.5, 55);
                    for (int j = 1; j < 5; j++)
                    {
                        // Walking downward, the minor lines are placed back up toward the previous
                        // major line, mirroring the upward loop.
                        double minorY = y - step / 5.0 * j;
                        DrawLine(canvas, 0.0, minorY, canvas.ActualWidth, minorY, gridBrush, 0.5, 50);
                    }
                }

                // This is the top edge of the current band; channel 0 gives 0, so no separator is
                // drawn at the canvas top.
                double separator = canvas.ActualHeight / channels * channel;
                if (separator > 0.0)
                {
                    // Z-order is 60 for separators, 55 for major lines and 50 for minor lines, so
                    // separators sit over grid lines and major lines over minor ones.
                    DrawLine(canvas, 0.0, separator, canvas.ActualWidth, separator, Brushes.DarkGray, 1.5, 60);
                }
            }
        }

        /// <summary>
        /// Vertical major lines start one step from the left edge, and each major line carries its
        /// four minor lines to its right.
        /// </summary>
        private void DrawVerticalGrid(Canvas canvas)
        {
            double step = ScreenMetrics.WidthMillimetersToPixels(5.0);
            Brush gridBrush = (Brush)Brushes.LightGray.GetAsFrozen();
            int lineCount = (int)(canvas.ActualWidth / step);
            double x = 0.0;
            for (int i = 0; i < lineCount; i++)
            {
                x += step;
                DrawLine(canvas, x, 0.0, x, canvas.ActualHeight, gridBrush, 1.5, 55);
                for (int j = 1; j < 5; j++)
                {
                    double minorX = x + step / 5.0 * j;
                    DrawLine(canvas, minorX, 0.0, minorX, canvas.ActualHeight, gridBrush, 0.5, 50);
                }
            }
        }

        /// <summary>
        /// Adds a line to any element collection with layout rounding and no z-index, unlike
        /// DrawLine, which targets a canvas and sets a z-index.
        /// </summary>
        private void AddLine(UIElementCollection children, double x1, double y1, double x2, double y2, Brush brush, double thickness)
        {
            Line line = new Line
                            {
                                Stroke = brush,
                                StrokeThickness = thickness,
                                UseLayoutRounding = true,
                                X1 = x1,
                                X2 = x2,
                                Y1 = y1,
                                Y2 = y2
                            };
            children.Add(line);
        }

        private void DrawLine(Canvas canvas, double x1, double y1, double x2, double y2, Brush brush, double thickness, int zIndex)
        {
            Line line = new Line
                            {
                                Stroke = brush,
                                StrokeThickness = thickness,
                                SnapsToDevicePixels = true,
                                X1 = x1,
                                X2 = x2,
                                Y1 = y1,
                                Y2 = y2
                            };
            canvas.Children.Add(line);
            Panel.SetZIndex(line, zIndex);
        }

        /// <summary>
        /// The slider maximum is the first sample of the last full screen, so scrolling cannot go
        /// past the end of the channel.
        /// </summary>
        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (FileData.IsInitialized)
            {
                timeSlider.Maximum =
                    FileData.ChannelLength -
                    SamplesOnScreen;
                RenderStrips();
                layoutHandle.Update();
            }

            // The caliper is resized on every size change, even before file data is initialized,
            // and stays 20 px taller than the control.
            caliper.Height = e.NewSize.Height + 20.0;
        }

        /// <summary>
        /// Rasterizes a 5 mm grid the size of the strip canvas with GDI+ and returns it as a WPF
        /// Image. The canvas must already have a non-zero layout size, because a Bitmap with a zero
        /// dimension cannot be created.
        /// </summary>
        private Image RenderStripImage()
        {
            Image image = new Image();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)stripCanvas.ActualWidth, (int)stripCanvas.ActualHeight))
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
                image.Width = stripCanvas.ActualWidth;
                image.Height = stripCanvas.ActualHeight;
                double columnWidth = ScreenMetrics.WidthMillimetersToPixels(5.0);
                double rowHeight = ScreenMetrics.HeightMillimetersToPixels(5.0);
                System.Drawing.Pen majorPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(255, 235, 179, 144));
                majorPen.Width = 1f;
                System.Drawing.Pen minorPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(255, 236, 195, 174));
                minorPen.Width = 0.1f;
                // Whole cells only are counted, so a partial cell at the right or bottom edge gets
                // no grid lines.
                int columns = (int)(stripCanvas.ActualWidth / columnWidth);
                int rows = (int)(stripCanvas.ActualHeight / rowHeight);

                // All minor lines are drawn before any major line, so the major lines paint over
                // the minor ones where they meet.
                float x = 0f;
                for (int column = 0; column < columns; column++)
                {
                    for (int i = 1; i < 5; i++)
                    {
                        float minorX = x + (float)(columnWidth / 5.0) * i;
                        graphics.DrawLine(minorPen, minorX, 0f, minorX, (float)stripCanvas.ActualHeight);
                    }

                    x += (float)columnWidth;
                }

                float y = 0f;
                for (int row = 0; row < rows; row++)
                {
                    for (int i = 1; i < 5; i++)
                    {
                        float minorY = y + (float)(rowHeight / 5.0) * i;
                        graphics.DrawLine(minorPen, 0f, minorY, (float)stripCanvas.ActualWidth, minorY);
                    }

                    y += (float)rowHeight;
                }

                // Unlike the minor lines, the major lines begin at 0, so the left and top edges
                // get a major line.
                x = 0f;
                for (int column = 0; column < columns; column++)
                {
                    graphics.DrawLine(majorPen, x, 0f, x, (float)stripCanvas.ActualHeight);
                    x += (float)columnWidth;
                }

                y = 0f;
                for (int row = 0; row < rows; row++)
                {
                    graphics.DrawLine(majorPen, 0f, y, (float)stripCanvas.ActualWidth, y);
                    y += (float)rowHeight;
                }

                // Freezing makes the converted source read-only, so WPF can use it without change
                // tracking; the bitmap itself is disposed when the using block ends.
                ImageSource source = ChartRenderer.ConvertBitmapToSource(bitmap);
                source.Freeze();
                image.Source = source;
            }

            return image;
        }

        private void HandleViewerEvent(object sender, RoutedEventArgs e)
        {
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Focusing the canvas is what lets HandleKeyDown get past its IsFocused check; without a
        /// context menu the canvas is not made focusable.
        /// </summary>
        private void HandleCanvasMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (stripCanvas.ContextMenu == null)
            {
                return;
            }

            stripCanvas.Focusable = true;
            stripCanvas.Focus();
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (stripCanvas.ContextMenu == null)
            {
                return;
            }

            // Tab is let through even without focus so that focus navigation keeps working.
            if (!stripCanvas.IsFocused &&
                e.Key != Key.Tab)
            {
                return;
            }

            // Any running scan is stopped before the key is acted on, including keys that turn out
            // to be unhandled.
            StopScan(scanControl);
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Right:
                    MoveToNextBeat();
                    return;
                case Key.Left:
                    TryMoveToPreviousBeat();
                    return;
                case Key.Delete:
                    DeleteBeatAtPosition(false);
                    RenderStrips();
                    return;
                // These navigation keys are marked handled and do nothing, so they neither scroll
                // nor move focus away from the canvas.
                case Key.Up:
                case Key.Down:
                case Key.Home:
                case Key.End:
                case Key.PageDown:
                case Key.PageUp:
                    return;
                case Key.Tab:
                    e.Handled = false;
                    return;
            }

            // The key's name is matched against the Annotation enum, so a letter key whose name
            // equals a member (for example N for Annotation.N) sets that annotation. Q is
            // excluded, and unmatched keys are passed on unhandled.
            Data.Annotation annotation;
            if (!Enum.TryParse(e.Key.ToString(),
                               out annotation) ||
                annotation == Data.Annotation.Q)
            {
                e.Handled = false;
                return;
            }

            // Auto-repeat is ignored so that holding a key applies the annotation once.
            if (!e.IsRepeat)
            {
                SetBeatAnnotation(annotation, false);
            }
        }

        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel steps through beats only while neither Ctrl key is down; with Ctrl held,
            // the event is left unhandled.
            if (!Keyboard.PrimaryDevice.IsKeyUp(Key.LeftCtrl) ||
                !Keyboard.PrimaryDevice.IsKeyUp(Key.RightCtrl))
            {
                return;
            }

            if (e.Delta >= 0)
            {
                TryMoveToPreviousBeat();
            }
            else
            {
                MoveToNextBeat();
            }
        }

        public override void EndInit()
        {
            base.EndInit();
        }

        private void HandleSeekMouseDown(object sender, MouseButtonEventArgs e)
        {
            // On a double-click, the click's X is mapped to a sample offset within the screen and
            // the view jumps to the nearest beat. For example, 1000 px width, 2000 samples on
            // screen and X = 250 give an offset of 500.
            if (e.ClickCount == 2)
            {
                int offset = (int)(e.GetPosition(stripCanvas).X *
                                   SamplesOnScreen /
                                   stripCanvas.ActualWidth);
                long start = ActualSample;
                int samplesOnScreen = (int)SamplesOnScreen;
                // Start is the first visible sample: 0 near the beginning, the last full screen
                // near the end, and otherwise ActualSample minus half a screen. For example,
                // ActualSample 5000 gives start 4000, so the click maps to sample 4500.
                if (start < samplesOnScreen / 2)
                    start = 0L;
                if (start > FileData.ChannelLength - samplesOnScreen / 2)
                    start = FileData.ChannelLength - samplesOnScreen;
                if (ActualSample > samplesOnScreen / 2 &&
                    ActualSample < FileData.ChannelLength - samplesOnScreen / 2)
                {
                    start -= samplesOnScreen / 2;
                }

                // The nearest beat to the clicked sample is looked up in the global beat list, and
                // its reference sample becomes the new position.
                int beatSample = (int)
                    Collections
                        .GlobalBeatsList[Collections
                                         .GlobalBeatsList
                                         .BinarySearchNearestIndex((int)(start + offset))]
                        .refSample;
                ActualSample = beatSample;
                if (MainWindow.Instance.templatesViewer.IsLoaded &&
                    MainWindow.Instance.templatesViewer.Visibility == Visibility.Visible)
                {
                    Track(beatSample);
                }

                // Returning here keeps a double-click from also starting a drag.
                e.Handled = true;
                return;
            }

            if (e.ButtonState != MouseButtonState.Pressed)
            {
                return;
            }

            // The drag origin and start sample are recorded for later drag handling, and the
            // caliper is raised to z-index 90 above the grid layers.
            dragOrigin = new Point(e.GetPosition(stripCanvas).X, -10.0);
            dragStartSample = ActualSample;
            Panel.SetZIndex(caliper,
                            90);
            if (!stripCanvas.IsMouseCaptured)
            {
                // Capturing the mouse keeps move and up events coming to the canvas even when the
                // pointer leaves it during a drag.
                stripCanvas.CaptureMouse();
            }
        }

        /// <summary>
        /// Ends a drag by releasing the capture taken on mouse down and restoring the arrow cursor.
        /// </summary>
        private void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (stripCanvas.IsMouseCaptured)
            {
                stripCanvas.ReleaseMouseCapture();
            }

            stripCanvas.Cursor = Cursors.Arrow;
        }
        #endregion
    }
}
