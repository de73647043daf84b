// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): curves (line, arc, circle,
// lightweight, 2d and 3d polylines, spline) with their parameters, lengths, points and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Curve : Entity
    {
        // 曲线由直线段与圆弧段组成
        internal abstract IList<Seg> Segs();

        // 第 seg 段上比例 t 处的曲线参数；默认每段一个单位（多段线）
        internal virtual double ParamAt(int seg, double t)
        {
            return seg + t;
        }

        // 段数；样条不必为此求出各段
        internal virtual int SegCount
        {
            get { return Segs().Count; }
        }

        internal virtual void SegAt(double param, out int seg, out double t)
        {
            int n = SegCount;
            seg = Math.Max(0, Math.Min(n - 1, (int)Math.Floor(param - StartParam)));
            t = param - ParamAt(seg, 0);
        }

        private void SegAtParam(double param, out int seg, out double t)
        {
            double start = StartParam;
            double end = EndParam;
            if (param < start - 1e-9 || param > end + 1e-9)
            {
                throw new ArgumentOutOfRangeException("param", "eInvalidInput: parameter " + param + " is off the curve");
            }
            SegAt(param, out seg, out t);
            t = Math.Max(0, Math.Min(1, t));
        }

        public virtual Point3d StartPoint
        {
            get { return Segs()[0].Start; }
            set { throw new InvalidOperationException("eNotApplicable"); }
        }

        public virtual Point3d EndPoint
        {
            get { IList<Seg> s = Segs(); return s[s.Count - 1].End; }
            set { throw new InvalidOperationException("eNotApplicable"); }
        }

        public virtual bool Closed
        {
            get { return false; }
            set { throw new InvalidOperationException("eNotApplicable"); }
        }

        public double StartParam
        {
            get { return ParamAt(0, 0); }
        }

        public double EndParam
        {
            get { return ParamAt(SegCount - 1, 1); }
        }

        // 面积按首尾连线闭合后计算，如 AutoCAD
        public virtual double Area
        {
            get
            {
                List<Seg> segs = Segs().ToList();
                if (segs[0].Start.DistanceTo(segs[segs.Count - 1].End) > 1e-12)
                {
                    segs.Add(new Seg(segs[segs.Count - 1].End, segs[0].Start, 0));
                }
                return Math.Abs(Seg.SignedArea(segs));
            }
        }

        internal double TotalLength
        {
            get { return Segs().Sum(s => s.Length); }
        }

        public Point3d GetPointAtParameter(double value)
        {
            int seg;
            double t;
            SegAtParam(value, out seg, out t);
            return Segs()[seg].PointAt(t);
        }

        public double GetDistanceAtParameter(double value)
        {
            int seg;
            double t;
            SegAtParam(value, out seg, out t);
            return DistanceAt(Segs(), seg, t);
        }

        // 第 seg 段上比例 t 处到起点的弧长
        private static double DistanceAt(IList<Seg> segs, int seg, double t)
        {
            return segs.Take(seg).Sum(s => s.Length) + segs[seg].Length * t;
        }

        public Point3d GetPointAtDist(double value)
        {
            IList<Seg> segs = Segs();
            if (value < -1e-9 || value > TotalLength + 1e-9)
            {
                throw new ArgumentOutOfRangeException("value", "eInvalidInput: distance " + value + " is off the curve");
            }
            double left = value;
            for (int i = 0; i < segs.Count; i++)
            {
                double len = segs[i].Length;
                if (left <= len || i == segs.Count - 1)
                {
                    return segs[i].PointAt(len < 1e-15 ? 0 : Math.Min(1, Math.Max(0, left / len)));
                }
                left -= len;
            }
            return EndPoint;
        }

        // 离 point 最近的段及段上的比例；各段由调用者求出一次，供它接着使用
        private static int Nearest(IList<Seg> segs, Point3d point, out double t)
        {
            int best = 0;
            t = 0;
            double bestDist = double.MaxValue;
            for (int i = 0; i < segs.Count; i++)
            {
                double ti = segs[i].ParamOf(point);
                double d = segs[i].PointAt(ti).DistanceTo(point);
                if (d < bestDist - 1e-12)
                {
                    bestDist = d;
                    best = i;
                    t = ti;
                }
            }
            return best;
        }

        /// <summary>
        /// Unlike AutoCAD, which throws eInvalidInput for a point that is not on the curve, this
        /// stub measures to the point's nearest point on the curve, so a point off the curve still
        /// gives a distance.
        /// </summary>
        public double GetDistAtPoint(Point3d point)
        {
            double t;
            IList<Seg> segs = Segs();
            int seg = Nearest(segs, point, out t);
            return DistanceAt(segs, seg, t);
        }

        /// <summary>
        /// Likewise a point off the curve gives the parameter of its nearest point here, instead of
        /// the eInvalidInput that AutoCAD throws.
        /// </summary>
        public double GetParameterAtPoint(Point3d point)
        {
            double t;
            int seg = Nearest(Segs(), point, out t);
            return ParamAt(seg, t);
        }

        public Vector3d GetFirstDerivative(double value)
        {
            int seg;
            double t;
            SegAtParam(value, out seg, out t);
            return Segs()[seg].TangentAt(t) * (1.0 / (ParamAt(seg, 1) - ParamAt(seg, 0)));
        }

        /// <summary>
        /// extend is ignored: the result is always a point on the curve as drawn, whereas AutoCAD
        /// with extend true may return a point on the curve's extension.
        /// </summary>
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            double t;
            IList<Seg> segs = Segs();
            int seg = Nearest(segs, givenPoint, out t);
            return segs[seg].PointAt(t);
        }

        public DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            return CurveEdit.Offset(this, offsetDist);
        }

        public DBObjectCollection GetSplitCurves(DoubleCollection value)
        {
            return CurveEdit.Split(this, value);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            return Segs().SelectMany(s => s.ExtentPoints());
        }

        internal override double DistanceTo(Point3d point)
        {
            Point3d p = GetClosestPointTo(point, false);
            return Math.Sqrt((p.X - point.X) * (p.X - point.X) + (p.Y - point.Y) * (p.Y - point.Y));
        }

        // 变换后的角度：由变换后的 X 轴方向得出
        internal static double Rotated(double angle, Matrix3d m)
        {
            Vector3d v = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0).TransformBy(m);
            return Math.Atan2(v.Y, v.X);
        }

        internal static bool Mirrors(Matrix3d m)
        {
            Vector3d x = Vector3d.XAxis.TransformBy(m);
            Vector3d y = Vector3d.YAxis.TransformBy(m);
            return x.X * y.Y - x.Y * y.X < 0;
        }
    }

    public class Line : Curve
    {
        private Point3d start;
        private Point3d end;

        public Line()
        {
        }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            start = pointer1;
            end = pointer2;
        }

        internal override IList<Seg> Segs()
        {
            return new[] { new Seg(start, end, 0) };
        }

        // 直线的参数即到起点的距离
        internal override double ParamAt(int seg, double t)
        {
            return t * start.DistanceTo(end);
        }

        internal override void SegAt(double param, out int seg, out double t)
        {
            seg = 0;
            double len = start.DistanceTo(end);
            t = len < 1e-15 ? 0 : param / len;
        }

        public override Point3d StartPoint
        {
            get { return start; }
            set { start = value; }
        }

        public override Point3d EndPoint
        {
            get { return end; }
            set { end = value; }
        }

        public double Length
        {
            get { return start.DistanceTo(end); }
        }

        public double Angle
        {
            get
            {
                double a = Math.Atan2(end.Y - start.Y, end.X - start.X);
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }

        public override double Area
        {
            get { return 0; }
        }

        public override void TransformBy(Matrix3d transform)
        {
            start = start.TransformBy(transform);
            end = end.TransformBy(transform);
        }
    }

    public class Arc : Curve
    {
        private Point3d center;
        private double radius;
        private double startAngle;
        private double endAngle;

        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            this.center = center;
            this.radius = radius;
            this.startAngle = GeomUtil.NormalizeAngle(startAngle);
            this.endAngle = GeomUtil.NormalizeAngle(endAngle);
        }

        private double Sweep
        {
            get
            {
                double s = endAngle - startAngle;
                return s <= 0 ? s + 2 * Math.PI : s;
            }
        }

        internal override IList<Seg> Segs()
        {
            Point3d s = new Point3d(center.X + radius * Math.Cos(startAngle), center.Y + radius * Math.Sin(startAngle), center.Z);
            Point3d e = new Point3d(center.X + radius * Math.Cos(endAngle), center.Y + radius * Math.Sin(endAngle), center.Z);
            return new[] { new Seg(s, e, Math.Tan(Sweep / 4)) };
        }

        // 圆弧的参数即角度（弧度），终点参数大于起点参数
        internal override double ParamAt(int seg, double t)
        {
            return startAngle + Sweep * t;
        }

        internal override void SegAt(double param, out int seg, out double t)
        {
            seg = 0;
            t = (param - startAngle) / Sweep;
        }

        internal Point3d Center
        {
            get { return center; }
        }

        public double Radius
        {
            get { return radius; }
        }

        public double StartAngle
        {
            get { return startAngle; }
        }

        public double EndAngle
        {
            get { return endAngle; }
        }

        public double Length
        {
            get { return radius * Sweep; }
        }

        public override void TransformBy(Matrix3d transform)
        {
            double s = Rotated(startAngle, transform);
            double e = Rotated(endAngle, transform);
            if (Mirrors(transform))
            {
                double tmp = s;
                s = e;
                e = tmp;
            }
            center = center.TransformBy(transform);
            radius *= transform.ScaleFactor;
            startAngle = GeomUtil.NormalizeAngle(s);
            endAngle = GeomUtil.NormalizeAngle(e);
        }
    }

    public class Circle : Curve
    {
        private Point3d center;
        private double radius;

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            // normal is ignored, so the circle always lies parallel to the XY plane at the
            // center's Z, unlike AutoCAD, which sets the circle's plane from the normal.
            this.center = center;
            this.radius = radius;
        }

        internal override IList<Seg> Segs()
        {
            Point3d a = new Point3d(center.X + radius, center.Y, center.Z);
            Point3d b = new Point3d(center.X - radius, center.Y, center.Z);
            return new[] { new Seg(a, b, 1), new Seg(b, a, 1) };
        }

        // 圆的参数为 0..2π 的角度
        internal override double ParamAt(int seg, double t)
        {
            return (seg + t) * Math.PI;
        }

        internal override void SegAt(double param, out int seg, out double t)
        {
            seg = param >= Math.PI ? 1 : 0;
            t = param / Math.PI - seg;
        }

        public override bool Closed
        {
            get { return true; }
        }

        public Point3d Center
        {
            get { return center; }
        }

        public double Radius
        {
            get { return radius; }
        }

        public override void TransformBy(Matrix3d transform)
        {
            center = center.TransformBy(transform);
            radius *= transform.ScaleFactor;
        }
    }

    public class BulgeVertex
    {
        private readonly Point2d vertex;
        private readonly double bulge;

        internal BulgeVertex(Point2d vertex, double bulge)
        {
            this.vertex = vertex;
            this.bulge = bulge;
        }

        public Point2d Vertex
        {
            get { return vertex; }
        }

        public double Bulge
        {
            get { return bulge; }
        }
    }

    public class BulgeVertexCollection : IEnumerable
    {
        private readonly List<BulgeVertex> items = new List<BulgeVertex>();

        internal BulgeVertexCollection()
        {
        }

        internal void Add(BulgeVertex v)
        {
            items.Add(v);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public BulgeVertex this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    // 轻量多段线：顶点、凸度、起止宽度、闭合与标高
    public class Polyline : Curve
    {
        internal struct Vertex
        {
            internal Point2d Point;
            internal double Bulge;
            internal double StartWidth;
            internal double EndWidth;
        }

        private List<Vertex> vertices = new List<Vertex>();
        private bool closed;
        private double elevation;

        public Polyline()
        {
        }

        public Polyline(int vertices)
        {
        }

        internal override IList<Seg> Segs()
        {
            List<Seg> segs = new List<Seg>();
            if (vertices.Count == 0)
            {
                throw new InvalidOperationException("eDegenerateGeometry: polyline has no vertex");
            }
            int n = closed ? vertices.Count : vertices.Count - 1;
            for (int i = 0; i < n; i++)
            {
                Vertex a = vertices[i];
                Vertex b = vertices[(i + 1) % vertices.Count];
                segs.Add(new Seg(new Point3d(a.Point.X, a.Point.Y, elevation), new Point3d(b.Point.X, b.Point.Y, elevation), a.Bulge));
            }
            if (segs.Count == 0)
            {
                Point3d p = new Point3d(vertices[0].Point.X, vertices[0].Point.Y, elevation);
                segs.Add(new Seg(p, p, 0));
            }
            return segs;
        }

        public int NumberOfVertices
        {
            get { return vertices.Count; }
        }

        public override bool Closed
        {
            get { return closed; }
            set { closed = value; }
        }

        public double Elevation
        {
            get { return elevation; }
            set { elevation = value; }
        }

        // 各段宽度一致时的全局宽度
        public double ConstantWidth
        {
            get
            {
                if (vertices.Count == 0)
                {
                    return 0;
                }
                double w = vertices[0].StartWidth;
                if (vertices.Any(v => Math.Abs(v.StartWidth - w) > 1e-12 || Math.Abs(v.EndWidth - w) > 1e-12))
                {
                    throw new InvalidOperationException("eInvalidInput: polyline width is not constant");
                }
                return w;
            }
            set
            {
                for (int i = 0; i < vertices.Count; i++)
                {
                    Vertex v = vertices[i];
                    v.StartWidth = value;
                    v.EndWidth = value;
                    vertices[i] = v;
                }
            }
        }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > vertices.Count)
            {
                throw new ArgumentOutOfRangeException("index", "eInvalidIndex");
            }
            vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }

        public void RemoveVertexAt(int index)
        {
            Check(index);
            vertices.RemoveAt(index);
        }

        private void Check(int index)
        {
            if (index < 0 || index >= vertices.Count)
            {
                throw new ArgumentOutOfRangeException("index", "eInvalidIndex");
            }
        }

        public void SetPointAt(int index, Point2d pt)
        {
            Check(index);
            Vertex v = vertices[index];
            v.Point = pt;
            vertices[index] = v;
        }

        public void SetBulgeAt(int index, double bulge)
        {
            Check(index);
            Vertex v = vertices[index];
            v.Bulge = bulge;
            vertices[index] = v;
        }

        public double GetBulgeAt(int index)
        {
            Check(index);
            return vertices[index].Bulge;
        }

        public Point2d GetPoint2dAt(int index)
        {
            Check(index);
            return vertices[index].Point;
        }

        public Point3d GetPoint3dAt(int index)
        {
            Check(index);
            return new Point3d(vertices[index].Point.X, vertices[index].Point.Y, elevation);
        }

        public double GetStartWidthAt(int index)
        {
            Check(index);
            return vertices[index].StartWidth;
        }

        internal void SetWidths(int index, double startWidth, double endWidth)
        {
            Check(index);
            Vertex v = vertices[index];
            v.StartWidth = startWidth;
            v.EndWidth = endWidth;
            vertices[index] = v;
        }

        internal double GetEndWidthAt(int index)
        {
            Check(index);
            return vertices[index].EndWidth;
        }

        public override void TransformBy(Matrix3d transform)
        {
            bool mirror = Mirrors(transform);
            double scale = transform.ScaleFactor;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vertex v = vertices[i];
                Point3d p = new Point3d(v.Point.X, v.Point.Y, elevation).TransformBy(transform);
                v.Point = new Point2d(p.X, p.Y);
                v.Bulge = mirror ? -v.Bulge : v.Bulge;
                v.StartWidth *= scale;
                v.EndWidth *= scale;
                vertices[i] = v;
            }
            if (vertices.Count > 0)
            {
                elevation = new Point3d(0, 0, elevation).TransformBy(transform).Z;
            }
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            VertexList.Explode(this, entitySet);
        }
    }

    public enum Poly2dType
    {
        SimplePoly = 0,
        FitCurvePoly = 1,
        QuadSplinePoly = 2,
        CubicSplinePoly = 3
    }

    public enum Poly3dType
    {
        SimplePoly = 0,
        QuadSplinePoly = 1,
        CubicSplinePoly = 2
    }

    public enum Vertex2dType
    {
        SimpleVertex = 0,
        SplineControlVertex = 1,
        SplineFitVertex = 2,
        CurveFitVertex = 3
    }

    public enum Vertex3dType
    {
        SimpleVertex = 0,
        ControlVertex = 1,
        FitVertex = 2
    }

    public class Vertex2d : Entity
    {
        internal Point3d position;
        internal double bulge;
        internal Vertex2dType vertexType;

        internal Vertex2d()
        {
        }

        public Vertex2dType VertexType
        {
            get { return vertexType; }
        }

        /// <summary>
        /// Position and Bulge have no setter in this stub, while AutoCAD's Vertex2d lets both be
        /// set.
        /// </summary>
        public Point3d Position
        {
            get { return position; }
        }

        public double Bulge
        {
            get { return bulge; }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            yield return position;
        }

        public override void TransformBy(Matrix3d transform)
        {
            position = position.TransformBy(transform);
        }
    }

    public class PolylineVertex3d : Entity
    {
        internal Point3d position;
        internal Vertex3dType vertexType;

        internal PolylineVertex3d()
        {
        }

        public Vertex3dType VertexType
        {
            get { return vertexType; }
        }

        public Point3d Position
        {
            get { return position; }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            yield return position;
        }

        public override void TransformBy(Matrix3d transform)
        {
            position = position.TransformBy(transform);
        }
    }

    // 二维与三维多段线的顶点是它所拥有的子对象；二者共用这里的段与变换
    internal static class VertexList
    {
        internal static void Append(Curve owner, List<ObjectId> ids, Entity vertex)
        {
            owner.Database.Add(vertex);
            vertex.OwnerId = owner.ObjectId;
            ids.Add(vertex.ObjectId);
        }

        internal static IList<Seg> Segs(List<ObjectId> ids, bool closed)
        {
            // 样条拟合的多段线经过其拟合顶点，控制点只是框架
            List<Entity> vs = ids.Select(id => (Entity)id.Object).ToList();
            if (vs.Any(v => !Frame(v)))
            {
                vs = vs.Where(v => !Frame(v)).ToList();
            }
            List<Seg> segs = new List<Seg>();
            int n = closed ? vs.Count : vs.Count - 1;
            for (int i = 0; i < n; i++)
            {
                Vertex2d v2 = vs[i] as Vertex2d;
                segs.Add(new Seg(Position(vs[i]), Position(vs[(i + 1) % vs.Count]), v2 == null ? 0 : v2.Bulge));
            }
            if (segs.Count == 0)
            {
                throw new InvalidOperationException("eDegenerateGeometry: polyline has too few vertices");
            }
            return segs;
        }

        private static bool Frame(Entity vertex)
        {
            Vertex2d v2 = vertex as Vertex2d;
            return v2 != null ? v2.VertexType == Vertex2dType.SplineControlVertex : ((PolylineVertex3d)vertex).VertexType == Vertex3dType.ControlVertex;
        }

        // 炸开为直线与圆弧
        internal static void Explode(Curve curve, DBObjectCollection entitySet)
        {
            foreach (Seg s in curve.Segs())
            {
                Entity piece;
                if (s.IsArc)
                {
                    Point3d c = s.Center;
                    double a0 = s.StartAngle;
                    double a1 = a0 + s.Sweep;
                    piece = s.Sweep > 0 ? new Arc(c, s.Radius, a0, a1) : new Arc(c, s.Radius, a1, a0);
                }
                else
                {
                    piece = new Line(s.Start, s.End);
                }
                piece.SetPropertiesFrom(curve);
                entitySet.Add(piece);
            }
        }

        private static Point3d Position(Entity vertex)
        {
            Vertex2d v2 = vertex as Vertex2d;
            return v2 != null ? v2.Position : ((PolylineVertex3d)vertex).Position;
        }

        // 复制多段线时顶点也复制（放入同一图纸，尚无拥有者），变换副本不动原顶点
        internal static List<ObjectId> Copy(List<ObjectId> ids)
        {
            return ids.Select(id =>
            {
                Entity v = (Entity)id.Object.Clone();
                return id.Database.Add(v);
            }).ToList();
        }

        internal static void TransformBy(List<ObjectId> ids, Matrix3d transform)
        {
            foreach (ObjectId id in ids)
            {
                ((Entity)id.Object).TransformBy(transform);
            }
        }
    }

    public class Polyline2d : Curve, IEnumerable
    {
        internal List<ObjectId> VertexIds = new List<ObjectId>();
        internal bool IsClosed;
        internal double Elevation;
        internal Poly2dType polyType;

        internal Polyline2d()
        {
        }

        public Poly2dType PolyType
        {
            get { return polyType; }
        }

        public override bool Closed
        {
            get { return IsClosed; }
        }

        internal override IList<Seg> Segs()
        {
            return VertexList.Segs(VertexIds, IsClosed);
        }

        public override void TransformBy(Matrix3d transform)
        {
            VertexList.TransformBy(VertexIds, transform);
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            VertexList.Explode(this, entitySet);
        }

        public override object Clone()
        {
            Polyline2d copy = (Polyline2d)base.Clone();
            copy.VertexIds = VertexList.Copy(VertexIds);
            return copy;
        }

        public IEnumerator GetEnumerator()
        {
            return VertexIds.GetEnumerator();
        }
    }

    public class Polyline3d : Curve, IEnumerable
    {
        internal List<ObjectId> VertexIds = new List<ObjectId>();
        internal bool IsClosed;
        internal Poly3dType polyType;

        internal Polyline3d()
        {
        }

        public Poly3dType PolyType
        {
            get { return polyType; }
        }

        public override bool Closed
        {
            get { return IsClosed; }
        }

        internal override IList<Seg> Segs()
        {
            return VertexList.Segs(VertexIds, IsClosed);
        }

        public override void TransformBy(Matrix3d transform)
        {
            VertexList.TransformBy(VertexIds, transform);
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            VertexList.Explode(this, entitySet);
        }

        public override object Clone()
        {
            Polyline3d copy = (Polyline3d)base.Clone();
            copy.VertexIds = VertexList.Copy(VertexIds);
            return copy;
        }

        public IEnumerator GetEnumerator()
        {
            return VertexIds.GetEnumerator();
        }
    }

    // 样条：由控制点、节点与权值（NURBS）求值，长度与取点按细分后的折线计算
    public class Spline : Curve
    {
        private int degree;
        private bool closed;
        private List<Point3d> controlPoints = new List<Point3d>();
        private List<double> knots = new List<double>();
        private List<double> weights = new List<double>();

        public Spline(int degree, bool rational, bool closed, bool periodic, Point3dCollection controlPoints, DoubleCollection knots, DoubleCollection weights, double controlPointTolerance, double knotTolerance)
        {
            // rational, periodic and both tolerances are ignored, unlike AutoCAD, which uses them
            // to build the spline; here weights count only when there is exactly one per control
            // point, otherwise every weight is taken as 1.
            this.degree = degree;
            this.closed = closed;
            this.controlPoints = controlPoints.ToList();
            this.knots = knots.ToList();
            this.weights = weights == null ? new List<double>() : weights.ToList();
        }

        internal Spline(int degree, List<Point3d> controlPoints, List<double> knots, List<double> weights, bool closed)
        {
            this.degree = degree;
            this.closed = closed;
            this.controlPoints = controlPoints;
            this.knots = knots;
            this.weights = weights;
        }

        public override bool Closed
        {
            get { return closed; }
        }

        /// <summary>
        /// Length, points and distances come from a chord polyline of 64 steps per control point
        /// beyond the degree, spread evenly from knots[degree] to knots[count], so they only
        /// approach AutoCAD's exact spline values; e.g. degree 3 with 5 control points gives 128
        /// chords, and GetPointAtParameter between two step parameters returns a point on a chord,
        /// not on the spline.
        /// </summary>
        private const int Steps = 64;

        // 有理 B 样条的 de Boor 求值
        internal Point3d Evaluate(double u)
        {
            int n = controlPoints.Count;
            int k = degree;
            int span = k;
            while (span < n - 1 && u >= knots[span + 1])
            {
                span++;
            }
            double[][] d = new double[k + 1][];
            for (int j = 0; j <= k; j++)
            {
                Point3d p = controlPoints[span - k + j];
                double w = weights.Count == n ? weights[span - k + j] : 1;
                d[j] = new[] { p.X * w, p.Y * w, p.Z * w, w };
            }
            double[] h = GeomUtil.DeBoor(knots, k, span, d, u);
            return new Point3d(h[0] / h[3], h[1] / h[3], h[2] / h[3]);
        }

        private double KnotStart
        {
            get { return knots[degree]; }
        }

        private double KnotEnd
        {
            get { return knots[controlPoints.Count]; }
        }

        internal override int SegCount
        {
            get { return Steps * Math.Max(1, controlPoints.Count - degree); }
        }

        internal override IList<Seg> Segs()
        {
            List<Seg> segs = new List<Seg>();
            int total = SegCount;
            Point3d prev = Evaluate(KnotStart);
            for (int i = 1; i <= total; i++)
            {
                Point3d next = Evaluate(KnotStart + (KnotEnd - KnotStart) * i / total);
                segs.Add(new Seg(prev, next, 0));
                prev = next;
            }
            return segs;
        }

        internal override double ParamAt(int seg, double t)
        {
            int total = SegCount;
            return KnotStart + (KnotEnd - KnotStart) * (seg + t) / total;
        }

        internal override void SegAt(double param, out int seg, out double t)
        {
            int total = SegCount;
            double x = (param - KnotStart) / (KnotEnd - KnotStart) * total;
            seg = Math.Max(0, Math.Min(total - 1, (int)Math.Floor(x)));
            t = x - seg;
        }

        public override void TransformBy(Matrix3d transform)
        {
            controlPoints = controlPoints.Select(p => p.TransformBy(transform)).ToList();
        }
    }
}
