/*
 * A view model for a single truck accreditation record. It copies the record into bindable
 * properties, lets the window edit them, and writes them back to the record and the data source on
 * confirm, wait toggle or delete. A snapshot copy taken at load and after each save lets CheckSave
 * detect unsaved edits. The constructor also starts two photo loads. Registration-document photos
 * come from the first accreditation found with the same plate, and a separate photo is fetched
 * asynchronously by truck id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Manager.Annotations;
using Manager.Model;
using Manager.Model.SqlTables;
using PhotoStorage;
using Image = System.Drawing.Image;

namespace Manager.VewModel
{
    public class CheckTruck : INotifyPropertyChanged
    {
        private string _dbPlate;
        private string _plate;
        private string _dbName;
        private string _name;
        private int _dbTonnage;
        private int _tonnage;
        private string _dbTrailer;
        private string _trailer;
        private string _dbDoc;
        private int _doc;
        private string _dbDocNum;
        private string _docNum;
        private List<string> _userList;
        private AccreditationTruck _truck;
        private IDataSource _dataSource;
        private int _currentTrailerType;
        private List<string> _trailerTypes;
        private int _currentDocType;
        private List<string> _documentTypes;
        private string _docType;
        private bool _isDel;
        private readonly List<TruckAccreditation> _listTruck;
        private PhotoRepository _photoRepository;
        private Bitmap _stsFace;
        private Bitmap _stsBack;
        private int _listIndex;
        private string _buttonText;
        /// <summary>
        /// Copy of _truck as last persisted. CheckSave compares against it, so every persisting
        /// method replaces it after its update.
        /// </summary>
        private AccreditationTruck _truckInput;
        private Bitmap _photo;
        private bool _loadingPhoto;

        /// <summary>
        /// Builds all state in one pass. The config lists are split on ';' and indexed with the
        /// stored 1-based type ids. For example, TrailerType 2 shows the second entry. An id of 0
        /// or past the list end throws here.
        /// </summary>
        public CheckTruck(AccreditationTruck truck)
        {
            _truck = truck;
            // Taken before any edits so that Equals in CheckSave reflects only changes made in
            // this window.
            _truckInput = new AccreditationTruck(truck);
            _dataSource = new DataRepository();

            Plate = truck.Plate;
            Name = truck.Brand;
            Tonnage = truck.Tonnage;
            _currentDocType = truck.Document;
            _currentTrailerType = truck.TrailerType;
            DocNum = truck.DocNumber;
            TrailerTypes = ConfigurationManager.AppSettings["TrailerTypes"].Split(';').ToList();
            Trailer = TrailerTypes[truck.TrailerType - 1];
            DocumentTypes = ConfigurationManager.AppSettings["TruckDocumentTypes"].Split(';').ToList();
            DocType = DocumentTypes[_currentDocType - 1];
            ButtonText = truck.IsWait ? "Отмена ожидания" : "Отложить проверку";
            var users = _dataSource.GetUsersForTrucks(new List<int>{ truck.Id });
            UserList = new List<string>();
            foreach (var user in users)
            {
                UserList.Add(user.FullName + " " + user.UserName);
            }

            IsDel = truck.IsDeleted;
            var repository = new AccreditationRepository();
            // Matches by plate. Index 0 supplies DbPlate, and _listIndex (default 0) selects the
            // entry used for photos and AccrId.
            _listTruck = repository.FindTruckByPlate(truck.Plate);
            if (_listTruck.Count > 0)
            {
                // The repository is created here only when a match exists. LoadPhotoToForm creates
                // one lazily otherwise.
                _photoRepository = new PhotoRepository(ConfigurationManager.AppSettings["PhotoServer"]);
                // Bitmaps delivered later through EndLoading are routed to the matching property
                // by PhotoType. Other targets are ignored.
                _photoRepository.EndLoading += delegate (Bitmap bmp, PhotoType target)
                {
                    switch (target)
                    {
                        case PhotoType.Sts:
                            StsFace = bmp;
                            break;
                        case PhotoType.StsBack:
                            StsBack = bmp;
                            break;
                    }
                };
                DbPlate = _listTruck[0].TrackPlate;
                LoadPhoto();
            }
            LoadPhotoToForm(truck.Id);
        }

        /// <summary>
        /// Runs as async void from the constructor, so the constructor returns before the photo
        /// arrives. LoadingPhoto stays true until the Photo setter clears it or no photo is found.
        /// </summary>
        private async void LoadPhotoToForm(int truckId)
        {
            LoadingPhoto = true;
            // ContinueWith turns a faulted lookup into null, so a failed request is handled like a
            // truck with no photo instead of throwing.
            var photo = await _dataSource.GetUserPhoto(truckId, "atruck").ContinueWith(t => t.IsFaulted ? null : t.Result);
            if (photo == null)
            {
                LoadingPhoto = false;
                return;
            }
            if (_photoRepository == null)
            {
                _photoRepository = new PhotoRepository(ConfigurationManager.AppSettings["PhotoServer"]);
            }
            // The handler is attached on each call. The constructor calls this method once per
            // instance.
            _photoRepository.EndLoadPhoto += EndLoadPhoto;
            _photoRepository.LoadDriverPhoto(photo.Id);
        }

        public bool LoadingPhoto
        {
            get { return _loadingPhoto; }
            set
            {
                _loadingPhoto = value;
                OnPropertyChanged(nameof(LoadingPhoto));
            }
        }

        private void EndLoadPhoto(object sender, Bitmap e)
        {
            Photo = e;
        }

        public Bitmap Photo
        {
            get { return _photo; }
            set
            {
                _photo = value;
                OnPropertyChanged(nameof(Photo));
                // Setting any photo, including null, ends the loading state started in
                // LoadPhotoToForm.
                LoadingPhoto = false;
            }
        }

        /// <summary>
        /// Toggles the waiting flag and persists it immediately. Field edits are not written back
        /// here, only IsWait and UpdateDate.
        /// </summary>
        public void Wait()
        {
            _truck.IsWait = !_truck.IsWait;
            _truck.UpdateDate = DateTime.Now;
            _dataSource.Update(_truck);
            MessageBox.Show(_truck.IsWait ? "Водитель добавлен в список отложенных" : "Водитель перемещен в общий список на проверку",
                "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            ButtonText = _truck.IsWait ? "Отмена ожидания" : "Отложить проверку";
            // Re-snapshots so the toggle itself is not reported as an unsaved change.
            _truckInput = new AccreditationTruck(_truck);
        }

        /// <summary>
        /// Returns true only when there are differences and the user answers Yes, which the caller
        /// uses to cancel closing. WriteNew runs first so current form values are compared. As a
        /// side effect, _truck holds those values even if nothing is saved.
        /// </summary>
        public bool CheckSave()
        {
            WriteNew();
            if (_truckInput.Equals(_truck))
                return false;
            return MessageBox.Show("Имеются не сохраненные изменения.\nОтменить закрытие окна?",
                "Сохранить?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                OnPropertyChanged(nameof(ButtonText));
            }
        }

        /// <summary>
        /// Requests both sides of the document from the selected match, using its creation date to
        /// locate the folder. Whatever LoadPhoto returns is assigned directly, and the EndLoading
        /// handler may overwrite it when a load completes.
        /// </summary>
        private void LoadPhoto()
        {
            var photo = new PhotoParam
            {
                Name = _listTruck[_listIndex].StsFace,
                Date = _listTruck[_listIndex].CreationDate,
                Type = PhotoFolders.Truck,
                Target = PhotoType.Sts
            };
            StsFace = _photoRepository.LoadPhoto(photo);
            photo = new PhotoParam()
            {
                Name = _listTruck[_listIndex].StsBack,
                Date = _listTruck[_listIndex].CreationDate,
                Type = PhotoFolders.Truck,
                Target = PhotoType.StsBack
            };
            StsBack = _photoRepository.LoadPhoto(photo);
        }


        public Bitmap StsBack
        {
            get { return _stsBack; }
            set
            {
                _stsBack = value;
                OnPropertyChanged(nameof(StsBack));
            }
        }

        public Bitmap StsFace
        {
            get { return _stsFace; }
            set
            {
                _stsFace = value;
                OnPropertyChanged(nameof(StsFace));
            }
        }

        public bool IsDel
        {
            get { return _isDel; }
            set
            {
                _isDel = value;
                OnPropertyChanged(nameof(IsDel));
            }
        }

        public List<string> DocumentTypes
        {
            get { return _documentTypes; }
            set
            {
                _documentTypes = value;
                OnPropertyChanged(nameof(DocumentTypes));
            }
        }

        /// <summary>
        /// Display text chosen once in the constructor. NewDocumentType changes only the numeric
        /// id, not this text.
        /// </summary>
        public string DocType
        {
            get
            {
                return _docType;
            }
            set
            {
                _docType = value;
                OnPropertyChanged(nameof(DocType));
            }
        }

        public List<string> TrailerTypes
        {
            get { return _trailerTypes; }
            set
            {
                _trailerTypes = value;
                OnPropertyChanged(nameof(TrailerTypes));
            }
        }

        public string DbPlate
        {
            get { return _dbPlate; }
            set
            {
                _dbPlate = value;
                OnPropertyChanged(nameof(DbPlate));
            }
        }

        public string Plate
        {
            get { return _plate; }
            set
            {
                _plate = value;
                OnPropertyChanged(nameof(Plate));
            }
        }

        public string DbName
        {
            get { return _dbName; }
            set
            {
                _dbName = value;
                OnPropertyChanged(nameof(DbName));
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public int DbTonnage
        {
            get { return _dbTonnage; }
            set
            {
                _dbTonnage = value;
                OnPropertyChanged(nameof(DbTonnage));
            }
        }

        public int Tonnage
        {
            get { return _tonnage; }
            set
            {
                _tonnage = value;
                OnPropertyChanged(nameof(Tonnage));
            }
        }

        public string DbTrailer
        {
            get { return _dbTrailer; }
            set
            {
                _dbTrailer = value;
                OnPropertyChanged(nameof(DbTrailer));
            }
        }

        public string Trailer
        {
            get { return _trailer; }
            set
            {
                _trailer = value;
                OnPropertyChanged(nameof(Trailer));
            }
        }

        public string DbDoc
        {
            get { return _dbDoc; }
            set
            {
                _dbDoc = value;
                OnPropertyChanged(nameof(DbDoc));
            }
        }

        public int Doc
        {
            get { return _doc; }
            set
            {
                _doc = value;
                OnPropertyChanged(nameof(Doc));
            }
        }

        public string DbDocNum
        {
            get { return _dbDocNum; }
            set
            {
                _dbDocNum = value;
                OnPropertyChanged(nameof(DbDocNum));
            }
        }

        public string DocNum
        {
            get { return _docNum; }
            set
            {
                _docNum = value;
                OnPropertyChanged(nameof(DocNum));
            }
        }

        public List<string> UserList
        {
            get { return _userList; }
            set
            {
                _userList = value;
                OnPropertyChanged(nameof(UserList));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass nameof explicitly, so CallerMemberName matters only for calls without an
        /// argument.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Marks the record confirmed. It links it to the selected plate match when one exists,
        /// otherwise AccrId is left as it was. It copies form edits in before persisting and then
        /// re-snapshots.
        /// </summary>
        public void Confirm()
        {
            _truck.Confirm = true;
            _truck.UpdateDate = DateTime.Now;
            if (_listTruck.Count > 0)
                _truck.AccrId = _listTruck[_listIndex].Id;
            WriteNew();
            _dataSource.Update(_truck);
            MessageBox.Show("Подтверждено", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            _truckInput = new AccreditationTruck(_truck);
        }

        /// <summary>
        /// The only path from the bound properties back into the record. Type ids come from the
        /// 1-based fields set by the constructor or the New*Type methods.
        /// </summary>
        private void WriteNew()
        {
            _truck.Brand = Name;
            _truck.DocNumber = DocNum;
            _truck.Document = _currentDocType;
            _truck.Plate = Plate;
            _truck.Tonnage = Tonnage;
            _truck.TrailerType = _currentTrailerType;
        }

        /// <summary>
        /// Persists the deleted flag without calling WriteNew, so form edits are not saved. A later
        /// CheckSave can still report them as unsaved.
        /// </summary>
        public void Delete()
        {
            _truck.IsDeleted = true;
            _truck.UpdateDate = DateTime.Now;
            _dataSource.Update(_truck);
            MessageBox.Show("Удалено", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            _truckInput = new AccreditationTruck(_truck);
        }

        /// <summary>
        /// Converts the zero-based combo index to the stored 1-based id. For example, index 0
        /// becomes 1, matching the -1 lookup in the constructor.
        /// </summary>
        public void NewTrailerType(int index)
        {
            _currentTrailerType = index + 1;
        }

        /// <summary>
        /// Same zero-to-one-based shift as NewTrailerType, for the document type.
        /// </summary>
        public void NewDocumentType(int index)
        {
            _currentDocType = index + 1;
        }
    }
}
