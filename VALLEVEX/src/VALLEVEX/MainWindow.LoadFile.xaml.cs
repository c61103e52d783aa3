/*
 * Loads a recording into the shared static report and file state and reports the outcome through
 * Window._success. When FileData.IsHeaderFile is set, it restores a saved session from
 * SessionData's dictionaries and collections and clamps the saved sample range to the channel
 * length. Otherwise it fills the analysis, study and patient records from the raw Reader with the
 * whole record selected. A common tail then runs RunInitAlg over the chosen range, copies reader
 * properties into FileData, picks the screen state and, outside StandAlone mode, loads EMS data
 * from the command-line filter tokens. The remaining members are thin wrappers that cast object
 * arguments to AnalysisData, Study, DataReader, DataFileReader or Setup and read or write one
 * property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Tools;
using VALLEVEX.Detection;
using VALLEVEX.IO;
using VALLEVEX.IO.Serialization;
//==========================================================
namespace VALLEVEX {
    public sealed partial class MainWindow :
        System.Windows.Window,
        System.Windows.Markup.IComponentConnector {
        private sealed partial class AccessorHolder {
            internal sealed partial class FieldAccessors {
                /// <summary>
                /// Exceptions from the load do not leave this method. The outer catch passes them
                /// to LoadExceptionCatchAndCleanup and clears _success, so callers must check
                /// _success rather than wait for a throw. The finally block runs on every path,
                /// including the early return when ShouldLoad is false, so the loading UI is always
                /// reset.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void LoadFile() {
                    // This call sits outside both try blocks, so if it throws, the finally block's
                    // UI reset does not run for it.
                    Nerves.NewFileLoadingTrigger();
                    try {
                        try {
                            // When loading is declined, cleanup gets a null exception, meaning no
                            // error to report. The return still passes through the finally block
                            // below.
                            if (!ShouldLoad) {
                                Window._success = false;
                                Window.Owner.LoadExceptionCatchAndCleanup(null);
                                return;
                            }
                            // Saved-session path. Patient and study are restored from their
                            // property dictionaries first, and the template, beat and noisy-region
                            // lists are then taken from SessionData into the global statics
                            // through out parameters.
                            if (Data.Static.FileData.IsHeaderFile) {
                                SerializationHelper.LoadPropertyDictionary(SessionData.patientPropertiesDictionary, Data.Static.ReportData.CurrentPatient);
                                SerializationHelper.LoadPropertyDictionary(SessionData.studyPropertiesDictionary, Data.Static.ReportData.CurrentStudy);
                                // This reads FileData.Pacer as it stands before it is reassigned
                                // from the reader near the end of the method.
                                Data.Static.ReportData.CurrentStudy.PacerDetectionString = Data.Static.FileData.Pacer == null ? Window.localizedOFF : Window.localizedON;
                                SessionData.tbc.GetTemplateAndBeatsCollections(out Data.Static.Collections.GlobalTemplatesList, out Data.Static.Collections.GlobalBeatsList);
                                SessionData.nrc.GetNoisyRegionCollection(out Data.Static.Collections.GlobalNoisyRegionCollection);
                                SessionData.nrpac.GetNoisyRegionCollection(out Data.Static.Collections.GlobalPreAnalysysNoisyRegionCollection);
                                Data.Static.FileData.IsInitialized = true;
                                // Analysis is marked done only with three or more beats. With 0, 1
                                // or 2 beats the flag is left as it was, not set to false. For
                                // example, 3 beats gives true and 2 beats makes no change.
                                if (Data.Static.Collections.GlobalBeatsList.Count > 2) {
                                    Data.Static.FileData.IsAnalised = true;
                                }
                                // Analysis data is restored after the collections. The end-sample
                                // fields it brings back are clamped just below.
                                SerializationHelper.LoadPropertyDictionary(SessionData.analysisDataPropertiesDictionary, Data.Static.ReportData.CurrentAnalysisData);

                                AnalysisData analysis = Data.Static.ReportData.CurrentAnalysisData;
                                long channelLength = Data.Static.FileData.ChannelLength;
                                // lastSample is the last valid sample index. For example, a
                                // ChannelLength of 1000 gives 999.
                                uint lastSample = (uint)Data.Static.FileData.ChannelLength - 1u;
                                // EndSample keeps its saved value only if it is inside the
                                // channel. Unlike the three fields below, a saved 0 is kept here.
                                // With ChannelLength 1000, 1200 becomes 999 and 0 stays 0.
                                analysis.EndSample = analysis.EndSample < channelLength ? analysis.EndSample : lastSample;
                                // For this field and the next two, a saved 0 is treated as unset
                                // and replaced by lastSample, just as an out-of-range value is.
                                // With ChannelLength 1000, both 0 and 1500 become 999, while 400
                                // stays 400.
                                analysis.AnalyzedEndSample = analysis.AnalyzedEndSample < channelLength && analysis.AnalyzedEndSample != 0u ? analysis.AnalyzedEndSample : lastSample;
                                analysis.EndMarkerSample = analysis.EndMarkerSample < channelLength && analysis.EndMarkerSample != 0u ? analysis.EndMarkerSample : lastSample;
                                analysis.EndAnalysisSample = analysis.EndAnalysisSample < channelLength && analysis.EndAnalysisSample != 0u ? analysis.EndAnalysisSample : lastSample;

                                // A nonzero StartSample marks a session that starts inside the
                                // record. The start and end markers and analysis bounds are
                                // aligned to StartSample and to the EndSample already clamped
                                // above, and EndTime is computed from StartTime.
                                if (analysis.StartSample != 0u) {
                                    analysis.StartTime = TimeSpan.Zero;
                                    // The dictionary value is unboxed to TimeSpan. A missing key
                                    // or a value of another type throws, and the outer catch
                                    // handles it.
                                    analysis.StartTime = (TimeSpan)SessionData.analysisDataPropertiesDictionary[(string)LookupString(55286)];
                                    analysis.StartAnalysisSample = analysis.StartMarkerSample = analysis.StartSample;
                                    analysis.EndTime = TimeSpan.Zero;
                                    // EndTime is StartTime plus the whole channel's duration,
                                    // ChannelLength / SampleRate seconds. For example, 360000
                                    // samples at 200 Hz give 1800 s, so EndTime is StartTime plus
                                    // 30 minutes.
                                    analysis.EndTime = TimeSpan.FromTicks(analysis.StartTime.Ticks + TimeSpan.FromSeconds((double)Reader.ChannelLength / Reader.SampleRate).Ticks);
                                    analysis.EndAnalysisSample = analysis.EndMarkerSample = analysis.EndSample;
                                }
                                // For a DataFileReader whose saved template id is empty, this
                                // overrides the times above with the reader's base date. The
                                // DateTime ticks become a TimeSpan, so StartTime holds an absolute
                                // time. EndMarkerSample moves to the last sample of the channel.
                                if (Reader is DataFileReader && SessionData.tbc.templateId.Length == 0) {
                                    analysis.StartTime = TimeSpan.FromTicks(Reader.BaseDateTime.Ticks);
                                    analysis.StartMarkerSample = analysis.StartSample;
                                    analysis.EndTime = TimeSpan.FromTicks(Reader.BaseDateTime.Ticks + TimeSpan.FromSeconds((double)Reader.ChannelLength / Reader.SampleRate).Ticks);
                                    analysis.EndMarkerSample = (uint)Reader.ChannelLength - 1u;
                                }
                                // Saved events are restored only when no recalculation is
                                // requested. Otherwise the event lists are not loaded here, and
                                // the same flag is passed on to TriggerFileAnalyzed later.
                                if (!SessionData.ReCalculateEventsFlag) {
                                    SessionData.ec.GetEventsCollection(out Data.Static.Collections.GlobalEventCollectionList);
                                    Data.Static.Collections.GlobalEventCollectionList.Sort(new sortByEventCollectionByType());
                                    SessionData.dec.GetEventsCollection(out Data.Static.Collections.GlobalDeletedEventCollectionList);
                                    Data.Static.Collections.GlobalHRCollection = new HrCollection();
                                    // The RR collection is built with the analysis's abnormal-RR
                                    // mode and initialized with the channel length, converted to
                                    // double, before any minimum or maximum is set on it.
                                    Data.Static.Collections.GlobalRRCollection = new RrCollection(analysis.AbnormalRRMode);
                                    Data.Static.Collections.GlobalRRCollection.Init((double)Data.Static.FileData.ChannelLength, 0, 0);
                                    // Only the first event of each collection is used. Its
                                    // interesSample seeds the HR or RR minimum or maximum, and
                                    // every other event type is ignored. Empty collections are
                                    // skipped so that index 0 is never read on them.
                                    foreach (EventCollection eventCollection in Data.Static.Collections.GlobalEventCollectionList) {
                                        if (eventCollection.Count <= 0) {
                                            continue;
                                        }
                                        long sample = eventCollection[0].interesSample;
                                        if (eventCollection.eventType == EventType.Min_HR) {
                                            Data.Static.Collections.GlobalHRCollection.SetMinimum(sample);
                                        } else if (eventCollection.eventType == EventType.Min_RR) {
                                            Data.Static.Collections.GlobalRRCollection.SetMinimum(sample);
                                        } else if (eventCollection.eventType == EventType.Max_HR) {
                                            Data.Static.Collections.GlobalHRCollection.SetMaximum(sample);
                                        } else if (eventCollection.eventType == EventType.Max_RR) {
                                            Data.Static.Collections.GlobalRRCollection.SetMaximum(sample);
                                        }
                                    }
                                }
                                Nerves.KeepEvents();
                                // All lists the events of the other rows, not the copies it was saved with.
                                Data.Static.Collections.InitializeEventCollections();
                            } else {
                                AnalysisData analysis = Data.Static.ReportData.CurrentAnalysisData;
                                analysis.StartTime = TimeSpan.FromTicks(Reader.BaseDateTime.Ticks);
                                analysis.EndTime = TimeSpan.FromTicks(Reader.BaseDateTime.Ticks + TimeSpan.FromSeconds((double)Reader.ChannelLength / Reader.SampleRate).Ticks);
                                analysis.StartMarkerSample = analysis.StartAnalysisSample = 0u;
                                analysis.EndMarkerSample = analysis.EndAnalysisSample = (uint)Reader.ChannelLength - 1u;
                                analysis.UseStartMarker = false;
                                analysis.UseEndMarker = false;
                                // One true entry is added per reader channel, so every channel is
                                // selected. For example, 3 channels give [true, true, true].
                                List<bool> channels = new List<bool>();
                                for (int i = 0; i < Reader.Channels; i++) {
                                    channels.Add(true);
                                }
                                analysis.AnalysisSelectedChannels = channels;
                                analysis.AnalyzedChannels = channels;
                                analysis.AnalysisChannels = channels;

                                Study study = Data.Static.ReportData.CurrentStudy;
                                // Study fields come straight from the reader. RecordDuration uses
                                // the same ChannelLength / SampleRate seconds as EndTime above.
                                study.RecorderSerial = Reader.RecorderSerial;
                                study.RecorderModel = Reader.RecorderModel;
                                study.RecordStart = Reader.BaseDateTime;
                                study.RecordDuration = TimeSpan.FromSeconds((double)Reader.ChannelLength / Reader.SampleRate);
                                // A strong file name, when one is set in FileData, takes
                                // precedence over the reader's own file name.
                                SetSourceFileName(study, Data.Static.FileData.IsStrongFileNameSet ? GetStrongFileName() : Reader.FileName);
                                study.PacerDetectionString = Reader.Pacer == null ? Window.localizedOFF : Window.localizedON;
                                study.OrderNumber = Reader.Order;
                                DataFileReader dataFile = Reader as DataFileReader;
                                // Category, reporting person, report date and counter exist only
                                // on DataFileReader. Other readers leave these study fields
                                // unchanged.
                                if (dataFile != null) {
                                    study.Category = dataFile.Category;
                                    study.ReportingPersonName = dataFile.ReportingPersonName;
                                    study.ReportDate = dataFile.ReportDate;
                                    study.ReportCounter = dataFile.ReportCounter;
                                }

                                Patient patient = Data.Static.ReportData.CurrentPatient;
                                // Patient demographics are copied from the reader through the
                                // typed helper wrappers. The last step in this branch records the
                                // source file's MD5 in the study and then initializes the beat
                                // list.
                                SetAddress(patient, GetAddress(Reader));
                                patient.DOB = ReadDob(Reader);
                                WritePatientFirstName(patient, ReadFirstName(Reader));
                                WritePatientLastName(patient, ReadLastName(Reader));
                                patient.ReferringDepartment = (string)ReadReferringDepartment(Reader);
                                patient.ReferringPhysician = (string)ReadReferringPhysician(Reader);
                                patient.Height = Reader.Height;
                                WritePatientWeight(patient, ReadWeight(Reader));
                                WritePatientId(patient, ReadId(Reader));
                                WritePatientGender(patient, ReadGender(Reader));
                                WriteStudySourceFileMd5(study, ReadFileMd5());
                                CallInitializeBeatList();
                            }

                            // Common tail for both paths. From here on the code reads the analysis
                            // fields that one of the two branches has just set.
                            Window.Owner.tabPatient.IsSelected = true;
                            // For NR records, the channel selection is replaced with all channels,
                            // including any selection restored from a saved session.
                            if (Window.Owner.HolterRecordType == MainWindow.RecordType.NR) {
                                List<bool> channels = new List<bool>();
                                for (int i = 0; i < Reader.Channels; i++) {
                                    channels.Add(true);
                                }
                                Data.Static.ReportData.CurrentAnalysisData.AnalysisSelectedChannels = channels;
                                Data.Static.ReportData.CurrentAnalysisData.AnalyzedChannels = channels;
                                Data.Static.ReportData.CurrentAnalysisData.AnalysisChannels = channels;
                            }
                            // RunInitAlg receives the analyzed-channel flags as a bool array and
                            // the StartAnalysisSample to EndAnalysisSample range fixed above, so
                            // it depends on the clamping and defaults applied earlier. Progress is
                            // reported through Owner.ProgressPercent.
                            RunInitAlg(ToBoolArray(Data.Static.ReportData.CurrentAnalysisData.AnalyzedChannels), Data.Static.ReportData.CurrentAnalysisData.StartAnalysisSample, Data.Static.ReportData.CurrentAnalysisData.EndAnalysisSample, Window.Owner.ProgressPercent);
                            WriteAdu2mV(Reader.ADU2mV);
                            // The saved BaseStartTime is used only for header files, and only when
                            // it differs from DateTime.MinValue. In every other case the reader's
                            // base date is used.
                            if (Data.Static.FileData.IsHeaderFile && NotEqualDateTime(SessionData.BaseStartTime, DateTime.MinValue)) {
                                WriteBaseDateTime(SessionData.BaseStartTime);
                            } else {
                                WriteBaseDateTime(Reader.BaseDateTime);
                            }
                            WriteChannels(Reader.Channels);
                            // The source file name is set here for both paths, so a saved session
                            // also gets the current reader's name unless a strong file name is
                            // set.
                            SetSourceFileName(Data.Static.ReportData.CurrentStudy, Data.Static.FileData.IsStrongFileNameSet ? GetStrongFileName() : ReadFileName(Reader));
                            WriteMinMv(ReadMinMv(Reader));
                            // If a file with the same base name and the looked-up extension
                            // exists, its annotations are read over the channel length and handed
                            // to WritePacer with the reader. The existence check uses
                            // Path.ChangeExtension, while the read uses the ChangeFileExtension
                            // helper.
                            if (File.Exists(Path.ChangeExtension(Window.fileName, (string)LookupString(138686)))) {
                                WritePacer(Reader, ALG.ReadAnnotation((string)ChangeFileExtension(Window.fileName, LookupString(138686)), Reader.ChannelLength));
                            }
                            // FileData.Pacer is taken from the reader after the annotation step.
                            // The pacer string set earlier in either branch was computed before
                            // this assignment.
                            Data.Static.FileData.Pacer = (uint[])GetPacer(Reader);
                            WriteRangeMv(ReadRangeMv(Reader));
                            WriteResolution(Reader.Resolution);
                            Data.Static.FileData.SampleRate = Reader.SampleRate;
                            if (Reader != null) {
                                SuppressFinalize(Reader);
                            }
                            GC.Collect();
                            // For saved sessions, IsAnalised comes from the beat-count check
                            // above. The recalculation flag tells the handler whether events were
                            // restored or still need computing.
                            if (Data.Static.FileData.IsAnalised) {
                                TriggerFileAnalyzed(SessionData.ReCalculateEventsFlag);
                            }
                            // A saved Analyzed state opens the analyzed screen with the patient
                            // tab selected. Any other state, including that of a fresh raw file,
                            // goes to the Analysis screen.
                            if (Data.Static.ReportData.CurrentAnalysisData.ScreenState == ScreenStates.Analyzed) {
                                Window.Owner.SetScreenSate(ScreenStates.Analyzed);
                                SetTabItemSelected(Window.Owner.tabPatient, true);
                            } else {
                                Window.Owner.SetScreenSate(ScreenStates.Analysis);
                            }
                            // The reporting department and its address are taken from the current
                            // program setup on every load, replacing any values restored from a
                            // saved study.
                            WriteStudyReportingDepartment(Data.Static.ReportData.CurrentStudy, ReadSetupDepartment(Data.Static.ProgramData.CurrentSetup));
                            WriteStudyReportingDepartmentAddress(Data.Static.ReportData.CurrentStudy, ReadSetupAddress(Data.Static.ProgramData.CurrentSetup));
                            // Outside StandAlone mode, EMS data must load from the filter tokens.
                            // Exactly five tokens are required: index 2 is an existing file path,
                            // and indices 3 and 4 must parse as uint. For example, "12" and "34"
                            // give firstId 12 and secondId 34, while "abc" fails the parse and
                            // throws.
                            if (App.Mode != App.ApplicationMode.StandAlone) {
                                try {
                                    if (EntryPoint.filterTokens.Length == 5) {
                                        string emsFile = EntryPoint.filterTokens[2];
                                        uint firstId;
                                        uint secondId;
                                        if (!FileExists(emsFile)
                                            || !uint.TryParse(EntryPoint.filterTokens[3], out firstId)
                                            || !uint.TryParse(EntryPoint.filterTokens[4], out secondId)) {
                                            throw new Exception((string)LookupString(138778));
                                        }
                                        if (!EMSHelper.InitializePatientAndEMSData(emsFile, firstId, secondId)) {
                                            throw new Exception((string)LookupString(138696));
                                        }
                                    } else {
                                        throw new Exception((string)LookupString(138814));
                                    }
                                } catch (Exception ex) {
                                    // Each failure is traced together with every filter token and
                                    // then rethrown wrapped, keeping the original as
                                    // InnerException. The outer catch turns it into a failed load.
                                    TraceMessage((string)LookupString(138870) + ex.Message);
                                    if (EntryPoint.filterTokens != null) {
                                        TraceMessage(LookupString(139004));
                                        foreach (string token in EntryPoint.filterTokens) {
                                            Trace.WriteLine((string)LookupString(139020) + token);
                                        }
                                    }
                                    throw new Exception((string)LookupString(139026), ex);
                                }
                            }
                            // _success is set to true only after every step above, including the
                            // EMS step, has finished without throwing.
                            Window.Owner.tabPatient.IsSelected = true;
                            Window._success = true;
                        } catch (Exception ex) {
                            // Cleanup runs before _success is cleared, so during cleanup the flag
                            // still holds its earlier value.
                            Window.Owner.LoadExceptionCatchAndCleanup(ex);
                            Window._success = false;
                        }
                    } finally {
                        // On a refresh, the progress overlay is hidden and the screen is forced to
                        // Analyzed, even after a failure. Otherwise only the loading decoration is
                        // removed.
                        GC.Collect();
                        if (!IsRefresh) {
                            Window.Owner.DecorationLoading(false);
                        } else {
                            Window.Owner.ShowProgressOverlay(false);
                            Window.Owner.SetScreenSate(ScreenStates.Analyzed);
                        }
                    }
                }

                /// <summary>
                /// Returns the string-table entry for an id as object. Every caller in this method
                /// casts the result to string.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object LookupString(int id) {
                    return Resources2.StringTable.ubw(id);
                }

                /// <summary>
                /// The argument is cast to string, so a non-string object throws
                /// InvalidCastException here.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void TraceMessage(object message) {
                    Trace.WriteLine((string)message);
                }

                /// <summary>
                /// Both arguments are cast to string before concatenation, so non-string objects
                /// throw.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object ConcatStrings(object first, object second) {
                    return string.Concat((string)first, (string)second);
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool IsDemo() {
                    return MainWindow.Demo;
                }

                /// <summary>
                /// The filter checks below accept an object and cast it to Setup. An argument of
                /// any other type throws at the cast.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool IsFiltersEnabled(object setup) {
                    return ((Data.Report.Setup)setup).IsFiltersEnabled();
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool IsEmgEnabled(object setup) {
                    return ((Data.Report.Setup)setup).EMG;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool IsNoiseEnabled(object setup) {
                    return ((Data.Report.Setup)setup).Noise;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool IsBlfEnabled(object setup) {
                    return ((Data.Report.Setup)setup).BLF;
                }

                /// <summary>
                /// The AnalysisData accessors from here on cast their object argument. Passing a
                /// Study or reader instead fails at run time, not at compile time.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static uint GetEndSample(object analysis) {
                    return ((AnalysisData)analysis).EndSample;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetEndSample(object analysis, uint value) {
                    ((AnalysisData)analysis).EndSample = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static uint GetAnalyzedEndSample(object analysis) {
                    return ((AnalysisData)analysis).AnalyzedEndSample;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetAnalyzedEndSample(object analysis, uint value) {
                    ((AnalysisData)analysis).AnalyzedEndSample = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static uint GetEndMarkerSample(object analysis) {
                    return ((AnalysisData)analysis).EndMarkerSample;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetEndMarkerSample(object analysis, uint value) {
                    ((AnalysisData)analysis).EndMarkerSample = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static uint GetEndAnalysisSample(object analysis) {
                    return ((AnalysisData)analysis).EndAnalysisSample;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetEndAnalysisSample(object analysis, uint value) {
                    ((AnalysisData)analysis).EndAnalysisSample = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static uint GetStartSample(object analysis) {
                    return ((AnalysisData)analysis).StartSample;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetStartTime(object analysis, TimeSpan value) {
                    ((AnalysisData)analysis).StartTime = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static TimeSpan GetStartTime(object analysis) {
                    return ((AnalysisData)analysis).StartTime;
                }

                /// <summary>
                /// The reader accessors cast to DataReader, so they work for any reader that
                /// derives from it, DataFileReader included.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static int GetSampleRate(object reader) {
                    return ((DataReader)reader).SampleRate;
                }

                /// <summary>
                /// Wraps TimeSpan.FromSeconds. A duration is formed the same way above, as
                /// ChannelLength / SampleRate in seconds.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static TimeSpan SecondsToTimeSpan(double seconds) {
                    return TimeSpan.FromSeconds(seconds);
                }

                /// <summary>
                /// Wraps TimeSpan.FromTicks, which LoadFile uses to turn a DateTime's ticks into an
                /// absolute TimeSpan.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static TimeSpan TicksToTimeSpan(long ticks) {
                    return TimeSpan.FromTicks(ticks);
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static DateTime GetBaseDateTime(object reader) {
                    return ((DataReader)reader).BaseDateTime;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetStartMarkerSample(object analysis, uint value) {
                    ((AnalysisData)analysis).StartMarkerSample = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool GetAbnormalRRMode(object analysis) {
                    return ((AnalysisData)analysis).AbnormalRRMode;
                }

                /// <summary>
                /// The argument must be a List&lt;EventObj&gt;. An EventCollection passes this cast
                /// only if it derives from that list type.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static int GetEventCount(object events) {
                    return ((List<EventObj>)events).Count;
                }

                /// <summary>
                /// Reads the interesSample field that LoadFile uses to seed the HR and RR minima
                /// and maxima.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static long GetInterestSample(object eventObj) {
                    return ((EventObj)eventObj).interesSample;
                }

                /// <summary>
                /// The RR minimum and maximum setters mirror the direct calls made in the event
                /// loop of LoadFile.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetRrMinimum(object collection, long sample) {
                    ((RrCollection)collection).SetMinimum(sample);
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetRrMaximum(object collection, long sample) {
                    ((RrCollection)collection).SetMaximum(sample);
                }

                /// <summary>
                /// Forwards to the same Nerves.KeepEvents call that LoadFile makes before the event
                /// collections are initialized.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void KeepEvents() {
                    Nerves.KeepEvents();
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static long GetChannelLength(object reader) {
                    return ((DataReader)reader).ChannelLength;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetStartAnalysisSample(object analysis, uint value) {
                    ((AnalysisData)analysis).StartAnalysisSample = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetUseStartMarker(object analysis, bool value) {
                    ((AnalysisData)analysis).UseStartMarker = value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static int GetChannelCount(object reader) {
                    return ((DataReader)reader).Channels;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetRecorderSerial(object study, object serial) {
                    ((Study)study).RecorderSerial = (string)serial;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object GetRecorderModel(object reader) {
                    return ((DataReader)reader).RecorderModel;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetRecordDuration(object study, TimeSpan value) {
                    ((Study)study).RecordDuration = value;
                }

                /// <summary>
                /// Returns FileData.StrongFileName without checking IsStrongFileNameSet. LoadFile
                /// checks that flag before calling.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object GetStrongFileName() {
                    return Data.Static.FileData.StrongFileName;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetSourceFileName(object study, object fileName) {
                    ((Study)study).SourceFileName = (string)fileName;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object GetPacer(object reader) {
                    return ((DataReader)reader).Pacer;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetPacerDetectionString(object study, object value) {
                    ((Study)study).PacerDetectionString = (string)value;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetCategory(object study, object value) {
                    ((Study)study).Category = (string)value;
                }

                /// <summary>
                /// Needs a DataFileReader, not just a DataReader, because report fields exist only
                /// on that type. LoadFile reads them only after an as-cast has succeeded.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object GetReportingPersonName(object reader) {
                    return ((DataFileReader)reader).ReportingPersonName;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetReportingPersonName(object study, object value) {
                    ((Study)study).ReportingPersonName = (string)value;
                }

                /// <summary>
                /// As with the reporting person, this needs a DataFileReader argument, or the cast
                /// throws.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static DateTime GetReportDate(object reader) {
                    return ((DataFileReader)reader).ReportDate;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetReportCounter(object study, int value) {
                    ((Study)study).ReportCounter = value;
                }

                /// <summary>
                /// The reader's Address is returned as object and cast back to string in SetAddress
                /// when it is written to the patient.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static object GetAddress(object reader) {
                    return ((DataReader)reader).Address;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static void SetAddress(object patient, object value) {
                    ((Patient)patient).Address = (string)value;
                }
            }
        }
    }
}
