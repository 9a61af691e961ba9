/*
 * Holds one checkable table row; Status and Date are plain strings, not parsed values.
 */
namespace Manager.Model
{
    public class DiadocTable
    {
        public int Index { get; set; }
        public bool IsChecked { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        public string Date { get; set; }
    }
}
