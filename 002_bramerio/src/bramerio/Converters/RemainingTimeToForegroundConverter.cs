/*
 * Chooses a foreground brush from a remaining TimeSpan: OrangeRed for non-TimeSpan input, for
 * expired time and for under one day; Yellow from one day to under three days; White from three
 * days up.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace bramerio
{
    public class RemainingTimeToForegroundConverter : BaseValueConverter<RemainingTimeToForegroundConverter>
    {
        private static readonly Brush RedBrush = new SolidColorBrush(Colors.OrangeRed);
        private static readonly Brush YellowBrush = new SolidColorBrush(Colors.Yellow);
        private static readonly Brush WhiteBrush = new SolidColorBrush(Colors.White);

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TimeSpan)) return RedBrush;
            var info = (TimeSpan) value;

            // These checks use total values rather than components: 36 hours gives TotalDays 1.5
            // and falls through to Yellow, and 71 hours (about 2.96 days) is still Yellow.
            if (info.TotalSeconds <= 0) return RedBrush;
            if (info.TotalDays < 1) return RedBrush;

            if (info.TotalDays < 3) return YellowBrush;

            return WhiteBrush;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
