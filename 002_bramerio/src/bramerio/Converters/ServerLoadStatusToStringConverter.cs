/*
 * Turns a ServerLoadStatus into a short label, giving text only for Hight and Full; ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio {
    public class ServerLoadStatusToStringConverter : BaseValueConverter<ServerLoadStatusToStringConverter> {

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Null or mistyped input gives an empty string rather than null, so bound text shows
            // nothing.
            if (!(value is ServerLoadStatus)) {
                return "";
            }
            var xValue = (ServerLoadStatus)value;
            switch (xValue) {
                // Low maps to an empty string, so only the two loaded states get a label.
                case ServerLoadStatus.Low:
                    return "";
                case ServerLoadStatus.Hight:
                    return "繁忙";
                case ServerLoadStatus.Full:
                    return "满载";
                default:
                    return "";
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

    }
}
