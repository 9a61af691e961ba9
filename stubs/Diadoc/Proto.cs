// Stand-in for the Diadoc API's data types (Diadoc.Api.Proto…): only the members the program uses.
using System;
using System.Collections.Generic;

namespace Diadoc.Api.Proto
{
    public class Organization
    {
        public string OrgId { get; set; }
        public string Inn { get; set; }
        public string FullName { get; set; }
    }
}

namespace Diadoc.Api.Proto.Documents
{
    /// <summary>A document in a box: here a file in a class folder of an organization's folder.</summary>
    public class Document
    {
        public string Title { get; set; }
        public string FileName { get; set; }
        public DateTime SendTimestamp { get; set; }
        /// <summary>The file's path relative to the DiadocFolder ("&lt;INN&gt; &lt;name&gt;/&lt;Class&gt;/&lt;file&gt;").</summary>
        public string MessageId { get; set; }
        /// <summary>The organization's folder name.</summary>
        public string BoxId { get; set; }
        /// <summary>Inbound, Outbound, Internal or Deleted.</summary>
        public string DocumentClass { get; set; }
    }
}

namespace Diadoc.Api.Proto.Docflow
{
    public class DocumentId
    {
        public string MessageId { get; set; }
    }

    public class DocumentWithDocflow
    {
        public DocumentId DocumentId { get; set; }
        public string DocumentClass { get; set; }
    }

    public class GetDocflowBatchResponse
    {
        public List<DocumentWithDocflow> Documents { get; set; } = new List<DocumentWithDocflow>();
    }
}
