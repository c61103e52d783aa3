using System;
using System.Linq;
using DataFiles;
using VALLEVEX.IO.DATRIX;
using Xunit;

namespace VALLEVEX.Tests.IO
{
    public class DatrixReaderTests
    {
        static ushort[] Samples(DatrixReader reader)
        {
            return Enumerable.Range(0, (int)(reader.Channels * reader.ChannelLength)).Select(i => reader.FBuffer[i]).ToArray();
        }

        [Fact]
        public void Vx3_ReadsFramesIntoChannelsAndTheHeaderFile()
        {
            var reader = new DatrixReader(RecordFiles.Vx3(RecordFiles.NewFolder()), true);
            using (reader.FBuffer)
            {
                Assert.Equal(DataFormat.VX3, reader.DataFormat);
                Assert.Equal(200, reader.SampleRate);
                Assert.Equal(4, reader.ChannelLength);
                Assert.Equal(new ushort[] { 1, 4, 7, 10, 2, 5, 8, 11, 3, 6, 9, 12 }, Samples(reader));
                Assert.Empty(reader.Pacer);
            }
        }

        [Fact]
        public void Vnl_ReadsBlocksIntoChannelsAndSymptomMarks()
        {
            var reader = new DatrixReader(RecordFiles.Vnl(RecordFiles.NewFolder()), true);
            using (reader.FBuffer)
            {
                Assert.Equal(DataFormat.VNL, reader.DataFormat);
                Assert.Equal(42, reader.ChannelLength);
                var samples = Samples(reader);
                for (int c = 0; c < 3; c++)
                    Assert.Equal(Enumerable.Range(0, 42).Select(k => (ushort)(c * 50 + k)), samples.Skip(c * 42).Take(42));
                Assert.Equal(new uint[] { 21 }, reader.Symptom);
            }
        }

        [Fact]
        public void Vx3Plus_Reads10BitSamplesMarksAndHeader()
        {
            var reader = new DatrixReader(RecordFiles.Vx3Plus(RecordFiles.NewFolder()), true);
            using (reader.FBuffer)
            {
                Assert.Equal(DataFormat.VX3Plus, reader.DataFormat);
                Assert.Equal(new DateTime(2023, 7, 14, 9, 30, 15), reader.BaseDateTime);
                Assert.Equal(256, reader.SampleRate);
                Assert.Equal("ANNA", reader.FirstName);
                Assert.Equal("SN-77", reader.RecorderSerial);
                Assert.Equal(10.0 / 1023, reader.ADU2mV, 9);
                Assert.Equal(new ushort[] { 564, 1, 1023, 300, 2, 0, 1000, 3, 512 }, Samples(reader));
                Assert.Equal(new uint[] { 0 }, reader.Symptom);
                Assert.Equal(new uint[] { 1 }, reader.Pacer);
            }
        }

        [Fact]
        public void ChunkedCopyPastTheEndStopsAtTheLastSample()
        {
            var target = new ushort[4];
            using (var buffer = new VALLEVEX.IO.FileBuffer(new ushort[] { 1, 2, 3, 4 }))
                Assert.True(System.Threading.Tasks.Task.Run(() => buffer.CopyTo(target, 2, 4)).Wait(5000));

            Assert.Equal(new ushort[] { 3, 4, 0, 0 }, target);
        }
    }
}
