using System;
using System.Globalization;
using System.Windows;
using System.Runtime.CompilerServices;

namespace bramerio {
    public class LineTypeValueToVisibilityConverter : BaseValueConverter<LineTypeValueToVisibilityConverter> {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {

            if (!(value is LineType)
                || !(parameter is LineType)) {
                return Visibility.Collapsed;
            }

            var left = (LineType)value;
            var right = (LineType)parameter;

            return left == right ? Visibility.Visible : Visibility.Collapsed;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

    }

}
