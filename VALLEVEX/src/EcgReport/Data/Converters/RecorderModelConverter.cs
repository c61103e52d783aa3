/*
 * Maps recorder model values to display names for binding. Convert accepts the enum or its text,
 * parses it back to Descriptor.Model, and picks a name per model. Values that are not model names
 * come back as their own text, and null becomes an empty string. ConvertBack gives null, so
 * nothing is written back to the source.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Descriptor = VALLEVEX.IO.NR_Recorder.Record.Section0.Descriptor;

namespace EcgReport.Data.Converters
{
   // converts the Model enumeration to String
   internal class RecorderModelConverter : IValueConverter
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
          string returnValue, retVal;
          Descriptor.Model modelType;

          if ( value == null )
              return string.Empty;

          retVal = value.ToString();

          modelType = Descriptor.Model.Unspecified;
          // Parsing the text also accepts a model that was already turned into a string;
          // Enum.TryParse accepts numeric text too, so "5" parses even when no member has that
          // value and then falls to the default branch.
          bool success = Enum.TryParse<Descriptor.Model>(value.ToString(), out modelType);
          if (!success)
              return retVal;

          // Only four models get a dedicated name here; other members, Unspecified included, show
          // their enum name through ToString.
          switch ( modelType )
          {
              case Descriptor.Model.NR307:
                  returnValue = Resources2.StringTable.ubw(37804);
                  break;
              case Descriptor.Model.NR1207:
                  returnValue = "NR-1207";
                  break;
              case Descriptor.Model.NR302:
                  returnValue = Resources2.StringTable.ubw(738);
                  break;
              case Descriptor.Model.NR314:
                  returnValue = "NR-314";
                  break;
              default:
                  returnValue = value.ToString();
                  break;
          }

          return returnValue;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return null;
      }

      #endregion
    }
}
