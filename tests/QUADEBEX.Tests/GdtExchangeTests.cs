using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using QUADEBEX;
using QUADEBEX.Data;
using QUADEBEX.Handlers;
using QUADEBEX.IO;
using Xunit;

// Settings and the managers are static and process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUADEBEX.Tests
{
    public class GdtExchangeTests : IDisposable
    {
        private static readonly Encoding CodePage437 = Encoding.GetEncoding(437);
        private readonly string root = Path.Combine(Path.GetTempPath(), "quadebex-" + Guid.NewGuid().ToString("N"));

        public GdtExchangeTests()
        {
            Settings.GDTDirectory = Directory.CreateDirectory(Path.Combine(root, "gdt")).FullName;
            Settings.GDTQueueDirectory = Directory.CreateDirectory(Path.Combine(root, "queue")).FullName;
            Settings.GDTEncoding = CodePage437;
            Settings.DeviceToken = "GA";
            Settings.EDPToken = "HA";
            Settings.IsUsingStaticExtension = true;
            Settings.StaticExtension = "GDT";
            Settings.ImportScanPerioudInSeconds = 1;
            Settings.ExportScanPerioudInSeconds = 1;
        }

        public void Dispose()
        {
            ImportManager.Stop();
            ExportManager.Stop();
            Directory.Delete(root, true);
        }

        private static string Line(string code, string value)
        {
            return (3 + 4 + value.Length + 2).ToString("000") + code + value + "\r\n";
        }

        // A record with a correct 8100 length: 14 is the length line with its five digits.
        private static string Record(string sentenceType, params string[] codesAndValues)
        {
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < codesAndValues.Length; i += 2)
                body.Append(Line(codesAndValues[i], codesAndValues[i + 1]));
            string head = Line("8000", sentenceType);
            return head + Line("8100", (head.Length + 14 + body.Length).ToString("00000")) + body;
        }

        private string WriteGdtFile(string name, string text)
        {
            string path = Path.Combine(Settings.GDTDirectory, name);
            File.WriteAllText(path, text, CodePage437);
            return path;
        }

        private static List<FieldsCollection> Read(string path, Encoding encoding)
        {
            using (FileStream stream = File.OpenRead(path))
                return Reader.ReadFile(stream, encoding);
        }

        private static void WaitUntil(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(20);
        }

        [Fact]
        public void Reader_ReadsTwoCrLfRecordsInCodePage437()
        {
            string path = WriteGdtFile("GAHA.GDT",
                Record("6301", "9218", "02.10", "3000", "1234", "3101", "Müller", "3102", "Hans")
                + Record("6311", "3000", "5678"));

            List<FieldsCollection> records = Read(path, CodePage437);

            Assert.Equal(2, records.Count);
            Assert.Equal(FK.SentenceType6301, DefaultFieldsCollection.GetFieldFKByCode(records[0].GDTSentenceType));
            Assert.Equal("Müller", records[0].GetFirstFieldValueByFK(FK.PatientLastName));
            Assert.Equal("Hans", records[0].GetFirstFieldValueByFK(FK.PatientFirstName));
            Assert.Equal(6, records[0].Count);
            Assert.True(records[0].IsValidImport);
            Assert.Equal("6311", records[1].GDTSentenceType);
            Assert.Equal("5678", records[1].GetFirstFieldValueByFK(FK.PatientID));
        }

        [Fact]
        public void ImportManager_RaisesImportCompleteForAFileInTheGdtDirectory()
        {
            string path = WriteGdtFile("GAHA.GDT", Record("6302", "3000", "1234", "3102", "Hans"));
            FieldsCollection imported = null;
            ManualResetEventSlim raised = new ManualResetEventSlim();
            EventHandler<DataHandlers.ImportEventArgs> handler = (sender, e) =>
            {
                imported = e.ParsedFieldsCollection;
                e.Handled = true;
                raised.Set();
            };
            DataHandlers.ImportComplete += handler;
            try
            {
                ImportManager.Start();
                Assert.True(raised.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("6302", imported.GDTSentenceType);
                Assert.Equal("1234", imported.GetFirstFieldValueByFK(FK.PatientID));
                WaitUntil(() => !File.Exists(path));
                Assert.False(File.Exists(path));
            }
            finally
            {
                ImportManager.Stop();
                DataHandlers.ImportComplete -= handler;
            }
        }

        [Fact]
        public void ExportManager_WritesAQueuedRecordIntoTheGdtDirectory()
        {
            Settings.IsUsingStaticExtension = false;
            FieldsCollection record = new FieldsCollection(FK.SentenceType6310, "02.10", "1234", DeviceValues.EKG04);
            record.Add(new Field(FK.PatientFirstName) { Value = "Hans" });

            ExportManager.ExportOrderToQueue(record);
            ExportManager.Start();
            WaitUntil(() => Directory.GetFiles(Settings.GDTQueueDirectory).Length == 0);

            string path = Path.Combine(Settings.GDTDirectory, "HAGA.001");
            Assert.True(File.Exists(path));
            FieldsCollection written = Assert.Single(Read(path, CodePage437));
            Assert.Equal("6310", written.GDTSentenceType);
            Assert.Equal("1234", written.GetFirstFieldValueByFK(FK.PatientID));
            Assert.Equal("EKG04", written.GetFirstFieldValueByFK(FK.Device_and_method));
            Assert.Equal("Hans", written.GetFirstFieldValueByFK(FK.PatientFirstName));
        }

        [Fact]
        public void ExportManager_KeepsADamagedQueueFileAndStillWritesTheRecordsAfterIt()
        {
            File.WriteAllBytes(Path.Combine(Settings.GDTQueueDirectory, "0000000000000000000.queue"), new byte[] { 1, 2, 3 });
            ExportManager.ExportOrderToQueue(new FieldsCollection(FK.SentenceType6310, "02.10", "1234", DeviceValues.EKG04));
            int errors = 0;
            EventHandler count = (sender, e) => errors++;
            ErrorHandlers.GDTExceptionHandler += count;
            try
            {
                ExportManager.PurgeExportQueue();
            }
            finally
            {
                ErrorHandlers.GDTExceptionHandler -= count;
            }

            Assert.Equal(1, errors);
            Assert.Single(Directory.GetFiles(Settings.GDTQueueDirectory));
            Assert.Equal("1234", Assert.Single(Read(Path.Combine(Settings.GDTDirectory, "HAGA.GDT"), CodePage437)).GetFirstFieldValueByFK(FK.PatientID));
        }

        [Fact]
        public void Reader_ReturnsNullForABadLengthPrefix()
        {
            string path = WriteGdtFile("GAHA.GDT", "x138000" + "6301\r\n");

            Assert.Null(Read(path, CodePage437));
        }

        [Fact]
        public void Reader_RefusesAMultiByteEncoding()
        {
            string path = WriteGdtFile("GAHA.GDT", Record("6301", "3000", "1234"));

            GDTException refused = Assert.Throws<GDTException>(() => Read(path, Encoding.UTF8));
            Assert.Equal(GDTExceptionType.Critical, refused.ExceptionType);
        }

        [Fact]
        public void ExportManager_RefusesAnInvalidSet()
        {
            FieldsCollection withoutPatientId = new FieldsCollection(FK.SentenceType6310, "02.10", "", DeviceValues.EKG04);

            Assert.Throws<GDTException>(() => ExportManager.ExportOrderToQueue(withoutPatientId));
            Assert.Empty(Directory.GetFiles(Settings.GDTQueueDirectory));
        }
    }
}
