using System.Collections.Generic;

namespace VALLEVEX.Viewers.HRV
{
    public partial class Histogram2D
    {
        /// <summary>Tick spacings tried, in milliseconds, from the finest.</summary>
        private static readonly double[] axisStepsInMs = { 10, 20, 50, 100, 200, 500, 1000, 2000 };

        /// <summary>
        /// Ticks of one axis of bins: the axis starts at min samples, each of the count bins is
        /// step samples wide and pixelStep pixels long. Ticks fall on whole multiples of the finest
        /// spacing in milliseconds that keeps them at least minSpacing pixels apart; values are in
        /// milliseconds and positions in pixels from the axis start. Both are null when the axis
        /// has no length.
        /// </summary>
        private static void GetAxisNumbers(double min, double step, int count, double pixelStep, int sampleRate, int minSpacing,
            out double[] positions, out double[] values)
        {
            positions = null;
            values = null;
            if (!(pixelStep > 0) || !(step > 0) || count <= 0 || sampleRate <= 0)
                return;

            double msPerBin = step * 1000.0 / sampleRate;
            double pixelsPerMs = pixelStep / msPerBin;
            double tickMs = axisStepsInMs[axisStepsInMs.Length - 1];
            foreach (double candidate in axisStepsInMs)
            {
                if (candidate * pixelsPerMs >= minSpacing)
                {
                    tickMs = candidate;
                    break;
                }
            }

            double startMs = min * 1000.0 / sampleRate;
            double endMs = startMs + count * msPerBin;
            var tickPositions = new List<double>();
            var tickValues = new List<double>();
            for (double ms = System.Math.Ceiling(startMs / tickMs) * tickMs; ms <= endMs; ms += tickMs)
            {
                tickPositions.Add((ms - startMs) * pixelsPerMs);
                tickValues.Add(ms);
            }
            positions = tickPositions.ToArray();
            values = tickValues.ToArray();
        }
    }
}
