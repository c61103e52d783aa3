using System;

namespace VALLEVEX.IO.NR_Recorder.Record.Section1
{
    /// <summary>
    /// One signal descriptor of section 1, read from its offset in the section:
    /// size (2 bytes), type, signal id, signal name code, A/D bits, A/D sample rate (2),
    /// A/D minimum, maximum, saturation bottom and top (2 each, signed), LSB value (4, signed)
    /// and its power-of-ten scale factor (1, signed), physical minimum and maximum (4 each,
    /// signed) and their scale factor (1, signed), physical units code (1).
    /// </summary>
    public class Section1Descriptor
    {
        public int DescriptorSize { get; private set; }
        public Section1DescriptorType DescriptorType { get; private set; }
        public byte SignalID { get; private set; }
        public SignalNameStringCode SignalNameCode { get; private set; }
        public byte A2DNumberOfBits { get; private set; }
        public int A2DRecordSampleRate { get; private set; }
        public short A2DMinimum { get; private set; }
        public short A2DMaximum { get; private set; }
        public short A2DSaturationBottom { get; private set; }
        public short A2DSaturationTop { get; private set; }
        public int A2DLSBValue { get; private set; }
        public sbyte A2DLSBScaleFactor { get; private set; }
        public int PhysicalMinimum { get; private set; }
        public int PhysicalMaximum { get; private set; }
        public sbyte PhysicalScaleFactor { get; private set; }
        public byte PhysicalUnitsCode { get; private set; }

        public Section1Descriptor(byte[] data, int offset)
        {
            DescriptorSize = BitConverter.ToUInt16(data, offset);
            DescriptorType = (Section1DescriptorType)data[offset + 2];
            SignalID = data[offset + 3];
            SignalNameCode = (SignalNameStringCode)data[offset + 4];
            A2DNumberOfBits = data[offset + 5];
            A2DRecordSampleRate = BitConverter.ToUInt16(data, offset + 6);
            A2DMinimum = BitConverter.ToInt16(data, offset + 8);
            A2DMaximum = BitConverter.ToInt16(data, offset + 10);
            A2DSaturationBottom = BitConverter.ToInt16(data, offset + 12);
            A2DSaturationTop = BitConverter.ToInt16(data, offset + 14);
            A2DLSBValue = BitConverter.ToInt32(data, offset + 16);
            A2DLSBScaleFactor = (sbyte)data[offset + 20];
            PhysicalMinimum = BitConverter.ToInt32(data, offset + 21);
            PhysicalMaximum = BitConverter.ToInt32(data, offset + 25);
            PhysicalScaleFactor = (sbyte)data[offset + 29];
            PhysicalUnitsCode = data[offset + 30];
        }
    }
}
