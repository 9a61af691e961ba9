/*
 * Maps the cultures table, with an id and a name per row, for the ORM.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("cultures")]
    public class Cultures : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("name")]
        public string Name { get; set; }
    }
}
