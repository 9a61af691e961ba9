/*
 * Dialog that edits a loading place on a map. The constructor copies the name, address, region,
 * town and coordinates from a Places object into properties that raise PropertyChanged, and the
 * window binds to itself. Once the map has loaded, it shows a marker the user can drag. Dragging
 * updates LoadPosition in the same way the user moves it. OkClick writes only those place fields
 * back into the Places object. The scheduling values (date, start and stop Time, weights, load
 * type) are edited through bindings and wheel handlers but are not copied back by OkClick.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime.CompilerServices;
using Manager.Annotations;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Manager.Model.SqlTables;
using Model;

namespace Manager.View
{
    /// <summary>
    /// Логика взаимодействия для LoadPlaceEditor.xaml
    /// </summary>
    public partial class LoadPlaceEditor : INotifyPropertyChanged
    {
        private int _weightLenght;
        private int _speedLoad;
        private DateTime _dateBegin;
        private Time _startLoad;
        private Time _stopLoad;
        private int _weightDistance;
        private int _weightDenomination;
        private int _heightLoad;
        private bool _trawlLoad;
        private bool _tonearLoad;
        private string _loadTypeText;
        private string _region;
        private string _town;
        private string _address;
        private string _placeName;
        /// <summary>
        /// This is the same object the caller passed in; OkClick changes it in place, so the caller
        /// sees the edits after a true dialog result.
        /// </summary>
        public Places Place;
        /// <summary>
        /// The marker point in local map pixels. It is recomputed after every drag, zoom, resize or
        /// move of the marker, because the marker drag offsets are measured from it.
        /// </summary>
        private GPoint _loadPos;
        /// <summary>
        /// A single Image that is reused as the shape of every GMapMarker that SetLoadPosition
        /// creates.
        /// </summary>
        private Image _loadMarker;
        /// <summary>
        /// True from MouseDown on the marker until MouseUp or MouseLeave; MouseMove moves the
        /// marker only while it is true.
        /// </summary>
        private bool _loadMarkerPress;
        /// <summary>
        /// _dx and _dy hold the offset between the cursor and the marker point, so the marker does
        /// not jump to the cursor when a drag starts.
        /// </summary>
        private double _dx;
        private double _dy;
        private PointLatLng _loadPosition;

        public LoadPlaceEditor(Places place)
        {
            InitializeComponent();

             // Set before anything reads LoadTypeText, because that getter falls back to
             // LoadType[0].
             LoadType = new System.Collections.ObjectModel.ObservableCollection<string>
                            {
                                "Амдокор",
                                "Маниту",
                                "Вертикальный"
                            };

            // The start date defaults to three days after now.
            DateBegin = DateTime.Now.AddDays(3);
            StartLoad = new Time();
            StopLoad = new Time();
            // The window is its own binding source, so the properties set below update the bound
            // controls through PropertyChanged.
            DataContext = this;
            
            Region = place.Region;
            Town = place.NearestTown;
            Address = place.Address;
            PlaceName = place.Name;
            // The stored decimal coordinates are converted to double for GMap; OkClick converts
            // them back.
            LoadPosition = new PointLatLng((double)place.Latitude,(double)place.Longitude);
            Place = place;
        }

        public PointLatLng LoadPosition
        {
            get { return _loadPosition; }
            set
            {
                _loadPosition = value; 
                OnPropertyChanged("LoadPosition");
            }
        }

        public string PlaceName
        {
            get { return _placeName; }
            set
            {
                _placeName = value; 
                OnPropertyChanged("PlaceName");
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged("Address");
            }
        }

        public string Town
        {
            get { return _town; }
            set
            {
                _town = value;
                OnPropertyChanged("Town");
            }
        }

        public string Region
        {
            get { return _region; }
            set
            {
                _region = value; 
                OnPropertyChanged("Region");
            }
        }

        public Time StartLoad
        {
            get { return _startLoad; }
            set
            {

                // Time.Set picks a partial update. Hour copies only the hour into the existing
                // _startLoad and keeps its minute, Minute does the reverse, and any other value
                // replaces the whole object. The partial cases need _startLoad to be assigned
                // already.
                switch (value.Set)
                {
                    case TimeSet.Hour:
                        // ReSharper disable once PossibleInvalidOperationException
                        _startLoad.Hour = value.Hour;
                        break;
                    case TimeSet.Minute:
                        // ReSharper disable once PossibleInvalidOperationException
                        _startLoad.Minute = value.Minute;
                        break;
                    default:
                        {
                            _startLoad = value;
                        }
                        break;
                }
                OnPropertyChanged("StartLoad");
            }
        }

        public Time StopLoad
        {
            get { return _stopLoad; }
            set
            {
                // Same partial-update rules as StartLoad, applied to _stopLoad.
                switch (value.Set)
                {
                    case TimeSet.Hour:
                        // ReSharper disable once PossibleInvalidOperationException
                        _stopLoad.Hour = value.Hour;
                        break;
                    case TimeSet.Minute:
                        // ReSharper disable once PossibleInvalidOperationException
                        _stopLoad.Minute = value.Minute;
                        break;
                    default:
                        {
                            _stopLoad = value;
                        }
                        break;
                }
                OnPropertyChanged("StopLoad");
            }
        }

        public DateTime DateBegin
        {
            get { return _dateBegin; }
            set
            {
                _dateBegin = value;
                OnPropertyChanged("DateBegin");
            }
        }

        public int WeightLenght
        {
            get { return _weightLenght; }
            set
            {
                _weightLenght = value;
                OnPropertyChanged("WeightLenght");
            }
        }

        public int SpeedLoad
        {
            get { return _speedLoad; }
            set
            {
                _speedLoad = value;
                OnPropertyChanged("SpeedLoad");
            }
        }

        public int WeightDistance
        {
            get { return _weightDistance; }
            set
            {
                _weightDistance = value;
                OnPropertyChanged("WeightDistance");
            }
        }

        public int WeightDenomination
        {
            get { return _weightDenomination; }
            set
            {
                _weightDenomination = value;
                OnPropertyChanged("WeightDenomination");
            }
        }

        public int HeightLoad
        {
            get { return _heightLoad; }
            set
            {
                _heightLoad = value;
                OnPropertyChanged("HeightLoad");
            }
        }

        public bool TrawlLoad
        {
            get { return _trawlLoad; }
            set
            {
                _trawlLoad = value;
                OnPropertyChanged("TrawlLoad");
            }
        }

        public bool TonearLoad
        {
            get { return _tonearLoad; }
            set
            {
                _tonearLoad = value;
                OnPropertyChanged("TonearLoad");
            }
        }

        public string LoadTypeText
        {
            get
            {
                // A null or empty value reads as the first LoadType entry; the fallback is
                // returned but never stored.
                if (!Model.StringExtention.IsNullOrEmpty(_loadTypeText))
                    return _loadTypeText;
                return LoadType[0];
            }
            set
            {
                _loadTypeText = value;
                OnPropertyChanged("LoadTypeText");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> LoadType { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Place.Name = PlaceName;
            Place.Address = Address;
            // LoadPosition holds any position the marker was dragged to; the coordinates are
            // converted back to decimal for the Places object.
            Place.Latitude = (decimal) LoadPosition.Lat;
            Place.Longitude = (decimal) LoadPosition.Lng;
            Place.Region = Region;
            Place.NearestTown = Town;
            DialogResult = true;
            Close();
        }

        private void LoadHourWheel(object sender, MouseWheelEventArgs e)
        {
            // Only the sign of the delta matters, so a delta of 240 still moves the hour by one.
            // The Time object is changed directly instead of through the setter, so
            // PropertyChanged has to be raised by hand for the binding to refresh.
            var step = e.Delta > 0 ? 1 : -1;
            StartLoad.Hour += step;

            OnPropertyChanged("StartLoad");
        }

        private void LoadMinuteWheel(object sender, MouseWheelEventArgs e)
        {
            var step = e.Delta > 0 ? 1 : -1;
            StartLoad.Minute += step;

            OnPropertyChanged("StartLoad");
        }

        private void StopLoadHourWheel(object sender, MouseWheelEventArgs e)
        {
            var step = e.Delta > 0 ? 1 : -1;
            StopLoad.Hour += step;

            OnPropertyChanged("StopLoad");
        }

        private void StopLoadMinuteWheel(object sender, MouseWheelEventArgs e)
        {
            var step = e.Delta > 0 ? 1 : -1;
            StopLoad.Minute += step;

            OnPropertyChanged("StopLoad");
        }

        private void MapViewLoaded(object sender, RoutedEventArgs e)
        {
            // Map tiles are fetched from the server and also cached.
            GMap.NET.GMaps.Instance.Mode = AccessMode.ServerAndCache;
            // choose your provider here
            Map.MapProvider = GMapProviders.GoogleMap;
            // The zoom is limited to levels 2 to 17 and starts at 10.
            Map.MinZoom = 2;
            Map.MaxZoom = 17;
            Map.Zoom = 10;

            Map.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
            // lets the map use the mousewheel to zoom
            Map.CanDragMap = true;
            // lets the user drag the map
            Map.DragButton = MouseButton.Left;
            // lets the user drag the map with the left mouse button

            Map.Position = LoadPosition;

            // Dragging or zooming the map moves the geographic point to new pixels, so _loadPos is
            // recomputed; otherwise the next marker drag would measure its offset from a stale
            // point.
            Map.OnMapDrag += () =>
                {
                    _loadPos = Map.FromLatLngToLocal(LoadPosition);
                };
            Map.OnMapZoomChanged += () =>
                {
                    _loadPos = Map.FromLatLngToLocal(LoadPosition);
                };

            var image = Properties.Resources.marker;
            // The -10, -30 margin shifts the 20×30 image left by half its width and up by its full
            // height, so its bottom-centre tip sits on the coordinate.
            _loadMarker = new Image
                {
                    Source = Converters.RatingConverter.ConvertBitmapToSourse(image),
                    Width = 20,
                    Height = 30,
                    Margin = new Thickness(-10, -30, 0, 0)
                };
            image.Dispose();
            _loadMarker.MouseDown += (object obj, MouseButtonEventArgs args) =>
                {
                    _loadMarkerPress = true;
                    var mousePos = args.GetPosition(Map);
                    // For example, a cursor at (105,80) with the marker at (100,90) gives dx 5 and
                    // dy -10. A later cursor at (205,180) then places the marker at pixel
                    // (200,190).
                    _dx = mousePos.X - _loadPos.X;
                    _dy = mousePos.Y - _loadPos.Y;
                    // Map dragging is turned off during a marker drag so the mouse moves the
                    // marker instead of panning the map.
                    Map.CanDragMap = false;
                };
            _loadMarker.MouseMove += (object obj, MouseEventArgs args) =>
                {
                    if (!_loadMarkerPress)
                        return;
                    var mousePos = args.GetPosition(Map);

                    // The pixel coordinates are cut to int before being converted back to latitude
                    // and longitude.
                    LoadPosition = Map.FromLocalToLatLng((int) (mousePos.X - _dx),(int)(mousePos.Y - _dy));

                    SetLoadPosition();

                };
            _loadMarker.MouseUp += (object b, MouseButtonEventArgs c) =>
                {
                    _loadMarkerPress = false;
                    Map.CanDragMap = true;
                };

            // Leaving the marker also ends the drag, because a fast move that leaves the image
            // stops its MouseMove events.
            _loadMarker.MouseLeave += (object b, MouseEventArgs c) =>
                {
                    _loadMarkerPress = false;
                    Map.CanDragMap = true;
                };

            SetLoadPosition();
        }

        private void SetLoadPosition()
        {
            // The map is recentred only on the first placement, when no marker exists yet; later
            // calls made while dragging keep the view still.
            if (Map.Markers.Count == 0)
                Map.Position = LoadPosition;
            // The marker is rebuilt on every call: the old one is removed and a new GMapMarker
            // wraps the same Image at the new position.
            Map.Markers.Clear();
            var loadMarker = new GMapMarker(LoadPosition)
                {
                    Shape = _loadMarker
                };

            Map.Markers.Add(loadMarker);
            // Refreshes the pixel anchor that the drag handlers use.
            _loadPos = Map.FromLatLngToLocal(LoadPosition);
        }

        private void LoadPlaceEditorSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizing the window changes how the map converts coordinates to pixels, so the
            // marker's pixel position is recomputed.
            _loadPos = Map.FromLatLngToLocal(LoadPosition);
        }
    }
}
