/*
 * Reads only client_id and full_name from client_requisites. It is a narrower projection of the
 * table that ClientQuaratraRequisites maps, and it does not implement ISqlTable.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("client_requisites")]
    public class ClientQuaratraRequisitesShort
    {
        [Alias("client_id")]
        public int ClientId { get; set; }
        [Alias("full_name")]
        public string FullName { get; set; }
    }
}
