namespace VALLEVEX.Viewers.StripViewer
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using DisplayMetrics;
    using VALLEVEX.Controls;
    using VALLEVEX.Data;
    using VALLEVEX.Data.Collections;
    using VALLEVEX.Data.Objects;
    using VALLEVEX.Data.Static;
    using VALLEVEX.Data.Tools;
    using VALLEVEX.Viewers.StripViewer.Controls;

    /// <summary>
    /// The constructor, the public redraw entries and the short helpers the other parts of the
    /// strip viewer call.
    /// </summary>
    public partial class StripViewer
    {
        public StripViewer()
        {
            InitializeComponent();

            // The strip canvas is zoomed and panned through the layout handle; the gain, RR and
            // march canvases and the zoom label follow each change of it.
            layoutHandle = new PanInteraction.ViewTransform(stripCanvas);
            layoutHandle.Changed += UpdateStripTransforms;
            layoutHandle.Changed += OnBorderLayoutUpdated;
            analysisState = new PanInteraction.ContentPanner(stripCanvas, layoutHandle);

            printCombo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DisplayNames") { Source = enumDisplayer });
            // The viewer's own properties are registered under names from the string table, so the
            // controls bind to them by property, not by name.
            filtersCheckBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding { Source = this, Path = new PropertyPath(IsFiltersEnabledProperty), Mode = BindingMode.TwoWay });
            scanControl.SetBinding(ScanControl.ActualSampleProperty, new Binding { Source = this, Path = new PropertyPath(ActualSampleProperty), Mode = BindingMode.TwoWay });
            scaleSlider.SetBinding(RangeBase.ValueProperty, new Binding { Source = this, Path = new PropertyPath(ScaleProperty), Mode = BindingMode.TwoWay });
            gainSlider.SetBinding(RangeBase.ValueProperty, new Binding { Source = this, Path = new PropertyPath(GainProperty), Mode = BindingMode.TwoWay });
            TimePicker.SetBinding(VALLEVEX.Controls.TimePicker.ValueProperty, new Binding { Source = this, Path = new PropertyPath(ActualSampleProperty), Mode = BindingMode.TwoWay, Converter = (IValueConverter)Resources["sampleToTimeSpanConverter"] });
            timeSlider.SetBinding(RangeBase.ValueProperty, new Binding { Source = this, Path = new PropertyPath(ActualSampleProperty), Mode = BindingMode.TwoWay });

            Loaded += OnViewerLoaded;
            timeSlider.Loaded += OnSliderLoaded;
            filtersCheckBox.Checked += OnFiltersChecked;
            printCombo.SelectionChanged += OnPrintComboChanged;
            stripCanvas.IsVisibleChanged += ResetStripCanvas;
            stripCanvas.ContextMenuOpening += OnStripCanvasContextMenuOpening;
            Nerves.NewFileLoaded += OnEcgDataChanged;

            caliper.PreviewMouseDown += OnCaliperPreviewMouseDown;
            caliper.PreviewMouseLeftButtonDown += OnCaliperMouseDown;
            caliper.PreviewMouseLeftButtonUp += OnCaliperMouseUp;
            caliper.MouseRightButtonDown += OnCaliperMouseRightButtonDown;
            caliper.MouseMove += caliper_MouseMove;
            caliper.SizeChanged += caliper_SizeChanged;

            addAnnotationSelector.ButtonClicked += OnAnnotationSelectedForNewBeat;
            changeAnnotationSelector.ButtonClicked += OnAnnotationSelectorChanged;
            changeRangeAnnotationSelector.ButtonClicked += OnCaliperAnnotationSelected;
        }

        /// <summary>Draws the strip again around ActualSample.</summary>
        public void Refresh()
        {
            RenderStrips();
        }

        /// <summary>Draws the strip again around ActualSample.</summary>
        public void Redraw()
        {
            RenderStrips();
        }

        #region Helpers

        private static void InvokeRefresh(StripViewer viewer) => viewer.Refresh();

        private static double GetZoom(PanInteraction.ViewTransform transform) => transform.Zoom;

        private static void SetZoom(PanInteraction.ViewTransform transform, double zoom) => transform.Zoom = zoom;

        /// <summary>Screen pixels across to millimetres.</summary>
        private static double TransformValue(double pixels) => ScreenMetrics.WidthPixelsToMillimeters(pixels);

        /// <summary>Pixels per sample at a paper speed (mm/s) and a sample rate.</summary>
        private static double TransformValueForChannel(double scale, int sampleRate) => ScreenMetrics.ScaleByDotPitch(scale, sampleRate);

        /// <summary>Screen pixels down to millimetres.</summary>
        private static double ApplyScaleTransform(double pixels) => ScreenMetrics.HeightPixelsToMillimeters(pixels);

        private static int GetSampleRate() => FileData.SampleRate;

        private static int GetChannels() => FileData.Channels;

        private static void StopScan(ScanControl scan) => scan.ScanStop();

        private static string GetLocalizedString(int id) => Resources2.StringTable.ubw(id);

        private static string GetLocalizedValue(string key, string defaultValue) => LocalizationHelper.GetLocalizedValue(key, defaultValue);

        private static Brush GetGridBrush() => ScreenMetrics.GridBrushForWPF;

        private static Brush GetLabelBrush() => SystemColors.WindowBrush;

        private static void ApplyLabelBrush(TextBlock text, Brush brush) => text.Background = brush;

        private static void ResetPointerTarget(FrameworkElement element, Cursor cursor) => element.Cursor = cursor;

        /// <summary>The child of the strip canvas under the mouse, if any.</summary>
        private UIElement GetMouseTarget() => stripCanvas.Children.OfType<UIElement>().LastOrDefault(child => child.IsMouseOver);

        private static void SetMaxTime(TimePicker picker, TimeSpan time) => picker.MaxTime = time;

        private static void SetTimePickerValue(TimePicker picker, TimeSpan time) => picker.Value = time;

        private static void SetCaliperText(Caliper c, string text) => c.Text = text;

        private static string GetCaliperText(Caliper c) => c.Text;

        private static string ConcatStrings(string first, string second) => string.Concat(first, second);

        private static string FormatString(string format, object[] args) => string.Format(format, args);

        /// <summary>Milliseconds of a number of samples.</summary>
        private static long ComputeDuration(long start, long length) => FileData.SampleTo_ms(length);

        /// <summary>Heart rate over a sample range.</summary>
        private static double GetHeartRate(long start, long length) => HeartRateCalculator.GetHrForSampleRange(start, length);

        private static void TriggerBeatDeleted() => Nerves.BeatDeletedTrigger();

        private static bool AddBeatToCollection(BeatCollection beats, Beat beat) => beats.AddBeat(beat);

        private static Template GetBeatTemplate(Beat beat) => beat.ParentTemplate;

        private static void RemoveBeatFromTemplate(Template template, Beat beat) => template.RemoveBeat(beat);

        private static int GetBeatCount(Template template) => template.BeatsNumber;

        private static Annotation GetTemplateAnnotation(Template template) => template.TemplateAnnotation;

        private static void SetTemplateAnnotation(Template template, Annotation annotation) => template.TemplateAnnotation = annotation;

        private static void AddTemplate(TemplateCollection templates, Template template) => templates.Add(template);

        private static void RemoveTemplate(TemplateCollection templates, Template template) => templates.Remove(template);

        private static long GetRegionStart(NoisyRegion region) => region.StartSample;

        private static long GetRegionEnd(NoisyRegion region) => region.EndSample;

        private static void RefreshTemplatesView(TemplatesViewer.TemplatesViewer viewer) => viewer.ApplyFilters();

        /// <summary>Brings the templates tab to the front.</summary>
        private static void SetTemplatesItemSource(TabItem tab) => tab.IsSelected = true;

        private static void SelectTemplateBySample(TemplatesViewer.TemplatesViewer viewer, int sample) => viewer.SelectItemBySample(sample);

        private static void SelectBeatInTemplateByBeatRefSample(int sample) => SelectTemplateBySample(MainWindow.Instance.templatesViewer, sample);

        /// <summary>The templates viewer follows the beat the strip moved to.</summary>
        private static void Track(int sample) => SelectTemplateBySample(MainWindow.Instance.templatesViewer, sample);

        private static int GetSelectedIndex(Selector list) => list.SelectedIndex;

        /// <summary>A maximum HR event over the caliper range, valued with the range's heart rate.</summary>
        private static EventObj GetMaximumEvent(HrCollection hr, long start, long length) => CreateHrEvent(start, length, EventType.Max_HR);

        /// <summary>A minimum HR event over the caliper range, valued with the range's heart rate.</summary>
        private static EventObj GetMinimumEvent(HrCollection hr, long start, long length) => CreateHrEvent(start, length, EventType.Min_HR);

        private static EventObj CreateHrEvent(long start, long length, EventType type)
        {
            EventObj hrEvent = new EventObj(start, start + length, true, string.Empty, type, EventSources.HR);
            hrEvent.value = GetHeartRate(start, length);
            return hrEvent;
        }

        /// <summary>Keeps the changed events and refreshes the events screen.</summary>
        private static void UpdateEventView(EventViewer viewer) => viewer.SaveAndRefresh();

        private static void AddUserEventAt(EventViewer viewer, long startSample, long endSample) => viewer.AddUserEvent(startSample, endSample);

        #endregion Helpers

        #region Beat tests

        /// <summary>Tells whether a beat lies in the window shown by the viewer.</summary>
        private sealed class ClickContext
        {
            public StripViewer Viewer;
            public int samplesonscreen;

            public bool IsBeatOnScreen(Beat beat)
            {
                return beat.refSample >= Viewer.sampleBase && beat.refSample <= Viewer.sampleBase + samplesonscreen;
            }
        }

        /// <summary>Tells whether a beat lies in the caliper's sample range.</summary>
        private sealed class CaliperRangeCounter
        {
            public long smpStart;
            public long smpEnd;

            public bool IsBeatInRange(Beat beat)
            {
                return beat.refSample >= smpStart && beat.refSample <= smpEnd;
            }
        }

        /// <summary>Tells whether a beat lies in the caliper's sample range.</summary>
        private sealed class CaliperRangeProbe
        {
            public long smpStart;
            public long smpEnd;

            public bool IsBeatInRange(Beat beat)
            {
                return beat.refSample >= smpStart && beat.refSample <= smpEnd;
            }
        }

        /// <summary>Finds beats in the global beat list.</summary>
        private static class BeatsListSearch
        {
            /// <summary>Index of the last beat at or before the sample, -1 when there is none.</summary>
            public static int GetBeatIndexFromSample(BeatCollection beats, long sample)
            {
                return beats.IndexOf(sample, new BeatStartComparer());
            }
        }

        #endregion Beat tests
    }
}
