using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VALLEVEX.Controls.AnnotationSelector;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Viewers.TemplatesViewer.Controls
{
    /// <summary>
    /// The template editor: the beats of one template side by side. Selected beats can be deleted
    /// or given another annotation. Leaving edit mode hands the changes to the viewer
    /// (TemplatesViewer.RunRecalculation) and returns it to the tiles.
    /// </summary>
    public class TemplatesEditorControl : UserControl
    {
        private readonly TemplatesViewer viewer;
        private readonly ListBox beatsList = new ListBox();
        private readonly AnnotationSelector annotationSelector = new AnnotationSelector();
        private readonly SimpleBeatCollection removedBeats = new SimpleBeatCollection();
        // One template per new annotation, holding the beats moved to it.
        private readonly Dictionary<Annotation, Template> changedTemplates = new Dictionary<Annotation, Template>();
        private Template currentTemplate;

        public TemplatesEditorControl(TemplatesViewer viewer)
        {
            this.viewer = viewer;

            var toolbar = new DockPanel { LastChildFill = false };
            DockPanel.SetDock(toolbar, Dock.Top);
            DockPanel.SetDock(annotationSelector, Dock.Left);
            toolbar.Children.Add(annotationSelector);
            var deleteButton = new Button { Content = "Delete", Margin = new Thickness(2) };
            deleteButton.Click += (s, e) => DeleteSelectedBeats();
            DockPanel.SetDock(deleteButton, Dock.Left);
            toolbar.Children.Add(deleteButton);
            var closeButton = new Button { Content = "Close", Margin = new Thickness(2) };
            closeButton.Click += (s, e) => SetEditMode(false);
            DockPanel.SetDock(closeButton, Dock.Right);
            toolbar.Children.Add(closeButton);

            beatsList.SelectionMode = SelectionMode.Extended;
            ScrollViewer.SetHorizontalScrollBarVisibility(beatsList, ScrollBarVisibility.Disabled);
            beatsList.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            beatsList.PreviewKeyDown += OnBeatsListPreviewKeyDown;

            var panel = new DockPanel();
            panel.Children.Add(toolbar);
            panel.Children.Add(beatsList);
            Content = panel;

            annotationSelector.ButtonClicked += OnAnnotationSelected;
        }

        /// <summary>
        /// The template being edited. Setting it shows its beats.
        /// </summary>
        public Template CurrentTemplate
        {
            get { return currentTemplate; }
            set
            {
                currentTemplate = value;
                beatsList.Items.Clear();
                removedBeats.Clear();
                changedTemplates.Clear();
                if (currentTemplate == null)
                    return;
                foreach (Beat beat in currentTemplate.BEATsList)
                    beatsList.Items.Add(new SingleVisualTemplate(beat, viewer.Scale, viewer.Gain));
            }
        }

        /// <summary>
        /// True shows the editor in the viewer. False applies the changes made here and returns
        /// the viewer to the tiles.
        /// </summary>
        public void SetEditMode(bool isEditMode)
        {
            if (isEditMode)
            {
                viewer.ViewMode = ViewModes.Editor;
                return;
            }
            if (currentTemplate != null && (removedBeats.Count > 0 || changedTemplates.Count > 0))
            {
                viewer.RunRecalculation(removedBeats, changedTemplates.Values.ToList(), currentTemplate);
            }
            viewer.ViewMode = ViewModes.Templates;
        }

        private void OnBeatsListPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteSelectedBeats();
                e.Handled = true;
            }
        }

        private void DeleteSelectedBeats()
        {
            foreach (SingleVisualTemplate item in beatsList.SelectedItems.Cast<SingleVisualTemplate>().ToList())
            {
                InsertSorted(removedBeats, item.Beat);
                beatsList.Items.Remove(item);
            }
        }

        private void OnAnnotationSelected(object sender, RoutedEventArgs e)
        {
            var annotation = ((AnnotationSelector.AnnotationSelectorEventArgs)e).Annotation;
            if (currentTemplate == null || annotation == currentTemplate.TemplateAnnotation)
                return;
            Template changed;
            if (!changedTemplates.TryGetValue(annotation, out changed))
            {
                changed = new Template(annotation, -2, VALLEVEX.Data.Objects.Template.TemplateStatus.Default);
                changedTemplates.Add(annotation, changed);
            }
            foreach (SingleVisualTemplate item in beatsList.SelectedItems.Cast<SingleVisualTemplate>().ToList())
            {
                item.Beat.annotation = annotation;
                InsertSorted(changed.BEATsList, item.Beat);
                beatsList.Items.Remove(item);
            }
        }

        /// <summary>
        /// Keeps the list in sample order (BeatStartComparer), which the viewer's binary searches
        /// need; the beat keeps its parent template.
        /// </summary>
        private static void InsertSorted(List<Beat> beats, Beat beat)
        {
            int index = beats.BinarySearch(beat, new BeatStartComparer());
            if (index < 0)
                beats.Insert(~index, beat);
        }
    }
}
