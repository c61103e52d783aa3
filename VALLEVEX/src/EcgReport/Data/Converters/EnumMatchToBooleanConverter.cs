/*
 * Binds a radio-button style boolean to an enum property. Convert reports whether the bound
 * value's text matches the converter parameter, ignoring case. ConvertBack turns a true back into
 * the enum member named by the parameter, and any other input into null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace EcgReport.Data.Converters
{
   public class EnumMatchToBooleanConverter : IValueConverter
   {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

      #region IValueConverter Members

      public object Convert(object value, System.Type targetType,
                            object parameter, CultureInfo culture)
      {
          if (value == null)
              return false;

          if (parameter == null)
              return false;

          // The comparison is by text, so the parameter can be the member name as written in XAML;
          // a value whose name is Weekly and a parameter of "weekly" give true.
          string checkValue = value.ToString();
          string targetValue = parameter.ToString();

          return checkValue.Equals(targetValue,
                                       StringComparison.InvariantCultureIgnoreCase);
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object ConvertBack(object value, System.Type targetType,
                                object parameter, CultureInfo culture)
      {
          if (value == null)
              return null;

          if (parameter == null)
              return null;

          bool useValue = (bool)value;
          string targetValue = parameter.ToString();

          // An unchecked control returns null, so only the control being checked writes its member
          // back; Enum.Parse throws if the parameter names no member of targetType.
          if (!useValue)
              return null;

          return Enum.Parse(targetType, targetValue);
      }
   }

   #endregion
}
