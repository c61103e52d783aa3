namespace VALLEVEX.IO.NR_Recorder.Record.Section5
{
    /// <summary>
    /// Class for AT indexes
    /// </summary>
    public class AllocationTableIndex
    {
        private uint filePacketOffset;
        private uint packetSize;
        private uint sampleNumber;
        private byte signalID;
        /// <summary>
        /// Gets the AT index fields length
        /// </summary>
        public long FieldsLength => 16;
        /// <summary>
        /// Gets or Sets the file packet offset
        /// </summary>
        public uint FilePacketOffset { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return filePacketOffset; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { filePacketOffset = value; } }
        /// <summary>
        /// Gets or Sets the packet size
        /// </summary>
        public uint PacketSize { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return packetSize; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { packetSize = value; } }
        /// <summary>
        /// Gets or Sets the sample number
        /// </summary>
        public uint SampleNumber { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return sampleNumber; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { sampleNumber = value; } }
        /// <summary>
        /// Gets or Sets the Signal ID
        /// </summary>
        public byte SignalID { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return signalID; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { signalID = value; } }
        /// <summary>
        /// Converts the array to component fields
        /// </summary>
        /// <param name="bytes">The byte array of indexes</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ParseHeader(byte[] bytes)
        {
            // Fields are little-endian or big-endian as the machine's BitConverter reads them,
            // which is little-endian on common .NET Framework hosts.
            int offset = 0;
            FilePacketOffset = System.BitConverter.ToUInt32(bytes, offset);
            offset += 4;
            PacketSize = System.BitConverter.ToUInt32(bytes, offset);
            offset += 4;
            SampleNumber = System.BitConverter.ToUInt32(bytes, offset);
            offset += 4;
            // Bytes 13 to 15 follow the signal id and are never read.
            SignalID = bytes[offset];
            offset += 1;
        }

        /// <summary>
        /// Checks if the index is an AT Block Marker
        /// </summary>
        /// <returns>True if the index is a marker</returns>
        public bool IsATBM
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // An all-zero entry apart from the offset counts as a marker, so a real entry with
                // size, sample number and signal id all zero would be taken as one.
                return SignalID == 0 && PacketSize == 0 && SampleNumber == 0;
            }
        }

        /// <summary>
        /// Initializes a new instance of the AllocationTableIndex class
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AllocationTableIndex()
        {
        }
    }
}
