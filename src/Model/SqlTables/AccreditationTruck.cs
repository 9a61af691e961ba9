/*
 * Row class for the accreditation_truck table, with each property mapped to a column through its
 * [Alias]. A copy constructor duplicates a row field by field, and Equals compares all 13
 * properties. The hash code is just Id, which stays consistent because trucks that compare equal
 * always share an Id.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("accreditation_truck")]
    public class AccreditationTruck : IEquatable<AccreditationTruck>, ISqlTable
    {
        public AccreditationTruck()
        {
        }

        /// <summary>
        /// Copies all 13 properties. Each is a value type or an immutable string, so the copy
        /// shares nothing changeable with the source. A property added to the class must be added
        /// here and in Equals, or copies lose it and comparisons ignore it.
        /// </summary>
        public AccreditationTruck(AccreditationTruck truck)
        {
            Id = truck.Id;
            Plate = truck.Plate;
            Brand = truck.Brand;
            Tonnage = truck.Tonnage;
            TrailerType = truck.TrailerType;
            Document = truck.Document;
            DocNumber = truck.DocNumber;
            Confirm = truck.Confirm;
            CreateDate = truck.CreateDate;
            UpdateDate = truck.UpdateDate;
            IsDeleted = truck.IsDeleted;
            IsWait = truck.IsWait;
            AccrId = truck.AccrId;
        }

        [Alias("id")]
        public int Id { get; set; }

        [Alias("plate")]
        public string Plate { get; set; }

        [Alias("brand")]
        public string Brand { get; set; }

        [Alias("tonnage")]
        public int Tonnage { get; set; }

        [Alias("trailer_type")]
        public int TrailerType { get; set; }

        [Alias("identification_document")]
        public int Document { get; set; }

        [Alias("document_number")]
        public string DocNumber { get; set; }

        [Alias("confirm")]
        public bool Confirm { get; set; }

        [Alias("created_at")]
        public DateTime CreateDate { get; set; }

        [Alias("updated_at")]
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// The C# name and the column differ: IsDeleted is read from and written to the status
        /// column.
        /// </summary>
        [Alias("status")]
        public bool IsDeleted { get; set; }

        [Alias("wait")]
        public bool IsWait { get; set; }

        [Alias("accreditation_id")]
        public int AccrId { get; set; }

        public bool Equals(AccreditationTruck other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // DateTime.Equals compares ticks only, so dates with the same ticks but a different
            // Kind count as equal here.
            return Id == other.Id && string.Equals(Plate, other.Plate) && string.Equals(Brand, other.Brand) && Tonnage == other.Tonnage && TrailerType == other.TrailerType && Document == other.Document && string.Equals(DocNumber, other.DocNumber) && Confirm == other.Confirm && CreateDate.Equals(other.CreateDate) && UpdateDate.Equals(other.UpdateDate) && IsDeleted == other.IsDeleted && IsWait == other.IsWait && AccrId == other.AccrId;
        }

        public override bool Equals(object obj)
        {
            // Null, or any object that is not an AccreditationTruck, becomes null through as, and
            // the typed Equals answers that with false.
            return Equals(obj as AccreditationTruck);
        }

        /// <summary>
        /// Trucks with the same Id but other differing columns share a hash and are told apart by
        /// Equals. Id must not change while a truck is a key in a hash set or dictionary, or the
        /// truck can no longer be found there.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }
    }
}
