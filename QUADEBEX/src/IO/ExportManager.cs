using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using QUADEBEX.Data;
using QUADEBEX.Handlers;

namespace QUADEBEX.IO {
    /// <summary>
    /// Queues records as files in Settings.GDTQueueDirectory and writes them, oldest first, into
    /// Settings.GDTDirectory as EDPToken + DeviceToken (receiver, then sender) with the static
    /// extension, or else the first free number from 001 to 999. A file that is still there has
    /// not been read by the practice software, so it is never overwritten: the record waits in the
    /// queue. While started, the queue is written at once and then every
    /// ExportScanPerioudInSeconds. A record that fails goes to ErrorHandlers and stays queued.
    /// </summary>
    public static class ExportManager {
        private const string QueueExtension = ".queue";
        private static readonly object _QueueRoot = new object();
        private static readonly ScanTimer _Timer = new ScanTimer(PurgeExportQueue, () => Settings.ExportScanPerioudInSeconds);

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void Start() {
            _Timer.Start();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void Stop() {
            _Timer.Stop();
        }

        /// <summary>
        /// Throws a critical GDTException for a set that is not a valid export, so only writable
        /// records reach the queue.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void ExportOrderToQueue(FieldsCollection transferSet) {
            if (!transferSet.IsValidExport) { throw new GDTException("GDT process set passed was not a compatible type.", null, GDTExceptionType.Critical); }
            lock (_QueueRoot) {
                // Named by time, so the name order is the queue order.
                long ticks = DateTime.UtcNow.Ticks;
                while (File.Exists(GetQueueFileName(ticks))) { ticks++; }
                using (FileStream fileStream = new FileStream(GetQueueFileName(ticks), FileMode.CreateNew)) {
                    new BinaryFormatter().Serialize(fileStream, transferSet);
                }
            }
        }

        /// <summary>
        /// Writes the queue out now, whether or not the manager is started.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void PurgeExportQueue() {
            lock (_QueueRoot) {
                string[] queueFileNames;
                try {
                    queueFileNames = Directory.GetFiles(Settings.GDTQueueDirectory, "*" + QueueExtension);
                } catch (Exception e) {
                    ErrorHandlers.GDTExceptionHandlerRaise(new GDTException("GDT export failed: " + e.Message, e, GDTExceptionType.Critical));
                    return;
                }
                Array.Sort(queueFileNames, StringComparer.Ordinal);
                // A record that fails is reported and stays queued; the records after it still go out.
                foreach (string queueFileName in queueFileNames) {
                    string fileName = GetExportFileName();
                    if (fileName == null) { return; }
                    try {
                        FieldsCollection transferSet;
                        using (FileStream fileStream = File.OpenRead(queueFileName)) {
                            transferSet = (FieldsCollection)new BinaryFormatter().Deserialize(fileStream);
                        }
                        Writer.WriteFile(transferSet, fileName, Settings.GDTEncoding);
                        File.Delete(queueFileName);
                    } catch (Exception e) {
                        ErrorHandlers.GDTExceptionHandlerRaise(new GDTException("GDT export failed: " + e.Message, e, GDTExceptionType.Critical));
                    }
                }
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static string GetQueueFileName(long ticks) {
            return Path.Combine(Settings.GDTQueueDirectory, ticks.ToString("D19") + QueueExtension);
        }

        /// <summary>
        /// Null when every name the settings allow is taken.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static string GetExportFileName() {
            string baseName = Path.Combine(Settings.GDTDirectory, Settings.EDPToken + Settings.DeviceToken + ".");
            if (Settings.IsUsingStaticExtension) {
                return File.Exists(baseName + Settings.StaticExtension) ? null : baseName + Settings.StaticExtension;
            }
            for (int number = 1; number <= 999; number++) {
                if (!File.Exists(baseName + number.ToString("000"))) { return baseName + number.ToString("000"); }
            }
            return null;
        }
    }
}
