/*
 * Static helpers on the partial CAcadEntity class for working with AutoCAD entities. They pick a
 * representative point for an entity, read its layer, test an ObjectId's erased or null state, and
 * build leaders whose points are picked interactively. They also create single-line DBText with
 * various justification, style, color and width settings, recolor existing entities, and turn
 * curves into point and bulge arrays. Most creation methods build the entity in memory, set every
 * property, and only then pass it to AddToModelSpace, so any new property assignment belongs
 * before that call. getLeadPointc produces the three-point sequence that CreLead expects.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;

namespace AcEdPublicDll
{
    /// <summary>
    /// 实体操作类
    /// </summary>
    public partial class CAcadEntity
    {
        /// <summary>
        /// 获取线的中心,比如标注文字放在线的中心
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static Point3d getEntPoint(Entity ent)
        {
            // The origin is both the starting value and a "nothing found" marker: the check after
            // the type branches treats a result still at (0,0,0) as unresolved and falls back to
            // the entity's extents.
            Point3d ptLineShow = new Point3d(0, 0, 0);
            try
            {
                // AttributeDefinition derives from DBText, so this test must come before the
                // DBText branch to be reached at all. Unlike the other branches it returns at
                // once, so an attribute centred exactly on the origin skips the extents fallback
                // below.
                if (ent is AttributeDefinition)
                {
                    AttributeDefinition at = ent as AttributeDefinition;
                    Extents3d gm = at.GeometricExtents;
                    Point3d min = gm.MinPoint;
                    Point3d max = gm.MaxPoint;
                    ptLineShow = CAcadMath.GetCenterPt(min, max);
                    return ptLineShow;
                }
                else if (ent is DBText)
                {
                    DBText dbtext = ent as DBText;
                    Extents3d gm = dbtext.GeometricExtents;
                    Point3d min = gm.MinPoint;
                    Point3d max = gm.MaxPoint;
                    ptLineShow = CAcadMath.GetCenterPt(min, max);
                }
                else if (ent is MText)
                {
                    MText mtext = ent as MText;
                    Extents3d gm = mtext.GeometricExtents;
                    Point3d min = gm.MinPoint;
                    Point3d max = gm.MaxPoint;
                    ptLineShow = CAcadMath.GetCenterPt(min, max);
                }
                else if (ent is BlockReference)//图块的时候取插入点
                {
                    BlockReference blockRef = ent as BlockReference;
                    ptLineShow = blockRef.Position;
                }
                else if (ent is Curve)
                {
                    // Any Curve, such as a line, arc, circle or polyline, is reported by its start
                    // point, not by its midpoint or centre. Dimension is not a Curve, so the order
                    // of these two branches does not matter.
                    Curve line = ent as Curve;
                    ptLineShow = line.StartPoint;
                }
                else if (ent is Dimension)
                {
                    Dimension dim = ent as Dimension;
                    ptLineShow = dim.TextPosition;
                }
                else if (ent is Hatch)
                {
                    Hatch hatch = ent as Hatch;
                    // The hatch boundary is converted to polylines by hatchToPtArr, and the first
                    // polyline's start point is used. The list is cleared after use, and a null or
                    // empty result leaves the point at the origin, which hands the hatch to the
                    // extents fallback.
                    List<Polyline> lstpl = hatchToPtArr(ent);
                    if (lstpl != null)
                    {
                        if (lstpl.Count > 0)
                        {
                            ptLineShow = lstpl[0].StartPoint;
                        }
                        lstpl.Clear();
                    }
                }
                // This catches entity types with no branch above, and also results that genuinely
                // lie at the origin. It uses the XY midpoint of the bounding box and forces Z to
                // 0. For example, extents (2,4,1)–(6,8,3) give (4,6,0).
                if (ptLineShow.X == 0 && ptLineShow.Y == 0 && ptLineShow.Z == 0)
                {
                    Extents3d gm = ent.GeometricExtents;
                    ptLineShow = new Point3d((gm.MinPoint.X + gm.MaxPoint.X) / 2, (gm.MinPoint.Y + gm.MaxPoint.Y) / 2, 0);
                }
            }
            catch (System.Exception)
            {
                // If reading extents or any branch throws, the point computed so far is returned,
                // which may still be the origin, so callers cannot tell a failure from a real
                // origin point.
                return ptLineShow;
            }
            return ptLineShow;
        }
        /// <summary>
        /// 根据实体Id判断实体所处的图层
        /// </summary>
        /// <param name="objid">实体id</param>
        /// <returns></returns>
        public static string getLayByObjid(ObjectId objid)
        {
            // An empty string is returned when the id cannot be opened or does not refer to an
            // Entity, because the failed cast or GetObject call is swallowed by the empty catch.
            string layname = "";
            // The transaction is only read from and never committed; disposing it ends it without
            // changing the database.
            using (Transaction tr = CAcadDb.CurrentDB.TransactionManager.StartTransaction())
            {
                try
                {
                    Entity ent = (Entity)tr.GetObject(objid, OpenMode.ForRead);
                    layname = ent.Layer;
                    ent.Dispose();
                }
                catch (System.Exception)
                {
                }
            }
            return layname;
        }

        /// <summary>
        /// 判断实体是否已删除或为空
        /// </summary>
        /// <param name="objid"></param>
        /// <returns></returns>
        public static bool IsValueId(ObjectId objid)
        {
            // The result is true when the id is unusable, not when it is valid. The condition
            // reduces to IsEffectivelyErased || IsErased || IsNull. A live, non-null id returns
            // false.
            bool bRet = false;
            if (!(!objid.IsEffectivelyErased && !objid.IsErased) || objid.IsNull)
                bRet = true;
            return bRet;
        }
        
     
        /// <summary>
        /// 创建指引线
        /// </summary>
        /// <param name="pts">指引线的点</param>
        /// <param name="splBool">是否样条</param>
        /// <param name="scale">箭头大小</param>
        /// <param name="layname">指引线所在图层</param>
        /// <returns></returns>
        public static Leader CreLead(Point3dCollection pts, bool splBool, double scale, string layname)
        {
            // The leader is built in memory and gets its vertices, arrow size and layer before it
            // is added to model space.
            Leader lead = new Leader();
            lead.IsSplined = splBool;
            for (int i = 0; i < pts.Count; i++)
            {//绘制指引线
                // Each point is appended and then written again at the same index, so the vertices
                // follow the order of pts. The first point is where the leader starts.
                lead.AppendVertex(pts[i]);
                lead.SetVertexAt(i, pts[i]);
            }
            // Dimasz sets this leader's arrowhead size directly, as a per-object override of the
            // dimension style value.
            lead.Dimasz = scale;
            if (!string.IsNullOrEmpty(layname))
            {////将指引线置于指定图层，这里层要提前建好，否则会报错
                lead.Layer = layname;
            }
            // The leader is added to model space before it is returned, so the caller receives an
            // object that is already in the database.
            AddToModelSpace(lead);
            return lead;
        }

        /// <summary>
        /// 交互输入点
        /// </summary>
        /// <param name="strPrompt"></param>
        /// <returns></returns>
        public static Point3d GetPoint(string strPrompt)
        {
            // The caller's text is wrapped as "\n{0}: ", so it appears on a new command-line row
            // followed by a colon.
            PromptPointOptions options = new PromptPointOptions(string.Format("\n{0}: ", strPrompt));
            PromptPointResult result = CAcadDb.Editor.GetPoint(options);
            // Cancel, Escape or any other non-OK status shows a message and returns
            // Point3d.Origin. A caller therefore cannot tell a failed pick from a real pick at the
            // origin.
            if (result.Status != PromptStatus.OK)
            {
                CAcadDb.ShowMessage("\n选择点失败!");
                return Point3d.Origin;
            }
            return result.Value;
        }
        /// <summary>
        /// 设置指引线的点
        /// </summary>
        /// <param name="str"></param>
        /// <param name="opreatype"></param>
        /// <returns></returns>
        public static Point3dCollection getLeadPointc(string str, string opreatype)
        {
            // The collection comes back empty if either prompt is not OK. Otherwise it holds
            // exactly three points: the picked start, the bend point, and a computed end that
            // leaves room for the label text.
            Point3dCollection pts = new Point3dCollection();
            Document doc = Application.DocumentManager.MdiActiveDocument;//当前文档
            Database db = doc.Database;//当前数据库对象
            #region 交互获取点
            PromptPointResult ppr1;
            PromptPointOptions ppo1 = new PromptPointOptions("");
            ppo1.Message = "\n请输入点: ";
            ppr1 = doc.Editor.GetPoint(ppo1);
            // Value is read before the status is checked, but it is only used after the OK check
            // passes.
            Point3d p1 = ppr1.Value;
            if (ppr1.Status != PromptStatus.OK)
                return pts;           
            #endregion
            #region 交互获取点
            //基于某个点作为点来选择下一个点
            PromptPointResult ppr2;
            PromptPointOptions ppo2 = new PromptPointOptions("");
            ppo2.Message = "\n请输入点: ";
            // A base point makes the editor draw a rubber-band line from the first pick while the
            // second point is chosen.
            ppo2.UseBasePoint = true;
            ppo2.BasePoint = p1;
            ppr2 = doc.Editor.GetPoint(ppo2);
            Point3d p2 = ppr2.Value;
            if (ppr2.Status != PromptStatus.OK)
                return pts;
            string xlenstr = "";
            string ylenstr = "";
            double xlen = 0;
            // For "P" the label is assumed to be the coordinate pair of the first point, so the
            // horizontal run is sized from the longer of the two strings. For example, X=1234.5
            // and Y=12.25 give "X=1234.500" (10 chars) and "Y=12.250" (8 chars). That makes xlen =
            // 10 × DBTextHeight, which is 25 if the height were 2.5.
            if (opreatype == "P")//点操作
            {
                xlenstr = "X=" + p1.X.ToString("f3");
                ylenstr = "Y=" + p1.Y.ToString("f3");
                // When both strings have the same length the Y string is used, which gives the
                // same value.
                if (xlenstr.Length > ylenstr.Length)
                {
                    xlen = xlenstr.Length * CAcadDb.DBTextHeight;
                }
                else
                {
                    xlen = ylenstr.Length * CAcadDb.DBTextHeight;
                }
            }
            else
            {
                // For any other operation type the run is the length of str times the text height.
                // A null str would throw here.
                xlen = str.Length * CAcadDb.DBTextHeight;
            }

            Point3d ptLal = new Point3d();
            // The last segment runs horizontally away from the first point. For example, p1 (0,0)
            // and p2 (5,3) with xlen 25 give (30,3,0). When p2 is left of p1 or directly above it,
            // the segment runs left instead. Z is always forced to 0.
            if (p1.X < p2.X)
            {//向右放置标签
                ptLal = new Point3d(p2.X + xlen, p2.Y, 0);//获取的新点
            }
            else
            {
                ptLal = new Point3d(p2.X - xlen, p2.Y, 0);//获取的新点
            }
            // The order start, bend, end matches the vertex order CreLead appends, so the arrow
            // sits at p1.
            pts.Add(p1);//组装点
            pts.Add(p2);
            pts.Add(ptLal);
            #endregion
            return pts;
        }
        /// <summary>
        /// 设置指引线的点
        /// </summary>
        /// <param name="str"></param>
        /// <param name="opreatype"></param>
        /// <returns></returns>
        public static Point3dCollection getLeadPointc(string str, string opreatype,Point3d pp)
        {
            // This overload takes the first point from the caller instead of prompting, so only
            // the bend point is picked interactively. If that pick is cancelled, an empty
            // collection is returned. The width and direction rules are the same as in the
            // two-prompt version.
            Point3dCollection pts = new Point3dCollection();
            Point3d p1 = pp;
            Document doc = Application.DocumentManager.MdiActiveDocument;//当前文档
            Database db = doc.Database;//当前数据库对象
            #region 交互获取点
            PromptPointResult ppr2;
            PromptPointOptions ppo2 = new PromptPointOptions("");
            ppo2.Message = "\n请输入点: ";
            ppo2.UseBasePoint = true;
            ppo2.BasePoint = p1;
            ppr2 = doc.Editor.GetPoint(ppo2);
            Point3d p2 = ppr2.Value;
            if (ppr2.Status != PromptStatus.OK)
                return pts;
            string xlenstr = "";
            string ylenstr = "";
            double xlen = 0;
            // The "P" label width is measured from the caller's point pp, which becomes the
            // leader's start.
            if (opreatype == "P")//点操作
            {
                xlenstr = "X=" + p1.X.ToString("f3");
                ylenstr = "Y=" + p1.Y.ToString("f3");
                if (xlenstr.Length > ylenstr.Length)
                {
                    xlen = xlenstr.Length * CAcadDb.DBTextHeight;
                }
                else
                {
                    xlen = ylenstr.Length * CAcadDb.DBTextHeight;
                }
            }
            else
            {
                xlen = str.Length * CAcadDb.DBTextHeight;
            }
            Point3d ptLal = new Point3d();
            // A bend point with X equal to the start's X extends to the left, because only a
            // strictly greater X goes right.
            if (p1.X < p2.X)
            {//向右放置标签
                ptLal = new Point3d(p2.X + xlen, p2.Y, 0);//获取的新点
            }
            else
            {
                ptLal = new Point3d(p2.X - xlen, p2.Y, 0);//获取的新点
            }
            // The start point is always the caller's point, so the arrow lands on the supplied
            // location.
            pts.Add(p1);//组装点
            pts.Add(p2);
            pts.Add(ptLal);
            #endregion
            return pts;
        }
        /// <summary>
        /// 文字的居中插入
        /// </summary>
        /// <param name="textstr"></param>
        /// <param name="height"></param>
        /// <param name="rol"></param>
        /// <param name="pt"></param>
        /// <param name="layname"></param>
        /// <returns></returns>
        public static DBText CreatCentDBText(string textstr, double height,double rol,Point3d pt,string layname)
        {
            // SetDatabaseDefaults is not called, so properties not set below keep the values a new
            // DBText starts with.
            DBText cendbtext = new DBText();
            cendbtext.TextString = textstr;
            cendbtext.Height = height;
            cendbtext.Rotation = rol;
            // For any horizontal mode other than left, AutoCAD places the text by AlignmentPoint,
            // which is why the point goes there and Position is left unset.
            cendbtext.HorizontalMode = TextHorizontalMode.TextCenter;
            cendbtext.AlignmentPoint = pt;
            // A null or empty layer name leaves the layer property unassigned.
            if (layname != null && layname != "")
            {
                cendbtext.Layer = layname;
            }
            AddToModelSpace(cendbtext);
            return cendbtext;
        }

        /// <summary>
        ///作文本插入函数
        /// </summary>
        /// <param name="textstr">文本内容</param>
        /// <param name="height">文本高度</param>
        /// <param name="rol">文本旋转角度</param>
        /// <param name="pt">文本位置</param>
        /// <param name="layName">文本所在图层</param>
        /// <returns></returns>
        public static DBText CreatDBText(string textstr, double height, double rol, Point3d pt, string layName)
        {
            DBText dbtext = new DBText();
            // Default style, layer and similar properties are taken from the current database
            // first, so the explicit assignments below override them.
            dbtext.SetDatabaseDefaults();                                                        //获取当前绘图环境中的系统变量。
            dbtext.Position = pt;                                            //设置文本对象左下角的坐标位置，文本对象是以左下角开始排列的
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            // The width factor is fixed at 0.8 here and cannot be set by the caller.
            dbtext.WidthFactor = 0.8;
            if (layName != null && layName != "")
            {
                dbtext.Layer = layName;
            }
            AddToModelSpace(dbtext);
            return dbtext;
        }
        /// <summary>
        ///作文本插入函数
        /// </summary>
        /// <param name="textstr">文本内容</param>
        /// <param name="height">文本高度</param>
        /// <param name="rol">文本旋转角度</param>
        /// <param name="pt">文本位置</param>
        /// <param name="layName">文本所在图层</param>
        /// <returns></returns>
        public static DBText CreatDBText(string textstr, double height, double rol, Point3d pt, string layName, ObjectId id)
        {
            DBText dbtext = new DBText();
            dbtext.SetDatabaseDefaults();                                                        //获取当前绘图环境中的系统变量。
            dbtext.Position = pt;                                            //设置文本对象左下角的坐标位置，文本对象是以左下角开始排列的
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            dbtext.WidthFactor = 0.8;
            if (layName != null && layName != "")
            {
                dbtext.Layer = layName;
            }
            // The style is applied through SetTextStyle after layer and width are set, and before
            // the text enters model space.
            SetTextStyle(id, ref dbtext);
            AddToModelSpace(dbtext);
            return dbtext;
        }
        /// <summary>
        ///作文本插入函数
        /// </summary>
        /// <param name="textstr">文本内容</param>
        /// <param name="height">文本高度</param>
        /// <param name="rol">文本旋转角度</param>
        /// <param name="pt">文本位置</param>
        /// <param name="layName">文本所在图层</param>
        /// <returns></returns>
        public static DBText CreatDBTextS(string textstr, double height, double rol, Point3d pt, string layName, ObjectId id,int clorindex)
        {
            DBText dbtext = new DBText();
            dbtext.SetDatabaseDefaults();                                                        //获取当前绘图环境中的系统变量。
            dbtext.Position = pt;                                            //设置文本对象左下角的坐标位置，文本对象是以左下角开始排列的
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            dbtext.WidthFactor = 0.8;
            if (layName != null && layName != "")
            {
                dbtext.Layer = layName;
            }
            // ColorIndex takes an AutoCAD Color Index value and overrides the colour the text
            // would otherwise take.
            dbtext.ColorIndex = clorindex;
            // Layer and colour are both assigned before the style is applied and before the text
            // is added.
            SetTextStyle(id, ref dbtext);
            AddToModelSpace(dbtext);
            return dbtext;
        }
        /// <summary>
        /// 文字的居中插入
        /// </summary>
        /// <param name="textstr"></param>
        /// <param name="height"></param>
        /// <param name="rol"></param>
        /// <param name="pt"></param>
        /// <param name="layName"></param>
        /// <returns></returns>
        public static DBText CreatDBTextCen(string textstr, double height, double rol, Point3d pt, string layName)
        {
            // This is the centred variant without a style id: it sets no style, and
            // SetDatabaseDefaults is not called.
            DBText dbtext = new DBText();
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            dbtext.HorizontalMode = TextHorizontalMode.TextCenter;
            dbtext.AlignmentPoint = pt;                                            //设置实体文字居中
            if (layName != null && layName != "")
            {
                dbtext.Layer = layName;
            }
            AddToModelSpace(dbtext);
            return dbtext;
        }
        /// <summary>
        ///文字的居中插入
        /// </summary>
        /// <param name="textstr"></param>
        /// <param name="height"></param>
        /// <param name="rol"></param>
        /// <param name="pt"></param>
        /// <param name="layName"></param>
        /// <returns></returns>
        public static DBText CreatDBTextCen(string textstr, double height, double rol, Point3d pt, string layName,ObjectId id)
        {
            DBText dbtext = new DBText();
            // Only this overload trims the text, so leading and trailing spaces are dropped before
            // centring.
            dbtext.TextString = textstr.Trim();                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            dbtext.HorizontalMode = TextHorizontalMode.TextCenter;
            dbtext.AlignmentPoint = pt;                                                         //设置实体文字居中
            if (layName != null && layName != "")
            {
                dbtext.Layer = layName;
            }
            // SetTextStyle receives the DBText by ref after its position is set, so any
            // replacement it makes becomes the object that is added and returned.
            SetTextStyle(id,ref dbtext);
            AddToModelSpace(dbtext);
            return dbtext;
        }
        /// <summary>
        ///文字的居中插入
        /// </summary>
        /// <param name="textstr"></param>
        /// <param name="height"></param>
        /// <param name="rol"></param>
        /// <param name="pt"></param>
        /// <param name="layName"></param>
        /// <returns></returns>
        public static DBText CreatDBTextCenS(string textstr, double height, double rol, Point3d pt, string layName, ObjectId id, int clorindex)
        {
            DBText dbtext = new DBText();
            // This variant combines centring, style and an explicit colour index, in the same
            // order as CreatDBTextS.
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            dbtext.HorizontalMode = TextHorizontalMode.TextCenter;
            dbtext.AlignmentPoint = pt;                                                         //设置实体文字居中
            if (layName != null && layName != "")
            {
                dbtext.Layer = layName;
            }
            dbtext.ColorIndex = clorindex;
            SetTextStyle(id, ref dbtext);
            AddToModelSpace(dbtext);
            return dbtext;
        }
        /// <summary>
        ///文字的左对齐插入
        /// </summary>
        /// <param name="textstr"></param>
        /// <param name="height"></param>
        /// <param name="rol"></param>
        /// <param name="pt"></param>
        /// <param name="layName"></param>
        /// <returns></returns>
        public static ObjectId CreatDBTextCenSEX(string textstr, double height, double rol, Point3d pt, string layName, ObjectId id, int clorindex)
        {
            DBText dbtext = new DBText();
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            // Left mode positions the text by Position, not AlignmentPoint, so Position is the
            // property set here.
            dbtext.HorizontalMode = TextHorizontalMode.TextLeft;
            dbtext.Position = pt;                                                         //设置文本位置
            if (layName != null && layName != "")
            {
                dbtext.Layer = layName;
            }
            dbtext.ColorIndex = clorindex;
            SetTextStyle(id, ref dbtext);
            // This is the only creation method that returns the new ObjectId from AddToModelSpace
            // instead of the DBText object.
            return AddToModelSpace(dbtext);
        }

        /// <summary>
        /// 更改宽度
        /// </summary>
        /// <param name="textstr"></param>
        /// <param name="height"></param>
        /// <param name="rol"></param>
        /// <param name="pt"></param>
        /// <param name="layName"></param>
        /// <returns></returns>
        public static DBText CreatDBTextCenW(string textstr, double sca, double height, double rol, Point3d pt, string layName, ObjectId id)
        {
            // Note the parameter order: the width factor sca comes before height, unlike the other
            // creation methods.
            DBText dbtext = new DBText();
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            // The width factor comes from the caller instead of the fixed 0.8 used by CreatDBText.
            dbtext.WidthFactor = sca;
            dbtext.HorizontalMode = TextHorizontalMode.TextCenter;
            dbtext.AlignmentPoint = pt;                                                         //设置实体文字居中
            if (layName != null && layName != "")
            {
                dbtext.Layer = layName;
            }
            SetTextStyle(id, ref dbtext);
            AddToModelSpace(dbtext);
            return dbtext;
        }
        /// <summary>
        /// 作文本插入函数
        /// </summary>
        /// <param name="textstr"></param>
        /// <param name="height"></param>
        /// <param name="rol"></param>
        /// <param name="pt"></param>
        /// <param name="layName"></param>
        /// <returns></returns>
        public static DBText CreatDBTextCenW(string textstr, double sca, double height, double rol, Point3d pt, string layName)
        {
            // This is the same as the styled overload but without SetTextStyle.
            DBText dbtext = new DBText();
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            dbtext.WidthFactor = sca;
            dbtext.HorizontalMode = TextHorizontalMode.TextCenter;
            dbtext.AlignmentPoint = pt;                                                         //设置实体文字居中
            if (layName != null && layName != "")
            {
                dbtext.Layer = layName;
            }
            AddToModelSpace(dbtext);
            return dbtext;
        }
        /// <summary>
        /// 作文本插入函数
        /// </summary>
        /// <param name="textstr"></param>
        /// <param name="height"></param>
        /// <param name="rol"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static DBText CreatDBText(string textstr, double height, double rol, Point3d pt)
        {
            // No layer is assigned and SetDatabaseDefaults is not called. The text is centred on
            // pt via AlignmentPoint.
            DBText dbtext = new DBText();
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            dbtext.HorizontalMode = TextHorizontalMode.TextCenter;
            dbtext.AlignmentPoint = pt;                                                         //设置实体文字居中
            AddToModelSpace(dbtext);
            return dbtext;
        }
        /// <summary>
        /// 创建文本对象（不加入模型空间）
        /// </summary>
        /// <param name="textstr"></param>
        /// <param name="height"></param>
        /// <param name="rol"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static DBText CreatDBTextll(string textstr, double height, double rol, Point3d pt)
        {
            // The text is never added to a database here, so the caller owns it and must add it
            // somewhere or dispose of it.
            DBText dbtext = new DBText();
            dbtext.TextString = textstr;                                                       //设置文本对象的字符串内容
            dbtext.Height = height;                                                          //设置文本高度
            dbtext.Rotation = rol;                                                          //设置文本对象旋转角度
            // Justify MiddleCenter sets both horizontal and vertical alignment. Setting
            // HorizontalMode afterwards keeps TextCenter horizontally, and both anchor points are
            // set to pt so the text is placed the same way whichever one AutoCAD uses.
            dbtext.Justify = AttachmentPoint.MiddleCenter;
            dbtext.HorizontalMode = TextHorizontalMode.TextCenter;
            dbtext.Position = pt;
            dbtext.AlignmentPoint = pt;                                                         //设置实体文字居中
            return dbtext;
        }

        //设置实体颜色值
        /// <summary>
        /// 设置实体颜色值
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="id">实体ID</param>
        /// <param name="iColorIndex">颜色值</param>
        /// <returns></returns>
        public static bool setEntColor(Document doc, ObjectId id, int iColorIndex)
        {
            // Erased or null ids return false before any document work begins. Other failures
            // throw instead of returning false.
            if (id.IsErased || id.IsNull)
                return false;

            // Passing null for doc targets the active document.
            if (doc == null)
                doc = Application.DocumentManager.MdiActiveDocument;

            Database db = doc.Database;
            Entity ent;

            // Locking the document allows the write even when the call comes from outside a
            // command context, such as a modeless dialog.
            using (DocumentLock doclock = doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // An id that is not an Entity throws an InvalidCastException, which is not
                    // caught. The transaction is then disposed without commit, so nothing changes.
                    ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                    ent.ColorIndex = iColorIndex;
                    // Without Commit, disposing the transaction would roll back the colour change.
                    tr.Commit();
                }
            }
            return true;
        }
        ///<summary>
        /// 设置实体颜色值
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="id">实体ID</param>
        /// <param name="iColor">颜色值</param>
        /// <returns></returns>
        public static bool setEntColor(Document doc, ObjectId id, Color iColor)
        {
            // This overload matches the colour-index version but takes a Color object, which can
            // also express true colours or ByLayer and ByBlock.
            if (id.IsErased || id.IsNull)
                return false;

            if (doc == null)
                doc = Application.DocumentManager.MdiActiveDocument;

            Database db = doc.Database;
            Entity ent;

            using (DocumentLock doclock = doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                    // Assigning Color replaces any colour index set earlier on the entity.
                    ent.Color = iColor;
                    tr.Commit();
                }
            }
            return true;
        }
        /// <summary>
        /// 将线变成点
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="id"></param>
        /// <param name="ptArr"></param>
        /// <param name="bugArr"></param>
        /// <returns></returns>
        public static bool CrueToPtArr(Document doc, ObjectId id, ref Point3dCollection ptArr, ref DoubleCollection bugArr)
        {
            // The curve is first converted to a Polyline by CrueToPl. If that conversion gives
            // null, the method returns false without touching ptArr or bugArr.
            Polyline pl = CrueToPl(doc, id);
            if (pl == null)
                return false;

            // expPline fills the ref collections from the polyline, and its result becomes this
            // method's return value.
            return expPline(pl, ref ptArr, ref bugArr);
        }
        /// <summary>
        /// 将线变成点
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ent"></param>
        /// <param name="ptArr"></param>
        /// <param name="bugArr"></param>
        /// <returns></returns>
        public static bool CrueToPtArr(Document doc, Entity ent, ref Point3dCollection ptArr, ref DoubleCollection bugArr)
        {
            // This overload takes an Entity directly instead of an id. The flow is the same:
            // convert, stop with false on null, then fill the arrays through expPline.
            Polyline pl = CrueToPl(doc, ent);
            if (pl == null)
                return false;

            return expPline(pl, ref ptArr, ref bugArr);
        }

    }
}
