/*
 * Makes an element Visible only when the bound AppItemType equals the AppItemType passed as the
 * converter parameter, and Collapsed for every other item type.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio
{
    public class AppItemTypeToVisibility : BaseValueConverter<AppItemTypeToVisibility>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Mistyped or null value or parameter falls back to Collapsed rather than raising a
            // cast exception.
            if (!(value is AppItemType) || !(parameter is AppItemType))
                return Visibility.Collapsed;
            var info = (AppItemType) value;
            var p = (AppItemType) parameter;
            return info == p ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
