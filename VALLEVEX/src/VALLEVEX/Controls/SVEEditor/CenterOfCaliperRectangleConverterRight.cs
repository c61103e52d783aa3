/*
 * Wraps a bound double into a margin that sets only the right side, so the value moves content in
 * from the right edge; the conversion is one-way.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Globalization;
using System.Windows.Media.Effects;

namespace VALLEVEX.Controls.SVEEditor
{
   public class CenterOfCaliperRectangleConverterRight : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so the value must be a boxed double; an int or null throws
            // instead.
            double result = (double)value;
            return new Thickness(0, 0, result, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding has to be one-way, since any write-back throws.
            throw new NotSupportedException();
        }
    }
}
