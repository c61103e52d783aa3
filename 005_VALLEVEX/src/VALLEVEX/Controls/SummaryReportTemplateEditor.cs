using System.IO;
using System.Windows.Controls;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// The summary part of the report: a SummaryReportTemplateViewer holding a summary template
    /// whose codes are replaced by the current patient, study and analysis values.
    /// </summary>
    public class SummaryReportTemplateEditor : UserControl
    {
        public SummaryReportTemplateEditor()
        {
            TemplateViewer = new SummaryReportTemplateViewer();
            Content = TemplateViewer;
        }

        public SummaryReportTemplateViewer TemplateViewer { get; private set; }

        /// <summary>Shows the given template file (a template that was just saved).</summary>
        public void LoadTemplate(FileInfo templateFile)
        {
            TemplateViewer.OpenExistingReportTemplate(templateFile.FullName);
        }

        /// <summary>
        /// Template files were removed: a shown template whose file is gone is no longer saved
        /// back to that file.
        /// </summary>
        public void UpdateFullDisclosure()
        {
            string fileName = TemplateViewer.FileManager.OpenedSummaryTemplateFileName;
            if (fileName != null && !File.Exists(fileName))
                TemplateViewer.FileManager.ClearSummaryTemplateFileName();
        }

        /// <summary>
        /// Loads the template again (the open one, else the default one) and fills in its codes
        /// with the current values.
        /// </summary>
        public void ReloadTemplate()
        {
            string fileName = TemplateViewer.FileManager.OpenedSummaryTemplateFileName;
            if (fileName == null)
            {
                DefaultReportTemplateManager defaultTemplate = new DefaultReportTemplateManager();
                if (defaultTemplate.IsDefaultSummaryTemplateExist())
                    fileName = defaultTemplate.GetDefaultTemplateFullPath();
            }

            if (fileName != null)
                TemplateViewer.OpenExistingReportTemplate(fileName);

            TemplateViewer.ConvertCodesToValues();
        }
    }
}
