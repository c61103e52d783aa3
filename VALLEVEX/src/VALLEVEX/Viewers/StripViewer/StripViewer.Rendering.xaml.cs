/*
 * Redraws the strip view on demand from the loaded recording: a window of samples around the
 * current position is drawn for each checked channel, stacked as equal-height strips, with
 * overlays on two companion canvases. RenderStrips clears stripCanvas, gainCanvas and rrCanvas and
 * rebuilds them in a fixed order: current-beat line, noisy regions, heart-rate event band, pacer
 * marks, waveforms, pointer, header, then the kept renderedElements. It sets the sampleBase field
 * before anything is positioned, and AddBeatLabels reads that field to place beat labels, so
 * labels are only valid when called from inside a render pass. CreateEventEdge builds the thin
 * filled bars that bound the event band.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Windows.Controls;
using Viewers;
using System.Globalization;
using System.Windows.Media;
using Microsoft.Win32;
using VALLEVEX.Properties;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data;
using VALLEVEX.Data.Converters;
using static VALLEVEX.Viewers.EventViewer;
using System.Windows.Shapes;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Resources;
using DisplayMetrics;
using Rendering;

namespace VALLEVEX.Viewers.StripViewer
{
    /// <summary>
    /// Interaction logic for StripViewer.xaml
    /// </summary>
    public partial class StripViewer : UserControl
    {
        #region Other Code

        internal void RenderStrips()
        {
            // Read before the guards so the same count bounds the beat lookups in the trace loop
            // below; with one beat or fewer there is nothing to draw.
            int beatsCount = Collections.GlobalBeatsList.Count;

            if (!FileData.IsInitialized)
                return;
            if (beatsCount <= 1)
                return;
            if (!IsLoaded)
                return;

            Stopwatch sw = Stopwatch.StartNew();
            // Every call rebuilds the view from scratch, so all previously drawn children are
            // removed first.
            stripCanvas.Children.Clear();
            renderedElements.Clear();
            gainCanvas.Children.Clear();
            rrCanvas.Children.Clear();

            // Only checked channels get a strip, so the canvas height is split among them rather
            // than among all channels.
            int checkedChannels = 0;
            foreach (CheckBox channelBox in chnnelsCombo.Items)
            {
                if (channelBox.IsChecked.Value)
                    checkedChannels++;
            }

            // sampleToPixel is pixels per sample; lenght is how many samples fit across the
            // canvas, e.g. a 1000 px canvas at 2 px per sample gives 500 samples.
            double sampleToPixel = ScreenMetrics.ScaleByDotPitch(Scale, GetSampleRate());
            int lenght = (int)(stripCanvas.ActualWidth / sampleToPixel);
            double stripHeight = stripCanvas.ActualHeight / checkedChannels;
            double halfStripHeight = stripHeight / 2d;

            double gainFactor = Convert.ToDouble(Gain);
            // If allocating the per-channel point buffers throws, a full garbage collection is
            // forced and allocation is retried once; a second failure propagates to the caller.
            try
            {
                InitializeStrips(channelCount, lenght);
            }
            catch
            {
                Debug.Print((string)GetLocalizedString(124052));
                GC.Collect();
                GC.WaitForPendingFinalizers();
                InitializeStrips(channelCount, lenght);
            }

            // Counts the strips drawn so far; it sets each channel's vertical offset and limits
            // beat labels to the first drawn strip.
            int visibleIndex = 0;

            // The scale maps raw values in [-4*Gain, 4*Gain] onto [0, 1]; r and s are used in the
            // y formula of the trace loop.
            long max = (long)Gain * 4;
            LinearScale ls = new LinearScale(-max, max, 0, 1);

            double r = (ls.k);
            double s = (ls.b);

            long p = ActualSample;
            sampleBase = p;

            // sampleBase is the first sample shown. With lenght 500 and ChannelLength 10000:
            // position 100 gives 0 (window pinned to the start); position 1000 gives 750
            // (centred); position 9900 gives 9500 (window pinned to the end).
            if (sampleBase < lenght / 2)
                sampleBase = 0L;

            if (sampleBase > FileData.ChannelLength - lenght / 2)
                sampleBase = FileData.ChannelLength - lenght;

            if (p > lenght / 2 && p < FileData.ChannelLength - lenght / 2)
                sampleBase -= lenght / 2;

            // The caliper offset moves only p, the sample used for the current beat and the event
            // mark; the window start computed above is unaffected.
            p += caliperOffset;
            if (p < 0L)
            {
                p = 0L;
                Debug.Print((string)GetLocalizedString(124290));
            }

            #region Drawing current beat

            // The current beat is the one containing p, or the first beat when p precedes it. Its
            // line is drawn at the beat's reference sample, not at p itself.
            Beat currentBeat = Collections.GlobalBeatsList[Math.Max(0, BeatsListSearch.GetBeatIndexFromSample(Collections.GlobalBeatsList, p))];

            Line beatLine = new Line();
            beatLine.Opacity = 0.2;
            beatLine.Stroke = AnnotationConverter.AnnotatonToBrush(currentBeat.annotation);
            beatLine.StrokeThickness = 0.55 * Scale;
            beatLine.X1 = 0d;
            beatLine.X2 = 0d;
            beatLine.Y1 = stripCanvas.ActualHeight;
            beatLine.Y2 = 0d;
            // X1 and X2 are both 0, so the line is vertical and its x position comes entirely from
            // Canvas.Left: the beat's offset from sampleBase in pixels.
            Canvas.SetLeft(beatLine, (currentBeat.refSample - sampleBase) * sampleToPixel);
            stripCanvas.Children.Add(beatLine);

            #endregion

            #region Draw noisy regions

            List<Rectangle> rects = ChartRenderer.CreateNoisyRegionShapes(Collections.GlobalNoisyRegionCollection, sampleBase, lenght, stripCanvas.ActualHeight, sampleToPixel);

            foreach (var rect in rects)
            {
                stripCanvas.Children.Add(rect);
            }

            #endregion

            #region Drawing event marks

            // The heart-rate event band is drawn only while the event viewer is showing and its
            // selected event is Max_HR or Min_HR.
            if (MainWindow.Instance != null && MainWindow.Instance.EventViewer.IsVisible &&
                (MainWindow.Instance.EventViewer.SelectedEvent == EventType.Max_HR ||
                 MainWindow.Instance.EventViewer.SelectedEvent == EventType.Min_HR))
            {
                long eventLength = 10 * GetSampleRate();
                int heartRate = 0;

                // Only the first collection of the selected type that has entries is used; if none
                // is found, heartRate stays 0 and the band keeps the default ten-second width.
                foreach (EventCollection eventCollection in Collections.GlobalEventCollectionList)
                {
                    if (eventCollection.eventType != MainWindow.Instance.EventViewer.SelectedEvent)
                        continue;
                    if (eventCollection.Count <= 0)
                        continue;

                    // When the collection's first event is centred on p, its own span and stored
                    // value are shown; otherwise a ten-second window centred on p is used and the
                    // heart rate is computed over it.
                    if (eventCollection[0].interesSample == p)
                    {
                        eventLength = eventCollection[0].endSample - eventCollection[0].startSample;
                        heartRate = (int)eventCollection[0].value;
                    }
                    else
                    {
                        eventLength = 10 * FileData.SampleRate;
                        heartRate = (int)Math.Round(GetHeartRate(p - eventLength / 2L, eventLength), 0);
                    }
                    break;
                }

                double markerX = (p - sampleBase) * sampleToPixel;
                double eventWidth = eventLength * sampleToPixel;

                // A vertical line whose thickness equals the event width renders as a translucent
                // band that wide, centred on markerX, spanning the rrCanvas height minus 4 px.
                Line eventBand = new Line();
                eventBand.Stroke = new SolidColorBrush(Color.FromArgb(64, 0, 255, 0));
                eventBand.StrokeThickness = eventWidth;
                eventBand.X1 = 0d;
                eventBand.X2 = 0d;
                eventBand.Y1 = rrCanvas.ActualHeight - 4d;
                eventBand.Y2 = 0d;
                Canvas.SetTop(eventBand, 2d);
                Canvas.SetLeft(eventBand, markerX);
                rrCanvas.Children.Add(eventBand);

                // One pixel tall bar along the bottom edge of the band, drawn above it through its
                // z-index.
                Line eventBottom = new Line();
                eventBottom.Stroke = Brushes.Green;
                eventBottom.StrokeThickness = eventWidth;
                eventBottom.X1 = 0d;
                eventBottom.X2 = 0d;
                eventBottom.Y1 = rrCanvas.ActualHeight - 4d;
                eventBottom.Y2 = rrCanvas.ActualHeight - 5d;
                Canvas.SetTop(eventBottom, 2d);
                Canvas.SetLeft(eventBottom, markerX);
                Panel.SetZIndex(eventBottom, 99);
                rrCanvas.Children.Add(eventBottom);

                // Matching one pixel tall bar along the top edge of the band.
                Line eventTop = new Line();
                eventTop.Stroke = Brushes.Green;
                eventTop.StrokeThickness = eventWidth;
                eventTop.X1 = 0d;
                eventTop.X2 = 0d;
                eventTop.Y1 = 1d;
                eventTop.Y2 = 0d;
                Canvas.SetTop(eventTop, 2d);
                Canvas.SetLeft(eventTop, markerX);
                Panel.SetZIndex(eventTop, 99);
                rrCanvas.Children.Add(eventTop);

                TextBlock heartRateText = new TextBlock();
                heartRateText.FontFamily = new FontFamily((string)GetLocalizedString(63874));
                heartRateText.FontWeight = FontWeights.Bold;
                heartRateText.FontSize = 16d;
                heartRateText.SnapsToDevicePixels = true;
                // The label is built as a localized prefix, the rounded heart rate and a localized
                // suffix.
                heartRateText.Text = string.Concat(GetLocalizedString(124372), heartRate, GetLocalizedString(11838));
                heartRateText.Height = rrCanvas.Height - 4d;
                heartRateText.TextAlignment = TextAlignment.Center;
                heartRateText.VerticalAlignment = VerticalAlignment.Center;
                heartRateText.HorizontalAlignment = HorizontalAlignment.Center;
                RenderOptions.SetEdgeMode(heartRateText, EdgeMode.Aliased);
                double textWidth = heartRateText.DesiredSize.Width;

                Border heartRateBorder = new Border();
                heartRateBorder.BorderThickness = new Thickness(1d);
                heartRateBorder.Height = rrCanvas.Height - 4d;
                heartRateBorder.Child = heartRateText;
                heartRateBorder.BorderBrush = Brushes.Green;

                // The two side bars sit just outside the band's left and right edges; with Top set
                // to height minus 2 and geometry reaching up by height minus 4, each spans from y
                // 2 to height minus 2.
                Path leftEdge = CreateEventEdge();
                Canvas.SetLeft(leftEdge, markerX - eventWidth / 2d - 1d);
                Canvas.SetTop(leftEdge, rrCanvas.ActualHeight - 2d);
                Panel.SetZIndex(leftEdge, 99);
                rrCanvas.Children.Add(leftEdge);

                Path rightEdge = CreateEventEdge();
                Canvas.SetLeft(rightEdge, markerX + eventWidth / 2d);
                Canvas.SetTop(rightEdge, rrCanvas.ActualHeight - 2d);
                Panel.SetZIndex(rightEdge, 99);
                rrCanvas.Children.Add(rightEdge);

                Canvas.SetTop(heartRateBorder, 2d);
                Canvas.SetLeft(heartRateBorder, markerX - textWidth / 2d + 1d);
                // Z-index 98 keeps the label box beneath the edge bars at 99.
                Panel.SetZIndex(heartRateBorder, 98);
                rrCanvas.Children.Add(heartRateBorder);
            }

            #endregion

            #region Drawing pacer marks

            if (FileData.Pacer != null)
            {
                for (int i = 0; i < FileData.Pacer.Length; i++)
                {
                    long pacerSample = (long)FileData.Pacer[i];
                    // Pacer samples on or outside the window's bounds are skipped; only those
                    // strictly inside are drawn.
                    if (pacerSample <= sampleBase || pacerSample >= sampleBase + lenght)
                        continue;

                    Line pacerLine = new Line();
                    // One frozen red brush per mark; the dashed line runs from 20 px below the top
                    // to 20 px above the bottom of the strip canvas.
                    pacerLine.Stroke = new SolidColorBrush(Colors.Red).GetAsFrozen() as SolidColorBrush;
                    pacerLine.StrokeThickness = 1d;
                    pacerLine.StrokeDashArray = new DoubleCollection(new double[] { 4d, 2d });
                    pacerLine.StrokeStartLineCap = PenLineCap.Round;
                    pacerLine.StrokeEndLineCap = PenLineCap.Round;
                    pacerLine.X1 = 0d;
                    pacerLine.X2 = 0d;
                    pacerLine.Y1 = stripCanvas.ActualHeight - 20d;
                    pacerLine.Y2 = 20d;
                    Canvas.SetLeft(pacerLine, (pacerSample - sampleBase) * sampleToPixel);
                    Panel.SetZIndex(pacerLine, 50);
                    RenderOptions.SetEdgeMode(pacerLine, EdgeMode.Aliased);
                    stripCanvas.Children.Add(pacerLine);
                }
            }

            #endregion

            // Entries for unchecked channels stay null; the trace loop skips those channels, so it
            // never reads them.
            ushort[][] channelData = new ushort[GetChannels()][];
            for (int i = 0; i < GetChannels(); i++)
            {
                bool? isChecked = ((CheckBox)chnnelsCombo.Items[i]).IsChecked;
                if (isChecked.HasValue && isChecked.Value)
                {
                    channelData[i] = new ushort[lenght];
                    // The offset treats channel i's samples as starting at ChannelLength * i in
                    // the file buffer; the count passed is lenght * 2, two per ushort sample.
                    FileData.BufferCopyTo(channelData[i], sampleBase + FileData.ChannelLength * i, lenght * 2);
                }
            }

            #region Drawing polylines

            for (int i = 0; i < channelTraces.Length; i++)
            {
                if (!((CheckBox)chnnelsCombo.Items[i]).IsChecked.Value)
                    continue;

                double x = 0d;
                Point previousPoint = default(Point);

                // The gain marker is placed at the vertical centre of this channel's strip.
                DrawMarker(gainFactor, 3d, halfStripHeight + stripHeight * visibleIndex);

                // The trace is split into one polyline per beat, each coloured by that beat's
                // annotation; before the first beat there is no index, so the Q annotation colour
                // is used.
                int beatIndex = BeatsListSearch.GetBeatIndexFromSample(Collections.GlobalBeatsList, sampleBase);
                VisualPolyLine polyLine;
                if (beatIndex >= 0)
                    polyLine = new VisualPolyLine((SolidColorBrush)AnnotationConverter.AnnotatonToBrush(Collections.GlobalBeatsList[beatIndex].annotation), string.Empty);
                else
                    polyLine = new VisualPolyLine((SolidColorBrush)AnnotationConverter.AnnotatonToBrush(Annotation.Q), string.Empty);
                stripCanvas.Children.Add(polyLine);

                // Beat labels go to the shared rrCanvas, so they are added only while drawing the
                // first visible strip to avoid repeating them for each channel.
                if (beatIndex >= 0 && visibleIndex == 0)
                    AddBeatLabels(Collections.GlobalBeatsList[beatIndex], sampleToPixel, true);

                double stripOffset = stripHeight * visibleIndex;

                for (int j = 0; j < lenght; j++)
                {
                    if (channelData[i].Length <= j)
                        break;

                    // The mapped value is negated because canvas y grows downward, then scaled by
                    // gain and shifted to the centre of this channel's strip.
                    double y = (0d - (r * channelData[i][j] + s)) * gainFactor + halfStripHeight + stripOffset;
                    Point point = new Point(x, y);
                    channelTraces[i].Add(point);

                    // A polyline started mid-trace first receives the previous point, so
                    // consecutive beat segments join without a gap.
                    if (j != 0 && polyLine.Points.Count == 0)
                        polyLine.Points.Add(previousPoint);

                    previousPoint = channelTraces[i][j];
                    polyLine.Points.Add(point);

                    long sample = j + sampleBase;
                    // A new segment starts exactly at the next beat's refStartSample; the bounds
                    // check stops the index at the last beat.
                    if (beatIndex + 1 < beatsCount && sample == Collections.GlobalBeatsList[beatIndex + 1].refStartSample)
                    {
                        beatIndex++;
                        Beat beat = Collections.GlobalBeatsList[beatIndex];

                        if (visibleIndex == 0 && beatIndex > 0)
                            AddBeatLabels(beat, sampleToPixel, false);

                        polyLine = new VisualPolyLine((SolidColorBrush)AnnotationConverter.AnnotatonToBrush(Collections.GlobalBeatsList[beatIndex].annotation), string.Empty);
                        stripCanvas.Children.Add(polyLine);
                    }

                    x += sampleToPixel;
                }

                // The channel's short name is placed at the strip's vertical centre using the top
                // margin.
                TextBlock channelName = new TextBlock();
                channelName.Text = ProgramData.LocalizedChnnelNames.ShortNames[i];
                channelName.HorizontalAlignment = HorizontalAlignment.Center;
                channelName.Opacity = 1d;
                channelName.FontWeight = FontWeights.Bold;
                channelName.Margin = new Thickness(0d, halfStripHeight + stripHeight * visibleIndex, 0d, 0d);
                stripCanvas.Children.Add(channelName);

                visibleIndex++;
            }

            #endregion

            // While dragging, a dashed vertical line marks the pointer position across the full
            // strip height.
            if (isDragging)
            {
                Line pointerLine = new Line();
                pointerLine.X1 = pointerPosition.X;
                pointerLine.X2 = pointerPosition.X;
                pointerLine.Y1 = 0d;
                pointerLine.Y2 = stripCanvas.ActualHeight;
                pointerLine.Stroke = Brushes.Black;
                pointerLine.StrokeDashArray = new DoubleCollection { 5d, 3d };
                pointerLine.StrokeThickness = 2d;
                stripCanvas.Children.Add(pointerLine);
                RenderOptions.SetEdgeMode(pointerLine, EdgeMode.Aliased);
            }

            TextBlock header = new TextBlock();
            // The header heart rate is computed over the whole visible window, from sampleBase for
            // lenght samples.
            int windowHeartRate = (int)Math.Round(GetHeartRate(sampleBase, lenght), 0);
            header.Text = string.Concat(headerText, (string)GetLocalizedString(21006), windowHeartRate.ToString());
            header.HorizontalAlignment = HorizontalAlignment.Center;
            header.Foreground = Brushes.Black;
            header.FontSize = 14d;
            header.Opacity = 0.95;
            header.Background = Brushes.White;
            header.Margin = new Thickness(1d);
            stripCanvas.Children.Add(header);

            // These elements were cleared at the start and are re-added last, after everything
            // drawn above.
            foreach (UIElement w in renderedElements)
            {
                stripCanvas.Children.Add(w);
            }

            // The caliper layout is refreshed from the caliper's current left edge and width.
            if (IsCaliperVisible)
            {
                double canvasFrom = (double)caliper.GetValue(Canvas.LeftProperty);
                RefreshLayout(canvasFrom, canvasFrom + caliper.ActualWidth);
            }

            // Zoom transforms are applied again only when zoomed in.
            if (layoutHandle.Zoom > 1d)
                UpdateStripTransforms(null, null);

            sw.Stop();
            // Elapsed milliseconds are converted to seconds as a fractional value.
            scanControl.LastDrawTime = (double)sw.ElapsedMilliseconds / 1000;
        }

        /// <summary>
        /// Adds a beat's labels to rrCanvas: the RR value centred on refStartSample and an
        /// annotation tick and letter at refSample. Positions depend on sampleBase, so it must run
        /// after RenderStrips has set it.
        /// </summary>
        void AddBeatLabels(Beat beat, double sampleToPixel, bool isFirstBeat)
        {
            string fontName = (string)GetLocalizedString(63874);
            CultureInfo culture = CultureInfo.GetCultureInfo((string)GetLocalizedString(5880));

            // The RR text is shown only above scale 12; between 12 and 15 it uses size 9,
            // otherwise size 12.
            if (Scale > 12d)
            {
                TextBlock rrText = new TextBlock();
                rrText.FontFamily = new FontFamily(fontName);
                rrText.FontSize = 12d;
                rrText.FontWeight = FontWeights.Bold;
                rrText.SnapsToDevicePixels = true;

                if (Scale < 15d)
                    rrText.FontSize = 9d;

                if (Scale < 12d)
                {
                    rrText.FontWeight = FontWeights.Normal;
                    rrText.FontSize = 7d;
                }

                rrText.Text = beat.rrINmS.ToString();
                // The width is measured at size 12 whatever font size the block uses, and half of
                // it is subtracted to centre the text on the beat start.
                FormattedText rrFormatted = new FormattedText(rrText.Text, culture, FlowDirection.LeftToRight, new Typeface(fontName), 12d, Brushes.Black);

                RenderOptions.SetEdgeMode(rrText, EdgeMode.Aliased);
                double rrLeft = (beat.refStartSample - sampleBase) * sampleToPixel - rrFormatted.Width / 2d;
                Canvas.SetLeft(rrText, rrLeft);
                Canvas.SetTop(rrText, 2d);

                // For the first beat in the window the RR text is added only when its left edge
                // lies more than 5 px inside the canvas.
                if (!isFirstBeat || rrLeft > 5d)
                    rrCanvas.Children.Add(rrText);
            }

            // An 8 px tick at the bottom of rrCanvas marks the beat's reference sample in its
            // annotation colour.
            Line annotationMark = new Line();
            annotationMark.Stroke = AnnotationConverter.AnnotatonToBrush(beat.annotation);
            annotationMark.StrokeThickness = 2d;
            annotationMark.X1 = 0d;
            annotationMark.X2 = 0d;
            annotationMark.Y1 = rrCanvas.ActualHeight;
            annotationMark.Y2 = rrCanvas.ActualHeight - 8d;
            Canvas.SetLeft(annotationMark, (beat.refSample - sampleBase) * sampleToPixel);
            rrCanvas.Children.Add(annotationMark);

            TextBlock annotationText = new TextBlock();
            annotationText.VerticalAlignment = VerticalAlignment.Bottom;
            annotationText.Text = beat.annotation.ToString();
            annotationText.FontFamily = new FontFamily(fontName);
            annotationText.FontSize = 12d;
            annotationText.FontWeight = FontWeights.Bold;
            annotationText.Foreground = AnnotationConverter.AnnotatonToBrush(beat.annotation);
            // The first beat's letter snaps to device pixels while later ones use layout rounding.
            if (isFirstBeat)
                annotationText.SnapsToDevicePixels = true;
            else
                annotationText.UseLayoutRounding = true;

            // As with the RR text, the measured width centres the annotation letter on refSample.
            FormattedText annotationFormatted = new FormattedText(annotationText.Text, culture, FlowDirection.LeftToRight, new Typeface(fontName), 12d, Brushes.Black);
            Canvas.SetLeft(annotationText, (beat.refSample - sampleBase) * sampleToPixel - annotationFormatted.Width / 2d);
            rrCanvas.Children.Add(annotationText);
        }

        /// <summary>
        /// Builds a filled green rectangle 1 px wide and rrCanvas height minus 4 tall that extends
        /// upward from its origin, so Canvas.Top sets its bottom edge.
        /// </summary>
        Path CreateEventEdge()
        {
            PointCollection points = new PointCollection();
            points.Add(new Point(0d, -rrCanvas.ActualHeight + 4d));
            points.Add(new Point(1d, -rrCanvas.ActualHeight + 4d));
            points.Add(new Point(1d, 0d));
            points.Add(new Point(0d, 0d));

            PathFigure figure = new PathFigure();
            figure.StartPoint = points[0];

            PathSegmentCollection segments = new PathSegmentCollection();
            for (int i = 1; i < points.Count; i++)
            {
                // Segments are not stroked, so the edge shows only its fill, with no outline.
                segments.Add(new LineSegment(points[i], false));
            }
            figure.Segments = segments;

            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            Path edge = new Path();
            edge.Data = geometry;
            edge.Fill = Brushes.Green;
            return edge;
        }

        #endregion
    }
}
