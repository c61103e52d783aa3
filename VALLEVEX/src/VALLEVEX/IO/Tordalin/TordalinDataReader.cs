/*
 * Opens a Tordalin ECG record through the native ECGLIB functions and fills the inherited
 * DataReader fields from it. The constructor drives everything. RecordOpen gets a record handle,
 * falling back to an encrypted open or to an interactive backup-and-repair. The first signal
 * stream's layout and samples then go into FBuffer, and its annotation streams supply recorder and
 * patient profile strings, pacer spike positions and patient event positions. Record, directory
 * and stream handles are closed in finally blocks in reverse order of opening, and a stream handed
 * to AnnotationStreamReadProfiles is closed by that method, not by its caller.
 */
using VALLEVEX.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
namespace VALLEVEX.IO.Tordalin
{
    /// <summary>
    /// All reading happens in the constructor, so a constructed instance already holds samples and
    /// annotations. A failed open or a declined repair comes out of the constructor as an
    /// exception.
    /// </summary>
    [Serializable]
    class TordalinDataReader : DataReader
    {
        /// <summary>
        /// Extension of a Tordalin record. A stand-in value: the recorder's own extension must be
        /// put here.
        /// </summary>
        public const string FileExtention = ".ecg";

        /// <summary>
        /// Set to true only when the plain open fails with last error 8 and the keyed RecordOpenEx
        /// then succeeds.
        /// </summary>
        public bool IsEncrypted = false;
        readonly bool DontUse9Leads = false;

        /// <summary>
        /// Reads the record fileName: its first signal stream's layout and samples, then its
        /// annotation streams.
        /// </summary>
        public TordalinDataReader(string fileName, bool addToPatientList)
            : base(fileName)
        {
            // The handle is passed by ref so RecordOpen, or AskToRepairRecord when it reopens
            // after a repair, can fill it in. A failure there throws before the try, so the record
            // close below runs only for an opened record.
            IntPtr record = IntPtr.Zero;
            RecordOpen(ref record);
            try
            {
                // Opens the first directory entry flagged as a signal stream, read-only. A zero
                // handle throws a plain "File" exception, and the outer finally still closes the
                // record.
                IntPtr signalStream = NativeMethods.ECGLIB_SignalStreamOpen(record, GetSignalStreamName(record), NativeConstants.ECGLIB_READ);
                if (signalStream == IntPtr.Zero)
                {
                    throw new Exception("File");
                }
                try
                {
                    // AnnotationStreamOpen opens its annotation streams on this same signal stream
                    // handle, so it has to run before the stream is closed below.
                    SignalStreamRead(signalStream);
                    AnnotationStreamOpen(ref signalStream);
                }
                finally
                {
                    NativeMethods.ECGLIB_SignalStreamClose(signalStream);
                }
            }
            finally
            {
                NativeMethods.ECGLIB_RecordClose(record);
            }
        }

        /// <summary>
        /// The name of the first signal stream in the record's directory.
        /// </summary>
        string GetSignalStreamName(IntPtr record)
        {
            // Stays null if no directory entry carries the signal-stream flag.
            string name = null;
            IntPtr dir = NativeMethods.ECGLIB_DirectoryOpen(record);
            try
            {
                // The do-while tests the entry the directory is on before ECGLIB_DirectoryNext
                // moves on. The loop ends at the first signal-stream entry or when Next returns 0.
                do
                {
                    if ((NativeMethods.ECGLIB_DirectoryGetFlags(dir) & NativeConstants.ECGLIB_FLAGS_SIGNALSTREAM) != 0)
                    {
                        // The stream name is decoded as ANSI, unlike the profile strings, which go
                        // through StringFromNativeUtf8.
                        name = Marshal.PtrToStringAnsi(NativeMethods.ECGLIB_DirectoryGetName(dir));
                        break;
                    }
                }
                while (NativeMethods.ECGLIB_DirectoryNext(dir) != 0);
            }
            finally
            {
                NativeMethods.ECGLIB_DirectoryClose(dir);
            }
            return name;
        }

        /// <summary>
        /// Takes the stream's layout and scale, then copies its samples into FBuffer channel after
        /// channel. Each read gives up to chunk samples of every channel, one channel after
        /// another.
        /// </summary>
        unsafe void SignalStreamRead(IntPtr signalStream)
        {
            // Samples per channel asked for in each native read.
            const int chunk = 4096;
            int readCount;
            long position = 0;

            Channels = NativeMethods.ECGLIB_SignalStreamGetNumberOfChannels(signalStream);
            // The native rate is fixed point scaled by 65536, so 16,384,000 becomes 250 Hz. Any
            // fraction is dropped: 250.5 Hz (16,416,768) reads as 250.
            SampleRate = (int)(NativeMethods.ECGLIB_SignalStreamGetSampleRateX65536(signalStream) / 65536);
            Resolution = NativeMethods.ECGLIB_SignalStreamGetResolution(signalStream);
            ChannelLength = NativeMethods.ECGLIB_SignalStreamLength(signalStream);
            // Physical values are in mV: ADU 0 gives Min_mV, the highest ADU the top of the range.
            Min_mV = NativeMethods.ECGLIB_SignalStreamADUToPhys(signalStream, 0);
            // Physical value of ADU 1 minus that of ADU 0, the mV per ADU step. If ADU 0 maps to
            // -5 mV and ADU 1 to -4.995 mV, ADU2mV is 0.005.
            ADU2mV = NativeMethods.ECGLIB_SignalStreamADUToPhys(signalStream, 1) - Min_mV;
            // Spans ADU 0 to the top code 2^Resolution - 1. With Resolution 12 that is ADU 4095,
            // so Range_mV is phys(4095) minus Min_mV.
            Range_mV = NativeMethods.ECGLIB_SignalStreamADUToPhys(signalStream, Math.Pow(2, Resolution) - 1) - Min_mV;

            // Sized for every sample of every channel: 3 channels of 1,000,000 samples need
            // 3,000,000 values.
            FBuffer = new FileBuffer(Channels * ChannelLength);
            // Holds one chunk of all channels, chunk * Channels values (12,288 ushorts for 3
            // channels). It is pinned by fixed so the native read can write into it directly.
            ushort[] buffer = new ushort[chunk * Channels];
            fixed (ushort* pBuffer = buffer)
            {
                // readCount is the number of samples per channel in this read, at most chunk. The
                // loop stops once the native read returns 0 or less.
                while ((readCount = NativeMethods.ECGLIB_SignalStreamRead(signalStream, pBuffer, chunk)) > 0)
                {
                    FBuffer.SetFromTordalinBuffer(buffer, position, Channels, readCount, (uint)ChannelLength);
                    // position counts samples per channel, not total values: after two full reads
                    // it is 8192 whatever the channel count.
                    position += readCount;
                }
            }
        }

        
        /// <summary>
        /// Sets BaseDateTime from the signal stream's local start time. It then reads three
        /// optional annotation streams off the same signal stream: profile strings from
        /// "signal.time", pacer spikes from "DTversion.1.0" into Pacer, and patient events from
        /// "ED_Diagnosis.1.0" into Symptom. A stream that fails to open is skipped, and its fields
        /// are left as they were.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AnnotationStreamOpen(ref IntPtr signalStream)
        {
            TimeSpan signalOffset;
            IntPtr annotationStream;
            signalOffset = TimeSpan.FromSeconds(NativeMethods.ECGLIB_SignalStreamGetStartTimeLocal(signalStream));
            // BaseDateTime is year 1, midnight, plus the start time in seconds, so the native
            // value is counted from 0001-01-01. For example, 86,400 gives 0001-01-02.
            BaseDateTime = DateTime.Parse("0001-01-01 00:00:00.0000000");
            BaseDateTime = BaseDateTime.Add(signalOffset);

            annotationStream = NativeMethods.ECGLIB_AnnotationStreamOpen(signalStream, "signal.time", NativeConstants.ECGLIB_READ);
            if (annotationStream != IntPtr.Zero)
            {
                // No close follows here, because AnnotationStreamReadProfiles closes this stream
                // in its own finally.
                AnnotationStreamReadProfiles(ref annotationStream);
            }

            annotationStream = NativeMethods.ECGLIB_AnnotationStreamOpen(signalStream, "DTversion.1.0", NativeConstants.ECGLIB_READ);
            if (annotationStream != IntPtr.Zero)
            {
                try
                {
                    IntPtr nextAnn;
                    uint sample;
                    int type;
                    // The count is known only once the stream is exhausted, so positions are
                    // gathered in a list and copied to an array afterwards.
                    LinkedList<uint> PacerLL = new LinkedList<uint>();
                    while ((nextAnn = NativeMethods.ECGLIB_AnnotationStreamRead(annotationStream)) != IntPtr.Zero)
                    {
                        sample = NativeMethods.ECGLIB_AnnotationGetSample(nextAnn);

                        type = NativeMethods.ECGLIB_AnnotationGetType(nextAnn);

                        // Only pacer spike annotations are kept as pacemaker marks, in stream order.
                        if (type == NativeConstants.ECGLIB_PACER_SPIKE)
                        {
                            PacerLL.AddLast(sample);
                        }
                        // Every annotation read is closed, whether it was kept or not.
                        NativeMethods.ECGLIB_AnnotationClose(nextAnn);
                    }
                    // If the stream opens but holds no pacer spikes, Pacer becomes an empty array
                    // rather than staying unset.
                    Pacer = new uint[PacerLL.Count];
                    PacerLL.CopyTo(Pacer, 0);
                    PacerLL.Clear();
                }
                finally
                {
                    NativeMethods.ECGLIB_AnnotationStreamClose(annotationStream);
                }
            }
            // The variable is reused here; the pacer stream was already closed in its finally.
            annotationStream = NativeMethods.ECGLIB_AnnotationStreamOpen(signalStream, "ED_Diagnosis.1.0", NativeConstants.ECGLIB_READ);
            if (annotationStream != IntPtr.Zero)
            {
                try
                {
                    IntPtr nextAnn;
                    uint sample;
                    int type;
                    LinkedList<uint> diag = new LinkedList<uint>();
                    while ((nextAnn = NativeMethods.ECGLIB_AnnotationStreamRead(annotationStream)) != IntPtr.Zero)
                    {
                        sample = NativeMethods.ECGLIB_AnnotationGetSample(nextAnn);
                        type = NativeMethods.ECGLIB_AnnotationGetType(nextAnn);
                        // Only patient event annotations are kept as event marks, in stream order.
                        if (type == NativeConstants.ECGLIB_PATIENT_EVENT)
                        {
                            diag.AddLast(sample);
                        }
                        NativeMethods.ECGLIB_AnnotationClose(nextAnn);
                    }
                    // As with Pacer, an opened stream with no patient events gives an empty
                    // Symptom array.
                    Symptom = new uint[diag.Count];
                    diag.CopyTo(Symptom, 0);
                    diag.Clear();
                }
                finally
                {
                    NativeMethods.ECGLIB_AnnotationStreamClose(annotationStream);
                }
            }
        }
        /// <summary>
        /// Reads recorder and patient profile strings from the annotation stream into the base
        /// fields, one key at a time, through a single pinned 80-byte buffer. The stream is closed
        /// in the finally whatever happens.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe void AnnotationStreamReadProfiles(ref IntPtr annotationStream)
        {
            try
            {
                // This capacity is handed to the native call for every key, and each read
                // overwrites the same buffer.
                ushort bufferSize = 80;
                byte[] profileBuffer = new byte[bufferSize];

                fixed (byte* pProfileBuffer = profileBuffer)
                {
                    // The result lands in the pinned buffer, not in a return value; "" and 0 are
                    // passed as the remaining arguments.
                    NativeMethods.ECGLIB_AnnotationStreamReadProfileString(
                        annotationStream,
                        "recorder.model",
                        "",
                        0,
                        pProfileBuffer,
                        bufferSize
                        );
                    // RecorderModel and DeviceModel both take the model string.
                    RecorderModel = DeviceModel = StringFromNativeUtf8((IntPtr)pProfileBuffer);
                    NativeMethods.ECGLIB_AnnotationStreamReadProfileString(
                        annotationStream,
                        "recorder.serial",
                        "",
                        0,
                        pProfileBuffer,
                        bufferSize
                        );
                    RecorderSerial = StringFromNativeUtf8((IntPtr)pProfileBuffer);
                    NativeMethods.ECGLIB_AnnotationStreamReadProfileString(
                        annotationStream,
                        "patient.id",
                        "",
                        0,
                        pProfileBuffer,
                        bufferSize
                        );
                    ID = StringFromNativeUtf8((IntPtr)pProfileBuffer);
                    NativeMethods.ECGLIB_AnnotationStreamReadProfileString(
                        annotationStream,
                        "patient.first_name",
                        "",
                        0,
                        pProfileBuffer,
                        bufferSize
                        );
                    FirstName = StringFromNativeUtf8((IntPtr)pProfileBuffer);
                    NativeMethods.ECGLIB_AnnotationStreamReadProfileString(
                        annotationStream,
                        "patient.last_name",
                        "",
                        0,
                        pProfileBuffer,
                        bufferSize
                        );
                    LastName = StringFromNativeUtf8((IntPtr)pProfileBuffer);
                    NativeMethods.ECGLIB_AnnotationStreamReadProfileString(
                        annotationStream,
                        "patient.date_of_birth",
                        "",
                        0,
                        pProfileBuffer,
                        bufferSize
                        );
                    var parsedCI = System.Globalization.CultureInfo.InvariantCulture;
                    var dobStr = StringFromNativeUtf8((IntPtr)pProfileBuffer);
                    DateTime parsedDOB;
                    // The return value is ignored. On a failed parse, parsedDOB stays
                    // default(DateTime), year 1: "1975-03-09" parses, but "09/03/1975" does not.
                    DateTime.TryParseExact(dobStr, "yyyy-MM-dd", parsedCI, System.Globalization.DateTimeStyles.None, out parsedDOB);
                    DateTime min = new DateTime(1800, 1, 1);
                    // Clamps to 1800-01-01, which also catches a failed parse. An empty or
                    // malformed date becomes 1800-01-01, and so does any earlier date.
                    DOB = parsedDOB < min ? min : parsedDOB;
                    NativeMethods.ECGLIB_AnnotationStreamReadProfileString(
                        annotationStream,
                        "patient.later_info",
                        "",
                        0,
                        pProfileBuffer,
                        bufferSize
                        );
                    var laterInfoString = StringFromNativeUtf8((IntPtr)pProfileBuffer);

                    string bpat = string.Format(@"");
                    var m = System.Text.RegularExpressions.Regex.Match(laterInfoString, bpat);
                    string genderS = m.Groups[1].Value;

                    string orderP = string.Format("", Constants.TordalinOrder);
                    var o = System.Text.RegularExpressions.Regex.Match(laterInfoString, orderP);
                    string patientOrder = o.Groups[1].Value;

                    // Only the two listed strings give a defined gender; empty or any other value
                    // gives Undefined.
                    switch (genderS)
                    {
                        case "男": 
                            Gender = Genders.Male;
                            break;
                        case "女": 
                            Gender = Genders.Female;
                            break;
                        case "": 
                            Gender = Genders.Undefined;
                            break;
                        default:
                            Gender = Genders.Undefined;
                            break;
                    }
                    Order = patientOrder;
                }
            }
            finally
            {
                NativeMethods.ECGLIB_AnnotationStreamClose(annotationStream);
            }
        }
        /// <summary>
        /// Opens FileName read-only and picks a fallback from the native last error. Code 8 leads
        /// to a keyed encrypted open, a repairable error leads to AskToRepairRecord, and anything
        /// else throws. Every normal return leaves a non-zero handle in ECGRecord.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RecordOpen(ref IntPtr ECGRecord)
        {
            string fileName;
            #region Try basic opening
            // The native open is given the path returned by FileHelper.ToShortPath, not FileName
            // itself.
            fileName = FileHelper.ToShortPath(FileName);
            ECGRecord = NativeMethods.ECGLIB_RecordOpen(fileName, 1/*ECGLIB_READONLY*/);
            if (ECGRecord == IntPtr.Zero)//maybe a corrupted file?
            {
                if (NativeMethods.ECGLIB_GetLastError() == 8)
                {
                    // Retries with Constants.Key; IsEncrypted is set only after this open returns
                    // a handle.
                    ECGRecord = NativeMethods.ECGLIB_RecordOpenEx(fileName, 1, 1, null, Constants.Key);
                    if (ECGRecord == IntPtr.Zero)
                    {
                        throw new Exception("File");
                    }
                    IsEncrypted = true;
                }
                else if (NativeMethods.ECGLIB_RecordIsPotentiallyRepairable(NativeMethods.ECGLIB_GetLastError()) > 0)
                {
                    AskToRepairRecord(ref ECGRecord);
                }
                else
                {
                    // Thrown when the error is not repairable, before any repair is tried.
                    throw new Exception("File repairing failed beyond hope of rescue");
                }
            }
            #endregion
        }

        /// <summary>
        /// Asks whether to back up and repair the damaged record; after a repair the open is
        /// tried again. Kept apart from RecordOpen, so opening a sound record needs no window
        /// types.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AskToRepairRecord(ref IntPtr ECGRecord)
        {
            string FileNotFound;
            string corruptedMes;
            string backupOption;
            string backupStr;
            System.Threading.Thread dlgThread;
            FileNotFound = LocalizationHelper.GetLocalizedValue(Constants.FileFileNotFound, Constants.FileFileNotFound);
            corruptedMes = LocalizationHelper.GetLocalizedValue("FileCorruptedMes1", "FileCorruptedMes2");
            backupOption = LocalizationHelper.GetLocalizedValue(Constants.FileBackupCorrupted, Constants.FileBackupWouldDestroy);

            // The prompt joins the localized file-not-found, corruption and backup texts with
            // fixed constant pieces, with a line break only after the first.
            backupStr = string.Concat(
                new string[]
                {
                    FileNotFound,
                    Environment.NewLine,
                    corruptedMes,
                    Constants.CloseForTrialVersion,
                    backupOption,
                    Constants.Question
                }
                );
            // Answering No throws "File was corrupted" at the bottom. Yes leads to a backup
            // attempt and then, in every case, to the repair.
            if (DispatherMessageBox.Show(
                backupStr,
                Constants.Error, 
                MessageBoxButton.YesNo, 
                MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                var res = System.Windows.Forms.DialogResult.None;
                var dlg = new System.Windows.Forms.FolderBrowserDialog();//folder select dialog
                dlg.SelectedPath = Path.GetDirectoryName(FileName);
                // The folder dialog runs on its own STA thread. res is written by the closure and
                // read only after Join returns.
                dlgThread = new System.Threading.Thread(delegate()
                {
                    res = dlg.ShowDialog();
                });
                dlgThread.IsBackground = true;//exit thread when gui closed
                dlgThread.SetApartmentState(System.Threading.ApartmentState.STA);//neccessary for dialog
                dlgThread.Start();
                // Blocks the calling thread until the dialog closes.
                dlgThread.Join();//await dlg thread
                 
                if (res == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        if(FileHelper.HasWriteAccessToFolder(dlg.SelectedPath))
                        {
                            // The target path is built by plain concatenation, so any separator
                            // between the chosen folder, Constants.BackupFolder and the file name
                            // has to come from those strings. An existing backup of the same name
                            // is overwritten.
                            File.Copy(FileName, dlg.SelectedPath + Constants.BackupFolder + Path.GetFileName(FileName), true);

                        }
                        else
                        {
                            string titleMes = LocalizationHelper.GetLocalizedValue(Constants.FileFormatErrorTitle, Constants.FileFormatErrorTitle);
                            string DataFilesForMAC = LocalizationHelper.GetLocalizedValue("DataFilesForMACMes1",
                                                                          "DataFilesForMACMes2");

                            string errorMes = titleMes + Environment.NewLine +
                                              DataFilesForMAC + Environment.NewLine;

                            DispatherMessageBox.Show(errorMes, Constants.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch(NotSupportedException)
                    {
                        // 错误信息内容
                        string FileError_Mes = LocalizationHelper.GetLocalizedValue("FileFormatErrorMes1", "FileFormatErrorMes2");
                        // Reached when File.Copy rejects the format of the built path. The message
                        // pairs the file-format error text with the same DataFilesForMAC text as
                        // the no-write-access case.
                        string DataFilesForMAC = LocalizationHelper.GetLocalizedValue("DataFilesForMACMes1", "DataFilesForMACMes2");

                        string errorMes = FileError_Mes + Environment.NewLine +
                                          DataFilesForMAC + Environment.NewLine;

                        DispatherMessageBox.Show(errorMes, Constants.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (Exception copyError)
                    {
                        // A failed copy (disk full, file locked) is shown like the other backup
                        // failures before the repair goes on.
                        DispatherMessageBox.Show(copyError.Message, Constants.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // A cancelled folder dialog shows this message but does not stop the repair
                    // below.
                    string errorReport = LocalizationHelper.GetLocalizedValue("ErrorReportTempTitle", "ErrorReportTempMes");
                    DispatherMessageBox.Show(errorReport + Environment.NewLine, Constants.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Runs after any backup outcome: a copy, no write access, a copy error or a
                // cancelled dialog. A result of zero counts as a successful repair.
                if (NativeMethods.ECGLIB_RecordRepair(FileName, null, IntPtr.Zero) == 0)
                {
                    // Reopens through RecordOpen, so a record still damaged after the repair can
                    // bring up this prompt again.
                    RecordOpen(ref ECGRecord);
                }
                else
                {
                    throw new Exception("File repairing failed");
                }
            }
            else
            {
                // Reached only when the user answers No; no backup or repair is attempted.
                throw new Exception("File was corrupted");
            }
        }

        /// <summary>
        /// Decodes a zero-terminated UTF-8 string at the pointer. It counts bytes up to the first
        /// zero, copies that many and decodes them, so a leading zero byte gives "".
        /// </summary>
        internal string StringFromNativeUtf8(IntPtr nativeUtf8)
        {
            int len = 0;
            while (Marshal.ReadByte(nativeUtf8, len) != 0) ++len;
            byte[] buffer = new byte[len];
            Marshal.Copy(nativeUtf8, buffer, 0, buffer.Length);
            return System.Text.Encoding.UTF8.GetString(buffer);
        }


    }
}
