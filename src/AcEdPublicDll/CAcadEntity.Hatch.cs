/*
 * Turns AutoCAD entities into geometry and property values for the rest of CAcadEntity. Hatch
 * boundary loops become lightweight polylines plus parallel point and bulge lists:
 * displayGeCurve2d chains line, arc, spline and elliptical pieces end to end, and
 * getSplineSamplePoints samples spline pieces adaptively. Region booleans test whether two closed
 * polylines overlap, or whether one lies within the other, by comparing intersection areas against
 * a tolerance. getSubInEnt picks sub-entities by a type string, using getAll for recursive
 * explosion, hatchToPtArr for hatches and getBlkRefAttribRef for attribute lookup. Small helpers
 * read text height and rotation, and resolve linetype and line width through the layer when the
 * entity defers to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
namespace AcEdPublicDll
{
    /// <summary>
    /// cad实体转换工具类
    /// </summary>
    public partial class CAcadEntity
    {
        #region 各类cad实体转为polyline的算法
        /// <summary>
        /// cad的hatch可能没有闭合，不推荐用这种方法转为Polygon，推荐getAll方法分解到直线和圆弧
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static List<Polyline> hatchToPtArr(Entity ent, ref List<Point3dCollection> PtArrList, ref List<DoubleCollection> bugArrList)
        {
            // The returned list holds one polyline per convertible boundary loop, in loop order;
            // text loops and loops yielding fewer than two points get no entry here.
            List<Polyline> lines = new List<Polyline>();
            // Any non-hatch returns null rather than an empty list, and the ref lists are left
            // untouched.
            if (!(ent is Hatch))
                return null;
            Hatch hatch = ent as Hatch;
            int loopCount = hatch.NumberOfLoops;
            //每个环定义了填充区域，如果它是一组简单录入控制边界（类似于MapInfo中Subclass数据），它包括边界的面和/或简单的封闭曲线定义的数据定义。 
            //D如果它是一个复杂循环（类似于MapInfo中Subregions数据），它包括边界的面和/或定义复杂循环定义的数据，包括两个或两个以上的面片和/或复杂的封闭环
            for (int i = 0; i < loopCount; i++)
            {
                // Fresh collections are made per loop and appended to the caller's lists even when
                // the loop later proves unusable, so PtArrList and bugArrList stay index-aligned
                // with each other.
                Point3dCollection pts = new Point3dCollection();
                DoubleCollection Bugs = new DoubleCollection();
                HatchLoopTypes loopType = hatch.LoopTypeAt(i);
                // HatchLoopTypes is a flags enumeration, so its string form names every set flag,
                // joined by commas when there are several; the substring test below catches any
                // loop carrying the Polyline flag, whatever else is set.
                string strLoopType = Convert.ToString(loopType);
                if (loopType == HatchLoopTypes.TextIsland ||
                    loopType == HatchLoopTypes.Textbox)
                    continue;//属于文字区域的环，跳过
                if (strLoopType.IndexOf("Polyline") >= 0)
                {
                    HatchLoop loop = hatch.GetLoopAt(i);
                    BulgeVertexCollection data = loop.Polyline;//包含凸度信息
                    for (int j = 0; j < data.Count; j++)
                    {
                        BulgeVertex bv = data[j];
                        // Z is forced to 0, and each bulge is stored at the same index as the
                        // vertex that starts its segment.
                        Point3d pt = new Point3d(bv.Vertex.X, bv.Vertex.Y, 0);
                        double bug = bv.Bulge;
                        pts.Add(pt);
                        Bugs.Add(bug);
                    }
                }
                else
                {
                    HatchLoop loop = hatch.GetLoopAt(i);
                    Curve2dCollection curveCol = loop.Curves;
                    // Edge loops hold separate lines, arcs, splines and ellipses; displayGeCurve2d
                    // chains them and fills pts and Bugs, and its returned polyline is not used
                    // here. If chaining fails, pts stays empty and the loop is skipped below.
                    displayGeCurve2d(curveCol, ref pts, ref Bugs);
                }
                PtArrList.Add(pts);
                bugArrList.Add(Bugs);
                if (pts.Count < 2)
                    continue;//这个环转不出多段线，跳过，不丢弃其他环
                Polyline pl = new Polyline();
                // CreatPline builds the polyline from the paired point and bulge lists; the object
                // created on the line above is replaced.
                pl = CreatPline(pts, Bugs);
                pl.LayerId = ent.LayerId;
                pl.ColorIndex = ent.ColorIndex;
                // Color is assigned after ColorIndex, so the full Color value is what remains on
                // the polyline.
                pl.Color = ent.Color;
                pl.LinetypeId = ent.LinetypeId;
                pl.LineWeight = ent.LineWeight;
                lines.Add(pl);
            }
            return lines;
        }
        /// <summary>
        /// 将线性实体拟合为点序列数据，无线性变化，用折线逼近实体
        /// </summary>
        /// <param name="curveColl"></param>
        /// <param name="ptArr"></param>
        /// <param name="bugArr"></param>
        /// <returns></returns>
        public static Polyline displayGeCurve2d(Curve2dCollection curveColl, ref Point3dCollection ptArr, ref DoubleCollection bugArr)
        {
            // Any exception while chaining makes the method return null.
            try
            {
                if (curveColl == null)
                {
                    return null;
                }
                Polyline pLine = new Polyline();
                // mx counts vertices already placed in pLine; zero means the chain has not
                // started, which decides whether a curve seeds the chain or must join it.
                int mx = 0;
                // preStPt and preEndPt hold the end points of the last curve joined; each later
                // curve is matched against them with CAcadMath.isSamePt.
                Point2d preEndPt = new Point2d();
                Point2d preStPt = new Point2d();
                double straightBulge = 0.0;
                double bulge = 0.0;
                // This counts passes through the loop, not curves, because unmatched curves are
                // moved to the back and retried; past 500 passes the loop stops and the method
                // returns null.
                long iWhileCount = 0;
                // Each joined or deferred curve is removed from position i and i is decremented,
                // so the loop keeps working at index 0 and ends when the collection is empty or
                // the pass limit is hit. The collection passed in is emptied as curves are joined.
                for (int i = 0; i < curveColl.Count; i++)
                {
                    iWhileCount++;
                    if (iWhileCount > 500)//有的环会死循环，防止死循环
                        break;

                    Curve2d curveTmp = curveColl[i];

                    bool isArc = false;
                    Point2d stPt = new Point2d();
                    Point2d endPt = new Point2d();
                    double arcBulge = 0.0;
                    if (curveTmp is LineSegment2d)
                    {
                        LineSegment2d line2d = curveTmp as LineSegment2d;
                        stPt = line2d.StartPoint;
                        endPt = line2d.EndPoint;
                    }
                    else if (curveTmp is CircularArc2d)
                    {
                        CircularArc2d arc2d = curveTmp as CircularArc2d;
                        // Sweep in radians, taken from the arc's start and end angles.
                        double arcAng = arc2d.EndAngle - arc2d.StartAngle;
                        // When the sweep exceeds 6.28 radians and this is the loop's only curve,
                        // the arc is treated as a whole circle. A Circle is built from its center
                        // and radius and passed to CrueToPl, and the resulting polyline is handed
                        // to expPline to fill the output lists.
                        if (Math.Abs(arcAng) > 6.28 && curveColl.Count == 1)
                        {
                            Circle cir = new Circle(new Point3d(arc2d.Center.X, arc2d.Center.Y, 0), new Vector3d(0, 0, 1), arc2d.Radius);
                            pLine = CrueToPl(null, cir);
                            expPline(pLine, ref  ptArr, ref  bugArr);
                            return pLine;
                        }
                        // The bulge is the tangent of a quarter of the sweep: a quarter arc (π/2)
                        // gives tan(π/8) ≈ 0.414, and a half arc gives tan(π/4) = 1.
                        arcAng = 0.25 * arcAng;
                        arcBulge = Math.Tan(arcAng);
                        // Clockwise arcs get a negative bulge, matching the polyline convention
                        // that a positive bulge turns counterclockwise.
                        if (arc2d.IsClockWise)
                        {
                            arcBulge = -arcBulge;
                        }
                        stPt = arc2d.StartPoint;
                        endPt = arc2d.EndPoint;
                        isArc = true;
                    }
                    else if (curveTmp is SplineEntity2d || curveTmp is EllipticalArc2d)
                    {
                        //样条、椭圆弧用折线逼近：换成依次相连的直线段（终点接在链尾时倒过来），再逐段按直线段连接
                        SplineEntity2d spl2d = curveTmp as SplineEntity2d;
                        // If getSplineSamplePoints adds no points, for example for a spline that
                        // is not a NurbCurve2d, n is 0 and the curve is simply removed without
                        // replacement.
                        Point3dCollection smpPts = new Point3dCollection();
                        if (spl2d != null)
                            getSplineSamplePoints(spl2d, ref smpPts);
                        else
                            foreach (Point2d smpPt in (curveTmp as EllipticalArc2d).GetSamplePoints(50))
                                smpPts.Add(new Point3d(smpPt.X, smpPt.Y, 0));
                        int n = smpPts.Count;
                        // isBack is true when the last sample coincides with the chain's current
                        // end; the samples are then walked backwards so the new segments start at
                        // the chain.
                        bool isBack = mx > 0 && n > 0 && CAcadMath.isSamePt(preEndPt, new Point2d(smpPts[n - 1].X, smpPts[n - 1].Y));
                        curveColl.RemoveAt(i);
                        // The curve is replaced by n-1 segments, each costing one pass, and
                        // subtracting n-1 keeps them from eating into the 500-pass limit. For
                        // example, 50 samples become 49 segments and the counter drops by 49.
                        iWhileCount -= n - 1;//逼近出的直线段不计入防死循环的次数
                        // Segments are inserted at i, i+1 and onward, so they are processed next,
                        // in order, before any other remaining curve.
                        for (int k = 1; k < n; k++)
                        {
                            // Forward order pairs samples k-1 and k; backward order pairs n-k and
                            // n-k-1. With n = 4 the backward segments are 3→2, 2→1 and 1→0.
                            Point3d p0 = smpPts[isBack ? n - k : k - 1];
                            Point3d p1 = smpPts[isBack ? n - k - 1 : k];
                            curveColl.Insert(i + k - 1, new LineSegment2d(new Point2d(p0.X, p0.Y), new Point2d(p1.X, p1.Y)));
                        }
                        // Together with continue, this makes the loop revisit index i, which now
                        // holds the first inserted segment.
                        i--;
                        continue;
                    }
                    if (mx == 0 && !isArc)//先加入一条线段
                    {
                        // The first curve seeds the chain in its own direction with both end
                        // points; for a line, both vertices get bulge 0.
                        pLine.AddVertexAt(mx++, new Point2d(stPt.X, stPt.Y), straightBulge, 0, 0);
                        pLine.AddVertexAt(mx++, new Point2d(endPt.X, endPt.Y), bulge, 0, 0);
                        preStPt = stPt;
                        preEndPt = endPt;
                        curveColl.RemoveAt(i);
                        i--;
                        continue;
                    }
                    else if (mx == 0 & isArc)
                    {
                        // For a seeding arc the bulge goes on the start vertex, which describes
                        // the segment to the next vertex; the end vertex gets 0 until a following
                        // arc sets it.
                        pLine.AddVertexAt(mx++, new Point2d(stPt.X, stPt.Y), arcBulge, 0, 0);
                        pLine.AddVertexAt(mx++, new Point2d(endPt.X, endPt.Y), 0, 0, 0);
                        preStPt = stPt;
                        preEndPt = endPt;
                        curveColl.RemoveAt(i);
                        i--;
                        continue;
                    }
                    else if (mx > 0 && !isArc)//非弧线段
                    {
                        // Ends are checked against the previous end point first, then against the
                        // previous start point; whichever end matches, the other end is appended
                        // with bulge 0.
                        if (CAcadMath.isSamePt(preEndPt, stPt))
                        {
                            pLine.AddVertexAt(mx++, new Point2d(endPt.X, endPt.Y), bulge, 0, 0);
                        }
                        else if (CAcadMath.isSamePt(preEndPt, endPt))
                        {
                            pLine.AddVertexAt(mx++, new Point2d(stPt.X, stPt.Y), bulge, 0, 0);
                        }
                        else if (CAcadMath.isSamePt(preStPt, stPt))
                        {
                            pLine.AddVertexAt(mx++, new Point2d(endPt.X, endPt.Y), bulge, 0, 0);
                        }
                        else if (CAcadMath.isSamePt(preStPt, endPt))
                        {
                            pLine.AddVertexAt(mx++, new Point2d(stPt.X, stPt.Y), bulge, 0, 0);
                        }
                        else
                        {
                            // A line touching neither previous point is moved to the back and
                            // retried after the others, and each such move still costs one pass.
                            curveColl.Insert(curveColl.Count, curveColl[i]);//重复加入这一条,递归加入
                            curveColl.RemoveAt(i);
                            i--;
                            continue;
                        }
                        curveColl.RemoveAt(i);
                        i--;
                        // The previous points follow the segment's stored direction, even when it
                        // was joined by its end point.
                        preStPt = stPt;
                        preEndPt = endPt;
                    }
                    else if (mx > 0 & isArc)//弧线段
                    {
                        pLine.SetBulgeAt(mx - 1, CAcadMath.isSamePt(preEndPt, stPt) ? arcBulge : CAcadMath.isSamePt(preEndPt, endPt) ? -arcBulge : 0);//反向接上时凸度取反，接不上时仍为 0（稍后再接）
                        // With the bulge set on the current last vertex, the arc's far end becomes
                        // the new last vertex with bulge 0, ready for a following arc to
                        // overwrite.
                        if (CAcadMath.isSamePt(preEndPt, stPt))
                        {
                            pLine.AddVertexAt(mx++, new Point2d(endPt.X, endPt.Y), 0, 0, 0);
                            preStPt = stPt;
                            preEndPt = endPt;
                        }
                        else if (CAcadMath.isSamePt(preEndPt, endPt))
                        {
                            pLine.AddVertexAt(mx++, new Point2d(stPt.X, stPt.Y), 0, 0, 0);
                            // When an arc is joined backwards, its start becomes the chain end, so
                            // the previous points are swapped.
                            preStPt = endPt;
                            preEndPt = stPt;
                        }
                        else
                        {
                            curveColl.Insert(curveColl.Count, curveColl[i]);//重复加入这一条,递归加入
                            curveColl.RemoveAt(i);
                            i--;
                            continue;
                        }
                        curveColl.RemoveAt(i);
                        i--;
                    }
                }
                // Hitting the pass limit discards the partial chain; only a finished chain reaches
                // expPline and the output lists.
                if (iWhileCount > 500)
                    pLine = null;
                if (pLine != null)
                {
                    expPline(pLine, ref  ptArr, ref  bugArr);
                }
                return pLine;
            }
            catch (System.Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// 用多段线拟合为点序列数据，尽量少的点，无线性变化，用折线逼近实体
        /// </summary>
        /// <param name="pGeCurve"></param>
        /// <param name="pnts"></param>
        /// <returns></returns>
        public static Polyline getSplineSamplePoints(SplineEntity2d pGeCurve, ref Point3dCollection pnts)
        {
            // Only NURBS geometry is handled; any other spline returns null and leaves pnts
            // unchanged.
            if (pGeCurve == null) return null;
            NurbCurve2d pNurbCurv = pGeCurve as NurbCurve2d;
            if (pNurbCurv == null) return null;
            KnotCollection knots = new KnotCollection();
            Point2dCollection ctPoints = new Point2dCollection();
            DoubleCollection weights = new DoubleCollection();
            bool isClosed = pNurbCurv.IsClosed();
            var nurbData = pNurbCurv.DefinitionData;
            // mKnots holds the curve degree and is passed to the Spline constructor as its degree.
            int mKnots = nurbData.Degree;
            bool isRational = nurbData.Rational;
            bool isPeriod = nurbData.Periodic;
            ctPoints = nurbData.ControlPoints;
            weights = nurbData.Weights;
            knots = nurbData.Knots;
            // Control points are lifted to Z = 0 and knots copied into a DoubleCollection so a
            // database Spline can be built; its length and point-at-distance queries then drive
            // the sampling overload below.
            Point3dCollection pArr = new Point3dCollection();
            for (int i = 0; i < ctPoints.Count; i++)
                pArr.Add(new Point3d(ctPoints[i].X, ctPoints[i].Y, 0));
            DoubleCollection knotArr = new DoubleCollection();
            for (int i = 0; i < knots.Count; i++)
                knotArr.Add(knots[i]);
            // The last two arguments are the control point and knot tolerances.
            Spline pSpl = new Spline(mKnots, isRational, isClosed, isPeriod, pArr, knotArr, weights, 0, 0);
            return getSplineSamplePoints(pSpl, ref pnts);
        }
        /// <summary>
        /// Samples the spline by arc length and returns a polyline through the samples. ptArr
        /// receives StartPoint, then the kept interior points, then EndPoint, appended after
        /// anything it already holds.
        /// </summary>
        public static Polyline getSplineSamplePoints(Spline pSpl, ref Point3dCollection ptArr)
        {
            Polyline pol = new Polyline();
            double dist = 0.0;
            double SplLen = 0;
            // Closed splines measure their length at EndParam, open ones at their end point.
            if (pSpl.Closed)
            {
                SplLen = pSpl.GetDistanceAtParameter(pSpl.EndParam);
            }
            else
                SplLen = pSpl.GetDistAtPoint(pSpl.EndPoint);
            // The base step is one fiftieth of the length, so a 100-unit spline starts with steps
            // of 2.
            long iSampleCount = 50;
            double minAng = 0.025;//控制精度
            double maxAng = 0.04;//控制精度
            double distStep = SplLen / iSampleCount;
            ptArr.Add(pSpl.StartPoint);
            // Each pass takes three points one step apart and measures the turn between the two
            // chords. Below minAng the step grows by half (2 → 3 → 4.5) with no point added;
            // between minAng and maxAng the middle point is kept and the window advances one step.
            while (dist < SplLen)
            {
                // Sampling stops once two more steps would reach or pass the end; the remaining
                // stretch is covered by the final segment to EndPoint.
                if (dist + 2 * distStep >= SplLen)
                {

                    break;
                }
                Point3d prePt = pSpl.GetPointAtDist(dist);
                Point3d midPt = pSpl.GetPointAtDist(dist + distStep);
                Point3d nextPt = pSpl.GetPointAtDist(dist + 2 * distStep);
                Vector3d vec1 = prePt - midPt;
                vec1 = vec1.GetNormal();
                Vector3d vec2 = midPt - nextPt;
                vec2 = vec2.GetNormal();
                double ang = vec1.GetAngleTo(vec2);
                if (ang < minAng)
                {
                    // The grown step carries over to later passes until a sharp turn resets it.
                    distStep += distStep / 2;
                }
                else if (ang <= maxAng)
                {
                    ptArr.Add(midPt);
                    dist += distStep;
                }
                else
                {
                    // On a sharp turn, the step shrinks to two thirds repeatedly from the same
                    // start point until the turn drops below maxAng, and that middle point is
                    // kept.
                    while (ang > maxAng)
                    {
                        distStep = 2 * distStep / 3;
                        midPt = pSpl.GetPointAtDist(dist + distStep);
                        nextPt = pSpl.GetPointAtDist(dist + 2 * distStep);
                        vec1 = prePt - midPt;
                        vec1 = vec1.GetNormal();
                        vec2 = midPt - nextPt;
                        vec2 = vec2.GetNormal();
                        ang = vec1.GetAngleTo(vec2);
                        if (ang < maxAng)
                        {
                            ptArr.Add(midPt);
                            dist += distStep;
                            break;
                        }
                    }
                    // After a sharp turn, the step returns to the base length.
                    distStep = SplLen / iSampleCount;
                }

            }
            ptArr.Add(pSpl.EndPoint);
            // The polyline is built from all of ptArr; closed splines also get Closed set, so the
            // last and first points are joined.
            pol = CreatPline(ptArr);
            if (pSpl.Closed)
            {
                pol.Closed = true;
            }
            return pol;
        }
        #endregion

        #region 判断pl1是否与pl2相交或包含
        /// <summary>
        /// 判断pl1是否与pl2相交，注意：必须是闭合多段线
        /// </summary>
        /// <param name="pl1"></param>
        /// <param name="pl2"></param>
        /// <returns></returns>
        public static bool BooleanPolyLineOverLap(Polyline pl1, Polyline pl2)
        {
            // Uses 0.1 as the smallest intersection area that counts as overlap.
            return BooleanPolyLineOverLap(pl1, pl2, 0.1);
        }
        /// <summary>
        /// 判断pl1是否与pl2相交，注意：必须是闭合多段线
        /// </summary>
        /// <param name="pl1"></param>
        /// <param name="pl2"></param>
        /// <param name="fAlw">相交区域的最小值判断条件,取0.1</param>
        /// <returns></returns>
        public static bool BooleanPolyLineOverLap(Polyline pl1, Polyline pl2, double fAlw)
        {
            try
            {
                bool bRes = false;
                DBObjectCollection dbC1 = new DBObjectCollection();
                dbC1.Add(pl1);
                // Each polyline is turned into a region; if one yields no region, the [0] index
                // throws and the method returns false.
                using (Region r1 = Region.CreateFromCurves(dbC1)[0] as Region)
                {
                    DBObjectCollection dbC2 = new DBObjectCollection();
                    dbC2.Add(pl2);
                    using (Region r2 = Region.CreateFromCurves(dbC2)[0] as Region)
                    {
                        // The intersection is written into r1, so r1.Area becomes the overlap. Two
                        // unit squares sharing a 0.05-wide strip overlap by 0.05, which is below
                        // 0.1, so the result is false.
                        r1.BooleanOperation(BooleanOperationType.BoolIntersect, r2);
                        if (r1.Area >= fAlw)
                        {
                            bRes = true;
                        }
                        dbC2.Clear();
                        dbC1.Clear();
                    }
                }
                return bRes;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 判断被包含，闭合多段线，fAlw取0.2，取最小的区域作为完全包含的判断基准
        /// </summary>
        /// <param name="pl1"></param>
        /// <param name="pl2"></param>
        public static bool BooleanPolyLineContain(Polyline pl1, Polyline pl2)
        {
            // Uses 0.2 as the area tolerance.
            return BooleanPolyLineContain(pl1, pl2, 0.2);
        }
        /// <summary>
        /// 判断pl2是否被pl1包含，注意：必须是闭合多段线
        /// </summary>
        /// <param name="pl1"></param>
        /// <param name="pl2"></param>
        /// <param name="fAlw">面积误差,取0.2，取最小的区域作为完全包含的判断基准</param>
        /// <returns></returns>
        public static bool BooleanPolyLineContain(Polyline pl1, Polyline pl2, double fAlw)
        {
            try
            {
                bool bRes = false;
                DBObjectCollection dbC1 = new DBObjectCollection();
                dbC1.Add(pl1);
                Region r1 = Region.CreateFromCurves(dbC1)[0] as Region;
                DBObjectCollection dbC2 = new DBObjectCollection();
                dbC2.Add(pl2);
                Region r2 = Region.CreateFromCurves(dbC2)[0] as Region;
                // a1 is the smaller of the two areas; the test asks whether the intersection
                // equals it, so it succeeds whichever outline lies inside the other.
                double a1 = 0;
                if (r1.Area < r2.Area)
                    a1 = r1.Area;
                else
                    a1 = r2.Area;
                r1.BooleanOperation(BooleanOperationType.BoolIntersect, r2);
                // If r1 (area 100) wholly contains r2 (area 4), the intersection is 4 and a1 is 4,
                // so the difference is 0 and the result is true. If half of r2 lies outside, the
                // intersection is 2 and the difference 2, so the result is false.
                double f = System.Math.Abs(r1.Area - a1);
                if (f < fAlw)
                {
                    bRes = true;
                }
                dbC2.Clear();
                // Both regions are disposed explicitly here because they are not in using blocks.
                r2.Dispose();
                dbC1.Clear();
                r1.Dispose();
                return bRes;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        #endregion

        #region 常用cad实体属性解析

        /// <summary>
        /// 获取多行文本或单行文本高度
        /// </summary>
        /// <param name="mEnt"></param>
        public static double getEntTextH(Entity mEnt)
        {
            // Any entity other than the listed text types yields 0.
            double height = 0.0;
            if (mEnt is DBText)
            {
                height = (mEnt as DBText).Height;
            }
            else if (mEnt is MText)
            {
                height = (mEnt as MText).TextHeight;
            }
            else if (mEnt is AttributeReference)
            {
                height = (mEnt as AttributeReference).Height;
            }
            return height;
        }
        /// <summary>
        /// 获取多行文本或单行文本的旋转角度
        /// </summary>
        /// <param name="mEnt"></param>
        public static double getEntTextR(Entity mEnt)
        {
            // Returns the rotation the entity stores, in radians; unlike the height lookup, this
            // one includes block references, and any other entity gives 0.
            double ang = 0.0;
            if (mEnt is DBText)
            {
                ang = (mEnt as DBText).Rotation;
            }
            else if (mEnt is MText)
            {
                ang = (mEnt as MText).Rotation;
            }
            else if (mEnt is AttributeReference)
            {
                ang = (mEnt as AttributeReference).Rotation;
            }
            else if (mEnt is BlockReference)
            {
                ang = (mEnt as BlockReference).Rotation;
            }
            return ang;
        }

        /// <summary>
        /// 获取子块内指定类型cad实体
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="cadType"></param>
        /// <returns></returns>
        public static List<Entity> getSubInEnt(Entity ent, string cadType)
        {
            // cadType either has the form prefix:kind, such as BLOCK:POLYLINE, ENTITY:POLYGON or
            // BLOCK:ATTRIBUTE_tag, or has no colon after its first character. Only the BLOCK and
            // ENTITY prefixes lead to filtering.
            List<Entity> lst = new List<Entity>();
            int pos = cadType.IndexOf(":");
            if (pos > 0)
            {
                var cadType1 = cadType.Substring(0, pos);
                var cadType2 = cadType.Substring(pos + 1, cadType.Length - pos - 1);
                // With a colon, a curve or single-line text is returned as is, whatever kind was
                // asked for.
                if (ent is Curve || ent is DBText)
                {
                    lst.Add(ent);
                }
                else if (cadType1 == "BLOCK" || cadType1 == "ENTITY")
                {
                    //若是取块内的属性
                    pos = cadType2.IndexOf("_");
                    // BLOCK:ATTRIBUTE_NAME splits into kind ATTRIBUTE and tag NAME, and for a
                    // block reference the matching attribute is returned alone. Other entities
                    // fall through with cadType2 cut to the text before the underscore.
                    if (pos > 0)
                    {
                        string propName = cadType2.Substring(pos + 1, cadType2.Length - pos - 1);
                        cadType2 = cadType2.Substring(0, pos);
                        if (ent is BlockReference && cadType2 == "ATTRIBUTE")
                        {
                            AttributeReference oneAR = getBlkRefAttribRef(ent as BlockReference, propName);
                            // getBlkRefAttribRef returns an empty AttributeReference, not null,
                            // when no tag matches, so the list holds exactly one item here.
                            lst.Add(oneAR);
                            return lst;
                        }
                    }
                    DBObjectCollection dbArr = new DBObjectCollection();
                    // The entity is exploded recursively, and the filters below run on the
                    // flattened pieces.
                    getAll(ref dbArr, ent);
                    if (dbArr.Count < 0) return lst;
                    for (int i = 0; i < dbArr.Count; i++)
                    {
                        Entity mEnt = dbArr[i] as Entity;
                        // POLYLINE keeps curves only. POLYGON turns hatches into boundary
                        // polylines and keeps solids, but curves are not kept for POLYGON.
                        if (mEnt is Curve || mEnt is Solid || mEnt is Hatch)
                        {
                            if (cadType2 == "POLYLINE" && mEnt is Curve)
                            {
                                lst.Add(mEnt);
                            }
                            else if (cadType2 == "POLYGON")
                            {
                                if (mEnt is Hatch)
                                {
                                    List<Polyline> lineArr = new List<Polyline>();
                                    lineArr = hatchToPtArr(mEnt);
                                    if (lineArr == null)
                                        continue;
                                    for (int j = 0; j < lineArr.Count; j++)
                                    {
                                        lst.Add(lineArr[j]);
                                    }
                                }
                                else if (!(mEnt is Curve) && !(mEnt is Line))
                                {
                                    lst.Add(mEnt);
                                }
                            }
                        }
                        else if (mEnt is MText || mEnt is DBText)
                        {
                            if (cadType2 == "TEXT" && !(mEnt is AttributeDefinition))//特殊处理，不需要块定义中的属性
                            {
                                lst.Add(mEnt);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a colon, MText asked for as TEXT (in any case) is exploded into its
                // pieces, a hatch becomes its boundary polylines, and anything else is returned
                // unchanged.
                if (ent is MText && cadType.ToUpper() == "TEXT")
                {
                    DBObjectCollection dbArr = new DBObjectCollection();
                    getAll(ref dbArr, ent);
                    if (dbArr.Count < 0) return lst;
                    for (int i = 0; i < dbArr.Count; i++)
                    {
                        Entity mEnt = dbArr[i] as Entity;
                        lst.Add(mEnt);
                    }
                }
                else if (ent is Hatch)
                {
                    List<Polyline> lineArr = new List<Polyline>();
                    lineArr = hatchToPtArr(ent);
                    for (int j = 0; j < lineArr.Count; j++)
                    {
                        lst.Add(lineArr[j]);
                    }
                }
                else
                {
                    lst.Add(ent);
                }
            }
            // Post-step for the layer named here: a single three-vertex polyline whose width at
            // vertex 1 exceeds that at vertex 2 also gets three lines forming a triangle with its
            // apex at vertex 2.
            if (ent.Layer == "DM-坡度" && lst.Count == 1)
            {
                if (lst[0] is Polyline)
                {
                    Polyline pl = lst[0] as Polyline;
                    if (pl.NumberOfVertices == 3)
                    {
                        if (pl.GetStartWidthAt(1) > pl.GetStartWidthAt(2))
                        {
                            Point3d pt1 = pl.GetPoint3dAt(1);
                            Point3d pt2 = pl.GetPoint3dAt(2);
                            // The triangle's base is 0.6 long, centred on vertex 1 and
                            // perpendicular to the direction toward vertex 2. With vertex 1 at
                            // (0,0) and vertex 2 at (10,0), pt3 is (0,0.3) and pt4 is (0,-0.3),
                            // giving lines pt3–pt4, pt3–pt2 and pt2–pt4.
                            Vector3d vec0 = pt2 - pt1;
                            vec0 = vec0.GetNormal();
                            vec0 = vec0.RotateBy(Math.PI / 2, new Vector3d(0, 0, 1));
                            vec0 = vec0.GetNormal();
                            Point3d pt3 = new Point3d(pt1.X + vec0.X * 0.3, pt1.Y + vec0.Y * 0.3, 0);
                            vec0 = vec0.Negate();
                            Point3d pt4 = new Point3d(pt1.X + vec0.X * 0.3, pt1.Y + vec0.Y * 0.3, 0);
                            Line l1 = new Line(pt3, pt4);
                            lst.Add(l1);
                            Line l2 = new Line(pt3, pt2);
                            lst.Add(l2);
                            Line l3 = new Line(pt2, pt4);
                            lst.Add(l3);
                        }
                    }
                }
            }
            return lst;
        }
        /// <summary>
        /// 递归分解cad实体，块参照、标注和多行文本继续分解，无法分解的实体直接加入
        /// </summary>
        /// <param name="dbArr"></param>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static bool getAll(ref DBObjectCollection dbArr, Entity ent)
        {
            // Exploded pieces are added to dbArr in order; block references, dimensions and MText
            // among them are exploded again rather than added.
            DBObjectCollection subArr = new DBObjectCollection();
            try
            {
                ent.Explode(subArr);
                for (int i = 0; i < subArr.Count; i++)
                {
                    Entity subEnt = subArr[i] as Entity;
                    if (subEnt is BlockReference || subEnt is Dimension || subEnt is MText)
                    {
                        getAll(ref dbArr, subEnt);
                    }
                    else
                    {
                        dbArr.Add(subEnt);
                    }
                }
            }
            catch (System.Exception)
            {
                // An entity whose Explode throws is kept whole in place of its pieces.
                dbArr.Add(ent);
            }
            // The result is true in every case; callers get the outcome through dbArr.
            return true;
        }
        /// <summary>
        /// 获取Insert中的AttributeReference(不获取子块中的)，其他块错误
        /// </summary>
        /// <param name="pBlockRef"></param>
        /// <param name="strTag">属性名</param>
        /// <returns></returns>
        public static AttributeReference getBlkRefAttribRef(BlockReference pBlockRef, string strTag)
        {
            // Starts as a new empty attribute, which is what callers receive when no tag matches.
            AttributeReference res = new AttributeReference();
            // Attribute ids are opened through a transaction on the active document's database, so
            // an active document is needed.
            using (Transaction trans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                AttributeCollection attbCol = pBlockRef.AttributeCollection;
                foreach (ObjectId id in attbCol)
                {
                    AttributeReference attbRef = (AttributeReference)trans.GetObject(id, OpenMode.ForRead);
                    // Tags are compared case-insensitively through ToUpper, and the first match
                    // wins.
                    if (attbRef.Tag.ToUpper() == strTag.ToUpper())
                    {
                        res = attbRef.Clone() as AttributeReference;//事务结束后对象即关闭，返回不在图中的副本，如分解出的其他实体
                        break;
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// 获取实体线型
        /// </summary>
        /// <param name="mEnt"></param>
        /// <returns></returns>
        public static string getLineType(Entity mEnt)
        {
            string strLineType = "Continuous";//默认为实线
            // The entity's own linetype name replaces the default; ByLayer and ByBlock, in any
            // case, are both resolved from the entity's layer through getLayLineTypeStr.
            strLineType = mEnt.Linetype;
            if (strLineType.ToUpper() == "BYLAYER" || strLineType.ToUpper() == "BYBLOCK")
            {
                string strLayer = mEnt.Layer;
                strLineType = getLayLineTypeStr(strLayer);
            }
            return strLineType;
        }
        /// <summary>
        /// 获取实体线宽
        /// </summary>
        /// <param name="mEnt"></param>
        /// <returns></returns>
        public static double getLineW(Entity mEnt)
        {
            // A polyline's constant width takes priority; when it is 0, or for any other entity,
            // the lineweight is converted by LineWToDouble.
            double dLineW = 0.0;
            if (mEnt is Polyline)
            {
                dLineW = (mEnt as Polyline).ConstantWidth;
            }
            if (dLineW == 0.0)
            {
                LineWeight lw = mEnt.LineWeight;
                dLineW = LineWToDouble(mEnt.LineWeight);
                if (lw.ToString() == "ByLayer" || lw.ToString() == "ByLineWeightDefault" || lw.ToString() == "ByBlock")//只有当实体自己的线宽是bylayer的时候才取得图层对应的线宽，否则取实体本身的设置，尊重自己设置的结果
                {
                    string strLayer = mEnt.Layer;
                    dLineW = getLayLineW(strLayer);
                }
            }
            return dLineW;
        }
        #endregion
    }
}
