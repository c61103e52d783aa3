/*
 * Maps a value whose text parses as a boolean to a WPF Visibility: true gives Visible, false gives
 * Collapsed, and anything else leaves Visible.
 */
namespace VALLEVEX.Data.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class BooleanToHiddenVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Fallback when parsing fails: a null value or text such as "yes" throws and is
            // swallowed, leaving Visible.
            var visibility = Visibility.Visible;

            try
            {
                // Parses the string form, so both a bool and the text "False" are accepted.
                var flag = bool.Parse(value.ToString());

                if (flag)
                {
                    visibility = Visibility.Visible;
                }
                else
                {
                    visibility = Visibility.Collapsed;
                }

                return visibility;
            }
            catch (Exception)
            {
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the Visibility unchanged rather than a boolean.
            return value;
        }

        #endregion
    }
}
