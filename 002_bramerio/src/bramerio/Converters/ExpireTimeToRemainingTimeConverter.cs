/*
 * Turns a remaining-time TimeSpan into a short Chinese expiry label: failure text for non-TimeSpan
 * input, expired text at zero or below, whole days from one day up, otherwise hours and minutes.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio
{
    public class ExpireTimeToRemainingTimeConverter : BaseValueConverter<ExpireTimeToRemainingTimeConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TimeSpan)) return "加速失败";
            var info = (TimeSpan) value;

            if (info.TotalSeconds <= 0) return "资源已过期";
            // Days is the whole-day component, so 2 days 23 hours shows as 2 days; under one day,
            // 5h 7m shows as 5 hours and 7 minutes without padding.
            if (info.Days >= 1) return $"{info.Days}天后过期";
            return $"{info.Hours}小时:{info.Minutes}分钟后过期";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
