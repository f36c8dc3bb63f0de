using System;
using System.Globalization;
using System.Windows;

namespace bramerio {
    /// <summary>
    /// Shows an element only when the bound LineType equals the LineType passed as converter
    /// parameter; one-way, since ConvertBack throws.
    /// </summary>
    public class LineTypeValueToVisibilityConverter : BaseValueConverter<LineTypeValueToVisibilityConverter> {

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {

            // A null or mistyped value or parameter hides the element with Collapsed, so it takes
            // no layout space.
            if (!(value is LineType)
                || !(parameter is LineType)) {
                return Visibility.Collapsed;
            }

            var left = (LineType)value;
            var right = (LineType)parameter;

            return left == right ? Visibility.Visible : Visibility.Collapsed;

        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

    }

}
