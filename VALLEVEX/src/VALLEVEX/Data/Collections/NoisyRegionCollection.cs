/*
 * Keeps noisy regions in sorted order through two edits: Add merges a new region with the regions
 * it touches and Remove cuts a span out of them. Both find the affected stretch with one binary
 * search under the start comparer and one under the end comparer. Each search steps back to the
 * preceding region unless the hit matches exactly. New pieces go in at the default comparer's
 * binary-search position.
 */
using System;
using System.Collections.Generic;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Data.Collections
{
    public class NoisyRegionCollection : List<NoisyRegion>
    {
        public NoisyRegionCollection() { }
        public NoisyRegionCollection(int capacity) : base(capacity) { }
        public NoisyRegionCollection(IEnumerable<NoisyRegion> regions) : base(regions) { }

        /// <summary>
        /// Hides List.Add, so calls through a List&lt;NoisyRegion&gt; reference skip merging. An
        /// empty list stores the given object itself; otherwise a clone absorbs the touched
        /// regions.
        /// </summary>
        public new void Add(NoisyRegion mergeNoisyRegion)
        {
            if (this.Count == 0)
            {
                base.Add(mergeNoisyRegion);
                return;
            }

            NoisyRegion mergedRegion = mergeNoisyRegion.Clone();

            int firstIndex = this.BinarySearch(mergeNoisyRegion,
                                               new NoisyRegion.NoisyRegionComparerByStart());

            firstIndex = firstIndex >= 0 ? firstIndex : ~firstIndex;

            if (firstIndex >= this.Count || this[firstIndex].StartSample != mergeNoisyRegion.StartSample)
                firstIndex--;

            int lastIndex = this.BinarySearch(mergeNoisyRegion,
                                               new NoisyRegion.NoisyRegionComparerByEnd());

            lastIndex = lastIndex >= 0 ? lastIndex : ~lastIndex;

            if (lastIndex >= this.Count || this[lastIndex].StartSample != mergeNoisyRegion.EndSample)
                lastIndex--;

            int removeFrom, removeTo;

            // If the preceding region reaches the new start, the merged region takes its start and
            // it is removed too; otherwise removal begins after it.
            if (firstIndex >= 0 && this[firstIndex].EndSample >= mergeNoisyRegion.StartSample)
            {
                mergedRegion.StartSample = this[firstIndex].StartSample;
                removeFrom = firstIndex;
            }
            else
                removeFrom = firstIndex + 1;

            // A last region extending past the new end stretches the merged end.
            if (lastIndex >= 0 && this[lastIndex].EndSample >= mergeNoisyRegion.EndSample)
                mergedRegion.EndSample = this[lastIndex].EndSample;

            removeTo = lastIndex;

            // The regions from removeFrom through lastIndex are replaced by the single merged
            // region.
            if (removeTo >= removeFrom)
                this.RemoveRange(removeFrom, removeTo - removeFrom + 1);

            int insertIndex = this.BinarySearch(mergedRegion);
            insertIndex = insertIndex > -1 ? insertIndex : ~insertIndex;
            this.Insert(insertIndex, mergedRegion);
        }

        /// <summary>
        /// Hides List.Remove. It trims a region overlapping the cut's start to end there and keeps
        /// the part of the last region beyond the cut's end. Regions in between are dropped.
        /// </summary>
        public new void Remove(NoisyRegion cutRegion)
        {
            if (this.Count == 0)
                return;

            // Removals and new pieces are collected first so the searched indices stay valid until
            // the list changes.
            List<NoisyRegion> regionToRemove = new List<NoisyRegion>(), 
                              regionToAdd = new List<NoisyRegion>();

            int firstIndex = this.BinarySearch(cutRegion,
                                               new NoisyRegion.NoisyRegionComparerByStart());

            firstIndex = firstIndex >= 0 ? firstIndex : ~firstIndex;

            if (firstIndex >= this.Count || this[firstIndex].StartSample != cutRegion.StartSample)
                firstIndex--;

            int lastIndex = this.BinarySearch(cutRegion,
                                               new NoisyRegion.NoisyRegionComparerByEnd());

            lastIndex = lastIndex >= 0 ? lastIndex : ~lastIndex;

            if (lastIndex >= this.Count || this[lastIndex].StartSample != cutRegion.EndSample)
                lastIndex--;

            int startIndex = firstIndex + 1;
            int endIndex = lastIndex;

            if (firstIndex >= 0 && this[firstIndex].EndSample >= cutRegion.StartSample)
            {
                NoisyRegion regionStart = (NoisyRegion)this[firstIndex].Clone();
                regionStart.EndSample = cutRegion.StartSample;
                regionToAdd.Add(regionStart);
                regionToRemove.Add(this[firstIndex]);
            }

            if (lastIndex >= 0 && this[lastIndex].EndSample > cutRegion.EndSample)
            {
                NoisyRegion regionEnd = (NoisyRegion)this[lastIndex].Clone();
                regionEnd.StartSample = cutRegion.EndSample;
                regionToAdd.Add(regionEnd);

                // When the cut lies inside one region, that region yields both pieces but is
                // queued for removal once.
                if (lastIndex != firstIndex)
                    regionToRemove.Add(this[lastIndex]);

                endIndex = lastIndex - 1;
            }

            if (endIndex >= startIndex)
                regionToRemove.AddRange(this.GetRange(startIndex, endIndex - startIndex + 1));

            // base.Remove drops the first element equal to each queued region.
            foreach (NoisyRegion region in regionToRemove)
                base.Remove(region);

            foreach (NoisyRegion region in regionToAdd)
            {
                int insertIndex = this.BinarySearch(region);
                insertIndex = insertIndex > -1 ? insertIndex : ~insertIndex;
                this.Insert(insertIndex, region);
            }
        }
    }
}
