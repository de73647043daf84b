/*
 * Exercises the CAcadEntity helpers on drawings that TestDrawing builds from pipe-separated DXF
 * group-code strings. The tests cover adding entities to model and paper space, finding them by
 * handle or id, building geometry and single-line text, drawing tables and registration forms from
 * DataTables, reading colour, linetype and lineweight, and deleting. Each test opens a fresh
 * drawing first. It then reads results back through TestDrawing.Space, which lists model space, or
 * the block named in its argument, in drawing order. The helpers Style, Text, Texts and Near read
 * the current database, so they only work after a drawing has been opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace AcEdPublicDll.Tests
{
    // 实体的添加、查找、创建、文字、表格、登记表、颜色线型线宽与删除
    public class EntityCreateReadTests
    {
        /// <summary>
        /// Symbol-table records for OpenWith: the DASHED linetype, layer 红 with colour 1 (62),
        /// linetype DASHED (6) and lineweight 30 (370, read back later as 0.3), layer 蓝 with colour
        /// 5, and the text style 仿宋 with its shx font file (3).
        /// </summary>
        private const string Layers = "0|LTYPE|2|DASHED|0|LAYER|2|红|62|1|6|DASHED|370|30|0|LAYER|2|蓝|62|5|0|STYLE|2|仿宋|3|fsdb.shx|";

        // 存盘时在布局中的图纸（$TILEMODE 0）：打开后当前布局是图纸空间
        private static void OpenInLayout(params string[] entities)
        {
            // The string opens with ENDSEC, which closes the TABLES section that OpenWith writes
            // its first argument into, so the HEADER section follows as a section of its own.
            TestDrawing.OpenWith("0|ENDSEC|0|SECTION|2|HEADER|9|$TILEMODE|70|0|", entities);
        }

        private static ObjectId Style()
        {
            // A read-only lookup in a transaction that is disposed without a commit; the style 仿宋
            // exists only when the drawing was opened with Layers.
            using (Transaction tr = CAcadDb.CurrentDB.TransactionManager.StartTransaction())
            {
                return ((TextStyleTable)tr.GetObject(CAcadDb.CurrentDB.TextStyleTableId, OpenMode.ForRead))["仿宋"];
            }
        }

        private static DBText Text(string s)
        {
            // Single throws when no text or more than one text has this string, so each call also
            // asserts that the string is unique in model space.
            return TestDrawing.Space().OfType<DBText>().Single(t => t.TextString == s);
        }

        private static int Texts(string s = null)
        {
            // With s left null, every DBText in model space is counted.
            return TestDrawing.Space().OfType<DBText>().Count(t => s == null || t.TextString == s);
        }

        private static Point3d P(double x, double y)
        {
            return new Point3d(x, y, 0);
        }

        private static void Near(Point3d expected, Point3d actual)
        {
            // Absolute distance tolerance of 1e-6 drawing units; the message prints both points on
            // failure.
            Assert.True(expected.DistanceTo(actual) < 1e-6, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void AddsToModelSpaceAndToTheCurrentLayout()
        {
            OpenInLayout();
            // Capture starts before the adds, so the error text from the duplicate add on the next
            // lines is recorded.
            var output = TestDrawing.CaptureOutput();
            Line line = new Line(P(0, 0), P(1, 0));
            // Three AddToModelSpace overloads: entity only, with a document, and with a database.
            // All three land in model space even though the current layout is paper space.
            ObjectId a = CAcadEntity.AddToModelSpace(line);
            ObjectId b = CAcadEntity.AddToModelSpace(CAcadDb.acDoc, new Circle(P(5, 5), Vector3d.ZAxis, 2));
            ObjectId c = CAcadEntity.AddToModelSpace(CAcadDb.CurrentDB, new Arc(P(5, 5), 3, 0, Math.PI));
            ObjectId d = CAcadEntity.AddToPaperSpace(new Line(P(0, 0), P(2, 2)));
            // The ids come back in the order they were added, and none of them appears in paper
            // space.
            Assert.Equal(new[] { a, b, c }, TestDrawing.Space().Select(e => e.ObjectId));
            Assert.Equal(new[] { d }, TestDrawing.Space("*Paper_Space").Select(e => e.ObjectId));

            // 已在图中的实体：错误写到命令行，不给 id，不重复加入
            Assert.True(CAcadEntity.AddToModelSpace(line).IsNull);
            Assert.Contains("eAlreadyInDb", output.ToString());
            Assert.Equal(3, TestDrawing.Space().Count);
        }

        [Fact]
        public void LooksUpByHandleOrIdAndReadsLayerExtentsArea()
        {
            // Handle 2A is a closed (70|1) 10×10 lightweight polyline on layer 墙, and handle 2B is
            // a text on layer 0.
            TestDrawing.Open("LWPOLYLINE|5|2A|8|墙|90|4|70|1|10|0|20|0|10|10|20|0|10|10|20|10|10|0|20|10", "TEXT|5|2B|8|0|10|0|20|0|40|2|1|T");
            ObjectId pl = CAcadEntity.GetobjByHandle(new Handle(0x2A));
            Assert.IsType<Polyline>(CAcadEntity.GetEntByHandle(new Handle(0x2A)));
            // GetEntByID and OpenObject with a null first argument both open the same polyline.
            Assert.Equal(new[] { pl, pl }, new[] { CAcadEntity.GetEntByID(pl, OpenMode.ForRead).ObjectId, CAcadEntity.OpenObject(null, pl, OpenMode.ForRead).ObjectId });
            Assert.IsType<LayerTable>(CAcadEntity.OpenObjectDB(null, CAcadDb.CurrentDB.LayerTableId, OpenMode.ForRead));
            Assert.Equal(new[] { "墙", "墙", "墙" }, new[] { CAcadEntity.getLayByObjid(pl), CAcadEntity.getLayByObjid(CAcadDb.acDoc, pl), CAcadEntity.getEntLayer(pl) });
            Point3d min = new Point3d(), max = new Point3d();
            // getEntExt fills min and max through ref; for the square, max is (10,10).
            CAcadEntity.getEntExt(pl, ref min, ref max);
            Near(P(10, 10), max);
            // The closed square gives an area of 10×10 = 100. The text at 2B is not a closed curve
            // and reports 0.
            Assert.Equal(100, CAcadEntity.getArea(null, pl), 9);
            Assert.Equal(0, CAcadEntity.getArea(null, CAcadEntity.GetobjByHandle(new Handle(0x2B))));
            // IsValueId gives false for the live polyline and true for ObjectId.Null; after the
            // erase below it also gives true for the erased id.
            Assert.Equal(new[] { false, true }, new[] { CAcadEntity.IsValueId(pl), CAcadEntity.IsValueId(ObjectId.Null) });

            // 没有的句柄、已删除的实体：不给出
            Assert.True(CAcadEntity.GetobjByHandle(new Handle(0x999)).IsNull);
            Assert.Null(CAcadEntity.GetEntByHandle(new Handle(0x999)));
            CAcadEntity.delEnt(null, pl);
            Assert.True(CAcadEntity.IsValueId(pl));
            // Once erased, the id opens to null, the handle no longer resolves, and the layer
            // lookup yields "".
            Assert.Equal(new object[] { null, null, "" }, new object[] { CAcadEntity.GetEntByID(pl, OpenMode.ForRead), CAcadEntity.GetEntByHandle(new Handle(0x2A)), CAcadEntity.getLayByObjid(pl) });
        }

        [Fact]
        public void CreatesGeometryAndOnlyTheLineAndPolylinesGoIntoTheDrawing()
        {
            TestDrawing.OpenWith(Layers);
            // This overload adds the line on layer 红 with colour index 2; it becomes model[0]
            // below.
            Line line = CAcadEntity.CreaLine(P(0, 0), P(3, 4), "红", 2);
            // CreaLines only builds the line, so its ObjectId stays null.
            Assert.True(CAcadEntity.CreaLines(P(0, 0), P(3, 4)).ObjectId.IsNull);
            // With the bool set to true the line is added (model[1]); with false it stays out of
            // the drawing.
            Line added = CAcadEntity.CreaLine(P(0, 0), P(3, 4), true);
            Assert.True(CAcadEntity.CreaLine(P(0, 0), P(3, 4), false).ObjectId.IsNull);
            // The circle has radius 3, so its area is 9π ≈ 28.27; it is built but not added.
            Assert.Equal(9 * Math.PI, CAcadEntity.CreaCir(P(1, 2), 3).Area, 9);
            // Centre at the origin, radius 2, angles 0 to π/2, so the end point is (0,2).
            Near(P(0, 2), CAcadEntity.CreatArc(P(0, 0), 2, 0, Math.PI / 2).EndPoint);
            // Centre (1,1), start (3,1), end (1,3). With a last argument of 0 the radius is the
            // distance from centre to start, 2; with 5 the arc takes radius 5.
            Arc byPoints = CAcadEntity.CreatArc(P(1, 1), P(3, 1), P(1, 3), 0);
            Near(P(1, 3), byPoints.EndPoint);
            Assert.Equal(new[] { 2.0, 5.0 }, new[] { byPoints.Radius, CAcadEntity.CreatArc(P(1, 1), P(3, 1), P(1, 3), 5).Radius });
            AttributeDefinition att = CAcadEntity.AttributeDefinition("编号", "输入编号", "A1", P(1, 1));
            // The attribute definition keeps tag, prompt, default text and position as given, and
            // is not constant.
            Assert.Equal(new object[] { "编号", "输入编号", "A1", false, P(1, 1) }, new object[] { att.Tag, att.Prompt, att.TextString, att.Constant, att.Position });

            // Width 5 on the default layer "0". The polyline's start point is the second argument
            // (10,0), not the first.
            CAcadEntity.AddLightweightPolyline(new Point2d(0, 0), new Point2d(10, 0), 5);
            CAcadEntity.AddLightweightPolyline(new Point2d(0, 0), new Point2d(0, 10), 0, "蓝");
            List<Entity> model = TestDrawing.Space();
            // Drawing order is the two added lines, then the two polylines. The count of 4 on the
            // next lines confirms that the circle, arcs and CreaLines result were never added.
            Assert.Equal(new object[] { line, "红", 2, added }, new object[] { model[0], line.Layer, line.ColorIndex, model[1] });
            Polyline wide = (Polyline)model[2];
            Polyline thin = (Polyline)model[3];
            Near(P(10, 0), wide.StartPoint);
            Near(P(0, 10), thin.StartPoint);
            Assert.Equal(new object[] { 4, 5.0, "0", 0.0, "蓝" }, new object[] { model.Count, wide.ConstantWidth, wide.Layer, thin.ConstantWidth, thin.Layer });
        }

        private static string Props(DBText t)
        {
            // Colour index 256 in these strings means ByLayer.
            return t.Layer + "," + t.TextStyleName + "," + t.ColorIndex + "," + t.WidthFactor;
        }

        [Fact]
        public void SingleLineTextIsCentredOnOrStartsAtThePoint()
        {
            TestDrawing.OpenWith(Layers);
            ObjectId style = Style();
            Point3d p = P(100, 50);
            // Seven variants that should place the text with its horizontal centre and its bottom
            // at p.
            DBText[] centred =
            {
                CAcadEntity.CreatCentDBText("中文", 10, 0, p, "红"),
                CAcadEntity.CreatDBTextCen("中文", 10, 0, p, "红"),
                CAcadEntity.CreatDBTextCen(" 中文 ", 10, 0, p, "红", style),
                CAcadEntity.CreatDBTextCenS("中文", 10, 0, p, "红", style, 3),
                CAcadEntity.CreatDBTextCenW("中文", 0.6, 10, 0, p, "红", style),
                CAcadEntity.CreatDBTextCenW("中文", 0.6, 10, 0, p, "红"),
                CAcadEntity.CreatDBText("中文", 10, 0, p)
            };
            // The midpoint of the extents in X and the minimum Y of the extents must both match p.
            Assert.All(centred, t => Near(p, P((t.GeometricExtents.MinPoint.X + t.GeometricExtents.MaxPoint.X) / 2, t.GeometricExtents.MinPoint.Y)));
            // The S variant's last argument sets colour index 3, the W variants set width factor
            // 0.6, and the variant with no layer argument puts the text on "0".
            Assert.Equal(new[] { "红,Standard,256,1", "红,Standard,256,1", "红,仿宋,256,1", "红,仿宋,3,1", "红,仿宋,256,0.6", "红,Standard,256,0.6", "0,Standard,256,1" }, centred.Select(Props));

            // Left-aligned variants with rotation 0.5 rad; CreatDBTextCenSEX returns an id, so its
            // text is opened for reading.
            DBText[] left =
            {
                CAcadEntity.CreatDBText("左", 10, 0.5, p, "红"),
                CAcadEntity.CreatDBText("左", 10, 0.5, p, "", style),
                CAcadEntity.CreatDBTextS("左", 10, 0.5, p, null, style, 4),
                (DBText)CAcadEntity.OpenObject(null, CAcadEntity.CreatDBTextCenSEX("左", 10, 0.5, p, "蓝", style, 5), OpenMode.ForRead)
            };
            Assert.All(left, t => Assert.Equal(new object[] { p, TextHorizontalMode.TextLeft, 0.5 }, new object[] { t.Position, t.HorizontalMode, t.Rotation }));
            // An empty or null layer falls back to "0". These variants default the width factor to
            // 0.8, except CreatDBTextCenSEX, which keeps 1.
            Assert.Equal(new[] { "红,Standard,256,0.8", "0,仿宋,256,0.8", "0,仿宋,4,0.8", "蓝,仿宋,5,1" }, left.Select(Props));

            // Height 200 and width factor 0.6; without a layer the text goes on "0", with "蓝" it
            // goes on that layer.
            CAcadEntity.CreateText("甲", p, 200, 0.6);
            CAcadEntity.CreateText("乙", p, 200, 0.6, "蓝");
            Assert.Equal(new object[] { p, 200.0, "0,Standard,256,0.6", "蓝" }, new object[] { Text("甲").Position, Text("甲").Height, Props(Text("甲")), Text("乙").Layer });

            // 不加入图中的文字，中心在点上
            Extents3d loose = CAcadEntity.CreatDBTextll("中", 10, 0, p).GeometricExtents;
            // The loose text is centred in both X and Y on p, unlike the bottom-centred texts
            // above.
            Near(p, P((loose.MinPoint.X + loose.MaxPoint.X) / 2, (loose.MinPoint.Y + loose.MaxPoint.Y) / 2));
            // 7 centred + 4 left + 2 CreateText = 13 texts in model space; the loose text is not
            // among them.
            Assert.Equal(13, Texts());
        }

        private static DataTable Table(string[] columns, params Func<string, string>[] rows)
        {
            DataTable dt = new DataTable();
            Array.ForEach(columns, c => dt.Columns.Add(c));
            // Each row function is called once per column, in column order, so a row function with
            // a shared counter consumes values sequentially.
            foreach (Func<string, string> row in rows)
            {
                dt.Rows.Add(columns.Select(c => (object)row(c)).ToArray());
            }
            return dt;
        }

        private static IEnumerable<double> Grid(Func<Polyline, bool> which, Func<Polyline, double> value)
        {
            // Keeps the drawing order of the polylines; callers pick verticals or horizontals by
            // comparing end coordinates.
            return TestDrawing.Space().OfType<Polyline>().Where(which).Select(value);
        }

        [Fact]
        public void TablesAreDrawnAtTheTypedPoint()
        {
            Document doc = TestDrawing.OpenWith(Layers);
            string[] rows = { "住宅", "A", "1234.5", "45%", "商业用房", "B", "12", "5%", "车库", "C", "3456", "50%" };
            int r = 0;
            // Each lambda ignores the column name and takes the next element of rows. The three
            // rows are therefore 住宅/A/1234.5/45%, 商业用房/B/12/5% and 车库/C/3456/50%.
            DataTable dt = Table(new[] { "名称", "类型", "面积", "比例" }, c => rows[r++], c => rows[r++], c => rows[r++]);
            // Cancelling the base-point prompt makes CreatTable draw nothing.
            TestDrawing.Input("*Cancel*");
            CAcadEntity.CreatTable(dt);
            Assert.Empty(TestDrawing.Space());

            // 列宽：前两列按第二行文字长 ×180，其余按列名长 ×180；行高 400；外框宽 10；三位以内的数字宽度系数 1
            TestDrawing.Input("1000,2000");
            CAcadEntity.CreatTable(dt);
            // With the rule above: 商业用房 has 4 characters × 180 = 720, so the line moves from 1000
            // to 1720; B adds 180, giving 1900; 面积 and 比例 add 360 each, giving 2260 and 2620.
            Assert.Equal(new[] { 1000.0, 1720, 1900, 2260, 2620 }, Grid(l => l.StartPoint.X == l.EndPoint.X, l => l.StartPoint.X));
            // A header plus three data rows, each 400 high, going down from Y 2000, give five
            // horizontal lines.
            Assert.Equal(new[] { 2000.0, 1600, 1200, 800, 400 }, Grid(l => l.StartPoint.Y == l.EndPoint.Y, l => l.StartPoint.Y));
            // Five vertical lines come first, then five horizontal lines; only the outermost of
            // each group have width 10.
            Assert.Equal(new[] { 10.0, 0, 0, 0, 10, 10, 0, 0, 0, 10 }, Grid(l => true, l => l.ConstantWidth));
            // Cell text sits 60 right of the cell's left edge and 20 above its bottom: 1000+60,
            // 1600+20 for the header, and 1900+60, 1200+20 for 1234.5.
            Near(P(1060, 1620), Text("名称").Position);
            Near(P(1960, 1220), Text("1234.5").Position);
            Assert.Equal(new[] { 0.6, 0.6, 1.0, 1.0 }, new[] { Text("1234.5").WidthFactor, Text("45%").WidthFactor, Text("车库").WidthFactor, Text("12").WidthFactor });
            // 4 header texts + 3×4 cell texts = 16.
            Assert.Equal(16, Texts());
            // CreatTable leaves the document unlocked once it returns.
            Assert.Equal(DocumentLockMode.NotLocked, doc.LockMode());

            // 只有一行时列宽按这一行
            TestDrawing.OpenWith(Layers);
            TestDrawing.Input("0,0");
            CAcadEntity.CreatTable(Table(new[] { "名称", "类型", "面积" }, c => c == "名称" ? "住宅" : "A"));
            // The only row is 住宅/A/A: 住宅 gives 2×180 = 360, A gives 180, reaching 540, and the
            // third column uses its name 面积, 2×180 = 360, reaching 900.
            Assert.Equal(new[] { 0.0, 360, 540, 900 }, Grid(l => l.StartPoint.X == l.EndPoint.X, l => l.StartPoint.X));

            // 智能表格：去掉“户型面积类型”列，第一列相同的行合并，表右移 1620，注释写在表下
            doc = TestDrawing.OpenWith(Layers);
            rows = new[] { "住宅", "A", "10", "1234.5", "住宅", "B", "12", "900", "商业", "C", "3", "500" };
            r = 0;
            DataTable smart = Table(new[] { "户型面积类型", "户型", "套数", "面积" }, c => rows[r++], c => rows[r++], c => rows[r++]);
            TestDrawing.Input("0,0");
            // Layer 蓝 and two notes; per the assertions, every entity drawn goes on that layer.
            CAcadEntity.CreatTable(smart, "蓝", new ArrayList { "注1", "注2" });
            // The column is removed from the DataTable that was passed in, not from a copy.
            Assert.False(smart.Columns.Contains("户型面积类型"));
            Assert.All(TestDrawing.Space(), e => Assert.Equal("蓝", e.Layer));
            // 810 is midway across the first column, 0 to 1620; the 住宅 cell spans the two merged
            // rows.
            Near(P(810, -950), Text("住宅").AlignmentPoint);
            Near(P(810, -1550), Text("商业").AlignmentPoint);
            Near(P(0, -2300), Text("注2").Position);
            Near(P(3270, -1580), Text("500").Position);
            // Sorted, because the drawing order of the vertical lines is not the order in X.
            Assert.Equal(new[] { 0.0, 1620, 1770, 3210, 3670 }, Grid(l => l.StartPoint.X == l.EndPoint.X, l => l.StartPoint.X).OrderBy(x => x));
            // Full-width horizontal lines exist at 0, -400, -1200 and -1600 but not at -800, where
            // the two 住宅 rows are merged.
            Assert.Equal(new[] { 0.0, -400, -1200, -1600 }, Grid(l => l.StartPoint.X == 1620 && l.EndPoint.X == 0, l => l.StartPoint.Y));
            Assert.Equal(DocumentLockMode.NotLocked, doc.LockMode());
        }

        [Fact]
        public void RegistrationFormsAreFilledFromTheTablesAtTheBasePoint()
        {
            // RollID is padded with spaces; the text found below is R001, so the value is trimmed
            // before it is written.
            DataTable roll = Table(new[] { "RollID", "OpYear", "ComName" }, c => c == "RollID" ? " R001 " : "v" + c);
            DataTable project = Table(("TotalArea UnderConstructArea Project TotalMapTarget FrameKind Height ConstructKind ProjectKind OverGroundLayer UnderGroundLayer "
                + "ConsmationType JzHuS UpfloorPark GaragePark DownfloorPark TotalPark PropManArea NotUpCapacityArea CommunityArea NotDownCapacityArea "
                + "NotUpCapacityAreaPlot NotDownCapacityAreaPlot TotalMapTarget_TM Remark").Split(' '), c => "v" + c);
            string[] floorColumns = ("LayerCount HourseArea HotalHourseArea HourseOtherArea FrontArea GarageArea OtherArea FrontAreaDown GarageAreaDown OtherAreaDown "
                + "UpCapacityArea DownCapacityArea TotalConArea").Split(' ');
            // Two floor rows: LayerCount 1 with UpCapacityArea 0 and 1.5 elsewhere, then 合计 with 0
            // and 3 elsewhere.
            DataTable floors = Table(floorColumns, c => c == "LayerCount" ? "1" : c == "UpCapacityArea" ? "0" : "1.5", c => c == "LayerCount" ? "合计" : c == "UpCapacityArea" ? "0" : "3");
            Point3d bp = P(1000, 50000);

            TestDrawing.OpenWith(Layers);
            // The style-less overload writes 18 + 26 texts, both zero UpCapacityArea values
            // included (Texts("0") is 2).
            Assert.True(CAcadEntity.JZ(bp, "红", roll, project, floors));
            Assert.Equal(18 + 26, Texts());
            Near(P(8458.42155, 46219.7753), Text("R001").AlignmentPoint);
            Near(P(2739.8737, 38091.8012), Text("1").AlignmentPoint);
            Assert.Equal(new object[] { 400.0, 0.6, 2 }, new object[] { Text("R001").Height, Text("1").WidthFactor, Texts("0") });

            // Runs both overloads that take a text style; they differ only in their header text
            // count, 21 against 23.
            for (int overload = 0; overload < 2; overload++)
            {
                TestDrawing.OpenWith(Layers);
                Assert.True(overload == 0 ? CAcadEntity.JZJSDT(bp, "红", roll, project, floors, Style()) : CAcadEntity.JZ(bp, "红", roll, project, floors, Style()));
                Assert.Equal((overload == 0 ? 21 : 23) + 26, Texts());
                // The remark is the only MText, with "备注：" prefixed to the Remark value.
                MText remark = TestDrawing.Space().OfType<MText>().Single();
                Assert.Equal(new object[] { "备注：vRemark", 300.0, 23237.505, "红", "仿宋" }, new object[] { remark.Contents, remark.TextHeight, remark.Width, remark.Layer, remark.TextStyleName });
                Near(P(2163.6308, 18075.9299), remark.Location);
                // 明细宽 0.9；容积率面积为 0 的楼层留空，合计行照写
                Assert.Equal(new object[] { 0.9, 300.0, "仿宋", 1 }, new object[] { Text("1").WidthFactor, Text("1").Height, Text("1").TextStyleName, Texts("0") });
            }

            var output = TestDrawing.CaptureOutput();
            TestDrawing.OpenWith(Layers);
            // Clone copies the columns but no rows, so the floor table is empty. JZ still returns
            // true but draws nothing and prints the message.
            Assert.True(CAcadEntity.JZ(bp, "红", roll, project, floors.Clone()));
            Assert.Empty(TestDrawing.Space());
            Assert.Contains("项目详细内容为空!", output.ToString());
        }

        [Fact]
        public void ColourLinetypeAndLineweightComeFromTheLayerWhenByLayer()
        {
            // 块 BOX 写在 TABLES 段之后的 BLOCKS 段里
            TestDrawing.OpenWith(Layers + "0|ENDSEC|0|SECTION|2|BLOCKS|0|BLOCK|2|BOX|10|0|20|0|0|LINE|8|0|10|0|20|0|11|2|21|0|0|ENDBLK|",
                "LINE|5|30|8|红|10|0|20|0|11|10|21|0",
                "LWPOLYLINE|5|31|8|蓝|62|3|6|Continuous|370|50|90|2|43|2|10|0|20|20|10|10|20|20",
                "TEXT|5|32|8|蓝|7|仿宋|10|30|20|0|40|5|50|90|1|ABC",
                "INSERT|5|33|8|0|2|BOX|10|50|20|50|41|3");
            ObjectId lineId = CAcadEntity.GetobjByHandle(new Handle(0x30));
            ObjectId plId = CAcadEntity.GetobjByHandle(new Handle(0x31));
            Entity line = CAcadEntity.GetEntByID(lineId, OpenMode.ForRead);
            Polyline pl = (Polyline)CAcadEntity.GetEntByID(plId, OpenMode.ForRead);
            Entity text = CAcadEntity.GetEntByHandle(new Handle(0x32));
            Entity insert = CAcadEntity.GetEntByHandle(new Handle(0x33));

            // The ByLayer line resolves to its layer's colour 1; the polyline reports its own
            // colour 3.
            Assert.Equal(new[] { 1, 3, 1, 3 }, new[] { CAcadEntity.getEntColor(lineId), CAcadEntity.getEntColor(plId), CAcadEntity.getColorIndex(line), CAcadEntity.getColorIndex(pl) });
            Assert.Equal(new[] { "255,0,0", "0,255,0" }, new[] { CAcadEntity.getColorRGB(line), CAcadEntity.getColorRGB(pl) });
            // The packed value holds red in the low byte: 255,0,0 gives 0xFF and 0,255,0 gives
            // 0xFF00.
            Assert.Equal(new[] { 0xFF, 0xFF00 }, new[] { CAcadEntity.getColorASIRGB(line), CAcadEntity.getColorASIRGB(pl) });
            Assert.Equal(new[] { "DASHED", "Continuous", "DASHED", "Continuous" },
                new[] { CAcadEntity.getEntLineType(lineId), CAcadEntity.getEntLineType(plId), CAcadEntity.getLineType(line), CAcadEntity.getLineType(pl) });
            // The line's lineweight 0.3 comes from layer 红. getLineW on a polyline returns its
            // constant width 2, while getEntLineW(plId) on the next line returns its lineweight,
            // 50 → 0.5.
            Assert.Equal(new[] { 0.3, 0.3, 2, 2 }, new[] { CAcadEntity.getEntLineW(lineId), CAcadEntity.getLineW(line), CAcadEntity.getLineW(pl), CAcadEntity.getPlCostW(pl) });
            Assert.Equal(0.5, CAcadEntity.getEntLineW(plId));

            // 代表点：曲线取起点（在原点时取范围中心），文字取范围中心，块取插入点
            Near(P(5, 0), CAcadEntity.getEntPoint(line));
            Near(P(0, 20), CAcadEntity.getEntPoint(pl));
            Near(P(27.5, 4.5), CAcadEntity.getEntPoint(text));
            Near(P(50, 50), CAcadEntity.getEntPoint(insert));
            // The block scale comes back as the string "3"; a block name asked of a non-insert is
            // "".
            Assert.Equal(new object[] { 5.0, "ABC", "仿宋", "BOX", "3", "" }, new object[] { CAcadEntity.getEntTextH(text), CAcadEntity.getEntTextString(text),
                CAcadEntity.getEntTextFont(text), CAcadEntity.getBlockName(insert), CAcadEntity.getBlockScale(insert), CAcadEntity.getBlockName(line) });

            Assert.True(CAcadEntity.setEntColor(null, plId, 6) && CAcadEntity.getEntColor(plId) == 6);
            // Setting a ByLayer colour makes getEntColor report the layer colour of 蓝, 5.
            Assert.True(CAcadEntity.setEntColor(null, plId, Color.FromColorIndex(ColorMethod.ByLayer, 0)) && CAcadEntity.getEntColor(plId) == 5);
            // A null id cannot be coloured, so the call returns false.
            Assert.False(CAcadEntity.setEntColor(null, ObjectId.Null, 6));

            // 蓝层上的红色（索引 1）实体取自己的颜色
            Assert.True(CAcadEntity.setEntColor(null, plId, 1));
            // The polyline is reopened so that the reads see the colour just written.
            pl = (Polyline)CAcadEntity.GetEntByID(plId, OpenMode.ForRead);
            Assert.Equal(new object[] { 1, "255,0,0", 0xFF }, new object[] { CAcadEntity.getColorIndex(pl), CAcadEntity.getColorRGB(pl), CAcadEntity.getColorASIRGB(pl) });
        }

        [Fact]
        public void DeletesByIdEntityCollectionAndTheCurrentLayout()
        {
            // One model-space line, then a line and a circle in paper space (67|1).
            OpenInLayout("LINE|8|0|10|0|20|0|11|10|21|0", "LINE|8|0|67|1|10|0|20|0|11|5|21|5", "CIRCLE|8|0|67|1|10|0|20|0|40|1");
            Database db = CAcadDb.CurrentDB;
            ObjectId[] ids = Enumerable.Range(0, 4).Select(i => CAcadEntity.AddToModelSpace(new Line(P(i, 0), P(i, 1)))).ToArray();
            Assert.True(CAcadEntity.delEnt(null, ids[0]));
            // Erasing an already-erased id returns false.
            Assert.False(CAcadEntity.delEnt(null, ids[0]));
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The Entity overload works on an object opened for write in the caller's
                // transaction, which must then be committed.
                Assert.True(CAcadEntity.delEnt(db, (Entity)tr.GetObject(ids[1], OpenMode.ForWrite)));
                tr.Commit();
            }
            ObjectIdCollection both = new ObjectIdCollection();
            both.Add(ids[2]);
            both.Add(ids[3]);
            Assert.True(CAcadEntity.delEnt(null, both));
            // A second call on the same collection returns false because both ids are already
            // erased.
            Assert.False(CAcadEntity.delEnt(null, both));
            Assert.All(ids, id => Assert.True(id.IsErased));

            // 当前布局是图纸空间：只删图纸空间里的实体
            Assert.True(CAcadEntity.delEntByLayOut());
            Assert.Empty(TestDrawing.Space("*Paper_Space"));
            // Only the DXF model-space line is left, since the four added lines were erased above.
            Assert.Single(TestDrawing.Space());

            // 锁定图层上的实体删不掉：其余的照删，结果为 false
            CAcadLayer.creaLay(null, "锁");
            CAcadLayer.setLayLock("锁");
            Line locked = new Line(P(0, 0), P(1, 1));
            locked.Layer = "锁";
            CAcadEntity.AddToPaperSpace(locked);
            CAcadEntity.AddToPaperSpace(new Line(P(0, 0), P(2, 2)));
            // The locked line stays and the unlocked one is erased, yet the call returns false.
            Assert.False(CAcadEntity.delEntByLayOut());
            Assert.Equal(new[] { locked.ObjectId }, TestDrawing.Space("*Paper_Space").Select(e => e.ObjectId));
        }
    }
}
