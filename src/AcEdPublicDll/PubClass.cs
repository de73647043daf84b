/*
 * Declares an empty internal class and ZBEntInfo, a plain field holder for one drawing entity's
 * type code, colour index, point, text content, style, height and alignment, second point and
 * layer.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
namespace AcEdPublicDll
{
    class PubClass
    {
    }

    /// <summary>
    /// 保存实体信息
    /// </summary>
    public class ZBEntInfo
    {
        /// <summary>
        /// 实体类型
        /// </summary>
        public int ent_tp;
        public int colorindx;
        public Point3d ent_p;
        public string txt_text;
        public string txt_style;
        public double txt_height;
        public int txt_align;
        public Point3d p2;
        /// <summary>
        /// 图层名称
        /// </summary>
        public string layer;
    }
}
