/*
 * Reads and changes the layers of an AutoCAD drawing: it checks whether layers exist, gets and
 * sets the current layer, switches layers on, off, locked or frozen, reads and writes color,
 * lineweight and linetype, creates and deletes layers, and collects entities by layer. Most
 * methods lock the active document and do their work in one transaction that is committed at the
 * end. When a Database or Document argument is null, they fall back to the active document. Many
 * setters first call hasLay, which opens and commits its own short transaction before the main one
 * starts. A group of methods reads layer definitions from SQL tables through SQLHelper, takes the
 * LayerDesc column as the drawing layer name, and creates that layer with creatLay using the
 * stored color, linetype and width, the width converted by DoubleToLineW.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using AcEdPublicDll;
using ECADPubDll;

namespace AcEdPublicDll
{
    /// <summary>
    /// Every member is static and the class has no fields, so each call reads the drawing again and
    /// no state is carried from one call to the next; the only ordering between calls is the one
    /// the methods set up themselves, such as setCurLay thawing the layer before making it current.
    /// </summary>
    public class CAcadLayer
    {
        /// <summary> 
        /// 判断是否有某图层
        /// </summary> 
        /// <param name="acCurDb">提供数据库</param> 
        /// <param name="sLayerName">图层名</param> 
        /// <returns>bool值</returns> 
        public static bool hasLay(Database acCurDb, string sLayerName)
        {
            bool blnRes = false;
            // A null database selects the active document's database. The lock below is always
            // taken on the active document, even when the caller passes a different database. Many
            // setters call this method while already holding their own lock on the same document.
            if (acCurDb == null)
            {
                acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            }
            //在非模式对话框下时锁定文档
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction  acTran= acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    // Has tests the layer table for a record with this exact name. The transaction
                    // is committed although nothing changed, so the read-only transaction ends
                    // normally instead of being aborted on dispose.
                    blnRes = acLyrTbl.Has(sLayerName);
                    acTran.Commit();
                }
            }
            return blnRes;
        }
        /// <summary>
        /// GetCurLayName 的摘要说明
        /// 根据实体id判断实体所在的图层
        /// </summary>
        /// <param name="objid">实体objectId</param>
        /// <returns></returns>
        public static string GetlayByObj(ObjectId objid)
        {
            //用于存储图层名
            string strLayer = "";
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // The entity is opened through a transaction of CAcadDb.CurrentDB, not of the
                // active document's database, so objid has to belong to that database.
                using (Transaction myT = CAcadDb.CurrentDB.TransactionManager.StartTransaction())
                {
                    //获取存储的实体(一般设置为读状态)返回DBObject类型，然后通过as强制转换为指定类型
                    Entity ent = myT.GetObject(objid, OpenMode.ForRead) as Entity;
                    // If objid is not an entity, the as cast makes ent null and reading Layer
                    // throws a NullReferenceException, which reaches the caller.
                    strLayer = ent.Layer;
                    // The transaction is never committed, so leaving the using block aborts it.
                    // Only a read was made, so the drawing is unchanged and strLayer already holds
                    // the name.
                    ent.Dispose();
                }
            }
            //返回图层名
            return strLayer;
        }
        /// <summary> 
        /// 获得当前图层名 
        /// </summary> 
        /// <returns>图层名</returns> 
        public static string getCurrentLayName()
        {
            string sCurLay = "";
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acCurDb;
                acCurDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                ObjectId curLayId;
                LayerTableRecord curLay;
                // Clayer holds the ObjectId of the current layer's record, not its name, so the
                // record is opened in a transaction to read Name.
                curLayId = acCurDb.Clayer;
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    curLay = acTran.GetObject(curLayId, OpenMode.ForRead) as LayerTableRecord;
                    sCurLay = curLay.Name;
                    acTran.Commit();
                }
            }
            return sCurLay;
        }

        /// <summary> 
        /// 获得所有图层名 
        /// </summary> 
        /// <param name="acCurDb">提供数据库</param> 
        /// <returns>图层名字符串的List列表</returns> 
        public static IList<string> getAllLayName(Database acCurDb)
        {
            IList<string> getList = new List<string>();
            if (acCurDb == null)
            {
                acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            }
            //在非模式对话框下时锁定文档
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tranAll = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = tranAll.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    // Names are gathered in the layer table's own iteration order. The list is
                    // neither sorted nor de-duplicated, since a table cannot hold two records with
                    // the same name.
                    foreach (ObjectId layId in acLyrTbl)
                    {
                        LayerTableRecord Lay;
                        Lay = tranAll.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;
                        string sName = Lay.Name;
                        int idx = -1;
                        // Any name that contains 水印加密 anywhere is left out. For example, a table
                        // of "0", "Walls" and "x水印加密" returns ["0", "Walls"].
                        idx = sName.IndexOf("水印加密");//屏蔽水印加密图层
                        if (idx >= 0)
                            continue;
                        getList.Add(sName);
                    }
                    tranAll.Commit();
                }
            }
            return getList;
        }

        /// <summary>
        /// SetCurByNm 的摘要说明
        /// 根据图层名称将此图层设置为当前图层
        /// </summary>
        /// <param name="layName">指定的图层名</param>
        /// <returns></returns>
        public static bool setCurLay(string layName)
        {
            bool blnRes = false;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acCurDb;
                acCurDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                // An unknown name returns false and leaves the current layer unchanged. hasLay
                // runs its own committed transaction before the one below starts.
                if (hasLay(acCurDb, layName))
                {
                    using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyrTbl;
                        acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                        // A frozen layer cannot be made current, so the layer is thawed first. The
                        // thaw runs in its own transaction, nested inside this one and committed
                        // before Clayer is assigned.
                        setLayUnFrozen(layName);

                        // The indexer turns the name into the record's ObjectId, and assigning
                        // that id to Clayer makes the layer current.
                        acCurDb.Clayer = acLyrTbl[layName];

                        acTran.Commit();
                        blnRes = true;
                    }
                }
            }
            return blnRes;
        }

        /// <summary>
        /// SetEntLay 的摘要说明
        /// 将指定实体设置为对应的图层
        /// </summary>
        /// <param name="entId">指定的实体</param>
        /// <param name="layname">要设的图层名</param>
        /// <returns></returns>
        public static bool setEntLay(ObjectId entId, string layname)
        {
            bool blnRes = false;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acCurDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                // The entity is opened for write and its Layer property is set by name. This
                // method does not create the layer, so the name must already be in the layer
                // table. Any exception from the open or the assignment leaves before Commit and
                // reaches the caller, so true is returned only after a successful commit.
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    //获取处于写状态的实体
                    Entity ent = acTran.GetObject(entId, OpenMode.ForWrite) as Entity;

                    //设置相应的实体图层
                    ent.Layer = layname;
                    acTran.Commit();
                    blnRes = true;
                }
            }
            return blnRes;
        }

        /// <summary> 
        /// 设置所有图层的关闭状态。 
        /// 可用于去除一幅图中的某些图层显示。 
        /// 保留关键字"印章","水印" 
        /// </summary> 
        /// <param name="layAllArr">指定的图层数组</param> 
        /// <param name="bIsOff">置true则关闭</param> 
        /// <returns>bool值</returns> 
        public static bool setLayOffAll(IList<string> layAllArr, bool bIsOff)
        {
            bool bRes = false;
            Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTran = acDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    // The loop covers every record in the layer table, including the current
                    // layer. Names that contain 印章 or 水印 are passed over, so those layers keep
                    // whatever on/off state they had.
                    foreach (ObjectId layId in acLyrTbl)
                    {
                        LayerTableRecord Lay;
                        Lay = acTran.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;
                        if (Lay.Name.Contains("印章") || Lay.Name.Contains("水印"))//屏蔽印章、水印
                            continue;
                        // The record was opened for read. UpgradeOpen switches it to write so
                        // IsOff can be set; skipped records are never upgraded.
                        Lay.UpgradeOpen();
                        Lay.IsOff = bIsOff;
                    }
                    acTran.Commit();
                    bRes = true;
                }
            }
            return bRes;
        }
        /// <summary>
        /// 关闭图形中所有的红面线
        /// </summary>
        /// <param name="isOff">false打开，true关闭</param>
        /// <returns></returns>
        public static bool setLayOffHM(bool isOff)
        {
            bool blnRes = false;
            Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTran = acDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    foreach (ObjectId layId in acLyrTbl)
                    {
                        LayerTableRecord Lay;
                        Lay = acTran.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;
                        // This is a substring test, so "HM-1" and "A-HM-2" both match, while
                        // "hm-1" does not because Contains is case-sensitive. All matching layers
                        // get the same isOff value.
                        if (Lay.Name.Contains("HM-"))
                        {
                            Lay.UpgradeOpen();
                            Lay.IsOff = isOff;
                        }
                        
                    }
                    acTran.Commit();
                    blnRes = true;
                }
            }
            return blnRes;
        }

        /// <summary>
        /// 设置指定图层为关闭状态。
        /// 不能关闭"印章"和"水印"
        /// </summary>
        /// <param name="layNmae">要关闭的图层名。</param>
        /// <returns></returns>
        public static bool setLayOff(string layNmae)
        {
            // Protected names are refused before the database is touched and return false. A null
            // name throws here at Contains.
            if (layNmae.Contains("印章") || layNmae.Contains("水印"))//屏蔽印章、水印
                return false;
            bool bRes = false;
            Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = acDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = trans.GetObject(acDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    // A name missing from the table skips the change, but the transaction is still
                    // committed and true is returned. true therefore means "not a protected name",
                    // not "a layer was turned off".
                    if (acLyrTbl.Has(layNmae))
                    {
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = trans.GetObject(acLyrTbl[layNmae], OpenMode.ForWrite) as LayerTableRecord;
                        acLyrTblRec.IsOff = true;
                    }
                    trans.Commit();
                    bRes = true;
                }
            }
            return bRes;
        }
        /// <summary> 
        /// 取得开启图层 
        /// </summary> 
        /// <param name="acCurDb">提供数据库</param> 
        /// <returns>图层名字符串的List列表</returns> 
        public static List<string> getLayIsOn(Database acCurDb)
        {
            List<string> onLayerList = new List<string>();
            if (acCurDb == null)
            {
                acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            }
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    foreach (ObjectId layId in acLyrTbl)
                    {
                        LayerTableRecord lay;
                        lay = acTran.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;
                        string sName = lay.Name;
                        // IsOff is tested alone. A frozen layer whose IsOff is false is still
                        // listed as on.
                        if (!lay.IsOff)
                            onLayerList.Add(sName);
                    }
                    acTran.Commit();
                }
            }
            return onLayerList;
        }
        /// <summary> 
        /// 取得关闭图层
        /// </summary> 
        /// <param name="acCurDb">提供数据库</param> 
        /// <returns>图层名字符串的List列表</returns> 
        public static List<string> getLayIsOff(Database acCurDb)
        {
            List<string> offLayerList = new List<string>();
            if (acCurDb == null)
            {
                acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            }
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = tran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    foreach (ObjectId layId in acLyrTbl)
                    {
                        LayerTableRecord Lay;
                        Lay = tran.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;

                        string sName = Lay.Name;
                        // Mirror of getLayIsOn. It uses the same table order and also ignores the
                        // frozen state, so the two lists together hold every layer name exactly
                        // once.
                        if (Lay.IsOff)
                            offLayerList.Add(sName);
                    }
                    tran.Commit();
                }
            }
            return offLayerList;
        }
        /// <summary> 
        /// 设置指定图层为开启状态。 
        /// 可用于显示一幅图中的某些图层。 
        /// </summary> 
        /// <param name="strLayArr">指定的图层数组</param> 
        /// <returns></returns> 
        public static bool setLayOn(IList<string> strLayArr)
        {
            bool bRes = false;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
                using (Transaction trans = acDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = trans.GetObject(acDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    for (int i = 0; i < strLayArr.Count; i++)
                    {
                        string sLayerName = strLayArr[i];
                        // Names not in the table are skipped silently. A name listed twice is
                        // simply switched on twice.
                        bool bCanName = acLyrTbl.Has(sLayerName);
                        if (bCanName == false)
                            continue;
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = trans.GetObject(acLyrTbl[sLayerName], OpenMode.ForWrite) as LayerTableRecord;

                        acLyrTbl.UpgradeOpen();
                        acLyrTblRec.IsOff = false;
                    }
                    trans.Commit();
                    // true is returned once the loop completes, even if no name in strLayArr
                    // matched a layer.
                    bRes = true;
                }
            }
            return bRes;
        }


        /// <summary> 
        /// 设置指定图层为开启状态。 
        /// 可用于显示一幅图中的某些图层。 
        /// </summary> 
        /// <param name="layNmae">LayerName</param> 
        /// <returns></returns> 
        public static bool setLayOn(string  layNmae)
        {
            bool bRes = false;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
                // Unlike the list overload, a missing layer returns false here. The record is
                // opened for write straight from the indexer's id.
                if (hasLay(acDb, layNmae))
                {
                    using (Transaction trans = acDb.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyrTbl;
                        acLyrTbl = trans.GetObject(acDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = trans.GetObject(acLyrTbl[layNmae], OpenMode.ForWrite) as LayerTableRecord;

                        acLyrTbl.UpgradeOpen();
                        acLyrTblRec.IsOff = false;
                        trans.Commit();
                        bRes = true;
                    }
                }
            }
            return bRes;
        }

        /// <summary> 
        /// 设置锁住图层
        /// </summary> 
        /// <param name="layNmae">LayerName</param> 
        /// <returns></returns> 
        public static bool setLayLock(string layNmae)
        {
            bool bRes = false;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
                // Same pattern as setLayOn: hasLay guards the open, and a missing name returns
                // false. Any exception from the IsLocked setter leaves before Commit and reaches
                // the caller.
                if (hasLay(acDb, layNmae))
                {
                    using (Transaction trans = acDb.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyrTbl;
                        acLyrTbl = trans.GetObject(acDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = trans.GetObject(acLyrTbl[layNmae], OpenMode.ForWrite) as LayerTableRecord;

                        acLyrTbl.UpgradeOpen();
                        acLyrTblRec.IsLocked = true;
                        trans.Commit();
                        bRes = true;
                    }
                }
            }
            return bRes;
        }
        /// <summary> 
        /// 设置指定图层为解锁状态。 
        /// </summary> 
        /// <param name="layNmae">LayerName</param> 
        /// <returns></returns> 
        public static bool setLayUnLock(string  layNmae)
        {
            bool bRes = false;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
                // Counterpart of setLayLock. It only clears IsLocked and does not touch the on/off
                // or frozen state.
                if (hasLay(acDb, layNmae))
                {
                    using (Transaction trans = acDb.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyrTbl;
                        acLyrTbl = trans.GetObject(acDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = trans.GetObject(acLyrTbl[layNmae], OpenMode.ForWrite) as LayerTableRecord;

                        acLyrTbl.UpgradeOpen();
                        acLyrTblRec.IsLocked = false;
                        trans.Commit();
                        bRes = true;
                    }
                }
            }
            return bRes;
        }
        /// <summary>
        /// 冻结图层
        /// </summary>
        /// <param name="layNmae"></param>
        /// <returns></returns>
        public static bool setLayFrozen(string layNmae)
        {
            bool bRes = false;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
                // Nothing here catches exceptions, so a failure from the IsFrozen setter
                // propagates before Commit and the change is rolled back. setLayUnFrozen, by
                // contrast, swallows such failures.
                if (hasLay(acDb, layNmae))
                {
                    using (Transaction tran= acDb.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyrTbl;
                        acLyrTbl = tran.GetObject(acDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = tran.GetObject(acLyrTbl[layNmae], OpenMode.ForWrite) as LayerTableRecord;

                        acLyrTbl.UpgradeOpen();
                        acLyrTblRec.IsFrozen = true;
                        tran.Commit();
                        bRes = true;
                    }
                }
            }
            return bRes;
        }

        /// <summary>
        /// 恢复冻结
        /// </summary>
        /// <param name="layNmae"></param>
        /// <returns></returns>
        public static bool setLayUnFrozen(string layNmae)
        {
            bool bRes = false;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
                if (hasLay(acDb, layNmae))
                {
                    using (Transaction tran = acDb.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyrTbl;
                        acLyrTbl = tran.GetObject(acDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = tran.GetObject(acLyrTbl[layNmae], OpenMode.ForWrite) as LayerTableRecord;
                        // Any exception from UpgradeOpen or from the IsFrozen setter is swallowed.
                        // The transaction still commits and true is returned, so true here means
                        // only that the layer exists.
                        try
                        {
                            acLyrTbl.UpgradeOpen();
                            acLyrTblRec.IsFrozen = false;
                        }
                        catch
                        {
                        }
                        
                        tran.Commit();
                        bRes = true;
                    }
                }
            }
            return bRes;
        }
        /// <summary> 
        /// 获取非”水印“的所有图层标号
        /// </summary> 
        /// <param name="db">提供数据库</param> 
        /// <returns>图层ObjectId列表</returns> 
        public static List<ObjectId> GetAllLayerObjectIds(Database db)
        {
            List<ObjectId> objectList = new List<ObjectId>();


            if (db == null)
            {
                db = Application.DocumentManager.MdiActiveDocument.Database;
            }
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tran = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        LayerTable acLyrTbl;
                        // ObjectId.GetObject opens the table through the database's top
                        // transaction, which is the one just started. The records are then opened
                        // through tran explicitly.
                        acLyrTbl = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);

                        foreach (ObjectId layId in acLyrTbl)
                        {
                            LayerTableRecord Lay;
                            Lay = tran.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;
                            string sName = Lay.Name;
                            int idx = -1;
                            // The same 水印加密 substring filter as getAllLayName, so both methods
                            // exclude the same layers. This one returns ids in table order instead
                            // of names.
                            idx = sName.IndexOf("水印加密");//屏蔽水印加密图层
                            if (idx >= 0)
                                continue;
                            objectList.Add(layId);
                        }
                        tran.Commit();
                    }
                    catch (System.Exception)
                    {
                        // On any exception the transaction is aborted and the exception is not
                        // passed on. The caller receives the ids collected before the failure,
                        // possibly an empty list.
                        tran.Abort();
                    }
                    finally
                    {
                        tran.Dispose();
                    }
                }
            }
            return objectList;
        }
        /// <summary>
        /// DeleteL 的摘要说明
        /// 删除指定的图层
        /// </summary>
        /// <param name="layName">删除的图层名</param>
        /// <returns></returns>
        public static bool delLay(string layName)
        {
            bool blnRes = false;
            // The work is done on CAcadDb.CurrentDB, while the lock is taken on the active
            // document. Messages go to the active document's editor.
            Database acCurDb = CAcadDb.CurrentDB;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    //以可写方式打开图层表
                    LayerTable acLyrTbl;
                    // The layer table is opened for write up front, although the erasure below is
                    // done on the record itself.
                    acLyrTbl = (LayerTable)acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForWrite);

                    //以可读方式打开当前图层记录，因为不能删除当前图层
                    LayerTableRecord layerRecord = (LayerTableRecord)acTran.GetObject(acCurDb.Clayer, OpenMode.ForRead);

                    //判断图层记录名是否为当前图层
                    if (layerRecord.Name.ToLower() == layName.ToLower())
                        Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n不能删除当前层");
                    else
                    {
                        //判断图层表中是否存在指定的图层
                        if (acLyrTbl.Has(layName))
                        {
                            //打开指定的图层
                            delLayAllEnt(layName);
                            // By this point delLayAllEnt has erased every entity on this layer, in
                            // every block table record, in its own transaction started and
                            // committed inside this one. That removes the references Purge would
                            // otherwise find.
                            ObjectId layerId = ObjectId.Null;
                            // The indexer can return the id of a record that was erased earlier in
                            // the session. In that case the loop searches the non-erased records
                            // for one whose trimmed name equals the trimmed layName; if none
                            // matches, layerId stays ObjectId.Null.
                            ObjectId layerExitId = acLyrTbl[layName];
                            //如果图层已经被删除但未提交，则需要重新打开该图层记录
                            if (layerExitId.IsErased)
                            {
                                foreach (ObjectId layId in acLyrTbl)
                                {
                                    if (!layId.IsErased)
                                    {
                                        LayerTableRecord Lay;
                                        Lay = acTran.TransactionManager.TopTransaction.GetObject(layId, OpenMode.ForWrite, false) as LayerTableRecord;
                                        if (Lay.Name.Trim() == layName.Trim())
                                        {
                                            layerId = layId;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                layerId = layerExitId;
                            }
                            LayerTableRecord acLyrTblRec;
                            // When the erased-record search found nothing, layerId is still Null
                            // and this GetObject throws, so the whole transaction is rolled back.
                            acLyrTblRec = (LayerTableRecord)acTran.GetObject(layerId, OpenMode.ForWrite);


                            // Purge removes from ids every object that is still referenced. An
                            // empty collection afterwards means the layer is still in use, for
                            // example by entities that delLayAllEnt could not reach; in that case
                            // a message is written instead of erasing.
                            ObjectIdCollection ids = new ObjectIdCollection();
                            ids.Add(acLyrTblRec.ObjectId);
                            acCurDb.Purge(ids);
                            if (ids.Count == 0)
                                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n不能删除包含对象的图层");
                            else
                            {
                                acLyrTblRec.Erase();
                                blnRes = true;
                            }
                        }
                        else
                            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n没有此图层:" + layName);
                    }
                    // Commit runs on every branch, including refusal, a missing layer and a failed
                    // Purge. The entity erasures made by delLayAllEnt are kept even when the layer
                    // record itself stays.
                    acTran.Commit();
                }
            }
            return blnRes;
        }

        /// <summary>
        /// GetLayEnt 的摘要说明
        /// 返回图层上的所有实体
        /// </summary>
        /// <param name="layName">图层名</param>
        /// <param name="doc">Document类型变量</param>
        /// <returns>实体列表</returns>
        public static ObjectIdCollection getLayEnt(string layName, Document doc)
        {
            if (doc == null)
            {
                doc = Application.DocumentManager.MdiActiveDocument;
            }
            // Forwards to the Database overload, which matches layers by substring, not by exact
            // name.
            return getLayEnt(doc.Database, layName);
        }

        /// <summary>
        /// GetLayEnt 的摘要说明
        /// 返回图层上的所有实体
        /// </summary>
        /// <param name="db">Database类型变量</param>
        /// <param name="layName">图层名</param>
        /// <param name="entType">实体类型说明，Curve和Text</param>
        /// <returns>实体列表</returns>
        public static ObjectIdCollection getLayEnt(Database db, string layName, string entType)
        {
            ObjectIdCollection objIdTblRecRes = new ObjectIdCollection();

            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                if (db == null)
                    db = Application.DocumentManager.MdiActiveDocument.Database;
                using (Transaction acTran = db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = acTran.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTran.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    // Only model space is scanned. Entities in paper-space layouts or inside block
                    // definitions are not returned.
                    foreach (ObjectId objId in acBlkTblRec)
                    {
                        Entity ent;
                        ent = acTran.GetObject(objId, OpenMode.ForRead) as Entity;
                        // Contains makes this a substring match: layName "A" selects entities on
                        // "A", "A-Wall" and "DATA". An empty layName selects every model-space
                        // entity.
                        if (ent.Layer.ToString().Contains(layName))
                        {
                            // entType is compared after ToUpper, so "text" and "Text" both work.
                            // Any value other than TEXT or CURVE adds nothing, and the result is
                            // empty.
                            if (entType.ToUpper() == "TEXT")
                            {
                                if (ent is DBText == true)
                                    objIdTblRecRes.Add(objId);
                            }
                            else if (entType.ToUpper() == "CURVE")
                            {
                                if (ent is Curve == true)
                                    objIdTblRecRes.Add(objId);
                            }
                        }
                    }
                    acTran.Commit();
                }
            }
            return objIdTblRecRes;
        }

        /// <summary>
        /// GetLayEnt 的摘要说明
        /// 返回图层上的所有实体
        /// </summary>
        /// <param name="db">Database类型变量</param>
        /// <param name="layName">图层名</param>
        /// <returns>实体列表</returns>
        public static ObjectIdCollection getLayEnt(Database db, string layName)
        {
            ObjectIdCollection objIdTblRecRes = new ObjectIdCollection();
            // An empty name returns an empty collection at once. Without this exit the substring
            // test below would match every entity in model space.
            if (layName == "") return objIdTblRecRes;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                if (db == null)
                    db = Application.DocumentManager.MdiActiveDocument.Database;
                using (Transaction acTran = db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = acTran.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTran.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    foreach (ObjectId objId in acBlkTblRec)
                    {
                        Entity ent;
                        ent = acTran.GetObject(objId, OpenMode.ForRead) as Entity;
                        if (ent.Layer.ToString().Contains(layName))
                        {
                            objIdTblRecRes.Add(objId);
                        }
                    }
                    acTran.Commit();
                }
            }
            return objIdTblRecRes;
        }

        /// <summary>
        /// GetLayEnt 的摘要说明
        /// 返回图层集上的所有实体
        /// </summary>
        /// <param name="layersCnName">图层名集合</param>
        /// <returns>实体列表</returns>
        public static ObjectIdCollection getLayEnt(List<string> layersCnName)
        {
            ObjectIdCollection objIdTblRecRes = new ObjectIdCollection();

            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl;
                    // The block table id comes from HostApplicationServices.WorkingDatabase, while
                    // the transaction belongs to the active document's database. The scan relies
                    // on both being the same drawing.
                    acBlkTbl = acTran.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead) as BlockTable;

                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTran.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;



                    foreach (ObjectId objId in acBlkTblRec)
                    {
                        Entity ent;
                        ent = acTran.GetObject(objId, OpenMode.ForRead) as Entity;

                        string cnLayName = ent.Layer.ToString();

                        // List.Contains compares whole strings with ordinal, case-sensitive
                        // equality. Here "A" matches only layer "A", unlike the substring
                        // overloads.
                        if (layersCnName.Contains(cnLayName))
                        {
                            objIdTblRecRes.Add(objId);
                        }
                    }
                    acTran.Commit();
                }
            }
            return objIdTblRecRes;
        }
        /// <summary>
        /// 获取排序表存在的实体
        /// </summary>
        /// <param name="dt">排序表</param>
        /// <returns></returns>
        public static ObjectIdCollection GetEntryColl(DataTable dt)
        {
            ObjectIdCollection entryColl = new ObjectIdCollection();
            // A null or row-less table gives an empty result. Each row must have a LayerDesc
            // column; DBNull values become "" through ToString.
            if (dt != null && dt.Rows.Count > 0)
            {
                IList<string> layerList = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    layerList.Add(row["LayerDesc"].ToString());
                }
                foreach (string strLayName in layerList)
                {
                    // Each name goes through the selection-filter overload getLayEnt(string), not
                    // the model-space scans above. Null ids are dropped before adding.
                    ObjectIdCollection objColl = CAcadLayer.getLayEnt(strLayName);
                    foreach (ObjectId objId in objColl)
                    {
                        if (!objId.IsNull)
                        {
                            entryColl.Add(objId);
                        }
                    }
                }
            }
            return entryColl;
        }

        /// <summary>
        /// 获取排序表存在的矢量外延线实体
        /// </summary>
        /// <param name="dt">排序表</param>
        /// <returns></returns>
        public static ObjectIdCollection GetEntryCollEX(DataTable dt)
        {
            ObjectIdCollection entryColl = new ObjectIdCollection();
            if (dt != null && dt.Rows.Count > 0)
            {
                IList<string> layerList = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    // Same flow as GetEntryColl, but layer names come from the LayMemo column
                    // instead of LayerDesc.
                    layerList.Add(row["LayMemo"].ToString());
                }
                foreach (string strLayName in layerList)
                {
                    ObjectIdCollection objColl = CAcadLayer.getLayEnt(strLayName);
                    foreach (ObjectId objId in objColl)
                    {
                        if (!objId.IsNull)
                        {
                            entryColl.Add(objId);
                        }
                    }
                }
            }
            return entryColl;
        }
        /// <summary>
        /// 获取排序表存在的实体（指定扩展线key,value）
        /// </summary>
        /// <param name="dt">排序表</param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ObjectIdCollection GetEntryColl(DataTable dt, string key, string value)
        {
            ObjectIdCollection entryColl = new ObjectIdCollection();
            if (dt != null && dt.Rows.Count > 0)
            {
                IList<string> layerList = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    layerList.Add(row["LayerDesc"].ToString());
                }
                foreach (string strLayName in layerList)
                {
                    ObjectIdCollection objColl = CAcadLayer.getLayEnt(strLayName);
                    foreach (ObjectId objId in objColl)
                    {
                        // The stored value is trimmed as a whole and then split on commas, and
                        // each element must equal value exactly. For example, "1, 2,3" gives ["1",
                        // " 2", "3"], so value "2" does not match " 2".
                        string[] para = CAcadXdata.GetProVal(objId, key).Trim().Split(',');
                        bool isHav = false;
                        for (int i = 0; i < para.Length; i++)
                        {
                            if (para[i] == value)
                            {
                                isHav = true;
                            }
                        }
                        if (!objId.IsNull & isHav)
                        {
                            entryColl.Add(objId);
                        }
                    }
                }
            }
            return entryColl;
        }

        /// <summary>
        /// GetLayEnt 的摘要说明
        /// 返回图层上的所有实体
        /// </summary>
        /// <param name="layName">图层名</param>
        /// <returns>实体列表</returns>
        public static ObjectIdCollection getLayEnt(string layName)
        {
            TypedValue[] acTypValAr = new TypedValue[1];
            // A one-entry filter on DxfCode.LayerName restricts the selection to the given layer.
            // The result set is whatever CAcadGet.getDbObjCollection returns for that filter with
            // the active editor.
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, layName), 0);
            SelectionFilter filter = new SelectionFilter(acTypValAr);
            return CAcadGet.getDbObjCollection(Application.DocumentManager.MdiActiveDocument.Editor, filter);
        }

        /// <summary>
        /// 删除指定图层上的所有实体
        /// </summary>
        /// <param name="layName">图层名</param>
        /// <returns></returns>
        public static bool delLayAllEnt(string layName)
        {
            bool blnRes = false;
            Database acCurDb = CAcadDb.CurrentDB;
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    //以可写方式打开块表
                    BlockTable acBLockTbl;
                    // Both tables are opened for write because the loop below opens every block
                    // table record for write.
                    acBLockTbl = (BlockTable)acTran.GetObject(acCurDb.BlockTableId, OpenMode.ForWrite);

                    //以可写方式打开图层表
                    LayerTable acLyrTbl;
                    acLyrTbl = (LayerTable)acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForWrite);
                    //判断图层表中是否存在指定的图层
                    if (layName != "" && acLyrTbl.Has(layName))
                    {
                        //打开指定的图层
                        ObjectId layerId = ObjectId.Null;
                        // The same erased-record resolution as in delLay: an erased id from the
                        // indexer is replaced by a live record with the same trimmed name. An
                        // empty or missing name skips all work and returns false.
                        ObjectId layerExitId = acLyrTbl[layName];
                        //如果图层已经被删除但未提交，则需要重新打开该图层记录
                        if (layerExitId.IsErased)
                        {
                            foreach (ObjectId layId in acLyrTbl)
                            {
                                if (!layId.IsErased)
                                {
                                    LayerTableRecord Lay;
                                    Lay = acTran.TransactionManager.TopTransaction.GetObject(layId, OpenMode.ForWrite, false) as LayerTableRecord;
                                    if (Lay.Name.Trim() == layName.Trim())
                                    {
                                        layerId = layId;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            layerId = layerExitId;
                        }
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = (LayerTableRecord)acTran.GetObject(layerId, OpenMode.ForWrite);

                        // Every block table record is visited, including model space, paper-space
                        // layouts and block definitions. Entities on this layer inside a block
                        // definition are erased as well.
                        foreach (ObjectId blkId in acBLockTbl)
                        {
                            //打开块表记录以删除图层上的实体
                            BlockTableRecord blkTbl;
                            blkTbl = (BlockTableRecord)acTran.GetObject(blkId, OpenMode.ForWrite);

                            //判断每一个实体的图层ID是否指定图层的ID，如果是则删除
                            foreach (ObjectId entId in blkTbl)
                            {
                                Entity ent = acTran.GetObject(entId, OpenMode.ForRead) as Entity;
                                if (ent != null)
                                {
                                    // Entities are matched by LayerId against the resolved record,
                                    // so this is an exact match, not a name substring. blnRes
                                    // becomes true once at least one entity is erased.
                                    if (ent.LayerId == acLyrTblRec.ObjectId)
                                    {
                                        ent.UpgradeOpen();
                                        ent.Erase();
                                        blnRes = true;
                                    }
                                }
                            }
                        }
                    }
                    acTran.Commit();
                }
            }
            return blnRes;
        }

        /// <summary>
        /// 移除图层上的实体
        /// </summary>
        /// <param name="layerName">图层名称</param>
        public static void RemoveLayersEntity(string layerName)
        {
            // The ids to test come from CAcadDb.itorDb and are gathered before the lock and the
            // transaction below start.
            ObjectIdCollection objIds = CAcadDb.itorDb(Application.DocumentManager.MdiActiveDocument);
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tran = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                {
                    try
                    {
                        foreach (ObjectId objId in objIds)
                        {
                            Entity objEnt = tran.GetObject(objId, OpenMode.ForRead) as Entity;
                            // A substring test on the layer name, so "A" also removes entities on
                            // "A-Wall". An empty layerName matches and erases every entity in the
                            // list.
                            if (objEnt != null && objEnt.Layer.ToString().Contains(layerName))
                            {
                                objEnt.UpgradeOpen();
                                objEnt.Erase();                            }
                            objEnt?.Dispose();
                        }

                        // Any exception is caught without a Commit. Disposing the transaction then
                        // rolls back every erasure made in this call, and the caller is not told.
                        tran.Commit();
                    }
                    catch (System.Exception)
                    {
                    }
                    
                  
                }
            }
        }
        
        /// <summary> 
        /// 装入指定的线型。 
        /// 不能装入"ByLayer"和"ByBlock"这两种线型名。 
        /// </summary> 
        /// <param name="acCurDb">提供数据库</param> 
        /// <param name="lineFileName">加载的线型文件名，如果为空串("")，则为指定的特殊线型</param> 
        /// <param name="sLineTypName">指定的线型名</param> 
        /// <returns>调入的线型名</returns> 
        public static ObjectId loadLineType(Database acCurDb, string lineFileName, string sLineTypName)
        {
            ObjectId lineTypeId = new ObjectId();
            Document acActiveDoc = null;
            if (acCurDb == null)
            {
                acActiveDoc = Application.DocumentManager.MdiActiveDocument;
                acCurDb = acActiveDoc.Database;
            }
            // No document lock is taken here. Callers such as creatLay and setLayLineTypeStr
            // already hold one when they call in.
            using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
            {
                LinetypeTable acLinTbl;
                acLinTbl = acTran.GetObject(acCurDb.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                if (sLineTypName == "")
                {
                    sLineTypName = "Continuous";
                }
                // Empty arguments fall back to "Continuous" and to acad.lin, so loadLineType(db,
                // "", "") returns the Continuous linetype id.
                if (lineFileName == "") lineFileName = "acad.lin";
                if (!acLinTbl.Has(sLineTypName))
                {
                    //调入指定的线型
                    try
                    {
                        // LoadLineTypeFile adds the record to the table that is already open, so
                        // the indexer finds it right after the load.
                        acCurDb.LoadLineTypeFile(sLineTypName, lineFileName);
                        lineTypeId = acLinTbl[sLineTypName];
                    }
                    catch (System.Exception)
                    {
                        // If loading throws, for example because the name is not in the file, the
                        // Continuous linetype is returned instead. Callers therefore get a valid
                        // id and no exception for an unknown name.
                        lineTypeId = acLinTbl["Continuous"];
                    }

                }
                else
                {
                    lineTypeId = acLinTbl[sLineTypName];
                }
                acTran.Commit();
            }
            return lineTypeId;
        }

        /// <summary> 
        /// 创建图层。 
        /// </summary> 
        /// <param name="acCurDb">提供数据库</param> 
        /// <param name="sLayerName">图层名</param> 
        /// <param name="iColorIndex">颜色值，用ColorIndex表示，0-256</param> 
        /// <param name="strLineType">线型名</param> 
        /// <param name="eLineW">线宽大小</param> 
        /// <returns>bool值</returns> 
        public static bool creatLay(Database acCurDb, string sLayerName, int iColorIndex, string strLineType, LineWeight eLineW)
        {
            bool bRes = false;
            ObjectId newId;//用于保存新创建的图层id   
            newId = new ObjectId();
            // A null or empty name returns false before any lock or transaction is taken.
            if (string.IsNullOrEmpty(sLayerName))
            {
                return false;
            }
            // The lock is taken on CAcadDb.acDoc, while a null acCurDb becomes CAcadDb.CurrentDB.
            Document acActiveDoc = CAcadDb.acDoc;
            if (acCurDb == null)
            {
                acActiveDoc = CAcadDb.acDoc;
                acCurDb = CAcadDb.CurrentDB;
            }
            //在非模式对话框下时锁定文档
            using (acActiveDoc.LockDocument())
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    // An existing layer is left untouched, and true is still returned, so none of
                    // the given properties are applied to it.
                    if (!acLyrTbl.Has(sLayerName))
                    {
                        LayerTableRecord acLyrTblRec = new LayerTableRecord();
                        acLyrTblRec.Name = sLayerName;
                        // A negative index leaves the new record's color unset. Any index from 0
                        // up is cast to short and used as an AutoCAD Color Index; for example, 1
                        // gives ACI 1.
                        if (iColorIndex >= 0)
                            acLyrTblRec.Color = Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)iColorIndex);
                        try
                        {
                            // ByLineWeightDefault is the lowest LineWeight member (-3), so ByBlock
                            // and ByLayer also pass this test. If the setter rejects a value, the
                            // catch leaves the lineweight unset and creation goes on.
                            if (eLineW > LineWeight.ByLineWeightDefault)
                                acLyrTblRec.LineWeight = eLineW;
                        }
                        catch (System.Exception)
                        { }
                        // A non-empty name is resolved through loadLineType in a nested
                        // transaction on the same database. An unknown name ends up as Continuous
                        // rather than causing a failure.
                        if (strLineType != "")
                        {
                            acLyrTblRec.LinetypeObjectId = loadLineType(acCurDb, "", strLineType);

                        }
                        acLyrTbl.UpgradeOpen();//升级为写状态
                        newId = acLyrTbl.Add(acLyrTblRec);//添加到图层表中

                        // Add gives the record its id in the table, and AddNewlyCreatedDBObject
                        // then hands the new record to the transaction so it is committed with it.
                        // Add has to come first.
                        acTran.AddNewlyCreatedDBObject(acLyrTblRec, true);
                    }
                    acTran.Commit();
                    bRes = true;
                }
            }
            return bRes;
        }
        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="acCurDb"></param>
        /// <param name="sLayerName"></param>
        /// <returns></returns>
        public static bool creaLay(Database acCurDb, string sLayerName)
        {
            // Default values: color 7, no linetype (so loadLineType is skipped), and LineWeight000
            // as the lineweight.
            return creatLay(acCurDb, sLayerName, 7, "", LineWeight.LineWeight000);
        }

        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="acCurDb"></param>
        /// <param name="sLayerName"></param>
        /// <param name="iColorIndex"></param>
        /// <returns></returns>
        public static bool creaLay(Database acCurDb, string sLayerName, int iColorIndex)
        {
            return creatLay(acCurDb, sLayerName, iColorIndex, "", LineWeight.LineWeight000);
        }

        /// <summary> 
        /// 创建图层。 
        /// </summary> 
        /// <param name="acCurDb">提供数据库</param> 
        /// <param name="sLayerName">图层名</param> 
        /// <param name="color">颜色</param> 
        /// <returns>bool值</returns> 
        public static bool creaLay(Database acCurDb, string sLayerName, Color color)
        {
            bool bRes = false;
            ObjectId newId;//用于保存新创建的图层id    
            newId = new ObjectId();
            if (string.IsNullOrEmpty(sLayerName))
            {
                return false;
            }
            Document acActiveDoc = CAcadDb.acDoc;
            if (acCurDb == null)
            {
                acActiveDoc = CAcadDb.acDoc;
                acCurDb = CAcadDb.CurrentDB;
            }
            //在非模式对话框下时锁定文档
            using (acActiveDoc.LockDocument())
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    if (!acLyrTbl.Has(sLayerName))
                    {
                        LayerTableRecord acLyrTblRec = new LayerTableRecord();
                        acLyrTblRec.Name = sLayerName;
                        // This overload assigns the Color object as given, which allows colors
                        // that are not an ACI index. It sets no linetype or lineweight, and like
                        // creatLay it returns true for an existing layer without changing it.
                        acLyrTblRec.Color = color;
                        acLyrTbl.UpgradeOpen();//升级为写状态
                        newId = acLyrTbl.Add(acLyrTblRec);//添加到图层表中
                        acTran.AddNewlyCreatedDBObject(acLyrTblRec, true);
                    }
                    acTran.Commit();
                    bRes = true;
                }
            }
            return bRes;
        }

        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="acCurDb"></param>
        /// <param name="sLayerName"></param>
        /// <param name="iColorIndex"></param>
        /// <param name="strLineType"></param>
        /// <returns></returns>
        public static bool creaLay(Database acCurDb, string sLayerName, int iColorIndex, string strLineType)
        {
            return creatLay(acCurDb, sLayerName, iColorIndex, strLineType, LineWeight.LineWeight000);
        }

        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="acCurDb"></param>
        /// <param name="sLayerName"></param>
        /// <param name="iColorIndex"></param>
        /// <param name="lineW"></param>
        /// <returns></returns>
        public static bool creaLay(Database acCurDb, string sLayerName, int iColorIndex, LineWeight lineW)
        {
            //创建图层
            return creatLay(acCurDb, sLayerName, iColorIndex, "", lineW);
        }
        /// <summary>
        /// getLayColor 的摘要说明
        /// 返回图层颜色
        /// </summary>
        /// <param name="layName">图层名</param>
        /// <returns>图层的颜色值</returns>
        public static int getLayColor(string layName)
        {
            int iRes = -1;
            Database acCurDb;
            acCurDb = Application.DocumentManager.MdiActiveDocument.Database;


            // A missing layer returns -1. hasLay runs before the lock, and the lock is then taken
            // on CAcadDb.acDoc.
            if (hasLay(acCurDb, layName))//判断有没有此图层
            {
                using (CAcadDb.acDoc.LockDocument())
                {
                    using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                    {
                        //以读方式打开图层表
                        LayerTable acLyrTbl;
                        acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                        //以写方式打开图层层表记录
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = acTran.GetObject(acLyrTbl[layName], OpenMode.ForWrite) as LayerTableRecord;


                        acLyrTbl.UpgradeOpen();//升级为写状态
                        Color acLyrColor = acLyrTblRec.Color;//获取图层的颜色
                        // ColorIndex is read from the layer's Color. For a layer created by
                        // creatLay with index 3, this returns 3.
                        iRes = acLyrColor.ColorIndex;//返回图层的颜色值
                        acTran.Commit();
                    }
                }
            }
            return iRes;
        }
        /// <summary>
        /// SetLayColor 的摘要说明
        /// 设置图层颜色
        /// </summary>
        /// <param name="layName">图层名</param>
        /// <param name="iColorIndex">颜色值</param>
        /// <returns>bool值</returns>
        public static bool setLayColor(string layName, int iColorIndex)
        {
            bool bRes = false;
            //锁定文档
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
            Database acCurDb;
            acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            if (hasLay(acCurDb, layName))
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord acLyrTblRec;
                    acLyrTblRec = acTran.GetObject(acLyrTbl[layName], OpenMode.ForWrite) as LayerTableRecord;

                    acLyrTbl.UpgradeOpen();//升级为写状态
                    // The index is cast to short and applied as an ACI color. Any exception from
                    // FromColorIndex or from the setter leaves before Commit and reaches the
                    // caller.
                    Color acLyrColor = Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)iColorIndex);
                    acLyrTblRec.Color = acLyrColor;//设置图层的颜色
                    iColorIndex = acLyrColor.ColorIndex;//返回当前颜色
                    acTran.Commit();
                    bRes = true;
                }
            }
            }
            return bRes;
        }

        /// <summary> 
        /// 取得图层线宽 
        /// </summary> 
        /// <param name="layName">指定的图层</param> 
        /// <returns>指定图层的线宽大小</returns> 
        public static double getLayLineW(string layName)
        {
            double dblWid = -1;
            //锁定文档
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
            Database acCurDb;
            acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            if (hasLay(acCurDb, layName))
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord acLyrTblRec;
                    acLyrTblRec = acTran.GetObject(acLyrTbl[layName], OpenMode.ForWrite) as LayerTableRecord;

                    acLyrTbl.UpgradeOpen();//升级为写状态
                    LineWeight emLinWei = acLyrTblRec.LineWeight;//获取图层当前线宽
                    // A missing layer returns -1. Otherwise the enum value is divided by 100:
                    // LineWeight025 returns 0.25, and a ByLayer value (-1) returns -0.01.
                    dblWid = LineWToDouble(emLinWei);
                    acTran.Commit();
                }
            }
            }
            return dblWid;
        }
        /// <summary> 
        /// 设置图层线宽 
        /// </summary> 
        /// <param name="layName">指定的图层 </param> 
        /// <param name="flineW">指定的线宽</param> 
        /// <returns>设置成功与否</returns> 
        public static bool setLayLineW(string layName, double flineW)
        {
            bool bRes = false;
            //锁定文档
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
            Database acCurDb;
            acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            if (hasLay(acCurDb, layName))
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    // Any failure, including a LineWeight value the setter rejects, is caught
                    // without Commit, so the change is rolled back and false is returned.
                    try
                    {
                        LayerTable acLyrTbl;
                        acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = acTran.GetObject(acLyrTbl[layName], OpenMode.ForWrite) as LayerTableRecord;

                        acLyrTbl.UpgradeOpen();//升级为写状态
                        acLyrTblRec.LineWeight = DoubleToLineW(flineW);//设置图层线宽
                        acTran.Commit();
                        bRes = true;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            }
            return bRes;
        }

        /// <summary> 
        /// 取得图层线型字符串
        /// </summary> 
        /// <param name="layName">指定的图层</param> 
        /// <returns>指定图层的线型名</returns> 
        public static string getLayLineTypeStr(string layName)
        {
            string strLt = "";
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
            Database acCurDb;
            acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            if (hasLay(acCurDb, layName))
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord acLyrTblRec;
                    acLyrTblRec = acTran.GetObject(acLyrTbl[layName], OpenMode.ForWrite) as LayerTableRecord;

                    acLyrTbl.UpgradeOpen();//升级为写状态
                    ObjectId id = acLyrTblRec.LinetypeObjectId;//获取线型id
                    LinetypeTable acLinTbl;
                    acLinTbl = acTran.GetObject(acCurDb.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;

                    LinetypeTableRecord pLinetypeTableRecord;
                    // The layer stores only the linetype's ObjectId, so its record is opened to
                    // read the name. A missing layer returns "".
                    pLinetypeTableRecord = acTran.GetObject(id, OpenMode.ForRead) as LinetypeTableRecord;
                    strLt = pLinetypeTableRecord.Name;//根据此id获取线型名
                    acTran.Commit();
                }
            }
            }
            return strLt;
        }
        /// <summary> 
        /// 取得图层线型id
        /// </summary> 
        /// <param name="layName">指定的图层</param> 
        /// <returns>指定图层的线型id</returns> 
        public static ObjectId getLayLineTypeId(string layName)
        {
            // A missing layer returns ObjectId.Null, which callers can test with IsNull.
            ObjectId lineTypeId = new ObjectId();
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
            Database acCurDb;
            acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            if (hasLay(acCurDb, layName))
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord acLyrTblRec;
                    acLyrTblRec = acTran.GetObject(acLyrTbl[layName], OpenMode.ForWrite) as LayerTableRecord;

                    acLyrTbl.UpgradeOpen();//升级为写状态
                    lineTypeId = acLyrTblRec.LinetypeObjectId;//获取线型id                 
                    acTran.Commit();
                }
            }
            }
            return lineTypeId;
        }
        /// <summary> 
        /// 设置图层线型,线型名字符串 
        /// </summary> 
        /// <param name="strLayName">指定的图层</param> 
        /// <param name="strLineType">指定的线型</param> 
        /// <returns>设置成功与否</returns> 
        public static bool setLayLineTypeStr(string strLayName, string strLineType)
        {
            bool bRes = false;
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
            Database acCurDb;
            acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            if (hasLay(acCurDb, strLayName))
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord acLyrTblRec;
                    acLyrTblRec = acTran.GetObject(acLyrTbl[strLayName], OpenMode.ForWrite) as LayerTableRecord;

                    acLyrTbl.UpgradeOpen();//升级为写状态
                    // loadLineType(null, ...) uses the active document's database and loads the
                    // linetype if needed. Because an unknown name resolves to Continuous, this
                    // returns true even when the requested linetype is not found.
                    acLyrTblRec.LinetypeObjectId = loadLineType(null, "", strLineType);//调入指定的线型并设为图层线型
                    acTran.Commit();
                    bRes = true;
                }
            }
            }
            return bRes;
        }

        /// <summary> 
        /// 设置图层线型,线型ObjectId 
        /// </summary> 
        /// <param name="strLayName">指定的图层</param> 
        /// <param name="idLineType">指定的线型</param> 
        /// <returns>设置成功与否</returns> 
        public static bool setLayLineTypeId(string strLayName, ObjectId idLineType)
        {
            bool bRes = false;
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
            Database acCurDb;
            acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            if (hasLay(acCurDb, strLayName))
            {
                using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = acTran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord acLyrTblRec;
                    acLyrTblRec = acTran.GetObject(acLyrTbl[strLayName], OpenMode.ForWrite) as LayerTableRecord;

                    acLyrTbl.UpgradeOpen();//升级为写状态
                    // The id is assigned as given with no lookup, so it has to be a linetype
                    // record of this same database.
                    acLyrTblRec.LinetypeObjectId = idLineType;//设置线型
                    acTran.Commit();
                    bRes = true;
                }
            }
            }
            return bRes;
        }
        /// <summary> 
        /// 线宽不支持浮点数，需转换 
        /// 数据库LineWeight比实际小100,最小是0,对应的是0.01 
        /// 数据表存储的是0.01。如果图层特性管理器，没有修改，则为空。代表默认是0.25 
        /// </summary> 
        /// <param name="pLineW">线宽大小</param> 
        /// <returns>double</returns> 
        public static double LineWToDouble(LineWeight pLineW)
        {
            // LineWeight values count hundredths of a millimetre. For example, LineWeight050 (50)
            // returns 0.5 and LineWeight211 (211) returns 2.11.
            return ((int)pLineW) / 100.0;
        }
        /// <summary>       
        /// 当线宽大于10时，直接转化数据为整型；否则乘100 转化为整型。      
        /// </summary> 
        /// <param name="fLineW">线宽大小</param> 
        /// <returns>LineWeight</returns> 

        public static LineWeight DoubleToLineW(double fLineW)
        {
            LineWeight iLineW = LineWeight.ByLineWeightDefault;
            try
            {
                // Values above 10 are taken as already in hundredths and truncated, so 25 gives
                // 25. Values up to 10 are multiplied by 100 and rounded, so 0.25 gives 25 and 0.3
                // gives 30. Around the boundary, 10 gives 1000 while 11 gives 11.
                if (fLineW > 10)
                {
                    iLineW = (LineWeight)(int)(fLineW * 1);
                }
                else
                {
                    iLineW = (LineWeight)(int)Math.Round(fLineW * 100);
                }
            }
            catch (System.Exception)
            {

            }
            return iLineW;
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote, so O'Neil becomes O''Neil for use inside a quoted SQL
            // literal; null is returned unchanged. Only the quoted values below pass through it,
            // while table names are inserted as given.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 按照层名称创建图层
        /// </summary>
        /// <param name="layname">英文层名</param>
        /// <param name="tablay">操作的数据表</param>
        /// <returns></returns>
        public static string CrelayByname(string layname, string tablay)
        {
            string CName = "";
            // The row is found by LayerName, and only the first row returned is used. Its
            // LayerDesc becomes both the drawing layer's name and the return value; "" is returned
            // when no row matches.
            string strsql = "select * from  " + tablay + " where LayerName ='" + EscapeSql(layname) + "'";
            int ycolor = 0;
            string xxs = "";
            double xkd = 0;
            DataTable subTable = SQLHelper.ExecuteDataTable(strsql);
            if (subTable != null && subTable.Rows.Count > 0)
            {
                CName = subTable.Rows[0]["LayerDesc"].ToString();
                // An empty LayerColor leaves ycolor at 0, which creatLay still applies as ACI 0
                // because 0 passes its >= 0 test. An empty LayerLineWidth leaves xkd at 0, which
                // becomes LineWeight000.
                if (!string.IsNullOrEmpty(subTable.Rows[0]["LayerColor"].ToString()))
                {
                    ycolor = Convert.ToInt32(subTable.Rows[0]["LayerColor"]);
                }
                xxs = subTable.Rows[0]["LayerLineStyle"].ToString();
                if (!string.IsNullOrEmpty(subTable.Rows[0]["LayerLineWidth"].ToString()))
                {
                    xkd = Convert.ToDouble(subTable.Rows[0]["LayerLineWidth"]);
                }
                if (!CAcadLayer.hasLay(null, CName))
                {
                    // The layer is created only when it is not yet in the active document's
                    // database. The stored width is converted with DoubleToLineW, so 0.3 becomes
                    // LineWeight030.
                    CAcadLayer.creatLay(null, CName, ycolor, xxs, CAcadLayer.DoubleToLineW(xkd));
                }
            }
            return CName;

        }
        /// <summary>
        /// 按照制图层名称创建图层(拿图颜色确定)
        /// </summary>
        /// <param name="layname">英文层名</param>
        /// <returns></returns>
        public static string CrelayByname_ZT(string layname)
        {
            // Uses a fixed table name; the drawing layer is still named after the row's LayerDesc.
            return CrelayByname(layname, "tbECAD_ZT_Layer");

        }
        /// <summary>
        /// 按照图形层名称创建图层(拿图颜色确定)
        /// </summary>
        /// <param name="layname">英文层名</param>
        /// <returns></returns>
        public static string CreDtlay(string layname)
        {
            return CrelayByname(layname, "tbECAD_DT_Layer");
        }
        /// <summary>
        /// 按照中文层名称创建图层
        /// </summary>
        /// <param name="Clayname">中文层名</param>
        /// <param name="tablay">操作的数据表</param>
        /// <returns></returns>
        public static string CrelayByCname(string Clayname, string tablay)
        {
            string CName = "";
            // Here the row is looked up by LayerDesc, and this table uses different columns:
            // LayColor, LayLineT and LayLineW. The returned name equals the input whenever a row
            // is found.
            string strsql = "select * from  " + tablay + " where LayerDesc ='" + EscapeSql(Clayname) + "'";
            int ycolor = 0;
            string xxs = "";
            double xkd = 0;
            DataTable subTable = SQLHelper.ExecuteDataTable(strsql);
            if (subTable != null && subTable.Rows.Count > 0)
            {
                CName = subTable.Rows[0]["LayerDesc"].ToString();
                if (!string.IsNullOrEmpty(subTable.Rows[0]["LayColor"].ToString()))
                {
                    ycolor = Convert.ToInt32(subTable.Rows[0]["LayColor"]);
                }
                xxs = subTable.Rows[0]["LayLineT"].ToString();
                if (!string.IsNullOrEmpty(subTable.Rows[0]["LayLineW"].ToString()))
                {
                    xkd = Convert.ToDouble(subTable.Rows[0]["LayLineW"]);
                }
                if (!CAcadLayer.hasLay(null, CName))
                {
                    CAcadLayer.creatLay(null, CName, ycolor, xxs, CAcadLayer.DoubleToLineW(xkd));
                }
            }
            return CName;
        }

        /// <summary>
        /// 按照英文层名并且符合包含特殊符号创建图层
        /// </summary>
        /// <param name="layname">英文层名</param>
        /// <param name="tablay">操作的数据表</param>
        /// <param name="yxxs">特殊关键字</param>
        /// <returns></returns>
        public static string CrelayByname(string layname, string tablay,string yxxs)
        {
            string CName = "";
            string strsql = "select * from  " + tablay + " where LayerName ='" + EscapeSql(layname) + "'";
            int ycolor = 0;
            string xxs = "";
            double xkd = 0;
            DataTable subTable = SQLHelper.ExecuteDataTable(strsql);
            if (subTable != null && subTable.Rows.Count > 0)
            {
                // Rows are scanned in the order returned. The first row whose LayerDesc contains
                // yxxs supplies the properties, and only that layer may be created.
                for (int i = 0; i < subTable.Rows.Count;i++)
                { 
                    CName = subTable.Rows[i]["LayerDesc"].ToString();
                    if (CName.Contains(yxxs))
                    {
                        if (!string.IsNullOrEmpty(subTable.Rows[i]["LayerColor"].ToString()))
                        {
                            ycolor = Convert.ToInt32(subTable.Rows[i]["LayerColor"]);
                        }
                        xxs = subTable.Rows[i]["LayerLineStyle"].ToString();
                        if (!string.IsNullOrEmpty(subTable.Rows[i]["LayerLineWidth"].ToString()))
                        {
                            xkd = Convert.ToDouble(subTable.Rows[i]["LayerLineWidth"]);
                        }
                        if (!CAcadLayer.hasLay(null, CName))
                        {
                            CAcadLayer.creatLay(null, CName, ycolor, xxs, CAcadLayer.DoubleToLineW(xkd));
                        }
                        break;
                    }
                }

            }
            // If no row's LayerDesc contains yxxs, CName still holds the last row's LayerDesc and
            // nothing is created. For example, rows "X" and "Y" with yxxs "Z" return "Y".
            return CName;
        }

        /// <summary>
        /// 根据英文层名获多种取对应的所有中文层名
        /// </summary>
        /// <param name="Enlay"></param>
        /// <param name="tablay"></param>
        /// <returns></returns>
        public static List<string> GetCnArrByEname(string Enlay, string tablay)
        {
            List<string> CName = new List<string>();
            string strsql = "";
            // "*" selects every row. Any other value is placed inside IN ( ) as given, so it must
            // already be SQL list text such as 'A','B'.
            if (Enlay == "*")
                strsql = "select * from  " + tablay;
            else
                strsql = "select * from  " + tablay + " where LayerName in (" + Enlay + ")";
            DataTable subTable = SQLHelper.ExecuteDataTable(strsql);
            if (subTable != null && subTable.Rows.Count > 0)
            {
                foreach (DataRow row in subTable.Rows)
                {
                    CName.Add(row["LayerDesc"].ToString());
                }
            }
            return CName;
        }
        /// <summary>
        /// 根据条件获取中文层名
        /// </summary>
        /// <param name="Enlay"></param>
        /// <param name="contype"></param>
        /// <param name="tablay"></param>
        /// <returns></returns>
        public static List<string> GetCnArrByEname3(string Enlay, string contype, string tablay)
        {
            List<string> CName = new List<string>();
            string strsql = "";
            // Here Enlay is a whole condition that goes after where, for example LayerName like
            // 'A%'. "*" selects the whole table.
            if (Enlay == "*")
                strsql = "select * from  " + tablay;
            else
                strsql = "select * from  " + tablay + " where " + Enlay;
            DataTable subTable = SQLHelper.ExecuteDataTable(strsql);
            if (subTable != null && subTable.Rows.Count > 0)
            {
                foreach (DataRow row in subTable.Rows)
                {
                    CName.Add(row["LayerDesc"].ToString());
                }
            }
            return CName;
        }

        /// <summary>
        /// 根据英文层名获取中文层名与英文层名的对应关系
        /// </summary>
        /// <param name="Enlay"></param>
        /// <param name="contype"></param>
        /// <param name="tablay"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetCnArrByEname2(string Enlay, string contype, string tablay)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string strsql = "";
            if (Enlay == "*")
                strsql = "select * from  " + tablay;
            else
                strsql = "select * from  " + tablay + " where LayerName in (" + Enlay + ")";
            DataTable subTable = new DataTable();
            subTable = SQLHelper.ExecuteDataTable(strsql);
            if (subTable != null && subTable.Rows.Count > 0)
            {
                foreach (DataRow row in subTable.Rows)
                {
                    // The dictionary maps LayerDesc to LayerName. Two rows with the same LayerDesc
                    // make Add throw an ArgumentException, and no result is returned.
                    dict.Add(row["LayerDesc"].ToString(), row["LayerName"].ToString());
                }
            }
            return dict;
        }

        /// <summary>
        /// 根据英文层名获对应中文层名(一对一)
        /// </summary>
        /// <param name="Enlay"></param>
        /// <param name="tablay"></param>
        /// <returns></returns>
        public static string GetCnByEname(string Enlay, string tablay)
        {
            string CName = "";
            // When several rows share the LayerName, order by SortId makes the row with the lowest
            // SortId supply the result.
            string strsql = "select * from  " + tablay + " where LayerName ='" + EscapeSql(Enlay) + "' order by SortId";
            DataTable subTable = SQLHelper.ExecuteDataTable(strsql);
            if (subTable != null && subTable.Rows.Count > 0)
            {
                CName = subTable.Rows[0]["LayerDesc"].ToString();
            }
            return CName;
        }
        /// <summary>
        /// 根据中文层名获对应英文层名(一对一)
        /// </summary>
        /// <param name="Cnlay"></param>
        /// <param name="tablay"></param>
        /// <returns></returns>
        public static string GetEnByCname(string Cnlay, string tablay)
        {
            string Ename = "";
            string strsql = "select * from  " + tablay + " where  LayerDesc='" + EscapeSql(Cnlay) + "'";
            DataTable subTable = SQLHelper.ExecuteDataTable(strsql);
            if (subTable != null && subTable.Rows.Count > 0)
            {
                // No ordering is applied, so with duplicate LayerDesc rows the first row the
                // database returns supplies the English name. "" is returned when there is no
                // match.
                Ename = subTable.Rows[0]["LayerName"].ToString();
            }
            return Ename;
        }
        /// <summary>
        /// 获取指定层的线条粗细
        /// </summary>
        /// <param name="Enlay"></param>
        /// <param name="tablay"></param>
        /// <param name="isCName"></param>
        /// <returns></returns>
        public static double GetContantwidght(string Enlay, string tablay, bool isCName)
        {
            string CName = "";
            string strsql = "";
            // isCName chooses whether Enlay is matched against LayerDesc or LayerName. Either way,
            // a missing drawing layer is created as a side effect.
            if (isCName)
                strsql = "select * from  " + tablay + " where LayerDesc ='" + EscapeSql(Enlay) + "'";
            else
                strsql = "select * from  " + tablay + " where LayerName ='" + EscapeSql(Enlay) + "'";
            int ycolor = 0;
            string xxs = "";
            double xkd = 0;
            DataTable subTable = SQLHelper.ExecuteDataTable(strsql);
            if (subTable != null && subTable.Rows.Count > 0)
            {
                CName = subTable.Rows[0]["LayerDesc"].ToString();
                if (!string.IsNullOrEmpty(subTable.Rows[0]["LayerColor"].ToString()))
                {
                    ycolor = Convert.ToInt32(subTable.Rows[0]["LayerColor"]);
                }
                xxs = subTable.Rows[0]["LayerLineStyle"].ToString();
                if (!string.IsNullOrEmpty(subTable.Rows[0]["LayerLineWidth"].ToString()))
                {
                    xkd = Convert.ToDouble(subTable.Rows[0]["LayerLineWidth"]);
                }
                if (!CAcadLayer.hasLay(null, CName))
                {
                    CAcadLayer.creatLay(null, CName, ycolor, xxs, CAcadLayer.DoubleToLineW(xkd));
                }
            }
            // The width is returned as stored in the table, not converted. For example, 0.25 is
            // returned as 0.25, and 0 is returned when there is no row or the width is empty.
            return xkd;
        }
        /// <summary>
        /// 获取可见层
        /// </summary>
        /// <returns></returns>
        public static IList<string> GetOnLayers()
        {
            IList<string> getList = new List<string>();

            Document acActDoc = CAcadDb.acDoc;
            Database acCurDb = acActDoc.Database;

            using (acActDoc.LockDocument())
            {
                // The transaction is started from the document's transaction manager and is never
                // committed; only reads happen in it. The list applies no name filter and, like
                // getLayIsOn, ignores the frozen state.
                using (Transaction tranAll = acActDoc.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = tranAll.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    foreach (ObjectId layId in acLyrTbl)
                    {
                        LayerTableRecord Lay;
                        Lay = tranAll.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;

                        if (!Lay.IsOff)
                            getList.Add(Lay.Name);
                    }
                }
            }
            return getList;
        }
        /// <summary>
        /// 重显图层
        /// </summary>
        public static void ReShowLayers(IList<string> orilayers)
        {
            // Every name from getAllLayName is first passed to setLayOff. Layers whose names
            // contain 水印加密 are not in that list, and setLayOff refuses names containing 印章 or 水印,
            // so those layers keep their state.
            IList<string> layerArr = getAllLayName(CAcadDb.acDoc.Database);
            foreach (string layName in layerArr)
            {
                CAcadLayer.setLayOff(layName);
            }
            foreach (string layName in orilayers)
            {
                // Each name in orilayers is switched back on whether or not it was on before. The
                // layer's entities are then collected through the selection-filter overload of
                // getLayEnt.
                CAcadLayer.setLayOn(layName);
                ObjectIdCollection objColl = CAcadLayer.getLayEnt(layName);
                foreach (ObjectId objId in objColl)
                {
                    

                        // Each entity gets its own lock and transaction, so the Visible changes
                        // are committed one by one. A failure partway through keeps the entities
                        // already made visible.
                        using (CAcadDb.acDoc.LockDocument())
                        {
                            using (Transaction tran = CAcadDb.acDoc.TransactionManager.StartTransaction())
                            {
                                Entity ent = tran.GetObject(objId, OpenMode.ForWrite) as Entity;
                                ent.Visible = true;
                                tran.Commit();
                            }
                        }
                 }

            }
        }
        /// <summary> 
        /// 取得关闭图层
        /// </summary> 
        /// <param name="doc">文档</param> 
        /// <returns>图层名字符串的List列表</returns> 
        public static List<string> getLayIsOff2(Document doc)
        {
            List<string> offLayerList = new List<string>();
            // doc must not be null; there is no fallback to the active document here. The lock is
            // taken on doc itself, unlike getLayIsOff, which always locks the active document.
            Database acCurDb = doc.Database;
            using (doc.LockDocument())
            {
                using (Transaction tran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = tran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    foreach (ObjectId layId in acLyrTbl)
                    {
                        LayerTableRecord Lay;
                        Lay = tran.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;

                        string sName = Lay.Name;
                        if (Lay.IsOff)
                            offLayerList.Add(sName);
                    }
                    tran.Commit();
                }
            }
            return offLayerList;
        }
        /// <summary> 
        /// 取得锁定图层
        /// </summary> 
        /// <param name="doc">文档</param> 
        /// <returns>图层名字符串的List列表</returns> 
        public static List<string> getLayIsLock2(Document doc)
        {
            List<string> lockedLayerList = new List<string>();
            // Lists layers whose IsLocked is set, in table order. Locked layers can still be on or
            // off, so this list overlaps freely with getLayIsOff2.
            Database acCurDb = doc.Database;
            using (doc.LockDocument())
            {
                using (Transaction tran = acCurDb.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl;
                    acLyrTbl = tran.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    foreach (ObjectId layId in acLyrTbl)
                    {
                        LayerTableRecord Lay;
                        Lay = tran.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;

                        string sName = Lay.Name;
                        if (Lay.IsLocked)
                            lockedLayerList.Add(sName);
                    }
                    tran.Commit();
                }
            }
            return lockedLayerList;
        }
    }
}
