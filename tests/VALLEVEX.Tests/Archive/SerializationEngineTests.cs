using System;
using System.IO;
using Archiving;
using VALLEVEX.Data.PatientManager;
using VALLEVEX.IO.Serialization;
using Xunit;

namespace VALLEVEX.Tests.Archive
{
    /// <summary>Rule: an archive file written by the engine loads back equal; its head alone gives the properties; a file without the archive header is refused.</summary>
    public class SerializationEngineTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".hl4");

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void SavedStudyLoadsBackEqualWithItsStartTimeAndAnalysedState()
        {
            Study.Analyse();
            SerializationEngine.WriteIODataFile(Study.Save(), file);

            IOData data = null;
            SerializationEngine.PopulateIOData(file, ref data);
            Study.Load(data);

            Study.AssertLoaded(data);
            IOTestData head = SerializationEngine.ReadIOTestData(file);
            Assert.Equal("P-17", head.patientPropertiesDictionary["ID"]);
            // What the records list shows of it: its start time and its status.
            Assert.Equal(Study.Start, head.BaseStartTime);
            Assert.Equal(StudyStatus.Analysed, head.studyPropertiesDictionary["Status"]);
        }

        [Fact]
        public void FileWithoutArchiveHeaderIsRefused()
        {
            File.WriteAllText(file, "<IOData>not an archive</IOData>");

            Assert.Null(SerializationEngine.ReadIOTestData(file));
            Assert.ThrowsAny<Exception>(() => SerializationEngine.ReadIOData(file));
        }
    }
}
