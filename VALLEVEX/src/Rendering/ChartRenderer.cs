/*
 * Turns chart data into WPF images and draws time-axis decorations. Polylines are drawn one of two
 * ways: through a WPF DrawingVisual into a RenderTargetBitmap, or through GDI+ into a
 * System.Drawing bitmap that ConvertBitmapToSource copies into a frozen BitmapSource. The
 * background variant lets a BackgroundWorker stop between polylines. Glyph-based helpers measure
 * text and step a font size down to a target height. ClampWindowStart, CreateNoisyRegionShapes and
 * DrawTimeRuler read the shared FileData state (channel length, sample rate, start time), so that
 * state must be loaded before they run. DrawTimeRuler checks its own flags and fills the canvas
 * through CreateScaleLine and CreateScaleLabel.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing.Drawing2D;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Resources2;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Shapes;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using Bitmap = System.Drawing.Bitmap;
using PointF = System.Drawing.PointF;

namespace Rendering

{
    using Graphics = System.Drawing.Graphics;
    /// <summary>
    /// Every member is static and holds no state of its own; sample count, rate and start time come
    /// from FileData.
    /// </summary>
    internal static class ChartRenderer

    {
        /* Метод для удаления GDI объекта */
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Method RenderPolylinesToImage
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image RenderPolylinesToImage(int ActualWidth, int ActualHeight, SolidColorBrush Color, IList<Point[]> values)

        {
            // The pen and its brush are frozen so the same unchanging pen can be reused for every
            // polyline.
            Pen pen = new Pen(Color.GetAsFrozen() as SolidColorBrush, 1.0);
            pen.Freeze();

            // The target bitmap is 96 DPI, so one device-independent unit maps to one pixel.
            RenderTargetBitmap bmp = new RenderTargetBitmap(ActualWidth, ActualHeight, 96, 96, PixelFormats.Pbgra32);

            DrawingVisual drawingVisual = new DrawingVisual();
            StreamGeometry streamGeometry = new StreamGeometry();

            // Each array is drawn separately and must hold at least one point, because its first
            // point starts the figure.
            foreach (Point[] points in values)

            {
                // RenderOpen replaces the visual's previous content, so each pass holds only this
                // polyline; the drawing builds up in bmp through the Render call below.
                DrawingContext drawingContext = drawingVisual.RenderOpen();

                using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())

                {
                    // This is an open, unfilled figure. PolyLineTo then passes the first point
                    // again, which gives a zero-length first segment.
                    streamGeometryContext.BeginFigure(points[0], false, false);
                    streamGeometryContext.PolyLineTo(points, true, false);
                }

                // A frozen copy is drawn, so reopening streamGeometry on the next pass cannot
                // alter what this pass drew.
                drawingContext.DrawGeometry(null, pen, streamGeometry.GetAsFrozen() as StreamGeometry);
                drawingContext.Close();

                bmp.Render(drawingVisual);
            }

            // The bitmap is frozen before wrapping so the Image source cannot change afterwards
            // and can be used from other threads.
            bmp.Freeze();

            return new Image { Source = bmp };
        }

        /// <summary>
        /// Method DrawLinesWithGdi
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image DrawLinesWithGdi(int ActualWidth, int ActualHeight, SolidColorBrush Color, IList<Point[]> values)

        {
            // The GDI+ colour is built from the WPF brush's alpha, red, green and blue channels.
            System.Drawing.Color penColor = System.Drawing.Color.FromArgb
                (Color.Color.A, Color.Color.R, Color.Color.G, Color.Color.B);

            using (Bitmap bitmap = new Bitmap(ActualWidth, ActualHeight))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // HighSpeed turns antialiasing off, so the default one-pixel pen draws
                    // hard-edged lines.
                    g.SmoothingMode = SmoothingMode.HighSpeed;
#pragma warning disable I1006 // Нейминг
                    foreach (Point[] points in values)
#pragma warning restore I1006 // Нейминг
                    {
                        // WPF doubles are narrowed to GDI+ floats point by point.
                        PointF[] currentPoints = new PointF[points.Length];

                        for (int i = 0; i < points.Length; i++)
                        {
                            currentPoints[i] = new PointF((float)points[i].X, (float)points[i].Y);
                        }
                        // GDI+ DrawLines needs at least two points in each array.
                        g.DrawLines(new System.Drawing.Pen(penColor), currentPoints);

                    }

                    // The conversion runs inside the using blocks because it reads the bitmap's
                    // pixels, which are unavailable once bitmap is disposed.
                    var bitmapSource = ConvertBitmapToSource(bitmap);
                    return new Image { Source = bitmapSource.GetAsFrozen() as ImageSource };
                }
            }
        }

        /// <summary>
        /// Method DrawLinesInBackground
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapSource DrawLinesInBackground(BackgroundWorker worker, DoWorkEventArgs e, int ActualWidth,

            int ActualHeight, SolidColorBrush Color, IList<Point[]> values)

        {
            using Bitmap bitmap = new Bitmap(ActualWidth, ActualHeight);
            using Graphics g = Graphics.FromImage(bitmap);
            g.SmoothingMode = SmoothingMode.HighSpeed;

            System.Drawing.Color penColor = System.Drawing.Color.FromArgb(

                Color.Color.A, Color.Color.R, Color.Color.G, Color.Color.B);

#pragma warning disable I1006 // Нейминг
            foreach (Point[] points in values)
#pragma warning restore I1006 // Нейминг
            {
                PointF[] currentPoints = new PointF[points.Length];

                for (int i = 0; i < points.Length; i++)
                {
                    currentPoints[i] = new PointF((float)points[i].X, (float)points[i].Y);
                }

                // Cancellation is checked before each polyline is drawn, after its points are
                // converted. On cancel the loop stops and e.Cancel is set for the worker's
                // completion handler. The partly drawn bitmap is still converted and returned.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                g.DrawLines(new System.Drawing.Pen(penColor), currentPoints);
            }

            var bitmapSource = ConvertBitmapToSource(bitmap);
            // The result is created on the worker thread and frozen so it can be handed to the UI
            // thread.
            bitmapSource.Freeze();
            return bitmapSource;
        }

        /// <summary>
        /// Method ConvertBitmapToSource
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapSource ConvertBitmapToSource(Bitmap source)

        {
            // The whole bitmap is locked read-only in its own pixel format.
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, source.Width, source.Height);

            System.Drawing.Imaging.BitmapData
            bitmapData = source.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, source.PixelFormat);

            // The locked pixels are read as 32-bit premultiplied BGRA at 96 DPI. The buffer size
            // is stride × height; for example, a 200×100 image with stride 800 gives 80,000 bytes.
            BitmapSource bitmapSource = BitmapSource.Create(
                    source.Width,
                    source.Height,
                    96, 96,
                    PixelFormats.Pbgra32,
                    null,
                    bitmapData.Scan0,
                    bitmapData.Stride * source.Height,
                    bitmapData.Stride);

            // The bits are unlocked only after BitmapSource.Create has read the buffer.
            source.UnlockBits(bitmapData);

            bitmapSource.Freeze();

            return bitmapSource;
        }

        /// <summary>
        /// Method ConvertSourceToBitmap
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap ConvertSourceToBitmap(BitmapSource source)

        {
            // The image makes a round trip through an in-memory BMP encoding: WPF encodes it and
            // GDI+ decodes it.
            MemoryStream stream = new MemoryStream();

            try
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(source));
                enc.Save(stream);

                // A Bitmap decoded from a stream needs that stream for its whole life. So a copy
                // detached from the stream is returned, and both the decoded bitmap and the stream
                // are disposed.
                using (Bitmap decoded = new Bitmap(stream))
                {
                    return new Bitmap(decoded);
                }
            }

            finally
            {
                stream?.Dispose();
            }
        }

        /// <summary>
        /// Method ConvertBitmapViaHandle
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapSource ConvertBitmapViaHandle(Bitmap source)

        {
            // GetHbitmap creates a separate GDI bitmap handle that this method owns and must
            // release.
            IntPtr
            hBitmap = source.GetHbitmap();

            // Int32Rect.Empty takes the whole bitmap, and no palette handle is passed.
            BitmapSource result =
                Imaging.CreateBitmapSourceFromHBitmap
                (hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            // The handle is released after the BitmapSource is built; without this, each call
            // would keep a GDI handle alive.
            DeleteObject(hBitmap);

            result.Freeze();

            return result;
        }

        /// <summary>
        /// Method MeasureGlyphAdvances
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Size MeasureGlyphAdvances(Typeface Typeface, GlyphTypeface GlyphTypeface, string TextString, double scale)
        {
            // The width is the sum of each character's advance width, given in em units by the
            // glyph typeface, times scale. For example, advances 0.5 and 0.6 at scale 10 give a
            // width of 11. Every character must be present in CharacterToGlyphMap.
            ushort[] glyphIndexes = new ushort[TextString.Length];
            double[] advanceWidths = new double[TextString.Length];

            double totalWidth = 0;

            for (int i = 0; i < TextString.Length; i++)

            {
                var glyphIndex = GlyphTypeface.CharacterToGlyphMap[TextString[i]];
                glyphIndexes[i] = glyphIndex;

                advanceWidths[i] = GlyphTypeface.AdvanceWidths[glyphIndex] * scale;
                totalWidth += advanceWidths[i];
            }

            // The height is the font's line height in em units times scale, so it does not depend
            // on the text.
            return new Size(totalWidth, GlyphTypeface.Height * scale);
        }

        /// <summary>
        /// Method FitFontSize
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double FitFontSize(Typeface typeface, GlyphTypeface glyphTypeface, string textString, double fontSize, double desiredHeight)

        {
            // Sizes below 1 are answered with 1 without measuring.
            if (desiredHeight < 1)
            {
                return 1;
            }

            if (fontSize < 1)
            {
                return 1;
            }

            double height;

            // The size is measured and then lowered by one, so the returned value is one below the
            // last size measured. With a height factor of 1.2, fontSize 12 and desiredHeight 10,
            // sizes 12 down to 8 are measured; 8 gives 9.6 ≤ 10, so 7 is returned. Only the height
            // is compared, and the loop also stops once fontSize drops to 1 or below.
            do
            {
                Size size = MeasureGlyphAdvances(typeface, glyphTypeface, textString, fontSize);
                height = size.Height;
                fontSize--;
            }
            while (height > desiredHeight && fontSize > 1);

            return fontSize;
        }

        /// <summary>
        /// Method MeasureTextBlock
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Size MeasureTextBlock(TextBlock textBlock)

        {
            string         text = textBlock.Text;
            double        emSize = textBlock.FontSize;
            // The Typeface is built from the TextBlock's own family, style, weight and stretch, so
            // the glyph metrics match its font.
            Typeface typeface =
                new(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);

            ushort[] glyphIndexes;
            double[] advanceWidths;

            double totalWidth = 0;

            // If the font has no glyph typeface, Size.Empty is returned, whose width and height
            // are negative infinity; callers can test IsEmpty.
            if (typeface.TryGetGlyphTypeface(out var currentTypeface))
            {
                glyphIndexes = new ushort[text.Length];
                advanceWidths = new double[text.Length];

                for (int i = 0; i < text.Length; i++)
                {
                    var glyphIndex = currentTypeface.
                        CharacterToGlyphMap[text[i]];
                    glyphIndexes[i] = glyphIndex;

                    // Advance widths are em fractions, scaled by FontSize.
                    advanceWidths[i] = currentTypeface.AdvanceWidths[glyphIndex] * emSize;
                }
            }

            else
                return System.Windows.Size.Empty;

            for (int i = 0; i < text.Length; i++)

            {
                totalWidth += advanceWidths[i];
            }

            return new Size(totalWidth, currentTypeface.Height * emSize);
        }

        /// <summary>
        /// Method ClampWindowStart
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long ClampWindowStart(long position, long windowLength)

        {
            // Returns the start of a window of windowLength samples centred on position, kept
            // within 0 to ChannelLength − windowLength. With windowLength 100 and ChannelLength
            // 1000, position 30 gives 0, 500 gives 450 and 980 gives 900. windowLength / 2 uses
            // integer division, so an odd length of 101 uses 50.
            long result = position;

            if (result < windowLength / 2)
            {
                result = 0;
            }

            // Near the end, the window is pinned so it finishes exactly at ChannelLength.
            if (result > FileData.ChannelLength - windowLength / 2)
            {
                result = FileData.ChannelLength - windowLength;
            }

            // Only positions inside the two half-window margins, bounds included, are shifted to
            // be the window's centre. Clamped results are already window starts.
            if (position >= windowLength / 2 && position <= FileData.ChannelLength - windowLength / 2)
            {
                result -= windowLength / 2;
            }

            return result;
        }

        /* Метод для рендеринга картинки из контрола */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapSource RenderVisualToBitmap(
            double width, double height, Visual control, bool scale)

        {
            // A null visual gives null rather than an empty bitmap.
            if (control is null)
            {
                return null;
            }

            // Sizes are rounded up, so a fractional width such as 100.2 still gets 101 pixels.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);

            if (!scale)
            {
                // Without scaling, the visual is rendered as laid out, and anything outside the
                // bitmap is cut off.
                rtb.Render(control);
                return rtb;
            }

            DrawingVisual dVWave = new DrawingVisual();

            using (DrawingContext dcWave = dVWave.RenderOpen())
            {
                // With scaling, a VisualBrush paints the visual into a width × height rectangle,
                // and its default Fill stretch fits the content to that rectangle.
                VisualBrush sourceBrush = new VisualBrush(control);
                dcWave.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Size(width, height)));
            }

            rtb.Render(dVWave);

            // Unlike the converters above, this bitmap is returned unfrozen.
            return rtb;
        }

        /// <summary>
        /// Method LoadBitmapImage
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapImage LoadBitmapImage(string filename)

        {
            // A missing file yields null instead of an exception.
            if (!File.Exists(filename))
            {
                return null;
            }

            BitmapImage bitmap = null;

            try
            {
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = new FileStream(filename, FileMode.Open, FileAccess.Read);
                // OnLoad decodes the whole image during EndInit. This lets the stream be disposed
                // straight after and leaves the file unlocked.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();

                bitmap.StreamSource.Dispose();
            }

            catch (IOException ex)
            {
                // Only IOException and its subclasses are caught and traced; any other exception
                // reaches the caller.
                System.Diagnostics.Trace.WriteLine($"{StringTable.ubw(92908)}{ex.Message}");
                bitmap = null;
            }

            return bitmap;
        }

        /// <summary>
        /// Method CreateNoisyRegionShapes
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Rectangle> CreateNoisyRegionShapes(NoisyRegionCollection collection, long startSample,

            double width, double waveHeight, double scaleWidth)

        {
            // Builds one hatched Rectangle, positioned in pixels, for each noisy region that
            // overlaps the visible window.
            List<Rectangle> listInterval = new();

            // The window runs from startSample to startSample + width, measured in samples.
            // Regions starting at or after startSample are kept when they start before the
            // window's end. Regions starting earlier are dropped when they end at or before
            // startSample.
            var noisyRegions = collection.FindAll((nr) =>
            {
                if (nr.StartSample >= startSample)
                {
                    if (nr.StartSample < startSample + width)
                    {
                        return true;
                    }

                    if (nr.EndSample <= startSample)
                    {
                        return false;
                    }

                    return nr.EndSample < startSample + width;
                }

                if (nr.EndSample <= startSample)
                {
                    return false;
                }

                if (nr.EndSample < startSample + width)
                {
                    return true;
                }

                return nr.EndSample > startSample + width;
            });

            foreach (var noisyRegion in noisyRegions)

            {
                // The region is clipped to the window and made relative to startSample, and an
                // empty result is skipped. For example, with startSample 1000, width 500 and
                // scaleWidth 0.5, a region 900–1200 gives x 0 and width 100 pixels, and a region
                // 1400–1600 gives x 200 and width 50.
                double start = Math.Max(noisyRegion.StartSample, startSample) - startSample;
                double end = Math.Min(noisyRegion.EndSample, startSample + width) - startSample;

                if (start >= end)
                {
                    continue;
                }

                var screenStart = start * scaleWidth;
                // This equals (end − start) × scaleWidth.
                var screenWidth = (Math.Min(noisyRegion.EndSample, startSample + width) -
                    Math.Max(noisyRegion.StartSample, startSample)) * scaleWidth;

                // Each 10 × 10 tile uses absolute units, so the hatch spacing stays 10 pixels
                // whatever the rectangle's size.
                VisualBrush tileBrush = new()
                {
                    TileMode = TileMode.Tile,
                    Viewport = new Rect(0.0, 0.0, 10.0, 10.0),
                    ViewportUnits = BrushMappingMode.Absolute,
                    Viewbox = new Rect(0.0, 0.0, 10.0, 10.0),
                    ViewboxUnits = BrushMappingMode.Absolute,
                };

                // Every figure of the path shares this translucent grey fill (alpha 64 of 255) and
                // the grey stroke.
                System.Windows.Shapes.Path path = new()
                {
                    Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(64, 0x80, 0x80, 0x80)),
                    Stroke = System.Windows.Media.Brushes.Gray
                };

                PathGeometry geometry = new PathGeometry();

                #region tileBrush

                // This is the tile's main diagonal from bottom-left to top-right. The two short
                // strokes at the top-left and bottom-right corners carry the neighbouring tiles'
                // diagonals across the tile edges, so the hatching looks unbroken.
                var figureTL = new PathFigure() { StartPoint = new Point(0, 10) };
                figureTL.Segments.Add(new LineSegment { Point = new Point(10, 0) });
                var figureBR = new PathFigure() { StartPoint = new Point(-0.5, 0.5) };
                figureBR.Segments.Add(new LineSegment { Point = new Point(0.5, -0.5) });

                var figureTL2 = new PathFigure() { StartPoint = new Point(9.5, 10.5) };
                figureTL2.Segments.Add(new LineSegment { Point = new Point(10.5, 9.5) });

                // This closed square reaches one unit past the tile on each side and carries the
                // translucent fill over the whole tile.
                var figure = new PathFigure();
                figure.StartPoint = new Point(-1, -1);
                figure.Segments.Add(new LineSegment { Point = new Point(-1, 11) });
                figure.Segments.Add(new LineSegment { Point = new Point(11, 11) });
                figure.Segments.Add(new LineSegment { Point = new Point(11, -1) });
                figure.IsClosed = true;
                path.Data = geometry;

                geometry.Figures.Add(figureTL);
                geometry.Figures.Add(figureBR);
                geometry.Figures.Add(figureTL2);
                geometry.Figures.Add(figure);
                tileBrush.Visual = path;
                #endregion tileBrush

                // The rectangle is placed only through its left margin, screenStart pixels from
                // the container's left, and spans the full waveHeight.
                Rectangle rect = new()
                {
                    Fill = tileBrush,
                    Width = screenWidth,
                    Height = waveHeight,
                    Stroke = new SolidColorBrush(Colors.Black),
                    Margin = new Thickness(screenStart, 0, 0, 0)
                };

                listInterval.Add(rect);
            }

            return listInterval;
        }

        /// <summary>
        /// Method DrawTimeRuler
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawTimeRuler(Canvas canvas, bool drawDate = false, string fontFamily = "Consolas")
        {
            // Nothing is drawn until the file is loaded and analysed, the canvas has a positive
            // width (NaN fails this test too) and more than one beat exists.
            if (!FileData.IsInitialized || !FileData.IsAnalised || !(canvas.ActualWidth > 0) ||
                VALLEVEX.Data.Static.Collections.GlobalBeatsList.Count <= 1)
            {
                return;
            }

            Typeface typeface = new Typeface(fontFamily);
            // These formatted texts are only measured for label widths; the visible labels are
            // TextBlocks.
            FormattedText timeFormattedText = CreateFormattedText(StringTable.ubw(92958), 10, typeface);
            FormattedText dateFormattedText = CreateFormattedText(StringTable.ubw(92972), 10, typeface);
            FormattedText middayFormattedText = CreateFormattedText(StringTable.ubw(11838), 10, typeface);

            // Pixels per hour follow from the recording length. For example, SampleRate 250 and
            // ChannelLength 21,600,000 give 24 hours, so on a 1200-pixel canvas hourWidth is 50
            // and dayWidth is 1200.
            double samplesPerHour = FileData.SampleRate * 3600;
            double hoursCount = FileData.ChannelLength / samplesPerHour;
            double hourWidth = canvas.ActualWidth / hoursCount;
            double dayWidth = hourWidth * 24;
            // This is the x of the first 6 o'clock mark relative to the recording start. For
            // example, a start at 14:30 with hourWidth 50 gives −425. Later marks follow every 6
            // hours.
            double firstPosition = hourWidth * (6 - FileData.BaseDateTime.Hour - FileData.BaseDateTime.Minute / 60d);

            // If a time label fits for every hour, each hour is marked; otherwise only every sixth
            // hour is marked, below.
            if (hoursCount * timeFormattedText.Width < canvas.ActualWidth)
            {
                // The loop starts at the last whole hour at or before the recording start. A start
                // at 14:30 with hourWidth 50 begins at −25, then 25 (15:00), 75 (16:00) and so on;
                // marks at x ≤ 1 are skipped.
                for (double currentX = 0 - FileData.BaseDateTime.Minute * (hourWidth / 60);
                     currentX < canvas.ActualWidth;
                     currentX += hourWidth)
                {
                    if (!(currentX > 1))
                    {
                        continue;
                    }

                    // This is the clock time at this x, from the offset in hours; at x = 25 above
                    // it is 15:00.
                    DateTime timeLabel = FileData.BaseDateTime.AddHours(currentX / hourWidth);
                    // Ten-minute ticks are added only when an hour is wider than 90 pixels.
                    bool isDetailed = hourWidth > 90;

                    if (timeLabel.Hour != 0)
                    {
                        canvas.Children.Add(CreateScaleLine((int)currentX, canvas.ActualHeight, Colors.Black, 1, 3, 2));
                    }

                    if (isDetailed)
                    {
                        double tickStep = hourWidth / 6;

                        // Backward ticks are added only for the first mark (currentX < hourWidth),
                        // to fill the space between it and the left edge. Every mark then gets
                        // five ticks after it.
                        for (int i = 1; currentX - tickStep * i > 0 && currentX < hourWidth; i++)
                        {
                            canvas.Children.Add(CreateScaleLine((int)currentX - tickStep * i, canvas.ActualHeight, Colors.Black, 1, 2, 5));
                        }

                        for (int i = 1; i < 6; i++)
                        {
                            canvas.Children.Add(CreateScaleLine((int)currentX + i * tickStep, canvas.ActualHeight, Colors.Black, 1, 3, 5));
                        }
                    }

                    // Hour labels need drawDate and skip midnight. They appear on every hour when
                    // detailed and otherwise on even hours, centred using the measured time-label
                    // width.
                    if (drawDate && timeLabel.Hour != 0 && (isDetailed || timeLabel.Hour % 2 == 0))
                    {
                        TextBlock hourLabel = CreateScaleLabel(timeLabel.ToString(StringTable.ubw(92992)), typeface, false);
                        hourLabel.Margin = new Thickness(currentX - timeFormattedText.Width / 2, canvas.ActualHeight + 2, 0, 0);
                        canvas.Children.Add(hourLabel);
                    }

                    // Midnight gets a thicker line and, with drawDate, a bold date label instead
                    // of an hour label.
                    if (timeLabel.Hour != 0)
                    {
                        continue;
                    }

                    canvas.Children.Add(CreateScaleLine(currentX, canvas.ActualHeight, Colors.Black, 2, 2, 2));

                    if (drawDate)
                    {
                        // dayWidth is 24 × hourWidth, so this date is the same moment as
                        // timeLabel.
                        TextBlock dateLabel = CreateScaleLabel(
                            FileData.BaseDateTime.AddDays(currentX / dayWidth).ToString(StringTable.ubw(93006)), typeface, true);
                        dateLabel.Margin = new Thickness(currentX - dateFormattedText.Width / 2, canvas.ActualHeight + 2, 0, 0);
                        canvas.Children.Add(dateLabel);
                    }
                }

                return;
            }

            // Six-hourly marks run from firstPosition until one step past the canvas edge. The
            // candidate at firstPosition itself is skipped, so the first mark is six hours after
            // it and can still lie left of 0 (−425 + 300 = −125 in the example above).
            for (double currentPosition = firstPosition;
                 currentPosition < canvas.ActualWidth + hourWidth * 6;
                 currentPosition += hourWidth * 6)
            {
                if (!(currentPosition - firstPosition > 0))
                {
                    continue;
                }

                // Because firstPosition lies on a 6 o'clock, every mark falls on 0, 6, 12 or 18
                // o'clock.
                int hour = FileData.BaseDateTime.AddHours(currentPosition / hourWidth).Hour;

                if (hour == 0)
                {
                    canvas.Children.Add(CreateScaleLine(currentPosition, canvas.ActualHeight, Colors.Black, 2, 2, 2));

                    if (drawDate)
                    {
                        TextBlock dateLabel = CreateScaleLabel(
                            FileData.BaseDateTime.AddDays(currentPosition / dayWidth).ToString(StringTable.ubw(93006)), typeface, true);
                        dateLabel.Margin = new Thickness(currentPosition - dateFormattedText.Width / 2, canvas.ActualHeight + 2, 0, 0);
                        canvas.Children.Add(dateLabel);
                    }

                    continue;
                }

                // Noon lines are grey, and the 6 and 18 o'clock lines are green.
                Line quarterLine = CreateScaleLine((int)currentPosition, canvas.ActualHeight,
                    hour == 12 ? Colors.Gray : Colors.Green, 1, 3, 2);
                quarterLine.UseLayoutRounding = true;
                canvas.Children.Add(quarterLine);

                // The noon label appears only with drawDate, and only when the time, date and
                // midday label widths together fit inside one day's width.
                if (drawDate && hour == 12 &&
                    timeFormattedText.Width + dateFormattedText.Width + middayFormattedText.WidthIncludingTrailingWhitespace < hourWidth * 24)
                {
                    TextBlock middayLabel = CreateScaleLabel(StringTable.ubw(93026), typeface, false);
                    middayLabel.Margin = new Thickness(currentPosition - timeFormattedText.Width / 2, canvas.ActualHeight + 2, 0, 0);
                    canvas.Children.Add(middayLabel);
                }
            }
        }

        /// <summary>
        /// Draws a vertical dashed line at x from 0 to height. WPF scales dash and gap by the
        /// stroke thickness, so thickness 2 with 2, 2 gives 4-pixel dashes and gaps.
        /// </summary>
        private static Line CreateScaleLine(double x, double height, Color color, double thickness, double dashLength, double gapLength)
        {
            return new Line
            {
                Stroke = new SolidColorBrush(color).GetAsFrozen() as SolidColorBrush,
                StrokeThickness = thickness,
                X1 = x,
                X2 = x,
                Y1 = 0,
                Y2 = height,
                StrokeDashArray = new DoubleCollection(new[] { dashLength, gapLength })
            };
        }

        /// <summary>
        /// The label uses font size 10 to match the measured formatted texts and is excluded from
        /// hit testing, so it never takes mouse input over the canvas.
        /// </summary>
        private static TextBlock CreateScaleLabel(string text, Typeface typeface, bool isBold)
        {
            TextBlock label = new TextBlock
            {
                IsHitTestVisible = false,
                FontSize = 10,
                Text = text,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontFamily = typeface.FontFamily
            };

            if (isBold)
            {
                label.FontWeight = FontWeights.Bold;
            }

            return label;
        }

        /// <summary>
        /// Method CreateFormattedText
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FormattedText CreateFormattedText(string text, double emSize, Typeface typeface)

        {
            // Creates black, left-to-right text in the current culture; in this file it is used
            // only to measure label widths.
            return new FormattedText(
                     text,
                     CultureInfo.CurrentCulture,
                     FlowDirection.LeftToRight,
                     typeface,
                     emSize,
                     System.Windows.Media.Brushes.Black);
        }
    }
}
