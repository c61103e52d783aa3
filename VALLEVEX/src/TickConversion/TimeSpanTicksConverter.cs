/*
 * Binding converter between a TimeSpan and its tick count as a long, in both directions, rejecting
 * any other target type.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace TickConversion
{
    [ValueConversion(typeof(TimeSpan), typeof(long))]
    class TimeSpanTicksConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(long)) throw new InvalidOperationException("The target must be a long");
            // Unboxing fails with an exception if value is not a boxed TimeSpan, including null.
            return ((TimeSpan)value).Ticks;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(TimeSpan)) throw new InvalidOperationException("Target should be timespan type");
            // The value must be a boxed long; any other numeric type fails to unbox.
            return TimeSpan.FromTicks((long)value);
        }
    }
}
