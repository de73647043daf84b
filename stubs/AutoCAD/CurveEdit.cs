// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): offset and split curves.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Offsets and splits curves. Circles and arcs are offset by changing the radius, lines by
    /// shifting along the unit normal to their right. Polylines are offset segment by segment,
    /// dropping arcs whose radius collapses; neighbouring segments are joined at the intersection
    /// nearest the old joint, or by a straight bridge when they do not meet. Split sorts the
    /// parameters and removes duplicates, forms the ranges between them (wrapping past the end on
    /// closed curves), and PieceOf turns each range into a new line, arc or polyline that takes the
    /// source's properties.
    /// </summary>
    internal static class CurveEdit
    {
        private const double Tolerance = 1e-9;

        // 偏移：圆与圆弧正距离使半径增大；直线与多段线正距离偏向前进方向的右侧，各段延伸或裁剪到相交处
        internal static DBObjectCollection Offset(Curve curve, double distance)
        {
            DBObjectCollection result = new DBObjectCollection();
            Entity made;
            Circle circle = curve as Circle;
            Arc arc = curve as Arc;
            Line line = curve as Line;
            Polyline pl = curve as Polyline;
            if (circle != null || arc != null)
            {
                double r = (circle != null ? circle.Radius : arc.Radius) + distance;
                if (r <= Tolerance)
                {
                    throw new InvalidOperationException("eInvalidInput: offset " + distance + " leaves no curve");
                }
                made = circle != null ? (Entity)new Circle(circle.Center, Vector3d.ZAxis, r) : new Arc(arc.Center, r, arc.StartAngle, arc.EndAngle);
            }
            else if (line != null)
            {
                Vector3d shift = Right(line.StartPoint, line.EndPoint) * distance;
                made = new Line(line.StartPoint.Add(shift), line.EndPoint.Add(shift));
            }
            else if (pl != null)
            {
                made = OffsetPolyline(pl, distance);
            }
            else
            {
                // Only circles, arcs, lines and polylines are offset here; any other curve throws,
                // whereas AutoCAD can also offset curves such as ellipses and splines.
                throw new InvalidOperationException("eNotImplemented: offset of " + curve.GetType().Name);
            }
            made.SetPropertiesFrom(curve);
            result.Add(made);
            return result;
        }

        private static Vector3d Right(Point3d a, Point3d b)
        {
            Vector3d d = b - a;
            double len = Math.Sqrt(d.X * d.X + d.Y * d.Y);
            if (len < Tolerance)
            {
                throw new InvalidOperationException("eDegenerateGeometry: zero-length segment");
            }
            return new Vector3d(d.Y / len, -d.X / len, 0);
        }

        // 偏移后的一段：直线（两端点）或圆弧（圆心、半径、方向）
        private struct Piece
        {
            internal bool IsArc;
            internal Point2d Start;
            internal Point2d End;
            internal Point2d Center;
            internal double Radius;
            internal bool Ccw;
        }

        private static Polyline OffsetPolyline(Polyline pl, double d)
        {
            List<Seg> segs = pl.Segs().Where(s => s.Start.DistanceTo(s.End) > Tolerance).ToList();
            if (segs.Count == 0)
            {
                throw new InvalidOperationException("eDegenerateGeometry: polyline has no length");
            }
            List<Piece> pieces = new List<Piece>();
            foreach (Seg s in segs)
            {
                Piece p = new Piece();
                if (s.IsArc)
                {
                    p.IsArc = true;
                    p.Ccw = s.Bulge > 0;
                    p.Center = new Point2d(s.Center.X, s.Center.Y);
                    p.Radius = s.Radius + (p.Ccw ? d : -d);
                    if (p.Radius <= Tolerance)
                    {
                        continue;
                    }
                    p.Start = Along(p.Center, s.Start, p.Radius);
                    p.End = Along(p.Center, s.End, p.Radius);
                }
                else
                {
                    Vector3d shift = Right(s.Start, s.End) * d;
                    p.Start = new Point2d(s.Start.X + shift.X, s.Start.Y + shift.Y);
                    p.End = new Point2d(s.End.X + shift.X, s.End.Y + shift.Y);
                }
                pieces.Add(p);
            }
            if (pieces.Count == 0)
            {
                throw new InvalidOperationException("eInvalidInput: offset " + d + " leaves no curve");
            }
            bool closed = pl.Closed;
            int n = pieces.Count;
            // 相邻两段在交点处相接；无交点时以直线相连
            List<Point2d> joinsStart = new List<Point2d>();
            List<Point2d> joinsEnd = new List<Point2d>();
            for (int i = 0; i < n; i++)
            {
                joinsStart.Add(pieces[i].Start);
                joinsEnd.Add(pieces[i].End);
            }
            List<bool> gap = new List<bool>(new bool[n]);
            for (int i = 0; i < (closed ? n : n - 1); i++)
            {
                int j = (i + 1) % n;
                Point2d near = pieces[i].End;
                Point2d? x = Meet(pieces[i], pieces[j], near);
                if (x.HasValue)
                {
                    joinsEnd[i] = x.Value;
                    joinsStart[j] = x.Value;
                }
                else
                {
                    gap[i] = true;
                }
            }
            Polyline result = new Polyline();
            int index = 0;
            for (int i = 0; i < n; i++)
            {
                Piece p = pieces[i];
                result.AddVertexAt(index++, joinsStart[i], p.IsArc ? Bulge(p, joinsStart[i], joinsEnd[i]) : 0, 0, 0);
                if (gap[i] && (closed || i < n - 1))
                {
                    result.AddVertexAt(index++, joinsEnd[i], 0, 0, 0);
                }
            }
            if (!closed)
            {
                result.AddVertexAt(index, joinsEnd[n - 1], 0, 0, 0);
            }
            result.Closed = closed;
            result.Elevation = pl.Elevation;
            return result;
        }

        private static Point2d Along(Point2d center, Point3d through, double radius)
        {
            double a = Math.Atan2(through.Y - center.Y, through.X - center.X);
            return new Point2d(center.X + radius * Math.Cos(a), center.Y + radius * Math.Sin(a));
        }

        private static double Bulge(Piece p, Point2d from, Point2d to)
        {
            double a0 = Math.Atan2(from.Y - p.Center.Y, from.X - p.Center.X);
            double a1 = Math.Atan2(to.Y - p.Center.Y, to.X - p.Center.X);
            double sweep = p.Ccw ? a1 - a0 : a0 - a1;
            while (sweep <= 0)
            {
                sweep += 2 * Math.PI;
            }
            while (sweep > 2 * Math.PI)
            {
                sweep -= 2 * Math.PI;
            }
            double b = Math.Tan(sweep / 4);
            return p.Ccw ? b : -b;
        }

        // 两段（延长为直线或整圆）的交点中离 near 最近的一个
        private static Point2d? Meet(Piece a, Piece b, Point2d near)
        {
            List<Point2d> xs = new List<Point2d>();
            if (!a.IsArc && !b.IsArc)
            {
                double dx1 = a.End.X - a.Start.X, dy1 = a.End.Y - a.Start.Y;
                double dx2 = b.End.X - b.Start.X, dy2 = b.End.Y - b.Start.Y;
                double den = dx1 * dy2 - dy1 * dx2;
                if (Math.Abs(den) < 1e-12 * (dx1 * dx1 + dy1 * dy1 + dx2 * dx2 + dy2 * dy2))
                {
                    return a.End.GetDistanceTo(b.Start) < 1e-6 ? a.End : (Point2d?)null;
                }
                double t = ((b.Start.X - a.Start.X) * dy2 - (b.Start.Y - a.Start.Y) * dx2) / den;
                xs.Add(new Point2d(a.Start.X + dx1 * t, a.Start.Y + dy1 * t));
            }
            else if (a.IsArc && b.IsArc)
            {
                double dx = b.Center.X - a.Center.X, dy = b.Center.Y - a.Center.Y;
                double dist = Math.Sqrt(dx * dx + dy * dy);
                if (dist < Tolerance || dist > a.Radius + b.Radius || dist < Math.Abs(a.Radius - b.Radius))
                {
                    return a.End.GetDistanceTo(b.Start) < 1e-6 ? a.End : (Point2d?)null;
                }
                double l = (a.Radius * a.Radius - b.Radius * b.Radius + dist * dist) / (2 * dist);
                double h = Math.Sqrt(Math.Max(0, a.Radius * a.Radius - l * l));
                double mx = a.Center.X + dx * l / dist, my = a.Center.Y + dy * l / dist;
                xs.Add(new Point2d(mx - dy * h / dist, my + dx * h / dist));
                xs.Add(new Point2d(mx + dy * h / dist, my - dx * h / dist));
            }
            else
            {
                Piece ln = a.IsArc ? b : a;
                Piece c = a.IsArc ? a : b;
                double dx = ln.End.X - ln.Start.X, dy = ln.End.Y - ln.Start.Y;
                double fx = ln.Start.X - c.Center.X, fy = ln.Start.Y - c.Center.Y;
                double qa = dx * dx + dy * dy, qb = 2 * (fx * dx + fy * dy), qc = fx * fx + fy * fy - c.Radius * c.Radius;
                double disc = qb * qb - 4 * qa * qc;
                if (disc < 0)
                {
                    return a.End.GetDistanceTo(b.Start) < 1e-6 ? a.End : (Point2d?)null;
                }
                foreach (double t in new[] { (-qb - Math.Sqrt(disc)) / (2 * qa), (-qb + Math.Sqrt(disc)) / (2 * qa) })
                {
                    xs.Add(new Point2d(ln.Start.X + dx * t, ln.Start.Y + dy * t));
                }
            }
            return xs.OrderBy(p => p.GetDistanceTo(near)).First();
        }

        // 在参数处打断：开放曲线得 n+1 段，闭合曲线得 n 段（跨起点的一段相连）
        internal static DBObjectCollection Split(Curve curve, DoubleCollection parameters)
        {
            double start = curve.StartParam;
            double end = curve.EndParam;
            bool closed = curve.Closed;
            List<double> ps = new List<double>();
            foreach (double p in parameters.OrderBy(p => p))
            {
                if (p < start - Tolerance || p > end + Tolerance)
                {
                    throw new ArgumentOutOfRangeException("value", "eInvalidInput: parameter " + p + " is off the curve");
                }
                if ((!closed && (p <= start + Tolerance || p >= end - Tolerance)) || ps.Any(q => Math.Abs(q - p) < Tolerance))
                {
                    continue;
                }
                ps.Add(closed && p >= end - Tolerance ? start : p);
            }
            ps = ps.Distinct().OrderBy(p => p).ToList();
            List<double[]> ranges = new List<double[]>();
            if (!closed)
            {
                List<double> cuts = new List<double> { start };
                cuts.AddRange(ps);
                cuts.Add(end);
                for (int i = 0; i + 1 < cuts.Count; i++)
                {
                    ranges.Add(new[] { cuts[i], cuts[i + 1] });
                }
            }
            else if (ps.Count > 0)
            {
                for (int i = 0; i < ps.Count; i++)
                {
                    ranges.Add(new[] { ps[i], i + 1 < ps.Count ? ps[i + 1] : ps[0] + (end - start) });
                }
            }
            DBObjectCollection result = new DBObjectCollection();
            foreach (double[] range in ranges)
            {
                Entity piece = PieceOf(curve, range[0], range[1], end - start);
                piece.SetPropertiesFrom(curve);
                result.Add(piece);
            }
            return result;
        }

        private static Entity PieceOf(Curve curve, double a, double b, double period)
        {
            Line line = curve as Line;
            Arc arc = curve as Arc;
            Circle circle = curve as Circle;
            Polyline pl = curve as Polyline;
            if (line != null)
            {
                return new Line(curve.GetPointAtParameter(a), curve.GetPointAtParameter(b));
            }
            if (arc != null)
            {
                return new Arc(arc.Center, arc.Radius, a, b);
            }
            if (circle != null)
            {
                return new Arc(circle.Center, circle.Radius, a, b);
            }
            if (pl == null)
            {
                // Only lines, arcs, circles and polylines are split here; any other curve throws,
                // whereas AutoCAD can also split curves such as ellipses and splines.
                throw new InvalidOperationException("eNotImplemented: split of " + curve.GetType().Name);
            }
            // 多段线：参数为顶点序号加段内比例，弧段的比例按角度
            IList<Seg> segs = pl.Segs();
            int count = segs.Count;
            Polyline result = new Polyline();
            int index = 0;
            double at = a;
            while (at < b - Tolerance)
            {
                double wrapped = at >= period - Tolerance ? at - period : at;
                int seg = Math.Min(count - 1, (int)Math.Floor(wrapped + Tolerance));
                double t0 = Math.Max(0, wrapped - seg);
                double next = Math.Min(b, at - t0 + 1);
                double t1 = t0 + (next - at);
                Seg s = segs[seg];
                Point3d p0 = s.PointAt(t0);
                double bulge = s.IsArc ? Math.Tan(s.Sweep * (t1 - t0) / 4) : 0;
                result.AddVertexAt(index++, new Point2d(p0.X, p0.Y), bulge, 0, 0);
                if (next >= b - Tolerance)
                {
                    Point3d p1 = s.PointAt(t1);
                    result.AddVertexAt(index++, new Point2d(p1.X, p1.Y), 0, 0, 0);
                }
                at = next;
            }
            result.Elevation = pl.Elevation;
            return result;
        }
    }
}
