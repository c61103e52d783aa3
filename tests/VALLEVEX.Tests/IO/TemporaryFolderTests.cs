using System;
using System.IO;
using VALLEVEX.IO;
using Xunit;

namespace VALLEVEX.Tests.IO
{
    /// <summary>Rule: a reader writes its samples into the temporary folder that the program makes at start (App.OnStartup).</summary>
    public class TemporaryFolderTests
    {
        [Fact]
        public void FolderMadeAtStart_LetsAReaderRead()
        {
            string file = RecordFiles.Hlt(RecordFiles.NewFolder(), 200);
            string name = FileHelper.TemporaryFolderName;
            // As on a new machine, the folder does not exist before the start (a folder of this test's own).
            FileHelper.TemporaryFolderName += Guid.NewGuid().ToString("N");
            string folder = FileHelper.GetTempFolderName();
            try
            {
                FileHelper.CleanTemporaryFiles();

                var reader = new DataFileReader(file, true);
                using (reader.FBuffer)
                    Assert.Equal(new ushort[] { 10, 11 }, new[] { reader.FBuffer[0], reader.FBuffer[1] });
            }
            finally
            {
                FileHelper.TemporaryFolderName = name;
                Directory.Delete(folder, true);
            }
        }
    }
}
