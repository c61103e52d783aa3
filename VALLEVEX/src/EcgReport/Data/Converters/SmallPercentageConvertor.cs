/*
 * Binds a double to its percentage text by delegating to SmallPercentageDecorator, which holds the
 * display rules; null gives an empty string.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace EcgReport.Data.Converters
{
    public class SmallPercentageConvertor : IValueConverter
   {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
          SmallPercentageDecorator sp;

          if ( value == null )
              return string.Empty;

          sp = new SmallPercentageDecorator();
          // The unboxing cast needs a boxed double, so an int or a string value throws
          // InvalidCastException here.
          return sp.Decorate((double)value);
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return new NotImplementedException();
      }

      #endregion
   }
}
