/*
 * Holds the text of one event as a bindable view model. Each public string property stores its
 * value in a backing field and then raises PropertyChanged with its own name, so bound views
 * re-read it. The constructor keeps the given TableModel and fills every field with fixed sample
 * text.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Manager.Annotations;
using Manager.Model;

namespace Manager.VewModel
{
    public class EventProcessor : INotifyPropertyChanged
    {
        private string _eventNum;
        private TableModel _eventShow;
        private string _dateEvent;
        private string _typeEvent;
        private string _textBlock;
        private string _prioritet;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null and the call is skipped, so setting a property
            // before anything binds is harmless.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string EventNum
        {
            get { return _eventNum; }
            set
            {
                // The event is raised on every assignment, even when the new value equals the old
                // one.
                _eventNum = value;
                OnPropertyChanged(nameof(EventNum));
            }
        }

        public string DateEvent
        {
            get { return _dateEvent; }
            set
            {
                _dateEvent = value;
                OnPropertyChanged(nameof(DateEvent));
            }
        }

        public string TypeEvent
        {
            get { return _typeEvent; }
            set
            {
                _typeEvent = value;
                OnPropertyChanged(nameof(TypeEvent));
            }
        }

        public string TextBlock
        {
            get { return _textBlock; }
            set
            {
                _textBlock = value;
                OnPropertyChanged(nameof(TextBlock));
            }
        }

        public string Prioritet
        {
            get { return _prioritet; }
            set
            {
                _prioritet = value;
                OnPropertyChanged(nameof(Prioritet));
            }
        }

        public EventProcessor(TableModel eventShow)
        {
            _eventShow = eventShow;
            // This assigns the field directly, so no PropertyChanged is raised for EventNum,
            // unlike the four property setters below.
            _eventNum = "333";
            DateEvent = "13.03.2018";
            TypeEvent = "Входящий звонок";
            // The three literals are joined into one string, and the embedded newline splits it
            // into two lines when displayed.
            TextBlock = "США рассматривают возможность создания космических войск, заявил президент Дональд Трамп, выступая на базе морской пехоты в Сан-Диего.\n" +
                        "«Моя новая национальная стратегия рассматривает космос как такое же поле боя, как суша, воздух или море», — заявил Трамп. " +
                        "«У нас есть Военно-воздушные силы.Мы создадим Космические силы», — добавил президент США.";
            Prioritet = "Приоритет: высокий";
        }
    }
}
