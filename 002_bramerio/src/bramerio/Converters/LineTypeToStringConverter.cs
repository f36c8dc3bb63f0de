/*
 * Maps a LineType to its Chinese category label for display.
 */
using System;
using System.Globalization;
using System.Windows;

namespace bramerio
{
    public class LineTypeToStringConverter : BaseValueConverter<LineTypeToStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is LineType)) return "所有线路";
            var info = (LineType) value;

            // MovieAuto and GameAuto share the 'other lines' label, Free and Vip each get their
            // own label, and unlisted enum values fall back to the same 'all lines' text used for
            // non-LineType input.
            switch (info)
            {
                case LineType.MovieAuto:
                    return "其他线路";
                case LineType.GameAuto:
                    return "其他线路";
                case LineType.Free:
                    return "内层线路";
                case LineType.Vip:
                    return "优质干净线路";
                default:
                    return "所有线路";
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
