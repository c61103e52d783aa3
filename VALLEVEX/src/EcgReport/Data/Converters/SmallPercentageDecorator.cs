/*
 * Formats a percentage value as text, replacing zero and values under 0.1 with fixed strings from
 * the string table.
 */
using System.Globalization;

namespace EcgReport.Data.Converters
{
    public class SmallPercentageDecorator
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string Decorate(double val)
      {
          string retVal = string.Empty;

          if ( val == 0 )
          {
              retVal = Resources2.StringTable.ubw(18372);
          }
          else if ( val < 0.1 )
          {
              retVal = Resources2.StringTable.ubw(38562);
          }
          else
          {
              // The format keeps up to nine decimals, drops trailing zeros and uses the current
              // culture's separator; for example 12.5 gives "12.5" and 100 gives "100".
              retVal = val.ToString("##0.#########", CultureInfo.CurrentCulture);
          }

          return retVal;
      }
    }
}
