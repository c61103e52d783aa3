using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The GDT exchange with the practice software (GDTHelper.Initialize hands it on): folder, file
    /// name tokens, extension, checked ids, code page, automatic import and export.
    /// </summary>
    public partial class GDTSetupItem : UserControl, ISetupItem
    {
        private readonly FolderPathSelectorVM gdtDirectoryVM;

        private bool isRestartRequierd;

        public GDTSetupItem()
        {
            InitializeComponent();
            // A GDT file is read and written in a single-byte code page.
            this.codePageComboBox.ItemsSource = QUADEBEX.Settings.SupportedEncodings;
            this.gdtDirectoryView.VM = this.gdtDirectoryVM = new FolderPathSelectorVM(ProgramData.CurrentSetup.GDTDirectory);
            Cancel();
        }

        public SetupItemType Type
        {
            get { return SetupItemType.GDT; }
        }

        public bool IsRestartRequierd
        {
            get { return this.isRestartRequierd; }
            set { this.isRestartRequierd = value; }
        }

        public void Cancel()
        {
            var setup = ProgramData.CurrentSetup;
            this.autoImportCheckBox.IsChecked = setup.GDTIsAutoImport;
            this.importPeriodUpDown.Value = setup.GDTImportScanPerioudInSeconds;
            this.autoExportCheckBox.IsChecked = setup.GDTIsAutoExport;
            this.gdtDirectoryVM.Cancel();
            this.deviceTokenTextBox.Text = setup.GDTDeviceToken;
            this.edpTokenTextBox.Text = setup.GDTEDPToken;
            this.staticExtensionCheckBox.IsChecked = setup.GDTIsUsingStaticExtension;
            this.staticExtensionTextBox.Text = setup.GDTStaticExtension;
            this.validateSenderCheckBox.IsChecked = setup.GDTIsValidatingSenderGDTID;
            this.senderIdTextBox.Text = setup.GDTSenderGDTID;
            this.validateReceiverCheckBox.IsChecked = setup.GDTIsValidatingReceiverGDTID;
            this.receiverIdTextBox.Text = setup.GDTReceiverGDTID;
            this.codePageComboBox.SelectedValue = setup.GDTCodePage;
        }

        public void Apply()
        {
            var setup = ProgramData.CurrentSetup;
            setup.GDTIsAutoImport = this.autoImportCheckBox.IsChecked.Value;
            setup.GDTImportScanPerioudInSeconds = (int)this.importPeriodUpDown.Value;
            setup.GDTIsAutoExport = this.autoExportCheckBox.IsChecked.Value;
            setup.GDTDirectory = this.gdtDirectoryVM.DirtecoryPath;
            setup.GDTDeviceToken = this.deviceTokenTextBox.Text;
            setup.GDTEDPToken = this.edpTokenTextBox.Text;
            setup.GDTIsUsingStaticExtension = this.staticExtensionCheckBox.IsChecked.Value;
            setup.GDTStaticExtension = this.staticExtensionTextBox.Text;
            setup.GDTIsValidatingSenderGDTID = this.validateSenderCheckBox.IsChecked.Value;
            setup.GDTSenderGDTID = this.senderIdTextBox.Text;
            setup.GDTIsValidatingReceiverGDTID = this.validateReceiverCheckBox.IsChecked.Value;
            setup.GDTReceiverGDTID = this.receiverIdTextBox.Text;
            setup.GDTCodePage = (int)this.codePageComboBox.SelectedValue;
        }

        public void CheckSavePreconditions() { }
    }
}
