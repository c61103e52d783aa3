/*
 * Renders a full-disclosure ECG page for one channel: many stacked traces, each spanning 180 mm,
 * with a time and heart-rate column on the left, a header above, a scale/gain caption below, and a
 * seconds ruler at the top and bottom. ArrangeOverride derives line height, font size and left
 * margin from the arranged size. OnRender then draws the trace, labels, header, caption and ruler
 * in a fixed order. DrawECG must run before DrawScale because it sets _samplesPerLine and may move
 * _drawnStartSample, and DrawScale reads both. Trace segments are coloured per beat annotation
 * unless black printing is configured, and each segment is simplified before drawing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DisplayMetrics;
using VALLEVEX.Data.Converters;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using Rendering;

namespace Graphics.BitmapExtensions
{
    public partial class FullDisclosureWpfControl : FrameworkElement
    {
        /// <summary>
        /// Samples covered by one trace line, set by DrawECG and reused by DrawScale, DrawHint and
        /// DrawCalibrationMarks; it stays 0 until DrawECG has computed it.
        /// </summary>
        private int _samplesPerLine;
        /// <summary>
        /// Drawing width in pixels after the left and right margins; OnRender skips drawing while
        /// it is below 1, so nothing is drawn before the first arrange pass.
        /// </summary>
        private double _widthInUnit;

        /// <summary>
        /// Pixel height of the trace area, which is the arranged height minus the top and bottom
        /// margins.
        /// </summary>
        private int _Height;
        /// <summary>
        /// Height in pixels of one trace line; each trace is centred vertically in its own band of
        /// this height.
        /// </summary>
        private double _unitHeight;

        private int _leftMargin;
        private double _fontSize;

        /// <summary>
        /// Measured sizes of the sample time and heart-rate strings, used to size the left margin
        /// and to align labels.
        /// </summary>
        private Size _textSize;
        private Size _textSizeHr;

        private int _topMargin;
        private int _bottomMargin;
        private int _rightMargin;

        private Typeface _typeface;
        private GlyphTypeface _glyph;

        private string _timeSample;
        private string _hrSample;
        private double _emSize;

        public int Length;
        public int FormatSec;
        public int Channel;

        public int StartDrawSample;

        /// <summary>
        /// количество строк
        ///</summary>
        public int Lines;
        public double Gain;
        public double Scale;

        private string _minutesTitle;
        private string _dayTitle;
        private string _durationTitle;
        private string _timeSavingMode;
        private string _scaleMMS;
        private string _gainMM;
        private int _thickness;
        private bool _printing;
        /// <summary>
        /// Window start that was actually drawn, which can differ from StartDrawSample when DrawECG
        /// pulls the window back near the end of the channel.
        /// </summary>
        private int _drawnStartSample;

        public FullDisclosureWpfControl()
        {
            // Placeholder margin; ArrangeOverride replaces it with the measured width of the time
            // label.
            _leftMargin = 70;
            _textSize = Size.Empty;
            _textSizeHr = Size.Empty;

            _topMargin = 20;
            _bottomMargin = 20;

            _timeSample = Resources2.StringTable.GetString(64304);
            _hrSample = Resources2.StringTable.GetString(64330);

            _emSize = 12.0;

            _minutesTitle = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(63144), Resources2.StringTable.GetString(63252));
            _dayTitle = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(63260), Resources2.StringTable.GetString(63370));
            _durationTitle = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(63380), Resources2.StringTable.GetString(38124));
            _timeSavingMode = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(63500), Resources2.StringTable.GetString(59444));

            _scaleMMS = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(63618), Resources2.StringTable.GetString(63732));
            _gainMM = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(63748), Resources2.StringTable.GetString(63860));

            // Pens use 1.0 / _thickness, so the value 2 gives half-pixel strokes.
            _thickness = 2;

            InitializeControl(this);
            _typeface = new Typeface(new FontFamily(Resources2.StringTable.GetString(63874)), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            if (!_typeface.TryGetGlyphTypeface(out _glyph))
                System.Diagnostics.Trace.WriteLine(Resources2.StringTable.GetString(64342));

            // Unclipped so that DrawHint can place its header at a negative x, to the left of the
            // control's own bounds.
            ClipToBounds = false;
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (!FileData.IsInitialized) return;
            if (_Height < 1) return;
            if (_widthInUnit < 1) return;
            // While _printing is true, OnRender returns here and ArrangeOverride returns early
            // without recomputing the layout.
            if (_printing) return;

            _printing = true;
            // Reset to the requested start so that DrawECG can record the start it actually uses;
            // DrawScale then labels times from that value.
            _drawnStartSample = StartDrawSample;
            DrawECG(dc);
            DrawScale(dc, 0, _topMargin);//Draw time and HR scale. 
            DrawHint(dc, 2, 0);
            // Twice the bottom margin below the trace area is the baseline for the caption, which
            // DrawChannelInfo aligns by its bottom edge.
            DrawChannelInfo(dc, 0, _Height + _bottomMargin + _bottomMargin);
            DrawTimeRuler(dc);
        }

        /// <summary>
        /// Arranges content of DrawingControl. 
        /// Called when its window is resized or enlarged.
        /// </summary>
        /// <param name="finalSize">Contains information about actual size of control</param>
        /// <returns>Size of control</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_printing)
                return finalSize;
            // The layout is recomputed only for a positive size that differs from both stored
            // values; otherwise the previous layout is kept.
            if (finalSize.Height > 0 && finalSize.Width > 0
                && finalSize.Height != _Height && finalSize.Width != _widthInUnit)
            {
                _Height = (int)finalSize.Height - (_topMargin + _bottomMargin);

                // FormatSec values other than 15, 30 or 60 leave Lines unchanged.
                if (FormatSec == 15)
                    Lines = 30;
                else if (FormatSec == 30)
                    Lines = 30;
                else if (FormatSec == 60)
                    Lines = 60;

                // Extra fractional lines reserve room below the last trace: 0.25 for 15, 0.5 for
                // 30 and 1 for other formats. For example, a 640 px height gives _Height 600, and
                // with FormatSec 30 that is 600 / 30.5 ≈ 19.7 px per line.
                _unitHeight = _Height / (Lines + (FormatSec == 15 ? 0.25 : FormatSec == 30 ? 0.5 : 1));

                // The font size is fitted so that a text sample fits within one line height, which
                // keeps each label inside its trace band.
                _fontSize = ChartRenderer.FitFontSize(_typeface, _glyph, Resources2.StringTable.GetString(64450), _emSize, _unitHeight);
                //text for time scale 
                _textSize = ChartRenderer.MeasureGlyphAdvances(_typeface, _glyph, _timeSample, _fontSize);
                //text for heart rate scale
                _textSizeHr = ChartRenderer.MeasureGlyphAdvances(_typeface, _glyph, _hrSample, _fontSize);

                // The left margin becomes the width of the sample time label, which reserves the
                // column for the time and heart-rate text.
                _leftMargin = (int)_textSize.Width;
                _widthInUnit = finalSize.Width - _leftMargin - _rightMargin;
            }

            return finalSize;
        }

        private void DrawECG(DrawingContext dc)
        {
            if (!FileData.IsInitialized) return;
            if (!(ActualHeight > 0) || !(ActualWidth > 0)) return;
            if (ReportData.CurrentAnalysisData.AnalyzedChannels.Count <= 0) return;
            if (Length <= 0) return;

            // Forces half-pixel strokes on every render, regardless of any earlier value.
            _thickness = 2;
            Pen blackPen = null;
            if (ProgramData.CurrentSetup.PrintFDInBlack)
            {
                blackPen = new Pen { Thickness = 1.0 / _thickness, Brush = Brushes.Black, LineJoin = PenLineJoin.Round };
                blackPen.Freeze();
            }

            // Recomputed from the current ActualWidth because the value from the arrange pass can
            // be stale.
            _widthInUnit = (int)ActualWidth - _leftMargin - _rightMargin;

            // Each line covers 60 s at 3 mm/s or 30 s at 6 mm/s; both give the same 180 mm line.
            // For FormatSec values other than 15, 30 or 60, Scale keeps its previous value.
            double secondsPerLine = 60;
            if (FormatSec == 15)
            {
                secondsPerLine = 30;
                Scale = 6;
            }
            else if (FormatSec == 30 || FormatSec == 60)
            {
                Scale = 3;
            }

            // 180 mm at 96 dpi
            double lineWidth = 680.3149606299213;
            // 0.2645833 is 25.4 / 96, the size in millimetres of one pixel at 96 dpi. Gain (mm per
            // mV) divided by it gives pixels per mV; for example, 10 mm/mV ≈ 37.8 px/mV.
            double samplesPerPixel = secondsPerLine * FileData.SampleRate / lineWidth;
            double pixelsPerSample = lineWidth / (secondsPerLine * FileData.SampleRate);
            double pixelsPerMv = Gain / 0.26458333333333334;
            // This is about secondsPerLine × SampleRate; for example, 60 s at 250 Hz gives about
            // 15000 samples per line, drawn at about 0.045 px per sample.
            int samplesPerLine = _samplesPerLine = (int)Math.Floor(lineWidth * samplesPerPixel);

            var beats = Collections.GlobalBeatsList;
            Beat firstBeat = beats[beats.IndexOf((long)StartDrawSample)];

            int sample = StartDrawSample;
            // When less than one full line of data is left after the start, ClampWindowStart moves
            // the window start using the first beat's reference sample, and the result is then
            // floored at 0.
            if (FileData.ChannelLength <= sample + samplesPerLine)
                sample = (int)ChartRenderer.ClampWindowStart(firstBeat.refSample, samplesPerLine);
            if (sample < 0)
                sample = 0;
            _drawnStartSample = sample;

            double aduToMv = FileData.ADU2mV;
            double minMv = FileData.Min_mV;
            double unitHeight = _unitHeight;
            int xStart = _leftMargin;

            // Channels are stored one after another in a single sample stream, each ChannelLength
            // long, so a channel's data begins at ChannelLength × Channel.
            long startIndex = FileData.ChannelLength * Channel + sample;
            // One buffer holds every line of the page; line n reads from offset samplesPerLine ×
            // n.
            ushort[] buffer = new ushort[Lines * samplesPerLine];
            FileData.BufferCopyTo(buffer, startIndex);

            for (int line = 0; line < Lines; line++)
            {
                double x = xStart;
                Point previous = default(Point);
                // Each line starts its colouring from the beat that IndexOf returns for the line's
                // first sample.
                int beatIndex = beats.IndexOf((long)sample);

                Pen pen = blackPen ?? new Pen((Brush)AnnotationConverter.AnnotatonToBrush(beats[beatIndex].annotation), 1.0 / _thickness) { LineJoin = PenLineJoin.Round };
                pen.Freeze();

                List<Point> pointCollection = new List<Point>();

                int lineSamples = samplesPerLine * (line + 1) > Length ? Length - samplesPerLine * line : samplesPerLine;

                //draw noisyMap
                foreach (Rectangle rect in ChartRenderer.CreateNoisyRegionShapes(
                    Collections.GlobalNoisyRegionCollection,
                    sample, lineSamples, unitHeight + 0.3, Scale / (0.26458333333333334 * FileData.SampleRate)))
                {
                    rect.Stroke = null;
                    rect.Fill = new SolidColorBrush(Color.FromArgb(255, 223, 223, 233));
                    VisualBrush b = new VisualBrush(rect);
                    dc.DrawRectangle(b, null, new Rect(rect.Margin.Left + xStart, _topMargin + unitHeight * line, rect.Width, rect.Height));
                }

                for (int i = 0; i < samplesPerLine; i++)
                {
                    // Drawing stops at the end of the channel and past the requested window, which
                    // is measured from StartDrawSample.
                    if (i + sample > FileData.ChannelLength - 1) break;
                    if (i + sample > StartDrawSample + Length) break;

                    // The value is negated because screen y grows downward, so positive millivolts
                    // rise above the line centre.
                    double mv = -(aduToMv * buffer[i + samplesPerLine * line] + minMv);
                    double y = mv * pixelsPerMv + unitHeight * line + _topMargin + unitHeight / 2;

                    // After a segment has been flushed, the last point of that segment starts the
                    // next one, so coloured segments join with no gap.
                    if (i != 0 && pointCollection.Count == 0)
                        pointCollection.Add(previous);
                    previous = new Point(x, y);
                    pointCollection.Add(new Point(x, y));

                    // Once the sample passes the end of the current beat, the collected points are
                    // drawn with that beat's pen and the next beat's colour begins. The loop stops
                    // when the beat list is exhausted.
                    if (i + sample > beats[beatIndex].refStartSample + beats[beatIndex].lenght)
                    {
                        DrawPolyline(dc, pointCollection, pen);
                        if (beatIndex + 1 == beats.Count) break;
                        beatIndex++;

                        pen = blackPen ?? new Pen((Brush)AnnotationConverter.AnnotatonToBrush(beats[beatIndex].annotation), 1.0 / _thickness) { LineJoin = PenLineJoin.Round };
                        pen.Freeze();
                        pointCollection.Clear();
                    }

                    x += pixelsPerSample;
                }

                // Any remaining points after the loop are drawn only if there are more than two of
                // them.
                if (pointCollection.Count > 2)
                    DrawPolyline(dc, pointCollection, pen);

                sample += samplesPerLine;
            }
        }

        /// <summary>
        /// Draws a 12 px wide rectangular calibration pulse, Gain millimetres tall (the height of 1
        /// mV at this gain), at x and at the centre of each line that still lies inside the
        /// channel.
        /// </summary>
        private void DrawCalibrationMarks(DrawingContext dc, int x, int y)
        {
            double pulseHeight = ScreenMetrics.HeightMillimetersToPixels(Gain);
            double halfLine = _unitHeight / 2;

            Pen pen = new Pen(Brushes.Red, 1);
            pen.Freeze();

            // The Polyline only holds the pulse points; each copy is rebuilt as a StreamGeometry
            // and moved into place with a TranslateTransform.
            Polyline pulse = new Polyline();
            pulse.Stroke = Brushes.Red;
            pulse.StrokeThickness = 1;
            pulse.SnapsToDevicePixels = true;

            pulse.Points.Add(new Point(0, 0));
            pulse.Points.Add(new Point(3, 0));
            pulse.Points.Add(new Point(3, -pulseHeight));
            pulse.Points.Add(new Point(9, -pulseHeight));
            pulse.Points.Add(new Point(9, 0));
            pulse.Points.Add(new Point(12, 0));
            RenderOptions.SetEdgeMode(pulse, EdgeMode.Aliased);

            int sample = StartDrawSample;
            for (int line = 0; line < Lines; line++)
            {
                if (sample < FileData.ChannelLength)
                {
                    double offsetY = y + _unitHeight * line + halfLine;
                    StreamGeometry geometry = new StreamGeometry();
                    using (StreamGeometryContext context = geometry.Open())
                    {
                        context.BeginFigure(pulse.Points[0], false, false);
                        context.PolyLineTo(pulse.Points, true, false);
                    }
                    geometry.Transform = new TranslateTransform(x, offsetY);
                    dc.DrawGeometry(null, pen, geometry.GetAsFrozen() as Geometry);
                }
                sample += _samplesPerLine;
            }
        }

        private void DrawScale(DrawingContext dc, int x, int y)
        {
            double lineHeight = _unitHeight;
            int sample = _drawnStartSample;
            DateTime baseTime = FileData.BaseDateTime;
            // The label time is the recording base time plus the offset of the drawn start sample.
            DateTime lineTime = baseTime.AddTicks(TimeSpan.FromSeconds(sample / FileData.SampleRate).Ticks);

            for (int line = 0; line < Lines; line++)
            {
                if (sample < FileData.ChannelLength && sample < StartDrawSample + Length)
                {
                    // The label's top is set to half its height above the line centre, which
                    // centres the text vertically on the trace.
                    double textY = lineHeight * line + lineHeight * 0.5 - _textSize.Height * 0.5 + y;

                    dc.DrawText(new FormattedText(string.Format(Resources2.StringTable.GetString(64020), lineTime.Hour, lineTime.Minute),
                        CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, _fontSize, Brushes.Black),
                        new Point(2 + x, textY));

                    // As in DrawECG, the last partial line averages heart rate only over the
                    // samples that remain in Length.
                    int rangeLength = (line + 1) * _samplesPerLine > Length
                        ? _samplesPerLine - ((line + 1) * _samplesPerLine - Length)
                        : _samplesPerLine;
                    int heartRate = (int)Math.Round(HeartRateCalculator.GetHrForSampleRange(sample, rangeLength), 0);

                    // A heart rate of zero or less shows a fixed placeholder text instead of a
                    // number. The value is right-aligned against the left margin so that it ends
                    // where the trace begins.
                    dc.DrawText(new FormattedText(heartRate > 0 ? string.Format(Resources2.StringTable.GetString(64482), heartRate) : Resources2.StringTable.GetString(64474),
                        CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, _fontSize, Brushes.Black),
                        new Point(_leftMargin - _textSizeHr.Width + x, textY));

                    // The start time of the next line is computed here, only for lines that are
                    // drawn.
                    lineTime = FileData.BaseDateTime.AddTicks(TimeSpan.FromSeconds((sample + _samplesPerLine) / FileData.SampleRate).Ticks);
                }

                sample += _samplesPerLine;
            }
        }

        private void DrawHint(DrawingContext dc, int x, int y)
        {
            // The duration is the selected Length, or a full page of lines when Length is not
            // positive.
            int seconds = Length > 0
                ? Length / FileData.SampleRate
                : _samplesPerLine * Lines / FileData.SampleRate;
            TimeSpan duration = TimeSpan.FromSeconds(seconds);
            TimeSpan start = TimeSpan.FromSeconds(StartDrawSample / FileData.SampleRate);

            FormattedText header = new FormattedText(
                string.Format(Resources2.StringTable.GetString(64500), new object[]
                {
                    _dayTitle, start.Days + 1, _durationTitle, duration.Hours, duration.Minutes, duration.Seconds,
                    ProgramData.LocalizedChnnelNames.LongNames[Channel]
                }),
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 12, Brushes.Black);
            // Drawn at a negative x and 16 px above y, outside the control, which is possible
            // because ClipToBounds is off.
            dc.DrawText(header, new Point(-_leftMargin, y - 16));

            FormattedText hint = new FormattedText(string.Format(Resources2.StringTable.GetString(64616), new object[0]),
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 12, Brushes.Black);
            dc.DrawText(hint, new Point(x, y));
        }

        private void DrawChannelInfo(DrawingContext dc, int x, int y)
        {
            FormattedText text = new FormattedText(
                string.Format(Resources2.StringTable.GetString(64202), new object[] { Scale, _scaleMMS, Gain, _gainMM }),
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 12, Brushes.Black);
            // Right-aligned with 4 px padding, with the text's bottom edge on y.
            dc.DrawText(text, new Point(ActualWidth - text.WidthIncludingTrailingWhitespace - 4, y - text.Height));
        }

        private void DrawTimeRuler(DrawingContext dc)
        {
            // Both lengths come from resource strings through LengthConverter, so the string may
            // carry a unit suffix and the result is in device-independent pixels.
            double rulerWidth = (double)new LengthConverter().ConvertFrom(Resources2.StringTable.GetString(64636));
            double thickness = (double)new LengthConverter().ConvertFrom(Resources2.StringTable.GetString(64648));
            Pen pen = new Pen(Brushes.Black, thickness);
            double tick = rulerWidth / 6;
            double left = _leftMargin + thickness / 2;
            // The six labels count seconds in steps of 5 (up to 30) for the 15 format, or steps of
            // 10 (up to 60) otherwise. This matches the seconds per line that DrawECG uses.
            int secondsStep = FormatSec == 15 ? 5 : 10;

            FormattedText[] labels = new FormattedText[6];
            for (int i = 0; i < 6; i++)
            {
                labels[i] = new FormattedText(((i + 1) * secondsStep).ToString(),
                    CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 8, Brushes.Black);
            }

            for (int row = 0; row < 2; row++)
            {
                // The top ruler sits at y 0 with ticks pointing down, and the bottom ruler sits
                // below the trace area with ticks pointing up.
                double y = row == 0 ? 0 : _Height + _topMargin;
                double direction = row == 0 ? 1 : -1;
                double labelY = row == 0 ? 1 : y - 9;

                dc.DrawLine(pen, new Point(_leftMargin, y), new Point(rulerWidth + _leftMargin, y));

                // 13 ticks at half-label spacing: long (5 px) ticks on labelled positions and
                // short (2.5 px) ticks between them. The last tick moves 1 px left so that it
                // stays inside the ruler's end.
                for (int i = 0; i <= 12; i++)
                {
                    double tickX = left + tick * (i * 0.5);
                    if (i == 12)
                        tickX -= 1;
                    double tickLength = i % 2 == 0 ? 5 : 2.5;
                    dc.DrawLine(pen, new Point(tickX, y), new Point(tickX, y + direction * tickLength));
                }

                for (int i = 1; i <= 6; i++)
                    dc.DrawText(labels[i - 1], new Point(left + tick * i - 12, labelY));
            }
        }

        private void DrawPolyline(DrawingContext drawingContext, List<Point> pointCollection, Pen pen)
        {
            // Points closer than the pen thickness to the simplified path are dropped, which cuts
            // tens of thousands of samples to what is visible at half-pixel width.
            List<Point> reduced = DouglasPeucker.DouglasPeuckerReduction(pointCollection, pen.Thickness);
            if (reduced != null && reduced.Count > 1)
            {
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    context.BeginFigure(reduced[0], false, false);
                    // The first point starts the figure and is removed so that PolyLineTo does not
                    // repeat it; this changes the list returned by the reduction.
                    reduced.RemoveAt(0);
                    context.PolyLineTo(reduced, true, false);
                }
                drawingContext.DrawGeometry(null, pen, geometry.GetAsFrozen() as Geometry);
            }
        }

        /// <summary>
        /// Method to convert PointF type to Point
        /// </summary>
        /// <param name="pf"></param>
        /// <returns></returns>
        public static Point PointFToPoint(System.Drawing.PointF pf)
        {
            // The int casts truncate toward zero, so (2.7, -1.5) becomes (2, -1).
            return new Point((int)pf.X, (int)pf.Y);
        }
    }
}
