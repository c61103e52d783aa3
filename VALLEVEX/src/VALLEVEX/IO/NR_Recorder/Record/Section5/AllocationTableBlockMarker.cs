/*
 * Classifies an allocation table index that is expected to be a block marker by its file packet
 * offset: 1 means a valid block, 2 a valid last block, and any other value an invalid block.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.Section5
{
    /// <summary>
    /// Class for AT Block Marker
    /// </summary>
    public partial class AllocationTableBlockMarker
    {
        private AllocationTableIndex allocationTableIndex;

        public AllocationTableBlockMarker(AllocationTableIndex allocationTableIndex)
        {
            this.allocationTableIndex = allocationTableIndex;
        }
        /// <summary>
        /// Checks the validity of the AT indexes
        /// </summary>
        /// <returns>The validity of the markers</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MarkerTypes CheckValidity()
        {
            // Any nonzero packet size, sample number or signal ID throws, so callers pass only
            // entries whose IsATBM is true, as ParseIndexes does.
            if (allocationTableIndex.PacketSize != 0 || allocationTableIndex.SampleNumber != 0 || allocationTableIndex.SignalID != 0)
            {
                throw new System.Exception((string)Resources2.StringTable.ubw(51604));
            }

            if (allocationTableIndex.FilePacketOffset == 1)
            {
                return MarkerTypes.ValidBlock;
            }

            if (allocationTableIndex.FilePacketOffset == 2)
            {
                return MarkerTypes.ValidLastBlock;
            }

            return MarkerTypes.InvalidBlock;
        }
    }
}
