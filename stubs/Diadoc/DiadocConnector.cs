// Stand-in for the Diadoc (Kontur) service client "DiadocConnector": sign-in with an API key and cloud document
// exchange cannot be had here, so the boxes live in the local folder named by the appSetting DiadocFolder:
// one folder per organization named "<INN> <name>", holding the class folders Inbound, Outbound, Internal, Deleted.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Diadoc.Api.Proto.Docflow;
using Diadoc.Api.Proto.Documents;

namespace DiadocConnector
{
    public class OrzanizationInfo
    {
        public string Name { get; set; }
        public string Inn { get; set; }
        public string BoxId { get; set; }
        public string OrgId { get; set; }
    }

    public class NewMessage
    {
        /// <summary>The counteragent's OrgId.</summary>
        public string CounterAgentName { get; set; }
        public bool IsInternal { get; set; }
        public string Comment { get; set; }
        public string FileName { get; set; }
        public bool NeedRecipientSignature { get; set; }
        public bool NeedReceipt { get; set; }
        public byte[] Content { get; set; }
    }

    public class Diadoc
    {
        public const int MaxContentSize = 500 * 1024;
        static readonly string[] Classes = { "Inbound", "Outbound", "Internal", "Deleted" };
        readonly string _apiKey;

        /// <summary>
        /// The key is only stored. Auth just checks the DiadocFolder setting and raises GetError,
        /// with no sign-in, and its task is already complete.
        /// </summary>
        public Diadoc(string apiKey) { _apiKey = apiKey; }

        public event EventHandler<string> GetError;

        static string Root
        {
            get
            {
                var dir = ConfigurationManager.AppSettings["DiadocFolder"];
                return string.IsNullOrWhiteSpace(dir) || !Directory.Exists(dir) ? null : dir;
            }
        }

        void Error(string message) { GetError?.Invoke(this, message); }

        public Task Auth()
        {
            var dir = ConfigurationManager.AppSettings["DiadocFolder"];
            if (string.IsNullOrWhiteSpace(dir))
                Error("Не задана папка Диадока (настройка DiadocFolder).");
            else if (!Directory.Exists(dir))
                Error("Папка Диадока не найдена: " + dir);
            return Task.FromResult(0);
        }

        public List<OrzanizationInfo> MyCounterAgents()
        {
            var root = Root;
            if (root == null) return new List<OrzanizationInfo>();
            return Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.CurrentCulture)
                .Select(n =>
                {
                    int sp = n.IndexOf(' ');
                    return new OrzanizationInfo
                    {
                        Inn = sp < 0 ? n : n.Substring(0, sp),
                        Name = sp < 0 ? n : n.Substring(sp + 1).Trim(),
                        BoxId = n,
                        OrgId = n
                    };
                }).ToList();
        }

        /// <summary>className: "Any.Inbound", "Any.Outbound", "Any.Internal" or "Any.Deleted".</summary>
        public Task<List<Document>> GetDocs(string className, string boxId)
        {
            return Task.Run(() =>
            {
                var cls = (className ?? "").Split('.').Last();
                var dir = ClassFolder(boxId, cls, false);
                if (dir == null || !Directory.Exists(dir)) return new List<Document>();
                return new DirectoryInfo(dir).GetFiles().OrderByDescending(f => f.LastWriteTime)
                    .Select(f => new Document
                    {
                        Title = Path.GetFileNameWithoutExtension(f.Name).Length > 0 ? Path.GetFileNameWithoutExtension(f.Name) : f.Name,
                        FileName = f.Name,
                        SendTimestamp = f.LastWriteTime,
                        MessageId = boxId + "/" + cls + "/" + f.Name,
                        BoxId = boxId,
                        DocumentClass = cls
                    }).ToList();
            });
        }

        /// <summary>
        /// Only MessageId and DocumentClass are copied from the given documents. No docflow is
        /// fetched, so the batch carries no signing or delivery state, unlike the Diadoc service's
        /// docflow batch.
        /// </summary>
        public Task<GetDocflowBatchResponse> GetDocumentsFlows(List<Document> docs)
        {
            return Task.FromResult(new GetDocflowBatchResponse
            {
                Documents = (docs ?? new List<Document>()).Select(d => new DocumentWithDocflow
                {
                    DocumentId = new DocumentId { MessageId = d.MessageId },
                    DocumentClass = d.DocumentClass
                }).ToList()
            });
        }

        /// <summary>
        /// The label depends only on the folder class the document was read from, not on any
        /// docflow state.
        /// </summary>
        public string GetDocumentStatus(DocumentWithDocflow flow)
        {
            switch (flow?.DocumentClass)
            {
                case "Inbound": return "Входящий";
                case "Outbound": return "Исходящий";
                case "Internal": return "Внутренний";
                case "Deleted": return "Удалённый";
                default: return "";
            }
        }

        /// <summary>Writes the file into the counteragent's Outbound (Internal when IsInternal) folder.
        /// Returns "Size error" past 500 kB, "Error" when it cannot be written, else the new document's MessageId.</summary>
        public string PostMessage(NewMessage m)
        {
            var content = m.Content ?? new byte[0];
            if (content.Length > MaxContentSize) return "Size error";
            var cls = m.IsInternal ? "Internal" : "Outbound";
            var dir = ClassFolder(m.CounterAgentName, cls, true);
            if (dir == null)
            {
                Error("Контрагент не найден в папке Диадока: " + m.CounterAgentName);
                return "Error";
            }
            try
            {
                var name = Path.GetFileName(m.FileName ?? "");
                var path = FreePath(dir, name.Length > 0 ? name : "document");
                File.WriteAllBytes(path, content);
                return m.CounterAgentName + "/" + cls + "/" + Path.GetFileName(path);
            }
            catch (Exception ex)
            {
                Error("Не удалось отправить документ: " + ex.Message);
                return "Error";
            }
        }

        /// <summary>Moves the document's file to its box's Deleted folder.</summary>
        public void Delete(Document doc)
        {
            var path = FilePath(doc);
            if (path == null || !File.Exists(path) || doc.DocumentClass == "Deleted") return;
            try { File.Move(path, FreePath(ClassFolder(doc.BoxId, "Deleted", true), doc.FileName)); }
            catch (Exception ex) { Error("Не удалось удалить документ: " + ex.Message); }
        }

        public byte[] LoadContent(Document doc)
        {
            var path = FilePath(doc);
            if (path != null && File.Exists(path)) return File.ReadAllBytes(path);
            Error("Документ не найден: " + doc?.Title);
            return new byte[0];
        }

        /// <summary>The folder of a class in an organization's folder; null when there is no such organization.</summary>
        static string ClassFolder(string boxId, string cls, bool create)
        {
            var root = Root;
            if (root == null || string.IsNullOrEmpty(boxId) || !Classes.Contains(cls)) return null;
            var box = Path.Combine(root, Path.GetFileName(boxId));
            if (!Directory.Exists(box)) return null;
            var dir = Path.Combine(box, cls);
            if (create) Directory.CreateDirectory(dir);
            return dir;
        }

        static string FilePath(Document doc)
        {
            if (doc == null || string.IsNullOrEmpty(doc.FileName)) return null;
            var dir = ClassFolder(doc.BoxId, doc.DocumentClass, false);
            return dir == null ? null : Path.Combine(dir, Path.GetFileName(doc.FileName));
        }

        /// <summary>name in dir, or "name (2).ext", "name (3).ext"… when taken.</summary>
        static string FreePath(string dir, string name)
        {
            var path = Path.Combine(dir, name);
            for (int i = 2; File.Exists(path); i++)
                path = Path.Combine(dir, Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + Path.GetExtension(name));
            return path;
        }
    }
}
