/*
 * Provides static AutoCAD editing helpers: closing and cleaning polylines, reading numbers and
 * keywords from the command line, splitting a polyline at points, joining lines, arcs and
 * polylines into one polyline, and creating, finding and recolouring groups. setCloseInPl,
 * ClearRY, CreateGroup and GetGroupById lock the document held in CAcadDb.acDoc and work inside
 * their own transaction. ClearRY calls setCloseInPl while its own transaction is still open, so
 * that call runs in a nested transaction. JoinPolyline calls itself: a first Line or Arc is turned
 * into a two-vertex Polyline, which is then joined with the second curve. setEntLayCL uses
 * GetGroups to find which groups an entity belongs to.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using System;
using System.Collections.Generic;

namespace AcEdPublicDll
{
    //AutoCAD实体编辑类库
    public class CAcadEntEdit
    {

        //闭合圆曲线
        public static void setCloseInPl(Database db, ObjectId id)
        {
            // Wraps the single id in a collection and delegates to the collection overload; the
            // count it returns is dropped.
            ObjectIdCollection idArr = new ObjectIdCollection();
            idArr.Add(id);
            setCloseInPl(db, idArr);
        }
        /// <summary>
        /// Returns how many polylines were actually closed. Only open lightweight Polyline entities
        /// with more than two vertices are closed. For an open 4-vertex polyline, an open 2-vertex
        /// polyline and a Line, the result is 1.
        /// </summary>
        public static int  setCloseInPl(Database db, ObjectIdCollection idArr)
        {
            int retNum=0;  
            // A null db falls back to the active document's database, but the lock is still taken
            // on CAcadDb.acDoc.
            if (db == null)
            {
                db = Application.DocumentManager.MdiActiveDocument.Database;
            }
            using (DocumentLock d = CAcadDb.acDoc.LockDocument())
            {
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Entity ent;
                        foreach (ObjectId id in idArr)
                        {
                            // Each id is opened for write and cast to Entity. If any step throws,
                            // control jumps to the catch: Commit is skipped, the transaction is
                            // disposed uncommitted and only the message is shown.
                            ent = (Entity)transaction.GetObject(id, OpenMode.ForWrite);
                            string entclass = "";
                            // The full runtime type name must match exactly, so derived or other
                            // polyline classes fall to default and are left as they are.
                            entclass = ent.GetType().ToString();
                            switch (entclass)
                            {
                                case "Autodesk.AutoCAD.DatabaseServices.Polyline":
                                case "Polyline":
                                    {
                                        Polyline pl = (Polyline)ent;
                                        if (!pl.Closed)
                                        {
                                            Point3d spot = pl.StartPoint;
                                            Point3d epot = pl.EndPoint;
                                            // A polyline with two or fewer vertices stays open and
                                            // is not counted.
                                            if (pl.NumberOfVertices > 2)
                                            {
                                                pl.Closed = true; retNum++;
                                            }
                                        }
                                        break;
                                    }
                                default: break;
                            }
                        }

                        transaction.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        CAcadDb.ShowMessage(ex.Message);
                    }
                }
            }
            return retNum;
        }

        /// <summary>
        /// 清除无用边线
        /// </summary>
        /// <param name="ent"></param>
        public static void ClearLY(ref Entity ent)
        {
            // Replaces ent with a copy made by offsetting 0.1 inward and then 0.1 back outward.
            // Any exception before the final assignment leaves ent unchanged and is swallowed.
            try
            {
                Curve curent = null;
                if (ent is Curve)
                {
                    curent = ent as Curve;
                }
                // The side a positive offset goes to depends on the curve's direction, so the
                // areas are compared instead of trusting the sign. For a 10 by 10 square (area
                // 100), the +0.1 copy is larger, so the -0.1 copy, about 9.8 by 9.8, becomes ply.
                DBObjectCollection objs = curent.GetOffsetCurves(0.1);
                Polyline ply = objs[0] as Polyline;
                if (ply.Area > curent.Area)
                {
                    ply.Dispose(); objs.Clear(); objs = curent.GetOffsetCurves(-0.1);
                    ply = objs[0] as Polyline;
                }
                objs.Clear();
                // This offsets the inner copy back out. If the result is smaller it went inward
                // again, so the opposite sign is used. For the square example this gives back a
                // copy of about 10 by 10.
                objs = ply.GetOffsetCurves(0.1);
                curent = objs[0] as Polyline;
                if (curent.Area < ply.Area)
                {
                    curent.Dispose(); objs.Clear(); objs = ply.GetOffsetCurves(-0.1);
                    curent = objs[0] as Polyline;
                }
                // The caller's original entity is neither erased nor disposed here.
                ent = curent;//整理后的曲线交回调用者
                // ply is only an intermediate step, so it is disposed. curent lives on through
                // ent.
                ply.Dispose();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Prompts for text and parses it as a double. OK with numeric text returns the value and
        /// sets isvalid true. Non-numeric text shows the text-height message and sets isvalid
        /// false. Any status other than OK returns 0.0 and leaves isvalid untouched.
        /// </summary>
        public static double Double(string message, ref bool isvalid)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            double x = 0.0;
            // 取键盘输入
            PromptStringOptions pr = new PromptStringOptions(message);
            PromptResult ppr = ed.GetString(pr);
            // The prompt status is compared by its enum name.
            if (ppr.Status.ToString() == "OK")
            {
                if (ppr.StringResult == "")
                {
                     // After an empty reply either the IsNullOrEmpty branch or the non-number
                     // branch runs. Both keep x, so an empty reply returns 3 with isvalid false.
                     x=3;
                }
               
               
                if (CWinFun.IsNUmber(ppr.StringResult.ToString()))
                {
                    if (!string.IsNullOrEmpty(ppr.StringResult))
                    {
                        x = Convert.ToDouble(ppr.StringResult.ToString());
                        isvalid = true;
                    }
                    else
                    {
                        isvalid = false;
                    }
                }
                else
                {
                    isvalid = false;
                    CAcadDb.ShowMessage("\n请输入正确的文字高度！");
                }
            }

            return x;
        }

        /// <summary>
        /// Works the same as Double(message, ref isvalid). The only difference is that an empty
        /// reply returns 1.5 with isvalid false.
        /// </summary>
        public static double GetDouble(string message, ref bool isvalid)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            double x = 0.0;
            // 取键盘输入
            PromptStringOptions pr = new PromptStringOptions(message);
            PromptResult ppr = ed.GetString(pr);
            if (ppr.Status.ToString() == "OK")
            {
                if (ppr.StringResult == "")
                {
                    x = 1.5;
                }


                if (CWinFun.IsNUmber(ppr.StringResult.ToString()))
                {
                    if (!string.IsNullOrEmpty(ppr.StringResult))
                    {
                        x = Convert.ToDouble(ppr.StringResult.ToString());
                        isvalid = true;
                    }
                    else
                    {
                        isvalid = false;
                    }
                }
                else
                {
                    isvalid = false;
                    CAcadDb.ShowMessage("\n请输入正确的文字高度！");
                }
            }

            return x;
        }

        /// <summary>
        /// Returns deff unless the reply is OK and numeric, non-empty text. Nothing is shown on bad
        /// input. With deff 2.5, typing 4 returns 4, while pressing Enter, cancelling or typing
        /// letters returns 2.5.
        /// </summary>
        public static double GetDouble(string message, double deff)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
           
            // 取键盘输入
            PromptStringOptions pr = new PromptStringOptions(message);
            PromptResult ppr = ed.GetString(pr);
            if (ppr.Status.ToString() == "OK")
            {
                if (CWinFun.IsNUmber(ppr.StringResult.ToString()))
                {
                    if (!string.IsNullOrEmpty(ppr.StringResult))
                    {
                        deff = Convert.ToDouble(ppr.StringResult.ToString());
                    }
                }
            }

            return deff;
        }

        public static double Double(string message)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // Any status other than OK returns 0.0, which the caller cannot tell apart from a
            // typed 0.
            PromptDoubleResult ppr = ed.GetDouble(message);
            if (ppr.Status == PromptStatus.OK)
            { return ppr.Value; }
            else
                return 0.0;
        }

       
        /// <summary>
        /// 选择关键字
        /// </summary>
        /// <param name="message"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public static string Keywords(string message, string[] keywords)
        {
            // keywords must hold at least one entry, because keywords[0] is set as the default; an
            // empty array throws.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptKeywordOptions ptko = new PromptKeywordOptions(message);
            for (int i = 0; i < keywords.Length; i++)
            {
                ptko.Keywords.Add(keywords[i]);
            }
            ptko.Keywords.Default = keywords[0];
            // Empty input is accepted. Any result whose status is not OK comes back as an empty
            // string.
            ptko.AllowNone = true;

            PromptResult ppr = ed.GetKeywords(ptko);
            if (ppr.Status == PromptStatus.OK)
                return ppr.StringResult;
            else
                return "";
        }

        /// <summary>
        /// 获取线上分段点
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="ptArr"></param>
        /// <returns></returns>
        public static DBObjectCollection getSplInPt(Polyline pl, Point3dCollection ptArr)
        {

            // Collects curve parameters only for points that getPtInPl finds on pl, in the order
            // of ptArr; other points are skipped. For a polyline from 0,0 to 10,0 with points
            // (5,0) and (5,1), only 0.5 is kept, giving two pieces.
            DBObjectCollection temCollection = new DBObjectCollection();
            DoubleCollection parObjects = new DoubleCollection();
            for (int i = 0; i < ptArr.Count; i++)
            {
                Point3d tepw = ptArr[i];
                if (!getPtInPl(pl, tepw))
                {
                    continue;
                }
                double par = pl.GetParameterAtPoint(tepw);
                parObjects.Add(par);
   
            }
            // The pieces returned are new objects that are not in the database, and the caller
            // owns them.
            temCollection=pl.GetSplitCurves(parObjects);
            return temCollection;
        }

        /// <summary>
        /// 点是否在曲线上
        /// </summary>
        /// <param name="pCurve"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static bool getPtInPl(Curve pCurve, Point3d pt)
        {
            // With extend false the closest point is taken on the curve itself, not on its
            // extension. A point lies on the curve when it is under 0.001 away, so (5,0.0005) is
            // on the x-axis segment but (5,0.002) is not.
            Point3d cpw = pCurve.GetClosestPointTo(pt, false);
            double b = CAcadMath.Dist2P(cpw, pt);
            if (b < 0.001)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 连接线段
        /// </summary>
        /// <param name="cur1"></param>
        /// <param name="cur2"></param>
        /// <param name="dTol"></param>
        /// <returns></returns>
        public static Polyline JoinPolyline(Curve cur1, Curve cur2, double dTol)
        {
            // Joins cur2 to cur1 when one of cur2's ends lies within dTol of one of cur1's ends.
            // Returns null for a null or closed cur1, for unsupported types, or when an exception
            // is thrown. If no ends match, the polyline comes back unchanged.
            try
            {
                Polyline poly = null;
                if (cur1 == null || cur1.Closed) return null;
                if (!cur1.GetType().Equals(typeof(Polyline)))
                {
                    //第一条线
                    poly = new Polyline();
                    if (cur1.GetType().Equals(typeof(Line)))
                    {

                        Line ln1 = (Line)cur1;
                        // Only X and Y go into the vertices. The start point's Z becomes the
                        // elevation and the line's properties are copied.
                        poly.AddVertexAt(0, new Point2d(ln1.StartPoint.X, ln1.StartPoint.Y), 0, 0, 0);
                        poly.AddVertexAt(1, new Point2d(ln1.EndPoint.X, ln1.EndPoint.Y), 0, 0, 0);
                        poly.Elevation = ln1.StartPoint.Z;
                        poly.SetPropertiesFrom(ln1);
                        if (cur2 != null)
                            poly = JoinPolyline(poly, cur2, dTol);
                        // The new polyline is added to model space after the join; cur1 itself
                        // stays in place.
                        CAcadEntity.AddToModelSpace(poly);
                        return poly;
                    }
                    else if (cur1.GetType().Equals(typeof(Arc)))
                    {

                        Arc arc1 = (Arc)cur1;
                        // The bulge is tan(sweep/4): a quarter arc (π/2) gives about 0.414 and a
                        // semicircle gives 1. The midpoint is used so CAcadMath.Clockwise can
                        // judge the arc's turning direction from start, mid and end.
                        Point3d midPt = arc1.GetPointAtParameter(arc1.EndParam * 0.5 + arc1.StartParam * 0.5);
                        double dAng = (arc1.EndAngle - arc1.StartAngle);
                        // The sweep wraps when the arc crosses angle 0. Start 350° and end 10°
                        // give -340°, which becomes 20°.
                        if (dAng < 0.0) dAng += CAcadMath.pi * 2;
                        double dBulge = Math.Tan(dAng / 4.0);
                        // When Clockwise reports -1, the bulge is made negative so the polyline
                        // segment turns the same way as the arc.
                        if (CAcadMath.Clockwise(arc1.StartPoint, midPt, arc1.EndPoint) == -1) dBulge = -dBulge;
                        poly.AddVertexAt(0, new Point2d(arc1.StartPoint.X, arc1.StartPoint.Y), dBulge, 0, 0);
                        poly.AddVertexAt(1, new Point2d(arc1.EndPoint.X, arc1.EndPoint.Y), 0, 0, 0);
                        poly.Elevation = arc1.StartPoint.Z;
                        poly.SetPropertiesFrom(arc1);
                        if (cur2 != null)
                            poly = JoinPolyline(poly, cur2, dTol);
                        CAcadEntity.AddToModelSpace(poly);
                        return poly;
                    }
                    return null;
                }
                else if (cur1.GetType().Equals(typeof(Polyline)))
                {
                    //第一条线
                    poly = (Polyline)cur1;
                    // An existing Polyline is edited in place, so it must be open for write, and
                    // it is not added to model space. If its ends already meet, it is only flagged
                    // closed and cur2 is ignored.
                    if (poly.StartPoint.DistanceTo(poly.EndPoint) < dTol)
                    {
                        if (!poly.Closed) poly.Closed = true;
                        return poly;
                    }
                    if (cur2 != null && cur2.GetType().Equals(typeof(Line)))
                    {
                        Line ln2 = (Line)cur2;
                        // Four end pairings are tried in order: end-start, end-end, start-start,
                        // start-end. The first match wins. The line's far end is appended at the
                        // end or inserted at index 0.
                        if ((CAcadEntEdit.dist(poly.EndPoint, ln2.StartPoint, poly.Elevation)) < dTol)
                        {
                            poly.AddVertexAt(poly.NumberOfVertices, new Point2d(ln2.EndPoint.X, ln2.EndPoint.Y), 0, 0, 0);
                        }
                        else if (CAcadEntEdit.dist(poly.EndPoint, ln2.EndPoint, poly.Elevation) < dTol)
                        {
                            poly.AddVertexAt(poly.NumberOfVertices, new Point2d(ln2.StartPoint.X, ln2.StartPoint.Y), 0, 0, 0);
                        }
                        else if (CAcadEntEdit.dist(poly.StartPoint, ln2.StartPoint, poly.Elevation) < dTol)
                        {
                            poly.AddVertexAt(0, new Point2d(ln2.EndPoint.X, ln2.EndPoint.Y), 0, 0, 0);
                        }
                        else if (CAcadEntEdit.dist(poly.StartPoint, ln2.EndPoint, poly.Elevation) < dTol)
                        {
                            poly.AddVertexAt(0, new Point2d(ln2.StartPoint.X, ln2.StartPoint.Y), 0, 0, 0);
                        }

                    }
                    else if (cur2 != null && cur2.GetType().Equals(typeof(Arc)))
                    {
                        Arc ln2 = (Arc)cur2;
                        Point3d midPt = ln2.GetPointAtParameter(ln2.EndParam * 0.5 + ln2.StartParam * 0.5);
                        double dAng = (ln2.EndAngle - ln2.StartAngle);
                        if (dAng < 0.0) dAng += CAcadMath.pi * 2;
                        double dBulge = Math.Tan(dAng / 4.0);
                        if (CAcadEntEdit.dist(poly.EndPoint, ln2.StartPoint, poly.Elevation) < dTol)
                        {
                            if (CAcadMath.Clockwise(ln2.StartPoint, midPt, ln2.EndPoint) == -1) dBulge = -dBulge;
                            // When appending, the arc's bulge goes on the old last vertex
                            // (NumberOfVertices - 2), because that vertex starts the new segment.
                            poly.AddVertexAt(poly.NumberOfVertices, new Point2d(ln2.EndPoint.X, ln2.EndPoint.Y), 0, 0, 0);
                            poly.SetBulgeAt(poly.NumberOfVertices - 2, dBulge);
                        }
                        else if (CAcadEntEdit.dist(poly.EndPoint, ln2.EndPoint, poly.Elevation) < dTol)
                        {
                            // Here the arc is walked from its end to its start, so its direction
                            // is checked with the points reversed.
                            if (CAcadMath.Clockwise(ln2.EndPoint, midPt, ln2.StartPoint) == -1) dBulge = -dBulge;
                            poly.AddVertexAt(poly.NumberOfVertices, new Point2d(ln2.StartPoint.X, ln2.StartPoint.Y), 0, 0, 0);
                            poly.SetBulgeAt(poly.NumberOfVertices - 2, dBulge);
                        }
                        else if (CAcadEntEdit.dist(poly.StartPoint, ln2.StartPoint, poly.Elevation) < dTol)
                        {
                            if (CAcadMath.Clockwise(ln2.EndPoint, midPt, ln2.StartPoint) == -1) dBulge = -dBulge;
                            // When prepending, the new first vertex carries the bulge of the
                            // segment that runs to the old first vertex.
                            poly.AddVertexAt(0, new Point2d(ln2.EndPoint.X, ln2.EndPoint.Y), dBulge, 0, 0);
                        }
                        else if (CAcadEntEdit.dist(poly.StartPoint, ln2.EndPoint, poly.Elevation) < dTol)
                        {
                            if (CAcadMath.Clockwise(ln2.StartPoint, midPt, ln2.EndPoint) == -1) dBulge = -dBulge;
                            poly.AddVertexAt(0, new Point2d(ln2.StartPoint.X, ln2.StartPoint.Y), dBulge, 0, 0);
                        }
                    }
                    else if (cur2 != null && cur2.GetType().Equals(typeof(Polyline)))
                    {
                        Polyline ln2 = (Polyline)cur2;
                        if (poly.EndPoint.DistanceTo(ln2.StartPoint) < dTol)
                        {
                            // ln2's first vertex coincides with poly's end, so copying starts at
                            // index 1. Segment c-1's bulge goes on the vertex just before the new
                            // one. A 3-vertex ln2 adds vertices 1 and 2 with bulges 0 and 1.
                            for (int c = 1; c < ln2.NumberOfVertices; c++)
                            {
                                poly.AddVertexAt(poly.NumberOfVertices, ln2.GetPoint2dAt(c), 0, 0, 0);
                                poly.SetBulgeAt(poly.NumberOfVertices - 2, ln2.GetBulgeAt(c - 1));
                            }
                        }
                        else if (poly.EndPoint.DistanceTo(ln2.EndPoint) < dTol)
                        {
                            // ln2 is walked backwards from its second-to-last vertex. Each bulge
                            // is negated because reversing a segment flips the side its arc bulges
                            // to.
                            for (int c = ln2.NumberOfVertices - 2; c >= 0; c--)
                            {
                                poly.AddVertexAt(poly.NumberOfVertices, ln2.GetPoint2dAt(c), 0, 0, 0);
                                poly.SetBulgeAt(poly.NumberOfVertices - 2, -ln2.GetBulgeAt(c));
                            }
                        }
                        else if (poly.StartPoint.DistanceTo(ln2.StartPoint) < dTol)
                        {
                            // Inserting each vertex at index 0 reverses ln2's order, so the bulges
                            // are negated. SetBulgeAt(0) sets the segment that runs to the
                            // previous first vertex.
                            for (int c = 1; c < ln2.NumberOfVertices; c++)
                            {
                                poly.AddVertexAt(0, ln2.GetPoint2dAt(c), 0, 0, 0);
                                poly.SetBulgeAt(0, -ln2.GetBulgeAt(c - 1));
                            }
                        }
                        else if (poly.StartPoint.DistanceTo(ln2.EndPoint) < dTol)
                        {
                            // Inserting at index 0 while walking backwards leaves ln2 in its
                            // forward order, so the bulges keep their sign.
                            for (int c = ln2.NumberOfVertices - 2; c >= 0; c--)
                            {
                                poly.AddVertexAt(0, ln2.GetPoint2dAt(c), 0, 0, 0);
                                poly.SetBulgeAt(0, ln2.GetBulgeAt(c));
                            }
                        }
                    }
                    else
                    {
                        // A null cur2, or any type other than Line, Arc or Polyline, gives null
                        // here.
                        return null;
                    }
                    // Closing adds a segment back to the first vertex, so a last vertex that
                    // repeats the first is removed. Three lines forming a triangle end up as a
                    // closed polyline with 3 vertices.
                    if (poly.StartPoint.DistanceTo(poly.EndPoint) < dTol)
                    {
                        poly.Closed = true;
                        poly.RemoveVertexAt(poly.NumberOfVertices - 1);
                    }
                    return poly;
                }
                return poly;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 两点距离
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="elevation"></param>
        /// <returns></returns>
        public static double dist(Point3d pt1, Point3d pt2, double elevation)
        {
            // When pt1.Z equals elevation this is the plain 3D distance. Otherwise it combines the
            // X/Y gap with the gap between pt1.Z and elevation and ignores pt2.Z. For pt1 (0,0,5),
            // pt2 (3,4,100) and elevation 0, it returns √50 ≈ 7.07.
            double dist;
            double dX = pt2.X - pt1.X;
            double dY = pt2.Y - pt1.Y;
            double dZ = elevation - pt1.Z;
            if (pt1.Z != elevation)
                dist = Math.Sqrt(dX * dX + dY * dY + dZ * dZ);
            else
                dist = pt1.DistanceTo(pt2);
            return dist;
        }


        #region 清除
        /// <summary>
        /// Removes polyline vertices that repeat the next vertex, with the last vertex compared
        /// against vertex 0, then closes the polyline if it is open. Other entity types are left
        /// unchanged.
        /// </summary>
        public static void ClearRY(ObjectId objId)
        {
            using (DocumentLock dl = CAcadDb.acDoc.LockDocument())
            {
                using (Transaction trans = CAcadDb.acDoc.Database.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForWrite);

                        if (ent is Polyline)
                        {
                            Polyline pl = ent as Polyline;
                            for (int i = 0; i <= pl.NumberOfVertices - 1; i++)
                            {
                                Point3d tpw, npw;
                                tpw = default(Point3d);
                                npw = default(Point3d);
                                if (i == pl.NumberOfVertices - 1)
                                {
                                    tpw = pl.GetPoint3dAt(i);
                                    npw = pl.GetPoint3dAt(0);
                                }
                                else
                                {
                                    tpw = pl.GetPoint3dAt(i);
                                    npw = pl.GetPoint3dAt(i + 1);
                                }
                                if (CAcadMath.isSamePt(npw, tpw))
                                {
                                    // i-- checks the same index again against the vertex that has
                                    // moved up. A,A,B,C,A becomes A,B,C,A, and then the last A
                                    // matches vertex 0, leaving A,B,C.
                                    pl.RemoveVertexAt(i); i--;
                                }
                            }
                            if (pl.Closed == false)
                            {
                                // setCloseInPl starts its own transaction inside this one and
                                // closes the polyline only if more than two vertices remain.
                                setCloseInPl(CAcadDb.CurrentDB, objId);
                            }


                        }
                        trans.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        CAcadDb.ShowMessage(ex.Message);
                    }
                }
            }

        }
        #endregion

        /// <summary>
        /// 创建组
        /// </summary>
        /// <param name="objIds"></param>
        /// <param name="groupName"></param>
        public static void CreateGroup(ObjectIdCollection objIds,string groupName)
        {
            // The second argument makes the group selectable. There is no try block, so an
            // exception leaves the transaction uncommitted.
            Group group = new Group(groupName, true);
           
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;

            using (DocumentLock dl = CAcadDb.acDoc.LockDocument())
            {
                using (Transaction acTrans = tm.StartTransaction())
                {

                    DBDictionary groupDict = (DBDictionary)tm.GetObject(
                    db.GroupDictionaryId, OpenMode.ForWrite, false);
                    // The group is stored in the named group dictionary under groupName before the
                    // ids are appended.
                    groupDict.SetAt(groupName, group);
                    foreach (ObjectId objid in objIds)
                    {
                        group.Append(objid);
                    }

                    // Registering the new group with the transaction lets Commit keep it.
                    tm.AddNewlyCreatedDBObject(group, true);
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 获取对象的所有组
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static List<Group> GetGroups(Entity ent)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            List<Group> groups = new List<Group>();
            DBObject dbo = ent;
                // A group is a persistent reactor on each of its members, so the entity's reactor
                // ids lead to the groups that contain it. The entity must already be in the
                // database.
                ObjectIdCollection rIds = dbo.GetPersistentReactorIds();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId ida in rIds)
                    {
                        DBObject temobj = trans.GetObject(ida,
                                           OpenMode.ForRead, false);

                        // The namespace is stripped so only objects whose runtime type is exactly
                        // Group are kept.
                        if ((temobj.GetType().ToString().Replace("Autodesk.AutoCAD.DatabaseServices.", "")) == "Group")
                        {
                            Group group = (Group)temobj;
                            groups.Add(group);
                        }

                    }
                    trans.Commit();//在调用者的事务中时，组随之保持打开，供调用者使用
                }
            return groups;
        }
 

        /// <summary>
        /// 获取ID
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public static ObjectIdCollection GetGroupById(string groupid)
        {
            // The match is on the dictionary key, which is the group's name. Only member ids that
            // are not erased are returned, and the collection is empty when no name matches.
            ObjectIdCollection ids = new ObjectIdCollection();
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
            using (DocumentLock dl = CAcadDb.acDoc.LockDocument())
            {
                using (Transaction acTrans = tm.StartTransaction())
                {
                    DBDictionary groupDict = (DBDictionary)tm.GetObject(
                    db.GroupDictionaryId, OpenMode.ForWrite, false);
                    foreach (DBDictionaryEntry item in groupDict)
                    {
                        string grId = item.Key.ToString();
                        if (grId == groupid)
                        {
                            ObjectId ObId = item.Value;
                            Group thatgroup = (Group)tm.GetObject(ObId, OpenMode.ForRead);
                            ObjectId[] Ids = thatgroup.GetAllEntityIds();
                            for (int i = 0; i < Ids.Length; i++)
                            {
                                ObjectId id = Ids[i];
                                if (!id.IsErased)
                                {
                                    ids.Add(id);
                                }

                            }

                        }
                    }
                }
            }



            return ids;
        }

        /// <summary>
        /// 设置图层及颜色
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="layer"></param>
        /// <param name="cl"></param>
        public static void setEntLayCL(Entity ent, string layer, Color cl)
        {
            // ent is changed directly, so the caller must have it open for write.
            ent.Layer = layer;
            ent.Color = cl;
            List<Group> lgp = GetGroups(ent);
            if (lgp.Count > 0)
            {
                using (Transaction trans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    // Every member of every group that holds ent is opened for write and given the
                    // same layer and colour, ent included. An entity in one 3-member group
                    // recolours all three.
                    for (int j = 0; j < lgp.Count; j++)
                    {
                        Group group = lgp[j];
                        ObjectId[] ids = group.GetAllEntityIds();
                        for (int i = 0; i < ids.Length; i++)
                        {
                            Entity te = ((Entity)trans.GetObject(ids[i], OpenMode.ForWrite));
                            te.Layer = layer;
                            te.Color = cl;
                        }
                    }
                    trans.Commit();
                }
            }
        }
    }
}
