// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): binary DWG can't be read here,
// so drawings are read from ASCII DXF, whatever the file's extension (layers, styles, blocks, entities, XData).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Loads an ASCII DXF into a Database in two passes over the parsed records. The first pass
    /// creates a block record for every BLOCK, so INSERTs can name blocks defined later. The second
    /// pass walks section by section, filling header settings, table records, block contents and
    /// model or paper space entities. Each entity gets its layer, colour, linetype, weight,
    /// visibility and XData in Common and is added with the handle from group 5. ATTRIB and VERTEX
    /// records attach to the last owning entity until SEQEND. The header's current layer is set
    /// last, and is created if no table holds it.
    /// </summary>
    internal static class DxfReader
    {
        // 一条记录：0 组的类型名与其后的组码/值
        internal class Record
        {
            internal string Type;
            internal List<KeyValuePair<int, string>> Pairs = new List<KeyValuePair<int, string>>();

            // 实体自身的组码：扩展数据（1001 起）之前的部分
            internal IEnumerable<KeyValuePair<int, string>> Own
            {
                get { return Pairs.TakeWhile(p => p.Key != 1001); }
            }

            internal string Str(int code, string fallback)
            {
                foreach (KeyValuePair<int, string> p in Own)
                {
                    if (p.Key == code)
                    {
                        return p.Value;
                    }
                }
                return fallback;
            }

            internal double Num(int code, double fallback)
            {
                string s = Str(code, null);
                return s == null ? fallback : double.Parse(s.Trim(), CultureInfo.InvariantCulture);
            }

            internal Point3d Point(int code)
            {
                return new Point3d(Num(code, 0), Num(code + 10, 0), Num(code + 20, 0));
            }

            // 出现多次的组码依次取值（多段线顶点等）
            internal List<string> All(int code)
            {
                return Own.Where(p => p.Key == code).Select(p => p.Value).ToList();
            }
        }

        internal static void Read(Database db, string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("eFileNotFound: " + fileName, fileName);
            }
            db.FileName = fileName;
            List<Record> records = Parse(fileName);
            if (!((BlockTable)Database.Open(db.BlockTableId, false)).Has(BlockTableRecord.ModelSpace))
            {
                db.BuildDefaults();
            }
            // 块可以引用 BLOCKS 段中排在它后面的块：先建好所有块表记录
            foreach (Record b in records.Where(x => x.Type == "BLOCK"))
            {
                BlockFor(db, b.Str(2, ""));
            }
            string section = null;
            string clayer = null;
            BlockTableRecord block = null;
            Entity lastOwner = null;
            for (int i = 0; i < records.Count; i++)
            {
                Record r = records[i];
                switch (r.Type)
                {
                    case "SECTION":
                        section = r.Str(2, "");
                        if (section == "HEADER")
                        {
                            clayer = ReadHeader(db, r);
                        }
                        continue;
                    case "ENDSEC":
                        section = null;
                        continue;
                }
                if (section == "HEADER")
                {
                    continue;
                }
                if (section == "TABLES")
                {
                    ReadTableRecord(db, r);
                    continue;
                }
                if (section == "BLOCKS" && r.Type == "BLOCK")
                {
                    block = BlockFor(db, r.Str(2, ""));
                    block.Origin = r.Point(10);
                    continue;
                }
                if (r.Type == "ENDBLK")
                {
                    block = null;
                    continue;
                }
                if (section != "ENTITIES" && section != "BLOCKS")
                {
                    continue;
                }
                BlockTableRecord owner = section == "ENTITIES" ? db.Space(r.Str(67, "0") == "1") : block;
                if (owner == null)
                {
                    continue;
                }
                if (r.Type == "ATTRIB" && lastOwner is BlockReference)
                {
                    AttributeReference att = new AttributeReference();
                    ReadText(db, r, att);
                    att.Tag = r.Str(2, "");
                    Common(db, r, att);
                    ((BlockReference)lastOwner).AttributeCollection.AppendAttribute(att);
                    continue;
                }
                if (r.Type == "VERTEX" && lastOwner != null)
                {
                    DxfReaderMore.ReadVertex(db, r, lastOwner);
                    continue;
                }
                if (r.Type == "SEQEND")
                {
                    lastOwner = null;
                    continue;
                }
                Entity ent = MakeEntity(db, r);
                if (ent == null)
                {
                    continue;
                }
                Common(db, r, ent);
                long handle = ParseHandle(r.Str(5, null));
                db.AddWithHandle(ent, handle);
                ent.OwnerId = owner.ObjectId;
                owner.EntityIds.Add(ent.ObjectId);
                lastOwner = ent;
            }
            if (clayer != null)
            {
                db.Clayer = RecordFor(db.LayerTableId, clayer, () => new LayerTableRecord()).ObjectId;
            }
        }

        // 文件头变量：$TILEMODE 为 0 时图纸存盘时在布局（图纸空间）中，打开后仍在布局中；
        // $DIMSCALE 为标注比例；返回 $CLAYER 当前图层名，读完图层表后再设
        private static string ReadHeader(Database db, Record r)
        {
            // Only $TILEMODE, $DIMSCALE and $CLAYER are taken from the header; AutoCAD reads every
            // header variable into the drawing.
            string tileMode = Header(r, "$TILEMODE", 70);
            if (tileMode != null)
            {
                db.TileMode = tileMode != "0";
            }
            db.Dimscale = double.Parse(Header(r, "$DIMSCALE", 40) ?? "1", CultureInfo.InvariantCulture);
            return Header(r, "$CLAYER", 8);
        }

        private static string Header(Record r, string name, int code)
        {
            int at = r.Pairs.FindIndex(p => p.Key == 9 && p.Value == name);
            return at >= 0 && at + 1 < r.Pairs.Count && r.Pairs[at + 1].Key == code ? r.Pairs[at + 1].Value.Trim() : null;
        }

        internal static long ParseHandle(string text)
        {
            long handle;
            return text != null && long.TryParse(text.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out handle) ? handle : 0;
        }

        private static List<Record> Parse(string fileName)
        {
            // Every file is decoded as UTF-8, whereas AutoCAD decodes older DXF files in the code
            // page named by their $DWGCODEPAGE header.
            string[] lines = File.ReadAllLines(fileName, Encoding.UTF8);
            List<Record> records = new List<Record>();
            Record current = null;
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code;
                if (!int.TryParse(lines[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                {
                    throw new InvalidDataException("eBadDwgHeader: " + fileName + " is not an ASCII DXF drawing (line " + (i + 1) + ")");
                }
                string value = lines[i + 1];
                if (code == 0)
                {
                    current = new Record { Type = value.Trim() };
                    records.Add(current);
                }
                else if (current != null)
                {
                    current.Pairs.Add(new KeyValuePair<int, string>(code, code == 1 || code == 3 ? value : value.Trim()));
                }
            }
            return records;
        }

        private static BlockTableRecord BlockFor(Database db, string name)
        {
            if (name.Equals(BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase) || name.Equals(BlockTableRecord.PaperSpace, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return RecordFor(db.BlockTableId, name, () => new BlockTableRecord());
        }

        // 表中该名称的记录；没有时新建一个加入表中
        private static T RecordFor<T>(ObjectId tableId, string name, Func<T> make) where T : SymbolTableRecord
        {
            SymbolTable table = (SymbolTable)Database.Open(tableId, false);
            if (table.Has(name))
            {
                return (T)Database.Open(table[name], false);
            }
            T record = make();
            record.Name = name;
            table.AddRecord(record);
            return record;
        }

        private static void ReadTableRecord(Database db, Record r)
        {
            string name = r.Str(2, null);
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            switch (r.Type)
            {
                case "LAYER":
                    LayerTableRecord layer = RecordFor(db.LayerTableId, name, () => new LayerTableRecord());
                    int color = (int)r.Num(62, 7);
                    // Group 420 true colours are not read, so layers keep only their index colour,
                    // unlike AutoCAD, which loads the true colour.
                    layer.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)Math.Abs(color));
                    layer.IsOff = color < 0;
                    int flags = (int)r.Num(70, 0);
                    layer.IsFrozen = (flags & 1) != 0;
                    layer.IsLocked = (flags & 4) != 0;
                    layer.LineWeight = (LineWeight)(int)r.Num(370, -3);
                    LinetypeTable linetypes = (LinetypeTable)Database.Open(db.LinetypeTableId, false);
                    string lt = r.Str(6, "Continuous");
                    if (linetypes.Has(lt))
                    {
                        layer.LinetypeObjectId = linetypes[lt];
                    }
                    break;
                case "LTYPE":
                    LinetypeTable ltypes = (LinetypeTable)Database.Open(db.LinetypeTableId, false);
                    if (!ltypes.Has(name))
                    {
                        ltypes.Add(new LinetypeTableRecord { Name = name, Comments = r.Str(3, ""), Dashes = r.All(49).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList() });
                    }
                    break;
                case "STYLE":
                    TextStyleTableRecord style = RecordFor(db.TextStyleTableId, name, () => new TextStyleTableRecord());
                    style.FileName = r.Str(3, "");
                    style.BigFontFileName = r.Str(4, "");
                    style.TextSize = r.Num(40, 0);
                    style.XScale = r.Num(41, 1);
                    break;
                case "APPID":
                    RecordFor(db.RegAppTableId, name, () => new RegAppTableRecord());
                    break;
            }
        }

        // 图层、颜色、线型、线宽与扩展数据
        private static void Common(Database db, Record r, Entity ent)
        {
            string layerName = r.Str(8, "0");
            RecordFor(db.LayerTableId, layerName, () => new LayerTableRecord());
            ent.SetLayerName(layerName);
            ent.ColorIndex = (int)r.Num(62, 256);
            ent.Linetype = r.Str(6, "ByLayer");
            ent.LineWeight = (LineWeight)(int)r.Num(370, -1);
            ent.Visible = r.Str(60, "0") != "1";
            ResultBuffer xdata = ReadXData(db, r);
            if (xdata != null)
            {
                ent.XData = xdata;
            }
        }

        private static ResultBuffer ReadXData(Database db, Record r)
        {
            int start = r.Pairs.FindIndex(p => p.Key == 1001);
            if (start < 0)
            {
                return null;
            }
            ResultBuffer rb = new ResultBuffer();
            List<KeyValuePair<int, string>> pairs = r.Pairs.Skip(start).ToList();
            for (int i = 0; i < pairs.Count; i++)
            {
                int code = pairs[i].Key;
                string value = pairs[i].Value;
                if (code == 1001)
                {
                    RecordFor(db.RegAppTableId, value, () => new RegAppTableRecord());
                    rb.Add(new TypedValue(code, value));
                }
                else if (code >= 1010 && code <= 1013)
                {
                    double x = double.Parse(value, CultureInfo.InvariantCulture);
                    double y = i + 1 < pairs.Count && pairs[i + 1].Key == code + 10 ? double.Parse(pairs[++i].Value, CultureInfo.InvariantCulture) : 0;
                    double z = i + 1 < pairs.Count && pairs[i + 1].Key == code + 20 ? double.Parse(pairs[++i].Value, CultureInfo.InvariantCulture) : 0;
                    rb.Add(new TypedValue(code, new Point3d(x, y, z)));
                }
                else if (code >= 1040 && code <= 1042)
                {
                    rb.Add(new TypedValue(code, double.Parse(value, CultureInfo.InvariantCulture)));
                }
                else if (code == 1070)
                {
                    rb.Add(new TypedValue(code, short.Parse(value, CultureInfo.InvariantCulture)));
                }
                else if (code == 1071)
                {
                    rb.Add(new TypedValue(code, int.Parse(value, CultureInfo.InvariantCulture)));
                }
                else
                {
                    rb.Add(new TypedValue(code, value));
                }
            }
            return rb;
        }

        // 组码 7 的文字样式：样式表中有时用它，否则为 Standard
        private static ObjectId TextStyle(Database db, Record r)
        {
            TextStyleTable styles = (TextStyleTable)Database.Open(db.TextStyleTableId, false);
            string name = r.Str(7, null);
            return name != null && styles.Has(name) ? styles[name] : ObjectId.Null;
        }

        private static void ReadText(Database db, Record r, DBText text)
        {
            text.TextStyleId = TextStyle(db, r);
            text.Position = r.Point(10);
            text.AlignmentPoint = r.Str(11, null) == null ? r.Point(10) : r.Point(11);
            text.Height = r.Num(40, 2.5);
            text.TextString = r.Str(1, "");
            text.Rotation = r.Num(50, 0) * Math.PI / 180;
            text.WidthFactor = r.Num(41, 1);
            text.HorizontalMode = (TextHorizontalMode)(int)r.Num(72, 0);
            text.VerticalMode = (TextVerticalMode)(int)r.Num(r.Type == "TEXT" ? 73 : 74, 0);
        }

        private static Entity MakeEntity(Database db, Record r)
        {
            switch (r.Type)
            {
                case "LINE":
                    return new Line(r.Point(10), r.Point(11));
                case "CIRCLE":
                    return new Circle(r.Point(10), Vector3d.ZAxis, r.Num(40, 0));
                case "ARC":
                    return new Arc(r.Point(10), r.Num(40, 0), r.Num(50, 0) * Math.PI / 180, r.Num(51, 0) * Math.PI / 180);
                case "LWPOLYLINE":
                    return ReadLwPolyline(r);
                case "TEXT":
                    DBText text = new DBText();
                    ReadText(db, r, text);
                    return text;
                case "ATTDEF":
                    AttributeDefinition def = new AttributeDefinition();
                    ReadText(db, r, def);
                    def.Tag = r.Str(2, "");
                    def.Prompt = r.Str(3, "");
                    def.Constant = ((int)r.Num(70, 0) & 2) != 0;
                    return def;
                case "MTEXT":
                    MText mtext = new MText
                    {
                        Location = r.Point(10),
                        TextHeight = r.Num(40, 2.5),
                        Width = r.Num(41, 0),
                        Contents = string.Concat(r.All(3)) + r.Str(1, ""),
                        Attachment = (AttachmentPoint)(int)r.Num(71, 1),
                        TextStyleId = TextStyle(db, r)
                    };
                    mtext.Rotation = r.Num(50, 0) * Math.PI / 180;
                    return mtext;
                case "INSERT":
                    BlockTable blocks = (BlockTable)Database.Open(db.BlockTableId, false);
                    string name = r.Str(2, "");
                    if (!blocks.Has(name))
                    {
                        return null;
                    }
                    return new BlockReference(r.Point(10), blocks[name])
                    {
                        ScaleFactors = new Scale3d(r.Num(41, 1), r.Num(42, r.Num(41, 1)), r.Num(43, r.Num(41, 1))),
                        Rotation = r.Num(50, 0) * Math.PI / 180
                    };
                default:
                    return DxfReaderMore.MakeEntity(db, r);
            }
        }

        private static Polyline ReadLwPolyline(Record r)
        {
            Polyline pl = new Polyline();
            double constant = r.Num(43, 0);
            int index = -1;
            double x = 0;
            foreach (KeyValuePair<int, string> p in r.Own)
            {
                double v;
                double.TryParse(p.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
                switch (p.Key)
                {
                    case 10:
                        x = v;
                        break;
                    case 20:
                        index++;
                        pl.AddVertexAt(index, new Point2d(x, v), 0, constant, constant);
                        break;
                    case 40:
                        pl.SetWidths(index, v, pl.GetEndWidthAt(index));
                        break;
                    case 41:
                        pl.SetWidths(index, pl.GetStartWidthAt(index), v);
                        break;
                    case 42:
                        pl.SetBulgeAt(index, v);
                        break;
                }
            }
            pl.Closed = ((int)r.Num(70, 0) & 1) != 0;
            pl.Elevation = r.Num(38, 0);
            return pl;
        }
    }
}
