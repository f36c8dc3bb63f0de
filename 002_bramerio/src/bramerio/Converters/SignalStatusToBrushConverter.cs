/*
 * Colours one segment of a signal indicator, where the value is the current SignalStatus and the
 * parameter is the segment's level. Taking Good above Normal above Bad, a segment lights when its
 * level is at or below the current status, and the current status sets the colour. LightGrayBrush
 * serves both as the unlit colour and as the fallback; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace bramerio {
    public class SignalStatusToBrushConverter : BaseValueConverter<SignalStatusToBrushConverter> {

        // light gray
        private static readonly Brush LightGrayBrush = new SolidColorBrush(Colors.LightGray);
        // green
        private static readonly Brush GreenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6FB509"));
        // red
        private static readonly Brush RedBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0404"));
        // yellow
        private static readonly Brush YellowBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA804"));

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {

            // A null or mistyped value or parameter draws the segment unlit.
            if (!(value is SignalStatus)
                || !(parameter is SignalStatus)) {
                return LightGrayBrush;
            }

            var left = (SignalStatus)value;
            var right = (SignalStatus)parameter;

            // A Good status lights every segment green, whatever its level.
            if (left == SignalStatus.Good && right == SignalStatus.Good) {
                return GreenBrush;
            }

            if (left == SignalStatus.Good && right == SignalStatus.Normal) {
                return GreenBrush;
            }

            if (left == SignalStatus.Good && right == SignalStatus.Bad) {
                return GreenBrush;
            }

            // A Normal status leaves the Good segment unlit and lights Normal and Bad in yellow;
            // for example, value Normal with parameter Bad returns YellowBrush.
            if (left == SignalStatus.Normal && right == SignalStatus.Good) {
                return LightGrayBrush;
            }

            if (left == SignalStatus.Normal && right == SignalStatus.Normal) {
                return YellowBrush;
            }

            if (left == SignalStatus.Normal && right == SignalStatus.Bad) {
                return YellowBrush;
            }

            // A Bad status lights only the Bad segment, in red.
            if (left == SignalStatus.Bad && right == SignalStatus.Good) {
                return LightGrayBrush;
            }

            if (left == SignalStatus.Bad && right == SignalStatus.Normal) {
                return LightGrayBrush;
            }

            if (left == SignalStatus.Bad && right == SignalStatus.Bad) {
                return RedBrush;
            }


            // Reached only for enum values other than Good, Normal and Bad.
            return LightGrayBrush;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

    }

}
