using System.Drawing;

namespace Manager.Properties
{
    /// <summary>
    /// Ресурсы программы: изображения, встроенные в сборку
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Значок места на карте (пустая заготовка, пока нет рисунка)
        /// </summary>
        internal static Bitmap marker => new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Manager.Properties.marker.png"));
    }
}
