/*
 * Runs an offline ECG analysis in the background and applies its results to the shared static
 * collections behind this window. OnDoWork runs on a BackgroundWorker and calls
 * RunOfflineAnalysis, which starts one thread per entry of the request's results collection, ticks
 * a progress worker once a second on the UI dispatcher, and waits for every entry before merging
 * them. OnDoWork then loads the results into Collections and removes beats inside noisy regions.
 * OnWorkerCompleted resets the study to unanalysed on error, cancellation or fewer than two beats;
 * otherwise it records totals, flags atrial fibrillation events for printing and, when SVE
 * prematurity is not automatic, relabels SVE beats outside the prematurity range.
 * RunExternalAnalysis exchanges one results container with a helper process through a named
 * memory-mapped block.
 */
namespace VALLEVEX
{
    using ECGalgProc.Detection.Data;
    using ECGalgProc.Detection.Data.Analysis;
    using VALLEVEX.Controls;
    using VALLEVEX.Data;
    using VALLEVEX.Data.Collections;
    using VALLEVEX.Data.Objects;
    using VALLEVEX.Data.Static;
    using VALLEVEX.Data.Tools;
    using VALLEVEX.Detection;
    using VALLEVEX.Viewers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Shared;

    public sealed partial class MainWindow : Window
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // An exception thrown in OnDoWork arrives here as e.Error, so this branch also
                // covers failures inside RunOfflineAnalysis, including a chunk error it rethrew.
                if (e.Error != null)
                {
                    MessageBox.Show(e.Error.Message, @"3543", MessageBoxButton.OK, MessageBoxImage.Hand);

                    Trace.WriteLine(@"Offline analysis failed with following error: " + e.Error.Message);

                    // The reset clears the analysed flag, the button text and all collections,
                    // then rebuilds an empty beat list so the views have nothing stale to show.
                    FileData.IsAnalised = false;

                    UpdateAnalyzeButtonText(FileData.IsAnalised);

                    Collections.ClearAll();

                    InitializeBeatList();

                    UpdateAnalysisControls(true);

                    // No results: the study is no longer analysed.
                    SetScreenSate(ScreenStates.Analysis);
                }
                else if (e.Cancelled || Collections.GlobalBeatsList == null || Collections.GlobalBeatsList.Count < 2)
                {
                    FileData.IsAnalised = false;

                    UpdateAnalyzeButtonText(FileData.IsAnalised);

                    Collections.ClearAll();

                    InitializeBeatList();

                    UpdateAnalysisControls(true);

                    // No results: the study is no longer analysed.
                    SetScreenSate(ScreenStates.Analysis);
                }
                else
                {
                    // The report's summary is filled from the template with the new results.
                    reportViewer.IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis = true;

                    if (Collections.GlobalBeatsList != null && Collections.GlobalBeatsList.Count > 1)
                    {
                        ReportData.CurrentStudy.TotalBeats = Collections.GlobalBeatsList.Count;

                        // Duration is the span from the first to the last beat in seconds, with
                        // 0.5 added before the int cast truncates; for example, samples 1000 and
                        // 361000 at 250 Hz give 1440 seconds.
                        ReportData.CurrentStudy.StudyDurationSec = (int)(((Collections.GlobalBeatsList[Collections.GlobalBeatsList.Count - 1].Sample - Collections.GlobalBeatsList[0].Sample) / FileData.SampleRate) + 0.5);
                    }

                    // Only the kept atrial fibrillation collection is touched; every other event
                    // type is skipped.
                    foreach (KeyValuePair<EventType, EventCollection> pair in Collections.GlobalKeptEventCollectionList)
                    {
                        if (pair.Key != EventType.Atrial_Fibrillation)
                        {
                            continue;
                        }

                        int k = pair.Value.GetTotalBeatsAmount();

                        // Only the first EventsPrintAutoAmount beats of the kept atrial fibrillation events
                        // are flagged for printing; fewer are flagged if the collection holds
                        // fewer.
                        for (int i = 0; i < k && i < pair.Value.Count && i < ProgramData.CurrentSetup.EventsPrintAutoAmount; i++)
                        {
                            // For example, with 500 beats in the events, 12 events and an auto
                            // amount of 10, events 0 to 9 are flagged.
                            pair.Value[i].print = true;
                        }
                    }

                    Nerves.FileAnalyzedTrigger(true);

                    SetScreenSate(ScreenStates.Analyzed);

                    // This runs before CalculateEvents below reads AlgParametersString.
                    ReportData.CurrentAnalysisData.ApplyALGDefaultSetupParams(ProgramData.CurrentSetup);

                    // An empty version string stays empty; otherwise the text is taken starting
                    // just after the first colon and running to the first line break.
                    string alg_v = ALG.Version.Equals(string.Empty) ? @"" : ALG.Version.Substring(ALG.Version.IndexOf(':') + 1, ALG.Version.IndexOf('\n') - 1 - ALG.Version.IndexOf(':') + 1);

                    ReportData.CurrentAnalysisData.LastAnalysisVersion = @"[DLLx.SVE1] = " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + @" ; [ALGorithm.dll] = " + alg_v;

                    // add update of prematures calculation (161.3) because after first analysis premature calculation should be updated
                    if (!ProgramData.CurrentSetup.SVEPrematurityAutomatic)
                    {
                        // Prematurity is recomputed first, and events are then recalculated with
                        // the current parameter string, so the loop below reads the event
                        // collections as this call leaves them.
                        ReportData.CalculateEventSVEPremature(ReportData.CurrentAnalysisData);

                        ALG.CalculateEvents(false, ReportData.CurrentAnalysisData.AlgParametersString);

                        int sve_couplet = Controls.SVEEditor.ConstantPrematurityRanges.Maximum_Range;

                        int sve_run = ProgramData.CurrentSetup.MinRunLength;

                        List<Beat> beats_to_remove = new List<Beat>();

                        // S beats are gathered first and relabelled only after the scan, so the
                        // event collections are not changed while they are being enumerated.
                        foreach (EventCollection ec in Collections.GlobalEventCollectionList)
                        {
                            if (ec.eventType == EventType.SVE || ec.eventType == EventType.Couplet_SVE || ec.eventType == EventType.SVE_Run)
                            {
                                foreach (EventObj evn in ec)
                                {
                                    long start = evn.startSample;

                                    int local_index = Collections.GlobalBeatsList.IndexOf(start, new BeatStartComparer());

                                    int prematurity = Controls.SVEEditor.PrematurityAfterAnalysis.CalculatePrematurity(local_index);

                                    // An event whose prematurity lies within the inclusive range
                                    // [MinRunLength, Maximum_Range] keeps its beats. For example,
                                    // with 3 and 40, a prematurity of 25 is kept, while 50 sends
                                    // every S beat in that event's range to relabelling.
                                    if (prematurity >= sve_run && prematurity <= sve_couplet)
                                    {
                                        continue;
                                    }

                                    long range_start = evn.StartSample;

                                    long end = evn.endSample;

                                    List<Beat> beats = Collections.GlobalBeatsList.GetBeatsInRange(range_start, end);

                                    for (int i = 0; i < beats.Count; i++)
                                    {
                                        if (beats[i].annotation == Annotation.S)
                                        {
                                            beats_to_remove.Add(beats[i]);
                                        }
                                    }
                                }
                            }
                        }

                        // Each gathered beat becomes N, leaves its old template and joins every
                        // template with id -2 and annotation N; if there is none, a new one is
                        // created. The first beat that needs it therefore creates it, and later
                        // beats find it.
                        foreach (Beat beat in beats_to_remove)
                        {
                            beat.annotation = Annotation.N;

                            Template t = beat.ParentTemplate;

                            t.RemoveBeat(beat);

                            bool unknown_template_contains = false;

                            foreach (Template check_template in Collections.GlobalTemplatesList)
                            {
                                if (check_template.TemplateId == -2 && check_template.TemplateAnnotation == Annotation.N)
                                {
                                    unknown_template_contains = true;

                                    check_template.AddBeat(beat);
                                }
                            }

                            // A template left with no beats is removed, so the Templates tab lists
                            // no empty entries.
                            if (t.TotalBeats == 0)
                            {
                                Collections.GlobalTemplatesList.Remove(t);
                            }

                            if (!unknown_template_contains)
                            {
                                Template unknown_template = new Template(Annotation.N, -2, Data.Objects.Template.TemplateStatus.Default);

                                unknown_template.AddBeat(beat);

                                Collections.GlobalTemplatesList.Add(unknown_template);
                            }
                        }

                        ALG.UpdateBaseHypnogramInVM();

                        // The Templates tab shows the templates as relabelled.
                        templatesViewer.Init();
                    }
                }

                // These steps run after every branch above, success or not, so the overlay is
                // hidden and the report buttons come back whatever the outcome.
                ShowDecorationOverlay(false);

                // The Reports menu item is looked up by its header text within HeaderContent; if
                // no item carries that header, nothing is disabled.
                MenuItem repotView_btn = DependencyObjExtensions.FindChild<MenuItem>(HeaderContent, item => item.Header.ToString() == @"Reports");

                if (repotView_btn != null)
                {
                    repotView_btn.IsEnabled = false;
                }

                reportViewer.EnableMainButtons(true);
            }
            finally
            {
                // The completed worker is disposed and the stopwatch replaced, so the next
                // analysis starts timing from zero.
                if (sender is BackgroundWorker)
                {
                    (sender as BackgroundWorker).Dispose();

                    sender = new BackgroundWorker();

                    analysisStopwatch = new Stopwatch();
                }

                // The completion handler is raised even when the code above throws, because it
                // sits in the finally block; it receives the original completion arguments.
                if (analyzeDoneHandler != null)
                {
                    analyzeDoneHandler(null, new ValueEventArgs<RunWorkerCompletedEventArgs>(e));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AnalyseOfflineResultsContainer RunOfflineAnalysis(BackgroundWorker worker, string parameters)
        {
            // A null return tells OnDoWork that the run was cancelled.
            AnalyseOfflineResultsContainer ret = null;

            AnalysisRequest request = new AnalysisRequest();

            request.worker = worker;

            request.Owner = this;

            uint[] pacer = FileData.Pacer;

            SignalParameters signalParams = new SignalParameters(FileData.ADU2mV, (uint)FileData.ChannelLength, (uint)FileData.FBuffer.BufferOffset, FileData.FBuffer.InvData, FileData.FBuffer.BufferFileName, FileData.FBuffer.BufferStartPosition, FileData.Range_mV, (uint)FileData.Resolution, pacer, (uint)FileData.SampleRate);

            // The analysis covers analysisEnd - analysisStart samples from analysisStart; the
            // parameter string comes from the worker's argument.
            AnalysisParameters analysisParams = new AnalysisParameters(analysisMask, analysisStart, analysisEnd - analysisStart, parameters, ProgressPercent);

            request.inputResultsCollection = new AnalyseOfflineResultsCollection(signalParams, analysisParams, 0u);

            MappedFileWorker progressWorker = new MappedFileWorker();

            progressWorker.Owner = request;

            progressWorker.mmfName = @"analysis_progress";

            string name = @"from_process_data";

            bool created;

            // The mutex is created already owned, so helpers that open the same name wait until
            // the progress block exists and is cleared; it is released right after the zeroing,
            // and the handle is closed when this run ends, so the next run creates it again.
            using Mutex mutex = new Mutex(true, name, out created);

            // The progress block holds one zeroed byte per chunk. CreateNew throws if a mapping
            // with this name already exists, and it rejects a zero capacity, so an empty results
            // collection fails here.
            using (MemoryMappedFile mmf = MemoryMappedFile.CreateNew(progressWorker.mmfName, request.inputResultsCollection.Count))
            {
                using (MemoryMappedViewStream stream = mmf.CreateViewStream())
                {
                    BinaryWriter writer = new BinaryWriter(stream);

                    writer.Write(new byte[request.inputResultsCollection.Count], 0, request.inputResultsCollection.Count);
                }

                mutex.ReleaseMutex();

                DispatcherTimer timer2 = null;

                EventHandler eventHandler = null;

                try
                {
                    ParameterizedThreadStart starter = null;

                    ChunkProcessor processor = new ChunkProcessor();

                    processor.Worker = progressWorker;

                    processor.Owner = request;

                    // The timer is bound to the application dispatcher, so its ticks run on the UI
                    // thread while this worker thread blocks in Wait below.
                    timer2 = new DispatcherTimer(DispatcherPriority.Render, Application.Current.Dispatcher);

                    timer2.IsEnabled = true;

                    timer2.Interval = TimeSpan.FromSeconds(1d);

                    eventHandler = new EventHandler(progressWorker.DoWork);

                    timer2.Tick += eventHandler;

                    timer2.Start();

                    processor.Error = null;

                    // The countdown starts at the number of chunks, so Wait returns only after it
                    // has been signalled that many times.
                    processor.countdownEvent = new CountdownEvent(request.inputResultsCollection.Count);

                    int i;

                    // calling detection
                    for (i = 0; i < request.inputResultsCollection.Count; i++)
                    {
                        if (starter == null)
                        {
                            starter = new ParameterizedThreadStart(processor.ProcessChunk);
                        }

                        Thread thread = new Thread(starter);

                        // Each thread receives its chunk index as the start argument; all threads
                        // share one processor and its Error field.
                        thread.Start(i);
                    }

                    // waiting for results
                    processor.countdownEvent.Wait();

                    // A failure recorded by any chunk is rethrown only after every chunk has
                    // finished; the finally block below stops the timer first.
                    if (processor.Error != null)
                    {
                        throw processor.Error;
                    }
                }
                finally
                {
                    if (timer2 != null)
                    {
                        timer2.Stop();

                        timer2.Tick -= eventHandler;

                        timer2 = null;
                    }
                }
            }

            // Cancellation is checked only after all chunks have finished; the partial results are
            // then discarded.
            if (request.worker.CancellationPending)
            {
                return ret;
            }

            ret = request.inputResultsCollection.GetFinalResultsContainer();

            return ret;
        }

        /// <summary>
        /// One handler for the lines the helper processes print; they go to the trace.
        /// </summary>
        private static DataReceivedEventHandler onErrorReceived;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnProcessOutputReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data value marks the end of the stream and is skipped.
            if (e.Data != null)
                Trace.WriteLine(e.Data);
        }

        /// <summary>
        /// Puts every global beat back into its template, for templates rebuilt on a new beat list
        /// (UpdateTemplate then drops the beats that list no longer holds).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void initTemplatesList()
        {
            foreach (Beat beat in Collections.GlobalBeatsList)
            {
                // Beats without a parent template are skipped, and the Contains check keeps a beat
                // from being added to the same template twice.
                if (beat.ParentTemplate != null && !beat.ParentTemplate.BEATsList.Contains(beat))
                    beat.ParentTemplate.AddBeat(beat);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AnalyseOfflineResultsContainer RunExternalAnalysis(int threadNumber, AnalyseOfflineResultsContainer it)
        {
            try
            {
                byte[] byteArray = it.ToByteArray();

                // The mapping name ends with the thread number, so concurrent helpers each use
                // their own block.
                string mmfName = Resources2.StringTable.ubw(133308) + threadNumber.ToString();

                // This fixed 64 MiB block carries both the request and the reply, each written as
                // a 4-byte length followed by that many bytes.
                long mmfSize = 67108864;

                int size;

                using (MemoryMappedFile mmf = MemoryMappedFile.CreateNew(mmfName, mmfSize))
                {
                    using (MemoryMappedViewStream stream = mmf.CreateViewStream())
                    {
                        BinaryWriter writer = new BinaryWriter(stream);

                        writer.Write(byteArray.Length);

                        writer.Write(byteArray, 0, byteArray.Length);
                    }

                    // The helper receives the thread number so it can open the same named block.
                    string localArguments = string.Format(@"{0} {1}", Resources2.StringTable.ubw(133320), threadNumber.ToString());

                    ProcessStartInfo info = new ProcessStartInfo(@"analysis_process.exe", localArguments);

                    info.RedirectStandardOutput = true;

                    info.UseShellExecute = false;

                    info.CreateNoWindow = true;

                    info.RedirectStandardError = true;

                    info.ErrorDialog = true;

                    Process process = new Process();

                    process.StartInfo = info;

                    if (onErrorReceived == null)
                    {
                        onErrorReceived = new DataReceivedEventHandler(OnProcessOutputReceived);
                    }

                    process.OutputDataReceived += onErrorReceived;

                    process.Start();

                    process.PriorityClass = ProcessPriorityClass.High;

                    process.PriorityBoostEnabled = true;

                    process.BeginOutputReadLine();

                    // Standard error is drained too, so a helper that fills it cannot block.
                    process.BeginErrorReadLine();

                    // The mapping stays open inside this using block while the helper runs, so the
                    // named block still exists for the helper to read and overwrite.
                    process.WaitForExit();

                    int processResult = process.ExitCode;

                    // Only a success or partial-success exit code is accepted; any other code
                    // throws and no reply is read.
                    if (processResult != ECGalgProc.ExitCodes.Success && processResult != ECGalgProc.ExitCodes.PartialSuccess)
                    {
                        throw new Exception(@"Analysis process " + threadNumber.ToString() + @" failed.");
                    }

                    using (MemoryMappedViewStream stream2 = mmf.CreateViewStream())
                    {
                        BinaryReader reader = new BinaryReader(stream2);

                        // The reply uses the same layout as the request: an Int32 length, then the
                        // serialised container.
                        size = reader.ReadInt32();

                        byteArray = reader.ReadBytes(size);
                    }
                }

                return AnalyseOfflineResultsContainer.FromByteArray(byteArray);
            }
            catch
            {
                throw;
            }
        }

        #region BW Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerNonUserCode]
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            Console.Out.WriteLine(Resources2.StringTable.ubw(133370));

            try
            {
                // The worker's argument is the ALG parameter string passed on to the chunk
                // threads.
                string parameters = e.Argument.ToString();

                AnalyseOfflineResultsContainer analysisResults = RunOfflineAnalysis(worker, parameters);

                if (!worker.CancellationPending && analysisResults != null)
                {
                    FileData.SetAnalysisRange(analysisMask, analysisStart, analysisEnd, ProgressPercent);

                    Data.Static.Collections.UpdateCollectionsFromObject(analysisResults);

                    // When auto exclusion is on, the kept atrial fibrillation event annotations
                    // are adjusted right after the collections are loaded.
                    if (ALG._isEventsAutoExclude)
                    {
                        AnnotationTransitionChanger changer = new AnnotationTransitionChanger();

                        changer.ChangeGlobalKeptAFIBCollectionEventAnnotations(isDoCover: false, isUpdatingMainBtnsDataSource: false, isApplyingChangesComplete: true);
                    }

                    int noiseBeatsToRemove = 0;

                    // The beats inside every noisy region are counted before anything is deleted,
                    // to see how many would survive.
                    foreach (NoisyRegion nr in Collections.GlobalNoisyRegionCollection)
                    {
                        noiseBeatsToRemove += Collections.GlobalBeatsList.GetBeatsInRange(nr.StartSample, nr.EndSample).Count;
                    }

                    // If deleting them would leave fewer than two beats, only the first and last
                    // beats are kept instead. For example, with 100 beats of which 99 lie in
                    // noise, 100 - 99 = 1, so the list becomes those two beats and
                    // OnWorkerCompleted still sees a usable study.
                    if (Collections.GlobalBeatsList.Count > 1 && Collections.GlobalBeatsList.Count - noiseBeatsToRemove < 2)
                    {
                        BeatCollection newBeats = new BeatCollection();

                        newBeats.Add(Collections.GlobalBeatsList[0]);

                        newBeats.Add(Collections.GlobalBeatsList[Collections.GlobalBeatsList.Count - 1]);

                        Collections.GlobalBeatsList = newBeats;

                        initTemplatesList();

                        // Empty templates are collected and removed after the loop, because
                        // removing them while iterating GlobalTemplatesList would invalidate the
                        // enumerator.
                        List<Template> tempemplatesToRemove = new List<Template>();

                        foreach (Template template in Collections.GlobalTemplatesList)
                        {
                            template.UpdateTemplate();

                            if (template.BeatsNumber == 0)
                            {
                                tempemplatesToRemove.Add(template);
                            }
                        }

                        foreach (Template templateToRemove in tempemplatesToRemove)
                        {
                            Collections.GlobalTemplatesList.Remove(templateToRemove);
                        }
                    }
                    else
                    {
                        foreach (NoisyRegion nr in Collections.GlobalNoisyRegionCollection)
                        {
                            Collections.DeleteBeatsInRange(nr.StartSample, nr.EndSample, false, false);
                        }
                    }
                }
                else
                {
                    // Marking the work cancelled makes OnWorkerCompleted take its cancelled branch
                    // and reset the study.
                    e.Cancel = true;
                }
            }
            catch (Exception e2)
            {
                throw e2;
            }
            finally
            {
                // The session flag is cleared on every outcome, including a thrown exception.
                IsSessionActive = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // While a cancel is pending, later progress reports are ignored: the bar drops to zero
            // and WPF is told to re-query its command states.
            if (!(sender as BackgroundWorker).CancellationPending)
            {
                progressBar.Value = e.ProgressPercentage;
            }
            else
            {
                CommandManager.InvalidateRequerySuggested();

                progressBar.Value = 0d;
            }
        }

        #endregion
    }
}
