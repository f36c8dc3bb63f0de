/*
 * Maps an AccelerationPatternType binding value to Visible only when it equals the
 * AccelerationPatternType passed as the converter parameter, so one converter serves several
 * elements, each showing for its own pattern.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio
{
    public class AccelerationPatternTypeValueToVisibility : BaseValueConverter<AccelerationPatternTypeValueToVisibility>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or mistyped value or parameter, including null, collapses the element
            // instead of throwing.
            if (!(value is AccelerationPatternType) || !(parameter is AccelerationPatternType))
                return Visibility.Collapsed;
            var info = (AccelerationPatternType) value;
            var p = (AccelerationPatternType) parameter;
            return info == p ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
