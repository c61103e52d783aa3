using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Ecg.Rendering;
using Graphics.BitmapExtensions;
using Rendering;
using VALLEVEX.Data.Static;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: a drawn window of samples starts and ends inside the channel, one point a sample.</summary>
    public class WaveformWindowTests
    {
        [Fact]
        public void WindowCentredHalfAWindowFromAnEndStaysInside()
        {
            Recording.Open(Recording.Regular(250, 250, 8));

            Assert.Equal(0, ChartRenderer.ClampWindowStart(500, 1000));
            Assert.Equal(FileData.ChannelLength - 1000, ChartRenderer.ClampWindowStart(FileData.ChannelLength - 500, 1000));
        }

        [Fact]
        public void BeatWindowDrawsEachSampleOnceAfterTheOneBefore()
        {
            Recording.Open(Recording.Regular(250, 250, 8));
            FileData.FBuffer = null;
            FileData.Buffer = Enumerable.Range(0, (int)FileData.ChannelLength).Select(i => (ushort)(i % 1000)).ToArray();
            FileData.ADU2mV = 1;
            FileData.Min_mV = 0;
            try
            {
                var beat = Collections.GlobalBeatsList[1];
                var points = new WaveformRenderer(1, 1).BuildPointWindow(beat, 0, 0, 10, 0, 0).ToList();

                long start = beat.refStartSample;
                Assert.Equal(Enumerable.Range(-1, 11).Select(i => new Point(i, -(start + i))), points);
            }
            finally
            {
                FileData.Buffer = null;
            }
        }

        [Fact]
        public void EqualPointsReduceToTheEnds()
        {
            var points = new List<Point> { new Point(1, 1), new Point(1, 1), new Point(1, 1) };

            Assert.Equal(2, DouglasPeucker.DouglasPeuckerReduction(points, 1.0).Count);
        }
    }
}
