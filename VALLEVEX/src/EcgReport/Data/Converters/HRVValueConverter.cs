/*
 * Formats an HRV value for display. The result is the number rounded to two decimals, or integer
 * zero for anything below the minimum. A minus sign is shown instead when the record spans more
 * than a week, or when the text does not parse, exceeds the maximum or is NaN.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using VALLEVEX.Data.Static;

namespace EcgReport.Data.Converters
{
   public class HRVValueConverter : IValueConverter
    {
        /// <summary>
        /// Values below this bound, negatives included, display as integer zero rather than being
        /// rounded.
        /// </summary>
        private double MinAllowed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            get { return 0.01; }
        }

        private double MaxAllowed {
           [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

           get { return 99999.99;}
        }

        private static string MinusSign
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            get { return "-"; }
        }


      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
          double number;
          bool parseSuceeded;

          // This is checked before parsing, so for records longer than a week every value shows as
          // a minus sign whatever the input.
          if (ReportData.CurrentAnalysisData.IsRecordTimeMoreThanWeek())
              return MinusSign;

          parseSuceeded = double.TryParse(value.ToString(), out number);
          if (!parseSuceeded)
              return MinusSign;

          if (number < MinAllowed)
              return 0;

          if (number > MaxAllowed)
              return MinusSign;

          // NaN compares false against both bounds above, so it only gets caught here.
          if (double.IsNaN(number))
              return MinusSign;

          // For example 45.678 becomes 45.68; the result is returned as a double, not as text.
          number = Math.Round(number, 2);
          return number;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
          return null;
      }

      #endregion
    }
}
