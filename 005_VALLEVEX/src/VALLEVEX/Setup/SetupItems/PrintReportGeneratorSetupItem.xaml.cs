using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The report's print settings: the quality the report's PDF is exported in (ReportViewer),
    /// and whether the full disclosure is printed in black only (FullDisclosureWpfControl); the
    /// summary templates: their folder, and the templates themselves, opened, edited (with the
    /// field-insert menu), saved, deleted or the default one restored, through ReportFileManger.
    /// A saved template is then the one the Report tab's summary opens.
    /// </summary>
    public partial class PrintReportGeneratorSetupItem : UserControl, ISetupItem
    {
        private FolderPathSelectorVM templatesDirectoryVM;

        public PrintReportGeneratorSetupItem()
        {
            InitializeComponent();
            templatesDirectoryVM = new FolderPathSelectorVM(ProgramData.CurrentSetup.ReportSummaryTemplatesDirectoryPath);
            templatesDirectoryView.VM = templatesDirectoryVM;
            // A deleted template is no longer the editor's, so an Apply does not create it again.
            ReportFileManger.TemplatesAmountReduced += f => summaryTemplateEditor.UpdateFullDisclosure();
            // The controls start with the current setup.
            Cancel();
        }

        public SetupItemType Type => SetupItemType.PrintGenerator;

        public bool IsRestartRequierd { get; set; }

        public void Cancel()
        {
            pdfQualitySlider.Value = ProgramData.CurrentSetup.PDFQuality;
            printInBlackCheckBox.IsChecked = ProgramData.CurrentSetup.PrintFDInBlack;
            templatesDirectoryVM.Cancel();
        }

        public void Apply()
        {
            ProgramData.CurrentSetup.PDFQuality = (int)pdfQualitySlider.Value;
            ProgramData.CurrentSetup.PrintFDInBlack = printInBlackCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.ReportSummaryTemplatesDirectoryPath = templatesDirectoryVM.DirtecoryPath;
        }

        /// <summary>Nothing on this page blocks saving.</summary>
        public void CheckSavePreconditions() { }

        void OpenTemplate_Click(object sender, RoutedEventArgs e)
        {
            summaryTemplateEditor.TemplateViewer.FileManager.ShowOpenTemplateDialog();
        }

        void SaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            summaryTemplateEditor.TemplateViewer.FileManager.ShowSaveTemplateDialog();
        }

        /// <summary>PromptAndSaveTemplate asks for a template file and deletes it.</summary>
        void DeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            summaryTemplateEditor.TemplateViewer.FileManager.PromptAndSaveTemplate();
        }

        void RestoreDefaultTemplate_Click(object sender, RoutedEventArgs e)
        {
            new DefaultReportTemplateManager().OverrideDefaultSummaryTemplateDialog();
        }
    }
}
