/*
 * Lets the user pick an export folder and hands it to a FolderPathSelectorVM that serves as the
 * control's DataContext. The constructor creates a view model with an empty string argument, and
 * the VM property can swap in another one later. Clicking the button opens a folder browser that
 * starts at the view model's default path when that directory exists. A chosen folder is stored
 * only when FileHelper reports write access. Otherwise, or on NotSupportedException, a localized
 * error box is shown.
 */
using VALLEVEX.Data.Tools;
using VALLEVEX.IO;
using VALLEVEX.Resources;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for FolderPathSelectorView.xaml
    /// </summary>
    public partial class FolderPathSelectorView : System.Windows.Controls.UserControl
    {
        private FolderPathSelectorVM _FolderPathSelectorVM;

        public FolderPathSelectorView()
        {
            InitializeComponent();
            _FolderPathSelectorVM = new FolderPathSelectorVM("");
            this.DataContext = _FolderPathSelectorVM;
        }

        public FolderPathSelectorVM VM
        {
            get
            {
                return _FolderPathSelectorVM;
            }

            // Resetting DataContext keeps the bindings on the new view model. SetPath also reads
            // and writes whichever instance is current.
            set
            {
                _FolderPathSelectorVM = value;
                this.DataContext = _FolderPathSelectorVM;
            }
        }

        private void btnSelectDirPath_Click(object sender, RoutedEventArgs e)
        {
            SetPath();
        }

        private void SetPath()
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // A missing default directory leaves the dialog at its own start folder.
            if (Directory.Exists(_FolderPathSelectorVM.DefaultDirectoryPath))
            {
                dialog.SelectedPath = _FolderPathSelectorVM.DefaultDirectoryPath;
            }
            // Cancelling leaves the view model unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    if (FileHelper.HasWriteAccessToFolder(dialog.SelectedPath))
                    {
                        _FolderPathSelectorVM.DirtecoryPath = dialog.SelectedPath;
                    }
                    else
                    {
                        string _txtOperationFailed = LocalizationHelper.GetLocalizedValue(ControlsResources.TextResources.SectionControls, ControlsResources.TextResources.TextNoTrustOnDirectory);
                        string _txtMessageTitle = LocalizationHelper.GetLocalizedValue(ControlsResources.MessageDialogs.SectionDialogs, ControlsResources.MessageDialogs.DialogExceptionTitle);
                        // The text joins the localized no-access message and the dialog title. The
                        // caption is the literal 'Error'.
                        DispatherMessageBox.Show(String.Concat(_txtOperationFailed, " ", _txtMessageTitle, "."), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (NotSupportedException)
                {
                    string _txtOperationFailed = LocalizationHelper.GetLocalizedValue(ControlsResources.TextResources.SectionControls, ControlsResources.TextResources.TextNoTrustOnDirectory);
                    string _txtMessageTitle = LocalizationHelper.GetLocalizedValue(ControlsResources.MessageDialogs.SectionDialogs, ControlsResources.MessageDialogs.DialogExceptionTitle);
                    DispatherMessageBox.Show(String.Concat(_txtOperationFailed, " ", _txtMessageTitle, "."), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
