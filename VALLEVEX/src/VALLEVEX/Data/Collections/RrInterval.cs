/*
 * Stores one RR interval's duration in milliseconds with its beat index, serializable as a data
 * contract, and orders intervals by duration alone.
 */
using System;

namespace VALLEVEX.Data.Collections
{
    /// <summary>
    /// Holds RR info (duration)
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "NH300V4")]
    public partial class RrInterval:IComparable<RrInterval>
    {
        [System.Runtime.Serialization.DataMember] public long rrInMs;
        [System.Runtime.Serialization.DataMember] public int beatIndex;
        public RrInterval(long rr, int beatIndex)
        {
            ksd(this);
            rrInMs = rr;
            this.beatIndex = beatIndex;
        }
        /// <summary>
        /// Only rrInMs is compared, so equal durations at different beats return 0; explicit
        /// comparisons avoid the overflow that subtracting two longs could cause.
        /// </summary>
        public int CompareTo(RrInterval other)
        {
            if (rrInMs > other.rrInMs)
                return 1;
            if (rrInMs < other.rrInMs)
                return -1;
            return 0;
        }
    }
}
