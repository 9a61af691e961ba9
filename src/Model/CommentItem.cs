/*
 * Data holder only: Date and Content strings, an Index number and an IsDeleted flag.
 */
namespace Manager.Model
{
    public class CommentItem
    {
        public string Date { get; set; }
        public string Content { get; set; }
        public int Index { get; set; }
        public bool IsDeleted { get; set; }
    }
}
