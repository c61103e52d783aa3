/*
 * Binding converter between sample indices and times of day. A sample index becomes
 * FileData.BaseDateTime, read as a TimeSpan of ticks, plus index / SampleRate seconds. ConvertBack
 * runs the reverse and clamps negative results to zero.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Viewers.StripViewer.Converters
{
    [ValueConversion(typeof(TimeSpan), typeof(uint))]
    public partial class SampleToTimeSpanConverter : IValueConverter
    {
        public SampleToTimeSpanConverter()
        {
            RegisterInstance(this);
        }

#pragma warning disable IDE1006 // 命名样式
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(TimeSpan)) throw new InvalidOperationException("Target should be timespan type");
            return ConvertSampleToTimeSpan((long)value);
        }

        public static TimeSpan ConvertSampleToTimeSpan(long value)
        {
            TimeSpan dd = new TimeSpan(FileData.BaseDateTime.Ticks);
            if (FileData.IsInitialized)
                return dd.Add(TimeSpan.FromSeconds(value / FileData.SampleRate));
            DateTime dt = DateTime.Now;
            // Before the file data is initialized, the current time is returned as ticks since
            // year 1.
            return TimeSpan.FromTicks(dt.Ticks);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(long)) throw new InvalidOperationException("The target must be an uint");

            long tempDateTimeTicks = FileData.BaseDateTime.Ticks;

            TimeSpan TempTS = new TimeSpan(tempDateTimeTicks);
            TimeSpan ts = ((TimeSpan)value);
            // A time 3 seconds after the base at SampleRate 250 gives 750; the fraction is
            // truncated toward zero.
            long temp = (long)((ts.TotalSeconds - TempTS.TotalSeconds) * FileData.SampleRate);
            // Times earlier than the base would give negative indices, so they are reported as
            // sample 0.
            return temp < 0 ? 0 : temp;
        }
#pragma warning restore IDE1006 // 命名样式
    }
}
