/*
 * Shows one request, loaded by number through a RequestProcessor that is also the window's binding
 * source, with two maps for the loading and unloading points. The constructor routes the
 * processor's PropertyChanged events through a dictionary keyed by property name, so a change to
 * LoadPosition or UnloadPosition recentres the matching map and replaces its marker. The Loaded
 * handler awaits Load and closes the window on failure. Save closes the window only on success,
 * and the two edit buttons hand off to the processor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using GMap.NET;
using GMap.NET.MapProviders;
using Manager.Properties;
using Manager.VewModel;

namespace Manager.View
{
    public partial class RequestViewer
    {
        private readonly RequestProcessor _processor;
        private delegate void PropertyValue();
        /// <summary>
        /// Only the names listed here trigger a map update, and ProcessorOnPropertyChanged ignores
        /// every other property name.
        /// </summary>
        private readonly Dictionary<string, PropertyValue> _funcDictionary;
        /// <summary>
        /// Each map gets its own Image because a WPF element can have only one visual parent, so
        /// one image cannot be the marker shape on both maps.
        /// </summary>
        private readonly Image _unloadMarker;
        private readonly Image _loadMarker;
        public RequestViewer(int num)
        {
            InitializeComponent();
            _processor = new RequestProcessor(num);
            DataContext = _processor;
            // The subscription is made here, before the Loaded handler calls Load, so positions
            // set during loading reach the maps.
            _processor.PropertyChanged += ProcessorOnPropertyChanged;
            _funcDictionary = new Dictionary<string, PropertyValue>{{"LoadPosition", SetLoadPosition},{"UnloadPosition",SetUnloadPosition}};
            var image = Properties.Resources.marker;
            var source = RatingConverter.ConvertBitmapToSourse(image);
            // The negative margin shifts the 20x30 pin left by half its width and up by its full
            // height, so its bottom centre sits on the marked coordinate.
            _unloadMarker = new Image{Source=source,Width = 20,Height = 30,Margin = new Thickness(-10,-30,0,0)};
            _loadMarker = new Image { Source = source, Width = 20, Height = 30, Margin = new Thickness(-10, -30, 0, 0) };
            image.Dispose();
        }
        private void ProcessorOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (_funcDictionary.ContainsKey(propertyChangedEventArgs.PropertyName))
            {
                _funcDictionary[propertyChangedEventArgs.PropertyName].Invoke();
            }
        }

        private void SetLoadPosition()
        {
            MapLoad.Position = _processor.LoadPosition;
            // Clearing the markers first keeps one marker per map, and it detaches the reused
            // Image from the old marker before a new marker takes it.
            MapLoad.Markers.Clear();
            var marker = new GMap.NET.WindowsPresentation.GMapMarker(_processor.LoadPosition) { Shape = _loadMarker };
            MapLoad.Markers.Add(marker);
        }

        private void SetUnloadPosition()
        {
            MapUnload.Position = _processor.UnloadPosition;
            MapUnload.Markers.Clear();
            var marker = new GMap.NET.WindowsPresentation.GMapMarker(_processor.UnloadPosition) { Shape = _unloadMarker };
            MapUnload.Markers.Add(marker);
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// In this async void handler the exception is caught here, because nothing awaits the
        /// handler. A failed load shows the error and closes the window.
        /// </summary>
        private async void RequestViewerLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await _processor.Load();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Получена ошибка при попытке загрузить заявку:\n" + ex.Message, "Не получилось...", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
        }

        private void MapViewLoaded(object sender, RoutedEventArgs e)
        {
            // GMaps.Instance is shared by the whole process, and ServerAndCache fetches tiles from
            // the provider and keeps them in the local cache.
            GMaps.Instance.Mode=AccessMode.ServerAndCache;
            MapLoad.MapProvider = GoogleMapProvider.Instance;
            MapLoad.MinZoom = 2;
            MapLoad.MaxZoom = 17;
            MapLoad.Zoom = 10;
            // The zoom range is 2 to 17 and starts at 10. MousePositionAndCenter zooms toward the
            // mouse pointer.
            MapLoad.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
            MapLoad.CanDragMap = true;
            MapLoad.DragButton = MouseButton.Left;
            // This fixed starting centre stays until SetLoadPosition moves the map to the
            // request's point.
            MapLoad.Position = new PointLatLng(45.0, 37.46);
        }

        private void MapUnloadLoaded(object sender, RoutedEventArgs e)
        {
            GMaps.Instance.Mode = AccessMode.ServerAndCache;
            MapUnload.MapProvider = GoogleMapProvider.Instance;
            MapUnload.MinZoom = 2;
            MapUnload.MaxZoom = 17;
            MapUnload.Zoom = 10;
            MapUnload.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
            MapUnload.CanDragMap = true;
            MapUnload.DragButton = MouseButton.Left;
            MapUnload.Position = new PointLatLng(45.0, 37.46);
        }

        /// <summary>
        /// The window closes only after Save completes. On an exception it stays open with its
        /// edits, so the user can retry.
        /// </summary>
        private async void SaveClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await _processor.Save();
                Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Получена ошибка при попытке сохранить изменения:\n" + ex.Message, "Не получилось...", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OpenLoadEditor(object sender, RoutedEventArgs e)
        {
            _processor.EditLoadPlace();
        }

        private void OpenUnloadEditor(object sender, RoutedEventArgs e)
        {
            _processor.EditUnLoadPlace();
        }
    }
}
