/*
 * Provides a WPF up-down input whose integer Value is kept between MinValue and MaxValue. The
 * three properties are dependency properties, so they can be bound and styled. Typing in the text
 * box, or clicking the add or subtract button, parses the current text, clamps the result and
 * writes it to Value.
 */
using System;

namespace EcgReport.Controls.NumericUpDown
{
    /// <summary>
    /// Interaction logic for NumericUpDownControl.xaml
    /// </summary>
    public partial class NumericUpDownControl
    {
        /// <summary>
        /// Defaults are 20 to 30, with Value at 25. No coercion or validation is registered, so the
        /// three properties are not checked against one another when set.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MinValueProperty = System.Windows.DependencyProperty.Register("MinValue", 
                                                                                                                               typeof(int), typeof(NumericUpDownControl), 
                                                                                                                               new System.Windows.UIPropertyMetadata(20));
        public static readonly System.Windows.DependencyProperty MaxValueProperty = System.Windows.DependencyProperty.Register("MaxValue", typeof(int), typeof(NumericUpDownControl), new System.Windows.UIPropertyMetadata(30));
        public static readonly System.Windows.DependencyProperty ValueProperty = System.Windows.DependencyProperty.Register("Value", typeof(int), typeof(NumericUpDownControl), new System.Windows.UIPropertyMetadata(25, new System.Windows.PropertyChangedCallback(OnHeightChanged)));

        public int MinValue 
        {
            get
            {
                return (int)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        public int MaxValue 
        { 
            get
            {
                return (int)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        public int Value 
        { 
            get
            {
                return (int)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private static void OnHeightChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        { }

        public NumericUpDownControl()
        {
            InitializeComponent();

            // In the designer the handler is not attached, so typing there does not change Value.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return;

            textBox.TextChanged += textBox_TextChanged;
        }

        private void textBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            double v;

            if (!double.TryParse(textBox.Text, out v))
                return;
            // This takes the smaller of the parsed number and MaxValue, then the larger of that
            // and MinValue, so when MinValue exceeds MaxValue the result is MinValue. The cast
            // then truncates, so 27.9 gives 27. Text that does not parse, such as an empty box,
            // leaves Value unchanged.
            Value = (int)Math.Max(Math.Min(v, MaxValue), MinValue);
        }

        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            double v;
            

            if (!double.TryParse(textBox.Text, out v))
                return;
            // Steps from the text rather than from Value, so the number shown in the box is what
            // gets incremented. With MaxValue 30 and text 30, 31 clamps back to 30.
            Value = (int)Math.Max(Math.Min(v + 1, MaxValue), MinValue);
           
        }


        private void btnSubtract_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            double v;

            if (!double.TryParse(textBox.Text, out v))
                return;
            // With MinValue 20 and text 20, 19 clamps up to 20, so repeated clicks stop at the
            // lower bound.
            Value = (int)Math.Max(Math.Min(v - 1, MaxValue), MinValue);

        }
    }
}
