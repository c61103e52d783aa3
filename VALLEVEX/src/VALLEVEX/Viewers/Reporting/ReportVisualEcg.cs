using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Viewers.Reporting
{
    /// <summary>
    /// A printed ECG strip: the recorded channels from a start sample on, one above the other, at
    /// 25 mm/s and 10 mm/mV, as wide as the element; the label is written at the top left.
    /// </summary>
    public class ReportVisualEcg : FrameworkElement
    {
        const double MillimetersPerDip = 0.26458333333333334;
        const double Speed = 25d;
        const double Gain = 10d;

        readonly int startSample;
        readonly string label;

        public ReportVisualEcg(int startSample, string label)
        {
            this.startSample = startSample;
            this.label = label;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double width = ActualWidth;
            double height = ActualHeight;
            if (!FileData.IsInitialized || width <= 0 || height <= 0)
                return;

            drawingContext.DrawRectangle(null, new Pen(Brushes.Black, 0.5), new Rect(0, 0, width, height));

            int channels = 0;
            for (int i = 0; i < FileData.ChannelsSource.Length; i++)
                if (FileData.ChannelsSource[i])
                    channels++;

            if (channels > 0)
            {
                double pixelsPerSample = Speed / (MillimetersPerDip * FileData.SampleRate);
                double pixelsPerMillivolt = Gain / MillimetersPerDip;
                double band = height / channels;
                int samples = (int)(width / pixelsPerSample);
                Pen pen = new Pen(Brushes.Black, 1.0);
                pen.Freeze();

                int row = 0;
                for (int channel = 0; channel < FileData.ChannelsSource.Length; channel++)
                {
                    if (!FileData.ChannelsSource[channel])
                        continue;

                    double baseline = band * row + band / 2;
                    StreamGeometry geometry = new StreamGeometry();
                    using (StreamGeometryContext context = geometry.Open())
                    {
                        bool started = false;
                        for (int offset = 0; offset < samples; offset++)
                        {
                            long sample = startSample + offset;
                            if (sample < 0)
                                continue;
                            if (sample > FileData.ChannelLength - 1L)
                                break;

                            double millivolts = FileData.ADU2mV * FileData.GetSampleAt(sample + FileData.ChannelLength * channel) + FileData.Min_mV;
                            Point point = new Point(offset * pixelsPerSample, baseline - millivolts * pixelsPerMillivolt);
                            if (!started)
                            {
                                context.BeginFigure(point, false, false);
                                started = true;
                            }
                            else
                            {
                                context.LineTo(point, true, false);
                            }
                        }
                    }
                    geometry.Freeze();

                    drawingContext.PushClip(new RectangleGeometry(new Rect(0, band * row, width, band)));
                    drawingContext.DrawGeometry(null, pen, geometry);
                    drawingContext.Pop();
                    row++;
                }
            }

            if (!String.IsNullOrEmpty(label))
            {
                FormattedText text = new FormattedText(label, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Arial"), 10, Brushes.Black);
                drawingContext.DrawText(text, new Point(2, 2));
            }
        }
    }
}
