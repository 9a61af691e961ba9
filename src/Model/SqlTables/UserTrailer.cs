/*
 * Maps user_trailer rows, each holding its own Id plus one UserId and one TrailerId that link a
 * user to a trailer.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("user_trailer")]
    public class UserTrailer : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("trailer_id")]
        public int TrailerId { get; set; }
        [Alias("user_id")]
        public int UserId { get; set; }
    }
}
