/*
 * Maps a row of the accreditation_trailer table through ServiceStack Alias attributes. Unlike
 * AccreditationDriver it has plain auto-properties: strings are stored and returned unchanged,
 * null included, and there is no custom equality, so two instances compare by reference.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("accreditation_trailer")]
    public class AccreditationTrailer : ISqlTable
    {


        [Alias("id")]
        public int Id { get; set; }

        [Alias("plate")]
        public string Plate { get; set; }

        [Alias("confirm")]
        public bool Confirm { get; set; }

        [Alias("tonnage")]
        public int Tonnage { get; set; }

        [Alias("vehicle_certificate")]
        public string Certificate { get; set; }

        [Alias("identification_document")]
        public int Document { get; set; }

        [Alias("document_number")]
        public string DocNumber { get; set; }

        [Alias("created_at")]
        public DateTime CreateDate { get; set; }

        [Alias("updated_at")]
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// The status column is exposed as IsDeleted, matching the same mapping in
        /// AccreditationDriver.
        /// </summary>
        [Alias("status")]
        public bool IsDeleted { get; set; }

        [Alias("wait")]
        public bool IsWait { get; set; }
    }
}
