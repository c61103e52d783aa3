/*
 * Reads recorder settings from a record byte buffer: a 16-bit descriptor count at byte 156, then,
 * from byte 158, a run of descriptors, each a 2-byte type, a 2-byte length and a payload. The
 * constructor only stores the buffer, and ParseDescriptors must be called before the properties
 * hold parsed values; until then they keep their defaults. Each recognised type fills one
 * property, and the other types are stepped over using their length field.
 */
#region

using System;

#endregion

namespace VALLEVEX.IO.NR_Recorder.Record.Section0.Descriptor
{
    public class SettingsDescriptors
    {
        /// <summary>
        /// Holds the caller's array reference, not a copy, so changes to that array before
        /// ParseDescriptors change what is parsed.
        /// </summary>
        private readonly byte[] _data;
        /// <summary>
        /// Despite the name, this is the byte position of the descriptor count rather than a
        /// length.
        /// </summary>
        private readonly int _dataSize = 156;
        /// <summary>
        /// Start of the first descriptor, directly after the 2-byte count at 156.
        /// </summary>
        private readonly int _offset = 158;
        private int NumberOfDescriptors { get; set; }
        public int RecordTimeHours { get; private set; }
        public int ECGRecordingSampleRate { get; private set; }
        public uint RecorderSerialNumber { get; private set; }
        public bool PacemakerDetection { get; private set; }
        public byte MainsFrequency { get; private set; }
        public Language RecorderLanguage { get; private set; }
        public Model RecorderModel { get; private set; }
        public byte NumberOfECGChannels { get; private set; }
        public Cable CableType { get; private set; }

        public SettingsDescriptors(byte[] dataBuffer)
        {
            _data = dataBuffer;
        }

        internal void ParseDescriptors()
        {
            // BitConverter reads in host byte order, as do all multi-byte reads below.
            NumberOfDescriptors = BitConverter.ToUInt16(_data, _dataSize);
            ProccessData();
        }

        private void ProccessData()
        {
            int numProccessedBytes;
            int pointer = 0;
            // pointer is relative to _offset and is meant to sit on a descriptor's type field at
            // the top of each pass.
            for (int index = 0; index < NumberOfDescriptors; index++)
            {
                var type = (DescriptorType) BitConverter.ToUInt16(_data, _offset + pointer);
                pointer += 2;
                var expectedDataLength = BitConverter.ToUInt16(_data, _offset + pointer);
                pointer += 2;
                switch (type)
                {
                    case DescriptorType.NumberOfECGChannelsAndCableType:
                        NumberOfECGChannels = _data[_offset + pointer];
                        // The channel count and cable type share one descriptor, in its first and
                        // second payload bytes.
                        CableType = (Cable) (_data[_offset + pointer + 1]);
                        break;
                    case DescriptorType.ECGRecordingSampleRate:
                        ECGRecordingSampleRate = BitConverter.ToUInt16(_data, _offset + pointer);
                        break;
                    case DescriptorType.RecorderSerialNumber:
                        RecorderSerialNumber = BitConverter.ToUInt32(_data, _offset + pointer);
                        break;
                    case DescriptorType.Language: 
                        RecorderLanguage = (Language) (_data[_offset + pointer]);
                        break;
                    case DescriptorType.RecorderModel:
                        RecorderModel = (Model) (_data[_offset + pointer]);
                        break;
                    case DescriptorType.AccelerometerRecording:
                        break;
                    case DescriptorType.RespirationRecording:
                        break;
                    case DescriptorType.RecordTimeHours:
                        RecordTimeHours = BitConverter.ToUInt16(_data, _offset + pointer);
                        break;
                    case DescriptorType.Dairy:
                        break;
                    case DescriptorType.Reserved1:
                        break;
                    case DescriptorType.RTCSettings:
                        break;
                    case DescriptorType.PacemakerDetection:
                        // Any nonzero byte counts as enabled.
                        PacemakerDetection = !_data[_offset + pointer].Equals(0x00);
                        break;
                    case DescriptorType.MainsFrequency:
                        MainsFrequency = (_data[_offset + pointer]);
                        break;
                    // Unrecognised types are not rejected; the length step below skips them.
                    default:
                        break;
                }

                // Undoes the 4-byte header advance, so the step between descriptors is the length
                // field alone and that length must include the header: a descriptor at pointer 0
                // with length 6 puts the next one at 6.
                pointer -= 4;
                numProccessedBytes = expectedDataLength;
                pointer += numProccessedBytes;
            }
        }
    }
}
