/*
 * Shows a dialog that lets the user choose a replacement big font for each big-font file name the
 * caller reports as missing, and writes each choice into the current drawing's text styles. The
 * constructor sorts .shx files from the given folder into two lists by size, only the larger one
 * selectable, and displays the last missing name. Each confirm click replaces that name in
 * matching text style records, removes it from the list and moves on to the new last name, closing
 * the form once none remain.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
namespace AcEdPublicDll
{
    /// <summary>
    /// 文字转换
    /// 将CAD文件中找不到的大字体替换成指定的大字体
    /// </summary>
    public class TextStyleForm : Form
    {
        private ListBox listBox1;
        private ListBox listBox2;
        private Button button1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label lblnulltxt;
        private Button btncancel;
        /// <summary>
        /// Refers to the caller's own list, not a copy, so names removed here are also gone from
        /// the caller's list.
        /// </summary>
        List<string> notxtstyle = new List<string>();
        private int nullindex = 0;
        private System.ComponentModel.IContainer components = null;
        public TextStyleForm(List<string> nulltextstyle, string sCADPath)
        {
            InitializeComponent();

            notxtstyle = nulltextstyle;
            // GetFiles returns full paths from the folder's top level only; subfolders are not
            // searched.
            List<string> path = Directory.GetFiles(sCADPath).ToList();


            for (int i = 0; i < path.Count; i++)
            {
                // Keeps any path whose upper-cased text contains .SHX after its first character,
                // not only at the end.
                if (path[i].ToUpper().IndexOf(".SHX") < 1)
                {
                    continue;
                }
                FileInfo fi = new FileInfo(path[i]);
                string strname = fi.Name;
                // Size is compared in whole kilobytes using integer division: a 103424-byte file
                // gives 101 and goes to the big-font list, while 102400 bytes gives exactly 100
                // and stays in the disabled list.
                if ((fi.Length / 1024) > 100)
                {
                    listBox2.Items.Add(strname);
                }
                else
                {
                    listBox1.Items.Add(strname);
                }
            }
            // Requires at least one missing name; the list is consumed from its end, both here and
            // in button1_Click.
            lblnulltxt.Text = notxtstyle[notxtstyle.Count - 1];
            if (listBox2.Items.Count > 0)
                listBox2.SelectedIndex = 0;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            //没有可选的大字体时不替换
            if (listBox2.SelectedItem == null)
                return;
            string bfonts = listBox2.SelectedItem.ToString();
            string sfonts = notxtstyle[notxtstyle.Count - 1];
            Autodesk.AutoCAD.DatabaseServices.Database db = CAcadDb.CurrentDB;
            using (CAcadDb.acDoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // Runs under a document lock and one transaction, so the writes to text style
                    // records are made together and committed once.
                    var tstbl = trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;
                    foreach (ObjectId item in tstbl)
                    {
                        TextStyleTableRecord tstr = item.GetObject(OpenMode.ForWrite, true) as Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord;
                        String sbtxt = tstr.BigFontFileName;
                        // Exact, case-sensitive comparison with the current missing name; every
                        // matching record met in the loop is updated, since sfonts keeps its value
                        // after the name is removed from the list.
                        if (sbtxt.Equals(sfonts))
                        {
                            tstr.BigFontFileName = bfonts;
                            notxtstyle.Remove(sfonts);
                            // Once the last missing name is handled, the changes are committed and
                            // the form closes at once, without visiting the remaining records.
                            if (notxtstyle.Count < 1)
                            {
                                trans.Commit();
                                this.Close();
                                return;
                            }
                        }
                    }
                    trans.Commit();
                    // Shows the next name; if no record matched, nothing was removed and the same
                    // name stays on the label.
                    lblnulltxt.Text = notxtstyle[notxtstyle.Count - 1];
                }
            }
        }

        private void btncancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.listBox2 = new System.Windows.Forms.ListBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblnulltxt = new System.Windows.Forms.Label();
            this.btncancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Enabled = false;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 12;
            this.listBox1.Location = new System.Drawing.Point(12, 25);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(109, 100);
            this.listBox1.TabIndex = 0;
            // 
            // listBox2
            // 
            this.listBox2.FormattingEnabled = true;
            this.listBox2.ItemHeight = 12;
            this.listBox2.Location = new System.Drawing.Point(145, 25);
            this.listBox2.Name = "listBox2";
            this.listBox2.Size = new System.Drawing.Size(109, 100);
            this.listBox2.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(269, 25);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 12);
            this.label1.TabIndex = 3;
            this.label1.Text = "SHX字体";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(154, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 4;
            this.label2.Text = "大字体";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 138);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "未找到字体:";
            // 
            // lblnulltxt
            // 
            this.lblnulltxt.AutoSize = true;
            this.lblnulltxt.Location = new System.Drawing.Point(90, 138);
            this.lblnulltxt.Name = "lblnulltxt";
            this.lblnulltxt.Size = new System.Drawing.Size(0, 12);
            this.lblnulltxt.TabIndex = 6;
            // 
            // btncancel
            // 
            this.btncancel.Location = new System.Drawing.Point(269, 102);
            this.btncancel.Name = "btncancel";
            this.btncancel.Size = new System.Drawing.Size(75, 23);
            this.btncancel.TabIndex = 7;
            this.btncancel.Text = "取消";
            this.btncancel.UseVisualStyleBackColor = true;
            this.btncancel.Click += new System.EventHandler(this.btncancel_Click);
            // 
            // TextStyleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(356, 163);
            this.Controls.Add(this.btncancel);
            this.Controls.Add(this.lblnulltxt);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.listBox2);
            this.Controls.Add(this.listBox1);
            this.MaximizeBox = false;
            this.Name = "TextStyleForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "指定字体";
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #endregion
    }
}
