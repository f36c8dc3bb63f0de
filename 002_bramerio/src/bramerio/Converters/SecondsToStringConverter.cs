/*
 * Formats a count of seconds as hours:minutes:seconds, or as a computing placeholder when the
 * value is not an int.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio
{
    public class SecondsToStringConverter : BaseValueConverter<SecondsToStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int)) return "计算中...";
            var info = (int) value;
            // Hours are padded to two digits up to 99 and to three beyond; 3725 gives 01:02:05,
            // and 360000 gives 100:00:00.
            if (info / 3600 <= 99)
                return $"{info / 3600:D2}:{info % 3600 / 60:D2}:{info % 60:D2}";
            return $"{info / 3600:D3}:{info % 3600 / 60:D2}:{info % 60:D2}";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
