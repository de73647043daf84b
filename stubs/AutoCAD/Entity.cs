// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): the entity base class,
// extents, line weights, and the line/arc segment geometry the curves are computed from.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight
    {
        ByLineWeightDefault = -3,
        ByBlock = -2,
        ByLayer = -1,
        LineWeight000 = 0,
        LineWeight005 = 5,
        LineWeight009 = 9,
        LineWeight013 = 13,
        LineWeight015 = 15,
        LineWeight018 = 18,
        LineWeight020 = 20,
        LineWeight025 = 25,
        LineWeight030 = 30,
        LineWeight035 = 35,
        LineWeight040 = 40,
        LineWeight050 = 50,
        LineWeight053 = 53,
        LineWeight060 = 60,
        LineWeight070 = 70,
        LineWeight080 = 80,
        LineWeight090 = 90,
        LineWeight100 = 100,
        LineWeight106 = 106,
        LineWeight120 = 120,
        LineWeight140 = 140,
        LineWeight158 = 158,
        LineWeight200 = 200,
        LineWeight211 = 211
    }

    public enum GripStatus
    {
        GripsDone = 0,
        GripsToBeDeleted = 1
    }

    public enum SubentityType
    {
        Null = 0,
        Face = 1,
        Edge = 2,
        Vertex = 3
    }

    public struct SubentityId
    {
        private readonly SubentityType type;
        private readonly long index;

        public SubentityId(SubentityType type, long index)
        {
            this.type = type;
            this.index = index;
        }
    }

    public struct FullSubentityPath
    {
        private readonly ObjectId[] ids;

        /// <summary>
        /// In this stub subentId is ignored, unlike AutoCAD, whose path keeps it and returns it
        /// from its SubentId property.
        /// </summary>
        public FullSubentityPath(ObjectId[] objectIds, SubentityId subentId)
        {
            ids = objectIds;
        }

        public ObjectId[] GetObjectIds()
        {
            return ids == null ? new ObjectId[0] : (ObjectId[])ids.Clone();
        }
    }

    public struct Extents3d
    {
        private readonly Point3d min;
        private readonly Point3d max;

        internal Extents3d(Point3d min, Point3d max)
        {
            this.min = min;
            this.max = max;
        }

        public Point3d MinPoint
        {
            get { return min; }
        }

        public Point3d MaxPoint
        {
            get { return max; }
        }

        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            List<Point3d> list = points.ToList();
            if (list.Count == 0)
            {
                throw new InvalidOperationException("eNullExtents");
            }
            return new Extents3d(new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }

        internal IEnumerable<Point3d> Corners()
        {
            yield return min;
            yield return new Point3d(max.X, min.Y, min.Z);
            yield return new Point3d(max.X, max.Y, min.Z);
            yield return new Point3d(min.X, max.Y, min.Z);
            yield return new Point3d(min.X, min.Y, max.Z);
            yield return new Point3d(max.X, min.Y, max.Z);
            yield return max;
            yield return new Point3d(min.X, max.Y, max.Z);
        }
    }

    /// <summary>
    /// SetDatabaseDefaults takes only the layer from the database and resets colour, linetype and
    /// lineweight to fixed ByLayer values, whereas AutoCAD's also takes them from the database's
    /// current settings (CECOLOR, CELTYPE, CELWEIGHT).
    /// </summary>
    public abstract class Entity : DBObject
    {
        private string layer = "0";
        private short colorIndex = 256;
        private string linetype = "ByLayer";
        private LineWeight lineWeight = LineWeight.ByLayer;
        private bool visible = true;

        internal bool Highlighted { get; private set; }

        private Database LayerSource
        {
            get
            {
                if (Database != null)
                {
                    return Database;
                }
                try
                {
                    return HostApplicationServices.WorkingDatabase;
                }
                catch (NullReferenceException)
                {
                    return null;
                }
            }
        }

        public string Layer
        {
            get { return layer; }
            set
            {
                Database db = LayerSource;
                if (db != null && !((LayerTable)Database.Open(db.LayerTableId, false)).Has(value))
                {
                    throw new InvalidOperationException("eKeyNotFound: layer " + value);
                }
                layer = value;
            }
        }

        // 读图时直接记下图层名，不按当前图纸校验
        internal void SetLayerName(string name)
        {
            layer = name;
        }

        public ObjectId LayerId
        {
            get
            {
                Database db = LayerSource;
                LayerTable table = db == null ? null : (LayerTable)Database.Open(db.LayerTableId, false);
                return table != null && table.Has(layer) ? table[layer] : ObjectId.Null;
            }
            set { layer = ((LayerTableRecord)Database.Open(value, false)).Name; }
        }

        public int ColorIndex
        {
            get { return colorIndex; }
            set
            {
                if (value < 0 || value > 256)
                {
                    throw new ArgumentOutOfRangeException("value", "eInvalidInput: colour index " + value);
                }
                colorIndex = (short)value;
            }
        }

        /// <summary>
        /// In this stub only the colour index is kept, so a true colour set here reads back as an
        /// ACI colour; AutoCAD's Entity.Color keeps RGB colours as given.
        /// </summary>
        public Color Color
        {
            get { return Color.FromColorIndex(ColorMethod.ByAci, colorIndex); }
            set { colorIndex = value.ColorIndex; }
        }

        /// <summary>
        /// In this stub the setter is internal, unlike AutoCAD, whose Entity.Linetype can be set
        /// publicly.
        /// </summary>
        public string Linetype
        {
            get { return linetype; }
            internal set { linetype = value; }
        }

        public ObjectId LinetypeId
        {
            get
            {
                Database db = LayerSource;
                LinetypeTable table = db == null ? null : (LinetypeTable)Database.Open(db.LinetypeTableId, false);
                return table != null && table.Has(linetype) ? table[linetype] : ObjectId.Null;
            }
            set { linetype = ((LinetypeTableRecord)Database.Open(value, false)).Name; }
        }

        public LineWeight LineWeight
        {
            get { return lineWeight; }
            set { lineWeight = value; }
        }

        /// <summary>
        /// In this stub the getter is internal, unlike AutoCAD, where Visible can be read publicly.
        /// </summary>
        public bool Visible
        {
            internal get { return visible; }
            set { visible = value; }
        }

        public virtual Extents3d GeometricExtents
        {
            get { return Extents3d.Of(ExtentPoints()); }
        }

        // 几何范围所依据的点；曲线按其线段与弧段给出
        internal virtual IEnumerable<Point3d> ExtentPoints()
        {
            throw new InvalidOperationException("eNullExtents");
        }

        public void SetDatabaseDefaults()
        {
            Database db = LayerSource;
            if (db != null && !db.Clayer.IsNull)
            {
                layer = ((LayerTableRecord)Database.Open(db.Clayer, false)).Name;
            }
            colorIndex = 256;
            linetype = "ByLayer";
            lineWeight = LineWeight.ByLayer;
        }

        /// <summary>
        /// In this stub only the layer, colour index, linetype, lineweight and visibility are
        /// copied; AutoCAD's SetPropertiesFrom also copies others, such as linetype scale.
        /// </summary>
        public void SetPropertiesFrom(Entity entity)
        {
            layer = entity.layer;
            colorIndex = entity.colorIndex;
            linetype = entity.linetype;
            lineWeight = entity.lineWeight;
            visible = entity.visible;
        }

        public virtual void TransformBy(Matrix3d transform)
        {
            throw new InvalidOperationException("eNotApplicable: " + GetType().Name + " cannot be transformed");
        }

        public Entity GetTransformedCopy(Matrix3d transform)
        {
            Entity copy = (Entity)Clone();
            copy.TransformBy(transform);
            return copy;
        }

        public virtual void Explode(DBObjectCollection entitySet)
        {
            throw new InvalidOperationException("eNotApplicable: " + GetType().Name + " cannot be exploded");
        }

        public void Highlight()
        {
            Highlighted = true;
        }

        /// <summary>
        /// In this stub both arguments are ignored and the whole entity is marked highlighted,
        /// unlike AutoCAD, which highlights only the given subentity unless highlightAll is set.
        /// </summary>
        public void Highlight(FullSubentityPath subId, bool highlightAll)
        {
            Highlighted = true;
        }

        public void Unhighlight()
        {
            Highlighted = false;
        }

        /// <summary>
        /// In this stub the status is ignored.
        /// </summary>
        public void SetGripStatus(GripStatus status)
        {
        }

        /// <summary>
        /// In this stub nothing is recorded, unlike AutoCAD, which flags the entity's graphics for
        /// regeneration.
        /// </summary>
        public void RecordGraphicsModified(bool setModified)
        {
        }

        /// <summary>
        /// In this stub nothing is drawn, unlike AutoCAD, where Draw redraws the entity on screen.
        /// </summary>
        public void Draw()
        {
        }

        // 拾取：点到实体的距离；默认按几何范围
        internal virtual double DistanceTo(Point3d point)
        {
            Extents3d ext = GeometricExtents;
            double dx = Math.Max(0, Math.Max(ext.MinPoint.X - point.X, point.X - ext.MaxPoint.X));
            double dy = Math.Max(0, Math.Max(ext.MinPoint.Y - point.Y, point.Y - ext.MaxPoint.Y));
            return Math.Sqrt(dx * dx + dy * dy);
        }

        // 实体引用的其他对象（块、字体样式等），供 Purge 判断
        internal virtual bool References(ObjectId id)
        {
            return false;
        }
    }

    // 直线段或圆弧段（凸度表示），曲线的长度、取点、最近点与范围都由它算出
    internal struct Seg
    {
        internal readonly Point3d Start;
        internal readonly Point3d End;
        internal readonly double Bulge;

        internal Seg(Point3d start, Point3d end, double bulge)
        {
            Start = start;
            End = end;
            Bulge = bulge;
        }

        internal bool IsArc
        {
            get { return Math.Abs(Bulge) > 1e-12 && Start.DistanceTo(End) > 1e-12; }
        }

        // 包角，逆时针为正
        internal double Sweep
        {
            get { return 4 * Math.Atan(Bulge); }
        }

        internal double Radius
        {
            get
            {
                double chord = Start.DistanceTo(End);
                return chord * (1 + Bulge * Bulge) / (4 * Math.Abs(Bulge));
            }
        }

        internal Point3d Center
        {
            get
            {
                double mx = (Start.X + End.X) / 2;
                double my = (Start.Y + End.Y) / 2;
                double dx = End.X - Start.X;
                double dy = End.Y - Start.Y;
                double chord = Math.Sqrt(dx * dx + dy * dy);
                double sagitta = Bulge * chord / 2;
                double r = Radius;
                double h = r - Math.Abs(sagitta);
                double sign = Math.Sign(Bulge);
                return new Point3d(mx - sign * dy / chord * h, my + sign * dx / chord * h, Start.Z);
            }
        }

        internal double Length
        {
            get { return IsArc ? Math.Abs(Sweep) * Radius : Start.DistanceTo(End); }
        }

        internal double StartAngle
        {
            get { Point3d c = Center; return Math.Atan2(Start.Y - c.Y, Start.X - c.X); }
        }

        // t 为 0..1 的比例（弧段按角度）
        internal Point3d PointAt(double t)
        {
            if (!IsArc)
            {
                return new Point3d(Start.X + (End.X - Start.X) * t, Start.Y + (End.Y - Start.Y) * t, Start.Z + (End.Z - Start.Z) * t);
            }
            Point3d c = Center;
            double a = StartAngle + Sweep * t;
            double r = Radius;
            return new Point3d(c.X + r * Math.Cos(a), c.Y + r * Math.Sin(a), Start.Z);
        }

        internal Vector3d TangentAt(double t)
        {
            if (!IsArc)
            {
                return End - Start;
            }
            double a = StartAngle + Sweep * t;
            double s = Math.Sign(Sweep) * Radius;
            return new Vector3d(-Math.Sin(a) * s, Math.Cos(a) * s, 0);
        }

        // 点在段上的比例参数（投影后夹在 0..1）
        internal double ParamOf(Point3d p)
        {
            if (!IsArc)
            {
                Vector3d d = End - Start;
                double len2 = d.DotProduct(d);
                return len2 < 1e-24 ? 0 : Math.Max(0, Math.Min(1, (p - Start).DotProduct(d) / len2));
            }
            Point3d c = Center;
            double sweep = Sweep;
            double a = Normalize(Math.Atan2(p.Y - c.Y, p.X - c.X) - StartAngle, sweep);
            if (sweep > 0 && a > sweep)
            {
                return a - sweep < 2 * Math.PI - a ? 1 : 0;
            }
            if (sweep < 0 && a < sweep)
            {
                return sweep - a < 2 * Math.PI + a ? 1 : 0;
            }
            return a / sweep;
        }

        internal Point3d ClosestPoint(Point3d p)
        {
            return PointAt(ParamOf(p));
        }

        // 范围：端点加上弧段经过的象限点
        internal IEnumerable<Point3d> ExtentPoints()
        {
            yield return Start;
            yield return End;
            if (IsArc)
            {
                Point3d c = Center;
                double r = Radius;
                for (int q = 0; q < 4; q++)
                {
                    double ang = q * Math.PI / 2;
                    Point3d qp = new Point3d(c.X + r * Math.Cos(ang), c.Y + r * Math.Sin(ang), Start.Z);
                    if (Math.Abs(ParamOf(qp) * Sweep - Normalize(ang - StartAngle, Sweep)) < 1e-9)
                    {
                        yield return qp;
                    }
                }
            }
        }

        private static double Normalize(double a, double sweep)
        {
            if (sweep > 0)
            {
                while (a < 0) a += 2 * Math.PI;
                while (a >= 2 * Math.PI) a -= 2 * Math.PI;
            }
            else
            {
                while (a > 0) a -= 2 * Math.PI;
                while (a <= -2 * Math.PI) a += 2 * Math.PI;
            }
            return a;
        }

        // 带凸度的闭合环面积（有向，逆时针为正）
        internal static double SignedArea(IList<Seg> segs)
        {
            double area = 0;
            foreach (Seg s in segs)
            {
                area += (s.Start.X * s.End.Y - s.End.X * s.Start.Y) / 2;
                if (s.IsArc)
                {
                    double r = s.Radius;
                    double th = Math.Abs(s.Sweep);
                    area += Math.Sign(s.Bulge) * r * r * (th - Math.Sin(th)) / 2;
                }
            }
            return area;
        }
    }
}
