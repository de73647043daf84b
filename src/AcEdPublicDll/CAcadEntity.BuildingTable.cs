/*
 * Fills a fixed-layout drawing table with text from three DataTables, and turns arcs and hatches
 * into point sets or polylines. Each table method works from the insertion point pt. It builds a
 * list of anchor points in a set order and a list of strings in the same order, then pairs them by
 * index and passes each pair to the text helpers on layer laymemo. The header reads row 0 of
 * dtroll and dt_T_1, while the detail grid takes one 13-cell line per row of dt_T_F1. The two
 * overloads that take an ObjectId pass it on to the text helpers and draw the last header string
 * as a wrapped MText.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System.Data;
namespace AcEdPublicDll
{
    /// <summary>
    /// 实体操作
    /// </summary>
    public partial class CAcadEntity
    {        
        #region ATTRIBUATE
        /// <summary>
        /// Draws the table with no ObjectId and returns true whether or not anything was drawn.
        /// dtroll must hold at least one row, because its row 0 is read without a check. The header
        /// strings and anchor points are 18 each and are paired by index, so a new field needs a
        /// point inserted at the same position in lspt.
        /// </summary>
        public static bool JZ(Point3d pt, string laymemo,DataTable dtroll, DataTable dt_T_1,DataTable dt_T_F1)
        {
            // Both dt_T_1 and dt_T_F1 need rows; if either is empty, nothing is drawn and only a
            // message is shown.
            if (dt_T_1.Rows.Count > 0&&dt_T_F1.Rows.Count>0)
            {
                #region 起草人，填图日期，审核修改
                List<double> lsX = new List<double>();
                List<double> lsY = new List<double>();
                List<Point3d> lspt = new List<Point3d>();
                //第一行两列
                for (int i = 0; i < 2; i++)
                {
                    // Two header columns, at pt.X+7458.42155 and pt.X+20738.4286 (7458.42155 +
                    // 13280.00705).
                    lsX.Add(pt.X + 7458.42155+i*13280.00705);
                }
                for (int i = 0; i <= 5; i++)
                {
                    // Header rows step down by 900 from pt.Y-3780.2247, so row 4 lies at
                    // pt.Y-7380.2247.
                    lsY.Add(pt.Y - 3780.2247- i*900);
                }
                // Row-major order puts the point for row j, column k at index 2*j+k. lspt[0] and
                // lspt[1] are row 0 left and right, and lspt[9] is row 4 right; these ten points
                // take lstext[0] to lstext[9].
                for (int j = 0; j < 5; j++)
                {
                    for (int k = 0; k < 2; k++)
                    {
                        Point3d pt1 = new Point3d(lsX[k],lsY[j],0);
                        lspt.Add(pt1);
                    }    
                }
                //姓名
                Point3d pt2 = new Point3d(pt.X+4190.7261 , pt.Y - 8280, 0);
                Point3d pt3 = new Point3d(pt.X +10729.7856, pt.Y - 8280, 0);
                // Reuses the right header column X, lsX[1].
                Point3d pt4 = new Point3d(lsX[1], pt.Y - 8280, 0);

                // These become indices 10 to 12 and take OverGroundLayer, UnderGroundLayer and
                // ConsmationType.
                lspt.Add(pt2);
                lspt.Add(pt3);
                lspt.Add(pt4);         
                //日期（三个）
                Point3d pt5 = new Point3d(pt.X + 6741.717, pt.Y - 30453.3146, 0);
                Point3d pt6 = new Point3d(pt.X + 6741.717, pt.Y - 31399.8145, 0);
                Point3d pt7 = new Point3d(pt.X + 13689.9142, pt.Y - 30950.2247, 0);
                Point3d pt8 = new Point3d(pt.X + 20738.4286, pt.Y - 31150.2247, 0);
                Point3d pt9 = new Point3d(pt.X + 2739.9211, pt.Y - 32183.4303, 0);
                // Indices 13 to 17: UpfloorPark, GaragePark, DownfloorPark and TotalPark land on
                // pt5 to pt8, and Remark on pt9.
                lspt.Add(pt5);
                lspt.Add(pt6);
                lspt.Add(pt7);
                lspt.Add(pt8);

                lspt.Add(pt9);
                #endregion
                List<double> lsX1 = new List<double>();
                List<double> lsY1 = new List<double>();
                List<Point3d> lspt1 = new List<Point3d>();
                List<string> lstext = new List<string>();
                #region 卷号 登记日期 项目名称
                // RollID is trimmed; the other fields are used as their ToString text, so a DBNull
                // value shows as an empty string.
                lstext.Add(dtroll.Rows[0]["RollID"].ToString().Trim());
                lstext.Add(dtroll.Rows[0]["OpYear"].ToString());
                lstext.Add(dtroll.Rows[0]["ComName"].ToString());
                //第一行文字
                lstext.Add(dt_T_1.Rows[0]["TotalArea"].ToString());
                lstext.Add(dt_T_1.Rows[0]["Project"].ToString());
                lstext.Add(dt_T_1.Rows[0]["TotalMapTarget"].ToString());
                lstext.Add(dt_T_1.Rows[0]["FrameKind"].ToString());
                lstext.Add(dt_T_1.Rows[0]["Height"].ToString());
                lstext.Add(dt_T_1.Rows[0]["ConstructKind"].ToString());
                lstext.Add(dt_T_1.Rows[0]["ProjectKind"].ToString());
                
                lstext.Add(dt_T_1.Rows[0]["OverGroundLayer"].ToString());
                lstext.Add(dt_T_1.Rows[0]["UnderGroundLayer"].ToString());
                lstext.Add(dt_T_1.Rows[0]["ConsmationType"].ToString());
                lstext.Add(dt_T_1.Rows[0]["UpfloorPark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["GaragePark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["DownfloorPark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["TotalPark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["Remark"].ToString());
 
                // lstext and lspt both hold 18 entries here. Each string is drawn at the point
                // with the same index by CreatDBTextCen, with 400 and 0 as its numeric arguments,
                // on layer laymemo.
                for (int j = 0; j < lstext.Count; j++)
                {
                    CreatDBTextCen(lstext[j], 400, 0, lspt[j], laymemo);
                }
                #endregion
                #region 详细内容文字
                // Builds 13 detail column X values, each half a cell width past its cell's left
                // edge, from a grid edge at pt.X+739.8737. Cells 0-3 are 2000 wide (X +1739.8737
                // to +7739.8737), cells 4-9 are 1650 wide from +8000 (first at +9564.8737), and
                // cells 10-12 are 2000 wide from +17900 (+19639.8737 to +23639.8737). The lone if
                // and the if/else-if never both match, so exactly one value is added per i.
                for (int i = 0; i < 13; i++)
                {
                    if (i <4)
                    {
                        lsX1.Add(pt.X + 739.8737 + 1000 + i * 2000);
                    }
                    if (i > 3 && i < 10)
                    {
                        lsX1.Add(pt.X + 739.8737 + 8000 + 825 + (i - 4) * 1650);
                    }
                    else if (i >= 10)
                    {
                        lsX1.Add(pt.X + 739.8737 + 8000 + 9900 + 1000 + (i - 10) * 2000);
                    }
                }
                // One Y per detail row, 900 apart from pt.Y-11908.1988; for example row i=2 sits
                // at pt.Y-13708.1988.
                for (int i = 0; i < dt_T_F1.Rows.Count; i++)
                {
                    lsY1.Add(pt.Y - 11908.1988 - i * 900);
                }
                // Row-major grid: the cell for row j, column k is lspt1[13*j+k], the same order in
                // which strings are appended below.
                for (int j = 0; j < dt_T_F1.Rows.Count; j++)
                {
                    for (int k = 0; k < 13; k++)
                    {
                        Point3d pt1 = new Point3d(lsX1[k], lsY1[j], 0);
                        lspt1.Add(pt1);
                    }
                }
                List<string> lstext1 = new List<string>();
                if (dt_T_F1.Rows.Count > 0)
                {
                    // Exactly 13 strings per row, in the same column order as lsX1, which keeps
                    // lstext1.Count equal to lspt1.Count.
                    for (int i = 0; i < dt_T_F1.Rows.Count; i++)
                    {
                        lstext1.Add(dt_T_F1.Rows[i]["LayerCount"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["HourseArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["HotalHourseArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["HourseOtherArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["FrontArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["GarageArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["OtherArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["FrontAreaDown"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["GarageAreaDown"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["OtherAreaDown"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["UpCapacityArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["DownCapacityArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["TotalConArea"].ToString());

                    }
                }
                // Detail text goes through CreatDBTextCenW with 0.6 as lowwidth, followed by 400
                // and 0.
                for (int s = 0; s < lstext1.Count; s++)
                {
                    double lowwidth = 0.6;
                    CreatDBTextCenW(lstext1[s],lowwidth, 400, 0, lspt1[s], laymemo);
                }             
                #endregion
            }
            else
            {
                // Reports that the project details are empty. The method still returns true, so
                // the result does not show that nothing was drawn.
                CAcadDb.ShowMessage("\n项目详细内容为空!");      
            }         
            return true;
        }
        /// <summary>
        /// Same layout as the first JZ with a different header. The second string is today's date
        /// instead of OpYear, four more area fields follow the parking counts, and Remark is drawn
        /// as a wrapped MText. id goes to every text helper and to SetTextStyle. Header text uses
        /// 350; detail text uses 300 with 0.9 as lowwidth.
        /// </summary>
        public static bool JZJSDT(Point3d pt, string laymemo, DataTable dtroll, DataTable dt_T_1, DataTable dt_T_F1,ObjectId id)
        {
            if (dt_T_1.Rows.Count > 0 && dt_T_F1.Rows.Count > 0)
            {
                #region 起草人，填图日期，审核修改
                // The ten-point header grid and the name row are built exactly as in the first JZ.
                List<double> lsX = new List<double>();
                List<double> lsY = new List<double>();
                List<Point3d> lspt = new List<Point3d>();
                //第一行两列
                for (int i = 0; i < 2; i++)
                {
                    lsX.Add(pt.X + 7458.42155 + i * 13280.00705);
                }
                for (int i = 0; i <= 5; i++)
                {
                    lsY.Add(pt.Y - 3780.2247 - i * 900);
                }
                for (int j = 0; j < 5; j++)
                {
                    for (int k = 0; k < 2; k++)
                    {
                        Point3d pt1 = new Point3d(lsX[k], lsY[j], 0);
                        lspt.Add(pt1);
                    }
                }
                //姓名
                Point3d pt2 = new Point3d(pt.X + 4190.7261, pt.Y - 8280, 0);
                Point3d pt3 = new Point3d(pt.X + 10729.7856, pt.Y - 8280, 0);
                Point3d pt4 = new Point3d(lsX[1], pt.Y - 8280, 0);

                lspt.Add(pt2);
                lspt.Add(pt3);
                lspt.Add(pt4);
                //日期（三个）
                Point3d pt5 = new Point3d(pt.X + 6741.717, pt.Y - 28840, 0);
                Point3d pt6 = new Point3d(pt.X + 6741.717, pt.Y - 29757, 0);
                Point3d pt7 = new Point3d(pt.X + 13689.9142, pt.Y - 29224, 0);
                Point3d pt8 = new Point3d(pt.X + 20738.4286, pt.Y - 29224, 0);
                Point3d pt9 = new Point3d(pt.X + 1163.6308, pt.Y - 31924.0701, 0);
                Point3d pt10 = new Point3d(pt.X + 6610, pt.Y-30693.0701, 0);
                Point3d pt11 = new Point3d(pt.X + 18533, pt.Y-30693.0701, 0);
                Point3d pt12 = new Point3d(pt.X + 6610, pt.Y-31579.0701, 0);
                Point3d pt13 = new Point3d(pt.X + 18533, pt.Y-31579.0701, 0);
                // The append order decides which field each point gets. pt5 to pt8 take the four
                // parking counts, and pt10 to pt13 take PropManArea, NotUpCapacityArea,
                // CommunityArea and NotDownCapacityArea. pt9 must stay last, because the MText
                // reads lspt[lspt.Count - 1].
                lspt.Add(pt5);
                lspt.Add(pt6);
                lspt.Add(pt7);
                lspt.Add(pt8);
                lspt.Add(pt10);
                lspt.Add(pt11);
                lspt.Add(pt12);
                lspt.Add(pt13);
                lspt.Add(pt9);
                #endregion
                List<double> lsX1 = new List<double>();
                List<double> lsY1 = new List<double>();
                List<Point3d> lspt1 = new List<Point3d>();
                List<string> lstext = new List<string>();
                #region 卷号 登记日期 项目名称
                lstext.Add(dtroll.Rows[0]["RollID"].ToString().Trim());
                // The current local date, formatted yyyy-MM-dd, takes the slot that the first JZ
                // fills with OpYear.
                lstext.Add(System.DateTime.Now.ToString("yyyy-MM-dd"));
                lstext.Add(dtroll.Rows[0]["ComName"].ToString());
                //第一行文字
                lstext.Add(dt_T_1.Rows[0]["UnderConstructArea"].ToString());
                lstext.Add(dt_T_1.Rows[0]["Project"].ToString());
                lstext.Add(dt_T_1.Rows[0]["TotalMapTarget"].ToString());
                lstext.Add(dt_T_1.Rows[0]["FrameKind"].ToString());
                lstext.Add(dt_T_1.Rows[0]["Height"].ToString());
                lstext.Add(dt_T_1.Rows[0]["ConstructKind"].ToString());
                lstext.Add(dt_T_1.Rows[0]["ProjectKind"].ToString());

                lstext.Add(dt_T_1.Rows[0]["OverGroundLayer"].ToString());
                lstext.Add(dt_T_1.Rows[0]["UnderGroundLayer"].ToString());
                lstext.Add(dt_T_1.Rows[0]["ConsmationType"].ToString());
                lstext.Add(dt_T_1.Rows[0]["UpfloorPark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["GaragePark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["DownfloorPark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["TotalPark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["PropManArea"].ToString());
                lstext.Add(dt_T_1.Rows[0]["NotUpCapacityArea"].ToString());
                lstext.Add(dt_T_1.Rows[0]["CommunityArea"].ToString());
                lstext.Add(dt_T_1.Rows[0]["NotDownCapacityArea"].ToString());
                // Remark must be appended last: the drawing loop stops before it and the MText
                // takes it.
                lstext.Add(dt_T_1.Rows[0]["Remark"].ToString());

                // Draws the first 21 of the 22 strings as single-line text; the last one is left
                // for the MText.
                for (int j = 0; j < lstext.Count-1; j++)
                {
                    CreatDBTextCen(lstext[j], 350, 0, lspt[j], laymemo,id);
                }
                // Remark is an MText anchored at pt9 with a wrap width of 23237.505 and text
                // height 300, so long remarks wrap at that width.
                MText text = new MText();
                // Defaults are applied first, so that SetTextStyle and the explicit Layer
                // assignment below override them instead of being overwritten by them.
                text.SetDatabaseDefaults();
                text.Location = lspt[lspt.Count - 1];
                text.Width = 23237.505;
                text.TextHeight = 300;
                SetTextStyle(id,ref text);
                // Prefixes 备注： ("Remark:") to the field text; an empty Remark still yields the
                // prefix on its own.
                text.Contents = "备注：" + lstext[lstext.Count - 1];
                text.Layer = laymemo;
                AddToModelSpace(text);
                #endregion
                #region 详细内容文字
                // Same 13 detail column positions and 900-step rows as the first JZ.
                for (int i = 0; i < 13; i++)
                {
                    if (i < 4)
                    {
                        lsX1.Add(pt.X + 739.8737 + 1000 + i * 2000);
                    }
                    if (i > 3 && i < 10)
                    {
                        lsX1.Add(pt.X + 739.8737 + 8000 + 825 + (i - 4) * 1650);
                    }
                    else if (i >= 10)
                    {
                        lsX1.Add(pt.X + 739.8737 + 8000 + 9900 + 1000 + (i - 10) * 2000);
                    }
                }
                for (int i = 0; i < dt_T_F1.Rows.Count; i++)
                {
                    lsY1.Add(pt.Y - 11908.1988 - i * 900);
                }
                for (int j = 0; j < dt_T_F1.Rows.Count; j++)
                {
                    for (int k = 0; k < 13; k++)
                    {
                        Point3d pt1 = new Point3d(lsX1[k], lsY1[j], 0);
                        lspt1.Add(pt1);
                    }
                }
                List<string> lstext1 = new List<string>();
                if (dt_T_F1.Rows.Count > 0)
                {
                    for (int i = 0; i < dt_T_F1.Rows.Count; i++)
                    {
                        lstext1.Add(dt_T_F1.Rows[i]["LayerCount"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["HourseArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["HotalHourseArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["HourseOtherArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["FrontArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["GarageArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["OtherArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["FrontAreaDown"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["GarageAreaDown"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["OtherAreaDown"].ToString());
                        // Per-floor rows show a blank where UpCapacityArea is exactly the text
                        // "0", while the total row whose LayerCount is 合计 keeps its 0. A value
                        // such as "0.00" is not matched. The empty string is still added, so each
                        // row keeps 13 cells aligned with lspt1.
                        if (dt_T_F1.Rows[i]["UpCapacityArea"].ToString() == "0"&&dt_T_F1.Rows[i]["LayerCount"].ToString() != "合计")
                            lstext1.Add("");
                        else
                            lstext1.Add(dt_T_F1.Rows[i]["UpCapacityArea"].ToString());
                        // The same blanking rule applies to DownCapacityArea.
                        if (dt_T_F1.Rows[i]["DownCapacityArea"].ToString() == "0" && dt_T_F1.Rows[i]["LayerCount"].ToString() != "合计")
                            lstext1.Add("");
                        else
                            lstext1.Add(dt_T_F1.Rows[i]["DownCapacityArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["TotalConArea"].ToString());

                    }
                }
                // Detail text passes id, 0.9 as lowwidth and 300, where the first JZ passes 0.6
                // and 400.
                for (int s = 0; s < lstext1.Count; s++)
                {
                    double lowwidth = 0.9;
                    CreatDBTextCenW(lstext1[s], lowwidth, 300, 0, lspt1[s], laymemo,id);
                }
                #endregion
            }
            else
            {
                // Same empty-input message; true is still returned.
                CAcadDb.ShowMessage("\n项目详细内容为空!");
            }
            return true;
        }
        /// <summary>
        /// Overload with an ObjectId that extends the JZJSDT layout. It adds JzHuS beside
        /// ConsmationType and TotalMapTarget_TM at pt15, and reads the Plot variants of the two
        /// not-capacity area fields. Header strings and anchors are 24 each, paired by index.
        /// </summary>
        public static bool JZ(Point3d pt, string laymemo, DataTable dtroll, DataTable dt_T_1, DataTable dt_T_F1, ObjectId id)
        {
            if (dt_T_1.Rows.Count > 0 && dt_T_F1.Rows.Count > 0)
            {
                #region 起草人，填图日期，审核修改
                // The header grid is built as in the other two methods.
                List<double> lsX = new List<double>();
                List<double> lsY = new List<double>();
                List<Point3d> lspt = new List<Point3d>();
                //第一行两列
                for (int i = 0; i < 2; i++)
                {
                    lsX.Add(pt.X + 7458.42155 + i * 13280.00705);
                }
                for (int i = 0; i <= 5; i++)
                {
                    lsY.Add(pt.Y - 3780.2247 - i * 900);
                }
                for (int j = 0; j < 5; j++)
                {
                    for (int k = 0; k < 2; k++)
                    {
                        Point3d pt1 = new Point3d(lsX[k], lsY[j], 0);
                        lspt.Add(pt1);
                    }
                }
                //姓名
                Point3d pt2 = new Point3d(pt.X + 4190.7261, pt.Y - 8280, 0);
                Point3d pt3 = new Point3d(pt.X + 10729.7856, pt.Y - 8280, 0);
                // ConsmationType and JzHuS share the pt.Y-8280 row on either side of lsX[1]: pt4
                // at pt.X+18658.4286 and pt14 at pt.X+23738.4286.
                Point3d pt4 = new Point3d(lsX[1]-2080, pt.Y - 8280, 0);
                Point3d pt14 = new Point3d(lsX[1]+ 3000, pt.Y - 8280, 0);

                lspt.Add(pt2);
                lspt.Add(pt3);
                lspt.Add(pt4);
                lspt.Add(pt14);
                //日期（三个）
                Point3d pt5 = new Point3d(pt.X + 6741.717, pt.Y - 28840, 0);
                Point3d pt6 = new Point3d(pt.X + 6741.717, pt.Y - 29757, 0);
                Point3d pt7 = new Point3d(pt.X + 13689.9142, pt.Y - 29224, 0);
                Point3d pt8 = new Point3d(pt.X + 20738.4286, pt.Y - 29224, 0);
                Point3d pt9 = new Point3d(pt.X + 1163.6308, pt.Y - 31924.0701, 0);
                Point3d pt10 = new Point3d(pt.X + 6610, pt.Y - 30693.0701, 0);
                Point3d pt11 = new Point3d(pt.X + 14700, pt.Y - 30693.0701, 0);//多了一个总计图幅中文数字
                Point3d pt12 = new Point3d(pt.X + 6610, pt.Y - 31579.0701, 0);
                Point3d pt13 = new Point3d(pt.X + 14700, pt.Y - 31579.0701, 0);
                Point3d pt15 = new Point3d(pt.X + 21576, pt.Y - 31100, 0);//多了一个总计图幅数字
                // Resulting indices: 14-17 are the parking counts, and 18-21 are PropManArea,
                // NotUpCapacityAreaPlot, CommunityArea and NotDownCapacityAreaPlot. Index 22 is
                // TotalMapTarget_TM at pt15, and 23 is Remark at pt9, which must remain last for
                // the MText.
                lspt.Add(pt5);
                lspt.Add(pt6);
                lspt.Add(pt7);
                lspt.Add(pt8);
                lspt.Add(pt10);
                lspt.Add(pt11);
                lspt.Add(pt12);
                lspt.Add(pt13);
                lspt.Add(pt15);
                lspt.Add(pt9);
                #endregion
                List<double> lsX1 = new List<double>();
                List<double> lsY1 = new List<double>();
                List<Point3d> lspt1 = new List<Point3d>();
                List<string> lstext = new List<string>();
                #region 卷号 登记日期 项目名称
                lstext.Add(dtroll.Rows[0]["RollID"].ToString().Trim());
                lstext.Add(System.DateTime.Now.ToString("yyyy-MM-dd"));
                lstext.Add(dtroll.Rows[0]["ComName"].ToString());
                //第一行文字
                lstext.Add(dt_T_1.Rows[0]["UnderConstructArea"].ToString());
                lstext.Add(dt_T_1.Rows[0]["Project"].ToString());
                lstext.Add(dt_T_1.Rows[0]["TotalMapTarget"].ToString());
                lstext.Add(dt_T_1.Rows[0]["FrameKind"].ToString());
                lstext.Add(dt_T_1.Rows[0]["Height"].ToString());
                lstext.Add(dt_T_1.Rows[0]["ConstructKind"].ToString());
                lstext.Add(dt_T_1.Rows[0]["ProjectKind"].ToString());

                lstext.Add(dt_T_1.Rows[0]["OverGroundLayer"].ToString());
                lstext.Add(dt_T_1.Rows[0]["UnderGroundLayer"].ToString());
                lstext.Add(dt_T_1.Rows[0]["ConsmationType"].ToString());
                // JzHuS sits at index 13 to match pt14; a field inserted anywhere needs a point at
                // the same index in lspt.
                lstext.Add(dt_T_1.Rows[0]["JzHuS"].ToString());
                lstext.Add(dt_T_1.Rows[0]["UpfloorPark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["GaragePark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["DownfloorPark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["TotalPark"].ToString());
                lstext.Add(dt_T_1.Rows[0]["PropManArea"].ToString());
                lstext.Add(dt_T_1.Rows[0]["NotUpCapacityAreaPlot"].ToString());
                lstext.Add(dt_T_1.Rows[0]["CommunityArea"].ToString());
                lstext.Add(dt_T_1.Rows[0]["NotDownCapacityAreaPlot"].ToString());
                lstext.Add(dt_T_1.Rows[0]["TotalMapTarget_TM"].ToString());
                lstext.Add(dt_T_1.Rows[0]["Remark"].ToString());

                // Draws 23 single-line strings; the 24th, Remark, goes to the MText.
                for (int j = 0; j < lstext.Count - 1; j++)
                {
                    CreatDBTextCen(lstext[j], 350, 0, lspt[j], laymemo,id);
                }
                // Same wrapped remark as JZJSDT: width 23237.505, height 300, style set from id,
                // then the layer.
                MText text = new MText();
                text.SetDatabaseDefaults();
                text.Location = lspt[lspt.Count - 1];
                text.Width = 23237.505;
                text.TextHeight = 300;
                SetTextStyle(id,ref text);
                text.Contents = "备注：" + lstext[lstext.Count - 1];
                text.Layer = laymemo;
                AddToModelSpace(text);
                #endregion
                #region 详细内容文字
                // The detail grid and its 13 strings per row match JZJSDT.
                for (int i = 0; i < 13; i++)
                {
                    if (i < 4)
                    {
                        lsX1.Add(pt.X + 739.8737 + 1000 + i * 2000);
                    }
                    if (i > 3 && i < 10)
                    {
                        lsX1.Add(pt.X + 739.8737 + 8000 + 825 + (i - 4) * 1650);
                    }
                    else if (i >= 10)
                    {
                        lsX1.Add(pt.X + 739.8737 + 8000 + 9900 + 1000 + (i - 10) * 2000);
                    }
                }
                for (int i = 0; i < dt_T_F1.Rows.Count; i++)
                {
                    lsY1.Add(pt.Y - 11908.1988 - i * 900);
                }
                for (int j = 0; j < dt_T_F1.Rows.Count; j++)
                {
                    for (int k = 0; k < 13; k++)
                    {
                        Point3d pt1 = new Point3d(lsX1[k], lsY1[j], 0);
                        lspt1.Add(pt1);
                    }
                }
                List<string> lstext1 = new List<string>();
                if (dt_T_F1.Rows.Count > 0)
                {
                    for (int i = 0; i < dt_T_F1.Rows.Count; i++)
                    {
                        lstext1.Add(dt_T_F1.Rows[i]["LayerCount"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["HourseArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["HotalHourseArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["HourseOtherArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["FrontArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["GarageArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["OtherArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["FrontAreaDown"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["GarageAreaDown"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["OtherAreaDown"].ToString());
                        // Zero capacity areas are blanked on rows other than the total row, as in
                        // JZJSDT, with an empty string keeping the cell count at 13.
                        if (dt_T_F1.Rows[i]["UpCapacityArea"].ToString() == "0" && dt_T_F1.Rows[i]["LayerCount"].ToString() != "合计")
                            lstext1.Add("");
                        else
                            lstext1.Add(dt_T_F1.Rows[i]["UpCapacityArea"].ToString());
                        if (dt_T_F1.Rows[i]["DownCapacityArea"].ToString() == "0" && dt_T_F1.Rows[i]["LayerCount"].ToString() != "合计")
                            lstext1.Add("");
                        else
                            lstext1.Add(dt_T_F1.Rows[i]["DownCapacityArea"].ToString());
                        lstext1.Add(dt_T_F1.Rows[i]["TotalConArea"].ToString());

                    }
                }
                for (int s = 0; s < lstext1.Count; s++)
                {
                    double lowwidth = 0.9;
                    CreatDBTextCenW(lstext1[s], lowwidth, 300, 0, lspt1[s], laymemo,id);
                }
                #endregion
            }
            else
            {
                CAcadDb.ShowMessage("\n项目详细内容为空!");
            }
            return true;
        }
        #endregion
        #region 多段线相关
        /// <summary>
        /// 圆弧转多段线
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static Polyline ArcToPL(Entity ent)
        {
            // Samples the arc as 21 points and hands them to CreatPline. For an entity that is not
            // an Arc, the collection stays empty and CreatPline receives no points.
            Polyline resuPL = new Polyline();
            Point3dCollection pc = new Point3dCollection();
            if (ent is Arc)
            {
                Arc arc = ent as Arc;
                // The start point comes first, so the polyline follows the arc's own direction.
                pc.Add(arc.StartPoint);//起点，其后每隔二十分之一弧长取一点
                for (int i = 0; i < 20; i++)
                {
                    // Distance along the arc for point i+1. For an arc 100 long the points fall at
                    // 5, 10, ..., 100, so the last one is the arc's end point.
                    double len = arc.Length / 20 * (i + 1);
                    Point3d pt = arc.GetPointAtDist(len);
                    pc.Add(pt);
                }
            }

            resuPL = CreatPline(pc);
            return resuPL;
        }

        public static Point3dCollection ArcToPtArr(Entity ent)
        {
            // Same 21-point sampling as ArcToPL, but returns the raw points. The collection is
            // empty for any entity that is not an Arc.
            Point3dCollection pc = new Point3dCollection();
            if (ent is Arc)
            {
                Arc arc = ent as Arc;
                pc.Add(arc.StartPoint);//起点，其后每隔二十分之一弧长取一点
                for (int i = 0; i < 20; i++)
                {
                    double len = arc.Length / 20 * (i + 1);
                    Point3d pt = arc.GetPointAtDist(len);
                    pc.Add(pt);
                }
            }
            return pc;
        }
        /// <summary>
        /// 求HATCH的外围polyline
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static List<Polyline> hatchToPtArr(Entity ent)
        {
            // Fresh lists are passed by ref to the three-argument overload. Whatever it writes
            // into them is dropped; only its returned polylines reach the caller.
            List<Point3dCollection> ptc = new List<Point3dCollection>();
            List<DoubleCollection> dc = new List<DoubleCollection>();
            return hatchToPtArr(ent, ref ptc, ref dc);
        }
        #endregion
    }
}
