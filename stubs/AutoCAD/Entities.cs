// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): text, attributes, block
// references, leaders, dimensions, solids, regions, hatches and raster images.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextHorizontalMode
    {
        TextLeft = 0,
        TextCenter = 1,
        TextRight = 2,
        TextAlign = 3,
        TextMid = 4,
        TextFit = 5
    }

    /// <summary>
    /// This enum and DBText.VerticalMode are internal in this stub, while AutoCAD makes both
    /// public.
    /// </summary>
    internal enum TextVerticalMode
    {
        TextBase = 0,
        TextBottom = 1,
        TextVerticalMid = 2,
        TextTop = 3
    }

    /// <summary>
    /// Only the nine top, middle and bottom values are listed here; AutoCAD's AttachmentPoint also
    /// has baseline, align, fit and mid values, which its DBText.Justify accepts.
    /// </summary>
    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9
    }

    // 文字的外框：以插入点为原点按对齐方式放置，再按旋转角转到世界坐标
    internal static class TextBox
    {
        /// <summary>
        /// Width is estimated from the character count: 1.0 × height for each code point above
        /// 0x2E80 and 0.6 × height for any other, times the width factor. "AB" at height 2.5 gives
        /// 3.0. AutoCAD measures the glyphs of the style's font, so text and MText extents in this
        /// stub differ from AutoCAD's.
        /// </summary>
        internal static double Width(string text, double height, double widthFactor)
        {
            double w = 0;
            foreach (char c in text ?? "")
            {
                w += c > 0x2E80 ? 1.0 : 0.6;
            }
            return w * height * widthFactor;
        }

        // horizontal: 0 左 1 中 2 右；vertical: 0 底 1 中 2 顶
        internal static IEnumerable<Point3d> Corners(Point3d anchor, double width, double height, int horizontal, int vertical, double rotation)
        {
            double x0 = -width * horizontal / 2.0;
            double y0 = -height * vertical / 2.0;
            double cos = Math.Cos(rotation);
            double sin = Math.Sin(rotation);
            foreach (double[] c in new[] { new[] { x0, y0 }, new[] { x0 + width, y0 }, new[] { x0 + width, y0 + height }, new[] { x0, y0 + height } })
            {
                yield return new Point3d(anchor.X + c[0] * cos - c[1] * sin, anchor.Y + c[0] * sin + c[1] * cos, anchor.Z);
            }
        }
    }

    public class DBText : Entity
    {
        private string textString = "";
        private double height = 2.5;
        private double rotation;
        private double widthFactor = 1;
        private Point3d position;
        private Point3d alignmentPoint;
        private TextHorizontalMode horizontalMode = TextHorizontalMode.TextLeft;
        private TextVerticalMode verticalMode = TextVerticalMode.TextBase;
        private ObjectId textStyleId;

        public string TextString
        {
            get { return textString; }
            set { textString = value ?? ""; }
        }

        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// WidthFactor, HorizontalMode and TextStyleId can be read only inside this assembly here,
        /// while AutoCAD's DBText exposes public getters for them.
        /// </summary>
        public double WidthFactor
        {
            internal get { return widthFactor; }
            set { widthFactor = value; }
        }

        public Point3d Position
        {
            get { return position; }
            set { position = value; }
        }

        public Point3d AlignmentPoint
        {
            get { return alignmentPoint; }
            set { alignmentPoint = value; }
        }

        public TextHorizontalMode HorizontalMode
        {
            internal get { return horizontalMode; }
            set { horizontalMode = value; }
        }

        internal TextVerticalMode VerticalMode
        {
            get { return verticalMode; }
            set { verticalMode = value; }
        }

        /// <summary>
        /// Justify can only be set in this stub; AutoCAD's DBText.Justify can also be read.
        /// </summary>
        public AttachmentPoint Justify
        {
            set
            {
                int v = (int)value;
                horizontalMode = (TextHorizontalMode)((v - 1) % 3);
                verticalMode = (TextVerticalMode)(3 - (v - 1) / 3);
            }
        }

        public ObjectId TextStyleId
        {
            internal get { return textStyleId; }
            set { textStyleId = value; }
        }

        public string TextStyleName
        {
            get
            {
                DBObject style = textStyleId.Object;
                return style == null ? "Standard" : ((TextStyleTableRecord)style).Name;
            }
        }

        private bool Aligned
        {
            get { return horizontalMode != TextHorizontalMode.TextLeft || verticalMode != TextVerticalMode.TextBase; }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            int h = horizontalMode == TextHorizontalMode.TextCenter || horizontalMode == TextHorizontalMode.TextMid ? 1 : horizontalMode == TextHorizontalMode.TextRight ? 2 : 0;
            int v = verticalMode == TextVerticalMode.TextVerticalMid || horizontalMode == TextHorizontalMode.TextMid ? 1 : verticalMode == TextVerticalMode.TextTop ? 2 : 0;
            return TextBox.Corners(Aligned ? alignmentPoint : position, TextBox.Width(textString, height, widthFactor), height, h, v, rotation);
        }

        public override void TransformBy(Matrix3d transform)
        {
            rotation = Curve.Rotated(rotation, transform);
            position = position.TransformBy(transform);
            alignmentPoint = alignmentPoint.TransformBy(transform);
            height *= transform.ScaleFactor;
        }

        internal override bool References(ObjectId id)
        {
            return textStyleId == id;
        }
    }

    public class AttributeDefinition : DBText
    {
        public bool Constant { internal get; set; }
        public string Tag { get; set; }
        public string Prompt { internal get; set; }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; internal set; }

        // 按块定义中的属性定义与块参照的变换设置属性
        public void SetAttributeFromBlock(AttributeDefinition attDef, Matrix3d blockTransform)
        {
            SetPropertiesFrom(attDef);
            Tag = attDef.Tag;
            TextString = attDef.TextString;
            Height = attDef.Height;
            WidthFactor = attDef.WidthFactor;
            Rotation = attDef.Rotation;
            Position = attDef.Position;
            AlignmentPoint = attDef.AlignmentPoint;
            HorizontalMode = attDef.HorizontalMode;
            VerticalMode = attDef.VerticalMode;
            TextStyleId = attDef.TextStyleId;
            TransformBy(blockTransform);
        }
    }

    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;

        internal AttributeCollection(BlockReference owner)
        {
            this.owner = owner;
        }

        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            if (owner.Database == null)
            {
                throw new InvalidOperationException("eNoDatabase: append the block reference first");
            }
            owner.Database.Add(attribute);
            attribute.OwnerId = owner.ObjectId;
            owner.AttributeIds.Add(attribute.ObjectId);
            return attribute.ObjectId;
        }

        public IEnumerator GetEnumerator()
        {
            return owner.AttributeIds.GetEnumerator();
        }
    }

    public class BlockReference : Entity
    {
        private Point3d position;
        private double rotation;
        private Scale3d scale = new Scale3d(1);
        private ObjectId blockId;
        internal List<ObjectId> AttributeIds = new List<ObjectId>();

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            this.position = position;
            blockId = blockTableRecord;
        }

        public Point3d Position
        {
            get { return position; }
            set { position = value; }
        }

        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public Scale3d ScaleFactors
        {
            get { return scale; }
            set { scale = value; }
        }

        public ObjectId BlockTableRecord
        {
            get { return blockId; }
        }

        internal BlockTableRecord Block
        {
            get { return (BlockTableRecord)Database.Open(blockId, false); }
        }

        public string Name
        {
            get { return Block.Name; }
        }

        public AttributeCollection AttributeCollection
        {
            get { return new AttributeCollection(this); }
        }

        // 块坐标到世界坐标：先减基点，再缩放、旋转，最后移到插入点
        public Matrix3d BlockTransform
        {
            get
            {
                Point3d origin = blockId.IsNull ? Point3d.Origin : Block.Origin;
                Matrix3d scaling = new Matrix3d(new[] { scale.X, 0, 0, 0, 0, scale.Y, 0, 0, 0, 0, scale.Z, 0, 0, 0, 0, 1.0 });
                return Matrix3d.Displacement(position.GetAsVector())
                    .PostMultiplyBy(Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin))
                    .PostMultiplyBy(scaling)
                    .PostMultiplyBy(Matrix3d.Displacement(Point3d.Origin - origin));
            }
        }

        // 块定义中显示出来的实体（属性定义由块参照的属性代替）
        private IEnumerable<Entity> ShownEntities()
        {
            return Block.EntityIds.Select(id => id.Object as Entity).Where(ent => ent != null && !ent.IsErased && !(ent is AttributeDefinition));
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            Matrix3d m = BlockTransform;
            List<Point3d> points = new List<Point3d>();
            foreach (Entity ent in ShownEntities())
            {
                try
                {
                    points.AddRange(ent.GeometricExtents.Corners().Select(p => p.TransformBy(m)));
                }
                catch (InvalidOperationException)
                {
                }
            }
            foreach (ObjectId id in AttributeIds)
            {
                Entity att = id.Object as Entity;
                if (att != null && !att.IsErased)
                {
                    points.AddRange(att.ExtentPoints());
                }
            }
            return points;
        }

        internal override double DistanceTo(Point3d point)
        {
            Matrix3d inverse = BlockTransform.Inverse();
            Point3d local = point.TransformBy(inverse);
            double best = double.MaxValue;
            foreach (Entity ent in ShownEntities())
            {
                try
                {
                    best = Math.Min(best, ent.DistanceTo(local) * Math.Abs(scale.X));
                }
                catch (InvalidOperationException)
                {
                }
            }
            return best;
        }

        public override void TransformBy(Matrix3d transform)
        {
            position = position.TransformBy(transform);
            rotation = Curve.Rotated(rotation, transform);
            double f = transform.ScaleFactor;
            scale = new Scale3d(scale.X * f, scale.Y * f, scale.Z * f);
            foreach (ObjectId id in AttributeIds)
            {
                ((Entity)id.Object).TransformBy(transform);
            }
        }

        // 复制块参照时属性也复制（如多段线的顶点），变换副本不动原属性
        public override object Clone()
        {
            BlockReference copy = (BlockReference)base.Clone();
            copy.AttributeIds = VertexList.Copy(AttributeIds);
            return copy;
        }

        // 炸开：块定义中的实体按块变换复制出来（属性参照不保留）
        public override void Explode(DBObjectCollection entitySet)
        {
            Matrix3d m = BlockTransform;
            foreach (ObjectId id in Block.EntityIds)
            {
                Entity ent = id.Object as Entity;
                if (ent != null && !ent.IsErased)
                {
                    entitySet.Add(ent.GetTransformedCopy(m));
                }
            }
        }

        internal override bool References(ObjectId id)
        {
            return blockId == id;
        }
    }

    public class MText : Entity
    {
        private Point3d location;
        private double textHeight = 2.5;
        private double width;
        private double height;
        private string contents = "";
        private AttachmentPoint attachment = AttachmentPoint.TopLeft;
        private ObjectId textStyleId;
        private double rotation;

        public Point3d Location
        {
            internal get { return location; }
            set { location = value; }
        }

        public double TextHeight
        {
            get { return textHeight; }
            set { textHeight = value; }
        }

        public double Width
        {
            internal get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Height, like Attachment and TextStyleId below, can only be set in this stub; AutoCAD's
        /// MText lets each of them be read too.
        /// </summary>
        public double Height
        {
            set { height = value; }
        }

        public string Contents
        {
            internal get { return contents; }
            set { contents = value ?? ""; }
        }

        // 去掉格式代码后的文字
        public string Text
        {
            get
            {
                string s = Regex.Replace(contents, @"\\[PpNn]", "\n");
                s = Regex.Replace(s, @"\\[A-Za-z][^;\\{}]*;", "");
                s = Regex.Replace(s, @"\\([\\{}])", "$1");
                return s.Replace("{", "").Replace("}", "");
            }
        }

        public AttachmentPoint Attachment
        {
            set { attachment = value; }
        }

        public ObjectId TextStyleId
        {
            set { textStyleId = value; }
        }

        public string TextStyleName
        {
            get
            {
                DBObject style = textStyleId.Object;
                return style == null ? "Standard" : ((TextStyleTableRecord)style).Name;
            }
        }

        public double Rotation
        {
            get { return rotation; }
            internal set { rotation = value; }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            string[] lines = Text.Split('\n');
            double w = width > 0 ? width : lines.Max(l => TextBox.Width(l, textHeight, 1));
            double h = Math.Max(height, textHeight * (1.6667 * (lines.Length - 1) + 1));
            int a = (int)attachment - 1;
            return TextBox.Corners(location, w, h, a % 3, 2 - a / 3, rotation);
        }

        public override void TransformBy(Matrix3d transform)
        {
            rotation = Curve.Rotated(rotation, transform);
            location = location.TransformBy(transform);
            double f = transform.ScaleFactor;
            textHeight *= f;
            width *= f;
            height *= f;
        }

        // 炸开为单行文字，每行一个
        public override void Explode(DBObjectCollection entitySet)
        {
            string[] lines = Text.Split('\n');
            // Lines are spaced at a fixed 1.6667 × text height, whereas AutoCAD's MText applies
            // its own line spacing settings when exploded.
            double step = textHeight * 1.6667;
            for (int i = 0; i < lines.Length; i++)
            {
                DBText text = new DBText { TextString = lines[i], Height = textHeight, Rotation = rotation, TextStyleId = textStyleId };
                text.SetPropertiesFrom(this);
                double dy = -textHeight - i * step;
                text.Position = new Point3d(location.X - dy * Math.Sin(rotation), location.Y + dy * Math.Cos(rotation), location.Z);
                entitySet.Add(text);
            }
        }

        internal override bool References(ObjectId id)
        {
            return textStyleId == id;
        }
    }

    public class Leader : Entity
    {
        private readonly List<Point3d> vertices = new List<Point3d>();

        public bool IsSplined { internal get; set; }
        public double Dimasz { internal get; set; }

        public void AppendVertex(Point3d vertex)
        {
            vertices.Add(vertex);
        }

        public void SetVertexAt(int index, Point3d vertex)
        {
            vertices[index] = vertex;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            return vertices;
        }

        internal override double DistanceTo(Point3d point)
        {
            double best = double.MaxValue;
            for (int i = 0; i + 1 < vertices.Count; i++)
            {
                Seg s = new Seg(vertices[i], vertices[i + 1], 0);
                Point3d p = s.ClosestPoint(point);
                best = Math.Min(best, Math.Sqrt((p.X - point.X) * (p.X - point.X) + (p.Y - point.Y) * (p.Y - point.Y)));
            }
            return best;
        }

        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                vertices[i] = vertices[i].TransformBy(transform);
            }
        }
    }

    // 标注：以其匿名块保存的图形表示，块中图形按标注此后所受的变换放到图中
    public abstract class Dimension : Entity
    {
        internal Point3d textPosition;
        internal ObjectId DimBlockId;
        private Matrix3d transform;

        public Point3d TextPosition
        {
            get { return textPosition; }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            List<Point3d> points = new List<Point3d> { textPosition };
            DBObject block = DimBlockId.Object;
            if (block != null)
            {
                foreach (ObjectId id in ((BlockTableRecord)block).EntityIds)
                {
                    Entity ent = id.Object as Entity;
                    if (ent != null)
                    {
                        points.AddRange(ent.GeometricExtents.Corners().Select(p => p.TransformBy(transform)));
                    }
                }
            }
            return points;
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            DBObject block = DimBlockId.Object;
            if (block == null)
            {
                throw new InvalidOperationException("eNotApplicable: dimension has no block");
            }
            foreach (ObjectId id in ((BlockTableRecord)block).EntityIds)
            {
                entitySet.Add(((Entity)id.Object).GetTransformedCopy(transform));
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            textPosition = textPosition.TransformBy(transform);
            this.transform = transform.PostMultiplyBy(this.transform);
        }
    }

    internal class AlignedDimension : Dimension
    {
    }

    public class Solid : Entity
    {
        internal Point3d[] Corners = new Point3d[4];

        /// <summary>
        /// AutoCAD's Solid has public constructors (empty, and from three or four corners); here
        /// the constructor is internal.
        /// </summary>
        internal Solid()
        {
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            return Corners;
        }

        public override void TransformBy(Matrix3d transform)
        {
            Corners = Corners.Select(p => p.TransformBy(transform)).ToArray();
        }
    }

    public class Solid3d : Entity
    {
        internal Point3d Min;
        internal Point3d Max;

        public Solid3d()
        {
        }

        // 以原点为中心、各边沿坐标轴的长方体，如 AutoCAD
        public void CreateBox(double lengthAlongX, double lengthAlongY, double lengthAlongZ)
        {
            Max = new Point3d(lengthAlongX / 2, lengthAlongY / 2, lengthAlongZ / 2);
            Min = new Point3d(-Max.X, -Max.Y, -Max.Z);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            return new Extents3d(Min, Max).Corners();
        }

        /// <summary>
        /// The solid stays an axis-aligned box fitted around the transformed corners, so turning a
        /// 2 × 2 × 2 box 45 degrees about Z widens it to about 2.83 × 2.83 × 2, whereas AutoCAD
        /// rotates the solid itself and keeps its size.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            Extents3d e = Extents3d.Of(new Extents3d(Min, Max).Corners().Select(p => p.TransformBy(transform)));
            Min = e.MinPoint;
            Max = e.MaxPoint;
        }
    }

    public enum BooleanOperationType
    {
        BoolUnite = 0,
        BoolIntersect = 1,
        BoolSubtract = 2
    }

    // 面域：闭合的轮廓（多边形，弧段已细分）
    public class Region : Entity
    {
        internal List<List<Point2d>> Loops = new List<List<Point2d>>();

        /// <summary>
        /// AutoCAD's Region has a public parameterless constructor; in this stub it is internal.
        /// </summary>
        internal Region()
        {
        }

        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            return RegionMath.CreateFromCurves(curveSegments);
        }

        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            RegionMath.Boolean(this, operation, otherRegion);
        }

        public double Area
        {
            get { return RegionMath.Area(this); }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            return Loops.SelectMany(l => l).Select(p => p.To3d());
        }

        public override void TransformBy(Matrix3d transform)
        {
            Loops = Loops.Select(l => l.Select(p => { Point3d q = p.To3d().TransformBy(transform); return new Point2d(q.X, q.Y); }).ToList()).ToList();
        }
    }

    [Flags]
    public enum HatchLoopTypes
    {
        Default = 0,
        External = 1,
        Polyline = 2,
        Derived = 4,
        Textbox = 8,
        Outermost = 16,
        NotClosed = 32,
        SelfIntersecting = 64,
        TextIsland = 128,
        Duplicate = 256
    }

    public enum HatchObjectType
    {
        HatchObject = 0,
        GradientObject = 1
    }

    public enum HatchPatternType
    {
        UserDefined = 0,
        PreDefined = 1,
        CustomDefined = 2
    }

    public enum HatchStyle
    {
        Normal = 0,
        Outer = 1,
        Ignore = 2
    }

    public class HatchLoop
    {
        private readonly BulgeVertexCollection polyline;
        private readonly Curve2dCollection curves;

        internal HatchLoop(HatchLoopTypes type, BulgeVertexCollection polyline, Curve2dCollection curves)
        {
            LoopType = type;
            this.polyline = polyline;
            this.curves = curves;
        }

        internal HatchLoopTypes LoopType { get; private set; }

        public BulgeVertexCollection Polyline
        {
            get { return polyline; }
        }

        public Curve2dCollection Curves
        {
            get { return curves; }
        }
    }

    public class Hatch : Entity
    {
        internal List<HatchLoop> Loops = new List<HatchLoop>();
        internal string PatternName = "";
        internal List<ObjectId> Boundary = new List<ObjectId>();

        public double Elevation { internal get; set; }
        public HatchStyle HatchStyle { internal get; set; }
        public HatchObjectType HatchObjectType { internal get; set; }
        public bool GradientOneColorMode { internal get; set; }
        public bool Associative { internal get; set; }

        public int NumberOfLoops
        {
            get { return Loops.Count; }
        }

        /// <summary>
        /// patternType is ignored and only the name is stored; AutoCAD also records the pattern
        /// type and loads the pattern's definition lines.
        /// </summary>
        public void SetHatchPattern(HatchPatternType patternType, string patternName)
        {
            PatternName = patternName;
        }

        // 以闭合曲线的 id 追加边界环：多段线取其顶点与凸度，其他曲线取其段；环的末点重复首点
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            BulgeVertexCollection vertices = new BulgeVertexCollection();
            Point3d last = Point3d.Origin;
            foreach (ObjectId id in dbObjIds)
            {
                Curve curve = (Curve)Database.Open(id, false);
                foreach (Seg s in curve.Segs())
                {
                    vertices.Add(new BulgeVertex(new Point2d(s.Start.X, s.Start.Y), s.Bulge));
                    last = s.End;
                }
                Boundary.Add(id);
            }
            if (vertices.Count == 0)
            {
                throw new ArgumentException("eInvalidInput: hatch loop has no boundary");
            }
            vertices.Add(new BulgeVertex(new Point2d(last.X, last.Y), 0));
            Loops.Add(new HatchLoop(loopType | HatchLoopTypes.Polyline, vertices, null));
        }

        /// <summary>
        /// This only checks that at least one loop exists and ignores its argument; AutoCAD
        /// computes the pattern lines or fill from the loops here.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            if (Loops.Count == 0)
            {
                throw new InvalidOperationException("eInvalidInput: hatch has no loop");
            }
        }

        public HatchLoopTypes LoopTypeAt(int loopIndex)
        {
            return Loops[loopIndex].LoopType;
        }

        // 如 AutoCAD，取得的是环的副本：改动它不改变填充
        public HatchLoop GetLoopAt(int loopIndex)
        {
            HatchLoop loop = Loops[loopIndex];
            return new HatchLoop(loop.LoopType, loop.Polyline, loop.Curves == null ? null : new Curve2dCollection(loop.Curves));
        }

        public override void TransformBy(Matrix3d transform)
        {
            bool mirror = Curve.Mirrors(transform);
            double f = transform.ScaleFactor;
            Func<Point2d, Point2d> move = p => { Point3d q = new Point3d(p.X, p.Y, Elevation).TransformBy(transform); return new Point2d(q.X, q.Y); };
            List<HatchLoop> moved = new List<HatchLoop>();
            foreach (HatchLoop loop in Loops)
            {
                BulgeVertexCollection vertices = null;
                if (loop.Polyline != null)
                {
                    vertices = new BulgeVertexCollection();
                    foreach (BulgeVertex v in loop.Polyline)
                    {
                        vertices.Add(new BulgeVertex(move(v.Vertex), mirror ? -v.Bulge : v.Bulge));
                    }
                }
                Curve2dCollection curves = null;
                if (loop.Curves != null)
                {
                    curves = new Curve2dCollection();
                    foreach (Curve2d c in loop.Curves)
                    {
                        LineSegment2d l = c as LineSegment2d;
                        CircularArc2d a = c as CircularArc2d;
                        NurbCurve2d n = c as NurbCurve2d;
                        EllipticalArc2d e = c as EllipticalArc2d;
                        if (l != null)
                        {
                            curves.Add(new LineSegment2d(move(l.StartPoint), move(l.EndPoint)));
                        }
                        else if (a != null)
                        {
                            // 起止角按弧的方向量取：逆时针弧取起点的新方向角，顺时针弧取其相反数
                            bool cw = a.IsClockWise != mirror;
                            Point2d c0 = move(a.Center);
                            Point2d s0 = move(a.StartPoint);
                            double start = Math.Atan2(s0.Y - c0.Y, s0.X - c0.X) * (cw ? -1 : 1);
                            curves.Add(new CircularArc2d(c0, a.Radius * f, start, start + a.EndAngle - a.StartAngle, cw));
                        }
                        else if (n != null)
                        {
                            NurbCurve2dData d = n.DefinitionData;
                            Point2dCollection points = new Point2dCollection();
                            foreach (Point2d p in d.ControlPoints)
                            {
                                points.Add(move(p));
                            }
                            curves.Add(new NurbCurve2d(d.Degree, d.Knots, points, d.Weights, d.Periodic));
                        }
                        else if (e != null)
                        {
                            curves.Add(e.Moved(move));
                        }
                    }
                }
                moved.Add(new HatchLoop(loop.LoopType, vertices, curves));
            }
            Loops = moved;
            Elevation = new Point3d(0, 0, Elevation).TransformBy(transform).Z;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            foreach (HatchLoop loop in Loops)
            {
                if (loop.Polyline != null)
                {
                    foreach (BulgeVertex v in loop.Polyline)
                    {
                        yield return new Point3d(v.Vertex.X, v.Vertex.Y, Elevation);
                    }
                }
                if (loop.Curves != null)
                {
                    foreach (Curve2d c in loop.Curves)
                    {
                        LineSegment2d l = c as LineSegment2d;
                        CircularArc2d a = c as CircularArc2d;
                        SplineEntity2d s = c as SplineEntity2d;
                        EllipticalArc2d e = c as EllipticalArc2d;
                        Point2d p = l != null ? l.StartPoint : a != null ? a.StartPoint : e != null ? e.StartPoint : s.StartPoint;
                        Point2d q = l != null ? l.EndPoint : a != null ? a.EndPoint : e != null ? e.EndPoint : s.EndPoint;
                        yield return new Point3d(p.X, p.Y, Elevation);
                        yield return new Point3d(q.X, q.Y, Elevation);
                    }
                }
            }
        }
    }

    public enum Unit
    {
        None = 0,
        Millimeter = 1,
        Centimeters = 2,
        Meter = 3,
        Kilometer = 4,
        Inch = 5,
        Foot = 6,
        Yard = 7,
        Mile = 8
    }

    public class RasterImage : Entity
    {
        private CoordinateSystem3d orientation = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);

        public ObjectId ImageDefId { internal get; set; }

        /// <summary>
        /// Orientation can only be set in this stub, while AutoCAD's RasterImage.Orientation can
        /// also be read.
        /// </summary>
        public CoordinateSystem3d Orientation
        {
            set { orientation = value; }
        }

        // 转角：图像 X 轴与 WCS X 轴的夹角；改变它即绕插入点在图像平面内旋转图像，如 AutoCAD
        public double Rotation
        {
            internal get { return Math.Atan2(orientation.Xaxis.Y, orientation.Xaxis.X); }
            set
            {
                double by = value - Rotation;
                Vector3d normal = orientation.Zaxis;
                orientation = new CoordinateSystem3d(orientation.Origin, orientation.Xaxis.RotateBy(by, normal), orientation.Yaxis.RotateBy(by, normal));
            }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            Point3d o = orientation.Origin;
            yield return o;
            yield return o.Add(orientation.Xaxis);
            yield return o.Add(orientation.Yaxis);
            yield return o.Add(orientation.Xaxis).Add(orientation.Yaxis);
        }

        internal override bool References(ObjectId id)
        {
            return ImageDefId == id;
        }
    }
}
