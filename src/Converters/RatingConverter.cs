/*
 * Turns a System.Drawing bitmap into a frozen WPF image for data binding. Convert passes the value
 * to ConvertBitmapToSourse, which encodes it as PNG into a memory stream and decodes that stream
 * into a BitmapImage. A value that is not a Bitmap becomes null, and conversion back throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Converters
{
    /// <summary>
    /// Преобразует System.Drawing.Bitmap в ImageSource для показа в окнах
    /// </summary>
    public class RatingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBitmapToSourse(value as Bitmap);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static ImageSource ConvertBitmapToSourse(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                // Rewinds the stream after saving so the decoder reads the PNG from its first
                // byte.
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read every pixel at once, so the image no longer needs the
                // stream that the using block disposes on return.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                // Freezing makes the image read-only and usable on threads other than the one that
                // built it.
                image.Freeze();
                return image;
            }
        }
    }
}
