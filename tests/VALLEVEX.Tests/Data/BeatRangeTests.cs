using System.Linq;
using VALLEVEX.Data.Static;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: the beats of a sample range are those whose reference sample lies in it, ends included.</summary>
    public class BeatRangeTests
    {
        [Fact]
        public void RangeHoldsTheBeatsBetweenItsEndsIncluded()
        {
            Recording.Open(new long[] { 100, 300, 500, 700, 900 });

            int first, last;
            var beats = Collections.GlobalBeatsList.GetBeatsInRange(300, 700, out first, out last);

            Assert.Equal(new long[] { 300, 500, 700 }, beats.Select(b => b.refSample));
            Assert.Equal(1, first);
            Assert.Equal(3, last);
        }

        [Fact]
        public void RangeBetweenTwoBeatsIsEmpty()
        {
            Recording.Open(new long[] { 100, 300, 500 });

            int first, last;
            var beats = Collections.GlobalBeatsList.GetBeatsInRange(310, 490, out first, out last);

            Assert.Empty(beats);
            Assert.Equal(-1, first);
            Assert.Equal(-1, last);
        }

        [Fact]
        public void SampleFindsTheBeatAtOrBeforeIt()
        {
            Recording.Open(new long[] { 100, 300, 500 });

            Assert.Equal(1, Collections.GlobalBeatsList.IndexOf(450L));
            Assert.Equal(2, Collections.GlobalBeatsList.IndexOf(500L));
        }
    }
}
