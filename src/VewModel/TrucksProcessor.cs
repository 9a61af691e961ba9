using Manager.Model;

namespace Manager.VewModel
{
    /// <summary>
    /// Содержимое окна машины: то, что хранит строка списка «Зерно»
    /// </summary>
    public class TrucksProcessor
    {
        public TrucksProcessor(TableModel truck)
        {
            // Column1 of the row is shown as the truck line and Column2 as the text.
            TruckInfo = truck.Column1;
            TextBlock = truck.Column2;
        }

        public string TruckInfo { get; }
        public string TextBlock { get; }
    }
}
