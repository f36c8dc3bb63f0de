/*
 * Yields true only when the bound ApplicationPageType matches the page given as the converter
 * parameter, so a boolean target can track which page is current.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio
{
    public class ApplicationPageToBooleanConverter : BaseValueConverter<ApplicationPageToBooleanConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value or parameter that is not an ApplicationPageType, including null, gives
            // false.
            if (!(value is ApplicationPageType) || !(parameter is ApplicationPageType))
                return false;
            var info = (ApplicationPageType) value;
            var p = (ApplicationPageType) parameter;
            return info == p;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
