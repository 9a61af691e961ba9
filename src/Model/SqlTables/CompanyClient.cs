/*
 * Maps the company table twice. CompanyClient holds the full row with identification and bank
 * columns, while CompanyClientName reads just the name column of the same table.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("company")]
    public class CompanyClient : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("name")]
        public string Name { get; set; }
        [Alias("legal_address")]
        public string LegalAddress { get; set; }
        [Alias("inn")]
        public string Inn { get; set; }
        [Alias("ogrn")]
        public string Ogrn { get; set; }
        [Alias("bik")]
        public string Bik { get; set; }
        [Alias("bank_name")]
        public string BankName { get; set; }
        [Alias("bank_account")]
        public string BankAccount { get; set; }
    }

    /// <summary>
    /// Has no Id and does not implement ISqlTable; it holds the name column alone.
    /// </summary>
    [Alias("company")]
    public class CompanyClientName
    {
        [Alias("name")]
        public string Name { get; set; }
    }
}
