/*
 * Draws a multi-row ECG strip as a WPF element: one channel's samples from StartDrawSample onward
 * are split into Lines rows of samplesPerLine each, over a grid background, with date, time and
 * heart-rate labels, a header and a calibration pulse per row. The constructor stores layout
 * settings and the font, OnInitialized turns Height, Width, Scale, Gain and the file sample rate
 * into pixel geometry, and OnRender then draws in a fixed order using that geometry. Samples,
 * beats and timing come from the static VALLEVEX.Data.Static FileData, ReportData and
 * Collections.GlobalBeatsList. Trace rows are cut into segments colored by the annotation of the
 * beat they fall in.
 */
#pragma warning disable 109

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EcgStrip
{
    internal partial class EcgStripControl : FrameworkElement
    {
        /// <summary>
        /// Sample count per row, set in OnInitialized as ceil(SampleRate*60/Lines) so the rows
        /// together cover at least 60 seconds; at 250 Hz and 7 lines, 15000/7 = 2142.86 rounds up
        /// to 2143.
        /// </summary>
        private int samplesPerLine;
        /// <summary>
        /// First sample actually drawn on the top row: OnRender resets it to StartDrawSample,
        /// DrawEcgTrace may move it, and DrawTimeLabels reads it so the times match the trace.
        /// </summary>
        private int drawnStartSample;
        private double plotWidth;
        private double plotHeight;
        private double lineSpacing;
        private double leftMargin;
        private double fontSize;
        /// <summary>
        /// Its height is the step used to stack the date and time labels above each row's baseline.
        /// </summary>
        private Size timeTextSize;
        private Size auxTextSize;
        private double topMargin;
        private double bottomMargin;
        private double horizontalPadding;
        /// <summary>
        /// Vertical room for 2.5 mV at the current gain, kept above the first row and taken out of
        /// the row spacing.
        /// </summary>
        private double calibrationOffset;
        private double pixelsPerSample;
        private double pixelsPerMillivolt;
        private double reservedMargin;
        private Typeface typeface;
        private GlyphTypeface glyphTypeface;
        private string timeSampleText;
        private string spareText;
        private double labelFontSize;
        private string rateLabel;
        private string dayLabel;
        private string durationLabel;
        private string channelLabel;
        private string scaleUnitLabel;
        private string gainUnitLabel;

        public int StartDrawSample { get; set; }

        public int Lines { get; set; }

        public double Gain { get; set; }

        public double Scale { get; set; }

        /// <summary>
        /// Zero until OnInitialized has set samplesPerLine; with 7 lines of 2143 samples it is
        /// 15001.
        /// </summary>
        public int EcgSizeInSamples
        {
            get { return Lines * samplesPerLine; }
        }

        public int Length { get; set; }

        public int Channel { get; set; }

        public EcgStripControl(int channel, int startSmpl, int lines, int length, double height, double width, double scale, double gain)
        {
            // Defaults only: leftMargin and fontSize are replaced in OnInitialized before any
            // drawing uses them.
            leftMargin = 30.0;
            fontSize = 12.0;
            timeTextSize = EmptySize();
            auxTextSize = EmptySize();
            topMargin = 20.0;
            bottomMargin = 20.0;
            horizontalPadding = 20.0;
            reservedMargin = 20.0;
            // Only measured in OnInitialized, not drawn; its measured height sizes the label rows.
            timeSampleText = DateTime.Now.ToLongTimeString() + Resources2.StringTable.ubw(11838);
            spareText = Resources2.StringTable.ubw(63126);
            labelFontSize = 12.0;
            rateLabel = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue((string)LookupText(63144), (string)LookupText(63252));
            dayLabel = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue((string)LookupText(63260), (string)LookupText(63370));
            durationLabel = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue((string)LookupText(63380), (string)LookupText(38124));
            channelLabel = (string)GetLocalizedText(Resources2.StringTable.ubw(63500), LookupText(59444));
            scaleUnitLabel = (string)GetLocalizedText(Resources2.StringTable.ubw(63618), Resources2.StringTable.ubw(63732));
            gainUnitLabel = (string)GetLocalizedText(LookupText(63748), Resources2.StringTable.ubw(63860));
            // Runs before the assignments below, so it sees these default field values and not the
            // constructor arguments.
            jfn(this);

            Channel = channel;
            StartDrawSample = startSmpl;
            Lines = lines;
            Length = length;
            // Height and Width are set explicitly because OnInitialized reads these set values,
            // not ActualHeight or ActualWidth.
            SetHeight(this, height);
            SetWidth(this, width);
            Scale = scale;
            Gain = gain;
            typeface = new Typeface(new FontFamily(Resources2.StringTable.ubw(63874)), FontStyles.Normal, FontWeights.Normal, NormalFontStretch());
            // Without a glyph typeface only a trace message is written and glyphTypeface stays
            // null; it is still passed to MeasureGlyphAdvances later.
            if (!typeface.TryGetGlyphTypeface(out glyphTypeface))
            {
                Trace.WriteLine((string)LookupText(63894));
            }
            // Clipping keeps traces and labels that run past the set size from painting outside
            // the element.
            SetClipToBounds(this, true);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // A zero, negative or NaN height or width leaves all geometry fields at zero, so
            // OnRender returns at its plotHeight check.
            if (!(GetHeight(this) > 0.0) || !(GetWidth(this) > 0.0))
            {
                return;
            }
            // 0.26458333 equals 25.4/96; with Scale 25 and a 250 Hz rate this gives
            // 25/(0.26458333*250), about 0.378 pixels per sample.
            pixelsPerSample = Scale / (0.26458333333333334 * GetSampleRate());
            // With Gain 10 this is about 37.8 pixels per millivolt, which makes calibrationOffset
            // about 94.5.
            pixelsPerMillivolt = Gain / 0.26458333333333334;
            calibrationOffset = pixelsPerMillivolt * 2.5;
            plotHeight = GetHeight(this) - topMargin - bottomMargin;
            // The height left after one calibration offset above the top row and one below the
            // bottom row is shared by Lines-1 gaps; Height 700, Gain 10 and 6 lines give
            // (660+20-189)/5, about 98.2.
            lineSpacing = (plotHeight + topMargin - calibrationOffset * 2.0) / (Lines - 1);
            fontSize = labelFontSize;
            timeTextSize = Rendering.ChartRenderer.MeasureGlyphAdvances(typeface, glyphTypeface, timeSampleText, fontSize);
            // Fixed width for the date, time and rate column; it must be set before plotWidth is
            // derived from it.
            leftMargin = 82.0;
            plotWidth = GetWidth(this) - leftMargin - horizontalPadding;
            samplesPerLine = (int)Math.Ceiling(VALLEVEX.Data.Static.FileData.SampleRate * 60.0 / Lines);
        }

        /// <summary>
        /// Trace first, because it paints the grid background and settles drawnStartSample; labels,
        /// header and pulses are then painted on top of it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (!VALLEVEX.Data.Static.FileData.IsInitialized)
            {
                return;
            }
            // plotHeight and plotWidth are zero when OnInitialized skipped its geometry, and
            // negative when the element is smaller than its margins, e.g. Height 30 gives 30-20-20
            // = -10.
            if (plotHeight < 1.0)
            {
                return;
            }
            if (plotWidth < 1.0)
            {
                return;
            }
            Trace.WriteLine((string)LookupText(84190));
            // Reset before each trace so a start moved in an earlier pass does not carry over.
            drawnStartSample = StartDrawSample;
            DrawEcgTrace(drawingContext);
            DrawTimeLabels(drawingContext, 0.0, topMargin + calibrationOffset);
            DrawHeader(drawingContext, 2.0, 2.0);
            DrawCalibrationPulses(drawingContext, 2.0, calibrationOffset + topMargin);
        }

        private void DrawEcgTrace(DrawingContext drawingContext)
        {
            PushDrawingTransform(drawingContext, new TranslateTransform(leftMargin, topMargin));
            // At (leftMargin, topMargin) this rectangle ends exactly at Width and Height, since
            // leftMargin+plotWidth+horizontalPadding = Width and, with equal top and bottom
            // margins, topMargin+plotHeight+topMargin = Height.
            Rect gridRect = new Rect(new Point(0.0, 0.0), new Size(plotWidth + horizontalPadding, plotHeight + topMargin));
            drawingContext.DrawRectangle((Brush)GetGridBrush(), null, gridRect);
            drawingContext.DrawRectangle(null, new Pen((Brush)GetBlackBrush(), 0.5), gridRect);
            // Pops only the grid translation so the trace below sets up its own transform.
            drawingContext.Pop();

            // The grid is painted even when there is no data; these checks only stop the trace.
            if (!VALLEVEX.Data.Static.FileData.IsInitialized)
            {
                return;
            }
            if (!(GetActualHeight(this) > 0.0) || !(ActualWidth > 0.0))
            {
                return;
            }
            if (VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.AnalyzedChannels.Count <= 0)
            {
                return;
            }
            if (Length <= 0)
            {
                return;
            }

            // The beat at StartDrawSample is only used as the reference sample for the
            // end-of-channel case below.
            VALLEVEX.Data.Objects.Beat firstBeat = VALLEVEX.Data.Static.Collections.GlobalBeatsList[
                FindBeatIndex(VALLEVEX.Data.Static.Collections.GlobalBeatsList, StartDrawSample)];

            long lineStart = StartDrawSample;
            // When a full row from StartDrawSample would reach the channel end, the start is
            // recomputed from firstBeat.refSample by ClampWindowStart, then held at zero or more,
            // and recorded in drawnStartSample for the time labels.
            if (VALLEVEX.Data.Static.FileData.ChannelLength <= lineStart + samplesPerLine)
            {
                lineStart = Rendering.ChartRenderer.ClampWindowStart(firstBeat.refSample, samplesPerLine);
            }
            lineStart = lineStart < 0L ? 0L : lineStart;
            drawnStartSample = (int)lineStart;

            drawingContext.PushClip(new RectangleGeometry(new Rect(0.0, 0.0, GetWidth(this), Height)));
            int channel = Channel;
            double aduScale = GetAduScale();
            double minMillivolts = VALLEVEX.Data.Static.FileData.Min_mV;
            double rowSpacing = lineSpacing;
            // In this frame row n's baseline sits at rowSpacing*n; DrawTimeLabels and
            // DrawCalibrationPulses get topMargin+calibrationOffset as their y so their rows line
            // up with it.
            drawingContext.PushTransform(new TranslateTransform(horizontalPadding, calibrationOffset + topMargin));
            // Rows are placed so a full row would end at leftMargin+plotWidth; 2500 samples at
            // 0.378 px make a 945 px row that starts 945 px left of that point.
            double traceStartX = leftMargin + plotWidth - samplesPerLine * pixelsPerSample;

            for (int line = 0; line < Lines; line++)
            {
                double x = traceStartX;
                double y = 0.0;
                Point lastPoint = default(Point);
                // The row's first color comes from the beat that IndexOf returns for the row's
                // start sample.
                int beatIndex = VALLEVEX.Data.Static.Collections.GlobalBeatsList.IndexOf(lineStart);
                Pen pen = new Pen(VALLEVEX.Data.Converters.AnnotationConverter.AnnotatonToBrush(
                    VALLEVEX.Data.Static.Collections.GlobalBeatsList[beatIndex].annotation), 1.0);
                pen.LineJoin = PenLineJoin.Round;
                pen.Freeze();
                LinkedList<Point> points = new LinkedList<Point>();

                for (long offset = 0L; offset < samplesPerLine; offset++)
                {
                    // A row stops at the channel's last sample or once it passes
                    // StartDrawSample+Length.
                    if (offset + lineStart > VALLEVEX.Data.Static.FileData.ChannelLength - 1L)
                    {
                        break;
                    }
                    if (offset + lineStart > StartDrawSample + Length)
                    {
                        break;
                    }
                    // Channels are stored one after another, each ChannelLength long, so channel 1
                    // with ChannelLength 1,000,000 and lineStart 5000 reads index 1,005,000 at
                    // offset 0; the value is scaled to millivolts and negated because WPF y grows
                    // downward.
                    double amplitude = 0.0 - (aduScale * VALLEVEX.Data.Static.FileData.GetSampleAt(offset + VALLEVEX.Data.Static.FileData.ChannelLength * channel + lineStart) + minMillivolts);
                    y = amplitude * pixelsPerMillivolt + rowSpacing * line;
                    // After a segment has been flushed the list is empty, so the previous point is
                    // added first and the new colored segment joins the old one without a gap.
                    if (offset != 0L && points.Count == 0)
                    {
                        points.AddLast(lastPoint);
                    }
                    lastPoint = new Point(x, y);
                    points.AddLast(new Point(x, y));

                    // Once the sample passes the current beat's refStartSample+lenght, the points
                    // so far are stroked in that beat's color and a pen for the next beat's
                    // annotation takes over.
                    if (offset + lineStart > VALLEVEX.Data.Static.Collections.GlobalBeatsList[beatIndex].refStartSample + VALLEVEX.Data.Static.Collections.GlobalBeatsList[beatIndex].lenght)
                    {
                        DrawSegment(drawingContext, points, pen);
                        // At the last beat in the list the row ends here, even if samples remain.
                        if (beatIndex + 1 == VALLEVEX.Data.Static.Collections.GlobalBeatsList.Count)
                        {
                            break;
                        }
                        beatIndex++;
                        Pen nextPen = new Pen(VALLEVEX.Data.Converters.AnnotationConverter.AnnotatonToBrush(
                            VALLEVEX.Data.Static.Collections.GlobalBeatsList[beatIndex].annotation), 1.0);
                        nextPen.LineJoin = PenLineJoin.Round;
                        pen = nextPen;
                        pen.Freeze();
                        points.Clear();
                    }
                    x += pixelsPerSample;
                }

                // Leftovers of one or two points are not stroked.
                if (points.Count > 2)
                {
                    DrawSegment(drawingContext, points, pen);
                }
                // The next row continues right after this row's span, whether or not this row was
                // cut short.
                lineStart += samplesPerLine;
            }
            drawingContext.Pop();
        }

        /// <summary>
        /// Rasterizes data into an iX by iY pixel buffer as one vertical min-max bar per column;
        /// data values are used directly as pixel rows, and pixels is row-major at k*iX+column.
        /// splits holds sample indexes where the color changes and splitColor the matching colors
        /// in the same order; both must be non-empty.
        /// </summary>
        private void RenderColumns(int[] data, LinkedList<int> splits, LinkedList<uint> splitColor, uint[] pixels, int iX, int iY)
        {
            LinkedListNode<int> splitNode = splits.First;
            LinkedListNode<uint> colorNode = splitColor.First;
            // The first color holds until the second split index; with a single split entry the
            // color never changes.
            int nextSplit = (splits.Count > 1) ? splits.First.Next.Value : int.MaxValue;
            uint color = splitColor.First.Value;
            // With 1001 samples and 500 columns this is 2: column 0 scans samples 0..2 and column
            // 1 scans 2..4, so neighbouring bars share an edge sample and join up.
            double samplesPerColumn = (double)(data.Length - 1) / (double)iX;
            for (int column = 0; column < iX; column++)
            {
                int firstSample = (int)Math.Ceiling((double)column * samplesPerColumn);
                // At most one split is passed per column, so two splits inside one column take
                // effect over two columns.
                if (firstSample >= nextSplit)
                {
                    colorNode = colorNode.Next;
                    splitNode = splitNode.Next;
                    color = colorNode.Value;
                    if (splitNode.Next != null)
                    {
                        nextSplit = splitNode.Next.Value;
                    }
                    else
                    {
                        nextSplit = int.MaxValue;
                    }
                }
                int minValue = int.MaxValue;
                int maxValue = int.MinValue;
                // Held at the last index so the final column does not read past the array.
                int lastSample = (int)Math.Min(Math.Ceiling((double)(column + 1) * samplesPerColumn), (double)(data.Length - 1));
                for (int j = firstSample; j <= lastSample; j++)
                {
                    if (maxValue < data[j])
                    {
                        maxValue = data[j];
                    }
                    if (minValue > data[j])
                    {
                        minValue = data[j];
                    }
                }
                //write until the render limit
                if (maxValue == int.MaxValue)
                {
                    // maxValue starts at int.MinValue, so this happens only when a sample equals
                    // int.MaxValue; all later columns are then left untouched.
                    return;
                }
                // Bars are clamped to rows 0..iY-1: values -5..300 with iY 256 fill rows 0..255,
                // and a minimum above iY-1 leaves bottom above top so nothing is written.
                int top = Math.Min(iY - 1, maxValue);
                int bottom = Math.Max(0, minValue);
                for (int k = bottom; k <= top; k++)
                {
                    pixels[k * iX + column] = color;
                }
            }
        }

        private void DrawCalibrationPulses(DrawingContext drawingContext, double x, double y)
        {
            // Counts rows from StartDrawSample, so pulses appear only on rows that begin before
            // the data limit.
            int sample = StartDrawSample;
            Pen pen = new Pen(Brushes.Red, 1.0);
            pen.Freeze();
            // The Polyline is not added to any visual tree here; only its Points serve as the
            // template for each row's geometry.
            Polyline polyline = new Polyline();
            polyline.Stroke = Brushes.Red;
            polyline.StrokeThickness = 1.0;
            polyline.SnapsToDevicePixels = true;

            Polyline pulse = polyline;
            // Shape: 3 px baseline, a step up of one millivolt's pixels (negative y is up), a 6 px
            // plateau, back down, 3 px baseline, 12 px wide in all.
            pulse.Points.Add(new Point(0.0, 0.0));
            pulse.Points.Add(new Point(3.0, 0.0));
            pulse.Points.Add(new Point(3.0, -pixelsPerMillivolt));
            pulse.Points.Add(new Point(9.0, -pixelsPerMillivolt));
            pulse.Points.Add(new Point(9.0, 0.0));
            pulse.Points.Add(new Point(12.0, 0.0));
            RenderOptions.SetEdgeMode(pulse, EdgeMode.Aliased);
            for (int line = 0; line < Lines; line++)
            {
                if (sample >= VALLEVEX.Data.Static.FileData.ChannelLength || sample >= StartDrawSample + Length)
                {
                    break;
                }

                StreamGeometry streamGeometry = new StreamGeometry();
                using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
                {
                    streamGeometryContext.BeginFigure(pulse.Points[0], false, false);
                    // PolyLineTo includes the start point again, so the first segment has zero
                    // length.
                    streamGeometryContext.PolyLineTo(pulse.Points, true, false);
                }
                // Called with x 2 and y topMargin+calibrationOffset, so each pulse starts at
                // leftMargin+2 on its row's trace baseline.
                streamGeometry.Transform = new TranslateTransform(leftMargin + x, lineSpacing * line + y);
                drawingContext.DrawGeometry(null, pen, streamGeometry.GetAsFrozen() as Geometry);
                sample += samplesPerLine;
            }
        }

        private void DrawTimeLabels(DrawingContext drawingContext, double x, double y)
        {
            // Starts from drawnStartSample, set during the trace, so the labels show the times
            // actually drawn.
            int sample = drawnStartSample;
            for (int line = 0; line < Lines; line++)
            {
                if (sample < VALLEVEX.Data.Static.FileData.ChannelLength && sample < StartDrawSample + Length)
                {
                    // sample / GetSampleRate() is integer division, so times are whole seconds
                    // past BaseDateTime; 2600 at 250 Hz gives 10 s, the same as 2500.
                    DateTime lineTime = GetBaseDateTime().AddTicks(ToTimeSpan(sample / GetSampleRate()).Ticks);
                    // The date goes two text heights above the baseline, the time one above it,
                    // and the rate on it.
                    drawingContext.DrawText(new FormattedText(lineTime.ToShortDateString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black), new Point(2.0 + x, lineSpacing * line - timeTextSize.Height * 2.0 + y));
                    drawingContext.DrawText(new FormattedText(lineTime.ToLongTimeString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black), new Point(2.0 + x, lineSpacing * line - timeTextSize.Height + y));

                    // The last row's range is cut to what remains of Length: with 2500 samples per
                    // row and Length 12000, row index 4 gives 12500 > 12000, so 2500-500 = 2000
                    // samples.
                    int range = ((line + 1) * samplesPerLine > Length) ? samplesPerLine - ((line + 1) * samplesPerLine - Length) : samplesPerLine;
                    int heartRate = (int)Math.Round(GetHeartRate(sample, range), 0);
                    // A rate that rounds to zero or below shows the fixed LookupText(64062) text
                    // instead of a number.
                    string rateText = heartRate > 0
                        ? string.Format(Resources2.StringTable.ubw(64076), rateLabel + Resources2.StringTable.ubw(62674), heartRate)
                        : (string)LookupText(64062);
                    drawingContext.DrawText(new FormattedText(rateText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black), new Point(2.0 + x, lineSpacing * line + y));
                }
                sample += samplesPerLine;
            }
        }

        private void DrawHeader(DrawingContext drawingContext, double x, double y)
        {
            // Duration is min(EcgSizeInSamples, Length) samples floored to whole seconds, e.g.
            // 12000 at 250 Hz gives 48 s; only Hours, Minutes and Seconds are shown, so whole days
            // are dropped.
            TimeSpan duration = ToTimeSpan(FloorValue((double)Math.Min(EcgSizeInSamples, Length) / (double)GetSampleRate()));
            // Integer division again; Days+1 makes the day 1-based: sample 25,920,000 at 250 Hz is
            // 103,680 s, 1 day 4.8 h, shown as day 2, and Channel+1 is 1-based the same way.
            TimeSpan startOffset = ToTimeSpan(StartDrawSample / GetSampleRate());

            FormattedText text = new FormattedText(string.Format(Resources2.StringTable.ubw(84258), new object[]
            {
              dayLabel,
              startOffset.Days + 1,
              durationLabel,
              duration.Hours,
              duration.Minutes,
              duration.Seconds,
              channelLabel,
              Channel + 1
            }), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 12.0, Brushes.Black);

            drawingContext.DrawText(text, new Point(x, y));
        }

        private void DrawScaleInfo(DrawingContext drawingContext, double x, double y)
        {
            FormattedText formattedText = new FormattedText(string.Format(Resources2.StringTable.ubw(84360), new object[]
            {
              Scale,
              scaleUnitLabel,
              Gain,
              gainUnitLabel
            }), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 12.0, Brushes.Black);
            // Right-aligned: the text's right edge, trailing whitespace included, sits 4 px inside
            // ActualWidth.
            drawingContext.DrawText(formattedText, new Point(ActualWidth - formattedText.WidthIncludingTrailingWhitespace - 4.0, y));
        }

        /// <summary>
        /// Strokes the points as one open, unfilled polyline; points must hold at least one point
        /// because the figure starts at points.First.
        /// </summary>
        private void DrawSegment(DrawingContext drawingContext, LinkedList<Point> points, Pen pen)
        {
            Pen frozenPen = pen.GetAsFrozen() as Pen;
            StreamGeometry streamGeometry = new StreamGeometry();
            LinkedListNode<Point> node = points.First;
            using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
            {
                streamGeometryContext.BeginFigure(node.Value, false, false);
                while (node.Next != null)
                {
                    streamGeometryContext.LineTo(node.Next.Value, true, false);
                    node = node.Next;
                }
            }
            drawingContext.DrawGeometry(null, frozenPen, streamGeometry.GetAsFrozen() as Geometry);
        }

        internal static Size EmptySize()
        {
            return Size.Empty;
        }

        /// <summary>
        /// Returns the Resources2.StringTable.ubw string as object; callers cast it back to string.
        /// </summary>
        internal static object LookupText(int a)
        {
            return (object)Resources2.StringTable.ubw(a);
        }

        /// <summary>
        /// Both arguments must be strings or null, since the casts throw on other types; a null
        /// adds nothing to the result.
        /// </summary>
        internal static object ConcatText(object a, object b)
        {
            return (object)((string)a + (string)b);
        }

        internal static object GetLocalizedText(object a, object b)
        {
            return (object)VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue((string)a, (string)b);
        }

        /// <summary>
        /// Like the other object-taking helpers, this casts its argument and throws
        /// InvalidCastException for the wrong type.
        /// </summary>
        internal static void SetHeight(object a, double b)
        {
            ((FrameworkElement)a).Height = b;
        }

        internal static void SetWidth(object a, double b)
        {
            ((FrameworkElement)a).Width = b;
        }

        internal static FontStretch NormalFontStretch()
        {
            return FontStretches.Normal;
        }

        internal static void SetClipToBounds(object a, bool b)
        {
            ((UIElement)a).ClipToBounds = b;
        }

        /// <summary>
        /// Returns the set Height, not the laid-out size that GetActualHeight gives.
        /// </summary>
        internal static double GetHeight(object a)
        {
            return ((FrameworkElement)a).Height;
        }

        internal static double GetWidth(object a)
        {
            return ((FrameworkElement)a).Width;
        }

        /// <summary>
        /// Returns an int, so int dividends divided by it here give whole seconds.
        /// </summary>
        internal static int GetSampleRate()
        {
            return VALLEVEX.Data.Static.FileData.SampleRate;
        }

        internal static void PushDrawingTransform(object a, object b)
        {
            ((DrawingContext)a).PushTransform((Transform)b);
        }

        internal static object GetGridBrush()
        {
            return DisplayMetrics.ScreenMetrics.GridBrushForPrintFrozen;
        }

        internal static object GetBlackBrush()
        {
            return Brushes.Black;
        }

        internal static double GetActualHeight(object a)
        {
            return ((FrameworkElement)a).ActualHeight;
        }

        /// <summary>
        /// The index is used by callers directly as a list index into the beats.
        /// </summary>
        internal static int FindBeatIndex(object a, long sample)
        {
            return ((VALLEVEX.Data.Collections.BeatCollection)a).IndexOf(sample);
        }

        internal static object GetAnnotationBrush(VALLEVEX.Data.Annotation annotation)
        {
            return (object)VALLEVEX.Data.Converters.AnnotationConverter.AnnotatonToBrush(annotation);
        }

        internal static void SetPenLineJoin(object a, PenLineJoin b)
        {
            ((Pen)a).LineJoin = b;
        }

        internal static void FreezeObject(object a)
        {
            ((Freezable)a).Freeze();
        }

        /// <summary>
        /// Multiplies raw sample values into millivolts before Min_mV is added in DrawEcgTrace.
        /// </summary>
        internal static double GetAduScale()
        {
            return VALLEVEX.Data.Static.FileData.ADU2mV;
        }

        internal static int GetPointCount(object a)
        {
            return ((LinkedList<Point>)a).Count;
        }

        internal static int GetBeatCount(object a)
        {
            return ((List<VALLEVEX.Data.Objects.Beat>)a).Count;
        }

        internal static void ClearPoints(object a)
        {
            ((LinkedList<Point>)a).Clear();
        }

        internal static object GetRedBrush()
        {
            return (object)Brushes.Red;
        }

        internal static void SetStrokeBrush(object a, object b)
        {
            ((Shape)a).Stroke = (Brush)b;
        }

        internal static void AddPoint(object a, Point b)
        {
            ((PointCollection)a).Add(b);
        }

        internal static object GetPoints(object a)
        {
            return (object)((Polyline)a).Points;
        }

        internal static void SetEdgeMode(object a, EdgeMode b)
        {
            RenderOptions.SetEdgeMode((DependencyObject)a, b);
        }

        internal static Point GetPointAt(object a, int b)
        {
            return ((PointCollection)a)[b];
        }

        internal static void BeginFigureAt(object a, Point b, bool c, bool d)
        {
            ((StreamGeometryContext)a).BeginFigure(b, c, d);
        }

        internal static void DisposeContext(object a)
        {
            ((IDisposable)a).Dispose();
        }

        internal static object GetFrozenCopy(object a)
        {
            return (object)((Freezable)a).GetAsFrozen();
        }

        internal static DateTime GetBaseDateTime()
        {
            return VALLEVEX.Data.Static.FileData.BaseDateTime;
        }

        /// <summary>
        /// Callers pass whole seconds from integer division or Math.Floor, so the spans carry no
        /// fractions.
        /// </summary>
        internal static TimeSpan ToTimeSpan(double a)
        {
            return TimeSpan.FromSeconds(a);
        }

        internal static object GetCulture()
        {
            return (object)CultureInfo.CurrentCulture;
        }

        internal static void DrawFormattedText(object a, object b, Point c)
        {
            ((DrawingContext)a).DrawText((FormattedText)b, c);
        }

        internal static double GetHeartRate(long startSmp, long rangeInSmp)
        {
            // Takes a start sample and a sample count; DrawTimeLabels rounds the result to an int.
            return VALLEVEX.Data.Tools.HeartRateCalculator.GetHrForSampleRange(startSmp, rangeInSmp);
        }

        internal static double FloorValue(double a)
        {
            return Math.Floor(a);
        }

        internal static object FormatText(object a, object b)
        {
            // b must be an object[] whose items fill the placeholders of format string a.
            return string.Format((string)a, (object[])b);
        }

        internal static double GetActualWidth(object a)
        {
            return ((FrameworkElement)a).ActualWidth;
        }

        internal static double GetTextWidth(object a)
        {
            // Trailing whitespace is counted so right-aligned text keeps its spacing to the edge.
            return ((FormattedText)a).WidthIncludingTrailingWhitespace;
        }
    }
}
