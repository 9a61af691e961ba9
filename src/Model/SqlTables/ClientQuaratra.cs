/*
 * Maps the clients table, with each client's id and phone, for the ORM.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("clients")]
    public class ClientQuaratra : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("phone")]
        public string Phone { get; set; }
    }
}
