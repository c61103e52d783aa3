/*
 * Manages the event-type list, the preview list of one type's occurrences, and the RR/HR value
 * navigation buttons. ReloadEventCollections reinitializes the global event collections and
 * rebuilds eventItems, with one summary per event type and its occurrence count.
 * SelectLastEventType picks an entry in EventsList, FillPreviewList copies the occurrences of
 * SelectedEvent into eventObjects (the ItemsSource of previewListBoxV2), and RestoreSelectionIndex
 * reselects the remembered row. Clear empties this state and can keep eventTypeIndex for a later
 * restore. Each navigation handler acts on the HR graph when hrToggle is checked, otherwise on the
 * global RR collection, and then rewrites currentValueTextBlock_.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Tools;
using VALLEVEX.Controls;
using System.Diagnostics;
using EventGroups;

namespace VALLEVEX.Viewers
{
    /// <summary>
    /// Interaction logic for EventViewer.xaml
    /// </summary>
    /// 

  public partial  class EventViewer : UserControl
    {
        /// <summary>
        /// Prefers the remembered eventType2, but only if it has occurrences; otherwise it falls
        /// back to the first list entry with occurrences. For example, if eventType2 is listed with
        /// EventsNumber 0, result is reset to false and the fallback loop runs. If no entry has
        /// occurrences, the selection stays null because it was cleared first.
        /// </summary>
        public void SelectLastEventType()
        {
          EventsList.SelectedItem = null;
          bool result = false;
          foreach (var SelectedEvt in EventsList.Items)
          {
              // The items are expected to be EventListView summaries, each built by
              // BuildEventSummaries.
              if ((SelectedEvt as EventListView).EventTypeValue == eventType2)
              {
                  result = true;
                  if ((SelectedEvt as EventListView).EventsNumber > 0)
                      EventsList.SelectedItem = SelectedEvt;
                  else
                      result = false;
                  // Only the first entry of the remembered type is considered, whether or not it
                  // was selected.
                  break;
              }
          }
          if (!result)
          {
              // fall back on the first event type that has occurrences
              foreach (var SelectedEvt in EventsList.Items)
              {
                  if ((SelectedEvt as EventListView).EventsNumber > 0)
                  {
                      EventsList.SelectedItem = SelectedEvt;
                      break;
                  }
              }
          }
          EventsList.ScrollIntoView(EventsList.SelectedItem);
        }
       
        // restore the last selected index of the preview list
        void RestoreSelectionIndex()
        {
            if (previewListBoxV2.Items.Count > 0)
            {
                // Clamps the saved index into the current item range. For example, with 5 items,
                // -1 becomes 0 and 7 becomes 4. An empty list leaves both the index and the
                // selection untouched.
                eventTypeIndex = eventTypeIndex < 0 ? 0 : eventTypeIndex;
                eventTypeIndex = eventTypeIndex < previewListBoxV2.Items.Count ? eventTypeIndex : previewListBoxV2.Items.Count - 1;
                previewListBoxV2.SelectedIndex = eventTypeIndex;
                // Raises a synthetic mouse-down on the restored row, so that row-level mouse
                // handlers react as if the user had clicked it.
                SimulatePreviewItemMouseDown();
            }
        }

        /// <summary>
        /// Clear Event View
        /// </summary>
        internal void Clear(bool KeepLastSelections)
        {
            // The layout is saved under the current SelectedEvent before that value is reset
            // further down, so this call must come first.
            SaveLayoutSettings(SelectedEvent);
            if (KeepLastSelections)
            {
                // Kept so that RestoreSelectionIndex can later reselect the same row, clamped to
                // the new item count.
                eventTypeIndex = previewListBoxV2.SelectedIndex; //Save last selected index
            }
            else 
            {
                // Forgets the remembered type and row; RestoreSelectionIndex turns -1 into 0.
                eventType2 = EventType.Not_Event; //reset
                eventTypeIndex = -1;
            }
            // The list is detached before the old collection is cleared and replaced, and is then
            // bound to the fresh empty collection so that later fills reach the screen.
            previewListBoxV2.ItemsSource = null;
            eventObjects.Clear();
            eventObjects = new ObservableCollection<EventObj>();
            previewListBoxV2.ItemsSource = eventObjects;
            eventItems.Clear(); // clear all admitted event types 
            SelectedEvent = EventType.Not_Event;
            GC.Collect();
        }

        /// <summary>
        /// Reload the global event collections and the event types list 
        /// </summary>
        private void ReloadEventCollections(object sender, EventArgs e)
        {
            // Order matters: the global collections are rebuilt first, so the summaries below see
            // the new counts. The clear before the build keeps each type from appearing twice.
            VALLEVEX.Data.Static.Collections.InitializeEventCollections();
            ClearEventSummaries();
            BuildEventSummaries();
            CommitModifiedEvents();
        }

        /// <summary>
        /// Clear the Event types collections 
        /// </summary>
        private void ClearEventSummaries()
        {
            eventItems.Clear();
        }

        /// <summary>
        /// Create events Cell 
        /// </summary>
        private void BuildEventSummaries()
        {
            // Adds one summary per global collection, with its type and Count; collections of type
            // Not_Event are skipped and never listed.
            foreach (EventCollection eC in VALLEVEX.Data.Static.Collections.GlobalEventCollectionList)
            {
                //dont show ("not an event") 
                if (eC.eventType == EventType.Not_Event) continue;
                eventItems.Add(new EventListView(eC.eventType, eC.Count));
            }
        }

        public void InitializeEventsCollectionsAndListView()
        {
             DispatherMessageBox.Show(Application.Current.FindResource(@"I0037n") as string);
        }

        // Fill in the list with new events occurences for the selected  event type
        public void FillPreviewList()
        {
            string text;

            // Entry and exit traces are written at one indent level. The finally block unindents
            // even if filling throws, which keeps later trace output aligned.
            Trace.Indent();
            text = Application.Current.TryFindResource(@"I03037b") as string;
            text = string.Format(text, "FillPreviewList()", "->");
            Trace.WriteLine(text);

            var timer = Stopwatch.StartNew();

            text = Application.Current.TryFindResource(@"I03037b") as string;
            text = string.Format(text, "FillPreviewList()", "->" + SelectedEvent.ToString());
            Trace.WriteLine(text);

            try
            {
                foreach (EventCollection eC in VALLEVEX.Data.Static.Collections.GlobalEventCollectionList)
                {
                    // Only the first collection whose type matches SelectedEvent is copied. If
                    // none matches, eventObjects and the list keep their previous contents.
                    if (eC.eventType == SelectedEvent)
                    {
                        // The selection is cleared before the items are replaced, so no removed
                        // object stays selected.
                        previewListBoxV2.SelectedItems.Clear();
                        eventObjects.Clear();
                        // BeginInit/EndInit bracket the bulk add of occurrences into the bound
                        // collection.
                        previewListBoxV2.BeginInit();
                        foreach (EventObj eo in eC)
                        {
                            eventObjects.Add(eo);// will update list with notification
                        }
                        previewListBoxV2.EndInit();
                        break;
                    }

                }
            }
            finally
            {
                // The exit trace reports the elapsed stopwatch time in milliseconds for the
                // selected type.
                text = Application.Current.TryFindResource(@"I0037c") as string;
                text = string.Format(text, "FillPreviewList()", "<-" + SelectedEvent.ToString() + " Done in = " + timer.ElapsedMilliseconds.ToString() + "ms");
                Trace.WriteLine(text);

                text = Application.Current.TryFindResource(@"I03037b") as string;
                text = string.Format(text, "FillPreviewList()", "<-");
                Trace.WriteLine(text);
                Trace.Unindent();
            }
        }

        // Show the selected events 
        private void UpdateSelectedCollection()
        {
            // Drops the report document and then forces a full collection through
            // GC.GetTotalMemory(true) before the playlist is rebuilt.
            MainWindow.Instance.reportViewer.documentViewer.Document = null;
            GC.GetTotalMemory(true);

            EventCollection selectedCollection = null;
            foreach (EventCollection eC in VALLEVEX.Data.Static.Collections.GlobalEventCollectionList)
            {
                if (eC.eventType == EventType.Selected)
                {
                    selectedCollection = eC;
                    break;
                }
            }

            // selectedCollection remains null when no global collection has type Selected, and it
            // is passed on as is.
            MainWindow.ReloadPlayList(selectedCollection);
            UpdateEventCounts();
            RefreshAsync();
        }

        // Toggle events
        private void UncheckRrToggle(object sender, RoutedEventArgs e)
        {
            // Null checks cover handlers that fire while the named toggle field is still
            // unassigned.
            if (this.rrToggle != null)
                this.rrToggle.IsChecked = false;
        }
        private void UncheckHrToggle(object sender, RoutedEventArgs e)
        {
            if (this.hrToggle != null)
                this.hrToggle.IsChecked = false;
        }

        /// <summary>
        /// Switches the display to RR mode by checking rrToggle and showing the current RR value.
        /// </summary>
        private void RefreshRrToggleAndValue(object sender, RoutedEventArgs e)
        {
            if (this.hrToggle != null)
            {
                this.rrToggle.IsChecked = true;
                this.currentValueTextBlock_.Text = BuildRrValueText();
            }
        }

        private void ShowHrSelection(object sender, RoutedEventArgs e)
        {
            if (this.rrToggle != null)
            {
                this.hrToggle.IsChecked = true;
                this.currentValueTextBlock_.Text = BuildHrValueText();
            }
        }
 
        // navigation move forward 
        private void OnNextRrClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so the RR branch runs for both false and null. NextHR and
            // NextRR take true to move forward; the backward handler passes false.
            if (this.hrToggle.IsChecked == true)
            {
                hrGraph.NextHR(true);
                this.currentValueTextBlock_.Text = BuildHrValueText();
            }
            else
            {
                rrGraph.NextRR(true);
                this.currentValueTextBlock_.Text = BuildRrValueText();
            }
        }

        // navigation move backward 
        private void OnPreviousRrClick(object sender, RoutedEventArgs e)
        {
            if (this.hrToggle.IsChecked == true)
            {
                hrGraph.NextHR(false);
                this.currentValueTextBlock_.Text = BuildHrValueText();
            }
            else 
            {
                rrGraph.NextRR(false);
                this.currentValueTextBlock_.Text = BuildRrValueText();
            }
        }

        private void OnMaxRrEventClick(object sender, RoutedEventArgs e)
        {
            if (this.hrToggle.IsChecked == true)
            {
                // In HR mode the graph moves itself. In RR mode, below, the position is set
                // through CurrentBeatRefSample from the global RR collection, and the text is then
                // read back from that collection.
                this.hrGraph.MaxHREvent();
                this.currentValueTextBlock_.Text = BuildHrValueText();
            }
            else 
            {
                // Force Sync 
                CurrentBeatRefSample = VALLEVEX.Data.Static.Collections.GlobalRRCollection.GetMaxRREventIndex(false);
                this.currentValueTextBlock_.Text = BuildRrValueText();
            }
        }

        private void OnMinRrEventClick(object sender, RoutedEventArgs e)
        {
            if (this.hrToggle.IsChecked == true)
            {
                this.hrGraph.MinHREvent();
                this.currentValueTextBlock_.Text = BuildHrValueText();
            }
            else
            {
                // Force Sync 
                CurrentBeatRefSample = VALLEVEX.Data.Static.Collections.GlobalRRCollection.GetMinRREventIndex(false);
                this.currentValueTextBlock_.Text = BuildRrValueText();
            }
        }

        private void OnMaxHrValueClick(object sender, RoutedEventArgs e)
        {
            if (this.hrToggle.IsChecked == true)
            {
                this.hrGraph.MaxHR();
                this.currentValueTextBlock_.Text = BuildHrValueText();
            }
            else
            {
                // Force Sync 
                CurrentBeatRefSample = VALLEVEX.Data.Static.Collections.GlobalRRCollection.GetMaxRR(true);
                this.currentValueTextBlock_.Text = BuildRrValueText();
            }
        }

        private void OnMinRrValueClick(object sender, RoutedEventArgs e)
        {
            if (this.hrToggle.IsChecked == true)
            {
                this.hrGraph.MinHR();
                this.currentValueTextBlock_.Text = BuildHrValueText();
            }
            else
            {
                // Force Sync 
                CurrentBeatRefSample = VALLEVEX.Data.Static.Collections.GlobalRRCollection.GetMinRR(true);
                this.currentValueTextBlock_.Text = BuildRrValueText();
            }
        }

        private string BuildRrValueText()
        {
            string text;
            // display the current RR 
            text = Application.Current.TryFindResource(@"I0188a") as string;
            // The format resource receives four arguments: the "RR:" label, a localized resource,
            // the current RR in milliseconds read in the forward direction, and the millisecond
            // unit resource.
            text = string.Format(text, "RR:", Application.Current.TryFindResource(@"I0187d") as string, VALLEVEX.Data.Static.Collections.GlobalRRCollection.GetCurrentRR (isReverseWay: false).rrInMs.ToString()
              , Application.Current.TryFindResource(@"I0185b")/* milliseconds */ );
            return text;
        }
         
         private string BuildHrValueText()
        {
            string text;
            // display the current HR 
             text = string.Format(Application.Current.TryFindResource(@"I0188a") as string, 
              "HR:",
              Application.Current.TryFindResource(@"I0187c") as string, 
              VALLEVEX.Data.Static.Collections.GlobalHRCollection.GetCurrentHR()?.hr.ToString(), 
              LocalizationHelper.GetLocalizedValue(
                 Application.Current.TryFindResource(@"I0185a") as string, 
                 Application.Current.TryFindResource(@"I0187d") as string)
              );

            return text;
        }

        private void OnNoOpClick(object sender, RoutedEventArgs e)
        {
        }

        // move to the next occurrence, stay on the last one
        private void OnPreviewSelectClick(object sender, RoutedEventArgs e)
        {
            // MoveCurrentToNext returns false once it passes the end; the current item is then put
            // back on the last one. For example, with 3 items at position 2, Next fails and the
            // current item returns to position 2.
            if (!previewListBoxV2.Items.MoveCurrentToNext())
                previewListBoxV2.Items.MoveCurrentToLast();
        }

        // move to the previous occurrence, stay on the first one
        private void OnPreviewUnselectClick(object sender, RoutedEventArgs e)
        {
            // Mirror of the forward case: stepping before the first item returns false and the
            // current item goes back to the first one.
            if (!previewListBoxV2.Items.MoveCurrentToPrevious())
                previewListBoxV2.Items.MoveCurrentToFirst();
        }

        private void OnPreviewClearClick(object sender, RoutedEventArgs e)
        {
            previewListBoxV2.Items.MoveCurrentToFirst();
        }

        private void OnPreviewLastClick(object sender, RoutedEventArgs e)
        {
            previewListBoxV2.Items.MoveCurrentToLast();
        }

        internal void SimulatePreviewItemMouseDown()
        {
            DependencyObject obj;
            ListBoxItem container;
            // Acts only when a row is selected and its container has been generated.
            // ContainerFromIndex returns null for rows whose containers are not realized, and
            // those are skipped.
            if (previewListBoxV2.SelectedIndex > -1)
            {
                obj = previewListBoxV2.ItemContainerGenerator.ContainerFromIndex(previewListBoxV2.SelectedIndex);
                if (obj != null)
                {
                    container = obj as ListBoxItem;
                    // Because Handled is already true when the event is raised, only handlers
                    // registered to receive handled events are invoked.
                    var param = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                    {
                        RoutedEvent = Mouse.MouseDownEvent,
                        Source = container,
                        Handled = true,
                    };

                    container.RaiseEvent(param);
                }
            }
        }

        private void OnPreviewListPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A plain left click on a non-empty list with a selection clears that selection first,
            // so the click starts a new single selection. Ctrl and Shift are let through so that
            // the list can extend a multiple selection.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (previewListBoxV2.Items.Count <= 0)
                return;

            if (previewListBoxV2.SelectedItems.Count <= 0)
                return;

            //if shift or ctrl preserve multiple selection 
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                return;

            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                return;

            previewListBoxV2.UnselectAll();
        }

       
    } // end class
    
} // end namespace
