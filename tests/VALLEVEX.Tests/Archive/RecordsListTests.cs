using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Archiving;
using VALLEVEX.Common;
using VALLEVEX.Data;
using VALLEVEX.Data.PatientManager;
using VALLEVEX.IO.Serialization;
using Xunit;

namespace VALLEVEX.Tests.Archive
{
    /// <summary>Rule: the records list is saved encrypted and loads back equal; without a file there is no list; a source
    /// recording loaded again is matched to the study made from it.</summary>
    public class RecordsListTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void RecordsListIsSavedEncryptedAndLoadsBack()
        {
            PatientRecordsSerializer.FullPath = file;
            var records = new ObservableDictionary<string, PatientRecord>();
            records.Add("/data/Doe_0042.hl4", new PatientRecord
            {
                FileName = "/data/Doe_0042.hl4", MD5 = "050EB0C34B31EB77DF52289638C42F85", FirstName = "Jane", LastName = "Doe",
                Gender = Genders.Female, ID = "P-17", RecordDate = new DateTime(2024, 3, 1, 8, 30, 0), OrderNumber = "A1",
                Status = StudyStatus.Analysed, Duration = TimeSpan.FromHours(24)
            });

            PatientRecordsSerializer.Save(records);
            ObservableDictionary<string, PatientRecord> loaded = PatientRecordsSerializer.Load();

            Assert.DoesNotContain("Doe", Encoding.ASCII.GetString(File.ReadAllBytes(file)));
            PatientRecord record = loaded["/data/Doe_0042.hl4"];
            Assert.Equal(new object[] { "Jane", "Doe", Genders.Female, "P-17", new DateTime(2024, 3, 1, 8, 30, 0), "A1", StudyStatus.Analysed, TimeSpan.FromHours(24), "050EB0C34B31EB77DF52289638C42F85" },
                new object[] { record.FirstName, record.LastName, record.Gender, record.ID, record.RecordDate, record.OrderNumber, record.Status, record.Duration, record.MD5 });
        }

        [Fact]
        public void WithoutAFileThereIsNoList()
        {
            PatientRecordsSerializer.FullPath = file;

            Assert.Null(PatientRecordsSerializer.Load());
        }

        [Fact]
        public void StudyMadeFromTheSameSourceIsFound()
        {
            // Two studies in the records folder: an older one without the source's MD5, and one made from the source.
            string folder = Path.GetDirectoryName(file);
            var records = new ObservableDictionary<string, PatientRecord>();
            string madeFromSource = null;
            foreach (var md5 in new[] { null, "050EB0C34B31EB77DF52289638C42F85" })
            {
                string study = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".hl4");
                var properties = new Dictionary<string, object>();
                if (md5 != null)
                {
                    properties["SourceFileMD5"] = md5;
                    madeFromSource = study;
                }
                SerializationEngine.WriteIODataFile(new IOData { studyPropertiesDictionary = properties }, study);
                records.Add(study, new PatientRecord { FileName = study });
            }
            PatientRecordsSerializer.FullPath = file;
            PatientRecordsSerializer.Save(records);
            var manager = new PatientRecordsManager(folder, Path.GetFileName(file));

            try
            {
                Assert.True(manager.TryGetRecordBySourceFileMd5("050EB0C34B31EB77DF52289638C42F85", out PatientRecord found));
                Assert.Equal(madeFromSource, found.FileName);
                Assert.False(manager.TryGetRecordFromArchive("D41D8CD98F00B204E9800998ECF8427E", out found));
                Assert.Null(found);
            }
            finally
            {
                foreach (string study in records.Keys)
                    File.Delete(study);
            }
        }
    }
}
