/*
 * Builds a WinForms attribute-entry dialog at run time from dictionaries of field names, control
 * kinds and option lists, keeps its drop-downs consistent while the user edits, and reads back and
 * checks the entered values. SetFormSize fills the static lookup tables, removes previously
 * generated controls, lays out one label and input row per field, and resizes the form around the
 * buttons already on it. The change and click handlers reach the dialog only through the static
 * frm, arrEnabled and lookup lists. SetFormSize must therefore run before any handler fires, and
 * only one generated dialog is served at a time. GetFormData and GetFormDataEx read the tagged
 * text and combo boxes, and IsRequest, IsRequestEx and Isvalid use them to report the first
 * failing field and clear the caller's flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ECADPubDll;
using System.Data;
using Autodesk.AutoCAD.Geometry;

namespace AcEdPublicDll
{
    /// <summary>
    /// All members are static, so the dialog state persists between calls and is shared by
    /// SetFormSize, the event handlers and the readers.
    /// </summary>
    public class frmAddCtr
    {
        /// <summary>
        /// The form last passed to SetFormSize; both handlers search its Controls by Tag, so it
        /// must be assigned before any generated combo box raises an event.
        /// </summary>
        public static Form frm;
        /// <summary>
        /// The field dictionary from the last SetFormSize call; besides being stored, its count
        /// decides the row gap, and more than 8 fields tighten it.
        /// </summary>
        public static Dictionary<string, string> arr = new Dictionary<string, string>();
        /// <summary>
        /// Maps each field that was disabled through an "_ENA" key to the name of the field whose
        /// option list contains the disabled field's name; filled during layout and read by
        /// cmbArr_SelectedIndexChanged to switch those fields on and off. When it stays empty, the
        /// handler uses the simpler type-only lookup.
        /// </summary>
        public static Dictionary<string, string> arrEnabled = new Dictionary<string, string>();
        /// <summary>
        /// First of four index-aligned tables filled by setSZB: entry n of strTypeArr and
        /// strTypeComArr names an area type and an optional subtype, and entry n of strSZBArr and
        /// strCKBArr gives the 商住属性 and 超控比 texts written for that pair.
        /// </summary>
        public static List<string> strTypeArr = new List<string>();
        /// <summary>
        /// Subtype column; it is blank for the first five types, and it is the only thing that
        /// tells the five 其它面积 rows apart.
        /// </summary>
        public static List<string> strTypeComArr = new List<string>();
        /// <summary>
        /// 商住属性 text for each row, read at the index found by a type or subtype match.
        /// </summary>
        public static List<string> strSZBArr = new List<string>();
        /// <summary>
        /// 超控比 text for each row, read at the same index as strSZBArr.
        /// </summary>
        public static List<string> strCKBArr = new List<string>();//是否计入控制面积计算
        /// <summary>
        /// Loads the ten rows of the lookup tables; called at the start of SetFormSize. Example:
        /// row 6 pairs 其它面积 with subtype 物管用房 and gives 计入商业类 and 不计算.
        /// </summary>
        private static void setSZB()
        {
            strSZBArr.Clear();
            strTypeArr.Clear();
            strTypeComArr.Clear();

            #region===========不垂直用地界线===============
            // 其它面积 repeats five times, so a lookup by type alone stops at row 5; reaching rows 6
            // to 9 needs the subtype as well.
            strTypeArr.Add("住宅面积");				
            strTypeArr.Add("酒店式公寓面积");							
            strTypeArr.Add("居住其它");
            strTypeArr.Add("商业面积");							
            strTypeArr.Add("配套设施面积");
            strTypeArr.Add("其它面积");					
            strTypeArr.Add("其它面积");
            strTypeArr.Add("其它面积");
            strTypeArr.Add("其它面积");
            strTypeArr.Add("其它面积");

            strTypeComArr.Add("");
            strTypeComArr.Add("");
            strTypeComArr.Add("");
            strTypeComArr.Add("");
            strTypeComArr.Add("");
            strTypeComArr.Add("办公");
            strTypeComArr.Add("物管用房");
            strTypeComArr.Add("社区");
            strTypeComArr.Add("幼儿园(托儿所)");
            strTypeComArr.Add("公共配套用房");

            strSZBArr .Add("纯住宅");			
            strSZBArr.Add("纯住宅");							
            strSZBArr.Add("纯住宅");
            strSZBArr.Add("纯商业");							
            strSZBArr.Add("其它");
            strSZBArr.Add("计入住宅类");					
            strSZBArr.Add("计入商业类");
            strSZBArr.Add("其它");
            strSZBArr.Add("公摊");
            strSZBArr.Add("公摊");
            #endregion

            #region======垂直用地界线面积 不计算=======
            // Row-aligned with the tables above; 车库面积 has no row, and the handler falls back to
            // 不计算 for it.
            strCKBArr.Add("");
            strCKBArr.Add("");
            strCKBArr.Add("");
            strCKBArr.Add("计算");
            strCKBArr.Add("");
            strCKBArr.Add("计算");
            strCKBArr.Add("不计算");
            strCKBArr.Add("不计算");
            strCKBArr.Add("不计算");
            strCKBArr.Add("不计算");
            #endregion
        }
        /// <summary>
        /// 窗口参数
        /// </summary>
        /// <param name="form"></param>
        /// <param name="dic"></param>
        public static void SetFormSize(Form form, Dictionary<string, string> dic, Dictionary<string, string> dicVal, Dictionary<string, string> dicReq, Dictionary<string, string> dicReqNext, int iFrmDown, bool isDDL)
        {
            // The tables must be filled before any combo box is added, because setting
            // SelectedIndex during layout already runs the change handler, which reads them.
            setSZB();

            // arrEnabled is rebuilt row by row, so a handler fired during layout sees entries only
            // for rows built so far.
            arrEnabled.Clear();
            // Set before the first combo box is added, since its SelectedIndexChanged fires during
            // layout and searches frm.Controls.
            frm = form;
            arr = dic;

            //清除按钮以外的控件（上次添加的“..”按钮也清除）
            for (int c = 0; c < form.Controls.Count; c++)
            {
                // Removes every control except the dialog's own buttons, including ".." buttons
                // left from an earlier call; c-- keeps the index on the control that moved into
                // the freed slot, otherwise every control after a removed one would be skipped.
                Control ctrl = form.Controls[c];
                Type ctrlType = ctrl.GetType();
                if (ctrlType.Name.ToUpper() != "BUTTON" || ctrl.Text == "..")
                {
                    form.Controls.Remove(ctrl);
                    ctrl.Dispose();
                    c--;
                }
            }
            form.MinimizeBox = false;
            form.MaximizeBox = false;

            //以下为设置默认大小值

            int iBottom = 10;//底边距
            int iLeftMargin = 10;//左空格边距
            int iInterval = 25;//间隔
            int iTextBoxH = 21;//TextBox高度
            int iCmbH = 20;//ComboBox高度
            int iLblH = 12;//Label高度
            // Vertical gap between rows; with more than 8 fields it drops to 2 pixels, which keeps
            // the dialog shorter.
            int iRowGap = 10;
            if (arr.Count > 8)
            {
                iRowGap = 2;
            }
            int iColGap = 0;

            // iTB is the pixel allowance per character of the label column; iCW is the fixed width
            // of every input control.
            int iTB = 13;//每个字符的宽度
            int iCW = 180;//图名的宽度

            // Space kept below the last row; values under 5 are replaced by 30.
            if (iFrmDown < 5)
                iFrmDown = 30;

            //获取字符最多长度
            int iLen = 0;
            // The label column width comes from the longest key; keys carrying "_ENA" are not
            // measured here, even though they are drawn with the suffix removed.
            foreach (KeyValuePair<string, string> item in dic)
            {
                string keyValue = item.Key;
                if (keyValue.IndexOf("_ENA") > 0)
                {
                }
                else if (keyValue.Length > iLen)
                {
                    iLen = keyValue.Length;
                }
            }
            // dicReqNext affects the layout only by widening the label column through its values.
            foreach (KeyValuePair<string, string> item in dicReqNext)
            {
                string str = item.Value;
                if (str.Length > iLen)
                {
                    iLen = str.Length;
                }
            }
            // Example: a longest text of 4 characters gives 4 * 13 + (int)15.6 = 52 + 15 = 67
            // pixels.
            iLen = iLen * iTB + (int)(iTB * 1.2); //字符宽度
            // p1 tracks the label position and p2 the input position; both start at y 10 and
            // advance separately per row.
            Point p1 = new Point();
            Point p2 = new Point();
            p1.X = iLeftMargin;
            p1.Y = iBottom;
            p2.Y = iBottom;
            int i = 0;
            // Offsets from the previous label row: iOutY for text-box rows, iInY for combo rows.
            int iOutY = 9;
            int iInY = 8;
            // Full-width colon appended to every label; the combo fill below compares dicVal
            // values against the label text including it.
            string sbcTag = "：";
            //添加lable和控件               
            foreach (KeyValuePair<string, string> item in dic)
            {
                // Rows follow dic's enumeration order; i counts rows, and only i == 0 gets
                // first-row spacing.
                string key = item.Key;
                bool flag = true;
                // A key such as X_ENA yields a disabled row named X; because the test is IndexOf >
                // 0, a key that begins with "_ENA" is kept as it is.
                if (key.IndexOf("_ENA") > 0)
                {
                    int p = key.IndexOf("_ENA");
                    key = key.Substring(0, p);
                    flag = false;
                }
                bool isRequest = false;
                bool isAdd = false;
                Label lab = new Label();
                lab.Height = iLblH;
                lab.Name = "lbl_" + key;
                lab.Text = key + sbcTag;
                // The label Tag is the key plus the row number, so the handler's IndexOf tests on
                // Tag also reach labels, while equality tests reach only the inputs.
                lab.Tag = key + i.ToString();
                lab.Width = iLen;
                lab.Enabled = flag;
                // For a disabled field, record once which field owns it: the first dicVal entry
                // whose key, cut at any "^", equals the field name, stored with that entry's
                // value.
                if (!flag)
                {
                    if (!arrEnabled.ContainsKey(key))
                    {
                        foreach (KeyValuePair<string, string> item2 in dicVal)
                        {
                            int a2 = -1;
                            string sTag2 = item2.Key;
                            a2 = sTag2.IndexOf("^");
                            if (a2 >= 0)
                                sTag2 = sTag2.Substring(0, a2);
                            if (sTag2 == key)
                            {
                                arrEnabled.Add(key, item2.Value);
                                break;
                            }
                        }
                    }
                }
                // Both marker controls are created for every row but are added to the form only
                // when needed.
                Label lblReq = new Label();
                Button btn = new Button();
                // A dicReq code of "0" adds a red asterisk and "2" a ".." button; any other code,
                // or no entry, adds nothing.
                if (dicReq.ContainsKey(key))
                {
                    if (dicReq[key].ToString() == "0")
                    {
                        lblReq.Height = iLblH;
                        lblReq.Name = key + i.ToString() + i.ToString();
                        lblReq.Text = "*";
                        lblReq.Width = 10;
                        lblReq.Tag = key + i.ToString() + i.ToString();
                        lblReq.ForeColor = Color.Red;
                        isRequest = true;
                        lblReq.Enabled = flag;
                    }
                    else if (dicReq[key].ToString() == "2")
                    {
                        btn.Text = "..";
                        btn.Width = 22;
                        // The ".." button starts point picking that fills the 方位角 text box.
                        btn.Click += btnSZ_Click;
                        isAdd = true;
                    }
                }
                // item.Value picks the control kind; other values add nothing, but i still
                // advances, so the next row is spaced as a later row.
                switch (item.Value)
                {
                    case "textbox":
                        {
                            // Example with row gap 10: labels land at y 19, 50, 81 and text boxes
                            // at 15, 46, 77, so each label sits 4 pixels below its box.
                            if (i == 0)
                            {
                                p1.Y = p1.Y + iOutY;
                            }
                            else
                            {
                                p1.Y = p1.Y + iOutY + iRowGap + iLblH;
                            }
                            lab.Location = p1;
                            form.Controls.Add(lab);

                            //文本框
                            TextBox tb = new TextBox();

                            tb.Name = "txb_" + key;
                            p2.X = p1.X + iLen + iColGap;
                            if (i != 0)
                                p2.Y = p2.Y + iRowGap + iTextBoxH;
                            else
                                p2.Y = p2.Y + 5;
                            tb.Location = p2;
                            tb.Width = iCW; //设置控件宽度
                            tb.Tag = key;
                            tb.Enabled = flag;
                            // The 方位角 box is disabled so its value comes from btnSZ_Click rather
                            // than from typing.
                            if (key == "方位角")
                                tb.Enabled = false;
                            form.Controls.Add(tb);
                            //设置标识
                            if (isRequest)
                            {
                                // The asterisk goes 5 pixels right of the input, at the label's y.
                                lblReq.Location = new Point(p2.X + iCW + 5, p1.Y);
                                form.Controls.Add(lblReq);
                            }
                            // Only text-box rows place the ".." button; combo rows never add it.
                            if (isAdd)
                            {
                                btn.Location = new Point(p2.X + iCW + 5, tb.Location.Y);
                                form.Controls.Add(btn);
                            }
                        }
                        break;
                    case "comboBox":
                        {
                            //下拉菜单combox
                            if (i == 0)
                            {
                                p1.Y = p1.Y + iInY;
                            }
                            else
                            {
                                p1.Y = p1.Y + iInY + iRowGap + iLblH;
                            }
                            lab.Location = p1;
                            form.Controls.Add(lab);

                            ComboBox cmb = new ComboBox();
                            // With isDDL the list is pick-only; otherwise typed text is accepted
                            // and read back as typed.
                            if (isDDL)
                                cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                            cmb.Name = "cmb_" + key;
                            p2.X = p1.X + iLen + iColGap;
                            if (i != 0)
                                p2.Y = p2.Y + iRowGap + iCmbH;
                            cmb.Location = p2;
                            cmb.Width = iCW;
                            cmb.Tag = key;
                            cmb.Enabled = flag;
                            form.Controls.Add(cmb);
                            // The handler is attached before items are added, so the SelectedIndex
                            // = 0 below already runs cmbArr_SelectedIndexChanged while only the
                            // earlier rows exist on the form.
                            cmb.SelectedIndexChanged += cmbArr_SelectedIndexChanged;
                            if (isRequest)
                            {
                                lblReq.Location = new Point(iCW + p2.X + 5, p1.Y);
                                form.Controls.Add(lblReq);
                            }
                            //查找数据
                            foreach (KeyValuePair<string, string> item1 in dicVal)
                            {
                                if (item1.Value.ToString().ToUpper() + sbcTag == lab.Text)
                                {
                                    int a = -1;
                                    string sTag = item1.Key;
                                    a = sTag.IndexOf("^");
                                    if (a >= 0)
                                        sTag = sTag.Substring(0, a);
                                    cmb.Items.Add(sTag);
                                }
                            }
                            // With no options, SelectedIndex stays -1 and the handler does not run
                            // for this combo during layout.
                            if (cmb.Items.Count > 0)
                                cmb.SelectedIndex = 0;
                        }
                        break;
                    default:
                        break;
                }
                i++;
            }

            //此时parm2的值是最后一个控件的下方距离
            //添加完后，获取控件最大高度和径直宽度，设置底边距窗口大小
            int iMaxHeit = 0;
            int iMaxWidth = 0;
            // First pass over the buttons: each button's y is turned into its distance from the
            // form's bottom edge, the largest distance is kept in iMaxHeit, and the button is
            // hidden while the form is resized. Example: a height of 300 and a button at y 260
            // store 40.
            int frmHeight = form.Height;
            int frmWidth = form.Width;
            foreach (Control item in form.Controls)
            {
                Type tt = item.GetType();
                if (tt.Name.ToUpper() == "BUTTON")
                {
                    // ".." buttons belong to rows that are already placed, so both passes skip
                    // them.
                    if (item.Text == "..")
                    {
                        continue;
                    }
                    Button btn = item as Button;
                    Point pp = btn.Location;
                    if (frmHeight - pp.Y > iMaxHeit)
                        iMaxHeit = frmHeight - pp.Y;
                    if (frmWidth - pp.X > iMaxWidth)
                        iMaxWidth = frmWidth - pp.X;
                    btn.Visible = false;
                    pp.Y = frmHeight - pp.Y;
                    btn.Location = pp;
                }
            }
            Size sz = new Size();
            // Height is the last input y plus one text-box height, the gap below it and the button
            // space. Example: 77 + 21 + 30 + 40 = 168.
            sz.Height = p2.Y + iTextBoxH + iFrmDown + iMaxHeit;
            // Width is the margin, label column, fixed input width, iInterval and 10, e.g. 10 + 67
            // + 0 + 180 + 25 + 10 = 292; asterisks and ".." buttons fall into the iInterval space.
            sz.Width = iLeftMargin + iLen + iColGap + iCW + iInterval + 10;
            form.Size = sz;
            //调整窗口大小后调整按钮的位置            
            foreach (Control item in form.Controls)
            {
                if (item.Text == "..")
                {
                    continue;
                }
                Type tt = item.GetType();
                if (tt.Name.ToUpper() == "BUTTON")
                {
                    Button btn = item as Button;
                    btn.Visible = true;
                    Point pp = btn.Location;
                    pp.Y = sz.Height - pp.Y;
                    btn.Location = pp;
                }
            }
            // A fixed border stops the user from resizing the form away from the computed layout.
            form.FormBorderStyle = FormBorderStyle.FixedSingle;
        }

        /// <summary>
        /// Lets the user pick two points in the drawing and writes the angle of that line, folded
        /// into 0 to 90 degrees, into the 方位角 text box.
        /// </summary>
        private static void btnSZ_Click(object sender, EventArgs e)
        {
            // The dialog is hidden so the drawing can be reached; the finally block shows it again
            // on every exit, including the early returns when a pick is cancelled.
            frm.Hide();
            try
            {
                Point3d p1 = new Point3d();

                // CAcadGet.getpoint returning false ends the pick without changing any field.
                bool flag = CAcadGet.getpoint("\n请选择起点", ref p1);
                if (!flag)
                    return;
                Point3d p2 = new Point3d();
                flag = CAcadGet.getpoint("\n请选择终点", ref p2);
                if (!flag)
                    return;

                Vector2d vec = new Vector2d(p2.X - p1.X, p2.Y - p1.Y);
                // GetAngleTo gives an unsigned angle between 0 and π, which is then folded to at
                // most 90 degrees: a line at 135° gives 45°, and one at 30° stays 30°.
                double zx = vec.GetAngleTo(Vector2d.XAxis);
                double fwj = zx * 180 / Math.PI; //计算夹角
                fwj = fwj > 90 ? 180 - fwj : fwj;
                //textBox方位角
                foreach (Control item in frm.Controls)
                {
                    Type tt = item.GetType();
                    if (tt.Name.ToUpper() == "TEXTBOX")
                    {
                        string sname = item.Tag.ToString();
                        if (sname.Contains("方位角"))
                        {
                            TextBox tb = item as TextBox;
                            item.Text = fwj.ToString("F2");
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
            finally
            {
                frm.Visible = true;
            }
        }

        /// <summary>
        /// Keeps the generated combo boxes consistent. A chain of field-specific rules first
        /// toggles or refills other combos; a second stage then sets 商住属性 and 超控比 from the lookup
        /// tables, using arrEnabled when the form has _ENA fields. The handler also runs during
        /// layout, so it sees only the controls added so far.
        /// </summary>
        private static void cmbArr_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tag holds the field name given in SetFormSize, and Text holds the chosen entry.
            string xdataNo = ((ComboBox)sender).Tag.ToString();
            string xdataSelectVal = ((ComboBox)sender).Text.ToString();
            // Entered for the 附属类型 field or for 空中花园 chosen in any combo: 空中花园 enables the 高度
            // combo, and any other 附属类型 choice disables it. Finding that combo returns at once, so
            // the second stage is skipped in that case.
            if (xdataNo == "附属类型" || xdataSelectVal == "空中花园")
            {
                if (xdataSelectVal == "空中花园")
                {
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            string xdataNo1 = "";
                            xdataNo1 = item.Tag.ToString();
                            if (xdataNo1 == "高度")
                            {
                                item.Enabled = true;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            string xdataNo1 = "";
                            xdataNo1 = item.Tag.ToString();
                            if (xdataNo1 == "高度")
                            {
                                item.Enabled = false;
                                return;
                            }
                        }
                    }
                }
            }
            else if (xdataNo == "是否折算")
            {
                //下拉菜单赋值
                if (xdataSelectVal == "否")
                {
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            if (item.Tag.ToString() != "最小宽度" && item.Tag.ToString() != "是否折算")
                                item.Enabled = false;
                        }
                    }
                }
                else
                {
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            item.Enabled = true;
                        }
                    }
                }
            }
            else if (xdataNo == "最小宽度")
            {
                //下拉菜单赋值
                if (xdataSelectVal == "<3")
                {
                    // "<3" disables every other combo. Comparing Handle values singles out the
                    // sender; reading Handle also creates window handles for controls that lack
                    // one.
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            if (item.Handle != (sender as Control).Handle)
                                item.Enabled = false;
                        }
                    }
                }
                else
                {
                    // Other widths re-enable the other combos, but the loop stops right after
                    // re-enabling a 是否折算 combo that reads 否, so combos after it in Controls order
                    // keep their state.
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            if (item.Handle != (sender as Control).Handle)
                            {
                                if (item.Tag.ToString() == "是否折算" && item.Text == "否")
                                {
                                    item.Enabled = true;
                                    break;
                                }
                                item.Enabled = true;
                            }
                        }
                    }
                }
            }
            else if (xdataNo == "构建类型") //如果是设备平台 其他的都不能选择
            {
                // Choosing this equipment-platform value disables every other combo; any other
                // choice re-enables them.
                if (xdataSelectVal == "中央空调外机等的设备平台")
                {
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            if (item.Handle != (sender as Control).Handle)
                                item.Enabled = false;
                        }
                    }
                }
                else
                {
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            if (item.Handle != (sender as Control).Handle)
                                item.Enabled = true;
                        }
                    }
                }
            }
            else if (xdataNo == "建筑性质")
            {
                // The 使用性质 combo is enabled only while 建筑性质 is 其他 or 其它, and both spellings are
                // accepted.
                if (xdataSelectVal != "其他" && xdataSelectVal != "其它")
                {
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            string attr = item.Tag.ToString();
                            if (attr == "使用性质")
                                item.Enabled = false;
                        }
                    }
                }
                else
                {
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else if (tt.Name.ToUpper() == "COMBOBOX")
                        {
                            string attr = item.Tag.ToString();
                            if (attr == "使用性质")
                                item.Enabled = true;
                        }
                    }
                }
            }
            else if (xdataNo == "使用性质")
            {
                // Changing 使用性质 re-applies the same rule to itself by reading the 建筑性质 combo.
                foreach (Control item in frm.Controls)
                {
                    Type tt = item.GetType();
                    if (tt.Name.ToUpper() == "BUTTON")
                        continue;
                    else if (tt.Name.ToUpper() == "COMBOBOX")
                    {
                        string attr = item.Tag.ToString();
                        string attrValue = item.Text;
                        if (attr == "建筑性质")
                        {
                            if (attrValue == "其他" || attrValue == "其它")
                            {
                                (sender as ComboBox).Enabled = true;
                                break;
                            }
                            else
                            {
                                (sender as ComboBox).Enabled = false;
                            }
                        }
                    }
                }
            }
            else if (xdataNo == "退让类型")
            {
                // 退让类型 refills the 退让属性 combo from the database with rows of the layer whose memo
                // ends with the chosen text, ordered by OrderID; single quotes are doubled so the
                // text stays inside the literal. An empty result keeps the old list. Selecting
                // index 0 raises this handler again for the 退让属性 combo.
                foreach (Control item in frm.Controls)
                {
                    Type tt = item.GetType();
                    if (tt.Name.ToUpper() == "COMBOBOX")
                    {
                        string attr = item.Tag.ToString();
                        if (attr == "退让属性")
                        {
                            //根据材料类型写下拉菜单
                            //查询sql
                            string sql = string.Format("select xdata from Enty_Xdata_Cmb2016 where LayerID=(select LayID from tbECAD_ZT_Layer where LayMemo like '%{0}') and XdataID='4902' order by OrderID", xdataSelectVal.Replace("'", "''"));
                            DataSet ds = new DataSet();
                            DataTable dt = SQLHelper.ExecuteDataTable(sql);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                ComboBox combox = item as ComboBox;
                                combox.Items.Clear();
                                foreach (DataRow dr1 in dt.Rows)
                                {
                                    combox.Items.Add(dr1[0].ToString());
                                }
                                combox.SelectedIndex = 0;
                            }
                        }
                    }
                }
            }

            //商住属性、性质属性、折算面积 ，面积填充类型、黑白填充方式关联
            //查找商住属性
            if (arrEnabled.Count < 1)
            {
                //构件类型，而不是附属类型
                int iArr = -1;
                for (int a = 0; a < strTypeArr.Count; a++)
                {
                    if (strTypeArr[a] == xdataSelectVal)
                    {
                        iArr = a;
                        break;
                    }
                }
                string strSZName = "";
                if (iArr >= 0)
                {
                    strSZName = strSZBArr[iArr];
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToString() != "ComboBox")
                            continue;
                        else
                        {
                            string xdataNo2 = "";
                            xdataNo2 = item.Tag.ToString();
                            if (xdataNo2 == "商住属性")
                            {
                                item.Text = strSZName;
                            }
                        }
                    }
                }

            }
            else
            {
                string key = "";//构件类型
                string strTypeCom = "";//附属类型
                bool isBo = false;
                bool isE = false;

                // isBo means this combo owns a disabled field (an arrEnabled value equals its Tag)
                // and the choice is exactly that field's name; isE means it owns one but something
                // else was chosen.
                foreach (KeyValuePair<string, string> item in arrEnabled)
                {
                    string keyValue = item.Key;
                    if (keyValue == xdataSelectVal && xdataNo == item.Value)
                    {
                        isBo = true;
                        break;
                    }
                    else if (keyValue != xdataSelectVal && xdataNo == item.Value)
                    {
                        isE = true;
                    }
                }
                if (!isBo)
                {
                    if (isE)
                    {
                        // When an owner moves away from an enabling choice, every non-button
                        // control whose Tag contains any arrEnabled field name is disabled, for
                        // all owners; labels and asterisks are included because their tags start
                        // with the field name.
                        foreach (Control item in frm.Controls)
                        {
                            Type tt = item.GetType();
                            if (tt.Name.ToUpper() == "BUTTON")
                                continue;
                            else
                            {
                                string attr = "";
                                attr = item.Tag.ToString();
                                foreach (KeyValuePair<string, string> item2 in arrEnabled)
                                {
                                    string sTag2 = item2.Key;
                                    int a2 = attr.IndexOf(sTag2);
                                    if (a2 >= 0)
                                    {
                                        item.Enabled = false;
                                    }
                                }
                            }
                        }
                    }

                    //商住属性会改变

                    //查找商住属性
                    //构件类型
                    int iArr = -1;
                    // The type column is searched first and then the subtype column: choosing 其它面积
                    // lands on row 5, and so does choosing 办公, which appears only as a subtype.
                    for (int a = 0; a < strTypeArr.Count; a++)
                    {
                        if (strTypeArr[a] == xdataSelectVal)
                        {
                            iArr = a;
                            break;
                        }
                    }
                    if (iArr < 0)
                    {
                        for (int a = 0; a < strTypeComArr.Count; a++)
                        {
                            if (strTypeComArr[a] == xdataSelectVal)
                            {
                                iArr = a;
                                break;
                            }
                        }
                    }

                    string strSZName = "";
                    // The default 不计算 matters only for 车库面积, which has no row; in that case it is
                    // written into 超控比.
                    string strCKName = "不计算";
                    if (iArr >= 0)
                    {
                        strSZName = strSZBArr[iArr];
                        strCKName = strCKBArr[iArr];
                        foreach (Control item in frm.Controls)
                        {
                            Type tt = item.GetType();
                            if (tt.Name.ToString() != "ComboBox")
                                continue;
                            else
                            {
                                string attr = "";
                                attr = item.Tag.ToString();
                                if (attr == "商住属性")
                                {
                                    item.Text = strSZName;
                                }
                                else if (attr == "超控比")
                                {
                                    item.Text = strCKName;
                                }
                            }
                        }
                    }
                    else if (xdataSelectVal == "车库面积")
                    {
                        foreach (Control item in frm.Controls)
                        {
                            Type tt = item.GetType();
                            if (tt.Name.ToString() != "ComboBox")
                                continue;
                            else
                            {
                                string attr = "";
                                attr = item.Tag.ToString();
                                if (attr == "超控比")
                                {
                                    item.Text = strCKName;
                                }
                            }
                        }
                    }

                    // When the changed combo is the 商业面积 subfield, it ends enabled only if a 使用性质
                    // combo reads 商业面积: each other combo met before that one switches it off, and
                    // the break stops at the match.
                    if (xdataNo == "商业面积")
                    {
                        foreach (Control item in frm.Controls)
                        {
                            Type tt = item.GetType();
                            if (tt.Name.ToUpper() == "BUTTON")
                                continue;
                            else if (tt.Name.ToUpper() == "COMBOBOX")
                            {
                                string attr = item.Tag.ToString();
                                string attrValue = item.Text;
                                if (attr == "使用性质" && attrValue == "商业面积")
                                {
                                    (sender as ComboBox).Enabled = true;
                                    break;
                                }
                                (sender as ComboBox).Enabled = false;//关掉
                            }
                        }
                    }
                    else if (xdataNo == "其他面积" || xdataNo == "其它面积")
                    {
                        // The same rule applies to the 其他面积 / 其它面积 subfield, checked against the
                        // 使用性质 combo.
                        foreach (Control item in frm.Controls)
                        {
                            Type tt = item.GetType();
                            if (tt.Name.ToUpper() == "BUTTON")
                                continue;
                            else if (tt.Name.ToUpper() == "COMBOBOX")
                            {
                                string attr = item.Tag.ToString();
                                string attrValue = item.Text;
                                if (attr == "使用性质" && (attrValue == "其他面积" || attrValue == "其它面积"))
                                {
                                    (sender as ComboBox).Enabled = true;
                                    break;
                                }
                                (sender as ComboBox).Enabled = false;//关掉
                            }
                        }
                    }
                }
                else
                {
                    bool isComboBox = false; //下拉菜单错进来
                    List<Control> arrCtr = new List<Control>();
                    // The enabling choice was made: every non-button control whose Tag contains
                    // both the chosen text and an arrEnabled field name is enabled, and the text
                    // of such a combo is kept as the subtype for the lookup below.
                    foreach (Control item in frm.Controls)
                    {
                        Type tt = item.GetType();
                        if (tt.Name.ToUpper() == "BUTTON")
                            continue;
                        else
                        {
                            string attr = "";
                            attr = item.Tag.ToString();
                            if (!(attr.IndexOf(xdataSelectVal) >= 0))
                                continue;
                            else
                            {
                                foreach (KeyValuePair<string, string> item2 in arrEnabled)
                                {
                                    string sTag2 = item2.Key;
                                    int a2 = attr.IndexOf(sTag2);
                                    if (a2 >= 0)
                                    {
                                        item.Enabled = true;
                                        if (tt.Name == "ComboBox")
                                        {
                                            key = item.Tag.ToString();
                                            strTypeCom = item.Text.ToString();
                                            isComboBox = true;
                                        }
                                    }
                                }
                            }

                        }
                    }

                    //找出面积类型信息
                    int iArr = -1;
                    // Type and subtype must now both match: 其它面积 with 物管用房 gives row 6, writing
                    // 计入商业类 and 不计算. If no enabled combo supplied a subtype, strTypeCom stays ""
                    // and only rows 0 to 4 can match.
                    for (int a = 0; a < strTypeArr.Count; a++)
                    {
                        if (strTypeArr[a] == xdataSelectVal && strTypeComArr[a] == strTypeCom)
                        {
                            iArr = a;
                            break;
                        }
                    }
                    string strSZName = "";
                    string strCKName = "";
                    if (iArr >= 0)
                    {
                        strSZName = strSZBArr[iArr];
                        strCKName = strCKBArr[iArr];
                        foreach (Control item in frm.Controls)
                        {
                            Type tt = item.GetType();
                            if (tt.Name.ToString() != "ComboBox")
                                continue;
                            else
                            {
                                string attr = "";
                                attr = item.Tag.ToString();
                                if (attr == "商住属性")
                                {
                                    item.Text = strSZName;
                                }
                                else if (attr == "超控比")
                                {
                                    item.Text = strCKName;
                                }
                            }
                        }
                    }

                    // After one area subfield is enabled through 使用性质, its counterpart is
                    // disabled: 其他面积 or 其它面积 disables the combo tagged 商业面积, and 商业面积 disables the
                    // one tagged 其它面积. The first match ends the handler.
                    if (xdataNo == "使用性质" &&
                        (xdataSelectVal == "其他面积" || xdataSelectVal == "其它面积" || xdataSelectVal == "商业面积"))
                    {
                        string xdata = "";
                        if (xdataSelectVal == "其他面积" || xdataSelectVal == "其它面积")
                        {
                            xdata = "商业面积";
                        }
                        else
                        {
                            if (xdataSelectVal == "其他面积")
                                xdata = "其他面积";
                            else
                                xdata = "其它面积";
                        }
                        foreach (Control item in frm.Controls)
                        {
                            Type tt = item.GetType();
                            if (tt.Name.ToUpper() == "BUTTON")
                                continue;
                            else if (tt.Name.ToUpper() == "COMBOBOX")
                            {
                                string attr = "";
                                attr = item.Tag.ToString();
                                if (attr == xdata)
                                {
                                    item.Enabled = false;
                                    return;
                                }

                            }
                        }
                    }
                }

            }
        }


        /// <summary>
        /// 获取Form上所有Control 及赋值信息
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetFormDataEx(Form form)
        {
            // Returns the trimmed text of enabled input controls for a fixed list of building and
            // floor fields, keyed by field name. Only arrReq's keys are used here, not its values,
            // and fields that are missing or disabled are absent from the result.
            Dictionary<string, string> arr2 = new Dictionary<string, string>();
            Dictionary<string, string> arrReq = new Dictionary<string, string>();

            #region==========楼房=========

            arrReq.Add("建筑编号", "0");
            arrReq.Add("楼层名称", "0");
            arrReq.Add("起始层", "0");
            arrReq.Add("终止层", "0");
            arrReq.Add("户型", "1");
            arrReq.Add("居室", "1");
            arrReq.Add("居室个数", "0");
            arrReq.Add("使用性质", "1");
            arrReq.Add("建筑层高", "0");
            arrReq.Add("计算比率", "1");
            arrReq.Add("商住属性", "1");
            #endregion

            foreach (KeyValuePair<string, string> item1 in arrReq)
            {
                string sTag = item1.Key;
                if (sTag.IndexOf("_ENA") > 0)
                {
                    int p = sTag.IndexOf("_ENA");
                    sTag = sTag.Substring(0, p);
                }
                foreach (Control item2 in form.Controls)
                {
                    Type tt = item2.GetType();
                    // Disabled controls are skipped, so fields switched off by the change handler
                    // are neither returned nor checked by IsRequestEx.
                    if (!item2.Enabled)
                        continue;
                    // The FullName test leaves out plain Buttons and Labels; every other control
                    // must carry a Tag, or ToString fails.
                    if (tt.FullName != "System.Windows.Forms.Button" && tt.FullName != "System.Windows.Forms.Label")
                    {
                        if (item2.Tag.ToString() == sTag)
                        {
                            string strVal = "";
                            // When CWinFun.ISSBC accepts the trimmed text, the stored value is
                            // CWinFun.ToDBC of it; otherwise the trimmed text is stored as is.
                            if (CWinFun.ISSBC(item2.Text.Trim()))
                            {
                                strVal = CWinFun.ToDBC(item2.Text.Trim());
                            }
                            else
                            {
                                strVal = item2.Text.Trim();
                            }
                            // Two enabled inputs with the same Tag make Add throw
                            // ArgumentException.
                            arr2.Add(sTag, strVal);
                        }
                    }
                }

            }
            return arr2;

        }

        /// <summary>
        /// 获取Form上所有Control 及赋值信息
        /// </summary>
        /// <param name="frm"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetFormData(Form frm)
        {
            // Unlike GetFormDataEx, reads every TextBox and ComboBox regardless of Enabled, keyed
            // by Tag; dic keys that become equal once "_ENA" is removed, such as A and A_ENA, give
            // duplicate tags, and Add throws on the second.
            Dictionary<string, string> arr2 = new Dictionary<string, string>();
            foreach (Control item in frm.Controls)
            {
                Type tt = item.GetType();
                string stype = tt.Name.ToUpper();
                if (stype == "TEXTBOX" || stype == "COMBOBOX")
                {
                    string sTag = item.Tag.ToString();
                    string sVal = "";
                    if (CWinFun.ISSBC(item.Text.Trim()))
                    {
                        sVal = CWinFun.ToDBC(item.Text.Trim());
                    }
                    else
                    {
                        sVal = item.Text.Trim();
                    }
                    arr2.Add(sTag, sVal);
                }
            }
            return arr2;
        }

/// <summary>
/// 判断是否为必填项，是否重复命名  --楼房，户等
/// </summary>
/// <param name="form"></param>
/// <param name="dt"></param>
/// <param name="flag"></param>
        public static void IsRequestEx(Form form, DataTable dt, ref bool flag)
        {
            // Rows whose IsRequired is 0 mark the field named in XdataDemo as required; DBNull
            // rows are skipped, duplicate names are kept once, and Convert.ToInt32 must accept the
            // column value.
            Dictionary<string, string> arrIsRequired = new Dictionary<string, string>();
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["IsRequired"] != DBNull.Value)
                    {
                        if (Convert.ToInt32(dr["IsRequired"]) == 0)
                        {
                            if (!arrIsRequired.ContainsKey(dr["XdataDemo"].ToString()))
                            {
                                arrIsRequired.Add(dr["XdataDemo"].ToString(), dr["IsRequired"].ToString());
                            }
                        }
                    }
                }
            }
            // Only fields that are required and also returned by GetFormDataEx are checked, i.e.
            // enabled ones from its fixed list. The first empty one shows a message, sets flag to
            // false and stops; flag is never set to true, so the caller must start it as true.
            if (arrIsRequired.Count > 0)
            {
                Dictionary<string, string> arrValue = new Dictionary<string, string>();
                arrValue = GetFormDataEx(form);
                if (arrValue.Count > 0)
                {
                    foreach (string key in arrValue.Keys)
                    {
                        if (arrIsRequired.ContainsKey(key))
                        {
                            if (!string.IsNullOrEmpty(arrIsRequired[key].ToString()))
                            {
                                if (arrIsRequired[key].ToString() == "0")
                                {
                                    if (string.IsNullOrEmpty(arrValue[key].ToString()))
                                    {
                                        MessageBox.Show(key + "属性为必填项！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                        flag = false;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 判断是否为必填项，是否重复命名  
        /// </summary>
        /// <param name="form"></param>
        /// <param name="dt"></param>
        /// <param name="flag"></param>
        public static void IsRequest(Form form, DataTable dt, ref bool flag)
        {
            // Rows whose IfNull is 1 mark the field named in FieldChnName as required; DBNull rows
            // are skipped and duplicate names are kept once.
            Dictionary<string, int> arrIfNull = new Dictionary<string, int>();
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["IfNull"] != DBNull.Value)
                    {
                        if (Convert.ToInt32(dr["IfNull"]) == 1)
                        {
                            if (!arrIfNull.ContainsKey(dr["FieldChnName"].ToString()))
                            {
                                arrIfNull.Add(dr["FieldChnName"].ToString(), 1);
                            }
                        }
                    }
                }
            }
            // Checked against every text and combo box from GetFormData, disabled ones included;
            // the first empty required field shows a message, clears flag and stops.
            if (arrIfNull.Count > 0)
            {
                Dictionary<string, string> arrValue = new Dictionary<string, string>();
                arrValue = GetFormData(form);
                if (arrValue.Count > 0)
                {
                    foreach (string key in arrValue.Keys)
                    {
                        if (!arrIfNull.ContainsKey(key))
                            continue;
                        if (arrIfNull[key] == 1)
                        {
                            if (string.IsNullOrEmpty(arrValue[key].ToString()))
                            {
                                MessageBox.Show(key + "属性为必填项！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                flag = false;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 判断是否为小数，属性-小数位数
        /// </summary>
        /// <param name="form"></param>
        /// <param name="dt"></param>
        /// <param name="flag"></param>
        public static void Isvalid(Form form, DataTable dt, ref bool flag)
        {
            // Collects required decimal fields (FieldType 小数 and IfNull "1"), mapping each field
            // name to FieldDataExpress, which is read below as the allowed number of decimal
            // digits.
            Dictionary<string, string> arrIfValid = new Dictionary<string, string>();
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["FieldType"].ToString() == "小数" && dr["IfNull"].ToString() == "1")
                    {
                        if (!arrIfValid.ContainsKey(dr["FieldChnName"].ToString()))
                        {
                            arrIfValid.Add(dr["FieldChnName"].ToString(), dr["FieldDataExpress"].ToString());
                        }
                    }
                }
            }
            if (arrIfValid.Count > 0)
            {
                Dictionary<string, string> arrValue = new Dictionary<string, string>();
                arrValue = GetFormData(form);
                if (arrValue.Count > 0)
                {
                    // Fields are checked in GetFormData order, and the first failure ends the
                    // method with flag set to false.
                    foreach (string key in arrValue.Keys)
                    {
                        if (arrIfValid.ContainsKey(key))
                        {
                            string xs = "";
                            xs = arrIfValid[key].ToString();
                            // Minus signs become zeros before the CWinFun.IsNUmber test, so
                            // "-1.25" is tested as "01.25".
                            string value2 = arrValue[key].Trim().Replace('-', '0');
                            //判断是否是数字
                            if (!CWinFun.IsNUmber(value2))
                            {
                                MessageBox.Show(key + "属性为数字！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                flag = false;
                                return;

                            }
                            // Decimal digits are counted on the original text: "3.14159" with 2
                            // allowed has 5 and fails, while a value without a point skips the
                            // count. Convert.ToInt32 throws if FieldDataExpress is not an integer
                            // string.
                            string[] aa = arrValue[key].Trim().Split('.');
                            if (aa.Length == 2)
                            {
                                if (aa[1].ToString().Length > Convert.ToInt32(xs))
                                {
                                    MessageBox.Show(key + "属性的小数位数是" + xs + "位！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    flag = false;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
