/*
 * Inserts raster images into model space, draws tables from DataTable contents as separate
 * polylines and single-line texts, and reads an entity's effective linetype, color and lineweight.
 * Image insertion reuses or creates a named definition in the drawing's image dictionary, then
 * adds a RasterImage that points at it. Table drawing asks the user for an insertion point, works
 * out column x positions and row y positions from row counts and text lengths, then calls
 * AddLightweightPolyline and CreateText once per line or cell. Each of those helpers starts and
 * commits its own transaction on the active document and takes no lock, so the table methods hold
 * the document lock around all the calls. The entity readers open the entity by id, substitute the
 * layer's value when the entity uses ByLayer, and dispose the entity before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.IO;
using ECADPubDll;
using System.Collections;
using System.Data;
namespace AcEdPublicDll
{
    /// <summary>
    /// 图元类_实体类
    /// </summary>
    public partial class CAcadEntity
    {
        #region 插入jpg图片

        /// <summary>
        /// 插入jpg图片
        /// </summary>
        /// <param name="fname"></param>
        /// <param name="bname"></param>
        /// <param name="pt"></param>
        /// <param name="rot"></param>
        /// <param name="xx"></param>
        /// <param name="yy"></param>
        /// <returns></returns>
        public static bool insertimage(string fname, string bname, Point3d pt, double rot, double xx, double yy, string layName)
        {
            // Any exception from locking, the transaction, loading the file or setting the layer
            // is caught and reported as false; Commit is the last step, so a failure before it
            // leaves the drawing unchanged.
            try
            {
                // A missing file returns false before the document is touched.
                if (!File.Exists(fname))
                {
                    return false;
                }

                // Only the active document is used; the lock is held around the whole transaction
                // and released after it is disposed.
                Document curDoc = Application.DocumentManager.MdiActiveDocument;
                //**锁文档
                using (DocumentLock docLock = curDoc.LockDocument())
                {
                    Database db = curDoc.Database;//当前文档的数据库，随文档存在，不可释放
                    {
                        // Start a transaction

                        using (Transaction Trans = db.TransactionManager.StartTransaction())
                        {
                            //取得"光栅图参照镖志和光栅镖志定义"的ObjectID 
                            //（光栅图参照在图纸空间内记录以光栅镖志定义的形式存在，我们统称为光栅图象对象）
                            ObjectId imgDicId = RasterImageDef.GetImageDictionary(db);
                            // An id whose OldId is 0 is the null id, meaning the drawing has no
                            // image dictionary yet, so one is created.
                            if (imgDicId.OldId == 0) imgDicId = RasterImageDef.CreateImageDictionary(db);

                            //光栅镖志定义的对象（用于在图纸空间内记录定义光栅图象对象）
                            RasterImageDef imgDef = new RasterImageDef();

                            DBDictionary imgDict = (DBDictionary)Trans.GetObject(imgDicId, OpenMode.ForWrite);
                            ObjectId imgDefId;
                            // bname is the dictionary key. If it already exists, the stored
                            // definition is repointed at fname and reloaded, so every image
                            // already referencing that name shows the new file.
                            if (imgDict.Contains(bname))
                            {
                                imgDefId = imgDict.GetAt(bname);
                                imgDef = (RasterImageDef)Trans.GetObject(imgDefId, OpenMode.ForWrite);
                                imgDef.SourceFileName = fname;
                                imgDef.Load();
                                imgDef.ImageModified = true;
                                //插入单位
                                imgDef.ResolutionUnits = Unit.Centimeters;
                            }
                            else
                            {
                                // SetAt adds the new definition to the dictionary and returns its
                                // id; only after that is it registered with the transaction.
                                imgDefId = imgDict.SetAt(bname, imgDef);         //定义名称
                                imgDef.SourceFileName = fname;
                                imgDef.Load();                  //加载图片

                                imgDef.ImageModified = true;
                                //插入单位
                                imgDef.ResolutionUnits = Unit.Centimeters;
                                Trans.AddNewlyCreatedDBObject(imgDef, true);

                            }


                            RasterImage img = new RasterImage();
                            img.ImageDefId = imgDef.ObjectId;        //使用光栅定义
                            // The origin is pt; the u and v vectors have lengths xx and yy, which
                            // set the image's width and height in drawing units, e.g. xx=3000,
                            // yy=505 gives a 3000 by 505 image.
                            img.Orientation = new CoordinateSystem3d(pt, new Vector3d(xx, 0.0, 0.0), new Vector3d(0.0, yy, 0.0));
                            // rot is taken as degrees and converted with CAcadMath.pi/180 before
                            // it is stored as the rotation.
                            img.Rotation = rot * CAcadMath.pi / 180;

                            BlockTable acBlkTbl = (BlockTable)Trans.GetObject(curDoc.Database.BlockTableId, OpenMode.ForRead, false);

                            BlockTableRecord acBlkTblRec = (BlockTableRecord)Trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                            acBlkTblRec.AppendEntity(img);
                            // An empty layName keeps the default layer. A null layName or a layer
                            // name not in the drawing throws, which the catch turns into false.
                            if (layName.Length > 0)
                            {
                                img.Layer = layName;
                            }
                            Trans.AddNewlyCreatedDBObject(img, true);
                            Trans.Commit();

                        }//end using transtation
                    }

                }// end using document lock

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// 插入jpg图片--带颜色
        /// </summary>
        /// <param name="fname"></param>
        /// <param name="bname"></param>
        /// <param name="pt"></param>
        /// <param name="rot"></param>
        /// <param name="xx"></param>
        /// <param name="yy"></param>
        /// <param name="layName"></param>
        /// <param name="clorindex"></param>
        /// <returns></returns>
        public static bool insertimageS(string fname, string bname, Point3d pt, double rot, double xx, double yy, string layName,int clorindex)
        {
            // Same steps as insertimage, with one addition: the image also gets an explicit color
            // index after its layer is set.
            try
            {
                if (!File.Exists(fname))
                {
                    return false;
                }

                Document curDoc = Application.DocumentManager.MdiActiveDocument;
                //**锁文档
                using (DocumentLock docLock = curDoc.LockDocument())
                {
                    Database db = curDoc.Database;//当前文档的数据库，随文档存在，不可释放
                    {
                        // Start a transaction

                        using (Transaction Trans = db.TransactionManager.StartTransaction())
                        {
                            //取得"光栅图参照镖志和光栅镖志定义"的ObjectID 
                            //（光栅图参照在图纸空间内记录以光栅镖志定义的形式存在，我们统称为光栅图象对象）
                            ObjectId imgDicId = RasterImageDef.GetImageDictionary(db);
                            if (imgDicId.OldId == 0) imgDicId = RasterImageDef.CreateImageDictionary(db);

                            //光栅镖志定义的对象（用于在图纸空间内记录定义光栅图象对象）
                            RasterImageDef imgDef = new RasterImageDef();

                            DBDictionary imgDict = (DBDictionary)Trans.GetObject(imgDicId, OpenMode.ForWrite);
                            ObjectId imgDefId;
                            if (imgDict.Contains(bname))
                            {
                                imgDefId = imgDict.GetAt(bname);
                                imgDef = (RasterImageDef)Trans.GetObject(imgDefId, OpenMode.ForWrite);
                                imgDef.SourceFileName = fname;
                                imgDef.Load();
                                imgDef.ImageModified = true;
                                //插入单位
                                imgDef.ResolutionUnits = Unit.Centimeters;
                            }
                            else
                            {
                                imgDefId = imgDict.SetAt(bname, imgDef);         //定义名称
                                imgDef.SourceFileName = fname;
                                imgDef.Load();                  //加载图片

                                imgDef.ImageModified = true;
                                //插入单位
                                imgDef.ResolutionUnits = Unit.Centimeters;

                                Trans.AddNewlyCreatedDBObject(imgDef, true);

                            }


                            RasterImage img = new RasterImage();
                            img.ImageDefId = imgDef.ObjectId;        //使用光栅定义
                            img.Orientation = new CoordinateSystem3d(pt, new Vector3d(xx, 0.0, 0.0), new Vector3d(0.0, yy, 0.0));
                            img.Rotation = rot * CAcadMath.pi / 180;

                            BlockTable acBlkTbl = (BlockTable)Trans.GetObject(curDoc.Database.BlockTableId, OpenMode.ForRead, false);

                            BlockTableRecord acBlkTblRec = (BlockTableRecord)Trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                            acBlkTblRec.AppendEntity(img);
                            if (layName.Length > 0)
                            {
                                img.Layer = layName;
                            }
                            // An index of 256 keeps the image ByLayer and 0 makes it ByBlock;
                            // other values are passed to ColorIndex unchanged.
                            img.ColorIndex=clorindex;
                            Trans.AddNewlyCreatedDBObject(img, true);
                            Trans.Commit();

                        }//end using transtation
                    }

                }// end using document lock

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 生成数据表格
        /// </summary>
        /// <param name="dt"></param>
        public static void CreatTable(DataTable dt)
        {
            Point3d pt3dValue = new Point3d();
            // If the point prompt is cancelled, the method returns and draws nothing.
            bool bl = CAcadGet.getpoint("请选择插入点：", ref pt3dValue);
            if (bl == false) { return; }
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acEd = acDoc.Editor;
            using (DocumentLock loc = acDoc.LockDocument())
            {

            // There is one header band plus one band per data row, each 400 units high, e.g. 3
            // rows give 1600.
            double tableHeight = (dt.Rows.Count + 1) * 400;
            double _tattableWidth = 0;
            // The first two column widths come from the text in row index Math.Min(1, Count-1)
            // times 180, e.g. "1250" gives 720. A table with no rows indexes row -1 and throws.
            double firstColWidth = (dt.Rows[Math.Min(1, dt.Rows.Count - 1)][0].ToString()).Length * 180;//按第二行文字长，只有一行时按第一行
            double secondColWidth = (dt.Rows[Math.Min(1, dt.Rows.Count - 1)][1].ToString()).Length * 180;
            List<double>colLineXs=new List<double>();
            List<double> otherColWidths = new List<double>();
            colLineXs.Add(pt3dValue.X);
            colLineXs.Add(pt3dValue.X + firstColWidth);
            colLineXs.Add(pt3dValue.X + firstColWidth + secondColWidth);
            // Columns from index 2 onward are sized from their caption length times 180.
            for (int i = 2; i < dt.Columns.Count; i++)
            {

                string text = dt.Columns[i].Caption.ToString();
                double width = text.Length * 180;//每个列的宽度

                otherColWidths.Add(width);
            }
            // total accumulates each width, so colLineXs ends with Columns.Count+1 x values.
            // Example: X=0, first widths 720 and 540, captions of 3 and 5 chars give 0, 720, 1260,
            // 1800, 2700.
            double total=pt3dValue.X + firstColWidth + secondColWidth;
            for (int i = 0; i < otherColWidths.Count; i++)
            {
                colLineXs.Add(total += otherColWidths[i]);
            }
            List<double>cellYWidths=new List<double>();
            // Rows.Count+2 y values step down 400 from the picked Y. Index 0 is the top edge,
            // index 1 is under the header, and the last index equals the bottom at Y-tableHeight.
            for (int i = 0; i <dt.Rows.Count+2; i++)
            {
                cellYWidths.Add(pt3dValue.Y - (i * 400));//每一行的纵坐标
            }
            //创建纵线
            for (int i = 0; i < colLineXs.Count; i++)
            {
                Point2d pt1 = new Point2d(colLineXs[i], pt3dValue.Y);
                Point2d pt2 = new Point2d(colLineXs[i], pt3dValue.Y - tableHeight);
                // The two outer vertical lines get start/end width 10 and the inner lines width 0.
                if (i == 0 || i == colLineXs.Count - 1)
                {
                    AddLightweightPolyline(pt1, pt2, 10);
                }
                else
                {
                    AddLightweightPolyline(pt1, pt2, 0);
                }

            }
            _tattableWidth = colLineXs[dt.Columns.Count];
            //创建横线
            for (int i = 0; i < cellYWidths.Count; i++)
            {
                Point2d pt1 = new Point2d(pt3dValue.X, cellYWidths[i]);
                // colLineXs[Columns.Count] is the last entry, the right edge, so every horizontal
                // line spans the full table.
                Point2d pt2 = new Point2d(colLineXs[dt.Columns.Count], cellYWidths[i]);
                if (i == 0 || i == cellYWidths.Count - 1)
                {
                    AddLightweightPolyline(pt1, pt2, 10);
                }
                else
                {
                    AddLightweightPolyline(pt1, pt2, 0);
                }
            }
            //填存列标题
            List <string> colname=new List<string>();
            List<double> char_locx = new List<double>(); //坐标
            List<double> char_locy = new List<double>();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                colname.Add(dt.Columns[i].Caption.ToString());
                // Each column's text starts 60 right of its left grid line.
                char_locx.Add(colLineXs[i]+60);
            }
            for (int i = 2; i < (dt.Rows.Count + 2); i++)
            {
                char_locy.Add(cellYWidths[i]+20);//字符串纵坐标
            }
            for (int i = 0; i < colname.Count; i++)
            {
                Point3d pt = new Point3d(char_locx[i], cellYWidths[1] + 20, 0);
                CreateText(colname[i], pt, 200, 1);
                    //创建文本
            }
            // Points are built row by row, column by column, so cell (row i, column j) is at index
            // i*Columns.Count+j. bodyrows below is filled in the same order, so bodyrows[k] pairs
            // with pt3ds[k].
            List<Point3d> pt3ds=new List<Point3d>();
            for (int i = 0; i < char_locy.Count; i++)
            {
                for (int j = 0; j < char_locx.Count; j++)
                {
                    Point3d pt = new Point3d(char_locx[j], char_locy[i], 0);
                    pt3ds.Add(pt);
                }
            }
            List<string> bodyrows = new List<string>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    bodyrows.Add(dt.Rows[i][j].ToString());
                }
            }
            for (int i = 0; i < bodyrows.Count; i++)
            {
                
                // Text that CWinFun.IsNUmber accepts and that is longer than 3 characters, or any
                // text containing "%", is squeezed to width factor 0.6. Other text keeps 1, e.g.
                // "12" stays 1 and "12345" gets 0.6.
                if (CWinFun.IsNUmber(bodyrows[i]))
                {
                    if (bodyrows[i].Length > 3)
                    {
                        CreateText(bodyrows[i], pt3ds[i], 200, 0.6);
                        //创建文本
                    }
                    else
                    {
                        CreateText(bodyrows[i], pt3ds[i], 200, 1);
                    }
                }
                else if (bodyrows[i].ToString().Contains("%"))
                {
                    CreateText(bodyrows[i], pt3ds[i], 200, 0.6);
                    //创建文本
                }
                else
                {
                    CreateText(bodyrows[i], pt3ds[i], 200, 1);
                    //创建文本
                }
            }
            }// end using document lock
        }
        /// <summary>
        /// 生成智能表格
        /// </summary>
        /// <param name="dt"></param>
        public static void CreatTable(DataTable dt,string laymemo,ArrayList lsitanno)
        {
            // The first column is scanned to find where its value changes. flag counts equal
            // neighbour pairs; each change records the two values and merRow=i+1, and only the
            // last change is kept. Example: A, A, B gives flag=1, cells A and B, merRow=2.
            int merRow = 0;
            string mastTextcell1 = "";
            string mastTextcell2 = "";
            int flag = 0;
            if (dt.Rows.Count > 1)
            {

                for (int i = 0; i < dt.Rows.Count - 1; i++)
                {
                    if (dt.Rows[i][0].ToString().Trim() != dt.Rows[i + 1][0].ToString().Trim())
                    {
                        mastTextcell1 = dt.Rows[i][0].ToString().Trim();
                        mastTextcell2 = dt.Rows[i+1][0].ToString().Trim();
                        merRow = i+1;
                    }
                    else
                    {
                        flag = flag + 1;
                    }

                }
                // If every row has the same first value, flag equals Rows.Count-1 and that shared
                // value becomes the only label.
                if (flag == dt.Rows.Count - 1)
                {
                    mastTextcell1 = dt.Rows[0][0].ToString().Trim();
                }
            }
            else
            {
                // With one row its value is the label; with no rows, indexing row 0 throws.
                mastTextcell1 = dt.Rows[0][0].ToString().Trim();

            }
            
            // The column named 户型面积类型 is removed from the caller's table before the prompt, so it
            // is gone even if the prompt is cancelled. Removing a name the table lacks throws
            // ArgumentException.
            dt.Columns.Remove("户型面积类型");
            Point3d pt3dValue = new Point3d();
            bool bl = CAcadGet.getpoint("请选择插入点：", ref pt3dValue);
            if (bl == false) { return; }
            // The grid starts 1620 to the right of the picked point; the 1620-wide strip on the
            // left holds the merged first-column labels.
            Point3d pt3dValue1 = new Point3d(pt3dValue.X + 1620, pt3dValue.Y, 0);
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acEd = acDoc.Editor;
            using (DocumentLock loc = acDoc.LockDocument())
            {

            double tableHeight = (dt.Rows.Count + 1) * 400;
            double _tattableWidth = 0;
            // The first column width is row 0's first cell length times 150. The second is fixed
            // at 1440, and later columns use their trimmed caption length times 230.
            double firstColWidth = (dt.Rows[0][0].ToString()).Length * 150;
            double secondColWidth = 1440;
            List<double> colLineXs = new List<double>();
            List<double> otherColWidths = new List<double>();
            colLineXs.Add(pt3dValue1.X);
            colLineXs.Add(pt3dValue1.X + firstColWidth);
            colLineXs.Add(pt3dValue1.X + firstColWidth + secondColWidth);
            for (int i = 2; i < dt.Columns.Count; i++)
            {

                string text = dt.Columns[i].Caption.ToString().Trim();
                double width = text.Length * 230;//每个列的宽度

                otherColWidths.Add(width);
            }
            double total = pt3dValue1.X + firstColWidth + secondColWidth;
            for (int i = 0; i < otherColWidths.Count; i++)
            {
                colLineXs.Add(total += otherColWidths[i]);
            }
            List<double> cellYWidths = new List<double>();
            for (int i = 0; i < dt.Rows.Count + 2; i++)
            {
                cellYWidths.Add(pt3dValue1.Y - (i * 400));//每一行的纵坐标
            }
            //创建纵线
            for (int i = 0; i < colLineXs.Count; i++)
            {
                Point2d pt1 = new Point2d(colLineXs[i], pt3dValue1.Y);
                Point2d pt2 = new Point2d(colLineXs[i], pt3dValue1.Y - tableHeight);
                // Only the rightmost grid line is heavy here; the heavy left border is drawn below
                // from p1 to p2 at the strip's left edge.
                if (i == colLineXs.Count - 1)
                {
                    AddLightweightPolyline(pt1, pt2, 10, laymemo);
                }
                else
                {
                    AddLightweightPolyline(pt1, pt2, 0, laymemo);
                }

            }
            /*创建智能表格外部线*/
           Point2d p1= new Point2d(pt3dValue.X, pt3dValue.Y);
           Point2d p2 = new Point2d(pt3dValue.X, pt3dValue.Y - tableHeight);
           AddLightweightPolyline(p1, p2,10,laymemo);

           // p3 is under the header band, and p4 lies merRow bands lower, splitting the strip into
           // two groups, e.g. merRow=2 puts p4 at Y-1200. p5 to p8 are the same heights on the
           // grid's left edge.
           Point2d p3 = new Point2d(p1.X,p1.Y - 400);
           Point2d p4 = new Point2d(p1.X, p1.Y - 400 - merRow * 400);

           Point2d p5 = new Point2d(pt3dValue1.X,pt3dValue1.Y);
           Point2d p6 = new Point2d(pt3dValue1.X, p3.Y);
           Point2d p7 = new Point2d(pt3dValue1.X, p4.Y);
           Point2d p8 = new Point2d(pt3dValue1.X, p2.Y);

            // The top and bottom strip edges are heavy; the header divider and group divider are
            // thin.
            AddLightweightPolyline(p1,p5,10,laymemo);
            AddLightweightPolyline(p3,p6,0,laymemo);
            AddLightweightPolyline(p4, p7, 0, laymemo);
            AddLightweightPolyline(p2, p8, 10, laymemo);
            if (!string.IsNullOrEmpty(mastTextcell2))
            {
                // (p6.X-p3.X)/2+p1.X is the middle of the 1620 strip, X+810. Each label's y is the
                // middle of its group minus 150, e.g. p3.Y=Y-400 and p4.Y=Y-1200 give Y-950.
                Point3d pt3dValue2 = new Point3d((p6.X-p3.X)/2+p1.X, (p4.Y-p3.Y)/2+p3.Y - 150, 0);
                Point3d pt3dValue3 = new Point3d((p6.X - p3.X) / 2 + p1.X, p4.Y + (p2.Y - p4.Y) / 2 - 150, 0);
                CreatCentDBText(mastTextcell1, 150, 0, pt3dValue2, laymemo);
                CreatCentDBText(mastTextcell2, 150, 0, pt3dValue3, laymemo);

            }
            else 
            {
                Point3d pt3dValue3 = new Point3d();
                // When all first values match, including the single-row case where flag 0 equals
                // Count-1 0, one label is centred between p3 and the bottom, raised 100. Otherwise
                // it is placed using the first group's band, lowered 300.
                if (flag == dt.Rows.Count - 1)
                {
                     pt3dValue3 = new Point3d((p6.X - p3.X) / 2 + p1.X, (p3.Y -p2.Y) / 2 + p2.Y + 100, 0);
                }
                else
                {
                  pt3dValue3 = new Point3d((p6.X - p3.X) / 2 + p1.X, (p4.Y - p3.Y) / 2 + p3.Y - 300, 0);
                }
                CreatCentDBText(mastTextcell1, 200, 0, pt3dValue3, laymemo);
            }
            List<Point3d> pt3dValue2s = new List<Point3d>();
            for (int i = 0; i < lsitanno.Count; i++)
            {
                // Annotation lines go under the table's left edge: the first 400 below the bottom,
                // then every 300 lower.
                Point3d pt3dValue2 = new Point3d(p1.X, p2.Y - 400 - (i*300), 0);
                pt3dValue2s.Add(pt3dValue2);
               
            }
            for (int i = 0; i < lsitanno.Count; i++)
            {
                // Each annotation uses height 150 and width factor 0.8 on laymemo.
                CreateText(lsitanno[i].ToString(), pt3dValue2s[i], 150, 0.8, laymemo);
            }
            //创建横线
            double _tattableWidths = colLineXs[dt.Columns.Count];
            for (int i = 0; i < cellYWidths.Count; i++)
            {
                // Horizontal grid lines start at the grid's left edge, not the strip, so the strip
                // stays open except for the divider lines drawn above.
                Point2d pt1 = new Point2d(pt3dValue1.X, cellYWidths[i]);
                Point2d pt2 = new Point2d(colLineXs[dt.Columns.Count], cellYWidths[i]);
                if (i == 0 || i == cellYWidths.Count - 1)
                {
                    AddLightweightPolyline(pt1, pt2, 10, laymemo);
                }
                else
                {
                    AddLightweightPolyline(pt1, pt2, 0, laymemo);
                }
            }
            //填存列标题
            List<string> colname = new List<string>();
            List<double> char_locx = new List<double>(); //坐标
            List<double> char_locy = new List<double>();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                colname.Add(dt.Columns[i].Caption.ToString());
                char_locx.Add(colLineXs[i] + 60);
            }
            for (int i = 2; i < (dt.Rows.Count + 2); i++)
            {
                char_locy.Add(cellYWidths[i] + 20);//字符串纵坐标
            }
            for (int i = 0; i < colname.Count; i++)
            {
                Point3d pt = new Point3d(char_locx[i], cellYWidths[1] + 20, 0);
                CreateText(colname[i], pt, 150, 1, laymemo);
                //创建文本
            }
            List<Point3d> pt3ds = new List<Point3d>();
            for (int i = 0; i < char_locy.Count; i++)
            {
                for (int j = 0; j < char_locx.Count; j++)
                {
                    Point3d pt = new Point3d(char_locx[j], char_locy[i], 0);
                    pt3ds.Add(pt);
                }
            }
            List<string> bodyrows = new List<string>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    bodyrows.Add(dt.Rows[i][j].ToString());
                }
            }
            for (int i = 0; i < bodyrows.Count; i++)
            {
                // Every body cell uses height 150 and width factor 0.6, with no number or percent
                // check.
                CreateText(bodyrows[i], pt3ds[i], 150, 0.6,laymemo);
                //创建文本
            }
            }// end using document lock
        }
        /// <summary>
        /// 取得图元的线型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string getEntLineType(ObjectId id)
        {
            // The ByLayer test is case-insensitive; only then is the layer's linetype name from
            // CAcadLayer returned instead.
            Entity ent = CAcadEntity.OpenObject(null,id, OpenMode.ForRead);
            string lineType = ent.Linetype;
            if (lineType.ToUpper() == "ByLayer".ToUpper())
            {
                lineType = CAcadLayer.getLayLineTypeStr(ent.Layer);
            }
            // The entity is disposed after its values are read, so the returned value is the only
            // output.
            ent.Dispose();
            return lineType;
        }
        /// <summary>
        /// 获取图元的颜色
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int getEntColor(ObjectId id)
        {
            Entity ent = CAcadEntity.OpenObject(null,id, OpenMode.ForRead);
            int entColor = ent.ColorIndex;
            // Color index 256 means ByLayer, so the layer's color is returned instead. ByBlock,
            // index 0, is returned as is.
            if (entColor == 256)
            {
                entColor = CAcadLayer.getLayColor(ent.Layer);
            }
            ent.Dispose();
            return entColor;
        }
        /// <summary>
        /// 获取图元的线宽
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static double getEntLineW(ObjectId id)
        {
            Entity ent = CAcadEntity.OpenObject(null,id, OpenMode.ForRead);
            double entw = 0;
            // The enum name "ByLayer" selects the layer's lineweight. Explicit weights are 0 or
            // above and are converted by CAcadLayer. ByBlock and Default are negative, match
            // neither branch, and return 0.
            if (ent.LineWeight.ToString() == "ByLayer")
            {
                entw = CAcadLayer.getLayLineW(ent.Layer);
            }
            else if (ent.LineWeight >= LineWeight.LineWeight000)
            {
                entw = CAcadLayer.LineWToDouble(ent.LineWeight);//实体自设的线宽
            }
            ent.Dispose();
            return entw;
        }
        /// <summary>
        /// 创建文本
        /// </summary>
        /// <param name="name"></param>
        /// <param name="p"></param>
        /// <param name="height"></param>
        /// <param name="sca"></param>
        public static void CreateText(string name, Point3d p, double height, double sca)
        {
            // Each call runs its own transaction on the active document and takes no lock; the
            // table methods call it inside their document lock.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                DBText text = new DBText();
                // Database defaults (current layer, text style and so on) are applied first, then
                // position, height, width factor and string override them.
                text.SetDatabaseDefaults();
                text.Position = p;
                text.Height = height;
                text.WidthFactor = sca;
                text.TextString = name;
                btr.AppendEntity(text);
                trans.AddNewlyCreatedDBObject(text, true);
                trans.Commit();
            }

        }
        /// <summary>
        /// 创建文本--图层
        /// </summary>
        /// <param name="name"></param>
        /// <param name="p"></param>
        /// <param name="height"></param>
        /// <param name="sca"></param>
        /// <param name="laymemo"></param>
        public static void CreateText(string name, Point3d p, double height, double sca,string laymemo)
        {
            // Same as the other CreateText, but the text is put on laymemo, which must already
            // exist or the layer assignment throws.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                DBText text = new DBText();
                text.SetDatabaseDefaults();
                text.Position = p;
                text.Height = height;
                text.WidthFactor = sca;
                text.TextString = name;
                text.Layer = laymemo;
                btr.AppendEntity(text);
                trans.AddNewlyCreatedDBObject(text, true);
                trans.Commit();
            }
        }
        /// <summary>
        /// 创建轻量多段线
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public static void AddLightweightPolyline(Point2d p1, Point2d p2, int weight)
        {
            // Like CreateText, this opens, appends and commits in its own transaction, with no
            // lock of its own.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                Polyline pl = new Polyline();
                pl.SetDatabaseDefaults();
                // Both vertices are inserted at index 0, so p2 becomes vertex 0 and p1 vertex 1.
                // The segment is the same, and weight is used as both start and end width.
                pl.AddVertexAt(0, p1, 0, weight, weight);
                pl.AddVertexAt(0, p2, 0, weight, weight);
                btr.AppendEntity(pl);
                trans.AddNewlyCreatedDBObject(pl, true);
                trans.Commit();
            }
        }
        /// <summary>
        /// 绘制多段线--图层
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="weight"></param>
        /// <param name="laymemo"></param>
        public static void AddLightweightPolyline(Point2d p1, Point2d p2, int weight, string laymemo)
        {
            // Same as the unlayered overload, with the polyline put on laymemo; a layer missing
            // from the drawing throws.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                Polyline pl = new Polyline();
                pl.SetDatabaseDefaults();
                pl.AddVertexAt(0, p1, 0, weight, weight);
                pl.AddVertexAt(0, p2, 0, weight, weight);
                pl.Layer = laymemo;
                btr.AppendEntity(pl);
                trans.AddNewlyCreatedDBObject(pl, true);
                trans.Commit();
            }
        }
        /// <summary>
        /// 插入图片
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="laymemo"></param>
        /// <returns></returns>
        public static bool insertImag(Point3d pt,string laymemo)
        {
            // The image path is GlobValue.GcPath_debug plus a fixed relative file path; the image
            // is placed at a fixed offset from pt, 3000 by 505, unrotated, on laymemo.
            string img = GlobValue.GcPath_debug + "\\复核\\指标复核.JPG";
            CAcadEntity.insertimage(img, "指标复核IMG", new Point3d(pt.X+ 823.5915, pt.Y-1100.7817,0), 0, 3000, 505,laymemo);
            // true is returned whatever insertimage returned.
            return true;
        }
    }
}
