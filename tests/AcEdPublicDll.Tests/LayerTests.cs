/*
 * Checks the CAcadLayer layer helpers, and a few of their CAcadEntity counterparts, on drawings
 * whose layer table Open builds from short specs. The tests cover querying layers by state,
 * turning layers on and off, freezing, locking, making current, creating layers with linetypes,
 * reading and changing colour, lineweight and linetype, deleting layers with their entities, and
 * collecting entities by layer. Results are read back through Layer, Layers, CAcadDb.itorDb and
 * TestDrawing.Handles. The handle comparisons depend on the order in which entities were written.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace AcEdPublicDll.Tests
{
    public class LayerTests
    {
        // 图纸：layers 为 "名称:颜色:标志"（颜色为负即关闭，标志 1 冻结、4 锁定），实体写成组码序列
        private static Document Open(string[] layers, params string[] entities)
        {
            // Each spec becomes a LAYER record with colour as group 62 and flags as group 70. For
            // example "关:-3:0" gives a layer with colour -3, which is off.
            string tables = string.Concat(layers.Select(l => l.Split(':')).Select(p => "0|LAYER|2|" + p[0] + "|62|" + p[1] + "|70|" + p[2] + "|"));
            return TestDrawing.OpenWith(tables, entities);
        }

        private static LayerTableRecord Layer(string name)
        {
            Database db = CAcadDb.CurrentDB;
            // The indexer is only used for names the test knows exist.
            return (LayerTableRecord)((LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead))[name].GetObject(OpenMode.ForRead);
        }

        private static string[] Layers(ObjectIdCollection ids)
        {
            return ids.Cast<ObjectId>().Select(id => ((Entity)id.GetObject(OpenMode.ForRead)).Layer).ToArray();
        }

        [Fact]
        public void LayersAreQueriedByStateAndTheWatermarkLayerIsLeftOut()
        {
            Document doc = Open(new[] { "墙:1:0", "关:-3:0", "锁:5:4", "水印加密:7:0" }, TestDrawing.LineOn("墙", 0));
            ObjectId line = CAcadDb.itorDb(doc)[0];
            Assert.True(CAcadLayer.hasLay(null, "墙"));
            Assert.False(CAcadLayer.hasLay(null, "无"));
            // CAcadEntity.hasLay finds 锁 when given the database, but returns false when given
            // null.
            Assert.True(CAcadEntity.hasLay(doc.Database, "锁"));
            Assert.False(CAcadEntity.hasLay(null, "锁"));
            Assert.Equal("墙", CAcadLayer.GetlayByObj(line));
            Assert.Equal("0", CAcadLayer.getCurrentLayName());
            // getAllLayName and GetAllLayerObjectIds leave out 水印加密, while the on-layer lists
            // below include it.
            Assert.Equal(new[] { "0", "墙", "关", "锁" }, CAcadLayer.getAllLayName(null));
            Assert.Equal(4, CAcadLayer.GetAllLayerObjectIds(null).Count);
            Assert.Equal(new[] { "0", "墙", "锁", "水印加密" }, CAcadLayer.getLayIsOn(null));
            // GetOnLayers returns the same list as getLayIsOn(null).
            Assert.Equal(CAcadLayer.getLayIsOn(null), CAcadLayer.GetOnLayers());
            Assert.Equal(new[] { "关" }, CAcadLayer.getLayIsOff(null));
            Assert.Equal(new[] { "关" }, CAcadLayer.getLayIsOff2(doc));
            Assert.Equal(new[] { "锁" }, CAcadLayer.getLayIsLock2(doc));
        }

        [Fact]
        public void LayersAreSwitchedLockedFrozenAndMadeCurrentButProtectedOnesStayOn()
        {
            // The "|60|1" suffix makes the first line invisible. Layer 冻 starts frozen (flag 1).
            Document doc = Open(new[] { "甲:1:0", "冻:2:1", "HM-红:1:0", "HM-蓝:5:0", "印章:1:0", "水印:1:0" },
                TestDrawing.LineOn("甲", 0) + "|60|1", TestDrawing.LineOn("冻", 5));
            ObjectId hidden = CAcadDb.itorDb(doc)[0];

            // Making the frozen layer current thaws it.
            Assert.True(CAcadLayer.setCurLay("冻"));
            Assert.Equal("冻", CAcadLayer.getCurrentLayName());
            Assert.False(Layer("冻").IsFrozen);
            Assert.False(CAcadLayer.setCurLay("无"));

            Assert.True(CAcadLayer.setLayFrozen("甲"));
            Assert.True(Layer("甲").IsFrozen);
            Assert.True(CAcadLayer.setLayUnFrozen("甲"));
            Assert.False(Layer("甲").IsFrozen);
            Assert.True(CAcadLayer.setLayLock("甲"));
            Assert.Equal(new[] { "甲" }, CAcadLayer.getLayIsLock2(doc));
            Assert.True(CAcadLayer.setLayUnLock("甲"));
            Assert.Empty(CAcadLayer.getLayIsLock2(doc));

            // Turning off 印章 is refused.
            Assert.False(CAcadLayer.setLayOff("印章"));
            Assert.True(CAcadLayer.setLayOff("甲"));
            Assert.Equal(new[] { "甲" }, CAcadLayer.getLayIsOff(null));
            Assert.True(CAcadLayer.setLayOn("甲"));
            Assert.Empty(CAcadLayer.getLayIsOff(null));

            // Turning every layer off still leaves 印章 and 水印 on.
            Assert.True(CAcadLayer.setLayOffAll(CAcadLayer.getAllLayName(null), true));
            Assert.Equal(new[] { "印章", "水印" }, CAcadLayer.getLayIsOn(null));
            // With false, the layers named HM-… are turned back on.
            Assert.True(CAcadLayer.setLayOffHM(false));
            Assert.Equal(new[] { "HM-红", "HM-蓝", "印章", "水印" }, CAcadLayer.getLayIsOn(null));
            // The missing name 无 does not make the call fail; 0 plus the four already on makes 5.
            Assert.True(CAcadLayer.setLayOn(new List<string> { "0", "无" }));
            Assert.Equal(5, CAcadLayer.getLayIsOn(null).Count);

            // 重显：只留下所给图层（与受保护的图层）开着，其上的实体显示出来
            CAcadLayer.ReShowLayers(new List<string> { "甲" });
            Assert.Equal(new[] { "甲", "印章", "水印" }, CAcadLayer.getLayIsOn(null));
            // The entity written with 60|1 is visible again after ReShowLayers.
            Assert.True(((Entity)hidden.GetObject(OpenMode.ForRead)).Visible);

            Assert.True(CAcadLayer.setEntLay(hidden, "HM-蓝"));
            Assert.Equal("HM-蓝", CAcadLayer.GetlayByObj(hidden));
        }

        [Fact]
        public void LayersAreCreatedWithColourLinetypeFromAcadLinAndLineweight()
        {
            Open(new string[0]);
            // DASHED is loaded into the drawing, colour 1 is set, and LineWeight030 reads back as
            // 0.3.
            Assert.True(CAcadLayer.creatLay(null, "虚线", 1, "DASHED", LineWeight.LineWeight030));
            Assert.Equal(1, CAcadLayer.getLayColor("虚线"));
            Assert.Equal("DASHED", CAcadLayer.getLayLineTypeStr("虚线"));
            Assert.Equal(0.3, CAcadLayer.getLayLineW("虚线"));

            Assert.True(CAcadLayer.creaLay(null, "甲"));
            Assert.True(CAcadLayer.creaLay(null, "乙", 2));
            Assert.True(CAcadLayer.creaLay(null, "丙", Color.FromColorIndex(ColorMethod.ByAci, 5)));
            Assert.True(CAcadLayer.creaLay(null, "丁", 3, "center"));
            Assert.True(CAcadLayer.creaLay(null, "戊", 4, LineWeight.LineWeight050));
            // Without a colour a new layer gets colour 7.
            Assert.Equal(new[] { 7, 2, 5, 3, 4 }, new[] { "甲", "乙", "丙", "丁", "戊" }.Select(CAcadLayer.getLayColor));
            // The linetype record is named CENTER even though "center" was passed.
            Assert.Equal("CENTER", CAcadLayer.getLayLineTypeStr("丁"));
            Assert.Equal(0.5, CAcadLayer.getLayLineW("戊"));
            Assert.Equal(0.0, CAcadLayer.getLayLineW("甲"));
            Assert.Equal("Continuous", CAcadLayer.getLayLineTypeStr("甲"));

            // 已有的图层不变；无名不建
            Assert.True(CAcadLayer.creaLay(null, "乙", 6));
            // Creating 乙 again with colour 6 returns true but keeps colour 2.
            Assert.Equal(2, CAcadLayer.getLayColor("乙"));
            Assert.False(CAcadLayer.creaLay(null, ""));

            // 已装入的线型直接取用；文件里没有的线型或找不到的线型文件都退回 Continuous
            Database db = CAcadDb.CurrentDB;
            // An already loaded linetype returns the same id that the 虚线 layer uses.
            Assert.Equal(CAcadLayer.getLayLineTypeId("虚线"), CAcadLayer.loadLineType(db, "acad.lin", "DASHED"));
            ObjectId continuous = CAcadLayer.loadLineType(db, "", "");
            // Empty names and a missing file both return the same id, the Continuous fallback.
            Assert.Equal(continuous, CAcadLayer.loadLineType(null, "missing.lin", "DOT"));
        }

        [Fact]
        public void LayerColourLineweightAndLinetypeAreReadAndChanged()
        {
            Open(new[] { "红:1:0" });
            Assert.Equal(1, CAcadLayer.getLayColor("红"));
            Assert.True(CAcadLayer.setLayColor("红", 3));
            Assert.Equal(3, CAcadEntity.getLayColor("红"));
            // Colour 3 reads back as the RGB string 0,255,0 and as the packed value 0x00FF00.
            Assert.Equal("0,255,0", CAcadEntity.getLayColorRGB("红"));
            Assert.Equal(0x00FF00, CAcadEntity.getLayColorASIRGB("红"));
            int r = 0, g = 0, b = 0;
            // GetRGB packs the three parts and DecomposeRGB recovers them: 10, 20, 30.
            CAcadEntity.DecomposeRGB(CAcadEntity.GetRGB(10, 20, 30), ref r, ref g, ref b);
            Assert.Equal(new[] { 10, 20, 30 }, new[] { r, g, b });

            Assert.Equal(0.0, CAcadEntity.getLayLineW("红"));
            Assert.True(CAcadLayer.setLayLineW("红", 0.3));
            Assert.Equal(0.3, CAcadLayer.getLayLineW("红"));
            // A value of 35 is taken as hundredths of a millimetre and reads back as 0.35; 0.3 is
            // taken as millimetres.
            Assert.True(CAcadLayer.setLayLineW("红", 35));
            Assert.Equal(0.35, CAcadEntity.getLayLineW("红"));

            Assert.True(CAcadLayer.setLayLineTypeStr("红", "HIDDEN"));
            Assert.Equal("HIDDEN", CAcadEntity.getLayLineTypeStr("红"));
            // Giving 红 the linetype id of layer 0 turns its linetype into Continuous.
            Assert.True(CAcadLayer.setLayLineTypeId("红", CAcadLayer.getLayLineTypeId("0")));
            Assert.Equal("Continuous", CAcadLayer.getLayLineTypeStr("红"));

            // A missing layer gives colour -1, lineweight -1, linetype "", and a failed set.
            Assert.Equal(-1, CAcadLayer.getLayColor("无"));
            Assert.Equal(-1, CAcadEntity.getLayLineW("无"));
            Assert.Equal("", CAcadLayer.getLayLineTypeStr("无"));
            Assert.False(CAcadLayer.setLayColor("无", 2));
        }

        [Fact]
        public void DeletingALayerErasesItsEntitiesInEverySpaceButNotTheCurrentLayer()
        {
            // Lines on 墙, 墙线 and 0 in model space, and one more on 墙 in paper space (67|1).
            Document doc = Open(new[] { "墙:1:0", "墙线:2:0", "空:3:0" },
                TestDrawing.LineOn("墙", 0), TestDrawing.LineOn("墙线", 5), TestDrawing.LineOn("0", 10), TestDrawing.LineOn("墙", 15) + "|67|1");
            var output = TestDrawing.CaptureOutput();

            // 只清模型空间里图层名含"墙"的实体；别的锁定图层上的实体不妨碍
            CAcadLayer.setLayLock("0");
            CAcadLayer.RemoveLayersEntity("墙");
            // The lines on 墙 and 墙线 both go, because both names contain 墙; only the line on 0 is
            // left.
            Assert.Equal(new[] { "0" }, Layers(CAcadDb.itorDb(doc)));

            Assert.False(CAcadLayer.delLay("0"));
            Assert.False(CAcadLayer.delLay("无"));
            Assert.Contains("不能删除当前层", output.ToString());
            Assert.Contains("没有此图层:无", output.ToString());

            Assert.True(CAcadLayer.delLay("墙"));
            Assert.False(CAcadLayer.hasLay(null, "墙"));
            Assert.Equal(new[] { "0" }, Layers(CAcadDb.itorDb(doc)));
            BlockTable blocks = (BlockTable)doc.Database.BlockTableId.GetObject(OpenMode.ForRead);
            BlockTableRecord paper = (BlockTableRecord)blocks[BlockTableRecord.PaperSpace].GetObject(OpenMode.ForRead);
            // Deleting the layer also erased its entity in paper space.
            Assert.Empty(paper.Cast<ObjectId>());

            // delLayAllEnt returns false on a layer that has no entities, but the empty layer can
            // still be deleted.
            Assert.False(CAcadLayer.delLayAllEnt("空"));
            Assert.True(CAcadLayer.delLay("空"));
            // Layer 墙线 stays although its entity was erased.
            Assert.Equal(new[] { "0", "墙线" }, CAcadLayer.getAllLayName(null));

            // 文件头 $CLAYER 给出的当前图层
            TestDrawing.OpenWith("0|LAYER|2|WALL|0|ENDSEC|0|SECTION|2|HEADER|9|$CLAYER|8|WALL|");
            Assert.Equal("WALL", CAcadLayer.getCurrentLayName());
            // The current layer set through $CLAYER cannot be deleted either.
            Assert.False(CAcadLayer.delLay("WALL"));
        }

        [Fact]
        public void EntitiesAreCollectedByLayerNameTypeListAndSortTable()
        {
            // The 路 line carries xdata under 分类 with the string "甲,乙". Layer 路灯 is off (colour
            // -2). A text sits on 路, and a line on 0.
            Document doc = Open(new[] { "路:1:0", "路灯:-2:0" },
                TestDrawing.LineOn("路", 0) + "|1001|分类|1000|甲,乙", TestDrawing.LineOn("路灯", 5),
                "TEXT|8|路|10|0|20|9|40|2|1|路名", TestDrawing.LineOn("0", 12));
            Database db = doc.Database;
            long[] all = TestDrawing.Handles(CAcadDb.itorDb(doc));
            long road = all[0], lamp = all[1], text = all[2], other = all[3];

            // 按图层名包含、按类型、按名称列表与按选择过滤器（含关闭图层上的实体）
            Assert.Equal(new[] { road, lamp, text }, TestDrawing.Handles(CAcadLayer.getLayEnt("路", (Document)null)));
            Assert.Equal(new[] { text }, TestDrawing.Handles(CAcadLayer.getLayEnt(db, "路", "Text")));
            // "CURVE" matches the lines but not the text.
            Assert.Equal(new[] { road, lamp }, TestDrawing.Handles(CAcadLayer.getLayEnt(db, "路", "CURVE")));
            Assert.Empty(TestDrawing.Handles(CAcadLayer.getLayEnt(db, "")));
            // 所给的另一个数据库
            Database side = new Database(false, true);
            // An in-memory database read from a side file; its only line has handle ABC.
            side.ReadDwgFile(TestDrawing.WriteDxf("side.dxf", "0|LAYER|2|路|62|1|70|0|", "LINE|5|ABC|8|路|10|0|20|0|11|1|21|0"), System.IO.FileShare.ReadWrite, true, "");
            Assert.Equal(new[] { 0xABCL }, TestDrawing.Handles(CAcadLayer.getLayEnt(side, "路")));
            Assert.Equal(new[] { 0xABCL }, TestDrawing.Handles(CAcadLayer.getLayEnt(side, "路", "CURVE")));
            // These overloads match the layer name exactly, so 路 leaves out 路灯, and 路灯 still finds
            // the entity on its off layer.
            Assert.Equal(new[] { road, text }, TestDrawing.Handles(CAcadLayer.getLayEnt(new List<string> { "路" })));
            Assert.Equal(new[] { road, text }, TestDrawing.Handles(CAcadLayer.getLayEnt("路")));
            Assert.Equal(new[] { lamp }, TestDrawing.Handles(CAcadLayer.getLayEnt("路灯")));

            DataTable table = new DataTable();
            table.Columns.Add("LayerDesc");
            table.Columns.Add("LayMemo");
            table.Rows.Add("路", "路灯");
            table.Rows.Add("无", "0");
            // GetEntryColl selects by the LayerDesc column: 路 gives the line and the text, and 无
            // gives nothing.
            Assert.Equal(new[] { road, text }, TestDrawing.Handles(CAcadLayer.GetEntryColl(table)));
            // With the 分类 xdata filter only the line whose value includes 乙 is kept; 丙 matches
            // nothing.
            Assert.Equal(new[] { road }, TestDrawing.Handles(CAcadLayer.GetEntryColl(table, "分类", "乙")));
            Assert.Empty(TestDrawing.Handles(CAcadLayer.GetEntryColl(table, "分类", "丙")));
            // GetEntryCollEX selects by the LayMemo column instead, 路灯 and 0, giving the lamp line
            // and the line on 0.
            Assert.Equal(new[] { lamp, other }, TestDrawing.Handles(CAcadLayer.GetEntryCollEX(table)));
        }
    }
}
