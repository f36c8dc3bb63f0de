/*
 * Collapses an element when the bound value is null or its text is empty or whitespace, and shows
 * it otherwise; one-way.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio {
    public class StringLengthToVisibilityConverter : BaseValueConverter<StringLengthToVisibilityConverter> {

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Any object is tested through ToString, so a number 0 becomes "0" and stays Visible.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString())) {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

    }
}
