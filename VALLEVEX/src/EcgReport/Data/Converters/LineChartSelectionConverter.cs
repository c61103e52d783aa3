/*
 * Lets a group of toggle controls select one value. A control is checked when the bound value
 * equals its parameter, and checking it writes that parameter back to the source.
 */
using System;
using System.Windows.Data;

namespace EcgReport.Data.Converters
{
   public class LineChartSelectionConverter : IValueConverter
   {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         return value.Equals(parameter);
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // Unchecking returns Binding.DoNothing, so the source keeps the value written by
         // whichever control was checked.
         if (!value.Equals(true))
         return Binding.DoNothing;

         return parameter;
      }

      #endregion IValueConverter Members
   }
}
