using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using QUADEBEX.Data;
using QUADEBEX.Handlers;

namespace QUADEBEX.IO {
    /// <summary>
    /// While started, scans Settings.GDTDirectory at once and then every ImportScanPerioudInSeconds
    /// for files named DeviceToken + EDPToken (receiver, then sender) with the static extension
    /// when one is used, otherwise with any extension. Each record that passes the import checks
    /// is raised through DataHandlers.ImportComplete on the timer thread. A file is deleted once
    /// read, unless a record came back unhandled: then it is read again on the next scan. Failures
    /// go to ErrorHandlers as critical GDTExceptions.
    /// </summary>
    public static class ImportManager {
        private static readonly object _ScanRoot = new object();
        private static readonly ScanTimer _Timer = new ScanTimer(Scan, () => Settings.ImportScanPerioudInSeconds);

        /// <summary>
        /// Starting again while started only brings the next scan forward.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void Start() {
            _Timer.Start();
        }

        /// <summary>
        /// A scan that is already running finishes; no further scan starts.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void Stop() {
            _Timer.Stop();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void Scan() {
            lock (_ScanRoot) {
                try {
                    string pattern = Settings.DeviceToken + Settings.EDPToken + "." + (Settings.IsUsingStaticExtension ? Settings.StaticExtension : "*");
                    string[] fileNames = Directory.GetFiles(Settings.GDTDirectory, pattern);
                    Array.Sort(fileNames, StringComparer.Ordinal);
                    foreach (string fileName in fileNames) { ImportFile(fileName); }
                } catch (Exception e) {
                    ErrorHandlers.GDTExceptionHandlerRaise(new GDTException("GDT import scan failed: " + e.Message, e, GDTExceptionType.Critical));
                }
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void ImportFile(string fileName) {
            FileStream fileStream;
            try {
                fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
            } catch (IOException) {
                // The sender is still writing it; a later scan reads it.
                return;
            }
            bool handled = true;
            try {
                List<FieldsCollection> records = Reader.ReadFile(fileStream, Settings.GDTEncoding);
                if (records == null) { throw new GDTException("Not a GDT file: " + fileName, null, GDTExceptionType.Critical); }
                foreach (FieldsCollection record in records) {
                    if (!IsAccepted(record)) {
                        ErrorHandlers.GDTExceptionHandlerRaise(new GDTException("GDT record refused by the import checks: " + fileName, null, GDTExceptionType.Critical));
                        continue;
                    }
                    handled &= DataHandlers.ImportCompleteRaise(record);
                }
            } catch (Exception e) {
                ErrorHandlers.GDTExceptionHandlerRaise(e as GDTException ?? new GDTException("GDT import failed: " + e.Message, e, GDTExceptionType.Critical));
            } finally {
                fileStream.Dispose();
            }
            if (handled) { File.Delete(fileName); }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static bool IsAccepted(FieldsCollection record) {
            if (!record.IsValidImport) { return false; }
            if (Settings.IsValidatingReceiverGDTID && record.GetFirstFieldValueByFK(FK.ReceiverGDTID) != Settings.ReceiverGDTID) { return false; }
            if (Settings.IsValidatingSenderGDTID && record.GetFirstFieldValueByFK(FK.SenderGDTID) != Settings.SenderGDTID) { return false; }
            return true;
        }
    }
}
