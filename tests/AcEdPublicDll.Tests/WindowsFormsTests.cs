/*
 * Tests for the attribute-entry form, the big-font replacement dialog, the palette-set registry
 * and the folder tree run against real WinForms windows and the test drawing. Forms are shown for
 * real, and anything modal is closed by a UI-thread timer through MessageBoxOf. Field looks up a
 * built control by the Tag the form builder assigns it. Tree builds a fresh folder layout, and
 * Names turns a node's children into a sorted list so the expected arrays can be compared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Xunit;
using TextBox = System.Windows.Forms.TextBox;

namespace AcEdPublicDll.Tests
{
    // 窗体在 Xvfb 下真实打开；测试结束时关掉打开的窗口，消息框由定时器关掉
    public class WindowsFormsTests
    {
        // 运行 action，期间弹出的消息框由定时器记下文字并关掉；返回消息文字（没有消息框时为 null）
        private static string MessageBoxOf(Action action)
        {
            string text = null;
            // The timer ticks on the UI thread, so it only fires while a modal message box is
            // pumping messages inside action; disposing it at the end of the using stops it from
            // touching later forms.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList snapshots the open forms first because closing a box changes
                    // Application.OpenForms during the loop; if several boxes appear, text keeps
                    // the last one's message.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        // Reflection reads the private message field of the runtime's message-box
                        // form type, since that form exposes no public text.
                        text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return text;
        }

        /// <summary>
        /// The button and the tagged label exist before SetFormSize runs, so tests can check which
        /// prior controls survive: the label is gone afterwards, and exactly one 确定 button remains
        /// below the last field.
        /// </summary>
        private static Form AttributeForm(Dictionary<string, string> dic, Dictionary<string, string> dicVal, Dictionary<string, string> dicReq, bool isDDL)
        {
            Form form = new Form();
            form.Controls.Add(new Button { Text = "确定", Location = new Point(60, 200) });
            form.Controls.Add(new Label { Text = "旧控件", Tag = "旧控件" });
            frmAddCtr.SetFormSize(form, dic, dicVal, dicReq, new Dictionary<string, string>(), 30, isDDL);
            return form;
        }

        private static Form FourFields()
        {
            // Covers each field kind: "^" entries give combo items (the text before it), the _ENA
            // suffix gives a disabled box labelled without the suffix, 编号 gets the red asterisk
            // and 方位角 gets the ".." pick button.
            return AttributeForm(
                new Dictionary<string, string> { { "名称", "textbox" }, { "类型", "comboBox" }, { "备注_ENA", "textbox" }, { "编号", "textbox" }, { "方位角", "textbox" } },
                new Dictionary<string, string> { { "住宅^1", "类型" }, { "商业^2", "类型" } },
                new Dictionary<string, string> { { "编号", "0" }, { "方位角", "2" } }, true);
        }

        private static T Field<T>(Form form, string key) where T : Control
        {
            // Single throws if no control or more than one control has that Tag, so a wrong key
            // fails the test right here.
            return form.Controls.OfType<T>().Single(c => (string)c.Tag == key);
        }

        [Fact]
        public void SetFormSizeLaysOutTheFieldsAndTheDotButtonWritesTheFoldedAngle()
        {
            TestDrawing.Open();
            TestDrawing.CaptureOutput();
            Form form = FourFields();
            try
            {
                form.Show();
                // Checks that SetFormSize removed the label added before it ran.
                Assert.DoesNotContain(form.Controls.Cast<Control>(), c => c.Text == "旧控件");
                Assert.Equal(new[] { "名称：", "类型：", "备注：", "编号：", "方位角：" },
                    form.Controls.OfType<Label>().Where(l => l.Text != "*").Select(l => l.Text));
                ComboBox type = Field<ComboBox>(form, "类型");
                Assert.Equal(new object[] { "住宅", "商业" }, type.Items.Cast<object>());
                Assert.Equal(ComboBoxStyle.DropDownList, type.DropDownStyle);
                Assert.False(Field<TextBox>(form, "备注").Enabled);
                Label mark = form.Controls.OfType<Label>().Single(l => l.Text == "*");
                TextBox number = Field<TextBox>(form, "编号");
                Assert.Equal(Color.Red, mark.ForeColor);
                // The asterisk must sit right of the 编号 box and within one box height of its top.
                Assert.True(mark.Left > number.Right && Math.Abs(mark.Top - number.Top) < number.Height);
                Button ok = form.Controls.OfType<Button>().Single(b => b.Text == "确定");
                Assert.True(ok.Top > Field<TextBox>(form, "方位角").Bottom && ok.Bottom < form.Height);

                // 起点到终点与 X 轴成 153.43°，折成 0~90° 为 26.57
                TestDrawing.Input("0,0", "-10,5");
                form.Controls.OfType<Button>().Single(b => b.Text == "..").PerformClick();
                // Traced: atan2(5, -10) is 153.43°, folded to 180 − 153.43 = 26.57, written with
                // two decimals; the form stays open afterwards.
                Assert.Equal("26.57", Field<TextBox>(form, "方位角").Text);
                Assert.True(form.Visible);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void ComboRulesEnableOtherCombosAndFillTheResidentialCommercialKind()
        {
            TestDrawing.Open();
            // isDDL is false here, so the combos keep their default style while the selection
            // rules are exercised.
            Form form = AttributeForm(
                new Dictionary<string, string> { { "建筑性质", "comboBox" }, { "使用性质", "comboBox" }, { "构件类型", "comboBox" }, { "商住属性", "comboBox" } },
                new Dictionary<string, string> { { "住宅", "建筑性质" }, { "其它", "建筑性质" }, { "办公", "使用性质" }, { "住宅面积", "构件类型" }, { "商业面积", "构件类型" }, { "纯住宅", "商住属性" }, { "纯商业", "商住属性" } },
                new Dictionary<string, string>(), false);
            using (form)
            {
                ComboBox nature = Field<ComboBox>(form, "建筑性质");
                // Index 1 is 其它, which enables 使用性质; index 0, 住宅, disables it again.
                nature.SelectedIndex = 1;
                Assert.True(Field<ComboBox>(form, "使用性质").Enabled);
                nature.SelectedIndex = 0;
                Assert.False(Field<ComboBox>(form, "使用性质").Enabled);
                Field<ComboBox>(form, "构件类型").SelectedIndex = 1;
                // Choosing 商业面积 (index 1) in 构件类型 makes the builder select 纯商业 in 商住属性.
                Assert.Equal("纯商业", Field<ComboBox>(form, "商住属性").Text);
            }
        }

        [Fact]
        public void GetFormDataReadsTheFieldsAndTheChecksStopAtAMissingOrMalformedValue()
        {
            TestDrawing.Open();
            using (Form form = FourFields())
            {
                Field<TextBox>(form, "名称").Text = " 一号楼 ";
                Field<ComboBox>(form, "类型").SelectedIndex = 1;
                // Values come back trimmed, an empty box gives "", and the disabled 备注 field is
                // still included, which makes 5 entries.
                Dictionary<string, string> data = frmAddCtr.GetFormData(form);
                Assert.Equal("一号楼", data["名称"]);
                Assert.Equal("商业", data["类型"]);
                Assert.Equal("", data["编号"]);
                Assert.Equal(5, data.Count);

                DataTable dt = new DataTable();
                foreach (string column in new[] { "FieldChnName", "IfNull", "FieldType", "FieldDataExpress", "IsRequired", "XdataDemo" })
                {
                    dt.Columns.Add(column);
                }
                dt.Rows.Add("名称", "0", "文本", "", "1", "名称");
                dt.Rows.Add("编号", "1", "小数", "2", "0", "编号");
                // The null cells check that the rule tables tolerate missing values.
                dt.Rows.Add("类型", null, "文本", "", null, "类型");
                bool flag = true;
                // 编号 is empty and its rule marks it as required, so the check shows a message and
                // clears flag.
                Assert.Equal("编号属性为必填项！", MessageBoxOf(() => frmAddCtr.IsRequest(form, dt, ref flag)));
                Assert.False(flag);

                TextBox number = Field<TextBox>(form, "编号");
                number.Text = "12.5";
                flag = true;
                // With 12.5 both checks pass, so no box appears and flag stays true.
                Assert.Null(MessageBoxOf(() => { frmAddCtr.IsRequest(form, dt, ref flag); frmAddCtr.Isvalid(form, dt, ref flag); }));
                Assert.True(flag);
                number.Text = "12.345";
                // FieldDataExpress "2" on a 小数 field caps the decimal places at 2, so 12.345
                // fails; flag was still true from the previous pass.
                Assert.Equal("编号属性的小数位数是2位！", MessageBoxOf(() => frmAddCtr.Isvalid(form, dt, ref flag)));
                Assert.False(flag);
                number.Text = "十二";
                flag = true;
                // Non-numeric text in a 小数 field fails before the decimal count is looked at.
                Assert.Equal("编号属性为数字！", MessageBoxOf(() => frmAddCtr.Isvalid(form, dt, ref flag)));
                Assert.False(flag);
            }

            // 楼房表单只取固定的键
            using (Form form = AttributeForm(new Dictionary<string, string> { { "建筑编号", "textbox" }, { "备注", "textbox" } },
                new Dictionary<string, string>(), new Dictionary<string, string>(), true))
            {
                // 备注 is on the form but is not among the keys the building form reads.
                Assert.Equal(new[] { "建筑编号" }, frmAddCtr.GetFormDataEx(form).Keys);
                DataTable dt = new DataTable();
                dt.Columns.Add("IsRequired");
                dt.Columns.Add("XdataDemo");
                // Here IsRequired "0" marks the row as required; the null row names a field that
                // is not on the form and raises nothing.
                dt.Rows.Add("0", "建筑编号");
                dt.Rows.Add(null, "楼层名称");
                bool flag = true;
                Assert.Equal("建筑编号属性为必填项！", MessageBoxOf(() => frmAddCtr.IsRequestEx(form, dt, ref flag)));
                Assert.False(flag);
            }
        }

        [Fact]
        public void BigFontDialogListsTheShxFilesAndGivesTheChosenFontToStylesThatLackedIt()
        {
            string fonts = Path.Combine(TestDrawing.Folder, "fonts");
            if (Directory.Exists(fonts))
            {
                // The folder is recreated so no files left by earlier runs reach the dialog.
                Directory.Delete(fonts, true);
            }
            Directory.CreateDirectory(fonts);
            // The sizes matter: the 150 KB SHX counts as a big font and the 20 KB one does not,
            // while the .txt file is ignored whatever its size.
            File.WriteAllBytes(Path.Combine(fonts, "gbcbig.shx"), new byte[150 * 1024]);
            File.WriteAllBytes(Path.Combine(fonts, "txt.shx"), new byte[20 * 1024]);
            File.WriteAllBytes(Path.Combine(fonts, "notes.txt"), new byte[150 * 1024]);
            TestDrawing.OpenWith(
                "0|TABLE|2|STYLE|0|STYLE|2|HZ|70|0|3|txt.shx|4|missing.shx|0|STYLE|2|HZ2|70|0|3|txt.shx|4|lost.shx|0|STYLE|2|OK|70|0|3|txt.shx|4|other.shx|0|ENDTAB|");

            TextStyleForm form = new TextStyleForm(new List<string> { "lost.shx", "missing.shx" }, fonts);
            try
            {
                form.Show();
                ListBox[] lists = form.Controls.OfType<ListBox>().ToArray();
                // The disabled list shows the small SHX files and the enabled one shows the
                // big-font candidates.
                Assert.Equal(new object[] { "txt.shx" }, lists.Single(l => !l.Enabled).Items.Cast<object>());
                Assert.Equal(new object[] { "gbcbig.shx" }, lists.Single(l => l.Enabled).Items.Cast<object>());
                Button ok = form.Controls.OfType<Button>().Single(b => b.Text == "确定");
                // The first press fixes only the style using missing.shx; the form stays open and
                // shows lost.shx as the next font to replace.
                ok.PerformClick();
                Assert.Equal("gbcbig.shx", BigFont("HZ"));
                Assert.Equal("lost.shx", BigFont("HZ2"));
                Assert.True(form.Visible);
                Assert.Contains(form.Controls.OfType<Label>(), l => l.Text == "lost.shx");
                ok.PerformClick();
                // The second press fixes HZ2, leaves OK's other.shx untouched and disposes the
                // form once no missing font is left.
                Assert.Equal("gbcbig.shx", BigFont("HZ2"));
                Assert.Equal("other.shx", BigFont("OK"));
                Assert.True(form.IsDisposed);
            }
            finally
            {
                form.Close();
            }

            // 没有大于 100 KB 的 SHX：大字体列表为空，按确定不替换
            File.Delete(Path.Combine(fonts, "gbcbig.shx"));
            using (TextStyleForm none = new TextStyleForm(new List<string> { "other.shx" }, fonts))
            {
                none.Show();
                none.Controls.OfType<Button>().Single(b => b.Text == "确定").PerformClick();
                Assert.Equal("other.shx", BigFont("OK"));
            }
        }

        private static string BigFont(string style)
        {
            // Reads through a transaction that is disposed without a commit, so nothing in the
            // drawing changes.
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                TextStyleTable table = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                return ((TextStyleTableRecord)tr.GetObject(table[style], OpenMode.ForRead)).BigFontFileName;
            }
        }

        [Fact]
        public void PaletteSetShowsATabPerControlIsReplacedByNameAndClosesByName()
        {
            TestDrawing.Open();
            TreeView layers = new TreeView { Tag = "图层" };
            // A Dictionary Tag gives the tab title through its TEXT key, while a string Tag is
            // used as the title directly.
            ListBox props = new ListBox { Tag = new Dictionary<string, string> { { "TEXT", "属性" } } };
            try
            {
                CADPalette.ShowPaletteSet2("工具", new List<Control> { layers, props }, DockSides.Left, new Size(300, 400));
                PaletteSet first = CADPalette.ShowPaletteSetDic["工具"];
                // The palette set just shown also becomes CADPalette.Palette.
                Assert.Same(first, CADPalette.Palette);
                Assert.True(first.Visible);
                Assert.Equal(new Size(300, 400), first.Size);
                Assert.Equal("图层", layers.Parent.Text);
                Assert.Equal("属性", props.Parent.Text);
                // Both controls are wrapped in tabs of the same container.
                Assert.Same(layers.Parent.Parent, props.Parent.Parent);

                CADPalette.ShowPaletteSet("工具", new List<Control> { new Label() }, DockSides.Bottom, new Size(400, 200));
                PaletteSet second = CADPalette.ShowPaletteSetDic["工具"];
                Assert.NotSame(first, second);
                // Showing again under a name already in use closes the earlier set, which leaves
                // its handle at 0, and registers the new one.
                Assert.Equal(0, first.Handle.ToInt32());
                Assert.True(second.Visible);

                CADPalette.ClosePaletteSet("工具");
                Assert.False(CADPalette.ShowPaletteSetDic.ContainsKey("工具"));
                // Closing by name both closes the set and removes its entry.
                Assert.Equal(0, second.Handle.ToInt32());

                // 同名面板的窗口已关闭（句柄为0）：两种方式都换上新面板并记下，关闭时也移除记录
                CADPalette.ShowPaletteSet2("工具", new List<Control> { new Label() }, DockSides.Left, new Size(300, 400));
                CADPalette.Palette.Close();
                CADPalette.ShowPaletteSet2("工具", new List<Control> { new Label() }, DockSides.Left, new Size(300, 400));
                Assert.Same(CADPalette.Palette, CADPalette.ShowPaletteSetDic["工具"]);
                CADPalette.Palette.Close();
                CADPalette.ShowPaletteSet("工具", new List<Control> { new Label() }, DockSides.Bottom, new Size(400, 200));
                Assert.Same(CADPalette.Palette, CADPalette.ShowPaletteSetDic["工具"]);
                CADPalette.Palette.Close();
                CADPalette.ClosePaletteSet("工具");
                Assert.False(CADPalette.ShowPaletteSetDic.ContainsKey("工具"));
            }
            finally
            {
                // Runs even after a failed assertion so no palette set stays registered for later
                // tests.
                CADPalette.ClosePaletteSet("工具");
            }
        }

        private static string Tree()
        {
            string root = Path.Combine(TestDrawing.Folder, "tree");
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
            // Gives one folder with content and a subfolder, plus one empty folder, so both kinds
            // of folder node can be checked.
            Directory.CreateDirectory(Path.Combine(root, "图纸", "子目录"));
            Directory.CreateDirectory(Path.Combine(root, "空目录"));
            foreach (string file in new[] { "a.dwg", "b.txt", "c.bak", "图纸/d.dwg", "图纸/e.pdf" })
            {
                File.WriteAllText(Path.Combine(root, file), "");
            }
            return root;
        }

        private static string[] Names(TreeNode node)
        {
            // Ordinal ordering puts ASCII names before CJK ones, which fixes the order of the
            // expected arrays.
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void ExplorerShowsFoldersAndFilesWithIconsHidesTheFilteredAndExpandsOnDemand()
        {
            TestDrawing.Open();
            string root = Tree();
            using (Form form = new Form())
            {
                TreeView tree = new TreeView { Dock = DockStyle.Fill };
                form.Controls.Add(tree);
                // With false, the list names extensions to hide; ".BAK" also hides c.bak, so the
                // match ignores case.
                new windowsExplorer(root, tree, false, new List<string> { ".BAK" }).InitExplorer();
                form.Show();
                TreeNode top = tree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("tree", top.Text);
                Assert.Equal(new[] { "a.dwg", "b.txt", "图纸", "空目录" }, Names(top));
                TreeNode drawings = top.Nodes.Cast<TreeNode>().Single(n => n.Text == "图纸");
                Assert.Equal(Path.Combine(root, "图纸"), drawings.Tag);
                // An unexpanded folder holds one empty-text placeholder child so it can be
                // expanded; an empty folder gets none.
                Assert.Equal(new[] { "" }, Names(drawings));
                Assert.Empty(top.Nodes.Cast<TreeNode>().Single(n => n.Text == "空目录").Nodes);
                Assert.Equal(top.ImageIndex, drawings.ImageIndex);
                // Folders share one image and each file extension gets its own, so the top level
                // uses three indices.
                Assert.Equal(3, top.Nodes.Cast<TreeNode>().Select(n => n.ImageIndex).Distinct().Count());

                drawings.Expand();
                Assert.Equal(new[] { "d.dwg", "e.pdf", "子目录" }, Names(drawings));
                Assert.Equal(top.Nodes.Cast<TreeNode>().Single(n => n.Text == "a.dwg").ImageIndex,
                    drawings.Nodes.Cast<TreeNode>().Single(n => n.Text == "d.dwg").ImageIndex);
                // Expanding adds the .pdf icon to the list, while d.dwg reuses the icon already
                // made for .dwg.
                Assert.Equal(4, tree.ImageList.Images.Count);

                // 展开时文件夹已被删除：不再列出内容
                drawings.Collapse();
                Directory.Delete(drawings.Tag.ToString(), true);
                drawings.Expand();
                Assert.Empty(drawings.Nodes);
                form.Close();
            }

            Tree();
            TreeView shown = new TreeView();
            new windowsExplorer(root, shown, true, new List<string> { ".dwg" }).InitExplorer();
            // With true, the list names the only extensions to show, so just a.dwg and the folders
            // remain.
            Assert.Equal(new[] { "a.dwg", "图纸", "空目录" }, Names(shown.Nodes[0]));
        }

        [Fact]
        public void ExplorerOnAShareListsAsTheLoggedOnUserAndShowsNothingWhenUnreachable()
        {
            TestDrawing.Open();
            string root = Tree();
            // Builds a tree for path while logged on as user and fails the test if any message box
            // appears.
            string[] Listing(string path, string user)
            {
                TreeView tree = new TreeView();
                windowsExplorer explorer = new windowsExplorer(path, tree, user, "pwd");
                explorer.serverName = "fileserver";
                Assert.Null(MessageBoxOf(explorer.InitExplorer));
                return tree.Nodes.Count == 0 ? null : Names(tree.Nodes[0]);
            }
            // The explorer is built without an extension filter here, so c.bak is listed too.
            Assert.Equal(new[] { "a.dwg", "b.txt", "c.bak", "图纸", "空目录" }, Listing(root, Environment.UserName));
            // An unknown user still gets the top node but with no children.
            Assert.Equal(new string[0], Listing(root, "no_such_user_7"));
            // An unreachable share path adds no node at all, so Listing returns null.
            Assert.Null(Listing(@"\\fileserver\share", Environment.UserName));

            // net use 的各值含空格或引号时仍各为一个参数
            string bin = Path.Combine(TestDrawing.Folder, "bin"), args = Path.Combine(bin, "args"), oldPath = Environment.GetEnvironmentVariable("PATH");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "net"), "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + args + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "net")).WaitForExit();
            try
            {
                // Putting the script's folder first on PATH makes ConnectNetUse run it in place of
                // the real command.
                Environment.SetEnvironmentVariable("PATH", bin + ":" + oldPath);
                Assert.True(CConnNetShare.ConnectNetUse("//fileserver/my share", "Zhang San", "p w\"d"));
                Assert.Equal(new[] { "use", "//fileserver/my share", "p w\"d", "/user:Zhang San" }, File.ReadAllLines(args));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", oldPath);
            }
        }
    }
}
