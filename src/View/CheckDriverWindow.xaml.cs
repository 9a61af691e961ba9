/*
 * Code-behind for a dialog that reviews one driver accreditation record. The constructor wraps the
 * driver in a CheckDriver object and makes it the data context, and every button, selection and
 * field-copy handler passes its action on to that object. Confirm, Delete and Wait set
 * DialogResult, which closes the dialog. The Closing handler lets CheckSave decide whether the
 * close goes ahead. Clicking a photo opens it in a modal ZoomView.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Manager.Model.SqlTables;
using Manager.VewModel;
using Model;

namespace Manager.View
{
    /// <summary>
    /// Логика взаимодействия для CheckDriverWindow.xaml
    /// </summary>
    public partial class CheckDriverWindow
    {
        /// <summary>
        /// Assigned once in the constructor; it is both the binding source and the target of every
        /// handler below.
        /// </summary>
        private readonly CheckDriver _checkDriver;

        public CheckDriverWindow(AccreditationDriver driver)
        {
            InitializeComponent();
            // Created after InitializeComponent, so named XAML elements such as DocTypeBox and
            // License already exist when handlers start firing.
            _checkDriver = new CheckDriver(driver);
            DataContext = _checkDriver;
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            _checkDriver.Confirm();
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true;
            // the close still raises Closing, so CheckSave runs here too.
            DialogResult = true;
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            _checkDriver.Delete();
            DialogResult = true;
        }

        private void SelectNewDocumentType(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is passed through unchanged, including -1 when the combo box has no
            // selection.
            _checkDriver.NewDocumentType(DocTypeBox.SelectedIndex);
        }

        private void ListToLeft(object sender, RoutedEventArgs e)
        {
            _checkDriver.ListToLeft();
        }

        private void ListToRight(object sender, RoutedEventArgs e)
        {
            _checkDriver.ListToRight();
        }

        private void Wait(object sender, RoutedEventArgs e)
        {
            _checkDriver.Wait();
            // Wait also closes the dialog with a true result, the same way as Confirm and Delete.
            DialogResult = true;
        }

        private void SetSurnameEqualClick(object sender, RoutedEventArgs e)
        {
            // These field handlers only forward to CheckDriver; each copies one field (surname,
            // name, middle name, phone 1, phone 2).
            _checkDriver.SetSurnameEqual();
        }

        private void SetNameEqual(object sender, RoutedEventArgs e)
        {
            _checkDriver.SetNameEqual();
        }

        private void SetMiddlenameEqual(object sender, RoutedEventArgs e)
        {
            _checkDriver.SetMiddlenameEqual();
        }

        private void SetPhone1Equal(object sender, RoutedEventArgs e)
        {
            _checkDriver.SetPhone1Equal();
        }

        private void SetPhone2Equal(object sender, RoutedEventArgs e)
        {
            _checkDriver.SetPhone2Equal();
        }

        private void CheckDriverWindowOnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A true result from CheckSave keeps the window open; false lets it close.
            e.Cancel = _checkDriver.CheckSave();
        }

        private void License_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A standard mouse notch gives a delta of ±120, so each notch changes the license
            // image height by 120 units; Math.Max stops the height from going negative, for
            // example 100 - 120 becomes 0.
            License.Height = System.Math.Max(0, License.Height + e.Delta);
        }

        private void ClickPhoto(object sender, MouseButtonEventArgs e)
        {
            // The handler casts sender to Image, so it must only be attached to Image elements, or
            // the cast throws.
            var source = ((Image)sender).Source;
            // ShowDialog blocks until the zoom window is closed.
            new ZoomView { Photo = source }.ShowDialog();
        }

    }
}
