/*
 * Runs the CAcadLayer layer-standard lookups and frmAddCtr's combo-box filling against a database
 * file built from the ECADLayer.sql schema shipped with the library. MakeDb points the static
 * SQLHelper.DbPath at a fresh empty file in TestDrawing.Folder, then runs the schema and Rows in
 * one ExecuteDataTable call. Each test calls it first, because DbPath is shared state.
 * Layer-creating lookups are checked through the Layer helper after a drawing holding DASHED has
 * been opened.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ECADPubDll;
using Xunit;

namespace AcEdPublicDll.Tests
{
    /// <summary>
    /// 图层标准库：由随库的 ECADLayer.sql 建一个临时库，写几行，经 CAcadLayer / frmAddCtr 查询
    /// </summary>
    public class LayerDbTests
    {
        /// <summary>
        /// tbECAD_ZT_Layer holds two JZ rows and two TR rows, and tbECAD_DT_Layer holds three rows;
        /// in the LD row the width is null. Enty_Xdata_Cmb2016 holds the setback options with a
        /// LayerID, an XdataID group and an OrderID.
        /// </summary>
        private const string Rows =
            "insert into tbECAD_ZT_Layer (LayID, LayerName, LayerDesc, LayerColor, LayerLineStyle, LayerLineWidth, SortId, LayMemo, LayColor, LayLineT, LayLineW) values " +
            "(1, 'JZ', '建筑', 1, 'DASHED', 0.3, 2, '退让_建筑退让', null, null, 0)," +
            "(2, 'JZ', '建筑轮廓', 3, 'DASHED', 0.5, 1, '', 5, 'Continuous', 50)," +
            "(3, 'TR', '建筑退让线', 2, 'Continuous', 0.13, 3, '', null, null, 0)," +
            "(4, 'TR', '道路退让线', 4, 'DASHED', 35, 4, '退让_道路退让', null, null, 0);" +
            "insert into tbECAD_DT_Layer (LayerName, LayerDesc, LayerColor, LayerLineStyle, LayerLineWidth) values ('DL', '道路', 6, 'DASHED', 0.5), ('SX', '水系', 150, 'Continuous', 0.25), ('LD', '绿地', 3, 'Continuous', null);" +
            "insert into Enty_Xdata_Cmb2016 (xdata, LayerID, XdataID, OrderID) values " +
            "('退后五米', 4, '4902', 2), ('退后三米', 4, '4902', 1), ('退后十米', 4, '4902', 3), ('其它', 4, '4901', 0), ('贴线', 1, '4902', 1);";

        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time, so the schema is found
        /// two directories up, under src/ECADPubDll.
        /// </summary>
        private static string SchemaFile([CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "src", "ECADPubDll", "ECADLayer.sql");
        }

        // 空文件即空库：库建好后用 SQLHelper 执行表结构与数据
        private static void MakeDb()
        {
            SQLHelper.DbPath = Path.Combine(TestDrawing.Folder, "ECADLayer.db");
            File.WriteAllBytes(SQLHelper.DbPath, new byte[0]);
            // ExecuteDataTable returns null on failure, as the missing-table test shows, so
            // NotNull means the schema and rows ran.
            Assert.NotNull(SQLHelper.ExecuteDataTable(File.ReadAllText(SchemaFile()) + Rows));
        }

        private static void OpenDrawingWithDashed()
        {
            // Only DASHED is defined; Continuous is present in every drawing.
            TestDrawing.OpenWith("0|TABLE|2|LTYPE|0|LTYPE|2|DASHED|3|__ __|49|0.5|49|-0.25|0|ENDTAB|");
        }

        // 图层的颜色、线型、线宽，如 "1 DASHED LineWeight030"；无此层时为 null
        private static string Layer(string name)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                if (!layers.Has(name))
                {
                    return null;
                }
                LayerTableRecord layer = (LayerTableRecord)tr.GetObject(layers[name], OpenMode.ForRead);
                LinetypeTableRecord linetype = (LinetypeTableRecord)tr.GetObject(layer.LinetypeObjectId, OpenMode.ForRead);
                // LineWeight is formatted by its enum name, for example LineWeight030 for 0.3 mm.
                return layer.Color.ColorIndex + " " + linetype.Name + " " + layer.LineWeight;
            }
        }

        [Fact]
        public void LayerStandardsMapNamesAndCreateTheLayersFromTheTables()
        {
            MakeDb();
            OpenDrawingWithDashed();
            const string zt = "tbECAD_ZT_Layer";

            // Returns the description of the LayID 1 row, 建筑, not 建筑轮廓, although the latter has
            // the lower SortId.
            Assert.Equal("建筑", CAcadLayer.CrelayByname_ZT("JZ"));
            Assert.Equal("1 DASHED LineWeight030", Layer("建筑"));
            Assert.Equal("道路", CAcadLayer.CreDtlay("DL"));
            Assert.Equal("6 DASHED LineWeight050", Layer("道路"));
            Assert.Equal("绿地", CAcadLayer.CreDtlay("LD"));
            // A null LayerLineWidth gives LineWeight000.
            Assert.Equal("3 Continuous LineWeight000", Layer("绿地"));
            // The third argument picks 道路退让线 out of the two TR rows; its width 35 becomes
            // LineWeight035.
            Assert.Equal("道路退让线", CAcadLayer.CrelayByname("TR", zt, "道路"));
            Assert.Equal("4 DASHED LineWeight035", Layer("道路退让线"));
            Assert.Null(Layer("建筑退让线"));
            // Without that argument the first TR row, 建筑退让线, is chosen; the assertion just before
            // shows that it was not created until now.
            Assert.Equal("建筑退让线", CAcadLayer.CrelayByname("TR", zt));
            Assert.Equal("2 Continuous LineWeight013", Layer("建筑退让线"));

            // CrelayByCname 读 LayColor/LayLineT/LayLineW；GetContantwidght 返回首行线宽
            Assert.Equal("建筑轮廓", CAcadLayer.CrelayByCname("建筑轮廓", zt));
            // Colour, linetype and width come from LayColor 5, LayLineT Continuous and LayLineW
            // 50, not from the LayerColor columns.
            Assert.Equal("5 Continuous LineWeight050", Layer("建筑轮廓"));
            // With true the layer 水系 is also created, as the next line checks.
            Assert.Equal(0.25, CAcadLayer.GetContantwidght("水系", "tbECAD_DT_Layer", true));
            Assert.Equal("150 Continuous LineWeight025", Layer("水系"));
            Assert.Equal(0.13, CAcadLayer.GetContantwidght("TR", zt, false));

            Assert.Equal("建筑轮廓", CAcadLayer.GetCnByEname("JZ", zt));
            Assert.Equal("TR", CAcadLayer.GetEnByCname("道路退让线", zt));
            // The name is passed with its own quotes, and "*" returns all four rows.
            Assert.Equal(new[] { "建筑", "建筑轮廓" }, CAcadLayer.GetCnArrByEname("'JZ'", zt).ToArray());
            Assert.Equal(4, CAcadLayer.GetCnArrByEname("*", zt).Count);
            // The first argument is a condition; LayerColor<3 keeps the rows with colour 1 and 2.
            Assert.Equal(new[] { "建筑", "建筑退让线" }, CAcadLayer.GetCnArrByEname3("LayerColor<3", "", zt).ToArray());
            // The keys are the descriptions and the values the English layer names.
            Dictionary<string, string> map = CAcadLayer.GetCnArrByEname2("'TR'", "", zt);
            Assert.Equal("TR", map["建筑退让线"]);
            Assert.Equal(2, map.Count);
        }

        // 未查到：空名、空表、不建层；缺表与缺库时查询为 null
        [Fact]
        public void AbsentNamesAndMissingTablesGiveEmptyResultsAndNoLayer()
        {
            MakeDb();
            OpenDrawingWithDashed();
            // The layer count is taken before the lookups, to prove later that none of them
            // created a layer.
            int layers = CAcadLayer.getAllLayName(null).Count;

            Assert.Equal("", CAcadLayer.CrelayByname_ZT("NONE"));
            Assert.Equal("", CAcadLayer.CreDtlay("JZ"));
            Assert.Equal("", CAcadLayer.GetEnByCname("无此层", "tbECAD_ZT_Layer"));
            Assert.Equal(0, CAcadLayer.GetContantwidght("NONE", "tbECAD_ZT_Layer", false));
            Assert.Null(SQLHelper.ExecuteDataTable("select * from tbNoSuchTable"));
            Assert.Equal("", CAcadLayer.CrelayByname("JZ", "tbNoSuchTable"));
            Assert.Empty(CAcadLayer.GetCnArrByEname("*", "tbNoSuchTable"));
            Assert.Empty(CAcadLayer.GetCnArrByEname2("'JZ'", "", "tbNoSuchTable"));
            Assert.Equal(layers, CAcadLayer.getAllLayName(null).Count);

            SQLHelper.DbPath = Path.Combine(TestDrawing.Folder, "NoSuch.db");
            File.Delete(SQLHelper.DbPath);
            Assert.Null(SQLHelper.ExecuteDataTable("select 1"));
            // A query against a missing file returns null and does not create the file.
            Assert.False(File.Exists(SQLHelper.DbPath));
        }

        // 退让类型 → 退让属性
        [Fact]
        public void ChoosingASetbackTypeFillsTheSetbackAttributesInOrder()
        {
            MakeDb();
            using (Form form = new Form())
            {
                // dic gives each field's control type. dicVal keys are "text^n" items mapped to
                // the field whose combo box lists them.
                var dic = new Dictionary<string, string> { { "退让类型", "comboBox" }, { "退让属性", "comboBox" } };
                var dicVal = new Dictionary<string, string> { { "建筑退让^1", "退让类型" }, { "道路退让^2", "退让类型" }, { "无^1", "退让属性" } };
                var empty = new Dictionary<string, string>();
                frmAddCtr.SetFormSize(form, dic, dicVal, empty, empty, 0, true);
                ComboBox type = form.Controls.OfType<ComboBox>().Single(c => (string)c.Tag == "退让类型");
                ComboBox attr = form.Controls.OfType<ComboBox>().Single(c => (string)c.Tag == "退让属性");
                // Before any type is chosen, the attribute box lists only 无.
                Assert.Equal(new object[] { "无" }, attr.Items.Cast<object>());

                type.SelectedIndex = 1;
                // 道路退让 lists the three 4902 options in OrderID order 1, 2, 3, skips 其它 (4901), and
                // selects the first.
                Assert.Equal(new object[] { "退后三米", "退后五米", "退后十米" }, attr.Items.Cast<object>());
                Assert.Equal("退后三米", attr.Text);
                type.SelectedIndex = 0;
                // 建筑退让 lists only 贴线.
                Assert.Equal(new object[] { "贴线" }, attr.Items.Cast<object>());
            }
        }
    }
}
