using System;
using System.Globalization;
using System.Windows;

namespace bramerio {
    /// <summary>
    /// Multi-binding converter that reports whether two bound LineItemViewModel objects have equal
    /// Key values; ConvertBack returns null.
    /// </summary>
    public class LineItemViewModelToBooleanConverter : BaseMultiValueConverter<LineItemViewModelToBooleanConverter> {

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

            // Exactly two values are required; a null array, any other count, or a value of
            // another type yields false.
            if (values == null || values.Length != 2) {
                return false;
            }

            var left = values[0] as LineItemViewModel;
            if (left == null) {
                return false;
            }

            var right = values[1] as LineItemViewModel;
            if (right == null) {
                return false;
            }

            // Keys are compared, not references, so separate instances with the same Key still
            // match.
            return left.Key == right.Key;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            return null;
        }

    }

}
