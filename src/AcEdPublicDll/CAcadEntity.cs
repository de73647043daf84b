/*
 * Static helpers for AutoCAD drawings: they add new entities to model space or to the current
 * layout's block record, open objects by id, handle or extended-data match, build lines, circles,
 * arcs and lightweight polylines, read a polyline's vertices and bulges back out, and erase
 * entities. Most database methods accept a document or database that falls back to the active
 * document when null. They lock that document, do their work inside one transaction and commit
 * before returning. The open helpers return objects whose transaction has already been committed
 * and disposed by the time the caller gets them. The create helpers mostly return entities that
 * are not yet in any database, which callers pass to an AddTo method; CreaLine can build and add
 * in one call.
 */
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;

namespace AcEdPublicDll
{
    public partial class CAcadEntity
    {
        /// <summary>
        /// 模型空间添加实体
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static ObjectId AddToModelSpace(Entity ent)
        {

            // Stays ObjectId.Null when the append never happens, so callers can test the result
            // with IsNull.
            ObjectId entId = new ObjectId();
            Database db = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // Writing to a document's database from outside a command context needs the document
            // lock; it is released when the using block ends, after the transaction is committed
            // or disposed.
            using (AcadApp.DocumentLock docLock = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                TransactionManager tmpTrans = db.TransactionManager;
                // The transaction is not in a using block, so it is disposed by hand on both the
                // success path and the catch path.
                Transaction trans = tmpTrans.StartTransaction();
                try
                {
                    // 打开块表记录层 
                    BlockTable blkT = tmpTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    //打开块表中块空间记录层,写权限
                    BlockTableRecord blkTblRcd = tmpTrans.GetObject(blkT[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    // 从块表记录层添加到块表中,获取其objectid
                    entId = blkTblRcd.AppendEntity(ent);
                    // 更新缓存
                    tmpTrans.AddNewlyCreatedDBObject(ent, true);
                    // Commit must come before Dispose, because disposing an uncommitted
                    // transaction aborts it and rolls back the append.
                    trans.Commit();
                    trans.Dispose();

                }
                catch (System.Exception ex)
                {
                    // The error goes to the active document's command line and is not rethrown;
                    // disposing the transaction then rolls back whatever was done.
                    AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message);
                    trans.Dispose();
                }
            }
            return entId;
        }


        /// <summary>
        /// 向DWG文档模型空间增加实体
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static ObjectId AddToModelSpace(Document doc, Entity ent)
        {
            // A null document delegates to the overload that uses the active document.
            if (doc == null)
            {
                return AddToModelSpace(ent);
            }
            Database db = doc.Database;
            ObjectId entId = new ObjectId();
            // Locks the given document rather than the active one, so this overload can write to
            // an open drawing that is not current.
            using (DocumentLock docLock = doc.LockDocument())
            {
                TransactionManager tmpTrans = db.TransactionManager;
                Transaction trans = tmpTrans.StartTransaction();
                try
                {
                    // 打开块表记录层 
                    BlockTable blkT = tmpTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    //打开块表中块空间记录层,写权限
                    BlockTableRecord blkTblRcd = tmpTrans.GetObject(blkT[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    // 从块表记录层添加到块表中,获取其objectid
                    entId = blkTblRcd.AppendEntity(ent);
                    // 更新缓存
                    tmpTrans.AddNewlyCreatedDBObject(ent, true);
                    trans.Commit();
                    trans.Dispose();

                }
                catch (System.Exception ex)
                {
                    // Messages go to the active document's editor even when doc is a different
                    // drawing.
                    AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message);
                    trans.Dispose();
                }
            }
            return entId;
        }

        /// <summary>
        /// 模型空间添加实体
        /// </summary>
        /// <param name="db"></param>
        /// <param name="ent"></param> 
        /// <returns></returns>
        public static ObjectId AddToModelSpace(Database db,Entity ent)
        {
            // A null database delegates to the active-document overload, which does take the
            // document lock.
            if(db==null)
            {
                return AddToModelSpace(ent);
            }
            ObjectId entId = new ObjectId();
            // Unlike the other overloads, no document lock is taken here. A database loaded
            // without a document needs none, but a caller writing to an open drawing's database
            // must already hold that drawing's lock.
            TransactionManager tmpTrans = db.TransactionManager;
            Transaction trans = tmpTrans.StartTransaction();
            try
            {
                // 打开块表记录层 
                BlockTable blkT = tmpTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                //打开块表中块空间记录层,写权限
                BlockTableRecord blkTblRcd = tmpTrans.GetObject(blkT[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                // 从块表记录层添加到块表中,获取其objectid
                entId = blkTblRcd.AppendEntity(ent);
                // 更新缓存
                tmpTrans.AddNewlyCreatedDBObject(ent, true);
                trans.Commit();
                trans.Dispose();

            }
            catch (System.Exception ex)
            {
                AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message);
                trans.Dispose();
            }
            return entId;
        }

        /// <summary>
        /// 向布局添加实体
        /// </summary>
        /// <param name="ent"></param> 
        /// <returns></returns>
        public static ObjectId AddToPaperSpace(Entity ent)
        {
            // Stays ObjectId.Null when the append never happens.
            ObjectId entId = new ObjectId();
            Database db = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (AcadApp.DocumentLock docLock = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                TransactionManager tmpTrans = db.TransactionManager;
                Transaction trans = tmpTrans.StartTransaction();
                try
                { 
                    // The target is whatever layout is current. When the Model tab is current,
                    // CurrentLayout is the Model layout, whose block record is model space, so the
                    // entity lands there.
                    LayoutManager layoutManager = LayoutManager.Current;
                    // 获得当前布局
                    Layout layout = tmpTrans.GetObject(layoutManager.GetLayoutId(layoutManager.CurrentLayout), OpenMode.ForWrite) as Layout; 
                    //打开块表中块空间记录层,写权限
                    BlockTableRecord paperSpace = tmpTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite) as BlockTableRecord;

                    // 从块表记录层添加到块表中,获取其objectid
                    entId = paperSpace.AppendEntity(ent);
                    // 更新缓存
                    tmpTrans.AddNewlyCreatedDBObject(ent, true);
                    trans.Commit();
                }
                catch (System.Exception ex)
                {
                    // Errors are reported on the command line and not rethrown; the disposed
                    // transaction rolls back the append.
                    AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message);
                    trans.Dispose();
                }
            }
            return entId;
        }
        /// <summary>
        /// 打开一个实体
        /// </summary>
        /// <param name="doc">打开的文档</param>
        /// <param name="id">实体ID</param>
        /// <param name="opMode">打开方式</param>
        /// <returns></returns>
        public static Entity OpenObject(Document doc, ObjectId id, OpenMode opMode)
        {
            // A null document means the active document.
            if (doc == null)
            {
                doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            }
            Entity ent;
            // 锁定文档
            Database db = doc.Database;
            using (DocumentLock docLock = doc.LockDocument())
            {
                // 启动事物
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The cast throws when the id refers to a non-entity object such as a layer
                    // record; OpenObjectDB below accepts any DBObject. Nothing here catches
                    // errors, so invalid or erased ids throw to the caller.
                    ent = (Entity)trans.GetObject(id, opMode);
                    // Committing ends the read-only transaction without the rollback work that an
                    // abort would do.
                    trans.Commit();
                } // 关闭事物
            } // 解锁文档
            // The object is handed back after the transaction that opened it has been committed
            // and disposed.
            return ent;
        }

        /// <summary>
        /// 打开一个实体
        /// </summary>
        /// <param name="doc">打开的文档</param>
        /// <param name="id">实体ID</param>
        /// <param name="opMode">打开方式</param>
        /// <returns></returns>
        public static DBObject OpenObjectDB(Document doc, ObjectId id, OpenMode opMode)
        {
            // A null document means the active document.
            if (doc == null)
            {
                doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            }
            DBObject ent;
            // 锁定文档
            Database db = doc.Database;
            using (DocumentLock docLock = doc.LockDocument())
            {
                // 启动事物
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // Any object type is returned, for example a layer or block table record,
                    // because there is no Entity cast.
                    ent = trans.GetObject(id, opMode);
                    trans.Commit();
                } // 关闭事物
            } // 解锁文档
            return ent;
        }
        /// <summary>
        /// 添加文字属性描述
        /// </summary>
        /// <param name="Label"></param>
        /// <param name="Prompt"></param>
        /// <param name="Value"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static AttributeDefinition AttributeDefinition(string Label, string Prompt, string Value, Point3d pt)
        {
            // Because Constant is false, each block reference that uses this definition gets its
            // own editable attribute, with Value as its initial text and Prompt shown when it is
            // inserted.
            AttributeDefinition acAttrDef = new AttributeDefinition();
            acAttrDef.Constant = false;
            acAttrDef.Tag = Label;
            acAttrDef.Prompt = Prompt;

            acAttrDef.TextString = Value;
            // The definition is only built; adding it to a block table record is left to the
            // caller.
            acAttrDef.Position = pt;
            return acAttrDef;
        }
        
        /// <summary>
        /// 返回指定ObjectId的图元的面积
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static double getArea(Document doc, ObjectId id)
        {
            // Stays 0 for entities that are not curves, such as text or block references, so a
            // result of 0 does not tell an empty area from an unsupported type.
            double val = 0;
            if (doc == null)
            {
                doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            }
            Entity ent;
            // 锁定文档
            Database db = doc.Database;
            using (DocumentLock docLock = doc.LockDocument())
            {
                // 启动事物
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // An id that does not refer to an entity makes the cast throw, and that
                    // exception reaches the caller.
                    ent = (Entity)trans.GetObject(id, OpenMode.ForRead);
                    if (ent is Curve)
                    {
                        Curve cur = ent as Curve;
                        val = cur.Area;
                    }
                }
            }
            ent.Dispose();
            return val;
        }

        /// <summary>
        /// 通过句柄返回实体
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public static Entity GetEntByHandle(Handle handle)
        {
            Entity selectedEntity = null;
            try
            {
                // Looks the handle up in CAcadDb.CurrentDB with createIfNotFound false and a
                // trailing 0. An unknown handle throws, the catch below swallows it, and the
                // method returns null.
                ObjectId id = CAcadDb.CurrentDB.GetObjectId(false, handle, 0);
                // An id can be valid yet erased, so erased and effectively erased entities are
                // skipped and the result stays null.
                if (!id.IsEffectivelyErased && !id.IsErased && id.IsValid)
                {
                    // CAcadDb.acDoc is passed as the document; OpenObject falls back to the active
                    // document only when it is null.
                    selectedEntity = OpenObject(CAcadDb.acDoc, id, OpenMode.ForRead);
                }
            }
            catch (System.Exception )
            {

            }
            return selectedEntity;
        }

        /// <summary>
        /// 通过扩展数据id获取对象
        /// </summary>
        /// <param name="layername">图层名称</param>
        /// <param name="strid">id字符串</param>
        /// <returns>改id处于第一个的实体对象</returns>
        public static Entity GetEntByXdataID(string layername,string strid)
        {
            Entity selectedEntity = null;
            // Matches entities whose extended data is registered under the application name "ID",
            // contains strid as an ASCII string, and lie on layername.
            TypedValue[] value = new TypedValue[]
                {                  
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName,"ID"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString,strid),
                    new TypedValue((int)DxfCode.LayerName,layername)
                };
            // An empty layer name drops the layer condition, so matches on any layer are accepted.
            if(layername=="")
            {
                value = new TypedValue[]
                {              
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString,strid),
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName,"ID")
                };
            }

            SelectionFilter flt = new SelectionFilter(value);
            // Collecting the matching ids is delegated to CAcadGet.getDbObjCollection, using the
            // editor from CAcadDb.
            ObjectIdCollection objs = CAcadGet.getDbObjCollection(CAcadDb.Editor, flt);
            if (objs.Count > 0)
            {
                try
                {
                    // Only the first match is opened; when several entities carry the same id
                    // string, the collection's order decides which one is returned.
                    ObjectId id = objs[0];
                    if (!id.IsEffectivelyErased && !id.IsErased && id.IsValid)
                    {
                        selectedEntity = OpenObject(CAcadDb.acDoc, id, OpenMode.ForRead);
                    }
                }
                catch (System.Exception)
                {

                }
               
            }
            return selectedEntity;
        }

        /// <summary>
        /// 通过ID返回实体
        /// </summary>
        /// <param name="id"></param>
        /// <param name="opmode"></param>
        /// <returns></returns>
        public static Entity GetEntByID(ObjectId id,OpenMode opmode)
        {
            Entity selectedEntity = null;
            try
            {
               
                // Erased, effectively erased or invalid ids, ObjectId.Null among them, give null.
                // Exceptions from opening are swallowed and also give null, for example a
                // non-entity id, or an entity on a locked layer opened ForWrite.
                if (!id.IsEffectivelyErased && !id.IsErased && id.IsValid)
                {
                    selectedEntity = OpenObject(CAcadDb.acDoc, id, opmode);
                }
            }
            catch (System.Exception )
            {

            }
            
            return selectedEntity;
        }

        /// <summary>
        /// 获得objectid
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public static ObjectId GetobjByHandle(Handle handle)
        {
            try
            {
                // Returns ObjectId.Null instead of throwing when the handle is not found in
                // CAcadDb.CurrentDB.
                return CAcadDb.CurrentDB.GetObjectId(false, handle, 0);
            }
            catch (System.Exception)
            {
                return ObjectId.Null;
            }
        }
        
        
        //创建一条直线
        /// <summary>
        /// 创建一条直线
        /// </summary>
        /// <param name="sPt"></param>
        /// <param name="ePt"></param>
        /// <param name="layName"></param>
        /// <param name="clorindex"></param>
        /// <returns></returns>
        public static Line CreaLine(Point3d sPt, Point3d ePt, string layName, int clorindex)
        {
            // The line is appended through the active-document overload before returning, so the
            // returned Line is already in the database unless that add failed and reported an
            // error.
            Line line = new Line();
            line.StartPoint = sPt;
            line.EndPoint = ePt;
            line.Layer = layName;
            // ColorIndex uses the AutoCAD Color Index: 1 to 255 are fixed colors, 0 is ByBlock and
            // 256 is ByLayer.
            line.ColorIndex = clorindex;
            AddToModelSpace(line);
            return line;
        }

        /// <summary>
        /// Returns a line with only its end points set and adds it nowhere; the caller decides
        /// whether and where to append it.
        /// </summary>
        public static Line CreaLines( Point3d sPt, Point3d ePt)
        {
            Line line = new Line();
            line.StartPoint = sPt;
            line.EndPoint = ePt;
            return line;
        }
        /// <summary>
        /// 创建一条直线
        /// </summary>
        /// <param name="sPt"></param>
        /// <param name="ePt"></param>
        /// <param name="isaddtodb"></param>
        /// <returns></returns>
        public static Line CreaLine(Point3d sPt, Point3d ePt,bool isaddtodb)
        {
            Line line = new Line();
            line.StartPoint = sPt;
            line.EndPoint = ePt;
            // With isaddtodb false this behaves like CreaLines; with true the line goes to the
            // active document's model space and its ObjectId is set.
            if (isaddtodb) AddToModelSpace(line);
            return line;

        }

        /// <summary>
        /// create a circle 
        /// 生成一个圆
        /// </summary>
        /// <param name="cenPt">圆心坐标</param>
        /// <param name="fR">半径</param>
        /// <returns></returns>
        public static Circle CreaCir(Point3d cenPt, double fR)
        {
            // The normal is the world Z axis, so the circle lies parallel to the WCS XY plane at
            // cenPt's Z.
            Vector3d normal = new Vector3d(0.0, 0.0, 1.0);
            Circle circle = new Circle(cenPt, normal, fR);

            return circle;
        }

        /// <summary>
        /// 生成曲线Arc
        /// </summary>
        /// <param name="cenPt"></param>
        /// <param name="fR"></param>
        /// <param name="sAngle"></param>
        /// <param name="eAngle"></param>
        /// <returns></returns>
        public static Arc CreatArc(Point3d cenPt, double fR, double sAngle, double eAngle)
        {
            Vector3d normal = new Vector3d(0.0, 0.0, 1.0);
            // Angles are in radians from the X axis, and the arc runs counterclockwise from sAngle
            // to eAngle. So sAngle 0 and eAngle π/2 give the quarter arc in the first quadrant,
            // while swapping them gives the other three quarters of the circle.
            return new Arc(cenPt, fR, sAngle, eAngle);
        }
        /// <summary>
        /// 生成起止角的Arc
        /// </summary>
        /// <param name="cenPt"></param>
        /// <param name="sPt"></param>
        /// <param name="ePt"></param>
        /// <returns></returns>
        public static Arc CreatArc(Point3d cenPt, Point3d sPt, Point3d ePt,double r)
        {
            // Temporary lines from the centre to each point are built only to read their angles in
            // the XY plane.
            Line line1 = new Line(cenPt, sPt);
            Line line2 = new Line(cenPt, ePt);
            // An r of exactly 0 means the distance from the centre to sPt. The distance to ePt is
            // ignored, so the arc ends on the ray through ePt rather than at ePt. Example: centre
            // (0,0,0), sPt (10,0,0), ePt (0,5,0) and r 0 give radius 10, start angle 0 and end
            // angle π/2, and the arc ends at (0,10,0).
            if (r == 0)
            {
                r = cenPt.DistanceTo(sPt);
            }
            double startAngle = line1.Angle;
            double endAngle = line2.Angle;
            // The arc always runs counterclockwise from sPt's direction to ePt's direction.
            return new Arc(cenPt,r,startAngle,endAngle);
        }
        /// <summary>
        /// 生成Polyline
        /// </summary>
        /// <param name="ptArr"></param>
        /// <returns></returns>
        public static Polyline CreatPline(Point3dCollection ptArr)
        {
            // Z coordinates are dropped, so the polyline lies on the XY plane at elevation 0
            // whatever the input's Z values.
            Point2dCollection pt2dArr = new Point2dCollection();
            for (int i = 0; i < ptArr.Count; i++)
            {
                Point2d pt2d = new Point2d(ptArr[i].X, ptArr[i].Y);
                pt2dArr.Add(pt2d);
            }
            return CreatPline(pt2dArr);
        }
        
        public static Polyline CreatPline(Point2dCollection ptArr)
        {
            // The constructor argument only reserves capacity. Vertices are added one by one at
            // increasing indexes with zero bulge and zero widths, so every segment is straight; an
            // empty collection gives a polyline with no vertices.
            Polyline pl = new Polyline(ptArr.Count);
            for (int i = 0; i < ptArr.Count; i++)
            {
                pl.AddVertexAt(i, ptArr[i], 0.0, 0.0, 0.0);
            }
            return pl;
        }
        public static Polyline CreatPline(Point3dCollection ptArr,DoubleCollection bugArr)
        {
            // Points are flattened to X and Y exactly as in the bulge-free overload.
            Point2dCollection pt2dArr = new Point2dCollection();
            for (int i = 0; i < ptArr.Count; i++)
            {
                Point2d pt2d = new Point2d(ptArr[i].X, ptArr[i].Y);
                pt2dArr.Add(pt2d);
            }
            return CreatPline(pt2dArr,bugArr);
        }
        public static Polyline CreatPline(Point2dCollection ptArr,DoubleCollection bugArr)
        {
            Polyline pl = new Polyline(ptArr.Count);
            // Fewer than two points return a polyline with no vertices at all, even when one point
            // was given.
            if (ptArr.Count < 2)
            {
                return pl;
            }
            // Bulges are used only when there is exactly one per point; bugArr[i] shapes the
            // segment from vertex i to i+1, and positive values bend counterclockwise. Any count
            // mismatch falls back to straight segments without notice. Example: three points with
            // bulges {1, 0, 0} make the first segment a counterclockwise semicircle and the second
            // straight.
            if(ptArr.Count == bugArr.Count)
            {
                for (int i = 0; i < ptArr.Count; i++)
                {
                    pl.AddVertexAt(i, ptArr[i], bugArr[i], 0.0, 0.0);
                }
            }
            else
            {
                for (int i = 0; i < ptArr.Count; i++)
                {
                    pl.AddVertexAt(i, ptArr[i], 0.0, 0.0, 0.0);
                }
            }
            
            return pl;
        }

        /// <summary>
        /// 提取Polyline
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="ptArr"></param>
        /// <returns></returns>
        public static bool expPline(Entity ent, ref Point3dCollection ptArr)
        {
            // A throwaway bulge collection lets callers that only need points use the full
            // overload.
            DoubleCollection bugArr = new DoubleCollection();
            return expPline(ent,ref ptArr,ref bugArr);
        }

        /// <summary>
        /// 提取Polyline
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="ptArr"></param>
        /// <param name="bugArr"></param>
        /// <returns></returns>
        public static bool expPline(Entity ent, ref Point3dCollection ptArr, ref DoubleCollection bugArr)
        {
            // Only lightweight Polyline entities are read; Polyline2d, Polyline3d and other curves
            // return false and leave the collections untouched.
            bool flag = false;
            if (ent is Polyline)
            {
                Polyline tpl = ent as Polyline;
                for (int i = 0; i < tpl.NumberOfVertices; i++)
                {
                    // Points come back in WCS, and each point's bulge describes the segment that
                    // starts at that vertex.
                    Point3d pt = tpl.GetPoint3dAt(i);
                    double bugValue =tpl.GetBulgeAt(i);
                    // Results are appended to the caller's collections, so any entries already in
                    // them are kept in front of the polyline's.
                    ptArr.Add(pt);
                    bugArr.Add(bugValue);
                }
                // A closed polyline gets its first point repeated at the end, together with a copy
                // of the first bulge, unless CAcadMath.isSamePt finds that the last point already
                // equals the first. Example: a closed square with 4 vertices yields 5 points, the
                // fifth equal to the first.
                if(tpl.Closed && !CAcadMath.isSamePt(ptArr[0 ] ,ptArr[ptArr.Count -1]))
                {
                    ptArr.Add(ptArr[0]);
                    bugArr.Add(bugArr[0]);
                }
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        /// <param name="acCurDoc">所在的文档</param>
        /// <param name="id">实体的ID</param>
        public static bool delEnt(Document acCurDoc, ObjectId id)
        {
            // Returns false when the id cannot be opened for write, does not refer to an entity,
            // or Erase fails; the transaction then ends uncommitted, so nothing changes.
            bool bret = true;
            if (acCurDoc == null)
            {
                acCurDoc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            }
            using (DocumentLock docLock = acCurDoc.LockDocument())
            {
                using (Transaction trans = acCurDoc.Database.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // 打开实体
                        Entity ent = trans.GetObject(id, OpenMode.ForWrite) as Entity;
                        // Erase(true) sets the erased flag; the object stays in the database, and
                        // its id then reports IsErased.
                        ent.Erase(true);
                        trans.Commit();
                    }
                    catch (System.Exception )
                    {
                        bret = false;

                    }
                }
            }
            return bret;
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        /// <param name="acCurDb">所在的数据库</param>
        /// <param name="ent">实体</param>
        public static bool delEnt(Database acCurDb,Entity ent)
        {
            // The entity is erased as given, without being opened through this transaction, so it
            // must already be open for write; otherwise Erase throws and false is returned.
            bool bret = true;
            if (acCurDb == null)
            {
                acCurDb = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Database;
            }
            // The lock is taken on CAcadDb.acDoc, not on the document that owns acCurDb.
            using (DocumentLock docLock = CAcadDb.acDoc.LockDocument())
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    try
                    {
                        ent.Erase(true);
                        trans.Commit();
                    }
                    catch (System.Exception )
                    {
                        bret = false;

                    }
                }
            }
            return bret;
        }
        /// <summary>
        /// 删除实体组
        /// </summary>
        /// <param name="acCurDb">所在的数据库</param>
        /// <param name="idArr">实体的ID集合</param>
        public static bool delEnt(Database acCurDb, ObjectIdCollection idArr)
        {
            // Starts false for an empty collection, so zero ids count as failure.
            bool bret = idArr.Count > 0;//全部删掉才为 true
            if (acCurDb == null)
            {
                acCurDb = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Database;
            }
            using (DocumentLock docLock = CAcadDb.acDoc.LockDocument())
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < idArr.Count; i++)
                    {
                        ObjectId id = idArr[i];
                        // Each id has its own try block, so one failing id clears the flag while
                        // the loop goes on erasing the rest.
                        try
                        {
                            
                            // 打开实体
                            Entity ent = trans.GetObject(id, OpenMode.ForWrite) as Entity;
                            ent.Erase(true);
                            // IsErased on the id is checked right after Erase, as a second test
                            // that the erase took effect.
                            bret = bret && id.IsErased;
                        }
                        catch (System.Exception )
                        {
                            bret = false;

                        }
                    }
                    // Committed even when some ids failed, so the erasures that worked are kept; a
                    // false result does not mean nothing was erased.
                    trans.Commit();
                }
            }
            return bret;
        }
        /// <summary>
        /// 删除布局里的所有实体
        /// </summary>
        /// <returns></returns>
        public static bool delEntByLayOut()
        {

            // Erases everything in the current layout's block record; with the Model tab current,
            // that is model space.
            bool flag = true;
            using (DocumentLock docLock = CAcadDb.acDoc.LockDocument())
            {
                using (Transaction trans = CAcadDb.CurrentDB.TransactionManager.StartTransaction())
                {
                    LayoutManager layoutManager = LayoutManager.Current;
                    // 获得当前布局
                    Layout layout = trans.GetObject(layoutManager.GetLayoutId(layoutManager.CurrentLayout), OpenMode.ForWrite) as Layout;
                    //打开块表中块空间记录层,写权限
                    BlockTableRecord paperSpace = trans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite, false) as BlockTableRecord;
                    // Erasing inside this loop only flags entries, so nothing is removed from the
                    // record while it is being iterated.
                    foreach (ObjectId entId in paperSpace)
                    {
                        Entity entity = trans.GetObject(entId, OpenMode.ForRead) as Entity;
                        if (entity != null)
                        {
                            //添加对删除操作的容错处理：锁定图层上的实体不能以写方式打开，跳过它
                            try
                            {
                                // Reopening the same id ForWrite upgrades the entity already open
                                // in this transaction, so entity can then be erased. On a locked
                                // layer the upgrade throws, and that entity is skipped.
                                trans.GetObject(entId, OpenMode.ForWrite);
                                entity.Erase();
                            }
                            catch (System.Exception )
                            {
                                flag = false;
                            }

                        }
                        entity.Dispose();
                    }
                    // Committed whatever flag holds, so entities on unlocked layers are erased
                    // even when false is returned.
                    trans.Commit();
                }
            }
            return flag;

        }

        /// <summary>
        /// 获取实体的layer
        /// </summary>
        /// <param name="objid"></param>
        /// <returns></returns>
        public static string getLayByObjid(Document doc,ObjectId objid)
        {
            // Stays empty when the id cannot be opened or is not an entity, so the caller gets an
            // empty name on any failure.
            string layername = "";
            // No document lock is taken and the transaction is not committed, so it is aborted on
            // dispose; this method only reads.
            using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    Entity ent = (Entity)trans.GetObject(objid, OpenMode.ForRead);
                    layername = ent.Layer;
                    ent.Dispose();
                }
                catch (System.Exception )
                {


                }
            }
            return layername;
        }

        /// <summary>
        /// 获取实体的Extents
        /// </summary>
        /// <param name="objid"></param> 
        public static void getEntExt(ObjectId objid,ref Point3d minPt,ref Point3d maxPt)
        {
            // minPt and maxPt stay as the caller passed them when the id cannot be opened or the
            // entity has no extents; those values are the only sign of failure.
            using (Transaction trans = CAcadDb.CurrentDB.TransactionManager.StartTransaction())
            {
                try
                {
                    Entity ent = trans.GetObject(objid, OpenMode.ForRead) as Entity;
                    // GeometricExtents is the axis-aligned WCS box around the entity; for a line
                    // from (0,0,0) to (10,5,0), min is (0,0,0) and max is (10,5,0).
                    Extents3d ext = ent.GeometricExtents;
                    minPt = ext.MinPoint;
                    maxPt = ext.MaxPoint;
                    ent.Dispose();
                }
                catch (System.Exception )
                {


                }
            }
        }

    }
}
