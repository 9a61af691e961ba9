/*
 * Code-behind for a dialog that reviews a trailer accreditation record. A CheckTrailer built from
 * the record becomes the data context and receives the confirm, delete and document-type actions.
 * Confirm and Delete also set DialogResult, which closes the dialog with a true result. Clicking a
 * photo opens a modal ZoomView.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Manager.Model.SqlTables;
using Manager.VewModel;

namespace Manager.View
{
    /// <summary>
    /// Логика взаимодействия для CheckTrailerWindow.xaml
    /// </summary>
    public partial class CheckTrailerWindow
    {
        private readonly CheckTrailer _checkTrailer;

        public CheckTrailerWindow(AccreditationTrailer trailer)
        {
            InitializeComponent();
            // Built after InitializeComponent so that DocTypeBox exists before the selection
            // handler can run.
            _checkTrailer = new CheckTrailer(trailer);
            DataContext = _checkTrailer;
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            _checkTrailer.Confirm();
            DialogResult = true;
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            _checkTrailer.Delete();
            DialogResult = true;
        }

        private void SelectNewDocumentType(object sender, SelectionChangedEventArgs e)
        {
            // The raw SelectedIndex is forwarded, and it can be -1 when nothing is selected.
            _checkTrailer.NewDocumentType(DocTypeBox.SelectedIndex);
        }

        private void PhotoClick(object sender, MouseButtonEventArgs e)
        {
            // sender must be an Image for this cast to succeed.
            var source = ((Image)sender).Source;
            new ZoomView { Photo = source }.ShowDialog();
        }
    }
}
