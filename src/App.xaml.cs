/*
 * Builds the one shared SoftPhone from the saved PBX address, port, phone and password and calls
 * SoftPhoneCreate on it. Only then does it show the main window, so SfPhone is already assigned
 * when MainWindow is constructed. Exceptions left unhandled on the UI dispatcher are shown in an
 * error box with their message.
 */
using System.Windows;
using System.Windows.Threading;
using Manager.Properties;
using Manager.View;
using PhoneStation;

namespace Manager
{
    public partial class App
    {
        /// <summary>
        /// Телефон программы, подключённый к АТС по настройкам пользователя
        /// </summary>
        public static SoftPhone SfPhone;

        private void AppStartup(object sender, StartupEventArgs e)
        {
            SfPhone = new SoftPhone
            {
                Address = Settings.Default.PbxAddress,
                Port = Settings.Default.PbxPort,
                User = Settings.Default.PbxPhone,
                Password = Settings.Default.PbxPassword
            };
            SfPhone.SoftPhoneCreate();
            new MainWindow().Show();
        }

        private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled keeps WPF from ending the program once the message box
            // is closed.
            e.Handled = true;
        }
    }
}
