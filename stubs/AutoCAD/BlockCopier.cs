// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): blocks copied from other drawings, and xrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Copies entities between drawings to build a block definition or attach an xref, and detaches
    /// an xref along with its block references and its "name|…" symbols. Insert and AttachXref both
    /// create or empty a block record, then one Copier deep-copies the source model space into it.
    /// Each copy is registered in a source-to-target id map, and nested blocks, layers, linetypes,
    /// text styles and registered apps are brought over by name when first met. A final pass
    /// rewrites each copy's ObjectId fields through the map and drops list entries it cannot map.
    /// Touch registers each changed object with the target's top transaction, if one is open.
    /// </summary>
    internal static class BlockCopier
    {
        // Database.Insert：源图模型空间的实体复制成目标图中名为 blockName 的块定义（同名块被重定义），
        // 实体用到的块、图层、线型、字体样式和应用名按名称带过来，目标图已有同名的则沿用目标图的
        internal static ObjectId Insert(Database target, string blockName, Database source)
        {
            BlockTable blocks = (BlockTable)Touch(target, target.BlockTableId.Object);
            BlockTableRecord block;
            if (blocks.Has(blockName))
            {
                block = (BlockTableRecord)Touch(target, blocks[blockName].Object);
                foreach (ObjectId id in block.EntityIds.Where(e => !e.IsErased))
                {
                    Touch(target, id.Object).Erase();
                }
                block.EntityIds = new List<ObjectId>();
            }
            else
            {
                block = new BlockTableRecord { Name = blockName };
                blocks.Add(block);
            }
            new Copier(target, source, null).Fill(block);
            return block.ObjectId;
        }

        // 附着外部参照：块定义记下文件路径，并载入该图的模型空间；其图层、线型等以“块名|名称”带入。
        // 文件不存在时参照仍附着，只是未解析（块定义为空），如 AutoCAD 的“未找到”参照
        internal static ObjectId AttachXref(Database target, string fileName, string blockName)
        {
            BlockTable blocks = (BlockTable)Touch(target, target.BlockTableId.Object);
            if (blocks.Has(blockName))
            {
                BlockTableRecord existing = (BlockTableRecord)blocks[blockName].Object;
                if (existing.XrefPath != null && string.Equals(existing.XrefPath, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    return existing.ObjectId;
                }
                throw new InvalidOperationException("eDuplicateRecordName: " + blockName);
            }
            BlockTableRecord block = new BlockTableRecord { Name = blockName, XrefPath = fileName };
            blocks.Add(block);
            if (File.Exists(fileName))
            {
                Database source = new Database(false, true);
                source.ReadDwgFile(fileName, FileShare.ReadWrite, true, "");
                new Copier(target, source, blockName).Fill(block);
            }
            return block.ObjectId;
        }

        // 拆离外部参照：删去参照块定义、它的全部块参照，以及依赖于它的“块名|…”符号
        internal static void DetachXref(Database target, ObjectId xrefId)
        {
            BlockTableRecord block = xrefId.Object as BlockTableRecord;
            if (block == null || block.IsErased || block.XrefPath == null)
            {
                throw new InvalidOperationException("eNotAnXref");
            }
            string prefix = block.Name + "|";
            List<BlockTableRecord> gone = new List<BlockTableRecord> { block };
            foreach (ObjectId tableId in new[] { target.BlockTableId, target.LayerTableId, target.LinetypeTableId, target.TextStyleTableId })
            {
                foreach (ObjectId id in ((SymbolTable)tableId.Object).Ids.ToList())
                {
                    SymbolTableRecord record = (SymbolTableRecord)id.Object;
                    if (record.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && id != target.Clayer)
                    {
                        if (record is BlockTableRecord)
                        {
                            gone.Add((BlockTableRecord)record);
                        }
                        else
                        {
                            Touch(target, record).Erase();
                        }
                    }
                }
            }
            HashSet<ObjectId> ids = new HashSet<ObjectId>(gone.Select(b => b.ObjectId));
            foreach (DBObject obj in target.Objects.ToList())
            {
                BlockReference reference = obj as BlockReference;
                if (!obj.IsErased && (ids.Contains(obj.OwnerId) || (reference != null && ids.Contains(reference.BlockTableRecord))))
                {
                    Touch(target, obj).Erase();
                }
            }
            foreach (BlockTableRecord b in gone)
            {
                Touch(target, b).Erase();
            }
        }

        // 在目标图的当前事务中记下要改的对象，事务放弃时还原
        private static DBObject Touch(Database target, DBObject obj)
        {
            Transaction top = target.TransactionManager.TopTransaction;
            if (top != null)
            {
                top.Track(obj);
            }
            return obj;
        }

        // 一次深复制：源对象 id 到目标对象 id 的对照表，复制完再把副本里指向源图的 id 换成对照的目标 id
        private sealed class Copier
        {
            private static readonly string[] Shared = { "0", "Defpoints", "ByLayer", "ByBlock", "Continuous" };
            private readonly Database target;
            private readonly Database source;
            private readonly string prefix;
            private readonly Dictionary<ObjectId, ObjectId> map = new Dictionary<ObjectId, ObjectId>();
            private readonly Dictionary<ObjectId, ObjectId> tables = new Dictionary<ObjectId, ObjectId>();
            private readonly List<DBObject> copies = new List<DBObject>();
            private readonly ILookup<ObjectId, DBObject> children;

            internal Copier(Database target, Database source, string prefix)
            {
                this.target = target;
                this.source = source;
                this.prefix = prefix;
                tables[source.LayerTableId] = target.LayerTableId;
                tables[source.LinetypeTableId] = target.LinetypeTableId;
                tables[source.TextStyleTableId] = target.TextStyleTableId;
                tables[source.RegAppTableId] = target.RegAppTableId;
                children = source.Objects.Where(o => !o.IsErased).ToLookup(o => o.OwnerId);
            }

            internal void Fill(BlockTableRecord block)
            {
                Fill(source.Space(false), block);
                for (int i = 0; i < copies.Count; i++)
                {
                    Remap(copies[i]);
                }
            }

            private void Fill(BlockTableRecord from, BlockTableRecord to)
            {
                map[from.ObjectId] = to.ObjectId;
                foreach (ObjectId id in from.EntityIds)
                {
                    Entity ent = id.Object as Entity;
                    if (ent != null && !ent.IsErased)
                    {
                        to.EntityIds.Add(Clone(ent).ObjectId);
                    }
                }
            }

            // 复制对象及其附属对象（属性参照、顶点）；属主 id 稍后换成目标的
            private DBObject Clone(DBObject obj)
            {
                DBObject copy = obj.Detached();
                copy.OwnerId = obj.OwnerId;
                target.Add(copy);
                map[obj.ObjectId] = copy.ObjectId;
                copies.Add(copy);
                foreach (DBObject child in children[obj.ObjectId])
                {
                    Clone(child);
                }
                Entity ent = copy as Entity;
                if (ent != null)
                {
                    ent.SetLayerName(NameIn(source.LayerTableId, ent.Layer));
                    ent.Linetype = NameIn(source.LinetypeTableId, ent.Linetype);
                }
                ResultBuffer xdata = copy.XData;
                if (xdata != null)
                {
                    foreach (TypedValue value in xdata.AsArray().Where(v => v.TypeCode == (int)DxfCode.ExtendedDataRegAppName))
                    {
                        Record(source.RegAppTableId, (string)value.Value);
                    }
                }
                return copy;
            }

            private void Remap(DBObject copy)
            {
                foreach (FieldInfo f in Snapshots.Fields(copy.GetType()))
                {
                    if (f.FieldType == typeof(ObjectId))
                    {
                        f.SetValue(copy, Map((ObjectId)f.GetValue(copy)));
                    }
                    else if (f.FieldType == typeof(List<ObjectId>) && f.GetValue(copy) != null)
                    {
                        List<ObjectId> list = (List<ObjectId>)f.GetValue(copy);
                        f.SetValue(copy, list.Select(Map).Where(id => !id.IsNull).ToList());
                    }
                }
            }

            private ObjectId Map(ObjectId id)
            {
                ObjectId mapped;
                if (id.IsNull || id.Database != source)
                {
                    return id;
                }
                if (map.TryGetValue(id, out mapped))
                {
                    return mapped;
                }
                DBObject obj = id.Object;
                if (obj is BlockTableRecord)
                {
                    return Block((BlockTableRecord)obj);
                }
                if (obj is SymbolTableRecord && tables.ContainsKey(obj.OwnerId))
                {
                    return Record(obj.OwnerId, ((SymbolTableRecord)obj).Name);
                }
                return ObjectId.Null;
            }

            // 外部参照带入的符号改名为“参照名|名称”；0 图层、Defpoints、ByLayer 等共用
            private string Rename(string name, ObjectId table)
            {
                bool dependent = prefix != null && table != source.RegAppTableId && !Shared.Contains(name, StringComparer.OrdinalIgnoreCase);
                return dependent ? prefix + "|" + name : name;
            }

            private string NameIn(ObjectId table, string name)
            {
                ObjectId id = Record(table, name);
                return id.IsNull ? name : ((SymbolTableRecord)id.Object).Name;
            }

            private ObjectId Record(ObjectId sourceTable, string name)
            {
                SymbolTable to = (SymbolTable)Touch(target, tables[sourceTable].Object);
                string newName = Rename(name, sourceTable);
                if (to.Has(newName))
                {
                    return to[newName];
                }
                SymbolTable from = (SymbolTable)sourceTable.Object;
                if (!from.Has(name))
                {
                    return ObjectId.Null;
                }
                ObjectId fromId = from[name];
                SymbolTableRecord copy = (SymbolTableRecord)fromId.Object.Clone();
                copy.Name = newName;
                ObjectId id = to.AddRecord(copy);
                map[fromId] = id;
                Remap(copy);
                return id;
            }

            // 嵌套块：目标图已有同名块则沿用；匿名块（*开头）另起不重名的名字
            private ObjectId Block(BlockTableRecord from)
            {
                BlockTable blocks = (BlockTable)Touch(target, target.BlockTableId.Object);
                string name = Rename(from.Name, source.BlockTableId);
                if (name.StartsWith("*"))
                {
                    int n = 1;
                    while (blocks.Has("*U" + n))
                    {
                        n++;
                    }
                    name = "*U" + n;
                }
                if (blocks.Has(name))
                {
                    map[from.ObjectId] = blocks[name];
                    return blocks[name];
                }
                BlockTableRecord to = new BlockTableRecord { Name = name, Origin = from.Origin, XrefPath = from.XrefPath };
                blocks.Add(to);
                Fill(from, to);
                return to.ObjectId;
            }
        }
    }
}
