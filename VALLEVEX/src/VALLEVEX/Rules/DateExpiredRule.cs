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
            // A null value is invalid; any other non-DateTime value throws on the cast.
            if (value == null)
                return new ValidationResult(false, Resources2.StringTable.ubw(137218));
            var date = (DateTime)value;
            // Only dates strictly before the current local time pass.
            return new ValidationResult(date < DateTime.Now, Resources2.StringTable.ubw(137218));
        }
    }
}
