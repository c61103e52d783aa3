using System;
using System.Windows;
using System.Windows.Media;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Viewers.PageView
{
    /// <summary>
    /// One channel of the recording drawn as a page of lines, the page that holds the current
    /// sample, at Scale mm/s and Gain mm/mV, with a marker at the current sample.
    /// </summary>
    public class WicEcgItem : FrameworkElement
    {
        /// <summary>Millimetres per pixel at 96 DPI.</summary>
        private const double MmPerPixel = 25.4 / 96.0;

        public static readonly DependencyProperty CurrentBeatRefSampleProperty =
            DependencyProperty.Register(nameof(CurrentBeatRefSample), typeof(long), typeof(WicEcgItem),
                new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public long CurrentBeatRefSample
        {
            get => (long)GetValue(CurrentBeatRefSampleProperty);
            set => SetValue(CurrentBeatRefSampleProperty, value);
        }

        public int Channel { get; set; }

        /// <summary>Paper speed in mm/s.</summary>
        public double Scale { get; set; } = 25.0;

        /// <summary>Amplitude in mm/mV.</summary>
        public double Gain { get; set; } = 10.0;

        /// <summary>While false the page is not drawn.</summary>
        public bool IsDrawingEnabled { get; set; } = true;

        private double PixelsPerSample => FileData.SampleRate > 0 ? Scale / (MmPerPixel * FileData.SampleRate) : 0;

        private double PixelsPerMillivolt => Gain / MmPerPixel;

        /// <summary>A line is 3 mV high.</summary>
        private double LineHeight => 3.0 * PixelsPerMillivolt;

        public int SamplesOnLine => PixelsPerSample > 0 ? (int)(ActualWidth / PixelsPerSample) : 0;

        public int LinesOnPage => Math.Max(1, (int)(ActualHeight / LineHeight));

        public int SamplesOnPage => SamplesOnLine * LinesOnPage;

        public WicEcgItem()
        {
            ClipToBounds = true;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
            if (!IsDrawingEnabled || !FileData.IsInitialized || FileData.ChannelLength <= 0 || SamplesOnLine <= 0)
                return;

            int channel = Channel < FileData.Channels ? Channel : 0;
            long channelOffset = FileData.ChannelLength * channel;
            long pageStart = CurrentBeatRefSample - CurrentBeatRefSample % SamplesOnPage;
            double pixelsPerSample = PixelsPerSample;
            double pixelsPerMillivolt = PixelsPerMillivolt;
            var pen = new Pen(Brushes.Black, 1);
            pen.Freeze();

            for (int line = 0; line < LinesOnPage; line++)
            {
                long first = pageStart + (long)line * SamplesOnLine;
                long count = Math.Min(SamplesOnLine, FileData.ChannelLength - first);
                if (count <= 1)
                    break;

                // Each line is drawn about its own mean, centred in its band.
                double mean = 0;
                for (long i = 0; i < count; i++)
                    mean += FileData.GetSampleAt(channelOffset + first + i);
                mean /= count;
                double baseline = (line + 0.5) * LineHeight;

                var geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    for (long i = 0; i < count; i++)
                    {
                        double millivolts = (FileData.GetSampleAt(channelOffset + first + i) - mean) * FileData.ADU2mV;
                        var point = new Point(i * pixelsPerSample, baseline - millivolts * pixelsPerMillivolt);
                        if (i == 0)
                            context.BeginFigure(point, false, false);
                        else
                            context.LineTo(point, true, false);
                    }
                }
                geometry.Freeze();
                drawingContext.DrawGeometry(null, pen, geometry);
            }

            long offset = CurrentBeatRefSample - pageStart;
            double markerX = (offset % SamplesOnLine) * pixelsPerSample;
            double markerY = (offset / SamplesOnLine) * LineHeight;
            drawingContext.DrawLine(new Pen(Brushes.Red, 1), new Point(markerX, markerY), new Point(markerX, markerY + LineHeight));
        }
    }
}
