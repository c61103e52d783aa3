/*
 * Holds four on/off automation choices; the constructor turns on loading after download and
 * analysis after opening, and turns off reports and printing.
 */
using System.Windows;

namespace VALLEVEX.Controls
{
    public class AutomationStatus
    {
        public bool AutoLoadRecordAfterDownload { get; set; }
        public bool GenerateReport { get; set; }
        public bool AutoPrintReports { get; set; }
        public bool AnalyzeAfterOpen { get; set; }

        public AutomationStatus()
        {
            AutoLoadRecordAfterDownload = true;
            AutoPrintReports = false;
            GenerateReport = false;
            AnalyzeAfterOpen = true;
        }
    }
}
