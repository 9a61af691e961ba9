/*
 * Code-behind for a dialog that reviews a truck accreditation record. A CheckTruck built from the
 * record becomes the data context. The handlers pass on confirm, delete, wait, trailer-type and
 * document-type actions to it. Confirm and Delete close the dialog through DialogResult. The
 * Closing handler asks CheckSave whether to cancel the close, and photo clicks open a modal
 * ZoomView.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Manager.Model.SqlTables;
using Manager.VewModel;

namespace Manager.View
{
    /// <summary>
    /// Логика взаимодействия для CheckTruckWindow.xaml
    /// </summary>
    public partial class CheckTruckWindow
    {
        /// <summary>
        /// Assigned only in the constructor and shared by all handlers.
        /// </summary>
        private CheckTruck _checkTruck;

        public CheckTruckWindow(AccreditationTruck truck)
        {
            InitializeComponent();
            _checkTruck = new CheckTruck(truck);
            DataContext = _checkTruck;
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            _checkTruck.Confirm();
            DialogResult = true;
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            _checkTruck.Delete();
            DialogResult = true;
        }

        private void SelectTrailerType(object sender, SelectionChangedEventArgs e)
        {
            // The combo box index, -1 when empty, is what CheckTruck receives as the trailer type.
            _checkTruck.NewTrailerType(TypeBox.SelectedIndex);

        }

        private void SelectDocumentType(object sender, SelectionChangedEventArgs e)
        {
            _checkTruck.NewDocumentType(DocBox.SelectedIndex);
        }

        private void Wait(object sender, RoutedEventArgs e)
        {
            // Unlike Confirm and Delete, this handler leaves DialogResult unset, so the dialog
            // stays open after Wait.
            _checkTruck.Wait();
        }

        private void CheckTruckWindowOnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When CheckSave returns true, the window is kept open.
            e.Cancel = _checkTruck.CheckSave();
        }

        private void PhotoClick(object sender, MouseButtonEventArgs e)
        {
            var source = ((Image)sender).Source;
            // Opens the clicked image's source in a modal zoom window; sender has to be an Image.
            new ZoomView { Photo = source }.ShowDialog();
        }
    }
}
