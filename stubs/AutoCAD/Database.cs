// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): the drawing database,
// its object ids and handles, and transactions that undo what they changed when not committed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2
    }

    public enum DwgVersion
    {
        AC1009 = 16,
        AC1015 = 23,
        AC1800 = 25,
        AC1021 = 27,
        AC1024 = 29,
        AC1027 = 31,
        AC1032 = 33
    }

    public struct Handle
    {
        private readonly long value;

        public Handle(long value)
        {
            this.value = value;
        }

        internal long Value
        {
            get { return value; }
        }

        public override string ToString()
        {
            return value.ToString("X");
        }
    }

    public struct ObjectId
    {
        private readonly Database database;
        private readonly long handle;

        internal ObjectId(Database database, long handle)
        {
            this.database = database;
            this.handle = handle;
        }

        public static ObjectId Null
        {
            get { return new ObjectId(); }
        }

        public bool IsNull
        {
            get { return database == null; }
        }

        public bool IsValid
        {
            get { return database != null && database.Lookup(handle) != null; }
        }

        public bool IsErased
        {
            get { DBObject obj = Object; return obj != null && obj.IsErased; }
        }

        public bool IsEffectivelyErased
        {
            get
            {
                DBObject obj = Object;
                return obj != null && (obj.IsErased || (!obj.OwnerId.IsNull && obj.OwnerId.IsEffectivelyErased));
            }
        }

        public long OldId
        {
            get { return database == null ? 0 : handle; }
        }

        internal Database Database
        {
            get { return database; }
        }

        internal Handle Handle
        {
            get { return new Handle(handle); }
        }

        internal DBObject Object
        {
            get { return database == null ? null : database.Lookup(handle); }
        }

        public DBObject GetObject(OpenMode mode)
        {
            return GetObject(mode, false);
        }

        /// <summary>
        /// With no active transaction this stub opens the object directly. In AutoCAD,
        /// ObjectId.GetObject works only through the top transaction and throws
        /// eNoActiveTransactions when there is none.
        /// </summary>
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            Transaction top = database == null ? null : database.TransactionManager.TopTransaction;
            if (top != null)
            {
                return top.GetObject(this, mode, openErased);
            }
            return Database.Open(this, mode, openErased);
        }

        public static bool operator ==(ObjectId a, ObjectId b)
        {
            return a.database == b.database && a.handle == b.handle;
        }

        public static bool operator !=(ObjectId a, ObjectId b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId && this == (ObjectId)obj;
        }

        public override int GetHashCode()
        {
            return handle.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + handle + ")";
        }
    }

    public class ObjectIdCollection : IEnumerable
    {
        private readonly List<ObjectId> items = new List<ObjectId>();

        public ObjectIdCollection()
        {
        }

        internal ObjectIdCollection(IEnumerable<ObjectId> ids)
        {
            items.AddRange(ids);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ObjectId this[int index]
        {
            get { return items[index]; }
        }

        public int Add(ObjectId id)
        {
            items.Add(id);
            return items.Count - 1;
        }

        public void Clear()
        {
            items.Clear();
        }

        internal bool Contains(ObjectId id)
        {
            return items.Contains(id);
        }

        internal void Remove(ObjectId id)
        {
            items.Remove(id);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class DBObjectCollection : IEnumerable
    {
        private readonly List<DBObject> items = new List<DBObject>();

        public int Count
        {
            get { return items.Count; }
        }

        public DBObject this[int index]
        {
            get { return items[index]; }
        }

        public int Add(DBObject value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class DBObject : Autodesk.AutoCAD.GraphicsInterface.Drawable, IDisposable
    {
        private ResultBuffer xdata;

        internal DBObject()
        {
        }

        internal Database Database { get; set; }
        internal long HandleValue { get; set; }
        internal ObjectId OwnerId { get; set; }
        internal bool IsErased { get; set; }
        internal List<ObjectId> Reactors = new List<ObjectId>();

        public ObjectId ObjectId
        {
            get { return Database == null ? ObjectId.Null : new ObjectId(Database, HandleValue); }
        }

        public ObjectId Id
        {
            get { return ObjectId; }
        }

        public ResultBuffer XData
        {
            get { return xdata == null ? null : new ResultBuffer(xdata.AsArray()); }
            set { SetXData(value); }
        }

        // 按应用名合并扩展数据：写入的每个应用替换它原有的那一段，值只有应用名时删除该段，如 AutoCAD
        private void SetXData(ResultBuffer value)
        {
            if (value == null)
            {
                return;
            }
            List<List<TypedValue>> groups = Groups(xdata);
            foreach (List<TypedValue> group in Groups(value))
            {
                string app = Convert.ToString(group[0].Value);
                if (Database != null && !Database.HasRegApp(app))
                {
                    throw new InvalidOperationException("eRegappIdNotFound: " + app);
                }
                int at = groups.FindIndex(g => string.Equals(Convert.ToString(g[0].Value), app, StringComparison.OrdinalIgnoreCase));
                if (at >= 0)
                {
                    groups.RemoveAt(at);
                }
                if (group.Count > 1)
                {
                    groups.Add(group);
                }
            }
            xdata = groups.Count == 0 ? null : new ResultBuffer(groups.SelectMany(g => g).ToArray());
        }

        private static List<List<TypedValue>> Groups(ResultBuffer buffer)
        {
            List<List<TypedValue>> groups = new List<List<TypedValue>>();
            if (buffer == null)
            {
                return groups;
            }
            foreach (TypedValue value in buffer.AsArray())
            {
                if (value.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                {
                    groups.Add(new List<TypedValue>());
                }
                if (groups.Count == 0)
                {
                    throw new InvalidOperationException("eBadDxfSequence: extended data must start with an application name (1001)");
                }
                groups[groups.Count - 1].Add(value);
            }
            return groups;
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            List<TypedValue> group = Groups(xdata).FirstOrDefault(g => string.Equals(Convert.ToString(g[0].Value), applicationName, StringComparison.OrdinalIgnoreCase));
            return group == null ? null : new ResultBuffer(group.ToArray());
        }

        /// <summary>
        /// Does nothing in this stub. Open modes are not tracked here, so an object opened for read
        /// can be changed anyway. AutoCAD upgrades a read-opened object to write here and refuses
        /// changes to objects not open for write.
        /// </summary>
        public void UpgradeOpen()
        {
        }

        /// <summary>
        /// Does nothing in this stub, unlike AutoCAD, which lowers the object's open mode from
        /// write back to read.
        /// </summary>
        public void DowngradeOpen()
        {
        }

        public void Erase()
        {
            Erase(true);
        }

        public virtual void Erase(bool erasing)
        {
            if (erasing && IsErased)
            {
                throw new InvalidOperationException("eWasErased");
            }
            IsErased = erasing;
        }

        public ObjectIdCollection GetPersistentReactorIds()
        {
            return new ObjectIdCollection(Reactors);
        }

        public virtual object Clone()
        {
            return Detached();
        }

        // 不在任何图中的副本，不带附属对象（属性参照、顶点）：块的深复制另行复制附属对象
        internal DBObject Detached()
        {
            DBObject copy = Copy();
            copy.Database = null;
            copy.HandleValue = 0;
            copy.OwnerId = ObjectId.Null;
            copy.IsErased = false;
            copy.Reactors = new List<ObjectId>();
            return copy;
        }

        // 把同类型的另一对象的内容复制过来；本对象的 id、拥有者与扩展数据不变
        public void CopyFrom(DBObject other)
        {
            if (other.GetType() != GetType())
            {
                throw new ArgumentException("eWrongObjectType");
            }
            DBObject copy = other.Copy();
            foreach (FieldInfo f in Snapshots.Fields(GetType()).Where(f => f.DeclaringType != typeof(DBObject)))
            {
                f.SetValue(this, f.GetValue(copy));
            }
        }

        // 各字段的副本，集合字段另行复制：Clone 与事务的还原点都由此而来
        internal DBObject Copy()
        {
            DBObject copy = (DBObject)MemberwiseClone();
            Snapshots.DeepCopyCollections(copy);
            return copy;
        }

        /// <summary>
        /// Empty in this stub. In AutoCAD, disposing closes an object opened without a transaction
        /// and frees an object that was never added to a database.
        /// </summary>
        public void Dispose()
        {
        }
    }

    // 事务的还原点：打开对象时记下它各字段的副本，集合字段另行复制
    internal static class Snapshots
    {
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return f;
                }
            }
        }

        internal static void DeepCopyCollections(object obj)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                object value = f.GetValue(obj);
                if (value == null || f.IsInitOnly && !(value is IList || value is IDictionary))
                {
                    continue;
                }
                Type t = value.GetType();
                if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
                {
                    object copy = t.GetGenericTypeDefinition() == typeof(List<>)
                        ? Activator.CreateInstance(t, value)
                        : Activator.CreateInstance(t, value, t.GetProperty("Comparer").GetValue(value));
                    f.SetValue(obj, copy);
                }
            }
        }

        internal static void Restore(DBObject obj, object snapshot)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                f.SetValue(obj, f.GetValue(snapshot));
            }
        }
    }

    public class Transaction : IDisposable
    {
        private readonly TransactionManager manager;
        private readonly Dictionary<DBObject, object> snapshots = new Dictionary<DBObject, object>();
        private readonly HashSet<DBObject> created = new HashSet<DBObject>();
        private bool ended;

        internal Transaction(TransactionManager manager)
        {
            this.manager = manager;
        }

        public TransactionManager TransactionManager
        {
            get { return manager; }
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return GetObject(id, mode, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            DBObject obj = Database.Open(id, mode, openErased);
            Track(obj);
            return obj;
        }

        internal void Track(DBObject obj)
        {
            if (!snapshots.ContainsKey(obj) && !created.Contains(obj))
            {
                snapshots[obj] = obj.Copy();
            }
        }

        /// <summary>
        /// Passing false is ignored in this stub, whereas AutoCAD then removes the object from the
        /// transaction.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
            {
                created.Add(obj);
            }
        }

        public void Commit()
        {
            if (ended)
            {
                return;
            }
            ended = true;
            Transaction outer = manager.Pop(this);
            if (outer != null)
            {
                foreach (KeyValuePair<DBObject, object> pair in snapshots)
                {
                    if (!outer.snapshots.ContainsKey(pair.Key) && !outer.created.Contains(pair.Key))
                    {
                        outer.snapshots[pair.Key] = pair.Value;
                    }
                }
                outer.created.UnionWith(created);
            }
        }

        public void Abort()
        {
            if (ended)
            {
                return;
            }
            ended = true;
            manager.Pop(this);
            foreach (KeyValuePair<DBObject, object> pair in snapshots)
            {
                Snapshots.Restore(pair.Key, pair.Value);
            }
            foreach (DBObject obj in created)
            {
                if (obj.Database != null)
                {
                    obj.Database.Forget(obj);
                }
            }
        }

        public void Dispose()
        {
            Abort();
        }
    }

    public class TransactionManager
    {
        private readonly Database database;
        private readonly List<Transaction> stack = new List<Transaction>();

        internal TransactionManager(Database database)
        {
            this.database = database;
        }

        public Transaction TopTransaction
        {
            get { return stack.Count == 0 ? null : stack[stack.Count - 1]; }
        }

        public Transaction StartTransaction()
        {
            Transaction t = new Transaction(this);
            stack.Add(t);
            return t;
        }

        internal Transaction Pop(Transaction t)
        {
            stack.Remove(t);
            return TopTransaction;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return id.GetObject(mode, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            return id.GetObject(mode, openErased);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (TopTransaction != null)
            {
                TopTransaction.AddNewlyCreatedDBObject(obj, add);
            }
        }
    }

    public static class HostApplicationServices
    {
        /// <summary>
        /// This stub always returns the active document's database and has no setter. In AutoCAD
        /// the working database can be set to a different database.
        /// </summary>
        public static Database WorkingDatabase
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database; }
        }
    }

    public class Database : IDisposable
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long nextHandle = 1;
        private readonly TransactionManager transactionManager;

        public Database()
            : this(true, false)
        {
        }

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            transactionManager = new TransactionManager(this);
            BlockTableId = Add(new BlockTable());
            LayerTableId = Add(new LayerTable());
            LinetypeTableId = Add(new LinetypeTable());
            TextStyleTableId = Add(new TextStyleTable());
            RegAppTableId = Add(new RegAppTable());
            NamedObjectsDictionaryId = Add(new DBDictionary());
            GroupDictionaryId = AddNamed("ACAD_GROUP", new DBDictionary());
            MaterialDictionaryId = AddNamed("ACAD_MATERIAL", new DBDictionary());
            LayoutDictionaryId = AddNamed("ACAD_LAYOUT", new DBDictionary());
            if (buildDefaultDrawing)
            {
                BuildDefaults();
            }
        }

        // 新图纸的默认内容：0 图层、线型 ByBlock/ByLayer/Continuous、Standard 字体、ACAD 应用、模型与图纸空间及其布局
        internal void BuildDefaults()
        {
            LinetypeTable linetypes = (LinetypeTable)Open(LinetypeTableId, false);
            foreach (string name in new[] { "ByBlock", "ByLayer", "Continuous" })
            {
                linetypes.Add(new LinetypeTableRecord { Name = name });
            }
            LayerTable layers = (LayerTable)Open(LayerTableId, false);
            Clayer = layers.Add(new LayerTableRecord { Name = "0", LinetypeObjectId = linetypes["Continuous"] });
            ((TextStyleTable)Open(TextStyleTableId, false)).Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt", XScale = 1 });
            ((RegAppTable)Open(RegAppTableId, false)).Add(new RegAppTableRecord { Name = "ACAD" });
            BlockTable blocks = (BlockTable)Open(BlockTableId, false);
            DBDictionary layouts = (DBDictionary)Open(LayoutDictionaryId, false);
            ObjectId model = blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            ObjectId paper = blocks.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            layouts.SetAt("Model", new Layout { LayoutName = "Model", BlockTableRecordId = model });
            layouts.SetAt("Layout1", new Layout { LayoutName = "Layout1", BlockTableRecordId = paper });
        }

        private ObjectId AddNamed(string key, DBObject value)
        {
            return ((DBDictionary)Open(NamedObjectsDictionaryId, false)).SetAt(key, value);
        }

        internal ObjectId Add(DBObject obj)
        {
            if (obj.Database == this)
            {
                return obj.ObjectId;
            }
            if (obj.Database != null)
            {
                throw new InvalidOperationException("eAlreadyInDb");
            }
            obj.Database = this;
            obj.HandleValue = nextHandle++;
            objects[obj.HandleValue] = obj;
            Transaction top = transactionManager.TopTransaction;
            if (top != null)
            {
                top.AddNewlyCreatedDBObject(obj, true);
            }
            return obj.ObjectId;
        }

        // 读图时保留文件里的句柄
        internal ObjectId AddWithHandle(DBObject obj, long handle)
        {
            if (handle <= 0 || objects.ContainsKey(handle))
            {
                return Add(obj);
            }
            obj.Database = this;
            obj.HandleValue = handle;
            objects[handle] = obj;
            nextHandle = Math.Max(nextHandle, handle + 1);
            return obj.ObjectId;
        }

        internal void Forget(DBObject obj)
        {
            objects.Remove(obj.HandleValue);
            BlockTableRecord btr = obj.OwnerId.Object as BlockTableRecord;
            if (btr != null)
            {
                btr.EntityIds.Remove(obj.ObjectId);
            }
            obj.Database = null;
        }

        internal DBObject Lookup(long handle)
        {
            DBObject obj;
            return objects.TryGetValue(handle, out obj) ? obj : null;
        }

        internal static DBObject Open(ObjectId id, bool openErased)
        {
            DBObject obj = id.Object;
            if (obj == null)
            {
                throw new InvalidOperationException(id.IsNull ? "eNullObjectId" : "eInvalidInput: unknown object id");
            }
            if (obj.IsErased && !openErased)
            {
                throw new InvalidOperationException("eWasErased");
            }
            return obj;
        }

        // 锁定图层上的实体不能以写方式打开，如 AutoCAD
        internal static DBObject Open(ObjectId id, OpenMode mode, bool openErased)
        {
            DBObject obj = Open(id, openErased);
            if (mode == OpenMode.ForWrite && obj is Entity && EditorInput.Selector.LayerOf(id.Database, id).IsLocked)
            {
                throw new InvalidOperationException("eOnLockedLayer");
            }
            return obj;
        }

        internal IEnumerable<DBObject> Objects
        {
            get { return objects.Values; }
        }

        internal bool HasRegApp(string name)
        {
            return ((RegAppTable)Open(RegAppTableId, false)).Has(name);
        }

        internal string FileName { get; set; }
        internal bool IsDocumentDatabase { get; set; }
        internal ObjectId NamedObjectsDictionaryId { get; private set; }
        internal ObjectId LayoutDictionaryId { get; private set; }

        internal BlockTableRecord CurrentSpace
        {
            get { return Space(!TileMode); }
        }

        internal BlockTableRecord Space(bool paper)
        {
            BlockTable blocks = (BlockTable)Open(BlockTableId, false);
            return (BlockTableRecord)Open(blocks[paper ? BlockTableRecord.PaperSpace : BlockTableRecord.ModelSpace], false);
        }

        public TransactionManager TransactionManager
        {
            get { return transactionManager; }
        }

        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        public ObjectId GroupDictionaryId { get; private set; }
        public ObjectId MaterialDictionaryId { get; private set; }
        public ObjectId Clayer { get; set; }

        // 标注比例：文件头的 $DIMSCALE，文档的系统变量 DIMSCALE 由此开始
        internal double Dimscale { get; set; } = 1;

        private bool tileMode = true;

        public bool TileMode
        {
            get { return tileMode; }
            internal set { tileMode = value; }
        }

        /// <summary>
        /// Fixed to the world X axis here, and Ucsydir to the world Y axis. AutoCAD reports the
        /// axes of the drawing's current UCS.
        /// </summary>
        public Vector3d Ucsxdir
        {
            get { return Vector3d.XAxis; }
        }

        public Vector3d Ucsydir
        {
            get { return Vector3d.YAxis; }
        }

        private Point3d extmin = new Point3d(1e20, 1e20, 1e20);
        private Point3d extmax = new Point3d(-1e20, -1e20, -1e20);

        public Point3d Extmin
        {
            get { return extmin; }
        }

        public Point3d Extmax
        {
            get { return extmax; }
        }

        private Point2d limmin = new Point2d(0, 0);
        private Point2d limmax = new Point2d(12, 9);

        /// <summary>
        /// Limits are fixed at 0,0 to 12,9 with no setters in this stub, while AutoCAD lets Limmin
        /// and Limmax be set.
        /// </summary>
        public Point2d Limmin
        {
            get { return limmin; }
        }

        public Point2d Limmax
        {
            get { return limmax; }
        }

        // 按当前空间实体的几何范围重算 Extmin/Extmax；无实体时恢复为空范围
        public void UpdateExt(bool bBestFit)
        {
            double[] min = { 1e20, 1e20, 1e20 };
            double[] max = { -1e20, -1e20, -1e20 };
            foreach (ObjectId id in CurrentSpace.EntityIds)
            {
                Entity ent = id.Object as Entity;
                if (ent == null || ent.IsErased)
                {
                    continue;
                }
                Extents3d ext;
                try
                {
                    ext = ent.GeometricExtents;
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                min = new[] { Math.Min(min[0], ext.MinPoint.X), Math.Min(min[1], ext.MinPoint.Y), Math.Min(min[2], ext.MinPoint.Z) };
                max = new[] { Math.Max(max[0], ext.MaxPoint.X), Math.Max(max[1], ext.MaxPoint.Y), Math.Max(max[2], ext.MaxPoint.Z) };
            }
            extmin = new Point3d(min[0], min[1], min[2]);
            extmax = new Point3d(max[0], max[1], max[2]);
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            // 活动图纸的数据库归文档所有，代码里 using 它时并不真正关闭
            if (!IsDocumentDatabase)
            {
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Reads the file through DxfReader and ignores the share option, code-page conversion flag
        /// and password, which AutoCAD uses when it opens a DWG.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare shareOption, bool allowCPConversion, string password)
        {
            DxfReader.Read(this, fileName);
        }

        /// <summary>
        /// Empty in this stub. AutoCAD loads every object of the read file into memory here and
        /// closes the file when asked to.
        /// </summary>
        public void CloseInput(bool closeFile)
        {
        }

        /// <summary>
        /// Ignores createIfNotFound and identifier and throws for an unknown handle. AutoCAD
        /// creates an id for such a handle when createIfNotFound is true.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            DBObject obj = Lookup(objHandle.Value);
            if (obj == null)
            {
                throw new InvalidOperationException("eUnknownHandle");
            }
            return obj.ObjectId;
        }

        public IEnumerable<DwgVersion> GetSupportedDxfOutVersions()
        {
            return (DwgVersion[])Enum.GetValues(typeof(DwgVersion));
        }

        // R12（AC1009）只能输出为 DXF，不能保存为 DWG
        public IEnumerable<DwgVersion> GetSupportedSaveVersions()
        {
            return ((DwgVersion[])Enum.GetValues(typeof(DwgVersion))).Where(v => v != DwgVersion.AC1009);
        }

        // 去掉集合中仍被引用的对象，只留下可以清理的
        public void Purge(ObjectIdCollection ids)
        {
            foreach (ObjectId id in ids.Cast<ObjectId>().ToList())
            {
                if (IsReferenced(id))
                {
                    ids.Remove(id);
                }
            }
        }

        private bool IsReferenced(ObjectId id)
        {
            DBObject target = id.Object;
            if (target == null)
            {
                return false;
            }
            if (id == Clayer)
            {
                return true;
            }
            LayerTableRecord layer = target as LayerTableRecord;
            if (layer != null && (layer.Name == "0" || layer.Name.Equals("Defpoints", StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            BlockTableRecord block = target as BlockTableRecord;
            if (block != null && block.Name.StartsWith("*"))
            {
                return true;
            }
            foreach (DBObject obj in objects.Values)
            {
                if (obj.IsErased)
                {
                    continue;
                }
                Entity ent = obj as Entity;
                if (ent != null && (ent.LayerId == id || ent.LinetypeId == id || ent.References(id)))
                {
                    return true;
                }
                LayerTableRecord ltr = obj as LayerTableRecord;
                if (ltr != null && ltr.LinetypeObjectId == id)
                {
                    return true;
                }
            }
            return false;
        }

        public void LoadLineTypeFile(string linetypeName, string fileName)
        {
            LinetypeFile.Load(this, linetypeName, fileName);
        }

        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            return BlockCopier.Insert(this, blockName, dataBase);
        }

        public ObjectId AttachXref(string fileName, string blockName)
        {
            return BlockCopier.AttachXref(this, fileName, blockName);
        }

        public void UnloadXrefs(ObjectIdCollection xrefBlockIds)
        {
            foreach (ObjectId id in xrefBlockIds)
            {
                BlockTableRecord btr = (BlockTableRecord)Open(id, false);
                btr.IsUnloaded = true;
            }
        }

        public void DetachXref(ObjectId xrefId)
        {
            BlockCopier.DetachXref(this, xrefId);
        }
    }
}
