using System.Windows.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The report's print settings: the quality the report's PDF is exported in (ReportViewer),
    /// and whether the full disclosure is printed in black only (FullDisclosureWpfControl).
    /// </summary>
    public partial class PrintReportGeneratorSetupItem : UserControl, ISetupItem
    {
        public PrintReportGeneratorSetupItem()
        {
            InitializeComponent();
            // The controls start with the current setup.
            Cancel();
        }

        public SetupItemType Type => SetupItemType.PrintGenerator;

        public bool IsRestartRequierd { get; set; }

        public void Cancel()
        {
            pdfQualitySlider.Value = ProgramData.CurrentSetup.PDFQuality;
            printInBlackCheckBox.IsChecked = ProgramData.CurrentSetup.PrintFDInBlack;
        }

        public void Apply()
        {
            ProgramData.CurrentSetup.PDFQuality = (int)pdfQualitySlider.Value;
            ProgramData.CurrentSetup.PrintFDInBlack = printInBlackCheckBox.IsChecked.Value;
        }

        /// <summary>Nothing on this page blocks saving.</summary>
        public void CheckSavePreconditions() { }
    }
}
