using System;
using System.Globalization;
using System.Windows;
using System.Runtime.CompilerServices;

namespace bramerio {
    public class StringLengthToVisibilityConverter : BaseValueConverter<StringLengthToVisibilityConverter> {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value == null || string.IsNullOrWhiteSpace(value.ToString())) {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

    }
}
