/*
 * Maps a row of the accreditation_driver table, each property bound to its column by a
 * ServiceStack Alias attribute. The string getters normalize on read, so callers never see null
 * names or phones. The copy constructor, Equals and GetHashCode all go through the same fourteen
 * public properties, which keeps copies equal to their source and equal objects hashing alike.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("accreditation_driver")]
    public class AccreditationDriver : IEquatable<AccreditationDriver>, ISqlTable
    {
        public AccreditationDriver()
        {
            
        }

        /// <summary>
        /// Copies through the public getters, so the new object stores names already trimmed and
        /// null phones as "", while DocNumber is copied as is; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public AccreditationDriver(AccreditationDriver driver)
        {
            Id = driver.Id;
            Name = driver.Name;
            Surname = driver.Surname;
            MiddleName = driver.MiddleName;
            Confirm = driver.Confirm;
            Document = driver.Document;
            DocNumber = driver.DocNumber;
            Phone1 = driver.Phone1;
            Phone2 = driver.Phone2;
            CreateDate = driver.CreateDate;
            UpdateDate = driver.UpdateDate;
            IsDeleted = driver.IsDeleted;
            IsWait = driver.IsWait;
            AccrId = driver.AccrId;
        }

        [Alias("id")]
        public int Id { get; set; }

        private string _name;

        /// <summary>
        /// Trimming happens on every read, not on set: a stored " ab " reads back as "ab", and null
        /// reads as "". Surname and MiddleName follow the same rule.
        /// </summary>
        [Alias("name")]
        public string Name { get { return _name?.Trim() ?? ""; }
            set { _name = value; } }

        private string _surname;

        [Alias("surname")]
        public string Surname { get { return _surname?.Trim()??""; }
            set { _surname = value; } }

        private string _middleName;

        [Alias("middle_name")]
        public string MiddleName { get { return _middleName?.Trim()??""; }
            set { _middleName = value; } }

        [Alias("confirm")]
        public bool Confirm { get; set; }

        [Alias("identification_document")]
        public int Document { get; set; }

        [Alias("document_number")]
        public string DocNumber { get; set; }

        private string _phone1;

        /// <summary>
        /// Phones are only null-coalesced, never trimmed, so surrounding spaces survive; Phone2
        /// behaves the same.
        /// </summary>
        [Alias("phone1")]
        public string Phone1 { get { return _phone1??""; }
            set { _phone1 = value; } }

        private string _phone2;

        [Alias("phone2")]
        public string Phone2 { get { return _phone2??""; }
            set { _phone2 = value; } }

        [Alias("created_at")]
        public DateTime CreateDate { get; set; }

        [Alias("updated_at")]
        public DateTime UpdateDate { get; set; }

        [Alias("status")]
        public bool IsDeleted { get; set; }

        [Alias("wait")]
        public bool IsWait { get; set; }

        [Alias("accreditation_id")]
        public int AccrId { get; set; }

        /// <summary>
        /// Compares through the getters, so a null name equals "" and " a" equals "a"; strings
        /// compare ordinally and case-sensitively, and the DateTime fields compare by ticks only.
        /// </summary>
        public bool Equals(AccreditationDriver other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Id == other.Id && string.Equals(Name, other.Name) && string.Equals(Surname, other.Surname) && string.Equals(MiddleName, other.MiddleName) && Confirm == other.Confirm && Document == other.Document && string.Equals(DocNumber, other.DocNumber) && string.Equals(Phone1, other.Phone1) && string.Equals(Phone2, other.Phone2) && CreateDate.Equals(other.CreateDate) && UpdateDate.Equals(other.UpdateDate) && IsDeleted == other.IsDeleted && IsWait == other.IsWait && AccrId == other.AccrId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type check: an instance of a derived type never equals an AccreditationDriver
            // here.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AccreditationDriver)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply by 397 wrap instead of throwing under checked
            // arithmetic. Because every field feeds the hash and all are settable, changing a
            // property after storing the object in a HashSet or as a Dictionary key leaves it in
            // the wrong bucket.
            unchecked
            {
                var hashCode = Id;
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Surname != null ? Surname.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (MiddleName != null ? MiddleName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Confirm.GetHashCode();
                hashCode = (hashCode * 397) ^ Document;
                hashCode = (hashCode * 397) ^ (DocNumber != null ? DocNumber.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Phone1 != null ? Phone1.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Phone2 != null ? Phone2.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ CreateDate.GetHashCode();
                hashCode = (hashCode * 397) ^ UpdateDate.GetHashCode();
                hashCode = (hashCode * 397) ^ IsDeleted.GetHashCode();
                hashCode = (hashCode * 397) ^ IsWait.GetHashCode();
                hashCode = (hashCode * 397) ^ AccrId;
                return hashCode;
            }
        }
    }
}
