/*
 * Editing handlers for the event viewer. They rebuild the maximum and minimum HR or RR events from
 * the current beat, pick the strip show mode, relabel a selected preview event and file it in the
 * kept collections, and copy modified collection counts onto the event list items. All of them
 * share the global event collection list, the kept collection dictionary keyed by EventType, and
 * the eventItems list. After changing events, the rebuild and label handlers call
 * DisableDeletin(true) and then refresh the preview, the graphs or the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EventGroups;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using ErsatzDB.Modules;
using static ErsatzDB.Modules.CommonFunctions;
using static VALLEVEX.Data.Static.Collections;

namespace VALLEVEX.Viewers
{
    public partial class EventViewer : UserControl
    {
        /// <summary>
        /// hrToggle chooses the HR branch or the RR branch. In the chosen branch the kept Max
        /// collection is cleared and the global HR or RR maximum is reset to CurrentBeatRefSample.
        /// Then the first matching collection in GlobalEventCollectionList receives the new maximum
        /// event, which keeps the print state that the previous first event had.
        /// </summary>
        private void RebuildMaximumEvents(object sender, RoutedEventArgs e)
        {
            bool beatFound;

            // IsChecked is a nullable bool, so both a null and a false state fall through to the
            // RR branch.
            if (hrToggle.IsChecked != null && hrToggle.IsChecked.Value)
            {
                GlobalKeptEventCollectionList[EventType.Max_HR].Clear();
                GlobalHRCollection.SetMaximum(CurrentBeatRefSample);
                currentValueTextBlock_.Text = BuildHrValueText();

                foreach (EventCollection eventCollection in GlobalEventCollectionList)
                {
                    if (eventCollection.eventType != EventType.Max_HR)
                    {
                        continue;
                    }

                    // If the collection is empty, there is no previous event to check, so the new
                    // event is printed by default.
                    beatFound = true;
                    if (eventCollection.Count > 0)
                    {
                        // CheckBeatOut runs on the old first event before the new one is added, so
                        // its result carries the print choice over to the new event.
                        beatFound = CheckBeatOut(eventCollection[0]);
                    }

                    CommonFunctions.RemoveEventColorVisual(eventCollection);
                    eventCollection.Add(GlobalHRCollection.GetMaximumHREvent());
                    eventCollection[0].print = beatFound;
                    // The new first event is passed to ReplaceEventInSelectedCollections, and the
                    // report viewer is rebound, so both reflect the rebuilt maximum.
                    ReplaceEventInSelectedCollections(eventCollection[0]);
                    MainWindow.Instance.reportViewer.BindItems(true);
                    // Only the first collection of the matching type is updated; any later one
                    // with the same type is left alone.
                    break;
                }
            }
            else
            {
                GlobalKeptEventCollectionList[EventType.Max_RR].Clear();
                GlobalRRCollection.SetMaximum(CurrentBeatRefSample);
                currentValueTextBlock_.Text = BuildRrValueText();

                foreach (EventCollection eventCollection in GlobalEventCollectionList)
                {
                    if (eventCollection.eventType != EventType.Max_RR)
                    {
                        continue;
                    }

                    beatFound = true;
                    if (eventCollection.Count > 0)
                    {
                        beatFound = CheckBeatOut(eventCollection[0]);
                    }

                    CommonFunctions.RemoveEventColorVisual(eventCollection);
                    eventCollection.Add(GlobalRRCollection.GetMaximumRREvent());
                    eventCollection[0].print = beatFound;
                    ReplaceEventInSelectedCollections(eventCollection[0]);
                    MainWindow.Instance.reportViewer.BindItems(true);
                    break;
                }
            }

            // The shared refresh sequence runs after either branch.
            CommonFunctions.DisableDeletin(true);
            Nerves.KeepEvents();
            FillPreviewList();
            RefreshRRGraph(rrGraph);
            hrGraph.Refresh();
        }

        /// <summary>
        /// This is the minimum counterpart of RebuildMaximumEvents. It passes the kept Min
        /// collection to RemoveEventColorVisual instead of clearing it. Its HR branch clears the
        /// global collection explicitly before adding the new event. It finishes with
        /// CurrentEventClean rather than Nerves.KeepEvents and does not rebind the report viewer.
        /// </summary>
        private void RebuildMinimumEvents(object sender, RoutedEventArgs e)
        {
            bool beatFound;

            if (hrToggle.IsChecked != null && hrToggle.IsChecked.Value)
            {
                CommonFunctions.RemoveEventColorVisual(GlobalKeptEventCollectionList[EventType.Min_HR]);
                GlobalHRCollection.SetMinimum(CurrentBeatRefSample);
                currentValueTextBlock_.Text = BuildHrValueText();

                foreach (EventCollection eventCollection in GlobalEventCollectionList)
                {
                    if (eventCollection.eventType != EventType.Min_HR)
                    {
                        continue;
                    }

                    // As with the maximum, print defaults to true when the collection has no
                    // earlier event to check.
                    beatFound = true;
                    if (eventCollection.Count > 0)
                    {
                        beatFound = CheckBeatOut(eventCollection[0]);
                    }

                    eventCollection.Clear();
                    // The returned minimum event is cast to EventObj before it is stored.
                    eventCollection.Add((EventObj)GlobalHRCollection.GetMinimumHREvent());
                    eventCollection[0].print = beatFound;
                    ReplaceEventInSelectedCollections(eventCollection[0]);
                    break;
                }
            }
            else
            {
                CommonFunctions.RemoveEventColorVisual(GlobalKeptEventCollectionList[EventType.Min_RR]);
                GlobalRRCollection.SetMinimum(CurrentBeatRefSample);
                currentValueTextBlock_.Text = BuildRrValueText();

                foreach (EventCollection eventCollection in GlobalEventCollectionList)
                {
                    if (eventCollection.eventType != EventType.Min_RR)
                    {
                        continue;
                    }

                    beatFound = true;
                    if (eventCollection.Count > 0)
                    {
                        beatFound = CheckBeatOut(eventCollection[0]);
                    }

                    CommonFunctions.RemoveEventColorVisual(eventCollection);
                    eventCollection.Add((EventObj)GlobalRRCollection.GetMinimumRREvent());
                    eventCollection[0].print = beatFound;
                    ReplaceEventInSelectedCollections(eventCollection[0]);
                    break;
                }
            }

            CommonFunctions.DisableDeletin(true);
            CurrentEventClean();
            FillPreviewList();
            RefreshRRGraph(rrGraph);
            hrGraph.Refresh();
        }

        /// <summary>
        /// The toggle's Content is compared with two localized strings, and any other content
        /// selects ShowEnd. Because the first comparison casts Content to string, the content must
        /// be a string.
        /// </summary>
        private void SetShowModeFromToggle(object sender, RoutedEventArgs e)
        {
            if (((string)((ToggleButton)sender).Content).Equals(Resources2.StringTable.GetString(100190)))
            {
                ShowMode = ShowModes.ShowStart;
            }
            else if (((ToggleButton)sender).Content.Equals(Resources2.StringTable.GetString(100226)))
            {
                ShowMode = ShowModes.ShowPOI;
            }
            else
            {
                ShowMode = ShowModes.ShowEnd;
            }
        }

        private void ClearPreviewSelection(object sender, RoutedEventArgs e)
        {
            previewListBoxV2.UnselectAll();
        }

        private void EditSelectedLabel(object sender, RoutedEventArgs e)
        {
            // The label editor only works with exactly one selected preview item; none or several
            // selected items do nothing.
            if (previewListBoxV2.SelectedItems == null || previewListBoxV2.SelectedItems.Count != 1)
            {
                return;
            }

            EventObj eve = (EventObj)previewListBoxV2.SelectedItem;

            EditLabelWindow editLabelWindow = new EditLabelWindow(eve.label);
            editLabelWindow.Owner = MainWindow.Instance;
            editLabelWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog returns a nullable bool. Only an explicit false cancels, so a null result
            // still applies the label.
            bool? dresult = editLabelWindow.ShowDialog();

            if (dresult == false)
            {
                // On cancel the view is refreshed and no event is changed.
                RefreshAsync();
                return;
            }

            AddNote(eve, editLabelWindow.labelTextBox.Text);

            // Any event whose source is not User is marked as touched by the editor.
            if (GetEventSource(eve) != EventSources.User)
            {
                eve.eventSource = EventSources.Editor;
            }

            // The kept collection for the event's checked type is created on demand, so the
            // BinarySearch below always has a collection to search.
            if (!GlobalKeptEventCollectionList.ContainsKey(GetCheckedType(eve)))
            {
                GlobalKeptEventCollectionList.Add(GetCheckedType(eve), new EventCollection(GetCheckedType(eve)));
            }
            // BinarySearch returns the bitwise complement of the insertion point when the event is
            // not found. For example, -3 becomes index 2, which keeps the kept collection sorted.
            // If the event is found, the existing kept event gets eve.label as a note instead of
            // being inserted again.
            int index = GlobalKeptEventCollectionList[GetCheckedType(eve)].BinarySearch(eve);
            if (index >= 0)
            {
                AddNote(GlobalKeptEventCollectionList[GetCheckedType(eve)][index], eve.label);
            }
            else
            {
                GlobalKeptEventCollectionList[GetCheckedType(eve)].Insert(~index, eve);
            }

            CommonFunctions.DisableDeletin(true);
            CurrentEventClean();
            RefreshAsync();
        }

        private void UpdatePreviewForSelection(object sender, RoutedEventArgs e)
        {
            // Only the VPB and SVE selections rebuild the preview list on this event.
            if (SelectedEvent == EventType.VPB || SelectedEvent == EventType.SVE)
            {
                FillPreviewList();
            }
        }

        /// <summary>
        /// The SVE-to-AFib convert button and its separator are shown and enabled only while
        /// Atrial_Fibrillation is selected; every other type collapses and disables them.
        /// </summary>
        private void UpdateConvertButtonVisibility()
        {
            if (SelectedEvent != EventType.Atrial_Fibrillation)
            {
                separatorConvertSVEToNAFIB.Visibility = Visibility.Collapsed;
                buttonConvertSVEToNAFIB.Visibility = Visibility.Collapsed;
                buttonConvertSVEToNAFIB.IsEnabled = false;
                return;
            }

            separatorConvertSVEToNAFIB.Visibility = Visibility.Visible;
            buttonConvertSVEToNAFIB.Visibility = Visibility.Visible;
            buttonConvertSVEToNAFIB.IsEnabled = true;
        }

        private void BeginPreviewProcessing(object sender, RoutedEventArgs e)
        {
            // With at least one preview item, ApplyAnnotationChanges runs through the
            // PleaseWaitShader. An empty preview list shows a warning message box instead.
            if (previewListBoxV2.Items.Count >= 1)
            {
                MainWindow.PleaseWaitShader.RunSynchronously(new Action(ApplyAnnotationChanges), false);
                return;
            }

            MessageBox.Show(Resources2.StringTable.GetString(100258), Resources2.StringTable.GetString(100336), MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        private void ApplyAfibAnnotationChanges()
        {
            // The pending flag is cleared before the AFib kept collection annotations are
            // rewritten by the changer with the three flags (true, true, false).
            annotationsPending = false;
            AnnotationTransitionChanger annotationTransitionChanger = new AnnotationTransitionChanger();
            annotationTransitionChanger.ChangeGlobalKeptAFIBCollectionEventAnnotations(true, true, false);
        }

        private void RefreshStrips()
        {
            stripViewer.RenderStrips();
        }

        /// <summary>
        /// First every list item's IsModified flag is reset. Then each global collection whose
        /// ModifiedValue is not -1 is pushed onto the first list item of its type. A value of -1
        /// marks a collection without a modified count.
        /// </summary>
        private void CommitModifiedEvents()
        {
            List<EventCollection> modifiedCollections = new List<EventCollection>();

            ClearModifiedFlags();

            foreach (EventCollection eventCollection in GlobalEventCollectionList)
            {
                if (eventCollection.ModifiedValue == -1)
                {
                    continue;
                }

                modifiedCollections.Add(eventCollection);
            }

            foreach (EventCollection eventCollection in modifiedCollections)
            {
                ApplyModifiedValues(eventCollection);
            }
        }

        private void ClearModifiedFlags()
        {
            foreach (EventListView eventItem in eventItems)
            {
                eventItem.IsModified = false;
            }
        }

        private void ApplyModifiedValues(EventCollection eventCollection)
        {
            // A collection with no list item of its type is skipped, so its modified value is not
            // shown anywhere.
            EventListView eventItem = FindFirstEventOfType(eventCollection.eventType);

            if (eventItem == null)
            {
                return;
            }

            // The item is flagged as modified, given the collection's modified count, and the
            // study total is then updated from the same collection.
            MarkEventForPrint(eventItem);
            SetEventValue(eventItem, eventCollection.ModifiedValue);
            SetModifiedStudyTotal(eventCollection);
        }

        private void SetEventValue(EventListView eventItem, int value)
        {
            eventItem.EventsNumber = value;
        }

        private void MarkEventForPrint(EventListView eventItem)
        {
            eventItem.IsModified = true;
        }

        /// <summary>
        /// The filter object holds the event type, and its MatchesEventType method is the
        /// predicate; FirstOrDefault returns null when no list item matches.
        /// </summary>
        private EventListView FindFirstEventOfType(EventType eventType)
        {
            EventTypeFilter filter = new EventTypeFilter();
            filter.eventType = eventType;

            return eventItems.Where(filter.MatchesEventType).FirstOrDefault();
        }

        /// <summary>
        /// This returns false for nine types (All, the four HR/RR extremes, Symptoms_Button,
        /// UserDefined, Custom and Selected) and true for every other event type.
        /// </summary>
        private bool IsDerivedEventType(EventType eventType)
        {
            if (eventType == EventType.All ||
                eventType == EventType.Max_HR ||
                eventType == EventType.Min_HR ||
                eventType == EventType.Max_RR ||
                eventType == EventType.Min_RR ||
                eventType == EventType.Symptoms_Button ||
                eventType == EventType.UserDefined ||
                eventType == EventType.Custom ||
                eventType == EventType.Selected)
            {
                return false;
            }

            return true;
        }
    }
}
