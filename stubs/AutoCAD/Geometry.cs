// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.Geometry): points, vectors, matrices, planes, 2d curves and the collections of the real geometry library, computed for real, with only the members the code uses public.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    // Shared numeric helpers (not part of AutoCAD's API).
    internal static class GeomUtil
    {
        // AutoCAD's default global equality tolerance.
        internal const double Tolerance = 1e-10;

        internal static bool Near(double a, double b)
        {
            return Math.Abs(a - b) <= Tolerance;
        }

        internal static string Fmt(double d)
        {
            return d.ToString(CultureInfo.InvariantCulture);
        }

        internal static int Hash(double d)
        {
            // Rounded so that values equal within the tolerance usually hash alike.
            double r = Math.Round(d, 8);
            if (r == 0.0)
            {
                r = 0.0; // fold -0 into +0
            }
            return r.GetHashCode();
        }

        internal static int Combine(int h1, int h2)
        {
            unchecked
            {
                return (h1 * 397) ^ h2;
            }
        }

        internal static double NormalizeAngle(double a)
        {
            double twoPi = 2.0 * Math.PI;
            a = a % twoPi;
            if (a < 0.0)
            {
                a += twoPi;
            }
            if (a >= twoPi)
            {
                a -= twoPi;
            }
            return a;
        }

        // de Boor's triangle for a rational B-spline: d holds the degree+1 control points of knot
        // span `span` in homogeneous form (weighted coordinates, then the weight); it is reduced in
        // place to the point at u, which is returned (still homogeneous).
        internal static double[] DeBoor(IList<double> knots, int degree, int span, double[][] d, double u)
        {
            for (int r = 1; r <= degree; r++)
            {
                for (int j = degree; j >= r; j--)
                {
                    int i = j + span - degree;
                    double denom = knots[i + degree - r + 1] - knots[i];
                    double alpha = denom == 0.0 ? 0.0 : (u - knots[i]) / denom;
                    for (int c = 0; c < d[j].Length; c++)
                    {
                        d[j][c] = (1.0 - alpha) * d[j - 1][c] + alpha * d[j][c];
                    }
                }
            }
            return d[degree];
        }
    }

    public struct Point2d
    {
        private readonly double x;
        private readonly double y;

        public Point2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        internal double GetDistanceTo(Point2d p)
        {
            double dx = p.x - x;
            double dy = p.y - y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        internal Point3d To3d()
        {
            return new Point3d(x, y, 0.0);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Point2d))
            {
                return false;
            }
            Point2d p = (Point2d)obj;
            return GeomUtil.Near(x, p.x) && GeomUtil.Near(y, p.y);
        }

        public override int GetHashCode()
        {
            return GeomUtil.Combine(GeomUtil.Hash(x), GeomUtil.Hash(y));
        }

        public override string ToString()
        {
            return "(" + GeomUtil.Fmt(x) + "," + GeomUtil.Fmt(y) + ")";
        }
    }

    public struct Point3d
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Point3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        // Maps 2d coordinates on a plane back to world coordinates.
        public Point3d(Plane plane, Point2d point)
        {
            if (plane == null)
            {
                throw new ArgumentNullException("plane");
            }
            Point3d o = plane.origin;
            Vector3d u = plane.xAxis;
            Vector3d v = plane.yAxis;
            x = o.X + point.X * u.X + point.Y * v.X;
            y = o.Y + point.X * u.Y + point.Y * v.Y;
            z = o.Z + point.X * u.Z + point.Y * v.Z;
        }

        public static Point3d Origin
        {
            get { return new Point3d(0.0, 0.0, 0.0); }
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Z
        {
            get { return z; }
        }

        public double DistanceTo(Point3d point)
        {
            double dx = point.x - x;
            double dy = point.y - y;
            double dz = point.z - z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        // Orthogonal projection onto the plane, expressed in the plane's 2d coordinate system.
        public Point2d Convert2d(Plane plane)
        {
            if (plane == null)
            {
                throw new ArgumentNullException("plane");
            }
            Vector3d d = this - plane.origin;
            return new Point2d(d.DotProduct(plane.xAxis), d.DotProduct(plane.yAxis));
        }

        public bool Equals(Point3d point)
        {
            return GeomUtil.Near(x, point.x) && GeomUtil.Near(y, point.y) && GeomUtil.Near(z, point.z);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Point3d))
            {
                return false;
            }
            return Equals((Point3d)obj);
        }

        public override int GetHashCode()
        {
            return GeomUtil.Combine(GeomUtil.Combine(GeomUtil.Hash(x), GeomUtil.Hash(y)), GeomUtil.Hash(z));
        }

        public override string ToString()
        {
            return "(" + GeomUtil.Fmt(x) + "," + GeomUtil.Fmt(y) + "," + GeomUtil.Fmt(z) + ")";
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static bool operator ==(Point3d a, Point3d b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Point3d a, Point3d b)
        {
            return !a.Equals(b);
        }

        internal Point3d Add(Vector3d v)
        {
            return new Point3d(x + v.X, y + v.Y, z + v.Z);
        }

        internal Point3d TransformBy(Matrix3d m)
        {
            double nx = m[0, 0] * x + m[0, 1] * y + m[0, 2] * z + m[0, 3];
            double ny = m[1, 0] * x + m[1, 1] * y + m[1, 2] * z + m[1, 3];
            double nz = m[2, 0] * x + m[2, 1] * y + m[2, 2] * z + m[2, 3];
            double w = m[3, 0] * x + m[3, 1] * y + m[3, 2] * z + m[3, 3];
            if (w != 1.0 && w != 0.0)
            {
                nx /= w;
                ny /= w;
                nz /= w;
            }
            return new Point3d(nx, ny, nz);
        }

        internal Vector3d GetAsVector()
        {
            return new Vector3d(x, y, z);
        }
    }

    public struct Vector2d
    {
        private readonly double x;
        private readonly double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2d XAxis
        {
            get { return new Vector2d(1.0, 0.0); }
        }

        // Unsigned angle between the two vectors, in [0, pi].
        public double GetAngleTo(Vector2d vector)
        {
            double cross = x * vector.y - y * vector.x;
            double dot = x * vector.x + y * vector.y;
            return Math.Atan2(Math.Abs(cross), dot);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Vector2d))
            {
                return false;
            }
            Vector2d v = (Vector2d)obj;
            return GeomUtil.Near(x, v.x) && GeomUtil.Near(y, v.y);
        }

        public override int GetHashCode()
        {
            return GeomUtil.Combine(GeomUtil.Hash(x), GeomUtil.Hash(y));
        }

        public override string ToString()
        {
            return "(" + GeomUtil.Fmt(x) + "," + GeomUtil.Fmt(y) + ")";
        }
    }

    public struct Vector3d
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3d XAxis
        {
            get { return new Vector3d(1.0, 0.0, 0.0); }
        }

        internal static Vector3d YAxis
        {
            get { return new Vector3d(0.0, 1.0, 0.0); }
        }

        public static Vector3d ZAxis
        {
            get { return new Vector3d(0.0, 0.0, 1.0); }
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        internal double Z
        {
            get { return z; }
        }

        internal double Length
        {
            get { return Math.Sqrt(x * x + y * y + z * z); }
        }

        // Unit vector in the same direction; a zero-length vector is returned unchanged.
        public Vector3d GetNormal()
        {
            double len = Length;
            if (len <= GeomUtil.Tolerance)
            {
                return this;
            }
            return new Vector3d(x / len, y / len, z / len);
        }

        // Unsigned angle between the two vectors, in [0, pi].
        public double GetAngleTo(Vector3d vector)
        {
            Vector3d c = CrossProduct(vector);
            return Math.Atan2(c.Length, DotProduct(vector));
        }

        // Angle of the vector projected on the plane, measured counter-clockwise (about the
        // plane normal) from the plane's X axis, in [0, 2pi).
        public double AngleOnPlane(Plane plane)
        {
            if (plane == null)
            {
                throw new ArgumentNullException("plane");
            }
            double u = DotProduct(plane.xAxis);
            double v = DotProduct(plane.yAxis);
            if (Math.Abs(u) <= GeomUtil.Tolerance && Math.Abs(v) <= GeomUtil.Tolerance)
            {
                return 0.0;
            }
            return GeomUtil.NormalizeAngle(Math.Atan2(v, u));
        }

        public Vector3d CrossProduct(Vector3d vector)
        {
            return new Vector3d(
                y * vector.z - z * vector.y,
                z * vector.x - x * vector.z,
                x * vector.y - y * vector.x);
        }

        // Rotation by the right-hand rule about the axis (Rodrigues' formula).
        public Vector3d RotateBy(double angle, Vector3d axis)
        {
            Vector3d k = axis.GetNormal();
            if (k.Length <= GeomUtil.Tolerance)
            {
                throw new ArgumentException("Rotation axis has zero length.", "axis");
            }
            double c = Math.Cos(angle);
            double s = Math.Sin(angle);
            Vector3d kxv = k.CrossProduct(this);
            double kdv = k.DotProduct(this);
            return new Vector3d(
                x * c + kxv.x * s + k.x * kdv * (1.0 - c),
                y * c + kxv.y * s + k.y * kdv * (1.0 - c),
                z * c + kxv.z * s + k.z * kdv * (1.0 - c));
        }

        public Vector3d Negate()
        {
            return new Vector3d(-x, -y, -z);
        }

        public static Vector3d operator *(Vector3d vector, double factor)
        {
            return new Vector3d(vector.x * factor, vector.y * factor, vector.z * factor);
        }

        internal double DotProduct(Vector3d v)
        {
            return x * v.x + y * v.y + z * v.z;
        }

        // Applies the linear part of the matrix (translation is ignored).
        internal Vector3d TransformBy(Matrix3d m)
        {
            return new Vector3d(
                m[0, 0] * x + m[0, 1] * y + m[0, 2] * z,
                m[1, 0] * x + m[1, 1] * y + m[1, 2] * z,
                m[2, 0] * x + m[2, 1] * y + m[2, 2] * z);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Vector3d))
            {
                return false;
            }
            Vector3d v = (Vector3d)obj;
            return GeomUtil.Near(x, v.x) && GeomUtil.Near(y, v.y) && GeomUtil.Near(z, v.z);
        }

        public override int GetHashCode()
        {
            return GeomUtil.Combine(GeomUtil.Combine(GeomUtil.Hash(x), GeomUtil.Hash(y)), GeomUtil.Hash(z));
        }

        public override string ToString()
        {
            return "(" + GeomUtil.Fmt(x) + "," + GeomUtil.Fmt(y) + "," + GeomUtil.Fmt(z) + ")";
        }
    }

    // 4x4 matrix, row-major, acting on column vectors: p' = M * p.
    // default(Matrix3d) behaves as the identity matrix (the element array is null).
    public struct Matrix3d
    {
        private readonly double[] m;

        // Builds a matrix from 16 row-major elements.
        internal Matrix3d(double[] elements)
        {
            if (elements == null || elements.Length != 16)
            {
                throw new ArgumentException("A Matrix3d needs 16 elements.", "elements");
            }
            m = (double[])elements.Clone();
        }

        internal double this[int row, int col]
        {
            get
            {
                if (row < 0 || row > 3 || col < 0 || col > 3)
                {
                    throw new ArgumentOutOfRangeException("row");
                }
                if (m == null)
                {
                    return row == col ? 1.0 : 0.0;
                }
                return m[row * 4 + col];
            }
        }

        public static Matrix3d Displacement(Vector3d vector)
        {
            return new Matrix3d(new double[]
            {
                1, 0, 0, vector.X,
                0, 1, 0, vector.Y,
                0, 0, 1, vector.Z,
                0, 0, 0, 1
            });
        }

        // Rotation by the right-hand rule about the axis through center.
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d k = axis.GetNormal();
            if (k.Length <= GeomUtil.Tolerance)
            {
                throw new ArgumentException("Rotation axis has zero length.", "axis");
            }
            double c = Math.Cos(angle);
            double s = Math.Sin(angle);
            double t = 1.0 - c;
            double kx = k.X;
            double ky = k.Y;
            double kz = k.Z;
            double r00 = t * kx * kx + c;
            double r01 = t * kx * ky - s * kz;
            double r02 = t * kx * kz + s * ky;
            double r10 = t * kx * ky + s * kz;
            double r11 = t * ky * ky + c;
            double r12 = t * ky * kz - s * kx;
            double r20 = t * kx * kz - s * ky;
            double r21 = t * ky * kz + s * kx;
            double r22 = t * kz * kz + c;
            // p' = R (p - c) + c  =>  translation = c - R c
            double cx = center.X;
            double cy = center.Y;
            double cz = center.Z;
            double tx = cx - (r00 * cx + r01 * cy + r02 * cz);
            double ty = cy - (r10 * cx + r11 * cy + r12 * cz);
            double tz = cz - (r20 * cx + r21 * cy + r22 * cz);
            return new Matrix3d(new double[]
            {
                r00, r01, r02, tx,
                r10, r11, r12, ty,
                r20, r21, r22, tz,
                0, 0, 0, 1
            });
        }

        // Uniform scaling about center: p' = center + factor * (p - center).
        public static Matrix3d Scaling(double scaleAll, Point3d center)
        {
            double f = scaleAll;
            return new Matrix3d(new double[]
            {
                f, 0, 0, center.X * (1.0 - f),
                0, f, 0, center.Y * (1.0 - f),
                0, 0, f, center.Z * (1.0 - f),
                0, 0, 0, 1
            });
        }

        // Returns this * right (right is applied first, then this).
        internal Matrix3d PostMultiplyBy(Matrix3d right)
        {
            return Multiply(this, right);
        }

        private static Matrix3d Multiply(Matrix3d a, Matrix3d b)
        {
            double[] r = new double[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a[i, k] * b[k, j];
                    }
                    r[i * 4 + j] = sum;
                }
            }
            return new Matrix3d(r);
        }

        // Length of the transformed unit X vector (translation ignored).
        internal double ScaleFactor
        {
            get
            {
                double a = this[0, 0];
                double b = this[1, 0];
                double c = this[2, 0];
                return Math.Sqrt(a * a + b * b + c * c);
            }
        }

        // General 4x4 inverse (Gauss-Jordan with partial pivoting).
        internal Matrix3d Inverse()
        {
            double[,] a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    a[i, j] = this[i, j];
                    a[i, j + 4] = i == j ? 1.0 : 0.0;
                }
            }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                double best = Math.Abs(a[col, col]);
                for (int r = col + 1; r < 4; r++)
                {
                    double v = Math.Abs(a[r, col]);
                    if (v > best)
                    {
                        best = v;
                        pivot = r;
                    }
                }
                if (best < 1e-300)
                {
                    throw new InvalidOperationException("Matrix3d is singular and has no inverse.");
                }
                if (pivot != col)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        double tmp = a[col, j];
                        a[col, j] = a[pivot, j];
                        a[pivot, j] = tmp;
                    }
                }
                double p = a[col, col];
                for (int j = 0; j < 8; j++)
                {
                    a[col, j] /= p;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col)
                    {
                        continue;
                    }
                    double f = a[r, col];
                    if (f == 0.0)
                    {
                        continue;
                    }
                    for (int j = 0; j < 8; j++)
                    {
                        a[r, j] -= f * a[col, j];
                    }
                }
            }
            double[] res = new double[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    res[i * 4 + j] = a[i, j + 4];
                }
            }
            return new Matrix3d(res);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Matrix3d))
            {
                return false;
            }
            Matrix3d o = (Matrix3d)obj;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (!GeomUtil.Near(this[i, j], o[i, j]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int h = 17;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    h = GeomUtil.Combine(h, GeomUtil.Hash(this[i, j]));
                }
            }
            return h;
        }
    }

    public class Plane
    {
        internal readonly Point3d origin;
        internal readonly Vector3d normal;
        internal readonly Vector3d xAxis;
        internal readonly Vector3d yAxis;

        // The WCS XY plane.
        public Plane()
        {
            origin = Point3d.Origin;
            normal = Vector3d.ZAxis;
            xAxis = Vector3d.XAxis;
            yAxis = Vector3d.YAxis;
        }
    }

    public struct Scale3d
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Scale3d(double factor)
        {
            x = factor;
            y = factor;
            z = factor;
        }

        internal Scale3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double X
        {
            get { return x; }
        }

        internal double Y
        {
            get { return y; }
        }

        internal double Z
        {
            get { return z; }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Scale3d))
            {
                return false;
            }
            Scale3d s = (Scale3d)obj;
            return GeomUtil.Near(x, s.x) && GeomUtil.Near(y, s.y) && GeomUtil.Near(z, s.z);
        }

        public override int GetHashCode()
        {
            return GeomUtil.Combine(GeomUtil.Combine(GeomUtil.Hash(x), GeomUtil.Hash(y)), GeomUtil.Hash(z));
        }

        public override string ToString()
        {
            return "(" + GeomUtil.Fmt(x) + "," + GeomUtil.Fmt(y) + "," + GeomUtil.Fmt(z) + ")";
        }
    }

    public struct CoordinateSystem3d
    {
        private readonly Point3d origin;
        private readonly Vector3d xAxis;
        private readonly Vector3d yAxis;

        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            this.origin = origin;
            this.xAxis = xAxis;
            this.yAxis = yAxis;
        }

        internal Point3d Origin
        {
            get { return origin; }
        }

        internal Vector3d Xaxis
        {
            get { return xAxis; }
        }

        internal Vector3d Yaxis
        {
            get { return yAxis; }
        }

        // Unit normal X x Y.
        internal Vector3d Zaxis
        {
            get { return xAxis.CrossProduct(yAxis).GetNormal(); }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is CoordinateSystem3d))
            {
                return false;
            }
            CoordinateSystem3d c = (CoordinateSystem3d)obj;
            return origin.Equals(c.origin) && xAxis.Equals(c.xAxis) && yAxis.Equals(c.yAxis);
        }

        public override int GetHashCode()
        {
            return GeomUtil.Combine(GeomUtil.Combine(origin.GetHashCode(), xAxis.GetHashCode()), yAxis.GetHashCode());
        }
    }

    // ---------------------------------------------------------------- 2d curves

    public abstract class Curve2d
    {
        internal Curve2d()
        {
        }
    }

    public class LineSegment2d : Curve2d
    {
        private readonly Point2d startPoint;
        private readonly Point2d endPoint;

        public LineSegment2d(Point2d start, Point2d end)
        {
            startPoint = start;
            endPoint = end;
        }

        public Point2d StartPoint
        {
            get { return startPoint; }
        }

        public Point2d EndPoint
        {
            get { return endPoint; }
        }
    }

    // A circular arc in the plane, traced from StartAngle to EndAngle (EndAngle - StartAngle is the
    // sweep). Angles are measured from the X axis in the arc's own direction, as AutoCAD (and the
    // DXF HATCH arc edge) does: counter-clockwise when IsClockWise is false, clockwise when it is true.
    public class CircularArc2d : Curve2d
    {
        private readonly Point2d center;
        private readonly double radius;
        private readonly double startAngle;
        private readonly double endAngle;
        private readonly bool isClockWise;

        internal CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, bool isClockWise)
        {
            this.center = center;
            this.radius = radius;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
            this.isClockWise = isClockWise;
        }

        public Point2d Center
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

        public bool IsClockWise
        {
            get { return isClockWise; }
        }

        public Point2d StartPoint
        {
            get { return new Point2d(center.X + radius * Math.Cos(startAngle), center.Y + (isClockWise ? -radius : radius) * Math.Sin(startAngle)); }
        }

        public Point2d EndPoint
        {
            get { return new Point2d(center.X + radius * Math.Cos(endAngle), center.Y + (isClockWise ? -radius : radius) * Math.Sin(endAngle)); }
        }
    }

    // An elliptical arc in the plane (a HATCH's ellipse edge): the point at parameter t is
    // center + (majorEnd - center) cos t + (minorEnd - center) sin t, for t from the start to the end
    // parameter. The minor axis lies left of the major one when the arc runs counter-clockwise, right
    // of it when clockwise. An affine map moves the arc by moving the three points.
    public class EllipticalArc2d : Curve2d
    {
        internal readonly Point2d Center;
        internal readonly Point2d MajorEnd;
        internal readonly Point2d MinorEnd;
        private readonly double startAngle;
        private readonly double endAngle;

        internal EllipticalArc2d(Point2d center, Point2d majorEnd, Point2d minorEnd, double startAngle, double endAngle)
        {
            Center = center;
            MajorEnd = majorEnd;
            MinorEnd = minorEnd;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
        }

        internal EllipticalArc2d Moved(Func<Point2d, Point2d> move)
        {
            return new EllipticalArc2d(move(Center), move(MajorEnd), move(MinorEnd), startAngle, endAngle);
        }

        private Point2d At(double t)
        {
            double c = Math.Cos(t);
            double s = Math.Sin(t);
            return new Point2d(Center.X + (MajorEnd.X - Center.X) * c + (MinorEnd.X - Center.X) * s,
                Center.Y + (MajorEnd.Y - Center.Y) * c + (MinorEnd.Y - Center.Y) * s);
        }

        public Point2d StartPoint
        {
            get { return At(startAngle); }
        }

        public Point2d EndPoint
        {
            get { return At(endAngle); }
        }

        // numSample points evenly spaced in the parameter, the first at the start and the last at the end.
        public Point2d[] GetSamplePoints(int numSample)
        {
            Point2d[] points = new Point2d[numSample];
            for (int i = 0; i < numSample; i++)
            {
                points[i] = At(startAngle + (endAngle - startAngle) * i / (numSample - 1));
            }
            return points;
        }
    }

    public abstract class SplineEntity2d : Curve2d
    {
        internal SplineEntity2d()
        {
        }

        public abstract Point2d StartPoint { get; }

        public abstract Point2d EndPoint { get; }
    }

    public struct NurbCurve2dData
    {
        private readonly int degree;
        private readonly bool rational;
        private readonly bool periodic;
        private readonly Point2dCollection controlPoints;
        private readonly DoubleCollection weights;
        private readonly KnotCollection knots;

        internal NurbCurve2dData(int degree, bool rational, bool periodic, Point2dCollection controlPoints,
            DoubleCollection weights, KnotCollection knots)
        {
            this.degree = degree;
            this.rational = rational;
            this.periodic = periodic;
            this.controlPoints = controlPoints;
            this.weights = weights;
            this.knots = knots;
        }

        public int Degree
        {
            get { return degree; }
        }

        public bool Rational
        {
            get { return rational; }
        }

        public bool Periodic
        {
            get { return periodic; }
        }

        public Point2dCollection ControlPoints
        {
            get { return controlPoints; }
        }

        public DoubleCollection Weights
        {
            get { return weights; }
        }

        public KnotCollection Knots
        {
            get { return knots; }
        }
    }

    // Non-uniform rational B-spline in the plane.
    // Knots are expected to number controlPoints + degree + 1. For a periodic curve given
    // with controlPoints + 1 knots (one period), evaluation wraps the first `degree` control
    // points and extends the knots by the period. Any other knot count is replaced, for
    // evaluation only, by a clamped uniform knot vector. Missing weights count as 1.
    public class NurbCurve2d : SplineEntity2d
    {
        private readonly int degree;
        private readonly bool periodic;
        private readonly List<double> knots = new List<double>();
        private readonly List<Point2d> controlPoints = new List<Point2d>();
        private readonly List<double> weights = new List<double>();

        // Evaluation data (possibly extended for periodic curves).
        private double[] evalKnots;
        private Point2d[] evalPoints;
        private double[] evalWeights;
        private int evalDegree = -1; // set only when the fallback knot vector lowers the degree

        internal NurbCurve2d(int degree, KnotCollection knots, Point2dCollection controlPoints, DoubleCollection weights, bool periodic)
        {
            if (degree < 1)
            {
                throw new ArgumentOutOfRangeException("degree");
            }
            if (controlPoints == null || controlPoints.Count < 1)
            {
                throw new ArgumentException("A NURBS curve needs control points.", "controlPoints");
            }
            this.degree = degree;
            this.periodic = periodic;
            if (knots != null)
            {
                for (int i = 0; i < knots.Count; i++)
                {
                    this.knots.Add(knots[i]);
                }
            }
            for (int i = 0; i < controlPoints.Count; i++)
            {
                this.controlPoints.Add(controlPoints[i]);
            }
            if (weights != null)
            {
                for (int i = 0; i < weights.Count; i++)
                {
                    this.weights.Add(weights[i]);
                }
            }
            BuildEvaluationData();
        }

        private void BuildEvaluationData()
        {
            int n = controlPoints.Count;
            int p = degree;
            double[] w = new double[n];
            for (int i = 0; i < n; i++)
            {
                w[i] = i < weights.Count ? weights[i] : 1.0;
            }

            if (knots.Count == n + p + 1 && n > p)
            {
                evalKnots = knots.ToArray();
                evalPoints = controlPoints.ToArray();
                evalWeights = w;
                return;
            }

            if (periodic && knots.Count == n + 1 && n >= 2)
            {
                double period = knots[n] - knots[0];
                int m = n + p;
                evalPoints = new Point2d[m];
                evalWeights = new double[m];
                for (int j = 0; j < m; j++)
                {
                    evalPoints[j] = controlPoints[j % n];
                    evalWeights[j] = w[j % n];
                }
                evalKnots = new double[m + p + 1];
                for (int j = 0; j < evalKnots.Length; j++)
                {
                    int i = j - p; // index into the periodic knot sequence
                    int q = (int)Math.Floor((double)i / n);
                    int r = i - q * n;
                    evalKnots[j] = knots[r] + q * period;
                }
                return;
            }

            // Fallback: clamped uniform knot vector over [0, 1].
            int deg = Math.Min(p, Math.Max(n - 1, 1));
            evalPoints = controlPoints.ToArray();
            evalWeights = w;
            if (n == 1)
            {
                evalPoints = new Point2d[] { controlPoints[0], controlPoints[0] };
                evalWeights = new double[] { w[0], w[0] };
                n = 2;
                deg = 1;
            }
            evalKnots = new double[n + deg + 1];
            int inner = n - deg; // number of spans
            for (int j = 0; j < evalKnots.Length; j++)
            {
                if (j <= deg)
                {
                    evalKnots[j] = 0.0;
                }
                else if (j >= n)
                {
                    evalKnots[j] = 1.0;
                }
                else
                {
                    evalKnots[j] = (double)(j - deg) / inner;
                }
            }
            evalDegree = deg;
        }

        private int EvalDegree
        {
            get { return evalDegree > 0 ? evalDegree : degree; }
        }

        private double StartParam
        {
            get { return evalKnots[EvalDegree]; }
        }

        private double EndParam
        {
            get { return evalKnots[evalKnots.Length - EvalDegree - 1]; }
        }

        // Rational B-spline point at param (clamped to the valid range), by de Boor's algorithm.
        internal Point2d EvaluatePoint(double param)
        {
            int p = EvalDegree;
            double[] u = evalKnots;
            int n = evalPoints.Length;
            double lo = StartParam;
            double hi = EndParam;
            double t = param;
            if (t < lo)
            {
                t = lo;
            }
            if (t > hi)
            {
                t = hi;
            }

            // Find span k in [p, n-1] with u[k] <= t < u[k+1]; at the end use the last non-empty span.
            int k = -1;
            for (int i = p; i <= n - 1; i++)
            {
                if (u[i] <= t && t < u[i + 1])
                {
                    k = i;
                    break;
                }
            }
            if (k < 0)
            {
                k = n - 1;
                while (k > p && !(u[k] < u[k + 1]))
                {
                    k--;
                }
            }

            double[][] d = new double[p + 1][];
            for (int j = 0; j <= p; j++)
            {
                int idx = j + k - p;
                double wj = evalWeights[idx];
                d[j] = new[] { evalPoints[idx].X * wj, evalPoints[idx].Y * wj, wj };
            }
            double[] h = GeomUtil.DeBoor(u, p, k, d, t);
            double wres = h[2];
            if (wres == 0.0)
            {
                return new Point2d(h[0], h[1]);
            }
            return new Point2d(h[0] / wres, h[1] / wres);
        }

        public override Point2d StartPoint
        {
            get { return EvaluatePoint(StartParam); }
        }

        public override Point2d EndPoint
        {
            get { return EvaluatePoint(EndParam); }
        }

        // True when the start point equals the end point within 1e-9.
        public bool IsClosed()
        {
            // Compares the end points against a fixed 1e-9. AutoCAD's IsClosed() without arguments
            // uses the global tolerance, which is 1e-10 by default, so ends lying between those
            // two distances count as closed here but not in AutoCAD.
            return StartPoint.GetDistanceTo(EndPoint) <= 1e-9;
        }

        public NurbCurve2dData DefinitionData
        {
            get
            {
                bool rational = false;
                for (int i = 0; i < weights.Count; i++)
                {
                    if (Math.Abs(weights[i] - 1.0) > 1e-12)
                    {
                        rational = true;
                        break;
                    }
                }
                Point2dCollection pts = new Point2dCollection();
                for (int i = 0; i < controlPoints.Count; i++)
                {
                    pts.Add(controlPoints[i]);
                }
                DoubleCollection ws = new DoubleCollection();
                for (int i = 0; i < weights.Count; i++)
                {
                    ws.Add(weights[i]);
                }
                KnotCollection ks = new KnotCollection();
                for (int i = 0; i < knots.Count; i++)
                {
                    ks.Add(knots[i]);
                }
                return new NurbCurve2dData(degree, rational, periodic, pts, ws, ks);
            }
        }
    }

    // ---------------------------------------------------------------- collections

    public class Point3dCollection : IEnumerable<Point3d>
    {
        private readonly List<Point3d> items = new List<Point3d>();

        public Point3dCollection()
        {
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Point3d this[int index]
        {
            get { return items[index]; }
        }

        public int Add(Point3d value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        internal Point3d[] ToArray()
        {
            return items.ToArray();
        }

        public IEnumerator<Point3d> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Point2dCollection : IEnumerable<Point2d>
    {
        private readonly List<Point2d> items = new List<Point2d>();

        public Point2dCollection()
        {
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Point2d this[int index]
        {
            get { return items[index]; }
        }

        public int Add(Point2d value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        public IEnumerator<Point2d> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DoubleCollection : IEnumerable<double>
    {
        private readonly List<double> items = new List<double>();

        public DoubleCollection()
        {
        }

        public int Count
        {
            get { return items.Count; }
        }

        public double this[int index]
        {
            get { return items[index]; }
        }

        public int Add(double value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        public IEnumerator<double> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class KnotCollection
    {
        private readonly List<double> items = new List<double>();

        public KnotCollection()
        {
        }

        public int Count
        {
            get { return items.Count; }
        }

        public double this[int index]
        {
            get { return items[index]; }
        }

        internal int Add(double value)
        {
            items.Add(value);
            return items.Count - 1;
        }

    }

    public class Curve2dCollection : IEnumerable<Curve2d>
    {
        private readonly List<Curve2d> items = new List<Curve2d>();

        internal Curve2dCollection()
        {
        }

        internal Curve2dCollection(IEnumerable<Curve2d> curves)
        {
            items.AddRange(curves);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Curve2d this[int index]
        {
            get { return items[index]; }
        }

        internal int Add(Curve2d value)
        {
            items.Add(value);
            return items.Count - 1;
        }

        public void Insert(int index, Curve2d value)
        {
            items.Insert(index, value);
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public IEnumerator<Curve2d> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
