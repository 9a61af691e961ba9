/*
 * Edits and tests the PBX soft-phone settings, and the window is its own binding source. On
 * Loaded, the phone, password, address and port are read from the application settings. Connect
 * builds a fresh SoftPhone from the current values, and the NewLineState handler reports the
 * registration result. OK writes the values back and saves them. Closing the window unsubscribes
 * from whichever phone it holds and closes it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Manager.Annotations;
using Manager.Properties;
using PhoneStation;

namespace Manager.View
{
    public partial class SoftPhoneProperty : INotifyPropertyChanged
    {
        private string _phone;
        private int _port;
        private string _password;
        private string _address;
        /// <summary>
        /// Starts as the phone passed in. ConnectPbx closes it and replaces it with a test
        /// instance, and the Closed handler closes whatever instance is held at that point.
        /// </summary>
        private SoftPhone _softPhone;

        public SoftPhoneProperty(SoftPhone softPhone)
        {
            InitializeComponent();
            DataContext = this;
            _softPhone = softPhone;
        }

        public string Phone
        {
            get { return _phone; }
            set {
                _phone = value;
                OnPropertyChanged();
            }
        }

        public int Port
        {
            get { return _port; }
            set {
                _port = value;
                OnPropertyChanged();
            }
        }

        public string Password
        {
            get { return _password; }
            set {
                _password = value;
                OnPropertyChanged();
            }
        }

        public string Address
        {
            get { return _address; }
            set {
                _address = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Phone = Settings.Default.PbxPhone;
            Password = Settings.Default.PbxPassword;
            Address = Settings.Default.PbxAddress;
            Port = Settings.Default.PbxPort;
        }

        private void ConnectPbx(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers only the synchronous SoftPhoneCreate call. The registration
            // result arrives later through NewLineState.
            Cursor = System.Windows.Input.Cursors.Wait;
            // Any existing phone is closed before a new one is built from the edited values, so
            // only one instance is held at a time.
            _softPhone?.Close();
            _softPhone = new SoftPhone
            {
                Address = Address,
                Port = Port,
                User =Phone,
                Password = Password
            };
            _softPhone.NewLineState += SoftPhoneOnNewLineState;
            _softPhone.SoftPhoneCreate();
            Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void SoftPhoneOnNewLineState(object sender, RegStates e)
        {
            switch (e)
            {
                // A successful registration is only a test, so the phone is closed right after the
                // message. States other than Registered and Failed are ignored.
                case RegStates.Registered:
                    MessageBox.Show("Успешное подключение к АТС");
                    _softPhone.Close();
                    break;
                case RegStates.Failed:
                    MessageBox.Show("Подключение не удалось");
                        break;
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
          // The values are saved to application settings before closing, and DialogResult true
          // tells the caller they changed.
          Settings.Default.PbxPhone=Phone;
            Settings.Default.PbxPassword=Password;
            Settings.Default.PbxAddress=Address;
            Settings.Default.PbxPort=Port;
            Settings.Default.Save();
            DialogResult = true;
            Close();
        }

        private void SoftPhonePropertyClosed(object sender, EventArgs e)
        {
            // This is null only when no phone was passed in and Connect was never pressed.
            if (_softPhone!=null)
            {
                _softPhone.NewLineState -= SoftPhoneOnNewLineState;
                _softPhone.Close();
            }
        }
    }
}
