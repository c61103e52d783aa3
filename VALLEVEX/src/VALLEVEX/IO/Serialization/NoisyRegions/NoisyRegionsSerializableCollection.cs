/*
 * Flattens a noisy-region collection into two parallel long arrays, start samples and end samples,
 * plus a count, so DataContractSerializer can store it, and rebuilds a collection from them. Entry
 * i of both arrays describes the same region.
 */
using System;
using System.Runtime.Serialization;

using VALLEVEX.Data.Objects;
using System.Runtime.CompilerServices;

namespace VALLEVEX.IO.Serialization.NoisyRegions
{
    /// <summary>
    /// Serializes a Noisy Regions Collection class object
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    public class NoisyRegionsSerializableCollection
    {
        [DataMember]
        private long[] startsList;

        [DataMember]
        private long[] endList;

        /// <summary>
        /// The length both arrays are created with, and the loop bound when the collection is
        /// rebuilt.
        /// </summary>
        [DataMember]
        public int cnt;

        public NoisyRegionsSerializableCollection()
        {
        }

        public NoisyRegionsSerializableCollection(Data.Collections.NoisyRegionCollection noisyRegionCollection)
        {
            // Regions 100–250 and 900–1000, for example, give startsList [100, 900], endList [250,
            // 1000] and cnt 2.
            cnt = noisyRegionCollection.Count;
            startsList = new long[cnt];
            endList = new long[cnt];
            for (var i = 0; i < cnt; i++)
            {
                startsList[i] = noisyRegionCollection[i].StartSample;
                endList[i] = noisyRegionCollection[i].EndSample;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetNoisyRegionCollection(out Data.Collections.NoisyRegionCollection noisyRegionCollection)
        {
            // After Clean or the parameterless constructor, cnt is 0, so the loop never touches
            // the null arrays and an empty collection comes back.
            noisyRegionCollection = new Data.Collections.NoisyRegionCollection(cnt);

            for (var i = 0; i < cnt; i++)
            {
               noisyRegionCollection.Add(new VALLEVEX.Data.Objects.NoisyRegion(startsList[i], endList[i]));
            }
        }

        /// <summary>
        /// Clean
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clean()
        {
            startsList = null;

            endList = null;

            cnt = 0;
        }
    }
}
