using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace VALLEVEX.IO.NR_Recorder.Record.Section5
{
    /// <summary>
    /// Reference: § 3.1.30 "Allocation Table Section" of Specification
    /// This class contains list of Allocation table sections in a spirometry record.
    /// There can be more than one Allocation table sections with a record.
    /// </summary>
    public class AllocationTable
    {
        /// <summary>
        /// List of all allocation table section of a record.
        /// </summary>
        public List<AllocationTableSection> ATSections { get; private set; }

        // Upper bound for the length of a single allocation table section.
        private uint MaximumSectionLength;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AllocationTable()
        {
            // Caps a single section at 100,000,000 bytes however large a length the file claims.
            MaximumSectionLength = 100000000;
            ATSections = new List<AllocationTableSection>();
        }

        /// <summary>
        /// Helper function to find all the Allocation Section Tables in a record
        /// </summary>
        /// <param name="filePath">file path to a record</param>
        /// <param name="navigationOffset">Header size of a record</param>
        internal void LoadAllocationTable(string filePath, int navigationOffset)
        {
            // Follows the chain of allocation table sections through the file, starting at
            // navigationOffset.
            bool condition = true;
            var visitedOffsets = new HashSet<int>();

            // FileStream represents low level acess to external world - the OS/Hard Disk.
            using (FileStream fileStream = File.OpenRead(filePath))
            {
                // BinaryReader is a wrapper class on filestream to read binary information easily with in-built helpers like ReadByte/ReadBoolean/ReadString etc.
                using(BinaryReader reader = new BinaryReader(fileStream))
                {
                    // Because we do not know how many allocation sections are in a record, we follow the chain until the last one.
                    while(condition)
                    {
                        // A section that was already read closes the chain.
                        if (!visitedOffsets.Add(navigationOffset))
                        {
                            // The set of visited offsets stops the walk when a next-section offset
                            // loops back to an earlier one.
                            condition = false;
                            continue;
                        }
                        // Length = 4 bytes. Length of the allocation table section
                        byte[] bytesForAllocationTableSectionLength = new byte[4];

                        // The four-byte section length is read at offset 16 inside each section.
                        long positionBeforeAction = reader.BaseStream.Seek(navigationOffset + 16, SeekOrigin.Begin);
                        reader.Read(bytesForAllocationTableSectionLength, 0/*Starting Index*/, bytesForAllocationTableSectionLength.Length);

                        uint sectionLength = BitConverter.ToUInt32(bytesForAllocationTableSectionLength, 0);
                        // Limit the length so that a corrupted record cannot request a huge buffer
                        if (sectionLength > MaximumSectionLength)
                        {
                            sectionLength = MaximumSectionLength;
                        }
                        // Memorize current position to move the cursor from this point only after read
                        long currentOffsetPosition = reader.BaseStream.Position;
                        // Move back to the start of the section to read it whole
                        long sectionStart = currentOffsetPosition - 20;
                        // After reading the length the position is section start plus 20, so
                        // subtracting 20 returns to the section start.
                        reader.BaseStream.Position = sectionStart;
                        // A section cannot extend beyond the end of the record file
                        long remainingLength = Math.Max(0L, reader.BaseStream.Length - sectionStart);
                        if (sectionLength > remainingLength)
                        {
                            // The length is clamped to the bytes left in the file, e.g. a claimed
                            // 5000 with 3000 remaining reads 3000.
                            sectionLength = (uint)remainingLength;
                        }
                        byte[] data = new byte[sectionLength];
                        // Read may return fewer bytes than requested, and any bytes it does not
                        // fill stay zero.
                        reader.Read(data, 0, data.Length);

                        // Get a sub-allocation table section.
                        var eachATSection = new AllocationTableSection();
                        // Fill this Particular ATSection which contains all/other type of section data
                        eachATSection.FillEachATSectionData(data);
                        // Collect the all allocation table sections
                        ATSections.Add(eachATSection);

                        // A next-section offset of zero marks the last section in the chain.
                        if (eachATSection.NextAllocationTableSectionOffset == 0)
                        {
                            // Stop further reading the record as this is the last allocation table section.
                            condition = false;
                            continue;
                        }
                        // Continue with the next allocation table section.
                        navigationOffset = (int)eachATSection.NextAllocationTableSectionOffset;
                    }
                }
            }
        }
    }
}
