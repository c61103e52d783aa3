/*
 * A WPF user control that stacks up to three panes (a strip viewer, a preview list of events and a
 * page viewer) and keeps a text position readout and the list selection in step with dependency
 * property changes. The ViewMode routine turns each layout choice into row heights and pane
 * visibilities, sharing the height evenly among the shown rows. SelectedIndex changes rewrite Info
 * as a one-based position over the preview list's item count. CurrentBeatRefSample changes search
 * the preview list for an event whose startSample, interesSample or endSample equals the new
 * value, select it and act as if it were clicked.
 */
using VALLEVEX.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Viewers.Controls;
using VALLEVEX.Viewers.Graphs;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using EventGroups;
using SmartWeakEvent;

namespace VALLEVEX.Viewers
{
        public partial class EventViewer : UserControl, IComponentConnector, IStyleConnector
        {
                /// <summary>
                /// Created once per instance when the control is constructed, so it is never null.
                /// EventObj is also the type the sample search casts each preview list item to.
                /// </summary>
                private ObservableCollection<EventObj> eventObjects = new ObservableCollection<EventObj>();
                private ObservableCollection<EventListView> eventItems = new ObservableCollection<EventListView>();
                private bool annotationsPending;
                private ChangeEventViewModel eventChangeViewModel;
                private ModifyEventsNumber eventsNumberEditor;
                private ShaderWindow popupWindow;
                private int previousSelectedIndex;
                private int pendingSelectedIndex;
                /// <summary>
                /// Static, so the value is shared by every EventViewer in the process rather than
                /// kept per instance. The same holds for the two fields below.
                /// </summary>
                private static int instanceCount = 1;
                private static int layoutPassCount = 30;
                private static int numberStep = 1;
                /// <summary>
                /// The CLR wrapper below only forwards to GetValue and SetValue. Values set through
                /// bindings, styles or SetValue skip the wrapper, so any behaviour tied to a change
                /// belongs in property callbacks. For event types other than UserDefined, All and
                /// Selected, ShowMode decides which sample field the beat sample search compares.
                /// </summary>
                public static readonly DependencyProperty ShowModeProperty;
                public ShowModes ShowMode
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get =>
                            (ShowModes) this.GetValue(EventViewer.ShowModeProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set =>
                            this.SetValue(EventViewer.ShowModeProperty, (object) value);
                }
                /// <summary>
                /// Layout selector. ApplyViewMode maps each of its values to three row heights and
                /// three pane visibilities.
                /// </summary>
                public static readonly DependencyProperty ViewModeProperty;
                public ViewModes ViewMode
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get =>
                            (ViewModes) this.GetValue(EventViewer.ViewModeProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set =>
                            this.SetValue(EventViewer.ViewModeProperty, (object) value);
                }

                /// <summary>
                /// Has the shape of a WPF coerce-value callback. It applies the layout for the
                /// incoming ViewModes value as a side effect and returns that value unchanged, so
                /// coercion never alters what was requested. Each case writes all three rows and
                /// all three panes, so the result never depends on the previous mode. A value
                /// outside the seven listed cases leaves the current layout as it was.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                private static object ApplyViewMode(DependencyObject a, object b)
                {
                        EventViewer eventViewer1 = a as EventViewer;
                        ViewModes viewModes = (ViewModes) b;
                        // Hidden rows get a fixed height of zero pixels and shown rows get 0.5
                        // star. Star sizes are relative, so two shown rows split the height in
                        // half, and three shown rows take a third each: 0.5 / (0.5 + 0.5 + 0.5) =
                        // 1/3.
                        switch (viewModes)
                        {
                                // Only the page viewer is shown. Its 0.5 star row takes all the
                                // height because the other two rows are zero pixels.
                                case ViewModes.Page:
                                        eventViewer1.stripRow.Height = new GridLength(0.0, GridUnitType.Pixel);
                                        eventViewer1.stripViewer.Visibility = Visibility.Collapsed;
                                        eventViewer1.eventsRow.Height = new GridLength(0.0, GridUnitType.Pixel);
                                        eventViewer1.previewListBoxV2.Visibility = Visibility.Collapsed;
                                        eventViewer1.pagepRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.eventsPageViewer.Visibility = Visibility.Visible;
                                        // Forces a synchronous measure and arrange of the preview
                                        // list right after its visibility changes. The Page,
                                        // Events, EventsStrip and EventsPage cases do this; the
                                        // Strip, StripPage and StripPageEvents cases do not.
                                        eventViewer1.previewListBoxV2.UpdateLayout();
                                        break;
                                // Only the strip viewer is shown, so its 0.5 star row takes all
                                // the remaining height.
                                case ViewModes.Strip:
                                        eventViewer1.stripRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.stripViewer.Visibility = Visibility.Visible;
                                        eventViewer1.eventsRow.Height = new GridLength(0.0, GridUnitType.Pixel);
                                        eventViewer1.previewListBoxV2.Visibility = Visibility.Collapsed;
                                        eventViewer1.pagepRow.Height = new GridLength(0.0, GridUnitType.Pixel);
                                        eventViewer1.eventsPageViewer.Visibility = Visibility.Collapsed;
                                        break;
                                // The strip and page panes each get half the height, and the
                                // preview list row collapses to zero.
                                case ViewModes.StripPage:
                                        eventViewer1.stripRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.stripViewer.Visibility = Visibility.Visible;
                                        eventViewer1.eventsRow.Height = new GridLength(0.0, GridUnitType.Pixel);
                                        eventViewer1.previewListBoxV2.Visibility = Visibility.Collapsed;
                                        eventViewer1.pagepRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.eventsPageViewer.Visibility = Visibility.Visible;
                                        break;
                                case ViewModes.Events:
                                        eventViewer1.stripRow.Height = new GridLength(0.0, GridUnitType.Pixel);
                                        eventViewer1.stripViewer.Visibility = Visibility.Collapsed;
                                        eventViewer1.eventsRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.previewListBoxV2.Visibility = Visibility.Visible;
                                        eventViewer1.pagepRow.Height = new GridLength(0.0, GridUnitType.Pixel);
                                        eventViewer1.eventsPageViewer.Visibility = Visibility.Collapsed;
                                        eventViewer1.previewListBoxV2.UpdateLayout();
                                        break;
                                // The strip and the preview list each get half the height, and the
                                // page row collapses to zero.
                                case ViewModes.EventsStrip:
                                        eventViewer1.stripRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.stripViewer.Visibility = Visibility.Visible;
                                        eventViewer1.eventsRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.previewListBoxV2.Visibility = Visibility.Visible;
                                        eventViewer1.pagepRow.Height = new GridLength(0.0, GridUnitType.Pixel);
                                        eventViewer1.eventsPageViewer.Visibility = Visibility.Collapsed;
                                        eventViewer1.previewListBoxV2.UpdateLayout();
                                        break;
                                case ViewModes.EventsPage:
                                        eventViewer1.stripRow.Height = new GridLength(0.0, GridUnitType.Pixel);
                                        eventViewer1.stripViewer.Visibility = Visibility.Collapsed;
                                        eventViewer1.eventsRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.previewListBoxV2.Visibility = Visibility.Visible;
                                        eventViewer1.pagepRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.eventsPageViewer.Visibility = Visibility.Visible;
                                        eventViewer1.previewListBoxV2.UpdateLayout();
                                        break;
                                // Every pane is shown, and each row takes one third of the height.
                                case ViewModes.StripPageEvents:
                                        eventViewer1.stripRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.stripViewer.Visibility = Visibility.Visible;
                                        eventViewer1.eventsRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.previewListBoxV2.Visibility = Visibility.Visible;
                                        eventViewer1.pagepRow.Height = new GridLength(0.5, GridUnitType.Star);
                                        eventViewer1.eventsPageViewer.Visibility = Visibility.Visible;
                                        break;
                        }
                        // Returning the input unchanged keeps the effective value identical to the
                        // requested one.
                        return (object) viewModes;
                }

                public static readonly DependencyProperty SortModeProperty;
                public SortModes SortMode
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get => (SortModes) this.GetValue(EventViewer.SortModeProperty);
                        // The casts pin the boxed value to the wrapper's declared type. SetValue
                        // rejects a boxed value that is not valid for the property's registered
                        // type, so an int must not reach a double property such as Gain.
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set => this.SetValue(EventViewer.SortModeProperty, (object) (SortModes) value);
                }
                public static readonly DependencyProperty GainProperty;
                public double Gain
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get => (double) this.GetValue(EventViewer.GainProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set => this.SetValue(EventViewer.GainProperty, (object) (double) value);
                }
                public static readonly DependencyProperty ScaleProperty;

                public double Scale
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get => (double) this.GetValue(EventViewer.ScaleProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set => this.SetValue(EventViewer.ScaleProperty, (object) (double) value);
                }
                public static readonly DependencyProperty ChildrenPerRowProperty;
                public int ChildrenPerRow
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get =>
                            (int) this.GetValue(EventViewer.ChildrenPerRowProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set
                        {
                                this.SetValue(EventViewer.ChildrenPerRowProperty, (object) value);
                        }
                }
                public static readonly DependencyProperty ChildrenPerColProperty;
                public int ChildrenPerCol
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get => (int) this.GetValue(EventViewer.ChildrenPerColProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set
                        {
                                this.SetValue(EventViewer.ChildrenPerColProperty, (object) value);
                        }
                }
                /// <summary>
                /// Read back as an int. OnSelectedIndexChanged rebuilds Info whenever the new value
                /// is zero or more.
                /// </summary>
                public static readonly DependencyProperty SelectedIndexProperty;
                public int SelectedIndex
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get => (int) this.GetValue(EventViewer.SelectedIndexProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set => this.SetValue(EventViewer.SelectedIndexProperty, (object) (int) value);
                }

                /// <summary>
                /// Has the shape of a dependency property-changed callback. It ignores objects that
                /// are not an EventViewer. It also ignores values of -1 or less, the usual WPF
                /// value for no selection, so Info keeps its previous text while nothing is
                /// selected.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                private static void OnSelectedIndexChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
                {
                        EventViewer eventViewer;
                        if (!(a is EventViewer))
                                return;
                        eventViewer = (EventViewer) a;
                        if ((int) b.NewValue <= -1)
                                return;
                        // Builds the index one-based, then a string from the resource table, then
                        // the preview list's item count. For example, a new value of 4 with 12
                        // items gives "5", the resource string and "12". ListBox.Items is an
                        // ItemCollection, which derives from CollectionView, so the cast succeeds
                        // and Count is the count of the list's view.
                        eventViewer.Info = ((int) b.NewValue + 1).ToString() + Resources2.StringTable.GetString(96529) +
                                ((CollectionView) eventViewer.previewListBoxV2.Items).Count.ToString();
                }
                public static readonly DependencyProperty InfoProperty;
                public string Info
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get => (string) this.GetValue(EventViewer.InfoProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set => this.SetValue(EventViewer.InfoProperty, (object) value);
                }
                /// <summary>
                /// A sample position. Each change starts a search of the preview list for an event
                /// at that sample.
                /// </summary>
                public static readonly DependencyProperty CurrentBeatRefSampleProperty;
                public long CurrentBeatRefSample
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get => (long) this.GetValue(EventViewer.CurrentBeatRefSampleProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set => this.SetValue(EventViewer.CurrentBeatRefSampleProperty, (object) (long) value);
                }

                /// <summary>
                /// Selects the first preview list item whose sample matches the new value, then
                /// calls SimulatePreviewItemMouseDown, so a change to this property acts like a
                /// click on the item it finds. When no item matches, the selection is left alone.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                private static void OnCurrentBeatRefSampleChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
                {
                        EventViewer eventViewer;
                        if (!(a is EventViewer))
                                return;
                        eventViewer = (EventViewer) a;
                        // With one beat or none in the global beats list, the search is skipped
                        // entirely.
                        if (Collections.GlobalBeatsList.Count <= 1)
                                return;
                        long newValue = (long) b.NewValue;
                        EventObj itemToSelect = (EventObj) null;
                        // Walks the list's Items in view order, so the first match in that order
                        // wins. Each item is cast to EventObj, so an item of any other type throws
                        // InvalidCastException.
                        IEnumerator enumerator = ((IEnumerable) eventViewer.previewListBoxV2.Items).GetEnumerator();
                        try
                        {
                                while (enumerator.MoveNext())
                                {
                                        EventObj current = (EventObj) enumerator.Current;
                                        // For the UserDefined, All and Selected event types, only
                                        // startSample is compared, whatever the ShowMode. The
                                        // continue skips the mode-based checks below.
                                        if (eventViewer.SelectedEvent == EventType.UserDefined
                                            || eventViewer.SelectedEvent == EventType.All
                                            || eventViewer.SelectedEvent == EventType.Selected)
                                        {
                                                if (current.startSample == newValue)
                                                {
                                                        itemToSelect = current;
                                                        break;
                                                }
                                                continue;
                                        }
                                        // For other event types, ShowStart compares startSample
                                        // and ShowPOI compares interesSample.
                                        if (eventViewer.ShowMode == ShowModes.ShowStart && newValue == current.startSample)
                                        {
                                                itemToSelect = current;
                                                break;
                                        }
                                        if (eventViewer.ShowMode == ShowModes.ShowPOI && newValue == current.interesSample)
                                        {
                                                itemToSelect = current;
                                                break;
                                        }
                                        // Reached in every mode when the checks above fail, so
                                        // endSample is compared as a fallback even under ShowStart
                                        // or ShowPOI. For example, with ShowPOI and a new value of
                                        // 5000, an item with interesSample 4000 and endSample 5000
                                        // is still selected.
                                        if (newValue == current.endSample)
                                        {
                                                itemToSelect = current;
                                                break;
                                        }
                                }
                        }
                        finally
                        {
                                // Disposes the enumerator when it supports IDisposable, the same
                                // cleanup a foreach loop performs.
                                if (enumerator is IDisposable disposable)
                                        disposable.Dispose();
                        }
                        if (itemToSelect == null)
                                return;
                        // IndexOf maps the found object back to its position in Items. This sets
                        // the ListBox's own SelectedIndex, not this control's SelectedIndex
                        // property.
                        eventViewer.previewListBoxV2.SelectedIndex = eventViewer.previewListBoxV2.Items.IndexOf((object) itemToSelect);
                        eventViewer.SimulatePreviewItemMouseDown();
                }
                public static readonly DependencyProperty RefreshBitProperty;
                public bool RefreshBit
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get => (bool) this.GetValue(EventViewer.RefreshBitProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set => this.SetValue(EventViewer.RefreshBitProperty, (object) value);
                }
                /// <summary>
                /// In OnCurrentBeatRefSampleChanged, SelectedEvent decides whether matching uses
                /// startSample alone or follows ShowMode.
                /// </summary>
                public static readonly DependencyProperty SelectedEventProperty;

                public EventType SelectedEvent
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get => (EventType) this.GetValue(EventViewer.SelectedEventProperty);
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set => this.SetValue(EventViewer.SelectedEventProperty, (object) (EventType) value);
                }
                public static readonly DependencyProperty VisibleChannelsListProperty;
                /// <summary>
                /// Holds PropertyChangedEventHandler subscribers through the SmartWeakEvent
                /// library's FastSmartWeakEvent type rather than through a plain delegate field.
                /// </summary>
                private FastSmartWeakEvent<PropertyChangedEventHandler> propertyChangedEvent;
                private EventType eventType2;
                private int eventTypeIndex;
                internal EventViewer EVroot;
                /// <summary>
                /// ApplyViewMode and both change callbacks use these element references directly.
                /// ApplyViewMode writes the eventsRow, stripRow and pagepRow heights and the
                /// visibility of stripViewer, previewListBoxV2 and eventsPageViewer, and both
                /// callbacks read previewListBoxV2. These fields must therefore be set before
                /// ViewMode, SelectedIndex or CurrentBeatRefSample change.
                /// </summary>
                internal ToolBar GraphsToolbarControls;
                internal Button First;
                internal RepeatButton rbtnPrev;
                internal Button btnSetMaximum;
                internal Button btnSetMinimum;
                internal RepeatButton rbtnNext;
                internal Button Last;
                internal TextBlock currentValueTextBlock_;
                internal ToolBar GraphsToolbarHRRR;
                internal ToggleButton hrToggle;
                internal ToggleButton rrToggle;
                internal ListView EventsList;
                internal GridViewColumn descrColumn;
                internal GridViewColumn numColumn;
                internal Grid GraphsGrid;
                internal RRGraph rrGraph;
                internal HrGraph hrGraph;
                internal EventGraph evGraph;
                internal Button btnFirstEvent;
                internal RepeatButton btnRepeatPevEvent;
                internal RepeatButton btnRepeatNextEvent;
                internal Button btnLastEvent;
                internal Separator sortComboSeparator;
                internal StackPanel sortComboPanel;
                internal ComboBox sortCombo;
                internal ComboBox layoutCombo;
                internal EventsViewSelector RowColSelector;
                internal ChannelsSelectorControl channelsSelector;
                internal ToggleButton showStartTButton;
                internal ToggleButton showPOITButton;
                internal ToggleButton showEndTButton;
                internal Slider scaleSlider;
                internal Slider gainSlider;
                internal Button SaveToPrintButton;
                internal Button UnSaveToPrintButton;
                internal Button DeleteEventButton;
                internal Separator separatorConvertSVEToNAFIB;
                internal Button buttonConvertSVEToNAFIB;
                internal Separator separatorBeforeRefineButton;
                internal Button refineButton;
                /// <summary>
                /// The heights of these three rows are rewritten on every pass through
                /// ApplyViewMode.
                /// </summary>
                internal RowDefinition eventsRow;
                internal RowDefinition stripRow;
                internal RowDefinition pagepRow;
                internal Grid eventsListGrid;
                /// <summary>
                /// The selection readout counts this list's Items, and the beat sample search walks
                /// them. Each item is expected to be an EventObj.
                /// </summary>
                internal ListBox previewListBoxV2;
                internal ContextMenu previewListContextMenu;
                internal MenuItem selectAllMenuItem;
                internal MenuItem inverseReport;
                internal MenuItem addToReport;
                internal MenuItem removeFromReport;
                internal MenuItem editLabel;
                internal MenuItem deleteSelected;
                internal ChangeEventView changeEventView;
                internal StripViewer.StripViewer stripViewer;
                internal PageEcgViewer eventsPageViewer;
                private bool hasPendingRefresh;
                private EventListView clickedEventItem;
                private ObservableCollection<SortModes> availableSortModes;
                /// <summary>
                /// Wraps clickedEventItem with no extra logic, so reading or writing through either
                /// one touches the same value.
                /// </summary>
                private EventListView ClickedEventListItem
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get =>
                            this.clickedEventItem;
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set =>
                            this.clickedEventItem = value;
                }
        }
}
