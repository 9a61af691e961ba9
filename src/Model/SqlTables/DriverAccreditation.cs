/*
 * Maps accreditation_drivers rows and gives them value equality. Two objects loaded separately for
 * the same driver compare equal when every mapped column matches.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("accreditation_drivers")]
    public class DriverAccreditation : IEquatable<DriverAccreditation>, ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("surname")]
        public string SurName { get; set; }
        [Alias("name")]
        public string Name { get; set; }
        [Alias("middle_name")]
        public string MiddleName { get; set; }
        [Alias("phone1")]
        public string Phone1 { get; set; }
        [Alias("phone2")]
        public string Phone2 { get; set; }
        [Alias("photo")]
        public string PhotoFile { get; set; }
        [Alias("license_scan")]
        public string LicenseScanFile { get; set; }
        [Alias("creation_date")]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Compares all nine mapped columns. The static string.Equals is ordinal and treats two
        /// nulls as equal, so a driver with no second phone still equals its copy.
        /// </summary>
        public bool Equals(DriverAccreditation other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id == other.Id && string.Equals(SurName, other.SurName) && string.Equals(Name, other.Name) && string.Equals(MiddleName, other.MiddleName) && string.Equals(Phone1, other.Phone1) && string.Equals(Phone2, other.Phone2) && string.Equals(PhotoFile, other.PhotoFile) && string.Equals(LicenseScanFile, other.LicenseScanFile) && CreationDate.Equals(other.CreationDate);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DriverAccreditation);
        }

        /// <summary>
        /// Hashing by Id alone stays consistent with Equals, because equal rows always share an Id.
        /// Rows that differ only in other columns land in the same bucket but still compare
        /// unequal.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }
    }
}
