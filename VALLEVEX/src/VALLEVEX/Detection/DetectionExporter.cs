using System.Collections.Generic;
using System.Runtime.CompilerServices;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Detection
{
    /// <summary>
    /// Puts detected beats in order for the program's collections.
    /// </summary>
    internal static class DetectionExporter
    {
        /// <summary>
        /// Sorts the beats by their reference (R) sample (key 0) or by their start sample (key 1).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SortBeatList(BeatCollection beats, int key)
        {
            if (key == 0)
            {
                beats.Sort(new BeatStartComparer());
            }
            else
            {
                beats.Sort(delegate(Beat x, Beat y) { return x.refStartSample.CompareTo(y.refStartSample); });
            }
        }
    }
}
