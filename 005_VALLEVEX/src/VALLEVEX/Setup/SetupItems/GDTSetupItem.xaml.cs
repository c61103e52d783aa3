using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The exchange of GDT files with the practice software: the folder, the tokens the file names
    /// are made of, the static extension, the sender and receiver ids checked on import, the code
    /// page and the automatic import and export. GDTHelper.Initialize hands them to QUADEBEX when
    /// the setup closes.
    /// </summary>
    public partial class GDTSetupItem : UserControl, ISetupItem
    {
        private readonly FolderPathSelectorVM gdtDirectoryVM;

        public GDTSetupItem()
        {
            InitializeComponent();
            // A GDT file is read and written in a single-byte code page.
            codePageComboBox.ItemsSource = QUADEBEX.Settings.SupportedEncodings;
            gdtDirectoryView.VM = gdtDirectoryVM = new FolderPathSelectorVM(ProgramData.CurrentSetup.GDTDirectory);
            // The controls start with the current setup.
            Cancel();
        }

        public SetupItemType Type => SetupItemType.GDT;

        public bool IsRestartRequierd { get; set; }

        public void Cancel()
        {
            var setup = ProgramData.CurrentSetup;
            autoImportCheckBox.IsChecked = setup.GDTIsAutoImport;
            importPeriodUpDown.Value = setup.GDTImportScanPerioudInSeconds;
            autoExportCheckBox.IsChecked = setup.GDTIsAutoExport;
            gdtDirectoryVM.Cancel();
            deviceTokenTextBox.Text = setup.GDTDeviceToken;
            edpTokenTextBox.Text = setup.GDTEDPToken;
            staticExtensionCheckBox.IsChecked = setup.GDTIsUsingStaticExtension;
            staticExtensionTextBox.Text = setup.GDTStaticExtension;
            validateSenderCheckBox.IsChecked = setup.GDTIsValidatingSenderGDTID;
            senderIdTextBox.Text = setup.GDTSenderGDTID;
            validateReceiverCheckBox.IsChecked = setup.GDTIsValidatingReceiverGDTID;
            receiverIdTextBox.Text = setup.GDTReceiverGDTID;
            codePageComboBox.SelectedValue = setup.GDTCodePage;
        }

        public void Apply()
        {
            var setup = ProgramData.CurrentSetup;
            setup.GDTIsAutoImport = autoImportCheckBox.IsChecked.Value;
            setup.GDTImportScanPerioudInSeconds = (int)importPeriodUpDown.Value;
            setup.GDTIsAutoExport = autoExportCheckBox.IsChecked.Value;
            setup.GDTDirectory = gdtDirectoryVM.DirtecoryPath;
            setup.GDTDeviceToken = deviceTokenTextBox.Text;
            setup.GDTEDPToken = edpTokenTextBox.Text;
            setup.GDTIsUsingStaticExtension = staticExtensionCheckBox.IsChecked.Value;
            setup.GDTStaticExtension = staticExtensionTextBox.Text;
            setup.GDTIsValidatingSenderGDTID = validateSenderCheckBox.IsChecked.Value;
            setup.GDTSenderGDTID = senderIdTextBox.Text;
            setup.GDTIsValidatingReceiverGDTID = validateReceiverCheckBox.IsChecked.Value;
            setup.GDTReceiverGDTID = receiverIdTextBox.Text;
            setup.GDTCodePage = (int)codePageComboBox.SelectedValue;
        }

        /// <summary>Nothing on this page blocks saving; GDTHelper.Initialize checks the settings.</summary>
        public void CheckSavePreconditions() { }
    }
}
