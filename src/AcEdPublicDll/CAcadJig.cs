/*
 * Reads DWG files into side databases, turns each into a block definition in a drawing, and places
 * a reference to it either at a given point or by letting the user drag it. CAcadJig is the drag
 * helper: Sampler stores each cursor point in ptTo, Update writes that point into the dragged
 * BlockReference's Position, and st records a cancel so callers can check it after Editor.Drag
 * returns. Each static Insert method reads the file with ReadDwgFile and calls Database.Insert on
 * the target database, then appends a BlockReference and commits only if the drag was not
 * cancelled. Some methods first edit the side database in its own transaction: InsertBlock_TK
 * reshapes frame borders with SetPLPoint and SetPLPoint2, InsertBlock_tl lays out legend items,
 * and InsertBlock_zb draws entities from a list.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Generic;

namespace AcEdPublicDll
{
    /// <summary>
    /// 拖动
    /// </summary>
    public class CAcadJig : EntityJig
    {
        /// <summary>
        /// The entity passed to the base EntityJig. Update casts it to BlockReference, so only a
        /// block reference can actually be moved by this jig.
        /// </summary>
        private Entity moveEnt;     //拖动的对象
        /// <summary>
        /// The last sampled cursor point. It starts as the default Point3d (0,0,0), and Update
        /// copies it into the reference's Position.
        /// </summary>
        private Autodesk.AutoCAD.Geometry.Point3d ptTo; //目标点
        /// <summary>
        /// Prompt text passed to AcquirePoint on every sample.
        /// </summary>
        private string promp;       //点取信息
        /// <summary>
        /// Starts as OK and only Sampler ever changes it, always to Cancel. The insert methods read
        /// it after Editor.Drag to decide whether to commit. Each of them builds a fresh jig, so a
        /// cancel from an earlier drag never carries over.
        /// </summary>
        private SamplerStatus st = SamplerStatus.OK;
        /// <summary>
        /// 实体拖动
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="strPromp"></param>
        public CAcadJig(Entity ent, string strPromp)
            : base(ent)
        {
            // Kept here so that Update can reach the dragged entity as a BlockReference without
            // going through the base class.
            this.moveEnt = ent;
            this.promp = strPromp;
        }

        /// <summary>
        /// //取点
        /// </summary>
        /// <param name="prompts"></param>
        /// <returns></returns>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions point = new JigPromptPointOptions(promp);
            // The editor calls Sampler for every cursor move while Drag runs, so this prompt is
            // reissued on each sample.
            PromptPointResult prResult = prompts.AcquirePoint(point);

            // Only Cancel is recorded in st. Any other non-OK status falls through, and its Value
            // is used as if it were a picked point.
            if (prResult.Status == PromptStatus.Cancel)
            {
                st = SamplerStatus.Cancel;
                return SamplerStatus.Cancel;
            }
            Point3d ptag = prResult.Value;

            // Returning NoChange for an unchanged point lets the editor skip Update and the
            // redraw. For example, a first sample at (0,0,0) equals the initial ptTo and gives
            // NoChange. A move to (10,5,0) is stored and gives OK.
            if (ptTo != ptag)
            {
                ptTo = ptag;
                return SamplerStatus.OK;
            }

            return SamplerStatus.NoChange;
        }

        /// <summary>
        /// 更新实体
        /// </summary>
        /// <returns></returns>
        protected override bool Update()
        {
            // A failure to set Position, including the cast failing for an entity that is not a
            // BlockReference, is reported to the editor as false instead of escaping from the
            // drag.
            try
            {
                ((BlockReference)moveEnt).Position = ptTo;
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }

        #region 插入块
        /// <summary>
        /// 插入图形
        /// </summary>
        /// <param name="acDoc"></param>
        /// <param name="filePath">图形路径</param>
        /// <param name="dRotation">旋转角度</param>
        /// <param name="point">插入点</param>
        /// <param name="dscale">缩放比例</param>
        /// <returns></returns>
        public static Autodesk.AutoCAD.DatabaseServices.BlockReference InsertBlock(Document acDoc, string filePath, string strName, double dRotation, Point3d point, double dscale, string layername,Dictionary<string,string> dicVal)
        {
            // Stays null on cancel or on any exception, so a null return tells the caller that
            // nothing was committed.
            Autodesk.AutoCAD.DatabaseServices.BlockReference result = null;
            try
            {
                if (acDoc == null)
                {
                    // With no document given, the active MDI document is the target.
                    acDoc = Application.DocumentManager.MdiActiveDocument;
                }
                // The block name is the last backslash-separated segment of the path with every
                // ".dwg" removed, so "D:\lib\door.dwg" gives "door". The match is case-sensitive,
                // so ".DWG" would stay in the name. A non-empty strName replaces the derived name.
                string path = filePath;
                // 最后文件名代表图块名
                string blockName = path.Split(new char[] { '\\' }).GetValue(path.Split(new char[] { '\\' }).Length - 1).ToString().Replace(".dwg", "");
                if (strName != "" && strName != null)
                {
                    blockName = strName;
                }
                // An empty or null layer name falls back to the current layer.
                if (layername == "" || layername == null)
                {
                    layername = AcEdPublicDll.CAcadLayer.getCurrentLayName();
                }
                // The constructor arguments are buildDefaultDrawing and noDocument. ReadDwgFile
                // then loads the file's contents into this database, which belongs to no open
                // document.
                Database database = new Database(true, true);
                // FileShare.ReadWrite lets other processes keep the file open. The true argument
                // allows code-page conversion, and the empty string is the password argument.
                database.ReadDwgFile(filePath, System.IO.FileShare.ReadWrite, true, "");
                // The lock lets the document's database be written even when this is called
                // outside a document command context. It is held through the drag and the commit.
                using (acDoc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction transaction = acDoc.TransactionManager.StartTransaction())
                    {
                        BlockTable blockTable = (BlockTable)transaction.GetObject(acDoc.Database.BlockTableId, OpenMode.ForWrite);
                        BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        // Database.Insert turns the side database's model space into a block
                        // definition named blockName in the document database and returns its id.
                        // The true argument keeps the side database usable afterwards.
                        ObjectId id = acDoc.Database.Insert(blockName, database, true);
                        // The given point is only the starting position; the jig moves the
                        // reference to the picked point.
                        result = new BlockReference(point, id);
                        // A single value gives uniform scaling on X, Y and Z.
                        Autodesk.AutoCAD.Geometry.Scale3d scale = new Autodesk.AutoCAD.Geometry.Scale3d(dscale);
                        result.ScaleFactors = scale;
                        result.Rotation = dRotation;
                        result.Layer = layername;
                        // The reference is appended to model space before the drag so it exists
                        // while the jig moves it. It is registered with the transaction only after
                        // a successful drag.
                        ObjectId id2 = blockTableRecord.AppendEntity(result);
                        // Opened so that its attribute definitions can be walked once the drag is
                        // done.
                        BlockTableRecord blockTableRecord2 = 
                            (BlockTableRecord)transaction.GetObject(blockTable[blockName], OpenMode.ForWrite);
                        CAcadJig jigs = new CAcadJig(result, "\n请点取图块插入点：");
                        // The drag always runs on the active document's editor, whichever document
                        // acDoc names.
                        PromptResult res = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jigs);
                        // Disposing a transaction without committing it aborts it. Changes made
                        // through it, including the appended reference, are rolled back, and null
                        // is returned.
                        if (jigs.st == SamplerStatus.Cancel)
                        {
                            transaction.Dispose();
                            result = null;
                        }
                        else
                        {
                            //插入属性块
                            foreach (ObjectId objectId in blockTableRecord2)
                            {
                                Entity _Entity = (Entity)transaction.GetObject(objectId, OpenMode.ForWrite, true);
                                // An exact type comparison, so only objects whose runtime type is
                                // exactly AttributeDefinition get a reference.
                                if (_Entity.GetType() == typeof(AttributeDefinition))
                                {
                                    AttributeReference attributeReference = new AttributeReference();
                                    AttributeDefinition attributeDefienition = (AttributeDefinition)_Entity;
                                    string attributeValue = null;//属性值只给块参照，不改块定义的缺省值
                                    // Tags are compared with a case-sensitive ==, and the first
                                    // matching pair ends the loop. When nothing matches,
                                    // attributeValue stays null and the text taken from the
                                    // definition is kept.
                                    if (dicVal!=null && dicVal.Count > 0)
                                    {
                                        //循环属性键值对
                                        foreach (KeyValuePair<string,string>kv in dicVal)
                                        {
                                            //匹配tag
                                            if (attributeDefienition.Tag == kv.Key.ToString())
                                            {
                                                attributeValue = kv.Value.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    // SetPropertiesFrom copies general entity properties such as
                                    // layer and color. SetAttributeFromBlock then positions the
                                    // attribute through the block transform and takes the
                                    // definition's text.
                                    attributeReference.SetPropertiesFrom(attributeDefienition);
                                    attributeReference.SetAttributeFromBlock(attributeDefienition, result.BlockTransform);
                                    if (attributeValue != null)
                                        attributeReference.TextString = attributeValue;
                                    // The attribute has to join the reference's collection before
                                    // AddNewlyCreatedDBObject registers it with the transaction.
                                    result.AttributeCollection.AppendAttribute(attributeReference);
                                    transaction.AddNewlyCreatedDBObject(attributeReference, true);
                                }
                            }
                            // The reference is registered only after all of its attributes exist.
                            // The commit then makes the insertion permanent.
                            transaction.AddNewlyCreatedDBObject(result, true);
                            transaction.Commit();
                        }
                    }
                    // CloseInput(true) finishes reading any objects not yet loaded and releases
                    // the DWG file. It runs once the transaction has ended, whether or not it was
                    // committed.
                    database.CloseInput(true);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, such as an unreadable file, returns null. The using blocks still
                // dispose the transaction and release the lock.
                return null;
            }
            return result;
        }

        /// <summary>
        /// 插入图框
        /// </summary>
        /// <param name="filePath">dwg路径</param>
        /// <param name="point">插入点位置</param>
        /// <param name="dscale">缩放比例</param>
        /// <param name="layername">图层名</param>
        /// <returns></returns>
        public static ObjectId InsertBlock_TK(string filePath, string strName, Point3d point, double dscale, string layername, double[] tksize, double[] py) //图框尺寸
        {
            // The target document is CAcadDb.acDoc, which may differ from the active document,
            // while the jig below always drags on the active editor.
            Document acDoc = AcEdPublicDll.CAcadDb.acDoc;
            Autodesk.AutoCAD.DatabaseServices.BlockReference result = null;
            // The id that is returned. It stays ObjectId.Null on cancel or failure.
            ObjectId newId = ObjectId.Null;
            try
            {
                double _tkWidth = 0, _tkHight = 0;
                // tksize holds the frame width and height. py holds four margins, passed to
                // SetPLPoint2 as left [0], bottom [1], right [2] and top [3].
                _tkWidth = tksize[0];
                _tkHight = tksize[1];
                string path = filePath; //图框路径
                // The block created in the target drawing is named from the current time down to
                // the second. strName is used instead to rename the frame definitions inside the
                // side database.
                string blockname = String.Format("{0:yyyyMMddHHmmss}", DateTime.Now);
                if (strName == "" || strName == null)
                {
                    // With no strName, the file name without ".dwg" is used, following the same
                    // rule as InsertBlock.
                    strName = path.Split(new char[] { '\\' }).GetValue(path.Split(new char[] { '\\' }).Length - 1).ToString().Replace(".dwg", "");//未给名称时图框块以文件名命名
                }
                if (layername == "" || layername == null)
                {
                    layername = CAcadLayer.getCurrentLayName();
                }
                // buildDefaultDrawing is false here because ReadDwgFile supplies all of the
                // contents.
                Database database = new Database(false, true);
                // One lock on CAcadDb.acDoc covers reading, editing the side database and
                // inserting into the document.
                using (CAcadDb.acDoc.LockDocument())
                {
                    database.ReadDwgFile(filePath, System.IO.FileShare.ReadWrite, true, "");
                    // The first transaction edits only the side database. The document is touched
                    // only in the second transaction.
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = database.TransactionManager.StartTransaction())
                    {
                        BlockTable blockTable = acTrans.GetObject(database.BlockTableId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                        BlockTableRecord blockTableRecord = acTrans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                        //遍历图框图模型空间
                        int jud = 0;
                        // jud is declared outside this loop, so it counts border polylines across
                        // every top-level block reference. Only the first border found anywhere
                        // goes through SetPLPoint.
                        foreach (ObjectId pieceObjId in blockTableRecord)
                        {
                            Entity ent = acTrans.GetObject(pieceObjId, OpenMode.ForWrite) as Entity;
                            if (ent != null)
                            {
                                #region 图框 块定义 	
                                //图框块
                                if (ent is BlockReference)
                                {
                                    // Each top-level block reference in the file's model space is
                                    // treated as a frame. Its definition is renamed to strName,
                                    // and the contents of that definition are reshaped to the
                                    // requested size.
                                    BlockReference bkr = ent as BlockReference;
                                    BlockTableRecord bracord = acTrans.GetObject(blockTable[bkr.Name], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                                    // Renaming the definition renames it for every reference that
                                    // uses it in the side database.
                                    bracord.Name = strName;
                                    BlockTableRecordEnumerator blockenum = bracord.GetEnumerator();
                                    // yy starts at the frame height. It can only be lowered below,
                                    // to the lowest vertex Y above bmy found in nested blocks, and
                                    // it sets the height of the horizontal line drawn afterwards.
                                    double yy = _tkHight;
                                    while (blockenum.MoveNext())
                                    {
                                        //遍历图框块
                                        Entity ent2 = acTrans.GetObject(blockenum.Current, OpenMode.ForWrite) as Entity;
                                        //如果有颜色      可以是整个图框样式和颜色大致统一
                                        if (ent2.ColorIndex != 0)
                                        {
                                            // A border is a polyline on layer "LG-图框" whose color
                                            // index is not 0 (ByBlock), with exactly 4 vertices
                                            // and a positive area.
                                            if (ent2 is Polyline && ent2.Layer.Equals("LG-图框"))
                                            {
                                                //更改图框样式
                                                Autodesk.AutoCAD.DatabaseServices.Polyline pl = ent2 as Autodesk.AutoCAD.DatabaseServices.Polyline;
                                                //因为左下角有个点  
                                                if (pl.NumberOfVertices == 4 && pl.Area > 0)
                                                {
                                                    //第一个点作为基点直接设置
                                                    if (jud == 0)
                                                    {
                                                        // With tksize {420,297} and py {25,5,5,5},
                                                        // SetPLPoint gives (-25,292), (-25,-5), (395,-5),
                                                        // (395,292), a 420 by 297 outline. Each later border
                                                        // goes to SetPLPoint2 and gets (0,287), (0,0),
                                                        // (390,0), (390,287), the area inside the margins
                                                        // with its lower-left corner at the origin.
                                                        SetPLPoint(pl, _tkWidth, _tkHight, py[1], py[0]);
                                                        jud++;
                                                    }
                                                    else
                                                    {
                                                        //因为上述基点进行过移动所以相对于基点移动
                                                        SetPLPoint2(pl, _tkWidth, _tkHight, py[0], py[1], py[2], py[3]);
                                                    }

                                                }
                                            }
                                            #region 自定义图框块及属性
                                            else if (ent2 is BlockReference)
                                            {
                                                // bmy stays 0 unless an attribute tagged "工程名称"
                                                // exists. When it does, bmy is that attribute's Y
                                                // plus 0.1 and becomes the lower bound when choosing
                                                // yy.
                                                double bmy = 0;
                                                BlockReference bkr2 = ent2 as BlockReference;
                                                // The nested block moves to x = width - py[0] -
                                                // py[2], the right edge of the inner border (390 in
                                                // the 420 by 297 example), with Y set to 0.
                                                bkr2.Position = new Point3d(_tkWidth - py[0] - py[2], 0, 0);

                                                //遍历属性
                                                foreach (ObjectId attId in bkr2.AttributeCollection)
                                                {
                                                    AttributeReference pieceObj =
                                                        acTrans.GetObject(attId, OpenMode.ForWrite) as AttributeReference;
                                                    // An exception for one attribute is ignored so that
                                                    // the remaining attributes are still processed.
                                                    try
                                                    {
                                                        if (pieceObj.Tag.Equals("工程名称"))
                                                        {
                                                            bmy = pieceObj.Position.Y + 0.1;
                                                        }
                                                        // Every attribute moves right by the same width -
                                                        // left - right offset and keeps its Y. The alignment
                                                        // point is set equal to the position so that
                                                        // justified attributes follow.
                                                        pieceObj.Position = new Point3d(pieceObj.Position.X + _tkWidth - py[0] - py[2], pieceObj.Position.Y, 0);
                                                        pieceObj.AlignmentPoint = pieceObj.Position;
                                                    }
                                                    catch (System.Exception ex)
                                                    {
                                                    }
                                                    pieceObj.Dispose();
                                                }

                                                //遍历图框块内部四条图线 获取整个图框的最高线位置
                                                BlockTableRecord brk = acTrans.GetObject(blockTable[bkr2.Name], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                                                // Walks the nested block's own definition to find
                                                // the line to align with.
                                                BlockTableRecordEnumerator blockenum2 = brk.GetEnumerator();
                                                while (blockenum2.MoveNext())
                                                {
                                                    Entity ent3 = acTrans.GetObject(blockenum2.Current, OpenMode.ForWrite) as Entity;
                                                    if (ent3.ColorIndex != 0)
                                                    {
                                                        if (ent3 is Polyline)
                                                        {
                                                            Polyline pl = ent3 as Polyline;
                                                            //遍历四条线条
                                                            for (int i = 0; i < pl.NumberOfVertices; i++)
                                                            {
                                                                // A vertex counts only when its Y is above bmy; the
                                                                // lowest of those below yy is kept. For example,
                                                                // with yy starting at 297, bmy at 40.1 and vertex Ys
                                                                // 0, 30, 56 and 80, yy becomes 56. If no vertex
                                                                // qualifies, yy stays at the frame height.
                                                                double y = pl.GetPoint2dAt(i).Y;
                                                                if (y > bmy)
                                                                {
                                                                    if (y < yy)
                                                                    {
                                                                        yy = y;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            #endregion 自定义图框块及属性
                                        }
                                        // Each entity of the frame definition is disposed once it
                                        // has been examined.
                                        ent2.Dispose();
                                    }
                                    //画横线                       
                                    Point3d startPo = new Point3d(0, yy, 0);
                                    // The horizontal line spans from x = 0 to the inner border's
                                    // right edge at height yy. It goes into the renamed frame
                                    // definition, so every reference to it shows the line.
                                    Point3d endPo = new Point3d(_tkWidth - py[0] - py[2], yy, 0);
                                    Autodesk.AutoCAD.DatabaseServices.Line pLine = new Autodesk.AutoCAD.DatabaseServices.Line(startPo, endPo);
                                    ObjectId linId = bracord.AppendEntity(pLine);
                                    // A new entity must be registered with the transaction as well
                                    // as appended, or it would not be saved with the commit.
                                    acTrans.AddNewlyCreatedDBObject(pLine, true);
                                    bracord.Dispose();
                                    bkr.Dispose();
                                }

                                ent.Dispose();
                                #endregion 图框块定义
                            }
                        }

                        // The side-database edits are committed before Database.Insert, so the
                        // block copied into the document carries the reshaped frame.
                        acTrans.Commit();
                    }

                    #region 图框插入
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                    {
                        // The block goes into the block table record of the current layout, which
                        // is model space or a paper-space layout depending on which one is active.
                        LayoutManager lm = LayoutManager.Current;
                        Layout layout = acTrans.GetObject(lm.GetLayoutId(lm.CurrentLayout), OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Layout;
                        //读取blockTable ,blocktabeRecord 为插入图框做准备
                        BlockTable blockTable = acTrans.GetObject(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                        BlockTableRecord blockTableRecord = acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                        // Creates the block definition under the timestamp name from the edited
                        // side database.
                        ObjectId id = acDoc.Database.Insert(blockname, database, true);
                        // The reference is created at the origin, and its final position comes
                        // from the jig.
                        result = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Point3d(0, 0, 0), id);
                        Autodesk.AutoCAD.Geometry.Scale3d scale = new Autodesk.AutoCAD.Geometry.Scale3d(dscale);
                        result.ScaleFactors = scale;

                        result.Rotation = 0;
                        result.Layer = layername;
                        // newId is read after AppendEntity, so it refers to the appended
                        // reference.
                        ObjectId id2 = blockTableRecord.AppendEntity(result);
                        BlockTableRecord blockTableRecord2 = acTrans.GetObject(blockTable[blockname], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                        CAcadJig jigs = new CAcadJig(result, "\n请点取图块插入点");
                        PromptResult prom = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jigs);

                        // On cancel, disposing the transaction aborts everything done in it, and
                        // the method returns ObjectId.Null.
                        if (jigs.st == SamplerStatus.Cancel)
                        {
                            acTrans.Dispose();
                            result = null;
                        }
                        else
                        {
                            newId = result.ObjectId;
                        }
                        // Only when the drag was not cancelled is result still non-null. Only in
                        // that case does the commit below run.
                        if (result != null)
                            result.Dispose();
                        blockTableRecord2.Dispose();
                        blockTableRecord.Dispose();
                        blockTable.Dispose();
                        if (result != null)
                            acTrans.Commit();
                    }

                    // Releases the frame DWG file after the insertion transaction has ended.
                    database.CloseInput(true);
                    #endregion 图框插入
                }

            }
            catch (System.Exception exc)
            {
                // The failure message is written to the log and ObjectId.Null is returned.
                ECADPubDll.WriteLog.CreateLog("插入图框失败:" + exc.Message);
                return ObjectId.Null;
            }

            return newId;
        }

        /// <summary>
        /// 插入图例
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="strName"></param>
        /// <param name="point"></param>
        /// <param name="layername"></param>
        /// <returns></returns>
        public static Autodesk.AutoCAD.DatabaseServices.BlockReference InsertBlock_tl(string filePath, string strName, Point3d point, string layername, double tl_w, List<string> tllist, Point3d p1, double tl_rh, double tl_s, double tk_s, Point3d pinsert)
        {
            Autodesk.AutoCAD.DatabaseServices.BlockReference result = null;
            try
            {
                // This method always targets the active document.
                Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                string path = filePath;
                // 最后文件名代表图块名
                string blockName = path.Split(new char[] { '\\' }).GetValue(path.Split(new char[] { '\\' }).Length - 1).ToString().Replace(".dwg", "");
                if (strName != "" && strName != null)
                {
                    blockName = strName;
                }
                if (layername == "" || layername == null)
                {
                    layername = AcEdPublicDll.CAcadLayer.getCurrentLayName();
                }
                // buildDefaultDrawing is false because ReadDwgFile supplies the legend template's
                // contents.
                Database database = new Database(false, true);
                database.ReadDwgFile(filePath, System.IO.FileShare.ReadWrite, true, "");
                // The first transaction lays out the template and the legend items inside the side
                // database.
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = database.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = acTrans.GetObject(database.BlockTableId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                    BlockTableRecord blockTableRecord = acTrans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                    //遍历图例模型空间
                    foreach (ObjectId pieceObjId in blockTableRecord)
                    {
                        Entity ent = acTrans.GetObject(pieceObjId, OpenMode.ForWrite) as Entity;
                        if (ent != null)
                        {
                            #region 图框 块定义 	
                            //图框块
                            if (ent is Autodesk.AutoCAD.DatabaseServices.Line)
                            {
                                //间隔线
                                Autodesk.AutoCAD.DatabaseServices.Line lin = ent as Autodesk.AutoCAD.DatabaseServices.Line;
                                // A line starting within 0.01 of Y = 0 is the baseline; its end
                                // moves to (tl_w, 0) and its start is left alone. Every other line
                                // is re-centred on width tl_w and keeps its length.
                                if (Math.Abs(lin.StartPoint.Y) < 0.01)
                                {
                                    lin.EndPoint = new Point3d(tl_w, 0, 0);
                                }
                                else
                                {
                                    //居中
                                    double len = lin.Length;
                                    // For example, with tl_w = 100 and length 40, the line runs
                                    // from x = 30 to x = 70.
                                    double leftX = (tl_w - len) / 2;
                                    double rightX = (tl_w + len) / 2;
                                    lin.StartPoint = new Point3d(leftX, lin.StartPoint.Y, 0);
                                    // Uses StartPoint.Y after the start has been reset, which
                                    // keeps the same Y.
                                    lin.EndPoint = new Point3d(rightX, lin.StartPoint.Y, 0);
                                }
                                lin.Dispose();
                            }
                            else if (ent is DBText)
                            {
                                //居中对齐
                                DBText dbText = ent as DBText;
                                // Centres the text's alignment point horizontally on the legend
                                // width and keeps its Y.
                                dbText.AlignmentPoint = new Point3d(tl_w * 0.5, dbText.AlignmentPoint.Y, 0);
                                dbText.Dispose();
                            }
                            ent.Dispose();
                            #endregion 图框块定义
                        }
                    }

                    #region 插入图例之前
                    //插入图例块
                    double tuliwidth = tl_w / 2 + p1.X;
                    //插入在图例基点右侧
                    Point3d pa = new Point3d(tuliwidth, p1.Y, 0);

                    #region ProgressMeter 
                    // The meter's limit is the number of legend files, and it advances once per
                    // file.
                    Autodesk.AutoCAD.Runtime.ProgressMeter pm = new Autodesk.AutoCAD.Runtime.ProgressMeter();
                    pm.SetLimit(tllist.Count);
                    pm.Start("正在插入图例");
                    #endregion 

                    // Items are placed in two columns. Names containing an uppercase "A" anywhere
                    // go to the left column starting at p1; all others go to the right column
                    // starting at (p1.X + tl_w / 2, p1.Y). Each column steps down by tl_rh.
                    // Example: p1 = (10, -20), tl_w = 100, tl_rh = 8 and names A1, B1, A2 give A1
                    // at (10, -20), B1 at (60, -20) and A2 at (10, -28).
                    for (int i = 0; i < tllist.Count; i++)
                    {
                        pm.MeterProgress();
                        string tlPath = tllist[i];
                        try
                        {
                            // The legend item's name is its file name without ".dwg".
                            string tlStrName = tlPath.Split(new char[] { '\\' }).GetValue(tlPath.Split(new char[] { '\\' }).Length - 1).ToString().Replace(".dwg", "");
                            if (tlStrName.IndexOf("A") >= 0)
                            {
                                //遍历左边一侧
                                CAcadDb.InsertBlock_db(database, tlPath, tlStrName, 0, p1, tl_s);
                                p1 = new Point3d(p1.X, p1.Y - tl_rh, 0);
                            }
                            else
                            {
                                //遍历右侧
                                CAcadDb.InsertBlock_db(database, tlPath, tlStrName, 0, pa, tl_s);
                                pa = new Point3d(pa.X, pa.Y - tl_rh, 0);
                            }

                        }
                        catch (System.Exception exc)
                        {
                            // A failed item is logged and the loop goes on. Its column point is
                            // not advanced, so the next item in that column takes its slot.
                            ECADPubDll.WriteLog.CreateLog("遍历插入图例错误:" + exc.Message);
                        }

                    }
                    // Stops the progress meter once every legend file has been tried.
                    pm.Stop();
                    #endregion 插入图例之前
                    // The laid-out legend is committed before it is copied into the document.
                    acTrans.Commit();
                }
                // Releases the template file before the second transaction copies the side
                // database.
                database.CloseInput(true);

                //插入图例块
                using (acDoc.LockDocument())
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    // The target is model space of the working database.
                    BlockTable blockTable = acTrans.GetObject(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                    BlockTableRecord blockTableRecord = acTrans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    try
                    {
                        // If the side database has already been disposed, nothing is inserted and
                        // null is returned.
                        if (database.IsDisposed || database == null)
                        {
                            return result;
                        }
                        // Creates the legend block definition in the active document from the
                        // laid-out side database.
                        ObjectId id = acDoc.Database.Insert(blockName, database, true);
                        result = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Point3d(0, 0, 0), id);
                        Autodesk.AutoCAD.Geometry.Scale3d scale = new Autodesk.AutoCAD.Geometry.Scale3d(tk_s);
                        result.ScaleFactors = scale;
                        result.Rotation = 0;
                        result.Layer = layername;
                        ObjectId id2 = blockTableRecord.AppendEntity(result);
                        // The reference is registered before any drag here, so a cancel removes it
                        // only through the aborted transaction.
                        acTrans.AddNewlyCreatedDBObject(result, true);
                        // An insert point at the origin means the user is asked to pick one; any
                        // other pinsert is used as the position directly.
                        if (pinsert.Equals(Point3d.Origin))
                        {
                            BlockTableRecord blockTableRecord2 = acTrans.GetObject(blockTable[blockName], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                            CAcadJig jigs = new CAcadJig(result, "\n请点取插入点");
                            PromptResult prom = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jigs);

                            if (jigs.st == SamplerStatus.Cancel)
                            {
                                // Disposing without a commit aborts the insertion, and the method
                                // returns null.
                                acTrans.Dispose();
                                result = null;
                            }
                            else
                            {
                                acTrans.Commit();
                            }
                            blockTableRecord2.Dispose();
                        }
                        else
                        {
                            // No user input is needed when an explicit position is given.
                            result.Position = pinsert;
                            acTrans.Commit();
                        }

                    }
                    catch (System.Exception exc)
                    {
                        // The exception is logged and null is returned. The using block still
                        // disposes the transaction.
                        ECADPubDll.WriteLog.CreateLog(exc);
                        result = null;
                    }

                    blockTableRecord.Dispose();
                    blockTable.Dispose();


                }
                // Called once more after the insertion transaction has ended.
                database.CloseInput(true);
            }
            catch (System.Exception ex)
            {
                // An outer exception returns whatever result held at that moment, which is null
                // unless the failure came after the reference was built.
                return result;
            }
            return result;
        }
        /// <summary>
        /// 插入图纸目录 设计说明
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="strName"></param>
        /// <param name="dRotation"></param>
        /// <param name="point"></param>
        /// <param name="dscale"></param>
        /// <param name="layername"></param>
        /// <param name="zbents"></param>
        /// <returns></returns>
        public static Autodesk.AutoCAD.DatabaseServices.BlockReference InsertBlock_zb(string filePath, string strName, double dRotation, Point3d point, double dscale, string layername, List<ZBEntInfo> zbents)
        {

            Autodesk.AutoCAD.DatabaseServices.BlockReference result = null;
            try
            {
                // This method always targets the active document.
                Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                string path = filePath;
                // 最后文件名代表图块名
                string blockName = path.Split(new char[] { '\\' }).GetValue(path.Split(new char[] { '\\' }).Length - 1).ToString().Replace(".dwg", "");
                if (strName != "" && strName != null)
                {
                    blockName = strName;
                }
                if (layername == "" || layername == null)
                {
                    layername = AcEdPublicDll.CAcadLayer.getCurrentLayName();
                }
                // buildDefaultDrawing is false because ReadDwgFile supplies the catalogue or notes
                // template.
                Database database = new Database(false, true);
                database.ReadDwgFile(filePath, System.IO.FileShare.ReadWrite, true, "");
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = database.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = acTrans.GetObject(database.BlockTableId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                    BlockTableRecord blockTableRecord = acTrans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                    //遍历所有实体
                    for (int i = 0; i < zbents.Count; i++)
                    {
                        // Each ZBEntInfo is drawn according to its ent_tp code: 1 is DBText, 2 is
                        // MText, 3 is a Line, 4 is a two-vertex Polyline and 5 is a Circle. Any
                        // other code adds nothing.
                        ZBEntInfo pEntInfo = zbents[i];
                        int intType = pEntInfo.ent_tp;
                        // Exceptions for one item are ignored, so the remaining items are still
                        // drawn.
                        try
                        {
                            if (intType.Equals(1))
                            {
                                DBText pTxt = new DBText();
                                pTxt.TextString = pEntInfo.txt_text;
                                pTxt.TextStyleId = AcEdPublicDll.CAcadDb.getTextStyleId(pEntInfo.txt_style);
                                pTxt.Height = pEntInfo.txt_height;
                                pTxt.ColorIndex = pEntInfo.colorindx;
                                // Text containing an uppercase "X" or "Y" is narrowed to a width
                                // factor of 0.8.
                                if (pEntInfo.txt_text.IndexOf("X") >= 0 || pEntInfo.txt_text.IndexOf("Y") >= 0)
                                {
                                    pTxt.WidthFactor = 0.8;
                                }
                                int intAlign = pEntInfo.txt_align;

                                // Code 1 is bottom-left, 2 is middle-centre and 3 is top-left.
                                // Each case sets both Position and AlignmentPoint to ent_p.
                                switch (intAlign)
                                {
                                    case 1:
                                        pTxt.Justify = AttachmentPoint.BottomLeft;
                                        pTxt.HorizontalMode = TextHorizontalMode.TextLeft;
                                        pTxt.Position = pEntInfo.ent_p;
                                        pTxt.AlignmentPoint = pEntInfo.ent_p;
                                        break;
                                    case 2://文字居中
                                        pTxt.Justify = AttachmentPoint.MiddleCenter;
                                        pTxt.HorizontalMode = TextHorizontalMode.TextCenter;
                                        pTxt.Position = pEntInfo.ent_p;
                                        pTxt.AlignmentPoint = pEntInfo.ent_p;
                                        break;
                                    case 3:
                                        pTxt.Justify = AttachmentPoint.TopLeft;
                                        pTxt.HorizontalMode = TextHorizontalMode.TextLeft;
                                        pTxt.Position = pEntInfo.ent_p;
                                        pTxt.AlignmentPoint = pEntInfo.ent_p;
                                        break;
                                    // Any other txt_align value leaves the default justification
                                    // and does not set Position.
                                    default:
                                        break;
                                }
                                // DBText goes through CAcadEntity.AddToModelSpace with the side
                                // database, while the other types are appended through acTrans
                                // directly.
                                CAcadEntity.AddToModelSpace(database, pTxt);
                            }
                            else if (intType.Equals(2))
                            {
                                MText mtext = new MText();
                                // The MText is centred in the box spanned by ent_p and p2. For
                                // example, (0,0) and (100,20) give location (50,10), width 100 and
                                // height 20, with middle-centre attachment.
                                mtext.Location = new Point3d((pEntInfo.ent_p.X + pEntInfo.p2.X) * 0.5, (pEntInfo.ent_p.Y + pEntInfo.p2.Y) * 0.5, 0);
                                mtext.TextHeight = 5;
                                mtext.Width = Math.Abs(pEntInfo.ent_p.X - pEntInfo.p2.X);
                                mtext.Contents = pEntInfo.txt_text;
                                mtext.Height = Math.Abs(pEntInfo.ent_p.Y - pEntInfo.p2.Y);
                                mtext.Attachment = AttachmentPoint.MiddleCenter;
                                mtext.ColorIndex = pEntInfo.colorindx;
                                // This overrides the text height of 5 set above, so txt_height is
                                // what takes effect.
                                mtext.TextHeight = pEntInfo.txt_height;
                                mtext.TextStyleId = AcEdPublicDll.CAcadDb.getTextStyleId(pEntInfo.txt_style);
                                blockTableRecord.AppendEntity(mtext);
                                acTrans.AddNewlyCreatedDBObject(mtext, true);
                            }
                            else if (intType.Equals(3))
                            {
                                Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line(pEntInfo.ent_p, pEntInfo.p2);
                                line.ColorIndex = pEntInfo.colorindx;
                                blockTableRecord.AppendEntity(line);
                                acTrans.AddNewlyCreatedDBObject(line, true);
                            }
                            else if (intType.Equals(4))
                            {
                                // ent_p and p2 become the two vertices, and txt_height is reused
                                // as the constant width.
                                Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Polyline();
                                pline.AddVertexAt(0, new Point2d(pEntInfo.ent_p.X, pEntInfo.ent_p.Y), 0, 0, 0);
                                pline.AddVertexAt(1, new Point2d(pEntInfo.p2.X, pEntInfo.p2.Y), 0, 0, 0);
                                pline.ConstantWidth = pEntInfo.txt_height;
                                pline.ColorIndex = pEntInfo.colorindx;
                                blockTableRecord.AppendEntity(pline);
                                acTrans.AddNewlyCreatedDBObject(pline, true);
                            }
                            else if (intType.Equals(5))
                            {
                                // txt_height is reused as the circle's radius, drawn in the XY
                                // plane.
                                Autodesk.AutoCAD.DatabaseServices.Circle circle = new Circle(pEntInfo.ent_p, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis, pEntInfo.txt_height);
                                circle.ColorIndex = pEntInfo.colorindx;
                                blockTableRecord.AppendEntity(circle);
                                acTrans.AddNewlyCreatedDBObject(circle, true);
                            }

                        }
                        catch (System.Exception ex)
                        {

                        }
                    }

                    // The drawn entities are committed before the side database is copied into the
                    // document.
                    acTrans.Commit();
                }

                //插入图例块
                using (acDoc.LockDocument())
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    // The block goes into the current layout's block table record, model space or
                    // paper space.
                    LayoutManager lm = LayoutManager.Current;
                    Layout layout = acTrans.GetObject(lm.GetLayoutId(lm.CurrentLayout), OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Layout;
                    BlockTable blockTable = acTrans.GetObject(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                    BlockTableRecord blockTableRecord = acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                    // Creates the block definition in the active document from the side database
                    // that was just filled.
                    ObjectId id = acDoc.Database.Insert(blockName, database, true);
                    result = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Point3d(0, 0, 0), id);
                    Autodesk.AutoCAD.Geometry.Scale3d scale = new Autodesk.AutoCAD.Geometry.Scale3d(dscale);
                    result.ScaleFactors = scale;
                    result.Rotation = dRotation;
                    result.Layer = layername;
                    ObjectId id2 = blockTableRecord.AppendEntity(result);
                    // Registered before any drag, so a cancel discards it only by aborting the
                    // transaction.
                    acTrans.AddNewlyCreatedDBObject(result, true);
                    // A point at the origin means the user picks the position with the jig. Any
                    // other point is used directly.
                    if (point.Equals(Point3d.Origin))
                    {
                        BlockTableRecord blockTableRecord2 = acTrans.GetObject(blockTable[blockName], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                        CAcadJig jigs = new CAcadJig(result, "\n请点取插入点");
                        PromptResult prom = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jigs);

                        if (jigs.st == SamplerStatus.Cancel)
                        {
                            // Disposing without a commit aborts the insertion, and the method
                            // returns null.
                            acTrans.Dispose();
                            result = null;
                        }
                        else
                        {
                            acTrans.Commit();
                        }
                        blockTableRecord2.Dispose();
                    }
                    else
                    {
                        result.Position = point;
                        acTrans.Commit();
                    }

                    blockTableRecord.Dispose();
                    blockTable.Dispose();
                    layout.Dispose();

                }
                // Releases the template file after the insertion transaction has ended.
                database.CloseInput(true);
            }
            catch (System.Exception ex)
            {
                // Any exception returns null. Pending changes in an open transaction are aborted
                // when its using block disposes it.
                return null;
            }
            return result;
        }
        /// <summary>
        /// 插入块
        /// </summary>
        /// <param name="acDoc"></param>
        /// <param name="filePath"></param>
        /// <param name="dRotation"></param>
        /// <param name="point"></param>
        /// <param name="dscale"></param>
        /// <returns></returns>
        public static Autodesk.AutoCAD.DatabaseServices.BlockReference InsertBlock(Document acDoc, string filePath
           , string strName, double dRotation, Point3d point, double dscale, string layername)
        {
            // Stays null on cancel or exception. This overload does the same as the one above but
            // without filling attributes.
            Autodesk.AutoCAD.DatabaseServices.BlockReference result = null;
            try
            {
                if (acDoc == null)
                {
                    // With no document given, the active MDI document is the target.
                    acDoc = Application.DocumentManager.MdiActiveDocument;
                }
                string path = filePath;
                // 最后文件名代表图块名
                string blockName = path.Split(new char[] { '\\' }).GetValue(path.Split(new char[] { '\\' }).Length - 1).ToString().Replace(".dwg", "");
                if (strName != "" && strName != null)
                {
                    blockName = strName;
                }
                if (layername == "" || layername == null)
                {
                    layername = AcEdPublicDll.CAcadLayer.getCurrentLayName();
                }
                // buildDefaultDrawing is true here, as in the other InsertBlock overload, before
                // ReadDwgFile loads the file.
                Database database = new Database(true, true);
                database.ReadDwgFile(filePath, System.IO.FileShare.ReadWrite, true, "");

                using (acDoc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                    {
                        BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acDoc.Database.BlockTableId, OpenMode.ForWrite);
                        BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        // Creates the block definition in the target document from the whole side
                        // database; the true argument keeps the source database usable.
                        ObjectId id = acDoc.Database.Insert(blockName, database, true);
                        result = new Autodesk.AutoCAD.DatabaseServices.BlockReference(point, id);
                        Autodesk.AutoCAD.Geometry.Scale3d scale = new Autodesk.AutoCAD.Geometry.Scale3d(dscale);
                        result.ScaleFactors = scale;
                        result.Rotation = dRotation;
                        result.Layer = layername;
                        // Appended before the drag so the jig can move it, but registered with the
                        // transaction only after the drag succeeds.
                        ObjectId id2 = acBlkTblRec.AppendEntity(result);
                        BlockTableRecord blockTableRecord2 =
                            (BlockTableRecord)acTrans.GetObject(acBlkTbl[blockName], OpenMode.ForWrite);

                        CAcadJig jigs = new CAcadJig(result, "\n请点取图块插入点：");

                        // The drag always uses the active document's editor, whichever document
                        // acDoc names.
                        PromptResult res = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jigs);
                        if (jigs.st == SamplerStatus.Cancel)
                        {
                            // Disposing without a commit aborts the insertion, and the method
                            // returns null.
                            acTrans.Dispose();
                            result = null;
                        }
                        else
                        {
                            // Registered and committed only when the user picked a point.
                            acTrans.AddNewlyCreatedDBObject(result, true);
                            acTrans.Commit();
                        }

                    }
                    // Releases the DWG file while the document is still locked.
                    database.CloseInput(true);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception returns null.
                return null;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 修改点的位置
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public static void SetPLPoint(Polyline pl, double w, double h, double bottom, double left)
        {
            // The vertices run top-left, bottom-left, bottom-right, top-right for a w by h
            // rectangle shifted by (-left, -bottom). With w = 420, h = 297, left = 25 and bottom =
            // 5, the x values are -25 and 395 and the y values are -5 and 292.
            Point2d point2d1 = new Point2d(0 - left, h - bottom);
            Point2d point2d2 = new Point2d(0 - left, 0 - bottom);
            Point2d point2d3 = new Point2d(w - left, 0 - bottom);
            Point2d point2d4 = new Point2d(w - left, h - bottom);
            Point2dCollection p2c = new Point2dCollection();
            p2c.Add(point2d1);
            p2c.Add(point2d2);
            p2c.Add(point2d3);
            p2c.Add(point2d4);

            // Only the first four vertices can be given new points. InsertBlock_TK passes only
            // polylines with exactly 4 vertices.
            for (int i = 0; i < pl.NumberOfVertices; i++)
            {
                pl.SetPointAt(i, p2c[i]);
            }
        }

        /// <summary>
        /// 修改点的位置
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public static void SetPLPoint2(Polyline pl, double w, double h, double left, double bottom, double right, double top)
        {
            //注意点的顺序
            Point2d point2d1 = new Point2d(0, h - top - bottom);
            // The same vertex order as SetPLPoint, but the rectangle starts at the origin and
            // loses both margins from each dimension. With w = 420, h = 297 and all four margins
            // as 25, 5, 5, 5, the far corner is (390, 287).
            Point2d point2d2 = new Point2d(0, 0);
            Point2d point2d3 = new Point2d(w - left - right, 0);
            Point2d point2d4 = new Point2d(w - left - right, h - top - bottom);
            Point2dCollection p2c = new Point2dCollection();
            p2c.Add(point2d1);
            p2c.Add(point2d2);
            p2c.Add(point2d3);
            p2c.Add(point2d4);
            // Uses the same four-vertex mapping as SetPLPoint, so the first vertex is top-left and
            // the third is bottom-right.
            for (int i = 0; i < pl.NumberOfVertices; i++)
            {
                pl.SetPointAt(i, p2c[i]);
            }
        }
    }
}
