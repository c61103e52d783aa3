/*
 * Holds report, analysis, export and GDT settings as WPF dependency properties on one
 * DependencyObject, each with a default taken from its registration. Code reads and writes the
 * typed wrappers, while UI bindings call GetValue and SetValue directly. Every effective value
 * change reaches the OnPropertyChanged override. That override first lets WPF run any metadata
 * callback, such as the one that turns a LogoPath naming no existing file into an empty string. It
 * then raises the change again through a weakly held PropertyChanged event. GetAlgParametersString
 * turns the heart-rate, pause, ST, QT/QS and sensitivity settings into one fixed-format text, and
 * RecordsPath derives a trimmed folder from SavePath.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using SmartWeakEvent;

namespace VALLEVEX.Data.Report
{
    using System.Windows;

    /// <summary>
    /// Every setting is a dependency property, so the UI can bind to it directly and each
    /// property's default comes from its registration metadata. Because the class derives from
    /// DependencyObject, the values may only be read or written on the thread that created the
    /// instance.
    /// </summary>
    [Serializable()]
    public class Setup : DependencyObject
    {
        #region Department

        /// <summary>
        /// Each DependencyProperty field is registered once, when the type is initialised, under
        /// the same name as its CLR wrapper and with Setup as owner. Registering a second property
        /// with a name Setup already uses throws, and that surfaces as a
        /// TypeInitializationException the first time Setup is touched.
        /// </summary>
        public static readonly DependencyProperty DepartmentProperty =
            DependencyProperty.Register("Department", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue. WPF bindings call those directly and
        /// skip the wrapper, so a check or side effect added to a set accessor would not run for UI
        /// edits. Such logic belongs in a metadata callback, as LogoPath's is.
        /// </summary>
        public string Department
        {
            // GetValue returns the local value if one was set and otherwise the registered
            // default, so a new Setup reports string.Empty here rather than null.
            get { return (string)GetValue(DepartmentProperty); }
            // SetValue raises a change only when the new value differs from the current one, so
            // assigning the same text twice gives a single PropertyChanged. A null string is
            // accepted, and the getter returns null afterwards.
            set { SetValue(DepartmentProperty, value); }
        }

        #endregion

        #region Address

        /// <summary>
        /// As with Department, the value is stored exactly as given, with no trimming and no length
        /// limit.
        /// </summary>
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        #endregion

        #region Physician

        public static readonly DependencyProperty PhysicianProperty =
            DependencyProperty.Register("Physician", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// An empty string and a value that was never set read the same, since both return
        /// string.Empty.
        /// </summary>
        public string Physician
        {
            get { return (string)GetValue(PhysicianProperty); }
            set { SetValue(PhysicianProperty, value); }
        }

        #endregion

        #region PhysicianEncryptedPassword

        /// <summary>
        /// The text is kept exactly as assigned. This class neither encrypts nor decrypts it, so
        /// whatever form the caller stores is what other code reads back.
        /// </summary>
        public static readonly DependencyProperty PhysicianEncryptedPasswordProperty =
            DependencyProperty.Register("PhysicianEncryptedPassword", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        public string PhysicianEncryptedPassword
        {
            get { return (string)GetValue(PhysicianEncryptedPasswordProperty); }
            set { SetValue(PhysicianEncryptedPasswordProperty, value); }
        }

        #endregion

        #region AdminEncryptedPassword

        /// <summary>
        /// Like PhysicianEncryptedPassword, this is empty by default and passed through unchanged.
        /// Its changes are raised through PropertyChanged under its registered name, like any other
        /// setting.
        /// </summary>
        public static readonly DependencyProperty AdminEncryptedPasswordProperty =
            DependencyProperty.Register("AdminEncryptedPassword", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        public string AdminEncryptedPassword
        {
            get { return (string)GetValue(AdminEncryptedPasswordProperty); }
            set { SetValue(AdminEncryptedPasswordProperty, value); }
        }

        #endregion

        #region PhysicianSignatureImagePath

        public static readonly DependencyProperty PhysicianSignatureImagePathProperty =
            DependencyProperty.Register("PhysicianSignatureImagePath", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty, OnPhysicianSignatureImagePathPropertyChanged));

        /// <summary>
        /// Unlike LogoPath, this value is not checked against the file system, so a path to a
        /// missing file is kept as assigned.
        /// </summary>
        public string PhysicianSignatureImagePath
        {
            get { return (string)GetValue(PhysicianSignatureImagePathProperty); }
            set { SetValue(PhysicianSignatureImagePathProperty, value); }
        }

        private static void OnPhysicianSignatureImagePathPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Setup setup = (Setup)d;
        }
        #endregion

        #region Technician

        public static readonly DependencyProperty TechnicianProperty =
            DependencyProperty.Register("Technician", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Technician is plain text with no validation; assigning null stores null, and the getter
        /// then returns null instead of the empty default.
        /// </summary>
        public string Technician
        {
            get { return (string)GetValue(TechnicianProperty); }
            set { SetValue(TechnicianProperty, value); }
        }

        #endregion

        #region AutoSave

        /// <summary>
        /// The five flags from AutoSave to AutoPrintReports all start false, so a fresh Setup has
        /// each of these steps off until a stored value or the UI turns one on.
        /// </summary>
        public static readonly DependencyProperty AutoSaveProperty =
            DependencyProperty.Register("AutoSave", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool AutoSave
        {
            get { return (bool)GetValue(AutoSaveProperty); }
            set { SetValue(AutoSaveProperty, value); }
        }

        #endregion

        #region AutoLoad

        public static readonly DependencyProperty AutoLoadProperty =
            DependencyProperty.Register("AutoLoad", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool AutoLoad
        {
            get { return (bool)GetValue(AutoLoadProperty); }
            set { SetValue(AutoLoadProperty, value); }
        }

        #endregion

        #region AnalyzeAfterOpen

        /// <summary>
        /// Each of these flags is independent. For example, AnalyzeAfterOpen can be true while
        /// AutoLoad is false, and AutoPrintReports can be true while GenerateReport is false,
        /// because nothing here ties one to another.
        /// </summary>
        public static readonly DependencyProperty AnalyzeAfterOpenProperty =
            DependencyProperty.Register("AnalyzeAfterOpen", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool AnalyzeAfterOpen
        {
            get { return (bool)GetValue(AnalyzeAfterOpenProperty); }
            set { SetValue(AnalyzeAfterOpenProperty, value); }
        }

        #endregion

        #region GenerateReport

        public static readonly DependencyProperty GenerateReportProperty =
            DependencyProperty.Register("GenerateReport", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool GenerateReport
        {
            get { return (bool)GetValue(GenerateReportProperty); }
            set { SetValue(GenerateReportProperty, value); }
        }

        #endregion

        #region AutoPrintReports

        public static readonly DependencyProperty AutoPrintReportsProperty =
            DependencyProperty.Register("AutoPrintReports", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool AutoPrintReports
        {
            get { return (bool)GetValue(AutoPrintReportsProperty); }
            set { SetValue(AutoPrintReportsProperty, value); }
        }

        #endregion

        #region IsOrderIDSelected

        /// <summary>
        /// The Is...Selected flags are independent bools. Nothing here enforces that only one, or
        /// at least one, is true, so a selection with several flags set or with none set can be
        /// stored.
        /// </summary>
        public static readonly DependencyProperty IsOrderIDSelectedProperty =
            DependencyProperty.Register("IsOrderIDSelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool IsOrderIDSelected
        {
            get { return (bool)GetValue(IsOrderIDSelectedProperty); }
            set { SetValue(IsOrderIDSelectedProperty, value); }
        }

        #endregion

        #region IsINIFileLocationSelected

        /// <summary>
        /// This flag can be true while PatientFileINIFilePath and PatientFileINIFileName are still
        /// empty, since the flag and the location are set separately.
        /// </summary>
        public static readonly DependencyProperty IsINIFileLocationSelectedProperty =
            DependencyProperty.Register("IsINIFileLocationSelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool IsINIFileLocationSelected
        {
            get { return (bool)GetValue(IsINIFileLocationSelectedProperty); }
            set { SetValue(IsINIFileLocationSelectedProperty, value); }
        }

        #endregion

        #region IsExportReportFilesSelected

        /// <summary>
        /// This flag does not depend on ExportReportFilesPath, which has its own non-empty default
        /// and can be changed whether the flag is on or off.
        /// </summary>
        public static readonly DependencyProperty IsExportReportFilesSelectedProperty =
            DependencyProperty.Register("IsExportReportFilesSelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));


        public bool IsExportReportFilesSelected
        {
            get { return (bool)GetValue(IsExportReportFilesSelectedProperty); }
            set { SetValue(IsExportReportFilesSelectedProperty, value); }
        }

        #endregion

        #region IsPatientIDSelected

        /// <summary>
        /// The seven flags from IsPatientIDSelected to IsTestTypeSelected follow the same pattern.
        /// Each defaults to false and raises its own PropertyChanged when it flips, so setting
        /// several at once gives one event per changed flag.
        /// </summary>
        public static readonly DependencyProperty IsPatientIDSelectedProperty =
            DependencyProperty.Register("IsPatientIDSelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool IsPatientIDSelected
        {
            get { return (bool)GetValue(IsPatientIDSelectedProperty); }
            set { SetValue(IsPatientIDSelectedProperty, value); }
        }

        #endregion

        #region IsLastNameSelected

        public static readonly DependencyProperty IsLastNameSelectedProperty =
            DependencyProperty.Register("IsLastNameSelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool IsLastNameSelected
        {
            get { return (bool)GetValue(IsLastNameSelectedProperty); }
            set { SetValue(IsLastNameSelectedProperty, value); }
        }

        #endregion

        #region IsFirstNameSelected

        public static readonly DependencyProperty IsFirstNameSelectedProperty =
            DependencyProperty.Register("IsFirstNameSelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool IsFirstNameSelected
        {
            get { return (bool)GetValue(IsFirstNameSelectedProperty); }
            set { SetValue(IsFirstNameSelectedProperty, value); }
        }

        #endregion

        #region IsBirthDaySelected

        public static readonly DependencyProperty IsBirthDaySelectedProperty =
            DependencyProperty.Register("IsBirthDaySelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool IsBirthDaySelected
        {
            get { return (bool)GetValue(IsBirthDaySelectedProperty); }
            set { SetValue(IsBirthDaySelectedProperty, value); }
        }

        #endregion

        #region IsDayOfTestSelected

        public static readonly DependencyProperty IsDayOfTestSelectedProperty =
            DependencyProperty.Register("IsDayOfTestSelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool IsDayOfTestSelected
        {
            get { return (bool)GetValue(IsDayOfTestSelectedProperty); }
            set { SetValue(IsDayOfTestSelectedProperty, value); }
        }

        #endregion

        #region IsTimeOfTestSelected

        public static readonly DependencyProperty IsTimeOfTestSelectedProperty =
            DependencyProperty.Register("IsTimeOfTestSelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool IsTimeOfTestSelected
        {
            get { return (bool)GetValue(IsTimeOfTestSelectedProperty); }
            set { SetValue(IsTimeOfTestSelectedProperty, value); }
        }

        #endregion

        #region IsTestTypeSelected

        public static readonly DependencyProperty IsTestTypeSelectedProperty =
            DependencyProperty.Register("IsTestTypeSelected", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool IsTestTypeSelected
        {
            get { return (bool)GetValue(IsTestTypeSelectedProperty); }
            set { SetValue(IsTestTypeSelectedProperty, value); }
        }

        #endregion

        #region SetExportFileNameBy

        /// <summary>
        /// Defaults to true, as SetFileNameByID does, while the other selection flags in this group
        /// default to false.
        /// </summary>
        public static readonly DependencyProperty SetExportFileNameByProperty =
            DependencyProperty.Register("SetExportFileNameBy", typeof(bool), typeof(Setup), new UIPropertyMetadata(true));

        /// <summary>
        /// Despite its name this is a plain bool that holds only true or false. It changes
        /// independently of SetFileNameByID, although both default to true.
        /// </summary>
        public bool SetExportFileNameBy
        {
            get { return (bool)GetValue(SetExportFileNameByProperty); }
            set { SetValue(SetExportFileNameByProperty, value); }
        }

        #endregion

        #region SavePath

        /// <summary>
        /// The default folder ends with a backslash, so file names can be appended to it directly.
        /// </summary>
        public static readonly DependencyProperty SavePathProperty =
            DependencyProperty.Register("SavePath", typeof(string), typeof(Setup), new UIPropertyMetadata(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\NVAR\Resting_Data\"));

        /// <summary>
        /// Any string is accepted, including one without the trailing backslash the default has.
        /// Once the user has changed the path, code that appends file names cannot rely on that
        /// separator.
        /// </summary>
        public string SavePath
        {
            get { return (string)GetValue(SavePathProperty); }
            set { SetValue(SavePathProperty, value); }
        }

        /// <summary>
        /// The folder of the analysed studies: the data folder, without the trailing separator
        /// SavePath keeps, as folder names are compared with it.
        /// </summary>
        public string RecordsPath
        {
            // TrimEnd removes every trailing backslash and slash. For example, "C:\Data\" gives
            // "C:\Data", "C:\Data\\/" gives "C:\Data", a bare "\" gives an empty string, and null
            // stays null. RecordsPath is not a dependency property, so no PropertyChanged is
            // raised under its name, and listeners have to watch SavePath instead.
            get { return SavePath == null ? null : SavePath.TrimEnd('\\', '/'); }
        }
        #endregion

        #region DocSavePath

        public static readonly DependencyProperty DocSavePathProperty =
            DependencyProperty.Register("DocSavePath", typeof(string), typeof(Setup), new UIPropertyMetadata(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\NVAR\Resting_System\"));

        /// <summary>
        /// The default sits beside the default SavePath under the same parent folder. Changing one
        /// of the two does not move the other.
        /// </summary>
        public string DocSavePath
        {
            get { return (string)GetValue(DocSavePathProperty); }
            set { SetValue(DocSavePathProperty, value); }
        }
        #endregion

        #region ReportSummaryTemplatesDirectoryPath

        public static readonly DependencyProperty ReportSummaryTemplatesDirectoryPathProperty =
            DependencyProperty.Register("ReportSummaryTemplatesDirectoryPath", typeof(string), typeof(Setup), new UIPropertyMetadata(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\NVAR\Resting_Reports\ReportSummaryTemplates\"));

        /// <summary>
        /// This folder and ExportReportFilesPath default to sibling subfolders of one parent, and
        /// each can be changed on its own.
        /// </summary>
        public string ReportSummaryTemplatesDirectoryPath
        {
            get { return (string)GetValue(ReportSummaryTemplatesDirectoryPathProperty); }
            set { SetValue(ReportSummaryTemplatesDirectoryPathProperty, value); }
        }
        #endregion

        #region ExportReportFilesPath

        public static readonly DependencyProperty ExportReportFilesPathProperty =
                DependencyProperty.Register("ExportReportFilesPath", typeof(string), typeof(Setup), new UIPropertyMetadata(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\NVAR\Resting_Reports\ExportReportFiles\"));

        /// <summary>
        /// Nothing here checks that the folder exists or creates it; the value is only stored.
        /// </summary>
        public string ExportReportFilesPath
        {
            get { return (string)GetValue(ExportReportFilesPathProperty); }
            set { SetValue(ExportReportFilesPathProperty, value); }
        }

        #endregion

        #region PatientFileINIFilePath

        /// <summary>
        /// Empty by default. Together with PatientFileINIFileName it has no value until it is
        /// configured.
        /// </summary>
        public static readonly DependencyProperty PatientFileINIFilePathProperty =
                DependencyProperty.Register("PatientFileINIFilePath", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Nothing here joins PatientFileINIFilePath and PatientFileINIFileName. A caller that
        /// needs the full file path has to combine them itself and handle either one being empty.
        /// </summary>
        public string PatientFileINIFilePath
        {
            get { return (string)GetValue(PatientFileINIFilePathProperty); }
            set { SetValue(PatientFileINIFilePathProperty, value); }
        }

        #endregion

        #region PatientFileINIFileName

        public static readonly DependencyProperty PatientFileINIFileNameProperty =
            DependencyProperty.Register("PatientFileINIFileName", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        public string PatientFileINIFileName
        {
            get { return (string)GetValue(PatientFileINIFileNameProperty); }
            set { SetValue(PatientFileINIFileNameProperty, value); }
        }

        #endregion

        #region ExportDataPath

        /// <summary>
        /// This default is under the user's Personal folder and, unlike the other path defaults,
        /// has no trailing backslash. Code that appends file names has to add the separator itself.
        /// </summary>
        public static readonly DependencyProperty ExportDataPathProperty =
            DependencyProperty.Register("ExportDataPath", typeof(string), typeof(Setup), new UIPropertyMetadata(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\NVAR\Resting_Data"));

        /// <summary>
        /// Personal resolves per user while the CommonApplicationData defaults resolve per machine.
        /// Two users on one machine therefore get different ExportDataPath defaults but the same
        /// SavePath default.
        /// </summary>
        public string ExportDataPath
        {
            get { return (string)GetValue(ExportDataPathProperty); }
            set { SetValue(ExportDataPathProperty, value); }
        }

        #endregion

        #region LastStateExportCSVFile

        /// <summary>
        /// Uses PropertyMetadata rather than UIPropertyMetadata; both hold the default value and
        /// raise change notifications in the same way here.
        /// </summary>
        public static readonly DependencyProperty LastStateExportCSVFileProperty =
            DependencyProperty.Register("LastStateExportCSVFile", typeof(bool), typeof(Setup), new PropertyMetadata(false));

        /// <summary>
        /// The CSV and DAT flags are independent, so both, one or neither may be true at once.
        /// </summary>
        public bool LastStateExportCSVFile
        {
            get { return (bool)GetValue(LastStateExportCSVFileProperty); }
            set { SetValue(LastStateExportCSVFileProperty, value); }
        }

        #endregion

        #region LastStateExportDATFile

        public static readonly DependencyProperty LastStateExportDATFileProperty =
            DependencyProperty.Register("LastStateExportDATFile", typeof(bool), typeof(Setup), new PropertyMetadata(false));

        public bool LastStateExportDATFile
        {
            get { return (bool)GetValue(LastStateExportDATFileProperty); }
            set { SetValue(LastStateExportDATFileProperty, value); }
        }

        #endregion

        #region PDFQuality

        /// <summary>
        /// Defaults to 2.
        /// </summary>
        public static readonly DependencyProperty PDFQualityProperty =
            DependencyProperty.Register("PDFQuality", typeof(int), typeof(Setup), new UIPropertyMetadata(2));

        /// <summary>
        /// No range is enforced. Any int, including zero or a negative value, is stored and
        /// returned unchanged.
        /// </summary>
        public int PDFQuality
        {
            get { return (int)GetValue(PDFQualityProperty); }
            set { SetValue(PDFQualityProperty, value); }
        }

        #endregion

        #region SetFileNameByID

        public static readonly DependencyProperty SetFileNameByIDProperty =
                DependencyProperty.Register("SetFileNameByID", typeof(bool), typeof(Setup), new UIPropertyMetadata(true));

        public bool SetFileNameByID
        {
            get { return (bool)GetValue(SetFileNameByIDProperty); }
            set { SetValue(SetFileNameByIDProperty, value); }
        }

        #endregion

        #region LogoPath

        /// <summary>LOGO image path</summary>
        public static readonly DependencyProperty LogoPathProperty =
            DependencyProperty.Register("LogoPath", typeof(string), typeof(Setup), new UIPropertyMetadata("", OnLogoPathPropertyChanged));

        /// <summary>
        /// Reading LogoPath right after setting it may give a different value. A path to a file
        /// that does not exist reads back as "", while the path of an existing file reads back
        /// unchanged. The check runs only when the value changes, so a file deleted later leaves
        /// the stored path in place.
        /// </summary>
        public string LogoPath
        {
            get { return (string)GetValue(LogoPathProperty); }
            set { SetValue(LogoPathProperty, value); }
        }

        /// <summary>
        /// WPF calls this metadata callback after every effective change of LogoPath on any Setup
        /// instance, with d being that instance. It is invoked from base.OnPropertyChanged in the
        /// override at the end of the class.
        /// </summary>
        private static void OnLogoPathPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Setup setup = (Setup)d;
            // A missing or unreadable logo path is turned into an empty string, so LogoPath always
            // names an existing file or is empty. Setting the property here runs this callback
            // once more. File.Exists returns false for an empty or null path, so that second pass
            // writes "" again, which is equal to the current value and raises no further change.
            setup.LogoPath = File.Exists((string)e.NewValue) ? (string)e.NewValue : "";
        }

        #endregion

        #region Filters

        #region Check properties

        #region EMG

        /// <summary>
        /// Each filter flag defaults to false, so IsFiltersEnabled() returns false on a fresh Setup
        /// until EMG, BLF or Noise is set.
        /// </summary>
        public static readonly DependencyProperty EMGProperty =
            DependencyProperty.Register("EMG", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool EMG
        {
            get { return (bool)GetValue(EMGProperty); }
            set { SetValue(EMGProperty, value); }
        }

        #endregion

        #region BLF

        public static readonly DependencyProperty BLFProperty =
            DependencyProperty.Register("BLF", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool BLF
        {
            get { return (bool)GetValue(BLFProperty); }
            set { SetValue(BLFProperty, value); }
        }

        #endregion

        #region Noise

        public static readonly DependencyProperty NoiseProperty =
            DependencyProperty.Register("Noise", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool Noise
        {
            get { return (bool)GetValue(NoiseProperty); }
            set { SetValue(NoiseProperty, value); }
        }

        #endregion

        #region Noise60

        public static readonly DependencyProperty Noise60Property =
            DependencyProperty.Register("Noise60", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        /// <summary>
        /// Noise60 is independent of Noise. Both can be true at once, and nothing here clears one
        /// when the other is set.
        /// </summary>
        public bool Noise60
        {
            get { return (bool)GetValue(Noise60Property); }
            set { SetValue(Noise60Property, value); }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>Checks whether at least one filter is enabled or not</summary>
        public bool IsFiltersEnabled()
        {
            // Only EMG, BLF and Noise count toward this check; Noise60 alone does not make it
            // return true.
            return (EMG || BLF || Noise);
        }
        #endregion

        #endregion

        #region EventsPrintFormat_Three

        /// <summary>
        /// Defaults to true, as do EventsPrintAutoMark and EventsManualExclude.
        /// </summary>
        public static readonly DependencyProperty EventsPrintFormat_ThreeProperty =
                DependencyProperty.Register("EventsPrintFormat_Three", typeof(bool), typeof(Setup), new UIPropertyMetadata(true));

        public bool EventsPrintFormat_Three
        {
            get { return (bool)GetValue(EventsPrintFormat_ThreeProperty); }
            set { SetValue(EventsPrintFormat_ThreeProperty, value); }
        }

        #endregion

        #region EventsPrintAutoMark

        public static readonly DependencyProperty EventsPrintAutoMarkProperty =
                DependencyProperty.Register("EventsPrintAutoMark", typeof(bool), typeof(Setup), new UIPropertyMetadata(true));

        public bool EventsPrintAutoMark
        {
            get { return (bool)GetValue(EventsPrintAutoMarkProperty); }
            set { SetValue(EventsPrintAutoMarkProperty, value); }
        }

        #endregion

        #region EventsPrintAutoAmount

        /// <summary>
        /// Defaults to 3.
        /// </summary>
        public static readonly DependencyProperty EventsPrintAutoAmountProperty =
                DependencyProperty.Register("EventsPrintAutoAmount", typeof(int), typeof(Setup), new UIPropertyMetadata(3));

        /// <summary>
        /// No bounds are applied, so zero or a negative count is stored as given.
        /// </summary>
        public int EventsPrintAutoAmount
        {
            get { return (int)GetValue(EventsPrintAutoAmountProperty); }
            set { SetValue(EventsPrintAutoAmountProperty, value); }
        }

        #endregion

        #region PrintFDInBlack

        public static readonly DependencyProperty PrintFDInBlackProperty =
                DependencyProperty.Register("PrintFDInBlack", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool PrintFDInBlack
        {
            get { return (bool)GetValue(PrintFDInBlackProperty); }
            set { SetValue(PrintFDInBlackProperty, value); }
        }

        #endregion

        #region CheckNetKey

        public static readonly DependencyProperty CheckNetKeyProperty =
                DependencyProperty.Register("CheckNetKey", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool CheckNetKey
        {
            get { return (bool)GetValue(CheckNetKeyProperty); }
            set { SetValue(CheckNetKeyProperty, value); }
        }

        #endregion

        #region EventsExclude

        #region EventsAutoExclude

        public static readonly DependencyProperty EventsAutoExcludeProperty =
                DependencyProperty.Register("EventsAutoExclude", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        /// <summary>
        /// EventsAutoExclude starts false while EventsManualExclude starts true, and the two are
        /// not exclusive. Nothing here clears one when the other is set, so both may be true
        /// together.
        /// </summary>
        public bool EventsAutoExclude
        {
            get { return (bool)GetValue(EventsAutoExcludeProperty); }
            set { SetValue(EventsAutoExcludeProperty, value); }
        }

        #endregion

        #region EventsManualExclude

        public static readonly DependencyProperty EventsManualExcludeProperty =
                DependencyProperty.Register("EventsManualExclude", typeof(bool), typeof(Setup), new UIPropertyMetadata(true));

        public bool EventsManualExclude
        {
            get { return (bool)GetValue(EventsManualExcludeProperty); }
            set { SetValue(EventsManualExcludeProperty, value); }
        }

        #endregion

        #endregion

        #region Enables

        #region LowerHRValue

        /// <summary>
        /// Lower bound of the heart-rate range. It is written before UpperHRValue in the parameter
        /// string.
        /// </summary>
        public static readonly DependencyProperty LowerHRValueProperty =
                DependencyProperty.Register("LowerHRValue", typeof(int), typeof(Setup), new UIPropertyMetadata(60));

        /// <summary>
        /// No check keeps LowerHRValue at or below UpperHRValue. For example, 120 and 80 are stored
        /// as they are and written as "120-80" in the parameter string.
        /// </summary>
        public int LowerHRValue
        {
            get { return (int)GetValue(LowerHRValueProperty); }
            set { SetValue(LowerHRValueProperty, value); }
        }

        #endregion

        #region UpperHRValue

        public static readonly DependencyProperty UpperHRValueProperty =
                DependencyProperty.Register("UpperHRValue", typeof(int), typeof(Setup), new UIPropertyMetadata(100));

        public int UpperHRValue
        {
            get { return (int)GetValue(UpperHRValueProperty); }
            set { SetValue(UpperHRValueProperty, value); }
        }

        #endregion



        #region PauseDuration

        /// <summary>
        /// Pause duration in milliseconds. The default of 2000 is written as "2 sec" in the
        /// parameter string.
        /// </summary>
        public static readonly DependencyProperty PauseDurationProperty =
            DependencyProperty.Register("PauseDuration", typeof(int), typeof(Setup), new UIPropertyMetadata(2000));

        /// <summary>
        /// Any int is accepted. Traced through GetAlgParametersString, 0 gives "0 sec", 1 gives
        /// "0.001 sec", 1234567 gives "1234.567 sec" and -500 gives "-0.5 sec".
        /// </summary>
        public int PauseDuration
        {
            get { return (int)GetValue(PauseDurationProperty); }
            set { SetValue(PauseDurationProperty, value); }
        }

        #endregion

        #region StAbsolute

        public static readonly DependencyProperty StAbsoluteProperty =
            DependencyProperty.Register("StAbsolute", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        /// <summary>
        /// StAbsolute and AbnormalRRMode are stored here but do not appear in
        /// GetAlgParametersString, so changing them leaves the parameter string as it was.
        /// </summary>
        public bool StAbsolute
        {
            get { return (bool)GetValue(StAbsoluteProperty); }
            set { SetValue(StAbsoluteProperty, value); }
        }

        #endregion

        #region STDeviation

        /// <summary>
        /// Stored as a plain number and scaled by a tenth when written into the parameter string.
        /// </summary>
        public static readonly DependencyProperty STDeviationProperty =
            DependencyProperty.Register("STDeviation", typeof(double), typeof(Setup), new UIPropertyMetadata((double)1.0));

        /// <summary>
        /// The value is not rounded when it is stored; rounding to three decimals happens only when
        /// the string is built. For example, 0.12345 is kept in full but written as "0.012 µs",
        /// because 0.012345 rounds to 0.012.
        /// </summary>
        public double STDeviation
        {
            get { return (double)GetValue(STDeviationProperty); }
            set { SetValue(STDeviationProperty, value); }
        }

        #endregion

        #region Qt

        public static readonly DependencyProperty QtProperty =
            DependencyProperty.Register("Qt", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool Qt
        {
            get { return (bool)GetValue(QtProperty); }
            set { SetValue(QtProperty, value); }
        }

        #endregion

        #region AbnormalRRMode

        public static readonly DependencyProperty AbnormalRRModeProperty =
            DependencyProperty.Register("AbnormalRRMode", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool AbnormalRRMode
        {
            get { return (bool)GetValue(AbnormalRRModeProperty); }
            set { SetValue(AbnormalRRModeProperty, value); }
        }

        #endregion

        /// <summary>
        /// The default of 3 differs from the other sensitivities, which default to 1. It is the
        /// first value in the PNV part of the parameter string.
        /// </summary>
        public static readonly DependencyProperty SensitivityVProperty =
                DependencyProperty.Register("SensitivityV", typeof(int), typeof(Setup), new UIPropertyMetadata(3));

        /// <summary>
        /// SensitivityV is a plain int with no range check. A value of ten or more just adds
        /// digits, for example 12 gives "+12-1-1-1-1-1".
        /// </summary>
        public int SensitivityV
        {
            get { return (int)GetValue(SensitivityVProperty); }
            set { SetValue(SensitivityVProperty, value); }
        }

        #region SensitivityN

        public static readonly DependencyProperty SensitivityNProperty =
                DependencyProperty.Register("SensitivityN", typeof(int), typeof(Setup), new UIPropertyMetadata(1));

        /// <summary>
        /// The N, F, S, Q and P sensitivities each default to 1 and follow V in that order in the
        /// PNV text. For example, -2 for SensitivityN with the other defaults yields
        /// "+3--2-1-1-1-1".
        /// </summary>
        public int SensitivityN
        {
            get { return (int)GetValue(SensitivityNProperty); }
            set { SetValue(SensitivityNProperty, value); }
        }

        #endregion

        #region SensitivityF

        public static readonly DependencyProperty SensitivityFProperty =
                DependencyProperty.Register("SensitivityF", typeof(int), typeof(Setup), new UIPropertyMetadata(1));

        public int SensitivityF
        {
            get { return (int)GetValue(SensitivityFProperty); }
            set { SetValue(SensitivityFProperty, value); }
        }

        #endregion

        #region SensitivityS

        public static readonly DependencyProperty SensitivitySProperty =
                DependencyProperty.Register("SensitivityS", typeof(int), typeof(Setup), new UIPropertyMetadata(1));

        public int SensitivityS
        {
            get { return (int)GetValue(SensitivitySProperty); }
            set { SetValue(SensitivitySProperty, value); }
        }

        #endregion

        #region SensitivityQ

        public static readonly DependencyProperty SensitivityQProperty =
                DependencyProperty.Register("SensitivityQ", typeof(int), typeof(Setup), new UIPropertyMetadata(1));

        public int SensitivityQ
        {
            get { return (int)GetValue(SensitivityQProperty); }
            set { SetValue(SensitivityQProperty, value); }
        }

        #endregion

        #region SensitivityP

        public static readonly DependencyProperty SensitivityPProperty =
                DependencyProperty.Register("SensitivityP", typeof(int), typeof(Setup), new UIPropertyMetadata(1));

        public int SensitivityP
        {
            get { return (int)GetValue(SensitivityPProperty); }
            set { SetValue(SensitivityPProperty, value); }
        }

        #endregion

        #endregion

        #region GetAlgParametersString

        /// <summary>
        /// Builds the analysis-parameter summary as key¤value pairs joined by §. With the defaults
        /// the result is "HR¤60-100§NN¤2 sec§TSE¤0.1 µs§CHAR¤QS§PNV¤+3-1-1-1-1-1". Changing a key,
        /// a separator or the field order changes the text that consumers of this string receive.
        /// </summary>
        public string GetAlgParametersString()
        {
            // A NumberFormatInfo created with new uses "." as the decimal separator whatever the
            // current culture is, so the doubles below format the same on every machine.
            NumberFormatInfo nfi = new NumberFormatInfo();

            // Each part is built from the property values current at the moment of the call, so
            // the result is a snapshot. A later change to any setting needs a new call to be
            // reflected.
            string HR;
            string NN;
            string TSE;
            string CHAR;
            string PNV;
            string FinalResult;

            nfi.NumberGroupSeparator = "";//to ViewGDT format

            // The lower and upper heart-rate bounds are written as "lower-upper", for example
            // "60-100".
            HR = LowerHRValue + "-" + UpperHRValue;
            // PauseDuration is held in milliseconds and shown in seconds rounded to three
            // decimals. For example, 2000 gives "2 sec" and 1500 gives "1.5 sec".
            NN = Math.Round(PauseDuration / 1000.0, 3).ToString(nfi) + " sec";
            // STDeviation is divided by 10 before formatting. For example, the default 1.0 gives
            // "0.1 µs" and 2.5 gives "0.25 µs".
            TSE = Math.Round((STDeviation / 10.0), 3).ToString(nfi) + " µs";
            // Qt selects "QT" when true and "QS" when false.
            CHAR = (Qt == true ? "QT" : "QS");

            // The six sensitivities are written in the fixed order V, N, F, S, Q, P, with a
            // leading "+" and "-" between them. A negative value therefore appears as "--" in the
            // text.
            PNV = @"+" + SensitivityV +
                "-" + SensitivityN +
                "-" + SensitivityF +
                "-" + SensitivityS +
                "-" + SensitivityQ +
                "-" + SensitivityP;

            // With LowerHRValue 50, UpperHRValue 120, PauseDuration 1500, STDeviation 2.5, Qt true
            // and every sensitivity 2, this gives "HR¤50-120§NN¤1.5 sec§TSE¤0.25
            // µs§CHAR¤QT§PNV¤+2-2-2-2-2-2".
            FinalResult = @"HR¤" + HR +
                "§" + "NN¤" + NN +
                "§" + "TSE¤" + TSE +
                "§" + "CHAR¤" + CHAR +
                "§" + "PNV¤" + PNV;

            return FinalResult;
        }
        #endregion

        /// <summary>
        /// The registration below writes its default as (double)22 because Register checks that the
        /// default value matches the registered type. A plain int literal for this double property
        /// would throw while the type is being initialised.
        /// </summary>
        public double DisplaySize
        {
            get { return (double)GetValue(DisplaySizeProperty); }
            set { SetValue(DisplaySizeProperty, value); }
        }

        /// <summary>
        /// Registered after the CLR wrapper above it; the order of declaration does not matter
        /// because the field is static and initialised before any instance is used.
        /// </summary>
        public static readonly DependencyProperty DisplaySizeProperty =
                DependencyProperty.Register("DisplaySize", typeof(double), typeof(Setup), new UIPropertyMetadata((double)22));

        #region HideEmptyEvents

        public static readonly DependencyProperty HideEmptyEventsProperty =
                DependencyProperty.Register("HideEmptyEvents", typeof(bool), typeof(Setup), new UIPropertyMetadata(true));

        /// <summary>
        /// HideEmptyEvents and HideNotAnalysedChannels both default to true and change
        /// independently of each other.
        /// </summary>
        public bool HideEmptyEvents
        {
            get { return (bool)GetValue(HideEmptyEventsProperty); }
            set { SetValue(HideEmptyEventsProperty, value); }
        }

        #endregion

        #region HideNotAnalysedChannels

        public static readonly DependencyProperty HideNotAnalysedChannelsProperty =
                DependencyProperty.Register("HideNotAnalysedChannels", typeof(bool), typeof(Setup), new UIPropertyMetadata(true));

        public bool HideNotAnalysedChannels
        {
            get { return (bool)GetValue(HideNotAnalysedChannelsProperty); }
            set { SetValue(HideNotAnalysedChannelsProperty, value); }
        }

        #endregion

        #region GDT

        #region GDTIsAutoImport

        public static readonly DependencyProperty GDTIsAutoImportProperty =
            DependencyProperty.Register("GDTIsAutoImport", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        /// <summary>
        /// GDTIsAutoImport and GDTIsAutoExport both default to false and are independent, so import
        /// and export can each be switched on alone.
        /// </summary>
        public bool GDTIsAutoImport
        {
            get { return (bool)GetValue(GDTIsAutoImportProperty); }
            set { SetValue(GDTIsAutoImportProperty, value); }
        }

        #endregion

        #region GDTDirectory

        /// <summary>
        /// This default and the other path defaults are computed once, when the type is
        /// initialised, from the machine-wide CommonApplicationData folder, and they end with a
        /// backslash.
        /// </summary>
        public static readonly DependencyProperty GDTDirectoryProperty =
            DependencyProperty.Register("GDTDirectory", typeof(string), typeof(Setup), new UIPropertyMetadata(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GDT_BLT\"));

        /// <summary>
        /// Any string is accepted. Nothing here checks that the folder exists or creates it, and
        /// the value may lack the trailing backslash the default has.
        /// </summary>
        public string GDTDirectory
        {
            get { return (string)GetValue(GDTDirectoryProperty); }
            set { SetValue(GDTDirectoryProperty, value); }
        }

        #endregion

        #region GDTQueueDirectory

        /// <summary>
        /// The default queue folder lies inside the default GDTDirectory. Changing GDTDirectory
        /// does not move the queue folder.
        /// </summary>
        public static readonly DependencyProperty GDTQueueDirectoryProperty =
            DependencyProperty.Register("GDTQueueDirectory", typeof(string), typeof(Setup), new UIPropertyMetadata(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GDT_BLT\Queue\"));

        public string GDTQueueDirectory
        {
            get { return (string)GetValue(GDTQueueDirectoryProperty); }
            set { SetValue(GDTQueueDirectoryProperty, value); }
        }

        #endregion

        #region GDTIsAutoExport

        public static readonly DependencyProperty GDTIsAutoExportProperty =
            DependencyProperty.Register("GDTIsAutoExport", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool GDTIsAutoExport
        {
            get { return (bool)GetValue(GDTIsAutoExportProperty); }
            set { SetValue(GDTIsAutoExportProperty, value); }
        }

        #endregion

        #region GDTDeviceToken

        /// <summary>
        /// The device token and the EDP token default to "GA" and "HA" and can be overridden per
        /// installation.
        /// </summary>
        public static readonly DependencyProperty GDTDeviceTokenProperty =
            DependencyProperty.Register("GDTDeviceToken", typeof(string), typeof(Setup), new UIPropertyMetadata(@"GA"));

        /// <summary>
        /// The token is stored as free text with no length or character check, and an empty string
        /// can be assigned.
        /// </summary>
        public string GDTDeviceToken
        {
            get { return (string)GetValue(GDTDeviceTokenProperty); }
            set { SetValue(GDTDeviceTokenProperty, value); }
        }

        #endregion

        #region GDTEDPToken

        public static readonly DependencyProperty GDTEDPTokenProperty =
            DependencyProperty.Register("GDTEDPToken", typeof(string), typeof(Setup), new UIPropertyMetadata(@"HA"));

        public string GDTEDPToken
        {
            get { return (string)GetValue(GDTEDPTokenProperty); }
            set { SetValue(GDTEDPTokenProperty, value); }
        }

        #endregion

        #region GDTExportScanPerioudInSeconds

        /// <summary>
        /// Interval between export scans, in seconds.
        /// </summary>
        public static readonly DependencyProperty GDTExportScanPerioudInSecondsProperty =
                DependencyProperty.Register("GDTExportScanPerioudInSeconds", typeof(int), typeof(Setup), new UIPropertyMetadata(10));

        /// <summary>
        /// Both scan periods default to 10 and have no lower bound, so 0 or a negative value is
        /// stored unchanged.
        /// </summary>
        public int GDTExportScanPerioudInSeconds
        {
            get { return (int)GetValue(GDTExportScanPerioudInSecondsProperty); }
            set { SetValue(GDTExportScanPerioudInSecondsProperty, value); }
        }

        #endregion

        #region GDTCodePage

        /// <summary>
        /// Code page used for the text of exchanged GDT files; 437 is the default.
        /// </summary>
        public static readonly DependencyProperty GDTCodePageProperty =
                DependencyProperty.Register("GDTCodePage", typeof(int), typeof(Setup), new UIPropertyMetadata(437/*MS-DOS*/));

        /// <summary>
        /// Only the number is kept. Nothing here checks that it names a code page available on the
        /// machine.
        /// </summary>
        public int GDTCodePage
        {
            get { return (int)GetValue(GDTCodePageProperty); }
            set { SetValue(GDTCodePageProperty, value); }
        }

        #endregion

        #region GDTImportScanPerioudInSeconds

        /// <summary>
        /// Interval between import scans, in seconds.
        /// </summary>
        public static readonly DependencyProperty GDTImportScanPerioudInSecondsProperty =
                DependencyProperty.Register("GDTImportScanPerioudInSeconds", typeof(int), typeof(Setup), new UIPropertyMetadata(10));

        public int GDTImportScanPerioudInSeconds
        {
            get { return (int)GetValue(GDTImportScanPerioudInSecondsProperty); }
            set { SetValue(GDTImportScanPerioudInSecondsProperty, value); }
        }

        #endregion

        #region GDTIsUsingStaticExtension

        public static readonly DependencyProperty GDTIsUsingStaticExtensionProperty =
            DependencyProperty.Register("GDTIsUsingStaticExtension", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        /// <summary>
        /// The flag and GDTStaticExtension are set separately. The extension text keeps its value
        /// whether the flag is on or off.
        /// </summary>
        public bool GDTIsUsingStaticExtension
        {
            get { return (bool)GetValue(GDTIsUsingStaticExtensionProperty); }
            set { SetValue(GDTIsUsingStaticExtensionProperty, value); }
        }

        #endregion

        #region GDTIsValidatingReceiverGDTID

        public static readonly DependencyProperty GDTIsValidatingReceiverGDTIDProperty =
                DependencyProperty.Register("GDTIsValidatingReceiverGDTID", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        /// <summary>
        /// A validating flag can be true while the matching ID further down is still empty, as
        /// nothing here links the flag to the ID.
        /// </summary>
        public bool GDTIsValidatingReceiverGDTID
        {
            get { return (bool)GetValue(GDTIsValidatingReceiverGDTIDProperty); }
            set { SetValue(GDTIsValidatingReceiverGDTIDProperty, value); }
        }

        #endregion

        #region GDTIsValidatingSenderGDTID

        public static readonly DependencyProperty GDTIsValidatingSenderGDTIDProperty =
                DependencyProperty.Register("GDTIsValidatingSenderGDTID", typeof(bool), typeof(Setup), new UIPropertyMetadata(false));

        public bool GDTIsValidatingSenderGDTID
        {
            get { return (bool)GetValue(GDTIsValidatingSenderGDTIDProperty); }
            set { SetValue(GDTIsValidatingSenderGDTIDProperty, value); }
        }

        #endregion

        #region GDTReceiverGDTID

        /// <summary>
        /// Empty by default. Together with GDTSenderGDTID it has no value until it is configured.
        /// </summary>
        public static readonly DependencyProperty GDTReceiverGDTIDProperty =
                DependencyProperty.Register("GDTReceiverGDTID", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Both IDs are free text with no format or length check, and an empty value reads the same
        /// as one never set.
        /// </summary>
        public string GDTReceiverGDTID
        {
            get { return (string)GetValue(GDTReceiverGDTIDProperty); }
            set { SetValue(GDTReceiverGDTIDProperty, value); }
        }

        #endregion

        #region GDTSenderGDTID

        public static readonly DependencyProperty GDTSenderGDTIDProperty =
                DependencyProperty.Register("GDTSenderGDTID", typeof(string), typeof(Setup), new UIPropertyMetadata(string.Empty));

        public string GDTSenderGDTID
        {
            get { return (string)GetValue(GDTSenderGDTIDProperty); }
            set { SetValue(GDTSenderGDTIDProperty, value); }
        }

        #endregion

        #region GDTStaticExtension

        /// <summary>
        /// Used as the file extension value when GDTIsUsingStaticExtension is set; the default is
        /// "default".
        /// </summary>
        public static readonly DependencyProperty GDTStaticExtensionProperty =
                DependencyProperty.Register("GDTStaticExtension", typeof(string), typeof(Setup), new UIPropertyMetadata(@"default"));

        /// <summary>
        /// The extension is stored as given. Nothing here adds or removes a leading dot, so callers
        /// decide which form they store.
        /// </summary>
        public string GDTStaticExtension
        {
            get { return (string)GetValue(GDTStaticExtensionProperty); }
            set { SetValue(GDTStaticExtensionProperty, value); }
        }

        #endregion

        #region GDTSerializedDefaultFieldsCollection

        /// <summary>
        /// The empty array given as the default is a single instance that all Setup objects share
        /// until they are assigned their own array. Filling it in place would change the default
        /// for every instance, so assign a new array instead.
        /// </summary>
        public static readonly DependencyProperty GDTSerializedDefaultFieldsCollectionProperty =
                DependencyProperty.Register("GDTSerializedDefaultFieldsCollection", typeof(byte[]), typeof(Setup), new UIPropertyMetadata(new byte[0]));

        /// <summary>
        /// The getter returns the stored array itself, so callers that modify it change the stored
        /// setting without any change notification.
        /// </summary>
        public byte[] GDTSerializedDefaultFieldsCollection
        {
            get { return ((byte[])GetValue(GDTSerializedDefaultFieldsCollectionProperty)); }
            // SetValue compares reference types with Equals, which for arrays means the same
            // instance. Writing back the same array after editing it raises no PropertyChanged,
            // while assigning a new array with identical bytes does. Null is accepted and is then
            // returned by the getter.
            set { SetValue(GDTSerializedDefaultFieldsCollectionProperty, value); }
        }

        #endregion

        #endregion

        #region IsStandAlone

        public static readonly DependencyProperty IsStandAloneProperty =
                DependencyProperty.Register("IsStandAlone", typeof(bool), typeof(Setup), new UIPropertyMetadata(true));

        public bool IsStandAlone
        {
            get { return (bool)GetValue(IsStandAloneProperty); }
            set { SetValue(IsStandAloneProperty, value); }
        }

        #endregion

        #region SVEPrematurityAutomatic

        public static readonly DependencyProperty SVEPrematurityAutomaticProperty =
            DependencyProperty.Register("SVEPrematurityAutomatic", typeof(bool), typeof(Setup), new UIPropertyMetadata(true));

        /// <summary>
        /// This flag does not change the two percentage settings below; they keep their values
        /// whether it is on or off.
        /// </summary>
        public bool SVEPrematurityAutomatic
        {
            get { return (bool)GetValue(SVEPrematurityAutomaticProperty); }
            set { SetValue(SVEPrematurityAutomaticProperty, value); }
        }

        #endregion

        #region SVEPrematurityPercentageFrom

        public static readonly DependencyProperty SVEPrematurityPercentageFromProperty =
            DependencyProperty.Register("SVEPrematurityPercentageFrom", typeof(int), typeof(Setup), new UIPropertyMetadata(50));

        /// <summary>
        /// From defaults to 50 and To defaults to 0, so the default To is below From. No check
        /// orders the two or limits them to the range 0 to 100.
        /// </summary>
        public int SVEPrematurityPercentageFrom
        {
            get { return (int)GetValue(SVEPrematurityPercentageFromProperty); }
            set { SetValue(SVEPrematurityPercentageFromProperty, value); }
        }

        #endregion

        #region SVEPrematurityPercentageTo

        public static readonly DependencyProperty SVEPrematurityPercentageToProperty =
            DependencyProperty.Register("SVEPrematurityPercentageTo", typeof(int), typeof(Setup), new UIPropertyMetadata(0));

        public int SVEPrematurityPercentageTo
        {
            get { return (int)GetValue(SVEPrematurityPercentageToProperty); }
            set { SetValue(SVEPrematurityPercentageToProperty, value); }
        }

        #endregion

        #region MinRunLength

        /// <summary>
        /// Lowest prematurity (percent) at which the SVE events found after an analysis with manual
        /// prematurity keep their S beats; the S beats of the events below it become N.
        /// </summary>
        public static readonly DependencyProperty MinRunLengthProperty =
            DependencyProperty.Register("MinRunLength", typeof(int), typeof(Setup), new UIPropertyMetadata(3));

        /// <summary>
        /// The default is 3, and no bounds are applied, so zero or a negative value is stored as
        /// given.
        /// </summary>
        public int MinRunLength
        {
            get { return (int)GetValue(MinRunLengthProperty); }
            set { SetValue(MinRunLengthProperty, value); }
        }

        #endregion

        #region LoadECGScpFilterIndex

        /// <summary>
        /// Filter the open-ECG-file dialog starts with (1-based, as FileDialog.FilterIndex).
        /// </summary>
        public static readonly DependencyProperty LoadECGScpFilterIndexProperty =
            DependencyProperty.Register("LoadECGScpFilterIndex", typeof(int), typeof(Setup), new UIPropertyMetadata(1));

        /// <summary>
        /// A value of 0, or one beyond the number of filters a dialog offers, is stored unchanged.
        /// Nothing in this class checks it against a filter list.
        /// </summary>
        public int LoadECGScpFilterIndex
        {
            get { return (int)GetValue(LoadECGScpFilterIndexProperty); }
            set { SetValue(LoadECGScpFilterIndexProperty, value); }
        }

        #endregion

        #region PropertyChanged Event

        /// <summary>
        /// Handlers are held weakly, so a view that subscribes to a long-lived settings object is
        /// not kept alive by it and does not have to unsubscribe.
        /// </summary>
        private FastSmartWeakEvent<PropertyChangedEventHandler> _PropertyChanged = new FastSmartWeakEvent<PropertyChangedEventHandler>();
        /// <summary>
        /// The add and remove accessors forward to the weak event rather than to a delegate field.
        /// The event is raised only from the OnPropertyChanged override below, once per effective
        /// value change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged.Add(value); }
            remove { _PropertyChanged.Remove(value); }
        }
        #endregion

        #region OnPropertyChanged

        /// <summary>
        /// Every dependency property change is also raised as a plain PropertyChanged event. It
        /// carries the registered name, which matches the CLR property name for each property in
        /// this class. Registering a property under a different name would give listeners the wrong
        /// name.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call runs the changed property's metadata callback, such as
            // OnLogoPathPropertyChanged, before PropertyChanged is raised. If LogoPath is set to a
            // missing file, the callback sets "", which re-enters this method and raises
            // PropertyChanged for the "" value first. The outer call then raises a second LogoPath
            // event, and a listener that reads LogoPath in either handler sees "".
            base.OnPropertyChanged(e);
            // The event is raised on the thread that made the change. For a DependencyObject that
            // is the thread owning the instance, so handlers that need another dispatcher must
            // marshal the work themselves.
            _PropertyChanged.Raise(this, new PropertyChangedEventArgs(e.Property.Name));
        }
        #endregion
    }
}
