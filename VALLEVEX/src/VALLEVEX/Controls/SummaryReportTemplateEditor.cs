using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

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
            TemplateViewer.TemplateRTB.ContextMenu = CreateFieldsMenu();
            Content = TemplateViewer;
        }

        public SummaryReportTemplateViewer TemplateViewer { get; private set; }

        /// <summary>Shows a template file that was just saved, its codes filled in.</summary>
        public void LoadTemplate(FileInfo templateFile)
        {
            TemplateViewer.OpenExistingReportTemplate(templateFile.FullName);
            TemplateViewer.ConvertCodesToValues();
        }

        /// <summary>A shown template whose file was deleted is no longer saved back to it.</summary>
        public void UpdateFullDisclosure()
        {
            string fileName = TemplateViewer.FileManager.OpenedSummaryTemplateFileName;
            if (fileName != null && !File.Exists(fileName))
                TemplateViewer.FileManager.ClearSummaryTemplateFileName();
        }

        /// <summary>Loads the open template again, else the default one, and fills in its codes.</summary>
        public void ReloadTemplate()
        {
            string fileName = TemplateViewer.FileManager.OpenedSummaryTemplateFileName;
            if (fileName == null)
            {
                // A missing default template is first copied from the one the program holds.
                DefaultReportTemplateManager defaultTemplate = new DefaultReportTemplateManager();
                if (!defaultTemplate.IsDefaultSummaryTemplateExist())
                    defaultTemplate.OverrideDefaultSummaryTemplate();
                if (defaultTemplate.IsDefaultSummaryTemplateExist())
                    fileName = defaultTemplate.GetDefaultTemplateFullPath();
            }

            if (fileName != null)
                TemplateViewer.OpenExistingReportTemplate(fileName);

            TemplateViewer.ConvertCodesToValues();
        }

        /// <summary>
        /// The box's Cut, Copy and Paste, then a submenu per group of fields, whose own copies put
        /// their code between ConvertCodesToValues' markers.
        /// </summary>
        ContextMenu CreateFieldsMenu()
        {
            ContextMenu menu = new ContextMenu();
            foreach (var command in new[] { ApplicationCommands.Cut, ApplicationCommands.Copy, ApplicationCommands.Paste })
                menu.Items.Add(new MenuItem { Command = command });
            menu.Items.Add(new Separator());
            Style fieldStyle = new Style(typeof(MenuItem));
            fieldStyle.Setters.Add(new Setter(MenuItem.HeaderProperty, new Binding("Code")));
            fieldStyle.Setters.Add(new Setter(MenuItem.CommandProperty, new Binding("Command")));
            foreach (var group in TemplatedReportItemsIncoding.Instance.ReportItemsList)
                menu.Items.Add(new MenuItem { Header = group.Key, ItemContainerStyle = fieldStyle, ItemsSource = group.Value.Select(field => new TemplatedReportItemViewModel(field.Code, field.ImagePath) { HandlerParameterized = InsertField }).ToList() });
            return menu;
        }

        void InsertField(TemplatedReportItemViewModel field)
        {
            TemplateViewer.TemplateRTB.Selection.Text = TemplateViewer.Convertor.WrapWithMarkers(field.Code);
        }
    }
}
