/*
 * Picks one of three shared solid brushes for a LineType: green for Free, gold-yellow for Vip, and
 * sky blue for MovieAuto, GameAuto, any other enum value and any non-LineType input.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace bramerio
{
    public class LineTypeToBrushConverter : BaseValueConverter<LineTypeToBrushConverter>
    {
        /// <summary>
        /// The brushes are built once in static fields and reused by every binding, so a given
        /// LineType always returns the same brush instance.
        /// </summary>
        private static readonly Brush SkyBlueBrush =
            new SolidColorBrush((Color) ColorConverter.ConvertFromString("#5cc1d5"));

        private static readonly Brush GreenBrush =
            new SolidColorBrush((Color) ColorConverter.ConvertFromString("#5fd97e"));

        private static readonly Brush GoldYellowBrush =
            new SolidColorBrush((Color) ColorConverter.ConvertFromString("#f5bc43"));

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is LineType)) return SkyBlueBrush;
            var info = (LineType) value;


            // MovieAuto and GameAuto are listed separately but yield the same sky blue as the
            // default branch, so a newly added LineType member also gets sky blue unless it gets
            // its own case.
            switch (info)
            {
                case LineType.MovieAuto:
                    return SkyBlueBrush;
                case LineType.GameAuto:
                    return SkyBlueBrush;
                case LineType.Free:
                    return GreenBrush;
                case LineType.Vip:
                    return GoldYellowBrush;
                default:
                    return SkyBlueBrush;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
