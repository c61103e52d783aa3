/*
 * Works as a WPF multi-binding converter that returns the second bound value minus the first, both
 * as doubles. It passes DependencyProperty.UnsetValue through whenever the binding does not supply
 * exactly two usable values. Converting back is not supported.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Controls;

namespace Presentation.Converters
{
    partial class DifferenceConverter : IMultiValueConverter
    {
        public DifferenceConverter()
        {
            RegisterInstance(this);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double trackerOffset = 0, trackerTopPosition = 0;
            // Any count other than two is treated as not yet resolvable, so the binding falls back
            // instead of receiving a wrong number.
            if (values.Length != 2)
            {
                return DependencyProperty.UnsetValue;
            }
            else
            {
                if (values[0] == DependencyProperty.UnsetValue)
                {
                    return DependencyProperty.UnsetValue;
                }
                else if (values[1] == DependencyProperty.UnsetValue)
                {
                    return DependencyProperty.UnsetValue;
                }
                else
                {
                    // Both inputs must be boxed doubles for the casts to succeed; for example,
                    // values {12.5, 40.0} give 40.0 - 12.5 = 27.5.
                    trackerOffset = (double)values[0]; trackerTopPosition = (double)values[1];
                    return trackerTopPosition - trackerOffset;
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
