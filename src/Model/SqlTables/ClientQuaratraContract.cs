/*
 * Maps client_contracts rows, each linking a contract id to a client through ClientId.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("client_contracts")]
    public class ClientQuaratraContract : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("client_id")]
        public int ClientId { get; set; }
    }
}
