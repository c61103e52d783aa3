/*
 * Sets up and tears down the main window. Once the template is applied, InitializeTemplateControls
 * looks up the title-bar buttons, header and menu by name, attaches click and drag handlers, and
 * hides menu items according to App.Mode, Demo and EntryPoint.argsMatched. OnWindowLoaded then
 * either starts the stand-alone startup on a task or, in the other modes, goes straight to patient
 * selection and may load a file named by the command-line arguments. PleaseWaitShader is only
 * created in ShowPleaseWaitShader, and OnWindowLoaded, RunWaitShaderAction and OnClosing use it
 * without a null check. LoadFile runs LoadFileCore on its own thread while the calling thread
 * polls, and it keeps IsClosing true until it finishes, so UnloadRecord refuses to run during a
 * load.
 */
namespace VALLEVEX
{
    #region Usings

    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Interop;

    using VALLEVEX.Controls;
    using Data;
    using Data.Tools;
    using IO.Serialization.DefaultSettings;
    using ExceptionReports;

    #endregion

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        #region Public method

        /// <summary>
        /// Looks up the template parts and attaches their handlers, called when Loaded event is triggered
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeTemplateControls()
        {
            // The title suffix depends on ChoosePatientForReport.Demo or UpdateTool.Demo, not on
            // this window's Demo, and it is only applied when the logo element exists in the
            // template.
            HeaderElement = (FrameworkElement)Template.FindName("LogoImg", this);
            if (HeaderElement != null)
            {
                HeaderElement.MouseLeftButtonDown += OnTitleBarMouseDown;
                this.Title = MainWindowTitle + ((VALLEVEX.ChoosePatientForReport.Demo || UpdateTool.Demo) ? @" (prototype)" : string.Empty);
            }

            // In Demo mode the debug label, if present, gets BlackBrushForDebugText, and the
            // patient info control is disabled for the whole session.
            if (Demo == true)
            {
                Label dbgText = (Label)Template.FindName("debugText", this);
                if (dbgText != null)
                    dbgText.Foreground = BlackBrushForDebugText;
                patientInfoCtrl.IsEnabled = false;
            }

            // Each template part is optional: FindName returns null when no element has that name,
            // so a missing part only leaves its handler unattached, while an element of another
            // type would make the explicit cast throw.
            SecondButton = (Button)Template.FindName(Resources2.StringTable.ubw(126354), this);
            if (SecondButton != null)
                SecondButton.Click += OnCloseClick;

            ThirdButton = (Button)Template.FindName(Resources2.StringTable.ubw(126378), this);
            if (ThirdButton != null)
                ThirdButton.Click += OnOptionalButtonClick;

            ContentBorder = (Border)Template.FindName("MainWindowTemplate", this);
            if (ContentBorder != null)
                ContentBorder.MouseLeftButtonDown += OnContentBorderMouseLeftButtonDown;

            FirstButton = (Button)Template.FindName(Resources2.StringTable.ubw(126450), this);
            if (FirstButton != null)
                FirstButton.Click += OnFirstButtonClick;

            FourthButton = (Button)Template.FindName(Resources2.StringTable.ubw(126486), this);
            if (FourthButton != null)
                FourthButton.Click += OnMaximizeRestoreClick;

            FifthButton = (Button)Template.FindName(Resources2.StringTable.ubw(126514), this);
            if (FifthButton != null)
                FifthButton.Click += OnMinimizeClick;

            // Unlike FindName above, FindResource throws when the key is not found, so the menu
            // resource has to exist for setup to continue past this point.
            HeaderContent = (HeaderedContentControl)Template.FindName("MainMenu", this);
            if (HeaderContent != null)
                HeaderContent.Content = (Menu)FindResource(Resources2.StringTable.ubw(126566));

            // Outside StandAlone mode the File menu item is hidden and disabled. Each predicate
            // delegate is stored in its field on first use, so later calls reuse the same
            // instance.
            if (App.Mode != App.ApplicationMode.StandAlone)
            {
                if (FindFileMenuPredicate == null)
                    FindFileMenuPredicate = IsFileMenuItem;
                var fileMenuItem = VALLEVEX.Data.Tools.DependencyObjExtensions.FindChild<MenuItem>(HeaderContent, FindFileMenuPredicate);
                if (fileMenuItem != null)
                {
                    fileMenuItem.IsEnabled = false;
                    fileMenuItem.Visibility = Visibility.Collapsed;
                }
            }

            // When the command-line arguments did not match, the record menu item is hidden, and
            // any exception raised while searching for it is swallowed so the remaining menu setup
            // still runs.
            if (!EntryPoint.argsMatched)
            {
                try
                {
                    if (FindRecordMenuPredicate == null)
                        FindRecordMenuPredicate = IsRecordMenuItem;
                    var recordMenuItem = VALLEVEX.Data.Tools.DependencyObjExtensions.FindChild<MenuItem>(HeaderContent, FindRecordMenuPredicate);
                    if (recordMenuItem != null)
                    {
                        recordMenuItem.IsEnabled = false;
                        recordMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
                catch
                {
                }
            }

            // The demo menu item is only made visible here; it is never hidden, so its hidden
            // state has to come from the menu resource itself.
            if (Demo == true)
            {
                if (FindDemoMenuPredicate == null)
                    FindDemoMenuPredicate = IsDemoMenuItem;
                var demoMenuItem = VALLEVEX.Data.Tools.DependencyObjExtensions.FindChild<MenuItem>(HeaderContent, FindDemoMenuPredicate);
                if (demoMenuItem != null)
                    demoMenuItem.Visibility = Visibility.Visible;
            }

            // The settings item and the separator found by IsMenuSeparator are hidden together,
            // both in every non-StandAlone mode and in Demo mode.
            if (App.Mode != App.ApplicationMode.StandAlone || Demo == true)
            {
                if (FindSettingsMenuPredicate == null)
                    FindSettingsMenuPredicate = IsSettingsMenuItem;
                var settingsMenuItem = VALLEVEX.Data.Tools.DependencyObjExtensions.FindChild<MenuItem>(HeaderContent, FindSettingsMenuPredicate);
                if (settingsMenuItem != null)
                {
                    settingsMenuItem.IsEnabled = false;
                    settingsMenuItem.Visibility = Visibility.Collapsed;
                }

                if (FindSeparatorPredicate == null)
                    FindSeparatorPredicate = IsMenuSeparator;
                var menuView = VALLEVEX.Data.Tools.DependencyObjExtensions.FindChild<Separator>(HeaderContent, FindSeparatorPredicate);
                if (menuView != null)
                {
                    menuView.IsEnabled = false;
                    menuView.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Adorns the wait shader to the main window
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPleaseWaitShader()
        {
            // The adorner is created over the window content and added inactive, and
            // OnWindowLoaded activates it later. GetAdornerLayer returns null when no adorner
            // layer sits above the element, in which case the Add call throws.
            PleaseWaitShader = new WaitShaderAdorner(Instance.Content as FrameworkElement);
            var adorner = AdornerLayer.GetAdornerLayer(Instance.Content as FrameworkElement);
            PleaseWaitShader.IsActive = false;
            adorner.Add(PleaseWaitShader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOptionalButtonClick(object sender, RoutedEventArgs e)
        {
            // The optional template button reuses the undo handler and passes null for both sender
            // and arguments.
            OnUndoExecuted(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFirstButtonClick(object sender, RoutedEventArgs e)
        {
            RunWaitShaderAction();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunWaitShaderAction()
        {
            try
            {
                // RunFirstButtonWork runs through the shader's RunSynchronously. Any exception is
                // written to Trace with its message and formatted details and does not reach the
                // click handler.
                PleaseWaitShader.RunSynchronously(new Action(RunFirstButtonWork), false);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Concat(Resources2.StringTable.ubw(126584), e.Message, Resources2.StringTable.ubw(10664), e.Format()));
            }
        }

        #endregion

        #region Menus

        /// <summary>
        /// Program at one session must have only one record loaded
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnloadRecord()
        {
            // Each guard returns false with no side effects: while busy, while IsClosing is set
            // (for example during LoadFile), while the record is locked, or while a session is
            // active. The startup sequence is only rerun and the screen only reset to Start after
            // TryLoadRecord succeeds.
            if (isBusy)
                return false;

            if (IsClosing)
                return false;

            if (IsRecordLocked)
                return false;

            if (IsSessionActive)
                return false;

            if (!TryLoadRecord())
                return false;

            RunStartupSequence();
            SetScreenSate(ScreenStates.Start);
            return true;
        }

        /// <summary>
        /// Enables/disables MenuItem according to business logic.
        /// Is attached in XAML file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMenuVisibility(object sender, RoutedEventArgs e)
        {
            // The items are searched among the children of the MenuItem that raised the event. If
            // sender is not a MenuItem, the cast gives null.
            var _DownloadFromVCGMenuItem = sender as MenuItem;

            if (FindExportMenuPredicate == null)
                FindExportMenuPredicate = IsExportMenuItem;
            var exportMenuItem = VALLEVEX.Data.Tools.DependencyObjExtensions.FindChild<MenuItem>(_DownloadFromVCGMenuItem, FindExportMenuPredicate);
            // Export is re-evaluated through ShouldShowReportMenu every time this handler runs, so
            // it follows the current data rather than the state at startup.
            if (exportMenuItem != null)
                exportMenuItem.IsEnabled = ShouldShowReportMenu();

            // When the arguments matched, the analysis item follows FileData.IsAnalised, and any
            // failure while searching for it is ignored.
            if (EntryPoint.argsMatched)
            {
                try
                {
                    if (FindAnalysisMenuPredicate == null)
                        FindAnalysisMenuPredicate = IsAnalysisMenuItem;
                    var _DALLEDORMenu = VALLEVEX.Data.Tools.DependencyObjExtensions.FindChild<MenuItem>(_DownloadFromVCGMenuItem, FindAnalysisMenuPredicate);

                    if (_DALLEDORMenu != null)
                    {
                        _DALLEDORMenu.IsEnabled = VALLEVEX.Data.Static.FileData.IsAnalised;
                    }
                }
                catch
                {
                }
            }

            // The help item is hidden and disabled every time this runs, whatever the mode.
            if (FindHelpMenuPredicate == null)
                FindHelpMenuPredicate = IsHelpMenuItem;
            var helpMenuItem = VALLEVEX.Data.Tools.DependencyObjExtensions.FindChild<MenuItem>(_DownloadFromVCGMenuItem, FindHelpMenuPredicate);
            if (helpMenuItem != null)
            {
                helpMenuItem.Visibility = Visibility.Collapsed;
                helpMenuItem.IsEnabled = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldShowReportMenu()
        {
            // The checks run in order. Either demo flag disables the report first, and then an
            // uninitialised file does. For example, an initialised file whose AmplitudeValues is
            // null or has length 0 returns true even when no report was confirmed. Only with
            // amplitude data present does the result follow Nerves.IsReportConfirmedInSession.
            if (VALLEVEX.ChoosePatientForReport.Demo || UpdateTool.Demo)
                return false;

            if (!VALLEVEX.Data.Static.FileData.IsInitialized)
                return false;

            if (VALLEVEX.Data.Static.ProgramData.Measurement.AmplitudeValues == null || VALLEVEX.Data.Static.ProgramData.Measurement.AmplitudeValues.Length == 0)
                return true;

            return VALLEVEX.Data.Nerves.IsReportConfirmedInSession;
        }

        #endregion

        #region Other Handlers Events

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnWindowLoaded(object sender, EventArgs e)
        {
            try
            {
                // The shader is switched on before startup work. The catch and the non-StandAlone
                // branch switch it off here, but the StandAlone branch does not.
                PleaseWaitShader.IsActive = true;
                Yield(10L);

                if (App.Mode == App.ApplicationMode.StandAlone)
                {
                    // Stand-alone startup runs on a PreferFairness task, so this handler does not
                    // wait for it. A fault in that task goes only to LogStartupFault through the
                    // OnlyOnFaulted continuation.
                    Task startupTask = Task.Factory.StartNew(new Action(RunStandAloneStartup), TaskCreationOptions.PreferFairness);
                    if (UnobservedFaultHandler == null)
                        UnobservedFaultHandler = LogStartupFault;
                    startupTask.ContinueWith(UnobservedFaultHandler, TaskContinuationOptions.OnlyOnFaulted);
                }
                else
                {
                    // The other modes skip the stand-alone startup and go directly to the patient
                    // screen and patient selection.
                    SetScreenSate(ScreenStates.Patient);
                    PatientChoose();
                    ResetDecoration(true);

                    if (App.Mode == App.ApplicationMode.DALLEDOR)
                    {
                        // Only in DALLEDOR mode does the window hook its message loop, through
                        // HandleSingleInstanceMessage.
                        HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                        source.AddHook(new HwndSourceHook(HandleSingleInstanceMessage));
                    }

                    EntryPoint.ReleaseUnmanagedBlock();
                    PleaseWaitShader.IsActive = false;

                    // A file is loaded at startup only when a filter was applied and
                    // CanLoadRecordByArguments agrees. filterTokens[1] is used as the file name,
                    // so the tokens need at least two entries.
                    if (EntryPoint.isFilterApplied && CanLoadRecordByArguments())
                    {
                        LoadFile(EntryPoint.filterTokens[1], string.Empty, string.Empty, string.Empty);
                    }
                }
            }
            catch (Exception e1)
            {
                Trace.WriteLine(@"At first chance:" + e1.Format());
                PleaseWaitShader.IsActive = false;
            }

            // This part runs after both branches and after a caught exception. In StandAlone mode
            // the stopwatch stops once the task has been started, not when it finishes, and the
            // trace indentation ends with the Unindent call.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            App.StartupStopwatch.Stop();
            Trace.WriteLine(string.Format(Resources2.StringTable.ubw(126714)));
            Trace.WriteLine(string.Format(Resources2.StringTable.ubw(126822), string.Concat(Resources2.StringTable.ubw(126846), App.StartupStopwatch.Elapsed.ToString())));
            Trace.WriteLine(string.Format(Resources2.StringTable.ubw(126900)));
            Trace.Unindent();
        }

        #endregion

        #region Footers

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~MainWindow()
        {
            PatientChoose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosed(EventArgs e)
        {
            // Settings are saved after the base Closed handling. The analysis is only stopped when
            // IsAnalysisRunning reports one in progress.
            base.OnClosed(e);
            IOSettingsSerializer.Save(false);

            if (IsAnalysisRunning)
            {
                App.StopAnalysis();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosing(CancelEventArgs e)
        {
            // When a shutdown was requested and App.IsClosingHandled is already true, the method
            // returns before base.OnClosing, so the Closing event is not raised for that call.
            // Otherwise PrepareForClosing runs under the shader with the same CancelEventArgs, so
            // it can set Cancel before the base handling sees it.
            this.Topmost = false;

            if (IsShutdownRequested)
            {
                if (App.IsClosingHandled)
                    return;

                PleaseWaitShader.RunSynchronously(new Action(() => PrepareForClosing(e)), false);
            }

            base.OnClosing(e);
        }

        #endregion

        #region Help Console

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnableConsole()
        {
            // Passing uint.MaxValue to AttachConsole means the parent process's console (the Win32
            // ATTACH_PARENT_PROCESS value). A new console is allocated only when attaching fails.
            if (!AttachConsole(uint.MaxValue))
            {
                AllocConsole();
            }
        }

        #endregion

        #region EMSl

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadECGFile()
        {
            // The buffer handle is allocated each time the method runs, before the dialog opens,
            // whether or not a file is then chosen.
            EntryPoint.bufferHandle = EntryPoint.AllocateUnmanagedBlock();

            try
            {
                using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
                {
                    // The ECG group lists the SCP extension and the Wfdb base extension followed
                    // by .xml, with a catch-all group after it. The starting filter comes from
                    // CurrentSetup.LoadECGScpFilterIndex.
                    dialog.Filter = VALLEVEX.Resources.GlobalResources.LOCALIZE_ECG_FILES_FILTER + @" |*." + _SCPFILEEXTENSION + @";*." + Wfdb.BaseExtention + @".xml|" + VALLEVEX.Resources.GlobalResources.LOCALIZE_ALL_FILES_FILTER + @" |*.*";
                    dialog.FilterIndex = VALLEVEX.Data.Static.ProgramData.CurrentSetup.LoadECGScpFilterIndex;

                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        GC.Collect();

                        // An empty file name is skipped without any message, although the dialog
                        // returned OK.
                        if (dialog.FileName != string.Empty)
                        {
                            try
                            {
                                LoadFile(dialog.FileName, string.Empty, string.Empty, string.Empty);
                            }
                            catch (Exception e)
                            {
                                // LoadFile handles load failures itself through
                                // LoadExceptionCatchAndCleanup, so this box only shows exceptions
                                // raised outside that handling.
                                string caption = LocalizationHelper.GetLocalizedValue("LOCALIZE_VALLEVEX_MAINWINDOW_ERROR_IN_FILE_LOAD", @"Ошибка загрузки файла");

                                MessageBox.Show(caption + ":    " + e.Message, LOCALIZE_VALLEVEX_MAINWINDOW_ERROR_IN_FILE_LOAD, MessageBoxButton.OK, MessageBoxImage.Error);
                                System.Diagnostics.Trace.WriteLine(@"VALLEVEX LoadFile function: " + e.Message);
                            }
                        }
                    }
                }
            }
            finally
            {
                GC.Collect();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool LoadFile(string fileName, string DownloadedFirstName, string DownloadedLastName, string DownloadID)
        {
            // IsClosing stays true for the whole load and is cleared in the finally block, which
            // makes UnloadRecord return false in the meantime.
            IsClosing = true;
            bool success = false;
            string _onMessage = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("LoadingSyncOff", @"Синхронизация при загрузке файла выключена.");
            string _offMessage = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("LoadingSyncOn", @"Синхронизация при загрузке файла включена. Имейте терпение...");

            var SubLoadSw = Stopwatch.StartNew();
            try
            {
                try
                {
                    ManualResetEvent _SubLoadFileSyncManualResetEvent = new ManualResetEvent(false);
                    Exception loadError = null;

                    // LoadFileCore runs on a dedicated thread. The worker writes success and
                    // loadError, and this thread reads them only after the event is set in the
                    // worker's finally block, so the event is set even when LoadFileCore throws.
                    Thread loadThread = new Thread(() =>
                    {
                        try
                        {
                            success = LoadFileCore(fileName, DownloadedFirstName, DownloadedLastName, DownloadID);
                        }
                        catch (Exception ex)
                        {
                            loadError = ex;
                        }
                        finally
                        {
                            _SubLoadFileSyncManualResetEvent.Set();
                        }
                    });
                    loadThread.Start();

                    // Polls every 41 ms instead of blocking; an exception thrown inside the worker
                    // thread is captured there and rethrown here once the event is set.
                    while (!_SubLoadFileSyncManualResetEvent.WaitOne(41))
                    {
                        // Each failed 41 ms wait is followed by Yield(100L) before the next check,
                        // so a finished load is noticed on the first check after the event is set.
                        Yield(100L);
                    }

                    if (loadError != null)
                        throw loadError;

                    // After a successful load the view returns to single-page mode through the
                    // button handler, called with null arguments.
                    if (success)
                    {
                        BackToSinglePageButton_Click(null, null);
                    }
                }
                catch (Exception e)
                {
                    // Every failure ends here and sets the result to false, including a worker
                    // exception rethrown above.
                    LoadExceptionCatchAndCleanup(e);
                    success = false;
                }
            }
            finally
            {
                // The load time is traced and IsClosing is cleared even when the load failed. A
                // collection is then forced and the method waits for finalizers before returning.
                SubLoadSw.Stop();
                Trace.WriteLine(@"Elapsed time for load: " + SubLoadSw.Elapsed.ToString());
                IsClosing = false;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return success;
        }

        #endregion
    }
}
