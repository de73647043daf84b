/*
 * Static helpers for the AutoCAD .NET API that work on the active drawing. They cover access to
 * the active document, editor, database and transaction manager; opening drawings and sending
 * commands; finding, creating and editing text styles; inserting blocks from DWG files and
 * attaching or detaching xrefs; reading picked curves into point and double collections;
 * interactive polygon picking; pickfirst selection; draw-order changes; and an XData tooltip on
 * the cursor. Several methods turn a null Document or Database argument into the active document,
 * and many lock the active document, open a transaction, work inside it and commit. Event wiring
 * is chained: DocumentActiva hooks docColDocAct to DocumentActivated, which calls MyToolTip to
 * attach ed_PointFilter to the newly active editor's PointMonitor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Collections;
using Autodesk.AutoCAD.Internal;
using ECADPubDll;
using Autodesk.AutoCAD.Colors;
using Database = Autodesk.AutoCAD.DatabaseServices.Database;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Extents3d = Autodesk.AutoCAD.DatabaseServices.Extents3d;



namespace AcEdPublicDll
{
    public class CAcadDb
    {
        /// <summary>
        /// Static, so one dictionary is shared by every document in the session, keyed by ObjectId.
        /// </summary>
        public static Dictionary<ObjectId, Color> OldColor = new Dictionary<ObjectId, Color>();//保存被高亮显示的图元的颜色

        //获取活动的图文档
        public static Document acDoc
        {
            // Read again on each access, never cached, so after a document switch it returns the
            // new active document; it is null when no drawing is open.
            get
            {
                //获取当前DWG图的对象(有多个图，可设置活动图)
                return Autodesk.AutoCAD.ApplicationServices.Core.Application.
                                                 DocumentManager.MdiActiveDocument;
            }
        }

        //获取和设置文本的宽高比
        private static double cKB = 0;
        //获取和设置文本的倾斜度
        private static double fTXJD = 0;

        /// <summary>
        /// Relies on the Editor property returning null when no document is open, so the message is
        /// silently dropped instead of throwing.
        /// </summary>
        public static void ShowMessage(String strMsg)
        {
            if (Editor != null)
                Editor.WriteMessage(strMsg);
        }

        [DllImport("user32", EntryPoint = "SetFocus")]
        public static extern long SetFocus(long hwnd);

        /// <summary>
        /// A stored zero is treated as unset. The getter replaces it with 10 and keeps that, so
        /// setting CKB to 0 makes the next read return 10.
        /// </summary>
        public static double CKB
        {
            get
            {
                // The zero check runs on every read, not only the first, so any later assignment
                // of 0 is also turned into 10.
                if (cKB == 0)
                {
                    cKB = 10;
                }
                return CAcadDb.cKB;
            }
            set
            {
                CAcadDb.cKB = value;
            }
        }

        /// <summary>
        /// Same lazy default as CKB: a zero backing value becomes 10 on the first read after it was
        /// set.
        /// </summary>
        public static double FTXJD
        {
            get
            {
                if (fTXJD == 0)
                {
                    fTXJD = 10;
                }
                return CAcadDb.fTXJD;
            }
            set
            {
                CAcadDb.fTXJD = value;
            }

        }

        /// <summary>
        /// //获取编辑器
        /// </summary>
        public static Editor Editor
        {
            get
            {
                // Checked first because MdiActiveDocument is null when every drawing is closed,
                // and reading .Editor on it would throw.
                if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)

                    return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                else
                    return null;
            }
        }
        //获取图形范围
        public static Point2dCollection getCadExt()
        {
            // Builds the four corners of the current view in the same order every time:
            // lower-left, lower-right, upper-right, upper-left. It uses the view centre (VIEWCTR),
            // the view height in drawing units (VIEWSIZE) and the viewport size in pixels
            // (SCREENSIZE).
            Point2dCollection p = new Point2dCollection();
            object ViewCenter = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWCTR");
            string strtmpPoint;
            strtmpPoint = ViewCenter.ToString();
            double ptx = ((Point3d)ViewCenter).X, pty = ((Point3d)ViewCenter).Y;
            object ViewBoxHeight = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWSIZE");
            // VIEWSIZE gives only the height; the width is derived from the pixel aspect ratio
            // below.
            double edy = Convert.ToDouble(ViewBoxHeight.ToString());
            object strsreensize = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("SCREENSIZE");//(1049.0, 663.0)
            double scrW = ((Point2d)strsreensize).X;
            double scrH = ((Point2d)strsreensize).Y;
            // Example: VIEWSIZE 663 with SCREENSIZE (1049, 663) gives a width of 663 / 663 * 1049
            // = 1049 drawing units.
            double edx = edy / scrH * scrW;

            // Halved so that each corner sits half the width and half the height away from the
            // centre.
            edy = edy / 2;
            edx = edx / 2;


            // Continuing the example with centre (0,0): the corners come out as (-524.5,-331.5),
            // (524.5,-331.5), (524.5,331.5) and (-524.5,331.5).
            double dl = ptx - edx;
            double dr = pty - edy;
            double tl = ptx + edx;
            double tr = pty + edy;
            Point2d pp1 = new Point2d(dl, dr);
            Point2d pp2 = new Point2d(tl, dr);
            Point2d pp3 = new Point2d(tl, tr);
            Point2d pp4 = new Point2d(dl, tr);
            p.Add(pp1);
            p.Add(pp2);
            p.Add(pp3);
            p.Add(pp4);
            return p;

        }


        public static DocumentCollection DocumentManager
        {
            get
            {
                return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            }
        }

        /// <summary>
        /// CurrentDB and TransactionManager do not check for null, so both need an open active
        /// document. TransactionManager is the document's manager, not a database's.
        /// </summary>
        public static Database CurrentDB
        {
            get
            {
                return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            }
        }

        public static Autodesk.AutoCAD.DatabaseServices.TransactionManager TransactionManager
        {
            get
            {
                return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager;
            }
        }

        /// <summary>
        /// The getter recomputes this field on every read, so a value assigned through the setter
        /// lasts only until the next get.
        /// </summary>
        static double dBTextHeight;
        public static double DBTextHeight
        {
            get
            {
                // The height scales inversely with DIMSCALE. Example: DIMSCALE 100 gives 500 / 100
                // * 2.5 = 12.5, and DIMSCALE 1 gives 1250.
                dBTextHeight = 500.0 / Convert.ToDouble(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DIMSCALE")) * 2.5;
                return dBTextHeight;
            }
            set
            {
                dBTextHeight = value;
            }
        }

        //向当前图纸发送命令
        public static bool SendCommend(string strCmd)
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // The command is queued and runs only after the current .NET command returns. Here
                // activate is false, wrapUpInactiveDoc is true and echo is true, and strCmd must
                // end with a space or newline to be submitted. Any exception is reported to the
                // command line and turned into a false return.
                doc.SendStringToExecute(strCmd, false, true, true);
                return true;
            }
            catch (System.Exception ex)
            {
                ShowMessage(ex.Message);
                return false;
            }
        }

        //打开图纸
        public static Document OpenDWG(string path)
        {
            DocumentCollection acDocMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            // The second argument false opens the drawing for writing.
            Document acNewDoc = acDocMgr.Open(path, false);
            // The new document becomes active only when more than one is open. Any failure to
            // switch is swallowed, and the opened document is still returned.
            if (acDocMgr.Count > 1)
                try
                {
                    acDocMgr.MdiActiveDocument = acNewDoc;
                }
                catch (System.Exception ex)
                {

                }
            return acNewDoc;
        }

        public static void OpenDwgBYDataBase(string path)
        {
            // The drawing is read into a Database created here and disposed when the using block
            // ends, so the caller gets nothing back from it. FileShare.ReadWrite lets the read
            // proceed while other processes hold the file open. The password is empty.
            using (Database database = new Database())
            {
                // ReadWrite sharing and code-page conversion are allowed.
                database.ReadDwgFile(path, FileShare.ReadWrite, true, "");
                database.CloseInput(true);
            }
        }

        //刷新图纸布局
        public static bool refresh(Database acCurDb)
        {
            // The document starts out as the active one whatever database is passed, and the regen
            // below runs on that document.
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            bool isSucess = false;
            DocumentLock docLock = null;
            // The lock is taken only when no database was supplied; otherwise docLock stays null,
            // and using(null) simply skips disposal.
            if (acCurDb == null)
            {
                acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                acCurDb = acDoc.Database;
                docLock = acDoc.LockDocument();

            }
            using (docLock)
            {
                // The document lock, when taken, is held only for the regen.
                acDoc.Editor.Regen();
            }
            // This point is reached only if Regen did not throw, so the method returns true
            // whenever it returns normally.
            isSucess = true;

            return isSucess;
        }

        //载入程序集
        public static void LoadAssembly(string dllPath)
        {
            // ExtensionLoader.Load loads the managed assembly into the running AutoCAD process; a
            // load failure throws before the success message is written.
            ExtensionLoader.Load(dllPath);
            Editor.WriteMessage("\n" + dllPath + "已成功载入！");
        }



        //获取CAD的版本
        public static void GetVersion()
        {
            //获取支持的转换版本
            foreach (DwgVersion verItem in CurrentDB.GetSupportedDxfOutVersions())
            {
                // Names are written back to back with no separator, both for the DXF-out list and
                // for the save list below.
                Editor.WriteMessage(verItem.ToString());
            }
            //获取支持的保存版本
            foreach (DwgVersion verItem in CurrentDB.GetSupportedSaveVersions())
            {
                Editor.WriteMessage(verItem.ToString());
            }
        }
        //遍历获取模型空间中所有图元的id号



        #region 取模型空间中所有的实体

        public static ObjectIdCollection itorDb(Document doc)
        {
            // A null document means the active one; the work is then done by the Database
            // overload.
            if (doc == null)
            {
                doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }
            return itorDb(doc.Database);
        }

        public static ObjectIdCollection itorDb(Database db)
        {
            ObjectIdCollection ojcoll = new ObjectIdCollection();

            // The transaction only reads and is never committed, so disposing it aborts with no
            // change to the drawing.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace],
                                                                              OpenMode.ForRead);
                foreach (ObjectId btrId in btr)
                {
                    ojcoll.Add(btrId);
                }
            }
            return ojcoll;
        }
        #endregion

        #region 文字样式的创建\查找\修改

        ///<summary>
        ///查找文字样式
        ///包括二个参数
        ///DataBase:为null时,会自动获取当前数据库,返回当前数据库中模型名样式的ObjectId
        ///TextStyleName:文字样式的名称
        ///</summary>
        public static ObjectId FindTextStyle(Database acCurDb, string TextStyleName)
        {
            // A default ObjectId equals ObjectId.Null, which is what the caller gets when the
            // style is missing.
            ObjectId StyleID = new ObjectId();//文字样式编号
            Document acDoc = null;
            DocumentLock docLock = null;
            if (acCurDb == null)
            {
                acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                acCurDb = acDoc.Database;
                docLock = acDoc.LockDocument();//此处锁定当前图档，用完释放
            }
            using (docLock)
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // The table is opened ForWrite but nothing is changed; the commit at the end only
                // closes the transaction.
                TextStyleTable TxtStyleTbl = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;//打开文字样式表
                // Has and the indexer match style names without regard to case, as the symbol
                // table API does.
                if (TxtStyleTbl.Has(TextStyleName))
                {
                    StyleID = TxtStyleTbl[TextStyleName];
                }
                acTrans.Commit();
            }
            return StyleID;
        }



        public static ObjectId getTextStyleId(string txtStyleName)
        {
            // Returns the id of the named style and creates it on first request, so repeated calls
            // with the same name return the same id.
            ObjectId idReturn = ObjectId.Null;

            Document docCur = null;
            docCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = docCur.Database;
            bool modifyflag = false;


            // The active document is always locked here, and the lock is released before the regen
            // further down.
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())//此处锁定当前图档
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    TextStyleTable TxtStyleTbl = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;//打开文字样式表
                    if (TxtStyleTbl.Has(txtStyleName))
                    {
                        idReturn = TxtStyleTbl[txtStyleName];
                    }
                    else
                    {
                        modifyflag = true;
                        // UpgradeOpen switches the table, opened ForRead above, to write mode; Add
                        // would fail on a read-only table.
                        TxtStyleTbl.UpgradeOpen();
                        //创建文字样式
                        TextStyleTableRecord acTxtStyleTblRec = new TextStyleTableRecord();
                        acTxtStyleTblRec.Name = txtStyleName;
                        // A TextSize of 0 leaves text height free, so each text object can set its
                        // own height. The font file name is resolved by AutoCAD's font search.
                        acTxtStyleTblRec.TextSize = 0;  //字体高度
                        acTxtStyleTblRec.FileName = "simhei.ttf";//字体文件名
                        idReturn = TxtStyleTbl.Add(acTxtStyleTblRec);//把创建的文字样式加入到文字样式表中
                        acTrans.AddNewlyCreatedDBObject(acTxtStyleTblRec, true);
                        acTrans.Commit();
                    }

                }
            }
            // The regen runs only when a new style was added, after the lock and transaction are
            // both gone.
            if (modifyflag)
                docCur.Editor.Regen();
            return idReturn;
        }
        ///<summary>
        ///创建一个文字样式
        ///如果文字样式存在,则会直接返回文字样式的ObjectId
        ///DataBase:为null时,自动获取当前数据库时,则返回ObjectId将会保存到当前数据库的文字样式表中
        ///TextStyleName:文字样式名称
        ///FontName:字体样式名称
        ///TextSize:文字样式的大小
        ///TextScale:文字样式的宽高比,有的样式比较窄,可以加大这个参数..
        ///</summary>
        public static ObjectId CreaTextStyle(Database acCurDb, string TextStyleName, string FontName, double TextSize, double TextScale)
        {
            bool isOpen = false;
            ObjectId StyleId = new ObjectId();//文字样式编号
            Document acDoc = null;
            // acDoc is set only when no database is passed, and only then is the regen inside the
            // transaction run.
            if (acCurDb == null)
            {
                acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                acCurDb = acDoc.Database;
            }
            // This locks the active document even when acCurDb belongs to another drawing.
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())//此处锁定当前图档
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    TextStyleTable TxtStyleTbl = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;//打开文字样式表
                    if (!TxtStyleTbl.Has(TextStyleName))//如果数据库中不存在文字样式,则新创建一个
                    {
                        TextStyleTableRecord acTxtStyleTblRec = new TextStyleTableRecord();
                        acTxtStyleTblRec.Name = TextStyleName;
                        acTxtStyleTblRec.XScale = TextScale;
                        acTxtStyleTblRec.TextSize = TextSize;  //字体高度
                        acTxtStyleTblRec.FileName = FontName;//字体文件名
                        // The regen runs before the new record is added to the table, so it does
                        // not show the new style.
                        if (acDoc != null)
                            acDoc.Editor.Regen();
                        StyleId = TxtStyleTbl.Add(acTxtStyleTblRec);//把创建的文字样式加入到文字样式表中
                        acTrans.AddNewlyCreatedDBObject(acTxtStyleTblRec, true);
                    }
                    else//如果存在则直接获取当前文字样式的ObjectId
                    {
                        // An existing style is returned as it is: the record is opened ForWrite,
                        // but FontName, TextSize and TextScale are not applied to it.
                        StyleId = TxtStyleTbl[TextStyleName];
                        TextStyleTableRecord acTxtStyleTblRec = acTrans.GetObject(StyleId, OpenMode.ForWrite) as TextStyleTableRecord;//以写的方式打开文字样式
                    }
                    acTrans.Commit();//提交事务
                    isOpen = true;
                }
            }
            return StyleId;
        }
        ///<summary>
        ///修改一个文字样式
        ///DataBase:为null时,自动获取当前数据库时,则返回ObjectId将会保存到当前数据库的文字样式表中
        ///TextStyleName:文字样式名称
        ///FontName:字体样式名称
        ///TextSize:文字样式的大小
        ///TextScale:文字样式的宽高比,有的样式比较窄,可以加大这个参数..
        ///isbig:是否使用 gbcbig.shx 字体文件..
        ///</summary>
        public static ObjectId ModTextStyle(Database acCurDb, string TextStyleName, string FontName, double TextSize, double TextScale, bool isbig)
        {
            ObjectId StyleId = new ObjectId();//文字样式编号
            Document acDoc = null;
            DocumentLock docLock = null;
            if (acCurDb == null)
            {
                acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                acCurDb = acDoc.Database;
                docLock = acDoc.LockDocument();//此处锁定当前图档，用完释放
            }
            // Zero arguments are replaced with defaults before any lookup: height from
            // DBTextHeight, width factor 1, and the txt.shx font in the Fonts folder under the
            // path CWinFun.GetCADPath returns.
            if (TextSize == 0)
            {
                TextSize = DBTextHeight;
            }
            if (TextScale == 0)
            {
                TextScale = 1;
            }
            if (string.IsNullOrEmpty(FontName))
            {
                FontName = CWinFun.GetCADPath() + "\\Fonts\\txt.shx";
            }
            // Only an existing style is changed; a missing name leaves StyleId as ObjectId.Null
            // and adds nothing.
            using (docLock)
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                TextStyleTable TxtStyleTbl = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;//打开文字样式表
                if (TxtStyleTbl.Has(TextStyleName))
                {
                    TextStyleTableRecord acTxtStyleTblRec = acTrans.GetObject(TxtStyleTbl[TextStyleName], OpenMode.ForWrite) as TextStyleTableRecord;
                    acTxtStyleTblRec.Name = TextStyleName;
                    acTxtStyleTblRec.XScale = TextScale;
                    acTxtStyleTblRec.TextSize = TextSize;  //字体高度
                    if (isbig)
                    {
                        if (File.Exists(CWinFun.GetCADPath() + "\\Fonts\\gbcbig.shx"))
                        {
                            acTxtStyleTblRec.BigFontFileName = CWinFun.GetCADPath() + "\\Fonts\\gbcbig.shx"; ;//字体文件名
                        }
                    }
                    // The commit happens only when the font file exists. If it is missing, the
                    // XScale, TextSize and big-font changes made above are rolled back when the
                    // transaction is disposed, and ObjectId.Null is returned.
                    if (File.Exists(FontName))
                    {
                        acTxtStyleTblRec.FileName = FontName;//字体文件名
                        StyleId = TxtStyleTbl[TextStyleName];
                        acTrans.Commit();//提交事务
                    }
                }
            }
            if (acDoc != null)
                acDoc.Editor.Regen();
            return StyleId;
        }

        ///<summary>
        ///修改一个文字样式
        ///DataBase:为null时,自动获取当前数据库时,则返回ObjectId将会保存到当前数据库的文字样式表中
        ///TextStyleName:文字样式名称
        ///FontName:字体样式名称
        ///isbig:是否使用 gbcbig.shx 字体文件..
        ///</summary>
        public static ObjectId ModTextStyle(Database acCurDb, string TextStyleName, string FontName, bool isbig)
        {
            ObjectId StyleId = new ObjectId();//文字样式编号
            Document acDoc = null;
            if (acCurDb == null)
            {
                acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                acCurDb = acDoc.Database;
            }
            // Unlike the longer overload, this one always locks the active document, even when
            // acCurDb is supplied. It changes only the font files, leaving size and width factor
            // untouched.
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())//此处锁定当前图档
            {
                if (string.IsNullOrEmpty(FontName))
                {
                    FontName = CWinFun.GetCADPath() + "\\Fonts\\txt.shx";
                }
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    TextStyleTable TxtStyleTbl = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;//打开文字样式表
                    if (TxtStyleTbl.Has(TextStyleName))
                    {
                        TextStyleTableRecord acTxtStyleTblRec = acTrans.GetObject(TxtStyleTbl[TextStyleName], OpenMode.ForWrite) as TextStyleTableRecord;
                        if (isbig)
                        {
                            if (File.Exists(CWinFun.GetCADPath() + "\\Fonts\\gbcbig.shx"))
                            {
                                acTxtStyleTblRec.BigFontFileName = CWinFun.GetCADPath() + "\\Fonts\\gbcbig.shx"; ;//字体文件名
                            }
                        }
                        // As in the other overload, the big-font change is kept only if this test
                        // passes and the commit runs; otherwise the result is ObjectId.Null.
                        if (File.Exists(FontName))
                        {
                            acTxtStyleTblRec.FileName = FontName;//字体文件名
                            StyleId = TxtStyleTbl[TextStyleName];
                            acTrans.Commit();//提交事务
                        }
                    }
                }
            }

            if (acDoc != null)
                acDoc.Editor.Regen();
            return StyleId;
        }
        #endregion

        #region 鼠标Tip

         /// <summary>
        /// 设置cad的盯靶效果和鼠标左键旁边的浮动图标
        /// </summary>
        ///
        public static void MyToolTip()
        {
            // Removing a handler that is not attached does nothing, so this remove-then-add leaves
            // exactly one subscription on this editor however often it is called. It needs an
            // active document, because Editor is null without one.
            Editor.PointMonitor -= new PointMonitorEventHandler(ed_PointFilter);//已挂上的先去掉，每个编辑器只挂一次
            Editor.PointMonitor += new PointMonitorEventHandler(ed_PointFilter);

        }
        /// <summary>
        /// Runs on every cursor move. For the first entity under the cursor, it turns that entity's
        /// XData into tooltip lines of the form "[name]   value", where each registered application
        /// name (group 1001) is paired with the value that follows it.
        /// </summary>
        public static void ed_PointFilter(object sender, PointMonitorEventArgs e)
        {
            Database db=CurrentDB;
            // Returns an empty array when nothing is under the aperture, so the length test skips
            // all work.
            FullSubentityPath[] entids = e.Context.GetPickedEntities();
            string tipstr = "";

            if (entids.Length >= 1)
            {
                FullSubentityPath entid = entids[0];
                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    Dictionary<string, string> htAppName = new Dictionary<string, string>();
                    ArrayList arrAdd = new ArrayList();
                    int i = 0;
                    string appkey = "";
                    
                    // The first id in the full path is the outermost object, so for a pick inside
                    // a block the block reference's XData is read.
                    ObjectId id= entid.GetObjectIds()[0];
                    Entity ent =ts.GetObject(id, OpenMode.ForRead) as Entity ;
                    if(ent.XData!=null)
                    {
                       TypedValue[]  entdxgrps=ent.XData.AsArray();
                       if ((entdxgrps != null) && (entdxgrps.Length != 0))
                       {

                           // Example: the XData [1001 "A", 1000 "x", 1001 "B", 1070 5] yields
                           // {A:"x", B:"5"} and the tooltip "\n[A]   x\n[B]   5". If a name comes
                           // right after another name, it becomes that name's value.
                           for (int j = 0; j < entdxgrps.Length; j++)
                           {
                               if (entdxgrps[j].TypeCode == 1001)
                               {
                                   if (entdxgrps[j].Value != null)
                                   {
                                       // Only the first occurrence of an application name is kept;
                                       // a later group with the same name is ignored for the
                                       // tooltip.
                                       if (!htAppName.ContainsKey(entdxgrps[j].Value.ToString()))
                                       {
                                           if (j + 1 < entdxgrps.Length && entdxgrps[j + 1].Value != null)
                                           {
                                               htAppName.Add(entdxgrps[j].Value.ToString(), entdxgrps[j + 1].Value.ToString());
                                           }
                                       }
                                       arrAdd.Add (entdxgrps[j].Value .ToString ());
                                   }
                               }
                           }
                           if (htAppName.Count > 0)
                           {
                               // The dictionary is rebuilt only when it has exactly six entries
                               // and they are the six named keys. Adding them in this fixed
                               // sequence sets the order in which they are listed in the tooltip.
                               if (htAppName.Count == 6)
                               {
                                   if (htAppName.ContainsKey("建筑编号") && htAppName.ContainsKey("建筑高度") && htAppName.ContainsKey("层数") && htAppName.ContainsKey("建筑性质")
                                        && htAppName.ContainsKey("建筑类型") && htAppName.ContainsKey("建筑类别"))
                                   {
                                       //对字典列表进行调整建筑编号，建筑高度，层数，建筑性质，建筑类型，建筑类别
                                       Dictionary<string, string> ht = new Dictionary<string, string>();
                                       ht.Add("建筑编号", htAppName["建筑编号"]);
                                       ht.Add("建筑高度", htAppName["建筑高度"]);
                                       ht.Add("层数", htAppName["层数"]);
                                       ht.Add("建筑性质", htAppName["建筑性质"]);
                                       ht.Add("建筑类型", htAppName["建筑类型"]);
                                       ht.Add("建筑类别", htAppName["建筑类别"]);
                                       htAppName = ht;
                                   }
                               }

                               // Lines are concatenated into one string, so AppendToolTipText is
                               // called once per cursor event.
                               foreach (string skey in htAppName.Keys)
                               {
                                    tipstr += "\n" + "[" + skey + "]"+"   " + htAppName[skey].ToString();
                               }
                               e.AppendToolTipText(tipstr);
                               
                           }
                       }
                      
                        
                    }
                    ts.Commit();
                }
                

            }
        }
        public static void EntryedTip()
        {
        }



         #endregion

        #region 块的插入

        /// <summary>
        /// Copies the model space of the DWG at filePath into the active or given drawing as a
        /// block definition, then places one reference in model space. Rotation is in radians, and
        /// the uniform scale is applied on X, Y and Z. It returns the new reference, or null on any
        /// exception.
        /// </summary>
        public static BlockReference InsertBlock(Document acDoc, string filePath, string strName, double dRotation,
          Point3d point, double dscale, string layername)
        {
            BlockReference abref = null;
            try
            {
                if (acDoc == null)
                {
                    acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                }

                string blockfilename = filePath;
                // The block name defaults to the file name without folders or ".dwg". Example:
                // "lib\\door.dwg" gives "door". The Replace is case-sensitive, so ".DWG" would
                // stay in the name.
                string NewBlockname = blockfilename.Split ('\\').GetValue(blockfilename.Split('\\').Length - 1).ToString().Replace(".dwg", "");
                if (!string.IsNullOrEmpty(strName))
                {
                    NewBlockname = strName;
                }

                if (string.IsNullOrEmpty(layername))
                {
                    layername = CAcadLayer.getCurrentLayName();
                }

                // The side database is built without default objects and without a document, which
                // ReadDwgFile needs before it can fill it.
                Database sdb = new Database (false, true);
                sdb.ReadDwgFile(filePath, FileShare.ReadWrite, true, "");
                using (acDoc.LockDocument())
                {
                    using (Transaction trans = acDoc.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(acDoc.Database.BlockTableId, OpenMode.ForWrite);
                        //加下面这句，以写的方式打开块表
                        BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject
                            (bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                        // Insert with preserveSourceDatabase true copies the source model space
                        // into a block table record named NewBlockname and returns its id for the
                        // reference.
                        ObjectId blkRecIndexId = acDoc.Database.Insert(NewBlockname, sdb, true);
                        abref = new BlockReference(point, blkRecIndexId);
                        Scale3d sc = new Scale3d(dscale);
                        abref.ScaleFactors = sc;
                        abref.Rotation = dRotation;
                        abref.Layer = layername;
                        modelSpace.AppendEntity(abref);//在模型空间中添加
                        trans.AddNewlyCreatedDBObject(abref, true);//给CAD对象写入数据库
                        trans.Commit();
                       
                    }
                    // CloseInput runs after the commit, while the lock is still held. On an
                    // exception this line is skipped.
                    sdb.CloseInput(true);
                }
            }
            catch (System.Exception e)
            {
                // Any exception, from reading the file to the commit, is turned into a null return
                // with no message.
                return null;
            }
            return abref;
        }


        /// <summary>
        /// Same insertion as InsertBlock, but into an explicit database with no document lock and
        /// no layer setting, so the reference takes the database's current layer. Exceptions are
        /// rethrown to the caller.
        /// </summary>
        public static void InsertBlock_db(Database cdb, string filePath, string strName, double dRotation,
                 Point3d point, double scale)
        {
            BlockReference centerRef = null;
            string blockfilename = filePath;
            string NewBlockname = blockfilename.Split('\\').GetValue(blockfilename.Split('\\').Length - 1).ToString().Replace(".dwg", "");
            if (!string.IsNullOrEmpty(strName))
            {
                NewBlockname = strName;
            }
            Database sdb = new Database(true, true);//必须把buildothers置为true，否则块内有些图形是不显示的。
            try
            {
                sdb.ReadDwgFile(filePath, FileShare.ReadWrite, true, "");
                using (Transaction trans = cdb.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)trans.GetObject(cdb.BlockTableId, OpenMode.ForWrite);
                    //加下面这句，以写的方式打开块表
                    BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject
                        (bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    // Name derivation and Insert behave as in InsertBlock.
                    ObjectId blkRecIndexId = cdb.Insert(NewBlockname, sdb, true);
                    centerRef = new BlockReference(point, blkRecIndexId);
                    Scale3d sc = new Scale3d(scale);
                    centerRef.ScaleFactors = sc;
                    centerRef.Rotation = dRotation;
                    modelSpace.AppendEntity(centerRef);//在模型空间中添加
                    trans.AddNewlyCreatedDBObject(centerRef, true);//给CAD对象写入数据库
                    trans.Commit();
                }
            }
            catch (System.Exception d)
            {
                // The bare throw keeps the original stack trace, and the finally block still
                // closes the side database's input.
                throw;
            }
            finally
            {
                sdb.CloseInput(true);
            }
            // Only the managed wrapper is disposed; the committed reference stays in the drawing.
            if (centerRef != null)
                centerRef.Dispose();
            centerRef = null;
           
        }

        /// <summary>
        /// Same steps as InsertBlock, but returns the ObjectId of the new reference, which callers
        /// can store across transactions.
        /// </summary>
        public static ObjectId InsertBlockEx(Document acDoc, string filePath, string strName, double dRotation,
                                             Point3d point, double dscale, string layername)
        {
            ObjectId id = ObjectId.Null;
            try
            {
                if (acDoc == null)
                {
                    acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                }

                string blockfilename = filePath;
                string NewBlockname = blockfilename.Split('\\').GetValue(blockfilename.Split('\\').Length - 1).ToString().Replace(".dwg", "");
                if (!string.IsNullOrEmpty(strName))
                {
                    NewBlockname = strName;
                }

                if (string.IsNullOrEmpty(layername))
                {
                    layername = CAcadLayer.getCurrentLayName();
                }

                Database sdb = new Database(true, true);//必须把buildothers置为true，否则块内有些图形是不显示的。
                sdb.ReadDwgFile(filePath, FileShare.ReadWrite, true, "");
                using (acDoc.LockDocument())
                {
                    using (Transaction trans = acDoc.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(acDoc.Database.BlockTableId, OpenMode.ForWrite);
                        //加下面这句，以写的方式打开块表
                        BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject
                            (bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                        ObjectId blkRecIndexId = acDoc.Database.Insert(NewBlockname, sdb, true);
                        BlockReference abref = new BlockReference(point, blkRecIndexId);
                        Scale3d sc = new Scale3d(dscale);
                        abref.ScaleFactors = sc;
                        abref.Rotation = dRotation;
                        abref.Layer = layername;
                        // id is assigned here. A failure later than this line still returns this
                        // id from the catch, while a failure before it returns ObjectId.Null.
                        id = modelSpace.AppendEntity(abref);//在模型空间中添加
                        trans.AddNewlyCreatedDBObject(abref, true);//给CAD对象写入数据库
                        trans.Commit();

                    }
                    sdb.CloseInput(true);
                }
            }
            catch (System.Exception e)
            {
                return id;
            }
            return id;
        }


        /// <summary>
        /// Insertion with attributes. After the reference is placed, it gets one AttributeReference
        /// per AttributeDefinition in the block definition, filled from dicVal where a key matches
        /// the definition's Tag.
        /// </summary>
        public static BlockReference InsertBlock(Document acDoc, string filePath, string strName, double dRotation,
        Point3d point, double dscale, string layername, Dictionary<string, string> dicVal)
        {
            BlockReference abref = null;
            try
            {
                if (acDoc == null)
                {
                    acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                }

                string blockfilename = filePath;
                string NewBlockname = blockfilename.Split('\\').GetValue(blockfilename.Split('\\').Length - 1).ToString().Replace(".dwg", "");
                if (!string.IsNullOrEmpty(strName))
                {
                    NewBlockname = strName;
                }

                if (string.IsNullOrEmpty(layername))
                {
                    layername = CAcadLayer.getCurrentLayName();
                }

                Database sdb = new Database(true, true);//必须把buildothers置为true，否则块内有些图形是不显示的。
                sdb.ReadDwgFile(filePath, FileShare.ReadWrite, true, "");
                using (acDoc.LockDocument())
                {
                    using (Transaction trans = acDoc.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(acDoc.Database.BlockTableId, OpenMode.ForWrite);
                        //加下面这句，以写的方式打开块表
                        BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject
                            (bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                        ObjectId blkRecIndexId = acDoc.Database.Insert(NewBlockname, sdb, true);
                        abref = new BlockReference(point, blkRecIndexId);
                        Scale3d sc = new Scale3d(dscale);
                        abref.ScaleFactors = sc;
                        abref.Rotation = dRotation;
                        abref.Layer = layername;
                        ObjectId idss = modelSpace.AppendEntity(abref);//在模型空间中添加


                        //遍历记录
                        BlockTableRecord blkTblRec = (BlockTableRecord)trans.GetObject(bt[NewBlockname], OpenMode.ForWrite);
                        // When dicVal is null, no attribute references are created at all, even if
                        // the block defines attributes.
                        if (dicVal != null)
                        {
                            foreach (ObjectId blkid in blkTblRec)
                            {
                                Entity ent = trans.GetObject(blkid, OpenMode.ForWrite, true) as Entity;
                                // The exact-type test matches AttributeDefinition itself and not
                                // subclasses of it.
                                if (ent.GetType() == typeof(AttributeDefinition))
                                {
                                    AttributeReference atrr = new AttributeReference();
                                    AttributeDefinition atd = (AttributeDefinition)ent;
                                    // Example: dicVal {"NO":"12"} with tags NO and NAME sets NO to
                                    // "12", and NAME keeps the definition's default text. Tag
                                    // matching is exact and case-sensitive.
                                    string atrrVal = null;//属性值只给块参照，不改块定义的缺省值

                                    if (dicVal != null)
                                    {
                                        foreach (KeyValuePair<string, string> ksv in dicVal)
                                        {
                                            if (atd.Tag == ksv.Key.ToString())
                                                atrrVal = ksv.Value.ToString();
                                        }
                                    }

                                    // SetPropertiesFrom copies common entity properties such as
                                    // layer and colour. SetAttributeFromBlock then places the
                                    // attribute using the reference's transform, so position,
                                    // rotation and scale follow the insertion.
                                    atrr.SetPropertiesFrom(atd);
                                    atrr.SetAttributeFromBlock(atd, abref.BlockTransform);
                                    // Without a matching key, the text copied from the definition
                                    // is kept.
                                    if (atrrVal != null)
                                        atrr.TextString = atrrVal;
                                    abref.AttributeCollection.AppendAttribute(atrr);
                                    trans.AddNewlyCreatedDBObject(atrr, true);
                                }
                            }
                        }
                        // The reference was appended to model space earlier, which AppendAttribute
                        // needs, but it is registered with the transaction only after its
                        // attributes.
                        trans.AddNewlyCreatedDBObject(abref, true);
                        trans.Commit();

                    }
                    sdb.CloseInput(true);
                }
            }
            catch (System.Exception e)
            {
                return null;
            }
            return abref;
        }
        #endregion

        /// <summary>
        /// Attaches fileName as an xref block definition named BlockName, then places a reference
        /// at inposition with default scale and rotation. It returns the reference's id, not the
        /// xref definition's id. Exceptions propagate.
        /// </summary>
        public static ObjectId InsertBlockREID(Point3d inposition, string fileName, string BlockName)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;//数据库
            ObjectId blockRefId = new ObjectId();
            ObjectId myentity = new ObjectId();
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())//此处锁定当前图档
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())//开启事务
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    // AttachXref adds the definition to the block table itself, so no explicit Add
                    // is needed here.
                    blockRefId = acCurDb.AttachXref(fileName, BlockName);
                    BlockReference br = new BlockReference(inposition, blockRefId);
                    myentity = acBlkTblRec.AppendEntity(br);
                    acTrans.AddNewlyCreatedDBObject(br, true);
                    acTrans.Commit();
                }
            }
            // This id is meant for model space tasks such as draw order or erasing. For
            // unLoadBlockRef and getXrefPath, the caller needs the xref's block table record id
            // instead.
            return myentity;
        }

        #region 卸载参照
        /// <summary>
        /// id must be the block table record id of an xref. It is first unloaded, then detached.
        /// Any exception makes the result false.
        /// </summary>
        public static bool unLoadBlockRef(ObjectId id)
        {
            bool isSucess = true;
            try
            {
                ObjectIdCollection ids = new ObjectIdCollection();
                ids.Add(id);
                using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())//此处锁定当前图档
                {
                    Database acCurDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())//开启事务
                    {
                        BlockTable acBlkTbl;
                        acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord acBlkTblRec;
                        acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        // The xref is unloaded before it is detached, both inside the same locked
                        // transaction.
                        acCurDb.UnloadXrefs(ids);
                        acCurDb.DetachXref(id);
                        acTrans.Commit();
                    }
                }
            }
            catch (System.Exception e)
            {
                isSucess = false;
            }


            return isSucess;

        }
        #endregion

        /// <summary>
        /// Reads the stored PathName of the xref block table record given by id, under a lock on
        /// the active document.
        /// </summary>
        public static string getXrefPath(ObjectId id)
        {
            string path = "";

            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())//此处锁定当前图档
            {
                Database acCurDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())//开启事务
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(id, OpenMode.ForWrite) as BlockTableRecord;
                    // If id is not a BlockTableRecord, the cast gives null and this line throws;
                    // the exception is not caught here.
                    path = acBlkTblRec.PathName;
                    acTrans.Commit();
                }
            }

            return path;

        }

        #region 规整多段线

        /// <summary>
        /// Asks the user to pick one curve. It converts the curve to a polyline and passes back the
        /// picked id and the two collections filled by CAcadEntity.expPline. Returns false when
        /// nothing usable was picked.
        /// </summary>
        public static bool PlCon(ref Point3dCollection ptArr, ref DoubleCollection bugArr, ref ObjectId id)
        {
            Point3d ptBasePt = new Point3d();
            id = CAcadGet.getEnt(acDoc, ref ptBasePt, "\n请选择需要规整曲线：");
            // An erased or null id ends the method before any conversion, and the output
            // collections are left as they were.
            if (id.IsErased || id.IsNull)
            {
                return false;
            }
            else
            {
                // CrueToPl gets a null document argument and the picked id.
                Polyline pline = CAcadEntity.CrueToPl(null, id);//曲线转换多段线
                CAcadEntity.expPline(pline, ref ptArr, ref bugArr);
                return true;
            }


        }

        /// <summary>
        /// Multi-pick version: each selected curve becomes one entry in dicpt and dicbug under its
        /// own ObjectId. Entities that are not curves are skipped but still counted.
        /// </summary>
        public static bool PlConColl(ref Dictionary<ObjectId, Point3dCollection> dicpt, ref Dictionary<ObjectId, DoubleCollection> dicbug)
        {
            bool isSucess = false;
            int cnt = 0;
            Point3d ptBasePt = new Point3d();
            // The selection is made before the document is locked.
            ObjectIdCollection idcoll = CAcadGet.getDbObjCollectionBySelection(acDoc, null, "\n请选择需要规整曲线");

            #region 处理实体
            using (acDoc.LockDocument())
            {
                using (Transaction trans = acDoc.TransactionManager.StartTransaction())//启动事务
                {
                    foreach (ObjectId id in idcoll)
                    {
                        // Opening erased objects too (openErased true) means an erased id in the
                        // selection is still handled rather than throwing.
                        Entity ent = trans.GetObject(id, OpenMode.ForWrite, true) as Entity;
                        if (ent is Curve)
                        {
                            Polyline pline = null;
                            if (ent is Polyline)
                            {
                                pline = ent as Polyline;
                            }
                            else
                            {
                                pline = CAcadEntity.CrueToPl(null, id);
                            }
                            Point3dCollection ptArr = new Point3dCollection();
                            DoubleCollection bugArr = new DoubleCollection();
                            CAcadEntity.expPline(pline, ref ptArr, ref bugArr);
                            // Dictionary.Add throws if the caller's dictionaries already hold this
                            // id. The exception leaves the loop and the method.
                            dicpt.Add(id, ptArr);
                            dicbug.Add(id, bugArr);
                            pline.Dispose();
                        }
                        // cnt goes up for every id, curve or not, so the check below is true
                        // whenever the loop runs to the end.
                        cnt++;
                        ent.Dispose();

                    }
                    // The transaction is never committed, so nothing written through these
                    // ForWrite opens reaches the drawing.
                    if (cnt == idcoll.Count)
                    {
                        isSucess = true;
                    }
                }
            }
            #endregion
            return isSucess;
        }


        /// <summary>
        /// Same as the two-dictionary overload. It also counts in bzlaycount the curves whose layer
        /// is one of the values in CWinFun.bzlay.
        /// </summary>
        public static bool PlConColl(ref Dictionary<ObjectId, Point3dCollection> dicpt, ref Dictionary<ObjectId, DoubleCollection> dicbug,ref int bzlaycount)
        {
            bool isSucess = false;
            int cnt = 0;
            Point3d ptBasePt = new Point3d();
            ObjectIdCollection idcoll = CAcadGet.getDbObjCollectionBySelection(acDoc, null, "\n请选择需要规整曲线：");
            // bzlaycount is reset here, so the count reflects only this selection.
            bzlaycount = 0;
            #region 处理实体
            using (acDoc.LockDocument())
            {
                using (Transaction trans = acDoc.TransactionManager.StartTransaction())//启动事务
                {
                    foreach (ObjectId id in idcoll)
                    {
                        Entity ent = trans.GetObject(id, OpenMode.ForWrite, true) as Entity;
                        if (ent is Curve)
                        {
                            Polyline pline = null;
                            if (ent is Polyline)
                            {
                                pline = ent as Polyline;
                            }
                            else
                            {
                                pline = CAcadEntity.CrueToPl(null, id);
                            }
                            // The layer is matched against bzlay's values, not its keys, and the
                            // match is exact.
                            if (CWinFun.bzlay.ContainsValue(pline.Layer))
                            {
                                bzlaycount = bzlaycount + 1;
                            }
                            Point3dCollection ptArr = new Point3dCollection();
                            DoubleCollection bugArr = new DoubleCollection();
                            CAcadEntity.expPline(pline, ref ptArr, ref bugArr);
                            dicpt.Add(id, ptArr);
                            dicbug.Add(id, bugArr);
                            pline.Dispose();
                        }
                        cnt++;
                        ent.Dispose();

                    }
                    if (cnt == idcoll.Count)
                    {
                        isSucess = true;
                    }
                }
            }
            #endregion
            return isSucess;
        }
        /// <summary>
        /// 窗口
        /// </summary>
        /// <param name="dicpt"></param>
        /// <param name="dicbug"></param>
        /// <returns></returns>
        public static bool PlConCollCK(ref Dictionary<ObjectId, Point3dCollection> dicpt, ref Dictionary<ObjectId, DoubleCollection> dicbug)
        {
            // Window variant: curves must look like closed outlines to be kept, and every
            // non-curve entity is represented by its bounding rectangle. It returns true whenever
            // it returns.
            Point3d ptBasePt = new Point3d();
            ObjectIdCollection idcoll2 = CAcadGet.getDbObjCollectionBySelection(acDoc, null, "\n请选择需要规整对象：");
            #region 处理实体
            using (acDoc.LockDocument())
            {
                using (Transaction trans = acDoc.TransactionManager.StartTransaction())//启动事务
                {
                    foreach (ObjectId id in idcoll2)
                    {
                        bool isadd = true;
                        Entity ent = trans.GetObject(id, OpenMode.ForWrite, true) as Entity;
                        Polyline pline = null;
                        if (ent is Curve)
                        {
                            if (ent is Polyline)
                            {
                                pline = ent as Polyline;
                            }
                            else
                            {
                                pline = CAcadEntity.CrueToPl(null, id);
                            }

                            // Filter rule: fewer than 4 vertices is rejected. Exactly 4 must be
                            // Closed. More than 4 passes if Closed or if CAcadMath.isSamePt says
                            // start equals end. Example: an open 6-vertex outline whose last point
                            // equals its first is kept, while an open 4-vertex one is not.
                            if (pline.NumberOfVertices >= 4)
                            {
                                if (pline.NumberOfVertices == 4)
                                {
                                    if (pline.Closed == false)
                                    {
                                        isadd = false;
                                    }

                                }
                                else
                                {
                                    //是否为封闭或者
                                    if (!(pline.Closed || CAcadMath.isSamePt (pline.StartPoint, pline.EndPoint)))
                                    {
                                        isadd = false;
                                    }

                                }
                            }
                            else
                            {
                                //不要
                                isadd = false;
                            }

                        }
                        else
                        {
                            //对应非线条 取范围
                            Extents3d extc = ent.GeometricExtents;
                            // Corners go min, (minX,maxY), max, (maxX,minY). Example: extents
                            // (0,0)-(10,5) give (0,0),(0,5),(10,5),(10,0). The two middle corners
                            // get Z 0, and the other two keep the extents' Z.
                            Point3dCollection pptt = new Point3dCollection();
                            pptt.Add(extc.MinPoint);
                            pptt.Add(new Point3d(extc.MinPoint.X, extc.MaxPoint.Y, 0));
                            pptt.Add(extc.MaxPoint);
                            pptt.Add(new Point3d(extc.MaxPoint.X, extc.MinPoint.Y, 0));
                            pline = CAcadEntity.CreatPline(pptt);
                        }
                        if (isadd)
                        {
                            Point3dCollection ptArr = new Point3dCollection();
                            DoubleCollection bugArr = new DoubleCollection();
                            CAcadEntity.expPline(pline, ref ptArr, ref bugArr);
                            dicpt.Add(id, ptArr);
                            dicbug.Add(id, bugArr);
                        }
                        // Non-curve entities are never filtered out, since isadd stays true on
                        // that branch.
                        pline.Dispose();
                        ent.Dispose();

                    }
                }
            }
            #endregion
            // No commit: the transaction only reads.
            return true;
        }
        #endregion

        #region 创建多段线

        /// <summary>
        /// Interactive outline entry. The user clicks points, and each new point draws a temporary
        /// Line from the previous one. Keyword C or a bare Enter closes the outline, while cancel
        /// abandons it. With at least three points, the closed polyline is exported through
        /// expPline into ptArr and bugArr.
        /// </summary>
        public static bool PlCre(ref Point3dCollection ptArr, ref DoubleCollection bugArr)
        {
            string str = "";
            Point3dCollection pptArr = new Point3dCollection();
            Point3dCollection pptArr1 = new Point3dCollection();

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            int cunt = 0;
            Point3d ptEnd = new Point3d();
            ObjectIdCollection idArr = new ObjectIdCollection();
            // Loop ends: keyword C (str "C"), Enter with no point (treated as C), or any other
            // status such as Esc (str stays empty, so false is returned).
            while (true)
            {
                PromptPointOptions ppo = new PromptPointOptions("");
                ppo.Message = "\n请点取坐标点或[闭合(C)]<坐标标注点> ";
                ppo.Keywords.Add("C");
                ppo.AllowNone = true;
                // From the second prompt on, a rubber-band line runs from the last picked point.
                if (cunt > 0)
                {
                    ppo.UseBasePoint = true;
                    ppo.BasePoint = ptEnd;

                }
                PromptPointResult per = acDoc.Editor.GetPoint(ppo);
                if (per.Status == PromptStatus.OK)
                {
                    ptEnd = per.Value;
                    pptArr.Add(per.Value);
                    cunt++;
                    // Temporary lines are added right away so the user sees the path; their ids
                    // are collected for deletion.
                    if (pptArr.Count > 1)
                    {
                        Line line = new Line(pptArr[pptArr.Count - 2], pptArr[pptArr.Count - 1]);
                        idArr.Add(CAcadEntity.AddToModelSpace(line));
                    }
                }
                else if (per.Status == PromptStatus.Keyword)
                {
                    str = per.StringResult;
                    break;
                }
                else if (per.Status == PromptStatus.None)
                {
                    // A bare Enter counts as close, because AllowNone returns PromptStatus.None
                    // instead of an error.
                    str = "C";
                    break;
                }
                else
                {
                    // Cancel or error leaves str empty, so the method returns false even when
                    // enough points were picked.
                    break;
                }
            }
            // The temporary lines are removed whatever way the loop ended.
            CAcadEntity.delEnt(null, idArr);
            // Example: clicks A, B, C then Enter give three points and a closed triangle, and the
            // method returns true. Clicks A, B then Enter give false.
            if (str == "C" && pptArr.Count >= 3)
            {
                Polyline pl = new Polyline(pptArr.Count);
                pl = CAcadEntity.CreatPline(pptArr);
                pl.Closed = true;
                CAcadEntity.expPline(pl, ref ptArr, ref bugArr);
                return true;


            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Same as PlCre, but the outline starts at pp, which counts as the first point. So the
        /// first click already draws a temporary line from pp, and two clicks plus C are enough for
        /// a triangle.
        /// </summary>
        public static bool PlCreByP(ref Point3dCollection ptArr, ref DoubleCollection bugArr, Point3d pp)
        {
            string str = "";
            Point3dCollection pptArr = new Point3dCollection();
            Point3dCollection pptArr1 = new Point3dCollection();
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            // pp is added before the first prompt, so pptArr.Count and cunt both start at 1.
            pptArr.Add(pp);
            int cunt = 1;
            Point3d ptEnd = new Point3d();
            ObjectIdCollection idArr = new ObjectIdCollection();
            while (true)
            {
                PromptPointOptions ppo = new PromptPointOptions("");
                ppo.Message = "\n请点取坐标点或[闭合(C)]<坐标标注点> ";
                ppo.Keywords.Add("C");
                ppo.AllowNone = true;
                if (cunt > 0)
                {
                    ppo.UseBasePoint = true;
                    ppo.BasePoint = ptEnd;

                }
                // For the first prompt, ptEnd is still the default origin, so the base point is
                // overridden with pp. From the second prompt on, the last clicked point is used.
                if (cunt == 1)
                {
                    ppo.UseBasePoint = true;
                    ppo.BasePoint = pp;
                }
                PromptPointResult per = acDoc.Editor.GetPoint(ppo);
                if (per.Status == PromptStatus.OK)
                {
                    ptEnd = per.Value;
                    pptArr.Add(per.Value);
                    cunt++;
                    if (pptArr.Count > 1)
                    {
                        Line line = new Line(pptArr[pptArr.Count - 2], pptArr[pptArr.Count - 1]);
                        idArr.Add(CAcadEntity.AddToModelSpace(line));
                    }
                }
                else if (per.Status == PromptStatus.Keyword)
                {
                    str = per.StringResult;
                    break;
                }
                else if (per.Status == PromptStatus.None)
                {
                    str = "C";
                    break;
                }
                else
                {
                    break;
                }
            }
            CAcadEntity.delEnt(null, idArr);
            // Example: pp plus clicks B and C, then Enter, give three points and a closed triangle
            // pp-B-C.
            if (str == "C" && pptArr.Count >= 3)
            {
                Polyline pl = new Polyline(pptArr.Count);
                pl = CAcadEntity.CreatPline(pptArr);
                pl.Closed = true;
                CAcadEntity.expPline(pl, ref ptArr, ref bugArr);
                return true;


            }
            else
            {
                return false;
            }

        }
        #endregion


        #region  获取Autocad或Gstarcad激活的消息 获取设计通激活消息，及设计通右键菜单激活消息

        /// <summary>
        /// Each call adds one more DocumentActivated subscription, with no removal before it.
        /// </summary>
        public static void DocumentActiva()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new
                Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(docColDocAct);
            
        }


        /// <summary>
        /// Runs on every document switch and attaches the tooltip handler to the newly active
        /// editor. MyToolTip's remove-then-add keeps one PointMonitor handler per editor even when
        /// a document is activated many times.
        /// </summary>
        public static void docColDocAct(object senderObj, DocumentCollectionEventArgs docColDocActEvtArgs)
        {
            MyToolTip();

        }


        #endregion


        /// <summary>
        /// Makes a region from one polyline, adds it to model space through
        /// CAcadEntity.AddToModelSpace and returns that same region object.
        /// </summary>
        public static  Region CreateRegion(Polyline pi)
        {
            DBObjectCollection curves = new DBObjectCollection();//创建一个DBObject集合用于存储实体
            curves.Add(pi);//把封闭的多段线添加到实体集

            // Only the first region is used. The polyline must form a closed loop, or no region
            // comes back at index 0.
            Region region =Region.CreateFromCurves(curves)[0] as Region;//根据封闭图元集（即把实体相关的数据关联到实体轮廓线内）的轮廓创建面域，返回DBObjectCollection DBO集合
            CAcadEntity.AddToModelSpace(region);//面域加到模型空间

            return region;
        }


        /// <summary>
        /// Empties the pickfirst selection of the active document, if there is one. It returns true
        /// whenever it returns.
        /// </summary>
        public static bool clearpickfist()
        {
            bool isSu = true;
            Database acDb;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            acDb = doc.Database;
            PromptSelectionResult psr = ed.SelectImplied();

            
            // SelectImplied reports Error when there is no pickfirst set, so there is nothing to
            // clear.
            if (psr.Status == PromptStatus.Error)     // No pre-selection
            {
            }
            else
            {
                ed.SetImpliedSelection(new ObjectId[0]);  //清除选择集
            }

            return isSu;


        }


        /// <summary>
        /// 把状态时选择集置入激活状态
        /// </summary>
        /// <param name="idArr"></param>
        /// <returns></returns>
        public static bool pickfirst(ObjectIdCollection idArr)
        {
            // An empty collection returns false without touching the current selection.
            bool isSu = true;
            if (idArr.Count < 1)
            {
                return false;
            }
            Database acDb;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            acDb = doc.Database;
            PromptSelectionResult psr = ed.SelectImplied();

            if (psr.Status == PromptStatus.Error)     // No pre-selection
            {
            }
            else
            {
                ed.SetImpliedSelection(new ObjectId[0]);  //清除选择集
            }
            // SetImpliedSelection takes an array, so the ids are copied out of the collection in
            // order.
            ObjectId[] idss = new ObjectId[idArr.Count];
            for (int i = 0; i < idArr.Count; i++)
            {
                idss[i] = idArr[i];
            }
            // The earlier pickfirst set was cleared above, so the result is exactly idArr and not
            // a union with the old selection.
            ed.SetImpliedSelection(idss);


            return isSu;


        }



        /// <summary>
        /// 注册新建CAD文档的事件
        /// </summary>
        public static void SetPLWid()
        {
             // Each call adds another subscription to DocumentCreated.
             Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(doc_Created);
        }

        public static void doc_Created(object sender, DocumentCollectionEventArgs e)
        {  
        }

        
        #region "CAD中设置某个文件对象相对于其他对象在CAD显示中的遮盖上下顺序
        /// <summary>
        /// 将给点的id移位去上方
        /// </summary>
        /// <param name="idArr"></param>
        /// <param name="db"></param>
        public static void MoveTop(ObjectIdCollection idArr,Database db)
        {
            // An empty collection returns before any lock or transaction.
            if (idArr.Count == 0)
            {
                return;
            }
            if (db == null)
            {
                db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            }
            // The lock is on the active document whatever db is passed.
            using (acDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite, false);
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                    // The draw order table used is model space's, so the ids are expected to be
                    // entities owned by model space.
                    DrawOrderTable indexTab = tr.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
                    indexTab.MoveToTop(idArr);
                    tr.Commit();

                }
            }
        }

        /// <summary>
        /// ObjectId.Null has OldId 0, so a null id returns without opening anything. Any other id
        /// is wrapped in a collection and passed to the collection overload.
        /// </summary>
        public static void MoveTop(ObjectId id, Database db)
        {
            // This zero test stands in for IsNull, and an erased id still goes through.
            if (id.OldId == 0)
            {
                return;
            }
            ObjectIdCollection idArr = new ObjectIdCollection();
            idArr.Add(id);
            MoveTop(idArr, db);
        }
        /// <summary>
        /// 将数据记录下方
        /// </summary>
        /// <param name="idArr"></param>
        /// <param name="db"></param>
        public static void MoveBottom(ObjectIdCollection idArr, Database db)
        {
            // Mirror of MoveTop(ObjectIdCollection, Database): same empty check, null-database
            // default, lock and model space draw order table, but it sends the ids beneath the
            // other entities.
            if (idArr.Count == 0)
            {
                return;
            }
            if (db == null)
            {
                db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            }
            using (acDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite, false);
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                    DrawOrderTable indexTab = tr.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
                    indexTab.MoveToBottom(idArr);
                    tr.Commit();

                }
            }
        }

        /// <summary>
        /// Mirror of MoveTop(ObjectId, Database): a zero OldId returns at once, otherwise the
        /// single id is wrapped and passed to the collection overload.
        /// </summary>
        public static void MoveBottom(ObjectId id, Database db)
        {
            if (id.OldId == 0)
            {
                return;
            }
            ObjectIdCollection idArr = new ObjectIdCollection();
            idArr.Add(id);
            MoveBottom(idArr, db);
        }
        #endregion
    }
}
