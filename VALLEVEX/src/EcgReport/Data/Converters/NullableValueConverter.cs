/*
 * Passes values through unchanged toward the target. On the way back, it turns empty text into
 * null, so a cleared field sets the source to null.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace EcgReport.Data.Converters
{
   public class NullableValueConverter : IValueConverter
   {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return value;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // Any value whose ToString is empty maps to null; everything else, whitespace included,
         // is passed back unchanged.
         if ( string.IsNullOrEmpty( value.ToString() ) )
         return null;

         return value;
      }

      #endregion IValueConverter Members
   }
}
