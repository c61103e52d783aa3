using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VALLEVEX.Data.PatientManager;
using VALLEVEX.Data.Static;
using VALLEVEX.IO.Serialization;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// The list of analysed studies in the records folder, kept in step with the folder by a
    /// watcher on its study files.
    /// </summary>
    public class RecordsListControl : UserControl
    {
        /// <summary>
        /// File name of the serialized records list in the records folder.
        /// </summary>
        public const string RecordsFileName = "PatientRecords.xml";

        /// <summary>
        /// Watches the records folder; the records manager pauses it while it reads a study.
        /// </summary>
        public static FileSystemWatcher watcher = new FileSystemWatcher();

        public PatientRecordsManager patientRecordsManager;

        private readonly ListView recordsListView = new ListView();
        private readonly ListViewSortHelper sortHelper = new ListViewSortHelper();

        public RecordsListControl()
        {
            GridView view = new GridView();
            view.Columns.Add(CreateColumn("ID", "ID"));
            view.Columns.Add(CreateColumn("Last name", "LastName"));
            view.Columns.Add(CreateColumn("First name", "FirstName"));
            view.Columns.Add(CreateColumn("Date", "RecordDate"));
            view.Columns.Add(CreateColumn("Duration", "Duration"));
            view.Columns.Add(CreateColumn("Order", "OrderNumber"));
            view.Columns.Add(CreateColumn("Status", "Status"));
            recordsListView.View = view;
            recordsListView.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler((sender, e) => sortHelper.Sort(recordsListView, e.OriginalSource)));
            Content = recordsListView;

            ECGRecord = new SourceRecord();
        }

        /// <summary>
        /// The source recordings the studies are made from.
        /// </summary>
        public SourceRecord ECGRecord { get; private set; }

        private static GridViewColumn CreateColumn(string header, string path)
        {
            return new GridViewColumn { Header = header, DisplayMemberBinding = new Binding(path) };
        }

        /// <summary>
        /// Opens the records list of the records folder (built anew from the folder when there
        /// is none) and starts watching the folder.
        /// </summary>
        public void InitializeList()
        {
            string recordsPath = ProgramData.CurrentSetup.RecordsPath;
            Directory.CreateDirectory(recordsPath);

            // The path is set before the manager is built: reading the folder, the manager turns
            // the watcher back on, which fails while the watcher has no folder.
            watcher.EnableRaisingEvents = false;
            watcher.Path = recordsPath;
            watcher.Filter = LocalizationDictionaryFilter();
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;

            patientRecordsManager = new PatientRecordsManager(recordsPath, RecordsFileName);

            watcher.Created -= OnRecordsFolderChanged;
            watcher.Deleted -= OnRecordsFolderChanged;
            watcher.Renamed -= OnRecordsFolderChanged;
            watcher.Created += OnRecordsFolderChanged;
            watcher.Deleted += OnRecordsFolderChanged;
            watcher.Renamed += OnRecordsFolderChanged;
            watcher.EnableRaisingEvents = true;

            UpdateCollection();
        }

        private static string LocalizationDictionaryFilter()
        {
            return Localization.LocalizationDictionary.Instance.PatientsRecordSearchFilter;
        }

        /// <summary>
        /// Rebuilds the records list from the study files in the folder.
        /// </summary>
        public void ReloadList()
        {
            patientRecordsManager.CreateNew(true);
            UpdateCollection();
        }

        /// <summary>
        /// Brings the records list in step with the folder.
        /// </summary>
        public void RefreshList()
        {
            patientRecordsManager.Update();
            UpdateCollection();
        }

        /// <summary>
        /// Shows the records as the manager holds them now.
        /// </summary>
        public void UpdateCollection()
        {
            recordsListView.ItemsSource = patientRecordsManager == null
                ? null
                : patientRecordsManager.RecordsDictionary.Values.OrderByDescending(r => r.RecordDate).ToList();
        }

        private void OnRecordsFolderChanged(object sender, FileSystemEventArgs e)
        {
            Dispatcher.BeginInvoke((System.Action)RefreshList);
        }

        /// <summary>
        /// Identifies a source recording by the MD5 of its file.
        /// </summary>
        public class SourceRecord
        {
            public string RetrieveMd5(string fileName)
            {
                return SerializationHelper.GetMd5String(fileName);
            }
        }
    }
}
