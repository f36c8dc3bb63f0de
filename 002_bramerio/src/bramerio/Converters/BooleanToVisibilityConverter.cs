/*
 * Maps a bool binding value to a Visibility, with the converter parameter choosing the mapping; it
 * is one-way, since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio {
    public class BooleanToVisibilityConverter : BaseValueConverter<BooleanToVisibilityConverter> {

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // With no parameter the mapping is inverted: true gives Hidden and false gives
            // Visible.
            if (parameter == null) {
                return (bool)value ? Visibility.Hidden : Visibility.Visible;
            }
            // ======================================== revert it, if ===========================================
            if (parameter.ToString().ToLower() == "revert") {
                return (bool)value ? Visibility.Collapsed : Visibility.Visible;
            }
            // Any other parameter keeps true Visible, while false becomes Hidden for "hidden" in
            // any letter case and Collapsed otherwise.
            return (bool)value ? Visibility.Visible : parameter.ToString().ToLower() == "hidden" ? Visibility.Hidden : Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

    }

}
