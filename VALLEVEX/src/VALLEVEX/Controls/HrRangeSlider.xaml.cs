/*
 * Provides a WPF control that picks a numeric range with two sliders, LowerSlider and UpperSlider,
 * declared in the XAML. The control also exposes Minimum, LowerValue, UpperValue and Maximum as
 * dependency properties. The two ValueChanged handlers keep the upper thumb at least 10 above the
 * lower one, with each handler correcting its own slider first and then pushing the other.
 */
namespace VALLEVEX.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// HrRangeSlider.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class HrRangeSlider : UserControl
    {
        /*-----------------------------------------------------------------------------*
                    속성 정의
        *-----------------------------------------------------------------------------*/
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(HrRangeSlider), new UIPropertyMetadata(0d));
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(HrRangeSlider), new UIPropertyMetadata(0d));
        public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register("UpperValue", typeof(double), typeof(HrRangeSlider), new UIPropertyMetadata(0d));
        /// <summary>
        /// Maximum defaults to 1 while the other three default to 0, so an unset control spans 0 to
        /// 1.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(HrRangeSlider), new UIPropertyMetadata(1d));

        /*-----------------------------------------------------------------------------*
                Encapsulation for XAML Property 
        *-----------------------------------------------------------------------------*/
        public double Minimum
        {
            get { return (double)base.GetValue(HrRangeSlider.MinimumProperty); }
            set { base.SetValue(HrRangeSlider.MinimumProperty, value); }
        }

        public double LowerValue
        {
            get { return (double)base.GetValue(HrRangeSlider.LowerValueProperty); }
            set { base.SetValue(HrRangeSlider.LowerValueProperty, value); }
        }

        public double UpperValue
        {
            get { return (double)base.GetValue(HrRangeSlider.UpperValueProperty); }
            set { base.SetValue(HrRangeSlider.UpperValueProperty, value); }
        }

        public double Maximum
        {
            get { return (double)base.GetValue(HrRangeSlider.MaximumProperty); }
            set { base.SetValue(HrRangeSlider.MaximumProperty, value); }
        }

        public HrRangeSlider()
        {
            InitializeComponent();
        }

        private void HrRange_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Caps the lower thumb at 10 below the upper slider's Maximum, so the upper thumb
            // keeps room above it; for example, with Maximum 100, a drag to 95 is pulled back to
            // 90.
            LowerSlider.Value = Math.Min(UpperSlider.Maximum - 10, LowerSlider.Value);
            // Raises the upper thumb to at least lower + 10, and that change can in turn run
            // UpperSlider_ValueChanged.
            UpperSlider.Value = Math.Max(UpperSlider.Value, LowerSlider.Value + 10);
        }

        private void UpperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Keeps the upper thumb at least 10 above the lower slider's Minimum; for example,
            // with Minimum 0, a drag to 4 becomes 10.
            UpperSlider.Value = Math.Max(UpperSlider.Value, LowerSlider.Minimum + 10);
            // Then pulls the lower thumb down to at most upper - 10, keeping the gap from this
            // side.
            LowerSlider.Value = Math.Min(UpperSlider.Value - 10, LowerSlider.Value);
        }
    }

   
}
