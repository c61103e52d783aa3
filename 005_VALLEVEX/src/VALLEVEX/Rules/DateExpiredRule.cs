using System;
using System.Globalization;
using System.Windows.Controls;


namespace VALLEVEX.Rules
{
    /// <summary>
    /// DateExpiredRule
    /// </summary>
    public class DateExpiredRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The value must be a non-null DateTime; any other value throws on the cast.
            var date = (DateTime)value;
            // Only dates strictly before the current local time pass.
            return new ValidationResult(date < DateTime.Now, Resources2.StringTable.ubw(137218));
        }
    }
}
