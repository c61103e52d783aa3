using System;
using System.Collections.Generic;
using System.Linq;
using VALLEVEX.Controls.PrepareRecorderWindow;
using VALLEVEX.IO.NR_Recorder;
using VALLEVEX.IO.NR_Recorder.Record.Password;
using VALLEVEX.IO.NR_Recorder.Record.Section0.Descriptor;
using VALLEVEX.IO.NR_Recorder.Record.Section2;
using VALLEVEX.IO.NR_Recorder.Record.Section3;
using VALLEVEX.IO.NR_Recorder.Setup;
using VALLEVEX.IO.NVECGWrapper;
using Xunit;

namespace VALLEVEX.Tests.IO
{
    public class NR_RecorderSetupWriterTests
    {
        /// <summary>The sections of the file, each from its 16-byte identifier to its end, checked against the identifier of its row.</summary>
        static byte[][] Sections(byte[] file, params int[] rows)
        {
            var sections = new List<byte[]>();
            for (int offset = 0; offset < file.Length; offset += sections.Last().Length)
            {
                Assert.Equal(Enumerable.Range(0, 16).Select(i => Lookups.LookupTable.Table[rows[sections.Count], i]), file.Skip(offset).Take(16));
                sections.Add(file.Skip(offset).Take((int)BitConverter.ToUInt32(file, offset + 16)).ToArray());
            }
            Assert.Equal(rows.Length, sections.Count);
            return sections.ToArray();
        }

        [Fact]
        public void SetupFile_ReadsBackThroughTheRecordSectionReaders()
        {
            // As PatientInformationUC prepares an NR301 with the recorder page's choices, for a GDT 6302 request (no order number).
            var writer = new NR_RecorderSetupWriter();
            writer.RecorderSettings.Add(new KeyValuePair<RecorderSettingsDescriptors, ushort>(RecorderSettingsDescriptors.RecordTimeHours, 48));
            writer.RecorderSettings.Add(new KeyValuePair<RecorderSettingsDescriptors, ushort>(RecorderSettingsDescriptors.ECGRecordingSampleRate, (ushort)(int)SampleRate.FiveHundred));
            writer.RecorderSettings.Add(new KeyValuePair<RecorderSettingsDescriptors, ushort>(RecorderSettingsDescriptors.BatteryType, (ushort)RecorderInformationUC.TypeOfBattery.NiMH));
            writer.RecorderSettings.Add(new KeyValuePair<RecorderSettingsDescriptors, ushort>(RecorderSettingsDescriptors.PacemakerDetection, 1));
            byte[] file = writer.CreateConfigurationFile(
                new List<KeyValuePair<Section2DescriptorType, string>>
                {
                    new KeyValuePair<Section2DescriptorType, string>(Section2DescriptorType.LastName, "Berg"),
                    new KeyValuePair<Section2DescriptorType, string>(Section2DescriptorType.FirstName, "Anna"),
                    new KeyValuePair<Section2DescriptorType, string>(Section2DescriptorType.ID, "P-0042-XYZ")
                },
                new List<UserData> { new UserData(DataType.OrderID, string.Empty), new UserData(DataType.Sex, "Female") });

            byte[][] sections = Sections(file, 0, 2, 3);

            // A record's section 0 holds its settings 156 bytes in; the setup's right after its head.
            var settings = new SettingsDescriptors(new byte[136].Concat(sections[0]).ToArray());
            settings.ParseDescriptors();
            Assert.Equal(new object[] { 48, 500, true }, new object[] { settings.RecordTimeHours, settings.ECGRecordingSampleRate, settings.PacemakerDetection });

            // A record's section 2 has no vector of its own: its key comes from the password; here the vector is the key.
            var key = new PasswordManager();
            typeof(PasswordManager).GetProperty("CYP_KEY").SetValue(key, sections[1].Skip(20).Take(16).ToArray());
            var patient = new Section2Manager(sections[1].Take(20).Concat(sections[1].Skip(36)).ToArray(), key);
            patient.ReadHeader();
            Assert.Equal(new Dictionary<Section2DescriptorType, string>
            {
                { Section2DescriptorType.LastName, "Berg" }, { Section2DescriptorType.FirstName, "Anna" }, { Section2DescriptorType.ID, "P-0042-XYZ" }
            }, patient.PatientInfoDetails);

            var userData = new Section3Manager(sections[2]);
            userData.LoadUserData();
            Assert.Equal(new[] { "OrderID:", "Sex:Female" }, userData.UserDataArray.Select(u => u.Type + ":" + u.Value));
        }
    }
}
