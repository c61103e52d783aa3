/*
 * Generates an ECG report inside a WPF user control and saves, exports or prints it. The static
 * constructor registers the report-section dependency properties. GenerateReport copies the
 * checkbox, gain, channel and format choices into those properties once per confirmed session. It
 * then queues a thread-pool worker that sends every UI step back through Dispatcher.Invoke and
 * stores the result in Nerves.Report. When the template editor raises AfterReportGenerated, the
 * renderer command is cached. SaveAsPDF, OnPreviewClick and OnExportClick read Nerves.Report, so a
 * report must be generated before any of them can work.
 */
namespace VALLEVEX.Viewers.Reporting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using VALLEVEX.Data.Tools;
    using Data;
    using IO;
    using System.Windows.Xps.Packaging;
    using System.Windows.Xps;
    using System.Windows.Documents;
    using System.Printing;
    using System.Threading;
    using System.IO;
    using System.IO.Packaging;
    using System.Windows.Threading;
    using VALLEVEX.Data.Report;
    using Data.Static;
    using System.Diagnostics;

    public partial class ReportViewer : UserControl
    {
        /// <summary>
        /// Runs once, before any ReportViewer instance exists, so every dependency property is
        /// registered before the first GetValue or SetValue. All of them except
        /// PrintProgressPrecent share OnPrintFormatChanged, so a change to any section flag, the
        /// gain, the channels or the format goes through that one callback.
        /// </summary>
        static ReportViewer()
        {
            // These type-wide fields are reset when the type is first initialised and are shared
            // by every ReportViewer instance.
            activeViewerCount = 0;
            fixedPageReaders = null;
            reflectedFields = null;

            // LineChartSelection starts as RR. Its value is later read in the worker through
            // IndexEnumerable().Count() to decide the HRV layout flag.
            LineChartSelectionProperty = DependencyProperty.Register("LineChartSelection", typeof(VALLEVEX.Viewers.ST.SelectedTabGraph), typeof(ReportViewer),
                                                                      new UIPropertyMetadata(VALLEVEX.Viewers.ST.SelectedTabGraph.RR, new PropertyChangedCallback(OnPrintFormatChanged)));

            ShowSummaryProperty = DependencyProperty.Register("ShowSummary", typeof(bool), typeof(ReportViewer), new UIPropertyMetadata(true, new PropertyChangedCallback(OnPrintFormatChanged)));
            ShowSTProperty = DependencyProperty.Register("ShowST", typeof(bool), typeof(ReportViewer), new UIPropertyMetadata(false, new PropertyChangedCallback(OnPrintFormatChanged)));
            ShowEventsProperty = DependencyProperty.Register("ShowEvents", typeof(bool), typeof(ReportViewer), new UIPropertyMetadata(true, new PropertyChangedCallback(OnPrintFormatChanged)));
            ShowTabularEventsProperty = DependencyProperty.Register("ShowTabularEvents", typeof(bool), typeof(ReportViewer), new UIPropertyMetadata(true, new PropertyChangedCallback(OnPrintFormatChanged)));
            ShowHRVProperty = DependencyProperty.Register("ShowHRV", typeof(bool), typeof(ReportViewer), new UIPropertyMetadata(false, new PropertyChangedCallback(OnPrintFormatChanged)));
            ShowQTProperty = DependencyProperty.Register("ShowQT", typeof(bool), typeof(ReportViewer), new UIPropertyMetadata(false, new PropertyChangedCallback(OnPrintFormatChanged)));
            ShowQTcProperty = DependencyProperty.Register("ShowQTc", typeof(bool), typeof(ReportViewer), new UIPropertyMetadata(false, new PropertyChangedCallback(OnPrintFormatChanged)));

            // The default List<bool> is one object, used as the default by every instance until
            // GenerateReport assigns channelsSelector.Value.
            FDChannelsProperty = DependencyProperty.Register("FDChannels", typeof(List<bool>), typeof(ReportViewer), new UIPropertyMetadata(new List<bool>(), new PropertyChangedCallback(OnPrintFormatChanged)));
            // Defaults to 1.25. GenerateReport overwrites it from CBoxGainSelector before each new
            // session's report.
            FullDisclosureGainProperty = DependencyProperty.Register("FullDisclosureGain", typeof(double), typeof(ReportViewer),
                         new UIPropertyMetadata(1.25, new PropertyChangedCallback(OnPrintFormatChanged)));

            ShowFullDisclosureProperty = DependencyProperty.Register("ShowFullDisclosure", typeof(bool), typeof(ReportViewer), new UIPropertyMetadata(false, new PropertyChangedCallback(OnPrintFormatChanged)));

            // Defaults to min60. GenerateReport sets it by casting formatSelector.SelectedIndex,
            // so the combo items must follow the PrintFormats enum order.
            PrintFormatProperty = DependencyProperty.Register("PrintFormat", typeof(PrintFormats), typeof(ReportViewer), new UIPropertyMetadata(PrintFormats.min60, new PropertyChangedCallback(OnPrintFormatChanged)));
            SummaryConfigurationSelectionProperty = DependencyProperty.Register("SummaryConfigurationSelection", typeof(VALLEVEX.Controls.SummaryReportConfigurationTypes), typeof(ReportViewer),
                                                                     new UIPropertyMetadata(VALLEVEX.Controls.SummaryReportConfigurationTypes.WithTable, new PropertyChangedCallback(OnPrintFormatChanged)));

            // This property has no change callback. Its CLR setter raises OnPropertyChanged
            // itself.
            PrintProgressPrecentProperty = DependencyProperty.Register("PrintProgressPrecent", typeof(int), typeof(ReportViewer), new UIPropertyMetadata(0));

            // The temporary file name is fixed once, when the type loads, and is the same for all
            // instances.
            GeneratedReportPath = VALLEVEX.IO.FileHelper.GetTempFullFileName();
        }

        /// <summary>
        /// InitializeComponent must run first, because summaryReportTemplateEditor and popCancel
        /// are null until the XAML is loaded.
        /// </summary>
        public ReportViewer()
        {
            InitializeComponent();

            // This handler caches the renderer command of each finished report and may recalculate
            // events.
            summaryReportTemplateEditor.AfterReportGenerated += new EventHandler(TemplateEditor_AfterReportGenerated);

            SizeChanged += new SizeChangedEventHandler(OnSizeChangedRepositionPopup);
        }

        /// <summary>
        /// Setting HorizontalOffset to its current value would raise no property change. Moving it
        /// by one pixel and back makes the Popup recompute its placement after the control is
        /// resized.
        /// </summary>
        void OnSizeChangedRepositionPopup(object sender, SizeChangedEventArgs e)
        {
            double point = popCancel.HorizontalOffset;
            popCancel.HorizontalOffset = point + 1;
            popCancel.HorizontalOffset = point;
        }

        static DependencyProperty LineChartSelectionProperty;
        static DependencyProperty ShowSummaryProperty;
        static DependencyProperty ShowSTProperty;
        static DependencyProperty ShowEventsProperty;
        static DependencyProperty ShowTabularEventsProperty;
        static DependencyProperty ShowHRVProperty;
        static DependencyProperty ShowQTProperty;
        static DependencyProperty ShowQTcProperty;

        static DependencyProperty FDChannelsProperty;
        static DependencyProperty FullDisclosureGainProperty;

        static DependencyProperty ShowFullDisclosureProperty;


        static DependencyProperty PrintFormatProperty;
        static DependencyProperty SummaryConfigurationSelectionProperty;
        static DependencyProperty PrintProgressPrecentProperty;

        /// <summary>
        /// Assigned only in the static constructor.
        /// </summary>
        static string GeneratedReportPath;

        /// <summary>
        /// Replacing the list raises OnPrintFormatChanged. Changing items inside the same list does
        /// not, because SetValue sees the same reference.
        /// </summary>
        public List<bool> FDChannels
        {
            get { return (List<bool>)GetValue(FDChannelsProperty); }
            set { SetValue(FDChannelsProperty, value); }
        }

        public double FullDisclosureGain
        {
            get { return (double)GetValue(FullDisclosureGainProperty); }
            set { SetValue(FullDisclosureGainProperty, value); }
        }

        public VALLEVEX.Viewers.ST.SelectedTabGraph LineChartSelection
        {
            get { return (VALLEVEX.Viewers.ST.SelectedTabGraph)GetValue(LineChartSelectionProperty); }
            set { SetValue(LineChartSelectionProperty, value); }
        }

        public PrintFormats PrintFormat
        {
            get { return (PrintFormats)GetValue(PrintFormatProperty); }
            set { SetValue(PrintFormatProperty, value); }
        }

        /// <summary>
        /// Raises both the dependency property change and OnPropertyChanged with the property's
        /// registered name.
        /// </summary>
        public int PrintProgressPrecent
        {
            get { return (int)GetValue(PrintProgressPrecentProperty); }
            set { SetValue(PrintProgressPrecentProperty, value); OnPropertyChanged(PrintProgressPrecentProperty.Name); }
        }

        /// <summary>
        /// GenerateReport derives this from the HRV, QT and QTc checkbox combination.
        /// </summary>
        public VALLEVEX.Controls.SummaryReportConfigurationTypes SummaryConfigurationSelection
        {
            get { return (VALLEVEX.Controls.SummaryReportConfigurationTypes)GetValue(SummaryConfigurationSelectionProperty); }
            set { SetValue(SummaryConfigurationSelectionProperty, value); }
        }
    
        #region Properties

        public bool ShowSummary
        {
            get { return (bool)GetValue(ShowSummaryProperty); }
            set { SetValue(ShowSummaryProperty, value); }
        }

        public bool ShowST
        {
            get { return (bool)GetValue(ShowSTProperty); }
            set { SetValue(ShowSTProperty, value); }
        }

        public bool ShowEvents
        {
            get { return (bool)GetValue(ShowEventsProperty); }
            set { SetValue(ShowEventsProperty, value); }
        }

        public bool ShowTabularEvents
        {
            get { return (bool)GetValue(ShowTabularEventsProperty); }
            set { SetValue(ShowTabularEventsProperty, value); }
        }


        public bool ShowHRV
        {
            get { return (bool)GetValue(ShowHRVProperty); }
            set { SetValue(ShowHRVProperty, value); }
        }

        public bool ShowQT
        {
            get { return (bool)GetValue(ShowQTProperty); }
            set { SetValue(ShowQTProperty, value); }
        }

        public bool ShowQTc
        {
            get { return (bool)GetValue(ShowQTcProperty); }
            set { SetValue(ShowQTcProperty, value); }
        }

        public bool ShowFullDisclosure
        {
            get { return (bool)GetValue(ShowFullDisclosureProperty); }
            set { SetValue(ShowFullDisclosureProperty, value); }
        }
        #endregion

        #region Generation

        void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            GenerateReport();
        }

        /// <summary>
        /// Runs on the UI thread. It locks the option controls, throws away any earlier report and
        /// checks the study. Only when the session is not yet confirmed does it capture the
        /// settings and start a background worker. The worker's finally block hides the wait shader
        /// and re-enables the controls whether generation succeeds or fails.
        /// </summary>
        void GenerateReport()
        {
            // These controls stay disabled until the dispatcher block in the worker's finally,
            // or an early exit, turns them back on. Any control added to this list must also be
            // added to both re-enable lists below and to EnableGenerationControls.
            tray.IsEnabled = false;
            btnSavePDF.IsEnabled = false;
            btnSendPdf.IsEnabled = false;
            chkEvents.IsEnabled = false;
            chkHRV.IsEnabled = false;
            chkQT.IsEnabled = false;
            chkQTC.IsEnabled = false;
            chkST.IsEnabled = false;
            chkSummary.IsEnabled = false;
            chkTabular.IsEnabled = false;
            fullDisclosureCheck.IsEnabled = false;

            // Collects before the previous report's visuals are released. A second collection
            // follows ClearMemory.
            System.GC.Collect();

            // Stays false while generation runs. The early-exit path below restores it.
            IsSummaryReportTemplateCanBeReloaded = false;

            // A report is on screen. The code marks it as not generated, removes the rendered
            // pages from the container and detaches the viewer document.
            if (IsReportIsNotGenerated == false)
            {
                IsReportIsNotGenerated = true;
                reportContainer.Children.Clear();
                documentViewer.Document = null;
            }

            // Any exception from hiding final is swallowed, so generation goes on.
            try
            {
                final.Hide();
            }
            catch { }

            // If the study check fails, the reload flag and the controls are restored and the
            // session flag is left unchanged.
            if (VALLEVEX.Data.Static.LoadedDatesArrays.EnsureStudyIsProperWorkedOut() == false)
            {
                IsSummaryReportTemplateCanBeReloaded = true;
                EnableGenerationControls();
                return;
            }

            // Disposes the full-disclosure stream and the application caches before the next
            // report allocates new ones.
            ClearMemory();

            System.GC.Collect();


            // Settings are taken from the controls only once per confirmed session; if the session
            // is already confirmed, this call only does the clearing above and re-enables the controls.
            if (VALLEVEX.Data.Nerves.IsReportConfirmedInSession == false)
            {
                // Adds the picker's time to the distance between BaseDateTime and 1899-12-31. For
                // example, if BaseDateTime is two days after that date and the picker shows 08:00,
                // ts is 2.08:00:00.
                TimeSpan ts = startTimePicker.Value.Add(MainWindow.BaseDateTime.Subtract(new DateTime(1899, 12, 31)));

                VALLEVEX.Data.DataArrays.ReportStartTime = ts;
                // Set before the worker starts, so a second click while the session is confirmed
                // takes the else branch and only re-enables the controls.
                VALLEVEX.Data.Nerves.IsReportConfirmedInSession = true;

                // QTc is cleared here, so in this pass only the first three branches below can
                // match and ShowQTc ends up false.
                chkQTC.IsChecked = false;

                // Mapping: none checked gives WithTable, HRV alone gives WithHRV, and QT with or
                // without HRV gives WithQT. For example, HRV and QT both checked gives WithQT. The
                // casts throw if a checkbox is in the null (indeterminate) state.
                if (((!(bool)chkHRV.IsChecked) && (!(bool)chkQT.IsChecked)) && (!(bool)chkQTC.IsChecked))
                {
                    SummaryConfigurationSelection = VALLEVEX.Controls.SummaryReportConfigurationTypes.WithTable;
                }
                else if (((bool)chkHRV.IsChecked) && (!(bool)chkQT.IsChecked) && (!(bool)chkQTC.IsChecked))
                {
                    SummaryConfigurationSelection = VALLEVEX.Controls.SummaryReportConfigurationTypes.WithHRV;
                }
                else if (((!(bool)chkHRV.IsChecked) && ((bool)chkQT.IsChecked) && (!(bool)chkQTC.IsChecked)) || (((bool)chkHRV.IsChecked) && ((bool)chkQT.IsChecked) && (!(bool)chkQTC.IsChecked)))
                {
                    SummaryConfigurationSelection = VALLEVEX.Controls.SummaryReportConfigurationTypes.WithQT;
                }
                else if ((!(bool)chkHRV.IsChecked) && (!(bool)chkQT.IsChecked) && ((bool)chkQTC.IsChecked))
                {
                    SummaryConfigurationSelection = VALLEVEX.Controls.SummaryReportConfigurationTypes.WithQTc;
                }
                else if ((((bool)chkHRV.IsChecked) && (!(bool)chkQT.IsChecked) && ((bool)chkQTC.IsChecked)) || (((bool)chkHRV.IsChecked) && ((bool)chkQT.IsChecked) && ((bool)chkQTC.IsChecked)))
                {
                    SummaryConfigurationSelection = VALLEVEX.Controls.SummaryReportConfigurationTypes.WithHRVandQTc;
                }

                // Each assignment raises OnPrintFormatChanged only when the value actually differs
                // from the current one.
                ShowST = (bool)chkST.IsChecked;
                ShowEvents = (bool)chkEvents.IsChecked;
                ShowTabularEvents = (bool)chkTabular.IsChecked;
                ShowHRV = (bool)chkHRV.IsChecked;
                ShowQT = (bool)chkQT.IsChecked;
                ShowQTc = (bool)chkQTC.IsChecked;
                // The comparison with true treats an indeterminate checkbox as false instead of
                // throwing.
                ShowFullDisclosure = fullDisclosureCheck.IsChecked == true;

                // The same gain goes into the global setting and the dependency property.
                // SelectedValue must be a boxed double, or the cast throws.
                VALLEVEX.Globals.Globals.FullDisclosureGain = (double)CBoxGainSelector.SelectedValue;
                FullDisclosureGain = (double)CBoxGainSelector.SelectedValue;

                // The global setting and FDChannels hold the same list reference.
                VALLEVEX.Globals.Globals.FullDisclosureSelectedChannels = channelsSelector.Value;

                FDChannels = channelsSelector.Value;

                // Cleared so no stale commands remain. TemplateEditor_AfterReportGenerated sets it
                // again from the new report.
                VALLEVEX.Data.Nerves.CachedReportCommand = null;

                PrintFormat = (PrintFormats)formatSelector.SelectedIndex;

                // The wait shader stays visible until the worker's finally block hides it.
                VALLEVEX.Viewers.ST.EnsembleSTViewer.ResetStorage();
                MainWindow.PleaseWaitShader.Show = true;

                // Timing is traced twice: "tac" after generation returns, then, after a restart,
                // "tic" in the finally block.
                stWatch = Stopwatch.StartNew();

                // Runs on a thread-pool thread. Every access to controls or properties goes
                // through Dispatcher.Invoke, which blocks the worker until the UI thread has run
                // the delegate.
                System.Threading.ThreadPool.QueueUserWorkItem(delegate
                {

                    try
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            // The preview summary is used only when TemplateReportTest is on and
                            // none of RunReport4 through RunReport7 is set. Otherwise the filled
                            // summary is used.
                            VALLEVEX.Controls.SummaryReportConfigurationPane sumPanel = (Global_VARs.TemplateReportTest && (!Global_VARs.RunReport4 && !Global_VARs.RunReport5 && !Global_VARs.RunReport6 && !Global_VARs.RunReport7))
                                ? summaryReportTemplateEditor.GetPreviewSummary()
                                : summaryReportTemplateEditor.GetFilledSummary();

                            if (sumPanel == null)
                            {
                                // Leaves only this lambda. The worker still sizes the container
                                // and generates the report.
                                return;
                            }

                            sumPanel.UpdatePrintLayout();
                        }));

                        // The default page area is 567 × 800 pixels. Doubled switches to A0, 841 ×
                        // 1189 mm, converted and truncated. For example, with a factor of 3.78,
                        // A0_WIDTH is (int)3178.98 = 3178. Halved takes Global_VARs.ReportWidth
                        // and ReportHeight.
                        int DEFAULT_WIDTH = 567;
                        int DEFAULT_HEIGHT = 800;

                        int A0_WIDTH = (int)(841 * VALLEVEX.Globals.Globals.MillimetersToPixels);
                        int A0_HEIGHT = (int)(1189 * VALLEVEX.Globals.Globals.MillimetersToPixels);

                        // Any value not listed keeps the 567 × 800 default.
                        switch (VALLEVEX.Viewers.ST.EnsembleSTViewer.ResultsReportGraphSize)
                        {
                            case VALLEVEX.Viewers.ST.EnsembleSTViewer.ReportGraphSizes.Default:
                                break;

                            case VALLEVEX.Viewers.ST.EnsembleSTViewer.ReportGraphSizes.Doubled:
                                DEFAULT_WIDTH = A0_WIDTH;
                                DEFAULT_HEIGHT = A0_HEIGHT;
                                break;

                            case VALLEVEX.Viewers.ST.EnsembleSTViewer.ReportGraphSizes.Halved:
                                DEFAULT_WIDTH = (int)Global_VARs.ReportWidth;
                                DEFAULT_HEIGHT = (int)Global_VARs.ReportHeight;
                                break;


                        }
                        // UpdateLayout forces measure and arrange at the new size before the
                        // generator runs.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            reportContainer.Width = DEFAULT_WIDTH;
                            reportContainer.Height = DEFAULT_HEIGHT;
                            reportContainer.UpdateLayout();
                        }));

                        // The generator runs on the UI thread with the chosen width and height.
                        // Its result goes into Nerves.Report, which SaveAsPDF and
                        // TemplateEditor_AfterReportGenerated later read.
                        VALLEVEX.Data.Nerves.Report = (VALLEVEX.Data.Report.ECGReportGenerationService)Dispatcher.Invoke((Func<int, int, VALLEVEX.Data.Report.ECGReportGenerationService>)VALLEVEX.Data.StaticHelpers.GenerateReport, DEFAULT_WIDTH, DEFAULT_HEIGHT);
                        stWatch.Stop();
                        Trace.WriteLine("tac = " + stWatch.ElapsedMilliseconds.ToString()); stWatch = Stopwatch.StartNew();

                    }
                    catch (Exception ex)
                    {
                        // The error is logged and shown. The finally block below still runs and
                        // re-enables the controls.
                        VALLEVEX.Data.Static.Logger.LogError("Error while report generation [ReportViewer_GenerateReport]", ex);
                        Dispatcher.Invoke(new Action(delegate
                        {
                            VALLEVEX.Data.Static.CustomMessageBox.Show(Properties.Language.MSG_AnErrorOccurredWhileReportGeneration + Environment.NewLine + ex.Message, Properties.Language.MSG_ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
                    }
                    finally
                    {
                        // Runs on the UI thread after both success and failure.
                        Dispatcher.Invoke(new Action(delegate
                        {
                            // After the layout is refreshed, CHECK_FILE_DATA_RESULT is cleared to
                            // null, so later passes skip this branch until it is set to true
                            // again. It is not cleared when the panel is null.
                            if (StudySummarySources.IsShortTermTurkey && VALLEVEX.Data.Report.ECGReportGenerationService.CHECK_FILE_DATA_RESULT == true && Global_VARs.Is_ContaiecgauditActualValues_Used3)
                            {
                                VALLEVEX.Controls.SummaryReportConfigurationPane sumPanel = summaryReportTemplateEditor.GetFilledSummary();

                                if (sumPanel != null)
                                {
                                    sumPanel.UpdatePrintLayout();

                                    VALLEVEX.Data.Report.ECGReportGenerationService.CHECK_FILE_DATA_RESULT = null;
                                }

                            }
                            stWatch.Stop();
                            Trace.WriteLine("tic = " + stWatch.ElapsedMilliseconds.ToString());

                            // Marks the report as present, so the next GenerateReport clears the
                            // container first.
                            IsReportIsNotGenerated = false;
                            // Both branches show the same warning whenever QT is on and
                            // CNTRLTreeStart is above zero, whatever the HRV setting.
                            if (VALLEVEX.Data.Nerves.StudyData.ShowQT && !VALLEVEX.Data.Nerves.StudyData.ShowHRV && MainWindow.StudyData.CNTRLTreeStart > 0)
                            {
                                VALLEVEX.Controls.MessageBoxCustom.Show(Properties.Language.Title_Capture, Properties.Language.MSG_NotReliableEventData, System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("/Images/warning_window.png", UriKind.RelativeOrAbsolute)), false, 3000, VALLEVEX.Controls.MessageBoxCustom.MessageBox2);
                            }
                            else if (VALLEVEX.Data.Nerves.StudyData.ShowQT && VALLEVEX.Data.Nerves.StudyData.ShowHRV && MainWindow.StudyData.CNTRLTreeStart > 0)
                            {
                                VALLEVEX.Controls.MessageBoxCustom.Show(Properties.Language.Title_Capture, Properties.Language.MSG_NotReliableEventData, System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("/Images/warning_window.png", UriKind.RelativeOrAbsolute)), false, 3000, VALLEVEX.Controls.MessageBoxCustom.MessageBox2);
                            }

                            try
                            {
                                // This outer delegate already runs on the dispatcher's thread, so
                                // this Invoke runs its delegate right away.
                                Dispatcher.Invoke(new Action(delegate
                                {
                                    VALLEVEX.Controls.SummaryReportConfigurationPane sumPanel = summaryReportTemplateEditor.GetFilledSummary();

                                    // With no summary panel the controls are re-enabled and the
                                    // delegate returns. The code after this try block re-enables
                                    // them again anyway.
                                    if (sumPanel == null)
                                    {
                                        tray.IsEnabled = true;
                                        btnSavePDF.IsEnabled = true;
                                        btnSendPdf.IsEnabled = true;
                                        chkEvents.IsEnabled = true;
                                        chkHRV.IsEnabled = true;
                                        chkQT.IsEnabled = true;
                                        chkQTC.IsEnabled = true;
                                        chkST.IsEnabled = true;
                                        chkSummary.IsEnabled = true;
                                        chkTabular.IsEnabled = true;
                                        fullDisclosureCheck.IsEnabled = true;

                                        return;
                                    }

                                    // With no reload pending, only the layout is updated. Its flag
                                    // is true only when ShowHRV is on, LineChartSelection has no
                                    // indices and the file is HRV 2.0.
                                    if (summaryReportTemplateEditor.IsShouldReloadSummaryWasWorkedOut() == false && IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis == false)
                                    {
                                        sumPanel.UpdatePrintLayout(ShowHRV && LineChartSelection.IndexEnumerable().Count() == 0 && FileData.P7P.IsHRV2_0);
                                    }
                                    else
                                    {
                                        // The pending-refresh flag is cleared before the query
                                        // runs, so a later pass does not refresh again.
                                        IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis = false;
                                        AnalysisData.Query(delegate
                                           {

                                               // The QTc box is restored from the study before
                                               // events are recalculated, the template is reloaded
                                               // and the metrics are saved.
                                               chkQTC.IsChecked = MainWindow.StudyData.NormalQTC;
                                               CalculateEventsReloadSummarySaveCurrentStudy();
                                           });
                                    }

                                    IsEditedFlag = false;
                                }));
                            }
                            catch (Exception ex)
                            {
                                Dispatcher.Invoke(new Action(delegate
                                {
                                    // When the recorded exception text contains "P7P", only that
                                    // text is shown. Otherwise the full ex.ToString() is shown.
                                    Global_VARs.ExceptionThrow(ex);

                                    if (!Global_VARs.ExceptionString.Contains("P7P"))
                                        VALLEVEX.Data.Static.CustomMessageBox.Show(Properties.Language.MSG_AnErrorOccurredWhileReportGeneration + Environment.NewLine + Environment.NewLine + ex.ToString(), Properties.Language.MSG_ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                                    else
                                        VALLEVEX.Data.Static.CustomMessageBox.Show(Properties.Language.MSG_AnErrorOccurredWhileReportGeneration + Environment.NewLine + Environment.NewLine + Global_VARs.ExceptionString, Properties.Language.MSG_ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                                }));
                            }
                            finally
                            {

                                // Hides the shader that was shown before the worker was queued,
                                // even when the layout step throws.
                                MainWindow.PleaseWaitShader.Show = false;
                            }

                            // Runs after the try/catch above, so the controls come back in every
                            // outcome of the worker.
                            tray.IsEnabled = true;
                            btnSavePDF.IsEnabled = true;
                            btnSendPdf.IsEnabled = true;
                            chkEvents.IsEnabled = true;
                            chkHRV.IsEnabled = true;
                            chkQT.IsEnabled = true;
                            chkQTC.IsEnabled = true;
                            chkST.IsEnabled = true;
                            chkSummary.IsEnabled = true;
                            chkTabular.IsEnabled = true;
                            fullDisclosureCheck.IsEnabled = true;

                        }));
                    }
                });
            }
            else
            {
                // The session is already confirmed, so no report is generated and only the
                // controls are unlocked.
                EnableGenerationControls();
            }
        }

        /// <summary>
        /// Started on the UI thread and stopped on both the worker and the UI thread. Only one
        /// generation may use it at a time.
        /// </summary>
        Stopwatch stWatch;

        /// <summary>
        /// Must list the same controls that GenerateReport disables.
        /// </summary>
        void EnableGenerationControls()
        {
            tray.IsEnabled = true;
            btnSavePDF.IsEnabled = true;
            btnSendPdf.IsEnabled = true;
            chkEvents.IsEnabled = true;
            chkHRV.IsEnabled = true;
            chkQT.IsEnabled = true;
            chkQTC.IsEnabled = true;
            chkST.IsEnabled = true;
            chkSummary.IsEnabled = true;
            chkTabular.IsEnabled = true;
            fullDisclosureCheck.IsEnabled = true;
        }



        /// <summary>
        /// Returns early when no report exists. Otherwise it blocks the raising thread for 500 ms
        /// and caches the renderer command. Events are recalculated only when QTc is unchecked; in
        /// the QTc case the worker's AnalysisData.Query path can do it instead.
        /// </summary>
        void TemplateEditor_AfterReportGenerated(object sender, EventArgs e)
        {
            if (VALLEVEX.Data.Nerves.Report == null)
            {
                return;
            }

            Thread.Sleep(500);

            VALLEVEX.Data.Nerves.CachedReportCommand = VALLEVEX.Data.Nerves.Report.RendererCommand;

            if (!(bool)chkQTC.IsChecked)
            {
                CalculateEventsReloadSummarySaveCurrentStudy();
            }

            IsEditedFlag = false;
        }

        /// <summary>
        /// Does nothing until CNTRLTreeStart is above zero. The three steps run synchronously in
        /// this order, so annotations are read before the template reload and the metrics save.
        /// </summary>
        void CalculateEventsReloadSummarySaveCurrentStudy()
        {
            if (MainWindow.StudyData.CNTRLTreeStart > 0)
            {
                Dispatcher.Invoke((Action<ReportViewer>)CalculateAnnotations, this);
                Dispatcher.Invoke((Action<ReportViewer>)ReloadSummaryTemplate, this);
                Dispatcher.Invoke((Action<ReportViewer>)SaveCurrentStudyMetrics, this);
            }
        }

        /// <summary>
        /// Stops the timer first, so the refresh runs once per start. The shader is hidden even if
        /// the refresh throws.
        /// </summary>
        void OnRefreshTimerTick(object sender, EventArgs e)
        {
            try
            {
                (sender as DispatcherTimer).Stop();

                CalculateEventsReloadSummarySaveCurrentStudy();
                IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis = false;
                IsEditedFlag = false;
            }
            finally
            {
                MainWindow.PleaseWaitShader.Show = false;
            }
        }

        /// <summary>
        /// Runs the load steps in order. The timer is stopped only after they all complete.
        /// </summary>
        void OnLoadedRefreshReport(object sender, EventArgs e)
        {
            LoadReportSettings();
            UpdateReportControls();
            MainWindow.PleaseWaitShader.Show = false;
            IsEditedFlag = false;
            RefreshSummaryLayout();
            (sender as DispatcherTimer).Stop();
        }

        #endregion

        /// <summary>
        /// Disposes the shared full-disclosure stream and then clears the application caches.
        /// </summary>
        void ClearMemory()
        {
            VALLEVEX.Globals.Methods.FullDisclosureUniversalMemoryStream.Dispose();
            App.ClearMemory();
        }

        /// <summary>
        /// Waits for finalizers, so objects freed by finalization are gone before this method
        /// returns.
        /// </summary>
        static void ForceMemoryCollection()
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Keeps only blocks that start a new page.
        /// </summary>
        static bool ShouldKeepBlock(Block block)
        {
            return block.BreakPageBefore;
        }

        /// <summary>
        /// Uses the same rule as ShouldKeepBlock: a block is kept when BreakPageBefore is set.
        /// </summary>
        static bool ShouldKeepBlockOnReload(Block block)
        {
            return block.BreakPageBefore;
        }

        /// <summary>
        /// Switches the progress bar to its indeterminate animation.
        /// </summary>
        void ShowProgressIndeterminate()
        {
            decorationProgressBar.IsIndeterminate = true;
        }

        /// <summary>
        /// Switches the progress bar back from indeterminate.
        /// </summary>
        void ResetProgressBar()
        {
            decorationProgressBar.IsIndeterminate = false;
        }

        #region Clear

        /// <summary>
        /// Detaches the document and marks the report as missing, but leaves session confirmation
        /// untouched. The next GenerateReport therefore still takes the confirmed path.
        /// </summary>
        public void Clear()
        {
            documentViewer.Document = null;
            IsReportIsNotGenerated = true;
        }

        /// <summary>
        /// Also resets session confirmation, so the next GenerateReport reads the controls again
        /// and generates a new report.
        /// </summary>
        void ClearDocumentViewer()
        {
            documentViewer.Document = null;
            IsSummaryReportTemplateCanBeReloaded = true;
            VALLEVEX.Data.Nerves.IsReportConfirmedInSession = false;
        }

        #endregion

        #region Cancel generation

        /// <summary>
        /// Only opens the cancel popup and records that it is showing.
        /// </summary>
        void OnCancelled(object sender, RoutedEventArgs e)
        {
            popCancel.IsOpen = true;
            isCancelpopupShown = true;
        }

        #endregion

        #region Event Handlers for Saving Reports

        /// <summary>
        /// Shows the print dialog through PrintQueue.CreateXpsDocumentWriter and writes
        /// reportSource to the chosen queue. A null writer or a cancelled dialog ends the method
        /// without a message.
        /// </summary>
        void SendReportByMail(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintDocumentImageableArea imageableArea = null;

                XpsDocumentWriter xpsWriter = PrintQueue.CreateXpsDocumentWriter(ref imageableArea);
                if (xpsWriter == null)
                    return;

                xpsWriter.Write(reportSource);

                MessageBox.Show("Filen har sparats.");
            }
            catch (PrintingCanceledException) { }
            catch (Exception ex)
            {
                VALLEVEX.Data.Static.Logger.LogError("Error while 'Save Report' (btn) event", ex);

                MessageBox.Show(Properties.Language.MSG_AnErrorOccurredWhileXpsSave + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Checks free space first, then saves a timestamped PDF under the temp folder. A low-space
        /// warning or a failed save returns without the saved message.
        /// </summary>
        void OnPreviewClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (VALLEVEX.Data.Static.AppSettings.ResultFolder.AppFileSavingLocation == null)
                {
                    // b is the free space in GiB. diskSpace truncates b to two decimals, so 0.1289
                    // becomes 12.89, then 12, then 0.12. diskMin works out to 0.25.
                    double b = ((VALLEVEX.Globals.Globals.AppPaths.GetFreeSpaceOfDrive() * 1.0) / (1024 * 1024 * 1024));
                    double diskSpace = Math.Truncate(b * Math.Pow(10, 2)) / Math.Pow(10, 2);
                    double diskMin = (Math.Truncate((1.0 / 4.0) * Math.Pow(10, 2)) / Math.Pow(10, 2));

                    if (b < (1.0 / 4.0))
                    {
                        VALLEVEX.Controls.MessageBoxCustom.Show(Properties.Language.Title_Capture, string.Format(Properties.Language.MSG_FreeDiskSpaceIsLessThanXGB, diskMin, diskSpace, "PDF"), System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("/Images/warning_window.png", UriKind.RelativeOrAbsolute)), false, 4000, VALLEVEX.Controls.MessageBoxCustom.MessageBox2);
                        return;
                    }
                }
                else
                {
                    // With a custom result folder, the drive of the expanded path must have at
                    // least 5 GB free.
                    if (new DriveInfo(System.IO.Path.GetPathRoot((VALLEVEX.Data.Static.AppSettings.ResultFolder.AppFileSavingLocation != null) ? Environment.ExpandEnvironmentVariables(VALLEVEX.Data.Static.AppSettings.ResultFolder.AppFileSavingLocation) : VALLEVEX.Globals.Globals.AppPaths.GetBinFolderPath()).Trim('\\')).AvailableFreeSpace < (5.0 * 1024 * 1024 * 1024))
                    {
                        VALLEVEX.Controls.MessageBoxCustom.Show(Properties.Language.Title_Capture, string.Format(Properties.Language.MSG_FreeDiskSpaceIsLessThanXGB, "5", String.Empty, "PDF"), System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("/Images/warning_window.png", UriKind.RelativeOrAbsolute)), false, 4000, VALLEVEX.Controls.MessageBoxCustom.MessageBox2);
                        return;
                    }
                }

                // Reset so the next GenerateReport reads the settings from the controls again. The
                // same reset is repeated below.
                VALLEVEX.Data.Nerves.IsReportConfirmedInSession = false;

                // The sanitised name gets ".pdf", then the date-time suffix, then a second ".pdf"
                // after whatever AppendDatetimeToSingleFileName returns.
                string pdfName = VALLEVEX.IO.FileHelper.GetStringWithReplaceOfForbiddenFileCharacters(VALLEVEX.Data.Static.LoadedDatesArrays.GetTabsCountFormatted()) + ".pdf";
                string pdfFolder = VALLEVEX.Data.Static.AppSettings.ResultFolder.AppFileSavingLocation;
                // If the saving location is an absolute path, Path.Combine returns it unchanged
                // instead of placing it under the temp folder.
                pdfFolder = Path.Combine(VALLEVEX.Globals.Globals.AppPaths.GetTempFolder(), pdfFolder ?? string.Empty);

                pdfName = VALLEVEX.Globals.Globals.AppPaths.AppendDatetimeToSingleFileName(pdfName);
                pdfName = pdfName + ".pdf";
                VALLEVEX.Data.Nerves.IsReportConfirmedInSession = false;

                // A folder that already starts with the default temp folder is used as it is,
                // compared case-insensitively through ToUpper. Any other folder is combined with
                // the temp folder once more.
                if (SaveAsPDF(Path.Combine((pdfFolder.ToUpper().StartsWith(Global_VARs.DefaultTempFolder.ToUpper())) ? pdfFolder : Path.Combine(VALLEVEX.Globals.Globals.AppPaths.GetTempFolder(), pdfFolder), pdfName)) == false)
                    return;

                VALLEVEX.Controls.MessageBoxCustom.Show(Properties.Language.Title_Capture, Properties.Language.MSG_PdfFileIsSaved, System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("/Images/info_window.png", UriKind.RelativeOrAbsolute)), false, 2000, VALLEVEX.Controls.MessageBoxCustom.MessageBox2);
            }
            catch (PrintingCanceledException) { }
            catch (Exception ex)
            {
                VALLEVEX.Data.Static.Logger.LogError("Error while 'Save Report' (btn) event", ex);

                MessageBox.Show(Properties.Language.MSG_AnErrorOccurredWhilePdfSave + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Builds a short name, saves the PDF to the send-attachment path, then hands it to one of
        /// two senders. This method has no catch, so exceptions from SaveAsPDF reach the caller.
        /// </summary>
        void OnExportClick(object sender, RoutedEventArgs e)
        {
            string pdfName = VALLEVEX.IO.FileHelper.GetStringWithReplaceOfForbiddenFileCharacters(VALLEVEX.Data.Static.LoadedDatesArrays.GetTabsCountFormatted());

            // Names over 25 characters keep their first 20 characters plus EarlyVersion.
            if (pdfName.Length > 25)
                pdfName = pdfName.Substring(0, 20) + Global_VARs.EarlyVersion;

            // The trims run in order. For example, "x0012x" becomes "0012x", then "0012", stays
            // "0012", then becomes "12".
            pdfName = pdfName.TrimStart('x');
            pdfName = pdfName.TrimEnd('x');
            pdfName = pdfName.TrimEnd('0');
            pdfName = pdfName.TrimStart('0');

            // The setting and the name are joined by plain concatenation, so the path setting must
            // already end with a separator.
            string tempPath = MainWindow.AppSettings.API.TemporaryFilePathToAttachWhileSendReport + pdfName + ".pdf";

            // Removes any earlier file first, so the new PDF is written to this name instead of
            // falling back to OutputFile's timestamped one.
            VALLEVEX.IO.FileHelper.DeleteFile(tempPath);

            if (SaveAsPDF(tempPath)==false)
                return;

            if(VALLEVEX.Data.Static.AppSettings.API.UseNH304ToSendReport)
            {
                // Clears all four question fields to empty strings before the report is validated
                // and sent.
                VALLEVEX.Globals.AskQuestionsVariables.ToReceiver = VALLEVEX.Globals.AskQuestionsVariables.FromReceiver = VALLEVEX.Globals.AskQuestionsVariables.BoardReceiver = VALLEVEX.Globals.AskQuestionsVariables.HomeToneNumber = "";
                VALLEVEX.Globals.Methods.AskQuestionsGeneration.SendReportFileValidation(PhonesUsePhonebook.Ekg.GetValue(), null, tempPath);
            }
            else
            VALLEVEX.Controls.SendReportViaServerTabs.Show(true, true, new VALLEVEX.Data.Statics.ReportSendingProperties() { ResultPickedPath = tempPath, OpenMailIndication = VALLEVEX.Controls.SendReportViaServerTabs.SendReportFormat.Pdf, ResultIsTemporary = true});
        }

        /// <summary>
        /// Writes the report commands as XPS into an in-memory package, converts that package to
        /// PDF and writes it to the output file. Nerves.Report must be set. It returns true
        /// whenever no exception is thrown; exceptions go to the caller.
        /// </summary>
        bool SaveAsPDF(string fileName)
        {
            using (new VALLEVEX.Globals.Methods.ProprietaryContentPDFSaveScope(VALLEVEX.Data.Statics.CacheFolder.GetReportDocumentPath()))
            {
                VALLEVEX.Globals.Methods.FullDisclosureUniversalMemoryStream ms = VALLEVEX.Globals.Methods.FullDisclosureUniversalMemoryStream.GetInitThisHolder();
                VALLEVEX.Globals.Methods.FullDisclosureUniversalMemoryStream xpsMs = null;

                try
                {
                    // xpsMs keeps the stream that backs the package, so the finally block can
                    // dispose it after the package is closed.
                    using (Package package = Package.Open(xpsMs = new VALLEVEX.Globals.Methods.FullDisclosureUniversalMemoryStream(), FileMode.Create, FileAccess.ReadWrite))
                    {                        
                        XpsDocument doc = new XpsDocument(package) { Uri = new Uri("http://reports.example/") };

                        try
                        {
                            XpsDocument.CreateXpsDocumentWriter(doc).Write(new ECGReportPdfGenerator().CreatePaginatorForReportCommands(VALLEVEX.Data.Nerves.Report.RendererCommand, true));
                        }
                        finally
                        {
                            // The XPS document is closed in a finally, so the package is complete
                            // before it is converted.
                            doc.Close();
                        }

                        // OutputFile may switch to a timestamped name if the requested file cannot
                        // be opened.
                        using (FileStream fs = OutputFile(fileName))
                        {
                            var saveThis = new MemoryStream();
                            ms.GetNewStreamCloseAndOpenOld().CopyTo(saveThis);
                            saveThis.Position = 0;

                            PDFConverter pdfconv = new PDFConverter();
                            // The PDF is built from the package and saved straight into the output
                            // stream.
                            pdfconv.ReturnFilename(package).Save(fs, false);
                        }
                    }
                }
                finally
                {
                    // Disposes the package stream if it was created. The holder is fetched again
                    // and its finalization is suppressed.
                    xpsMs?.Dispose();
                    ms = VALLEVEX.Globals.Methods.FullDisclosureUniversalMemoryStream.GetInitThisHolder();

                    if (ms != null)
                        GC.SuppressFinalize(ms);
                }

                // Shown only after a save that threw no exception.
                MessageBox.Show("Filen har sparats.");
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Creates the directory if needed and opens the file for exclusive writing. On any failure
        /// it retries once with the cleaned name plus "_", a dd-MM-yyyy_hh-mm-ss timestamp (hh is
        /// the 12-hour clock) and the original extension. An exception from the retry is not
        /// caught.
        /// </summary>
        FileStream OutputFile(string fileName)
        {
            VALLEVEX.IO.FileHelper.CreateIfDirNotExists(fileName);

            FileStream fs;

            try
            {
                fs = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            }
            catch (Exception)
            {
                fs = File.Open(Path.GetDirectoryName(fileName) + @"\" + VALLEVEX.IO.FileHelper.CleanFileName(Path.GetFileNameWithoutExtension(fileName)) + "_" + DateTime.Now.ToString("dd-MM-yyyy_hh-mm-ss") + Path.GetExtension(fileName), FileMode.Create, FileAccess.Write, FileShare.None);
            }

            return fs;
        }

        /// <summary>
        /// Reads annotations only when automatic event loading is on and no annotations are loaded
        /// yet. EventsCounted then takes the list count.
        /// </summary>
        void CalculateAnnotations(ReportViewer reportViewer)
        {
            if (VALLEVEX.Data.Nerves.StudyData.PersonInfo.AutomaticLoadAllEvents && MainWindow.FileData.FilesAnnotationsList.Count == 0)
            {
                AnnotationReader ar = new AnnotationReader();
                ar.ReadAnnotations(MainWindow.FileData.FilePath);
                VALLEVEX.Data.Nerves.StudyData.EventsCounted = (uint)MainWindow.FileData.FilesAnnotationsList.Count;
            }
        }

        /// <summary>
        /// Reloads the template only when the editor reports that a reload was worked out.
        /// </summary>
        void ReloadSummaryTemplate(ReportViewer reportViewer)
        {
            if (reportViewer.summaryReportTemplateEditor.IsShouldReloadSummaryWasWorkedOut())
                reportViewer.summaryReportTemplateEditor.ReloadTemplate();
        }

        /// <summary>
        /// Saves the metrics of the current study.
        /// </summary>
        void SaveCurrentStudyMetrics(ReportViewer reportViewer)
        {
            VALLEVEX.Data.Static.FileData.SaveCurrentStudyMetrics();
        }

        #region KeyDown
        /// <summary>
        /// Opens the print report only for Ctrl+P with no other modifier. Ctrl+Shift+P does not
        /// match the equality test.
        /// </summary>
        void reportMainDock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.P)
                return;

            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                VALLEVEX.Globals.ToolBarWindow.KeyboardHandler.GoToPrintReport(this);
        }
        #endregion
    }
}
