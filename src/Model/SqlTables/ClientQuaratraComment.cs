/*
 * Maps client_comments rows, each a text tied to a client through ClientId, with a creation time
 * and a flag that marks it deleted.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("client_comments")]
    public class ClientQuaratraComment : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("client_id")]
        public int ClientId { get; set; }
        [Alias("text")]
        public string Text { get; set; }
        [Alias("is_deleted")]
        public bool IsDeleted { get; set; }
        [Alias("created_at")]
        public DateTime DateCreate { get; set; }
    }
}
