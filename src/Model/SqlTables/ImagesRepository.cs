/*
 * Maps images_repository rows, each pairing an image id with a model name string and a model id.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("images_repository")]
    public class ImagesRepository : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("model")]
        public string Model { get; set; }
        [Alias("model_id")]
        public int ModelId { get; set; }
    }
}
