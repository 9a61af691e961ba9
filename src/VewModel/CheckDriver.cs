/*
 * Backs a window for checking one accreditation driver against drivers already stored. The
 * constructor copies the incoming record into editable properties and finds stored drivers that
 * share its first phone or its surname. It then shows those matches one at a time beside the
 * input, with a flag per field telling whether the two values are equal. ListToLeft and
 * ListToRight move a shared index that ShowDb, LoadPhoto and Confirm all read. Confirm, Delete and
 * Wait persist the record and then take a fresh snapshot of it, which CheckSave compares against
 * the edited values before the window closes.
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
using User = Manager.Model.SqlTables.User;

namespace Manager.VewModel
{
    public class CheckDriver :INotifyPropertyChanged
    {
        private string _dbSurName;
        private string _surName;
        private string _dbName;
        private string _name;
        private string _dbMiddleName;
        private string _dbPhone1;
        private string _phone1;
        private string _dbPhone2;
        private string _phone2;
        /// <summary>
        /// The record under check. WriteNew copies edited values into it, and Confirm, Delete and
        /// Wait persist it through _dataBase.
        /// </summary>
        private readonly AccreditationDriver _driver;
        private string _middleName;
        
        private string _dbDocNum;
        private string _docNum;
        
        private readonly IDataSource _dataBase;
        private List<string> _userList;
        private List<string> _documentTypes;
        private string _docTypeText;
        /// <summary>
        /// 1-based document type code. DocumentTypes is indexed with this value minus one.
        /// </summary>
        private int _currentDocType;
        private bool _isDel;
        private bool _surnameEqual;
        private bool _nameEqual;
        private bool _middleNameEqual;
        private bool _phone1Equal;
        private bool _phone2Equal;
        private int _fromDbCount;
        private bool _listDb;
        private bool _listEnable;
        /// <summary>
        /// Matches from the phone and surname searches after Distinct. _listIndex picks the one
        /// shown.
        /// </summary>
        private readonly List<DriverAccreditation> _accrDrivers;
        /// <summary>
        /// Index of the shown match in _accrDrivers. It starts at 0, and the paging methods refuse
        /// to step past either end of the list.
        /// </summary>
        private int _listIndex;
        private bool _toLeftEnbl;
        private bool _toRightEnbl;
        private string _showInfo;
        /// <summary>
        /// Created in the constructor only when matches exist; otherwise LoadPhotoToForm creates
        /// it, so it is null until one of them runs.
        /// </summary>
        private PhotoRepository _photoRepository;
        private Bitmap _driverFace;
        private string _buttonText;
        /// <summary>
        /// Copy of _driver taken at construction and after each save. CheckSave compares the edited
        /// record against it.
        /// </summary>
        private AccreditationDriver _driverInput;
        private string _dbDoc;
        private Bitmap _license;
        private Bitmap _photo;
        private bool _loadingPhoto;

        public CheckDriver(AccreditationDriver driver)
        {
            _driver = driver;
            _driverInput = new AccreditationDriver(driver);
            // The input fields are set before any Db field, so their setters compare against the
            // empty Db getters. ShowDb later recomputes each flag from the Db side.
            SurName = driver.Surname;
            Name = driver.Name;
            MiddleName = driver.MiddleName;
            DbDoc = "";
            Phone1 = driver.Phone1;
            Phone2 = driver.Phone2;
            DocNum = driver.DocNumber;
            _dataBase = new DataRepository();
            // The setting is split on ';' into display names. Document is 1-based, so Document 2
            // shows the second name, and a value outside 1..Count throws here.
            DocumentTypes = ConfigurationManager.AppSettings["DriverDocumentsTypes"].Split(';').ToList();
            DocTypeText = DocumentTypes[driver.Document -1];
            _currentDocType = driver.Document;
            ButtonText = driver.IsWait ? "Отмена ожидания" : "Отложить проверку";
            // Each user linked to this driver id becomes one line of full name followed by user
            // name.
            var users = _dataBase.GetUsersForDrivers(new List<int> { driver.Id });
            UserList = new List<string>();
            foreach (var u in users)
            {
                UserList.Add(u.FullName + " " + u.UserName);
            }
            IsDel = driver.IsDeleted;
            var repository = new AccreditationRepository();
            var drivers = repository.FindDriversByPhone(driver.Phone1);
            // Results of both searches are merged. Distinct then uses DriverAccreditation's own
            // equality to drop repeats, and the remaining count sets the list flags.
            drivers.AddRange(repository.FindDriversBySurname(driver.Surname));
            _accrDrivers = drivers.Distinct().ToList(); 
            FromDbCount = _accrDrivers.Count;
            // Only with at least one match is the repository created and the first match shown.
            // With none, ShowDb is never called and the Db fields keep their empty defaults.
            if (FromDbCount > 0)
            {
                _photoRepository =  new PhotoRepository(ConfigurationManager.AppSettings["PhotoServer"]);
                // Images that finish loading later arrive here. The target routes each one to the
                // face property or the license property.
                _photoRepository.EndLoading += (bmp, target) =>
                {
                    switch (target)
                    {
                        case PhotoType.Driver:
                            DriverFace = bmp;
                            break;
                        case PhotoType.License:
                            License = bmp;
                            break;
                    }
                };
                // This second event carries the photo of the input driver itself and ends in
                // Photo.
                _photoRepository.EndLoadPhoto += EndLoadPhoto;
                ShowDb();
            }
            // Paging starts at the first match, so left is disabled and right is enabled.
            ToLeftEnbl = false;
            ToRightEnbl = true;
            // LoadPhotoToForm is async void and is not awaited, so the constructor returns before
            // the photo arrives.
            LoadPhotoToForm(driver.Id);
        }

        private void EndLoadPhoto(object sender, Bitmap bitmap)
        {
            Photo = bitmap;
        }

        /// <summary>
        /// Raises the loading flag, then looks up the photo record by id and the "adriver" key.
        /// ContinueWith turns a faulted lookup into null, so a failure ends like a missing photo by
        /// clearing the flag. Otherwise the repository is asked to load by photo id, and the flag
        /// is cleared when EndLoadPhoto sets Photo.
        /// </summary>
        private async void LoadPhotoToForm(int driverId)
        {
            LoadingPhoto = true;
            var photo = await _dataBase.GetUserPhoto(driverId, "adriver").ContinueWith(t => t.IsFaulted ? null : t.Result);
            if (photo == null)
            {
                LoadingPhoto = false;
                return;
            }
            // Reached when the constructor found no matches and so created no repository.
            if (_photoRepository == null) 
            {
                _photoRepository = new PhotoRepository(ConfigurationManager.AppSettings["PhotoServer"]);
                _photoRepository.EndLoadPhoto += EndLoadPhoto;
            }
            _photoRepository.LoadDriverPhoto(photo.Id);
        }

        public bool LoadingPhoto
        {
            get { return _loadingPhoto; }
            set
            {
                _loadingPhoto = value;
                OnPropertyChanged();
            }
        }

        public string DbDoc
        {
            get { return _dbDoc; }
            set
            {
                _dbDoc = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting Photo also clears LoadingPhoto, ending the indicator that LoadPhotoToForm
        /// raised.
        /// </summary>
        public Bitmap Photo
        {
            get { return _photo; }
            set
            {
                _photo = value;
                OnPropertyChanged();
                LoadingPhoto = false;
            }
        }

        /// <summary>
        /// Copies the match at _listIndex into the Db properties, whose setters recompute the
        /// equality flags. It then builds the position text, so index 0 of 3 matches reads 1 of 3,
        /// and loads that match's images. Needs a non-empty _accrDrivers and a created
        /// _photoRepository, which the constructor ensures before the first call.
        /// </summary>
        void ShowDb()
        {
            DbSurName = _accrDrivers[_listIndex].SurName;
            DbName = _accrDrivers[_listIndex].Name;
            DbMiddleName = _accrDrivers[_listIndex].MiddleName;
            DbPhone1 = _accrDrivers[_listIndex].Phone1;
            DbPhone2 = _accrDrivers[_listIndex].Phone2;
            ShowInfo = $"Показано {_listIndex+1} из {_accrDrivers.Count}";
            LoadPhoto();
        }

        /// <summary>
        /// Requests the face file and the license scan file of the shown match, both from the
        /// driver folder and keyed by its creation date. The returned bitmaps are assigned at once,
        /// and the EndLoading handler writes to the same two properties, chosen by Target.
        /// </summary>
        void LoadPhoto()
        {
            var photo = new PhotoParam
            {
                Name = _accrDrivers[_listIndex].PhotoFile,
                Date = _accrDrivers[_listIndex].CreationDate,
                Type = PhotoFolders.Driver,
                Target = PhotoType.Driver
            };
            DriverFace = _photoRepository.LoadPhoto(photo);
            photo = new PhotoParam
            {
                Name = _accrDrivers[_listIndex].LicenseScanFile,
                Date = _accrDrivers[_listIndex].CreationDate,
                Type = PhotoFolders.Driver,
                Target = PhotoType.License
            };
            License = _photoRepository.LoadPhoto(photo);
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                OnPropertyChanged();
            }
        }

        public Bitmap DriverFace
        {
            get { return _driverFace; }
            set
            {
                _driverFace = value;
                OnPropertyChanged();
            }
        }

        public Bitmap License
        {
            get { return _license; }
            set
            {
                _license = value;
                OnPropertyChanged();
            }
        }

        public string ShowInfo
        {
            get { return _showInfo; }
            set
            {
                _showInfo = value; 
                OnPropertyChanged();
            }
        }

        public bool ToLeftEnbl
        {
            get { return _toLeftEnbl; }
            set
            {
                _toLeftEnbl = value; 
                OnPropertyChanged();
            }
        }

        public bool ToRightEnbl
        {
            get { return _toRightEnbl; }
            set
            {
                _toRightEnbl = value; 
                OnPropertyChanged();
            }
        }

        public bool ListDb
        {
            get { return _listDb; }
            set
            {
                _listDb = value; 
                OnPropertyChanged();
            }
        }

        public bool ListEnable
        {
            get { return _listEnable; }
            set
            {
                _listEnable = value; 
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Derives the list flags from the count. For example, 1 gives ListDb true and ListEnable
        /// false, while 3 makes both true.
        /// </summary>
        public int FromDbCount
        {
            get { return _fromDbCount; }
            set
            {
                _fromDbCount = value;
                ListDb = value > 0;
                ListEnable = value > 1;
                OnPropertyChanged();
            }
        }

        public bool Phone2Equal
        {
            get { return _phone2Equal; }
            set
            {
                _phone2Equal = value;
                OnPropertyChanged();
            }
        }

        public bool Phone1Equal
        {
            get { return _phone1Equal; }
            set
            {
                _phone1Equal = value;
                OnPropertyChanged();
            }
        }

        public bool MiddleNameEqual
        {
            get { return _middleNameEqual; }
            set
            {
                _middleNameEqual = value; 
                OnPropertyChanged();
            }
        }

        public bool NameEqual
        {
            get { return _nameEqual; }
            set
            {
                _nameEqual = value; 
                OnPropertyChanged();
            }
        }

        public bool SurnameEqual
        {
            get { return _surnameEqual; }
            set
            {
                _surnameEqual = value; 
                OnPropertyChanged();
            }
        }

        public List<string> DocumentTypes
        {
            get { return _documentTypes; }
            set
            {
                _documentTypes = value;
                OnPropertyChanged();
            }
        }

        public string DocTypeText
        {
            get { return _docTypeText; }
            set
            {
                _docTypeText = value;
                OnPropertyChanged();
            }
        }

        public List<string> UserList
        {
            get { return _userList; }
            set
            {
                _userList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each Db/input pair works the same way. The getters turn null into "", and each setter
        /// compares its new value with the other side's getter using case-sensitive string Equals.
        /// A null value gives false. For example, "Ivanov" against "Ivanov" is true, but against
        /// "ivanov" it is false.
        /// </summary>
        public string DbSurName
        {
            get { return _dbSurName??""; }
            set
            {
                _dbSurName = value;
                SurnameEqual = value?.Equals(SurName) ?? false;
                OnPropertyChanged();
            }
        }

        public string SurName
        {
            get { return _surName ?? ""; }
            set
            {
                _surName = value;
                SurnameEqual = value?.Equals(DbSurName) ?? false;
                OnPropertyChanged();
            }
        }

        public string DbName
        {
            get { return _dbName??""; }
            set
            {
                _dbName = value;
                NameEqual = value?.Equals(Name) ?? false;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name ?? ""; }
            set
            {
                _name = value;
                NameEqual = value?.Equals(DbName)?? false;
                OnPropertyChanged();
            }
        }

        public string DbMiddleName
        {
            get { return _dbMiddleName??""; }
            set
            {
                _dbMiddleName = value;
                MiddleNameEqual = value?.Equals(MiddleName) ?? false;
                OnPropertyChanged();
            }
        }

        public string MiddleName
        {
            get { return _middleName ?? ""; }
            set
            {
                _middleName = value;
                MiddleNameEqual = value?.Equals(DbMiddleName) ?? false;
                OnPropertyChanged();
            }
        }

        public string DbPhone1
        {
            get { return _dbPhone1??""; }
            set
            {
                _dbPhone1 = value;
                Phone1Equal = value?.Equals(Phone1) ?? false;
                OnPropertyChanged();
            }
        }

        public string Phone1
        {
            get { return _phone1 ?? ""; }
            set
            {
                _phone1 = value;
                Phone1Equal = value?.Equals(DbPhone1) ?? false;
                OnPropertyChanged();
            }
        }

        public string DbPhone2
        {
            get { return _dbPhone2??""; }
            set
            {
                _dbPhone2 = value;
                Phone2Equal = value?.Equals(Phone2) ?? false;
                OnPropertyChanged();
            }
        }

        public string Phone2
        {
            get { return _phone2 ?? ""; }
            set
            {
                _phone2 = value;
                Phone2Equal = value?.Equals(DbPhone2)?? false;
                OnPropertyChanged();
            }
        }

        public string DbDocNum
        {
            get { return _dbDocNum; }
            set
            {
                _dbDocNum = value;
                OnPropertyChanged();
            }
        }

        public string DocNum
        {
            get { return _docNum; }
            set
            {
                _docNum = value;
                OnPropertyChanged();
            }
        }

        public bool IsDel
        {
            get { return _isDel; }
            set
            {
                _isDel = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the property whose setter called this.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// WriteNew runs first so the edits reach the record. The record is linked to the shown
        /// match when there is one, then persisted, and the snapshot is refreshed so CheckSave sees
        /// no unsaved changes.
        /// </summary>
        public void Confirm()
        {
            WriteNew();
            _driver.Confirm = true;
            _driver.UpdateDate = DateTime.Now;
            if (_accrDrivers.Count > 0)
            {
                _driver.AccrId = _accrDrivers[_listIndex].Id;
            }
            _dataBase.Update(_driver);
            MessageBox.Show("Подтверждено", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            _driverInput = new AccreditationDriver(_driver);
        }

        /// <summary>
        /// Copies the edited fields and the document type code into _driver without persisting
        /// anything. Confirm and CheckSave both depend on this.
        /// </summary>
        void WriteNew()
        {
            _driver.DocNumber = DocNum;
            _driver.MiddleName = MiddleName;
            _driver.Name = Name;
            _driver.Surname = SurName;
            _driver.Phone1 = Phone1;
            _driver.Phone2 = Phone2;
            _driver.Document = _currentDocType;
        }

        /// <summary>
        /// Only the deleted mark and the update time are set before the update; edited field values
        /// are not copied first.
        /// </summary>
        public void Delete()
        {
            _driver.IsDeleted = true;
            _driver.UpdateDate = DateTime.Now;
            _dataBase.Update(_driver);
            MessageBox.Show("Удалено", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            _driverInput = new AccreditationDriver(_driver);
        }

        /// <summary>
        /// Converts the 0-based selection to the 1-based code: selection 0 becomes 1.
        /// </summary>
        public void NewDocumentType(int index)
        {
            _currentDocType = index + 1;
        }

        /// <summary>
        /// Does nothing at the first match. Otherwise it steps back, keeps left enabled while the
        /// index is above 0, and re-enables right.
        /// </summary>
        public void ListToLeft()
        {
            if (_listIndex == 0) return;
            _listIndex--;
            ToLeftEnbl = _listIndex > 0;
            ToRightEnbl = true;
            ShowDb();
        }

        /// <summary>
        /// Does nothing at the last match. Otherwise it steps forward. For example, with 3 matches
        /// index 1 becomes 2, which disables right.
        /// </summary>
        public void ListToRight()
        {
            if (_listIndex == _accrDrivers.Count - 1) return;
            _listIndex++;
            ToRightEnbl = _listIndex < _accrDrivers.Count -1;
            ToLeftEnbl = true;
            ShowDb();
        }

        /// <summary>
        /// Toggles the waiting state and persists it. The message and the button text follow the
        /// new state, and the snapshot is refreshed.
        /// </summary>
        public void Wait()
        {
            _driver.IsWait = !_driver.IsWait;
            _driver.UpdateDate = DateTime.Now;
            _dataBase.Update(_driver);
            MessageBox.Show(_driver.IsWait ? "Водитель добавлен в список отложенных" : "Водитель перемещен в общий список на проверку", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            ButtonText = _driver.IsWait ? "Отмена ожидания" : "Отложить проверку";
            _driverInput = new AccreditationDriver(_driver);
        }

        /// <summary>
        /// Each of these copies the shown match's value into the input. The setter's comparison
        /// then sets the matching flag to true.
        /// </summary>
        public void SetSurnameEqual()
        {
            SurName = DbSurName;
        }
        public void SetNameEqual()
        {
            Name = DbName;
        }
        public void SetMiddlenameEqual()
        {
            MiddleName = DbMiddleName;
        }
        public void SetPhone1Equal()
        {
            Phone1 = DbPhone1;
        }
        public void SetPhone2Equal()
        {
            Phone2 = DbPhone2;
        }
        /// <summary>
        /// Writes the edits into _driver and compares the result with the snapshot. If nothing
        /// changed it returns false. Otherwise it asks whether to cancel closing the window and
        /// returns true only for Yes, so true means keep the window open.
        /// </summary>
        public bool CheckSave()
        {
            WriteNew();
            if (_driverInput.Equals(_driver))
            {
                return false;
            }
            return MessageBox.Show("Имеются не сохраненные изменения.\nОтменить закрытие окна?", "Сохранить?",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
