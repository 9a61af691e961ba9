/*
 * Shows one truck, bound to a TrucksProcessor built from the table row, with a map set up when it
 * loads. On request it loads a GPS track for the chosen dates from TrackRepository and draws the
 * points as a red route, centred on the first point.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Manager.Model;
using Manager.VewModel;

namespace Manager.View
{
    public partial class Trucks
    {
        private readonly TrucksProcessor _processor;
        public Trucks(TableModel truck)
        {
            InitializeComponent();
            _processor = new TrucksProcessor(truck);
            DataContext = _processor;
        }

        private void MapViewLoaded(object sender, RoutedEventArgs e)
        {
            GMaps.Instance.Mode = AccessMode.ServerAndCache;
            mapView.MapProvider = GoogleMapProvider.Instance;
            mapView.MinZoom = 2;
            mapView.MaxZoom = 17;
            mapView.Zoom = 10;
            mapView.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
            mapView.CanDragMap = true;
            mapView.DragButton = System.Windows.Input.MouseButton.Left;
            mapView.Position = new PointLatLng(45.0, 37.46);
        }

        private void ShowTrackClick(object sender, RoutedEventArgs e)
        {
            // The begin date is required and checked here. The end date is optional and handled
            // when the request is built.
            if (StringExtention.IsNullOrEmpty(DatePickerBegin.Text))
            {
                MessageBox.Show("Не указана начальная дата. Это обязательный параметр", "Не получилось", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }
            Cursor = System.Windows.Input.Cursors.Wait;
            // The load runs synchronously on the UI thread under a wait cursor. An empty end date
            // is sent as DateTime.MinValue.
            var track = TrackRepository.Load(new TrackRequest
            {
                BeginDate = DateTime.Parse(DatePickerBegin.Text),
                EndDate = StringExtention.IsNullOrEmpty(DatePickerEnd.Text) ? DateTime.MinValue : DateTime.Parse(DatePickerEnd.Text),
                Device = "H912XP05"
            });
            Cursor = System.Windows.Input.Cursors.Arrow;
            // A null track means there is nothing to draw, and the map keeps what it already
            // shows.
            if (track == null)
            {
                return;
            }
            BuildTrack(track);
        }

        private void BuildTrack(TrackInfo track)
        {
            // Clearing the markers first means the map shows only the newest route.
            mapView.Markers.Clear();
            var points = track.Locations.Select(location => new PointLatLng(location.Point.Latitude, location.Point.Longitude)).ToList();
            var route = new GMapRoute(points);
            // RegenerateShape builds the route's Path for this map. It must run before Shape is
            // cast to Path and styled below.
            route.RegenerateShape(mapView);
            ((System.Windows.Shapes.Path)route.Shape).Stroke = new SolidColorBrush(Colors.Red);
            ((System.Windows.Shapes.Path)route.Shape).StrokeThickness = 2;
            mapView.Markers.Add(route);
            // The map is centred on the first point of the track.
            mapView.Position=points.First();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
