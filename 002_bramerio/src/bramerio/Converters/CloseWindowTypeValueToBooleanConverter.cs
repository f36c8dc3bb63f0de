/*
 * Supports radio-button style bindings: Convert tells whether the bound CloseWindowType equals the
 * parameter, and ConvertBack writes the parameter back once a button becomes checked.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio {
    public class CloseWindowTypeValueToBooleanConverter : BaseValueConverter<CloseWindowTypeValueToBooleanConverter> {

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A value or parameter that is not a CloseWindowType, null included, counts as
            // unchecked.
            if (!(value is CloseWindowType)
                || !(parameter is CloseWindowType)) {
                return false;
            }
            var left = (CloseWindowType)value;
            var right = (CloseWindowType)parameter;
            return left == right;
        }


        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // 取消选中的选项不改写所选的值
            if (value is bool isChecked && !isChecked) {
                return System.Windows.Data.Binding.DoNothing;
            }
            // A checked button whose parameter is missing or not a CloseWindowType falls back to
            // HideToTray.
            return !(parameter is CloseWindowType)
                ? CloseWindowType.HideToTray
                : (CloseWindowType)parameter;
        }

    }
}
