using System;
using System.Linq;
using VALLEVEX.Data;
using VALLEVEX.IO;
using Xunit;

namespace VALLEVEX.Tests.IO
{
    public class HltReaderTests
    {
        [Fact]
        public void Hlt_ReadsHeaderAndFramesIntoChannels()
        {
            var reader = new DataFileReader(RecordFiles.Hlt(RecordFiles.NewFolder(), 200), true);
            using (reader.FBuffer)
            {
                Assert.Equal(new object[] { 2, 200, 4L, new DateTime(2024, 5, 6, 7, 8, 9) },
                    new object[] { reader.Channels, reader.SampleRate, reader.ChannelLength, reader.BaseDateTime });
                Assert.Equal(new object[] { "ANNA", "BERG", "P-7", new DateTime(1970, 1, 2), Genders.Female, 61, "H3", "SN-9" },
                    new object[] { reader.FirstName, reader.LastName, reader.ID, reader.DOB, reader.Gender, reader.Weight, reader.RecorderModel, reader.RecorderSerial });
                Assert.Equal(new ushort[] { 10, 11, 12, 13, 100, 101, 102, 103 },
                    Enumerable.Range(0, 8).Select(i => reader.FBuffer[i]).ToArray());
            }
        }

        [Fact]
        public void HltAbove256Hz_IsRefused()
        {
            string file = RecordFiles.Hlt(RecordFiles.NewFolder(), 500);

            Assert.Throws<NotSupportedException>(() => new DataFileReader(file, true));
        }

        [Fact]
        public void Hlt_LongCountTakesEachOfItsBytes()
        {
            var bytes = new byte[22];
            bytes[2] = bytes[3] = 0xFF;
            bytes[5] = bytes[6] = 1;

            int count = new VALLEVEX.IO.HLT.FileFormatHolter("").getCount(18, 2, new System.IO.BinaryReader(new System.IO.MemoryStream(bytes)));

            Assert.Equal(0x010100, count);
        }
    }
}
