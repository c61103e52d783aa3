using System;
using System.Collections.Generic;
using System.Linq;

namespace VALLEVEX.IO.NR_Recorder.Record.Section5
{
    /// <summary>
    /// One allocation table section: the 16-byte identifier, its length (4 bytes), the file
    /// offset of the next allocation table section (4 bytes, 0 for the last one), then blocks of
    /// 16-byte indexes, each closed by a block marker; the last block's marker is ValidLastBlock.
    /// </summary>
    public class AllocationTableSection
    {
        public uint NextAllocationTableSectionOffset { get; private set; }

        public List<AllocationTableBlock> ATBlocks { get; private set; }

        public AllocationTableSection()
        {
            ATBlocks = new List<AllocationTableBlock>();
        }

        internal void FillEachATSectionData(byte[] data)
        {
            NextAllocationTableSectionOffset = BitConverter.ToUInt32(data, 20);

            int blockStart = 24;
            for (int end = blockStart + 16; end <= data.Length; end += 16)
            {
                var index = new AllocationTableIndex();
                index.ParseHeader(data.Skip(end - 16).Take(16).ToArray());
                if (!index.IsATBM)
                    continue;

                var block = new AllocationTableBlock();
                block.ParseIndexes(data.Skip(blockStart).Take(end - blockStart).ToArray());
                ATBlocks.Add(block);
                blockStart = end;

                if (new AllocationTableBlockMarker(index).CheckValidity() != MarkerTypes.ValidBlock)
                    break;
            }
        }
    }
}
