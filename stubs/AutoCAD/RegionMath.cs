// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): region booleans and areas.
// 面域的轮廓是多边形（弧段按弦高误差细分）；求交、并、差交给 Clipper2 计算。
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Clipper2Lib;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class RegionMath
    {
        private const double Tolerance = 1e-9;

        // 细分弧段时允许的弦高（图形单位）
        private const double Sagitta = 1e-4;

        // Clipper2 的小数位数
        private const int Precision = 6;

        // 每条闭合曲线成一个面域；开放曲线首尾相接成环后再成面域
        internal static DBObjectCollection CreateFromCurves(DBObjectCollection curves)
        {
            if (curves == null || curves.Count == 0)
            {
                throw new ArgumentException("eInvalidInput: no curves");
            }
            DBObjectCollection regions = new DBObjectCollection();
            List<List<Seg>> open = new List<List<Seg>>();
            foreach (DBObject obj in curves)
            {
                Curve curve = obj as Curve;
                if (curve == null)
                {
                    throw new ArgumentException("eNotApplicable: " + obj.GetType().Name + " is not a curve");
                }
                List<Seg> segs = curve.Segs().ToList();
                if (curve.Closed || IsLoop(segs))
                {
                    regions.Add(Make(segs, curve));
                }
                else
                {
                    open.Add(segs);
                }
            }
            while (open.Count > 0)
            {
                List<Seg> chain = open[0];
                open.RemoveAt(0);
                bool grown = true;
                while (grown && !IsLoop(chain))
                {
                    grown = false;
                    for (int i = 0; i < open.Count && !grown; i++)
                    {
                        Point3d end = chain[chain.Count - 1].End;
                        if (open[i][0].Start.DistanceTo(end) < Tolerance)
                        {
                            chain.AddRange(open[i]);
                            grown = true;
                        }
                        else if (open[i][open[i].Count - 1].End.DistanceTo(end) < Tolerance)
                        {
                            chain.AddRange(Reverse(open[i]));
                            grown = true;
                        }
                        if (grown)
                        {
                            open.RemoveAt(i);
                        }
                    }
                }
                if (!IsLoop(chain))
                {
                    throw new InvalidOperationException("eInvalidInput: the curves do not form a closed loop");
                }
                regions.Add(Make(chain, (Curve)curves[0]));
            }
            return regions;
        }

        // 末段终点回到首段起点
        private static bool IsLoop(List<Seg> segs)
        {
            return segs[0].Start.DistanceTo(segs[segs.Count - 1].End) < Tolerance;
        }

        private static IEnumerable<Seg> Reverse(List<Seg> segs)
        {
            for (int i = segs.Count - 1; i >= 0; i--)
            {
                yield return new Seg(segs[i].End, segs[i].Start, -segs[i].Bulge);
            }
        }

        /// <summary>
        /// Unlike AutoCAD, whose regions keep their arcs exactly, a region here holds only the
        /// flattened polygon, so its areas and booleans are approximations within the Sagitta
        /// tolerance.
        /// </summary>
        private static Region Make(List<Seg> segs, Curve from)
        {
            List<Point2d> loop = Flatten(segs);
            double area = SignedArea(loop);
            if (loop.Count < 3 || Math.Abs(area) < Tolerance)
            {
                throw new InvalidOperationException("eDegenerateGeometry: the loop encloses no area");
            }
            if (area < 0)
            {
                loop.Reverse();
            }
            Region region = new Region();
            region.SetPropertiesFrom(from);
            region.Loops.Add(loop);
            return region;
        }

        // 直线段取起点，弧段按弦高误差细分；中间的细分点放在略大的半径 rr 上，使折线围成的扇形面积等于圆弧扇形面积
        internal static List<Point2d> Flatten(IList<Seg> segs)
        {
            List<Point2d> points = new List<Point2d>();
            foreach (Seg s in segs)
            {
                points.Add(new Point2d(s.Start.X, s.Start.Y));
                if (s.IsArc)
                {
                    double r = s.Radius;
                    double step = r <= Sagitta ? Math.PI / 2 : 2 * Math.Acos(1 - Sagitta / r);
                    int n = Math.Max(4, Math.Min(100000, (int)Math.Ceiling(Math.Abs(s.Sweep) / step)));
                    double th = Math.Abs(s.Sweep) / n;
                    double a = (n - 2) * Math.Sin(th);
                    double b = 2 * r * Math.Sin(th);
                    double rr = (-b + Math.Sqrt(b * b + 4 * a * r * r * n * th)) / (2 * a);
                    Point3d c = s.Center;
                    for (int k = 1; k < n; k++)
                    {
                        Point3d p = s.PointAt((double)k / n);
                        points.Add(new Point2d(c.X + (p.X - c.X) * rr / r, c.Y + (p.Y - c.Y) * rr / r));
                    }
                }
            }
            return points;
        }

        private static double SignedArea(List<Point2d> loop)
        {
            double a = 0;
            for (int i = 0; i < loop.Count; i++)
            {
                Point2d p = loop[i];
                Point2d q = loop[(i + 1) % loop.Count];
                a += p.X * q.Y - q.X * p.Y;
            }
            return a / 2;
        }

        private static PathsD ToPaths(Region region)
        {
            PathsD paths = new PathsD();
            foreach (List<Point2d> loop in region.Loops)
            {
                PathD path = new PathD(loop.Count);
                foreach (Point2d p in loop)
                {
                    path.Add(new PointD(p.X, p.Y));
                }
                paths.Add(path);
            }
            return paths;
        }

        // 运算结果留在本面域中，另一面域被清空，如 AutoCAD
        internal static void Boolean(Region region, BooleanOperationType operation, Region other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("otherRegion");
            }
            ClipType type = operation == BooleanOperationType.BoolUnite ? ClipType.Union
                : operation == BooleanOperationType.BoolIntersect ? ClipType.Intersection : ClipType.Difference;
            // The result comes back as polygons rounded to Precision decimals, so curved edges
            // stay as chords after a boolean, unlike AutoCAD, where a boolean keeps arcs as arcs.
            PathsD result = Clipper.BooleanOp(type, ToPaths(region), ToPaths(other), FillRule.NonZero, Precision);
            region.Loops = result.Select(path => path.Select(p => new Point2d(p.x, p.y)).ToList()).ToList();
            other.Loops = new List<List<Point2d>>();
        }

        // 外环逆时针为正、内环（洞）顺时针为负，相加即面积
        internal static double Area(Region region)
        {
            return Math.Abs(region.Loops.Sum(loop => SignedArea(loop)));
        }
    }
}
