using System;
using VALLEVEX.IO.Tordalin;
using Xunit;

namespace VALLEVEX.Tests.IO
{
    public class TordalinDataReaderTests
    {
        [Theory]
        [InlineData("", false)]
        [InlineData(Constants.Key, true)]
        public void Record_ReadsSamplesMarksAndProfileThroughEcgLib(string key, bool encrypted)
        {
            var reader = new TordalinDataReader(RecordFiles.Tordalin(RecordFiles.NewFolder(), key), true);
            using (reader.FBuffer)
            {
                Assert.Equal(encrypted, reader.IsEncrypted);
                Assert.Equal(3, reader.Channels);
                Assert.Equal(250, reader.SampleRate);
                Assert.Equal(RecordFiles.TordalinLength, reader.ChannelLength);
                Assert.Equal(0.0025, reader.ADU2mV, 9);
                foreach (int k in new[] { 0, 4095, 4096, RecordFiles.TordalinLength - 1 })
                    for (int c = 0; c < 3; c++)
                        Assert.Equal(RecordFiles.TordalinSample(c, k), reader.FBuffer[c * RecordFiles.TordalinLength + k]);
                Assert.Equal(new uint[] { 100 }, reader.Pacer);
                Assert.Equal(new uint[] { 200 }, reader.Symptom);
                Assert.Equal("TX-1", reader.RecorderModel);
                Assert.Equal("P42", reader.ID);
                Assert.Equal(new DateTime(1980, 2, 3), reader.DOB);
                Assert.Equal(DateTime.MinValue.AddSeconds(3600), reader.BaseDateTime);
            }
        }
    }
}
