/*
 * Colours a trial countdown given in whole seconds: Red at 180 seconds or less and for non-int
 * input, Yellow up to ten minutes, and White above that.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace bramerio
{
    public class TrialTimeToForegroundConverter : BaseValueConverter<TrialTimeToForegroundConverter>
    {
        private static readonly Brush RedBrush = new SolidColorBrush(Colors.Red);
        private static readonly Brush YellowBrush = new SolidColorBrush(Colors.Yellow);
        private static readonly Brush WhiteBrush = new SolidColorBrush(Colors.White);

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int)) return RedBrush;
            var info = (int) value;

            // Both bounds are inclusive, so exactly 180 is Red, exactly 600 is Yellow, and 601 is
            // White.
            if (info <= 180) return RedBrush;

            if (info <= 10*60) return YellowBrush;

            return WhiteBrush;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
