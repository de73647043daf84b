/*
 * Tests for inserting blocks, title frames, legend sheets, catalogue sheets and external
 * references from drawing files. Each test calls TestDrawing.Open first, then writes small source
 * drawings as DXF group-code strings through the Dwg helper. It inserts them with the CAcadDb and
 * CAcadJig methods and checks names, positions, scales, attributes and target databases. The
 * jig-based inserts read their placement point from TestDrawing.Input, which must be queued before
 * the call. Queuing "*Cancel*" makes those inserts take the cancel path. Most tests end by
 * checking that missing files or unknown layers add nothing to the drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace AcEdPublicDll.Tests
{
    /// <summary>
    /// 从图纸文件插入块、图框、图例、目录与外部参照
    /// </summary>
    public class BlockInsertTests
    {
        // 写一张图（可带 BLOCKS 段），返回 Windows 式路径：块名取最后一个 \ 之后的文件名
        private static string Dwg(string name, string tables, string blocks, params string[] entities)
        {
            // A null tables string becomes empty. A non-null blocks string is prefixed with
            // ENDSEC, SECTION and BLOCKS, so it closes the preceding section and opens a BLOCKS
            // section before the block records.
            TestDrawing.WriteDxf(name, (tables ?? "") + (blocks == null ? "" : "0|ENDSEC|0|SECTION|2|BLOCKS|" + blocks), entities);
            // The test below expects "sym.dwg" to produce a block named "sym", so the extension is
            // dropped from the file name after the last backslash.
            return TestDrawing.Folder + "\\" + name;
        }

        private static string Symbol()
        {
            // The symbol is a radius-1 circle at the origin on layer SYM (colour 1), plus an
            // attribute definition with tag NO at (1,0), height 0.5. Its insertion point, rotation
            // and scale can therefore be read off the attribute's final position.
            return Dwg("sym.dwg", "0|LAYER|2|SYM|62|1|", null, "CIRCLE|8|SYM|10|0|20|0|40|1", "ATTDEF|8|0|10|1|20|0|40|0.5|1|?|2|NO|3|编号");
        }

        /// <summary>
        /// This path is never written, so every call that uses it goes down the missing-file
        /// branch.
        /// </summary>
        private static readonly string Missing = TestDrawing.Folder + "\\none.dwg";

        private static void Near(double x, double y, Point3d p)
        {
            // Only X and Y are compared, within 1e-9, so differences in Z are ignored.
            Assert.True(Math.Abs(p.X - x) < 1e-9 && Math.Abs(p.Y - y) < 1e-9, "expected " + x + "," + y + " got " + p.X + "," + p.Y);
        }

        [Fact]
        public void InsertBlockFromFileFillsAttributesAndMissingFileFails()
        {
            Document doc = TestDrawing.Open();
            string sym = Symbol();
            // Rotation π/2, uniform scale 2 at (10,20), with the NO attribute filled from the
            // dictionary.
            BlockReference br = CAcadDb.InsertBlock(null, sym, "", Math.PI / 2, new Point3d(10, 20, 0), 2, "", new Dictionary<string, string> { { "NO", "K1" } });
            Assert.Equal("sym", br.Name);
            Near(10, 20, br.Position);
            Assert.Equal(2, br.ScaleFactors.X);
            Assert.Equal(Math.PI / 2, br.Rotation);
            Assert.Contains(TestDrawing.Space(), e => e.ObjectId == br.ObjectId);
            List<Entity> def = TestDrawing.Contents(br.BlockTableRecord);
            Assert.Equal("SYM", def.OfType<Circle>().Single().Layer);
            AttributeReference att = TestDrawing.Attribute(br);
            Assert.Equal("K1", att.TextString);
            // The attribute definition at (1,0) is scaled by 2 to (2,0), rotated 90° to (0,2) and
            // translated to (10,22).
            Near(10, 22, att.Position);

            // A non-empty name ("sym2") names the block definition instead of the file name.
            ObjectId ex = CAcadDb.InsertBlockEx(null, sym, "sym2", 0, new Point3d(50, 0, 0), 1, "");
            Assert.Equal("sym2", TestDrawing.Get<BlockReference>(ex).Name);
            // The database is built with default content so that it has a model space to receive
            // the reference.
            Database side = new Database(true, true);
            CAcadDb.InsertBlock_db(side, sym, "", 0, new Point3d(5, 5, 0), 3);
            BlockReference sideRef = TestDrawing.Contents(TestDrawing.Get<BlockTable>(side.BlockTableId)[BlockTableRecord.ModelSpace]).OfType<BlockReference>().Single();
            Assert.Equal(3, sideRef.ScaleFactors.X);
            // The definition copied into the side database holds both source entities: the circle
            // and the attribute definition.
            Assert.Equal(2, TestDrawing.Contents(sideRef.BlockTableRecord).Count);

            // This count is captured so that the check below proves none of the failing calls
            // added an entity.
            int count = TestDrawing.Space().Count;
            Assert.Null(CAcadDb.InsertBlock(null, Missing, "", 0, Point3d.Origin, 1, ""));
            Assert.Null(CAcadDb.InsertBlock(null, Missing, "", 0, Point3d.Origin, 1, "", null));
            Assert.True(CAcadDb.InsertBlockEx(null, Missing, "", 0, Point3d.Origin, 1, "").IsNull);
            // Unlike the document-level overloads, which return null or a null id, the database
            // variant throws on a missing file.
            Assert.ThrowsAny<Exception>(() => CAcadDb.InsertBlock_db(side, Missing, "", 0, Point3d.Origin, 1));
            // 图层不存在：插入失败，不返回未加入图纸的块参照
            Assert.Null(CAcadDb.InsertBlock(null, sym, "", 0, Point3d.Origin, 1, "无此层"));
            Assert.Null(CAcadDb.InsertBlock(null, sym, "", 0, Point3d.Origin, 1, "无此层", null));
            Assert.Equal(count, TestDrawing.Space().Count);

            // 给的不是当前图纸：块参照加在给的图纸里
            CAcadDb.OpenDWG(TestDrawing.WriteDxf("other.dxf", null));
            Assert.Same(doc.Database, CAcadDb.InsertBlock(doc, sym, "", 0, Point3d.Origin, 1, "").Database);
            Assert.Same(doc.Database, CAcadDb.InsertBlock(doc, sym, "", 0, Point3d.Origin, 1, "", null).Database);
            Assert.Same(doc.Database, TestDrawing.Get<BlockReference>(CAcadDb.InsertBlockEx(doc, sym, "", 0, Point3d.Origin, 1, "")).Database);
            // Space() reads the newly opened drawing, which stays empty because all three
            // references went into doc.
            Assert.Empty(TestDrawing.Space());
        }

        [Fact]
        public void DraggedBlockLandsAtThePointAndCancelLeavesNothing()
        {
            Document doc = TestDrawing.Open();
            string sym = Symbol();
            // The queued point is consumed by the jig as the insertion point.
            TestDrawing.Input("30,40");
            BlockReference br = CAcadJig.InsertBlock(null, sym, "", 0, Point3d.Origin, 1, "", new Dictionary<string, string> { { "NO", "J1" } });
            Near(30, 40, br.Position);
            Assert.Equal("J1", TestDrawing.Attribute(br).TextString);
            // Scale 1 and rotation 0 only translate the attribute definition at (1,0) by (30,40),
            // giving (31,40).
            Near(31, 40, TestDrawing.Attribute(br).Position);

            TestDrawing.Input("*Cancel*");
            Assert.Null(CAcadJig.InsertBlock(null, sym, "other", 0, Point3d.Origin, 1, ""));
            Assert.Null(CAcadJig.InsertBlock(null, sym, "", 0, Point3d.Origin, 1, "无此层"));
            Assert.Null(CAcadJig.InsertBlock(null, sym, "", 0, Point3d.Origin, 1, "无此层", null));
            // After the cancelled and failed calls, only the first reference remains.
            Assert.Single(TestDrawing.Space());
            // A cancelled insert under a new name leaves no block definition with that name
            // behind.
            Assert.False(TestDrawing.Get<BlockTable>(br.Database.BlockTableId).Has("other"));

            CAcadDb.OpenDWG(TestDrawing.WriteDxf("other.dxf", null));
            // One point is queued for each of the two jig inserts that follow.
            TestDrawing.Input("1,1", "2,2");
            Assert.Same(doc.Database, CAcadJig.InsertBlock(doc, sym, "", 0, Point3d.Origin, 1, "").Database);
            Assert.Same(doc.Database, CAcadJig.InsertBlock(doc, sym, "", 0, Point3d.Origin, 1, "", null).Database);
            Assert.Empty(TestDrawing.Space());
        }

        [Fact]
        public void TitleFrameIsResizedToTheSheet()
        {
            TestDrawing.Open();
            // The title-bar block is a 180×56 rectangle with its right edge at x=0, a strip from
            // y=48 to 56, and an attribute definition at (-170,40).
            string tb = "0|BLOCK|2|TB|10|0|20|0|"
                + "0|LWPOLYLINE|8|0|90|4|70|1|10|-180|20|0|10|0|20|0|10|0|20|56|10|-180|20|56|"
                + "0|LWPOLYLINE|8|0|90|4|70|1|10|-180|20|48|10|0|20|48|10|0|20|56|10|-180|20|56|"
                + "0|ATTDEF|8|0|10|-170|20|40|40|3|1||2|工程名称|3|工程名称|0|ENDBLK|";
            // The frame block has an outer border from (-25,-5) to (395,292) and an inner border
            // from (0,0) to (390,287). It also holds a title-bar reference at (0,0) whose
            // attribute value is "示例工程".
            string frame = "0|BLOCK|2|FRAME|10|0|20|0|"
                + "0|LWPOLYLINE|8|LG-图框|90|4|70|1|10|-25|20|-5|10|395|20|-5|10|395|20|292|10|-25|20|292|"
                + "0|LWPOLYLINE|8|LG-图框|90|4|70|1|10|0|20|0|10|390|20|0|10|390|20|287|10|0|20|287|"
                + "0|INSERT|2|TB|10|0|20|0|66|1|0|ATTRIB|8|0|10|-170|20|40|40|3|1|示例工程|2|工程名称|0|SEQEND|0|ENDBLK|";
            string path = Dwg("frame.dwg", "0|LAYER|2|LG-图框|62|1|", frame + tb, "INSERT|2|FRAME|10|0|20|0");
            TestDrawing.Input("100,50");
            // The sheet is 594×420 with margins 25,5,5,5, which the outer reference is placed at
            // the queued point (100,50).
            ObjectId id = CAcadJig.InsertBlock_TK(path, "A2图框", Point3d.Origin, 1, "", new double[] { 594, 420 }, new double[] { 25, 5, 5, 5 });
            BlockReference br = TestDrawing.Get<BlockReference>(id);
            Near(100, 50, br.Position);
            // The outer wrapper block gets a 14-digit numeric name. The frame definition itself is
            // stored under the given name, as checked next.
            Assert.Matches("^[0-9]{14}$", br.Name);
            BlockReference inner = TestDrawing.Contents(br.BlockTableRecord).OfType<BlockReference>().Single();
            Assert.Equal(TestDrawing.Get<BlockTable>(br.Database.BlockTableId)["A2图框"], inner.BlockTableRecord);
            List<Entity> def = TestDrawing.Contents(inner.BlockTableRecord);
            Polyline[] borders = def.OfType<Polyline>().ToArray();
            Near(-25, -5, borders[0].GetPoint3dAt(1));
            // The outer border keeps its start at (-25,-5) and spans the sheet: -25+594=569 and
            // -5+420=415.
            Near(569, 415, borders[0].GetPoint3dAt(3));
            // The inner border spans the sheet minus both margins: 0+594-25-5=564 and
            // 0+420-5-5=410.
            Near(564, 410, borders[1].GetPoint3dAt(3));
            BlockReference title = def.OfType<BlockReference>().Single();
            // The title bar follows the inner border's right edge from x=0 to x=564. Its attribute
            // moves by the same 564, from -170 to 394.
            Near(564, 0, title.Position);
            Assert.Equal(TestDrawing.Get<BlockTable>(br.Database.BlockTableId)["TB"], title.BlockTableRecord);
            Near(394, 40, TestDrawing.Attribute(title).Position);
            Assert.Equal("示例工程", TestDrawing.Attribute(title).TextString);
            // The resized definition also holds one line across the inner width, from (0,48) to
            // (564,48).
            Line line = def.OfType<Line>().Single();
            Near(0, 48, line.StartPoint);
            Near(564, 48, line.EndPoint);

            // 不给名称：图框块以文件名命名
            TestDrawing.Input("0,0");
            BlockReference unnamed = TestDrawing.Get<BlockReference>(CAcadJig.InsertBlock_TK(path, "", Point3d.Origin, 1, "", new double[] { 420, 297 }, new double[] { 25, 5, 5, 5 }));
            Assert.Equal("frame", TestDrawing.Contents(unnamed.BlockTableRecord).OfType<BlockReference>().Single().Name);

            int count = TestDrawing.Space().Count;
            // The log is deleted so that the check at the end sees only messages written by the
            // two failing calls.
            File.Delete(ECADPubDll.WriteLog.LogPath);
            TestDrawing.Input("*Cancel*");
            Assert.True(CAcadJig.InsertBlock_TK(path, "A3图框", Point3d.Origin, 1, "", new double[] { 420, 297 }, new double[] { 25, 5, 5, 5 }).IsNull);
            Assert.True(CAcadJig.InsertBlock_TK(Missing, "A3图框", Point3d.Origin, 1, "", new double[] { 420, 297 }, new double[] { 25, 5, 5, 5 }).IsNull);
            Assert.Equal(count, TestDrawing.Space().Count);
            // Both the cancelled and the missing-file frame inserts write this failure text to the
            // log.
            Assert.Contains("插入图框失败", File.ReadAllText(ECADPubDll.WriteLog.LogPath));
        }

        [Fact]
        public void LegendSheetPutsItemsInTheirColumns()
        {
            TestDrawing.Open();
            // The template has a 100-long line at y=0, a 60-long line at y=-10, and a centred "图例"
            // text aligned at (50,5).
            string template = Dwg("tl.dwg", null, null, "LINE|8|0|10|0|20|0|11|100|21|0", "LINE|8|0|10|0|20|-10|11|60|21|-10",
                "TEXT|8|0|10|40|20|5|11|50|21|5|40|5|1|图例|72|1");
            // Two items start with A and one with B. The asserts below show they are placed in
            // columns by that letter, in list order within each column.
            List<string> items = new List<string>
            {
                Dwg("A1.dwg", null, null, "CIRCLE|8|0|10|0|20|0|40|2"),
                Dwg("B1.dwg", null, null, "LINE|8|0|10|0|20|0|11|4|21|0"),
                Dwg("A2.dwg", null, null, "CIRCLE|8|0|10|0|20|0|40|1")
            };
            var output = TestDrawing.CaptureOutput();
            // The width argument is 200, the first item goes at (10,-20), the row spacing is 8 and
            // the item scale is 1.5. The reference ends up at the last point argument, (500,100).
            BlockReference br = CAcadJig.InsertBlock_tl(template, "图例表", Point3d.Origin, "", 200, items, new Point3d(10, -20, 0), 8, 1.5, 1, new Point3d(500, 100, 0));
            Assert.Equal("图例表", br.Name);
            Near(500, 100, br.Position);
            // Progress text is written to the captured output, counting items as they are
            // inserted.
            Assert.Contains("正在插入图例 3/3", output.ToString());
            List<Entity> def = TestDrawing.Contents(br.BlockTableRecord);
            Line[] lines = def.OfType<Line>().ToArray();
            // The full-width line is stretched from 100 to the given width of 200.
            Near(200, 0, lines[0].EndPoint);
            Near(70, -10, lines[1].StartPoint);
            // The 60-long line stays 60 long but is re-centred in the new width, from 70 to 130
            // around x=100. The text alignment point moves from 50 to 100 in the same way.
            Near(130, -10, lines[1].EndPoint);
            Near(100, 5, def.OfType<DBText>().Single().AlignmentPoint);
            Dictionary<string, BlockReference> legend = def.OfType<BlockReference>().ToDictionary(r => r.Name);
            Assert.Equal(TestDrawing.Get<BlockTable>(br.Database.BlockTableId)["A1"], legend["A1"].BlockTableRecord);
            Near(10, -20, legend["A1"].Position);
            // A2 is the second item in column A, so it sits one row spacing (8) below A1.
            Near(10, -28, legend["A2"].Position);
            // Column B starts 100 to the right of column A, on the same first row.
            Near(110, -20, legend["B1"].Position);
            Assert.Equal(1.5, legend["B1"].ScaleFactors.X);
            Assert.IsType<Circle>(TestDrawing.Contents(legend["A1"].BlockTableRecord).Single());

            Assert.Null(CAcadJig.InsertBlock_tl(Missing, "", Point3d.Origin, "", 200, items, Point3d.Origin, 8, 1, 1, new Point3d(1, 1, 0)));
            // The list of items is empty, so this call fails only because the layer does not
            // exist.
            Assert.Null(CAcadJig.InsertBlock_tl(template, "", Point3d.Origin, "无此层", 200, new List<string>(), Point3d.Origin, 8, 1, 1, new Point3d(1, 1, 0)));
        }

        [Fact]
        public void CatalogueSheetDrawsItsEntities()
        {
            TestDrawing.Open();
            string template = Dwg("ml.dwg", null, null, "TEXT|8|0|10|70|20|90|40|5|1|图纸目录");
            // ent_tp selects the entity built: 1 text, 2 multiline text, 3 line, 4 polyline and 5
            // circle. The asserts below show txt_height sets the polyline's constant width and the
            // circle's radius.
            List<ZBEntInfo> items = new List<ZBEntInfo>
            {
                new ZBEntInfo { ent_tp = 1, txt_text = "X坐标", txt_style = "HZ", txt_height = 3.5, txt_align = 2, ent_p = new Point3d(90, 80, 0), colorindx = 1 },
                new ZBEntInfo { ent_tp = 2, txt_text = "说明", txt_style = "Standard", txt_height = 3, ent_p = new Point3d(10, 70, 0), p2 = new Point3d(90, 50, 0), colorindx = 2 },
                new ZBEntInfo { ent_tp = 3, ent_p = new Point3d(0, 60, 0), p2 = new Point3d(180, 60, 0), colorindx = 3 },
                new ZBEntInfo { ent_tp = 4, ent_p = new Point3d(0, 40, 0), p2 = new Point3d(180, 40, 0), txt_height = 0.5, colorindx = 4 },
                new ZBEntInfo { ent_tp = 5, ent_p = new Point3d(20, 20, 0), txt_height = 5, colorindx = 5 }
            };
            TestDrawing.Input("300,200");
            BlockReference br = CAcadJig.InsertBlock_zb(template, "目录", 0, Point3d.Origin, 1, "", items);
            Assert.Equal("目录", br.Name);
            Near(300, 200, br.Position);
            List<Entity> def = TestDrawing.Contents(br.BlockTableRecord);
            DBText text = def.OfType<DBText>().Single(t => t.TextString == "X坐标");
            Assert.Equal("HZ", text.TextStyleName);
            // The text gets a width factor of 0.8, a value not given in its ZBEntInfo.
            Assert.Equal(0.8, text.WidthFactor);
            Near(90, 80, text.AlignmentPoint);
            MText mtext = def.OfType<MText>().Single();
            // The multiline text is placed at the centre of the (10,70)–(90,50) box, (50,60), and
            // is as wide as the box: 90-10=80.
            Near(50, 60, mtext.Location);
            Assert.Equal(80, mtext.Width);
            Near(180, 60, def.OfType<Line>().Single().EndPoint);
            Assert.Equal(0.5, def.OfType<Polyline>().Single().ConstantWidth);
            Assert.Equal(5, def.OfType<Circle>().Single().Radius);

            Assert.Null(CAcadJig.InsertBlock_zb(Missing, "", 0, new Point3d(1, 1, 0), 1, "", items));
            Assert.Null(CAcadJig.InsertBlock_zb(template, "", 0, new Point3d(1, 1, 0), 1, "无此层", items));
        }

        [Fact]
        public void XrefIsAttachedLocatedAndDetached()
        {
            TestDrawing.Open();
            string path = Dwg("xr.dwg", "0|LAYER|2|WALL|62|3|", null, "LINE|8|WALL|10|0|20|0|11|10|21|0");
            // The file is attached as an external reference named "xr" and referenced at (5,5).
            BlockReference br = TestDrawing.Get<BlockReference>(CAcadDb.InsertBlockREID(new Point3d(5, 5, 0), path, "xr"));
            Near(5, 5, br.Position);
            Assert.Equal(path, CAcadDb.getXrefPath(br.BlockTableRecord));
            // The layers of the attached drawing appear with the reference name as a prefix, so
            // WALL becomes "xr|WALL".
            Assert.Equal("xr|WALL", TestDrawing.Contents(br.BlockTableRecord).Single().Layer);

            Assert.True(CAcadDb.unLoadBlockRef(br.BlockTableRecord));
            Assert.False(TestDrawing.Get<BlockTable>(br.Database.BlockTableId).Has("xr"));
            // Once the definition is gone, a second call returns false.
            Assert.False(CAcadDb.unLoadBlockRef(br.BlockTableRecord));

            // A reference to a missing file is still created. Its definition keeps the path but
            // has no entities.
            BlockReference unresolved = TestDrawing.Get<BlockReference>(CAcadDb.InsertBlockREID(Point3d.Origin, Missing, "none"));
            Assert.Equal(Missing, CAcadDb.getXrefPath(unresolved.BlockTableRecord));
            Assert.Empty(TestDrawing.Contents(unresolved.BlockTableRecord));
        }
    }
}
