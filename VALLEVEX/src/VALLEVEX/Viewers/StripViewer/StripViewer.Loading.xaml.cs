/*
 * Sets up the strip viewer when it loads and keeps its controls in step with the loaded ECG data
 * and the strip canvas's pan/zoom. The viewer load handler builds the print-mode list, reads
 * localized header, footer and label text, then renders the strips. Slider load and data changes
 * size the time slider from the channel length, and data changes also reset the time picker to
 * cover the recording. UpdateStripTransforms copies parts of the strip canvas matrix onto the
 * gain, RR and march canvases and the labels, so each follows only the axes it should.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Lookups2;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Viewers.StripViewer
{
    public partial class StripViewer : UserControl
    {
        #region Methods

        private void OnViewerLoaded(object sender, EventArgs e)
        {
            enumDisplayer = new EnumDisplayer(typeof(PrintModes));
            // Makes the print combo's ItemsSource binding re-read its source now that the enum
            // displayer has been created.
            printCombo.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();

            headerText = (string)GetLocalizedValue(GetLocalizedString(85510), GetLocalizedString(63252));
            printLabel = LocalizationHelper.GetLocalizedValue((string)GetLocalizedString(54266), (string)GetLocalizedString(123938));
            amplitudeLabelFormat = LocalizationHelper.GetLocalizedValue((string)GetLocalizedString(123950), (string)GetLocalizedString(124044));
            footerText = LocalizationHelper.GetLocalizedValue((string)GetLocalizedString(85710), (string)GetLocalizedString(85804));
            firstLabel = LocalizationHelper.GetLocalizedValue((string)GetLocalizedString(85604), (string)GetLocalizedString(85700));

            RenderStrips();
        }

        private void OnSliderLoaded(object sender, RoutedEventArgs e)
        {
            this.BackgroundBrush = (Brush)GetGridBrush();

            filtersCheckBox.Visibility = Visibility.Collapsed;
            // Slider limits are set only when data is loaded, but the strips are still rendered
            // either way.
            if (FileData.IsInitialized)
            {
                // The slider value is the first visible sample. With 10000 samples and 2500 on
                // screen, the maximum is 7500, so the last screen ends at the final sample.
                timeSlider.Maximum = FileData.ChannelLength - SamplesOnScreen;
                // One small step moves the view by one second's worth of samples.
                timeSlider.SmallChange = GetSampleRate();
                timeSlider.LargeChange = SamplesOnScreen;
            }

            RenderStrips();
        }

        private void OnFiltersChecked(object sender, RoutedEventArgs e)
        {
        }

        private void OnPrintComboChanged(object sender, EventArgs e)
        {
        }

        private void UpdateTimePicker()
        {
            if (!FileData.IsInitialized)
            {
                return;
            }

            TimePicker.MinTime = new TimeSpan(FileData.BaseDateTime.Ticks);
            // The picker ends at base time plus the recording length in seconds. For example,
            // 360000 samples at 250 Hz adds 1440 s.
            SetMaxTime(TimePicker, new TimeSpan((FileData.BaseDateTime + TimeSpan.FromSeconds(FileData.ChannelLength / FileData.SampleRate)).Ticks));
            SetTimePickerValue(TimePicker, TimePicker.MinTime);
        }

        public void OnEcgDataChanged(object sender, EventArgs e)
        {
            ChannelsNumber = GetChannels();
            timeSlider.Maximum = FileData.ChannelLength - SamplesOnScreen;
            timeSlider.SmallChange = (double)FileData.SampleRate;
            timeSlider.LargeChange = SamplesOnScreen;
            timeSlider.IsEnabled = true;
            UpdateTimePicker();
        }

        private void UpdateStripTransforms(object sender, EventArgs e)
        {
            Matrix stripMatrix = stripCanvas.RenderTransform.Value;

            // The gain canvas keeps the strip's vertical scale and offset, with a horizontal scale
            // of 1, so it follows only vertical zoom and pan.
            var transform = new MatrixTransform(1d, stripMatrix.M12, stripMatrix.M21, stripMatrix.M22, 1d, stripMatrix.OffsetY);
            gainCanvas.RenderTransform = transform;

            // The RR canvas follows horizontal zoom and pan, with a vertical scale of 1.
            transform = new MatrixTransform(stripMatrix.M11, stripMatrix.M12, stripMatrix.M21, 1d, stripMatrix.OffsetX, 1d);
            rrCanvas.RenderTransform = transform;

            transform = new MatrixTransform(1d / stripMatrix.M22, 0d, 0d, 1d, 1d, 1d);
            foreach (FrameworkElement element in rrCanvas.Children)
            {
                if (element is Line)
                {
                    element.RenderTransform = new MatrixTransform(1d, 0d, 0d, 1d, 1d, 1d);
                }
                else if (element is Border)
                {
                    // A zero or negative horizontal offset is replaced with 1, so the division
                    // below never uses zero or a negative value.
                    double offsetX = stripMatrix.OffsetX > 0d ? stripMatrix.OffsetX : 1d;
                    element.RenderTransform = new MatrixTransform(1d / stripMatrix.M22, 0d, 0d, 1d, 1d / offsetX, 1d);
                }
                else
                {
                    element.RenderTransform = transform;
                }
            }

            transform = new MatrixTransform(stripMatrix.M11, stripMatrix.M12, stripMatrix.M21, 1d, stripMatrix.OffsetX, 1d);
            marchCanvas.RenderTransform = transform;

            transform = new MatrixTransform(1d / stripMatrix.M22, 0d, 0d, 1d, 1d, 1d);
            foreach (FrameworkElement element in marchCanvas.Children)
            {
                element.RenderTransform = transform;
            }

            // Labels apply the inverse of both strip scales, so their text keeps the same size as
            // the canvas zooms.
            transform = new MatrixTransform(1d / stripMatrix.M11, 0d, 0d, 1d / stripMatrix.M22, 1d, 1d);
            foreach (UIElement label in labels)
            {
                label.RenderTransform = transform;
            }
        }

        private void OnBorderLayoutUpdated(object sender, EventArgs e)
        {
            // Adorners are re-added on every layout pass of the border.
            AddZoomTextAdorners(canvasBorder);
        }

        public void InitializeStrips(int channelsNumber, int samplesOnScreen)
        {
            stripCanvas.Children.Clear();
            // The caliper is put back after clearing, so it stays on the canvas.
            stripCanvas.Children.Add(caliper);

            channelTraces = new PointCollection[channelsNumber];
            for (int i = 0; i < channelsNumber; i++)
            {
                // Each channel gets its own point buffer, pre-sized to one screen of samples.
                channelTraces[i] = new PointCollection(samplesOnScreen);
            }
        }

        private double GetHeartRateForRange(long start, long end)
        {
            // The long sample bounds are narrowed to int for the calculator.
            return HeartRateCalculator.GetHrForBeatRange((int)start, (int)end);
        }

        #endregion Methods
    }

}
