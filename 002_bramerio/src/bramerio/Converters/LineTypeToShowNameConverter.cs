/*
 * Gives the display name for a LineItemViewModel, substituting the no-line text when the value is
 * not a LineItemViewModel or its LineType is MovieAuto or GameAuto.
 */
using System;
using System.Globalization;

namespace bramerio
{
    public class LineTypeToShowNameConverter : BaseValueConverter<LineTypeToShowNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var info = value as LineItemViewModel;

            if (info == null)
                return "无线路";

            if (info.LineType == LineType.MovieAuto)
                return "无线路";

            // A null Name becomes an empty string, so the target never receives null.
            return info.LineType == LineType.GameAuto ? "无线路" : info.Name ?? "";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
