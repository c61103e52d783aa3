using System;
using System.IO;
using System.Linq;
using DataFiles;
using VALLEVEX.IO;
using VALLEVEX.IO.NR_Recorder.Record;
using VALLEVEX.IO.Tordalin;
using Xunit;

namespace VALLEVEX.Tests.IO
{
    public class ReaderErrorTests
    {
        // The readers are made as the program makes them, by type and arguments.
        static void Read(Type reader, string file)
        {
            object[] args = reader == typeof(NR_RecorderDataReader) ? new object[] { file, true, true } : new object[] { file, true };
            Activator.CreateInstance(reader, args);
        }

        [Theory]
        [InlineData(typeof(DatrixReader))]
        [InlineData(typeof(NR_RecorderDataReader))]
        [InlineData(typeof(TordalinDataReader))]
        [InlineData(typeof(DataFileReader))]
        public void UnknownFile_IsRefused(Type reader)
        {
            string file = RecordFiles.Write(RecordFiles.NewFolder(), "unknown.bin", Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray());
            Assert.ThrowsAny<Exception>(() => Read(reader, file));
        }

        [Theory]
        [InlineData(typeof(DatrixReader))]
        [InlineData(typeof(NR_RecorderDataReader))]
        [InlineData(typeof(TordalinDataReader))]
        [InlineData(typeof(DataFileReader))]
        public void TruncatedRecord_IsRefused(Type reader)
        {
            string folder = RecordFiles.NewFolder();
            string file = reader == typeof(DatrixReader) ? RecordFiles.Vx3Plus(folder) : reader == typeof(TordalinDataReader) ? RecordFiles.Tordalin(folder, "")
                : reader == typeof(DataFileReader) ? RecordFiles.Hlt(folder, 200) : RecordFiles.Nr(folder);
            // For VX3Plus it is the header file that is cut short.
            string cut = reader == typeof(DatrixReader) ? Path.Combine(folder, "66398") : file;
            File.WriteAllBytes(cut, File.ReadAllBytes(cut).Take(40).ToArray());
            Assert.ThrowsAny<Exception>(() => Read(reader, file));
        }
    }
}
