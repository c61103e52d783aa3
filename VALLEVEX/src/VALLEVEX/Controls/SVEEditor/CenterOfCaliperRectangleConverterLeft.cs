/*
 * Builds a margin from a bound Thickness that keeps only its right side and zeroes the others; the
 * conversion is one-way.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Data;
using System.Globalization;

namespace VALLEVEX.Controls.SVEEditor
{
   public class CenterOfCaliperRectangleConverterLeft : IValueConverter
    {
        public object Convert(object value,Type targetType,object parameter,CultureInfo culture)
        {
            // Any value that is not a Thickness, null included, yields null.
            if (!(value is Thickness))
            {
                return null;
            }

            Thickness thickness = (Thickness)value;
            double right = thickness.Right;

            // Left, top and bottom are dropped, so (5, 3, 12, 7) becomes (0, 0, 12, 0).
            return new Thickness(0, 0, right, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
