/*
 * Signs a user in by name and password. The trimmed name fetches a user through DataRepository,
 * and the typed password must be non-empty and match the stored one exactly. Every failure shows
 * the same message. Closing the window before a successful sign-in shuts down the whole
 * application.
 */
using System.ComponentModel;
using System.Windows;
using Manager.Model;

namespace Manager.View
{
    /// <summary>
    /// Вход по имени пользователя и паролю из таблицы user
    /// </summary>
    public partial class Login
    {
        private bool _signedIn;

        public Login()
        {
            InitializeComponent();
            UserNameBox.Focus();
        }

        private async void LoginClick(object sender, RoutedEventArgs e)
        {
            var user = await new DataRepository().GetUserByName(UserNameBox.Text.Trim());
            if (user == null || PasswordBox.Password.IsNullOrEmpty() || user.Password != PasswordBox.Password)
            {
                MessageBox.Show("Неверное имя пользователя или пароль", "Вход не выполнен", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return;
            }

            // Set before Close so that LoginClosing lets the window close without shutting the
            // application down.
            _signedIn = true;
            Close();
        }

        private void LoginClosing(object sender, CancelEventArgs e)
        {
            if (!_signedIn)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
