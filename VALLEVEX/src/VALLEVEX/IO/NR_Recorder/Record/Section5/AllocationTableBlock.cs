/*
 * Splits a byte packet into 16-byte allocation table index entries, each parsed by
 * AllocationTableIndex.ParseHeader. The last 16 bytes are read first. If that trailing entry is
 * not a block marker, or AllocationTableBlockMarker rates it invalid, the list holds only that
 * entry. Otherwise entries are read from the start until the next one would not fit or a marker
 * entry is reached.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.Section5
{
    using System.Collections.Generic;

    /// <summary>
    /// Class for allocation table block
    /// </summary>
    public partial class AllocationTableBlock
    {
        private List<AllocationTableIndex> atIndexes;
        /// <summary>
        /// Gets or Sets the allocation table indexes
        /// </summary>
        public List<AllocationTableIndex> ATIndexes { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return atIndexes; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { atIndexes = value; } }
        /// <summary>
        /// Initializes a new instance of the AllocationTableBlock class
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AllocationTableBlock()
        {
            fjz(this);
            ATIndexes = new List<AllocationTableIndex>();
        }
        static void fjz(object instance)
        {
        }

        /// <summary>
        /// Parses the SD paket
        /// </summary>
        /// <param name="sdPacket">The sd packet</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ParseIndexes(byte[] sdPacket)
        {
            // The list is replaced on each call, so results from an earlier packet are discarded.
            ATIndexes = new List<AllocationTableIndex>();
            var sdPacketLength = sdPacket.Length;
            AllocationTableIndex allocationTableIndex = new AllocationTableIndex();
            byte[] indexArray = new byte[allocationTableIndex.FieldsLength];
            // Takes the last FieldsLength bytes; a packet shorter than 16 bytes makes the start
            // index negative and Array.Copy throws.
            System.Array.Copy(sdPacket, sdPacketLength - indexArray.Length, indexArray, 0, indexArray.Length);
            allocationTableIndex.ParseHeader(indexArray);
            if (!allocationTableIndex.IsATBM)
            {
                ATIndexes.Add(allocationTableIndex);
                return;
            }

            // IsATBM already guarantees zero packet size, sample number and signal ID here, so
            // CheckValidity does not throw and decides only by FilePacketOffset.
            var markerValidity = new AllocationTableBlockMarker(allocationTableIndex).CheckValidity();
            if (markerValidity == MarkerTypes.InvalidBlock)
            {
                ATIndexes.Add(allocationTableIndex);
                return;
            }

            int offset = 0;
            while (offset < sdPacket.Length)
            {
                allocationTableIndex = new AllocationTableIndex();
                indexArray = new byte[allocationTableIndex.FieldsLength];
                System.Array.Copy(sdPacket, offset, indexArray, 0, indexArray.Length);
                allocationTableIndex.ParseHeader(indexArray);
                ATIndexes.Add(allocationTableIndex);
                offset += indexArray.Length;
                // Stops when another full entry would not fit. For a 40-byte packet, entries at 0
                // and 16 are read, then 32 + 16 > 40 ends the loop and the trailing 8 bytes are
                // ignored.
                if (offset + indexArray.Length > sdPacket.Length)
                {
                    return;
                }

                // The marker entry has already been added to the list before the loop stops.
                if (allocationTableIndex.IsATBM)
                {
                    return;
                }
            }
        }
    }
}
