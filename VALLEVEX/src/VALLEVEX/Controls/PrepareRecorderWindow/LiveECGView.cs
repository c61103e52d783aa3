using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    /// <summary>
    /// The live ECG of the recorder check: one row per channel, drawn from the channel buffers up
    /// to the last received sample; each row is scaled to the span of its own samples.
    /// </summary>
    public class LiveECGView : UserControl
    {
        public LiveECGView()
        {
            MinHeight = 200;
            MinWidth = 400;
            Background = Brushes.White;
        }

        /// <summary>
        /// One buffer per channel; a buffer holds the samples since the device started.
        /// </summary>
        public short[][] SamplesBuffer { get; set; }

        public string[] ShortChannelNames { get; set; }

        public int SampleRate { get; set; }

        private int currentSample;

        /// <summary>
        /// Number of samples received; setting it redraws the view.
        /// </summary>
        public int CurrentSample
        {
            get { return currentSample; }
            set
            {
                currentSample = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (SamplesBuffer == null || SamplesBuffer.Length == 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return;

            double rowHeight = ActualHeight / SamplesBuffer.Length;
            Pen pen = new Pen(Brushes.Black, 1);
            pen.Freeze();

            for (int channel = 0; channel < SamplesBuffer.Length; channel++)
            {
                short[] samples = SamplesBuffer[channel];
                double top = channel * rowHeight;

                if (ShortChannelNames != null && channel < ShortChannelNames.Length)
                {
                    FormattedText name = new FormattedText(ShortChannelNames[channel], System.Globalization.CultureInfo.CurrentUICulture,
                        FlowDirection.LeftToRight, new Typeface("Segoe UI"), 10, Brushes.Gray);
                    drawingContext.DrawText(name, new Point(2, top));
                }

                int count = Math.Min(currentSample, samples == null ? 0 : samples.Length);
                if (count < 2)
                    continue;

                short min = short.MaxValue;
                short max = short.MinValue;
                for (int i = 0; i < count; i++)
                {
                    min = Math.Min(min, samples[i]);
                    max = Math.Max(max, samples[i]);
                }
                double span = Math.Max(1, max - min);
                double xStep = ActualWidth / samples.Length;

                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    for (int i = 0; i < count; i++)
                    {
                        Point point = new Point(i * xStep, top + rowHeight - (samples[i] - min) / span * rowHeight);
                        if (i == 0)
                            context.BeginFigure(point, false, false);
                        else
                            context.LineTo(point, true, false);
                    }
                }
                geometry.Freeze();
                drawingContext.DrawGeometry(null, pen, geometry);
            }
        }
    }
}
