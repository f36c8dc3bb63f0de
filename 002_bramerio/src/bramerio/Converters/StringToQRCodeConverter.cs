/*
 * Renders a non-blank string as a 135 by 135 pixel UTF-8 QR code with a one-module margin. ZXing
 * draws it as a GDI bitmap, which is then copied into a WPF BitmapSource.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace bramerio
{
    public class StringToQRCodeConverter : BaseValueConverter<StringToQRCodeConverter>
    {
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var info = value as string;
            // Null, empty and whitespace-only strings give no image rather than an empty code.
            if (info == null || string.IsNullOrWhiteSpace(info)) return null;

            EncodingOptions options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = 135,
                Height = 135,
                Margin = 1
            };
            var barcodeWriter = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = options
            };
            using var bitmap = barcodeWriter.Write(info);
            // GetHbitmap creates a GDI handle the garbage collector does not track. DeleteObject
            // below frees it once WPF has copied the pixels, otherwise every conversion leaks one.
            var hBitmap = bitmap.GetHbitmap();
            var wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(hBitmap);
            return wpfBitmap;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
