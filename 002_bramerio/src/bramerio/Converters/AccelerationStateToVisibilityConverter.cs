/*
 * Shows an element only while the bound AccelerationState equals the AccelerationState given as
 * the converter parameter; otherwise the element is Collapsed, which also removes it from layout.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio
{
    public class AccelerationStateToVisibilityConverter : BaseValueConverter<AccelerationStateToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-AccelerationState value or parameter, including null, gives Collapsed before
            // the casts below run.
            if (!(value is AccelerationState) || !(parameter is AccelerationState))
                return Visibility.Collapsed;
            var info = (AccelerationState) value;
            var p = (AccelerationState) parameter;
            return info == p ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
