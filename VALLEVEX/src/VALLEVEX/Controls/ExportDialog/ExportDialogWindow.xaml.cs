/*
 * A dialog for exporting the loaded file data to a chosen folder as CSV, as raw .dat, or as both.
 * The constructor restores the format choices from the current setup. The two check-box handlers
 * keep IsAnyCheckBoxChecked equal to "at least one format is selected". Browse changes
 * TargetFolder only to a folder that can be written to. OK writes the folder and formats back to
 * the setup, saves the settings, runs each selected export under the wait shader and then closes
 * the dialog.
 */
namespace VALLEVEX.Controls.ExportDialog
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.IO;
    using VALLEVEX.Data.Static;
    using VALLEVEX.Data.Tools;
    using VALLEVEX.Data.Report;
    using VALLEVEX.IO;
    using VALLEVEX.IO.NR_Recorder.Record;
    using VALLEVEX.Data;
    using VALLEVEX.IO.Serialization.DefaultSettings;


    public partial class ExportDialogWindow : ShaderWindow
    {
        /// <summary>
        /// The default value is read from the current setup once, when this class is first
        /// initialised. Windows created later start from that same value unless TargetFolder is
        /// set.
        /// </summary>
        public static readonly DependencyProperty TargetFolderProperty = DependencyProperty
           .Register("TargetFolder", typeof(string), typeof(ExportDialogWindow), new PropertyMetadata(ProgramData
           .CurrentSetup.ExportDataPath));

        /// <summary>
        /// Holds whether either format box is checked. The constructor and both check handlers
        /// recompute it.
        /// </summary>
        public static readonly DependencyProperty IsAnyCheckBoxCheckedProperty = DependencyProperty
       .Register("IsAnyCheckBoxChecked", typeof(bool), typeof(ExportDialogWindow), new PropertyMetadata(false));

        /// <summary>
        /// The formats chosen at the last export are checked again.
        /// </summary>
        public ExportDialogWindow()
        {
            InitializeComponent();
            csvCheckBox.IsChecked = ProgramData.CurrentSetup.LastStateExportCSVFile;
            dataCheckBox.IsChecked = ProgramData.CurrentSetup.LastStateExportDATFile;
            // IsChecked.Value throws if a box is in the null (indeterminate) state, so both boxes
            // must stay two-state.
            IsAnyCheckBoxChecked = csvCheckBox.IsChecked.Value || dataCheckBox.IsChecked.Value;
        }

        public string TargetFolder 
        {
            get => (string)GetValue(TargetFolderProperty);
            set => SetValue(TargetFolderProperty, value);
            
        }

        public bool IsAnyCheckBoxChecked
        {
            get => (bool)GetValue(IsAnyCheckBoxCheckedProperty);
            set => SetValue(IsAnyCheckBoxCheckedProperty, value);

        }


        
        /// <summary>
        /// Returns true only when file data is loaded and the file's extension differs from the
        /// recorder's extension. The comparison ignores case, so ".ABC" and ".abc" count as equal.
        /// </summary>
        private bool IsValidData()
        {
            bool value = false;
            if (FileData.IsInitialized)
            {
                FileInfo fileInfo = new FileInfo(FileData.FileName);
                value = !fileInfo.Extension.Equals(NR_RecorderDataReader.FileExtention, StringComparison.InvariantCultureIgnoreCase);

            }
            return value;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Write access is checked before anything is saved. If the folder cannot be written
            // to, only the error message is shown and the dialog stays open.
            if (FileHelper.HasWriteAccessToFolder(TargetFolder))
            {
                try
                {
                    MainWindow.PleaseWaitShader.RunSynchronously(() =>
                    {
                        string fileName = Path.GetFileName(FileData.FileName);

                        Setup setup = ProgramData.CurrentSetup;

                        // The setup is updated and saved before the exports run, so the chosen
                        // folder and formats are kept even if an export throws.
                        setup.ExportDataPath = TargetFolder;
                        setup.LastStateExportCSVFile = csvCheckBox.IsChecked.Value;
                        setup.LastStateExportDATFile = dataCheckBox.IsChecked.Value;
                        VALLEVEX.IO.Serialization.DefaultSettings.IOSettingsSerializer.Save(false);

                        if ((csvCheckBox.IsChecked.Value))
                        {
                            // The output names come from the loaded file's name. For example,
                            // "run1.rec" becomes "run1.csv" in TargetFolder, and the raw export
                            // becomes "run1.dat".
                            ExportData.ExportToCSV(Path.Combine(TargetFolder, Path.ChangeExtension(fileName, ".csv")));
                        }
                        if ((dataCheckBox.IsChecked.Value))
                        {
                            ExportData.ExportRawData(Path.Combine(TargetFolder, Path.ChangeExtension(fileName, ".dat")));

                        }

                    }, false);
                }
                finally
                {
                    // Because this runs in finally, the dialog closes with a true result even if
                    // an export throws; the exception still propagates.
                    DialogResult = true;

                }

            }
            else
            {
                string localizedValue = LocalizationHelper.GetLocalizedValue("SavePath", "WPF_Messages_Error");
                string localizedValue2 = LocalizationHelper.GetLocalizedValue("NoAccessToPath", "WPF_Messages_Error");
                DispatherMessageBox.Show(localizedValue + " does not exist" + localizedValue2 + " ", "WelsaTia ©", MessageBoxButton.OK, MessageBoxImage.Error);


            }

            
            
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The browser opens at the current target folder. Cancelling leaves TargetFolder
            // unchanged.
            FolderBrowserDialog folderBrowserDialog2 = new FolderBrowserDialog();
            folderBrowserDialog2.SelectedPath = TargetFolder;
            if (folderBrowserDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // A chosen folder that cannot be written to is rejected with the error
                    // message, and the previous folder is kept.
                    if (FileHelper.HasWriteAccessToFolder(folderBrowserDialog2.SelectedPath))
                    {
                        TargetFolder = folderBrowserDialog2.SelectedPath;
                    }
                    else
                    {
                        string localizedValue = LocalizationHelper.GetLocalizedValue("SavePath", "WPF_Messages_Error");
                        string localizedValue2 = LocalizationHelper.GetLocalizedValue("NoAccessToPath", "WPF_Messages_Error");
                        DispatherMessageBox.Show(localizedValue + " does not exist" + localizedValue2 + " ", "WelsaTia ©", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (NotSupportedException)
                {
                    string localizedValue3 = LocalizationHelper.GetLocalizedValue("SavePath", "WPF_Messages_Error");
                    string localizedValue4 = LocalizationHelper.GetLocalizedValue("NoAccessToPath", "WPF_Messages_Error");
                    DispatherMessageBox.Show(localizedValue3 + " does not exist" + localizedValue4 + " ", "WelsaTia ©", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch
                {
                }
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // The guard skips check events raised while the window is still being initialised. At
            // that point the constructor sets the flag itself once both boxes exist.
            if (IsInitialized)
            {
                this.IsAnyCheckBoxChecked = csvCheckBox.IsChecked.Value || dataCheckBox.IsChecked.Value;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Same recomputation as the Unchecked handler, so checking either box sets the flag to
            // true.
            if (IsInitialized)
            {
                this.IsAnyCheckBoxChecked = csvCheckBox.IsChecked.Value || dataCheckBox.IsChecked.Value;
            }
        }
    }



}
