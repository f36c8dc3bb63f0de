/*
 * Scales a double size by a numeric factor taken from the converter parameter; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio {
    public class ElementSizeToPercentageValueConverter : BaseValueConverter<ElementSizeToPercentageValueConverter> {

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            double xValue = 0;
            // Input that is not a double, null included, yields a boxed int 20 instead of a scaled
            // size.
            if (!(value is double)) {
                return 20;
            }
            xValue = (double)value;
            if (parameter == null) {
                return xValue;
            }
            double xResult = 0d;
            // Parsing uses the current thread culture, not the culture argument; for example,
            // value 200 with parameter "0.3" gives 60, and an unparsable parameter returns 200
            // unchanged.
            var xCanParse = double.TryParse(parameter.ToString(), out xResult);
            if (!xCanParse) {
                return xValue;
            }
            return xValue * xResult;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
