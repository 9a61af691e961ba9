/*
 * Window that shows a scanned image passed in as a System.Drawing.Bitmap. GetSource turns the GDI+
 * bitmap into a WPF BitmapSource by locking its pixel memory and copying it into a new source. It
 * also turns black pixels transparent before the copy.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PhotoStorage;

namespace Manager.View
{
    /// <summary>
    /// Логика взаимодействия для ImageViewer.xaml
    /// </summary>
    public partial class ImageViewer
    {
        public ImageViewer(System.Drawing.Bitmap scan)
        {
            InitializeComponent();
            // A null scan gives a null Source, so the window opens with no image.
            ImageScan.Source = GetSource(scan);
        }

        private ImageSource GetSource(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            // This changes the caller's bitmap in place and leaves it in 32-bit ARGB format, whose
            // byte order in memory matches the Bgra32 format used below.
            bitmap.MakeTransparent(System.Drawing.Color.Black);
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                       System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);
            // The buffer size is stride times height; for example, a 100×50 image at 4 bytes per
            // pixel has a stride of 400, so 20000 bytes are copied at 96 dpi. BitmapSource.Create
            // copies the memory, so the bits can be unlocked right after.
            var bitmapSource = BitmapSource.Create(
                data.Width, data.Height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null,
                data.Scan0, data.Stride * data.Height, data.Stride);
            bitmap.UnlockBits(data);

            return bitmapSource;
        }

    }
}
