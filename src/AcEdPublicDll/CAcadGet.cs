/*
 * Static helpers that collect ObjectIds from an AutoCAD drawing in several ways: walking model
 * space, running the editor's selection calls (select all, window, crossing window, window or
 * crossing polygon, interactive pick), picking one entity, or getting a point. Most selection
 * helpers come in pairs. The Document overload locks the document and forwards to the Editor
 * overload, which chooses the filtered or unfiltered editor call and, on an OK status, turns the
 * selection set into an ObjectIdCollection through getSSetObject. A cancelled, failed or empty
 * selection gives back an empty collection rather than null, so callers can test Count instead of
 * null.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using System.Collections;

// 得到点击的对象
namespace AcEdPublicDll
{
    /// <summary>
    /// All members are static and keep no state of their own. The only shared inputs are the
    /// document passed in, the active MDI document, or CAcadDb.acDoc.
    /// </summary>
    public class CAcadGet
    {
        /// <summary>
        /// 得到模型空间的所有图元
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static ObjectIdCollection itorDb(Document doc)
        {
            // A null document falls back to the active MDI document, so callers can pass null to
            // mean "the current drawing".
            if (doc == null)
            {
                doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }

            Database db = doc.Database;
            // Forwards to the Database overload, so both overloads walk model space the same way.
            return itorDb(db);
        }

        /// <summary>
        /// 得到模型空间的所有图元
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static ObjectIdCollection itorDb(Database db)
        {
            ObjectIdCollection idsAll = new ObjectIdCollection();

            // The transaction only reads and is disposed without a commit. The ObjectIds copied
            // out stay usable after it ends, because ids are not tied to the transaction that read
            // them.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Model space is found by its standard record name through the block table;
                // paper-space layouts are not visited.
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                // Enumerating the block table record yields the id of each entity it owns, in the
                // record's own order.
                foreach (ObjectId id in btr)
                {
                    idsAll.Add(id);
                }
             }
            return idsAll;
        }

        /// <summary>
        /// 过过滤器得到对象数据集
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="acSelFtr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getDbObjCollection(Autodesk.AutoCAD.ApplicationServices.Document doc, SelectionFilter acSelFtr)
        {
            // The lock is held while the editor call runs and is released when the using block
            // ends, after the result has been returned.
            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;
                return getDbObjCollection(ed, acSelFtr);
            }
        }

        /// <summary>
        /// 通过过滤器得到对象数据集
        /// </summary>
        /// <param name="ed"></param>
        /// <param name="acSelFtr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getDbObjCollection(Editor ed, SelectionFilter acSelFtr)
        {
            // Starts empty so that every non-OK status returns an empty collection instead of
            // null.
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            // Request for objects to be selected in the drawing area
            PromptSelectionResult acSSPrompt;
            // A null filter picks the unfiltered overload, so every entity SelectAll reaches is
            // returned.
            if (acSelFtr == null)
                acSSPrompt = ed.SelectAll();
            else
                acSSPrompt = ed.SelectAll(acSelFtr);

            // SelectAll does not prompt the user; if nothing matches the filter the status is not
            // OK and the empty collection is returned.
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet acSSet = acSSPrompt.Value;

                acNewObjIDColl = CAcadGet.getSSetObject(acSSet);
            }

            return acNewObjIDColl;
        }

    /// <summary>
    /// 以交叉窗口选择对象（过滤器与参数）
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="pt1"></param>
    /// <param name="pt2"></param>
    /// <param name="acSelFtr"></param>
    /// <returns></returns>
        public static ObjectIdCollection getDbObjCollectionByCrossingWindow(Autodesk.AutoCAD.ApplicationServices.Document doc,
            Point3d pt1, Point3d pt2, SelectionFilter acSelFtr)
        {
            // Same lock-then-forward pattern as getDbObjCollection, with the two corners passed
            // through unchanged.
            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;
                return getDbObjCollectionByCrossingWindow( ed, pt1, pt2, acSelFtr);
            }
        }

        /// <summary>
        /// 以交叉窗口选择对象（过滤器与参数）
        /// </summary>
        /// <param name="ed"></param>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="acSelFtr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getDbObjCollectionByCrossingWindow(Editor ed,
            Point3d pt1, Point3d pt2, SelectionFilter acSelFtr)
        {
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            PromptSelectionResult acSSPrompt;
            // Request for objects to be selected in the drawing area
            if (acSelFtr == null)
                acSSPrompt = ed.SelectCrossingWindow(pt1, pt2);
            else
                acSSPrompt = ed.SelectCrossingWindow(pt1, pt2, acSelFtr);

            if (acSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet acSSet = acSSPrompt.Value;
                acNewObjIDColl = CAcadGet.getSSetObject(acSSet);
            }
            return acNewObjIDColl;
        }

        /// <summary>
        /// 以交叉多段线选择对象（过滤器与参数）
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ptArr"></param>
        /// <param name="acSelFtr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getDbObjCollectionByCrossingPolygon(
            Autodesk.AutoCAD.ApplicationServices.Document doc, Point3dCollection ptArr, SelectionFilter acSelFtr)
        {
            // Locks the document and forwards the polygon vertices unchanged to the Editor
            // overload.
            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;

                return getDbObjCollectionByCrossingPolygon(ed, ptArr, acSelFtr);
            }
        }

        /// <summary>
        /// 以交叉多段线选择对象（过滤器与参数）
        /// </summary>
        /// <param name="ed"></param>
        /// <param name="ptArr"></param>
        /// <param name="acSelFtr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getDbObjCollectionByCrossingPolygon(Editor ed, Point3dCollection ptArr, SelectionFilter acSelFtr)
        {
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            PromptSelectionResult acSSPrompt;
            // Request for objects to be selected in the drawing area
            if (acSelFtr == null)
                acSSPrompt = ed.SelectCrossingPolygon(ptArr);
            else
                acSSPrompt = ed.SelectCrossingPolygon(ptArr, acSelFtr);

            if (acSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet acSSet = acSSPrompt.Value;

                acNewObjIDColl = CAcadGet.getSSetObject(acSSet);
            }

            return acNewObjIDColl;
        }

        /// <summary>
        /// 以默认窗口多段线选择对象（过滤器与参数）
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ptArr"></param>
        /// <param name="acSelFtr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getDbObjCollectionByWindowPolygon(
            Autodesk.AutoCAD.ApplicationServices.Document doc, Point3dCollection ptArr, SelectionFilter acSelFtr)
        {
            // Locks the document and forwards the polygon vertices unchanged to the Editor
            // overload.
            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;
                return getDbObjCollectionByWindowPolygon(ed, ptArr, acSelFtr);
            }
        }

        /// <summary>
        /// 以默认窗口多段线选择对象（过滤器与参数）
        /// </summary>
        /// <param name="ed"></param>
        /// <param name="ptArr"></param>
        /// <param name="acSelFtr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getDbObjCollectionByWindowPolygon(Editor ed, Point3dCollection ptArr, SelectionFilter acSelFtr)
        {
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            PromptSelectionResult acSSPrompt;
            // Request for objects to be selected in the drawing area
            if (acSelFtr == null)
                acSSPrompt = ed.SelectWindowPolygon(ptArr);
            else
                acSSPrompt = ed.SelectWindowPolygon(ptArr, acSelFtr);

            if (acSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet acSSet = acSSPrompt.Value;

                acNewObjIDColl = CAcadGet.getSSetObject(acSSet);
            }

            return acNewObjIDColl;
        }

        /// <summary>
        /// 以默认窗口选择对象（过滤器与参数）
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="acSelFtr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getDbObjCollectionByWindow(
            Autodesk.AutoCAD.ApplicationServices.Document doc, Point3d pt1, Point3d pt2, SelectionFilter acSelFtr)
        {
            // Locks the document and forwards the two corners unchanged to the Editor overload.
            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;

                return getDbObjCollectionByWindow(ed, pt1, pt2, acSelFtr);
            }
        }

        /// <summary>
        /// 以默认窗口选择对象（过滤器与参数）
        /// </summary>
        /// <param name="ed"></param>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="acSelFtr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getDbObjCollectionByWindow(Editor ed, Point3d pt1, Point3d pt2, SelectionFilter acSelFtr)
        {
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            PromptSelectionResult acSSPrompt;
            // Request for objects to be selected in the drawing area
            if (acSelFtr == null)
                acSSPrompt = ed.SelectWindow(pt1, pt2);
            else
                acSSPrompt = ed.SelectWindow(pt1, pt2, acSelFtr);

            if (acSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet acSSet = acSSPrompt.Value;

                acNewObjIDColl = CAcadGet.getSSetObject(acSSet);
            }
            return acNewObjIDColl;
        }

        /// <summary>
        /// Interactive counterpart of the other helpers: the user picks objects after being shown
        /// strMSG. The lock is held for the whole prompt.
        /// </summary>
        public static ObjectIdCollection getDbObjCollectionBySelection(Autodesk.AutoCAD.ApplicationServices.Document doc, SelectionFilter acSelFtr,string strMSG)
        {
            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;
                return getDbObjCollectionBySelection(ed, acSelFtr, strMSG);
            }
        }

        public static ObjectIdCollection getDbObjCollectionBySelection(Editor ed, SelectionFilter acSelFtr,string strMSG)
        {
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            PromptSelectionResult acSSPrompt;
            // Request for objects to be selected in the drawing area
            PromptSelectionOptions acPSO = new PromptSelectionOptions();
            // MessageForAdding is the text shown while the user adds objects to the selection.
            acPSO.MessageForAdding = strMSG;
            if (acSelFtr == null)
                acSSPrompt = ed.GetSelection(acPSO);
            else
                acSSPrompt = ed.GetSelection(acPSO, acSelFtr);


            // If the user presses Esc the status is Cancel, and the empty collection is returned.
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet acSSet = acSSPrompt.Value;

                acNewObjIDColl = CAcadGet.getSSetObject(acSSet);
            }



            return acNewObjIDColl;
        }

        /// <summary>
        /// Same interactive selection as the overload above, but the result keeps only entities
        /// whose layer name is in arr. This overload has no Document counterpart, so the caller
        /// must handle locking if it is needed.
        /// </summary>
        public static ObjectIdCollection getDbObjCollectionBySelection(Editor ed, SelectionFilter acSelFtr, string strMSG, ArrayList arr)
        {
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            PromptSelectionResult acSSPrompt;
            // Request for objects to be selected in the drawing area
            PromptSelectionOptions acPSO = new PromptSelectionOptions();
            acPSO.MessageForAdding = strMSG;
            if (acSelFtr == null)
                acSSPrompt = ed.GetSelection(acPSO);
            else
                acSSPrompt = ed.GetSelection(acPSO, acSelFtr);


            if (acSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet acSSet = acSSPrompt.Value;

                // Layer filtering happens after the user's pick, through the two-argument
                // getSSetObject.
                acNewObjIDColl = CAcadGet.getSSetObject(acSSet, arr);
            }



            return acNewObjIDColl;
        }
        /// <summary>
        /// 通过graph得到对象
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static ObjectId getEnt(Autodesk.AutoCAD.ApplicationServices.Document doc, ref Point3d pt, string str)
        {
            // Unlike itorDb, a null document here falls back to CAcadDb.acDoc rather than the MDI
            // active document.
            if (doc == null)
            {
                doc = CAcadDb.acDoc;
            }

            using (doc.LockDocument())
            {
                Editor ed = doc.Editor;
                return getEnt(ed, ref pt, str);
            }
        }

        /// <summary>
        /// Returns a default (null) ObjectId when the user cancels or misses. pt is written only on
        /// success, so it keeps the caller's value otherwise.
        /// </summary>
        public static ObjectId getEnt(Editor ed, ref Point3d pt, string str)
        {
            ObjectId acObjId = new ObjectId();
            PromptEntityResult per = ed.GetEntity(str);
            if (per.Status == PromptStatus.OK)
            {
                acObjId = per.ObjectId;
                // PickedPoint is where the cursor was when the entity was picked, which need not
                // lie exactly on the entity.
                pt = per.PickedPoint;
            }
            return acObjId;
        }

        /// <summary>
        /// Variant with no point output that always works on CAcadDb.acDoc and takes its own lock.
        /// </summary>
        public static ObjectId getEnt(string str)
        {
            ObjectId acObjId = new ObjectId();

            using (CAcadDb.acDoc.LockDocument())
            {
                Editor ed = CAcadDb.acDoc.Editor;
                PromptEntityResult per = ed.GetEntity(str);

                if (per.Status == PromptStatus.OK)
                {
                    acObjId = per.ObjectId;
                }
            }
            return acObjId;
        }

        /// <summary>
        /// Copies each selected id into a new collection in selection-set order, skipping null
        /// entries.
        /// </summary>
        public static ObjectIdCollection getSSetObject(SelectionSet acSSet)
        {
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            foreach (SelectedObject acSSObj in acSSet)
            {
                // Check to make sure a valid SelectedObject object was returned
                if (acSSObj != null)
                {
                    acNewObjIDColl.Add(acSSObj.ObjectId);
                }
            }

            return acNewObjIDColl;
        }

        /// <summary>
        /// 过滤图层
        /// </summary>
        /// <param name="acSSet"></param>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static ObjectIdCollection getSSetObject(SelectionSet acSSet, ArrayList arr)
        {
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            foreach (SelectedObject acSSObj in acSSet)
            {
                // Check to make sure a valid SelectedObject object was returned
                if (acSSObj != null)
                {
                    // Each entity is opened for read through CAcadEntity.OpenObject with a null
                    // first argument, only to read its Layer property.
                    Autodesk.AutoCAD.DatabaseServices.Entity et = CAcadEntity.OpenObject(null, acSSObj.ObjectId, OpenMode.ForRead);
                    if (arr.Contains(et.Layer))
                    {
                        acNewObjIDColl.Add(acSSObj.ObjectId);
                    }
                    // Disposed on every path through the loop body, whether or not the layer
                    // matched.
                    et.Dispose();
                }
            }

            return acNewObjIDColl;
        }

        /// <summary>
        /// Concatenates the two sets, first all of acSSet1 then all of acSSet2, without removing
        /// duplicates. An entity present in both sets appears twice, so three ids plus two ids with
        /// one shared yield five entries.
        /// </summary>
        public static ObjectIdCollection JoinSSetObject(SelectionSet acSSet1, SelectionSet acSSet2)
        {
            ObjectIdCollection acNewObjIDColl = new ObjectIdCollection();

            foreach (SelectedObject acSSObj in acSSet1)
            {
                // Check to make sure a valid SelectedObject object was returned
                if (acSSObj != null)
                {
                    acNewObjIDColl.Add(acSSObj.ObjectId);
                }
            }

            foreach (SelectedObject acSSObj in acSSet2)
            {
                // Check to make sure a valid SelectedObject object was returned
                if (acSSObj != null)
                {
                    acNewObjIDColl.Add(acSSObj.ObjectId);
                }
            }

            return acNewObjIDColl;
        }

        /// <summary>
        /// 选择曲线对象
        /// </summary>
        public static ObjectIdCollection GetSelection()
        {
            // Works on the active MDI document and takes no document lock, unlike the
            // Document-based helpers above.
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEditor = acDoc.Editor;

            ObjectIdCollection returnIds = new ObjectIdCollection();

            PromptSelectionOptions selOpt = new PromptSelectionOptions();
            // The Start (entity type) entry takes a comma-separated list, so only these ten
            // curve-like types can be selected. The <or / or> pair wraps that single condition.
            TypedValue[] filterlist = new TypedValue[3] {
					  new TypedValue( (int) DxfCode.Operator, "<or" ),
					  new TypedValue( (int)DxfCode.Start, "LINE,ARC,CIRCLE,ELLIPSE,LWPOLYLINE,POLYLINE,SPLINE,RAY,XLINE,LEADER" ),
					  new TypedValue( (int) DxfCode.Operator, "or>" ) };
            SelectionFilter filter = new SelectionFilter(filterlist);
            // selOpt is left at its defaults, so the standard selection prompt is shown.
            PromptSelectionResult acSSPrompt = acDocEditor.GetSelection(selOpt, filter);

            if (acSSPrompt.Status == PromptStatus.OK)
            {
                // Nothing is opened inside the transaction; it only brackets the copying of ids
                // and is committed afterwards.
                using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
                {
                    SelectionSet acSSet = acSSPrompt.Value;
                    // Step through the objects in the selection set
                    foreach (ObjectId acObjid in acSSet.GetObjectIds())
                    {
                        // Ids that are not valid are skipped, so the result can be shorter than
                        // the selection set.
                        if (acObjid.IsValid)
                            returnIds.Add(acObjid);
                    }
                    Tx.Commit();
                }
            }

            return returnIds;
        }

        /// <summary>
        /// 取点
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="ptStart"></param>
        /// <returns></returns>
        public static bool getpoint(string msg, ref Point3d ptStart)
        {
            // Returns false when the user cancels or gives no point; ptStart is then left as the
            // caller passed it.
            bool isOK = false;
            PromptPointResult ptRes;
    
            // The message is assigned separately on the next step, so the empty constructor text
            // is replaced by msg.
            PromptPointOptions opts = new PromptPointOptions("");

            opts.Message = msg;

            ptRes = CAcadDb.acDoc.Editor.GetPoint(opts);

            if (ptRes.Status == PromptStatus.OK)
            {
                //得到选点
                ptStart = ptRes.Value;
                isOK = true;
            }
            return isOK;
        }
    }
}
