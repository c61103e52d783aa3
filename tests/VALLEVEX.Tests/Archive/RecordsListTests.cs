using System;
using System.IO;
using System.Text;
using VALLEVEX.Common;
using VALLEVEX.Data;
using VALLEVEX.Data.PatientManager;
using Xunit;

namespace VALLEVEX.Tests.Archive
{
    /// <summary>Rule: the records list is saved encrypted and loads back equal; without a file there is no list.</summary>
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
    }
}
