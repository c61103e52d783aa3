using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VALLEVEX.Controls.NumericUpDown
{
    /// <summary>
    /// An up-down box for a decimal Value: a text box and two buttons that step the value by
    /// Increment, laid out like NumericUpDownControl. Text that does not parse leaves Value as it
    /// was; Value is kept between Minimum and Maximum (unbounded until they are set).
    /// </summary>
    public class CustomNumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal),
            typeof(CustomNumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal),
            typeof(CustomNumericUpDown), new FrameworkPropertyMetadata(decimal.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal),
            typeof(CustomNumericUpDown), new FrameworkPropertyMetadata(decimal.MaxValue, OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(decimal),
            typeof(CustomNumericUpDown), new FrameworkPropertyMetadata(1m));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(CustomNumericUpDown));

        private readonly TextBox textBox = new TextBox();

        public CustomNumericUpDown()
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            textBox.VerticalContentAlignment = VerticalAlignment.Center;
            textBox.Text = Value.ToString(CultureInfo.CurrentCulture);
            textBox.LostFocus += (s, e) => ReadText();
            grid.Children.Add(textBox);

            var buttons = new Grid();
            buttons.RowDefinitions.Add(new RowDefinition());
            buttons.RowDefinitions.Add(new RowDefinition());
            var up = new RepeatButton { Content = "+" };
            up.Click += (s, e) => { ReadText(); if (Value <= Maximum - Increment) Value += Increment; else Value = Maximum; };
            var down = new RepeatButton { Content = "-" };
            down.Click += (s, e) => { ReadText(); if (Value >= Minimum + Increment) Value -= Increment; else Value = Minimum; };
            Grid.SetRow(down, 1);
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            Grid.SetColumn(buttons, 1);
            grid.Children.Add(buttons);
            Content = grid;
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public decimal Increment
        {
            get { return (decimal)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private void ReadText()
        {
            decimal v;
            if (decimal.TryParse(textBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out v))
                Value = v;
            textBox.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var control = (CustomNumericUpDown)d;
            decimal v = (decimal)value;
            if (v < control.Minimum)
                return control.Minimum;
            if (v > control.Maximum)
                return control.Maximum;
            return v;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (CustomNumericUpDown)d;
            control.textBox.Text = ((decimal)e.NewValue).ToString(CultureInfo.CurrentCulture);
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<decimal>((decimal)e.OldValue, (decimal)e.NewValue, ValueChangedEvent));
        }
    }
}
