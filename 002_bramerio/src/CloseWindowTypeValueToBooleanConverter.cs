using System;
using System.Globalization;
using System.Windows;
using System.Runtime.CompilerServices;

namespace bramerio {
    public class CloseWindowTypeValueToBooleanConverter : BaseValueConverter<CloseWindowTypeValueToBooleanConverter> {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (!(value is CloseWindowType)
                || !(parameter is CloseWindowType)) {
                return false;
            }
            var left = (CloseWindowType)value;
            var right = (CloseWindowType)parameter;
            return left == right;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return !(parameter is CloseWindowType)
                ? CloseWindowType.HideToTray
                : (CloseWindowType)parameter;
        }

    }
}
