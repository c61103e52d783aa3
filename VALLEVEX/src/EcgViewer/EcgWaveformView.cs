/*
 * Draws one channel of recorded ECG samples as a stack of horizontal sweep lines in a BGRA pixel
 * bitmap, with a time and heart-rate label beside each line, a header above and a scale footer
 * below. ArrangeOverride derives the plot size, font size, label width and stride from the space
 * it is given. OnRender then allocates the pixel buffer and has RenderWaveform turn each line's
 * samples into beat-colored pixel columns. DrawColumns fits those columns into the bitmap width,
 * and the finished bitmap is frozen and drawn. The label methods read samplesPerLine and Lines as
 * RenderWaveform leaves them, so they run after it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Converters;
using DisplayMetrics;
using Rendering;
using Resources2;

namespace EcgViewer
{
	class EcgWaveformView : FrameworkElement
	{
		private PixelFormat pixelFormat = PixelFormats.Bgra32;

		Int32Rect imageRect = Int32Rect.Empty;

		/// <summary>
		/// Static, so one buffer is shared by every instance; it holds a full-size array only
		/// during a render and is reset to an empty array afterward.
		/// </summary>
		private static uint[] pixels = new uint[0];

		/// <summary>
		/// Bytes per row of the scaled bitmap, computed in ArrangeOverride and passed to
		/// BitmapSource.Create.
		/// </summary>
		private int stride;

		private int samplesPerLine;

		private int plotWidth;

		private int plotHeight;

		/// <summary>
		/// Measured in scaled bitmap pixels (multiplied by pixelScale); DrawLineLabels divides it
		/// back to layout units.
		/// </summary>
		private double lineHeight;

		private int leftLabelWidth;

		private double fontSize;

		private Size timeLabelSize = Size.Empty;

		private Size heartRateLabelSize = Size.Empty;

		private int topMargin;

		private int bottomMargin;

		private int leftMargin;

		private Typeface typeface;

		private GlyphTypeface glyphTypeface;

		private string timeLabelSample;

		private string heartRateLabelSample;

		private double baseFontSize;

		public int SampleCount;

		public int SweepSeconds;

		public int ChannelIndex;

		public static readonly DependencyProperty StartDrawSampleProperty;

		public static readonly DependencyProperty LinesProperty;

		public static readonly DependencyProperty GainProperty;

		public static readonly DependencyProperty ScaleProperty;

		private string heartRateLabel;

		private string dayLabel;

		private string durationLabel;

		private string scaleUnit;

		private string gainUnit;

		/// <summary>
		/// Factor by which the bitmap's dimensions exceed imageRect; the bitmap is drawn into
		/// imageRect's unscaled size.
		/// </summary>
		private int pixelScale;

		public int StartDrawSample
		{
			get
			{
				return (int)GetValue(StartDrawSampleProperty);
			}
			set
			{
				SetValue(StartDrawSampleProperty, value);
			}
		}

		private static void OnStartDrawSampleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			_ = (EcgWaveformView)d;
		}

		public int Lines
		{
			get
			{
				return (int)GetValue(LinesProperty);
			}
			set
			{
				SetValue(LinesProperty, value);
			}
		}

		private static void OnLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public double Gain
		{
			get
			{
				return (double)GetValue(GainProperty);
			}
			set
			{
				SetValue(GainProperty, value);
			}
		}

		private static void OnGainChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public double Scale
		{
			get
			{
				return (double)GetValue(ScaleProperty);
			}
			set
			{
				SetValue(ScaleProperty, value);
			}
		}

		private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			// Nothing is drawn until data is loaded and ArrangeOverride has produced a positive
			// plot size.
			if (!FileData.IsInitialized || plotHeight < 1 || plotWidth < 1)
			{
				return;
			}
			lock (pixels.SyncRoot)
			{
				pixels = new uint[plotWidth * pixelScale * plotHeight * pixelScale];
				RenderWaveform(pixels);
				// Width and height here match the array size and the stride, which all use
				// plotWidth * pixelScale and plotHeight * pixelScale.
				BitmapSource bitmap = BitmapSource.Create(plotWidth * pixelScale, plotHeight * pixelScale, 96.0, 96.0, PixelFormats.Bgra32, null, pixels, stride);
				// A frozen bitmap can no longer change, so WPF can keep it for rendering without
				// copying it.
				bitmap.Freeze();
				drawingContext.DrawImage(bitmap, new Rect(leftLabelWidth + leftMargin, topMargin, imageRect.Width, imageRect.Height));
				pixels = new uint[0];
			}
			// Labels are drawn after the waveform because they read the samplesPerLine and Lines
			// values that RenderWaveform has just set.
			DrawLineLabels(drawingContext, 0, topMargin);
			DrawHeader(drawingContext, 2, 2);
			DrawFooter(drawingContext, 0, plotHeight + topMargin);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// Layout is recomputed when either width or height differs from the current plot
			// size.
			if (finalSize.Height > 0.0 && finalSize.Width > 0.0 && (finalSize.Height != plotHeight || finalSize.Width != plotWidth))
			{
				// For example, a height of 600 with margins of 20 and 20 gives plotHeight 560, and
				// with 25 lines the font is fitted to 22.4 units per line.
				plotHeight = (int)finalSize.Height - topMargin - bottomMargin;
				lineHeight = (double)plotHeight * pixelScale / (double)Lines;
				fontSize = ChartRenderer.FitFontSize(typeface, glyphTypeface, StringTable.GetString(63992), baseFontSize, (double)plotHeight / (double)Lines);
				timeLabelSize = ChartRenderer.MeasureGlyphAdvances(typeface, glyphTypeface, timeLabelSample, fontSize);
				heartRateLabelSize = ChartRenderer.MeasureGlyphAdvances(typeface, glyphTypeface, heartRateLabelSample, fontSize);
				// leftLabelWidth is updated before plotWidth is computed, so plotWidth subtracts
				// the time label width.
				leftLabelWidth = (int)timeLabelSize.Width;
				plotWidth = (int)finalSize.Width - leftLabelWidth - leftMargin;
				imageRect = new Int32Rect(0, 0, plotWidth, plotHeight);
				// With Bgra32 (32 bits), plotWidth 800 and pixelScale 2, the stride is (1600 * 32
				// + 7) / 8 = 6400 bytes.
				stride = (plotWidth * pixelScale * pixelFormat.BitsPerPixel + 7) / 8;
			}
			return base.ArrangeOverride(finalSize);
		}

		private void RenderWaveform(uint[] buffer)
		{
			if (!FileData.IsInitialized || Collections.GlobalBeatsList.Count <= 0)
			{
				return;
			}
			int channelLength = (int)FileData.ChannelLength;
			int channel = ChannelIndex;
			double pixelsPerSample = ScreenMetrics.ScaleByDotPitch(Scale, FileData.SampleRate);
			double pixelsPerMillivolt = ScreenMetrics.HeightMillimetersToPixels(Gain) * pixelScale;
			// For example, plotWidth 800 and pixelsPerSample 0.5 give 1600 samples per line.
			samplesPerLine = (int)Math.Floor(plotWidth / pixelsPerSample);
			if (SampleCount != 0)
			{
				if (SweepSeconds == 15)
				{
					// Lines covers SampleRate * 60 * SweepSeconds samples plus one partial line;
					// at 250 Hz with 1600 samples per line, 225000 / 1600 = 140.6 gives 141 lines.
					Lines = (int)((double)(FileData.SampleRate * 60 * 15) / (double)samplesPerLine) + 1;
				}
				else if (SweepSeconds == 30)
				{
					Lines = (int)((double)(FileData.SampleRate * 60 * 30) / (double)samplesPerLine) + 1;
				}
				else if (SweepSeconds == 60)
				{
					Lines = (int)((double)(FileData.SampleRate * 60 * 60) / (double)samplesPerLine) + 1;
				}
				else
				{
					Lines = (int)((double)SampleCount / (double)samplesPerLine) + 1;
				}
				lineHeight = plotHeight * pixelScale / Lines;
			}
			double linePitch = lineHeight;
			// Each trace is centered vertically in its own band of height linePitch.
			double baselineOffset = linePitch / 2.0;
			double aduToMillivolts = FileData.ADU2mV;
			double minMillivolts = FileData.Min_mV;
			int startSample = StartDrawSample;
			startSample = startSample < 0 ? 0 : startSample;
			LinkedList<int> segmentStarts = new LinkedList<int>();
			LinkedList<uint> segmentColors = new LinkedList<uint>();
			// Channels are stored one after another, each channelLength samples long, so the
			// offset skips the earlier channels and then moves to the start sample.
			long bufferOffset = channelLength * channel + startSample;
			// Sized for the whole page, so line N reads its samples starting at index N *
			// samplesPerLine.
			ushort[] samples = new ushort[Lines * samplesPerLine];
			FileData.BufferCopyTo(samples, bufferOffset);
			int lineStart = startSample;
			for (int line = 0; line < Lines; line++)
			{
				int[] columns = new int[samplesPerLine];
				segmentStarts.Clear();
				segmentColors.Clear();
				// beatIndex starts at the value IndexOf returns for the line's first sample, then
				// advances each time a column reaches that beat's refStartSample.
				int beatIndex = Collections.GlobalBeatsList.IndexOf(lineStart);
				for (int column = 0; column < samplesPerLine; column++)
				{
					int index = column + samplesPerLine * line;
					// Columns past the channel end or past SampleCount get the int.MaxValue
					// marker, which makes DrawColumns stop drawing the line at that point.
					if (column + lineStart >= FileData.ChannelLength || (SampleCount > 0 && index > SampleCount))
					{
						segmentColors.AddLast(0u);
						columns[column] = int.MaxValue;
						continue;
					}
					// The value is negated because screen y grows downward; for example, ADU2mV
					// 0.005, a sample of 400 and Min_mV -2 give 0 mV, so the point sits exactly on
					// the baseline.
					double y = (0.0 - (aduToMillivolts * samples[index] + minMillivolts)) * pixelsPerMillivolt;
					y += baselineOffset;
					// Adding linePitch * line places every line in its own band, so all lines
					// share one buffer.
					columns[column] = (int)(y + linePitch * line);
					// A new color segment opens at column 0 and at each beat start, and takes the
					// ARGB color of that beat's annotation.
					if (column == 0 || column + lineStart == Collections.GlobalBeatsList[beatIndex].refStartSample)
					{
						segmentStarts.AddLast(column);
						segmentColors.AddLast((uint)AnnotationConverter.AnnotatonToGdiColor(Collections.GlobalBeatsList[beatIndex].annotation).ToArgb());
						// beatIndex stops at the last beat, so later columns keep that beat's
						// color.
						if (beatIndex + 1 < Collections.GlobalBeatsList.Count)
						{
							beatIndex++;
						}
					}
				}
				DrawColumns(columns, segmentStarts, segmentColors, buffer, plotWidth * pixelScale, plotHeight * pixelScale);
				lineStart += samplesPerLine;
			}
		}

		private void DrawColumns(int[] columns, LinkedList<int> segmentStarts, LinkedList<uint> segmentColors, uint[] buffer, int width, int height)
		{
			LinkedListNode<int> startNode = segmentStarts.First;
			LinkedListNode<uint> colorNode = segmentColors.First;
			// nextStart is the column where the second segment begins, or int.MaxValue if there is
			// only one segment.
			int nextStart = segmentStarts.Count > 1 ? segmentStarts.First.Next.Value : int.MaxValue;
			uint color = segmentColors.First.Value;
			// step maps each pixel x to a range of columns; with 1600 columns and width 800 the
			// step is 1599 / 800 ≈ 1.999, so x = 10 covers columns 20 through 22.
			double step = (double)(columns.Length - 1) / (double)width;
			for (int x = 0; x < width; x++)
			{
				int first = (int)Math.Ceiling(x * step);
				// The color moves on by at most one segment per pixel, once the pixel's first
				// column reaches the next segment start.
				if (first >= nextStart)
				{
					colorNode = colorNode.Next;
					startNode = startNode.Next;
					color = colorNode.Value;
					if (startNode.Next != null)
					{
						nextStart = startNode.Next.Value;
					}
					else
					{
						nextStart = int.MaxValue;
					}
				}
				int min = int.MaxValue;
				int max = int.MinValue;
				for (int last = (int)Math.Min(Math.Ceiling((x + 1) * step), (double)(columns.Length - 1)), i = first; i <= last; i++)
				{
					if (max < columns[i])
					{
						max = columns[i];
					}
					if (min > columns[i])
					{
						min = columns[i];
					}
				}
				// A range that contains the int.MaxValue marker ends the whole line, because every
				// later column is also past the data.
				if (max == int.MaxValue)
				{
					return;
				}
				// Filling the whole span from min to max, clamped to the buffer rows, keeps steep
				// slopes connected when several samples share one pixel.
				for (int bottom = Math.Min(height - 1, max), row = Math.Max(0, min); row <= bottom; row++)
				{
					buffer[row * width + x] = color;
				}
			}
		}

		private void DrawLineLabels(DrawingContext drawingContext, int left, int top)
		{
			// lineHeight is in scaled pixels, while text is placed in layout units.
			double rowHeight = lineHeight / pixelScale;
			int lineStart = StartDrawSample;
			for (int line = 0; line < Lines; line++)
			{
				// Lines past the channel end, or past SampleCount when it is set, get no labels.
				if (lineStart < FileData.ChannelLength && (SampleCount == 0 || lineStart < StartDrawSample + SampleCount))
				{
					DateTime baseTime = FileData.BaseDateTime;
					// The time shown is for the end of the line's samples, counted from the
					// recording's BaseDateTime.
					DateTime lineTime = baseTime.AddTicks(TimeSpan.FromSeconds((lineStart + samplesPerLine) / FileData.SampleRate).Ticks);
					// Centers the label vertically inside its row.
					double textTop = rowHeight * line + rowHeight * 0.5 - timeLabelSize.Height * 0.5 + top;
					drawingContext.DrawText(new FormattedText(string.Format(StringTable.GetString(64020), lineTime.Hour, lineTime.Minute), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black), new Point(2 + left, textTop));
					int lineLength = samplesPerLine;
					if (SampleCount > 0 && (line + 1) * samplesPerLine > SampleCount)
					{
						lineLength = samplesPerLine - ((line + 1) * samplesPerLine - SampleCount);
					}
					int heartRate = (int)Math.Round(HeartRateCalculator.GetHrForSampleRange(lineStart, lineLength), 0);
					// A rate of zero or less shows a fixed placeholder string instead of a number.
					string heartRateText = heartRate > 0 ? string.Format(StringTable.GetString(64076), heartRateLabel + StringTable.GetString(62674), heartRate) : StringTable.GetString(64062);
					// Right-aligns the heart-rate text against the edge of the label column.
					drawingContext.DrawText(new FormattedText(heartRateText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black), new Point(leftLabelWidth - heartRateLabelSize.Width + left, textTop));
				}
				lineStart += samplesPerLine;
			}
		}

		private void DrawHeader(DrawingContext drawingContext, int left, int top)
		{
			int durationSeconds;
			if (SampleCount > 0)
			{
				// Without SampleCount, the duration is the whole page; for example, 1600 * 25 /
				// 250 = 160 seconds, shown as 0:02:40.
				durationSeconds = SampleCount / FileData.SampleRate;
			}
			else
			{
				durationSeconds = samplesPerLine * Lines / FileData.SampleRate;
			}
			TimeSpan duration = TimeSpan.FromSeconds(durationSeconds);
			// offset.Days + 1 gives a day number that starts at 1 from the recording's start.
			TimeSpan offset = TimeSpan.FromSeconds(StartDrawSample / FileData.SampleRate);
			FormattedText text = new FormattedText(string.Format(StringTable.GetString(64106), dayLabel, offset.Days + 1, durationLabel, duration.Hours, duration.Minutes, duration.Seconds, ProgramData.LocalizedChnnelNames.LongNames[ChannelIndex]), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 12.0, Brushes.Black);
			drawingContext.DrawText(text, new Point(left, top));
		}

		private void DrawFooter(DrawingContext drawingContext, int left, int top)
		{
			FormattedText text = new FormattedText(string.Format(StringTable.GetString(64202), Scale, scaleUnit, Gain, gainUnit), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 12.0, Brushes.Black);
			// Right-aligned 4 units from the element's edge, on the row just below the plot.
			drawingContext.DrawText(text, new Point(ActualWidth - text.WidthIncludingTrailingWhitespace - 4.0, top));
		}

		static EcgWaveformView()
		{
			// Registers the four properties with defaults of 0 for the start sample, 25 lines, a
			// gain of 2.5 and a scale of 6.25.
			StartDrawSampleProperty = DependencyProperty.Register(StringTable.GetString(64244), typeof(int), typeof(EcgWaveformView), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, OnStartDrawSampleChanged));
			LinesProperty = DependencyProperty.Register(StringTable.GetString(64278), typeof(int), typeof(EcgWaveformView), new FrameworkPropertyMetadata(25, FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, OnLinesChanged));
			GainProperty = DependencyProperty.Register(StringTable.GetString(64292), typeof(double), typeof(EcgWaveformView), new FrameworkPropertyMetadata(2.5, FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, OnGainChanged));
			ScaleProperty = DependencyProperty.Register(StringTable.GetString(1144), typeof(double), typeof(EcgWaveformView), new FrameworkPropertyMetadata(6.25, FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, OnScaleChanged));
		}
	}
}
