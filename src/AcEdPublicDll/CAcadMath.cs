/*
 * Static helpers over AutoCAD points. The turn direction comes from the sign of a 2D cross
 * product. The Point2d same-point test lifts both points to Z = 0 and reuses the Point3d test.
 */
using System;
using Autodesk.AutoCAD.Geometry;

namespace AcEdPublicDll
{
    /// <summary>
    /// 几何计算
    /// </summary>
    public class CAcadMath
    {
        public const double pi = Math.PI;

        /// <summary>
        /// 两点距离
        /// </summary>
        public static double Dist2P(Point3d p1, Point3d p2)
        {
            return p1.DistanceTo(p2);
        }

        /// <summary>
        /// 三点走向：顺时针返回 -1，逆时针返回 1，共线返回 0
        /// </summary>
        public static int Clockwise(Point3d p1, Point3d p2, Point3d p3)
        {
            // Only X and Y enter the product, so Z is ignored. For example, (0,0), (1,0), (1,1)
            // gives 1*1 - 0*0 = 1. There is no tolerance, so nearly collinear points still give 1
            // or -1.
            double cross = (p2.X - p1.X) * (p3.Y - p2.Y) - (p2.Y - p1.Y) * (p3.X - p2.X);
            return cross < 0 ? -1 : cross > 0 ? 1 : 0;
        }

        /// <summary>
        /// 两点的中点
        /// </summary>
        public static Point3d GetCenterPt(Point3d p1, Point3d p2)
        {
            return new Point3d((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
        }

        /// <summary>
        /// 是否同一点（容差 0.001）
        /// </summary>
        public static bool isSamePt(Point3d p1, Point3d p2)
        {
            return p1.DistanceTo(p2) < 0.001;
        }

        public static bool isSamePt(Point2d p1, Point2d p2)
        {
            return isSamePt(new Point3d(p1.X, p1.Y, 0), new Point3d(p2.X, p2.Y, 0));
        }
    }
}
