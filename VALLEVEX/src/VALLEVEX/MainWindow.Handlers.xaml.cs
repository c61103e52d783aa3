/*
 * Connects the main window's buttons, commands and mouse events to the shared patient, analysis
 * and report data. The static constructor resets the static flags that the handlers use. Moving
 * from the patient tab to the analysis tab first asks IsPatientIdentified. If that fails,
 * ReportMissingPatientData names the missing field and focuses it. Undo is guarded by the
 * isLayoutPending flag so that only one undo runs at a time. DoEvents lets queued dispatcher work
 * run before the caller continues.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Net.NetworkInformation;
using System.Diagnostics;
using VALLEVEX.Data;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.Controls;
using VALLEVEX.Viewers.AnalyzePropertiesVewer;
using VALLEVEX.Data.Tools.Undo;
using VALLEVEX.Analyzes;

namespace VALLEVEX
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow
    {
        #region Static ctor

        /// <summary>
        /// Runs once, before the type is first used, so these static values start the same for
        /// every window that is created later.
        /// </summary>
        static MainWindow()
        {
            isInitialized = false;
            analysisStopwatch = new Stopwatch();
            isLayoutPending = false;
            IsDownloadInProgress(false);

            // OnUndoExecuted calls into PleaseWaitShader after a successful undo, so it has to be
            // assigned before any undo succeeds.
            PleaseWaitShader = null;
        }

        #endregion

        /// <summary>
        /// Marked volatile so that a thread reading the flag sees the latest write and not a cached
        /// value; in the code shown it is written only through IsDownloadInProgress.
        /// </summary>
        private static volatile bool isDownloadInProgress;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void IsDownloadInProgress(bool value)
        {
            isDownloadInProgress = value;
        }

        /// <summary>
        /// Analyses the range and channels chosen in the analysis properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoAnalyze()
        {
            Analyze(0, false);
        }

        /// <summary>
        /// The viewers' name for Yield.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WaitForUi(long ticks)
        {
            Yield(ticks);
        }

        /// <summary>
        /// Locks the window behind the please-wait spinner while an edit runs, and unlocks it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ToggleNotAvailableState(bool notAvailable)
        {
            DecorationPleaseWait(notAvailable);
        }

        #region Event handlers

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGenderChanged(object sender, RoutedEventArgs e)
        {
            // The cast assumes the sender is a RadioButton. The Male case is matched by Name and
            // the female case by the Tag's text. Any other button, such as one with a different
            // Tag, sets Undefined.
            if ((sender as RadioButton).Name == "Male")
            {
                ReportData.CurrentPatient.Gender = Data.Genders.Male;
            }
            else if ((sender as RadioButton).Tag.ToString() == "_femaleRadioButton")
            {
                ReportData.CurrentPatient.Gender = Data.Genders.Female;
            }
            else
            {
                ReportData.CurrentPatient.Gender = Data.Genders.Undefined;
            }
        }

        private bool IsPatientIdentified()
        {
            // Returns true, so that nothing blocks navigation, when no file is loaded, when the
            // file is a header file, or before the start step was passed.
            if (!FileData.IsInitialized
                || FileData.IsHeaderFile
                || !hasStartedNext)
                return true;

            // The setup flag decides which single field counts as identifying. For example, with
            // SetFileNameByID true and an empty ID, the result is false even if a last name was
            // typed.
            if (ProgramData.CurrentSetup.SetFileNameByID)
            {
                return !string.IsNullOrEmpty(ReportData.CurrentPatient.ID);
            }

            return !String.IsNullOrEmpty(ReportData.CurrentPatient.LastName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportMissingPatientData(bool focusIdBox)
        {
            // Before the start step nothing is required, so no message is shown.
            if (!hasStartedNext)
                return;

            string MissedDataString = LocalizationHelper.GetLocalizedValue("PatientInfo_MissedRequiredStart", "Please fill parameters in") + " " +
                    LocalizationHelper.GetLocalizedValue("PatientInfo_MissedRequiredFinish", "tab to continue.") + "\n";

            string IdString = LocalizationHelper.GetLocalizedValue("PatientInfo_ParameterID", "Patient ID");
            string LastNameString = LocalizationHelper.GetLocalizedValue("PatientInfo_ParameterLastName", "Patient last name");

            // The message ends with the name of the missing field, chosen by the same setup flag
            // that IsPatientIdentified uses, so the text and the check agree.
            Controls.DispatherMessageBox.Show(
                MissedDataString + (ProgramData.CurrentSetup.SetFileNameByID ? IdString : LastNameString) + Environment.NewLine,
                this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);

            // Both the tab item and the tab control's selection are set, so the patient page comes
            // to the front.
            tabPatient.IsSelected = true;

            mainTab.SelectedItem = tabPatient;

            // The caller passes SetFileNameByID here, so the box that gets focus is the field the
            // message named. SelectAll lets the user overwrite the old text by typing.
            if (focusIdBox)
            {
                patientInfoCtrl.IdTextBox.Focus();
                patientInfoCtrl.IdTextBox.SelectAll();
            }
            else
            {
                patientInfoCtrl.lastNameTextBox.Focus();
                patientInfoCtrl.lastNameTextBox.SelectAll();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDownloadRecordClick(object sender, RoutedEventArgs e)
        {
            RecordData recordToDownload = null;

            RecordData localRecordData = new RecordData();
            localRecordData.ID = this.patientInfoCtrl.IdTextBox.Text;

            recordToDownload = localRecordData;

            // The record goes in by reference, seeded with the ID from the patient box. Its value
            // after the dialog closes is not read here.
            DownloadRecordWindow infoDialog = new DownloadRecordWindow(ref recordToDownload, ProgramData.CurrentSetup.SetFileNameByID);
            infoDialog.ShowDialog();
        }

        /// <summary>
        /// Queues ExitFrame at Background priority and then pushes a nested message loop. Work
        /// queued at higher priority, such as input and rendering, runs first. The background
        /// callback then sets Continue to false, the nested loop ends and the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public void DoEvents()
        {
            DispatcherFrame frame = null;
            frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Returns null only because a DispatcherOperationCallback must return an object. Stopping
        /// the frame is its whole effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleNoOpClick(object sender, RoutedEventArgs e)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowShaderClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog blocks until the viewer window is closed, so the measured time
                // includes the whole time the window stays open, not only rendering.
                Stopwatch OpenWindowStopwatch = Stopwatch.StartNew();

                ShaderWindow newWindow = new ShaderWindow(WindowStartupLocation.CenterOwner);

                newWindow.Content = new Viewers.TabularSummary.TabularSummaryViewer();

                newWindow.ShowDialog();

                OpenWindowStopwatch.Stop();

                // Any exception from building or showing the viewer is caught below and shown as
                // its message.
                MessageBox.Show("Table was rendered in " + OpenWindowStopwatch.Elapsed.ToString());
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEmptyHandlerClick(object sender, RoutedEventArgs e)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnUndoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Re-entrancy guard: a second undo that arrives while one is running, for example
            // through a nested dispatcher loop, returns at once.
            if (isLayoutPending)
                return;

            isLayoutPending = true;

            try
            {
                // The analysis is set up again only when Undo reports that something was undone,
                // and it runs behind the please-wait spinner.
                if (UndoManager.Instance.Undo())
                    PleaseWaitShader.RunSynchronously(() => { NewAnalyze.Instance.RedoInit(); }, false);
            }
            finally
            {
                // Clearing the flag in finally keeps undo usable even if Undo or RedoInit throws.
                isLayoutPending = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnChannelsComboMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starts analysis only when the pointer is over the channels combo itself. Null event
            // args are passed because OnAnalyzeClick does not read them.
            if (analyzePropView.channelsSelector.chnnelsCombo.IsMouseOver)
                OnAnalyzeClick(sender, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnExportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                VALLEVEX.Controls.ExportDialog.ExportDialogWindow warningDialog = new VALLEVEX.Controls.ExportDialog.ExportDialogWindow();

                // Setting the owner ties the modal export dialog to this window.
                warningDialog.Owner = this;

                warningDialog.ShowDialog();
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error: " + exc.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAnalyzeClick(object sender, RoutedEventArgs e)
        {
            DoAnalyze();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStartNextClick(object sender, RoutedEventArgs e)
        {
            this.tabPatient.IsSelected = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPatientBackClick(object sender, RoutedEventArgs e)
        {
            this.tabStart.IsSelected = true;
        }

        /// <summary>
        /// The analysis tab follows once the patient is identified as the setup asks (by ID or by
        /// last name), and a record is loaded (the tab is enabled); until then the missing field is
        /// named and focused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPatientNextClick(object sender, RoutedEventArgs e)
        {
            // In the cases IsPatientIdentified skips, such as no file or a header file, the
            // analysis tab is still entered only if it is enabled.
            if (IsPatientIdentified())
            {
                if (this.tabAnalysis.IsEnabled)
                    this.tabAnalysis.IsSelected = true;
            }
            else
            {
                ReportMissingPatientData(ProgramData.CurrentSetup.SetFileNameByID);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEnableEditClick(object sender, RoutedEventArgs e)
        {
            UpdateAnalysisControls(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnResetAnalysisClick(object sender, RoutedEventArgs e)
        {
            // Resets the analysis range. Noisy regions are cleared and the end goes back to the
            // signal's stop sample. The end marker then copies that end and is switched off, so
            // EndSample must be set first. Last, the signal is loaded again into the page viewer.
            VALLEVEX.Data.Static.Collections.GlobalPreAnalysysNoisyRegionCollection.Clear();

            VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.EndSample = VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.SignalStopSamples;

            VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.EndMarkerSample = VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.EndSample;
            VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.UseEndMarker = false;

            analyzePageViewer.LoadSignal();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDisableEditClick(object sender, RoutedEventArgs e)
        {
            UpdateAnalysisControls(false);
        }
        #endregion

        /// <summary>
        /// The selected events were gathered again (EventViewer): the report, whose event strips
        /// are the events marked for printing, is built again from them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReloadPlayList(VALLEVEX.Data.Collections.EventCollection selectedEvents)
        {
            // A null collection leaves the report as it is. Otherwise the collection itself is not
            // read: the report viewer of the static Instance binds its items again.
            if (selectedEvents == null)
                return;

            Instance.reportViewer.BindItems(true);
        }
    }
}
