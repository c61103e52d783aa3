/*
 * Turns a prematurity value into a length measured down from Maximum_Range, scaled so the whole
 * span from Minimum_Range to Maximum_Range fills the length given as the converter parameter, and
 * turns such a length back.
 */
using System;
using System.Windows.Data;

namespace Converters
{
    class PercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = System.Convert.ToDouble(value);
            // Distance below the top of the range, so a value of 40 gives 100 - 40 = 60.
            double v2 = Math.Abs(VALLEVEX.Controls.SVEEditor.ConstantPrematurityRanges.Maximum_Range) - val;

            return (v2) * ratio(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = System.Convert.ToDouble(value);
            // Division binds before subtraction: with parameter 300, a length of 120 becomes 100 -
            // 120 / 2 = 40, undoing Convert.
            return Math.Abs(VALLEVEX.Controls.SVEEditor.ConstantPrematurityRanges.Maximum_Range) - (val) / ratio(parameter);
        }

        private double ratio(object parameter)
        {
            // The parameter must be a numeric string; 300 over a span of 50 + 100 = 150 gives 2
            // length units per percent.
            double val = double.Parse(parameter.ToString());
            double denominator = Math.Abs(VALLEVEX.Controls.SVEEditor.ConstantPrematurityRanges.Maximum_Range) + Math.Abs(VALLEVEX.Controls.SVEEditor.ConstantPrematurityRanges.Minimum_Range);
            return val / denominator;
        }
    }
}
