using System;
using System.Linq;
using VALLEVEX.Data;
using VALLEVEX.IO.NR_Recorder.Record;
using Xunit;

namespace VALLEVEX.Tests.IO
{
    public class NR_RecorderDataReaderTests
    {
        [Fact]
        public void Record_ReadsChannelsStartTimeAndEvents()
        {
            var reader = new NR_RecorderDataReader(RecordFiles.Nr(RecordFiles.NewFolder()), true, true);
            using (reader.FBuffer)
            {
                Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 30), reader.BaseDateTime);
                Assert.Equal(3, reader.Channels);
                Assert.Equal(250, reader.SampleRate);
                Assert.Equal("NR314", reader.DeviceModel);
                Assert.Equal(0.005, reader.ADU2mV, 9);
                Assert.Equal(-10.24, reader.Min_mV, 9);
                Assert.Equal(8, reader.ChannelLength);
                for (int c = 0; c < 3; c++)
                    Assert.Equal(RecordFiles.NrEcg[c].Select(s => (ushort)(s + 2048)), Enumerable.Range(0, 8).Select(k => reader.FBuffer[c * 8 + k]));
                Assert.Equal(new uint[] { 3 }, reader.Symptom);
                Assert.Equal("A-17", reader.Order);
                Assert.Equal(Genders.Female, reader.Gender);
            }
        }

        [Fact]
        public void Record_LoadsWholeThroughTheDownloadsConstructorForm()
        {
            // ReaderAccessors.LoadRecord makes the downloaded record's reader with (fileName, addToPatientList).
            var reader = (NR_RecorderDataReader)Activator.CreateInstance(typeof(NR_RecorderDataReader), RecordFiles.Nr(RecordFiles.NewFolder()), true);
            using (reader.FBuffer)
            {
                Assert.Equal(8, reader.ChannelLength);
                Assert.Equal(new uint[] { 3 }, reader.Symptom);
            }
        }
    }
}
