/*
 * Part of the EventViewer control: the static constructor registers its dependency properties, and
 * the instance methods reload the event lists and change annotations. ReloadEvents turns page
 * drawing off and refreshes the channel list. It rebuilds the analysis data when a global flag
 * asks for it, then builds summaries or updates counts and commits edits, and in its finally block
 * redraws the strip and turns drawing back on. ApplyAnnotationChanges makes annotation transitions
 * from the selected preview items and refreshes the strips. The small static predicates sort event
 * collections and list views by event type.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Viewers.Graphs;
using WPFLocalizeExtension.Engine;
using EventGroups;


namespace VALLEVEX.Viewers
{
	public partial class EventViewer : UserControl
	{
		static EventViewer()
		{
			instanceCount = 0;
			layoutPassCount = 999999;
			numberStep = 6;

			ShowModeProperty = DependencyProperty.Register("ShowMode", typeof(ShowModes), typeof(EventViewer),
				new UIPropertyMetadata(ShowModes.ShowPOI, OnShowModeChanged));
			// The third metadata argument is a coerce callback, so every value assigned to
			// ViewMode passes through ApplyViewMode before it is stored.
			ViewModeProperty = DependencyProperty.Register("ViewMode", typeof(ViewModes), typeof(EventViewer),
				new UIPropertyMetadata(ViewModes.EventsStrip, OnViewModeChanged, ApplyViewMode));
			// CoerceSortMode can replace an assigned sort mode before OnSortModeChanged sees it.
			SortModeProperty = DependencyProperty.Register("SortMode", typeof(SortModes), typeof(EventViewer),
				new UIPropertyMetadata(SortModes.Chronological, OnSortModeChanged, CoerceSortMode));
			GainProperty = DependencyProperty.Register("Gain", typeof(double), typeof(EventViewer),
				new FrameworkPropertyMetadata(10d));
			ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(EventViewer),
				new UIPropertyMetadata(25d));
			ChildrenPerRowProperty = DependencyProperty.Register("ChildrenPerRow", typeof(int), typeof(EventViewer),
				new FrameworkPropertyMetadata(4));
			ChildrenPerColProperty = DependencyProperty.Register("ChildrenPerCol", typeof(int), typeof(EventViewer),
				new FrameworkPropertyMetadata(3));
			SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(EventViewer),
				new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));
			InfoProperty = DependencyProperty.Register("Info", typeof(string), typeof(EventViewer),
				new UIPropertyMetadata(string.Empty));
			CurrentBeatRefSampleProperty = DependencyProperty.Register("CurrentBeatRefSample", typeof(long), typeof(EventViewer),
				new UIPropertyMetadata(0L, OnCurrentBeatRefSampleChanged));
			RefreshBitProperty = DependencyProperty.Register("RefreshBit", typeof(bool), typeof(EventViewer),
				new UIPropertyMetadata(true, OnRefreshBitChanged));
			SelectedEventProperty = DependencyProperty.Register("SelectedEvent", typeof(EventType), typeof(EventViewer),
				new UIPropertyMetadata(EventType.Not_Event, ApplyEventTypeChange));
			// The default list object lives in the shared metadata, so every instance that never
			// sets its own value reads that same list.
			VisibleChannelsListProperty = DependencyProperty.Register("VisibleChannelsList", typeof(List<bool>), typeof(EventViewer),
				new UIPropertyMetadata(new List<bool>()));
		}

		private void ReloadEvents()
		{
			try
			{
				// Drawing stays off for the whole reload so the page viewer does not draw
				// half-updated collections; the finally block turns it back on even after an
				// exception.
				eventsPageViewer.doDraw = false;

				if (FileData.IsInitialized)
				{
					channelsSelector.ChannelsList = ReportData.CurrentAnalysisData.AnalysisChannels;
				}

				if (Nerves.ReCalculateEventsFlag) // если перешли из режима без анализа
				{
					// If the file is not analysed yet, the flag stays set, so the recalculation is
					// tried again on the next reload.
					if (FileData.IsAnalised)
					{
						// Old event objects and the selection are cleared before the analysis data
						// and collections are rebuilt, so nothing points at stale events.
						eventObjects.Clear();
						SelectedEvent = EventType.Not_Event;
						ReloadAnalysisData();
						VALLEVEX.Data.Static.Collections.InitializeEventCollections();
						Nerves.ReCalculateEventsFlag = false;
					}
				}

				// An empty item list means summaries were never built; otherwise the existing
				// items only need their counts updated and pending edits committed.
				if (eventItems.Count == 0)
				{
					BuildEventSummaries();
					UpdateEventCounts();
				}
				else
				{
					UpdateEventCounts();
					CommitModifiedEvents();
				}

				SelectLastEventType();

			}
			finally 
			{

				stripViewer.Redraw(); 
				eventsPageViewer.doDraw = true;
			}
		
		}



		private static bool IsSelectedEventCollection(EventCollection ec)
		{
			return ec.eventType == EventType.Selected;
		}

		private void ToggleRefreshBit()
		{
			// Each call flips the value, so OnRefreshBitChanged fires every time, whatever the
			// current value is.
			RefreshBit = !RefreshBit;
		}

		private void ApplyAnnotationChanges()
		{
			try
			{
				try
				{
					eventsPageViewer.doDraw = false;
					var annotationTransitions = new List<AnnotationTransition>();

					// Each selected item must be an EventObj; its start and end samples give the
					// range of one transition.
					foreach (EventObj selectedEvent in previewListBoxV2.SelectedItems)
					{
						annotationTransitions.Add(new AnnotationTransition(selectedEvent.startSample, selectedEvent.endSample, Annotation.S, Annotation.N));
					}
					var changer = new AnnotationTransitionChanger();
					changer.AnnotationsDoChange(annotationTransitions, true, true);

					RefreshStrips();
				}
				catch
				{
					// error
					string message = (string)LocalizeDictionary.Instance.GetLocalizedObject("Strings.PleaseSelectEventsMessage", null, CultureInfo.CurrentCulture);
					// Any exception in the inner block ends here and shows the localized prompt to
					// select events.
					VALLEVEX.Controls.DispatherMessageBox.Show(message, "VALLEVEX!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}
			finally
			{
				eventsPageViewer.doDraw = true;
			}
		}

		private static bool IsAllEventType(EventListView view)
		{
			return view.EventTypeValue == EventType.All;
		}

		private static bool IsPredefinedEventType(EventListView view)
		{
			// Predefined means any type except All, Selected and UserDefined.
			return view.EventTypeValue != EventType.All
				&& view.EventTypeValue != EventType.Selected
				&& !(view.EventTypeValue == EventType.UserDefined);
		}

		private static int GetEventsNumber(EventListView view)
		{
			return view.EventsNumber;
		}
	}
}
