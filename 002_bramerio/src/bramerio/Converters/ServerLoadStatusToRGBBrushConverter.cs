/*
 * Picks a shared brush for a ServerLoadStatus: GreenBrush for Low, YellowBrush for Hight and
 * RedBrush for Full; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace bramerio {
    public class ServerLoadStatusToRGBBrushConverter : BaseValueConverter<ServerLoadStatusToRGBBrushConverter> {

        /// <summary>
        /// The brushes are static and built once, so every binding that uses this converter gets
        /// the same three instances.
        /// </summary>
        private static readonly Brush GreenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6FB509"));
        private static readonly Brush RedBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0404"));
        private static readonly Brush YellowBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA804"));

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null value, or one that is not a ServerLoadStatus, is drawn green, the same as
            // Low.
            if (!(value is ServerLoadStatus)) {
                return GreenBrush;
            }
            var xValue = (ServerLoadStatus)value;
            switch (xValue) {
                case ServerLoadStatus.Low:
                    return GreenBrush;
                case ServerLoadStatus.Hight:
                    return YellowBrush;
                case ServerLoadStatus.Full:
                    return RedBrush;
                // Any enum value outside the three handled cases also falls back to green.
                default:
                    return GreenBrush;
            }
        }


        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
