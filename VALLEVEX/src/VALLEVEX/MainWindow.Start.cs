using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VALLEVEX.Data;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.IO;
using ExceptionReports;

namespace VALLEVEX
{
    /// <summary>
    /// The window's start, screens, menus and record reset.
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        /// <summary>What the window shows when RunStartupSequence resets it.</summary>
        internal enum ApplicationState
        {
            NoFile
        }

        /// <summary>The extension of SCP-ECG files in the open dialog's filter.</summary>
        private const string _SCPFILEEXTENSION = "scp";

        private static readonly Brush BlackBrushForDebugText = Brushes.Black;

        private static Func<MenuItem, bool> FindFileMenuPredicate;
        private static Func<MenuItem, bool> FindRecordMenuPredicate;
        private static Func<MenuItem, bool> FindDemoMenuPredicate;
        private static Func<MenuItem, bool> FindSettingsMenuPredicate;
        private static Func<Separator, bool> FindSeparatorPredicate;
        private static Func<MenuItem, bool> FindExportMenuPredicate;
        private static Func<MenuItem, bool> FindAnalysisMenuPredicate;
        private static Func<MenuItem, bool> FindHelpMenuPredicate;

        private static Action<Task> UnobservedFaultHandler;

        /// <summary>Hashes the loaded record when a study is saved (see HandleWindowClosing).</summary>
        private static Func<string> pathProvider;

        private static string MainWindowTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return typeof(MainWindow).Assembly.GetName().Name; }
        }

        private static string LOCALIZE_VALLEVEX_MAINWINDOW_ERROR_IN_FILE_LOAD
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LocalizationHelper.GetLocalizedValue("LOCALIZE_VALLEVEX_MAINWINDOW_ERROR_IN_FILE_LOAD", @"Ошибка загрузки файла"); }
        }

        #region Menu items

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsFileMenuItem(MenuItem item)
        {
            return item.Name == "fileMenuItem";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsRecordMenuItem(MenuItem item)
        {
            return item.Name == "recordMenuItem";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsDemoMenuItem(MenuItem item)
        {
            return item.Name == "demoMenuItem";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSettingsMenuItem(MenuItem item)
        {
            return item.Name == "settingsMenuItem";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsMenuSeparator(Separator separator)
        {
            return separator.Name == "settingsSeparator";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExportMenuItem(MenuItem item)
        {
            return item.Name == "exportMenuItem";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsAnalysisMenuItem(MenuItem item)
        {
            return item.Name == "analysisMenuItem";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsHelpMenuItem(MenuItem item)
        {
            return item.Name == "helpMenuItem";
        }

        /// <summary>The cancel button of the overlay ShowDecorationOverlay builds.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsCancelButton(Button button)
        {
            return button.Name == Resources2.StringTable.GetString(132284);
        }

        #endregion

        #region Start

        /// <summary>
        /// Stand-alone start: the start screen with the records list, then the record the command
        /// line names, if any. Runs on a pool thread and does its work on the window's thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunStandAloneStartup()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                SetScreenSate(ScreenStates.Start);
                RunStartupSequence();

                EntryPoint.ReleaseUnmanagedBlock();
                PleaseWaitShader.IsActive = false;

                if (EntryPoint.isFilterApplied && CanLoadRecordByArguments())
                {
                    LoadFile(EntryPoint.filterTokens[1], string.Empty, string.Empty, string.Empty);
                }
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LogStartupFault(Task task)
        {
            Trace.WriteLine(@"Startup: " + task.Exception.Format());
        }

        /// <summary>
        /// Brings the patient screen forward. It may be called from any thread (the finalizer
        /// calls it too); the work is queued to the window's thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PatientChoose()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                tabPatient.IsSelected = true;
                patientInfoCtrl.Focus();
            }));
        }

        /// <summary>
        /// Another instance of the program has nothing to say to this window: every message goes
        /// on to the window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IntPtr HandleSingleInstanceMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        #endregion

        #region Screens

        /// <summary>
        /// Opens the tabs the screen allows (start, patient, analysis, then the results once the
        /// record is analysed), shows the screen's tab and keeps the state in the study's analysis
        /// data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetScreenSate(ScreenStates state)
        {
            ReportData.CurrentAnalysisData.ScreenState = state;

            tabPatient.IsEnabled = state >= ScreenStates.Patient;
            tabAnalysis.IsEnabled = state >= ScreenStates.Analysis;

            bool analysed = state == ScreenStates.Analyzed;
            tabTemplates.IsEnabled = analysed;
            tabEvents.IsEnabled = analysed;
            tabPage.IsEnabled = analysed;
            tabGraphs.IsEnabled = analysed;
            tabTabular.IsEnabled = analysed;
            tabReport.IsEnabled = analysed;

            switch (state)
            {
                case ScreenStates.Start:
                    tabStart.IsSelected = true;
                    break;
                case ScreenStates.Patient:
                    tabPatient.IsSelected = true;
                    break;
                case ScreenStates.Analysis:
                    tabAnalysis.IsSelected = true;
                    break;
            }
        }

        /// <summary>
        /// The analysis tab in edit mode (segments may be changed and the record analysed) or in
        /// view mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateAnalysisControls(bool isEditMode)
        {
            btnPrepareAnalysis.Visibility = isEditMode ? Visibility.Collapsed : Visibility.Visible;
            btnBack.Visibility = isEditMode ? Visibility.Visible : Visibility.Collapsed;
            btnResetSegments.IsEnabled = isEditMode;
            btnAnalyze.IsEnabled = isEditMode;
            UpdateAnalyzeButtonText(FileData.IsAnalised);
        }

        /// <summary>Every channel of the record shown again.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetChannelView()
        {
            analyzePropView.channelsSelector.ChannelsList = Enumerable.Repeat(true, FileData.Channels).ToList();
        }

        /// <summary>
        /// The window as it is with no overlay: the content visible and, if enabled, usable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetDecoration(bool enabled)
        {
            mainDock.Opacity = 1;
            mainDock.IsHitTestVisible = true;
            mainGrid.IsHitTestVisible = enabled;
            mainTab.IsEnabled = enabled;
            if (HeaderContent != null)
                HeaderContent.IsEnabled = enabled;
            if (SecondButton != null)
                SecondButton.IsEnabled = enabled;
            Cursor = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateUI(ApplicationState state)
        {
            if (state == ApplicationState.NoFile)
            {
                CloseRecordButtonIsEnabled = false;
                hasStartedNext = false;
                StartNextButton.IsEnabled = false;
                UpdateAnalysisControls(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetStatusBar()
        {
            statusText = string.Empty;
            currentMessageNode = null;
            statusBar.Child = null;
        }

        #endregion

        #region Record reset

        /// <summary>
        /// The beats, templates, events and noise of the closed record are dropped, with its
        /// pending event and HRV recalculations.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshAppObjects()
        {
            Collections.ClearAll();
            Nerves.ReCalculateEventsFlag = false;
            Nerves.ReCalculateHRVFlag = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetLayout()
        {
            mainTab.SelectedItem = tabStart;
        }

        /// <summary>The patient, study and analysis data of the closed record are cleared.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearRecordState()
        {
            ReportData.ResetAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetDataTool()
        {
            App.dataToolIsUsing = false;
        }

        /// <summary>
        /// The study is saved: nothing is left unsaved. It stays on screen; closing the record or
        /// the window drops it (RunStartupSequence), and a File > Save keeps working on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearBase()
        {
            Nerves.IsModified = false;
        }

        #endregion

        #region Buttons and closing

        /// <summary>The first template button closes the record.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunFirstButtonWork()
        {
            UnloadRecord();
        }

        /// <summary>
        /// Asks whether to save a changed study before the window closes; cancelling keeps the
        /// window open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrepareForClosing(CancelEventArgs e)
        {
            if (!PrepareAnalysis(true))
            {
                e.Cancel = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnContentBorderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnMaximizeRequest(Window window, WindowState state)
        {
            window.WindowState = state;
        }

        /// <summary>A demo session shows records but saves nothing.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsReadOnlySession()
        {
            return Demo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasUnsavedChanges()
        {
            return Nerves.IsModified;
        }

        /// <summary>
        /// Where a saved study goes outside stand-alone mode: a package named after the record in
        /// the external system's local folder. Stand-alone mode reads no EMS settings, so there
        /// the study goes to the records folder (ExportReportFiles).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CreateEMSCOMTransferPath()
        {
            string folder = App.Mode == App.ApplicationMode.StandAlone ? ProgramData.CurrentSetup.RecordsPath : EMSHelper.LocalPath;
            return Path.Combine(folder, Path.GetFileNameWithoutExtension(FileData.FileName) + ".emscom");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteLog(string message)
        {
            Trace.WriteLine(message);
        }

        /// <summary>The main window stays under a wait shader while a dialog of its own works.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EnterBusyState()
        {
            PleaseWaitShader.IsActive = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LeaveBusyState()
        {
            PleaseWaitShader.IsActive = false;
        }

        #endregion

        #region Records

        /// <summary>
        /// Opens the record through the file-load worker (AccessorHolder.FieldAccessors.LoadFile)
        /// and gives a downloaded record the patient details the download asked for. A saved
        /// study (.hl4) is read as the session to restore, and the recording it names
        /// (SourceFileName) is read with it; any other file is a new recording. The files are
        /// read on this thread, the worker runs on the window's thread. True when the record is
        /// loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadFileCore(string fileName, string DownloadedFirstName, string DownloadedLastName, string DownloadID)
        {
            var accessors = new AccessorHolder.FieldAccessors();
            accessors.Window = new ReaderAccessors();
            accessors.Window.Owner = this;
            accessors.ShouldLoad = true;

            Dispatcher.Invoke(new Action(() =>
            {
                RunStartupSequence();
                dataReader = null;
                accessors.Window.localizedON = LocalizationHelper.GetLocalizedValue("STR_ON", "STR_ON");
                accessors.Window.localizedOFF = LocalizationHelper.GetLocalizedValue("STR_OFF", "STR_OFF");
                FileData.IsInitialized = false;
                DecorationLoading(true);
            }));

            try
            {
                FileData.IsHeaderFile = Data.PatientManager.PatientRecordsManager.IsHl4File(fileName);
                string recordFileName = fileName;
                if (FileData.IsHeaderFile)
                {
                    IO.Serialization.IOData sessionData = null;
                    Archiving.SerializationEngine.PopulateIOData(fileName, ref sessionData);
                    accessors.SessionData = sessionData;
                    // The study names its recording as the records list reads it.
                    Data.Report.Study study = new Data.Report.Study();
                    IO.Serialization.SerializationHelper.LoadPropertyDictionary(sessionData.studyPropertiesDictionary, study);
                    recordFileName = study.SourceFileName;
                }
                accessors.Window.fileName = recordFileName;
                accessors.Reader = dataReader = CreateRecordReader(recordFileName);
                FileData.IniTialize(accessors.Reader);
            }
            catch (Exception e)
            {
                // As in the other file-load workers, a file that cannot be read is shown and
                // traced; the worker then only clears the load (ShouldLoad false).
                string localizedValue = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(127242), Resources2.StringTable.GetString(127368));
                Controls.DispatherMessageBox.Show(localizedValue + Resources2.StringTable.GetString(94622) + e.Message, Resources2.StringTable.GetString(127414), MessageBoxButton.OK, MessageBoxImage.Hand);
                Trace.WriteLine(Resources2.StringTable.GetString(139122) + e.Message);
                accessors.ShouldLoad = false;
            }

            Dispatcher.Invoke(new Action(accessors.LoadFile));

            if (!FileData.IsInitialized)
            {
                return false;
            }

            Dispatcher.Invoke(new Action(() =>
            {
                // Like the other file-load workers, a read record is announced to the viewers.
                Nerves.NewFileLoadedTrigger();
                if (!string.IsNullOrEmpty(DownloadedFirstName))
                    ReportData.CurrentPatient.FirstName = DownloadedFirstName;
                if (!string.IsNullOrEmpty(DownloadedLastName))
                    ReportData.CurrentPatient.LastName = DownloadedLastName;
                if (!string.IsNullOrEmpty(DownloadID))
                    ReportData.CurrentPatient.ID = DownloadID;
            }));
            return true;
        }

        /// <summary>
        /// The reader for a recording, by its extension as the import chooses it: Tordalin, NR,
        /// a Datrix copy (the download's extension), otherwise a data file as LoadFileWork reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DataReader CreateRecordReader(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLower();
            if (FileHelper.IsFileExtension(extension, IO.Tordalin.TordalinDataReader.FileExtention))
            {
                return new IO.Tordalin.TordalinDataReader(fileName, true);
            }
            if (extension == IO.NR_Recorder.Record.NR_RecorderDataReader.FileExtention)
            {
                return new IO.NR_Recorder.Record.NR_RecorderDataReader(fileName, true, true);
            }
            if (FileHelper.IsFileExtension(extension, Resources2.StringTable.GetString(131112)))
            {
                return new DataFiles.DatrixReader(fileName, true);
            }
            return new DataFileReader(fileName, true);
        }

        /// <summary>
        /// The page tab has a single layout (page above strip), so there is no other layout to
        /// leave after a load.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BackToSinglePageButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>The files the import dialog offers: recorder records and CT320 files.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSupportedExtensions()
        {
            return string.Join(";", new string[]
            {
                "*" + IO.Tordalin.TordalinDataReader.FileExtention,
                "*" + VALLEVEX.IO.NR_Recorder.Record.NR_RecorderDataReader.FileExtention,
                "*" + DataFileReader.FileExtention
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DateTime GetRecordingStartTime(DataReader reader)
        {
            return reader.BaseDateTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static long GetTestElapsedTimeInTicks(DataReader reader)
        {
            return TimeSpan.FromSeconds((double)reader.ChannelLength / reader.SampleRate).Ticks;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Genders GetGender(DataReader reader)
        {
            return reader.Gender;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Genders GetOptGender(DataReader reader)
        {
            return reader.Gender;
        }

        #endregion
    }
}
