// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): symbol tables and their
// records, dictionaries, layouts, groups, materials, image definitions, draw order and XData buffers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTableRecord : DBObject
    {
        private string name = "";

        public string Name
        {
            get { return name; }
            set
            {
                SymbolTable owner = OwnerId.Object as SymbolTable;
                if (owner != null)
                {
                    owner.Rename(name, value, ObjectId);
                }
                name = value;
            }
        }
    }

    // 符号表：按名称（不分大小写）查找记录，保持加入顺序
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        private List<ObjectId> ids = new List<ObjectId>();
        private Dictionary<string, ObjectId> byName = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        internal virtual ObjectId AddRecord(SymbolTableRecord record)
        {
            CheckName(null, record.Name);
            Database.Add(record);
            record.OwnerId = ObjectId;
            ids.Add(record.ObjectId);
            byName[record.Name] = record.ObjectId;
            return record.ObjectId;
        }

        internal void Rename(string oldName, string newName, ObjectId id)
        {
            CheckName(oldName, newName);
            byName.Remove(oldName);
            byName[newName] = id;
        }

        // 新加或改名的记录：名称不能为空，也不能与表中另一记录同名，如 AutoCAD
        private void CheckName(string oldName, string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                throw new InvalidOperationException("eInvalidInput: record has no name");
            }
            if (!string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase) && Has(newName))
            {
                throw new InvalidOperationException("eDuplicateRecordName: " + newName);
            }
        }

        public bool Has(string key)
        {
            ObjectId id;
            return key != null && byName.TryGetValue(key, out id) && !id.IsErased;
        }

        public ObjectId this[string key]
        {
            get
            {
                if (!Has(key))
                {
                    throw new KeyNotFoundException("eKeyNotFound: " + key);
                }
                return byName[key];
            }
        }

        internal IEnumerable<ObjectId> Ids
        {
            get { return ids.Where(id => !id.IsErased); }
        }

        // 如 AutoCAD，遍历时跳过已删除的记录
        public IEnumerator GetEnumerator()
        {
            return Ids.ToList().GetEnumerator();
        }
    }

    public class BlockTable : SymbolTable
    {
        internal BlockTable()
        {
        }

        internal ObjectId Add(BlockTableRecord record)
        {
            return AddRecord(record);
        }
    }

    public class BlockTableRecordEnumerator
    {
        private readonly List<ObjectId> ids;
        private int index = -1;

        internal BlockTableRecordEnumerator(List<ObjectId> ids)
        {
            this.ids = ids;
        }

        public bool MoveNext()
        {
            index++;
            return index < ids.Count;
        }

        public ObjectId Current
        {
            get { return ids[index]; }
        }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        internal const string PaperSpace = "*Paper_Space";

        internal List<ObjectId> EntityIds = new List<ObjectId>();
        internal Point3d Origin;
        internal string XrefPath;
        internal bool IsUnloaded;
        private ObjectId drawOrderTableId;

        internal BlockTableRecord()
        {
        }

        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null)
            {
                throw new InvalidOperationException("eNoDatabase");
            }
            if (entity.Database != null)
            {
                throw new InvalidOperationException("eAlreadyInDb");
            }
            Database.Add(entity);
            entity.OwnerId = ObjectId;
            EntityIds.Add(entity.ObjectId);
            return entity.ObjectId;
        }

        public BlockTableRecordEnumerator GetEnumerator()
        {
            return new BlockTableRecordEnumerator(EntityIds.Where(id => !id.IsErased).ToList());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return EntityIds.Where(id => !id.IsErased).ToList().GetEnumerator();
        }

        public ObjectId DrawOrderTableId
        {
            get
            {
                if (drawOrderTableId.IsNull)
                {
                    drawOrderTableId = Database.Add(new DrawOrderTable { OwnerId = ObjectId });
                }
                return drawOrderTableId;
            }
        }

        public string PathName
        {
            get { return XrefPath ?? ""; }
        }
    }

    public class LayerTable : SymbolTable
    {
        internal LayerTable()
        {
        }

        public ObjectId Add(LayerTableRecord value)
        {
            return AddRecord(value);
        }

        // 没有给线型的新图层为 Continuous，如 AutoCAD
        internal override ObjectId AddRecord(SymbolTableRecord record)
        {
            LayerTableRecord layer = (LayerTableRecord)record;
            LinetypeTable linetypes = (LinetypeTable)Database.Open(Database.LinetypeTableId, false);
            if (layer.LinetypeObjectId.IsNull && linetypes.Has("Continuous"))
            {
                layer.LinetypeObjectId = linetypes["Continuous"];
            }
            return base.AddRecord(record);
        }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        private Color color = Color.FromColorIndex(ColorMethod.ByAci, 7);
        private bool isFrozen;

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public LineWeight LineWeight { get; set; }
        public ObjectId LinetypeObjectId { get; set; }
        public bool IsOff { get; set; }
        public bool IsLocked { get; set; }

        // 冻结当前图层会失败，如 AutoCAD
        public bool IsFrozen
        {
            internal get { return isFrozen; }
            set
            {
                if (value && Database != null && Database.Clayer == ObjectId)
                {
                    throw new InvalidOperationException("eInvalidLayer: the current layer cannot be frozen");
                }
                isFrozen = value;
            }
        }

        public LayerTableRecord()
        {
            LineWeight = LineWeight.ByLineWeightDefault;
        }

        public override void Erase(bool erasing)
        {
            if (erasing && Database != null && (Database.Clayer == ObjectId || Name == "0"))
            {
                throw new InvalidOperationException("eCannotErase: layer " + Name);
            }
            base.Erase(erasing);
        }
    }

    public class LinetypeTable : SymbolTable
    {
        internal LinetypeTable()
        {
        }

        internal ObjectId Add(LinetypeTableRecord value)
        {
            return AddRecord(value);
        }
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
        internal string Comments = "";
        internal List<double> Dashes = new List<double>();

        internal LinetypeTableRecord()
        {
        }
    }

    public class RegAppTable : SymbolTable
    {
        internal RegAppTable()
        {
        }

        public ObjectId Add(RegAppTableRecord value)
        {
            return AddRecord(value);
        }
    }

    public class RegAppTableRecord : SymbolTableRecord
    {
    }

    public class TextStyleTable : SymbolTable
    {
        internal TextStyleTable()
        {
        }

        public ObjectId Add(TextStyleTableRecord value)
        {
            return AddRecord(value);
        }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public double TextSize { internal get; set; }
        public double XScale { internal get; set; }
        public string FileName { internal get; set; }
        public string BigFontFileName { get; set; }

        public TextStyleTableRecord()
        {
            XScale = 1;
            FileName = "";
            BigFontFileName = "";
        }
    }

    public class ViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { internal get; set; }
        public double Height { internal get; set; }
        public double Width { internal get; set; }
        public bool IsPaperspaceView { internal get; set; }
        public Vector3d ViewDirection { internal get; set; }
    }

    public struct DBDictionaryEntry
    {
        private readonly string key;
        private readonly ObjectId value;

        internal DBDictionaryEntry(string key, ObjectId value)
        {
            this.key = key;
            this.value = value;
        }

        public string Key
        {
            get { return key; }
        }

        public ObjectId Value
        {
            get { return value; }
        }
    }

    public class DBDictionary : DBObject, IEnumerable
    {
        private Dictionary<string, ObjectId> entries = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        internal DBDictionary()
        {
        }

        public bool Contains(string entryName)
        {
            ObjectId id;
            return entries.TryGetValue(entryName, out id) && !id.IsErased;
        }

        public ObjectId GetAt(string entryName)
        {
            if (!Contains(entryName))
            {
                throw new KeyNotFoundException("eKeyNotFound: " + entryName);
            }
            return entries[entryName];
        }

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            ObjectId id = Database.Add(newValue);
            newValue.OwnerId = ObjectId;
            entries[searchKey] = id;
            return id;
        }

        public IEnumerator GetEnumerator()
        {
            return entries.Where(e => !e.Value.IsErased).Select(e => new DBDictionaryEntry(e.Key, e.Value)).ToList().GetEnumerator();
        }
    }

    // 绘图次序：记下块中实体的显示先后，前置的排在最后
    public class DrawOrderTable : DBObject
    {
        private List<ObjectId> order = new List<ObjectId>();

        internal DrawOrderTable()
        {
        }

        internal List<ObjectId> Order
        {
            get
            {
                BlockTableRecord btr = (BlockTableRecord)OwnerId.Object;
                List<ObjectId> current = order.Where(id => btr.EntityIds.Contains(id) && !id.IsErased).ToList();
                current.AddRange(btr.EntityIds.Where(id => !current.Contains(id) && !id.IsErased));
                return current;
            }
        }

        public void MoveToTop(ObjectIdCollection objectIds)
        {
            List<ObjectId> list = Order;
            List<ObjectId> moved = list.Where(objectIds.Contains).ToList();
            order = list.Where(id => !objectIds.Contains(id)).Concat(moved).ToList();
        }

        public void MoveToBottom(ObjectIdCollection objectIds)
        {
            List<ObjectId> list = Order;
            List<ObjectId> moved = list.Where(objectIds.Contains).ToList();
            order = moved.Concat(list.Where(id => !objectIds.Contains(id))).ToList();
        }
    }

    public class Layout : DBObject
    {
        internal string LayoutName;

        internal Layout()
        {
        }

        public ObjectId BlockTableRecordId { get; internal set; }
    }

    public class LayoutManager
    {
        private static readonly LayoutManager current = new LayoutManager();

        internal LayoutManager()
        {
        }

        public static LayoutManager Current
        {
            get { return current; }
        }

        public string CurrentLayout
        {
            // AutoCAD returns the name of the layout that is actually active, but this stub gives
            // the fixed name Layout1 for any paper space layout and Model whenever the working
            // database's TileMode is on.
            get { return HostApplicationServices.WorkingDatabase.TileMode ? "Model" : "Layout1"; }
        }

        public ObjectId GetLayoutId(string name)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            return ((DBDictionary)Database.Open(db.LayoutDictionaryId, false)).GetAt(name);
        }
    }

    public class Group : DBObject
    {
        private List<ObjectId> entityIds = new List<ObjectId>();

        /// <summary>
        /// Both arguments are ignored in this stub, while AutoCAD's Group keeps the description and
        /// the selectable flag it is given.
        /// </summary>
        public Group(string grpDesc, bool selectable)
        {
        }

        // 加入成员时在成员上记下本组（持久反应器），如 AutoCAD
        public void Append(ObjectId id)
        {
            if (ObjectId.IsNull)
            {
                throw new InvalidOperationException("eNoDatabase: add the group to the group dictionary first");
            }
            entityIds.Add(id);
            DBObject member = Database.Open(id, false);
            if (!member.Reactors.Contains(ObjectId))
            {
                member.Reactors.Add(ObjectId);
            }
        }

        public ObjectId[] GetAllEntityIds()
        {
            return entityIds.Where(id => !id.IsErased).ToArray();
        }
    }

    public class Material : DBObject
    {
        public string Name { get; set; }
        public Autodesk.AutoCAD.GraphicsInterface.MaterialDiffuseComponent Diffuse { internal get; set; }
        public Autodesk.AutoCAD.GraphicsInterface.MaterialColor Ambient { internal get; set; }
        public Autodesk.AutoCAD.GraphicsInterface.MaterialSpecularComponent Specular { internal get; set; }
        public Autodesk.AutoCAD.GraphicsInterface.Mode Mode { internal get; set; }
    }

    public class RasterImageDef : DBObject
    {
        internal const string DictionaryKey = "ACAD_IMAGE_DICT";

        public string SourceFileName { internal get; set; }
        public bool ImageModified { internal get; set; }
        public Unit ResolutionUnits { internal get; set; }
        internal bool IsLoaded { get; private set; }
        internal int PixelWidth { get; private set; }
        internal int PixelHeight { get; private set; }

        public static ObjectId GetImageDictionary(Database database)
        {
            DBDictionary named = (DBDictionary)Database.Open(database.NamedObjectsDictionaryId, false);
            return named.Contains(DictionaryKey) ? named.GetAt(DictionaryKey) : ObjectId.Null;
        }

        public static ObjectId CreateImageDictionary(Database database)
        {
            ObjectId existing = GetImageDictionary(database);
            if (!existing.IsNull)
            {
                return existing;
            }
            return ((DBDictionary)Database.Open(database.NamedObjectsDictionaryId, false)).SetAt(DictionaryKey, new DBDictionary());
        }

        // 读出图像的像素尺寸
        public void Load()
        {
            using (System.IO.FileStream file = System.IO.File.OpenRead(SourceFileName))
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(file))
            {
                PixelWidth = image.Width;
                PixelHeight = image.Height;
            }
            IsLoaded = true;
        }
    }

    public class Xrecord : DBObject
    {
    }

    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        Text = 1,
        BlockName = 2,
        LayerName = 8,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002,
        ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004,
        ExtendedDataHandle = 1005,
        ExtendedDataXCoordinate = 1010,
        ExtendedDataWorldXCoordinate = 1011,
        ExtendedDataWorldXYZ = 1011,
        ExtendedDataWorldXDisp = 1012,
        ExtendedDataWorldXDir = 1013,
        ExtendedDataReal = 1040,
        ExtendedDataDist = 1041,
        ExtendedDataScale = 1042,
        ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071
    }

    public struct TypedValue
    {
        private readonly short typeCode;
        private readonly object value;

        public TypedValue(int typeCode, object value)
        {
            this.typeCode = (short)typeCode;
            this.value = value;
        }

        public short TypeCode
        {
            get { return typeCode; }
        }

        public object Value
        {
            get { return value; }
        }

        public override string ToString()
        {
            return "(" + typeCode + "," + value + ")";
        }
    }

    public class ResultBufferEnumerator
    {
        private readonly TypedValue[] values;
        private int index = -1;

        internal ResultBufferEnumerator(TypedValue[] values)
        {
            this.values = values;
        }

        public bool MoveNext()
        {
            index++;
            return index < values.Length;
        }

        public TypedValue Current
        {
            get { return values[index]; }
        }
    }

    public class ResultBuffer : IEnumerable
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer()
        {
        }

        public ResultBuffer(params TypedValue[] values)
        {
            this.values.AddRange(values);
        }

        internal void Add(TypedValue value)
        {
            values.Add(value);
        }

        public TypedValue[] AsArray()
        {
            return values.ToArray();
        }

        public ResultBufferEnumerator GetEnumerator()
        {
            return new ResultBufferEnumerator(values.ToArray());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }
    }
}
