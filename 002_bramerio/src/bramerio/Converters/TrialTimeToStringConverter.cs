/*
 * Turns a seconds count into a waiting message that shows the remaining minutes, or a computing
 * placeholder when the value is not an int.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio
{
    public class TrialTimeToStringConverter : BaseValueConverter<TrialTimeToStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int)) return "计算中...";
            var info = (int) value;
            // Adding 59 before dividing rounds up: 61 seconds reads as 2 minutes, and 60 reads as
            // 1.
            return $"检测可用资源需要 {(info + 59)/60} 分钟，请耐心等待，请耐心等待，请不要关闭程序";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
