/*
 * Maps a request_shipping row to a class through ServiceStack Alias attributes. The alias, not the
 * property name, binds each property to its column, so renaming a property is harmless but
 * changing an alias changes which column it reads and writes.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("request_shipping")]
    public class RequestShipping : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("place_load")]
        public int PlaceLoad { get; set; }
        [Alias("place_unload")]
        public int PlaceUnload { get; set; }
        [Alias("distance")]
        public int Distance { get; set; }
        [Alias("price_service")]
        public float PriceSevice { get; set; }
        [Alias("price_driver")]
        public float PriceDriver { get; set; }
        /// <summary>
        /// Dates here are DateTime columns, unlike User, whose created_at is stored as an int.
        /// </summary>
        [Alias("date_start")]
        public DateTime Datestart { get; set; }
        [Alias("date_end")]
        public DateTime DateEnd { get; set; }
        [Alias("created_at")]
        public DateTime DateCreate { get; set; }
        /// <summary>
        /// DispatcherId is bound to the stevedore_id column.
        /// </summary>
        [Alias("stevedore_id")]
        public int DispatcherId { get; set; }
        [Alias("status")]
        public int Status { get; set; }
        [Alias("weight")]
        public int Weight { get; set; }
        [Alias("speed_load")]
        public int SpeedLoad { get; set; }
        [Alias("description")]
        public string Discription { get; set; }
        [Alias("is_favorite")]
        public bool IsFavorite { get; set; }
        [Alias("organization_id_load")]
        public int OrganizationIdLoad{ get; set; }
        [Alias("organization_id_unload")]
        public int OrganizationIdUnload { get; set; }
        [Alias("culture_id")]
        public int CultureId { get; set; }
        /// <summary>
        /// UnderWeight is a float here but an int in RequestShippingDay, so copying it from here to
        /// a day row needs an explicit conversion.
        /// </summary>
        [Alias("under_weight")]
        public float UnderWeight { get; set; }
        [Alias("weight_limit")]
        public int WeigthtLimit { get; set; }
    }
}
