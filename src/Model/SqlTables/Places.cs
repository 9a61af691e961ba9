/*
 * Maps the places table, where each row is a named location with its address, nearest town, region
 * and coordinates. Latitude and longitude are decimal, so values read from the database keep their
 * exact digits without binary floating-point rounding.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("places")]
    public class Places : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("name")]
        public string Name { get; set; }
        [Alias("address")]
        public string Address { get; set; }
        [Alias("nearest_town")]
        public string NearestTown { get; set; }
        [Alias("region")]
        public string Region { get; set; }
        [Alias("latitude")]
        public decimal Latitude { get; set; }
        [Alias("longitude")]
        public decimal Longitude { get; set; }
    }
}
