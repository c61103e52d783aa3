/*
 * Marks events for printing and deletes them from the event viewer's preview list. Space, Delete,
 * the buttons and the context menu all lead into ApplyMarkAction or DeleteSelectedEvents. Marking
 * changes each selected EventObj's print flag, then rebuilds the Selected collection from the
 * global event collections and refreshes counts and the view. Deletion removes events from the
 * global collections, re-initializes them and gives the list a filtered items source. Both paths
 * set Nerves.IsModified and recount the per-type numbers in EventsList, which may move the type
 * selection off a type that has become empty.
 */
using EventGroups;
using VALLEVEX.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Viewers.Graphs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace VALLEVEX.Viewers
{
    /// <summary>
    /// Interaction logic for EventViewer.xaml
    /// </summary>
    public partial class EventViewer : UserControl
    {
        private void OnMouseDownPreview(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // While a combo box or the channel selector holds the mouse capture, focus is left
            // where it is so their drop-downs are not interrupted; any other click focuses the
            // preview list.
            if (layoutCombo.IsMouseCaptureWithin || sortCombo.IsMouseCaptureWithin || channelsSelector.IsMouseCaptureWithin)
                return;

            previewListBoxV2.Focus();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.Space)
            {
                // Space toggles the print mark of the selected events and is marked handled so it
                // is not routed any further.
                ApplyMarkAction(MarkAction.Toggle);
                e.Handled = true;
            }
            else if (e.Key == Key.Delete)
            {
                var element = e.OriginalSource as FrameworkElement;

                // A Delete aimed at the strip canvas stays unhandled so the strip viewer can act
                // on it; from anywhere else it deletes the selected preview-list events.
                if (element != null && element.Name.Equals(stripViewer.stripCanvas.Name))
                {
                    e.Handled = false;
                }
                else
                {
                    DeleteSelectedEvents();
                    e.Handled = true;
                }
            }
            else
                e.Handled = false;
        }

        private void OnToggleClick(object sender, RoutedEventArgs e)
        {
            ApplyMarkAction(MarkAction.Toggle);
        }

        private void OnMarkClick(object sender, RoutedEventArgs e)
        {
            ApplyMarkAction(MarkAction.Mark);
        }

        private void OnUnMarkClick(object sender, RoutedEventArgs e)
        {
            ApplyMarkAction(MarkAction.UnMark);
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            DeleteSelectedEvents();
        }

        private void ApplyMarkAction(MarkAction action)
        {
            // With no selection nothing is changed, counted or saved.
            if (previewListBoxV2.SelectedItems == null || previewListBoxV2.SelectedItems.Count <= 0)
                return;

            var refresher = new ListRefresher();
            refresher.viewer = this;

            #region Mark Selected
            if (action == MarkAction.Mark)
            {
                // Marking is ignored while the Selected event type is displayed.
                if (SelectedEvent != EventType.Selected)
                {
                    foreach (EventObj listItem in previewListBoxV2.SelectedItems)
                    {
                        listItem.print = true;

                        // Events whose source is User keep it; any other source becomes Editor
                        // once its mark is changed here.
                        if (listItem.eventSource != EventSources.User)
                        {
                            listItem.eventSource = EventSources.Editor;
                        }
                    }
                }
            }
            #endregion
            #region Unmark Selected
            else if (action == MarkAction.UnMark)
            {
                foreach (EventObj item1 in previewListBoxV2.SelectedItems)
                {
                    item1.print = false;

                    if (item1.eventSource != EventSources.User)
                    {
                        item1.eventSource = EventSources.Editor;
                    }
                }
            }
            #endregion
            #region Toggle-Selected
            else if (action == MarkAction.Toggle)
            {
                foreach (EventObj item in previewListBoxV2.SelectedItems)
                {
                    // In the Selected view toggling can only unmark: print true becomes false and
                    // false stays false. Elsewhere it flips, so true becomes false and false
                    // becomes true.
                    if (SelectedEvent == EventType.Selected)
                        item.print = false;
                    else
                        item.print = !(item.print);

                    if (item.eventSource != EventSources.User)
                    {
                        item.eventSource = EventSources.Editor;
                    }
                }
            }
            #endregion

            refresher.selectedEventsCollection = Collections.GlobalEventCollectionList.Find(IsSelectedEventCollection);

            // The Selected collection is found by IsSelectedEventCollection. In the Selected view
            // every collection goes through RefreshPreviewList; otherwise the Selected collection
            // first drops its unselected entries, then CollectPrintedEvents walks every
            // collection.
            if (SelectedEvent == EventType.Selected)
            {
                Collections.GlobalEventCollectionList.ForEach(refresher.RefreshPreviewList);
            }
            else
            {
                refresher.selectedEventsCollection.ClearUnselected();
                Collections.GlobalEventCollectionList.ForEach(refresher.CollectPrintedEvents);
            }

            // Counts are recomputed before SelectLastEventType picks a type, and the changed marks
            // are kept only after IsModified is set.
            UpdateEventCounts();
            SelectLastEventType();
            RefreshAsync();
            Nerves.IsModified = true;
            Nerves.KeepEvents();
        }

        private void DeleteSelectedEvents()
        {
            var itemsToRemove = new List<EventObj>();

            // Deleting all selected events on preview list, except for the symptoms and the min/max HR and RR events that shouldn't be deleted
            if (previewListBoxV2?.SelectedItems.Count >= 1)
                foreach (EventObj selected in previewListBoxV2.SelectedItems)
                {
                    if (selected.eventTypeValue == EventType.Symptoms_Button)
                        continue;

                    if (selected.eventTypeValue == EventType.Max_HR || selected.eventTypeValue == EventType.Min_RR)
                        continue;

                    if (selected.eventTypeValue == EventType.Max_RR || selected.eventTypeValue == EventType.Min_HR)
                        continue;

                    itemsToRemove.Add(selected);
                }
            else
                return;

            // Selecting only protected events leaves an empty list, which DeleteEvents ignores. A
            // null list box or an empty selection has already returned, because the
            // null-propagated count compared with 1 is false.
            DeleteEvents(itemsToRemove);
        }

        internal void DeleteEvents(List<EventObj> listToDelete)
        {
            var batch = new DeleteBatch();
            batch.listToDelete = listToDelete;

            if (batch.listToDelete.Count <= 0)
                return;

            // Saved before ItemsSource is set to null, because detaching the source clears the
            // list's selection.
            eventTypeIndex = previewListBoxV2.SelectedIndex;

            // Events are removed from the global collections, which are then rebuilt by
            // InitializeEventCollections.
            Collections.DeleteEvents(batch.listToDelete, true, false);
            Collections.InitializeEventCollections();

            Nerves.IsModified = true;

            // The source is detached, replaced by a new collection holding only events that
            // DeleteBatch.IsNotInDeleteList accepts, and reattached.
            previewListBoxV2.ItemsSource = null;
            eventObjects = new ObservableCollection<EventObj>(eventObjects.Where(batch.IsNotInDeleteList));
            previewListBoxV2.ItemsSource = eventObjects;

            #region Update List of Events Collapse
            UpdateEventCounts();

            #endregion

            SelectLastEventType();

            RestoreSelectionIndex();
            evGraph.Refresh();

            // Deleted events change report content, so the summary report template is flagged as
            // reloadable.
            MainWindow.Instance.reportViewer.IsSummaryReportTemplateCanBeReloaded = true;
        }

        internal void UpdateEventCounts()
        {
            // Counts are recomputed only when global collections exist, but PopulateEventsList and
            // RefreshEventsSummary run either way.
            if (Collections.GlobalEventCollectionList.Count > 0)
            {
                foreach (EventListView listItem in eventItems)
                {
                    var countItem = new EventCountItem();
                    countItem.item = listItem;

                    // Aggregate items keep their number. Writing zero and then the same number
                    // makes the setter see a changed value twice, so whatever it does on change
                    // runs even though the count ends unchanged.
                    if (IsAggregateItem(countItem.item))
                    {
                        var number = countItem.item.EventsNumber;
                        countItem.item.EventsNumber = 0;
                        countItem.item.EventsNumber = number;
                        continue;
                    }

                    EventCollection eventCollection = null;

                    // Likewise int.MaxValue is written first, so the real count always differs
                    // from the previous value. A type with no matching collection shows zero.
                    countItem.item.EventsNumber = int.MaxValue;

                    eventCollection = Collections.GlobalEventCollectionList.Find(countItem.MatchesListItemType);

                    if (eventCollection != null)
                        countItem.item.EventsNumber = eventCollection.Count;
                    else
                        countItem.item.EventsNumber = 0;
                }
            }
            PopulateEventsList();
            RefreshEventsSummary();
        }

        private void PopulateEventsList()
        {
            var filter = new ListItemFilter();
            filter.eventListItem = EventsList?.SelectedItem as EventListView;

            if (filter.eventListItem == null)
                return;

            // If the chosen type still has events the selection stays. Otherwise the first other
            // item that is neither hidden nor at zero is selected, e.g. after deleting the last
            // event of a type. If none qualifies, the empty type stays selected.
            var count = Collections.GlobalEventCollectionList.Where(filter.MatchesEventType).First().Count();

            if (count != 0)
                return;

            foreach (var item in eventItems)
            {
                if (item.EventTypeValue == filter.eventListItem.EventTypeValue)
                    continue;

                if (IsHiddenItem(item))
                    continue;

                if (item.EventsNumber == 0)
                    continue;

                EventsList.SelectedItem = item;
                return;
            }
        }

        /// <summary>
        /// Rejects the same five types that DeleteSelectedEvents skips: symptom button and the min
        /// and max HR and RR events.
        /// </summary>
        private bool IsEventTypeFilterable(EventType eventType)
        {
            if (eventType == EventType.Min_HR)
                return false;

            if (eventType == EventType.Max_RR)
                return false;

            if (eventType == EventType.Symptoms_Button)
                return false;
            
            if (eventType == EventType.Max_HR)
                return false;

            if (eventType == EventType.Min_RR)
                return false;

            return true;
        }

        #region Context Menu
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The view model gets a snapshot of the selection as the menu opens.
            eventChangeViewModel.SetSelectedEvents(GetSelectedEvents());

            deleteSelected.IsEnabled = IsReportModificationAllowed(this);

            // Label editing is offered only when exactly one event is selected.
            editLabel.IsEnabled = previewListBoxV2.SelectedItems != null && previewListBoxV2.SelectedItems.Count == 1;
        }
        #endregion

        #region Selected Items From List View
        /// <summary>
        /// Functions returns selected evens list from Events list view
        /// </summary>
        private List<EventObj> GetSelectedEvents()
        {
            // Copying gives callers a list that later selection changes do not alter.
            List<EventObj> list = new List<EventObj>();
            foreach (EventObj selectedItem in previewListBoxV2.SelectedItems)
            {
                list.Add(selectedItem);
            }
            return list;
        }
        #endregion

        #region refreshing
        internal void RefreshAsync()
        {
            // Invoke blocks until ToggleRefreshBit has run on the control's dispatcher at Send,
            // the highest dispatcher priority.
            Dispatcher.Invoke(DispatcherPriority.Send, new Action(ToggleRefreshBit));
        }

        internal void SaveAndRefresh()
        {
            // Marks the data modified and keeps events before the preview list is refilled and the
            // RR and HR graphs redrawn.
            Nerves.IsModified = true;
            Nerves.KeepEvents();
            FillPreviewList();
            rrGraph.Refresh();
            hrGraph.Refresh();
        }
        #endregion

        
        private void ReplaceEventInSelectedCollections(EventObj e)
        {
            // Only the four min and max HR and RR types are swapped; any other event leaves the
            // collections as they are.
            if (e.eventTypeValue == EventType.Max_HR || e.eventTypeValue == EventType.Max_RR || e.eventTypeValue == EventType.Min_HR || e.eventTypeValue == EventType.Min_RR)
            {
                foreach (EventCollection coll in Collections.GlobalEventCollectionList)
                {
                    if (coll.eventType == EventType.Selected)
                    {
                        // Holds the first event in the Selected collection with the same type as
                        // e.
                        EventObj queryToDelete = null;

                        // Breaks after the first item since no need to continue iterating
                        foreach (EventObj @event in coll)
                            if (@event.eventTypeValue == e.eventTypeValue)
                            {
                                queryToDelete = @event;
                                break;
                            }

                        // E.g. e is Max_HR with print true: the collection's first Max_HR entry is
                        // removed and e is added, leaving e as its Max_HR entry. With print false
                        // the old entry is only removed.
                        coll.Remove(queryToDelete);

                        if (e.print)
                            coll.Add(e);
                    }
                }
            }
            
        }
    }
}
