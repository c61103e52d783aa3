/*
 * Builds a Thickness whose only nonzero side is the right margin, set to the second bound value
 * minus the first. A wrong value count or an unset input yields UnsetValue, and ConvertBack
 * returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Converters
{
    class ThicknessConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 2)
                return DependencyProperty.UnsetValue;
            if (values[0] == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;
            if (values[1] == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            double change = (double)values[0];
            double oldMarginLeft = (double)values[1];

            // Both inputs must be boxed doubles or the casts throw; for example, change 10 and 50
            // give a right margin of 40.
            return new Thickness(0, 0, oldMarginLeft - change, 0);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
