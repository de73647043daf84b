/*
 * Builds the drawings the tests run on: table and entity group codes are written as an ASCII DXF
 * file in a per-process temp folder, then opened through CAcadDb.OpenDWG after the document
 * manager is reset. Console input and output can be redirected to answer and capture prompts.
 * Small readers fetch objects, block contents, a single attribute and sorted handles from the
 * current drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcEdPublicDll;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AcEdPublicDll.Tests
{
    /// <summary>
    /// 测试用图纸：按组码写成 ASCII DXF 文件，经 CAcadDb.OpenDWG 打开为当前图纸；提示的回答从标准输入读
    /// </summary>
    public static class TestDrawing
    {
        public static string Folder
        {
            get
            {
                // Keyed by process id so separate runs do not share files; it is created on every
                // access, which does nothing when the folder already exists.
                string dir = Path.Combine(Path.GetTempPath(), "AcEdPublicDll.Tests." + System.Diagnostics.Process.GetCurrentProcess().Id);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // entities: 每个实体写成 "LINE|8|0|10|0|20|0|11|10|21|0" 的组码、值序列
        public static string WriteDxf(string name, string tables, params string[] entities)
        {
            // Each pipe-separated token becomes its own line, giving DXF code/value pairs:
            // LineOn("0", 1) is written as LINE, 8, 0, 10, 0, 20, 1, 11, 10, 21, 1, one per line.
            // A null tables value leaves the TABLES section empty.
            string body = "0|SECTION|2|TABLES|" + (tables ?? "") + "0|ENDSEC|0|SECTION|2|ENTITIES|"
                + string.Concat(entities.Select(e => "0|" + e + "|")) + "0|ENDSEC|0|EOF";
            string path = Path.Combine(Folder, name);
            File.WriteAllText(path, string.Join("\n", body.Split('|')) + "\n");
            return path;
        }

        public static Document Open(params string[] entities)
        {
            return OpenWith(null, entities);
        }

        // tables: TABLES 段的组码序列；其后可接 "0|ENDSEC|0|SECTION|2|BLOCKS|..." 等再写别的段
        public static Document OpenWith(string tables, params string[] entities)
        {
            // Every open overwrites the same drawing.dxf.
            Application.DocumentManager.Reset();
            return CAcadDb.OpenDWG(WriteDxf("drawing.dxf", tables, entities));
        }

        public static void Input(params string[] lines)
        {
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
        }

        public static StringWriter CaptureOutput()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            return output;
        }

        public static T Get<T>(ObjectId id) where T : DBObject
        {
            // Opens the object read-only; the cast throws if the id refers to another type.
            return (T)id.GetObject(OpenMode.ForRead);
        }

        // 块表记录中的实体
        public static List<Entity> Contents(ObjectId blockId)
        {
            return Get<BlockTableRecord>(blockId).Cast<ObjectId>().Select(Get<Entity>).ToList();
        }

        // 当前图纸中某空间（默认模型空间）的实体
        public static List<Entity> Space(string name = BlockTableRecord.ModelSpace)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            return Contents(Get<BlockTable>(db.BlockTableId)[name]);
        }

        // 块参照唯一的属性
        public static AttributeReference Attribute(BlockReference br)
        {
            return br.AttributeCollection.Cast<ObjectId>().Select(Get<AttributeReference>).Single();
        }

        // 集合中对象的句柄，从小到大
        public static long[] Handles(ObjectIdCollection ids)
        {
            return ids.Cast<ObjectId>().Select(i => i.Handle.Value).OrderBy(h => h).ToArray();
        }

        // 图层 layer 上从 (0,y) 到 (10,y) 的直线
        public static string LineOn(string layer, double y)
        {
            return "LINE|8|" + layer + "|10|0|20|" + y + "|11|10|21|" + y;
        }

        /// <summary>
        /// Carries a fixed handle through group code 5.
        /// </summary>
        public const string Line = "LINE|5|1F|8|0|10|0|20|0|11|10|21|0";
        public const string Circle = "CIRCLE|8|0|10|20|20|5|40|3";
    }
}
