/*
 * Backs a window for checking one accreditation trailer. The constructor fills each Db property
 * and its editable twin from the same record, lists the users linked to the trailer, and starts
 * loading its photo asynchronously. Confirm copies the edited plate, tonnage, document number and
 * document type code back into the record before updating it. Delete only marks the record as
 * deleted.
 */
using System.ComponentModel;
using Manager.Model;
using Manager.Model.SqlTables;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Manager.Annotations;
using PhotoStorage;
using User = Manager.Model.SqlTables.User;

namespace Manager.VewModel
{
    public class CheckTrailer :INotifyPropertyChanged
    {
        private string _dbPlate;
        private string _plate;

        private int _dbTonnage;
        private int _tonnage;

        private string _dbDoc;
        private int _doc;

        private string _dbDocNum;
        private string _docNum;

        private List<string> _userList;
        /// <summary>
        /// The record under check. Confirm and Delete change it and persist it through _dataSource.
        /// </summary>
        private readonly AccreditationTrailer _trailer;
        private readonly IDataSource _dataSource;

        private List<string> _docTypes;
        private string _docTypeText;
        /// <summary>
        /// 1-based document type code. It is set from the record and by NewDocumentType, and only
        /// Confirm writes it back.
        /// </summary>
        private int _currentDocType;
        private bool _isDel;
        private Bitmap _photo;
        private bool _loadingPhoto;

        public CheckTrailer(AccreditationTrailer trailer)
        {
            _trailer = trailer;
            _dataSource = new DataRepository();

            // Each Db property and its editable twin start from the same record value. Only the
            // editable twins are read back by Confirm.
            DbPlate = trailer.Plate;
            Plate = trailer.Plate;

            DbTonnage = trailer.Tonnage;
            Tonnage = trailer.Tonnage;

            DbDocNum = trailer.DocNumber;
            DocNum = trailer.DocNumber;

            // The setting is split on ';'. Document is 1-based, so Document 1 shows the first
            // name, and DbDoc keeps that name for display.
            DocTypes = ConfigurationManager.AppSettings["TrailerDocumentsTypes"].Split(';').ToList();
            DocTypeText = DocTypes[trailer.Document - 1];
            _currentDocType = trailer.Document;
            DbDoc = DocTypeText;
            // Each linked user becomes one line of full name followed by user name.
            var users = _dataSource.GetUsersForTrailers(new List<int> { trailer.Id});
            UserList = new List<string>();
            foreach (var u in users)
            {
                UserList.Add(u.FullName + " " + u.UserName);
            }
            IsDel = trailer.IsDeleted;
            // LoadPhoto is async void and is not awaited, so construction finishes before the
            // photo arrives.
            LoadPhoto(trailer.Id);
        }

        /// <summary>
        /// Raises the loading flag and looks up the photo record by id and the "atrailer" key. A
        /// faulted lookup becomes null and just clears the flag. Otherwise each call creates its
        /// own repository, subscribes EndLoadPhoto, and requests the load by photo id.
        /// </summary>
        private async void LoadPhoto(int trailerId)
        {
            LoadingPhoto = true;
            var photo = await _dataSource.GetUserPhoto(trailerId, "atrailer").ContinueWith(t => t.IsFaulted ? null : t.Result);
            if (photo == null)
            {
                LoadingPhoto = false;
                return;
            }
            var rep = new PhotoRepository(ConfigurationManager.AppSettings["PhotoServer"]);
            rep.EndLoadPhoto += EndLoadPhoto;
            rep.LoadDriverPhoto(photo.Id);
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

        private void EndLoadPhoto(object sender, Bitmap e)
        {
            Photo = e;
        }

        /// <summary>
        /// Setting Photo also clears LoadingPhoto, ending the indicator that LoadPhoto raised.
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

        public bool IsDel
        {
            get { return _isDel; }
            set
            {
                _isDel = value;
                OnPropertyChanged();
            }
        }

        public List<string> DocTypes
        {
            get { return _docTypes; }
            set
            {
                _docTypes = value;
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

        public string DbPlate
        {
            get { return _dbPlate; }
            set
            {
                _dbPlate = value;
                OnPropertyChanged();
            }
        }

        public string Plate
        {
            get { return _plate; }
            set
            {
                _plate = value;
                OnPropertyChanged();
            }
        }

        public int DbTonnage
        {
            get { return _dbTonnage; }
            set
            {
                _dbTonnage = value;
                OnPropertyChanged();
            }
        }

        public int Tonnage
        {
            get { return _tonnage; }
            set
            {
                _tonnage = value;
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

        public int Doc
        {
            get { return _doc; }
            set
            {
                _doc = value;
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

        public List<string> UserList
        {
            get { return _userList; }
            set
            {
                _userList = value;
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
        /// Marks the record confirmed and stamps the update time. It copies the document type code
        /// and the edited number, plate and tonnage into the record, then persists it.
        /// </summary>
        public void Confirm()
        {
            _trailer.Confirm = true;
            _trailer.UpdateDate = DateTime.Now;
            _trailer.Document = _currentDocType;
            _trailer.DocNumber = DocNum;
            _trailer.Plate = Plate;
            _trailer.Tonnage = Tonnage;
            _dataSource.Update(_trailer);
            MessageBox.Show("Подтверждено", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Only the deleted mark and the update time are set before the update; edited values are
        /// not copied.
        /// </summary>
        public void Delete()
        {
            _trailer.IsDeleted = true;
            _trailer.UpdateDate = DateTime.Now;
            _dataSource.Update(_trailer);
            MessageBox.Show("Удалено", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Converts the 0-based selection to the 1-based code: selection 2 becomes 3.
        /// </summary>
        public void NewDocumentType(int selectedIndex)
        {
            _currentDocType = selectedIndex + 1;
        }
    }
}
