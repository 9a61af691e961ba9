/*
 * Maps client_requisites rows tied to a client through ClientId. A row holds company and head
 * details, a contact name, legal and actual addresses, bank details and a bit mask of uploaded
 * scans. Every property names its column through Alias, so a property can be renamed without
 * touching the table. GetStatusDoc reads one bit of that mask.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("client_requisites")]
    public class ClientQuaratraRequisites : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("client_id")]
        public int ClientId { get; set; }
        [Alias("inn")]
        public string Inn { get; set; }
        [Alias("full_name")]
        public string FullName { get; set; }
        [Alias("short_name")]
        public string ShortName { get; set; }
        [Alias("heads_name")]
        public string HeadsName { get; set; }
        [Alias("heads_phone")]
        public string HeadsPhone { get; set; }
        [Alias("plate")]
        public string Plate { get; set; }
        [Alias("surname")]
        public string Surname { get; set; }
        [Alias("name")]
        public string Name { get; set; }
        [Alias("patron")]
        public string Patron { get; set; }
        [Alias("email")]
        public string Email { get; set; }
        /// <summary>
        /// The legal address and the actual address each use their own set of columns: zip code,
        /// region, city, street and house.
        /// </summary>
        [Alias("legal_zip_code")]
        public string LegalAddresssZipCode { get; set; }
        [Alias("legal_region")]
        public string LegalAddressRegionName { get; set; }
        [Alias("legal_city")]
        public string LegalAddressCity { get; set; }
        [Alias("legal_street")]
        public string LegalAddressStreet { get; set; }
        [Alias("legal_house")]
        public string LegalAddressHouse { get; set; }
        [Alias("fact_zip_code")]
        public string FactAddresssZipCode { get; set; }
        [Alias("fact_region")]
        public string FactAddressRegionName { get; set; }
        [Alias("fact_city")]
        public string FactAddressCity { get; set; }
        [Alias("fact_street")]
        public string FactAddressStreet { get; set; }
        [Alias("fact_house")]
        public string FactAddressHouse { get; set; }
        [Alias("bank_name")]
        public string BankName { get; set; }
        [Alias("bank_bik")]
        public string BankBik { get; set; }
        [Alias("bank_corr_account")]
        public string BankCorrAccaunt { get; set; }
        [Alias("bank_account")]
        public string BankAccaunt { get; set; }
        /// <summary>
        /// Загруженные сканы документов: бит i означает, что скан i есть
        /// </summary>
        [Alias("scans")]
        public int Scans { get; set; }

        /// <summary>
        /// Tests bit i of Scans. With Scans = 5 (binary 101), i = 0 and i = 2 return true and i = 1
        /// returns false. Keep i in 0 to 31, because C# masks int shift counts to five bits, so i =
        /// 32 tests bit 0 again.
        /// </summary>
        public bool GetStatusDoc(int i)
        {
            return (Scans & (1 << i)) != 0;
        }
    }
}
