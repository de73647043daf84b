/*
 * Tests the geometry helpers in CAcadEntity, CAcadEntEdit, CAcadDb and CAcadSolid. They cover
 * converting arcs, circles, splines, 2D polylines and hatch loops to lightweight polylines or
 * vertex arrays, and overlap and containment tests. They also cover splitting and joining, copy
 * and transform, exploding block references, regions and fills, and removing repeated vertices.
 * Source entities are written as DXF group-code strings with explicit handles and fetched back
 * through the Id helper. Expected values are computed by hand from the coordinates, usually areas
 * or lengths compared to a fixed number of decimal places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace AcEdPublicDll.Tests
{
    // 问题 3 的几何部分：曲线与填充转多段线、面域求交、连接与打断、变换、炸开、面域与填充、多段线整理
    public class CurveGeometryTests
    {
        private static ObjectId Id(string handle)
        {
            // The handle strings in the drawings are hexadecimal, so "1A" parses to 26 before the
            // object id is looked up.
            return CAcadEntity.GetobjByHandle(new Handle(Convert.ToInt64(handle, 16)));
        }

        private static Polyline Pl(bool closed, params double[] xy)
        {
            Point2dCollection pts = new Point2dCollection();
            // The values are read in x,y pairs. An odd trailing value has no partner and is
            // skipped.
            for (int i = 0; i + 1 < xy.Length; i += 2)
            {
                pts.Add(new Point2d(xy[i], xy[i + 1]));
            }
            Polyline pl = CAcadEntity.CreatPline(pts);
            pl.Closed = closed;
            return pl;
        }

        private static Polyline Square(double x, double y, double size)
        {
            // The corners are listed counterclockwise starting at (x,y).
            return Pl(true, x, y, x + size, y, x + size, y + size, x, y + size);
        }

        [Fact]
        public void CurvesAndHatchLoopsBecomePolylinesAndVertexArrays()
        {
            Document doc = TestDrawing.Open(
                "ARC|5|A1|8|0|10|0|20|0|40|10|50|0|51|90",
                "ARC|5|A2|8|0|10|0|20|0|40|10|50|200|51|20",
                "CIRCLE|5|C1|8|0|10|0|20|0|40|2",
                "POLYLINE|5|D1|8|0|66|1|70|1|0|VERTEX|8|0|10|0|20|0|42|1|0|VERTEX|8|0|10|4|20|0|0|VERTEX|8|0|10|4|20|4|0|SEQEND",
                "SPLINE|5|E1|8|0|70|8|71|3|72|8|73|4|40|0|40|0|40|0|40|0|40|1|40|1|40|1|40|1|10|0|20|0|10|10|20|10|10|20|20|-10|10|30|20|0",
                // 边界：顺时针圆弧 (10,10)→(15,5)→(10,0) 与三条直线；面积 100 + 12.5π
                // 第二个环：三次样条 (0,0)→(10,0) 加一条直线
                "HATCH|5|F1|8|0|2|SOLID|70|1|71|0|91|2|92|1|93|4|72|2|10|10|20|5|40|5|50|270|51|90|73|0"
                + "|72|1|10|10|20|0|11|0|21|0|72|1|10|0|20|0|11|0|21|10|72|1|10|0|20|10|11|10|21|10|97|0"
                + "|92|16|93|2|72|4|94|3|73|0|74|0|95|8|96|4|40|0|40|0|40|0|40|0|40|1|40|1|40|1|40|1"
                + "|10|0|20|0|10|0|20|10|10|10|20|10|10|10|20|0|72|1|10|10|20|0|11|0|21|0|97|0|75|0|76|1|98|0",
                // 正方形加上凸的半圆：半圆弧 (0,10)→(5,15)→(10,10) 先接不上、后反向接上；第二个环是整个椭圆
                "HATCH|5|F2|8|0|2|SOLID|70|1|71|0|91|2|92|1|93|4|72|1|10|0|20|0|11|10|21|0|72|2|10|5|20|10|40|5|50|180|51|0|73|0"
                + "|72|1|10|10|20|0|11|10|21|10|72|1|10|0|20|10|11|0|21|0|97|0"
                + "|92|1|93|1|72|3|10|30|20|0|11|10|21|0|40|0.5|50|0|51|360|73|1|97|0|75|0|76|1|98|0",
                // 样条拟合的二维多段线：两个控制点、三个拟合点
                "POLYLINE|5|FA|8|0|66|1|70|4|75|6|0|VERTEX|8|0|10|0|20|6|70|16|0|VERTEX|8|0|10|10|20|6|70|16"
                + "|0|VERTEX|8|0|10|0|20|0|70|8|0|VERTEX|8|0|10|5|20|3|70|8|0|VERTEX|8|0|10|10|20|0|70|8|0|SEQEND");
            // A1 is a radius-10 arc from 0° to 90°, so the polyline length is 10·π/2 = 5π.
            Polyline arc = CAcadEntity.CrueToPl(doc, Id("A1"));
            Assert.Equal(new Point3d(10, 0, 0), arc.StartPoint);
            Assert.True(arc.EndPoint.DistanceTo(new Point3d(0, 10, 0)) < 1e-9);
            Assert.Equal(5 * Math.PI, arc.GetDistanceAtParameter(arc.EndParam), 6);
            Polyline half = CAcadEntity.CrueToPl(doc, Id("A2"));
            // A2 runs from 200° round through 360° to 20°, a 180° sweep, so its length is 10π.
            Assert.Equal(10 * Math.PI, half.GetDistanceAtParameter(half.EndParam), 6);

            Point3dCollection pts = new Point3dCollection();
            DoubleCollection bulges = new DoubleCollection();
            Assert.True(CAcadEntity.CrueToPtArr(doc, Id("C1"), ref pts, ref bulges));
            // The circle becomes four quarter-arc vertices plus the first point repeated to close
            // the array, giving 5 points.
            Assert.Equal(5, pts.Count);
            Assert.Equal(pts[0], pts[4]);
            // Each quarter arc has bulge tan(θ/4) with θ=π/2, which is tan(π/8). Rebuilding from
            // the points and bulges gives the full area π·2² = 4π.
            Assert.Equal(Math.Tan(Math.PI / 8), bulges[0], 9);
            Assert.Equal(4 * Math.PI, CAcadEntity.CreatPline(pts, bulges).Area, 6);

            Polyline p2d = CAcadEntity.CrueToPl(doc, Id("D1"));
            Assert.True(p2d.Closed);
            // D1 is the triangle (0,0),(4,0),(4,4), with area 8. Its first segment has bulge 1,
            // which adds a radius-2 half disc outside the triangle: 8 + 2π.
            Assert.Equal(8 + 2 * Math.PI, p2d.Area, 6);
            Polyline fit = CAcadEntity.CrueToPl(doc, Id("FA"));
            // FA has two spline control-frame vertices (flag 16) and three fitted vertices (flag
            // 8). Only the three fitted points are kept, in order.
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(5, 3, 0), new Point3d(10, 0, 0) }, Enumerable.Range(0, fit.NumberOfVertices).Select(fit.GetPoint3dAt));

            Spline spline = (Spline)CAcadEntity.OpenObject(doc, Id("E1"), OpenMode.ForRead);
            Polyline sampled = CAcadEntity.CrueToPl(doc, spline);
            Assert.Equal(new Point3d(0, 0, 0), sampled.StartPoint);
            Assert.Equal(new Point3d(30, 0, 0), sampled.EndPoint);
            for (int i = 0; i < sampled.NumberOfVertices; i++)
            {
                Point3d p = sampled.GetPoint3dAt(i);
                // The sampled polyline keeps the spline's end points, and every vertex lies within
                // 0.01 of the spline.
                Assert.True(spline.GetClosestPointTo(p, false).DistanceTo(p) < 0.01);
            }

            Point3dCollection arcPts = CAcadEntity.ArcToPtArr(CAcadEntity.OpenObject(doc, Id("A1"), OpenMode.ForRead));
            // The arc is sampled into 21 points, all at radius 10, from the start point to the end
            // point.
            Assert.Equal(21, arcPts.Count);
            Assert.All(arcPts.Cast<Point3d>(), p => Assert.Equal(10, p.DistanceTo(Point3d.Origin), 9));
            Assert.Equal(new Point3d(10, 0, 0), arcPts[0]);
            Assert.True(arcPts[20].DistanceTo(new Point3d(0, 10, 0)) < 1e-9);
            Assert.Equal(new Point3d(10, 0, 0), CAcadEntity.ArcToPL(CAcadEntity.OpenObject(doc, Id("A1"), OpenMode.ForRead)).StartPoint);
            // When the bulge collection is empty, the segments are straight.
            Assert.True(CAcadEntity.CreatPline(pts, new DoubleCollection()).GetBulgeAt(0) == 0);

            Polyline major = CAcadEntity.CrueToPl(doc, new Arc(Point3d.Origin, 10, 0, 1.5 * Math.PI));
            // A sweep of 1.5π on radius 10 gives length 15π, so a major arc over 180° is not cut
            // short.
            Assert.Equal(15 * Math.PI, major.GetDistanceAtParameter(major.EndParam), 6);

            Hatch hatch = (Hatch)CAcadEntity.OpenObject(doc, Id("F1"), OpenMode.ForRead);
            List<Polyline> loops = CAcadEntity.hatchToPtArr(hatch);
            Assert.Equal(2, loops.Count);
            // Loop 0 of F1 is the 10×10 square (area 100) with its right side replaced by a
            // radius-5 half circle bulging outward: 100 + 12.5π.
            Assert.Equal(100 + 12.5 * Math.PI, loops[0].Area, 6);
            // Loop 1 is a cubic Bézier with control points (0,0),(0,10),(10,10),(10,0). Its height
            // is 30t(1−t), which peaks at t=0.5 at 7.5.
            Assert.Equal(7.5, loops[1].GeometricExtents.MaxPoint.Y, 2);
            List<Polyline> arcAndEllipse = CAcadEntity.hatchToPtArr(CAcadEntity.OpenObject(doc, Id("F2"), OpenMode.ForRead));
            // F2's arc edge runs opposite to the loop's direction. The expected area matches F1's,
            // so the edge is still joined correctly.
            Assert.Equal(100 + 12.5 * Math.PI, arcAndEllipse[0].Area, 6);
            // The second loop is an ellipse with semi-axes 10 and 5 (area 50π). Its polyline
            // approximation lies inside the ellipse and within 1% of that area.
            Assert.InRange(arcAndEllipse[1].Area, 0.99 * 50 * Math.PI, 50 * Math.PI);
            Point3dCollection onSpline = new Point3dCollection();
            Polyline edge = CAcadEntity.getSplineSamplePoints((SplineEntity2d)hatch.GetLoopAt(1).Curves[0], ref onSpline);
            Assert.Equal(new Point3d(10, 0, 0), edge.EndPoint);
            Assert.Equal(7.5, edge.GeometricExtents.MaxPoint.Y, 2);
            // A non-hatch entity gives null rather than an empty list.
            Assert.Null(CAcadEntity.hatchToPtArr(spline));
        }

        [Fact]
        public void OverlapAndContainmentOfClosedPolylines()
        {
            TestDrawing.Open();
            Polyline a = Square(0, 0, 10);
            Polyline b = Square(5, 5, 10);
            Assert.True(CAcadEntity.BooleanPolyLineOverLap(a, b));
            // The squares overlap on a 5×5 area of 25. The third argument is an area threshold, so
            // 24.99 counts as overlapping and 25.01 does not.
            Assert.True(CAcadEntity.BooleanPolyLineOverLap(a, b, 24.99));
            Assert.False(CAcadEntity.BooleanPolyLineOverLap(a, b, 25.01));
            Assert.False(CAcadEntity.BooleanPolyLineContain(a, b));
            Assert.True(CAcadEntity.BooleanPolyLineContain(a, Square(2, 2, 3)));
            // Containment is reported in either argument order.
            Assert.True(CAcadEntity.BooleanPolyLineContain(Square(2, 2, 3), a));
            // 凸度为 1 的两段组成直径 10 的圆：在正方形内
            Polyline disc = Pl(true, 0, 5, 10, 5);
            disc.SetBulgeAt(0, 1);
            disc.SetBulgeAt(1, 1);
            Assert.True(CAcadEntity.BooleanPolyLineContain(a, disc));
            // An open polyline far outside the square does not overlap it.
            Assert.False(CAcadEntity.BooleanPolyLineOverLap(a, Pl(false, 20, 20, 30, 20)));
        }

        [Fact]
        public void JoinSplitAndPointOnCurve()
        {
            Document doc = TestDrawing.Open();
            Polyline pl = Pl(false, 0, 0, 10, 0, 10, 10);
            Point3dCollection at = new Point3dCollection();
            at.Add(new Point3d(5, 0, 0));
            at.Add(new Point3d(10, 5, 0));
            at.Add(new Point3d(3, 3, 0));
            // (5,0) and (10,5) lie on the polyline and (3,3) does not. Only the first two split
            // it, giving three pieces.
            DBObjectCollection pieces = CAcadEntEdit.getSplInPt(pl, at);
            Assert.Equal(3, pieces.Count);
            Polyline[] ps = pieces.Cast<Polyline>().ToArray();
            // The pieces are 5 long, then 5 to the corner plus 5 up (10), then the last 5.
            Assert.Equal(new[] { 5.0, 10, 5 }, ps.Select(p => p.GetDistanceAtParameter(p.EndParam)));
            Assert.Equal(new Point3d(5, 0, 0), ps[1].StartPoint);
            Assert.Equal(new Point3d(10, 5, 0), ps[1].EndPoint);
            Assert.True(CAcadEntEdit.getPtInPl(pl, new Point3d(10, 7, 0)));
            // A point 0.01 off the vertical segment is already treated as not on the curve.
            Assert.False(CAcadEntEdit.getPtInPl(pl, new Point3d(10.01, 7, 0)));

            int before = CAcadDb.itorDb(doc).Count;
            // The second line runs from (10,10) to (10,0). It is reversed so that its shared end
            // meets the first line, giving vertices (0,0),(10,0),(10,10).
            Polyline joined = CAcadEntEdit.JoinPolyline(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)), new Line(new Point3d(10, 10, 0), new Point3d(10, 0, 0)), 0.01);
            Assert.Equal(3, joined.NumberOfVertices);
            Assert.Equal(new Point3d(10, 10, 0), joined.EndPoint);
            // The joined polyline is added to the database, which raises the entity count by one.
            Assert.Equal(before + 1, CAcadDb.itorDb(doc).Count);
            // The arc centred at (5,5) with radius √50 runs from 45° (10,10) to 225° (0,0).
            // Joining it closes the polyline without adding a vertex.
            Polyline closed = CAcadEntEdit.JoinPolyline(joined, new Arc(new Point3d(5, 5, 0), Math.Sqrt(50), Math.PI / 4, 5 * Math.PI / 4), 0.01);
            Assert.True(closed.Closed);
            Assert.Equal(3, closed.NumberOfVertices);
            // The area is the triangle's 50 plus a half disc of radius √50: π·50/2 = 25π.
            Assert.Equal(50 + 25 * Math.PI, closed.Area, 6);
            Assert.Null(CAcadEntEdit.JoinPolyline(new Circle(Point3d.Origin, Vector3d.ZAxis, 1), null, 0.01));
            // The 3-4-5 triangle: the Z difference of 3 is included in the distance.
            Assert.Equal(5, CAcadEntEdit.dist(new Point3d(0, 0, 3), new Point3d(4, 0, 0), 0));
        }

        [Fact]
        public void CopyMoveRotateScale()
        {
            // 块参照的副本带着自己的属性
            Document doc = TestDrawing.OpenWith("0|ENDSEC|0|SECTION|2|BLOCKS|0|BLOCK|2|B|10|0|20|0|0|ENDBLK|",
                "INSERT|5|B1|8|0|2|B|10|0|20|0|66|1", "ATTRIB|8|0|10|10|20|1|40|1|1|x|2|NO", "SEQEND");
            BlockReference br = (BlockReference)CAcadEntity.OpenObject(doc, Id("B1"), OpenMode.ForRead);
            BlockReference brCopy = (BlockReference)CAcadEntity.CopyTo(br, Point3d.Origin, new Point3d(100, 50, 0));
            // The copy is moved by (100,50), and its attribute moves with it from (10,1) to
            // (110,51). The original's attribute stays where it was.
            Assert.Equal(new Point3d(110, 51, 0), TestDrawing.Attribute(brCopy).Position);
            Assert.Equal(new Point3d(10, 1, 0), TestDrawing.Attribute(br).Position);

            Line line = new Line(new Point3d(1, 0, 0), new Point3d(3, 0, 0));
            Line copy = (Line)CAcadEntity.CopyTo(line, new Point3d(1, 0, 0), new Point3d(1, 5, 0));
            Assert.Equal(new Point3d(3, 5, 0), copy.EndPoint);
            Assert.Equal(new Point3d(3, 0, 0), line.EndPoint);
            CAcadEntity.Rotate(line, new Point3d(1, 0, 0), Math.PI / 2, Vector3d.ZAxis);
            // Rotating (3,0) by 90° about (1,0) gives (1,2).
            Assert.True(line.EndPoint.DistanceTo(new Point3d(1, 2, 0)) < 1e-12);
            CAcadEntity.Scale(line, new Point3d(1, 0, 0), 3);
            // Scaling by 3 about (1,0) moves (1,2) to (1,6).
            Assert.True(line.EndPoint.DistanceTo(new Point3d(1, 6, 0)) < 1e-12);

            Solid3d box = new Solid3d();
            // CreateBox centres the 2×2×2 box on the origin, so it spans -1 to 1 on each axis.
            box.CreateBox(2, 2, 2);
            Solid3d lifted = CAcadSolid.CopyMove(box, 5, true);
            Assert.NotSame(box, lifted);
            // With the flag true, a new copy is returned, lifted by 5 in Z: the top goes from 1 to
            // 6.
            Assert.Equal(new Point3d(1, 1, 6), lifted.GeometricExtents.MaxPoint);
            Assert.Same(box, CAcadSolid.CopyMove(box, -2, false));
            // With the flag false, the same solid is moved in place by -2, so its bottom goes from
            // -1 to -3.
            Assert.Equal(new Point3d(-1, -1, -3), box.GeometricExtents.MinPoint);
        }

        [Fact]
        public void ExplodeBlocksSubEntitiesAndAttributes()
        {
            string blocks = "0|ENDSEC|0|SECTION|2|BLOCKS|0|BLOCK|2|B|10|0|20|0"
                + "|0|LINE|8|0|10|0|20|0|11|1|21|0"
                + "|0|LWPOLYLINE|8|0|90|3|70|1|10|0|20|0|10|2|20|0|10|2|20|1"
                + "|0|TEXT|8|0|10|0|20|2|40|1|1|note|0|POLYLINE|8|0|66|1|70|0|0|VERTEX|8|0|10|0|20|0|0|VERTEX|8|0|10|0|20|-1|0|SEQEND"
                + "|0|ATTDEF|8|0|10|0|20|3|40|1|1|x|2|NO|3|No"
                + "|0|HATCH|8|0|2|SOLID|70|1|91|1|92|2|72|0|73|1|93|3|10|0|20|0|10|1|20|0|10|0|20|1"
                + "|0|DIMENSION|8|0|2|*D1|11|0|21|-2|0|ENDBLK|0|BLOCK|2|*D1|10|0|20|0|0|LINE|8|0|10|0|20|-2|11|1|21|-2|0|ENDBLK|";
            // The reference to B is at (100,50), with scale 2 and rotation 90°. A point (x,y) in
            // the block maps to (100−2y, 50+2x).
            Document doc = TestDrawing.OpenWith(blocks,
                "INSERT|5|B1|8|0|2|B|10|100|20|50|41|2|42|2|50|90|66|1",
                "ATTRIB|8|0|10|100|20|56|40|2|1|A-7|2|NO",
                "SEQEND");
            BlockReference br = (BlockReference)CAcadEntity.OpenObject(doc, Id("B1"), OpenMode.ForRead);

            DBObjectCollection all = new DBObjectCollection();
            CAcadEntity.getAll(ref all, br);
            Assert.Equal(7, all.Count);
            // The block's line end (1,0) maps to (100,52).
            Assert.True(all.OfType<Line>().First().EndPoint.DistanceTo(new Point3d(100, 52, 0)) < 1e-9);
            // The last line comes from the dimension's *D1 block: (1,-2) maps to (104,52).
            Assert.True(all.OfType<Line>().Last().EndPoint.DistanceTo(new Point3d(104, 52, 0)) < 1e-9);

            List<Entity> curves = CAcadEntity.getSubInEnt(br, "BLOCK:POLYLINE");
            Assert.Equal(4, curves.Count);
            // The 2D polyline end (0,-1) maps to (102,50).
            Assert.Equal(new Point3d(102, 50, 0), ((Curve)curves.Single(c => c is Polyline2d)).EndPoint);
            // The triangle of area 1 is scaled by 2 in both directions, giving an area of 4.
            Assert.Equal(4, curves.OfType<Polyline>().Single().Area, 9);
            Assert.Equal("note", ((DBText)CAcadEntity.getSubInEnt(br, "ENTITY:TEXT").Single()).TextString);
            Polyline fill = (Polyline)CAcadEntity.getSubInEnt(br, "BLOCK:POLYGON").Single();
            // The solid-hatch triangle (area 0.5) becomes a polyline of area 2. Its vertex (1,0)
            // maps to (100,52).
            Assert.Equal(2, fill.Area, 9);
            Assert.True(fill.GetPoint3dAt(1).DistanceTo(new Point3d(100, 52, 0)) < 1e-9);
            // The attribute is picked out by its tag after the "ATTRIBUTE_" prefix, and carries
            // the reference's value "A-7".
            Assert.Equal("A-7", ((AttributeReference)CAcadEntity.getSubInEnt(br, "BLOCK:ATTRIBUTE_no").Single()).TextString);
            // An unknown tag gives an object whose Tag is null rather than a null result.
            Assert.Null(CAcadEntity.getBlkRefAttribRef(br, "NONE").Tag);
            CAcadEntity.EditRefObj(br);

            // 坡度层上宽度递减的三点多段线加画箭头
            Polyline slope = Pl(false, 0, 0, 10, 0, 12, 0);
            slope.SetLayerName("DM-坡度");
            slope.SetWidths(1, 1, 0);
            // For a three-point polyline on this layer with widths tapering to 0, the "TEXT" query
            // returns four entities.
            Assert.Equal(4, CAcadEntity.getSubInEnt(slope, "TEXT").Count);
        }

        [Fact]
        public void RegionsAndSolidFills()
        {
            Document doc = TestDrawing.Open(
                "LWPOLYLINE|5|1A|8|0|62|3|90|3|70|0|10|0|20|0|10|4|20|0|10|4|20|3",
                "LWPOLYLINE|5|1B|8|0|90|4|70|1|10|0|20|0|10|10|20|0|10|10|20|10|10|0|20|10",
                "LWPOLYLINE|5|1C|8|0|90|2|70|1|10|4|20|5|42|1|10|6|20|5|42|1");
            Region region = CAcadDb.CreateRegion(Square(0, 0, 10));
            // The region is added to the database, so it has a real object id.
            Assert.False(region.ObjectId.IsNull);
            Assert.Equal(100, region.Area, 6);

            ObjectId fill = CAcadEntity.SetFillPl(Id("1A"), 300);
            Hatch hatch = (Hatch)CAcadEntity.OpenObject(doc, fill, OpenMode.ForRead);
            // Filling the open triangle 1A also closes it.
            Assert.True(((Polyline)CAcadEntity.OpenObject(doc, Id("1A"), OpenMode.ForRead)).Closed);
            Assert.Equal(3, hatch.ColorIndex);
            // The hatch takes the polyline's colour (3). Its area is the triangle 4·3/2 = 6.
            Assert.Equal(6, CAcadEntity.hatchToPtArr(hatch).Single().Area, 9);
            // A null object id gives a null hatch id instead of throwing.
            Assert.Equal(ObjectId.Null, CAcadEntity.SetFillPl(ObjectId.Null, 1));

            ObjectIdCollection ids = new ObjectIdCollection();
            ids.Add(Id("1B"));
            ids.Add(Id("1C"));
            Hatch both = (Hatch)CAcadEntity.OpenObject(doc, CAcadEntity.SetFillPl2(ids, -1), OpenMode.ForRead);
            // With colour argument -1, the fill comes out with colour index 1.
            Assert.Equal(1, both.ColorIndex);
            Hatch island = (Hatch)CAcadEntity.OpenObject(doc, CAcadEntity.HatchEnity(doc.Database, "SOLID", 1, 0, ids), OpenMode.ForRead);
            // 1B becomes the outermost loop. 1C, a circle of radius 1 made of two bulge-1
            // segments, becomes an inner polyline loop of area π.
            Assert.Equal(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, island.LoopTypeAt(0));
            Assert.Equal(HatchLoopTypes.Polyline, island.LoopTypeAt(1));
            Assert.Equal(Math.PI, CAcadEntity.hatchToPtArr(island)[1].Area, 6);
        }

        [Fact]
        public void CloseAndClearRepeatedVertices()
        {
            Document doc = TestDrawing.Open(
                "LWPOLYLINE|5|1A|8|0|90|3|70|0|10|0|20|0|10|4|20|0|10|4|20|3",
                "LWPOLYLINE|5|1B|8|0|90|2|70|0|10|0|20|0|10|4|20|0",
                "LWPOLYLINE|5|1C|8|0|90|6|70|0|10|0|20|0|10|4|20|0|10|4|20|0|10|4|20|3|10|0|20|3|10|0|20|0");
            ObjectIdCollection ids = new ObjectIdCollection();
            ids.Add(Id("1A"));
            ids.Add(Id("1B"));
            // Only 1A, which has three vertices, is closed. 1B, a two-vertex segment, stays open.
            // The return value counts polylines closed.
            Assert.Equal(1, CAcadEntEdit.setCloseInPl(doc.Database, ids));
            // 1A is already closed, so a second pass closes nothing.
            Assert.Equal(0, CAcadEntEdit.setCloseInPl(doc.Database, ids));
            Assert.False(((Polyline)CAcadEntity.OpenObject(doc, Id("1B"), OpenMode.ForRead)).Closed);

            CAcadEntEdit.ClearRY(Id("1C"));
            Polyline pl = (Polyline)CAcadEntity.OpenObject(doc, Id("1C"), OpenMode.ForRead);
            // The repeated (4,0) and the final vertex equal to the start are removed. That leaves
            // the 4×3 rectangle closed, with area 12.
            Assert.Equal(4, pl.NumberOfVertices);
            Assert.True(pl.Closed);
            Assert.Equal(12, pl.Area, 9);

            // 偏移出去再偏移回来：重复的顶点去掉，传入的实体换成整理后的多段线
            Entity twice = Pl(true, 0, 0, 10, 0, 10, 0, 10, 10, 0, 10);
            CAcadEntEdit.ClearLY(ref twice);
            // The repeated (10,0) is dropped, leaving the 10×10 square with four vertices and area
            // 100.
            Assert.Equal(4, ((Polyline)twice).NumberOfVertices);
            Assert.Equal(100, ((Polyline)twice).Area, 9);
        }
    }
}
