/*
 * Opens a view of one task by wrapping the given table row in a TaskProcessor that serves as the
 * window's binding source.
 */
using System.Windows;
using Manager.Model;
using Manager.VewModel;

namespace Manager.View
{
    public partial class TaskViewer
    {
        private readonly TaskProcessor _processor;
        public TaskViewer(TableModel task)
        {
            InitializeComponent();
            _processor = new TaskProcessor(task);
            DataContext = _processor;
        }

        private void TaskViewerLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
