// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): the rest of the ASCII DXF reader
// (POLYLINE with its VERTEX records, SPLINE, HATCH, SOLID, LEADER, DIMENSION).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class DxfReaderMore
    {
        internal static Entity MakeEntity(Database db, DxfReader.Record r)
        {
            switch (r.Type)
            {
                case "POLYLINE":
                    return ReadPolyline(r);
                case "SPLINE":
                    return ReadSpline(r);
                case "HATCH":
                    return ReadHatch(r);
                case "SOLID":
                    Solid solid = new Solid();
                    solid.Corners = new[] { r.Point(10), r.Point(11), r.Point(12), r.Str(13, null) == null ? r.Point(12) : r.Point(13) };
                    return solid;
                case "LEADER":
                    Leader leader = new Leader { IsSplined = r.Num(72, 0) == 1 };
                    foreach (Point3d p in Points(r, 10))
                    {
                        leader.AppendVertex(p);
                    }
                    return leader;
                case "DIMENSION":
                    BlockTable blocks = (BlockTable)Database.Open(db.BlockTableId, false);
                    string name = r.Str(2, "");
                    // Every DIMENSION becomes an AlignedDimension that keeps only its text
                    // position and block, whatever dimension type group 70 gives; AutoCAD builds
                    // the matching subclass (rotated, radial, angular and so on) with its
                    // definition points.
                    AlignedDimension dim = new AlignedDimension { textPosition = r.Point(11) };
                    dim.DimBlockId = blocks.Has(name) ? blocks[name] : ObjectId.Null;
                    return dim;
                default:
                    return null;
            }
        }

        // 组码 code、code+10、code+20 依次出现的各点
        private static List<Point3d> Points(DxfReader.Record r, int code)
        {
            List<double> xs = Numbers(r, code);
            List<double> ys = Numbers(r, code + 10);
            List<double> zs = Numbers(r, code + 20);
            List<Point3d> points = new List<Point3d>();
            for (int i = 0; i < xs.Count; i++)
            {
                points.Add(new Point3d(xs[i], i < ys.Count ? ys[i] : 0, i < zs.Count ? zs[i] : 0));
            }
            return points;
        }

        private static List<double> Numbers(DxfReader.Record r, int code)
        {
            return r.All(code).Select(Parse).ToList();
        }

        private static double Parse(string s)
        {
            return double.Parse(s.Trim(), CultureInfo.InvariantCulture);
        }

        // 70 位 8 为三维多段线；位 4 为样条拟合（75 为 5 二次、6 三次），位 2 为曲线拟合
        private static Curve ReadPolyline(DxfReader.Record r)
        {
            int flags = (int)r.Num(70, 0);
            int smooth = (int)r.Num(75, 0);
            // POLYLINE flag 16 or 64 (polygon mesh, polyface mesh) gives null in this stub, while
            // AutoCAD reads such records as PolygonMesh and PolyFaceMesh entities; their VERTEX
            // records then find no Polyline2d or Polyline3d owner in ReadVertex and are dropped.
            if ((flags & (16 | 64)) != 0)
            {
                return null;
            }
            if ((flags & 8) != 0)
            {
                Polyline3d pl3 = new Polyline3d { IsClosed = (flags & 1) != 0 };
                pl3.polyType = (flags & 4) == 0 ? Poly3dType.SimplePoly : smooth == 5 ? Poly3dType.QuadSplinePoly : Poly3dType.CubicSplinePoly;
                return pl3;
            }
            Polyline2d pl2 = new Polyline2d { IsClosed = (flags & 1) != 0 };
            pl2.polyType = (flags & 4) != 0 ? (smooth == 5 ? Poly2dType.QuadSplinePoly : Poly2dType.CubicSplinePoly)
                : (flags & 2) != 0 ? Poly2dType.FitCurvePoly : Poly2dType.SimplePoly;
            pl2.Elevation = r.Num(30, 0);
            return pl2;
        }

        // VERTEX 的 70：1 曲线拟合生成，8 样条拟合生成，16 样条控制点
        internal static void ReadVertex(Database db, DxfReader.Record r, Entity owner)
        {
            int flags = (int)r.Num(70, 0);
            Polyline2d pl2 = owner as Polyline2d;
            Polyline3d pl3 = owner as Polyline3d;
            Entity vertex;
            List<ObjectId> ids;
            if (pl2 != null)
            {
                Vertex2d v = new Vertex2d { bulge = r.Num(42, 0) };
                Point3d p = r.Point(10);
                v.position = new Point3d(p.X, p.Y, pl2.Elevation);
                v.vertexType = (flags & 16) != 0 ? Vertex2dType.SplineControlVertex : (flags & 8) != 0 ? Vertex2dType.SplineFitVertex
                    : (flags & 1) != 0 ? Vertex2dType.CurveFitVertex : Vertex2dType.SimpleVertex;
                vertex = v;
                ids = pl2.VertexIds;
            }
            else if (pl3 != null)
            {
                PolylineVertex3d v = new PolylineVertex3d { position = r.Point(10) };
                v.vertexType = (flags & 16) != 0 ? Vertex3dType.ControlVertex : (flags & 8) != 0 ? Vertex3dType.FitVertex : Vertex3dType.SimpleVertex;
                vertex = v;
                ids = pl3.VertexIds;
            }
            else
            {
                return;
            }
            vertex.SetPropertiesFrom(owner);
            db.AddWithHandle(vertex, DxfReader.ParseHandle(r.Str(5, null)));
            VertexList.Append((Curve)owner, ids, vertex);
        }

        // 70：1 闭合，2 周期，4 有理；71 阶数；40 节点，41 权值，10 控制点
        private static Spline ReadSpline(DxfReader.Record r)
        {
            int flags = (int)r.Num(70, 0);
            List<Point3d> controls = Points(r, 10);
            if (controls.Count == 0)
            {
                return null;
            }
            int degree = (int)r.Num(71, 3);
            List<double> knots = Numbers(r, 40);
            if (knots.Count != controls.Count + degree + 1)
            {
                throw new FormatException("eBadDxfSequence: SPLINE has " + knots.Count + " knots for " + controls.Count + " control points");
            }
            return new Spline(degree, controls, knots, Numbers(r, 41), (flags & 1) != 0);
        }

        // 组码按出现顺序读取的游标（边界环的数据靠顺序与个数区分）
        private class Cursor
        {
            private readonly List<KeyValuePair<int, string>> pairs;
            private int at;

            internal Cursor(DxfReader.Record r)
            {
                pairs = r.Own.ToList();
            }

            internal bool Seek(int code)
            {
                while (at < pairs.Count && pairs[at].Key != code)
                {
                    at++;
                }
                return at < pairs.Count;
            }

            // 下一个组码为 code 时取其值，否则取 fallback 且不前进
            internal double Take(int code, double fallback)
            {
                if (at < pairs.Count && pairs[at].Key == code)
                {
                    return Parse(pairs[at++].Value);
                }
                return fallback;
            }

            internal double Next(int code)
            {
                if (!Seek(code))
                {
                    throw new FormatException("eBadDxfSequence: HATCH lacks group " + code);
                }
                return Parse(pairs[at++].Value);
            }

            internal Point2d Point(int code)
            {
                double x = Next(code);
                return new Point2d(x, Take(code + 10, 0));
            }
        }

        private static Hatch ReadHatch(DxfReader.Record r)
        {
            Hatch hatch = new Hatch();
            // The pattern type is always PreDefined here, and group 76 is not read; pattern
            // definition lines, seed points and gradient data are not read either, since the
            // cursor only visits the boundary codes. AutoCAD's DXF input keeps all of these.
            hatch.SetHatchPattern(HatchPatternType.PreDefined, r.Str(2, "SOLID"));
            hatch.Associative = r.Num(71, 0) == 1;
            hatch.Elevation = r.Num(30, 0);
            Cursor c = new Cursor(r);
            int loops = (int)c.Next(91);
            for (int i = 0; i < loops; i++)
            {
                HatchLoopTypes type = (HatchLoopTypes)(int)c.Next(92);
                if ((type & HatchLoopTypes.Polyline) != 0)
                {
                    bool bulges = c.Next(72) != 0;
                    bool closed = c.Next(73) != 0;
                    int count = (int)c.Next(93);
                    BulgeVertexCollection vertices = new BulgeVertexCollection();
                    for (int k = 0; k < count; k++)
                    {
                        Point2d p = c.Point(10);
                        vertices.Add(new BulgeVertex(p, bulges ? c.Take(42, 0) : 0));
                    }
                    if (closed && count > 0 && vertices[0].Vertex.GetDistanceTo(vertices[count - 1].Vertex) > 1e-9)
                    {
                        vertices.Add(new BulgeVertex(vertices[0].Vertex, 0));
                    }
                    hatch.Loops.Add(new HatchLoop(type, vertices, null));
                    continue;
                }
                int edges = (int)c.Next(93);
                Curve2dCollection curves = new Curve2dCollection();
                for (int k = 0; k < edges; k++)
                {
                    int kind = (int)c.Next(72);
                    if (kind == 1)
                    {
                        Point2d a = c.Point(10);
                        curves.Add(new LineSegment2d(a, c.Point(11)));
                    }
                    else if (kind == 2)
                    {
                        // 顺时针的弧（73 为 0）其起止角按顺时针量取；终止角减起始角为包角
                        Point2d center = c.Point(10);
                        double radius = c.Next(40);
                        double start = c.Next(50);
                        double sweep = c.Next(51) - start;
                        sweep = sweep <= 0 ? sweep + 360 : sweep;
                        start = GeomUtil.NormalizeAngle(start * Math.PI / 180);
                        curves.Add(new CircularArc2d(center, radius, start, start + sweep * Math.PI / 180, c.Next(73) == 0));
                    }
                    else if (kind == 4)
                    {
                        curves.Add(ReadSplineEdge(c));
                    }
                    else if (kind == 3)
                    {
                        // 椭圆弧：11 为长轴端点（相对中心），40 为短长轴之比，顺时针（73 为 0）时短轴在长轴右侧
                        Point2d center = c.Point(10);
                        Point2d major = c.Point(11);
                        double ratio = c.Next(40);
                        double start = c.Next(50) * Math.PI / 180;
                        double sweep = c.Next(51) * Math.PI / 180 - start;
                        sweep = sweep <= 0 ? sweep + 2 * Math.PI : sweep;
                        double sign = c.Next(73) == 0 ? -1 : 1;
                        curves.Add(new EllipticalArc2d(center, new Point2d(center.X + major.X, center.Y + major.Y),
                            new Point2d(center.X - major.Y * ratio * sign, center.Y + major.X * ratio * sign), start, start + sweep));
                    }
                }
                hatch.Loops.Add(new HatchLoop(type, null, curves));
            }
            return hatch;
        }

        // 94 阶数，73 有理，74 周期，95 节点数，96 控制点数，40 节点，10/20 控制点（有理时各跟 42 权值）
        private static NurbCurve2d ReadSplineEdge(Cursor c)
        {
            int degree = (int)c.Next(94);
            bool rational = c.Next(73) != 0;
            bool periodic = c.Next(74) != 0;
            int knotCount = (int)c.Next(95);
            int controlCount = (int)c.Next(96);
            KnotCollection knots = new KnotCollection();
            for (int i = 0; i < knotCount; i++)
            {
                knots.Add(c.Next(40));
            }
            Point2dCollection controls = new Point2dCollection();
            DoubleCollection weights = new DoubleCollection();
            for (int i = 0; i < controlCount; i++)
            {
                controls.Add(c.Point(10));
                double w = c.Take(42, 1);
                if (rational)
                {
                    weights.Add(w);
                }
            }
            return new NurbCurve2d(degree, knots, controls, weights, periodic);
        }
    }
}
