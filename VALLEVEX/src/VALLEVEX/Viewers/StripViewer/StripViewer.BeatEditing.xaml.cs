/*
 * Handles beat editing on the strip canvas: deleting, adding and re-annotating one beat at the
 * pointer or at the selected sample, and changing or deleting all beats under the caliper. A
 * pointer position becomes a sample as sampleBase plus pointerPosition.X * SamplesOnScreen /
 * stripCanvas.ActualWidth, and the caliper's left edge and width are converted the same way.
 * Single-beat edits record an undo snapshot before changing Collections.GlobalBeatsList and the
 * template list, then re-run the AFIB split, raise TriggerBeatDeleted and redraw with
 * RenderStrips. The caliper mouse handlers share isDragging and caliperOffset.
 * DeleteBeatAtPosition stores lastDeletedSample, which SelectBeatNextToLastDeletedBeat reads
 * later.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VALLEVEX.Controls.AnnotationSelector;
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Tools.Undo;
using VALLEVEX.Viewers.StripViewer.Controls;

namespace VALLEVEX.Viewers.StripViewer
{
    /// <summary>
    /// Interaction logic for StripViewer.xaml
    /// </summary>
    public partial class StripViewer
    {
        /// <summary>
        /// Robi krok wstecz, czyli przeskakuje na poprzedni załamek
        /// </summary>
        /// <returns></returns>
        private bool TryMoveToPreviousBeat()
        {
            // The index of the current sample in the beat list decides the step back; any result
            // that is not above 0 leaves ActualSample unchanged and returns false.
            long index = Collections.GlobalBeatsList.IndexOf(ActualSample);

            if (index > 0)
            {
                // Example: if ActualSample is the beat at index 2, it becomes the refSample of the
                // beat at index 1.
                ActualSample = Collections.GlobalBeatsList[(int)index - 1].refSample;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void OnStripCanvasClicked(object sender, RoutedEventArgs e)
        {
            // Example: pointer X 300 on a 600 px wide canvas showing 2000 samples gives x = 1000,
            // so the clicked sample is sampleBase + 1000.
            int x = (int)(pointerPosition.X * SamplesOnScreen / stripCanvas.ActualWidth);
            long sample = sampleBase + x;

            // The index found here is used at the end to read the clicked beat's refSample for
            // selection in the templates view.
            int i = Collections.GlobalBeatsList.IndexOf(sample);

            // The template filter is cancelled before the view is refreshed and rebound, and only
            // then is the clicked beat selected in it.
            MainWindow.Instance.templatesViewer.CancelFilter(true);         //filtrowanie

            RefreshTemplatesView(MainWindow.Instance.templatesViewer);
            SetTemplatesItemSource(MainWindow.Instance.tabTemplates);
            SelectBeatInTemplateByBeatRefSample((int)Collections.GlobalBeatsList[i].refSample);
        }

        #region Drgania

        private void OnDeleteBeatClicked(object sender, RoutedEventArgs e)
        {
            DeleteBeatAtPosition(true);
        }

        /// <summary>
        /// Usuwa załamek
        /// </summary>
        /// <param name="atPointerPosition">True jeżeli usuwany jest załamek w miejscu kursora, false jeżeli aktualnie zaznaczony załamek</param>
        private void DeleteBeatAtPosition(bool atPointerPosition = true)
        {
            // At least two beats must remain, so with two or fewer nothing is deleted and no undo
            // snapshot is taken.
            if (Collections.GlobalBeatsList.Count <= 2)
                return;

            // The snapshot comes before any change, so undo restores both the beat and its
            // template membership.
            UndoManager.Instance.RecordSnapshot();

            int x = (int)(pointerPosition.X * SamplesOnScreen / stripCanvas.ActualWidth);
            // The sample comes from the pointer or from ActualSample, as the flag chooses. It is
            // kept in lastDeletedSample for SelectBeatNextToLastDeletedBeat.
            lastDeletedSample = atPointerPosition ? (int)(sampleBase + x) : ActualSample;

            Beat currentSelectedBeat = Collections.GlobalBeatsList[Collections.GlobalBeatsList.IndexOf(lastDeletedSample)];

            Template templateToDelete = (Template)GetBeatTemplate(currentSelectedBeat);

            if (templateToDelete != null)
            {
                // The beat leaves its template first, and a template left with zero beats is
                // removed from the global list.
                RemoveBeatFromTemplate(templateToDelete, currentSelectedBeat);

                if (GetBeatCount(templateToDelete) == 0)
                    RemoveTemplate(Collections.GlobalTemplatesList, templateToDelete);
            }

            // The beat is removed from the global list only after the template cleanup, which
            // still needed it.
            Collections.GlobalBeatsList.DeleteBeat(currentSelectedBeat);

            // Any caliper drag offset is cleared before listeners are told the beat set changed.
            caliperOffset = 0;
            TriggerBeatDeleted();
        }

        /// <summary>
        /// Ustawia aktualną próbkę na miejsce ostatnio usuniętego załamka
        /// </summary>
        public void SelectBeatNextToLastDeletedBeat()
        {
            ActualSample = lastDeletedSample;
            // The canvas mouse-down handler runs with null sender and arguments, so the normal
            // click handling applies to the new ActualSample.
            HandleCanvasMouseDown(null, null);
        }

        private void OnCaliperMouseUp(object sender, RoutedEventArgs e)
        {
            caliperOffset = 0;
            isDragging = false;
            RenderStrips();
        }

        private void OnCaliperMouseDown(object sender, RoutedEventArgs e)
        {
            isDragging = true;

            int x = (int)(pointerPosition.X * SamplesOnScreen / stripCanvas.ActualWidth);

            // Scanning is stopped so the view does not move while the caliper is dragged.
            StopScan(scanControl);

            // The offset is the pointer's distance in samples from the selected sample. Example:
            // sampleBase 1000, ActualSample 1200 and x 250 give 50. OnCaliperMouseUp resets it to
            // 0.
            caliperOffset = (int)(x - (ActualSample - sampleBase));
            RenderStrips();
        }

        #region Templates

        #region Adding Beats to Template

        private void OnAnnotationSelectedForNewBeat(object sender, RoutedEventArgs e)
        {
            AddAnnotatedBeat(sender, e);
        }

        /// <summary>
        /// Dodanie załamka z wybraną adnotacją w miejscu kursora
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddAnnotatedBeat(object sender, RoutedEventArgs e)
        {
            AnnotationSelector.AnnotationSelectorEventArgs args = e as AnnotationSelector.AnnotationSelectorEventArgs;
            if (args == null)
                return;

            int x = (int)(pointerPosition.X * SamplesOnScreen / stripCanvas.ActualWidth);
            long sample = sampleBase + x;
            Annotation annotation = args.Annotation;
            // The new beat sits at the sample under the pointer, takes the chosen annotation and
            // spans all channels of the file.
            Beat newBeat = new Beat(sample, 0L, annotation, FileData.Channels);

            // The snapshot is recorded before the beat is added, so undo removes it. A rejected
            // beat shows a warning and changes nothing but that undo step.
            UndoManager.Instance.RecordSnapshot();
            // The beat list can refuse the beat. In that case only the warning below runs, and the
            // snapshot just taken stays as an undo step.
            if (AddBeatToCollection(Collections.GlobalBeatsList, newBeat))
            {

                bool added = false;
                foreach (Template template in Collections.GlobalTemplatesList)
                {
                    // Only templates with id -2 and the same annotation can take the beat; the
                    // first match receives it and the loop stops.
                    if (template.TemplateId != -2 || GetTemplateAnnotation(template) != newBeat.annotation)
                        continue;

                    added = true;
                    template.AddBeat(newBeat);
                    break;
                }

                if (!added)
                {
                    // If no template matched, a new id -2 template holding just this beat is
                    // added.
                    Template newTemplate = new Template(newBeat.annotation, -2, Data.Objects.Template.TemplateStatus.Default);
                    newTemplate.AddBeat(newBeat);
                    AddTemplate(Collections.GlobalTemplatesList, newTemplate);
                }

                AFIBSplitter splitter = new AFIBSplitter();
                splitter.Split(newBeat);

                // Noisy regions are cleared within half a second on each side of the beat, clamped
                // to the channel. Example: sample rate 250 and a beat at 100 give the region 0 to
                // 225.
                int halfRange = GetSampleRate() / 2;
                NoisyRegion region = new NoisyRegion(Math.Max(0L, newBeat.refSample - halfRange), Math.Min(FileData.ChannelLength, newBeat.refSample + halfRange));
                Collections.RemoveNoisyRegion(GetRegionStart(region), GetRegionEnd(region), false, false, Collections.NoisyRegionCollectionType.Both);

                // The same change notification used for deletion is raised after a beat is added.
                TriggerBeatDeleted();

                if (MainWindow.Instance.templatesViewer.IsLoaded)
                    SelectTemplateBySample(MainWindow.Instance.templatesViewer, (int)newBeat.refSample);

                RenderStrips();
            }
            else
            {
                // The warning and its title are read from localized resources and joined with
                // separator strings.
                string information = (string)GetLocalizedValue(GetLocalizedString(124452), GetLocalizedString(124582));
                string details = (string)GetLocalizedValue(GetLocalizedString(124634), GetLocalizedString(124764));
                string title = LocalizationHelper.GetLocalizedValue((string)GetLocalizedString(79634), (string)GetLocalizedString(79738));

                MessageBox.Show(information + GetLocalizedString(124814) + details + GetLocalizedString(6620), title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            // The context menu closes whether the beat was added or refused.
            stripCanvasContextMenu.IsOpen = false;
        }

        #endregion //Adding Beats to Template

        private void OnAnnotationSelectorChanged(object sender, RoutedEventArgs e)
        {
            ApplyAnnotationSelection(sender, e);
        }

        private void ApplyAnnotationSelection(object sender, RoutedEventArgs e)
        {
            if (e is AnnotationSelector.AnnotationSelectorEventArgs)
            {
                Annotation annotation = (e as AnnotationSelector.AnnotationSelectorEventArgs).Annotation;
                SetBeatAnnotation(annotation, true);
            }
        }

        /// <summary>
        /// Zmiana adnotacji załamka
        /// </summary>
        /// <param name="annotation">Nowa adnotacja</param>
        /// <param name="atPointerPosition">True jeżeli zmieniany jest załamek w miejscu kursora, false jeżeli aktualnie zaznaczony załamek</param>
        private void SetBeatAnnotation(Annotation annotation, bool atPointerPosition = true)
        {
            int x = (int)(pointerPosition.X * SamplesOnScreen / stripCanvas.ActualWidth);
            long sample = atPointerPosition ? (int)(sampleBase + x) : ActualSample;

            Beat beat = Collections.GlobalBeatsList[Collections.GlobalBeatsList.IndexOf(sample)];

            // An unchanged annotation returns early, so no undo snapshot is recorded.
            if (beat.annotation == annotation)
                return;

            UndoManager.Instance.RecordSnapshot();
            beat.annotation = annotation;

            Template beatTemplate = (Template)GetBeatTemplate(beat);

            // A beat alone in its template re-labels the whole template instead of moving out,
            // which leaves no empty template behind.
            if (beatTemplate != null && beatTemplate.BEATsList.Count <= 1)
            {
                SetTemplateAnnotation(beatTemplate, annotation);
            }
            else
            {
                if (beatTemplate != null)
                    RemoveBeatFromTemplate(beatTemplate, beat);

                bool added = false;
                // This loop has no break, so every id -2 template with the new annotation receives
                // the beat; with no match, a new template is created below.
                foreach (Template template in Collections.GlobalTemplatesList)
                {
                    if (template.TemplateId != -2 || GetTemplateAnnotation(template) != annotation)
                        continue;

                    added = true;
                    template.AddBeat(beat);
                }

                if (!added)
                {
                    Template newTemplate = new Template(annotation, -2, Data.Objects.Template.TemplateStatus.Default);
                    newTemplate.AddBeat(beat);
                    AddTemplate(Collections.GlobalTemplatesList, newTemplate);
                }
            }

            // The AFIB split is re-run because the beat's annotation changed.
            AFIBSplitter splitter = new AFIBSplitter();
            splitter.Split(beat);

            TriggerBeatDeleted();

            if (MainWindow.Instance.templatesViewer.IsLoaded)
                SelectTemplateBySample(MainWindow.Instance.templatesViewer, (int)beat.refSample);

            RenderStrips();

            stripCanvasContextMenu.IsOpen = false;
        }

        #endregion

        #endregion

        #region Ogarnianie

        private void OnCaliperPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CaliperRangeCounter range = new CaliperRangeCounter();

            // Without edit rights, marking the press handled stops the caliper from reacting to
            // it.
            if (!CanEdit)
            {
                e.Handled = true;
                return;
            }

            double samplesPerPixel = SamplesOnScreen / stripCanvas.ActualWidth;
            // The caliper's left edge in pixels becomes a sample, and its width becomes a sample
            // span. Example: left 100 px, width 50 px, 4 samples per pixel and sampleBase 1000
            // give the range 1400 to 1600.
            range.smpStart = (long)((double)caliper.GetValue(Canvas.LeftProperty) * samplesPerPixel + sampleBase);
            range.smpEnd = range.smpStart + (long)(caliper.ActualWidth * samplesPerPixel);

            int beatsInRange = Collections.GlobalBeatsList.Count(range.IsBeatInRange);

            // Delete is enabled only if at least two beats would remain, the same minimum
            // DeleteBeatAtPosition keeps.
            caliperContextMenuDelete.IsEnabled = beatsInRange <= Collections.GlobalBeatsList.Count - 2;
        }

        private void OnCaliperMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            CaliperRangeProbe range = new CaliperRangeProbe();

            double samplesPerPixel = SamplesOnScreen / stripCanvas.ActualWidth;
            range.smpStart = (long)((double)caliper.GetValue(Canvas.LeftProperty) * samplesPerPixel + sampleBase);
            range.smpEnd = range.smpStart + (long)(caliper.ActualWidth * samplesPerPixel);

            bool anyBeatInRange = Collections.GlobalBeatsList.Any(range.IsBeatInRange);

            // With no beat under the caliper, the right click is marked handled and goes no
            // further.
            if (!anyBeatInRange)
                e.Handled = true;
        }

        /// <summary>
        /// Wystartowanie rozszerzania Caliper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void caliper_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            // Layout is refreshed from the caliper's left edge and that edge plus the new width.
            RefreshLayout((double)element.GetValue(Canvas.LeftProperty), (double)element.GetValue(Canvas.LeftProperty) + e.NewSize.Width);
        }

        /// <summary>
        /// Przemieszczenie Caliper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void caliper_MouseMove(object sender, MouseEventArgs e)
        {
            double left, right;

            // Layout follows the caliper only while the left button is held, using its set Width
            // rather than ActualWidth.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                left = (double)caliper.GetValue(Canvas.LeftProperty);
                right = (double)caliper.GetValue(Canvas.LeftProperty) + (double)caliper.GetValue(FrameworkElement.WidthProperty);
                RefreshLayout(left, right);
            }
        }

        #region Zmiana zakresu

        private void OnCaliperAnnotationSelected(object sender, RoutedEventArgs e)
        {
            ChangeCaliperAnnotation(sender, e);
        }

        /// <summary>
        /// Zmiana adnotacji załamków w zakresie
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeCaliperAnnotation(object sender, RoutedEventArgs e)
        {
            Annotation newAnnotation;
            long sampleEnd;
            long sampleStart;
            double samplesPerPixel;

            if (!(e is AnnotationSelector.AnnotationSelectorEventArgs))
                return;

            samplesPerPixel = SamplesOnScreen / stripCanvas.ActualWidth;

            sampleStart = (long)((double)caliper.GetValue(Canvas.LeftProperty) * samplesPerPixel + sampleBase);
            sampleEnd = sampleStart + (long)(caliper.ActualWidth * samplesPerPixel);

            newAnnotation = (e as AnnotationSelector.AnnotationSelectorEventArgs).Annotation;

            // Collections changes the annotation of every beat in the caliper's sample range,
            // computed the same way as in the preview handler.
            Collections.ChangeBeatsAnnotation(sampleStart, sampleEnd, newAnnotation, true, true);

            RenderStrips();
            caliper.ContextMenu.IsOpen = false;
        }

        #endregion

        #endregion

        #region Deleting Caliper

        private void OnCaliperDeleteClicked(object sender, RoutedEventArgs e)
        {
            double samplesPerPixel = SamplesOnScreen / stripCanvas.ActualWidth;
            long sampleStart = (long)((double)caliper.GetValue(Canvas.LeftProperty) * samplesPerPixel + sampleBase);
            long sampleEnd = sampleStart + (long)(caliper.ActualWidth * samplesPerPixel);

            // Deletion of all beats in the caliper range is handed to Collections. The Delete menu
            // item stays disabled when fewer than two beats would remain.
            Collections.DeleteBeatsInRange(sampleStart, sampleEnd, true, true);

            RenderStrips();
        }
        #endregion

        #region Caliper move

        /// <summary>
        /// Przełącza widoczność Caliper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleCaliperVisible(object sender, RoutedEventArgs e) => IsCaliperVisible = !IsCaliperVisible;

        #endregion //Caliper move
    }
}
