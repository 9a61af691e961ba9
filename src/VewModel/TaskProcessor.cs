using Manager.Model;

namespace Manager.VewModel
{
    /// <summary>
    /// Содержимое окна задачи: то, что хранит строка списка задач
    /// </summary>
    public class TaskProcessor
    {
        public TaskProcessor(TableModel task)
        {
            // Column1 of a task row is shown as the date and Column2 as the text.
            TaskNum = task.Index.ToString();
            DateTask = task.Column1;
            TextBlock = task.Column2;
        }

        public string TaskNum { get; }
        public string DateTask { get; }
        public string TextBlock { get; }
    }
}
