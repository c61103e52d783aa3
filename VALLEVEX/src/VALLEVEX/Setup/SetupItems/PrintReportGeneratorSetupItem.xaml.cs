using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The report's PDF quality, black-only full disclosure, and the summary templates: their folder,
    /// and the templates opened, edited, saved, deleted or restored through ReportFileManger.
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

        public void CheckSavePreconditions() { }

        void OpenTemplate_Click(object sender, RoutedEventArgs e)
        {
            this.summaryTemplateEditor.TemplateViewer.FileManager.ShowOpenTemplateDialog();
        }

        void SaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            this.summaryTemplateEditor.TemplateViewer.FileManager.ShowSaveTemplateDialog();
        }

        /// <summary>Deletes a chosen template; the editor lets go of it, so Apply won't write it again.</summary>
        void DeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            this.summaryTemplateEditor.TemplateViewer.FileManager.PromptAndSaveTemplate();
            this.summaryTemplateEditor.UpdateFullDisclosure();
        }

        void RestoreDefaultTemplate_Click(object sender, RoutedEventArgs e)
        {
            new DefaultReportTemplateManager().OverrideDefaultSummaryTemplateDialog();
        }
    }
}
