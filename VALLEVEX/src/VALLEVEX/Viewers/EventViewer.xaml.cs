/*
 * Part of a WPF control for reviewing recorded events by type, with a per-type layout that is
 * remembered between switches. When the event type property changes, ApplyEventTypeChange saves
 * the layout of the old type, refills the preview list, loads the stored layout of the new type,
 * and then sets toolbars, HR/RR graph state, the refine button and the sort choices for that type.
 * Layouts live in IOSettingsSerializer.Settings.EventsLayout as one separator-joined string per
 * event type name, with channel visibility packed into an int bit mask. Other handlers forward
 * dependency property changes as PropertyChanged, defer work to the dispatcher, and select the
 * preview item once its container exists.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

using VALLEVEX.Data;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.Viewers.Graphs;
using VALLEVEX.Viewers.StripViewer;
using VALLEVEX.IO.Serialization;
using VALLEVEX.IO;
using VALLEVEX.IO.Serialization.DefaultSettings;
using SmartWeakEvent;


namespace VALLEVEX.Viewers {
    /// <summary>
    ///     Interaction logic for EventViewer.xaml
    /// </summary>
    public partial class EventViewer : UserControl {
        #region Events

        #region PropertyChanged

        /// <summary>
        /// Handlers are held in propertyChangedEvent rather than a plain delegate field;
        /// OnPropertyChanged raises through it for every dependency property change on this
        /// control.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add { this.propertyChangedEvent.Add(value); }
            remove { this.propertyChangedEvent.Remove(value); }
        }

        #endregion

        #endregion

        #region Properties

        #region DependencyProperties

        /// <summary>
        ///     Property to access and manipulate the visible channels list
        /// </summary>
        public List<bool> VisibleChannelsList {
            // The getter casts, so the stored value must be a List<bool> or null.
            get { return (List<bool>)GetValue(VisibleChannelsListProperty); }
            set { SetValue(VisibleChannelsListProperty, value); }
        }

        /// <summary>
        /// Change callback for the event type property. Saving has to come before eventType2 and
        /// the layout change, so the values still on screen are filed under the old type; the
        /// stored layout of the new type is then loaded before the type-specific toolbar setup
        /// below.
        /// </summary>
        static void ApplyEventTypeChange(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var instance = d as EventViewer;
            EventType OldValue = (EventType)e.OldValue;
            EventType NewValue = (EventType)e.NewValue;

            instance.SaveLayoutSettings(OldValue);

            // Not_Event stops after the save: the old type's layout is stored, but eventType2, the
            // preview list and all controls keep their previous state.
            if (NewValue == EventType.Not_Event) {
                return;
            }

            instance.eventType2 = NewValue;
            instance.FillPreviewList();
            instance.LoadLayoutSettings(NewValue);

            // Single-beat and extreme-value types, plus Selected and All, disable the sort combo;
            // every other type enables it. The sort list itself is replaced further down for all
            // types.
            switch (NewValue) {
                case EventType.VPB:
                case EventType.Paced_Beat:
                case EventType.Max_HR:
                case EventType.Max_RR:
                case EventType.Min_HR:
                case EventType.Min_RR:
                case EventType.Couplet_VPB:
                case EventType.Triplet_VPB:
                case EventType.Selected:
                case EventType.All:
                    instance.sortCombo.IsEnabled = false;
                    break;

                default:
                    instance.sortCombo.IsEnabled = true;
                    break;
            }

            switch (NewValue) {
                #region Min_HR || Max_RR || Min_RR || Max_HR

                // HR/RR extremes are viewed one event at a time, so the rows/columns selector is
                // disabled and the control toolbar replaces the HR/RR toolbar. The toggles are set
                // so the graph matching the measure (HR or RR) is checked.
                case EventType.Min_HR:
                case EventType.Max_RR:
                case EventType.Min_RR:
                case EventType.Max_HR:
                    instance.RowColSelector.IsEnabled = false;

                    if (NewValue == EventType.Max_HR || NewValue == EventType.Min_HR) {
                        instance.rbtnPrev.ToolTip = LocalizationHelper.GetLocalizedValue("PreviousEvent", "ittk_Review");
                        instance.rbtnNext.ToolTip = LocalizationHelper.GetLocalizedValue("NextEvent", "ittk_Review");
                        instance.GraphsToolbarHRRR.Visibility = Visibility.Collapsed;
                        instance.GraphsToolbarControls.Visibility = Visibility.Visible;
                        instance.hrToggle.IsChecked = true;
                        instance.rrToggle.IsChecked = false;

                        // Only the button matching the extreme being viewed is shown: Set Maximum
                        // for Max_HR, Set Minimum for Min_HR.
                        if (NewValue == EventType.Max_HR) {
                            instance.hrGraph.MaxHREvent();
                            instance.currentValueTextBlock_.Text = instance.BuildHrValueText();
                            instance.btnSetMaximum.Visibility = Visibility.Visible;
                            instance.btnSetMinimum.Visibility = Visibility.Collapsed;
                        }
                        else {
                            instance.hrGraph.MinHREvent();
                            instance.currentValueTextBlock_.Text = instance.BuildMinHrValueText();
                            instance.btnSetMaximum.Visibility = Visibility.Collapsed;
                            instance.btnSetMinimum.Visibility = Visibility.Visible;
                        }
                    }
                    else {
                        instance.rbtnPrev.ToolTip = LocalizationHelper.GetLocalizedValue("PreviousEvent", "ittk_Review");
                        instance.rbtnNext.ToolTip = LocalizationHelper.GetLocalizedValue("NextEvent", "ittk_Review");
                        instance.GraphsToolbarHRRR.Visibility = Visibility.Collapsed;
                        instance.GraphsToolbarControls.Visibility = Visibility.Visible;
                        instance.hrToggle.IsChecked = false;
                        instance.rrToggle.IsChecked = true;

                        if (NewValue == EventType.Max_RR) {
                            // RR extremes position by sample rather than through the HR graph:
                            // CurrentBeatRefSample is taken from the index the global RR
                            // collection returns for its maximum (and below, minimum) event.
                            instance.CurrentBeatRefSample = VALLEVEX.Data.Static.Collections.GlobalRRCollection.GetMaxRREventIndex(true);
                            instance.currentValueTextBlock_.Text = instance.BuildRrValueText();
                            instance.btnSetMaximum.Visibility = Visibility.Visible;
                            instance.btnSetMinimum.Visibility = Visibility.Collapsed;
                        }
                        else {
                            instance.CurrentBeatRefSample = VALLEVEX.Data.Static.Collections.GlobalRRCollection.GetMinRREventIndex(true);
                            instance.currentValueTextBlock_.Text = instance.BuildRrValueText();
                            instance.btnSetMaximum.Visibility = Visibility.Collapsed;
                            instance.btnSetMinimum.Visibility = Visibility.Visible;
                        }
                    }

                    break;

                #endregion

                // All other types restore the rows/columns selector and the HR/RR toolbar, undoing
                // the setup applied for the extreme-value types.
                default:
                    instance.RowColSelector.IsEnabled = true;
                    instance.GraphsToolbarHRRR.Visibility = Visibility.Visible;
                    instance.GraphsToolbarControls.Visibility = Visibility.Collapsed;
                    break;
            }

            // Graphs are refreshed only after the toolbars and toggles are set, and eventTypeIndex
            // is reset to -1 for the newly chosen type.
            instance.RefreshGraphs();
            instance.eventTypeIndex = -1;

            // SVE, SVE_Run and Couplet_SVE get the refine button and Prematurity sorting: SVE adds
            // RR, Couplet_SVE has only Chronological and Prematurity, and SVE_Run adds Duration
            // and HeartRate.
            if (NewValue == EventType.SVE || NewValue == EventType.SVE_Run || NewValue == EventType.Couplet_SVE) {
                instance.refineButton.Visibility = Visibility.Visible;
                instance.refineButton.IsEnabled = true;
                instance.separatorBeforeRefineButton.Visibility = Visibility.Visible;

                switch (NewValue) {
                    case EventType.SVE:
                        instance.ReviewSortingList = new ObservableCollection<SortModes> { SortModes.Chronological, SortModes.RR, SortModes.Prematurity };
                        break;

                    case EventType.Couplet_SVE:
                        instance.ReviewSortingList = new ObservableCollection<SortModes> { SortModes.Chronological, SortModes.Prematurity };
                        break;

                    default:
                        instance.ReviewSortingList = new ObservableCollection<SortModes> { SortModes.Chronological, SortModes.Duration, SortModes.HeartRate, SortModes.Prematurity };
                        break;
                }
            }
            else {
                // Hidden rather than Collapsed keeps the space of the button and separator in the
                // toolbar layout.
                instance.refineButton.Visibility = Visibility.Hidden;
                instance.refineButton.IsEnabled = false;
                instance.separatorBeforeRefineButton.Visibility = Visibility.Hidden;
                instance.ReviewSortingList = new ObservableCollection<SortModes> { SortModes.Chronological, SortModes.Duration, SortModes.HeartRate };
            }

            // ReviewSortingList raises no change notification, so the combo only sees the new list
            // through this explicit ItemsSource assignment.
            instance.sortCombo.ItemsSource = instance.ReviewSortingList;
        }
        #endregion

        #region Oridinary

        /// <summary>
        /// Plain CLR property over availableSortModes; setting it does not update any bound
        /// control.
        /// </summary>
        public ObservableCollection<SortModes> ReviewSortingList {
            get {
                return this.availableSortModes;
            }

            set {
                this.availableSortModes = value;
            }
        }

        #endregion
        #endregion

        #region Member functions

        #region Save/Load Visualizer settings

        /// <summary>
        /// Serializes the current layout as eight fields in fixed order: rows, columns, scale,
        /// gain, show mode, view mode, sort mode and channel mask. LoadLayoutSettings reads them
        /// back by position, so the order must stay in step with it. The layout dictionary is
        /// created on first save.
        /// </summary>
        void SaveLayoutSettings(EventType eType) {
            Trace.WriteLine(string.Format("Saving settings for: {0}", eType));
            var ci = CultureInfo.InvariantCulture;

            if (IOSettingsSerializer.Settings.EventsLayout == null) {
                IOSettingsSerializer.Settings.EventsLayout = new SerializableStringDictionary();
            }

            var builder = new StringBuilder();
            builder.Append(RowColSelector.SelectedRows).Append(Characters.Separator);
            builder.Append(RowColSelector.SelectedColumns).Append(Characters.Separator);
            // Scale and Gain are written with the invariant culture so LoadLayoutSettings, which
            // parses with the invariant culture, reads the same number on any system locale.
            builder.Append(Scale.ToString(ci)).Append(Characters.Separator);
            builder.Append(Gain.ToString(ci)).Append(Characters.Separator);
            builder.Append(this.ShowMode).Append(Characters.Separator);
            builder.Append(ViewMode.ToString()).Append(Characters.Separator);
            builder.Append(this.SortMode);

            var settingsString = builder.ToString();

            // Channel i becomes bit i of one int. Example: channels [true, false, true] set bits 0
            // and 2, giving 5.
            var channelBits = new BitArray(channelsSelector.ChannelsList.ToArray());
            var channelWords = new int[1];
            channelBits.CopyTo(channelWords, 0);
            settingsString = settingsString + Characters.Separator + channelWords[0].ToString();

            // One entry per event type name: an existing entry is overwritten, otherwise one is
            // added.
            if (IOSettingsSerializer.Settings.EventsLayout.ContainsKey(eType.ToString())) {
                IOSettingsSerializer.Settings.EventsLayout[eType.ToString()] = settingsString;
            }
            else {
                IOSettingsSerializer.Settings.EventsLayout.Add(eType.ToString(), settingsString);
            }
        }

        /// <summary>
        /// Returns without change when there is no dictionary, no entry for the type, or the entry
        /// does not split into exactly eight fields. Any exception is logged and swallowed, and
        /// fields already applied before it stay applied.
        /// </summary>
        void LoadLayoutSettings(EventType eType) {
            Trace.WriteLine(string.Format("Loading settings from local storage for: {0}", eType));
            try {
                if (IOSettingsSerializer.Settings.EventsLayout != null) {
                    if (!IOSettingsSerializer.Settings.EventsLayout.ContainsKey(eType.ToString())) {
                        return;
                    }

                    var nst = NumberStyles.Any;
                    var ci = CultureInfo.InvariantCulture;
                    var parameters = IOSettingsSerializer.Settings.EventsLayout[eType.ToString()].Split(new char[] { '|' });
                    int parsedInt = 0;
                    double parsedDouble = 0.0;

                    if (parameters.Length != 8) {
                        return;
                    }

                    // TryParse sets its output to 0 on failure, and that 0 is still assigned, so
                    // an unreadable number becomes 0 rows, columns, scale or gain.
                    int.TryParse(parameters[0], nst, ci, out parsedInt);
                    RowColSelector.SelectedRows = parsedInt;

                    int.TryParse(parameters[1], nst, ci, out parsedInt);
                    RowColSelector.SelectedColumns = parsedInt;

                    double.TryParse(parameters[2], nst, ci, out parsedDouble);
                    Scale = parsedDouble;

                    double.TryParse(parameters[3], nst, ci, out parsedDouble);
                    Gain = parsedDouble;

                    // The enum fields are applied only when the text names a defined member;
                    // otherwise the current mode is kept. The name match in Enum.IsDefined is
                    // case-sensitive.
                    if (Enum.IsDefined(typeof(ShowModes), parameters[4])) {
                        ShowMode = (ShowModes)Enum.Parse(typeof(ShowModes), parameters[4]);
                    }

                    if (Enum.IsDefined(typeof(ViewModes), parameters[5])) {
                        ViewMode = (ViewModes)Enum.Parse(typeof(ViewModes), parameters[5]);
                    }

                    if (Enum.IsDefined(typeof(SortModes), parameters[6])) {
                        SortMode = (SortModes)Enum.Parse(typeof(SortModes), parameters[6]);
                    }

                    // Decodes the mask for as many channels as the selector has now. Example: 5
                    // with three channels gives [true, false, true].
                    int.TryParse(parameters[7], nst, ci, out parsedInt);
                    var channelBits = new System.Collections.BitArray(new int[] { parsedInt });

                    var enabledChannels = new List<bool>(this.channelsSelector.ChannelsList.Count);
                    bool hasEnabledChannel = false;

                    for (int i = 0; i < this.channelsSelector.ChannelsList.Count; i++) {
                        enabledChannels.Add(channelBits[i]);
                        hasEnabledChannel |= channelBits[i];
                    }

                    // A mask with no bits set (for example 0 from a failed parse) would hide every
                    // channel, so channel 0 is forced on.
                    if (enabledChannels.Count > 0 && !hasEnabledChannel) {
                        enabledChannels[0] = true;
                    }

                    // A new list is assigned rather than the existing one mutated, so the
                    // selector's setter runs.
                    this.channelsSelector.ChannelsList = enabledChannels;
                }
            }
            catch (Exception x) {
                Trace.WriteLine("Exception reading settings from EventsLayout: " + x.Message);
            }
        }
        #endregion

        #region DependencyObject members

        /// <summary>
        /// Each dependency property change is reported as PropertyChanged with the property's name,
        /// before the base handling runs.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            this.propertyChangedEvent.Raise(this, new PropertyChangedEventArgs(e.Property.Name));
            base.OnPropertyChanged(e);
        }
        #endregion

        #region Loaded/render events


        /// <summary>
        /// Builds event summaries once: only when eventItems exists but is empty and the global
        /// event collection list has at least one entry. Later Loaded events find eventItems filled
        /// and return.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e) {
            if (this.eventItems == null || VALLEVEX.Data.Static.Collections.GlobalEventCollectionList == null) {
                return;
            }

            if (this.eventItems.Count != 0 || VALLEVEX.Data.Static.Collections.GlobalEventCollectionList.Count == 0) {
                return;
            }

            this.BuildEventSummaries();
        }

        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
        }
        #endregion

        #region ChannelsCollection

        private void OnCurrentChanging(object sender, System.ComponentModel.CurrentChangingEventArgs e) {
            Trace.WriteLine(e.ToString());
        }
        #endregion

        #region Deferred property changes

        /// <summary>
        /// The change is wrapped in DeferredPropertyChange and its Apply is queued on the
        /// application dispatcher, so it runs after the current handler and the property system
        /// call that raised it have returned.
        /// </summary>
        private void OnPropertyChangedDeferred(object sender, DependencyPropertyChangedEventArgs e) {
            var change = new DeferredPropertyChange();
            change.Args = e;
            change.Owner = this;
            Application.Current.Dispatcher.BeginInvoke(new Action(change.Apply), new object[0]);
        }
        #endregion

        #region PreviewHandling

        /// <summary>
        /// Acts only once the generator reports ContainersGenerated and then unsubscribes, so the
        /// selection runs a single time per subscription. Queuing at Input priority lets pending
        /// Render and Loaded work run first.
        /// </summary>
        private void OnContainersGenerated(object sender, EventArgs e) {
            if (this.previewListBoxV2.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
                this.previewListBoxV2.ItemContainerGenerator.StatusChanged -= OnContainersGenerated;
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(SelectPreviewItem));
            }
        }

        /// <summary>
        /// Does nothing when no item is selected or the strip canvas has focus, so keyboard focus
        /// is not taken from the strip. ContainerFromItem can return null when the item has no
        /// container, and then nothing is selected or focused.
        /// </summary>
        private void SelectPreviewItem() {
            if (this.previewListBoxV2.SelectedItem == null) {
                return;
            }

            if (this.stripViewer.stripCanvas.IsFocused) {
                return;
            }

            var lbi = this.previewListBoxV2.ItemContainerGenerator.ContainerFromItem(this.previewListBoxV2.SelectedItem) as ListBoxItem;
            if (lbi != null) {
                lbi.IsSelected = true;
                lbi.Focus();
            }
        }

        #endregion

        #region File loading and event Clearing

        /// <summary>
        /// A reset request clears the viewer through Clear, passing false.
        /// </summary>
        private void OnResetRequested(object sender, EventArgs e) {
            Clear(false);
        }
        #endregion
        #endregion
    }
}
