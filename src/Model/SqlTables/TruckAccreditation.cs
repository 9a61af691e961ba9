/*
 * Maps rows of accreditation_trucks, which hold a truck's plate, owner and scan fields.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("accreditation_trucks")]
    public class TruckAccreditation : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        /// <summary>
        /// DriverId is a long, while the other id columns shown are int, so assigning it to an int
        /// needs an explicit cast.
        /// </summary>
        [Alias("driver_id")]
        public long DriverId { get; set; }
        [Alias("owner_inn")]
        public string OwnerInn { get; set; }
        [Alias("tag_tid")]
        public string TagTid { get; set; }
        [Alias("nfc")]
        public int Nfc { get; set; }
        [Alias("creation_date")]
        public DateTime CreationDate { get; set; }
        [Alias("sts_face")]
        public string StsFace { get; set; }
        [Alias("sts_back")]
        public string StsBack { get; set; }
        /// <summary>
        /// Delete is a stored boolean column named delete, not an operation.
        /// </summary>
        [Alias("delete")]
        public bool Delete { get; set; }
        [Alias("plate")]
        public string TrackPlate { get; set; }
    }
}
