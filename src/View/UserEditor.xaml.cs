/*
 * Shows a window that loads a user, or starts a new one when the id is 0, along with every company
 * name and the user's company, and binds itself as its own DataContext. Load runs as async void
 * from the constructor, so the window appears first and each bound property fills in as its await
 * completes. Every setter raises PropertyChanged so the bindings refresh. Picking a name through
 * CompanyName fetches that company and replaces Company, which re-raises CompanyName. Save writes
 * the company before the user so that its Id can go into User.CompanyId.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Manager.Annotations;
using Manager.Model;
using Manager.Model.SqlTables;

namespace Manager.View
{
    /// <summary>
    /// Редактор пользователя и его компании
    /// </summary>
    public partial class UserEditor : INotifyPropertyChanged
    {
        private readonly IDataSource _dataSource = new DataRepository();
        private User _user;
        private List<string> _companies;
        private CompanyClient _company;

        public UserEditor(int userId)
        {
            InitializeComponent();
            DataContext = this;
            Load(userId);
        }

        private async void Load(int userId)
        {
            User = userId == 0 ? new User() : await _dataSource.GetUserById(userId);
            Companies = await _dataSource.GetAllCompanies();
            // This runs after User is set, so CompanyId comes from the loaded user; for a new user
            // it is whatever new User() holds.
            Company = await _dataSource.GetCompanyClient(User.CompanyId);
        }

        public User User
        {
            get { return _user; }
            set
            {
                _user = value;
                OnPropertyChanged();
            }
        }

        public List<string> Companies
        {
            get { return _companies; }
            set
            {
                _companies = value;
                OnPropertyChanged();
            }
        }

        public CompanyClient Company
        {
            get { return _company; }
            set
            {
                _company = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CompanyName));
            }
        }

        /// <summary>
        /// Выбранная в списке компания
        /// </summary>
        public string CompanyName
        {
            get { return Company?.Name; }
            set { SelectCompany(value); }
        }

        private async void SelectCompany(string name)
        {
            Company = await _dataSource.GetCompany(name);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void EditCompany(object sender, RoutedEventArgs e)
        {
            if (Company == null) return;
            new CompanyEditor(this) { Owner = this }.ShowDialog();
        }

        private async void SaveClick(object sender, RoutedEventArgs e)
        {
            if (Company != null)
            {
                await _dataSource.Save(Company);
                User.CompanyId = Company.Id;
            }

            await _dataSource.Save(User);
            // Setting DialogResult closes the dialog with true, and this line is reached only when
            // both awaited saves return without throwing.
            DialogResult = true;
        }
    }
}
