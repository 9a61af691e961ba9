/*
 * Loads one shipping request from a data repository, along with its loading place, its unloading
 * place and its shipping days, and exposes them as change-notifying properties for binding. Load
 * must finish before SetPositions, Save or either edit method runs, because they all read _request
 * and _places. Each edit replaces one entry in the cached place list through a modal editor and
 * then recomputes the positions and names. Save writes the whole cached place list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using GMap.NET;
using Manager.Annotations;
using Manager.Model;
using Manager.Model.SqlTables;
using Manager.View;

namespace Manager.VewModel
{
    public class RequestProcessor : System.ComponentModel.INotifyPropertyChanged
    {
        private int _requestNum;
        private readonly IDataSource _dataSource;
        private RequestShipping _request;
        private PointLatLng _loadPosition;
        private PointLatLng _unloadPosition;
        private string _loadPlaceName;
        private string _unloadPlaceName;
        /// <summary>
        /// The places fetched for the request's two place ids. The edit methods replace entries
        /// here, and Save persists this list as a whole.
        /// </summary>
        private List<Places> _places;
        private List<RequestShippingDay> _shippingDays;

        public RequestProcessor(int num)
        {
            // The repository is created here rather than passed in, so every instance reads and
            // writes through its own DataRepository.
            _dataSource = new DataRepository();
            // Going through the property raises PropertyChanged, but no handler can be attached
            // yet inside the constructor, so nothing is notified.
            RequestNum = num;
        }

        public async Task Load()
        {
            // The request comes first because the place ids and the request Id used below are read
            // from it.
            _request = await _dataSource.GetRequest(RequestNum);
            // If loading and unloading share an id, the list holds that id twice. The
            // FirstOrDefault lookups still resolve both ends to the same place.
            var placeIds = new List<int>() { _request.PlaceLoad, _request.PlaceUnload };
            _places = await _dataSource.GetPlacesByIdsAsync(placeIds);
            // Runs only after _places is filled, since it looks both places up in that list.
            SetPositions();
            ShippingDay = await _dataSource.GetRequestShippingDay(_request.Id);
        }

        /// <summary>
        /// Finds both places by id in the cached list and copies their coordinates and names into
        /// the bound properties. Each setter raises its own notification, so the map points and
        /// labels refresh after Load and after every edit.
        /// </summary>
        private void SetPositions()
        {
            var pl = _places.FirstOrDefault(x => x.Id == _request.PlaceLoad);
            var pu = _places.FirstOrDefault(x => x.Id == _request.PlaceUnload);

            // The stored coordinates are cast to double because PointLatLng takes doubles.
            LoadPosition = new PointLatLng((double)pl.Latitude, (double)pl.Longitude);
            UnloadPosition = new PointLatLng((double)pu.Latitude, (double)pu.Longitude);
            LoadPlaceName = pl.Name;
            UnloadPlaceName = pu.Name;
        }

        public List<RequestShippingDay> ShippingDay
        {
            // Unlike the other setters, this one relies on CallerMemberName to supply the property
            // name.
            get { return _shippingDays; }
            set
            {
                _shippingDays = value;
                OnPropertyChanged();
            }
        }

        public string LoadPlaceName
        {
            get { return _loadPlaceName; }
            set
            {
                _loadPlaceName = value;
                OnPropertyChanged(nameof(LoadPlaceName));
            }
        }
        public string UnloadPlaceName
        {
            get { return _unloadPlaceName; }
            set
            {
                _unloadPlaceName = value;
                OnPropertyChanged(nameof(UnloadPlaceName));
            }
        }
        public PointLatLng LoadPosition
        {
            get { return _loadPosition; }
            set
            {
                _loadPosition = value;
                OnPropertyChanged(nameof(LoadPosition));
            }
        }

        public PointLatLng UnloadPosition
        {
            get { return _unloadPosition; }
            set
            {
                _unloadPosition = value;
                OnPropertyChanged(nameof(UnloadPosition));
            }
        }

        public int RequestNum
        {
            get { return _requestNum; }
            set
            {
                _requestNum = value;
                OnPropertyChanged(nameof(RequestNum));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes raising the event a no-op while there are no
            // subscribers.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public async Task Save()
        {
            // Sends every cached place, edited or not, and shows the confirmation once the await
            // completes.
            await _dataSource.Update(_places);
            MessageBox.Show("Изменения сохранены",
                "", MessageBoxButton.OK,
                MessageBoxImage.Asterisk);
        }

        public void EditLoadPlace()
        {
            // The editor starts from the current loading place. A false or null dialog result
            // leaves the list unchanged.
            var editor = new LoadPlaceEditor(_places.FirstOrDefault(x => x.Id == _request.PlaceLoad));

            if (editor.ShowDialog() != true) return;

            // Looks up the current place's index before overwriting that slot. For example, with
            // _places = [id 5, id 9] and PlaceLoad = 5, slot 0 receives editor.Place.
            _places[_places.IndexOf(_places.FirstOrDefault(x => x.Id == _request.PlaceLoad))] = editor.Place;
            SetPositions();
        }

        public void EditUnLoadPlace()
        {
            // Same flow as EditLoadPlace, but keyed on the unloading place id.
            var editor = new LoadPlaceEditor(_places.FirstOrDefault(x => x.Id == _request.PlaceUnload));

            if (editor.ShowDialog() != true) return;

            _places[_places.IndexOf(_places.FirstOrDefault(x => x.Id == _request.PlaceUnload))] = editor.Place;
            SetPositions();
        }
    }
}
