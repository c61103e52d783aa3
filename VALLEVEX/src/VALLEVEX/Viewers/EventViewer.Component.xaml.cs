using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using EventGroups;
using SmartWeakEvent;
using VALLEVEX.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.Viewers.Controls;
using VALLEVEX.Viewers.Graphs;

namespace VALLEVEX.Viewers
{
    /// <summary>
    /// The constructor, the loading of EventViewer.xaml into the element fields of EventViewer.cs,
    /// and the callbacks and helpers the other parts call.
    /// </summary>
    public partial class EventViewer : UserControl
    {
        private bool contentLoaded;

        /// <summary>
        /// Named elements of EventViewer.xaml in connection-id order (id = index + 1).
        /// </summary>
        private static readonly string[] connectedNames =
        {
            "EVroot", "GraphsToolbarControls", "First", "rbtnPrev", "btnSetMaximum", "btnSetMinimum", "rbtnNext", "Last",
            "currentValueTextBlock_", "GraphsToolbarHRRR", "hrToggle", "rrToggle", "EventsList", "descrColumn", "numColumn",
            "GraphsGrid", "rrGraph", "hrGraph", "evGraph", "btnFirstEvent", "btnRepeatPevEvent", "btnRepeatNextEvent",
            "btnLastEvent", "sortComboSeparator", "sortComboPanel", "sortCombo", "layoutCombo", "RowColSelector",
            "channelsSelector", "showStartTButton", "showPOITButton", "showEndTButton", "scaleSlider", "gainSlider",
            "SaveToPrintButton", "UnSaveToPrintButton", "DeleteEventButton", "separatorConvertSVEToNAFIB",
            "buttonConvertSVEToNAFIB", "separatorBeforeRefineButton", "refineButton", "eventsRow", "stripRow", "pagepRow",
            "eventsListGrid", "previewListBoxV2", "previewListContextMenu", "selectAllMenuItem", "inverseReport",
            "addToReport", "removeFromReport", "editLabel", "deleteSelected", "changeEventView", "stripViewer",
            "eventsPageViewer"
        };

        /// <summary>Connection id of the style of the event type rows.</summary>
        private const int EventsListItemStyleId = 57;

        public EventViewer()
        {
            // OnPropertyChanged raises through this event, so it exists before any property is set.
            propertyChangedEvent = new FastSmartWeakEvent<PropertyChangedEventHandler>();
            eventChangeViewModel = new ChangeEventViewModel();

            InitializeComponent();

            // The strip's properties are registered under names from the string table, so they are
            // bound by property, not by name.
            stripViewer.SetBinding(StripViewer.StripViewer.ActualSampleProperty, new Binding { Source = this, Path = new PropertyPath(CurrentBeatRefSampleProperty), Mode = BindingMode.TwoWay });
            stripViewer.SetBinding(StripViewer.StripViewer.GainProperty, new Binding { Source = this, Path = new PropertyPath(GainProperty) });
            stripViewer.SetBinding(StripViewer.StripViewer.ScaleProperty, new Binding { Source = this, Path = new PropertyPath(ScaleProperty) });

            previewListBoxV2.ItemsSource = eventObjects;
            EventsList.ItemsSource = eventItems;
            changeEventView.DataContext = eventChangeViewModel;

            layoutCombo.ItemsSource = (EnumToItemsSource(typeof(ViewModes)) as EnumDisplayer).DisplayNames;
            layoutCombo.SelectedIndex = (int)ViewMode;
            ReviewSortingList = new ObservableCollection<SortModes> { SortModes.Chronological, SortModes.Duration, SortModes.HeartRate };
            sortCombo.ItemsSource = ReviewSortingList;
            UpdateShowModeButtons();

            Loaded += OnLoaded;
            IsVisibleChanged += OnPropertyChangedDeferred;
            Nerves.NewFileLoading += OnResetRequested;
            Nerves.FileAnalyzed += ApplyViewMode;
            Nerves.BeatDeletedEventHandler += ReloadEventCollections;
            Nerves.UserEventAddedEventHandler += LoadEventData;
            Nerves.CultureChangeEventHandler += UpdateViewState;
        }

        /// <summary>Loads EventViewer.xaml onto this instance and connects its named elements.</summary>
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            Application.LoadComponent(this, new Uri("/VALLEVEX;component/src/vallevex/viewers/eventviewer.xaml", UriKind.Relative));

            for (int i = 0; i < connectedNames.Length; i++)
            {
                ((IComponentConnector)this).Connect(i + 1, FindName(connectedNames[i]));
            }

            var itemStyle = new Style(typeof(ListViewItem), EventsList.ItemContainerStyle);
            ((IStyleConnector)this).Connect(EventsListItemStyleId, itemStyle);
            EventsList.ItemContainerStyle = itemStyle;
        }

        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1: EVroot = (EventViewer)target; return;
                case 2: GraphsToolbarControls = (ToolBar)target; return;
                case 3: First = (Button)target; First.Click += OnMinRrValueClick; return;
                case 4: rbtnPrev = (RepeatButton)target; rbtnPrev.Click += OnPreviousRrClick; return;
                case 5: btnSetMaximum = (Button)target; btnSetMaximum.Click += RebuildMaximumEvents; return;
                case 6: btnSetMinimum = (Button)target; btnSetMinimum.Click += RebuildMinimumEvents; return;
                case 7: rbtnNext = (RepeatButton)target; rbtnNext.Click += OnNextRrClick; return;
                case 8: Last = (Button)target; Last.Click += OnMaxHrValueClick; return;
                case 9: currentValueTextBlock_ = (TextBlock)target; return;
                case 10: GraphsToolbarHRRR = (ToolBar)target; return;
                case 11:
                    hrToggle = (ToggleButton)target;
                    hrToggle.Checked += UncheckRrToggle;
                    hrToggle.Unchecked += RefreshRrToggleAndValue;
                    return;
                case 12:
                    rrToggle = (ToggleButton)target;
                    rrToggle.Checked += UncheckHrToggle;
                    rrToggle.Unchecked += ShowHrSelection;
                    return;
                case 13: EventsList = (ListView)target; EventsList.SelectionChanged += ApplyEventListSelection; return;
                case 14: descrColumn = (GridViewColumn)target; return;
                case 15: numColumn = (GridViewColumn)target; return;
                case 16: GraphsGrid = (Grid)target; return;
                case 17: rrGraph = (RRGraph)target; return;
                case 18: hrGraph = (HrGraph)target; return;
                case 19: evGraph = (EventGraph)target; return;
                case 20: btnFirstEvent = (Button)target; btnFirstEvent.Click += OnPreviewClearClick; return;
                case 21: btnRepeatPevEvent = (RepeatButton)target; btnRepeatPevEvent.Click += OnPreviewUnselectClick; return;
                case 22: btnRepeatNextEvent = (RepeatButton)target; btnRepeatNextEvent.Click += OnPreviewSelectClick; return;
                case 23: btnLastEvent = (Button)target; btnLastEvent.Click += OnPreviewLastClick; return;
                case 24: sortComboSeparator = (Separator)target; return;
                case 25: sortComboPanel = (StackPanel)target; return;
                case 26: sortCombo = (ComboBox)target; return;
                case 27: layoutCombo = (ComboBox)target; layoutCombo.SelectionChanged += OnLayoutComboSelectionChanged; return;
                case 28: RowColSelector = (EventsViewSelector)target; return;
                case 29: channelsSelector = (ChannelsSelectorControl)target; return;
                case 30:
                    showStartTButton = (ToggleButton)target;
                    showStartTButton.Content = Resources2.StringTable.GetString(100190);
                    showStartTButton.Click += SetShowModeFromToggle;
                    return;
                case 31:
                    showPOITButton = (ToggleButton)target;
                    showPOITButton.Content = Resources2.StringTable.GetString(100226);
                    showPOITButton.Click += SetShowModeFromToggle;
                    return;
                case 32: showEndTButton = (ToggleButton)target; showEndTButton.Click += SetShowModeFromToggle; return;
                case 33: scaleSlider = (Slider)target; return;
                case 34: gainSlider = (Slider)target; return;
                case 35: SaveToPrintButton = (Button)target; SaveToPrintButton.Click += OnMarkClick; return;
                case 36: UnSaveToPrintButton = (Button)target; UnSaveToPrintButton.Click += OnUnMarkClick; return;
                case 37: DeleteEventButton = (Button)target; DeleteEventButton.Click += OnDeleteClick; return;
                case 38: separatorConvertSVEToNAFIB = (Separator)target; return;
                case 39: buttonConvertSVEToNAFIB = (Button)target; buttonConvertSVEToNAFIB.Click += BeginPreviewProcessing; return;
                case 40: separatorBeforeRefineButton = (Separator)target; return;
                case 41: refineButton = (Button)target; refineButton.Click += AddMarkedEventClick; return;
                case 42: eventsRow = (RowDefinition)target; return;
                case 43: stripRow = (RowDefinition)target; return;
                case 44: pagepRow = (RowDefinition)target; return;
                case 45: eventsListGrid = (Grid)target; return;
                case 46:
                    previewListBoxV2 = (ListBox)target;
                    previewListBoxV2.SelectionChanged += UpdateCurrentSample;
                    previewListBoxV2.PreviewMouseDown += OnPreviewListPreviewMouseDown;
                    // Handled clicks too: SimulatePreviewItemMouseDown raises an already handled one.
                    previewListBoxV2.AddHandler(MouseDownEvent, new MouseButtonEventHandler(OnMouseDownPreview), true);
                    previewListBoxV2.AddHandler(MouseDownEvent, new MouseButtonEventHandler(RememberPreviewIndex), true);
                    previewListBoxV2.ContextMenuOpening += OnContextMenuOpening;
                    return;
                case 47: previewListContextMenu = (ContextMenu)target; return;
                case 48: selectAllMenuItem = (MenuItem)target; return;
                case 49: inverseReport = (MenuItem)target; inverseReport.Click += OnToggleClick; return;
                case 50: addToReport = (MenuItem)target; addToReport.Click += OnMarkClick; return;
                case 51: removeFromReport = (MenuItem)target; removeFromReport.Click += OnUnMarkClick; return;
                case 52: editLabel = (MenuItem)target; editLabel.Click += EditSelectedLabel; return;
                case 53: deleteSelected = (MenuItem)target; deleteSelected.Click += OnDeleteClick; return;
                case 54: changeEventView = (ChangeEventView)target; return;
                case 55: stripViewer = (StripViewer.StripViewer)target; return;
                case 56: eventsPageViewer = (PageEcgViewer)target; return;
            }
            contentLoaded = true;
        }

        void IStyleConnector.Connect(int connectionId, object target)
        {
            if (connectionId != EventsListItemStyleId)
            {
                return;
            }
            // The row menu: override the number of events of the type, or undo the override.
            var modifyItem = new MenuItem { Header = LocalizationHelper.GetLocalizedValue("ModifyEventsNumber", "Modify number of events") };
            modifyItem.Click += ModifyNumberOfEventsClick;
            var undoItem = new MenuItem { Header = LocalizationHelper.GetLocalizedValue("UndoEventsNumberModification", "Undo modification") };
            undoItem.Click += UndoEventModificationClick;
            var rowMenu = new ContextMenu();
            rowMenu.Items.Add(modifyItem);
            rowMenu.Items.Add(undoItem);

            var style = (Style)target;
            style.Setters.Add(new Setter(ContextMenuProperty, rowMenu));
            style.Setters.Add(new EventSetter(ContextMenuOpeningEvent, new ContextMenuEventHandler(ContextMenu_ContextMenuOpening)));
        }

        private void OnLayoutComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo lists the ViewModes display names in declaration order, which is their value.
            if (layoutCombo.SelectedIndex >= 0)
            {
                ViewMode = (ViewModes)layoutCombo.SelectedIndex;
            }
        }

        #region DependencyProperty callbacks

        /// <summary>RefreshBit flips after a mark: the rows show the events' print marks again.</summary>
        private static void OnRefreshBitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EventViewer)d).previewListBoxV2.Items.Refresh();
        }

        private static void OnShowModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as EventViewer;
            if (viewer == null || viewer.showStartTButton == null)
            {
                return;
            }
            viewer.UpdateShowModeButtons();
            // The selected event is shown again at the boundary the new mode picks.
            viewer.UpdateCurrentSample(viewer, null);
        }

        private void UpdateShowModeButtons()
        {
            showStartTButton.IsChecked = ShowMode == ShowModes.ShowStart;
            showPOITButton.IsChecked = ShowMode == ShowModes.ShowPOI;
            showEndTButton.IsChecked = ShowMode == ShowModes.ShowEnd;
        }

        private static void OnViewModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as EventViewer;
            if (viewer == null || viewer.layoutCombo == null)
            {
                return;
            }
            viewer.layoutCombo.SelectedIndex = (int)(ViewModes)e.NewValue;
        }

        private static void OnSortModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as EventViewer;
            if (viewer == null || viewer.previewListBoxV2 == null)
            {
                return;
            }
            viewer.ApplySortMode();
        }

        /// <summary>
        /// A sort mode the current event type does not offer falls back to Chronological.
        /// </summary>
        private static object CoerceSortMode(DependencyObject d, object value)
        {
            var viewer = d as EventViewer;
            if (viewer == null || viewer.ReviewSortingList == null || viewer.ReviewSortingList.Contains((SortModes)value))
            {
                return value;
            }
            return SortModes.Chronological;
        }

        /// <summary>
        /// Sorts the preview list view by the current sort mode.
        /// </summary>
        private void ApplySortMode()
        {
            var view = CollectionViewSource.GetDefaultView(previewListBoxV2.ItemsSource) as ListCollectionView;
            if (view == null)
            {
                return;
            }
            view.CustomSort = new EventSortComparer(SortMode);
        }

        #endregion

        #region Helpers

        private string BuildMinHrValueText()
        {
            EventObj minimum = Collections.GlobalHRCollection.GetMinimumHREvent();
            return string.Format(Application.Current.TryFindResource(@"I0188a") as string,
              "HR:",
              Application.Current.TryFindResource(@"I0187c") as string,
              minimum == null ? string.Empty : minimum.value.ToString(),
              LocalizationHelper.GetLocalizedValue(
                 Application.Current.TryFindResource(@"I0185a") as string,
                 Application.Current.TryFindResource(@"I0187d") as string));
        }

        internal void RefreshGraphs()
        {
            hrGraph.Refresh();
            RefreshRRGraph(rrGraph);
            evGraph.Refresh();
        }

        private void RefreshRRGraph(RRGraph graph)
        {
            graph.Refresh();
        }

        /// <summary>Position an event is shown at for the list-wide types and ShowStart: its start.</summary>
        private static long GetRefPos(EventObj eventObj)
        {
            return eventObj.startSample;
        }

        /// <summary>Position an event is shown at under ShowPOI: its point of interest.</summary>
        private static long GetEndPos(EventObj eventObj)
        {
            return eventObj.interesSample;
        }

        private static EventType GetEventType(EventObj eventObj)
        {
            return eventObj.eventTypeValue;
        }

        /// <summary>The All row sums the other rows and has no collection of its own.</summary>
        private static bool IsAggregateItem(EventListView item)
        {
            return item.EventTypeValue == EventType.All;
        }

        /// <summary>Rows of empty types are collapsed when the setup hides empty events.</summary>
        private static bool IsHiddenItem(EventListView item)
        {
            return item.Visibility != Visibility.Visible;
        }

        private void RefreshEventsSummary()
        {
            GetEachEventTotal();
        }

        private static bool IsReportModificationAllowed(EventViewer viewer)
        {
            return CanDeleteSelectedEvent(viewer);
        }

        private static object EnumToItemsSource(Type enumType)
        {
            return new EnumDisplayer(enumType);
        }

        /// <summary>The viewer shows the channels the analysis used.</summary>
        private void LoadAnalysisData(AnalysisData analysisData)
        {
            channelsSelector.ChannelsList = analysisData.AnalysisChannels;
        }

        private void LoadHrData(HrCollection hrCollection)
        {
            hrCollection.Init();
            hrGraph.Refresh();
        }

        private void LoadRrData(RrCollection rrCollection)
        {
            rrCollection.Init();
            RefreshRRGraph(rrGraph);
        }

        #endregion

        /// <summary>
        /// A visibility change of the viewer, applied after the change has finished.
        /// </summary>
        private sealed class DeferredPropertyChange
        {
            public DependencyPropertyChangedEventArgs Args;
            public EventViewer Owner;

            public void Apply()
            {
                // Hidden: the viewer drops its content; shown: it reloads the events.
                Owner.ApplyViewMode(Owner, EventArgs.Empty);
            }
        }

        private sealed class EventEntryContext
        {
            public EventType selectedEventType;

            public bool MatchesEventType(AllowableEventType allowable)
            {
                return allowable.EventType == selectedEventType;
            }
        }

        private sealed partial class ListRefresher
        {
            public EventViewer viewer;
            public EventCollection selectedEventsCollection;
            private static Predicate<EventObj> unprintedFilter;
            private static Predicate<EventObj> unprintedRemovePredicate;
        }

        /// <summary>
        /// Order of the preview list for a sort mode. Heart rate and duration put the largest
        /// first; RR and prematurity the shortest and most premature first.
        /// </summary>
        private sealed class EventSortComparer : IComparer
        {
            private readonly SortModes mode;

            public EventSortComparer(SortModes mode)
            {
                this.mode = mode;
            }

            public int Compare(object x, object y)
            {
                var a = (EventObj)x;
                var b = (EventObj)y;
                int result;
                switch (mode)
                {
                    case SortModes.HeartRate:
                        result = b.value.CompareTo(a.value);
                        break;
                    case SortModes.Duration:
                        result = b.durationSamples.CompareTo(a.durationSamples);
                        break;
                    case SortModes.RR:
                        result = BeatRr(a, 0).CompareTo(BeatRr(b, 0));
                        break;
                    case SortModes.Prematurity:
                        result = Prematurity(a).CompareTo(Prematurity(b));
                        break;
                    default:
                        result = 0;
                        break;
                }
                return result != 0 ? result : a.startSample.CompareTo(b.startSample);
            }

            /// <summary>RR of the beat at the event's point of interest, or of the beat offset before it.</summary>
            private static long BeatRr(EventObj e, int offset)
            {
                BeatCollection beats = Collections.GlobalBeatsList;
                int index = beats.IndexOf(e.interesSample) - offset;
                return index >= 0 && index < beats.Count ? beats[index].rr : 0;
            }

            /// <summary>RR of the beat relative to the RR before it: 0.7 is 30 % premature.</summary>
            private static double Prematurity(EventObj e)
            {
                long previous = BeatRr(e, 1);
                return previous > 0 ? (double)BeatRr(e, 0) / previous : 1.0;
            }
        }
    }

    /// <summary>Field separator of the event layout strings saved per event type.</summary>
    internal static class Characters
    {
        public const char Separator = '|';
    }

    internal static class EVHelpers
    {
        /// <summary>Time between two samples of the recording.</summary>
        public static TimeSpan GetSampleIntervalTimeSpan(long startSample, long endSample)
        {
            return TimeSpan.FromSeconds((endSample - startSample) / (double)FileData.SampleRate);
        }
    }

    internal static class ExceptionExtension
    {
        public static void ShowMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
