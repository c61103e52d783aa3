// Stand-in for Xceed.Wpf.Toolkit's DateTimePicker: edits a date and time (Value) with a
// DatePicker for the date and a TextBox for the time of day.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : UserControl
    {
        private static readonly string[] TimeFormats = { "H:mm:ss", "H:mm", "H" };

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DateTimePicker)d).ShowValue()));

        private readonly DatePicker datePart = new DatePicker();
        private readonly TextBox timePart = new TextBox { MinWidth = 60, Margin = new Thickness(3, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center };
        private bool showing;

        public DateTimePicker()
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(timePart, 1);
            grid.Children.Add(datePart);
            grid.Children.Add(timePart);
            Content = grid;

            datePart.SelectedDateChanged += (s, e) => TakeInput(false);
            timePart.LostFocus += (s, e) => TakeInput(true);
            timePart.KeyDown += (s, e) => { if (e.Key == Key.Enter) TakeInput(true); };
            ShowValue();
        }

        /// <summary>The chosen date and time, or null when no date is chosen.</summary>
        public DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private void ShowValue()
        {
            showing = true;
            DateTime? v = Value;
            datePart.SelectedDate = v?.Date;
            timePart.Text = v.HasValue ? v.Value.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty;
            showing = false;
        }

        // Combines the picked date and the typed time into Value; a time that does not parse is
        // replaced by the time of the current Value. Clearing the date clears Value.
        private void TakeInput(bool fromTime)
        {
            if (showing) return;
            DateTime? date = datePart.SelectedDate;
            string text = timePart.Text.Trim();
            TimeSpan time = Value?.TimeOfDay ?? TimeSpan.Zero;
            if (text.Length > 0 && DateTime.TryParseExact(text, TimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
                time = parsed.TimeOfDay;
            if (date == null && fromTime && text.Length > 0)
                date = DateTime.Today;   // a time typed without a date means today
            DateTime? newValue = date.HasValue ? date.Value.Date + time : (DateTime?)null;
            if (newValue == Value) ShowValue();   // restore the text of an unparsable time
            else Value = newValue;
        }
    }
}
