/*
 * Filters the loaded recording channel by channel and starts the background loads of data files
 * and downloaded records for the main window. Filtering splits the loaded signal into one
 * temporary file per channel, filters each on its own thread, waits on a shared countdown and
 * merges the results into the filtered buffer. A per-channel external helper process can also be
 * fed over named shared memory. Each load waits for any running BackgroundWorker to finish,
 * replaces it with a new one whose work and completion handlers live on a small handler object,
 * clears FileData.IsInitialized and turns on the loading decoration. A failed load is traced and
 * reported, and the window then goes back to its start state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using ECGalgProc.Detection.Data;
using ECGalgProc.Detection.Data.Analysis;
using ECGalgProc.Detection.Data.Filter;
using VALLEVEX.Data;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.IO;

namespace VALLEVEX
{
    public sealed partial class MainWindow
    {
        /// <summary>
        /// Runs on the calling thread and blocks it until every channel thread has finished; the
        /// filter settings reach the worker threads through the shared AnalysisState on the work
        /// item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RunAnalysis(bool emg, int noise, bool blf, double mainsFrequency)
        {
            var state = new AnalysisState();
            state.EmgFilterEnabled = emg;
            state.noise = noise;
            state.BaselineFilterEnabled = blf;
            state.mainsFrequency = mainsFrequency;
            state.Owner = this;
            FileHelper.GetTempFullFileName();

            var stopwatch = Stopwatch.StartNew();
            try
            {
                try
                {
                    var workItem = new AnalysisWorkItem();
                    workItem.State = state;
                    workItem.signalParameters = new SignalParameters(FileData.Channels, FileData.ChannelLength, (uint) FileData.Channels,
                        FileData.ChannelsSource, FileData.BaseDateTime, FileData.LeadOnOffTimestamps,
                        FileData.Range_mV, (uint) FileData.Resolution, new uint[0], (uint) FileData.SampleRate);

                    // One false flag per channel, and a sample range from 0 to the last sample
                    // index inclusive; with 5000 samples per channel the range is 0 to 4999.
                    workItem.analysisParameters = new AnalysisParameters(new bool[FileData.Channels], 0,
                        (uint) FileData.ChannelLength - 1, String.Empty, state.mainsFrequency);

                    // The count equals the channel count, so each RunFilterChunk call must signal
                    // exactly once, even on failure, or the Wait below never returns.
                    workItem.countdownEvent = new CountdownEvent(FileData.Channels);

                    // Byte size of one channel, since samples are 16-bit; 2500 samples give 5000
                    // bytes, and the buffer stream is cut into pieces of that size.
                    int dataLength = (int) FileData.ChannelLength*sizeof (short);

                    workItem.filteredSignalFileNames = new string[FileData.Channels];

                    // The out parameter replaces the array allocated above with the names
                    // SplitFile produces, one per channel piece.
                    FileHelper.SplitFile(FileData.FBuffer.InternalStream, dataLength, out workItem.filteredSignalFileNames);

                    // Cleared before any thread starts, so a non-null value after the wait can
                    // only come from a chunk that failed.
                    workItem.ex = null;
                    for (int index = 0; index < FileData.Channels; index++)
                    {
                        // One thread per channel; the channel index is passed as the thread's
                        // start argument and picks that channel's file.
                        var thread = new Thread(workItem.RunFilterChunk);
                        thread.Start(index);
                    }

                    workItem.countdownEvent.Wait();

                    // Checked only after all threads have counted down, so a failure is rethrown
                    // without merging and FilteredFBuffer keeps its earlier value.
                    if (workItem.ex != null)
                    {
                        throw workItem.ex;
                    }

                    // The merged file follows the order of the name array, so channel order in the
                    // filtered buffer matches the original.
                    var mergedFileName = FileHelper.MergeFiles(workItem.filteredSignalFileNames);
                    FileData.FilteredFBuffer = new FileBuffer(mergedFileName);
                }
                catch (Exception e)
                {
                    // Logged here and rethrown to the caller unchanged.
                    Trace.WriteLine("RunAnalysis failed: " + e);
                    throw;
                }
            }
            finally
            {
                // Runs on success and on failure, so the elapsed time is always traced.
                stopwatch.Stop();
                Trace.WriteLine("StartFilteringAndSaveToTempFileOfflineData Execution time: " + stopwatch.Elapsed);
            }
        }

        /// <summary>
        /// Draws the shown signal again once the filtered samples are in or dropped; a hidden viewer
        /// draws it when shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RedrawSignal()
        {
            foreach (var viewer in new[] { stripPageViewer, EventViewer.stripViewer, templatesViewer.stripViewer })
            {
                if (viewer.IsVisible)
                {
                    viewer.Refresh();
                }
            }
            // Same rule as the loop above: only a viewer visible now is refreshed.
            foreach (var viewer in new[] { analyzePageViewer, pagePageViewer, EventViewer.eventsPageViewer })
            {
                if (viewer.IsVisible)
                {
                    viewer.Refresh();
                }
            }
        }

        /// <summary>
        /// The helper process (analysis_process.exe) filters one channel when it gets this name as
        /// its mode; the name also begins the shared memory the channel is handed over in.
        /// </summary>
        private static readonly string FilterMemoryMappedFileName = f.ResourceTable.ne(2956);

        /// <summary>
        /// Given without a directory, so Windows finds it by its usual executable search when the
        /// process starts.
        /// </summary>
        private const string ApplyFilterExecutableFileName = "analysis_process.exe";

        /// <summary>
        /// Exit codes of the filter helper.
        /// </summary>
        private enum ApplyFilterExitCode
        {
            Success = 0,
            /// <summary>
            /// RunExternalFilterProcess treats this code as success too; any other nonzero code
            /// makes it throw.
            /// </summary>
            DataRead = 1
        }

        /// <summary>
        /// Writes one channel's serialized container into a fresh named mapping, runs the helper on
        /// it and blocks until the helper exits. The mapping stays open until after the wait, so
        /// the helper can open it by name the whole time it runs. CreateNew throws if a mapping
        /// with the same name already exists, so two calls with the same index must not overlap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunExternalFilterProcess(int fileIndex, FilterOfflineResultsContainer fileContainer)
        {
            try
            {
                var serialData = fileContainer.ToByteArray();
                var mmfName = FilterMemoryMappedFileName + fileIndex;

                // The mapping holds the 4-byte length prefix, which the helper process reads
                // before the payload, and the payload.
                using (var mmf = MemoryMappedFile.CreateNew(mmfName, sizeof(int) + serialData.Length))
                {
                    // The view stream is disposed right after writing, before the helper starts;
                    // the mapping itself lives on until the using block ends.
                    MemoryMappedViewStream accessor = mmf.CreateViewStream();

                    try
                    {
                        var binwriter = new BinaryWriter(accessor);
                        binwriter.Write(serialData.Length);
                        binwriter.Write(serialData, 0, serialData.Length);
                    }
                    finally
                    {
                        if (accessor != null) accessor.Dispose();
                    }

                    // Both arguments are strings, so the format specifiers have no effect; index 3
                    // gives the base name, a space and "3", and the helper can join them to get
                    // the mapping name built above.
                    var args = string.Format("{0:g} {1:d}", FilterMemoryMappedFileName, fileIndex.ToString());
                    var startInfo = new ProcessStartInfo(ApplyFilterExecutableFileName, args);
                    startInfo.CreateNoWindow = true;
                    startInfo.UseShellExecute = false;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.RedirectStandardError = true;
                    startInfo.RedirectStandardInput = true;

                    var process = new Process();
                    process.StartInfo = startInfo;
                    // Output lines go to OnProcessOutputReceived through BeginOutputReadLine.
                    // Standard error is drained unread, and input is redirected but never written.
                    process.OutputDataReceived += OnProcessOutputReceived;
                    process.Start();
                    process.PriorityClass = ProcessPriorityClass.High;
                    process.EnableRaisingEvents = true;
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    // With asynchronous reading started, this also waits for the redirected output
                    // to reach its end, so every output line has been handled when it returns.
                    process.WaitForExit();

                    int exitCode = process.ExitCode;
                    // Checked only after the helper exits, so a failing helper is reported as an
                    // exception carrying the channel index.
                    if (exitCode != (int) ApplyFilterExitCode.Success && exitCode != (int) ApplyFilterExitCode.DataRead)
                    {
                        throw new Exception("Filter" + fileIndex + " exited with an error.");
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Logs the failure with its nested causes, shows the user the outer message only, then
        /// resets the window to the start screen whether or not an exception was given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadExceptionCatchAndCleanup(Exception ex)
        {
            if (ex != null)
            {
                var message = string.Empty;
                message = message + "Message: " + ex.Message + "\nStackTrace: " + ex.StackTrace;

                // Up to three levels of inner exceptions are written to the trace; anything deeper
                // is left out.
                if (ex.InnerException != null)
                {
                    message = message + "\nInnerException: " + ex.InnerException.Message +
                              "\nInnerExceptionStackTrace: " + ex.InnerException.StackTrace;

                    if (ex.InnerException.InnerException != null)
                    {
                        message = message + "\nSecond InnerException: " + ex.InnerException.InnerException.Message +
                                  "\nStackTrace: " + ex.InnerException.InnerException.StackTrace;

                        if (ex.InnerException.InnerException.InnerException != null)
                        {
                            message = message + "\nThird InnerException: " + ex.InnerException.InnerException.InnerException.Message +
                                      "\nStackTrace: " + ex.InnerException.InnerException.InnerException.StackTrace;
                        }
                    }
                }

                Trace.WriteLine(message);
                Trace.WriteLine("Error loading file");

                var localizedErrorLoadingFile = LocalizationHelper.GetLocalizedValue("STR_ERROR_LOADING_FILE", "Error loading file");
                MessageBox.Show(localizedErrorLoadingFile + "\n" + ex.Message, Title);
            }
            else
            {
                Trace.WriteLine("Expection is null");
            }

            // The reset runs in both branches, so a null exception still returns the window to the
            // start state.
            RunStartupSequence();
            FileData.IsInitialized = false;
            SetScreenSate(ScreenStates.Start);
        }

        /// <summary>
        /// Starts reading a downloaded record on a new BackgroundWorker and returns at once; the
        /// result arrives in the accessors object's completion handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadRecord(ref RecordData recordData, bool addToPatientList, string unsupportedExtension, string unsupportedMessage,
            Type dataReaderType, string threadName)
        {
            var accessors = new ReaderAccessors();
            accessors.addToPatientList = addToPatientList;
            accessors.dataReaderType = dataReaderType;
            accessors.threadName = threadName;
            accessors.Owner = this;

            // The downloaded copy must carry the reader's extension (given in lowercase with its
            // leading dot); any other file is refused with the caller's message.
            if (Path.GetExtension(recordData.TargetFileName).ToLower() != unsupportedExtension)
            {
                throw new FileFormatException(unsupportedMessage);
            }

            // Only the two shown reader types are accepted; any other type fails here before the
            // window state is touched.
            if (accessors.dataReaderType != typeof (IO.NR_Recorder.Record.NR_RecorderDataReader) && accessors.dataReaderType != typeof (IO.Tordalin.TordalinDataReader))
            {
                throw new Exception("Unsupported data reader type.");
            }

            RunStartupSequence();
            dataReader = null;

            if (backgroundWorker != null)
            {
                // Polls until the previous worker stops, calling Yield(100) between checks, so the
                // old worker is never disposed while it is busy.
                while (backgroundWorker.IsBusy)
                {
                    Yield(100);
                }
                backgroundWorker.Dispose();
            }

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            ProgramData.CurrentSetup.IsFiltersEnabled();

            // The patient fields are copied onto the accessors object, which the worker's handlers
            // read in place of the record.
            accessors.fileName = recordData.TargetFileName;
            accessors.firstName = recordData.FirstName;
            accessors.lastName = recordData.LastName;
            accessors.id = recordData.ID;
            accessors.dob = recordData.DOB;
            accessors.recordDate = recordData.RecordDate;
            accessors.gender = recordData.Gender;
            accessors.order = recordData.Order;

            accessors.localizedON = LocalizationHelper.GetLocalizedValue("STR_ON", "STR_ON");
            accessors.localizedOFF = LocalizationHelper.GetLocalizedValue("STR_OFF", "STR_OFF");

            backgroundWorker.DoWork += accessors.LoadRecord;
            backgroundWorker.RunWorkerCompleted += accessors.OnLoadCompleted;
            // Marked uninitialized before the worker starts, so the data is not treated as loaded
            // until the completion handler runs.
            FileData.IsInitialized = false;

            backgroundWorker.RunWorkerAsync();
            DecorationLoading(true);
        }

        /// <summary>
        /// Same worker sequence as LoadRecord, without the reader type check and the patient
        /// fields; the handler object carries only the file name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadFile(string fileName, bool emg)
        {
            var handlers = new FileLoadHandlers();
            handlers.fileName = fileName;
            handlers.Owner = this;

            // Lowercasing means ".BSMX" is refused as well; the check comes before any state is
            // reset.
            if (Path.GetExtension(handlers.fileName).ToLower() == ".bsmx")
            {
                throw new FileFormatException(handlers.fileName + "File is no supported anymore");
            }

            RunStartupSequence();
            dataReader = null;

            if (backgroundWorker != null)
            {
                while (backgroundWorker.IsBusy)
                {
                    Yield(100);
                }
                backgroundWorker.Dispose();
            }

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            ProgramData.CurrentSetup.IsFiltersEnabled();

            handlers.localizedON = LocalizationHelper.GetLocalizedValue("STR_ON", "STR_ON");
            handlers.localizedOFF = LocalizationHelper.GetLocalizedValue("STR_OFF", "STR_OFF");

            backgroundWorker.DoWork += handlers.LoadFileWork;
            backgroundWorker.RunWorkerCompleted += handlers.LoadFileCompleted;

            FileData.IsInitialized = false;
            backgroundWorker.RunWorkerAsync();
            DecorationLoading(true);
        }

        /// <summary>
        /// Completion of a record read by StartRecordLoad: the study, patient and file data are
        /// taken from the reader as for an imported data file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReadECGFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            // A fresh handler object with no file name set, so LoadFileCompleted works from the
            // reader's results and the event arguments only.
            var handlers = new FileLoadHandlers();
            handlers.Owner = this;
            handlers.localizedON = LocalizationHelper.GetLocalizedValue("STR_ON", "STR_ON");
            handlers.localizedOFF = LocalizationHelper.GetLocalizedValue("STR_OFF", "STR_OFF");
            handlers.LoadFileCompleted(sender, e);
        }

        /// <summary>
        /// Starts a record load whose completion goes through OnReadECGFinished, so it finishes
        /// like an ordinary file load.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void StartRecordLoad(ref RecordData recordData, bool addToPatientList)
        {
            var handlers = new PatientImportHandlers();
            handlers.Owner = this;

            if (Path.GetExtension(recordData.TargetFileName).ToLower() == ".bsmx")
            {
                throw new FileFormatException(recordData.TargetFileName + "File is no supported anymore");
            }

            RunStartupSequence();
            dataReader = null;

            if (backgroundWorker != null)
            {
                while (backgroundWorker.IsBusy)
                {
                    Yield(100);
                }
                backgroundWorker.Dispose();
            }

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            ProgramData.CurrentSetup.IsFiltersEnabled();

            // Unlike LoadRecord, the order field is not passed on to the handlers.
            handlers._FileName = recordData.TargetFileName;
            handlers._FirstName = recordData.FirstName;
            handlers._LastName = recordData.LastName;
            handlers.Id = recordData.ID;
            handlers.Dob = recordData.DOB;
            handlers._RecordDate = recordData.RecordDate;
            handlers._Gender = recordData.Gender;

            backgroundWorker.DoWork += handlers.LoadPatientFileWork;
            // Completion is bound to this window rather than to the handler object, which only
            // does the background work.
            backgroundWorker.RunWorkerCompleted += OnReadECGFinished;
            FileData.IsInitialized = false;

            backgroundWorker.RunWorkerAsync();
            DecorationLoading(true);
        }
    }
}
