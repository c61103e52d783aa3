/*
 * Turns stretches of the shared multi-channel sample store in FileData into screen points for
 * drawing beats, as WPF polylines, GDI images, point arrays or linked lists. Each channel occupies
 * channelLength consecutive slots, so sample s of channel c sits at s + c * channelLength. Every
 * builder maps a sample to y with the same formula, -(mV) * pixelsPerMilliVolt + baseline, so
 * higher voltages draw further up. The builders differ in where the window starts, whether a
 * lead-in point one sample before the beat is added, and how the vertical shift is chosen (none,
 * the beat's vShift, or a local baseline average).
 */
using Graphics;
using VALLEVEX.Data;
using VALLEVEX.Data.Converters;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Viewers;
using Point = System.Windows.Point;

namespace Ecg.Rendering
{
    internal partial class WaveformRenderer
    {
        /// <summary>
        /// Scale from raw ADU sample values to millivolts; together with minMilliVolts it gives mV
        /// = adu * milliVoltsPerAdu + minMilliVolts.
        /// </summary>
        double milliVoltsPerAdu;
        double minMilliVolts;
        /// <summary>
        /// Samples per channel; multiplying a channel number by it gives that channel's first slot
        /// in the flat buffer.
        /// </summary>
        long channelLength;
        /// <summary>
        /// Reference to FileData.Buffer taken at construction, read directly by some builders
        /// instead of going through FileData.GetSampleAt.
        /// </summary>
        ushort[] buffer;
        double pixelsPerSample;
        double pixelsPerMilliVolt;

        /// <summary>
        /// The x and y scales are fixed for the renderer's lifetime; Initialize runs first, before
        /// any FileData values are read into fields.
        /// </summary>
        public WaveformRenderer(double xScale, double yScale)
        {
            Initialize(this);
            channelLength = FileData.ChannelLength;
            buffer = FileData.Buffer;
            pixelsPerSample = xScale;
            pixelsPerMilliVolt = yScale;
            milliVoltsPerAdu = GetMilliVoltsPerAdu();
            minMilliVolts = GetMinMilliVolts();
        }

        /// <summary>
        /// Builds a WPF polyline for one channel of a beat, starting at the beat's first sample and
        /// drawing up to min(maxSamples, beat.lenght) samples.
        /// </summary>
        public VisualPolyLine BuildBeatLine(Beat beat, int channel, double firstSample, int maxSamples, double xOffset, double baseline)
        {
            VisualPolyLine line;
            long index;
            int count, i;

            line = new VisualPolyLine(AnnotationConverter.AnnotatonToBrush(beat.annotation), string.Empty);

            {
                SetHeight(line, baseline * 2);

                // Global slot of the beat's first sample on this channel; for any channel above 0
                // this is always positive, so the lead-in point is added.
                index = beat.refStartSample + channel * channelLength;
                if (index > 0)
                {
                    // Steps back one sample to draw a lead-in point at x = -1 (plus offsets) so
                    // the line joins the preceding signal, then restores the index.
                    index--;
                    line.Points.Add(new Point((-1 + xOffset + firstSample) * pixelsPerSample, SampleToY(index, baseline)));
                    index++;
                }

                // Example: maxSamples 600 and beat.lenght 400 give count 400; the loop then runs
                // from firstSample up to, but not including, 400.
                count = (int)(maxSamples < beat.lenght ? maxSamples : beat.lenght);
                i = (int)firstSample;
                while (i < count)
                {
                    line.Points.Add(new Point((i + xOffset) * pixelsPerSample, (-(milliVoltsPerAdu * buffer[index] + minMilliVolts)) * pixelsPerMilliVolt + baseline));
                    i++;
                    index++;
                }

                {
                    // The width is set to the beat length in samples, not in pixels.
                    SetWidth(line, beat.lenght);
                    return line;
                }
            }
        }

        /// <summary>
        /// Returns the points of one channel starting offset samples into the beat, with window
        /// sample 0 drawn at x = xOffset.
        /// </summary>
        public LinkedList<Point> BuildPointWindow(Beat beat, int channel, long offset, int maxSamples, double xOffset, double baseline)
        {
            LinkedList<Point> points;
            long index;
            int count;
            int i;

            points = new LinkedList<Point>();

            index = beat.refStartSample + channel * channelLength + offset;
            count = 0;

            if (index > 0)
            {
                index--;

                // This lead-in point is read from the decremented index, which is then restored so
                // the main loop starts from the first window sample at x = 0.
                points.AddFirst(new Point((-1 + xOffset) * pixelsPerSample, SampleToY(index, baseline)));

                index++;
            }

            // The offset is subtracted from the capped length so the window ends where the beat
            // (or maxSamples) ends; e.g. maxSamples 500, lenght 400, offset 100 give 300 points.
            count += (int)(maxSamples < beat.lenght ? maxSamples : beat.lenght) - (int)offset;
            i = 0;
            while (i < count)
            {
                points.AddLast(new Point((i + xOffset) * pixelsPerSample, SampleToY(index, baseline)));

                i++;

                index++;
            }

            return points;
        }

        /// <summary>
        /// Draws a fixed 900 ms window (450 ms each side) centred on the beat's reference sample,
        /// so that the reference sample lands at the horizontal middle of a control of the given
        /// pixel width.
        /// </summary>
        public VisualPolyLine BuildWaveformLine(Beat beat, int channel, double baseline, double width, string name)
        {
            double center;
            double refSample;
            VisualPolyLine line;
            double shift;
            double zeroLevel;
            int halfWindow;
            double average;
            int from;
            int to;
            double halfSpan;
            double x;
            double lower;
            double upper;
            double first;
            double last;

            line = new VisualPolyLine((SolidColorBrush)AnnotationConverter.AnnotatonToBrush(beat.annotation), name);

            {
                // The reference sample corrected by refShift is the point that is centred.
                refSample = beat.refSample - beat.refShift;

                // Half the control width converted from pixels to samples.
                center = width / 2 / pixelsPerSample;

                if (IsBlfEnabled(ProgramData.CurrentSetup))
                {
                    // ADU value that maps to exactly 0 mV, since adu * milliVoltsPerAdu +
                    // minMilliVolts = 0 there.
                    zeroLevel = -minMilliVolts / milliVoltsPerAdu;
                    // Half-width of the baseline averaging window, 0.1 s of samples; at 500 Hz
                    // that is 50, so up to 101 samples are averaged.
                    halfWindow = (int)Math.Floor(0.1 * FileData.SampleRate);
                    average = 0;

                    {
                        // The window is clamped to the channel's own sample range before the
                        // channel offset is added in the loop.
                        from = (int)Math.Max(0, refSample - halfWindow);
                        to = (int)Math.Min(refSample + halfWindow, FileData.ChannelLength - 1);
                        int i;
                        for (i = from; i <= to; i++)
                        {
                            average += FileData.GetSampleAt(i + channel * channelLength);
                        }
                        average = average / (to - from + 1);

                        // Adding this shift moves the local average onto the 0 mV level, so the
                        // trace sits on the baseline.
                        shift = zeroLevel - average;
                    }
                }
                else
                {
                    shift = beat.vShift[channel];
                }

                // 450 ms in samples; 500 Hz gives 225, 250 Hz gives 112.5, and fractional values
                // are truncated when first is cast to int for reading.
                halfSpan = FileData.SampleRate / 1000d * 450;

                SetHeight(line, baseline * 2);

                // Starting x places sample refSample - halfSpan so that refSample itself falls at
                // x = center * pixelsPerSample.
                x = (center - halfSpan) * pixelsPerSample;

                lower = refSample - halfSpan < 0 ? 0 : refSample - halfSpan;

                upper = refSample + halfSpan > channelLength ? channelLength - 1 : refSample + halfSpan;

                // Example with refSample 1000, halfSpan 225 and a long channel: lower 775, upper
                // 1225, midpoint 1000, so first is 775 and last 1225, giving 451 points.
                first = lower + (upper - lower) / 2 - halfSpan > -1 ? lower + (upper - lower) / 2 - halfSpan : 0;

                last = lower + (upper - lower) / 2 + halfSpan < channelLength - 1 ? lower + (upper - lower) / 2 + halfSpan : channelLength - 1;

                first += channel * channelLength;
                last += channel * channelLength;

                // Near the start of the record the missing samples before zero are not drawn; x is
                // pushed right by that many samples so the reference sample stays centred.
                if (refSample < halfSpan)
                {
                    x += (halfSpan - refSample) * pixelsPerSample;
                    last -= halfSpan - refSample;
                }

                for (; first <= last; first++)
                {
                    // Same mapping as SampleToY but with the chosen shift added in ADU before
                    // converting to millivolts.
                    line.Points.Add(new Point(x, (-(milliVoltsPerAdu * (GetSample((int)first) + shift) + minMilliVolts)) * pixelsPerMilliVolt + baseline));
                    x += pixelsPerSample;
                }

                {
                    SetWidth(line, width);
                    return line;
                }
            }
        }

        /// <summary>
        /// GDI variant of BuildBeatLine, with each slot computed from the beat start plus the loop
        /// counter rather than stepped.
        /// </summary>
        public VisualPolylineAsGDI_Image BuildGdiWaveform(Beat beat, int channel, double firstSample, int maxSamples, double xOffset, double baseline)
        {
            VisualPolylineAsGDI_Image image;
            long index;
            int count, i;

            image = new VisualPolylineAsGDI_Image(AnnotationConverter.AnnotatonToBrush(beat.annotation));

            {
                // The lead-in point is skipped only when the beat starts at sample 0, unlike
                // BuildBeatLine, which tests the channel-offset index.
                if (beat.refStartSample != 0)
                {
                    index = beat.refStartSample + channel * channelLength - 1;
                    {
                        image.Points.Add(new Point((-1 + xOffset) * pixelsPerSample, SampleToY(index, baseline)));
                    }
                }

                count = (int)(maxSamples < beat.lenght ? maxSamples : beat.lenght);
                i = (int)firstSample;
                while (i < count)
                {
                    index = beat.refStartSample + channel * channelLength + i;

                    image.Points.Add(new Point((i + xOffset) * pixelsPerSample, (-(milliVoltsPerAdu * buffer[index] + minMilliVolts)) * pixelsPerMilliVolt + baseline));

                    i++;
                }

                // The width is the horizontal span of the drawn points converted back to samples,
                // so it includes the lead-in point when present.
                SetWidth(image, (image.Points[GetPointCount(image.Points) - 1].X - image.Points[0].X) / pixelsPerSample);

                image.Height = baseline * 2;

                return image;
            }
        }

        /// <summary>
        /// Returns exactly beat.lenght points from the raw buffer, shifted by the beat's vShift,
        /// with x positions arranged so the reference sample is centred.
        /// </summary>
        public Point[] BuildPointArray(Beat beat, int channel, double baseline, double width)
        {
            Point[] points;
            double offset;
            double shift;
            long index;
            int i;

            points = new Point[beat.lenght];

            {
                // Example: width 400 px, pixelsPerSample 2, refSample - refStartSample - refShift
                // 30 give offset 100 - 30 = 70, so point 30 lands at x = 100 * 2 = 200, the
                // middle.
                offset = width / 2 / pixelsPerSample - (beat.refSample - beat.refStartSample - beat.refShift);
                shift = beat.vShift[channel];

                {
                    index = beat.refStartSample + channel * channelLength;
                    i = 0;

                    for (; i < beat.lenght; i++)
                    {
                        points[i] = new Point((i + offset) * pixelsPerSample, (-(milliVoltsPerAdu * (buffer[index] + shift) + minMilliVolts)) * pixelsPerMilliVolt + baseline);

                        index++;
                    }

                    return points;
                }
            }
        }

        /// <summary>
        /// Computes the same centred 900 ms window as BuildWaveformLine, but the baseline alignment
        /// is chosen by the caller instead of the BLF setup flag, and samples are copied in one
        /// block before mapping.
        /// </summary>
        public LinkedList<Point> BuildCorrectedWindow(Beat beat, int channel, double baseline, double width, bool alignToBaseline)
        {
            double center = width / 2 / pixelsPerSample;
            double refSample = beat.refSample - beat.refShift;

            LinkedList<Point> points;
            points = new LinkedList<Point>();

            double halfSpan = FileData.SampleRate / 1000d * 450;

            double x = (center - halfSpan) * pixelsPerSample;
            double lower = refSample - halfSpan < 0 ? 0 : refSample - halfSpan;
            double upper = refSample + halfSpan > channelLength ? channelLength - 1 : refSample + halfSpan;

            double first = lower + (upper - lower) / 2 - halfSpan > -1 ? lower + (upper - lower) / 2 - halfSpan : 0;
            double last = lower + (upper - lower) / 2 + halfSpan < channelLength - 1 ? lower + (upper - lower) / 2 + halfSpan : channelLength - 1;

            first += channel * channelLength;
            last += channel * channelLength;

            // Number of samples before the record start that cannot be drawn; zero unless the
            // reference sample is within halfSpan of the start.
            double skipped = refSample < halfSpan ? halfSpan - refSample : 0;
            x += skipped * pixelsPerSample;
            last -= skipped;

            double shift = 0;

            double zeroLevel = -minMilliVolts / milliVoltsPerAdu;

            int halfWindow = (int)Math.Floor(0.1 * FileData.SampleRate);
            double average;

            if (alignToBaseline)
            {
                average = 0;
                var from = (int)Math.Max(0, refSample - halfWindow);
                var to = (int)Math.Min(refSample + halfWindow, FileData.ChannelLength - 1);
                var i = from;

                for (; i <= to; i++)
                {
                    average += FileData.GetSampleAt(i + channel * channelLength);
                }

                average = average / (to - from + 1);
                shift = zeroLevel - average;
            }
            else
            {
                shift = beat.vShift[channel];
            }

            var count = (int)(last - (int)first + 1);
            // The copy length is cut so it does not run past the last slot of the last channel
            // (ChannelLength * Channels).
            var samples = new ushort[((int)first + count < FileData.ChannelLength * FileData.Channels) ? count : (int)(FileData.ChannelLength * FileData.Channels - (int)first)];

            // The source is the raw buffer when FBuffer is absent; otherwise FilteredFBuffer is
            // preferred over FBuffer.
            if (FileData.FBuffer == null)
                Array.Copy(FileData.Buffer, (long)first, samples, 0, samples.Length);
            else
                if (FileData.FilteredFBuffer != null)
                FileData.FilteredFBuffer.CopyTo(samples, (long)first);
            else
                FileData.FBuffer.CopyTo(samples, (long)first);

            var j = 0;
            while (j < count)
            {
                // Points are read from the copied block by position j, while x advances one sample
                // step per point from the centred start.
                points.AddLast(new Point(x, (-(milliVoltsPerAdu * (samples[j] + shift) + minMilliVolts)) * pixelsPerMilliVolt + baseline));

                j++; x += pixelsPerSample;
            }
            return points;
        }


        /// <summary>
        /// Builds a float point array for GDI drawing, one entry per sample plus a lead-in entry
        /// unless the beat's global slot is 0.
        /// </summary>
        public PointF[] BuildGdiPointArray(Beat beat, int channel, int maxSamples, double xOffset, double baseline)
        {
            int count;
            long index;
            PointF[] points;
            int n;
            int i;

            if (maxSamples < beat.lenght)
            {
                count = maxSamples;
            }
            else
            {
                count = (int)beat.lenght;
            }

            index = beat.refStartSample + channel * channelLength;

            // Only slot 0 of the whole buffer has no preceding sample, so only then is the array
            // exactly count long.
            if (index == 0)
            {
                points = new PointF[count];
                i = 0;
                while (i < count)
                {
                    points[i] = new PointF((float)((i + xOffset) * pixelsPerSample), (float)((-(milliVoltsPerAdu * GetSample(index) + minMilliVolts)) * pixelsPerMilliVolt + baseline));
                    i++;
                    index++;
                }
            }
            else
            {
                // One extra slot holds the lead-in point at x = -1 + xOffset, shifting every beat
                // sample to index n + 1.
                points = new PointF[count + 1];

                {
                    index--;
                    points[0] = new PointF((float)((-1 + xOffset) * pixelsPerSample), (float)((-(milliVoltsPerAdu * FileData.GetSampleAt(index) + minMilliVolts)) * pixelsPerMilliVolt + baseline));
                    index++;

                    for (n = 0; n < count; n++)
                    {
                        points[n + 1] = new PointF((float)((n + xOffset) * pixelsPerSample), (float)((-(milliVoltsPerAdu * GetSample(index) + minMilliVolts)) * pixelsPerMilliVolt + baseline));
                        index++;
                    }
                }
            }

            {
                return points;
            }
        }

        #region

        /// <summary>
        /// Shared ADU-to-pixel mapping; example with milliVoltsPerAdu 0.005, minMilliVolts -5 and
        /// sample 1000 gives 0 mV, so y equals baseline.
        /// </summary>
        double SampleToY(long index, double baseline)
        {
            return (-(milliVoltsPerAdu * GetSample(index) + minMilliVolts)) * pixelsPerMilliVolt + baseline;
        }

        #region

        internal static double GetMilliVoltsPerAdu()
        {
            return FileData.ADU2mV;
        }

        internal static double GetMinMilliVolts()
        {
            return FileData.Min_mV;
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// The cast throws InvalidCastException when element is not a FrameworkElement.
        /// </summary>
        internal static void SetWidth(object element, double width)
        {
            ((FrameworkElement)element).Width = width;
        }

        internal static void SetHeight(object element, double height)
        {
            ((FrameworkElement)element).Height = height;
        }

        internal static object GetAnnotationBrush(VALLEVEX.Data.Annotation annotation)
        {
            return AnnotationConverter.AnnotatonToBrush(annotation);
        }

        internal static double FloorValue(double value)
        {
            return Math.Floor(value);
        }

        /// <summary>
        /// Reads the setup's BLF flag, which BuildWaveformLine uses to choose local baseline
        /// averaging over the stored vShift.
        /// </summary>
        internal static bool IsBlfEnabled(object setup)
        {
            return ((Setup)setup).BLF;
        }

        internal static double MaxOf(double first, double second)
        {
            return Math.Max(first, second);
        }

        internal static double MinOf(double first, double second)
        {
            return Math.Min(first, second);
        }

        internal static ushort GetSample(long index)
        {
            return FileData.GetSampleAt(index);
        }

        internal static int GetSampleRate()
        {
            return FileData.SampleRate;
        }

        /// <summary>
        /// Count of a point collection, used to find the last point; the argument must implement
        /// ICollection&lt;Point&gt;.
        /// </summary>
        internal static int GetPointCount(object points)
        {
            return ((ICollection<Point>)points).Count;
        }

        #endregion

        #endregion
    }
}
