using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using VALLEVEX.IO.NR_Recorder.Record;
using VALLEVEX.IO.NR_Recorder.Record.AES;
using VALLEVEX.IO.NR_Recorder.Record.Section2;

namespace VALLEVEX.IO.NR_Recorder.Setup
{
    /// <summary>
    /// Writes the setup of a new NR recording: the recorder settings, the patient details and the
    /// user data, as a configuration file put on the recorder's drive or sent over Bluetooth.
    /// The file is built like a record's header: sections 0, 2 and 3, each opened by its 16-byte
    /// identifier (Lookups.LookupTable) and its uint32 length, head included.
    ///   Section 0: ushort count, then per setting ushort descriptor, ushort length (6), ushort value.
    ///   Section 2: the 16-byte random vector the patient details are encrypted with, ushort count,
    ///              then per detail ushort descriptor, ushort length (head included) and the
    ///              encrypted detail (AESManager.EncryptPatientInfo).
    ///   Section 3: the user data as XML (UserDataSerializer).
    /// </summary>
    public class NR_RecorderSetupWriter
    {
        /// <summary>
        /// Name of the configuration file on the recorder's drive. A stand-in value, like the
        /// record names of NR_RecorderDataReader: the recorder's own name must be put here.
        /// </summary>
        public const string FullFileName = "SETUP.CFG";

        public List<KeyValuePair<RecorderSettingsDescriptors, ushort>> RecorderSettings { get; set; }

        public NR_RecorderSetupWriter()
        {
            RecorderSettings = new List<KeyValuePair<RecorderSettingsDescriptors, ushort>>();
        }

        /// <summary>
        /// Removable drives of NR recorders (by their volume label) that are ready.
        /// </summary>
        public List<DriveInfo> GetDrivesReadyToWriteSetup()
        {
            List<DriveInfo> drives = new List<DriveInfo>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.DriveType == DriveType.Removable
                    && drive.VolumeLabel.Equals(NR_RecorderDataReader.VolumeLabel, StringComparison.InvariantCultureIgnoreCase))
                {
                    drives.Add(drive);
                }
            }
            return drives;
        }

        /// <summary>
        /// Writes the configuration file to the root of the recorder's drive, replacing an earlier one.
        /// </summary>
        public void WriteConfigurationFile(List<KeyValuePair<Section2DescriptorType, string>> section2Descriptors, List<UserData> userData, DriveInfo drive)
        {
            byte[] configurationFile = CreateConfigurationFile(section2Descriptors, userData);
            File.WriteAllBytes(Path.Combine(drive.RootDirectory.FullName, FullFileName), configurationFile);
        }

        public byte[] CreateConfigurationFile(List<KeyValuePair<Section2DescriptorType, string>> section2Descriptors, List<UserData> userData)
        {
            using (MemoryStream file = new MemoryStream())
            {
                WriteSection(file, SetupSectionType.Section0, CreateSettingsSection());
                WriteSection(file, SetupSectionType.Section2, CreatePatientSection(section2Descriptors));
                WriteSection(file, SetupSectionType.Section3, new UserDataSerializer().Serialize(userData));
                return file.ToArray();
            }
        }

        private static void WriteSection(Stream file, SetupSectionType sectionType, byte[] body)
        {
            BinaryWriter writer = new BinaryWriter(file);
            for (int i = 0; i < 16; i++)
            {
                writer.Write(Lookups.LookupTable.Table[(int)sectionType, i]);
            }
            writer.Write((uint)(20 + body.Length));
            writer.Write(body);
            writer.Flush();
        }

        private byte[] CreateSettingsSection()
        {
            using (MemoryStream section = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(section);
                writer.Write((ushort)RecorderSettings.Count);
                foreach (KeyValuePair<RecorderSettingsDescriptors, ushort> setting in RecorderSettings)
                {
                    writer.Write((ushort)setting.Key);
                    writer.Write((ushort)6);
                    writer.Write(setting.Value);
                }
                writer.Flush();
                return section.ToArray();
            }
        }

        private static byte[] CreatePatientSection(List<KeyValuePair<Section2DescriptorType, string>> section2Descriptors)
        {
            byte[] randomVector = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(randomVector);
            }

            AESManager aesManager = new AESManager();
            using (MemoryStream section = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(section);
                writer.Write(randomVector);
                writer.Write((ushort)section2Descriptors.Count);
                foreach (KeyValuePair<Section2DescriptorType, string> descriptor in section2Descriptors)
                {
                    PatientInformationEncryptedDescriptor encrypted = aesManager.EncryptPatientInfo(descriptor.Value ?? string.Empty, descriptor.Key, randomVector);
                    int payloadLength = 1 + 2 + 2 + encrypted.PatientInformationData.Length;
                    writer.Write((ushort)descriptor.Key);
                    writer.Write((ushort)(4 + payloadLength));
                    writer.Write(encrypted.CodePage);
                    writer.Write(encrypted.PatientInformationDataSize);
                    writer.Write(encrypted.MagicNumber);
                    writer.Write(encrypted.PatientInformationData);
                }
                writer.Flush();
                return section.ToArray();
            }
        }
    }
}
