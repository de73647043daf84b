/*
 * Reads and writes AutoCAD extended entity data (XData), where each block starts with a group-1001
 * registered-application name followed by its values, most often a single group-1000 string. Every
 * writer ends in a ResultBuffer overload of AddXData, which locks the document, makes sure the
 * name is in the RegAppTable through AddRegAppTableRecord, then assigns the buffer to the entity.
 * Helpers such as AddLayData, AddCSData, AddIdXdata and AddIdXdataDist only build a name/string
 * pair and pass it on. Readers such as GetProVal return the value that directly follows a matching
 * 1001 name, so they depend on that pair layout. EditAppName and the removal methods rewrite a
 * block in place, and three editor commands add a sample block or list an entity's XData.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Forms;
using ECADPubDll;
using Autodesk.AutoCAD.Geometry;

namespace AcEdPublicDll
{
    /// <summary>
    /// Every method here is static, so callers use CAcadXdata.GetProVal(...) and the rest without
    /// creating an instance.
    /// </summary>
    public class CAcadXdata
    {
        private CAcadEntity AcadEntity = new CAcadEntity();

        #region (给AutoCad实体对象增加扩展数据)
        /// <summary>
        /// The "AddXData" command prompts for one entity and writes a sample block under "实体扩展数据"
        /// covering several XData group types; if the pick is cancelled, the command returns before
        /// anything is opened.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("AddXData")]
        public static void AddXData()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;

            // Every early return inside this using disposes the transaction without Commit, so
            // nothing is written on those paths.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions prEntOpts = new PromptEntityOptions("请选择实体来添加扩展数据");
                PromptEntityResult prEntRes = ed.GetEntity(prEntOpts);

                if (prEntRes.Status != PromptStatus.OK) return;//判断是否有选择对象

                //打开被选中的实体
                Entity ent = (Entity)trans.GetObject(prEntRes.ObjectId, OpenMode.ForWrite);
                // The table is opened for write up front because the name may have to be added,
                // and it must be registered before ent.XData is assigned, since AutoCAD rejects
                // XData whose leading 1001 name is not in the RegAppTable.
                RegAppTable regTable = (RegAppTable)trans.GetObject(db.RegAppTableId, OpenMode.ForWrite);

                if (!regTable.Has("实体扩展数据"))//判断是否已经有该“APP”
                {
                    RegAppTableRecord regRec = new RegAppTableRecord();
                    regRec.Name = "实体扩展数据";
                    regTable.Add(regRec);
                    // Handing the new record to the transaction ties it to the same Commit as the
                    // XData, so both are kept or both are discarded.
                    trans.AddNewlyCreatedDBObject(regRec, true);
                }

                //创建扩展数据
                ResultBuffer xdbuff = new ResultBuffer(
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, "实体扩展数据"),//第一个是必须指明的
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, "字符串扩展数据"),//String,就是字符串
                new TypedValue((int)DxfCode.ExtendedDataLayerName, "0"),
                new TypedValue((int)DxfCode.ExtendedDataReal, 1.23479137438413e+40),
                new TypedValue((int)DxfCode.ExtendedDataInteger16, 32767),
                new TypedValue((int)DxfCode.ExtendedDataInteger32, 32767),
                new TypedValue((int)DxfCode.ExtendedDataScale, 10),
                new TypedValue((int)DxfCode.ExtendedDataWorldXYZ, new Point3d(10d, 10d, 0d))
                );

                //设置扩展数据
                ent.XData = xdbuff;

                // Assigning the buffer replaces only the "实体扩展数据" block. Blocks of other
                // applications already on the entity remain, and the buffer's first value has to
                // be the 1001 name for the assignment to be accepted.
                trans.Commit();
            }

        }
        #endregion

        #region (查看AutoCad实体对象的扩展数据) 
        /// <summary>
        /// The "ListXData" command prints only the "实体扩展数据" block, including its leading 1001
        /// entry, one line per TypedValue.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ListXData")]
        public static void ListXData()
        {
            //Transaction对象管理文档的对象，解决打开图形对象的时候多用户操作的一致性问题
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions prEntOpts = new PromptEntityOptions("请选择实体来显示它的扩展数据");

                PromptEntityResult prEntRes = ed.GetEntity(prEntOpts);

                if (prEntRes.Status != PromptStatus.OK) return;
                Entity ent = (Entity)trans.GetObject(prEntRes.ObjectId, OpenMode.ForRead);
                // GetXDataForApplication returns just the block for that name, or null when the
                // entity has none for it; null ends the command without any message.
                ResultBuffer resBuf = ent.GetXDataForApplication("实体扩展数据");

                if (resBuf == null)
                    return;
                // Each TypedValue is visited in stored order, so the 1001 name line comes first.
                ResultBufferEnumerator ie = resBuf.GetEnumerator();

                while (ie.MoveNext())
                {
                    TypedValue typeVal = ie.Current;

                    // Produces lines such as "TypeCode=1000,Value=字符串扩展数据", where the code is the
                    // DXF group number.
                    ed.WriteMessage(
                    string.Format("\nTypeCode={0},Value={1}", typeVal.TypeCode, typeVal.Value));
                }

            }
        }
        #endregion

        #region (根据实体、键值对、系统属性名称得到系统属性值) 
        /// <summary>
        /// 得到实体扩展属性的值
        /// </summary>
        /// <param name="ent">实体</param>
        /// <param name="regN">扩展属性名</param>
        /// <returns></returns>
        public static string GetProVal(Entity ent, string regN)
        {
            // Returns the ToString of the element right after the first 1001 entry whose name
            // equals regN, with both sides trimmed; an Int16 value 5 comes back as "5". The result
            // stays "" when the entity has no XData, no name matches, or every matching name is
            // followed by a null value.
            string strRe = "";
            try
            {
                ResultBuffer resBuf = ent.XData;
                if (resBuf != null)
                {
                    TypedValue[] resBufARR = resBuf.AsArray();

                    for (int i = 0; i < resBufARR.Length; i++)
                    {
                        // Value is checked for null before ToString, so a 1001 entry without a
                        // name is skipped rather than throwing.
                        if (resBufARR[i].TypeCode == 1001 && resBufARR[i].Value != null && resBufARR[i].Value.ToString().Trim() == regN.Trim())
                        {
                            // When the following value is null, the loop keeps going and can match
                            // a later block with the same name.
                            if (resBufARR[i + 1].Value != null)
                            {
                                strRe = resBufARR[i + 1].Value.ToString();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { 
            }
            // Any exception in the scan is swallowed and returns whatever strRe held. This
            // includes a null ent, or a matching name that is the last element, which makes i + 1
            // out of range.
            return strRe;
        }
        /// <summary>
        /// Unlike the Entity overload, this one compares the name exactly, without trimming, and
        /// checks i + 1 against the length. A matching name in the last slot therefore yields ""
        /// instead of an exception, but exceptions from opening or reading are not caught here.
        /// </summary>
        public static string GetProVal(ObjectId objid, string regN)
        {
            string strRe = "";
            Entity ent = CAcadEntity.OpenObject(null, objid, OpenMode.ForRead);
            ResultBuffer resBuf = ent.XData;
            if (resBuf != null)
            {
                TypedValue[] resBufARR = resBuf.AsArray();

                for (int i = 0; i < resBufARR.Length; i++)
                {
                    if (resBufARR[i].TypeCode == 1001 && resBufARR[i].Value != null && resBufARR[i].Value.ToString() == regN)
                    {
                        if (i + 1 < resBufARR.Length && resBufARR[i + 1].Value != null)
                        {
                            strRe = resBufARR[i + 1].Value.ToString();
                            break;
                        }
                    }
                }
            }
            // The value has already been copied into strRe as a string, so disposing the entity
            // afterwards does not affect the result.
            ent.Dispose();
            return strRe;
        }
        public static string GetProVal(string strHandle, string regN)
        {
            // The handle text is parsed as hexadecimal, for example "2F1" gives 753. Text that is
            // not hex makes Convert.ToInt64 throw, and that exception is not caught here.
            long iHand = Convert.ToInt64(strHandle, 16);
            Handle hand = new Handle(iHand);
            Entity ent = CAcadEntity.GetEntByHandle(hand);
            return GetProVal(ent, regN);
        }
        /// <summary>
        /// Delegates to the Entity overload, so trimming and the exception swallowing apply here as
        /// well.
        /// </summary>
        public static string GetProVal(Handle fHandle, string regN)
        {
            Entity ent = CAcadEntity.GetEntByHandle(fHandle);
            return GetProVal(ent, regN);
        }


        /// <summary>
        /// The "ListAllXData" command works like ListXData but reads ent.XData, which holds the
        /// blocks of every registered application back to back, each beginning with its own 1001
        /// name.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("ListAllXData")]
        public static void ListAllXData()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                PromptEntityOptions prEntOpts = new PromptEntityOptions("请选择实体来显示它的扩展数据");
                PromptEntityResult prEntRes = ed.GetEntity(prEntOpts);
                if (prEntRes.Status != PromptStatus.OK) return;

                Entity ent = (Entity)trans.GetObject(prEntRes.ObjectId, OpenMode.ForRead);

                ResultBuffer resBuf = ent.XData;

                if (resBuf == null)
                    return;
                ResultBufferEnumerator ie = resBuf.GetEnumerator();
                while (ie.MoveNext())
                {
                    TypedValue typeVal = ie.Current;
                    ed.WriteMessage(
                    string.Format("\nTypeCode={0},Value={1}", typeVal.TypeCode, typeVal.Value));
                }
            }
        }

        /// <summary>
        /// Opens the object with openErased set to true, so erased objects are read too, and
        /// returns the XData of all applications together. The result is null when the object
        /// carries none. If anything throws, it returns the empty ResultBuffer created at the start
        /// instead.
        /// </summary>
        public static ResultBuffer GetAllXData(ObjectId id)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            ResultBuffer reBuf = new ResultBuffer();
            try
            {
                using (Transaction Trans = db.TransactionManager.StartTransaction())
                {
                    //系统变量
                    Xrecord vx = new Xrecord();
                    //定义对象
                    DBObject ent = Trans.GetObject(id, OpenMode.ForRead, true);
                    if (ent != null)
                    {
                        reBuf = ent.XData;
                    }
                    ent.Dispose();
                    // Returning inside the using ends the transaction without Commit; only reads
                    // happened in it.
                    return reBuf;
                }

            }
            catch (System.Exception)
            {
                return reBuf;
            }


        }

        /// <summary>
        /// Returns one application's block or null. Null means either that the object has no block
        /// for regAppName or that the lookup threw, because the catch leaves the initial null in
        /// place.
        /// </summary>
        public static ResultBuffer GetXData(ObjectId id, string regAppName)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            ResultBuffer reBuf = null;
            try
            {
                using (Transaction Trans = db.TransactionManager.StartTransaction())
                {
                    //系统变量
                    Xrecord vx = new Xrecord();
                    //定义对象
                    DBObject ent = Trans.GetObject(id, OpenMode.ForRead, true);
                    if (ent != null)
                    {
                        reBuf = ent.GetXDataForApplication(regAppName);
                    }
                    ent.Dispose();
                }
            }
            catch (System.Exception)
            {

            }
            return reBuf;
        }

        #endregion

        #region (给已知实体添加扩展属性)


        /// <summary>
        /// 添加实体扩展数据
        /// </summary>
        /// <param name="ent">实体</param>
        /// <param name="values">扩展数据</param>
        public static void AddXData(Entity ent, TypedValue[] values, string regName, Document pDocument)
        {
            // A null document falls back to the active one. The array is wrapped in a ResultBuffer
            // and should begin with a 1001 entry naming regName, so the assignment targets that
            // application.
            if (pDocument == null)
            {
                pDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }
            AddXData(ent, new ResultBuffer(values), regName, pDocument);
        }
        public static void AddXData(Entity ent, ResultBuffer resBuf, string regName, Document pDocument)
        {
            if (pDocument == null)
            {
                pDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }
            // Writing to a document's database needs a document lock when the caller does not
            // already hold one, for example when running outside a registered command.
            using (DocumentLock l = pDocument.LockDocument())
            {
                using (Transaction pTr = pDocument.TransactionManager.StartTransaction())
                {
                    //regApp
                    AddRegAppTableRecord(regName, pDocument);
                    // The entity is assigned directly rather than reopened through pTr, so the
                    // caller must already have it open for write. regName is registered on the
                    // line above first, because XData under an unregistered name is rejected.
                    ent.XData = resBuf;
                    // This Commit also finalizes the nested transaction that AddRegAppTableRecord
                    // committed while adding the name.
                    pTr.Commit();
                }
            }
        }
        /// <summary>
        /// 添加实体扩展数据
        /// </summary>
        /// <param name="objId">实体ID</param>
        /// <param name="strVal">扩展属性值</param>
        public static void AddXData(ObjectId objId, string strVal, string regName, Document pDocument)
        {
            // Builds the standard two-element pair [1001 regName, 1000 strVal]; for example,
            // regName "所属图层" and strVal "WALL" give a block whose value GetProVal returns as
            // "WALL".
            TypedValue[] TVArry = new TypedValue[2];
            TVArry[0] = new TypedValue(1001, regName);
            TVArry[1] = new TypedValue(1000, strVal);
            AddXData(objId, TVArry, regName, pDocument);
        }
        /// <summary>
        /// 添加实体扩展数据
        /// </summary>
        /// <param name="ent">实体</param>
        /// <param name="strVal">扩展属性值</param>
        public static void AddXData(Entity ent, string strVal, string regName, Document pDocument)
        {
            // Same pair as the ObjectId variant, but goes through the Entity path, which needs the
            // entity already open for write.
            TypedValue[] TVArry = new TypedValue[2];
            TVArry[0] = new TypedValue(1001, regName);
            TVArry[1] = new TypedValue(1000, strVal);
            AddXData(ent, TVArry, regName, pDocument);
        }
        /// <summary>
        /// 添加实体扩展数据
        /// </summary>
        /// <param name="objId">实体ID</param>
        /// <param name="values">扩展数据</param>
        public static void AddXData(ObjectId objId, TypedValue[] values, string regName, Document pDocument)
        {
            // A null document is resolved here as well as in the callee, so the ResultBuffer
            // overload always receives a usable document.
            if (pDocument == null)
            {
                pDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }
            AddXData(objId, new ResultBuffer(values), regName, pDocument);
        }
        /// <summary>
        /// Opens the entity for write inside its own transaction, so the caller does not need to
        /// hold it open. An ObjectId that is not an Entity makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static void AddXData(ObjectId objId, ResultBuffer resBuf, string regName, Document pDocument)
        {
            if (pDocument == null)
            {
                pDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }

            using (DocumentLock l = pDocument.LockDocument())
            {
                using (Transaction pTr = pDocument.TransactionManager.StartTransaction())
                {
                    //regApp
                    AddRegAppTableRecord(regName, pDocument);
                    // The name is registered before this open, so by the time the XData is
                    // assigned the RegAppTable already contains it.
                    Entity ent = (Entity)pTr.GetObject(objId, OpenMode.ForWrite);
                    ent.XData = resBuf;
                    pTr.Commit();
                }
            }
        }
        /// <summary>
        /// 如果不存在相应的AppName，那就加入AppName
        /// </summary>
        /// <param name="regAppName"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static bool AddRegAppTableRecord(string regAppName, Document doc)
        {
            // Returns true only when it created the record and false when the name already
            // existed. A null doc falls back to the active document.
            bool re = false;
            if (doc == null)
            {
                doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // When called from AddXData this transaction is nested inside the caller's, so its
            // Commit only becomes permanent once the outer transaction commits.
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
            // The table is opened read-only first, so the common case where the name already
            // exists never opens it for write.
            RegAppTable regTable = (RegAppTable)trans.GetObject(db.RegAppTableId, OpenMode.ForRead, false);//"只读" 易操作
            if (!regTable.Has(regAppName))//如不存在进入循环加入Appname
            {
                // The table is upgraded to write only when a record actually has to be added.
                regTable.UpgradeOpen();//易操作变读写
                RegAppTableRecord regRec = new RegAppTableRecord();
                regRec.Name = regAppName;
                regTable.Add(regRec);
                // Registers the new record with the transaction so it is saved on Commit or
                // discarded if the outer transaction aborts.
                trans.AddNewlyCreatedDBObject(regRec, true);
                re = true;

            }
            trans.Commit();
            }

            return re;
        }
        #endregion

        #region (修改已知实体的扩展属性名称的值)
        /// <summary>
        /// 修改实体扩展数据，对objID所在的objId实体，NewTypedValue数组用于新的扩展数据，regName为需修改的扩展数据键值名
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="NewTypedValue"></param>
        public static void EditAppName(ObjectId objId, TypedValue[] NewTypedValue, string regName, Document doc)
        {
            // Matches the 1001 name case-insensitively, so "id" matches "ID", and assigns the
            // whole NewTypedValue buffer when it finds a match. If the entity has no XData or no
            // matching block, it falls back to AddXData.
            bool bChang = false;
            try
            {
                if (doc == null) doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (DocumentLock l = doc.LockDocument())
                {
                    using (Transaction pTr = doc.TransactionManager.StartTransaction())
                    {
                        // The entity is opened for write here, which the assignment inside the
                        // loop needs.
                        Entity ent = (Entity)pTr.GetObject(objId, OpenMode.ForWrite);
                        ResultBuffer resBuf = ent.XData;

                        if (resBuf != null)//判断扩展属性是否是空的
                        {
                            TypedValue[] resBufARR = resBuf.AsArray();

                            for (int i = 0; i < resBufARR.Length; i++)
                            {
                                //判断扩展属性
                                if (resBufARR[i].TypeCode == 1001 && resBufARR[i].Value.ToString().ToUpper() == regName.ToUpper())
                                {
                                    ResultBuffer resBufNew = new ResultBuffer(NewTypedValue);
                                    ent.UpgradeOpen();           // 转换为可写
                                    ent.XData = resBufNew;
                                    ent.DowngradeOpen();
                                    bChang = true;
                                }
                            }
                            // AddXData opens objId again in its own transaction nested in pTr, and
                            // also registers regName. The in-place branch above does not register
                            // the name, since the entity already carries it.
                            if (!bChang) AddXData(objId, new ResultBuffer(NewTypedValue), regName, doc);
                        }
                        else
                        {
                            AddXData(objId, new ResultBuffer(NewTypedValue), regName, doc);
                        }


                        // Commit happens only if no exception was raised, so a failure leaves the
                        // entity as it was.
                        pTr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are reported as an editor message and not rethrown. Disposing the
                // uncommitted transaction rolls back any partial change.
                doc.Editor.WriteMessage("\n扩展属性修改失败" + ex.Message);
            }
        }
        #endregion

        #region (去掉已知实体的扩展属性名称的值)
        /// <summary>
        /// 去掉已知实体的所有扩展属性的值
        /// </summary>
        /// <param name="objId">需要去除扩展属性的实体的ID</param>
        /// <param name="sAppName">去除扩展属性的名称</param>
        /// <param name="doc">CAD文件</param>
        /// <returns></returns>
        public static bool RomoveAllAppName(ObjectId objId, string sAppName, Document doc)
        {
            // For every 1001 entry found, assigns a buffer holding only that name, which AutoCAD
            // treats as removing that application's values, so every block on the object is
            // cleared. Returns true if at least one block was cleared.
            if (doc == null) doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            bool bSus = false;
            using (DocumentLock l = doc.LockDocument())
            {
                using (Transaction pTr = doc.TransactionManager.StartTransaction())
                {
                    // Opened as DBObject rather than Entity, so non-entity objects with XData work
                    // too.
                    DBObject ent = pTr.GetObject(objId, OpenMode.ForWrite);
                    ResultBuffer resBuf = ent.XData;

                    if (resBuf != null)
                    {
                        TypedValue[] resBufARR = resBuf.AsArray();

                        for (int i = 0; i < resBufARR.Length; i++)
                        {
                            if (resBufARR[i].TypeCode == 1001)
                            {
                                TypedValue[] resBufARRNew = new TypedValue[1];
                                resBufARRNew[0] = new TypedValue(1001, resBufARR[i].Value.ToString());
                                ResultBuffer resBufNew = new ResultBuffer(resBufARRNew);

                                ent.UpgradeOpen();
                                ent.XData = resBufNew;
                                ent.DowngradeOpen();

                                bSus = true;
                            }
                        }
                    }
                    // Commit is reached even when nothing was changed, in which case bSus stays
                    // false.
                    pTr.Commit();
                }

            }
            // The result only tells whether a 1001 entry was seen, not how many blocks were
            // cleared.
            return bSus;
        }
        /// <summary>
        /// 去掉已知实体的指定扩展属性的值
        /// </summary>
        /// <param name="objId">需要去除扩展属性的实体的ID</param>
        /// <param name="sAppName">去除扩展属性的名称</param>
        /// <param name="doc">CAD文件</param>
        /// <returns></returns>
        public static bool RomoveAppName(ObjectId objId, string sAppName, Document doc)
        {
            // Same removal technique as RomoveAllAppName, but only the block whose name equals
            // sAppName ignoring case; for example, "id" clears the "ID" block.
            if (doc == null) doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            bool bSus = false;
            using (DocumentLock l = doc.LockDocument())
            {
                using (Transaction pTr = doc.TransactionManager.StartTransaction())
                {
                    DBObject ent = pTr.GetObject(objId, OpenMode.ForWrite);
                    ResultBuffer resBuf = ent.XData;

                    if (resBuf != null)
                    {
                        TypedValue[] resBufARR = resBuf.AsArray();

                        for (int i = 0; i < resBufARR.Length; i++)
                        {
                            // A nameless 1001 entry makes ToString throw here, and nothing in this
                            // method catches it.
                            if (resBufARR[i].TypeCode == 1001 && resBufARR[i].Value.ToString().ToUpper() == sAppName.ToUpper())
                            {
                                TypedValue[] resBufARRNew = new TypedValue[1];
                                resBufARRNew[0] = new TypedValue(1001, resBufARR[i].Value.ToString());
                                ResultBuffer resBufNew = new ResultBuffer(resBufARRNew);

                                ent.UpgradeOpen();
                                ent.XData = resBufNew;
                                ent.DowngradeOpen();

                                bSus = true;
                            }
                        }
                    }
                    // Commit happens even when no block matched, and then the method returns
                    // false.
                    pTr.Commit();
                }

            }
            // True means at least one matching block was found and cleared.
            return bSus;
        }
        #endregion

        #region (添加实体扩展属性的图层属性)
        /// <summary>
        /// 添加实体扩展属性的图层属性
        /// </summary>
        /// <param name="objid">实体ID</param>
        public static void AddLayData(ObjectId objid, string layname)
        {
            // Stores layname under the application name "所属图层" through the ObjectId path,
            // replacing any earlier value under that name.
            TypedValue[] TVArry = new TypedValue[2];
            TVArry[0] = new TypedValue(1001, "所属图层");
            TVArry[1] = new TypedValue(1000, layname);
            AddXData(objid, TVArry, "所属图层", null);
        }
        /// <summary>
        /// 添加实体扩展属性的图层属性
        /// </summary>
        /// <param name="enty">实体</param>
        public static void AddLayData(Entity enty, string layname)
        {
            // Same pair as the ObjectId variant, but the Entity path requires enty to be open for
            // write already.
            TypedValue[] TVArry = new TypedValue[2];
            TVArry[0] = new TypedValue(1001, "所属图层");
            TVArry[1] = new TypedValue(1000, layname);
            AddXData(enty, TVArry, "所属图层", null);
        }

        /// <summary>
        /// 添加实体扩展属性的层数属性
        /// </summary>
        /// <param name="ent">实体</param>
        public static void AddCSData(Entity ent)
        {
            // Combines the values stored under "起始层" and "终止层" into one string and writes it under
            // "所属层数". For example, start "3" and end "5" give "3-5" when IsNUmber accepts both,
            // start "2" and end "2" give "2", and only end "4" gives "4".
            ResultBuffer resBuf = ent.XData;
            if (resBuf != null)
            {
                TypedValue[] resBufARR = resBuf.AsArray();
                string strCs = "";
                //获取start值
                string strStart = "";
                string strEnd = "";
                // Every 1001 entry is checked against both names, so if a name appears twice, the
                // later block's value is the one kept.
                for (int i = 0; i < resBufARR.Length; i++)
                {
                    if (resBufARR[i].TypeCode == 1001)
                    {
                        if (resBufARR[i].Value != null)
                        {
                            if (resBufARR[i].Value.ToString() == "起始层")
                            {
                                if (resBufARR[i + 1].Value != null)
                                {
                                    strStart = resBufARR[i + 1].Value.ToString();
                                }
                            }
                            if (resBufARR[i].Value.ToString() == "终止层")
                            {
                                if (resBufARR[i + 1].Value != null)
                                {
                                    strEnd = resBufARR[i + 1].Value.ToString();
                                }
                            }
                        }
                    }
                }
                // Neither value is present, so nothing is written and any existing "所属层数" block
                // stays as it is.
                if (string.IsNullOrEmpty(strStart) && string.IsNullOrEmpty(strEnd))
                {
                    return;
                }
                // Only the end value exists, so it is used as the result on its own.
                if (string.IsNullOrEmpty(strStart) && !string.IsNullOrEmpty(strEnd))
                {
                    strCs = strEnd + "";
                }
                if (!string.IsNullOrEmpty(strStart) && !string.IsNullOrEmpty(strEnd))
                {
                    //说明两值都有则需要判断是否相同都是数值
                    string strStrJudge = strStart.Replace('-', '0');
                    // '-' is replaced by '0' only for the numeric test, so a stored range such as
                    // "1-3" is tested as "103"; the original strings are still what go into the
                    // result.
                    string strEndJudge = strEnd.Replace('-', '0');
                    //两者都不是数值，按照强弱电层优先规则，强层优先
                    if (!CWinFun.IsNUmber(strStrJudge) || !CWinFun.IsNUmber(strEndJudge))
                    {
                        // This branch runs when either test string fails IsNUmber. The end value
                        // is checked second, so when both raw values fail, the end value wins.
                        if (!CWinFun.IsNUmber(strStart))
                        {
                            strCs = strStart + "";
                        }
                        if (!CWinFun.IsNUmber(strEnd))
                        {
                            strCs = strEnd + "";
                        }
                    }
                    //都是数值若相同取一值，若不同取混合
                    if (CWinFun.IsNUmber(strStrJudge) && CWinFun.IsNUmber(strEndJudge))
                    {
                        // Both pass the test: equal values give one value, for example "2", and
                        // different values are joined with '-', for example "3-5".
                        if (strStart == strEnd)
                        {
                            strCs = strStart + "";
                        }
                        else
                        {
                            strCs = strStart + "-" + strEnd;
                        }
                    }
                }
                // Only the start value exists, so it is used as the result on its own.
                if (!string.IsNullOrEmpty(strStart) && string.IsNullOrEmpty(strEnd))
                {
                    strCs = strStart + "";
                }
                // If none of the branches set strCs, nothing is written.
                if (!string.IsNullOrEmpty(strCs))
                {
                    TypedValue[] TVArry = new TypedValue[2];
                    TVArry[0] = new TypedValue(1001, "所属层数");
                    TVArry[1] = new TypedValue(1000, strCs);
                    // Goes through the Entity path, so ent must already be open for write.
                    AddXData(ent, TVArry, "所属层数", null);
                }
            }
        }
        /// <summary>
        /// 添加实体扩展属性的层数属性
        /// </summary>
        /// <param name="objid">实体ID</param>
        public static void AddCSData(ObjectId objid)
        {
            // Reads the XData, then disposes the entity before doing any work. The result is
            // written through the ObjectId overload of AddXData, which reopens the entity for
            // write in its own transaction; the rest of the logic matches the Entity version.
            Entity ent = CAcadEntity.OpenObject(null, objid, OpenMode.ForRead);
            ResultBuffer resBuf = ent.XData;
            ent.Dispose();
            if (resBuf != null)
            {
                TypedValue[] resBufARR = resBuf.AsArray();
                string strCs = "";
                //获取start值
                string strStart = "";
                string strEnd = "";
                for (int i = 0; i < resBufARR.Length; i++)
                {
                    if (resBufARR[i].TypeCode == 1001)
                    {
                        if (resBufARR[i].Value != null)
                        {
                            if (resBufARR[i].Value.ToString() == "起始层")
                            {
                                if (resBufARR[i + 1].Value != null)
                                {
                                    strStart = resBufARR[i + 1].Value.ToString();
                                }
                            }
                            if (resBufARR[i].Value.ToString() == "终止层")
                            {
                                if (resBufARR[i + 1].Value != null)
                                {
                                    strEnd = resBufARR[i + 1].Value.ToString();
                                }
                            }
                        }
                    }
                }
                if (string.IsNullOrEmpty(strStart) && string.IsNullOrEmpty(strEnd))
                {
                    return;
                }
                if (string.IsNullOrEmpty(strStart) && !string.IsNullOrEmpty(strEnd))
                {
                    strCs = strEnd + "";
                }
                if (!string.IsNullOrEmpty(strStart) && !string.IsNullOrEmpty(strEnd))
                {
                    //说明两值都有则需要判断是否相同都是数值
                    string strStrJudge = strStart.Replace('-', '0');
                    string strEndJudge = strEnd.Replace('-', '0');
                    //两者都不是数值，按照强弱电层优先规则，强层优先
                    if (!CWinFun.IsNUmber(strStrJudge) || !CWinFun.IsNUmber(strEndJudge))
                    {
                        if (!CWinFun.IsNUmber(strStart))
                        {
                            strCs = strStart + "";
                        }
                        if (!CWinFun.IsNUmber(strEnd))
                        {
                            strCs = strEnd + "";
                        }
                    }
                    //都是数值若相同取一值，若不同取混合
                    if (CWinFun.IsNUmber(strStrJudge) && CWinFun.IsNUmber(strEndJudge))
                    {
                        if (strStart == strEnd)
                        {
                            strCs = strStart + "";
                        }
                        else
                        {
                            strCs = strStart + "-" + strEnd;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(strStart) && string.IsNullOrEmpty(strEnd))
                {
                    strCs = strStart + "";
                }
                if (!string.IsNullOrEmpty(strCs))
                {
                    TypedValue[] TVArry = new TypedValue[2];
                    TVArry[0] = new TypedValue(1001, "所属层数");
                    TVArry[1] = new TypedValue(1000, strCs);
                    // Writing by ObjectId here is what lets the entity be disposed right after its
                    // XData was read.
                    AddXData(objid, TVArry, "所属层数", null);
                }
            }
        }
        #endregion

        #region 给实体添加ID的扩展属性
        /// <summary>
        /// Writes the current time as a Windows file time, a count of 100-nanosecond ticks, under
        /// the application name "ID". The 100 ms pause keeps consecutive calls on one thread at
        /// least 1,000,000 ticks apart.
        /// </summary>
        public static void AddIdXdata(ObjectId id)
        {
            System.Threading.Thread.Sleep(100);
            string key = "ID";
            string Val = "";
            DateTime dt = new DateTime();
            dt = DateTime.Now;
            // ToFileTime converts local time to UTC before counting, and ToString gives the plain
            // decimal digits that are stored as the 1000 value.
            Val = dt.ToFileTime().ToString();
            AddXData(id, Val, key, null);
        }
        /// <summary>
        /// 添加实体扩展属性并返回ID
        /// </summary>
        /// <param name="id">实体对象ID</param>
        /// <param name="doc">CAD文件</param>
        /// <returns></returns>
        public static string AddIdXdata(ObjectId id, Document doc)
        {
            // Same as the ObjectId variant but uses the given document and returns the value it
            // wrote, so the caller can later compare it with GetProVal(..., "ID").
            System.Threading.Thread.Sleep(100);
            string key = "ID";
            string Val = "";
            DateTime dt = new DateTime();
            dt = DateTime.Now;
            Val = dt.ToFileTime().ToString();
            AddXData(id, Val, key, doc);
            return Val;
        }
        /// <summary>
        /// Builds the pair itself and goes through the Entity path, so ent must already be open for
        /// write.
        /// </summary>
        public static void AddIdXdata(Entity ent)
        {
            System.Threading.Thread.Sleep(100);
            string key = "ID";
            string Val = "";
            DateTime dt = new DateTime();
            dt = DateTime.Now;
            Val = dt.ToFileTime().ToString();
            TypedValue[] TVArry = new TypedValue[2];
            TVArry[0] = new TypedValue(1001, key);
            TVArry[1] = new TypedValue(1000, Val);
            AddXData(ent, TVArry, key, null);
        }
        #endregion

        #region 给实体添加隶属对象的扩展属性
        /// <summary>
        /// Gets the entity from CAcadEntity.OpenObject with OpenMode.ForWrite and passes it on; it
        /// is not disposed here.
        /// </summary>
        public static void AddIdXdataDist(string strDistId, ObjectId id)
        {
            Entity ent = CAcadEntity.OpenObject(null, id, OpenMode.ForWrite);
            AddIdXdataDist(strDistId, ent);
        }
        /// <summary>
        /// Stores strDistId under the application name "所属对象", replacing any earlier value under
        /// that name.
        /// </summary>
        public static void AddIdXdataDist(string strDistId, Entity ent)
        {
            string key = "所属对象";
            string Val = strDistId;
            TypedValue[] TVArry = new TypedValue[2];
            TVArry[0] = new TypedValue(1001, key);
            TVArry[1] = new TypedValue(1000, Val);
            AddXData(ent, TVArry, key, null);
        }
        #endregion

        #region (根据实体extend得到所有扩展内容ResultBuffer)
        /// <summary>
        /// Appends every non-null 1001 name to strF and every non-null 1000 string to strD,
        /// skipping all other group codes. The lists are not cleared first, so anything the caller
        /// already put in them stays ahead. When ent.XData is null, it returns null and leaves both
        /// lists untouched.
        /// </summary>
        public static ResultBuffer GetAllXData(Entity ent, ref List<string> strF, ref List<string> strD)
        {
            ResultBuffer resb = new ResultBuffer();
            if (ent != null)
            {
                resb = ent.XData;
            }
            if (resb == null) return null;
            TypedValue[] tve = resb.AsArray();
            for (int i = 0; i < tve.Length; i++)
            {
                if (tve[i].TypeCode == 1001)
                {
                    if (tve[i].Value != null)
                    {
                        strF.Add(tve[i].Value.ToString());
                    }
                }
                else if (tve[i].TypeCode == 1000)
                {
                    if (tve[i].Value != null)
                    {
                        strD.Add(tve[i].Value.ToString());
                    }
                }

            }
            //管线的扩展数据为名称、值交替存放，在这里进行拆分
            if (strF[0].ToUpper() == "PIPELINE" || strF[0].ToUpper() == "PIPE")
            {
                // When the first entry of strF is "PIPELINE" or "PIPE" in any letter case, strD is
                // re-read as alternating names and values. For example,
                // ["Size","100","Material","PE"] becomes strF ["Size","Material"] and strD
                // ["100","PE"], and the earlier 1001 names are dropped.
                strF.Clear();
                // A copy is needed because strD is cleared before its items are split back into
                // the two lists.
                List<string> strTmp = new List<string>();
                for (int i = 0; i < strD.Count; i++)
                {
                    strTmp.Add(strD[i]);
                }
                strD.Clear();
                for (int i = 0; i < strTmp.Count; i++)
                {
                    // Even positions become names and odd positions become values, so an odd count
                    // leaves the last name without a value.
                    if (i % 2 == 0)
                    {
                        strF.Add(strTmp[i]);
                    }
                    else
                        strD.Add(strTmp[i]);
                }
            }
            //返回所有扩展属性
            return resb;
        }
        #endregion
    }
}
