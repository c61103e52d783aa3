using System.Windows.Controls;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// The automation choices of a download: open the record afterwards, analyse it on opening,
    /// generate the report and print it.
    /// </summary>
    public class AutomationUC : UserControl
    {
        public CheckBox chkAutoLoadRecordAfterDownload;
        public CheckBox chkAnalyzeAfterOpen;
        public CheckBox chkGenerateReport;
        public CheckBox chkAutoPrintReports;

        public AutomationUC()
        {
            chkAutoLoadRecordAfterDownload = new CheckBox { Content = "Load record after download" };
            chkAnalyzeAfterOpen = new CheckBox { Content = "Analyze after open" };
            chkGenerateReport = new CheckBox { Content = "Generate report" };
            chkAutoPrintReports = new CheckBox { Content = "Print reports" };

            StackPanel panel = new StackPanel();
            panel.Children.Add(chkAutoLoadRecordAfterDownload);
            panel.Children.Add(chkAnalyzeAfterOpen);
            panel.Children.Add(chkGenerateReport);
            panel.Children.Add(chkAutoPrintReports);
            Content = panel;
        }

        /// <summary>
        /// Sets the boxes to the stored automation choices; no store keeps them, so these are the
        /// defaults of AutomationStatus.
        /// </summary>
        public void LoadValuesFromDB()
        {
            AutomationStatus status = new AutomationStatus();
            chkAutoLoadRecordAfterDownload.IsChecked = status.AutoLoadRecordAfterDownload;
            chkAnalyzeAfterOpen.IsChecked = status.AnalyzeAfterOpen;
            chkGenerateReport.IsChecked = status.GenerateReport;
            chkAutoPrintReports.IsChecked = status.AutoPrintReports;
        }

        /// <summary>
        /// Copies the choices into automationStatus. A download started without one (the
        /// Download button, a GDT order, a dropped file) has nothing to fill.
        /// </summary>
        public void FillAutomationStatus(AutomationStatus automationStatus)
        {
            if (automationStatus == null)
            {
                return;
            }
            automationStatus.AutoLoadRecordAfterDownload = chkAutoLoadRecordAfterDownload.IsChecked == true;
            automationStatus.AnalyzeAfterOpen = chkAnalyzeAfterOpen.IsChecked == true;
            automationStatus.GenerateReport = chkGenerateReport.IsChecked == true;
            automationStatus.AutoPrintReports = chkAutoPrintReports.IsChecked == true;
        }
    }
}
