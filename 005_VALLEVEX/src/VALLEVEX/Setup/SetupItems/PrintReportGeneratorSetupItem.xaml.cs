using System.IO;
using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The report's PDF quality (ReportViewer), black-only full disclosure (FullDisclosureWpfControl),
    /// and the summary templates: their folder, and the templates opened, edited, saved, deleted or
    /// restored through ReportFileManger; a saved one is what the Report tab's summary opens.
    /// </summary>
    public partial class PrintReportGeneratorSetupItem : UserControl, ISetupItem
    {
        private FolderPathSelectorVM templatesDirectoryVM;

        private bool isRestartRequierd;

        public PrintReportGeneratorSetupItem()
        {
            InitializeComponent();
            this.templatesDirectoryVM = new FolderPathSelectorVM(ProgramData.CurrentSetup.ReportSummaryTemplatesDirectoryPath);
            this.templatesDirectoryView.VM = this.templatesDirectoryVM;
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(OnVisibleChanged);
            // The controls start with the current setup.
            Cancel();
        }

        public SetupItemType Type
        {
            get { return SetupItemType.PrintGenerator; }
        }

        public bool IsRestartRequierd
        {
            get { return this.isRestartRequierd; }
            set { this.isRestartRequierd = value; }
        }

        public void Cancel()
        {
            this.pdfQualitySlider.Value = ProgramData.CurrentSetup.PDFQuality;
            this.printInBlackCheckBox.IsChecked = ProgramData.CurrentSetup.PrintFDInBlack;
            this.templatesDirectoryVM.Cancel();
        }

        public void Apply()
        {
            ProgramData.CurrentSetup.PDFQuality = (int)this.pdfQualitySlider.Value;
            ProgramData.CurrentSetup.PrintFDInBlack = this.printInBlackCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.ReportSummaryTemplatesDirectoryPath = this.templatesDirectoryVM.DirtecoryPath;
        }

        /// <summary>Nothing on this page blocks saving.</summary>
        public void CheckSavePreconditions() { }

        /// <summary>
        /// Only a shown page's editor lets go of a deleted template (so Apply does not create it
        /// again); a closed window's page no longer listens.
        /// </summary>
        void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ReportFileManger.TemplatesAmountReduced -= OnTemplatesAmountReduced;
            if ((bool)e.NewValue)
            {
                ReportFileManger.TemplatesAmountReduced += OnTemplatesAmountReduced;
            }
        }

        void OnTemplatesAmountReduced(FileInfo f)
        {
            this.summaryTemplateEditor.UpdateFullDisclosure();
        }

        void OpenTemplate_Click(object sender, RoutedEventArgs e)
        {
            this.summaryTemplateEditor.TemplateViewer.FileManager.ShowOpenTemplateDialog();
        }

        void SaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            this.summaryTemplateEditor.TemplateViewer.FileManager.ShowSaveTemplateDialog();
        }

        /// <summary>PromptAndSaveTemplate asks for a template file and deletes it.</summary>
        void DeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            this.summaryTemplateEditor.TemplateViewer.FileManager.PromptAndSaveTemplate();
        }

        void RestoreDefaultTemplate_Click(object sender, RoutedEventArgs e)
        {
            new DefaultReportTemplateManager().OverrideDefaultSummaryTemplateDialog();
        }
    }
}
