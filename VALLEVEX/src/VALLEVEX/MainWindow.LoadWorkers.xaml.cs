/*
 * Loads an ECG recording on a background worker and spreads its header values into the program's
 * shared static state. ReaderAccessors.LoadRecord is the DoWork side: it builds a DataReader of a
 * configured type, stores it in Owner.dataReader, initializes FileData from it and then overwrites
 * patient fields with values held in the ReaderAccessors object. OnLoadCompleted runs afterwards;
 * on success it fills ReportData's analysis, study and patient records, seeds GlobalBeatsList and
 * copies reader values into FileData before firing NewFileLoadedTrigger, and otherwise it restarts
 * the startup sequence, shows the error and unloads the record. AnalysisWorkItem.RunFilterChunk
 * filters one chunk per call and signals a shared CountdownEvent, parking any failure in its ex
 * field. The many small static helpers each cast their object arguments and read or write a single
 * property or call a single library method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;

using ECGalgProc.Detection.Data.Filter;

using VALLEVEX.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.IO;

namespace VALLEVEX
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        private sealed partial class AccessorHolder
        {
            internal sealed partial class FieldAccessors
            {
                /// <summary>The load this worker serves (owner window, file, ON/OFF texts, result).</summary>
                public ReaderAccessors Window;

                /// <summary>
                /// The static helpers below never touch this or the other instance fields; each
                /// works only on its parameters or on static state.
                /// </summary>
                public DataReader Reader;

                /// <summary>The saved session read from the header file.</summary>
                public VALLEVEX.IO.Serialization.IOData SessionData;

                public bool ShouldLoad;

                public bool IsRefresh;

                /// <summary>
                /// Casts the argument to DataReader and returns DOB; an object of another type
                /// throws InvalidCastException, and null throws NullReferenceException on the
                /// member access.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static System.DateTime ReadDob(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).DOB;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ReadFirstName(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).FirstName;
                }

                /// <summary>
                /// The (string) cast lets a null value through unchanged, while any non-string
                /// value throws InvalidCastException before the patient is touched.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WritePatientFirstName(
object a, object b)
                {
                    ((global::VALLEVEX.Data.Report.Patient)a).FirstName = (string)b;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ReadLastName(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).LastName;
                }



                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WritePatientLastName(
object a, object b)
                {
                    ((global::VALLEVEX.Data.Report.Patient)a).LastName = (string)b;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ReadReferringDepartment(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).ReferringDepartment;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ReadReferringPhysician(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).ReferringPhysician;
                }

                /// <summary>
                /// Like every reader helper here, the target arrives as object, so a wrong type
                /// only fails at run time with InvalidCastException.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static int ReadWeight(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).Weight;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WritePatientWeight(
object a, int value)
                {
                    ((global::VALLEVEX.Data.Report.Patient)a).Weight = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ReadId(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).ID;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WritePatientId(
object a, object b)
                {
                    ((global::VALLEVEX.Data.Report.Patient)a).ID = (string)b;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static global::VALLEVEX.Data.Genders ReadGender(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).Gender;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WritePatientGender(
object a, global::VALLEVEX.Data.Genders value)
                {
                    ((global::VALLEVEX.Data.Report.Patient)a).Gender = value;
                }

                /// <summary>
                /// Takes no reader, because the MD5 is read from static FileData, so it returns
                /// whatever the last FileData update stored.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ReadFileMd5()
                {
                    return global::VALLEVEX.Data.Static.FileData.FileMD5;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WriteStudySourceFileMd5(
object a, object b)
                {
                    ((global::VALLEVEX.Data.Report.Study)a).SourceFileMD5 = (string)b;
                }

                /// <summary>
                /// Calls the static MainWindow.InitializeBeatList; no window instance is needed.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void CallInitializeBeatList()
                {
                    global::VALLEVEX.MainWindow.InitializeBeatList();
                }

                /// <summary>
                /// List&lt;bool&gt;.ToArray copies the elements into a new array, so later changes
                /// to the list do not reach the returned array; the result fits RunInitAlg's first
                /// argument.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ToBoolArray(
object a)
                {
                    return ((System.Collections.Generic.List<bool>)a).ToArray();
                }

                /// <summary>
                /// Unboxes the argument to bool[] and forwards it with the sample range and mains
                /// frequency to ALG.INIT_ALG.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void RunInitAlg(
object a, uint firstSample, uint lastSample, double mainsFrequency)
                {
                    global::VALLEVEX.Detection.ALG.INIT_ALG((bool[])a, firstSample, lastSample, mainsFrequency);
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WriteAdu2mV(double value)
                {
                    global::VALLEVEX.Data.Static.FileData.ADU2mV = value;
                }

                /// <summary>
                /// DateTime inequality compares only the tick counts and ignores Kind, so a local
                /// and a UTC value with the same ticks count as equal.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool NotEqualDateTime(
System.DateTime a, System.DateTime b)
                {
                    return (a != b);
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WriteBaseDateTime(System.DateTime value)
                {
                    global::VALLEVEX.Data.Static.FileData.BaseDateTime = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WriteChannels(int value)
                {
                    global::VALLEVEX.Data.Static.FileData.Channels = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ReadFileName(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).FileName;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static double ReadMinMv(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).Min_mV;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WriteMinMv(double value)
                {
                    global::VALLEVEX.Data.Static.FileData.Min_mV = value;
                }

                /// <summary>
                /// Path.ChangeExtension swaps the last extension, for example "rec.dat" with ".hdr"
                /// gives "rec.hdr"; a null extension strips it and a null path returns null.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ChangeFileExtension(
object a, object b)
                {
                    return System.IO.Path.ChangeExtension((string)a, (string)b);
                }

                /// <summary>
                /// Writes the pacer array into the reader itself, not into FileData.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WritePacer(
object a, object b)
                {
                    ((global::VALLEVEX.IO.DataReader)a).Pacer = (uint[])b;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static double ReadRangeMv(
object a)
                {
                    return ((global::VALLEVEX.IO.DataReader)a).Range_mV;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WriteRangeMv(double value)
                {
                    global::VALLEVEX.Data.Static.FileData.Range_mV = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WriteResolution(int value)
                {
                    global::VALLEVEX.Data.Static.FileData.Resolution = value;
                }

                /// <summary>
                /// Stops the runtime from finalizing the object until GC.ReRegisterForFinalize is
                /// called for it.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SuppressFinalize(object a)
                {
                    GC.SuppressFinalize(a);
                }

                /// <summary>
                /// Forwards the recalculate flag unchanged to Nerves.FileAnalyzedTrigger.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void TriggerFileAnalyzed(
bool ReCalculateEvents)
                {
                    global::VALLEVEX.Data.Nerves.FileAnalyzedTrigger(ReCalculateEvents);
                }

                /// <summary>
                /// Setting IsSelected on a WPF TabItem selects it in its TabControl; like any WPF
                /// dependency property it must be set on the UI thread or InvalidOperationException
                /// is thrown.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetTabItemSelected(
object a, bool b)
                {
                    ((global::System.Windows.Controls.TabItem)a).IsSelected = (bool)b;
                }

                /// <summary>
                /// Reads the department from a Setup object, which is configuration rather than
                /// data from the recording.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ReadSetupDepartment(
object a)
                {
                    return ((global::VALLEVEX.Data.Report.Setup)a).Department;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WriteStudyReportingDepartment(
object a, object b)
                {
                    ((global::VALLEVEX.Data.Report.Study)a).ReportingDepartment = (string)b;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ReadSetupAddress(
object a)
                {
                    return ((global::VALLEVEX.Data.Report.Setup)a).Address;
                }

                /// <summary>
                /// Pairs with ReadSetupAddress so the study's reporting address can come from the
                /// setup.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void WriteStudyReportingDepartmentAddress(
object a, object b)
                {
                    ((global::VALLEVEX.Data.Report.Study)a).ReportingDepartmentAddress = (string)b;
                }

                /// <summary>
                /// File.Exists returns false instead of throwing for null, empty or invalid paths
                /// and when the caller lacks permission, so false does not prove the file is
                /// absent.
                /// </summary>
                [MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                internal static bool FileExists(
object a)
                {
                    return global::System.IO.File.Exists((string)a);
                }
            }

        }
        /// <summary>
        /// Holds the context every chunk call of one filter run shares: the chunk id selects an
        /// entry in filteredSignalFileNames, and each call signals countdownEvent exactly once so a
        /// waiter can block until all chunks finish.
        /// </summary>
        private sealed class AnalysisWorkItem
        {
            /// <summary>
            /// Shared filter switches and owner window; several work items may reference the same
            /// state.
            /// </summary>
            public AnalysisState State;

            public ECGalgProc.Detection.Data.SignalParameters
            signalParameters;

            public ECGalgProc.Detection.Data.Analysis.AnalysisParameters
            analysisParameters;

            /// <summary>
            /// Must be created with a count equal to the number of RunFilterChunk calls; a Signal
            /// after the count reaches zero throws InvalidOperationException.
            /// </summary>
            public System.Threading.CountdownEvent countdownEvent;

            /// <summary>
            /// Indexed by chunk id, so it needs at least chunkId + 1 entries; a shorter array
            /// throws IndexOutOfRangeException, which the catch records in ex.
            /// </summary>
            public global::System.String[] filteredSignalFileNames;

            /// <summary>
            /// Chunks running in parallel all write here, so after several failures it holds
            /// whichever exception was stored last; null means no chunk failed.
            /// </summary>
            public System.Exception ex;

            /// <summary>
            /// Leaves all fields at their defaults; the creator must set State, the parameters,
            /// countdownEvent and the file names before any chunk runs.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public AnalysisWorkItem()
            {
                Platform.StubHolder.DoNothing();
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RunFilterChunk(
object chunkId)
            {
                try
                {
                    {
                        int num = (int)chunkId;
                        // Combines the chunk id, the file's sample count per channel, this chunk's
                        // output file and the shared EMG, noise, baseline and mains settings into
                        // one FilterParameters.
                        FilterParameters filterParameters = new FilterParameters(num, (int)FileData.ChannelLength, this.filteredSignalFileNames[num], this.State.EmgFilterEnabled, this.State.noise, this.State.BaselineFilterEnabled, this.State.mainsFrequency);
                        FilterOfflineResultsContainer filterOfflineResultsContainer = new FilterOfflineResultsContainer(this.signalParameters, filterParameters, this.analysisParameters);
                        // The owner window does the filtering itself; this method only packages
                        // parameters and reports completion.
                        this.State.Owner.RunExternalFilterProcess(num, filterOfflineResultsContainer);
                    }
                    ;
                }
                catch (System.Exception exception)
                {
                    // The failure is stored rather than rethrown, so the callback thread does not
                    // end with an unhandled exception and the waiter can inspect ex after Wait
                    // returns.
                    this.ex = exception;
                }
                finally
                {
                    // Signalling in finally counts the chunk down on success and failure alike, so
                    // a waiter on countdownEvent is never left blocked by a failed chunk.
                    this.countdownEvent.Signal();
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysTrue()
            {
                return true;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysFalse()
            {
                return false;
            }
        }
        /// <summary>
        /// Filter settings and owner window shared by the work items of one analysis run.
        /// </summary>
        private sealed class AnalysisState
        {
            public VALLEVEX.MainWindow Owner;

            public bool EmgFilterEnabled;

            /// <summary>
            /// Passed straight into every chunk's FilterParameters next to the EMG flag.
            /// </summary>
            public int noise;

            public bool BaselineFilterEnabled;

            /// <summary>
            /// Mains frequency passed to every chunk's filter parameters.
            /// </summary>
            public double mainsFrequency;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public AnalysisState()
            {
                Platform.StubHolder.DoNothing();
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysTrue()
            {
                return true;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysFalse()
            {
                return false;
            }

        }
        private sealed partial class ReaderAccessors
        {
            /// <summary>
            /// First constructor argument for the reader type created in LoadRecord.
            /// </summary>
            public string fileName;

            /// <summary>
            /// This and the following patient fields are written onto the new reader after
            /// construction, replacing whatever its constructor set.
            /// </summary>
            public string firstName;

            public string lastName;

            public string id;

            public System.DateTime dob;

            /// <summary>
            /// Becomes the reader's BaseDateTime, which OnLoadCompleted then uses for the start and
            /// end times and the study's record start.
            /// </summary>
            public System.DateTime recordDate;

            public VALLEVEX.Data.Genders gender;

            /// <summary>
            /// Copied to the reader's Order and later into the study's order number.
            /// </summary>
            public string order;

            /// <summary>
            /// Texts OnLoadCompleted puts in PacerDetectionString; ON when the reader has a pacer
            /// array, OFF when it has none.
            /// </summary>
            public string localizedON;

            public string localizedOFF;

            /// <summary>
            /// Window whose dataReader, backgroundWorker and UI state both handlers read and
            /// change.
            /// </summary>
            public VALLEVEX.MainWindow Owner;

            /// <summary>
            /// Second constructor argument for the reader type.
            /// </summary>
            public bool addToPatientList;

            /// <summary>
            /// Reader type created by reflection; it needs a (string, bool) constructor, or
            /// (string, bool, bool) for the one special type, otherwise Activator throws
            /// MissingMethodException.
            /// </summary>
            public System.Type dataReaderType;

            /// <summary>
            /// Given to the worker thread only when it has no name yet.
            /// </summary>
            public string threadName;

            /// <summary>Whether the last load through this object succeeded.</summary>
            public bool _success;

            /// <summary>
            /// Leaves every field at its default; the creator must set them before hooking
            /// LoadRecord and OnLoadCompleted to a worker.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ReaderAccessors()
            {
                Platform.StubHolder.DoNothing();
            }

            /// <summary>
            /// DoWork handler running on the worker thread; its result goes into Owner.dataReader
            /// instead of args.Result, so OnLoadCompleted reads the reader from there.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void LoadRecord(object s, DoWorkEventArgs args)
            {
                try
                {
                    // BackgroundWorker uses pool threads, which are reused and keep their name, so
                    // a name already set stays; on .NET Framework a second assignment to
                    // Thread.Name would throw.
                    if (Thread.CurrentThread.Name == null)
                        SetThreadName(
Thread.CurrentThread, threadName);
                    // Cleared before the reader is built so this load is not treated as a
                    // header-file load.
                    FileData.IsHeaderFile = false;
                    // Compares the configured type with one type resolved from a metadata token;
                    // only that exact type gets the third constructor argument, true.
                    if (AreTypesEqual(dataReaderType, GetTypeFromHandle(GetTypeHandleFromToken(33554698))))
                    {
                        Owner.dataReader = (DataReader)CreateDataReader(dataReaderType, new object[] { fileName, addToPatientList, true });
                    }
                    else
                    {
                        // Every other reader type is built with just the file name and the
                        // patient-list flag.
                        Owner.dataReader = (DataReader)Activator.CreateInstance(dataReaderType, new object[] { fileName, addToPatientList });
                    }
                    // FileData is filled from the new reader first; the channel-name rebuild and
                    // the later steps then run against this file's values.
                    InitializeFileData(
Owner.dataReader);
                    ProgramData.LocalizedChnnelNames.RebuildNames();
                    // From here the values held in this object override the reader's own patient
                    // and recording fields, so OnLoadCompleted copies these into the report.
                    WriteReaderFirstName(
Owner.dataReader, firstName);
                    Owner.dataReader.LastName = lastName;
                    WriteReaderId(
Owner.dataReader, id);
                    Owner.dataReader.Gender = gender;
                    Owner.dataReader.DOB = dob;
                    WriteReaderBaseDateTime(
Owner.dataReader, recordDate);
                    Owner.dataReader.Order = order;
                }
                catch (Exception e)
                {
                    LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(127242), Resources2.StringTable.GetString(127368));
                    // Writes a prefixed message with the error text to the Trace listeners before
                    // the failure is passed on.
                    TraceWriteLine(
ConcatStrings(Resources2.StringTable.GetString(139122), e.Message));
                    // CancelAsync only sets CancellationPending; the exception rethrown next ends
                    // DoWork, and BackgroundWorker hands it to OnLoadCompleted as args.Error.
                    CancelWorker(
Owner.backgroundWorker);
                    throw e;
                }
                finally
                {
                    // Runs on success and failure, so IsClosing is false whenever the worker
                    // finishes.
                    Owner.IsClosing = false;
                }
            }

            /// <summary>
            /// RunWorkerCompleted handler, raised on the thread that started the worker, normally
            /// the UI thread; a completed, uncancelled load takes the success branch, and any error
            /// or exception ends in the catch block.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnLoadCompleted(object s, RunWorkerCompletedEventArgs args)
            {
                bool loaded = false;
                try
                {
                    // With null args the Error check is skipped, but IsCancelled then dereferences
                    // args, so a null still ends in the catch block.
                    if (args != null)
                    {
                        Exception error = args.Error;
                        if (error != null)
                        {
                            // Rethrowing the DoWork failure sends it through the same catch as
                            // every other failure, with its message and inner message shown.
                            throw error;
                        }
                    }
                    // A run that was not cancelled and had no error takes the success branch; a
                    // cancelled run skips it.
                    if (!IsCancelled(args))
                    {
                        // The TimeSpan carries the same tick count as the recording's start
                        // DateTime, so start and end times are absolute clock values rather than
                        // offsets from the file start.
                        ReportData.CurrentAnalysisData.StartMarkerTime = TimeSpan.FromTicks(ReadReaderBaseDateTime(Owner.dataReader).Ticks);
                        ReportData.CurrentAnalysisData.StartTime = TimeSpan.FromTicks(ReadReaderBaseDateTime(Owner.dataReader).Ticks);
                        // End equals start plus duration; for example 3,600,000 samples at 1000 Hz
                        // give 3600 s, adding 36,000,000,000 ticks; a sample rate of 0 yields
                        // infinity and TimeSpan.FromSeconds throws OverflowException.
                        ReportData.CurrentAnalysisData.EndMarkerTime = TimeSpan.FromTicks((ReadReaderBaseDateTime(Owner.dataReader).Ticks + (TimeSpanFromSeconds((double)ReadChannelLength(Owner.dataReader) / ReadSampleRate(Owner.dataReader)).Ticks)));
                        ReportData.CurrentAnalysisData.EndTime = TimeSpan.FromTicks((ReadReaderBaseDateTime(Owner.dataReader).Ticks + (TimeSpanFromSeconds((double)ReadChannelLength(Owner.dataReader) / ReadSampleRate(Owner.dataReader)).Ticks)));
                        // Builds one true per channel, so a 3-channel file gives [true, true,
                        // true], selecting every channel for analysis.
                        List<bool> value = new List<bool>();
                        for (int i = 0; i < ReadChannels(Owner.dataReader); i++)
                        {
                            value.Add(true);
                        }
                        // The same list object is handed to all three channel properties.
                        ReportData.CurrentAnalysisData.AnalysisSelectedChannels = value;
                        ReportData.CurrentAnalysisData.AnalyzedChannels = value;
                        ReportData.CurrentAnalysisData.AnalysisChannels = value;
                        ReportData.CurrentStudy.RecorderSerial = Owner.dataReader.RecorderSerial;
                        ReportData.CurrentStudy.RecorderModel = (string)ReadRecorderModel(Owner.dataReader);
                        ReportData.CurrentStudy.RecordStart = Owner.dataReader.BaseDateTime;
                        // Duration uses the same sample count over sample rate as the end times
                        // above.
                        ReportData.CurrentStudy.RecordDuration = TimeSpan.FromSeconds((double)ReadChannelLength(Owner.dataReader) / (double)Owner.dataReader.SampleRate);
                        ReportData.CurrentStudy.SourceFileName = Owner.dataReader.FileName;
                        // Any non-null pacer array, even an empty one, shows the ON text; only
                        // null shows OFF.
                        ReportData.CurrentStudy.PacerDetectionString = ((ReadPacer(Owner.dataReader) == null) ? localizedOFF : localizedON);
                        ReportData.CurrentStudy.OrderNumber = Owner.dataReader.Order;
                        ReportData.CurrentPatient.Address = Owner.dataReader.Address;
                        ReportData.CurrentPatient.DOB = ReadReaderDob(Owner.dataReader);
                        ReportData.CurrentPatient.FirstName = (string)ReadReaderFirstName(Owner.dataReader);
                        ReportData.CurrentPatient.LastName = (string)ReadReaderLastName(Owner.dataReader);
                        ReportData.CurrentPatient.ReferringDepartment = (string)ReadReaderReferringDepartment(Owner.dataReader);
                        ReportData.CurrentPatient.ReferringPhysician = (string)ReadReaderReferringPhysician(Owner.dataReader);
                        ReportData.CurrentPatient.Height = ReadReaderHeight(Owner.dataReader);
                        ReportData.CurrentPatient.Weight = ReadReaderWeight(Owner.dataReader);
                        ReportData.CurrentPatient.ID = (string)ReadReaderId(Owner.dataReader);
                        ReportData.CurrentPatient.Gender = Owner.dataReader.Gender;
                        // Seeds the beat list with two Q beats, at sample 0 and ten samples before
                        // the end, for example 3,599,990 for a 3,600,000-sample channel.
                        Collections.GlobalBeatsList = new BeatCollection(1);
                        // ReadChannelCount reads FileData.Channels, which the Channels assignment
                        // further down has not yet set in this handler, so the beats use the count
                        // FileData already holds at this point.
                        Collections.GlobalBeatsList.Add(new Beat(0L, 0L, Annotation.Q, ReadChannelCount()));
                        Collections.GlobalBeatsList.Add(new Beat(FileData.ChannelLength - 10L, 0L, Annotation.Q, ReadChannelCount()));
                        // Both seeded beats are initialized, index 0 directly and index 1 through
                        // the helper.
                        Collections.GlobalBeatsList.InitBeat(0);
                        InitBeatAt(Collections.GlobalBeatsList, 1);
                        // Copies the reader's scale, start time, channels, file name, range and
                        // resolution into static FileData after the beats are seeded.
                        FileData.ADU2mV = ReadAdu2mV(Owner.dataReader);
                        FileData.BaseDateTime = ReadReaderBaseDateTime(Owner.dataReader);
                        FileData.Channels = ReadChannels(Owner.dataReader);
                        FileData.FileName = (string)ReadFileName(Owner.dataReader);
                        // The MD5 comes from FileData, not from the reader, so it is whatever
                        // FileData holds at this point.
                        ReportData.CurrentStudy.SourceFileMD5 = (string)ReadFileMd5();
                        FileData.Min_mV = ReadMinMv(Owner.dataReader);
                        FileData.Pacer = (uint[])ReadPacer(Owner.dataReader);
                        FileData.Range_mV = ReadRangeMv(Owner.dataReader);
                        FileData.Resolution = ReadResolution(Owner.dataReader);
                        WriteSampleRate(Owner.dataReader.SampleRate);
                        if (Owner.dataReader != null)
                        {
                            // Finalization of the reader is suppressed before the forced
                            // collection; the finally block re-registers it, so the reader's
                            // finalizer still runs later.
                            SuppressFinalize(Owner.dataReader);
                        }
                        // GC.Collect with no arguments forces a blocking collection of all
                        // generations.
                        GC.Collect();
                        // Reporting department and address come from the program setup, not from
                        // the recording.
                        ReportData.CurrentStudy.ReportingDepartment = (string)ReadDepartment(ProgramData.CurrentSetup);
                        ReportData.CurrentStudy.ReportingDepartmentAddress = (string)ReadAddress(ProgramData.CurrentSetup);
                        // Fired after every report and FileData field is set, so code reacting to
                        // the trigger sees the complete new file.
                        Nerves.NewFileLoadedTrigger();
                        // Returning here still runs the finally block, so the cleanup happens on
                        // success as well; only UnloadRecord is left to the other paths.
                        loaded = true;
                        return;
                    }
                    // Reached only on a cancelled run.
                    if (args.Result as Exception != null)
                    {
                        throw ReadResult(args) as Exception;
                    }
                }
                catch (Exception e)
                {
                    // Error path: restarts the startup sequence and marks FileData as not
                    // initialized before showing the message.
                    Owner.RunStartupSequence();
                    FileData.IsInitialized = false;
                    // The message is the error text, followed by a separator and the inner
                    // exception's message when there is one; the window title is used as the
                    // caption.
                    DispatherMessageBox.Show((string)ConcatStrings(e.Message, (ReadInnerException(e) != null ? ConcatStrings(Resources2.StringTable.GetString(69680), ((Exception)ReadInnerException(e)).Message) : "")), (string)ReadTitle(Owner));
                }

                finally
                {
                    // Pairs with the SuppressFinalize call on the success path and restores the
                    // reader's finalizer.
                    if (Owner.dataReader != null)
                    {
                        GC.ReRegisterForFinalize(Owner.dataReader);
                    }
                    CollectGarbage();
                    // Runs on every outcome: loading decoration off, worker disposed and analysis
                    // preparation reset.
                    Owner.DecorationLoading(false);
                    DisposeComponent(Owner.backgroundWorker);
                    Owner.PrepareAnalysis(false);
                    // On any failure or cancel the partly loaded record is unloaded; a successful
                    // load keeps it.
                    if (!loaded)
                    {
                        Owner.UnloadRecord();
                    }
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysTrue()
            {
                return true;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysFalse()
            {
                return false;
            }

            /// <summary>
            /// Thread.Name assignment behind an object-typed signature; a non-Thread target throws
            /// InvalidCastException.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetThreadName(object a, object b)
            {
                ((global::System.Threading.Thread)a).Name = (string)b;
            }

            /// <summary>
            /// Resolves a type handle for a metadata token through Lookups2.MetadataResolver;
            /// LoadRecord turns the handle into a Type with GetTypeFromHandle.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.RuntimeTypeHandle GetTypeHandleFromToken(int token)
            {
                return Lookups2.MetadataResolver.GetTypeHandleFromToken(token);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.Type GetTypeFromHandle(global::System.RuntimeTypeHandle a)
            {
                return global::System.Type.GetTypeFromHandle(a);
            }

            /// <summary>
            /// Type equality is exact, so a subclass of the special reader type does not match and
            /// is built with the two-argument constructor.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AreTypesEqual(global::System.Type a, global::System.Type b)
            {
                return (a == b);
            }

            /// <summary>
            /// Argument b must be an object[]; Activator picks the constructor that matches the
            /// types of its elements.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CreateDataReader(global::System.Type a, object b)
            {
                return global::System.Activator.CreateInstance(a, (object[])b);
            }

            /// <summary>
            /// Hands the reader to FileData.IniTialize, which fills the shared static file state
            /// from it.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeFileData(object a)
            {
                global::VALLEVEX.Data.Static.FileData.IniTialize((global::VALLEVEX.IO.DataReader)a);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteReaderFirstName(object a, object b)
            {
                ((global::VALLEVEX.IO.DataReader)a).FirstName = (string)b;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteReaderId(object a, object b)
            {
                ((global::VALLEVEX.IO.DataReader)a).ID = (string)b;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteReaderBaseDateTime(object a, global::System.DateTime value)
            {
                ((global::VALLEVEX.IO.DataReader)a).BaseDateTime = value;
            }

            /// <summary>
            /// string.Concat treats null as empty, so a null prefix or message still yields the
            /// other part, for example null and "x" give "x".
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object a, object b)
            {
                return string.Concat((string)a, (string)b);
            }

            /// <summary>
            /// Output goes to whatever listeners are registered with Trace.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void TraceWriteLine(object a)
            {
                global::System.Diagnostics.Trace.WriteLine((string)a);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void CancelWorker(object a)
            {
                ((global::System.ComponentModel.BackgroundWorker)a).CancelAsync();
            }

            /// <summary>
            /// Casts to AsyncCompletedEventArgs, the base of RunWorkerCompletedEventArgs; a null
            /// argument throws NullReferenceException.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsCancelled(object a)
            {
                return ((global::System.ComponentModel.AsyncCompletedEventArgs)a).Cancelled;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.DateTime ReadReaderBaseDateTime(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).BaseDateTime;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteAnalysisStartMarkerTime(object a, global::System.TimeSpan value)
            {
                ((global::VALLEVEX.Data.Report.AnalysisData)a).StartMarkerTime = value;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteAnalysisStartTime(object a, global::System.TimeSpan value)
            {
                ((global::VALLEVEX.Data.Report.AnalysisData)a).StartTime = value;
            }

            /// <summary>
            /// Sample count per channel, used with the sample rate to work out duration.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static long ReadChannelLength(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).ChannelLength;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ReadSampleRate(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).SampleRate;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.TimeSpan TimeSpanFromSeconds(double a)
            {
                return global::System.TimeSpan.FromSeconds(a);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.TimeSpan TimeSpanFromTicks(long a)
            {
                return global::System.TimeSpan.FromTicks(a);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteAnalysisEndMarkerTime(object a, global::System.TimeSpan value)
            {
                ((global::VALLEVEX.Data.Report.AnalysisData)a).EndMarkerTime = value;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteAnalysisEndTime(object a, global::System.TimeSpan value)
            {
                ((global::VALLEVEX.Data.Report.AnalysisData)a).EndTime = value;
            }

            /// <summary>
            /// Reads the channel count from the reader, unlike ReadChannelCount, which reads
            /// FileData.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ReadChannels(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).Channels;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteStudyRecorderSerial(object a, object b)
            {
                ((global::VALLEVEX.Data.Report.Study)a).RecorderSerial = (string)b;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReadRecorderModel(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).RecorderModel;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteStudyRecorderModel(object a, object b)
            {
                ((global::VALLEVEX.Data.Report.Study)a).RecorderModel = (string)b;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteStudyRecordStart(object a, global::System.DateTime value)
            {
                ((global::VALLEVEX.Data.Report.Study)a).RecordStart = value;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteStudyRecordDuration(object a, global::System.TimeSpan value)
            {
                ((global::VALLEVEX.Data.Report.Study)a).RecordDuration = value;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteStudySourceFileName(object a, object b)
            {
                ((global::VALLEVEX.Data.Report.Study)a).SourceFileName = (string)b;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReadPacer(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).Pacer;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteStudyPacerDetectionString(object a, object b)
            {
                ((global::VALLEVEX.Data.Report.Study)a).PacerDetectionString = (string)b;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteStudyOrderNumber(object a, object b)
            {
                ((global::VALLEVEX.Data.Report.Study)a).OrderNumber = (string)b;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static global::System.DateTime ReadReaderDob(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).DOB;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReadReaderFirstName(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).FirstName;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReadReaderLastName(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).LastName;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WritePatientLastName(object a, object b)
            {
                ((global::VALLEVEX.Data.Report.Patient)a).LastName = (string)b;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReadReaderReferringDepartment(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).ReferringDepartment;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WritePatientReferringDepartment(object a, object b)
            {
                ((global::VALLEVEX.Data.Report.Patient)a).ReferringDepartment = (string)b;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReadReaderReferringPhysician(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).ReferringPhysician;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WritePatientReferringPhysician(object a, object b)
            {
                ((global::VALLEVEX.Data.Report.Patient)a).ReferringPhysician = (string)b;
            }

            /// <summary>
            /// Height and weight are copied as ints without any conversion.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ReadReaderHeight(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).Height;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WritePatientHeight(object a, int value)
            {
                ((global::VALLEVEX.Data.Report.Patient)a).Height = value;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ReadReaderWeight(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).Weight;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReadReaderId(object a)
            {
                return ((global::VALLEVEX.IO.DataReader)a).ID;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WritePatientId(object a, object b)
            {
                ((global::VALLEVEX.Data.Report.Patient)a).ID = (string)b;
            }

            /// <summary>
            /// Static read of FileData.Channels; it sees whatever FileData holds when called, not
            /// the current reader.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ReadChannelCount()
            {
                return global::VALLEVEX.Data.Static.FileData.Channels;
            }

            /// <summary>
            /// Casts to BeatCollection and initializes the beat at the given index.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitBeatAt(object a, int Index)
            {
                ((global::VALLEVEX.Data.Collections.BeatCollection)a).InitBeat(Index);
            }
        }

    }
}
