/*
 * Shows a single image; Photo reads and writes the Source of the PhotoImage element directly and
 * keeps no copy of its own.
 */
using System.Windows.Media;

namespace Manager.View
{
    /// <summary>
    /// Фото во весь размер окна
    /// </summary>
    public partial class ZoomView
    {
        public ZoomView()
        {
            InitializeComponent();
        }

        public ImageSource Photo
        {
            get { return PhotoImage.Source; }
            set { PhotoImage.Source = value; }
        }
    }
}
