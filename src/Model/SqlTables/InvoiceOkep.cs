/*
 * Maps invoice_okep rows, each an invoice number string tied to a client by ClientId.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("invoice_okep")]
    public class InvoiceOkep : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("client_id")]
        public int ClientId { get; set; }
        [Alias("number")]
        public string Number { get; set; }
    }
}
