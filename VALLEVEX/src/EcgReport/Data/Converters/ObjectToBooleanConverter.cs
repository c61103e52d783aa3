/*
 * Reduces any bound value to whether it is non-null; only the forward direction carries meaning.
 */
using System;
using System.Windows.Data;

namespace EcgReport.Data.Converters
{
   public class ObjectToBooleanConverter : IValueConverter
   {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // Only null maps to false; a zero, an empty string or a false boolean still yields true,
         // because only the reference is tested.
         return (value == null)
                ? false
                : true;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         return new System.NotImplementedException();
      }

      #endregion IValueConverter Members
   }
}
