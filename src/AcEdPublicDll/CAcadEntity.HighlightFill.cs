/*
 * Converts supported curve entities (lightweight polylines, lines, arcs, circles, 2D and 3D
 * polylines, splines) into lightweight Polyline objects, and provides helpers that highlight,
 * select or zoom to an entity, fill boundaries with solid hatches, and bring entities to the top
 * of the model-space draw order. Conversion picks a branch from the runtime type name; the
 * ObjectId overload opens the entity and then delegates to it. The highlight and center helpers
 * lock the document, open the entity in a transaction, pass its layer to CAcadLayer.setLayOn, and
 * then call ZoomWindow_B07, which only changes the view while model space is active. The hatch
 * helpers either close one polyline and fill it, or merge several boundaries into one hatch.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace AcEdPublicDll
{
    public partial class CAcadEntity
    {
        /// <summary>
        /// 将图元(Entity)转向成 Polyline
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ent">Entity</param>
        /// <returns></returns>
        public static Polyline CrueToPl(Document doc, Entity ent)
        {
            // Starts as an empty polyline that is not in any database; if the type name matches
            // none of the branches below, this empty polyline is what gets returned.
            Polyline pl = new Polyline();
            if (ent.GetType().Name.ToUpper() == "POLYLINE")
            {
                // A lightweight polyline is returned as-is, so the caller receives the same object
                // it passed in, not a copy.
                pl = ent as Polyline;
            }
            else if (ent.GetType().Name.ToUpper() == "LINE")
            {
                Line ac = ent as Line;
                // Only X and Y are kept, so Z is dropped; both bulges are 0, giving one straight
                // segment.
                pl.AddVertexAt(0, new Point2d(ac.StartPoint.X, ac.StartPoint.Y), 0, 0, 0);
                pl.AddVertexAt(1, new Point2d(ac.EndPoint.X, ac.EndPoint.Y), 0, 0, 0);
            }
            else if (ent.GetType().Name.ToUpper() == "ARC")
            {
                Arc arc = ent as Arc;
                // The bulge is tan(θ/4) for an included angle θ, computed as sagitta over
                // half-chord: s1 is the half-chord, s2 is the distance from centre to chord, and r
                // - s2 is the sagitta.
                double r = arc.Radius;
                Point3d ptStart = arc.StartPoint;
                Point3d ptEnd = arc.EndPoint;
                double stAngle = arc.StartAngle;
                double endAngle = arc.EndAngle;
                double s1 = CAcadMath.Dist2P(ptStart, ptEnd) / 2;
                // When the arc is longer than half the circumference, the centre lies on the far
                // side of the chord, so s2 is negative; Math.Max(0, …) keeps rounding from
                // producing a negative root. For r=1 and a 90° arc, s1=0.7071, s2=0.7071 and
                // mid=0.4142=tan(22.5°); for a 270° arc, s2=-0.7071 and mid=2.414=tan(67.5°).
                double s2 = arc.Length > Math.PI * r ? -Math.Sqrt(Math.Max(0, r * r - s1 * s1)) : Math.Sqrt(Math.Max(0, r * r - s1 * s1));
                double mid = (r - s2) / s1;
                Point3d pm = arc.GetPointAtDist(arc.Length / 2);
                // The midpoint by length is used with CAcadMath.Clockwise to find the arc's
                // turning sense; when that call returns -1 the bulge is negated, because a
                // negative bulge makes the polyline segment turn clockwise.
                if (CAcadMath.Clockwise(ptStart, pm, ptEnd) == -1)
                {
                    mid = -1 * mid;
                }
                // The bulge sits on the start vertex because it describes the segment that leaves
                // that vertex; the end vertex's bulge is irrelevant for an open two-vertex
                // polyline.
                pl.AddVertexAt(0, new Point2d(ptStart.X, ptStart.Y), mid, 0, 0);
                pl.AddVertexAt(1, new Point2d(ptEnd.X, ptEnd.Y), 0, 0, 0);
            }
            else if (ent.GetType().Name.ToUpper() == "CIRCLE")
            {
                Circle cir = ent as Circle;
                double r = cir.Radius;
                Point3d p0 = cir.Center;
                // The four quadrant points are taken counter-clockwise (east, north, west, south),
                // so every quarter segment gets the same positive bulge.
                Point3d p1 = new Point3d(p0.X + r, p0.Y, 0);
                Point3d p2 = new Point3d(p0.X, p0.Y + r, 0);
                Point3d p3 = new Point3d(p0.X - r, p0.Y, 0);
                Point3d p4 = new Point3d(p0.X, p0.Y - r, 0);
                // ss is the chord between adjacent quadrant points, r√2, so s1 ends up as (r -
                // r√2/2)/(r√2/2) = √2 - 1 ≈ 0.4142 = tan(22.5°) for any radius. For example, r=10
                // gives ss=14.142 and (10 - 7.071)/7.071 = 0.4142.
                double ss = CAcadMath.Dist2P(p1, p2);
                double s1 = ss / 2;
                s1 = r - s1;
                s1 = s1 / (ss / 2);
                pl.AddVertexAt(0, new Point2d(p1.X, p1.Y), s1, 0, 0);
                pl.AddVertexAt(1, new Point2d(p2.X, p2.Y), s1, 0, 0);
                pl.AddVertexAt(2, new Point2d(p3.X, p3.Y), s1, 0, 0);
                pl.AddVertexAt(3, new Point2d(p4.X, p4.Y), s1, 0, 0);
                // Closing the polyline adds the fourth quarter from the south point back to the
                // east point.
                pl.Closed = true;
            }
            else if (ent.GetType().Name.ToUpper() == "POLYLINE2D")
            {
                Polyline2d pl2 = ent as Polyline2d;
                Poly2dType ptype = pl2.PolyType;
                if (ptype == Poly2dType.SimplePoly || ptype == Poly2dType.FitCurvePoly)
                {
                    int i = 0;
                    // Vertices are opened one by one for read through OpenObject; the counter i
                    // advances only for vertices that are kept, so the indices stay contiguous.
                    foreach (ObjectId objid in pl2)
                    {
                        Vertex2d ver2d = OpenObject(null, objid, OpenMode.ForRead) as Vertex2d;
                        // Curve-fit vertices are generated by fitting, so they are skipped; the
                        // original vertices keep their own bulges, which reproduces the unfitted
                        // shape.
                        if (ver2d.VertexType == Vertex2dType.CurveFitVertex) continue;
                        pl.AddVertexAt(i++, new Point2d(ver2d.Position.X, ver2d.Position.Y),
                                                                  ver2d.Bulge, 0, 0);
              

                    }
                }
                else if (ptype == Poly2dType.QuadSplinePoly || ptype == Poly2dType.CubicSplinePoly)
                {
                    int i = 0;
                    foreach (ObjectId objid in pl2)
                    {
                        Vertex2d ver2d = OpenObject(null, objid, OpenMode.ForRead) as Vertex2d;
                        if (ver2d.VertexType != Vertex2dType.SplineFitVertex) continue;//只取曲线经过的拟合点，控制点只是框架
                        // Fit points are joined by straight segments, so the result approximates
                        // the spline through the points it passes, not a smooth curve.
                        pl.AddVertexAt(i++, new Point2d(ver2d.Position.X, ver2d.Position.Y), 0, 0, 0);
                    }
                }
                // Closure is copied after the vertices are added, so the last kept vertex connects
                // back to the first.
                if (pl2.Closed)
                {
                    pl.Closed = true;
                }
            }
            else if (ent.GetType().Name.ToUpper() == "POLYLINE3D")
            {
                Polyline3d pl3 = ent as Polyline3d;
                Poly3dType ptype = pl3.PolyType;
                if (ptype == Poly3dType.SimplePoly)
                {
                    int i = 0;

                    foreach (ObjectId objid in pl3)
                    {
                        PolylineVertex3d ver3d = OpenObject(null, objid, OpenMode.ForRead) as PolylineVertex3d;
                        // Only simple vertices are kept; as in the other branches, Z is dropped
                        // and the segments are straight.
                        if (ver3d.VertexType != Vertex3dType.SimpleVertex) continue;

                        pl.AddVertexAt(i++, new Point2d(ver3d.Position.X, ver3d.Position.Y), 0, 0, 0);
                    }
                }
                else if (ptype == Poly3dType.CubicSplinePoly || ptype == Poly3dType.QuadSplinePoly)
                {
                    int i = 0;
                    foreach (ObjectId objid in pl3)
                    {
                        PolylineVertex3d ver3d = OpenObject(null, objid, OpenMode.ForRead) as PolylineVertex3d;
                        // For spline-fit 3D polylines only fit vertices are kept, which drops the
                        // control frame.
                        if (ver3d.VertexType == Vertex3dType.FitVertex)
                        {

                            pl.AddVertexAt(i++, new Point2d(ver3d.Position.X, ver3d.Position.Y), 0, 0, 0);

                        }
                    }


                }
                if (pl3.Closed)
                {
                    pl.Closed = true;
                }
            }

            else if (ent.GetType().Name.ToUpper() == "SPLINE") //样线
            {
                Spline spl = ent as Spline;
                // d1 is the distance already covered along the spline; dl is the total length,
                // measured at the end parameter for closed splines and at the end point otherwise.
                double d1 = 0;
                double dl = 0;
                if (spl.Closed)
                {
                    Point3d ptEnd = new Point3d(spl.EndPoint.X - 0.1, spl.EndPoint.Y - 0.1, 0);//获取当前spline的结束点      
                    double dParameter = spl.EndParam;//spline的结束点的参数
                    dl = spl.GetDistanceAtParameter(dParameter); //spline结束点处的长度

                }
                else dl = spl.GetDistAtPoint(spl.EndPoint);

                Point3dCollection pts = new Point3dCollection();
                // The base step is one fiftieth of the length. The thresholds are turning angles
                // in radians: below sita1 (0.025) a stretch counts as too flat, and at most sita2
                // (0.04) a sample is accepted.
                long n = 50;
                double sita1 = 0.025;
                double sita2 = 0.04;
                // This sampling places more points where the spline bends sharply and fewer where
                // it is nearly straight.
                double d = dl / n;
                pts.Add(spl.StartPoint);
                while (d1 < dl)
                {
                    // The loop stops once the third sample would reach or pass the end; whatever
                    // remains becomes one straight segment to the end point, which is added after
                    // the loop.
                    if (d1 + d * 2 >= dl) break;
                    Point3d pt1 = spl.GetPointAtDist(d1);
                    Point3d pt2 = spl.GetPointAtDist(d1 + d);
                    Point3d pt3 = spl.GetPointAtDist(d1 + d * 2);
                    Vector3d v1 = pt1 - pt2;
                    v1 = v1.GetNormal();
                    Vector3d v2 = pt2 - pt3;
                    v2 = v2.GetNormal();
                    // dangle is the change of direction between the chords pt1→pt2 and pt2→pt3.
                    // For example, with dl=100 the step starts at 2, and on a nearly straight
                    // stretch it grows to 3, then 4.5, and so on until the angle reaches sita1.
                    double dangle = v1.GetAngleTo(v2);
                    if (dangle < sita1)
                    {
                        // A flat stretch lengthens the step by half and samples again from the
                        // same d1 without adding a point; if the growth carries past the end, the
                        // check above ends the loop.
                        d = d + d / 2;
                        continue;
                    }
                    if (dangle <= sita2)
                    {
                        pts.Add(pt2);
                        d1 += d;
                        continue;
                    }
                    // On a sharp bend the step shrinks to two thirds repeatedly until the turn
                    // falls below sita2; the middle point is then accepted and d1 advances by the
                    // reduced step.
                    while (dangle > sita2)
                    {
                        d = d * 2 / 3;
                        pt2 = spl.GetPointAtDist(d1 + d);
                        pt3 = spl.GetPointAtDist(d1 + d * 2);
                        v1 = pt1 - pt2;
                        v1 = v1.GetNormal();
                        v2 = pt2 - pt3;
                        v2 = v2.GetNormal();
                        dangle = v1.GetAngleTo(v2);
                        if (dangle < sita2)
                        {
                            pts.Add(pt2);
                            d1 += d;
                            break;
                        }
                    }
                    // After each accepted point the step resets to the base length, so growing or
                    // shrinking never carries over to the next stretch.
                    d = dl / n;
                }
                pts.Add(spl.EndPoint);
                // The collected points, from the start point to the end point, are passed to
                // CreatPline; that replaces the empty polyline created at the top of the method.
                pl = CreatPline(pts);
                if (spl.Closed)
                {
                    pl.Closed = true;
                }

            }

            return pl;
        }
        /// <summary>
        /// 将图元(Entity)转向成 Polyline
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="id">ObjectId</param>
        /// <returns></returns>
        public static Polyline CrueToPl(Document doc, ObjectId id)
        {
            // Returns null for a null or erased id instead of an empty polyline, so callers of
            // this overload must check for null.
            if (id.IsNull || id.IsErased)
            {
                return null;
            }
            if (doc == null) doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // The entity is opened for read, and the conversion runs on it with the resolved
            // document.
            Entity ent = OpenObject(doc, id, OpenMode.ForRead);
            return CrueToPl(doc, ent);
        }
        /// <summary>
        /// 预显  点构造选择
        /// </summary>
        /// <param name="acDoc"></param>
        /// <param name="objectid"></param>
        /// <returns></returns>
        public static bool HighLightEntity(Document acDoc, ObjectId objectid)
        {
            if (acDoc == null) acDoc = Application.DocumentManager.MdiActiveDocument;

            using (acDoc.LockDocument())
            {
                using (Transaction tx = acDoc.Database.TransactionManager.StartTransaction())
                {
                    // The third argument allows erased objects to be opened. Write mode is
                    // requested, and the transaction is committed at the end.
                    Entity ent = (Entity)tx.GetObject(objectid, OpenMode.ForWrite, true);
                    CAcadLayer.setLayOn(ent.Layer);
                    ObjectId[] objids = new ObjectId[1];
                    objids[0] = ent.Id;
                    // A Null subentity type with index 0 plus a path holding only the entity's own
                    // id refers to the whole entity, not to one of its parts.
                    SubentityId sunid = new SubentityId(SubentityType.Null, 0);

                    FullSubentityPath fullpath = new FullSubentityPath(objids, sunid);
                    ent.Highlight(fullpath, false);
                    ent.SetGripStatus(GripStatus.GripsDone);
                    double distTol;
                    Point3d newMaxPt3d;
                    Point3d newMinPt3d;
                    // The margin is a tenth of the extents' diagonal. For extents (0,0)-(30,40),
                    // the diagonal is 50 and the margin is 5, so the zoom window is
                    // (-5,-5)-(35,45). The maximum corner is passed first, but ZoomWindow_B07 uses
                    // a midpoint and absolute sizes, so the order does not matter.
                    distTol = ent.GeometricExtents.MaxPoint.DistanceTo(ent.GeometricExtents.MinPoint);

                    distTol /= 10;
                    newMaxPt3d = new Point3d(ent.GeometricExtents.MaxPoint.X + distTol, ent.GeometricExtents.MaxPoint.Y + distTol, 0);

                    newMinPt3d = new Point3d(ent.GeometricExtents.MinPoint.X - distTol, ent.GeometricExtents.MinPoint.Y - distTol, 0);
                    ZoomWindow_B07(newMaxPt3d, newMinPt3d);
                    tx.Commit();
                }
            }
            // Returns true whenever no exception escapes; there is no false path.
            return true;
        }
        /// <summary>
        /// 预显  点构造选择
        /// </summary>
        /// <param name="acDoc"></param>
        /// <param name="objectid"></param>
        /// <returns></returns>
        public static bool HighLightEntityEx(Document acDoc, ObjectId objectid)
        {
            if (acDoc == null) acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;
            using (acDoc.LockDocument())
            {
                using (Transaction tx = acDoc.Database.TransactionManager.StartTransaction())
                {
                    Entity ent = (Entity)tx.GetObject(objectid, OpenMode.ForWrite, true);
                    CAcadLayer.setLayOn(ent.Layer);
                    ObjectId[] objids = new ObjectId[1];
                    objids[0] = ent.Id;
                    // Unlike HighLightEntity, this does not zoom; instead it makes the entity the
                    // editor's implied (pickfirst) selection, so a command started next can act on
                    // it.
                    ent.Highlight();
                    ed.SetImpliedSelection(objids);
                    tx.Commit();
                }
            }
            return true;
        }
        public static void ClearHighLight(ObjectId objid)
        {
            // Always works on the active document, no matter which document owns objid.
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            using (acDoc.LockDocument())
            {
                using (Transaction tx = CAcadDb.Editor.Document.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // Opened in notify mode, which is enough to call Unhighlight. Any
                        // exception, including an id that does not cast to Entity, aborts the
                        // transaction and is swallowed.
                        Entity ent = tx.GetObject(objid, OpenMode.ForNotify) as Entity;
                        ent.Unhighlight();
                        ent.Dispose();
                        tx.Commit();
                    }
                    catch (System.Exception)
                    {
                        tx.Abort();
                    }


                }
            }
        }
        /// <summary>
        /// 预显  点构造选择
        /// </summary>
        /// <param name="acDoc"></param>
        /// <param name="objectid"></param>
        /// <returns></returns>
        public static bool CenterEntity(Document acDoc, ObjectId objectid)
        {
            if (acDoc == null) acDoc = Application.DocumentManager.MdiActiveDocument;

            using (acDoc.LockDocument())
            {
                using (Transaction tx = acDoc.Database.TransactionManager.StartTransaction())
                {
                    Entity ent = (Entity)tx.GetObject(objectid, OpenMode.ForWrite, true);
                    CAcadLayer.setLayOn(ent.Layer);

                    double distTol;
                    Point3d newMaxPt3d;
                    Point3d newMinPt3d;
                    // Same flow as HighLightEntity without the highlight, and the margin is the
                    // full diagonal. Extents (0,0)-(30,40) give a window of (-50,-50)-(80,90), so
                    // the entity appears small and centred.
                    distTol = ent.GeometricExtents.MaxPoint.DistanceTo(ent.GeometricExtents.MinPoint);

                    newMaxPt3d = new Point3d(ent.GeometricExtents.MaxPoint.X + distTol, ent.GeometricExtents.MaxPoint.Y + distTol, 0);

                    newMinPt3d = new Point3d(ent.GeometricExtents.MinPoint.X - distTol, ent.GeometricExtents.MinPoint.Y - distTol, 0);
                    ZoomWindow_B07(newMaxPt3d, newMinPt3d);
                    tx.Commit();
                }
            }
            return true;
        }
        /// <summary>
        /// 动态缩放B_07
        /// </summary>
        /// <param name="ldPoint">左下点</param>
        /// <param name="ruPoint">右上点</param>
        public static void ZoomWindow_B07(Point3d ldPoint, Point3d ruPoint)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            try
            {
                //将视口zoom到指定范围
                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    // The view changes only while model space is current (TileMode true); in a
                    // paper space layout the transaction commits with no effect.
                    if (db.TileMode) //模型空间视口
                    {
                        //设置视图
                        ViewTableRecord view = new ViewTableRecord();
                        view.IsPaperspaceView = false;
                        //设置视图中心点
                        view.CenterPoint = new Point2d((ldPoint.X + ruPoint.X) / 2, (ldPoint.Y + ruPoint.Y) / 2);
                        //设置视图高度 
                        view.Height = Math.Abs(ruPoint.Y - ldPoint.Y);
                        //设置视图宽度
                        view.Width = Math.Abs(ruPoint.X - ldPoint.X);
                        //设置视图方向
                        view.ViewDirection = db.Ucsxdir.CrossProduct(db.Ucsydir);
                        //将视图置为当前视图
                        ed.SetCurrentView(view);
                        view.Dispose();
                    }
                    ts.Commit();
                }

            }
            catch (System.Exception)
            {
            }
            return;
        }
        /// <summary>
        /// 将多线段变为阴影线
        /// </summary>
        /// <param name="obi">对象Id</param>
        /// <param name="colorindex">填充阴影线颜色(0-256)</param>
        /// <returns></returns>
        public static ObjectId SetFillPl(ObjectId obi, int colorindex)
        {
            ObjectId objrt = ObjectId.Null;
            // The fill is built only when IsValueId returns false for the id; otherwise
            // ObjectId.Null is returned at once.
            if (!IsValueId(obi))
            {
                try
                {
                    Entity ent = OpenObject(CAcadDb.acDoc, obi, OpenMode.ForRead);
                    if (ent is Polyline)
                    {
                        Polyline pl = ent as Polyline;
                        if (pl != null)
                        {
                            if (!pl.Closed)
                            {
                                // An open polyline is closed first through
                                // CAcadEntEdit.setCloseInPl, so the boundary forms a closed loop
                                // before it is hatched.
                                CAcadEntEdit.setCloseInPl(CAcadDb.CurrentDB, obi);
                            }
                            Hatch hat = new Hatch();
                            hat.Elevation = 0;
                            hat.HatchStyle = HatchStyle.Normal;
                            hat.HatchObjectType = HatchObjectType.HatchObject;
                            hat.GradientOneColorMode = true;
                            // Indices from 0 to 256 are used as given; anything outside that range
                            // inherits the polyline's own color index.
                            if (colorindex < 0 || colorindex > 256)
                            {
                                hat.ColorIndex = pl.ColorIndex;
                            }
                            else
                            {
                                hat.ColorIndex = colorindex;
                            }

                            hat.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                            ObjectIdCollection ids = new ObjectIdCollection();

                            ids.Add(pl.ObjectId);
                            if (ids.Count > 0)
                            {
                                // The loop holds exactly the one polyline id, so the count check
                                // always passes. The hatch is built in memory and handed to
                                // AddToModelSpace, and its ObjectId is read only afterwards.
                                hat.AppendLoop(HatchLoopTypes.Default, ids);
                                hat.EvaluateHatch(true);
                                // The hatch is placed on the polyline's layer, so the two are
                                // shown or hidden together.
                                hat.LayerId = pl.LayerId;
                                AddToModelSpace(hat);
                                objrt = hat.ObjectId;
                            }


                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
            return objrt;
        }
        /// <summary>
        ///  将多线段变为阴影线
        /// </summary>
        /// <param name="objcol">对象Id集合</param>
        /// <param name="colorindex">填充阴影线颜色(0-256)</param>
        /// <returns></returns>
        public static ObjectId SetFillPl2(ObjectIdCollection objcol, int colorindex)
        {
            ObjectId objrt = ObjectId.Null;
            try
            {
                Hatch hat = new Hatch();
                hat.Elevation = 0;
                hat.HatchStyle = HatchStyle.Normal;
                hat.HatchObjectType = HatchObjectType.HatchObject;
                hat.GradientOneColorMode = true;
                if (colorindex < 0 || colorindex > 256)
                {
                    // An out-of-range index falls back to color index 1 here, unlike SetFillPl,
                    // which inherits the boundary's color.
                    hat.ColorIndex = 1;
                }
                else
                {
                    hat.ColorIndex = colorindex;
                }

                hat.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                ObjectIdCollection ids = new ObjectIdCollection();
                for (int j = 0; j < objcol.Count; j++)
                {
                    // The list is cleared on each pass, so every boundary becomes its own
                    // outermost loop in a single hatch object.
                    ids.Clear();

                    ids.Add(objcol[j]);
                    hat.AppendLoop(HatchLoopTypes.Outermost, ids);
                }
                // Any exception, whether from a bad boundary or from adding to model space, leaves
                // objrt as ObjectId.Null.
                hat.EvaluateHatch(true);
                AddToModelSpace(hat);
                objrt = hat.ObjectId;
            }
            catch (System.Exception)
            {
            }
            return objrt;
        }
        //----------------------------------
        // 对现有边界使用填充表面模式(渐变模式)
        //----------------------------------

        public static ObjectId HatchEnity(Database db,
                                   string patternName,
                                   double scale,
                                   double degree,
                                   ObjectIdCollection entids
                                   )
        {
            // Receives the id that AppendEntity returns. The hatch is in model space before any
            // loop is added, which associativity needs.
            ObjectId reidd = ObjectId.Null;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                // 默认填充模式   :  实体
                Hatch hat = new Hatch();




                // 设置填充属性(填充边界类型)
                hat.SetHatchPattern(
                HatchPatternType.PreDefined,
                "SOLID");

                // 实体添加到模型的块表记录中
                BlockTable bt =
                (BlockTable)trans.GetObject(db.BlockTableId,
                OpenMode.ForRead);

                // 获取模型空间块表记录
                BlockTableRecord modelSpace = (BlockTableRecord)
                trans.GetObject(bt[BlockTableRecord.ModelSpace],
                OpenMode.ForWrite);

                // 添加到模型空间记录中
                reidd = modelSpace.AppendEntity(hat);

                // 添加到事务中(实体)
                trans.AddNewlyCreatedDBObject(hat, true);

                // 关联填充区域和边界(填充和边界一体化)
                hat.Associative = true;
                // Associative is set before the loops are appended, so each boundary is linked to
                // the hatch and the fill follows later edits of its boundaries.
                ObjectIdCollection sunents = new ObjectIdCollection();
                sunents.Clear();
                // entids must hold at least one id, because the first element is read
                // unconditionally and becomes the outer boundary.
                sunents.Add(entids[0]);
                hat.AppendLoop(HatchLoopTypes.Outermost, sunents);
                for (int i = 1; i < entids.Count; i++)
                {
                    sunents.Clear();
                    sunents.Add(entids[i]);
                    // Every later id is appended as a default loop, so it is treated as an island
                    // inside the outer boundary.
                    hat.AppendLoop(HatchLoopTypes.Default, sunents);
                }


                // 评估实体隐藏面积等
                hat.EvaluateHatch(true);


                // 提交事务
                trans.Commit();
            }
            return reidd;
        }
        /// <summary>
        /// 将实体置顶
        /// </summary>
        /// <param name="id"></param>
        public static bool MoveToTop(ObjectId id)
        {
            ObjectIdCollection idCol = new ObjectIdCollection();
            idCol.Add(id);
            // Wraps the single id in a collection and delegates, so the result and the redraw
            // behavior are the same as for a set.
            return MoveToTop(idCol);
        }
        /// <summary>
        /// 将实体集放到实体图层顶端
        /// </summary>
        /// <param name="idArr"></param>
        public static bool MoveToTop(ObjectIdCollection idArr)
        {
            BlockTableRecord owner;
            DrawOrderTable drawOrdertab;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database dataBase = doc.Database;
            Editor edit = doc.Editor;
            using (DocumentLock dl = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction myT = dataBase.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)myT.GetObject(doc.Database.BlockTableId, OpenMode.ForRead, false);
                    // Only the model-space draw order table is used, so the ids are expected to be
                    // entities owned by model space.
                    owner = (BlockTableRecord)myT.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
                    drawOrdertab = (DrawOrderTable)myT.GetObject(owner.DrawOrderTableId, OpenMode.ForWrite, false);
                    // The whole collection moves to the top in one call, which keeps the ids'
                    // relative order among themselves.
                    drawOrdertab.MoveToTop(idArr);
                    myT.Commit();
                }
            }
            for (int i = 0; i < idArr.Count; i++)
            {
                // After the commit, each entity is reopened outside the transaction and redrawn,
                // so the new draw order appears on screen without a full regen.
                Entity ent = OpenObject(null, idArr[i], OpenMode.ForWrite);
                ent.RecordGraphicsModified(true);
                ent.Draw();
            }
            return true;
        }
    }
}
