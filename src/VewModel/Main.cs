/*
 * Backs the main window with one bindable list per tab, filled from a DataRepository through
 * IDataSource and announced through PropertyChanged so bound grids refresh. Load calls with
 * selected = true run once per tab, guarded by a per-tab flag, and calls with false always reload;
 * editors and check dialogs use the forced reload after they close. The paged tabs clamp their
 * page to the data and write the visible range to InfoText. CheckUpdate stores the updater's
 * result code, and CloseAll reads it to decide whether to start a PowerShell unpack of master.zip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Manager.Annotations;
using Manager.Model;
using Manager.View;

namespace Manager.VewModel
{
    /// <summary>
    /// Модель главного окна: списки вкладок, их загрузка, поиск и открытие окон строк
    /// </summary>
    public class Main : INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor and also handed to AtpViewer, so the ATP window works against
        /// the same repository instance.
        /// </summary>
        private readonly IDataSource _dataSource;
        private List<TableModel> _tasksTableData;
        private List<TableModel> _eventsTableData;
        private List<TableModel> _trucksTableData;
        private List<TableModel> _requestsTableData;
        private List<TableModel> _atpTableData;
        private List<TableModel> _checkTableData;
        private List<TableModel> _accTableData;
        private List<TableModel> _usersTableData;
        private List<TableModel> _tripsTableData;
        /// <summary>
        /// Holds the last full check list. It starts empty so CheckShowMode can filter before any
        /// load without meeting a null list.
        /// </summary>
        private List<TableModel> _checks = new List<TableModel>();
        private int _requestCount;
        private int _checkCount;
        private string _infoText;
        /// <summary>
        /// Each of these flags is set when its tab's first load starts. While a flag is set, a
        /// selected = true call for that tab does nothing.
        /// </summary>
        private bool _requestsLoaded;
        private bool _atpLoaded;
        private bool _checkLoaded;
        private bool _usersLoaded;
        private bool _tripsLoaded;
        /// <summary>
        /// Remembers the mode last chosen in CheckShowMode, so the reload after ShowCheck keeps
        /// showing the same part of the list.
        /// </summary>
        private bool _checkWait;
        /// <summary>
        /// Last code reported by the updater. The default of 0 means CloseAll starts no update.
        /// </summary>
        private int _updateCode;

        public event EventHandler CloseApp;

        public Main()
        {
            _dataSource = new DataRepository();
            // Both paged tabs start at 20 rows per page, on page 0, which is the default of
            // CurrentStep and CurrentStepAtp.
            PageSize = 20;
            PageSizeAtp = 20;
        }

        /// <summary>
        /// Zero-based page index of the users tab. LoadUsersTable clamps it to the last page that
        /// has rows.
        /// </summary>
        public int CurrentStep { get; set; }
        /// <summary>
        /// Zero-based page index of the ATP tab, paired with PageSizeAtp.
        /// </summary>
        public int CurrentStepAtp { get; set; }
        public int PageSize { get; set; }
        public int PageSizeAtp { get; set; }
        public bool SearchInDel { get; set; }

        public List<TableModel> TasksTableData
        {
            get { return _tasksTableData; }
            set
            {
                _tasksTableData = value;
                // Like every list setter here, this raises PropertyChanged under the property's
                // own name through CallerMemberName, even when the same list is assigned again, so
                // the bound grid rebinds after each load.
                OnPropertyChanged();
            }
        }

        public List<TableModel> EventsTableData
        {
            get { return _eventsTableData; }
            set
            {
                _eventsTableData = value;
                OnPropertyChanged();
            }
        }

        public List<TableModel> TrucksTableData
        {
            get { return _trucksTableData; }
            set
            {
                _trucksTableData = value;
                OnPropertyChanged();
            }
        }

        public List<TableModel> RequestsTableData
        {
            get { return _requestsTableData; }
            set
            {
                _requestsTableData = value;
                OnPropertyChanged();
            }
        }

        public List<TableModel> AtpTableData
        {
            get { return _atpTableData; }
            set
            {
                _atpTableData = value;
                OnPropertyChanged();
            }
        }

        public List<TableModel> CheckTableData
        {
            get { return _checkTableData; }
            set
            {
                _checkTableData = value;
                OnPropertyChanged();
            }
        }

        public List<TableModel> AccTableData
        {
            get { return _accTableData; }
            set
            {
                _accTableData = value;
                OnPropertyChanged();
            }
        }

        public List<TableModel> UsersTableData
        {
            get { return _usersTableData; }
            set
            {
                _usersTableData = value;
                OnPropertyChanged();
            }
        }

        public List<TableModel> TripsTableData
        {
            get { return _tripsTableData; }
            set
            {
                _tripsTableData = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Число активных заявок (в заголовке вкладки)
        /// </summary>
        public int RequestCount
        {
            get { return _requestCount; }
            set
            {
                _requestCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Число непройденных проверок (в заголовке вкладки)
        /// </summary>
        public int CheckCount
        {
            get { return _checkCount; }
            set
            {
                _checkCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Строка состояния: какие строки списка показаны
        /// </summary>
        public string InfoText
        {
            get { return _infoText; }
            set
            {
                _infoText = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raises nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Load

        public void LoadTasks()
        {
            // Tasks, events and trucks load synchronously on the calling thread with no loaded
            // flag, so every call fetches again.
            TasksTableData = _dataSource.GetTasks();
        }

        public void LoadEvents()
        {
            EventsTableData = _dataSource.GetEvents();
        }

        public void LoadTrucks()
        {
            TrucksTableData = _dataSource.GetTrucks();
        }

        public async Task LoadRequestsCount()
        {
            // Runs the count through Task.Run so the query does not block the calling thread. The
            // result is assigned after the await resumes on the caller's context.
            RequestCount = await Task.Run(() => _dataSource.GetActivRequestCount());
        }

        public async Task LoadRequests(bool selected)
        {
            // selected = true stands for a tab switch and returns at once if the tab has already
            // loaded; false always reloads.
            if (selected && _requestsLoaded) return;
            // The flag is set before the await, so a second selection that arrives while the first
            // load is running returns early and starts no second load.
            _requestsLoaded = true;
            RequestsTableData = await _dataSource.GetActualRequests();
        }

        public async Task LoadAtp(bool selected)
        {
            if (selected && _atpLoaded) return;
            _atpLoaded = true;
            // The total is fetched first because the page must be clamped before it is requested.
            // With 45 rows and 20 per page, a stored page 5 becomes page 2.
            var count = await _dataSource.GetAllAtpCount();
            CurrentStepAtp = LastStep(CurrentStepAtp, PageSizeAtp, count);
            AtpTableData = await _dataSource.GetAtps(CurrentStepAtp, PageSizeAtp);
            // Uses the number of rows actually returned, so the last page reads "Показано 41–45 из
            // 45".
            InfoText = Shown(CurrentStepAtp, PageSizeAtp, AtpTableData.Count, count);
        }

        public async Task LoadCheck(bool wait, bool selected)
        {
            if (selected && _checkLoaded) return;
            _checkLoaded = true;
            // Fetches the full list once. Switching between waiting and other checks afterwards
            // only refilters it in memory through CheckShowMode.
            _checks = await _dataSource.GetCheck();
            CheckShowMode(wait);
        }

        /// <summary>
        /// Показывает либо отложенные проверки, либо общий список
        /// </summary>
        public void CheckShowMode(bool wait)
        {
            _checkWait = wait;
            // Rows whose IsWait equals the flag go to the grid, so wait = true shows the deferred
            // checks and false shows the rest.
            CheckTableData = _checks.Where(x => x.IsWait == wait).ToList();
        }

        public async Task LoadCheckCount()
        {
            CheckCount = await _dataSource.GetActivCheckCount();
        }

        public async Task LoadUsersTable(bool selected)
        {
            if (selected && _usersLoaded) return;
            _usersLoaded = true;
            var count = await _dataSource.GetAllUsersCount();
            // Clamps the users page the same way as the ATP tab, so deleting rows never leaves the
            // grid on a page past the end.
            CurrentStep = LastStep(CurrentStep, PageSize, count);
            UsersTableData = await _dataSource.GetUsers(CurrentStep, PageSize);
            // The ATP and users tabs share InfoText, so it shows the range of whichever tab loaded
            // last.
            InfoText = Shown(CurrentStep, PageSize, UsersTableData.Count, count);
        }

        /// <summary>
        /// Рейсы в работе
        /// </summary>
        public async Task SelectTrips(bool selected)
        {
            if (selected && _tripsLoaded) return;
            _tripsLoaded = true;
            // Always passes 1 to LoadTrips for this tab.
            TripsTableData = await _dataSource.LoadTrips(1);
        }

        /// <summary>
        /// Страница не дальше последней, на которой есть строки
        /// </summary>
        private static int LastStep(int step, int size, int count)
        {
            // (count - 1) / size is the last zero-based page: count 45 with size 20 gives 2, and
            // count 40 gives 1. With count 0, C# integer division truncates -1 / 20 to 0, and
            // Math.Max raises a negative step to 0. size must be nonzero or the division throws.
            return Math.Max(0, Math.Min(step, (count - 1) / size));
        }

        private static string Shown(int step, int size, int rows, int count)
        {
            // The range is one-based. Step 1, size 20 and rows 20 give "21–40". An empty page
            // shows only the total.
            return rows == 0
                ? $"Показано 0 из {count}"
                : $"Показано {step * size + 1}–{step * size + rows} из {count}";
        }

        public async Task Search(SearchConditions search)
        {
            // Tab indexes other than 4 to 7 change no list. Tabs 5 and 6 both call AccSearch: tab
            // 5 fills the check list and tab 6 fills the accreditation list.
            switch (search.Tab)
            {
                case 4:
                    AtpTableData = await _dataSource.AtpSearch(search);
                    break;
                case 5:
                    CheckTableData = await _dataSource.AccSearch(search);
                    break;
                case 6:
                    AccTableData = await _dataSource.AccSearch(search);
                    break;
                case 7:
                    UsersTableData = await _dataSource.UserSearch(search);
                    break;
            }
        }

        #endregion

        #region Show

        public void ShowTask(TableModel task)
        {
            // Task, event and truck windows take the whole row, while the request and ATP windows
            // take only its Index.
            new TaskViewer(task).Show();
        }

        public void ShowEvent(TableModel eventShow)
        {
            new EventViewer(eventShow).Show();
        }

        public void ShowTruck(TableModel truck)
        {
            new Trucks(truck).Show();
        }

        public void ShowRequest(TableModel request)
        {
            new RequestViewer(request.Index).Show();
        }

        public void ShowAtp(TableModel atp)
        {
            new AtpViewer(atp.Index, _dataSource).Show();
        }

        public void ShowDocWindow()
        {
            // Opens the ATP window with index 0 and without the shared data source, unlike
            // ShowAtp.
            new AtpViewer(0).Show();
        }

        public async void ShowCheck(TableModel check)
        {
            // Column2 names the kind of row and picks the dialog. A row of any other kind opens
            // nothing but still triggers the reload below.
            switch (check.Column2)
            {
                case "Водитель":
                    new CheckDriverWindow(await _dataSource.GetDriver(check.Index)).ShowDialog();
                    break;
                case "Автомобиль":
                    // A truck is looked up by the text of Column3 before its first space, while a
                    // trailer uses the whole of Column3. For example, a Column3 of "AB12 more"
                    // passes "AB12".
                    new CheckTruckWindow(await _dataSource.GetTruck(check.Column3.Split(' ')[0])).ShowDialog();
                    break;
                case "Прицеп":
                    new CheckTrailerWindow(await _dataSource.GetTrailer(check.Column3)).ShowDialog();
                    break;
            }

            // ShowDialog blocks until the check window closes, so this forced reload and the count
            // refresh see any change made there. The current wait mode is kept.
            await LoadCheck(_checkWait, false);
            await LoadCheckCount();
        }

        #endregion

        #region Users

        public async void OpenUser(int id)
        {
            // The editor is modal, so the users page reloads only after it closes, and the reload
            // is forced past the loaded flag.
            new UserEditor(id).ShowDialog();
            await LoadUsersTable(false);
        }

        public void CreateNewUser()
        {
            // Reuses OpenUser with id 0, so the list also reloads after the editor closes here.
            OpenUser(0);
        }

        public async void DeleteSelectedUsers()
        {
            // A list that has never loaded counts as empty. Only rows with IsChecked set are
            // collected, by their Index.
            var ids = (UsersTableData ?? new List<TableModel>()).Where(x => x.IsChecked).Select(x => x.Index).ToList();
            // With nothing checked, the method returns before asking, so no dialog appears.
            if (ids.Count == 0) return;
            // Any answer other than Yes returns before anything is deleted.
            if (MessageBox.Show($"Удалить выбранных пользователей ({ids.Count})?", "Удаление",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            await DeleteUsers(ids);
            // The page is clamped on reload, so removing the last rows of the final page moves the
            // view back to the previous page.
            await LoadUsersTable(false);
        }

        /// <summary>
        /// Удаляет пользователей вместе с их привязками к водителям, машинам и прицепам
        /// </summary>
        public async Task DeleteUsers(List<int> ids)
        {
            // For each link kind, the rows for the given user ids are looked up and then deleted
            // before the next kind. The user rows go last, after the driver, truck and trailer
            // links are removed.
            await _dataSource.DeleteUsersDrivers(await _dataSource.GetDriverForUser(ids));
            await _dataSource.DeleteUsersTrucks(await _dataSource.GetTruckForUser(ids));
            await _dataSource.DeleteUsersTrailers(await _dataSource.GetTrailerForUser(ids));
            await _dataSource.DeleteUsers(ids);
        }

        #endregion

        #region Update

        public void CheckUpdate(bool manual)
        {
            var updater = new Updater();
            // The handler stores every code it receives, so CloseAll later acts on the last
            // result.
            updater.EndLoad += (sender, code) =>
            {
                _updateCode = code;
                // Code 0 shows a message only when the check was started by hand; an automatic
                // check stays silent.
                if (code == 0 && manual)
                {
                    MessageBox.Show("Установлена последняя версия программы", "Обновление",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }

                // Code 1 asks the owner to close the app through CloseApp. Code 2 is only stored,
                // so its update waits until CloseAll.
                if (code == 1)
                {
                    CloseApp?.Invoke(this, EventArgs.Empty);
                }
            };
            // The handler is attached before the check starts, so an EndLoad raised during this
            // call is not missed.
            updater.CheckNewVersion();
        }

        /// <summary>
        /// Закрывает телефон; загруженное обновление ставится после выхода из программы
        /// </summary>
        public void CloseAll()
        {
            // Closes the phone first, whatever the update code; App.SfPhone may be null.
            App.SfPhone?.Close();
            // Only codes 1 and 2 go on to build and start the update script.
            if (_updateCode != 1 && _updateCode != 2) return;
            // The script sleeps three seconds before unpacking, which gives this process time to
            // exit first. master.zip is resolved against the current working directory, and
            // Expand-Archive -Force overwrites files in the program's base folder.
            var script = $"Start-Sleep 3; Expand-Archive -Force '{Path.GetFullPath("master.zip")}' '{AppDomain.CurrentDomain.BaseDirectory}'";
            if (_updateCode == 1)
            {
                // For code 1, the program is started again from the same executable path; code 2
                // only unpacks.
                script += $"; Start-Process '{Process.GetCurrentProcess().MainModule.FileName}'";
            }

            // PowerShell runs hidden, without a profile or a console window. The process is not
            // waited on, so closing continues at once.
            Process.Start(new ProcessStartInfo("powershell", $"-NoProfile -WindowStyle Hidden -Command \"{script}\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            });
        }

        #endregion
    }
}
