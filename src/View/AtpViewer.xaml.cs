/*
 * Shows one client in a window with two tabs: a card built from the data source, and a list of
 * Diadoc documents for a chosen box and counterparty. The constructor maps each tab index to a
 * loader, and SelectTab runs the loader for the newly selected tab. LoadPassport fills the
 * bindable text, comment, step and scan properties. The Loaded handler creates and authenticates
 * the Diadoc connector and loads counterparties, which LoadDocs needs. LoadDocs builds the
 * DiadocTable rows, and each row's Index points back into _docs so that delete, open and save can
 * find the document. Softphone events are subscribed in the constructor and removed in CloseAll.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DiadocConnector;
using Diadoc.Api.Proto;
using Diadoc.Api.Proto.Docflow;
using Diadoc.Api.Proto.Documents;
using Manager.Annotations;
using Manager.Model;
using Manager.Model.SqlTables;
using Manager.VewModel;
using Manager.View.Tasks;
using Microsoft.Win32;
using PhoneStation;

namespace Manager.View
{
	/// <summary>
	/// Логика взаимодействия для AtpViewer.xaml
	/// </summary>
	public partial class AtpViewer : INotifyPropertyChanged
	{
		/// <summary>
		/// A value of zero or less means there is no client, so the card tab is hidden and
		/// LoadPassport does nothing.
		/// </summary>
		private readonly int _clientId;
		/// <summary>
		/// Only keys 0 and 1 exist, matching the two tab indexes, so a third tab would make
		/// SelectTab throw KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<int, LoadInfo> _loads;
		/// <summary>
		/// Null until AtpViewerLoaded runs, so Diadoc calls depend on the window having loaded
		/// first.
		/// </summary>
		private DiadocConnector.Diadoc _diadoc;
		private readonly IDataSource _dataSource;
		/// <summary>
		/// Documents from the last LoadDocs call; DiadocTable.Index is a position in this list, so
		/// it must be replaced together with ListDocsFull.
		/// </summary>
		private List<Document> _docs;
		private string _clientInn;
		private ClientQuaratraRequisites _clientRequisites;
		private List<string> _boxes;
		private int _selectedBox;
		private List<DiadocTable> _listDocsFull;
		private bool _loadBox;
		private bool _sendVisibility;
		private List<string> _agents;
		private int _selectedAgent;
		private Organization _org;
		/// <summary>
		/// Counterparties filled in AtpViewerLoaded; while it is still null, LoadDocs returns
		/// without loading anything.
		/// </summary>
		private List<OrzanizationInfo> _organizations;
		private bool _isDelButtonVisible;
		private string _shortClientName;
		private string _fullNameAndContact;
		private ClientQuaratra _client;
		private string _plateCar;
		private string _fullClientName;
		private string _legalAddress;
		private string _factAddress;
		private bool _addressesEqual;
		private bool _factAddressVisible;
		private string _bankRequisites;
		private List<CommentItem> _commentsList;
		private List<ClientQuaratraComment> _comments;
		private bool _showDeletedComments;
		/// <summary>
		/// Holds eleven flags (indexes 0 to 10), filled in LoadPassport.
		/// </summary>
		private bool[] _steps;
		private string _invoiceNum;
		private bool[] _docsScan;
		private string _contractNum;
		private bool _callEnable;
		private string _callContent;
		/// <summary>
		/// Set by CallToClient when dialing and cleared either by a hang-up click or by an ending
		/// call state.
		/// </summary>
		private bool _inCall;
		private bool _showPassport;
		private int _selIndex;
		private string _windowTitle;

		/// <summary>
		/// Example: clientId 5 selects tab 0 (the card) with the title "АТП", while clientId 0
		/// hides the card, selects tab 1 (documents) and leaves the title empty. With no client,
		/// LoadPassport returns before it touches _dataSource, so a null source is only reached by
		/// ViewClick.
		/// </summary>
		public AtpViewer(int clientId, IDataSource dataSource = null)
		{
			ShowPassport = clientId > 0;
			SelIndex = ShowPassport ? 0 : 1;
			WindowTitle = ShowPassport ? "АТП" : "";
			_clientId = clientId;
			_dataSource = dataSource;
			InitializeComponent();
			// The XAML binds to this window's own properties, which raise PropertyChanged through
			// OnPropertyChanged.
			DataContext = this;
			// The keys are tab indexes: 0 is the client card and 1 is the document list.
			_loads = new Dictionary<int, LoadInfo>
			{
				{0, LoadPassport},
				{1, LoadDocs}
			};
			Boxes = DocumentClass.GetClassesList();
			IsDelButtonVisible = false;
			// These handlers are removed in CloseAll; without that, App.SfPhone would keep calling
			// into the closed window.
			App.SfPhone.NewLineState += SoftPhoneOnNewLineState;
			App.SfPhone.NewCallState += SoftPhoneOnNewCallState;
			// Takes the current registration state, because NewLineState fires only when the state
			// changes.
			CallEnable = App.SfPhone.GetLineState();
		}

		/// <summary>
		/// Ringing turns the button into a hang-up button. The listed end states restore the dial
		/// label and clear _inCall so that the next click dials again. Any other state changes
		/// nothing.
		/// </summary>
		private void SoftPhoneOnNewCallState(object o, CallStates callStates)
		{
			if (callStates == CallStates.InRinging)
			{
				CallContent = "Положить трубку";
			}

			if (callStates == CallStates.RemoteUserRejectedCall
				|| callStates == CallStates.EndCall
				|| callStates == CallStates.FallDown
				|| callStates == CallStates.ResourceReserveError)
			{
				CallContent = "Позвонить";
				_inCall = false;
			}

		}

		private void SoftPhoneOnNewLineState(object o, RegStates regStates)
		{
			CallEnable = regStates == RegStates.Registered;
		}

		public string WindowTitle
		{
			get { return _windowTitle; }
			set
			{
				_windowTitle = value;
				OnPropertyChanged();
			}
		}

		public int SelIndex
		{
			get { return _selIndex; }
			set
			{
				_selIndex = value;
				OnPropertyChanged();
			}
		}

		public bool ShowPassport
		{
			get { return _showPassport; }
			set
			{
				_showPassport = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Содержимое кнопки звонка
		/// </summary>
		public string CallContent
		{
			// A null or empty value falls back to the dial label, so the button has text before
			// any call event arrives.
			get { return _callContent.IsNullOrEmpty() ? "Позвонить" : _callContent; }
			set
			{
				_callContent = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Управление отображением кнопки удаления документа
		/// </summary>
		public bool IsDelButtonVisible
		{
			get { return _isDelButtonVisible; }
			set
			{
				_isDelButtonVisible = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Выбранная организация
		/// </summary>
		public int SelectedAgent
		{
			get { return _selectedAgent; }
			set
			{
				_selectedAgent = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Видимость кнопки для отправкидокуменов
		/// </summary>
		public bool SendVisibility
		{
			get { return _sendVisibility; }
			set
			{
				_sendVisibility = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Типа по ящикам
		/// </summary>
		public List<string> Boxes
		{
			get { return _boxes; }
			set
			{
				_boxes = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// выбранный ящик
		/// </summary>
		public int SelectedBox
		{
			get { return _selectedBox; }
			set
			{
				_selectedBox = value;
				// The send button is shown only for box index 1.
				SendVisibility = value == 1;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Описание документов из ящика
		/// </summary>
		public List<DiadocTable> ListDocsFull
		{
			// Never returns null: before the first load, readers get a new empty list.
			get { return _listDocsFull ?? new List<DiadocTable>(); }
			set
			{
				_listDocsFull = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Признак того что документ загружается
		/// </summary>
		public bool LoadBox
		{
			get { return _loadBox; }
			set
			{
				_loadBox = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Список организаций
		/// </summary>
		public List<string> Agents
		{
			get { return _agents; }
			set
			{
				_agents = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Загрузка документов из текущего ящика
		/// </summary>
		private async void LoadDocs()
		{
			// LoadBox stays true while loading and is reset on both exits.
			LoadBox = true;
			string className = "Any." + DocumentClass.GetClass(SelectedBox);
			if (_organizations == null)
			{
				LoadBox = false;
				return;
			}
			// Uses the box of the counterparty whose INN matches _clientInn. That INN is set by
			// LoadPassport or ChangeOrg.
			var boxId = _organizations.FirstOrDefault(x => x.Inn == _clientInn)?.BoxId;
			_docs = await _diadoc.GetDocs(className, boxId);
			// Each document is then matched to its flow by MessageId. When no flow matches, null
			// is passed on to GetDocumentStatus.
			var flows = await _diadoc.GetDocumentsFlows(_docs);
			// Index numbers the rows in the order of _docs, because ToList runs the Select in
			// sequence, so row 3 maps to _docs[3].
			int i = 0;
			ListDocsFull = _docs.Select(doc => new
				{
					doc,
					flow = flows.Documents.FirstOrDefault(x => x.DocumentId.MessageId == doc.MessageId)
				})
				.Select(item => new DiadocTable
				{
					IsChecked = false,
					Title = item.doc.Title,
					Date = item.doc.SendTimestamp < DateTime.Parse("01.01.2000") ? "" : item.doc.SendTimestamp.ToString(),
					Status = _diadoc.GetDocumentStatus(item.flow),
					Index = i++
				}).ToList();
			LoadBox = false;
			IsDelButtonVisible = false;
		}

		/// <summary>
		/// загрузка данных по паспорту
		/// </summary>
		private async void LoadPassport()
		{
			// Without a client there is nothing to load, and _dataSource may be null.
			if (!ShowPassport)
			{
				return;
			}
			// The requisites come first; both objects are needed below, since the contact line
			// uses _client.Phone.
			_clientRequisites = await _dataSource.GetQuaratraClientRequisites(_clientId);
			_client = await _dataSource.GetQuaratraClient(_clientId);
			// This INN also selects the Diadoc box in LoadDocs until ChangeOrg replaces it.
			_clientInn = _clientRequisites.Inn;
			ShortClientName = _clientRequisites.ShortName;
			// Produces "Surname Name Patron, тел: phone" followed by a line holding the email.
			FullNameAndContact = _clientRequisites.Surname + " " +
								 _clientRequisites.Name + " " +
								 _clientRequisites.Patron +
								 ", тел: " + _client.Phone + "\n" +
								 _clientRequisites.Email;
			PlateCar = _clientRequisites.Plate;
			FullClientName = _clientRequisites.FullName;
			// Each address has the form "zip\nregion\ncity\nstreet, house"; both are built the
			// same way so that the equality check below can compare them directly.
			StringBuilder address = new StringBuilder();
			address.Append(_clientRequisites.LegalAddresssZipCode);
			address.Append("\n");
			address.Append(_clientRequisites.LegalAddressRegionName);
			address.Append("\n");
			address.Append(_clientRequisites.LegalAddressCity);
			address.Append("\n");
			address.Append(_clientRequisites.LegalAddressStreet);
			address.Append(", ");
			address.Append(_clientRequisites.LegalAddressHouse);
			LegalAddress = address.ToString();
			address = new StringBuilder();
			address.Append(_clientRequisites.FactAddresssZipCode);
			address.Append("\n");
			address.Append(_clientRequisites.FactAddressRegionName);
			address.Append("\n");
			address.Append(_clientRequisites.FactAddressCity);
			address.Append("\n");
			address.Append(_clientRequisites.FactAddressStreet);
			address.Append(", ");
			address.Append(_clientRequisites.FactAddressHouse);
			FactAddress = address.ToString();
			// The AddressesEqual setter hides the actual address when it matches the legal
			// address.
			AddressesEqual = LegalAddress.Equals(FactAddress);
			StringBuilder requisites = new StringBuilder();
			requisites.Append(_clientRequisites.BankName);
			requisites.Append("\nБИК: ");
			requisites.Append(_clientRequisites.BankBik);
			requisites.Append("\nкор.счет: ");
			requisites.Append(_clientRequisites.BankCorrAccaunt);
			requisites.Append("\nсчет клиента: ");
			requisites.Append(_clientRequisites.BankAccaunt);
			BankRequisites = requisites.ToString();
			// Comments with empty text are skipped. Deleted comments are kept only when
			// ShowDeletedComments is on. Index holds the comment Id, not a list position.
			_comments = await _dataSource.GetQuaratraComment(_clientId);
			var comments = new List<CommentItem>();
			foreach (var comment in _comments)
			{
				if (comment.Text.IsNullOrEmpty())
				{
					continue;
				}
				if (comment.IsDeleted && !ShowDeletedComments)
				{
					continue;
				}
				comments.Add(new CommentItem
				{
					Date = comment.DateCreate.ToShortDateString(),
					Content = comment.Text,
					Index = comment.Id,
					IsDeleted = comment.IsDeleted
				});
			}
			CommentsList = comments;
			var statuses = await _dataSource.GetClientsSteps(_clientId);
			// Fresh arrays raise change through their setters while all their elements are still
			// false. Writing to elements raises nothing, which is why both names are announced
			// again after the loop.
			Steps = new bool[11];
			DocsScan = new bool[11];
			for (int i = 0; i < 11; i++)
			{
				Steps[i] = statuses.GetStep(i);
				DocsScan[i] = _clientRequisites.GetStatusDoc(i);
			}

			OnPropertyChanged(nameof(Steps));
			OnPropertyChanged(nameof(DocsScan));
			var invoice = await _dataSource.GetInvoiceOkep(_clientId);
			// With no invoice or no contract, the bound text becomes null.
			InvoiceNum = invoice?.Number;
			var contract = await _dataSource.GetClientQuaratraContract(_clientId);
			ContractNum = contract?.Id.ToString();
		}

		/// <summary>
		/// определяет доступность кнопки звонка
		/// </summary>
		public bool CallEnable
		{
			get { return _callEnable; }
			set
			{
				_callEnable = value;
				OnPropertyChanged();
			}
		}

		public string ContractNum
		{
			get { return _contractNum; }
			set
			{
				_contractNum = value;
				OnPropertyChanged();
			}
		}

		public bool[] DocsScan
		{
			get { return _docsScan; }
			set
			{
				_docsScan = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// номер счета
		/// </summary>
		public string InvoiceNum
		{
			get { return _invoiceNum; }
			set
			{
				_invoiceNum = value;
				OnPropertyChanged();
			}
		}

		public bool[] Steps
		{
			get { return _steps; }
			set
			{
				_steps = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Признак показывать скрытые коменнтарии
		/// </summary>
		public bool ShowDeletedComments
		{
			get { return _showDeletedComments; }
			set
			{
				_showDeletedComments = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// описание ьблока комментариев
		/// </summary>
		public List<CommentItem> CommentsList
		{
			get { return _commentsList; }
			set
			{
				_commentsList = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// параметры банковских реквиситов
		/// </summary>
		public string BankRequisites
		{
			get { return _bankRequisites; }
			set
			{
				_bankRequisites = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Видямость фактического адреса
		/// </summary>
		public bool FactAddressVisible
		{
			get { return _factAddressVisible; }
			set
			{
				_factAddressVisible = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// признак того что фактический адрес совпадает с юридическим
		/// </summary>
		public bool AddressesEqual
		{
			get { return _addressesEqual; }
			set
			{
				_addressesEqual = value;
				// Showing the actual address depends only on this flag.
				FactAddressVisible = !value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Фактический адрес
		/// </summary>
		public string FactAddress
		{
			get { return _factAddress; }
			set
			{
				_factAddress = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Юридический адрес
		/// </summary>
		public string LegalAddress
		{
			get { return _legalAddress; }
			set
			{
				_legalAddress = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Полное наименование клиента
		/// </summary>
		public string FullClientName
		{
			get { return _fullClientName; }
			set
			{
				_fullClientName = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Содержимое гос номера тс
		/// </summary>
		public string PlateCar
		{
			get { return _plateCar; }
			set
			{
				_plateCar = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Сокращенное наименование клиента
		/// </summary>
		public string ShortClientName
		{
			get { return _shortClientName; }
			set
			{
				_shortClientName = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// ФИО и телефон для связи с клиентом
		/// </summary>
		public string FullNameAndContact
		{
			get { return _fullNameAndContact; }
			set
			{
				_fullNameAndContact = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Закрытие
		/// </summary>
		private void CloseClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Событие загрузки окна
		/// </summary>
		private async void AtpViewerLoaded(object sender, RoutedEventArgs e)
		{
			_diadoc = new DiadocConnector.Diadoc("YOUR_DIADOC_APP_KEY");
			// Connector errors are shown as message boxes. Auth is awaited before any counterparty
			// or document request.
			_diadoc.GetError += (o, error) => MessageBox.Show(error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
			await _diadoc.Auth();
			await Task.Run(() =>
			{

				// The counterparty request runs on a worker thread so the window stays responsive.
				_organizations = _diadoc.MyCounterAgents();
				Agents = _organizations.Select(x => x.Name).ToList();
			});
			// Selects the first counterparty once the list exists.
			SelectedAgent = 0;
		}

		/// <summary>
		/// Событие переключения вкладки со страницы загрузки патспорта
		/// на страницу загрузки и обработки документов
		/// </summary>
		private void SelectTab(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged bubbles up from the combo boxes and list inside the tabs. Only
			// events raised by the TabControl itself may run a tab loader.
			if (!(e.Source is TabControl))
			{
				return;
			}
			// Runs LoadPassport or LoadDocs for the tab that is now selected.
			_loads[((TabControl) sender).SelectedIndex].Invoke();
		}

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// With CallerMemberName, a setter raises the change under its own property name.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Событие смены ящика
		/// </summary>
		private void ReloadBox(object sender, SelectionChangedEventArgs e)
		{
			// A box change reloads documents with the new class from SelectedBox.
			LoadDocs();
		}

		/// <summary>
		/// событие нажатия кнопки отправки файла
		/// </summary>
		private void SendDocument(object sender, RoutedEventArgs e)
		{
			var dlg = new Microsoft.Win32.OpenFileDialog
			{
				Title = "Выбор документа",
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
			};
			// Returns if the file dialog is cancelled.
			if (dlg.ShowDialog() != true) return;
			// The dialog gets the connector and the name of the selected counterparty. The list
			// reloads only when the dialog reports success.
			var sent = new SendDocumentToDiadoc(_diadoc)
			{
				FileToSend = dlg.FileName,
				Agent = _organizations[SelectedAgent].Name
			}.ShowDialog();
			if (sent == true)
			{
				LoadDocs();
			}
		}

		/// <summary>
		/// событие переключения организации или контрагента
		/// </summary>
		private void ChangeOrg(object sender, SelectionChangedEventArgs e)
		{
			// Changes the box used by LoadDocs to the selected counterparty's INN, then reloads.
			_clientInn = _organizations[SelectedAgent].Inn;
			LoadDocs();
		}

		/// <summary>
		/// Событие удаления документов
		/// </summary>
		private void DeleteDocs(object sender, RoutedEventArgs e)
		{
			// Each checked row is deleted through its Index into _docs. The reload that follows
			// rebuilds the rows and hides the delete button.
			foreach (DiadocTable doc in ListDocsFull)
			{
				if (doc.IsChecked)
				{
					_diadoc.Delete(_docs[doc.Index]);
				}
			}
			LoadDocs();
		}

		/// <summary>
		/// Событие выбора документа как checkbox то есть для последующей обработки
		/// </summary>
		private void SelectDoc(object sender, RoutedEventArgs e)
		{
			// The CheckBox Tag holds the row index. The delete button shows while at least one row
			// is checked.
			ListDocsFull[(int) (sender as CheckBox).Tag].IsChecked = (sender as CheckBox).IsChecked.Value;
			IsDelButtonVisible = ListDocsFull.Any(doc => doc.IsChecked);
		}

		/// <summary>
		/// Событие нажатия на строку документа
		/// </summary>
		private async void ClickDocument(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Returns when the click does not land on a selected row.
			var row = (DiadocTable) (sender as ListBox).SelectedItem;
			if (row == null)
			{
				return;
			}
			// The content is written to the temp folder under the document's file name and opened
			// with the shell's default program. The wait for that program runs on a worker thread,
			// and the temp file is deleted afterwards.
			var content = _diadoc.LoadContent(_docs[row.Index]);
			var fileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(_docs[row.Index].FileName));
			File.WriteAllBytes(fileName, content);
			var process = System.Diagnostics.Process.Start(fileName);
			await Task.Run(() => process?.WaitForExit());
			File.Delete(fileName);
		}

		/// <summary>
		/// Событие нажатия кнопки сохранения документов
		/// </summary>
		private void DownloadDocs(object sender, RoutedEventArgs e)
		{
			// Opens one save dialog per checked document. Content is fetched before its dialog
			// opens, and cancelling skips only that document.
			foreach (DiadocTable doc in ListDocsFull)
			{
				if (doc.IsChecked)
				{
					var content = _diadoc.LoadContent(_docs[doc.Index]);
					SaveFileDialog dlg = new SaveFileDialog
					{
						Title = "Сохранить документ",
						FileName = _docs[doc.Index].FileName
					};
					if (dlg.ShowDialog() == true)
					{
						File.WriteAllBytes(dlg.FileName, content);
					}
				}
			}
		}

		/// <summary>
		/// Событие нажатия кнопки загрузки изображения с номером с тс
		/// Контент на закладке АТП
		/// </summary>
		private void ViewPlateClick(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// событие смены отображения закрытых комментариев
		/// </summary>
		private void ShowCommentCheckChange(object sender, RoutedEventArgs e)
		{
			// Rebuilds the card so the comment filter uses the new ShowDeletedComments value.
			LoadPassport();
		}

		/// <summary>
		/// Событие нажатия на кнопку Новый комментарий
		/// </summary>
		private void NewComment(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Событие нажатия кнопки просмотра документа
		/// </summary>
		private async void ViewClick(object sender, RoutedEventArgs e)
		{
			// The Tag is a string scan number, parsed to int for GetScan. The wait cursor lasts
			// until the image dialog closes.
			var tag = (sender as Button)?.Tag;
			if (tag == null)
			{
				return;
			}
			Cursor = System.Windows.Input.Cursors.Wait;
			ImageViewer win = new ImageViewer(await _dataSource.GetScan(_clientId,int.Parse((string) tag)));
			win.ShowDialog();
			Cursor = System.Windows.Input.Cursors.Arrow;
		}

		/// <summary>
		/// событие выбора комментария для редактирования
		/// </summary>
		private void SelectComment(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
		}

		/// <summary>
		/// Событие нажатия кнопки вызова клиента
		/// </summary>
		private void CallToClient(object sender, RoutedEventArgs e)
		{
			// A second click ends the active call instead of dialing again.
			if (_inCall)
			{
				App.SfPhone.EndDial();
				_inCall = false;
				Tools.BalloonNotify("Звонок завершен",5000);
				return;
			}
			// Dials the phone of the client loaded in LoadPassport.
			App.SfPhone.StartDial(_client.Phone);
			_inCall = true;
			Tools.BalloonNotify($"Вызваем клиента {_client.Phone}", 5000);
		}

		/// <summary>
		/// Событие закрытия окна
		/// </summary>
		private void CloseAll(object sender, EventArgs e)
		{
			// Ends an active call before unsubscribing, so the call is not left open after the
			// window closes.
			if (_inCall)
			{
				App.SfPhone.EndDial();
			}
			App.SfPhone.NewLineState -= SoftPhoneOnNewLineState;
			App.SfPhone.NewCallState -= SoftPhoneOnNewCallState;
		}

		/// <summary>
		/// Signature of the tab loaders stored in _loads.
		/// </summary>
		private delegate void LoadInfo();
	}
}
