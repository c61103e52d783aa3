/*
 * Produces the localized label for a review sort mode. Convert accepts only a SortModes value and
 * looks up each mode's text through LocalizationHelper.GetLocalizedValue, passing a resource group
 * and a key. Input that is not a SortModes gives an empty string, and so does a mode with no case
 * below.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using EcgReport.Viewers;
using VALLEVEX.Viewers;
using VALLEVEX.Data.Tools;

namespace EcgReport.Data.Converters
{
    public class ReviewSortingListLanguageConverter : IValueConverter
   {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
          string result;
          bool success;
          SortModes transformed;

          // A type test is used rather than a cast, so null or any other type returns an empty
          // string instead of throwing.
          success = value is SortModes;
          if ( !success )
              return "";

          transformed = (SortModes)value;
          // This is pre-set so that a member not listed below, or a number outside the defined
          // members, returns empty text.
          result = string.Empty;

          switch ( transformed )
          {
              case SortModes.Chronological:
                  // Three of the five cases use the PrimaryLanguage group with a
                  // Window_Review_Filter_Select_ key; Duration takes its group and key from the
                  // string table, and RR takes its group from the string table with the key
                  // Period.
                  result = LocalizationHelper.GetLocalizedValue("PrimaryLanguage",
                                                   "Window_Review_Filter_Select_Chronological");
                  break;
              case SortModes.HeartRate:
                  result = LocalizationHelper.GetLocalizedValue("PrimaryLanguage",
                                                            "Window_Review_Filter_Select_HeartRate");
                  break;
              case SortModes.Duration:
                  result = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(37992),
                                                   Resources2.StringTable.ubw(38124));
                  break;
              case SortModes.RR:
                  result = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(38442),
                                                   "Period");
                  break;
              case SortModes.Prematurity:
                  result = LocalizationHelper.GetLocalizedValue("PrimaryLanguage",
                                                        "Window_Review_Filter_Select_Prematurity");
                  break;
          }

          return result;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return new NotImplementedException();
      }

      #endregion
   }
}
