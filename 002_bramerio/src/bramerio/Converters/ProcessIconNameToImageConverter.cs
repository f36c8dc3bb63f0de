/*
 * Turns a bound file name into a WPF image from the libs\dropDir folder under the working
 * directory. If no such file exists, it uses a bundled relative image instead. Any exception
 * yields null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace bramerio
{
    public class ProcessIconNameToImageConverter : BaseValueConverter<ProcessIconNameToImageConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null) return null;
                // Built from Environment.CurrentDirectory, so a changed working directory makes
                // every lookup miss and fall back.
                var iconPath = $@"{Environment.CurrentDirectory}\libs\dropDir\{value}";
                if (!File.Exists(iconPath))
                {
                    iconPath = @"Img\跟随插件-隐藏v1 -6.png";
                }

                return new BitmapImage(new Uri(iconPath, UriKind.RelativeOrAbsolute));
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
