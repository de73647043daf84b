/*
 * Lets the user draw a polyline by picking points, switching between straight and tangent arc
 * segments, undoing the last vertex, closing or ending. Sampler reads each point or keyword and
 * records it in m_EndPoint and m_Status. WorldDraw previews a pending arc on the two-vertex helper
 * m_CurrPolyLine. Update then applies the recorded status to the real polyline and moves
 * m_StartPoint, m_StartVector and m_Count forward. Once m_PolyLine holds the id of a database
 * polyline, later Add, Undo and End steps open it through GetObject, which needs an active
 * transaction.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace AcEdPublicDll
{
    /// <summary>
    /// Derives from DrawJig, so the jig supplies its own preview through WorldDraw instead of
    /// dragging an entity.
    /// </summary>
    public class PolyLineJig : DrawJig //交互创建AcDbPolyline 多线段;
    {
        /// <summary>
        /// Outcome of the last Sampler call; Update acts on Add, Close, End and Undo, and returns
        /// null for Keyword and Finish.
        /// </summary>
        public enum PolyLineJigStatus
        {
            Add,  //增加线条
            Keyword,//切换直线/圆弧
            Undo, //返回上一步
            Finish,  //多段线被创建
            Close, //闭合多段线
            End,  //结束
        }
        /// <summary>
        /// Set by the Close keyword; Update then marks the returned polyline closed.
        /// </summary>
        public bool PLisClosed = false;
        /// <summary>
        /// Id of the database polyline being built; Undo resets it to Null when it erases the last
        /// remaining vertex.
        /// </summary>
        public ObjectId m_PolyLine = ObjectId.Null; //绘制的多段线
        public Point3d m_StartPoint = Point3d.Origin;//曲线的起始点坐标值，在此对象中一般为鼠标指定的点
        public Point3d m_FirstPoint;//曲线的第一个点坐标值
        public Point3d m_EndPoint; //曲线的终点坐标值，在此对象中一般为鼠标指定的点
        public Vector3d m_StartVector = Vector3d.XAxis;//起始点的一阶导数矢量
        /// <summary>
        /// Vertex 0 tracks the last committed point and vertex 1 the cursor, while segment 0
        /// carries the arc bulge.
        /// </summary>
        public Polyline m_CurrPolyLine;   //辅助的多段线
        public bool m_IsLine = true; //交替绘制直线和圆弧，当m_IsLine==true：直线,当m_IsLine==false：圆弧
        /// <summary>
        /// Index of the last committed vertex, so the real polyline holds m_Count + 1 vertices.
        /// </summary>
        public int m_Count = -1;  //第几段
        public PolyLineJigStatus m_Status = PolyLineJigStatus.Add; //记录当前绘制状态
        public PolyLineJig(double width)
        {

            //多线段第一个点不显示，而是作为直线绘制的起始点
            m_CurrPolyLine = new Polyline();
            // Both calls insert at index 0, leaving two coincident vertices that WorldDraw later
            // moves apart.
            m_CurrPolyLine.AddVertexAt(0, m_StartPoint.Convert2d(new Plane()), 0, 0, 0);
            m_CurrPolyLine.AddVertexAt(0, m_StartPoint.Convert2d(new Plane()), 0, 0, 0);
        }
        public PolyLineJig(double width,Point3d sPt)//插入点
        {
            m_CurrPolyLine = new Polyline();
            m_CurrPolyLine.AddVertexAt(0, sPt.Convert2d(new Plane()), 0, 0, 0);
            m_CurrPolyLine.AddVertexAt(0, sPt.Convert2d(new Plane()), 0, 0, 0);
            // Counts the insertion point as the first vertex, so the first prompt already asks for
            // the next point with a rubber band from sPt.
            m_Count++;
            m_StartPoint = sPt;
            m_FirstPoint = sPt;
        }

        public PolyLineJigStatus JigStatus
        {
            get { return m_Status; }
            set { m_Status = value; }
        }
        public Point3d StartPoint { get { return m_StartPoint; } }

        public Point3d EndPoint { get { return m_EndPoint; } }

        /// <summary>
        /// Only arcs are previewed here; a straight segment needs no drawing because the
        /// rubber-band cursor set in Sampler already shows it. Before the first point nothing is
        /// drawn.
        /// </summary>
        protected override bool WorldDraw(WorldDraw draw)
        {
            if (m_Count > -1)
            {
                double bulge = GetBugle();//新添加的线段
                if (bulge != 0.0)
                {
                    m_CurrPolyLine.SetBulgeAt(0, GetBugle());
                    m_CurrPolyLine.SetPointAt(1, m_EndPoint.Convert2d(new Plane()));
                    return draw.Geometry.Draw(m_CurrPolyLine);
                }
            }
            return true;
        }

        /// <summary>
        /// In arc mode the segment leaves tangent to m_StartVector. The tangent-chord angle theta
        /// is half the included angle, and a bulge is the tangent of a quarter of it, hence
        /// tan(theta/2). Example: tangent along X and end point at (1,1) from the start gives theta
        /// = π/4 and bulge = tan(π/8) ≈ 0.414, a quarter circle turning left.
        /// </summary>
        private double GetBugle()
        {
            if (m_IsLine)
                return 0.0; //直线的bulge值是0.0
            
            Plane pl = new Plane();//xy平面
            double theta = (m_EndPoint - m_StartPoint).AngleOnPlane(pl);
            theta -= m_StartVector.AngleOnPlane(pl);
            return Math.Tan(theta * 0.5);
        }

        //得到当前绘制的多段线 
        public Polyline Update(int iColorIndex, double width)
        {
            // Returns the opened database polyline, a new in-memory one while m_PolyLine is Null,
            // or null for Undo and the other statuses.
            Polyline pl = new Polyline();
            switch (m_Status)
            {
                case PolyLineJigStatus.Add:
                case PolyLineJigStatus.Close:
                    if (m_Count >= 0 && m_PolyLine.IsNull == false)
                    {
                        // The bulge set here belongs to the segment leaving the last committed
                        // vertex, which the new end point now finishes.
                        pl = (Polyline)m_PolyLine.GetObject(OpenMode.ForWrite);//得到当前图形
                        pl.SetBulgeAt(m_Count, GetBugle());
                    }
                    else if (m_Count >= 0 && m_PolyLine.IsNull == true)
                    {
                        // Path after the point-taking constructor: m_Count is already 0 but no
                        // polyline exists, so the insertion point becomes vertex 0 of a new one.
                        pl.AddVertexAt(m_Count, m_StartPoint.Convert2d(new Plane()), GetBugle(), 0, 0);
                        pl.SetBulgeAt(m_Count, GetBugle());
                    }
                    else if (m_Count == -1)//第一个点不显示
                    {
                        // First pick with the width-only constructor: the point is remembered as
                        // the close target and becomes vertex 0 below.
                        pl = new Polyline();
                        m_FirstPoint = m_EndPoint;
                    }
                    m_Count++;
                    // m_Count was just advanced, so the end point is appended after the last
                    // vertex.
                    pl.AddVertexAt(m_Count, m_EndPoint.Convert2d(new Plane()), GetBugle(), 0, 0);
                    m_StartPoint = m_EndPoint;
                    //刷新辅助多线段第一个点
                    m_CurrPolyLine.SetPointAt(0, m_StartPoint.Convert2d(new Plane()));
                    try
                    {
                        // The derivative at EndParam is the direction leaving the new last vertex,
                        // so a following arc continues tangent to this segment; any exception
                        // falls back to the X axis.
                        m_StartVector = pl.GetFirstDerivative(pl.EndParam);
                    }
                    catch
                    {
                        m_StartVector = Vector3d.XAxis;
                    }

                   
                    // For Close, Sampler set m_EndPoint to m_FirstPoint, so the vertex just
                    // appended lies on the first point before the flag is set.
                    if (PLisClosed)//如果是闭合线，返回闭合线;
                    {
                        pl.Closed = true;
                    }
                    return pl;
                // End changes nothing; it returns the database polyline when one exists, or the
                // empty new one.
                case PolyLineJigStatus.End:
                    if(m_PolyLine!=ObjectId.Null)
                        pl = (Polyline)m_PolyLine.GetObject(OpenMode.ForWrite);
                    return pl;
                case PolyLineJigStatus.Undo:
                    // Opened without a Null check, so Undo relies on m_PolyLine holding a
                    // polyline.
                    pl = (Polyline)m_PolyLine.GetObject(OpenMode.ForWrite);//得到当前图形
                    // With only vertex 0 left, the whole entity is erased and the id cleared
                    // rather than leaving an empty polyline.
                    if (m_Count == 0)
                    {
                        pl.Erase(true);
                        m_PolyLine = ObjectId.Null;
                    }
                    else
                    {
                        pl.RemoveVertexAt(m_Count);
                        m_StartPoint = pl.EndPoint;
                        m_CurrPolyLine.SetPointAt(0, m_StartPoint.Convert2d(new Plane()));
                    }
                    // Keeps m_Count equal to the new last index; after an erase it drops to -1 and
                    // the next prompt asks for a first point again.
                    m_Count--;
                    if (m_Count > -1)
                    {
                        m_StartPoint = pl.GetPoint3dAt(m_Count);
                    }
                    try
                    {
                        m_StartVector = pl.GetFirstDerivative(pl.EndParam);
                    }
                    catch
                    {
                        m_StartVector = Vector3d.XAxis;
                    }
                    break ;
            }
            // Reached after Undo and for Keyword or Finish, which leave the polyline untouched.
            return null;
        }
        //设置提示信息
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {


            // An empty Enter is accepted and reported as None, which is handled like End below.
            JigPromptPointOptions option = new JigPromptPointOptions();
            //输入标准操作
            option.UserInputControls = (UserInputControls.NullResponseAccepted | UserInputControls.NoZeroResponseAccepted | UserInputControls.NoNegativeResponseAccepted | UserInputControls.Accept3dCoordinates);
            PromptPointResult per;
            //如果没有点，提示用户指定第一个点
            switch (m_Count)
            {
                // No base point before the first pick, so the cursor shows no rubber band.
                case -1:
                    option.Message = "\n指定第一点:";
                    break;
                case 0:  //如果有一个点，提供修饰词
                case 1:
                    {
                        //本函数中没有指定option.UseBasePoint，那么下一次的UpdatePolyline将会获取一个空的m_StartPoint值
                        //因此要在这里指定一下起始点作为用户指定的第一个点
                        option.Cursor = CursorType.RubberBand;
                        option.Message = "\n指定下一个点:";
                        if (m_IsLine)
                            option.Keywords.Add("Arc", "Arc", "圆弧(A)");
                        else
                            option.Keywords.Add("Line", "Line", "直线(L)");
                        option.Keywords.Add("Undo", "Undo", "放弃(U)");
                        option.Keywords.Add("End", "End", "结束(E)");
                        //要指定起始坐标值，否则多段线的第一段绘制不是橡皮筋效果
                        option.UseBasePoint = true;
                        option.BasePoint = m_StartPoint;
                    }
                    break;
                // Close is offered only once m_Count reaches 2, that is when three vertices exist.
                default://如果大于一个点，提供修饰词
                    {
                        option.Cursor = CursorType.RubberBand;
                        option.Message = "\n指定下一个点:";
                        if (m_IsLine) option.Keywords.Add("Arc", "Arc", "圆弧(A)"); else option.Keywords.Add("Line", "Line", "直线(L)");
                        option.Keywords.Add("Close", "Close", "闭合(C)");
                        option.Keywords.Add("Undo", "Undo", "放弃(U)");
                        option.Keywords.Add("End", "End", "结束(E)");
                        option.UseBasePoint = true;
                        option.BasePoint = m_StartPoint;
                    }
                    break;
            }
            per = prompts.AcquirePoint(option);
            // Reset before reading the result, so a picked point always means Add.
            m_Status = PolyLineJigStatus.Add;
            switch (per.Status)
            {
                case PromptStatus.Keyword:
                    {
                        switch (per.StringResult)
                        {
                            case "Arc":
                            case "Line":
                                //切换直线/圆弧
                                m_IsLine = !m_IsLine;
                                m_Status = PolyLineJigStatus.Keyword;
                                return SamplerStatus.OK;
                            case "Add"://增加线段；
                                m_Status = PolyLineJigStatus.Add;
                                return SamplerStatus.OK;
                            case "Undo"://撤销上一步
                                m_Status = PolyLineJigStatus.Undo;
                                return SamplerStatus.OK;
                            case "Close"://闭合多段线
                                // The closing segment runs from the last vertex back to the first
                                // picked point in the current line or arc mode.
                                m_EndPoint = m_FirstPoint;
                                PLisClosed = true;
                                m_Status = PolyLineJigStatus.Close;
                                // Close and End both return Cancel, so only m_Status tells them
                                // apart.
                                return SamplerStatus.Cancel;
                            case "End":
                                m_Status = PolyLineJigStatus.End;
                                return SamplerStatus.Cancel;
                        }
                    }
                    break;
                // Escape and an empty Enter both finish drawing without adding a point.
                case PromptStatus.Cancel://回车结束
                case PromptStatus.None:
                    m_Status = PolyLineJigStatus.End;
                    return SamplerStatus.Cancel;
                default://当前坐标值与上次不相同时，更新。否则保持上一次结果
                    {
                        Point3d pt = per.Value;
                        // Returning NoChange for an unchanged point skips a redundant redraw.
                        if (pt != m_EndPoint)
                        {
                            m_EndPoint = pt;
                        }
                        else //点相等时不刷新；
                        {
                            return SamplerStatus.NoChange;
                        }
                    }
                    break;
            }
            // Also reached for an unmatched keyword, which leaves m_Status as Add.
            return SamplerStatus.OK;
        }
       
    }
}
