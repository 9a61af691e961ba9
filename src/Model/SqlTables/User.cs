/*
 * Maps user rows and gives them value equality: two User objects are equal when all nine mapped
 * columns and the Binding lists match. Binding carries [Ignore], so it is not read from or written
 * to the table. The copy constructor gives the copy its own Binding list, so adding to or removing
 * from one list does not change the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [ServiceStack.DataAnnotations.Alias("user")]
    public class User : IEquatable<User>, ISqlTable
    {
        public User()
        {
        }

        /// <summary>
        /// A null u fails on its first property read; a null Binding stays null because of the ?.
        /// operator.
        /// </summary>
        public User(User u)
        {
            Id = u.Id;
            UserName = u.UserName;
            Role = u.Role;
            CompanyId = u.CompanyId;
            Password = u.Password;
            CreateDate = u.CreateDate;
            UpdateDate = u.UpdateDate;
            FullName = u.FullName;
            Email = u.Email;
            Binding = u.Binding?.ToList();
        }

        [Alias("id")]
        public int Id { get; set; }
        [Alias("username")]
        public string UserName { get; set; }
        [Alias("role")]
        public int Role { get; set; }
        [Alias("company_id")]
        public int CompanyId { get; set; }
        [Alias("password")]
        public string Password { get; set; }
        /// <summary>
        /// CreateDate and UpdateDate are ints rather than DateTime, unlike the date columns of the
        /// other tables shown.
        /// </summary>
        [Alias("created_at")]
        public int CreateDate { get; set; }
        [Alias("updated_at")]
        public int UpdateDate { get; set; }
        [Alias("full_name")]
        public string FullName { get; set; }
        [Alias("email")]
        public string Email { get; set; }

        [Ignore]
        public List<int> Binding { get; set; }

        public bool Equals(User other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Binding lists match when they are the same reference, including both null, or both
            // are non-null with equal elements in the same order; one null and one empty list are
            // unequal.
            return Id == other.Id && string.Equals(UserName, other.UserName) && Role == other.Role && CompanyId == other.CompanyId && string.Equals(Password, other.Password) && CreateDate == other.CreateDate && UpdateDate == other.UpdateDate && string.Equals(FullName, other.FullName) && string.Equals(Email, other.Email) && (Binding == other.Binding || Binding != null && other.Binding != null && Binding.SequenceEqual(other.Binding));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check rejects subclasses, so a derived object never equals a User
            // even when all fields match.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((User) obj);
        }

        /// <summary>
        /// Combines each field by multiplying by 397 and XOR-ing the next value, in unchecked
        /// arithmetic so overflow wraps instead of throwing. For example, Id 2 with a null UserName
        /// gives 2 * 397 ^ 0 = 794 after the first step. Binding contributes only its Count, so
        /// lists of the same length with different contents hash the same, while equal objects
        /// still get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Id;
                hashCode = (hashCode*397) ^ (UserName != null ? UserName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ Role;
                hashCode = (hashCode*397) ^ CompanyId;
                hashCode = (hashCode*397) ^ (Password != null ? Password.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ CreateDate;
                hashCode = (hashCode*397) ^ UpdateDate;
                hashCode = (hashCode*397) ^ (FullName != null ? FullName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Email != null ? Email.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Binding != null ? Binding.Count : 0);
                return hashCode;
            }
        }
    }
}
