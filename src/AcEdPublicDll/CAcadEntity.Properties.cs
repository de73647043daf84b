/*
 * Reads display properties from AutoCAD entities and layers (color, line weight, linetype, text,
 * block name and scale) and applies geometric transforms and a zoom to extents. Entity-level color
 * getters check for color index 256 (ByLayer) and then fall back to the layer getters. Each layer
 * getter first confirms the layer exists with hasLay on the active document's database, then opens
 * that layer's record in its own transaction. Colors come back in three forms: an index, an
 * "r,g,b" string, or an int packed by GetRGB, which DecomposeRGB unpacks.
 */
using System;
using System.Data.OleDb;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;

namespace AcEdPublicDll
{
	/// <summary>
	/// 实体类，提供对实体特性数据获取及实体变换方法
	/// </summary>
	public partial class CAcadEntity
	{

		#region  实体特性查询、代码实现
		/// <summary>
		/// 获取特性颜色索引，如为随层，返回层颜色索引
		/// </summary>
		/// <param name="mEnt">实体</param>
		/// <returns></returns>
		public static int getColorIndex(Entity mEnt)
		{
			// A return of 256 means ByLayer, so the layer's index is looked up; if that layer is
			// missing the result becomes -1. Other values, including 0 (ByBlock), are returned
			// unchanged.
			int iColor=0;
			iColor = mEnt.ColorIndex;

			if (iColor == 256)
				iColor = getLayColor(mEnt.Layer);
			return iColor;
		}

		/// <summary>
		/// 获取特性颜色，如为随层，返回层颜色
		/// </summary>
		/// <param name="mEnt">实体</param>
		/// <returns></returns>
		public static string getColorRGB(Entity mEnt)
		{
			// A ByLayer entity takes the layer's color string, which stays "0,0,0" if the layer is
			// not found; otherwise the entity's own Color supplies the three components.
			int iColor = mEnt.ColorIndex;
            string rgbcolor="0,0,0";
            if (iColor == 256)            
                rgbcolor = getLayColorRGB(mEnt.Layer);
            else
            { 
				Color clr = mEnt.Color;
				rgbcolor = clr.Red.ToString()+","+ clr.Green.ToString()+","+ clr.Blue.ToString();
 			}
			return rgbcolor;
        }

       

        /// <summary>
        /// Same branching as getColorRGB, but it returns a packed int; a missing layer yields 0.
        /// </summary>
        public static int getColorASIRGB(Entity mEnt)
        {
            int iColor = mEnt.ColorIndex;
            int asirgb=-1;
            if (iColor == 256)
                asirgb = getLayColorASIRGB(mEnt.Layer);
            else
            {
                Color clr = mEnt.Color;
               asirgb=GetRGB(clr.Red, clr.Green, clr.Blue);
            }
            return asirgb;
        }


		/// <summary>
		/// 判断数据库中是否存在名称的图层. 
		/// 
		/// </summary>
		/// <param name="acCurDb">数据库</param>
		/// <param name="sLayerName">图层名称</param>
		/// <returns>判断结果</returns>
		public static bool hasLay(Database acCurDb, string sLayerName)
		{
            // A null database returns false without starting a transaction, so callers can pass
            // the active database unchecked.
            bool has = false;
            if (acCurDb == null) return false;
			using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
			{
				LayerTable tb = trans.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

				// The lookup is by name only and does not say whether the layer is erased.
				has = tb.Has(sLayerName);

				trans.Commit();
			}

			return has;
		}

		/// <summary>
		/// 获取层颜色序号
		/// </summary>
		/// <param name="layName"></param>
		/// <returns>颜色索引码，为-1时没有此图层</returns>
		public static int getLayColor(string layName)
		{
			// Stays -1 when the layer is missing, which tells a missing layer apart from any valid
			// color index.
			int iColor = -1;
			// Uses the active document's database, so the layer name is resolved in whichever
			// drawing is current.
			Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
			if (hasLay(db, layName))
			{
				using (Transaction acTrans = db.TransactionManager.StartTransaction())
				{
					LayerTable acLyTbl = acTrans.GetObject(db.LayerTableId,
														   OpenMode.ForRead) as LayerTable;

					LayerTableRecord acLyTblRec =
					   acTrans.GetObject(acLyTbl[layName],
										 OpenMode.ForWrite) as LayerTableRecord;
					// The layer record is opened for write and the table is upgraded before the
					// color is read; both happen inside the transaction that is committed below.
					acLyTbl.UpgradeOpen();
					Color clr = acLyTblRec.Color;
					iColor = clr.ColorIndex;

					acTrans.Commit();
				}
			}
			return iColor;
		}


		/// <summary>
		/// 获取层颜色
		/// </summary>
		/// <param name="layName">层名</param>
		/// <returns>rgb字符串</returns>
        public static string getLayColorRGB(string layName)
        {
            // Returned unchanged when the layer is not found, so a missing layer looks the same as
            // a black layer.
            string rgb= "0,0,0";
            // The document is locked for the whole lookup because the record is opened for write.
            using (DocumentLock doclock= Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                if (hasLay(db, layName))
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyTbl = acTrans.GetObject(db.LayerTableId,
                                                               OpenMode.ForRead) as LayerTable;

                        LayerTableRecord acLyTblRec =
                           acTrans.GetObject(acLyTbl[layName],
                                             OpenMode.ForWrite) as LayerTableRecord;
                        acLyTbl.UpgradeOpen();
                        Color clr = acLyTblRec.Color;
                        // Components are joined with commas and no spaces, e.g. "255,0,0" for red.
                        rgb = clr.Red.ToString() + "," + clr.Green.ToString() + "," + clr.Blue.ToString();

                        acTrans.Commit();
                    }
                }
            }
            return rgb;
        }

        /// <summary>
        /// 获取层颜色
        /// </summary>
        /// <param name="layName">层名</param>
        /// <returns>ASIRGB值</returns>
        public static int getLayColorASIRGB(string layName)
        {
            // Stays 0 for a missing layer, which is also the packed value of black.
            int asirgb = 0;
            using (DocumentLock doclock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                if (hasLay(db, layName))
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyTbl = acTrans.GetObject(db.LayerTableId,
                                                               OpenMode.ForRead) as LayerTable;

                        LayerTableRecord acLyTblRec =
                           acTrans.GetObject(acLyTbl[layName],
                                             OpenMode.ForWrite) as LayerTableRecord;
                        acLyTbl.UpgradeOpen();
                        Color clr = acLyTblRec.Color;
                        // The layer's color is packed the same way as the entity color in
                        // getColorASIRGB, so both can be compared directly.
                        asirgb=GetRGB(clr.Red, clr.Green, clr.Blue);

                        acTrans.Commit();
                    }
                }
            }
            return asirgb;
        }

        /// <summary>
        /// 将rgb值合并成ASIRGB值
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static int GetRGB(int r, int g, int b)
        {
            // Red goes in the low byte, green in the next and blue in the third. For example,
            // r=10, g=20, b=30 gives 30<<16 = 1966080, plus 20<<8 = 5120, plus 10, which is
            // 1971210.
            return b << 16 | (ushort)(((ushort)g) << 8 | r);
        }

        /// <summary>
        /// 从ASIRGB值中拆分出单独的颜色分量
        /// </summary>
        /// <param name="rgb"></param>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        public static void DecomposeRGB(int rgb, ref int r, ref int g, ref int b)
        {
            // Reverses GetRGB by division. For 1971210, b = 1971210 / 65536 = 30, leaving 5130; g
            // = 5130 / 256 = 20, and r = 5130 - 5120 = 10.
            b = rgb / (256 * 256);
            g = (rgb - b * 256 * 256) / 256;
            r = rgb - b * 256 * 256 - g * 256;
        }

        /// <summary>
        /// 获取层线宽
        /// </summary>
        /// <param name="layName"></param>
        /// <returns>线宽枚举对应的数值，-1为没有此层，0为随层</returns>
        public static double getLayLineW(string layName)
        {
            // Stays -1 when the layer is missing; 0 stands for the default line weight.
            double dlw = -1;
            using (DocumentLock doclock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                if (hasLay(db, layName))
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyTbl = acTrans.GetObject(db.LayerTableId,
                                                               OpenMode.ForRead) as LayerTable;

                        LayerTableRecord acLyTblRec =
                           acTrans.GetObject(acLyTbl[layName],
                                             OpenMode.ForWrite) as LayerTableRecord;
                        acLyTbl.UpgradeOpen();
                        LineWeight linewt = acLyTblRec.LineWeight;
                        // The enum is matched by its name, so only ByLineWeightDefault maps to 0.
                        // Other values such as ByLayer or ByBlock go through LineWToDouble as
                        // their negative integers.
                        if (linewt.ToString() == "ByLineWeightDefault")
                            dlw = 0;
                        else
                            dlw = LineWToDouble(linewt); ;
                        acTrans.Commit();
                    }
                }
            }
            return dlw;
        }

        /// <summary>
        /// 线宽枚举值转成数字显示
        /// </summary>
        /// <param name="pLineW"></param>
        /// <returns></returns>
        public static double LineWToDouble(LineWeight pLineW)
        {
            // LineWeight values are in hundredths of a millimetre, so LineWeight050 (50) becomes
            // 0.5.
            return (int)(pLineW) / 100.0d;
        }

        /// <summary>
        /// 线宽数字转成线宽枚举
        /// </summary>
        /// <param name="fLineW"></param>
        /// <returns>LineWeight枚举</returns>
        public static LineWeight DoubleToLineW(double fLineW)
        {
            // The inverse of LineWToDouble: the cast truncates toward zero, so 0.5 becomes 50,
            // which is LineWeight050.
            return (LineWeight)(int)(fLineW * 100);
        }

        /// <summary>
        /// 获取层线型名称
        /// </summary>
        /// <param name="layName"></param>
        /// <returns></returns>
        public static string getLayLineTypeStr(string layName)
        {
            // Stays empty when the layer is not found.
            string sTypeName = "";
            using (DocumentLock doclock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                if (hasLay(db, layName))
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        LayerTable acLyTbl = acTrans.GetObject(db.LayerTableId,
                                                               OpenMode.ForRead) as LayerTable;

                        LayerTableRecord acLyTblRec =
                           acTrans.GetObject(acLyTbl[layName],
                                             OpenMode.ForWrite) as LayerTableRecord;
                        acLyTbl.UpgradeOpen();
                        ObjectId ltypeId = acLyTblRec.LinetypeObjectId;

                        LinetypeTable ltypeTbl =
						 acTrans.GetObject(db.LinetypeTableId,
										   OpenMode.ForRead) as LinetypeTable;

                        // The name is read from the record that the layer's LinetypeObjectId
                        // points to.
                        LinetypeTableRecord ltypeTblRec = acTrans.GetObject(ltypeId, OpenMode.ForRead) as LinetypeTableRecord;
                        sTypeName = ltypeTblRec.Name;

                        acTrans.Commit();
                    }
                }
            }
            return sTypeName;
        }

        /// <summary>
        /// 获取Polyline多段线全局线宽
        /// </summary>
        /// <param name="pPl"></param>
        public static double getPlCostW(Polyline pPl)
        {
            // Returns the polyline's constant width; this is the width of the polyline itself, not
            // the line weight property.
            return pPl.ConstantWidth;
        }

        /// <summary>
        /// 获取实体图层
        /// </summary>
        /// <param name="mEnt"></param>
        /// <returns></returns>
        public static string getEntLayer(Entity mEnt)
        {
            return mEnt.Layer;
        }

        /// <summary>
        /// 重载getEntLayer
        /// </summary>
        /// <param name="objid"></param>
        /// <returns></returns>
        public static string getEntLayer(ObjectId objid)
        {
            // The entity is opened through OpenObject with a null first argument. It is disposed
            // once its layer name has been copied out.
            string sLayName = "";
            Entity mEnt = OpenObject(null, objid, OpenMode.ForRead);
            sLayName = mEnt.Layer;
            mEnt.Dispose();
            return sLayName;
        }



        /// <summary>
        /// 获取图块实体比例
        /// </summary>
        /// <param name="mEnt"></param>
        /// <returns></returns>
        public static string getBlockScale(Entity mEnt)
        {
            // Only the X scale factor is returned, as a string; anything that is not a block
            // reference gives an empty string.
            string scaleXYZ = "";
            if (mEnt is BlockReference)
            {
                scaleXYZ=((mEnt as BlockReference).ScaleFactors.X).ToString();
            }
            return scaleXYZ;
        }

        /// <summary>
        /// 获取文字内容字符串
        /// </summary>
        /// <param name="mEnt"></param>
        /// <returns></returns>
        public static string getEntTextString(Entity mEnt)
        {
            // Returns an empty string for any entity that is not a text type.
            string scontent = "";
            if (mEnt is DBText)
            {
                scontent = (mEnt as DBText).TextString;
            }
            else if (mEnt is MText)
            {
                // For MText, Text gives the displayed string without inline formatting codes,
                // unlike Contents.
                scontent = (mEnt as MText).Text;
            }
            else if (mEnt is AttributeReference)
            {
                scontent = (mEnt as AttributeReference).TextString;
            }
            return scontent;
        }

        /// <summary>
        /// 获取文字字体字符串
        /// </summary>
        /// <param name="mEnt"></param>
        /// <returns></returns>
        public static string getEntTextFont(Entity mEnt)
        {
            string fontname = "";
            if (mEnt is DBText)
            {
                // This returns the text style name, not a font file name; other entity types get
                // an empty string.
                fontname = (mEnt as DBText).TextStyleName;
            }
            else if (mEnt is MText)
            {
                fontname = (mEnt as MText).TextStyleName;
            }
            return fontname;
        }

        /// <summary>
        /// 获取图块名称
        /// </summary>
        /// <param name="mEnt"></param>
        /// <returns></returns>
        public static string getBlockName(Entity mEnt)
        {
            // Empty for entities that are not block references.
            string sBlkName = "";
            if (mEnt is BlockReference)
            {
                BlockReference blkref = mEnt as BlockReference;
                sBlkName = blkref.Name;
            }
            return sBlkName;
        }
		#endregion


		#region 实体变换代码实现

		#region 实体复制
		/// <summary>
		/// 复制实体到指定位置
		/// </summary>
		/// <param name="ent">待复制的实体</param>
		/// <param name="sourcePt">移动的源点</param>
		/// <param name="targetPt">移动的目标点</param>
		/// <returns>实体复制到指定位置</returns>
		public static Entity CopyTo(Entity ent, Point3d sourcePt, Point3d targetPt)
		{
			// The displacement from source to target is applied to a new copy. The original entity
			// is not changed, and the copy is not added to any database.
			Matrix3d m = Matrix3d.Displacement(targetPt - sourcePt);
			return ent.GetTransformedCopy(m);
		}

		#endregion

		#region 平移
		/// <summary>
		/// 将实体根据平移向量进行变换平移
		/// </summary>
		/// <param name="ent">待平移的实体</param>
		/// <param name="basePt">移动的基点</param>
		/// <param name="targetPt">移动的目标点</param>
		public static void Move(Entity ent, Point3d basePt, Point3d targetPt)
		{
			// TransformBy changes the entity in place, so it must already be open for write.
			Vector3d moveVec = targetPt - basePt;
			Matrix3d m = Matrix3d.Displacement(moveVec);
			ent.TransformBy(m);
		}

		#endregion
		#region 旋转
		/// <summary>
		/// 将实体根据图形变换矩阵进行旋转
		/// </summary>
		/// <param name="ent">待旋转的实体</param>
		/// <param name="basePt">旋转轴上一点</param>
		/// <param name="angle">旋转角</param>
		/// <param name="Axis">旋转轴方向</param>
		public static void Rotate(Entity ent, Point3d basePt, double angle, Vector3d Axis)
		{
			// The angle is in radians, and the rotation is about the axis through basePt. For
			// example, Math.PI / 2 about Vector3d.ZAxis turns the entity a quarter turn
			// counterclockwise in the XY plane.
			Matrix3d m = Matrix3d.Rotation(angle, Axis, basePt);
			ent.TransformBy(m);
		}

		#endregion
		#region 缩放
		/// <summary>
		/// 将实体根据比例因子、缩放坐标进行变换缩放
		/// </summary>
		/// <param name="ent">待缩放的实体</param>
		/// <param name="basePt">缩放操作的基点</param>
		/// <param name="scaleFactor">比例因子</param>
		public static void Scale(Entity ent, Point3d basePt, double scaleFactor)
		{
			// Scales uniformly about basePt; a factor of 2 doubles every distance from that point.
			Matrix3d m = Matrix3d.Scaling(scaleFactor, basePt);
			ent.TransformBy(m);
		}

		#endregion
		#region 缩放显示

		/// <summary>
		/// 实体全屏显示
		/// </summary>
		/// <param name="ed">编辑器对象</param>
		public static void ZoomExtents(Editor ed)
		{
			// Extents are read from the editor's document database, while the lock is taken on
			// CAcadDb.acDoc.
			Database db = ed.Document.Database;
			using (DocumentLock doclock = CAcadDb.acDoc.LockDocument())
			{
				// Recomputes the database extents so the test below sees the current geometry.
				db.UpdateExt(true);
				// When Extmax.X is less than Extmin.X the extents hold no geometry, so the drawing
				// limits are used for the zoom window instead.
				if (db.Extmax.X < db.Extmin.X)
				{
					// A default Plane is the world XY plane, which lifts the 2D limit points to 3D
					// points with Z = 0.
					Plane plane = new Plane();
					Point3d cornerMin = new Point3d(plane, db.Limmin);
					Point3d cornerMax = new Point3d(plane, db.Limmax);
					ZoomWindow_B07(cornerMin, cornerMax);
				}
				else
				{
					ZoomWindow_B07(db.Extmin, db.Extmax);
				}
			}
		}
		#endregion
		#endregion

        /// <summary>
        /// 编辑属性块
        /// </summary>
        /// <param name="bref"></param>
        public static void EditRefObj(BlockReference bref)
        {
            // Works on the active document's database, whichever document the reference came from.
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (DocumentLock doclock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
                Transaction acTrans = tm.StartTransaction();
                try
                {
                    BlockTable bt = tm.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                    // Opens the block definition behind the reference for write, not the reference
                    // itself.
                    BlockTableRecord btr = (BlockTableRecord)tm.GetObject(bref.BlockTableRecord, OpenMode.ForWrite, false);
                    foreach (ObjectId objid in btr)
                    {
                        // Each entity in the definition is opened for write within the same
                        // transaction, which is committed below.
                        Entity ent = (Entity)acTrans.GetObject(objid, OpenMode.ForWrite);
                    }
                    acTrans.Commit();
                    acTrans.Dispose();
                }
                catch (System.Exception ex)
                {
                    // Any exception is reported on the command line, and the transaction is
                    // disposed without a commit, so no changes are kept.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.
                        Editor.WriteMessage(ex.Message);
                    acTrans.Dispose();
                    return;
                }
            }
        }

        #region 样式设置

        /// <summary>
        /// Assigns the style to the text entity, which must already be open for write.
        /// </summary>
        private static void SetTextStyle(ObjectId styleid, ref DBText dbtxt)
        {
            dbtxt.TextStyleId = styleid;
        }

        /// <summary>
        /// MText overload; the same rule applies: the entity must be open for write.
        /// </summary>
        private static void SetTextStyle(ObjectId styleid, ref MText mtxt)
        {
            mtxt.TextStyleId = styleid;
        }
        #endregion
    }
}
