using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace VALLEVEX.Controls.Validation
{
    /// <summary>
    /// A patient field that must be filled and may hold only characters legal in a file name,
    /// since the record's file is named after it.
    /// </summary>
    public class IsRequiredFieldRule : ValidationRule
    {
        public string ErrorMessage { get; set; }

        protected virtual char[] IllegalCharacters
        {
            get { return Path.GetInvalidFileNameChars(); }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value as string;

            if (string.IsNullOrWhiteSpace(text) || text.IndexOfAny(IllegalCharacters) != -1)
                return new ValidationResult(false, ErrorMessage);

            return ValidationResult.ValidResult;
        }
    }

    /// <summary>
    /// As IsRequiredFieldRule, but the forward slash is allowed (names may hold it).
    /// </summary>
    public class IsRequiredFieldRuleIncludeSlash : IsRequiredFieldRule
    {
        protected override char[] IllegalCharacters
        {
            get { return Path.GetInvalidFileNameChars().Where(p => !p.Equals('/')).ToArray(); }
        }
    }

    /// <summary>
    /// A date of birth: set, within the last 120 years and before now.
    /// </summary>
    public class DOBFieldRule : ValidationRule
    {
        public string ErrorMessage { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                if (date > DateTime.Now.AddYears(-120) && date < DateTime.Now)
                    return ValidationResult.ValidResult;
            }

            return new ValidationResult(false, ErrorMessage);
        }
    }
}
