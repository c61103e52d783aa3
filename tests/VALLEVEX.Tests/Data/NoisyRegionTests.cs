using System.Collections.Generic;
using System.Linq;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: noisy regions stay sorted and apart; marking noise deletes the beats in it.</summary>
    public class NoisyRegionTests
    {
        private static List<long[]> Spans(NoisyRegionCollection regions)
        {
            return regions.Select(r => new[] { r.StartSample, r.EndSample }).ToList();
        }

        [Fact]
        public void OverlappingRegionsMergeIntoOne()
        {
            var regions = new NoisyRegionCollection { new NoisyRegion(50, 120), new NoisyRegion(150, 180), new NoisyRegion(190, 300), new NoisyRegion(400, 500) };

            regions.Add(new NoisyRegion(100, 200));

            Assert.Equal(new List<long[]> { new long[] { 50, 300 }, new long[] { 400, 500 } }, Spans(regions));
        }

        [Fact]
        public void CuttingTheMiddleSplitsARegion()
        {
            var regions = new NoisyRegionCollection { new NoisyRegion(100, 500) };

            regions.Remove(new NoisyRegion(200, 300));

            Assert.Equal(new List<long[]> { new long[] { 100, 200 }, new long[] { 300, 500 } }, Spans(regions));
        }

        [Fact]
        public void MarkingNoiseDeletesTheBeatsInIt()
        {
            Recording.Open(Recording.Regular(250, 250, 8));

            Collections.AddNoisyRegion(700, 1300, false, false, Collections.NoisyRegionCollectionType.Both);

            Assert.Equal(new List<long> { 250, 500, 1500, 1750, 2000 }, Recording.Samples());
            Assert.Single(Collections.GlobalNoisyRegionCollection);
            Assert.Single(Collections.GlobalPreAnalysysNoisyRegionCollection);
        }

        [Fact]
        public void UnmarkingNoiseCutsItOutOfBothLists()
        {
            Recording.Open(Recording.Regular(250, 250, 8));
            Collections.AddNoisyRegion(700, 1300, false, false, Collections.NoisyRegionCollectionType.Both);

            Collections.RemoveNoisyRegion(600, 1400, false, false, Collections.NoisyRegionCollectionType.Both);

            Assert.Empty(Collections.GlobalNoisyRegionCollection);
            Assert.Empty(Collections.GlobalPreAnalysysNoisyRegionCollection);
        }
    }
}
