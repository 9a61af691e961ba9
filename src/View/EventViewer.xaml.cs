/*
 * Opens a view of a single event by wrapping the given table row in an EventProcessor that serves
 * as the window's binding source.
 */
using System.Windows;
using Manager.Model;
using Manager.VewModel;

namespace Manager.View
{
    public partial class EventViewer
    {
        private readonly EventProcessor _processor;
        public EventViewer(TableModel eventShow)
        {
            InitializeComponent();
            _processor = new EventProcessor(eventShow);
            DataContext = _processor;
        }
    }
}
