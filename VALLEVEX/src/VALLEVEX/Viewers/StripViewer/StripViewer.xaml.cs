/*
 * Holds the strip viewer's bindable state and the handlers that redraw multichannel strips, choose
 * analysis channels and print reports. Callbacks for sample position, gain, scale, caliper and
 * filters either call InvokeRefresh or RenderStrips, and most skip the redraw until
 * FileData.IsInitialized. A scale change also recomputes the time slider's range and resizes the
 * caliper so it spans the same time. The channel checkboxes built by ChannelsNumber are copied
 * into ReportData.CurrentAnalysisData.AnalysisChannels by UpdateAnalysisChannelsCollection, which
 * the print path also calls first. ResetStripCanvas either renders again or empties every canvas
 * and cached element list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VALLEVEX.Data.Static;
using VALLEVEX.Viewers.Reporting;


namespace VALLEVEX.Viewers.StripViewer
{
    public partial class StripViewer : UserControl
    {
        #region Private fields

        private Point pointerPosition;
        private long lastDeletedSample;

        #endregion Private fields

        #region Dependency properties and properties for binding

        // This and the other six dependency properties of the control are registered once, in the
        // static constructor (StripViewer.Component.xaml.cs), with their defaults.
        public static readonly DependencyProperty CanEditProperty;

        public bool CanEdit
        {
            get { return (bool)this.GetValue(CanEditProperty); }
            set { this.SetValue(CanEditProperty, value); }
        }

        private readonly List<UIElement> renderedElements = new List<UIElement>();
        private readonly List<UIElement> gainItems = new List<UIElement>();
        private readonly List<UIElement> labels = new List<UIElement>();
        private readonly PanInteraction.ViewTransform layoutHandle;
        private string firstLabel;
        private string printLabel;
        private string headerText;
        private string amplitudeLabelFormat;
        private string footerText;
        private int channelCount;
        private PanInteraction.ContentPanner analysisState;
        private int caliperOffset;
        private Point dragOrigin;
        private long dragStartSample;
        private long sampleBase;
        private System.Windows.Media.PointCollection[] channelTraces;
        private bool isDragging;

        public static readonly DependencyProperty ActualSampleProperty;

        /// <summary>
        /// Any change of the current sample triggers a refresh, with no FileData.IsInitialized
        /// check, unlike the gain and scale callbacks.
        /// </summary>
        private static void OnActualSampleChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var source = (StripViewer)sender;
            InvokeRefresh(source);
        }

        public static readonly DependencyProperty IsRRVisibleProperty;

        private static void OnIsRRVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = (StripViewer)d;
            // Collapsed, not Hidden, so the RR border takes no layout space while off.
            if ((bool)e.NewValue) { v.rrBorder.Visibility = Visibility.Visible; }
            else v.rrBorder.Visibility = Visibility.Collapsed;
        }

        public bool IsRRVisible
        {
            get { return (bool)GetValue(IsRRVisibleProperty); }
            set { SetValue(IsRRVisibleProperty, value); }
        }

        public static readonly DependencyProperty ShowCaliperProperty;

        private static void OnShowCaliperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = (StripViewer)d;
            // The caliper appears only once data is loaded; asking for it earlier takes the else
            // branch, which keeps it collapsed and unchecks the toggle button.
            if ((bool)e.NewValue && FileData.IsInitialized)
            {
                v.caliper.Visibility = Visibility.Visible;
                v.marchBorder.Visibility = Visibility.Visible;
                // Centres the caliper horizontally, e.g. control width 800 and caliper width 100
                // give Left 350.
                v.caliper.SetValue(Canvas.LeftProperty, (v.ActualWidth - v.caliper.ActualWidth) / 2.0);
                // Raises the caliper above sibling elements that have a lower Z-index.
                Panel.SetZIndex(v.caliper, 90);
                v.ButtonShowCaliper.IsChecked = true;
            }
            else
            {
                v.caliper.Visibility = Visibility.Collapsed;
                v.marchBorder.Visibility = Visibility.Collapsed;
                v.ButtonShowCaliper.IsChecked = false;
            }
            // The refresh runs in both branches, so hiding the caliper also redraws.
            InvokeRefresh(v);
        }

        public bool IsCaliperVisible
        {
            get { return (bool)GetValue(ShowCaliperProperty); }
            set { SetValue(ShowCaliperProperty, value); }
        }

        public static readonly DependencyProperty GainProperty;

        private static void OnGainChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = (StripViewer)d;
            // A gain set before data is loaded is stored but draws nothing until a later refresh.
            if (FileData.IsInitialized) InvokeRefresh(v);
        }

        public double Gain
        {
            get { return (double)GetValue(GainProperty); }
            set { SetValue(GainProperty, value); }
        }

        private double Zoom
        {
            get
            {
                // Without a layout handle the zoom reads as 1.0, and the setter does nothing.
                if (layoutHandle != null) return GetZoom(layoutHandle);
                else return 1.0;
            }
            set
            {
                if (layoutHandle != null)
                {
                    // A zoom of 1.0 first calls ResetOffset on the layout handle before the zoom is
                    // applied.
                    if (value == 1.0) layoutHandle.ResetOffset();
                    SetZoom(layoutHandle, value);
                }
            }
        }

        public static readonly DependencyProperty ScaleProperty;

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var a = (StripViewer)d;
            if (FileData.IsInitialized)
            {
                // The slider stops at the last start sample that still fills the screen, e.g.
                // 10000 samples with 2500 on screen gives 7500; arrows step one SampleRate's worth
                // of samples, paging one screen.
                a.timeSlider.Maximum = FileData.ChannelLength - a.SamplesOnScreen;
                a.timeSlider.SmallChange = FileData.SampleRate;
                a.timeSlider.LargeChange = a.SamplesOnScreen;
                InvokeRefresh(a);
            }
            // This caliper step runs even when no data is loaded, but needs the caliper to be
            // visible.
            if (a.caliper != null && a.IsCaliperVisible)
            {
                // Dividing by old/new multiplies by new/old, keeping the same time span under the
                // caliper: old 25, new 50 gives ratio 0.5, so Left 100 becomes 200 and width 40
                // becomes 80.
                var ratio = (double)e.OldValue / (double)e.NewValue;
                var left = (double)a.caliper.GetValue(Canvas.LeftProperty) / ratio;
                var width = a.caliper.Width / ratio;
                if (width + left < a.stripCanvas.ActualWidth)
                {
                    a.caliper.SetValue(Canvas.LeftProperty, left);
                    a.caliper.Width = width;
                }
                else
                {
                    // If the rescaled caliper would run past the canvas's right edge it is hidden
                    // instead, which goes through OnShowCaliperChanged.
                    a.IsCaliperVisible = false;
                }
            }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        private double ActualWidthINmm => TransformValue(stripCanvas.ActualWidth);

        private double TimeToDisplay
        {
            get
            {
                // The canvas width in the units TransformValue returns, divided by Scale.
                return ActualWidthINmm / Scale;
            }
        }

        private double SamplesOnScreen
        {
            get
            {
                // Canvas width in pixels divided by the width of one sample at the current scale
                // and rate; a NaN result is reported as 0.
                var result = stripCanvas.ActualWidth / TransformValueForChannel(Scale, GetSampleRate());
                return !double.IsNaN(result) ? result : 0.0;
            }
        }

        public Brush BackgroundBrush
        {
            get
            {
                return stripCanvas.Background;
            }
            set
            {
                stripCanvas.Background = value;
            }
        }

        public long ActualSample
        {
            get
            {
                var result = (long)GetValue(ActualSampleProperty);
                // Reads are capped at FileData.ChannelLength itself, not ChannelLength - 1, and
                // the setter turns negatives into 0.
                return result < FileData.ChannelLength ? result : FileData.ChannelLength;
            }
            set
            {
                SetValue(ActualSampleProperty, value >= 0 ? value : 0);
            }
        }

        #endregion

        public int ChannelsNumber
        {
            get
            {
                return channelCount;
            }
            set
            {
                channelCount = value;
                // Rebuilds the list with one checkbox per channel, labelled from LongNames[i], so
                // LongNames needs at least value entries; every channel starts checked.
                chnnelsCombo.Items.Clear();
                for (var i = 0; i < value; i++)
                {
                    var o = new CheckBox()
                    {
                        Content = ProgramData.LocalizedChnnelNames.LongNames[i],
                        IsChecked = true
                    };
                    o.Click += OnChannelChecked;

                    chnnelsCombo.Items.Add(o);
                }
            }
        }

        private void OnChannelChecked(object a, RoutedEventArgs b)
        {
            UpdateAnalysisChannelsCollection();
            // Counts the checked boxes so at least one channel always stays selected.
            int count = 0;
            foreach (CheckBox i in chnnelsCombo.Items)
            {
                if (i.IsChecked.Value)
                {
                    count++;
                }
            }
            if (count == 0)
            {
                (a as CheckBox).IsChecked = true;
                return;
            }
            RenderStrips();
        }


        /// <summary>
        /// Shared by all instances; maps the localized display text of a PrintModes value back to
        /// the value.
        /// </summary>
        private static VALLEVEX.Data.Tools.EnumDisplayer enumDisplayer = new VALLEVEX.Data.Tools.EnumDisplayer(typeof(PrintModes));
        public bool IsFiltersEnabled
        {
            get { return (bool)GetValue(IsFiltersEnabledProperty); }
            set { SetValue(IsFiltersEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsFiltersEnabledProperty;

        private static void OnIsFiltersEnabledChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            var v = (a as StripViewer);
            if (FileData.IsInitialized)
                v.RenderStrips();
        }

        private void OnPrintComboSelectionChanged(object sender, MouseButtonEventArgs e)
        {
            if (!FileData.IsInitialized)
                return;

            string local = (sender as ComboBoxItem).Content.ToString();
            // Preset to ShortRemarks and passed by ref for the lookup to overwrite.
            object value = PrintModes.ShortRemarks;
            enumDisplayer.GetEnumValueByDisplayValue(local, ref value);
            PrintReport((PrintModes)value);
        }

        internal void PrintReport(PrintModes a)
        {
            // Created before the try so the finally block can close it on every path, including
            // Short mode, where it is never shown.
            var remarksW = new VALLEVEX.Controls.RemarksWindow.RemarksWindow() { Owner = MainWindow.Instance };
            UpdateAnalysisChannelsCollection();
            try
            {
                var reportViewer = new ReportViewer();
                switch (a)
                {
                    case PrintModes.Short:
                        // ActualSample is narrowed to int for QuickPrint; Short mode prints with
                        // an empty remark.
                        reportViewer.QuickPrint((int)ActualSample,
                            "");
                        break;
                    case PrintModes.ShortRemarks:
                        remarksW.ShowDialog();
                        // Prints only when the remarks dialog returned true; any other PrintModes
                        // value prints nothing.
                        if (remarksW.DialogResult.Value)
                        {
                            reportViewer.QuickPrint((int)ActualSample,
                                remarksW.Remark);
                        }
                        break;
                }
            }
            finally
            {
                remarksW.Close();
            }
        }

        private void ResetStripCanvas(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A true value renders the strips again; false tears down everything drawn.
            if ((bool)e.NewValue)
            {
                RenderStrips();
                return;
            }

            IsCaliperVisible = false;
            stripCanvas.Children.Clear();
            // Setting Capacity to 0 after Clear also frees the backing storage of each collection
            // and list.
            stripCanvas.Children.Capacity = 0;
            renderedElements.Clear();
            renderedElements.Capacity = 0;
            gainCanvas.Children.Clear();
            gainCanvas.Children.Capacity = 0;
            rrCanvas.Children.Clear();
            rrCanvas.Children.Capacity = 0;
            gainItems.Clear();
            gainItems.Capacity = 0;
            labels.Clear();
            labels.Capacity = 0;
            // Dropping the cached point collections means the next render builds the traces again.
            channelTraces = null;
        }

        public void UpdateAnalysisChannelsCollection()
        {
            // Entry i of AnalysisChannels mirrors checkbox i, so the array needs at least as many
            // entries as there are checkboxes.
            for (var i = 0; i < chnnelsCombo.Items.Count; i++)
                ReportData.CurrentAnalysisData.AnalysisChannels[i] =
                    (chnnelsCombo.Items[i] as CheckBox).IsChecked.Value;
        }

        private void OnFileDataChannelsChanged(object sender, EventArgs e)
        {
            // Resetting the count rebuilds the checkboxes, so every channel becomes selected
            // again.
            ChannelsNumber = FileData.Channels;
        }

        private void OnStripCanvasContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Opening the strip's context menu stops scanning first.
            StopScan(scanControl);
        }
    }
}
