using System;
using System.Collections.Generic;

namespace VALLEVEX.Data.Objects
{
    /// <summary>
    /// A span of samples marked as noise; no beat is kept inside it.
    /// </summary>
    [Serializable]
    public class NoisyRegion : IComparable<NoisyRegion>
    {
        public long StartSample { get; set; }
        public long EndSample { get; set; }

        public NoisyRegion(long startSample, long endSample)
        {
            StartSample = startSample;
            EndSample = endSample;
        }

        public NoisyRegion Clone()
        {
            return new NoisyRegion(StartSample, EndSample);
        }

        /// <summary>Regions are ordered by their start.</summary>
        public int CompareTo(NoisyRegion other)
        {
            return StartSample.CompareTo(other.StartSample);
        }

        /// <summary>Compares the starts of two regions.</summary>
        public class NoisyRegionComparerByStart : IComparer<NoisyRegion>
        {
            public int Compare(NoisyRegion x, NoisyRegion y)
            {
                return x.StartSample.CompareTo(y.StartSample);
            }
        }

        /// <summary>
        /// Compares the start of a stored region (x) with the end of the searched one (y): a binary
        /// search with it finds the regions that begin before the searched region ends.
        /// </summary>
        public class NoisyRegionComparerByEnd : IComparer<NoisyRegion>
        {
            public int Compare(NoisyRegion x, NoisyRegion y)
            {
                return x.StartSample.CompareTo(y.EndSample);
            }
        }
    }
}
