/*
 * Reads a 32-bit unsigned header section size from bytes 16 to 19 of a record buffer.
 * HeaderSectionSize stays 0 until ReadHeaderSizing runs.
 */
using System;

namespace VALLEVEX.IO.NR_Recorder.Record.Section0
{
    public class HeaderSizing
    {
        int _HeaderSectionSize_BufIndex;
        byte[] _dataBuffer;
        uint _HeaderSectionSize;

        public UInt32 HeaderSectionSize
        {
            get { return _HeaderSectionSize; }
            private set { _HeaderSectionSize = value; }
        }

        public HeaderSizing(byte[] dataBuffer)
        {
            _HeaderSectionSize_BufIndex = 16;
            _dataBuffer = dataBuffer;
        }

        public void ReadHeaderSizing()
        {
            // BitConverter uses the host's byte order, so the four bytes are read little-endian on
            // little-endian machines.
            HeaderSectionSize = BitConverter.ToUInt32(_dataBuffer, _HeaderSectionSize_BufIndex);
        }
    }
}
