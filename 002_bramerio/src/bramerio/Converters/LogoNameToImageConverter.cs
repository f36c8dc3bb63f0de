/*
 * Builds a BitmapImage from a logo name by formatting it into the relative path Img/{name}.png.
 */
using System;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace bramerio
{
    public class LogoNameToImageConverter : BaseValueConverter<LogoNameToImageConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null input, and any exception thrown while building the Uri or image, give null,
            // leaving the image target empty instead of failing the binding.
            try
            {
                if (value == null) return null;
                return new BitmapImage(new Uri($"Img/{value}.png", UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
