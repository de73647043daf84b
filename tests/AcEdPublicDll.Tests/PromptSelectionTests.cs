using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace AcEdPublicDll.Tests
{
    // 问题 5：提示、选择集与过滤、拖动、视图、提示框与文档级调用
    public class PromptSelectionTests
    {
        /// <summary>
        /// Wall runs 0,0 to 10,0; Door runs 20,0 to 30,0; Ring has centre 5,5 and radius 2; Square
        /// spans 40..50; Bow has centre 0,20, radius 5, from 0 to 90 degrees. Group 5 fixes the
        /// handles used below.
        /// </summary>
        private const string Wall = "LINE|5|F00|8|墙|10|0|20|0|11|10|21|0|1001|ID|1000|A1";
        private const string Door = "LINE|5|F10|8|门|10|20|20|0|11|30|21|0";
        private const string Ring = "CIRCLE|5|F20|8|墙|10|5|20|5|40|2";
        private const string Square = "LWPOLYLINE|5|F30|8|门|90|4|70|1|10|40|20|40|10|50|20|40|10|50|20|50|10|40|20|50|1001|ID|1000|B2";
        private const string Bow = "ARC|5|F40|8|0|10|0|20|20|40|5|50|0|51|90";

        private static ObjectId Id(long handle)
        {
            return CAcadDb.CurrentDB.GetObjectId(false, new Handle(handle), 0);
        }

        private static Point3dCollection Points(params double[] xy)
        {
            Point3dCollection pts = new Point3dCollection();
            for (int i = 0; i < xy.Length; i += 2)
            {
                pts.Add(new Point3d(xy[i], xy[i + 1], 0));
            }
            return pts;
        }

        [Fact]
        public void SessionCallsReadTheActiveDrawingAndQueueCommands()
        {
            Document doc = TestDrawing.Open(Wall);
            var output = TestDrawing.CaptureOutput();
            // Text height is 1250 / DIMSCALE: 1250 with the default scale 1, and 1250 / 100 = 12.5
            // below.
            Assert.Equal(1250, CAcadDb.DBTextHeight, 6);
            Assert.True(CAcadDb.refresh(null));
            Assert.Equal(DocumentLockMode.NotLocked, doc.LockMode());

            // 视图 VIEWCTR (6,4.5)、VIEWSIZE 9、屏幕 1024x768：宽 12
            Point2dCollection corners = CAcadDb.getCadExt();
            Assert.Equal(new Point2d(0, 0), corners[0]);
            // 9 × 1024 / 768 = 12 wide around centre x 6, so the corners run from 0 to 12 in x.
            Assert.Equal(new Point2d(12, 9), corners[2]);

            // 发送的命令行文字先于标准输入读取
            TestDrawing.Input("7,7");
            Assert.True(CAcadDb.SendCommend("3,4 "));
            Point3d pt = new Point3d();
            Assert.True(CAcadGet.getpoint("点", ref pt));
            Assert.Equal(new Point3d(3, 4, 0), pt);

            CAcadDb.GetVersion();
            Assert.Contains("AC1015", output.ToString());
            CAcadDb.LoadAssembly(typeof(CAcadDb).Assembly.Location);
            Assert.Contains("已成功载入！", output.ToString());
            // A missing file throws instead of returning.
            Assert.ThrowsAny<Exception>(() => CAcadDb.OpenDwgBYDataBase(TestDrawing.Folder + "/none.dxf"));

            // 文件头的标注比例 $DIMSCALE
            TestDrawing.OpenWith("0|ENDSEC|0|SECTION|2|HEADER|9|$DIMSCALE|40|100|");
            Assert.Equal(12.5, CAcadDb.DBTextHeight, 6);
        }

        [Fact]
        public void SelectionsTakeExactlyWhatTheirWindowPolygonOrFilterTakes()
        {
            Document doc = TestDrawing.Open(Wall, Door, Ring, Square);
            Assert.Equal(new long[] { 0xF00, 0xF10, 0xF20, 0xF30 }, TestDrawing.Handles(CAcadDb.itorDb(doc)));
            Assert.Equal(TestDrawing.Handles(CAcadDb.itorDb((Document)null)), TestDrawing.Handles(CAcadGet.itorDb(doc.Database)));

            // 窗口只取完全在内的；交叉窗口也取只碰到的线；圆内的交叉窗口碰不到圆
            Assert.Equal(new long[] { 0xF20 }, TestDrawing.Handles(CAcadGet.getDbObjCollectionByWindow(doc, new Point3d(-1, -1, 0), new Point3d(8, 8, 0), null)));
            // Only the door line reaches into the strip from x 25 to 35.
            Assert.Equal(new long[] { 0xF10 }, TestDrawing.Handles(CAcadGet.getDbObjCollectionByCrossingWindow(doc, new Point3d(25, -1, 0), new Point3d(35, 1, 0), null)));
            Assert.Empty(TestDrawing.Handles(CAcadGet.getDbObjCollectionByCrossingWindow(doc, new Point3d(4.5, 4.5, 0), new Point3d(5.5, 5.5, 0), null)));
            // 三角形窗口多边形包住圆，交叉多边形再碰到方框的一角
            Point3dCollection tri = Points(-2, 2, 20, 2, -2, 20);
            Assert.Equal(new long[] { 0xF20 }, TestDrawing.Handles(CAcadGet.getDbObjCollectionByWindowPolygon(doc, tri, null)));
            // This small triangle only touches the square's corner at 40,40.
            Assert.Equal(new long[] { 0xF30 }, TestDrawing.Handles(CAcadGet.getDbObjCollectionByCrossingPolygon(doc, Points(39, 39, 45, 41, 41, 45), null)));

            // 图层过滤、扩展数据过滤，以及 <or 组与通配的类型
            SelectionFilter onWall = new SelectionFilter(new[] { new TypedValue(8, "墙") });
            Assert.Equal(new long[] { 0xF00, 0xF20 }, TestDrawing.Handles(CAcadGet.getDbObjCollection(doc, onWall)));
            // The 1000 value "A*" is a wildcard, so B2 on the square does not match.
            Assert.Equal(new long[] { 0xF00 }, TestDrawing.Handles(CAcadGet.getDbObjCollectionByCrossingWindow(doc, new Point3d(-1, -1, 0), new Point3d(60, 60, 0),
                new SelectionFilter(new[] { new TypedValue(1001, "ID"), new TypedValue(1000, "A*") }))));
            SelectionFilter orGroup = new SelectionFilter(new[] { new TypedValue(-4, "<or"), new TypedValue(0, "CIRCLE,LW*"), new TypedValue(8, "门"), new TypedValue(-4, "or>") });
            // Circles, LW* types, or anything on 门.
            Assert.Equal(new long[] { 0xF10, 0xF20, 0xF30 }, TestDrawing.Handles(CAcadGet.getDbObjCollection(doc.Editor, orGroup)));
            Assert.Empty(TestDrawing.Handles(CAcadGet.getDbObjCollection(doc, new SelectionFilter(new[] { new TypedValue(0, "TEXT") }))));
            // 选择曲线：直线、圆与多段线都是曲线
            TestDrawing.Input("ALL", "");
            Assert.Equal(new long[] { 0xF00, 0xF10, 0xF20, 0xF30 }, TestDrawing.Handles(CAcadGet.GetSelection()));

            // 全选也取关闭图层上的实体
            CAcadLayer.setLayOff("门");
            // An empty layer name searches every layer, including the off layer 门.
            Assert.Equal(0xF30, CAcadEntity.GetEntByXdataID("", "B2").ObjectId.Handle.Value);
            CAcadLayer.setLayOn("门");
            Assert.Equal(0xF00, CAcadEntity.GetEntByXdataID("墙", "A1").ObjectId.Handle.Value);
            Assert.Null(CAcadEntity.GetEntByXdataID("门", "A1"));

            // 交互选择：窗口、点选，空行结束；按图层名单过滤
            TestDrawing.Input("W -1,-1 11,8", "25,0", "");
            // The window -1,-1 to 11,8 encloses the wall and the ring; the point 25,0 picks the
            // door.
            Assert.Equal(new long[] { 0xF00, 0xF10, 0xF20 }, TestDrawing.Handles(CAcadGet.getDbObjCollectionBySelection(doc, null, "选择")));
            TestDrawing.Input("C -1,-1 60,60", "");
            // The crossing takes everything, then only entities on layers in the list 门 are kept.
            Assert.Equal(new long[] { 0xF10, 0xF30 }, TestDrawing.Handles(CAcadGet.getDbObjCollectionBySelection(doc.Editor, null, "选择", new ArrayList { "门" })));
            // ALL 也取关闭图层上的，锁定图层上的不取
            CAcadLayer.setLayOff("墙");
            CAcadLayer.setLayLock("门");
            TestDrawing.Input("ALL", "");
            Assert.Equal(new long[] { 0xF00, 0xF20 }, TestDrawing.Handles(CAcadGet.getDbObjCollectionBySelection(doc, null, "选择")));
            CAcadLayer.setLayOn("墙");
            CAcadLayer.setLayUnLock("门");
            TestDrawing.Input("*Cancel*");
            Assert.Empty(TestDrawing.Handles(CAcadGet.getDbObjCollectionBySelection(doc.Editor, onWall, "选择")));

            SelectionSet a = doc.Editor.SelectAll(onWall).Value;
            SelectionSet b = doc.Editor.SelectWindow(new Point3d(15, -1, 0), new Point3d(55, 55, 0)).Value;
            // a holds F00 and F20; the window holds F10 and F30; the result is the union in handle
            // order.
            Assert.Equal(new long[] { 0xF00, 0xF10, 0xF20, 0xF30 }, TestDrawing.Handles(CAcadGet.JoinSSetObject(a, b)));

            // An empty collection sets nothing and gives false.
            Assert.False(CAcadDb.pickfirst(new ObjectIdCollection()));
            Assert.True(CAcadDb.pickfirst(CAcadGet.getSSetObject(a)));
            Assert.Equal(new long[] { 0xF00, 0xF20 }, TestDrawing.Handles(CAcadGet.getSSetObject(doc.Editor.SelectImplied().Value)));
            Assert.True(CAcadDb.clearpickfist());
            // Once the pickfirst set is cleared, SelectImplied reports Error.
            Assert.Equal(PromptStatus.Error, doc.Editor.SelectImplied().Status);
        }

        [Fact]
        public void SinglePromptsReturnTypedAnswersAndHandleEnterAndCancel()
        {
            Document doc = TestDrawing.Open(Wall, Ring);
            var output = TestDrawing.CaptureOutput();
            Point3d picked = new Point3d();
            // 50,50 hits nothing, so the prompt repeats; 4,0.05 picks the wall, and picked
            // receives that point.
            TestDrawing.Input("50,50", "4,0.05");
            Assert.Equal(0xF00, CAcadGet.getEnt((Document)null, ref picked, "选择").Handle.Value);
            Assert.Equal(new Point3d(4, 0.05, 0), picked);
            // 锁定图层上的圆点不中，再问
            CAcadLayer.setLayLock("墙");
            // 7,5 lies on the ring's edge (centre 5,5, radius 2).
            TestDrawing.Input("7,5", "*Cancel*");
            Assert.True(CAcadGet.getEnt(doc.Editor, ref picked, "选择").IsNull);
            CAcadLayer.setLayUnLock("墙");
            TestDrawing.Input("7,5");
            Assert.Equal(0xF20, CAcadGet.getEnt(doc.Editor, ref picked, "选择").Handle.Value);
            TestDrawing.Input("");
            Assert.True(CAcadGet.getEnt("选择").IsNull);

            // An empty answer is asked again; the 3D point is then kept with its z of 1.
            TestDrawing.Input("", "2.5,3,1");
            Assert.Equal(new Point3d(2.5, 3, 1), CAcadEntity.GetPoint("点"));
            TestDrawing.Input("*Cancel*");
            Assert.Equal(Point3d.Origin, CAcadEntity.GetPoint("点"));
            Assert.Contains("选择点失败", output.ToString());
            Point3d kept = new Point3d(9, 9, 0);
            Assert.False(CAcadGet.getpoint("点", ref kept));
            // On cancel the ref point is left unchanged.
            Assert.Equal(new Point3d(9, 9, 0), kept);

            bool valid = false;
            TestDrawing.Input("2.5", "", "abc");
            Assert.Equal(2.5, CAcadEntEdit.Double("高", ref valid));
            Assert.True(valid);
            // Enter gives 3 and marks it invalid; "abc" gives 0, also invalid, even when valid was
            // true before.
            Assert.Equal(3, CAcadEntEdit.Double("高", ref valid));
            Assert.False(valid);
            valid = true;
            Assert.Equal(0, CAcadEntEdit.Double("高", ref valid));
            Assert.False(valid);
            TestDrawing.Input("", "4", "x");
            // Enter gives 1.5; with a default, "4" is taken and "x" falls back to 7.
            Assert.Equal(1.5, CAcadEntEdit.GetDouble("高", ref valid));
            Assert.Equal(4, CAcadEntEdit.GetDouble("高", 7));
            Assert.Equal(7, CAcadEntEdit.GetDouble("高", 7));
            TestDrawing.Input("x", "-0.5", "");
            // "x" is asked again and a negative answer is accepted; Enter gives 0.
            Assert.Equal(-0.5, CAcadEntEdit.Double("数"));
            Assert.Equal(0, CAcadEntEdit.Double("数"));

            TestDrawing.Input("b", "", "Q", "*Cancel*");
            // "b" selects Beta, Enter gives the first keyword, and "Q" is asked again until the
            // cancel, which gives "".
            Assert.Equal("Beta", CAcadEntEdit.Keywords("选", new[] { "Alpha", "Beta" }));
            Assert.Equal("Alpha", CAcadEntEdit.Keywords("选", new[] { "Alpha", "Beta" }));
            Assert.Equal("", CAcadEntEdit.Keywords("选", new[] { "Alpha", "Beta" }));
        }

        [Fact]
        public void BoundaryCaptureReturnsThePickedCurvesVerticesAndBulges()
        {
            Document doc = TestDrawing.Open(Wall, Ring, Square, Bow);
            Point3dCollection pts = new Point3dCollection();
            DoubleCollection bulges = new DoubleCollection();
            ObjectId id = ObjectId.Null;
            // (0 + 5·cos45°, 20 + 5·sin45°) lies on the arc. A 90° arc has bulge tan(90°/4) =
            // tan(π/8).
            TestDrawing.Input("3.5355,23.5355");
            Assert.True(CAcadDb.PlCon(ref pts, ref bulges, ref id));
            Assert.Equal(0xF40, id.Handle.Value);
            Assert.Equal(new Point3d(5, 20, 0), pts[0]);
            Assert.Equal(new Point3d(0, 25, 0), pts[1]);
            Assert.Equal(Math.Tan(Math.PI / 8), bulges[0], 9);

            var dicpt = new Dictionary<ObjectId, Point3dCollection>();
            var dicbug = new Dictionary<ObjectId, DoubleCollection>();
            // The crossing catches the wall, the ring and the arc; the door starts at x 20,
            // outside it.
            TestDrawing.Input("C -1,-1 11,30", "");
            Assert.True(CAcadDb.PlConColl(ref dicpt, ref dicbug));
            Assert.Equal(new long[] { 0xF00, 0xF20, 0xF40 }, dicpt.Keys.Select(k => k.Handle.Value).OrderBy(h => h));
            Point3dCollection circle = dicpt[Id(0xF20)];
            // The circle becomes four quarter arcs from 7,5 round to 5,3, plus the start point
            // repeated. Each quarter has bulge tan(22.5°) = √2 − 1.
            Assert.Equal(5, circle.Count);
            Assert.Equal(new Point3d(7, 5, 0), circle[0]);
            Assert.Equal(new Point3d(5, 3, 0), circle[3]);
            Assert.All(dicbug[Id(0xF20)].Cast<double>(), b => Assert.Equal(Math.Sqrt(2) - 1, b, 9));

            // 窗口采集只留闭合且至少 4 个顶点的曲线
            dicpt.Clear();
            dicbug.Clear();
            TestDrawing.Input("ALL", "");
            Assert.True(CAcadDb.PlConCollCK(ref dicpt, ref dicbug));
            Assert.Equal(new long[] { 0xF20, 0xF30 }, dicpt.Keys.Select(k => k.Handle.Value).OrderBy(h => h));
            // The closed square also repeats its first vertex, at index 4.
            Assert.Equal(new Point3d(40, 40, 0), dicpt[Id(0xF30)][4]);

            // 逐点取坐标：C 或回车闭合，取消则不成；临时线都删掉
            int before = CAcadDb.itorDb(doc).Count;
            pts = new Point3dCollection();
            bulges = new DoubleCollection();
            // "c" closes, repeating 0,0 as the fourth point. The count check shows the rubber-band
            // lines were erased.
            TestDrawing.Input("0,0", "4,0", "4,3", "c");
            Assert.True(CAcadDb.PlCre(ref pts, ref bulges));
            Assert.Equal(new[] { 0.0, 4, 4, 0 }, pts.Cast<Point3d>().Select(p => p.X));
            Assert.Equal(new[] { 0.0, 0, 3, 0 }, pts.Cast<Point3d>().Select(p => p.Y));
            Assert.Equal(before, CAcadDb.itorDb(doc).Count);
            TestDrawing.Input("4,0", "4,3", "");
            pts = new Point3dCollection();
            Assert.True(CAcadDb.PlCreByP(ref pts, ref bulges, new Point3d(1, 1, 0)));
            // The start point 1,1 plus two points plus the closing repeat gives 4.
            Assert.Equal(4, pts.Count);
            TestDrawing.Input("0,0", "4,0", "4,3", "*Cancel*");
            Assert.False(CAcadDb.PlCre(ref pts, ref bulges));
            Assert.Equal(before, CAcadDb.itorDb(doc).Count);
        }

        // 调用方的拖动循环：加点时取 Update 的多段线，首次加入模型空间
        private static Polyline DrawWithJig(PolyLineJig jig)
        {
            Document doc = CAcadDb.acDoc;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                while (true)
                {
                    // Drag is called once per point; the jig reports through JigStatus what that
                    // input did.
                    PromptResult res = doc.Editor.Drag(jig);
                    PolyLineJig.PolyLineJigStatus st = jig.JigStatus;
                    if (st == PolyLineJig.PolyLineJigStatus.Add || st == PolyLineJig.PolyLineJigStatus.Close || st == PolyLineJig.PolyLineJigStatus.Undo)
                    {
                        // The polyline is rebuilt after every change, so Undo also shrinks it.
                        Polyline pl = jig.Update(1, 0);
                        // The m_PolyLine check adds the polyline only once, and only after it has
                        // a segment.
                        if (pl != null && jig.m_PolyLine.IsNull && pl.NumberOfVertices > 1)
                        {
                            jig.m_PolyLine = CAcadEntity.AddToModelSpace(pl);
                        }
                    }
                    // Close ends the loop too, but only after the closing Update above.
                    if (res.Status == PromptStatus.Cancel || st == PolyLineJig.PolyLineJigStatus.End || st == PolyLineJig.PolyLineJigStatus.Close)
                    {
                        break;
                    }
                }
                // Without the commit, the polyline added inside the loop would be rolled back.
                tr.Commit();
            }
            return jig.m_PolyLine.IsNull ? null : (Polyline)CAcadEntity.OpenObject(null, jig.m_PolyLine, OpenMode.ForRead);
        }

        [Fact]
        public void PolyLineJigDrivenThroughDragGivesVerticesAndBulges()
        {
            TestDrawing.Open();
            // "A" switches to arc mode for 10,0 → 20,10 and "L" switches back. "U" drops 20,30,
            // and "C" closes back to 0,0: five vertices.
            TestDrawing.Input("0,0", "10,0", "A", "20,10", "L", "20,30", "U", "0,20", "C");
            Polyline pl = DrawWithJig(new PolyLineJig(0));
            Assert.True(pl.Closed);
            Assert.Equal(5, pl.NumberOfVertices);
            Assert.Equal(new[] { 0.0, 10, 20, 0, 0 }, Enumerable.Range(0, 5).Select(i => pl.GetPoint2dAt(i).X));
            Assert.Equal(new[] { 0.0, 0, 10, 20, 0 }, Enumerable.Range(0, 5).Select(i => pl.GetPoint2dAt(i).Y));
            Assert.Equal(0, pl.GetBulgeAt(0));
            // The arc turns 90°, so its bulge is tan(π/8).
            Assert.Equal(Math.Tan(Math.PI / 8), pl.GetBulgeAt(1), 9);
            Assert.Equal(0, pl.GetBulgeAt(2));

            // 从给定点开始；回车结束；Undo 退到只剩一段时删去多段线
            TestDrawing.Input("5,5", "9,5", "");
            pl = DrawWithJig(new PolyLineJig(0, new Point3d(1, 1, 0)));
            Assert.False(pl.Closed);
            Assert.Equal(3, pl.NumberOfVertices);
            Assert.Equal(new Point2d(1, 1), pl.GetPoint2dAt(0));
            TestDrawing.Input("1,1", "2,2", "U", "U", "*Cancel*");
            // Two undos leave one vertex; the polyline is removed and nothing is returned.
            Assert.Null(DrawWithJig(new PolyLineJig(0)));
        }

        [Fact]
        public void ToolTipPrintsTheXDataUnderThePointAlsoInANewlyActivatedDrawing()
        {
            Document first = TestDrawing.Open(Wall + "|1001|建筑高度|1000|12|1001|建筑编号|1000|7号", Ring);
            var output = TestDrawing.CaptureOutput();
            CAcadDb.MyToolTip();
            CAcadDb.DocumentActiva();
            CAcadDb.SetPLWid();
            Point3d pt = new Point3d();
            TestDrawing.Input("5,0", "7,5");
            CAcadGet.getpoint("点", ref pt);
            // 7,5 is on the ring, which has no xdata, so [ID] appears only once.
            CAcadGet.getpoint("点", ref pt);
            Assert.Contains("\n[ID]   A1\n[建筑高度]   12\n[建筑编号]   7号", output.ToString());
            Assert.Single(output.ToString().Split(new[] { "[ID]" }, StringSplitOptions.None).Skip(1));

            // 打开另一张图纸：激活事件给它的编辑器也挂上提示
            Document other = CAcadDb.OpenDWG(TestDrawing.WriteDxf("other.dxf", null, "LINE|8|0|10|0|20|0|11|0|21|10|1001|所属图层|1000|墙"));
            Assert.Same(other, CAcadDb.acDoc);
            TestDrawing.Input("0,5");
            CAcadGet.getpoint("点", ref pt);
            Assert.Contains("[所属图层]   墙", output.ToString());

            // 切回第一张图纸：提示不重复挂上
            CAcadDb.DocumentManager.MdiActiveDocument = first;
            TestDrawing.Input("5,0");
            CAcadGet.getpoint("点", ref pt);
            // Two [ID] lines, not three: switching back must not attach the tooltip again.
            Assert.Equal(2, output.ToString().Split(new[] { "[ID]" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void LeaderPointsFollowTheLabelLengthAndTheLeaderIsAdded()
        {
            TestDrawing.Open();
            TestDrawing.Input("0,0", "10,5");
            Point3dCollection pts = CAcadEntity.getLeadPointc("abc", "");
            // The third point moves by characters × DBTextHeight: 10 + 3·1250 for "abc". It goes
            // right when the second point is right of the first, and left otherwise, including the
            // same x.
            Assert.Equal(new Point3d(10 + 3 * 1250, 5, 0), pts[2]);
            TestDrawing.Input("-5,2");
            pts = CAcadEntity.getLeadPointc("", "P", new Point3d(1, 1, 0));
            Assert.Equal(new Point3d(-5 - 7 * 1250, 2, 0), pts[2]);
            TestDrawing.Input("3,3", "3,9");
            Assert.Equal(new Point3d(3 - 3 * 1250, 9, 0), CAcadEntity.getLeadPointc("abc", "")[2]);
            TestDrawing.Input("3,9");
            Assert.Equal(new Point3d(3 - 7 * 1250, 9, 0), CAcadEntity.getLeadPointc("", "P", new Point3d(3, 3, 0))[2]);
            TestDrawing.Input("0,0", "*Cancel*");
            // Cancelling after the first point gives an empty collection.
            Assert.Equal(0, CAcadEntity.getLeadPointc("abc", "").Count);

            CAcadEntity.CreLead(pts, false, 2.5, "");
            Extents3d ext = CAcadEntity.OpenObject(null, CAcadDb.itorDb((Document)null)[0], OpenMode.ForRead).GeometricExtents;
            // Built from the points of the "P" call: x from -5 − 7·1250 = -8755 up to the start
            // point 1,1.
            Assert.Equal(new Point3d(-8755, 1, 0), ext.MinPoint);
            Assert.Equal(new Point3d(1, 2, 0), ext.MaxPoint);
        }

        [Fact]
        public void HighlightAndZoomSetTheViewAroundTheEntity()
        {
            Document doc = TestDrawing.Open(Wall, Ring, Square);
            CAcadLayer.setLayOff("墙");
            // Highlighting also turns the off layer 墙 back on and zooms to the ring. Its extents
            // 3..7 are padded by a tenth of the diagonal √32 on each side: 4 + 2·0.566.
            Assert.True(CAcadEntity.HighLightEntity(null, Id(0xF20)));
            Assert.True(CAcadEntity.OpenObject(null, Id(0xF20), OpenMode.ForRead).Highlighted);
            CAcadEntity.ClearHighLight(Id(0xF20));
            Assert.False(CAcadEntity.OpenObject(null, Id(0xF20), OpenMode.ForRead).Highlighted);
            Assert.DoesNotContain("墙", CAcadLayer.getLayIsOff(doc.Database));
            Assert.Equal(new Point3d(5, 5, 0), Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWCTR"));
            double diag = Math.Sqrt(32) / 10;
            Assert.Equal(4 + 2 * diag, Convert.ToDouble(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWSIZE")), 9);

            CAcadEntity.CenterEntity(doc, Id(0xF30));
            Assert.Equal(new Point3d(45, 45, 0), Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWCTR"));

            // 宽的窗口按屏幕宽高比放大视图高度
            CAcadEntity.ZoomExtents(doc.Editor);
            Assert.Equal(new Point3d(25, 25, 0), Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWCTR"));
            // The 40 × 10 window is wider than 4:3, so the height becomes 40 × 768 / 1024 = 30.
            CAcadEntity.ZoomWindow_B07(new Point3d(0, 0, 0), new Point3d(40, 10, 0));
            Assert.Equal(30, Convert.ToDouble(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWSIZE")), 9);

            // 图纸空间里不缩放
            doc.Database.TileMode = false;
            CAcadEntity.ZoomWindow_B07(new Point3d(0, 0, 0), new Point3d(4, 4, 0));
            Assert.Equal(30, Convert.ToDouble(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWSIZE")), 9);
            doc.Database.TileMode = true;

            // This also makes the entity the pickfirst selection.
            Assert.True(CAcadEntity.HighLightEntityEx(doc, Id(0xF00)));
            Assert.Equal(new long[] { 0xF00 }, TestDrawing.Handles(CAcadGet.getSSetObject(doc.Editor.SelectImplied().Value)));
        }
    }
}
