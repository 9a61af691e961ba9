/*
 * Maps image_storage rows: raw image bytes in Content, tied to a client by ClientId and tagged
 * with an integer Type.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("image_storage")]
    public class ImageStorage : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("client_id")]
        public int ClientId { get; set; }
        [Alias("type")]
        public int Type { get; set; }
        [Alias("content")]
        public byte[] Content { get; set; }
    }
}
