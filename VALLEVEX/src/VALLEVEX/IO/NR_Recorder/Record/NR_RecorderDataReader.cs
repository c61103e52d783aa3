using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALLEVEX.Data;
using VALLEVEX.IO.NR_Recorder.Record.GUID;
using VALLEVEX.IO.NR_Recorder.Record.Password;
using VALLEVEX.IO.NR_Recorder.Record.Section0;
using VALLEVEX.IO.NR_Recorder.Record.Section1;
using VALLEVEX.IO.NR_Recorder.Record.Section2;
using VALLEVEX.IO.NR_Recorder.Record.Section3;
using VALLEVEX.IO.NR_Recorder.Record.Section4;
using VALLEVEX.IO.NR_Recorder.Record.Section5;
using VALLEVEX.IO.NR_Recorder.Record.Section6;

namespace VALLEVEX.IO.NR_Recorder.Record
{
    /// <summary>
    /// Reads an NR recorder record: sections 0 to 4 one after another, each opened by its
    /// 16-byte identifier and its length; section 5 starts the allocation table, whose indexes
    /// point to the signal packets of section 6.
    /// </summary>
    public class NR_RecorderDataReader : DataReader
    {
        /// <summary>
        /// Extension, file name and drive label of a record on the recorder's drive. These are
        /// stand-in values: the recorder's own names must be put here.
        /// </summary>
        public const string FileExtention = ".nrr";
        public const string FullFileName = "RECORD" + FileExtention;
        public const string VolumeLabel = "NR_RECORDER";

        /// <summary>
        /// The whole record: the form ReaderAccessors.LoadRecord makes a downloaded record with.
        /// </summary>
        public NR_RecorderDataReader(string fileName, bool addToPatientList)
            : this(fileName, addToPatientList, true)
        {
        }

        /// <summary>
        /// Without isToReadRecordLength only the header sections are read: no length, samples
        /// or marks.
        /// </summary>
        public NR_RecorderDataReader(string fileName, bool addToPatientList, bool isToReadRecordLength)
            : base(fileName)
        {
            Section0Manager section0 = null;
            Section1Manager section1 = null;
            Section2Manager section2 = null;
            Section3Manager section3 = null;
            PasswordManager passwordManager = new PasswordManager();
            AllocationTable allocationTable = null;
            bool isHeaderRead = false;

            using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
            {
                while (!isHeaderRead)
                {
                    long sectionOffset = reader.BaseStream.Position;
                    byte[] sectionHead = reader.ReadBytes(20);
                    RecordSectionType sectionType = new GUIDHeaderSection().ReadSectionGUID(sectionHead);
                    if (sectionType == RecordSectionType.SectionUnknown)
                        throw new Exception("Unknown record section.");
                    uint sectionSize = BitConverter.ToUInt32(sectionHead, 16);
                    byte[] sectionData = sectionHead.Concat(reader.ReadBytes((int)sectionSize - 20)).ToArray();

                    switch (sectionType)
                    {
                        case RecordSectionType.Section0:
                            section0 = new Section0Manager(sectionData);
                            section0.ParseSections();
                            break;
                        case RecordSectionType.Section1:
                            section1 = new Section1Manager(sectionData);
                            section1.Load();
                            break;
                        case RecordSectionType.Section2:
                            // The check derives the key the patient fields are decrypted with;
                            // with a wrong key those fields are left out.
                            passwordManager.IsPasswordCorrect(section0.EncryptionSection0);
                            section2 = new Section2Manager(sectionData, passwordManager);
                            section2.ReadHeader();
                            break;
                        case RecordSectionType.Section3:
                            section3 = new Section3Manager(sectionData);
                            section3.LoadUserData();
                            break;
                        case RecordSectionType.Section4:
                            new Section4Manager(sectionData).DoNothing();
                            break;
                        case RecordSectionType.Section5:
                            if (isToReadRecordLength)
                            {
                                allocationTable = new AllocationTable();
                                allocationTable.LoadAllocationTable(fileName, (int)sectionOffset);
                            }
                            isHeaderRead = true;
                            break;
                    }
                }

                BaseDateTime = section0.RecordStartDateTime.StartDateTime;
                SampleRate = section0.Settings.ECGRecordingSampleRate;
                RecorderModel = DeviceModel = section0.Settings.RecorderModel.ToString();
                RecorderSerial = section0.Settings.RecorderSerialNumber.ToString();

                // The ECG channels are numbered in the order of their descriptors; the check in
                // section 1 makes their A/D and physical ranges equal. Physical values are in mV.
                List<Section1Descriptor> ecgDescriptors = section1.Section1Descriptors.Where(d => d.DescriptorType == Section1DescriptorType.ECG).ToList();
                Section1Descriptor ecg = ecgDescriptors[0];
                Channels = ecgDescriptors.Count;
                Resolution = ecg.A2DNumberOfBits;
                ADU2mV = ecg.A2DLSBValue * Math.Pow(10, ecg.A2DLSBScaleFactor);
                Min_mV = ecg.PhysicalMinimum * Math.Pow(10, ecg.PhysicalScaleFactor);
                Range_mV = (ecg.PhysicalMaximum - ecg.PhysicalMinimum) * Math.Pow(10, ecg.PhysicalScaleFactor);

                string value;
                if (section2.PatientInfoDetails.TryGetValue(Section2DescriptorType.ID, out value))
                    ID = value;
                if (section2.PatientInfoDetails.TryGetValue(Section2DescriptorType.FirstName, out value))
                    FirstName = value;
                if (section2.PatientInfoDetails.TryGetValue(Section2DescriptorType.LastName, out value))
                    LastName = value;
                if (section3.UserDataArray != null)
                {
                    foreach (UserData userData in section3.UserDataArray)
                    {
                        Genders gender;
                        if (userData.Type == DataType.OrderID)
                            Order = userData.Value;
                        else if (userData.Type == DataType.Sex && Enum.TryParse(userData.Value, out gender))
                            Gender = gender;
                    }
                }

                if (allocationTable != null)
                {
                    ReadSignalPackets(reader, allocationTable, ecgDescriptors, section1.Section1Descriptors);
                }
            }
        }

        /// <summary>
        /// The ECG samples go to FBuffer channel after channel, offset by the A/D minimum so that
        /// 0 stands for Min_mV; patient button presses become Symptom and pacemaker detections
        /// Pacer.
        /// </summary>
        private void ReadSignalPackets(BinaryReader reader, AllocationTable allocationTable, List<Section1Descriptor> ecgDescriptors, List<Section1Descriptor> descriptors)
        {
            List<AllocationTableIndex> indexes = allocationTable.ATSections
                .SelectMany(s => s.ATBlocks)
                .SelectMany(b => b.ATIndexes)
                .Where(i => !i.IsATBM)
                .ToList();
            SignalDataSamplesConverter converter = new SignalDataSamplesConverter();
            SignalPacketHeader header = new SignalPacketHeader();
            List<uint> symptom = new List<uint>();
            List<uint> pacer = new List<uint>();

            // The channel length must be known before the first sample is placed.
            foreach (AllocationTableIndex index in indexes.Where(i => ecgDescriptors.Any(d => d.SignalID == i.SignalID)))
            {
                ReadPacket(reader, index, header);
                ChannelLength = Math.Max(ChannelLength, header.SampleNumber + header.NumberOfSamplesInPacket);
            }
            FBuffer = new FileBuffer(Channels * ChannelLength);

            foreach (AllocationTableIndex index in indexes)
            {
                byte[] data = ReadPacket(reader, index, header);
                Section1Descriptor descriptor = descriptors.First(d => d.SignalID == header.SignalID);
                switch (descriptor.DescriptorType)
                {
                    case Section1DescriptorType.ECG:
                        long start = ecgDescriptors.IndexOf(descriptor) * ChannelLength + header.SampleNumber;
                        short[] samples = converter.GetSamples(data, header.NumberOfSamplesInPacket);
                        for (int i = 0; i < samples.Length; i++)
                        {
                            FBuffer[start + i] = (ushort)(samples[i] - descriptor.A2DMinimum);
                        }
                        break;
                    case Section1DescriptorType.Event:
                        symptom.AddRange(converter.GetUserEventSampleNumbers(data));
                        break;
                    case Section1DescriptorType.PaceMakerDetection:
                        pacer.AddRange(converter.ParseUInt32Values(data));
                        break;
                }
            }

            if (symptom.Count > 0)
                Symptom = symptom.ToArray();
            if (pacer.Count > 0)
                Pacer = pacer.ToArray();
        }

        /// <summary>
        /// Reads the packet an index points to into header and returns its data.
        /// </summary>
        private static byte[] ReadPacket(BinaryReader reader, AllocationTableIndex index, SignalPacketHeader header)
        {
            reader.BaseStream.Position = index.FilePacketOffset;
            byte[] packet = reader.ReadBytes((int)index.PacketSize);
            header.Parse(packet);
            return packet.Skip(header.SignalPacketHeaderSize).Take(header.SignalPacketDataSize).ToArray();
        }
    }
}
