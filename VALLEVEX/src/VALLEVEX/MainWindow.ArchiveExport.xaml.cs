/*
 * Handles what happens when a study is closed or re-analysed: PrepareAnalysis decides whether to
 * save, asking the user if needed, then waits on isBusy and sends the study's temp files out,
 * either through ExportReportFiles in stand-alone mode or ArchivePackageFiles otherwise, before
 * ClearBase runs. Both file routines search the temp folder by the base name of
 * CreateEMSCOMTransferPath(). They split the results into prefix matches (db) and the exact study
 * file (nh), and pass one prefix match to ExportDicomFile for an extra copy. The rest of the class
 * is window and menu handlers: culture, setup, about, window state and tab changes, plus
 * refreshing the analysis view and the analyze button text.
 */
namespace VALLEVEX
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Packaging;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using WPFLocalizeExtension.Engine;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        #region --Non-Public Methods (17)--
        /// <summary>
        /// Returns false only when the user cancels, and true otherwise. With checkChanges false,
        /// save stays true, so any call on an initialized, writable session saves and exports
        /// without asking. For example, OnWindowClosing passes false, so save is true and
        /// HandleWindowClosing, the export and ClearBase all run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool PrepareAnalysis(bool checkChanges)
        {
            // A read-only session allows the action but never saves or exports.
            if (IsReadOnlySession()) { return true; }

            var resultAllowed = true;
            var save = true;

            // With no file loaded there is nothing to save, so the action is allowed as is.
            if (!Data.Static.FileData.IsInitialized) { return resultAllowed; }

            if (checkChanges)
            {
                // Whether reports exist picks which dialog, if any, is shown below.
                var hasReports = Data.Static.ReportData.CurrentStudy.ReportCounter > 0;
                var isReportConfirmedInSession = Data.Nerves.IsReportConfirmedInSession;
                var unsaved = HasUnsavedChanges();

                // With checkChanges set, save starts false. It becomes true only on auto-save, a
                // report confirmed in this session, or a Yes or OK answer.
                save = false;
                if (hasReports)
                {
                    if (isReportConfirmedInSession)
                    {
                        save = true;
                    }
                    else
                    {
                        var question = Data.Tools.LocalizationHelper.GetLocalizedValue("STR_MAIN_SAVE_STUDY_CONFIRMATION", "Would you like to save the changes?");
                        var message = Data.Tools.LocalizationHelper.GetLocalizedValue("STR_MAIN_STUDY_REANALYZED", "Study re analyzed");
                        var caption = Data.Tools.LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(9646), Resources2.StringTable.GetString(9772));

                        // With reports present but not confirmed, OK sets save and Cancel vetoes
                        // the action.
                        if (unsaved &&
                            Controls.DispatherMessageBox.Show(question + Resources2.StringTable.GetString(94622) + message, caption, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                        {
                            // When there are no unsaved changes, no dialog is shown and save stays
                            // false, so the action goes ahead without export.
                            resultAllowed = false;
                        }
                        else if (unsaved)
                        {
                            save = true;
                        }
                    }
                }
                else if (unsaved)
                {
                    // Auto-save skips the dialog.
                    if (Data.Static.ProgramData.CurrentSetup.AutoSave)
                    {
                        save = true;
                    }
                    else
                    {
                        var question = Data.Tools.LocalizationHelper.GetLocalizedValue("STR_MAIN_SAVE_STUDY_CONFIRMATION", "Would you like to save the changes?");
                        var details = Data.Tools.LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(134094), Resources2.StringTable.GetString(134208));
                        var caption = Data.Tools.LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(9646), Resources2.StringTable.GetString(9772));

                        // Yes saves and No goes on without saving. Cancel, or any other result
                        // such as closing the box, vetoes the action.
                        var result = Controls.DispatherMessageBox.Show(question + Resources2.StringTable.GetString(94622) + details, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes) { save = true; }
                        else if (result != MessageBoxResult.No) { resultAllowed = false; }
                    }
                }
            }

            if (resultAllowed && save)
            {
                // The save work starts here. The loop below then yields until isBusy is false, so
                // the export starts only after that flag clears.
                HandleWindowClosing(null);
                Yield(1000000L);
                // The loop has no upper bound and runs for as long as isBusy stays true.
                while (isBusy)
                {
                    Yield(2500000L);
                }

                // Exceptions from ExportReportFiles are not caught here, so they leave
                // PrepareAnalysis and ClearBase is skipped. Exceptions from ArchivePackageFiles
                // are logged, and ClearBase still runs.
                if (App.Mode == App.ApplicationMode.StandAlone)
                {
                    ExportReportFiles(CreateEMSCOMTransferPath());
                }
                else
                {
                    try { ArchivePackageFiles(CreateEMSCOMTransferPath()); }
                    catch (Exception exc)
                    {
                        WriteLog(Resources2.StringTable.GetString(134238) + exc.Message);
                    }
                }

                // ClearBase runs after the export in either mode. A failure is only traced, and
                // resultAllowed is still returned.
                try { ClearBase(); }
                catch (Exception exc)
                {
                    Trace.WriteLine(Resources2.StringTable.GetString(134326) + exc.Message);
                }
            }

            return resultAllowed;
        }

        /// <summary>
        /// Only the base name of fileName is used, and the files themselves come from the temp
        /// folder. For "C:\x\ABC.emscom" the pattern is "ABC*", which matches "ABC.pdf" and also
        /// the study file that the second search finds. If the temp folder is missing, nothing
        /// happens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ArchivePackageFiles(string fileName)
        {
            var dir = new DirectoryInfo(Path.GetTempPath());
            FileInfo[] db, nh;
            if (dir.Exists)
            {
                // The prefix pattern also matches the file that the second search finds.
                db = dir.GetFiles
                (
                    $"{Path.GetFileNameWithoutExtension(fileName)}*",
                    SearchOption.TopDirectoryOnly
                );

                nh = dir.GetFiles
                (
                    Path.GetFileNameWithoutExtension(fileName) + Resources2.StringTable.GetString(40794),
                    SearchOption.TopDirectoryOnly
                );
            }
            else
            {
                return;
            }

            // The study file that the second search finds is dropped from the prefix matches, so
            // it is packed or moved once.
            db = Array.FindAll(db, f => Array.TrueForAll(nh, n => n.FullName != f.FullName));

            // Prefix matches are listed first and the study file last, so with SQL Server they are
            // packed in that order.
            var packingFiles = new List<string>();
            for (int i = 0; i < db.Length; i++)
            {
                FileInfo f = db[i];
                packingFiles.Add(Path.Combine(f.DirectoryName, f.Name));
            }

            for (int i = 0; i < nh.Length; i++)
            {
                FileInfo f = nh[i];
                packingFiles.Add(Path.Combine(f.DirectoryName, f.Name));
            }

            // Only the first remaining prefix match is exported, and this is done before the loops
            // below delete or move it.
            if (db.Length > 0) { ExportDicomFile(db[0]); }

            // With SQL Server, every file goes into one package at LocalPath named after the base
            // name plus ".emscom", and FileMode.Create replaces any existing package. Each source
            // file is deleted right after its stream is copied and closed. If a copy throws, the
            // files not yet handled stay in temp, and the finally block still closes the package.
            if (Data.Tools.EMSHelper.DbType == Data.Tools.EMSHelper.DBTYPE.SQLServer)
            {
                var transferPath = Path.Combine(Data.Tools.EMSHelper.LocalPath, Path.GetFileNameWithoutExtension(fileName) + ".emscom");

                Package p = Package.Open(transferPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                try
                {
                    foreach (var packingFile in packingFiles)
                    {
                        using (var fileStream = File.OpenRead(packingFile))
                        {
                            var uriToCopy = new Uri(Path.GetFileName(packingFile), UriKind.Relative);
                            // Each part is named after its file name. The names all come from one
                            // folder, so no two parts share a URI.
                            var partToCopy = p.CreatePart(PackUriHelper.CreatePartUri(uriToCopy), "");
                            fileStream.CopyTo(partToCopy.GetStream());
                        }

                        File.Delete(packingFile);
                    }
                }
                finally
                {
                    if (p != null)
                    {
                        p.Close();
                    }
                }
            }
            else
            {
                // Other database types move the files unpacked to LocalPath. An existing file of
                // the same name is deleted first, because File.Move throws when the target exists.
                foreach (var packedFile in packingFiles)
                {
                    var newPath = Path.Combine(Data.Tools.EMSHelper.LocalPath, Path.GetFileName(packedFile));
                    if (File.Exists(newPath))
                    {
                        File.Delete(newPath);
                    }

                    File.Move(packedFile, newPath);
                }
            }
        }

        /// <summary>
        /// Where the files go depends on whether the loaded study lives in RecordsPath. If it does,
        /// the first prefix match goes to DocSavePath, and the study file goes to RecordsPath and
        /// is registered in the records list. If not, both go to the folder of
        /// CreateEMSCOMTransferPath(). At most one file of each kind is moved, because of the break
        /// and the return.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExportReportFiles(string fileName)
        {
            DirectoryInfo dir;
            FileInfo[] db, nh;

            dir = new DirectoryInfo(Path.GetTempPath());
            var recordsPath = Data.Static.ProgramData.CurrentSetup.RecordsPath;
            var docSavePath = Data.Static.ProgramData.CurrentSetup.DocSavePath;

            // A missing temp folder is logged, and the method stops before any search.
            if (!dir.Exists)
            {
                WriteLog("Temp Dir not found");
                return;
            }

            nh = dir.GetFiles
            (
                Path.GetFileNameWithoutExtension(fileName) + Resources2.StringTable.GetString(40794),
                SearchOption.TopDirectoryOnly
            );

            db = dir.GetFiles
            (
                $"{Path.GetFileNameWithoutExtension(fileName)}*",
                SearchOption.TopDirectoryOnly
            );

            // The study file (nh) also matches the prefix; it is left to the records folder, not
            // moved to the doc folder as a report.
            db = Array.FindAll(db, f => Array.TrueForAll(nh, n => n.FullName != f.FullName));

            // The comparison ignores case through ToLower. For example, FileName
            // "D:\Records\p1.dat" gives "D:\Records", which matches a RecordsPath of "d:\records".
            if (string.Equals(Path.GetDirectoryName(Data.Static.FileData.FileName).ToLower(), recordsPath.ToLower()))
            {
                foreach (var f in db)
                {
                    var destpath = Path.Combine(docSavePath, f.Name);
                    // The existing target is removed because FileInfo.MoveTo throws when the
                    // destination exists.
                    if (File.Exists(destpath)) { File.Delete(destpath); }

                    // The export copy is taken from the temp location, before the move changes
                    // where f points.
                    ExportDicomFile(f);
                    f.MoveTo(Path.Combine(docSavePath, f.Name));
                    // The break handles just the first prefix match. Any others stay in the temp
                    // folder.
                    break;
                }

                foreach (var f in nh)
                {
                    var destpath = Path.Combine(recordsPath, f.Name);
                    if (File.Exists(destpath)) { File.Delete(destpath); }

                    f.MoveTo(Path.Combine(recordsPath, f.Name));
                    // The record is saved under its new path in RecordsPath, and the list is then
                    // refreshed to show it.
                    RecordsList.patientRecordsManager.SaveRecord(Path.Combine(recordsPath, f.Name));
                    RecordsList.RefreshList();
                    // The return ends the method after the first study file, so the else branch
                    // below is never reached.
                    return;
                }
            }
            else
            {
                foreach (var f in db)
                {
                    // The target folder is taken from the directory part of
                    // CreateEMSCOMTransferPath(), which is called again for each path built.
                    var destpath = Path.Combine(Path.GetDirectoryName(CreateEMSCOMTransferPath()), f.Name);
                    if (File.Exists(destpath)) { File.Delete(destpath); }

                    ExportDicomFile(f);
                    f.MoveTo(Path.Combine(Path.GetDirectoryName(CreateEMSCOMTransferPath()), f.Name));
                    break;
                }

                foreach (var f in nh)
                {
                    var loadedFilepath = Path.Combine(Path.GetDirectoryName(CreateEMSCOMTransferPath()), f.Name);
                    if (File.Exists(loadedFilepath)) { File.Delete(loadedFilepath); }

                    f.MoveTo(Path.Combine(Path.GetDirectoryName(CreateEMSCOMTransferPath()), f.Name));
                    return;
                }
            }
        }

        /// <summary>
        /// Nothing happens unless the setup enables report export. A missing export folder is
        /// created, and if that fails the export is logged and skipped. The target name comes from
        /// DICOMNameHelper and not from the file passed in. A name that is not legal is logged and
        /// nothing is copied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportDicomFile(FileInfo file)
        {
            if (!Data.Static.ProgramData.CurrentSetup.IsExportReportFilesSelected)
            {
                Trace.WriteLine(Resources2.StringTable.GetString(134958));
                return;
            }

            String assignedDestinationPath = Data.Static.ProgramData.CurrentSetup.ExportReportFilesPath;

            if (!Directory.Exists(assignedDestinationPath))
            {
                WriteLog(string.Format("HandleExportReport: Creating directory for export - {0}", assignedDestinationPath));

                try { Directory.CreateDirectory(assignedDestinationPath); }
                catch (Exception exc)
                {
                    WriteLog(String.Format("Cannot create directory - {0}, as a result exporting feature is disabled\n{1}", assignedDestinationPath, exc.Message));
                    WriteLog("HandleExportReport: Cannot create directory, as a result exporting feature is disabled");
                    return;
                }
            }

            Controls.ExportReport.DICOMNameHelper nameHelper = new Controls.ExportReport.DICOMNameHelper();

            Controls.ExportReport.LegalNameHandling namingBase = nameHelper.GetDICOMCompatableName();

            if (namingBase.IsLegal)
            {
                String filename = namingBase.Name;

                String dicomDestinationPath = Path.Combine(assignedDestinationPath, filename);

                try
                {
                    // Overwrite is on, so a later export with the same name replaces the earlier
                    // file. Copy errors are logged and not rethrown.
                    file.CopyTo(dicomDestinationPath, true);
                }
                catch (Exception exc)
                {
                    WriteLog(String.Format("HandleExportReport: {0}", exc.Message));
                }
            }
            else
            {
                WriteLog("HandleExportReport: Patient ID is empty - pdf filename option is not applicable");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCultureMenuItemClick(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag must hold a culture name that GetCultureInfo accepts, or this
            // call throws.
            LocalizeDictionary.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo((sender as MenuItem).Tag.ToString());
            // The UI thread takes the culture just set on the dictionary, so both use the same one
            // before the change trigger fires.
            Thread.CurrentThread.CurrentUICulture = LocalizeDictionary.Instance.Culture;
            Data.Nerves.CultureChangeTrigger();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPlaceholderOneClick(object sender, RoutedEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPlaceholderTwoClick(object sender, RoutedEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPlaceholderThreeClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The setup dialog is modal and owned by this window, so the main window waits until it
        /// closes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetupClick(object sender, RoutedEventArgs e)
        {
            Setup.Setup s;
            s = new Setup.Setup();
            s.Owner = this;
            s.ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWindowClosing(object sender, RoutedEventArgs e)
        {
            // The flag is set before PrepareAnalysis asks to save, so that the confirm path sees the
            // window as closing.
            IsCloseRequested = true;
            // With false there are no prompts, so a loaded, writable study is saved and exported.
            // The returned value is ignored, so nothing here stops the close.
            PrepareAnalysis(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            // Maximize and minimize go through OnMaximizeRequest, while restore sets WindowState
            // directly.
            if (WindowState != WindowState.Maximized)
            {
                OnMaximizeRequest(this, WindowState.Maximized);
                return;
            }

            WindowState = WindowState.Normal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMinimizeClick(object sender, RoutedEventArgs e)
        {
            OnMaximizeRequest(this, WindowState.Minimized);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // Window.Close raises the window's closing events, so any handler tied to closing runs
            // from here.
            this.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAboutClick(object sender, RoutedEventArgs e)
        {
            // The about box is modal, owned by this window and centred on the screen.
            var aboutBox = new Controls.AboutBox();
            aboutBox.Owner = this;
            aboutBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            aboutBox.ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMainTabSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedItem is cast to TabItem and compared by its Name, so the tab names in the
            // XAML must match "editTab" and "recordsTab".
            if (mainTab.SelectedItem != null)
            {
                if (((TabItem)mainTab.SelectedItem).Name == "editTab")
                {
                    // The edit tab shows "analyzed" or "not analyzed" button text based on
                    // IsAnalised.
                    UpdateAnalyzeButtonText(Data.Static.FileData.IsAnalised);
                }
            }

            if (mainTab.SelectedItem != null)
            {
                if (((TabItem)mainTab.SelectedItem).Name == "recordsTab")
                {
                    Data.Tools.EMSHelper.UpdateCurrentPatientStudyList();
                    // Opening the records tab refreshes the patient's study list and stops the
                    // device stream.
                    Data.Static.Device.Shimmer.StopStream();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RefreshAnalysisView()
        {
            // This does nothing until the study has been analysed.
            if (Data.Static.FileData.IsAnalised)
            {
                // The chained assignment runs right to left: AnalyzedStartSample is written to
                // StartAnalysisSample and then to CurentAnalysisSample.
                Data.Static.ReportData.CurrentAnalysisData.CurentAnalysisSample =
                    Data.Static.ReportData.CurrentAnalysisData.StartAnalysisSample =
                    Data.Static.ReportData.CurrentAnalysisData.AnalyzedStartSample;

                Data.Static.ReportData.CurrentAnalysisData.CurentAnalysisEndSample =
                    Data.Static.ReportData.CurrentAnalysisData.EndAnalysisSample =
                    Data.Static.ReportData.CurrentAnalysisData.AnalyzedEndSample;

                // The flag is true when AntialiasStart and AntialiasEnd differ. The next flag
                // works the same way for AGEnabled and EnableAG.
                Data.Static.ReportData.CurrentAnalysisData.IsAntialiasChanged =
                    Data.Static.ReportData.CurrentAnalysisData.AntialiasStart !=
                    Data.Static.ReportData.CurrentAnalysisData.AntialiasEnd;

                Data.Static.ReportData.CurrentAnalysisData.IsAGChanged =
                    Data.Static.ReportData.CurrentAnalysisData.AGEnabled !=
                    Data.Static.ReportData.CurrentAnalysisData.EnableAG;

                // The pre-analysis noisy regions are replaced by a new NoisyRegionCollection built
                // from the global one before the viewer redraws.
                Data.Static.Collections.GlobalPreAnalysysNoisyRegionCollection =
                    new Data.Collections.NoisyRegionCollection(Data.Static.Collections.GlobalNoisyRegionCollection);

                analyzePageViewer.Refresh();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateAnalyzeButtonText(bool isAnalysed)
        {
            // Each text is looked up by key, with a fallback string if the key is not found.
            if (isAnalysed)
            {
                AnalyzeButtonText.Text = Data.Tools.LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(135716), Resources2.StringTable.GetString(135824));
            }
            else
            {
                AnalyzeButtonText.Text = Data.Tools.LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(132916), Resources2.StringTable.GetString(133020));
            }
        }
        #endregion
    }
}
