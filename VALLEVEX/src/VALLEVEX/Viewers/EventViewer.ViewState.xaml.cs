/*
 * Keeps the event viewer's lists, graph, buttons and selection in step with the loaded event data,
 * and adds user-marked events. LoadEventData and ReloadEventPreview rebuild the event collections
 * and preview list, then restore the preview selection from eventTypeIndex. RememberPreviewIndex
 * and ReloadEventPreview write that field before a rebuild. UpdateCurrentSample turns the selected
 * preview item into CurrentBeatRefSample and sets the delete buttons through
 * CanDeleteSelectedEvent. AddUserEvent builds a default caption, asks the user through
 * NewEventWindow, and hands the new event to the change handler of the UserDefined compatibility
 * row, leaving and reopening the templates editor around it if needed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using EventGroups;
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Viewers.PageView;
using VALLEVEX.Data.Tools;
using VALLEVEX.Viewers.TemplatesViewer.Controls;

namespace VALLEVEX.Viewers
{
    public partial class EventViewer : UserControl
    {
        #region Event Handlers

        /// <summary>
        /// Regroups the event list by its Group property and refreshes the graph, the current value
        /// text, the layout choices and the navigation tooltips to match the current state.
        /// </summary>
        private void UpdateViewState(object sender, EventArgs e)
        {
            var view = (CollectionView) CollectionViewSource.GetDefaultView(EventsList.Items);
            // Existing group descriptions are cleared before the single Group grouping is added,
            // so repeated calls do not stack groupings.
            view.GroupDescriptions.Clear();
            var groupDescription = new PropertyGroupDescription();
            groupDescription.PropertyName = "Group";

            EventsList.Items.GroupDescriptions.Add(groupDescription);

            view.Refresh();
            evGraph.Refresh();

            // The HR toggle picks which text is shown, HR when checked and RR otherwise.
            if (hrToggle.IsChecked.Value)
            {
                currentValueTextBlock_.Text = BuildHrValueText();
            }
            else
            {
                currentValueTextBlock_.Text = BuildRrValueText();
            }

            // Replacing ItemsSource can drop the current selection, so the index is read first and
            // written back after the display names are reloaded.
            int layoutIndex = layoutCombo.SelectedIndex;
            layoutCombo.ItemsSource = (EnumToItemsSource(typeof (ViewModes)) as EnumDisplayer).DisplayNames;
            layoutCombo.SelectedIndex = layoutIndex;

            // Only the Max/Min HR and Max/Min RR types change the previous/next tooltips; any
            // other type leaves them as they were.
            if (SelectedEvent == EventType.Max_HR || SelectedEvent == EventType.Min_HR)
            {
                rbtnPrev.ToolTip = LocalizationHelper.GetLocalizedValue("prevAnotatedHR", "Previous Annotated HR");
                rbtnNext.ToolTip = LocalizationHelper.GetLocalizedValue("nextAnotatedHR", "Next Annotated HR");
            }
            else if (SelectedEvent == EventType.Max_RR || SelectedEvent == EventType.Min_RR)
            {
                rbtnPrev.ToolTip = LocalizationHelper.GetLocalizedValue("prevAnotatedROODR", "Previous Annotated RR");
                rbtnNext.ToolTip = LocalizationHelper.GetLocalizedValue("nextAnotatedROODR", "Next Annotated RR");
            }
        }

        /// <summary>
        /// Initializes the event collections, then builds the summaries only when eventItems is
        /// empty and otherwise just updates the counts.
        /// </summary>
        private void LoadEventData(object sender, EventArgs e)
        {
            Collections.InitializeEventCollections();
            if (eventItems.Count == 0)
            {
                BuildEventSummaries();
            }
            else
            {
                UpdateEventCounts();
            }

            evGraph.Refresh();

            // When an EventObj raised the call, the preview list is filled before its type is
            // selected and the object itself becomes the selection; otherwise the last type is
            // selected first and the saved index is restored after filling.
            var evobj = sender as EventObj;
            if (evobj != null)
            {
                FillPreviewList();
                SelectedEvent = evobj.eventTypeValue;
                SelectLastEventType();
                previewListBoxV2.SelectedItem = evobj;
            }
            else
            {
                SelectLastEventType();
                FillPreviewList();
                RestoreSelectionIndex();
            }
        }

        #endregion Event Handlers

        private void RememberPreviewIndex(object sender, MouseButtonEventArgs e)
        {
            // Stores the clicked preview index in eventTypeIndex so a later reload can put the
            // selection back.
            eventTypeIndex = previewListBoxV2.SelectedIndex;
        }

        public void AddUserEvent(long startSample, long endSample)
        {
            string newPOIname = string.Empty;
            int avgHr = ManageEvents.CalculateHRFromStartEndSamples(startSample, endSample);
            // The beat count is the end sample's beat index minus the start's; for indices 10 and
            // 25 it is 15. A negative result, such as when IndexOf returns -1, is clamped to 0.
            int beatscount = Collections.GlobalBeatsList.IndexOf(endSample) -
                             Collections.GlobalBeatsList.BeatPositionIndex(startSample);
            beatscount = beatscount > -1 ? beatscount : 0;
            string durationCaption = LocalizationHelper.GetLocalizedValue("recDuration", "Recording Duration:");
            string averageCaption = LocalizationHelper.GetLocalizedValue("averageHR", "Average HR:");
            string dateCaption = LocalizationHelper.GetLocalizedValue("dateOccurred", "Date Occurred:");
            TimeSpan dur = EVHelpers.GetSampleIntervalTimeSpan(startSample, endSample);
            // The duration is shown as days:hours:minutes:seconds.tenths; a 1 h 2 min 5.46 s span
            // prints as "0:1:2:5.4".
            string durations = string.Format("{0}:{1}:{2}:{3}.{4}", dur.Days, dur.Hours, dur.Minutes, dur.Seconds,
                                             dur.Milliseconds/100);

            string[] pars2 = new string[7];
            pars2[0] = dateCaption;
            pars2[1] = " ";
            // The start time is the recording base time plus startSample / SampleRate seconds;
            // sample 25000 at 250 samples per second lands 100 s after the base.
            pars2[2] = FileData.BaseDateTime.AddTicks(
                TimeSpan.FromSeconds((double) startSample/(double) FileData.SampleRate).Ticks).ToString();
            pars2[3] = "  ";
            pars2[4] = durationCaption;
            pars2[5] = " ";
            pars2[6] = durations;
            newPOIname = string.Concat(pars2);

            // The average HR is appended to the caption only when both the average and the beat
            // count are positive.
            if (avgHr > 0 && beatscount > 0)
            {
                string[] pars1 = new string[5];
                pars1[0] = newPOIname;
                pars1[1] = "  ";
                pars1[2] = averageCaption;
                pars1[3] = " ";
                pars1[4] = avgHr.ToString();
                newPOIname = string.Concat(pars1);
            }

            // The dialog's event type is preset to SelectedEvent only while this viewer is
            // visible, and UserDefined otherwise.
            var addEventPopupWindow = new NewEventWindow(newPOIname,
                                                         IsVisible ? SelectedEvent : EventType.UserDefined);
            addEventPopupWindow.Owner = MainWindow.Instance;
            bool? dialog = addEventPopupWindow.ShowDialog();
            // A cancelled or closed dialog ends the call before any change is made.
            if (!dialog.Value)
                return;

            try
            {
                var context = new EventEntryContext();
                // The unavailable state is set inside the try so the finally block always clears
                // it again.
                MainWindow.Instance.ToggleNotAvailableState(true);
                Mouse.OverrideCursor = Cursors.Wait;
                bool print = addEventPopupWindow.printCheck.IsChecked.Value;
                string label = addEventPopupWindow.labelTextBox.Text;
                context.selectedEventType = addEventPopupWindow.SelectedEventTypeValue;
                bool editorWasOpen = false;
                Template template = null;

                // With the templates editor open, its current template is kept, edit mode is
                // turned off, and the loop waits in 1000 steps until the viewer has switched back
                // to the Templates mode.
                if (MainWindow.Instance.templatesViewer.ViewMode == TemplatesViewer.ViewModes.Editor)
                {
                    editorWasOpen = true;
                    var editor = MainWindow.Instance.templatesViewer.mainGrid.Children[1] as TemplatesEditorControl;
                    template = editor.CurrentTemplate;
                    editor.SetEditMode(false);
                    while (MainWindow.Instance.templatesViewer.ViewMode != TemplatesViewer.ViewModes.Templates)
                    {
                        MainWindow.Instance.WaitForUi(1000L);
                    }
                }

                var newEvent = new EventObj(startSample, endSample, print, label, context.selectedEventType, EventSources.User);
                // Noisy regions covering the new event's span are removed from both noisy region
                // collections.
                Collections.RemoveNoisyRegion(startSample, endSample, false, false,
                                              Collections.NoisyRegionCollectionType.Both);
                var factory = new CompatibilityEventTypeFactory();
                var compatibilityType = (BaseCompatibilityEventType) factory.CreateCompatibilityEventType(EventType.UserDefined);
                List<AllowableEventType> rowElements = compatibilityType.GetRowElements();
                // The change handler comes from the UserDefined compatibility row whose element
                // matches the chosen type; First throws if no element matches.
                AllowableEventType allowable = rowElements.Where(context.MatchesEventType).First();
                IChangeHandler handler = allowable.ChangeHandler;
                var changedEvents = new List<EventObj>();
                changedEvents.Add(newEvent);
                handler.DoChange(changedEvents, false, true);
                // Listeners are told about the new event only after the handler has applied it.
                Nerves.UserEventAddedTrigger(newEvent);

                // The editor is reopened only if it was open before and the kept template still
                // has beats.
                if (editorWasOpen && template != null && template.BEATsList.Count != 0)
                {
                    MainWindow.Instance.templatesViewer.OpenEditor(template);
                    MainWindow.Instance.templatesViewer.RefreshView();
                }
            }
            finally
            {
                MainWindow.Instance.ToggleNotAvailableState(false);
            }
        }

		/// <summary>
		/// Sets CurrentBeatRefSample from the selected preview event. The Selected, All and
		/// UserDefined types and the ShowStart mode use GetRefPos, ShowPOI uses GetEndPos, and any
		/// other mode uses the raw endSample.
		/// </summary>
		private void UpdateCurrentSample(object sender, SelectionChangedEventArgs e)
		{
			if (previewListBoxV2.SelectedItem == null)
				return;

			if (SelectedEvent == EventType.Selected || SelectedEvent == EventType.All ||
			    SelectedEvent == EventType.UserDefined)
			{
				CurrentBeatRefSample = GetRefPos((EventObj) previewListBoxV2.SelectedItem);
			}
			else if (ShowMode == ShowModes.ShowStart)
			{
				CurrentBeatRefSample = GetRefPos((EventObj) previewListBoxV2.SelectedItem);
			}
			else if (ShowMode == ShowModes.ShowPOI)
			{
				CurrentBeatRefSample = GetEndPos((EventObj) previewListBoxV2.SelectedItem);
			}
			else
			{
				CurrentBeatRefSample = ((EventObj) previewListBoxV2.SelectedItem).endSample;
			}

			// Both delete buttons share one result, computed over the whole preview list.
			deleteSelected.IsEnabled = DeleteEventButton.IsEnabled = CanDeleteSelectedEvent(this);

			// Selecting several items enables both print buttons; a single selection leaves them
			// as they were.
			if (previewListBoxV2.SelectedItems.Count > 1)
			{
				SaveToPrintButton.IsEnabled = UnSaveToPrintButton.IsEnabled = true;
			}
		}

		/// <summary>
		/// Returns false when the selected type is Max/Min HR, Max/Min RR or Symptoms_Button, when
		/// the preview list is empty, or when any listed item, selected or not, has one of those
		/// types. Not_Event items are skipped, so a list holding only such items yields true.
		/// </summary>
		private static bool CanDeleteSelectedEvent(EventViewer viewer)
		{
			if ((viewer.SelectedEvent == EventType.Max_HR || viewer.SelectedEvent == EventType.Min_HR) ||
				(viewer.SelectedEvent == EventType.Max_RR || viewer.SelectedEvent == EventType.Min_RR))
			{
				return false;
			}
			if (viewer.SelectedEvent == EventType.Symptoms_Button)
			{
				return false;
			}
			if (viewer.previewListBoxV2.Items.Count <= 0)
			{
				return false;
			}
			foreach (object item in viewer.previewListBoxV2.Items)
			{
				EventType type = GetEventType((EventObj) item);
				if (type == EventType.Not_Event)
				{
					continue;
				}
				if (type == EventType.Max_HR || type == EventType.Min_HR)
				{
					return false;
				}
				if (type == EventType.Max_RR || type == EventType.Min_RR)
				{
					return false;
				}
				if (type == EventType.Symptoms_Button)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Marks annotations as pending and clears the view before the visibility check, so a
		/// hidden viewer is reset but not reloaded until later.
		/// </summary>
		private void ApplyViewMode(object sender, EventArgs e)
		{
			annotationsPending = true;
			Clear(true);
			if (!IsVisible)
				return;
			RunWithWaitShader();
			// Only the four strip-based modes refresh the strip viewer after the reload.
			if (ViewMode == ViewModes.EventsStrip || ViewMode == ViewModes.Events ||
			    ViewMode == ViewModes.StripPage || ViewMode == ViewModes.StripPageEvents)
			{
				stripViewer.Refresh();
			}
		}

        private void ApplyEventListSelection(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection leaves SelectedEvent and the convert button unchanged.
            if (EventsList.SelectedItems.Count > 0)
            {
                SelectedEvent = ((EventListView)EventsList.SelectedItem).EventTypeValue;
                UpdateConvertButtonVisibility();
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

		/// <summary>Load event data.</summary>
		private void RunWithWaitShader()
		{
			Stopwatch timer = Stopwatch.StartNew();
			Trace.WriteLine("Start St");
			Trace.Indent();
			System.Action dele = ReloadEvents;
			try
			{
				// ReloadEvents runs synchronously under the wait shader; any exception returns the
				// main window to the Start screen and is shown to the user, and the elapsed time
				// is traced in every case.
				MainWindow.PleaseWaitShader.RunSynchronously(dele, false);
			}
			catch (Exception exc)
			{
                MainWindow.Instance.SetScreenSate(ScreenStates.Start);
                System.Diagnostics.Trace.WriteLine("Start failed");
				ExceptionExtension.ShowMessage(exc.ToString(), exc.Source);
			}
			finally
			{
				Trace.Unindent();
				Trace.WriteLine("Start En " + timer.Elapsed + ".");
			}
		}

		/// <summary>
		/// Saves the current preview index before rebuilding, then always rebuilds the summaries,
		/// unlike LoadEventData, which only updates counts once summaries exist.
		/// </summary>
		private void ReloadEventPreview()
		{
			Stopwatch timer = Stopwatch.StartNew();
			Trace.WriteLine("Please wait...");
			Trace.Indent();
			try
			{
				eventTypeIndex = previewListBoxV2.SelectedIndex;
				Collections.InitializeEventCollections();
				BuildEventSummaries();
				FillPreviewList();
				SelectLastEventType();
				RestoreSelectionIndex();
			}
			finally
			{
				Trace.Unindent();
				Trace.WriteLine("Finished! " + timer.Elapsed + ".");
			}
		}

		/// <summary>Fill reports.</summary>
        private void ReloadAnalysisData()
        {
            // Event calculation uses the stored algorithm parameter string of the current analysis
            // data, so it runs after that data is loaded.
            LoadAnalysisData(ReportData.CurrentAnalysisData);
            VALLEVEX.Detection.ALG.CalculateEvents(false, ReportData.CurrentAnalysisData.AlgParametersString);
            // The timer starts after event calculation, so the traced time covers only the HR and
            // RR loading.
            Stopwatch timer = Stopwatch.StartNew();
            LoadHrData(Collections.GlobalHRCollection);
            LoadRrData(Collections.GlobalRRCollection);
            Trace.WriteLine(string.Format("Done in {0}", timer.Elapsed.ToString()));
        }
    }
}
