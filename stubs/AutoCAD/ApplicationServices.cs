// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.ApplicationServices and .Core): the document
// manager with one empty drawing at start, documents opened from drawing files, and system variables.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager
        {
            get { return Core.Application.DocumentManager; }
        }
    }

    public enum DocumentLockMode
    {
        NotLocked = 0,
        Write = 4
    }

    // 文档锁：未释放的锁让文档一直处于锁定状态
    public class DocumentLock : IDisposable
    {
        private Document document;

        internal DocumentLock(Document document)
        {
            this.document = document;
            document.Locks++;
        }

        public void Dispose()
        {
            if (document != null)
            {
                document.Locks--;
                document = null;
            }
        }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        internal Document Document { get; private set; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class Document
    {
        private readonly Database database;
        private readonly Editor editor;
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal Document(Database database)
        {
            this.database = database;
            database.IsDocumentDatabase = true;
            editor = new Editor(this);
            // Only these four system variables exist in this stub, and any other name makes
            // GetVariable throw ArgumentException; AutoCAD itself has many more, such as OSMODE.
            variables["VIEWCTR"] = new Point3d(6, 4.5, 0);
            variables["VIEWSIZE"] = 9.0;
            variables["SCREENSIZE"] = new Point2d(1024, 768);
            variables["DIMSCALE"] = database.Dimscale;
        }

        public Database Database
        {
            get { return database; }
        }

        public Editor Editor
        {
            get { return editor; }
        }

        public TransactionManager TransactionManager
        {
            get { return database.TransactionManager; }
        }

        internal int Locks;

        public DocumentLock LockDocument()
        {
            return new DocumentLock(this);
        }

        public DocumentLockMode LockMode()
        {
            return Locks > 0 ? DocumentLockMode.Write : DocumentLockMode.NotLocked;
        }

        // 发送到命令行的文字：空格与回车都结束一项输入，如 AutoCAD
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // The activate, wrapUpInactiveDoc and echoCommand flags are ignored and nothing runs
            // here: the words only join one input queue that all documents share, whereas AutoCAD
            // queues the string to run as command-line input after the current command.
            string[] parts = command.Replace("\r", "").Split(' ', '\n');
            int count = command.EndsWith(" ") || command.EndsWith("\n") ? parts.Length - 1 : parts.Length;
            for (int i = 0; i < count; i++)
            {
                Editor.Pending.Enqueue(parts[i]);
            }
        }

        internal object GetVariable(string name)
        {
            object value;
            if (!variables.TryGetValue(name, out value))
            {
                throw new ArgumentException("eInvalidInput: unknown system variable " + name);
            }
            return value;
        }

        internal void SetVariable(string name, object value)
        {
            variables[name] = value;
        }
    }

    public class DocumentCollection
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;

        internal DocumentCollection()
        {
            Reset();
        }

        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentCreated;

        public int Count
        {
            get { return documents.Count; }
        }

        public Document MdiActiveDocument
        {
            get { return active; }
            set
            {
                if (!documents.Contains(value))
                {
                    throw new ArgumentException("eInvalidInput: not an open document");
                }
                if (value == active)
                {
                    return;
                }
                active = value;
                if (DocumentActivated != null)
                {
                    DocumentActivated(this, new DocumentCollectionEventArgs(value));
                }
            }
        }

        // 打开图纸文件并设为当前文档
        public Document Open(string fileName, bool forReadOnly)
        {
            // forReadOnly is ignored here, unlike AutoCAD, which opens the drawing read-only when
            // it is true.
            Database db = new Database(false, false);
            db.ReadDwgFile(fileName, System.IO.FileShare.ReadWrite, true, "");
            Document doc = new Document(db);
            documents.Add(doc);
            if (DocumentCreated != null)
            {
                DocumentCreated(this, new DocumentCollectionEventArgs(doc));
            }
            MdiActiveDocument = doc;
            return doc;
        }

        // 关闭所有图纸，只留一个新的空图纸，如 AutoCAD 刚启动时
        internal void Reset()
        {
            documents.Clear();
            active = new Document(new Database(true, false));
            documents.Add(active);
            DocumentActivated = null;
            DocumentCreated = null;
            Editor.Pending.Clear();
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly DocumentCollection documentManager = new DocumentCollection();

        public static DocumentCollection DocumentManager
        {
            get { return documentManager; }
        }

        public static object GetSystemVariable(string name)
        {
            return documentManager.MdiActiveDocument.GetVariable(name);
        }
    }
}
