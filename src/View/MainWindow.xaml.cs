/*
 * Code-behind for the main window. It creates the Main view model, makes it the DataContext, and
 * forwards map, search, tab, list, paging, user and refresh events to it. On load it shows the
 * login dialog modally and then checks for updates. Selecting a tab passes true to the matching
 * loader, while refresh and paging pass false. Closing the window closes every application window
 * and then calls CloseAll.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Manager.Annotations;
using Manager.VewModel;

namespace Manager.View
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The single view model that every handler in this window calls into.
        /// </summary>
        private readonly Main _main;

        /// <summary>
        /// Each flag is set on the first selection of its section and never cleared, so later
        /// selections do not reload that section.
        /// </summary>
        private bool _isShowTasks;
        private bool _isShowEvents;
        private bool _isShowRequests;
        private bool _isShowAtp;
        private bool _isShowTrucks;

        #region Init
        public MainWindow()
        {
            InitializeComponent();
            _main = new Main();
            // Dispatcher.Invoke runs Close on the window's thread, whichever thread raises
            // CloseApp.
            _main.CloseApp += (b, c) => Dispatcher.Invoke(Close);
            DataContext = _main;
        }

        /// <summary>
        /// Configures the map once its control has loaded: tiles come from the server and the
        /// cache, zoom is limited to 2–17 starting at 10, and dragging uses the left button. It
        /// then loads the initial request count, tasks and check count. This does not set
        /// _isShowTasks, so the first SelectTasks loads tasks again.
        /// </summary>
        private void MapViewLoaded(object sender, RoutedEventArgs e)
        {
            
            GMap.NET.GMaps.Instance.Mode = GMap.NET.AccessMode.ServerAndCache;
            mapView.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
            mapView.MinZoom = 2;
            mapView.MaxZoom = 17;
            mapView.Zoom = 10;
            mapView.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;
            mapView.CanDragMap = true;
            mapView.DragButton = MouseButton.Left;
            mapView.Position = new GMap.NET.PointLatLng(45, 37.46);
            _main.LoadRequestsCount();

            _main.LoadTasks();

            _main.LoadCheckCount();
        }

        private void SearchBoxLostFocus(object sender, RoutedEventArgs e)
        {
            
        }

        private void SearchBoxKeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Pressing Enter runs the same search as the search button, built from the current state
        /// of the filter controls.
        /// </summary>
        private void SearchBoxKeyUp2(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Selection indexes are passed as they are, so an empty combo box contributes -1.
                var sc = new Model.SearchConditions()
                {
                    Tab = MainTab.SelectedIndex,
                    Text = SearchBox2.Text,
                    State = StateBox.SelectedIndex,
                    Date = DatePicker.DisplayDate,
                    Executor = ExecutorBox.SelectedIndex,
                    Prioritet = PrioritetBox.SelectedIndex,
                    IsDeleted = _main.SearchInDel
                };
                _main.Search(sc);
            }
        }

        private void WaterMaskPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the placeholder text and moves focus to the real search box underneath it.
            WaterMask.Content = "";
            SearchBox.Focus();
        }

        private void WaterMaskPreviewMouseUp2(object sender, MouseButtonEventArgs e)
        {
            WaterMask2.Content = "";
            SearchBox2.Focus();
        }

        private void SearchButtonClick(object sender, RoutedEventArgs e)
        {
            var sc = new Model.SearchConditions()
            {
                Tab = MainTab.SelectedIndex,
                Text = SearchBox2.Text,
                State = StateBox.SelectedIndex,
                Date = DatePicker.DisplayDate,
                Executor = ExecutorBox.SelectedIndex,
                Prioritet = PrioritetBox.SelectedIndex,
                IsDeleted = _main.SearchInDel
            };
            _main.Search(sc);
        }


        private void MainWindowLoaded(object sender, RoutedEventArgs e)
        {
            // The window is disabled while the modal login is open. ShowDialog blocks until it
            // closes, and only then does the update check run with false, whereas the Update
            // button passes true.
            IsEnabled = false;
            new Login().ShowDialog();
            IsEnabled = true;
            _main.CheckUpdate(false);
        }


        private void SelectTasks(object sender, MouseButtonEventArgs e)
        {
            if (_isShowTasks) return;
            _isShowTasks = true;
            _main.LoadTasks();
        }


        private void SelectEvents(object sender, MouseButtonEventArgs e)
        {
            if (_isShowEvents) return;
            _isShowEvents = true;
            _main.LoadEvents();
        }


        private void SelectTrucks(object sender, MouseButtonEventArgs e)
        {
            if (_isShowTrucks) return;
            _isShowTrucks = true;
            _main.LoadTrucks();
        }

        private void SelectRequests(object sender, MouseButtonEventArgs e)
        {
            if (_isShowRequests) return;
            _isShowRequests = true;
            _main.LoadRequests(false);
        }

        private void SelectAtp(object sender, MouseButtonEventArgs e)
        {
            if (_isShowAtp) return;
            _isShowAtp = true;
            _main.LoadAtp(false);
        }
        #endregion

        #region MClick
        private void TaskClick(object sender, MouseButtonEventArgs e)
        {
            // Opens nothing unless the sender is a ListBox with a selected item. That item is cast
            // to TableModel.
            var lb = sender as ListBox;
            if (lb?.SelectedItem==null) return;
            _main.ShowTask((Model.TableModel)(lb.SelectedItem));
        }

        private void EventClick(object sender, MouseButtonEventArgs e)
        {
            var lb = sender as ListBox;
            if (lb?.SelectedItem==null) return;
            _main.ShowEvent((Model.TableModel)(lb.SelectedItem));
        }

        private void ButtonShowEventClick(object sender, RoutedEventArgs e)
        {
            var bn = sender as Button;
            if (bn==null) return;
            // The button's Tag holds the event's Index. First throws if no loaded event has that
            // Index.
            var n = (int) bn.Tag;
            _main.ShowEvent(_main.EventsTableData.First(x => x.Index == n));
        }

        private void TrucksShowClick(object sender, MouseButtonEventArgs e)
        {
            var lb = sender as ListBox;
            if (lb?.SelectedItem==null) return;
            _main.ShowTruck((Model.TableModel)(lb.SelectedItem));
        }

        private void RequestShowClick(object sender, MouseButtonEventArgs e)
        {
            var lb = sender as ListBox;
            if (lb?.SelectedItem == null) return;
            _main.ShowRequest((Model.TableModel)(lb.SelectedItem));
        }

        private void AtpShowClick(object sender, MouseButtonEventArgs e)
        {
            var lb = sender as ListBox;
            if (lb?.SelectedItem == null) return;
            _main.ShowAtp((Model.TableModel)(lb.SelectedItem));
        }
        #endregion

        private void MainWindowClosed(object sender, EventArgs e)
        {
            // Closes every open window of the application before the view model releases its
            // resources.
            foreach (var vc in Application.Current.Windows)
            {
                ((Window)vc).Close();
            }
            _main.CloseAll();
        }

        private void CheckShowClick(object sender, MouseButtonEventArgs e)
        {
            var lb = sender as ListBox;
            if (lb?.SelectedItem == null) return;
            _main.ShowCheck((Model.TableModel)(lb.SelectedItem));
        }

        private void AccreditationClick(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void WaitClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, and comparing it with true treats an unset box as false.
            _main.CheckShowMode(WaitCheckBox.IsChecked==true);
        }

        private void MainTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as list and combo boxes, so
            // only changes raised by the TabControl itself are handled.
            if (!(e.Source is TabControl)) return;

            // Only tab indexes 3, 4, 5, 7 and 8 trigger a load. Other tabs do nothing here.
            switch (MainTab.SelectedIndex)
            {
                case 3:
                    _main.LoadRequests(true);
                    break;
                case 4:
                    _main.LoadAtp(true);
                    break;
                case 5:
                    _main.LoadCheck(WaitCheckBox.IsChecked==true, true);
                    break;
                case 7:
                    _main.LoadUsersTable(true);
                    break;
                case 8:
                    _main.SelectTrips(true);
                    break;
            }
        }

        private void UserEdit(object sender, RoutedEventArgs e)
        {
            var bn = sender as Button;
            // The Tag holds the user's id as an int. A missing button or tag is ignored.
            var tag = bn?.Tag;
            if (tag==null) return;
            _main.OpenUser((int)tag);
        }

        private void DownListClick(object sender, RoutedEventArgs e)
        {
            // The user page index never goes below zero. UpListClick applies no upper bound here.
            if (_main.CurrentStep <= 0) return;
            _main.CurrentStep -= 1;
            _main.LoadUsersTable(false);
        }

        private void UpListClick(object sender, RoutedEventArgs e)
        {
            _main.CurrentStep += 1;
            _main.LoadUsersTable(false);
        }

        private void PageStepChanged(object sender, RoutedEventArgs e)
        {
            // A new page size starts again from the first page.
            _main.CurrentStep = 0;
            _main.LoadUsersTable(false);
        }

        private void DeleteSelectedUsers(object sender, RoutedEventArgs e)
        {
            _main.DeleteSelectedUsers();
        }

        private void CreateNewUser(object sender, RoutedEventArgs e)
        {
            _main.CreateNewUser();
        }


        private void DownListClickAtp(object sender, RoutedEventArgs e)
        {
            // ATP paging follows the same rules as the user list, using its own page index.
            if(_main.CurrentStepAtp<=0) return;
            _main.CurrentStepAtp -= 1;
            _main.LoadAtp(false);
        }

        private void UpListClickAtp(object sender, RoutedEventArgs e)
        {
            _main.CurrentStepAtp += 1;
            _main.LoadAtp(false);
        }

        private void PageStepChangedAtp(object sender, RoutedEventArgs e)
        {
            _main.CurrentStepAtp = 0;
            _main.LoadAtp(false);
        }

        private void PhoneSettings(object sender, RoutedEventArgs e)
        {
            // Opens the softphone settings modally for the application's shared phone instance.
            new SoftPhoneProperty(App.SfPhone).ShowDialog();
        }

        private void Update(object sender, RoutedEventArgs e)
        {
            _main.CheckUpdate(true);
        }

        private void ShowDocWindow(object sender, RoutedEventArgs e)
        {
            _main.ShowDocWindow();
        }

        private void RefreshClick(object sender, RoutedEventArgs e)
        {
            // Reloads the current tab with false, using the same index-to-loader mapping as the
            // tab selection handler.
            switch (MainTab.SelectedIndex)
            {
                case 3:
                    _main.LoadRequests(false);
                    break;
                case 4:
                    _main.LoadAtp(false);
                    break;
                case 5:
                    _main.LoadCheck(WaitCheckBox.IsChecked == true, false);
                    break;
                case 7:
                    _main.LoadUsersTable(false);
                    break;
                case 8:
                    _main.SelectTrips(false);
                    break;
            }
        }
    }


}
