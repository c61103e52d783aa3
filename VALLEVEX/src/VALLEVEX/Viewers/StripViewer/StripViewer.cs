/*
 * Draws a multi-channel signal strip view for the current sample position, along with beat
 * colouring, pacer marks, RR-interval labels, beat annotations, channel labels and a heart-rate
 * header. RenderStrips2 clears the canvases and computes a sample window from the canvas width and
 * scale. It then loads samples for the checked channels and plots each one as a series of
 * polylines, starting a new segment at every beat boundary. AddBeatMark is shared by both RR-label
 * paths to draw a beat's tick and annotation letter on rrCanvas. The computed sampleBase field is
 * later read by AddBeatMark to turn sample numbers into x positions.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DisplayMetrics;
using VALLEVEX.Data;
using VALLEVEX.Data.Converters;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using Viewers;

namespace VALLEVEX.Viewers.StripViewer
{
    public partial class StripViewer
    {
        internal void RenderStrips2()
        {
            var beats = global::VALLEVEX.Data.Static.Collections.GlobalBeatsList;
            int beatCount = beats.Count;
            // Rendering is skipped until file data is initialized, when there is at most one beat,
            // or while the control is hidden, so stale content stays on screen in those cases.
            if (!FileData.IsInitialized)
                return;
            if (beatCount <= 1 || !this.IsVisible)
                return;

            Stopwatch sw = Stopwatch.StartNew();
            // All canvases are emptied first, because every call rebuilds the whole view from
            // scratch rather than updating it.
            stripCanvas.Children.Clear();
            ClearList(renderedElements);
            ((UIElementCollection)GetChildren(gainCanvas)).Clear();
            ClearCollection(GetChildren(rrCanvas));

            CultureInfo culture = CultureInfo.GetCultureInfo((string)GetLocalizedString(5880));
            string fontName = (string)GetLocalizedString(63874);

            int channelsCount = 0;
            // Only checked channels take vertical space, so the canvas height is split evenly
            // among them.
            foreach (CheckBox channelBox in chnnelsCombo.Items)
            {
                if (channelBox.IsChecked.Value)
                    channelsCount++;
            }

            // xResolution is pixels per sample, and displayWindow is how many samples fit across
            // the canvas; for example, a width of 1200 with xResolution 2 gives 600 samples.
            double xResolution = TransformValueForChannel(Scale, GetSampleRate());
            int displayWindow = (int)(stripCanvas.ActualWidth / xResolution);
            double stripYSpacing = stripCanvas.ActualHeight / channelsCount;
            double gridYSpacing = stripYSpacing / 2;
            double gain = FilterCalculator.CalculateGain(Gain);
            InitializeStrips(channelCount, displayWindow);

            double amplitudeScale = GetAmplitudeScale();
            double amplitudeOffset = GetAmplitudeOffset();

            // The window is centred on ActualSample and clamped to the file. With displayWindow
            // 1000 and ChannelLength 10000, ActualSample 5000 gives sampleBase 4500. ActualSample
            // 200 gives 0, and ActualSample 9800 gives 9000.
            long startSample = ActualSample;
            sampleBase = startSample;
            if (sampleBase < displayWindow / 2)
                sampleBase = 0;
            if (sampleBase > FileData.ChannelLength - displayWindow / 2)
                sampleBase = FileData.ChannelLength - displayWindow;
            if (startSample > displayWindow / 2 && startSample < FileData.ChannelLength - displayWindow / 2)
                sampleBase -= displayWindow / 2;

            // The caliper offset shifts only the sample used to find the highlighted beat, not the
            // window; a negative result is clamped to 0 and traced.
            startSample += caliperOffset;
            if (startSample < 0)
            {
                startSample = 0;
                Trace.WriteLine((string)GetLocalizedString(124290));
            }

            int startBeatIndex = beats.FindBeatIndex(startSample);
            // The beat at the start sample gets a translucent vertical bar in its annotation
            // colour, about 0.55 mm wide scaled by Scale, placed at its refSample.
            if (startBeatIndex >= 0)
            {
                Beat startBeat = beats[startBeatIndex];
                Line filterBox = new Line();
                filterBox.Opacity = 0.2;
                filterBox.Stroke = (Brush)AnnotationConverter.AnnotatonToBrush(startBeat.annotation);
                filterBox.StrokeThickness = ScreenMetrics.WidthMillimetersToPixels(0.55) * Scale;
                filterBox.X1 = 0;
                filterBox.X2 = 0;
                filterBox.Y1 = stripCanvas.ActualHeight;
                filterBox.Y2 = 0;
                Canvas.SetLeft(filterBox, (startBeat.refSample - sampleBase) * xResolution);
                stripCanvas.Children.Add(filterBox);
            }

            if (FileData.Pacer != null)
            {
                // The first loop skips pacer entries outside the window, and a pace exactly at
                // sampleBase counts as outside. The second loop draws until it reaches the window
                // end, so it relies on Pacer being in ascending order.
                int pacerIndex = 0;
                while (pacerIndex < FileData.Pacer.Length &&
                       ((long)FileData.Pacer[pacerIndex] <= sampleBase ||
                        (long)FileData.Pacer[pacerIndex] >= sampleBase + displayWindow))
                {
                    pacerIndex++;
                }

                while (pacerIndex < FileData.Pacer.Length &&
                       (long)FileData.Pacer[pacerIndex] < sampleBase + displayWindow)
                {
                    Line pacerLine = new Line();
                    pacerLine.Stroke = (SolidColorBrush)new SolidColorBrush(Colors.Black).GetAsFrozen();
                    pacerLine.StrokeThickness = 1;
                    pacerLine.StrokeDashArray = new DoubleCollection(new double[] { 4, 2 });
                    pacerLine.StrokeStartLineCap = PenLineCap.Round;
                    pacerLine.StrokeEndLineCap = PenLineCap.Round;
                    pacerLine.X1 = 0;
                    pacerLine.X2 = 0;
                    pacerLine.Y1 = stripCanvas.ActualHeight - 20;
                    pacerLine.Y2 = 20;
                    Canvas.SetLeft(pacerLine, ((long)FileData.Pacer[pacerIndex] - sampleBase) * xResolution);
                    // A Z-index of 50 keeps pacer lines above the trace polylines, which are added
                    // with the default Z-index.
                    Panel.SetZIndex(pacerLine, 50);
                    RenderOptions.SetEdgeMode(pacerLine, EdgeMode.Aliased);
                    stripCanvas.Children.Add(pacerLine);
                    pacerIndex++;
                }
            }

            // Sample buffers are created only for checked channels; unchecked entries stay null
            // and are never read, because the draw loop applies the same checkbox test. Each
            // channel starts ChannelLength samples after the previous one.
            ushort[][] channelSamples = new ushort[GetChannels()][];
            for (int channel = 0; channel < GetChannels(); channel++)
            {
                var channelBox = (CheckBox)GetItemAt(GetItems(chnnelsCombo), channel);
                if (channelBox.IsChecked.HasValue && channelBox.IsChecked.Value)
                {
                    channelSamples[channel] = new ushort[displayWindow];
                    // The length argument is twice displayWindow, which equals the byte size of
                    // the ushort buffer.
                    LoadChannelSamples(channelSamples[channel], sampleBase + FileData.ChannelLength * channel,
                        displayWindow * 2);
                }
            }

            int comboIndex = 0;
            int row = 0;
            // comboIndex advances with trace, so both index the same channel; row counts only
            // drawn channels and picks the vertical band.
            for (int trace = 0; trace < channelTraces.Length; trace++, comboIndex++)
            {
                double x = 0d;
                Point previousPoint = default(Point);
                var traceBox = (CheckBox)GetItemAt(GetItems(chnnelsCombo), comboIndex);
                if (!traceBox.IsChecked.Value)
                    continue;

                DrawMarker(gain, 3d, gridYSpacing + stripYSpacing * row);
                // The first segment takes the colour of the beat found at sampleBase, or the Q
                // annotation colour when no beat is found.
                int currentBeat = beats.FindBeatIndex(sampleBase);
                VisualPolyLine polyLine;
                if (currentBeat < 0)
                    polyLine = new VisualPolyLine(
                        (SolidColorBrush)AnnotationConverter.AnnotatonToBrush(Annotation.Q), string.Empty);
                else
                    polyLine = new VisualPolyLine(
                        (SolidColorBrush)AnnotationConverter.AnnotatonToBrush(beats[currentBeat].annotation),
                        string.Empty);
                stripCanvas.Children.Add(polyLine);

                // The RR label and beat mark for the beat already in progress at the window start
                // are drawn once, on the first drawn row only.
                if (currentBeat >= 0 && row == 0)
                {
                    // RR labels appear only when Scale is above 12, with a smaller 9-point font
                    // below 15. The label is centred using a FormattedText width measured at 12
                    // points.
                    if (Scale > 12d)
                    {
                        TextBlock rrText = new TextBlock();
                        rrText.FontFamily = new FontFamily(fontName);
                        rrText.FontSize = 12d;
                        rrText.FontWeight = FontWeights.Medium;
                        rrText.UseLayoutRounding = true;
                        if (Scale < 15d)
                            rrText.FontSize = 9d;
                        rrText.Text = beats[currentBeat].rrINmS.ToString();
                        FormattedText ft = new FormattedText(rrText.Text, culture, FlowDirection.LeftToRight,
                            new Typeface(fontName), 12d, Brushes.Black);
                        RenderOptions.SetEdgeMode(rrText, EdgeMode.Aliased);
                        double xpos = (beats[currentBeat].refStartSample - sampleBase) * xResolution - ft.Width / 2d;
                        Canvas.SetLeft(rrText, xpos);
                        Canvas.SetTop(rrText, 2d);
                        // This first label is kept only if its left edge is more than 5 pixels in,
                        // which avoids a clipped label at the canvas edge.
                        if (xpos > 5d)
                            ((UIElementCollection)GetChildren(rrCanvas)).Add(rrText);
                    }

                    AddBeatMark(beats[currentBeat], xResolution, culture, fontName);
                }

                double rowOffset = stripYSpacing * row;
                for (int index = 0; index < displayWindow; index++, x += xResolution)
                {
                    // Drawing stops at the channel's last sample, which matters when the window
                    // was clamped near the file end.
                    if (index + sampleBase > FileData.ChannelLength - 1L)
                        break;

                    // The sample is negated because WPF y grows downward. It is then multiplied by
                    // gain and shifted by half the strip height plus the row offset, which centres
                    // the trace in its own band.
                    double dataPointY = 0d - (amplitudeScale * channelSamples[comboIndex][index] + amplitudeOffset);
                    dataPointY = dataPointY * gain;
                    dataPointY += gridYSpacing;
                    Point dataPoint = new Point(x, dataPointY + rowOffset);
                    channelTraces[trace].Add(dataPoint);

                    // When a new polyline was started mid-trace, the previous point is added first
                    // so the coloured segments join without a gap.
                    if (index != 0 && polyLine.Points.Count == 0)
                        polyLine.Points.Add(previousPoint);
                    previousPoint = channelTraces[trace][index];
                    polyLine.Points.Add(dataPoint);

                    if (beatCount <= 1)
                        continue;
                    long sample = index + sampleBase;
                    if (currentBeat + 1 >= beatCount)
                        continue;
                    // A beat boundary is reached when the sample equals the next beat's
                    // refStartSample; only an exact match advances currentBeat.
                    if (sample != beats[currentBeat + 1].refStartSample)
                        continue;

                    currentBeat++;
                    Beat beat = beats[currentBeat];
                    // Labels and marks for beats after the first are placed on the first drawn row
                    // only, so they are not repeated per channel.
                    if (row == 0 && currentBeat > 0)
                    {
                        if (Scale > 12d)
                        {
                            TextBlock rrText = new TextBlock();
                            rrText.FontFamily = new FontFamily(fontName);
                            rrText.FontSize = 12d;
                            rrText.FontWeight = FontWeights.Medium;
                            rrText.UseLayoutRounding = true;
                            if (Scale < 15d)
                                rrText.FontSize = 9d;
                            rrText.Text = beat.rrINmS.ToString();
                            FormattedText ft = new FormattedText(rrText.Text, culture, FlowDirection.LeftToRight,
                                new Typeface(fontName), 12d, Brushes.Black);
                            RenderOptions.SetEdgeMode(rrText, EdgeMode.Aliased);
                            Canvas.SetLeft(rrText, (beat.refStartSample - sampleBase) * xResolution - ft.Width / 2d);
                            Canvas.SetTop(rrText, 2d);
                            ((UIElementCollection)GetChildren(rrCanvas)).Add(rrText);
                        }

                        AddBeatMark(beat, xResolution, culture, fontName);
                    }

                    // Each beat boundary starts a new polyline coloured by that beat's annotation;
                    // the join at the boundary is made on the next iteration.
                    polyLine = new VisualPolyLine(
                        (SolidColorBrush)AnnotationConverter.AnnotatonToBrush(beats[currentBeat].annotation),
                        string.Empty);
                    ((UIElementCollection)GetChildren(stripCanvas)).Add(polyLine);
                }

                TextBlock channelLabel = new TextBlock();
                // The short channel name is chosen by comboIndex, so it matches the checkbox
                // position and not the drawn row.
                channelLabel.Text = ProgramData.LocalizedChnnelNames.ShortNames[comboIndex];
                channelLabel.HorizontalAlignment = HorizontalAlignment.Center;
                channelLabel.Opacity = 1d;
                channelLabel.FontWeight = FontWeights.Bold;
                channelLabel.Margin = new Thickness(0d, gridYSpacing + stripYSpacing * row, 0d, 0d);
                ((UIElementCollection)GetChildren(stripCanvas)).Add(channelLabel);
                row++;
            }

            // While the user is dragging, a dashed vertical guide line is drawn at the pointer's x
            // position across the full height.
            if (isDragging)
            {
                Line gridLine = new Line();
                gridLine.X1 = pointerPosition.X;
                gridLine.X2 = pointerPosition.X;
                gridLine.Y1 = 0;
                gridLine.Y2 = stripCanvas.ActualHeight;
                gridLine.Stroke = Brushes.Black;
                DoubleCollection dc = new DoubleCollection();
                dc.Add(5);
                dc.Add(3);
                gridLine.StrokeDashArray = dc;
                gridLine.StrokeThickness = 2;
                ((UIElementCollection)GetChildren(stripCanvas)).Add(gridLine);
                RenderOptions.SetEdgeMode(gridLine, EdgeMode.Aliased);
            }

            TextBlock heartRateText = new TextBlock();
            string placeholder = (string)GetLocalizedString(21006);
            // The heart rate for the visible sample range is rounded to a whole number and put in
            // place of the localized placeholder in headerText.
            int heartRate = (int)Math.Round(HeartRateCalculator.GetHrForSampleRange(sampleBase, displayWindow), 0);
            heartRateText.Text = headerText.Replace(placeholder, heartRate.ToString());
            heartRateText.HorizontalAlignment = HorizontalAlignment.Center;
            heartRateText.Foreground = Brushes.Red;
            heartRateText.FontSize = 14d;
            heartRateText.Opacity = 0.95;
            heartRateText.Background = Brushes.White;
            heartRateText.Margin = new Thickness(1d);
            ((UIElementCollection)GetChildren(stripCanvas)).Add(heartRateText);

            // Whatever renderedElements holds at this point is added after the traces, so those
            // elements are drawn over them.
            foreach (UIElement element in renderedElements)
            {
                stripCanvas.Children.Add(element);
            }

            // The caliper layout is refreshed using its current left edge and left edge plus
            // width.
            if (IsCaliperVisible)
            {
                double leftCaliper = (double)ReadDependencyValue(caliper, Canvas.LeftProperty);
                RefreshLayout(leftCaliper, leftCaliper + caliper.Width);
            }

            // When zoomed in, the strip transforms are re-applied to the newly created elements.
            if (layoutHandle.Zoom > 1d)
                UpdateStripTransforms(null, null);

            sw.Stop();
            // The draw time is reported in seconds.
            scanControl.LabelDrawTime = sw.ElapsedMilliseconds / 1000d;
        }

        /// <summary>
        /// Draws an 8-pixel tick at the bottom of rrCanvas at the beat's refSample, plus the
        /// annotation text in the beat's colour. The text is centred on the tick by subtracting
        /// half its measured 12-point width, and x positions use the sampleBase set by
        /// RenderStrips2.
        /// </summary>
        private void AddBeatMark(Beat beat, double xResolution, CultureInfo culture, string fontName)
        {
            Line l = new Line();
            l.Stroke = (Brush)AnnotationConverter.AnnotatonToBrush(beat.annotation);
            l.StrokeThickness = 2;
            l.X1 = 0;
            l.X2 = 0;
            l.Y1 = rrCanvas.ActualHeight;
            l.Y2 = rrCanvas.ActualHeight - 8;
            Canvas.SetLeft(l, (beat.refSample - sampleBase) * xResolution);
            ((UIElementCollection)GetChildren(rrCanvas)).Add(l);

            TextBlock tb = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Text = beat.annotation.ToString(),
                FontFamily = new FontFamily(fontName),
                FontSize = 12,
                FontWeight = FontWeights.Medium,
                Foreground = (Brush)AnnotationConverter.AnnotatonToBrush(beat.annotation),
                UseLayoutRounding = true
            };

            FormattedText ft = new FormattedText(tb.Text, culture, FlowDirection.LeftToRight,
                new Typeface(fontName), 12, Brushes.Black);
            Canvas.SetLeft(tb, (beat.refSample - sampleBase) * xResolution - ft.Width / 2);
            ((UIElementCollection)GetChildren(rrCanvas)).Add(tb);
        }
    }
}
