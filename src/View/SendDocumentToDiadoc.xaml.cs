/*
 * Sends one file to Diadoc through the given connector, and the window is its own binding source.
 * The constructor fills a fixed list of document types, selects index 6 ("Неформализованный"), and
 * loads the counterparties on a background thread. Their names go to CounterAgents for display,
 * and the full records are kept for the lookup at send time. The user opens a list overlay, shown
 * while SelectAgents is true, to pick the recipient, and picks the file with a file dialog. Post
 * builds a NewMessage from the bound values, posts it, and sets DialogResult to true only when the
 * post is not rejected for size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Manager.Annotations;
using DiadocConnector;
using Microsoft.Win32;

namespace Manager.View
{
    public partial class SendDocumentToDiadoc: INotifyPropertyChanged
    {
        /// <summary>
        /// True means the document goes outside the organisation, because Post sends IsInternal as
        /// the negation of this flag.
        /// </summary>
        private bool _docType;
        private String _fileToSend;
        private List<String> _docTypes;
        private int _docTypeSelected;
        private String _comment;
        private String _agent;
        private DiadocConnector.Diadoc _diadoc;
        private bool _selectAgents;
        private List<String> _counterAgents;
        /// <summary>
        /// These are full counterparty records. CounterAgents holds only their names, and Post maps
        /// the chosen name back to an OrgId with First, so when names repeat the first record wins.
        /// </summary>
        private List<OrzanizationInfo> _cAgents;
        private bool _needRecipientSignature;
        private bool _needReceipt;

        public SendDocumentToDiadoc(DiadocConnector.Diadoc diadoc)
        {
            _diadoc = diadoc;
            InitializeComponent();
            DataContext = this;
            DocTypes = new List<string> {"Акт", "Акт сверки", "Детализация", "Договор","Доп. соглашение к договору","Накладная",
            "Неформализованный","Протокол согласования цены","Реестр сертификатов", "Счет", "Ценовой лист"};
            DocType = true;
            DocTypeSelected = 6;
            // The counterparty request runs off the UI thread so the window opens without waiting.
            // Errors are shown through Dispatcher.Invoke so the message box runs on the window's
            // thread.
            Task.Run(() =>
            {
                try
                {
                    _cAgents = _diadoc.MyCounterAgents();
                    // Assigning a new list, rather than changing the old one, raises
                    // PropertyChanged so the bound list is rebuilt.
                    CounterAgents=  _cAgents.Select(x=>x.Name).ToList();
                }
                catch (Exception ex)
                {
                    Dispatcher.Invoke(() => MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error));
                }
            });
        }

        public bool NeedReceipt
        {
            get { return _needReceipt; }
            set
            {
                _needReceipt = value;
                OnPropertyChanged();
            }
        }

        public bool NeedRecipientSignature
        {
            get { return _needRecipientSignature; }
            set
            {
                _needRecipientSignature = value;
                OnPropertyChanged();
            }
        }

          public bool SelectAgents
        {
            get { return _selectAgents; }
            set {
                _selectAgents = value;
                OnPropertyChanged();
            }
        }
        public List<String> CounterAgents
        {
            get { return _counterAgents; }
            set {
                _counterAgents = value;
                OnPropertyChanged();
            }
        }

        public bool DocType
        {
            get { return _docType; }
            set {
                _docType = value;
                OnPropertyChanged();
            }
        }

        public string FileToSend
        {
            get { return _fileToSend; }
            set {
                _fileToSend = value;
                OnPropertyChanged();
            }
        }

        public List<string> DocTypes
        {
            get { return _docTypes; }
            set {
                _docTypes = value;
                OnPropertyChanged();
            }
        }

        public int DocTypeSelected
        {
            get { return _docTypeSelected; }
            set {
                _docTypeSelected = value;
                OnPropertyChanged();
            }
        }

        public string Comment
        {
            get { return _comment; }
            set {
                _comment = value;
                OnPropertyChanged();
            }
        }

        public string Agent
        {
            get { return _agent; }
            set {
               _agent = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name, so each setter calls this
            // with no argument.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SelectCounterAgent(object sender, RoutedEventArgs e)
        {
            SelectAgents = true;
        }

        /// <summary>
        /// Hides the overlay in every case. If the list has no selection, the null-coalescing
        /// fallback keeps the previous Agent.
        /// </summary>
        private void SelectAgentInList(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectAgents = false;
            Agent = (sender as ListBox)?.SelectedItem?.ToString() ?? Agent;
        }

        private void CloseAgents(object sender, RoutedEventArgs e)
        {
            SelectAgents = false;
        }

        private void ChangeDocument(object sender, RoutedEventArgs e)
        {
            // The dialog opens at the current file. FileToSend changes only when ShowDialog
            // returns true, and a cancelled dialog leaves it as it was.
            var dialog = new OpenFileDialog
            {
                Title="Выбор документа",
                FileName = FileToSend
            };
            if (dialog.ShowDialog()==true)
            {
               FileToSend=dialog.FileName; 
            }
        }

        private void Post(object sender, RoutedEventArgs e)
        {
            NewMessage message;
            // Any failure while building the message is shown and stops the send before anything
            // is posted. This includes an Agent that matches no counterparty, where First throws,
            // and a file path that is empty or unreadable.
            try
            {
                 message = new NewMessage
                {
                    CounterAgentName = _cAgents.First(x => x.Name == Agent).OrgId,
                    IsInternal = !DocType,
                    Comment = Comment,
                    FileName = System.IO.Path.GetFileName(FileToSend),
                    NeedRecipientSignature = NeedRecipientSignature,
                    NeedReceipt = NeedReceipt,
                    Content = System.IO.File.ReadAllBytes(FileToSend)
                };
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,"Ошибка",MessageBoxButton.OK,MessageBoxImage.Error);
                return;
            }
            // The connector reports an oversize file as the string "Size error", and the message
            // here states the limit as 500 kB. Any other return value is treated as success.
            if (_diadoc.PostMessage(message).Equals("Size error"))
            {
                MessageBox.Show("Размер файла превышает максимально допустимый (500 кБ). Позвоните по т. (000)000-00-00 и попросите решить этот вопрос.",
                    "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            MessageBox.Show(string.Format("Документ отправлен на сервер и ожидает подписания:\n\n{0}", message.Comment), "Отправлено", MessageBoxButton.OK, MessageBoxImage.Information);
            // DialogResult true tells the caller the document was posted. The error paths above
            // return without setting it.
            DialogResult = true;
            Close();
        }
    }
}
