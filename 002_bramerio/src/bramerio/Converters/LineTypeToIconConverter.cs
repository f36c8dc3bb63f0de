/*
 * Supplies a line icon as one fixed relative image path string, returned for every bound value
 * whether or not it is a LineItemViewModel.
 */
using System;
using System.Globalization;
using System.Windows;


namespace bramerio
{
    public class LineTypeToIconConverter : BaseValueConverter<LineTypeToIconConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is LineItemViewModel)) return "Img/线路图标-通用 -8.png";
            return "Img/线路图标-通用 -8.png";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
