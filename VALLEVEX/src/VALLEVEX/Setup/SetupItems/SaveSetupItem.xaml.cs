/*
 * A WPF setup page edits where data, report, patient-info and exported report files are stored,
 * how those files are named, whether autosave is on, and whether records come from local files or
 * DALLEDOR. The constructor builds one FolderPathSelectorVM per folder from
 * ProgramData.CurrentSetup, binds each to its view, and then calls Cancel to copy the stored setup
 * into the controls. CheckSavePreconditions checks the selected folders and throws one exception
 * that lists every failing folder. Apply writes the control values back to the current setup,
 * rebuilds the records list when paths change in stand-alone mode, and sets IsRestartRequierd when
 * the record source changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.IO.Serialization.DefaultSettings;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// Interaction logic for SaveSetupItem.xaml
    /// </summary>
    public partial class SaveSetupItem : UserControl, ISetupItem
    {
        #region Fields

        /// <summary>
        /// Bound to exportReportFilesView; its folder is checked only while the export checkbox is
        /// checked.
        /// </summary>
        private FolderPathSelectorVM exportReportFilesVM;

        private FolderPathSelectorVM patientInfoFilesLocationVM;

        private FolderPathSelectorVM reportFilesLocationVM;

        private FolderPathSelectorVM dataFilesLocationVM;

        /// <summary>
        /// Written by Apply on each call where the DALLEDOR radio has a value, so an unchanged
        /// source resets it to false.
        /// </summary>
        private bool isRestartRequierd;

        #endregion

        #region Constructors

        public SaveSetupItem()
        {
            RegisterInstance( this );

            InitializeComponent();

            this.Loaded += new RoutedEventHandler( OnSaveSetupLoaded );
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler( OnSaveSetupItemVisibleChanged );

            this.gridSaveSetupItems.LayoutUpdated += new EventHandler( OnSaveSetupItemLayoutUpdated );

            // Each view model starts from the stored path; the Cancel call at the end of the
            // constructor then resets every control to the stored setup.
            this.dataFilesLocationVM = new FolderPathSelectorVM( ProgramData.CurrentSetup.SavePath );

            this.dataFilesLocationView.VM = dataFilesLocationVM;

            this.reportFilesLocationVM = new FolderPathSelectorVM( ProgramData.CurrentSetup.DocSavePath );

            this.patientInfoFilesLocationVM = new FolderPathSelectorVM( ProgramData.CurrentSetup.PatientFileINIFilePath );

            this.patientINIFileView.VM = this.patientInfoFilesLocationVM;

            this.exportReportFilesVM = new FolderPathSelectorVM( ProgramData.CurrentSetup.ExportReportFilesPath );

            this.exportReportFilesView.VM = this.exportReportFilesVM;


            this.reportFilesLocationView.VM = reportFilesLocationVM;

            this.validFileNameTextBox.Text = ProgramData.CurrentSetup.PatientFileINIFileName;

            // The controls start with the current setup.
            Cancel();
        }

        #endregion

        #region Methods


        void OnSaveSetupLoaded( object sender, RoutedEventArgs e )
        {
            // Outside stand-alone mode the rows for data files, file naming, report files and the
            // INI file are collapsed to zero height and their controls disabled. The export,
            // autosave and record-source controls are not touched here.
            if ( App.Mode != App.ApplicationMode.StandAlone )
            {
                this.gridRowDataFileLocation.IsEnabled = this.gridRowSetFileNameBy.IsEnabled = this.gridRowReportFilesLocation.IsEnabled = this.gridRowIniFile.IsEnabled = false;

                this.gridRowDataFileLocation.Height = this.gridRowSetFileNameBy.Height = this.gridRowReportFilesLocation.Height = this.gridRowIniFile.Height = new GridLength( 0 );

                this.dataFilesLocationView.IsEnabled =
                    this.radioID.IsEnabled =
                    this.radioName.IsEnabled = this.reportFilesLocationView.IsEnabled = this.chkboxINIFile.IsEnabled = this.patientINIFileView.IsEnabled = this.validFileNameTextBox.IsEnabled = false;
            }
        }

        void OnSaveSetupItemVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // e.NewValue is the new IsVisible value, so the PList radio is refreshed only when the
            // page is shown and the settings dictionary holds that key.
            if ( ( bool )e.NewValue && VALLEVEX.IO.Serialization.DefaultSettings.IOSettingsSerializer.Settings.setupPropertiesDictionary.ContainsKey( "ebur:app.plist" ) )
            {
                this.radioPList.IsChecked = ProgramData.CurrentSetup.IsStandAlone;
            }
        }

        void OnSaveSetupItemLayoutUpdated( object sender, EventArgs e )
        {
        }

        #region ISetupItem Members

        public SetupItemType Type
        {
            get { return SetupItemType.Save; }
        }

        public bool IsRestartRequierd
        {
            get { return this.isRestartRequierd; }
            set { this.isRestartRequierd = value; }
        }

        #endregion

        /// <summary>
        /// Cancel any changes that have happenned in this setup item.
        /// </summary>
        public void Cancel()
        {
            this.chkboxExportReportFiles.IsChecked = ProgramData.CurrentSetup.IsExportReportFilesSelected;

            this.chkboxINIFile.IsChecked = ProgramData.CurrentSetup.IsINIFileLocationSelected;

            this.autoSaveCheckBox.IsChecked = ProgramData.CurrentSetup.AutoSave;

            if ( this.reportFilesLocationVM != null )
                reportFilesLocationVM.Cancel();

            this.dataFilesLocationVM.Cancel();

            if ( this.exportReportFilesVM != null )
                this.exportReportFilesVM.Cancel();

            if ( this.patientInfoFilesLocationVM != null )
                patientInfoFilesLocationVM.Cancel();

            this.exportFileNameView.Cancel();

            this.radioID.IsChecked = ProgramData.CurrentSetup.SetFileNameByID;

            this.validFileNameTextBox.Text = ProgramData.CurrentSetup.PatientFileINIFileName;
            // Each radio pair gets opposite values from one stored flag, so exactly one radio in
            // the pair is checked.
            this.radioName.IsChecked = !ProgramData.CurrentSetup.SetFileNameByID;

            this.radioPList.IsChecked = ProgramData.CurrentSetup.IsStandAlone;
            this.radioDalledor.IsChecked = !ProgramData.CurrentSetup.IsStandAlone;
        }

        public void CheckSavePreconditions()
        {
            DirectoryInvalidator invalidator = new DirectoryInvalidator();

            StringBuilder bld = new StringBuilder();

            // Shared suffix for every failure line, localized with an English fallback.
            string exceptionString = LocalizationHelper.GetLocalizedValue( "is_not_specified_or_does_not_exist", "is not specified or does not exist" );

            // In other modes the local-file folders are never checked, which matches their rows
            // being hidden in OnSaveSetupLoaded.
            if ( App.Mode == App.ApplicationMode.StandAlone )
            {
                // Only the folders used in local-file mode are checked. With DALLEDOR selected they
                // are skipped, and the export folder is still checked below.
                if ( radioDalledor.IsChecked == false )
                {
                    // The "{1} {0}" format puts the label first, e.g. "Data files path is not
                    // specified or does not exist".
                    invalidator.CheckDirectoryValidityAppendLine( bld, this.dataFilesLocationVM.DirtecoryPath, string.Format( "{1} {0}", exceptionString, LocalizationHelper.GetLocalizedValue( "data_files_path", "Data files path" ) ) );

                    invalidator.CheckDirectoryValidityAppendLine( bld, this.reportFilesLocationVM.DirtecoryPath, string.Format( "{1} {0}", exceptionString, LocalizationHelper.GetLocalizedValue( "path", "Report files path" ) ) );

                    // The patient ID folder matters only when INI file location is enabled, so it
                    // is skipped otherwise.
                    if ( this.chkboxINIFile.IsChecked == true )
                        invalidator.CheckDirectoryValidityAppendLine( bld, this.patientInfoFilesLocationVM.DirtecoryPath, string.Format( "{1} {0}", exceptionString, LocalizationHelper.GetLocalizedValue( "patient_ids_folder_path", "Patient IDs folder path" ) ) );
                }
            }

            if ( this.chkboxExportReportFiles.IsChecked == true )
            {
                string exportTitle = LocalizationHelper.GetLocalizedValue( "export_files_location", "Export files location:" );

                // Drops the last character, e.g. "Export files location:" becomes "Export files
                // location", so the message reads like the others. An empty localized value would
                // make Remove throw.
                exportTitle = exportTitle.Remove( exportTitle.Length - 1, 1 );

                invalidator.CheckDirectoryValidityAppendLine( bld, this.exportReportFilesVM.DirtecoryPath, string.Format( "{1} {0}", exceptionString, exportTitle ) );
            }

            // Failures are collected in bld instead of stopping at the first one, so one exception
            // reports every bad folder at once.
            if ( bld.Length != 0 )
                throw new Exception( bld.ToString() );
        }


        /// <summary>
        /// Apply any changes that have happened in this setup item.
        /// </summary>
        public void Apply()
        {
            VALLEVEX.Data.Report.Setup currentSetup = ProgramData.CurrentSetup;

            // IsChecked.Value throws InvalidOperationException if a checkbox is left in its null
            // (indeterminate) state.
            currentSetup.AutoSave = this.autoSaveCheckBox.IsChecked.Value;

            currentSetup.IsINIFileLocationSelected = this.chkboxINIFile.IsChecked.Value;

            currentSetup.IsExportReportFilesSelected = this.chkboxExportReportFiles.IsChecked.Value;

            // Export file name selections are saved on every Apply, whether or not any path
            // changed.
            this.exportFileNameView.SaveSelections();

            // The five values are written only if at least one differs. string.Equals is ordinal
            // and case-sensitive, so "C:\Data" against "c:\data" counts as a change and triggers
            // the records reload below.
            if ( !( currentSetup.SavePath.Equals( this.dataFilesLocationVM.DirtecoryPath ) && currentSetup.DocSavePath.Equals( this.reportFilesLocationVM.DirtecoryPath ) &&
                 currentSetup.PatientFileINIFilePath.Equals( this.patientInfoFilesLocationVM.DirtecoryPath ) && currentSetup.PatientFileINIFileName.Equals( validFileNameTextBox.Text ) &&
                 currentSetup.ExportReportFilesPath.Equals( this.exportReportFilesVM.DirtecoryPath ) ) )
            {
                currentSetup.SavePath = this.dataFilesLocationVM.DirtecoryPath;

                currentSetup.DocSavePath = this.reportFilesLocationVM.DirtecoryPath;

                currentSetup.PatientFileINIFilePath = this.patientInfoFilesLocationVM.DirtecoryPath;

                currentSetup.ExportReportFilesPath = this.exportReportFilesVM.DirtecoryPath;

                currentSetup.PatientFileINIFileName = this.validFileNameTextBox.Text;

                // In stand-alone mode the records list is rebuilt from the new paths. If
                // ValidateRecords(false) returns false, the list is reloaded.
                if ( App.Mode == App.ApplicationMode.StandAlone )
                {
                    MainWindow.Instance.RecordsList.InitializeList();

                    if ( !MainWindow.Instance.RecordsList.patientRecordsManager.ValidateRecords( false ) )
                    {
                        MainWindow.Instance.RecordsList.ReloadList();
                    }
                }
            }

            // A null (indeterminate) DALLEDOR radio leaves both the restart flag and IsStandAlone
            // unchanged.
            if ( this.radioDalledor.IsChecked.HasValue )
            {
                // The flag is set when the mode actually changes: a stored IsStandAlone of true
                // with DALLEDOR now checked, or false with DALLEDOR now unchecked. It is computed before
                // IsStandAlone is overwritten, so the order of these two lines matters.
                this.IsRestartRequierd = currentSetup.IsStandAlone == this.radioDalledor.IsChecked.Value;

                // IsStandAlone is the inverse of the DALLEDOR radio: with PList checked and
                // DALLEDOR false it becomes true.
                currentSetup.IsStandAlone = !this.radioDalledor.IsChecked.Value;
            }

            // radioName is never read, because choosing by name is stored as SetFileNameByID being
            // false.
            currentSetup.SetFileNameByID = this.radioID.IsChecked.Value;
        }

        #endregion
    }
}
