/*
 * Returns true only when the bound AccelerationState equals the AccelerationState supplied as the
 * converter parameter, letting a boolean target follow one chosen state.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio
{
    public class AccelerationStateToBooleanConverter : BaseValueConverter<AccelerationStateToBooleanConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If either argument is another type or null, the result is false and no cast is
            // attempted.
            if (!(value is AccelerationState) || !(parameter is AccelerationState))
                return false;
            var info = (AccelerationState) value;
            var p = (AccelerationState) parameter;
            return info == p;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
