using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// A time entry: a text box holding Value, which is kept between MinTime and MaxTime. A typed
    /// time is taken when the box loses focus.
    /// </summary>
    public class TimePicker : UserControl
    {
        public static readonly DependencyProperty MinTimeProperty = DependencyProperty.Register("MinTime", typeof(TimeSpan),
            typeof(TimePicker), new PropertyMetadata(TimeSpan.Zero, OnRangeChanged));

        public static readonly DependencyProperty MaxTimeProperty = DependencyProperty.Register("MaxTime", typeof(TimeSpan),
            typeof(TimePicker), new PropertyMetadata(TimeSpan.MaxValue, OnRangeChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(TimeSpan),
            typeof(TimePicker), new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                null, CoerceValue));

        public TimePicker()
        {
            TextBox text = new TextBox { MinWidth = 80.0 };
            text.SetBinding(TextBox.TextProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay });
            Content = text;
        }

        public TimeSpan MinTime
        {
            get { return (TimeSpan)GetValue(MinTimeProperty); }
            set { SetValue(MinTimeProperty, value); }
        }

        public TimeSpan MaxTime
        {
            get { return (TimeSpan)GetValue(MaxTimeProperty); }
            set { SetValue(MaxTimeProperty, value); }
        }

        public TimeSpan Value
        {
            get { return (TimeSpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            TimePicker picker = (TimePicker)d;
            TimeSpan time = (TimeSpan)value;
            if (time < picker.MinTime)
                return picker.MinTime;
            if (time > picker.MaxTime)
                return picker.MaxTime;
            return time;
        }
    }
}
