/*
 * Creates named AutoCAD materials and stores them in the current drawing's material dictionary,
 * and shifts 3D solids along the Z axis. CreaMaterial builds a white material with a file-based
 * diffuse map and passes it to addMaterial. addMaterial asks hasMaterial whether the name already
 * exists. If it does, the stored material is overwritten in place; if not, the new material is
 * added. Both dictionary methods lock the active document and run their own transaction on
 * CAcadDb.CurrentDB.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Linq;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;
using System.Runtime.InteropServices;

namespace AcEdPublicDll
{
   public class CAcadSolid
   {
        /// <summary>
        /// These entry points are resolved from the native ArxYjtObj.arx module on first call, so
        /// that module must be loadable and export these names.
        /// </summary>
        [DllImport("ArxYjtObj.arx", EntryPoint = "dllCreMat")]
        public extern static int dllCreMat(string parmMaterName,string parmFileName, double parmFScale);

        [DllImport("ArxYjtObj.arx", EntryPoint = "dllLoopCrosses")]
        public extern static int dllLoopCrosses(string  strHand);

        [DllImport("ArxYjtObj.arx", EntryPoint = "SendEsc")]
        public extern static int SendEsc();

        //创建材质
        public static  ObjectId CreaMaterial(string  MaterName, string MaterFileName, double fScale)
        {
            // Starts as the null id and is filled through the ref parameter of addMaterial.
            ObjectId idm = new ObjectId();
            // Full-strength white override colour, reused below for the ambient and specular
            // components.
            MaterialColor ma = new MaterialColor(Method.Override, 1.0, new EntityColor(255, 255, 255));
             MaterialMap mm = new MaterialMap(Source.File, MaterFileName, null, 1.0, null);

            Autodesk.AutoCAD.DatabaseServices.Material mMaterial = new Autodesk.AutoCAD.DatabaseServices.Material();
            mMaterial.Name = MaterName;
            mMaterial.Diffuse = new MaterialDiffuseComponent(ma, mm);
            mMaterial.Ambient = ma;
            mMaterial.Specular = new MaterialSpecularComponent(ma, new MaterialMap(), 1);
            mMaterial.Mode = Mode.Realistic;

     
            addMaterial(mMaterial, ref idm);

            return idm;
        }

        //将材质添加到数据库
        public static bool addMaterial(Autodesk.AutoCAD.DatabaseServices.Material mMaterial, ref ObjectId id)
        {
            bool bRet = true;

            DBDictionary pDict;
            ObjectId materDictId = CAcadDb.CurrentDB.MaterialDictionaryId;
            using (DocumentLock doclock = CAcadDb.acDoc.LockDocument())
            {
                Transaction pTran = CAcadDb.CurrentDB.TransactionManager.StartTransaction();
                using (pTran)
                {
                    pDict = pTran.GetObject(materDictId, OpenMode.ForWrite) as DBDictionary;
                    
                    // 查看是否有相同材质名
                    if (hasMaterial(mMaterial.Name, ref id))
                    {
                        id = pDict.GetAt(mMaterial.Name);
                        Autodesk.AutoCAD.DatabaseServices.Material eMaterial = pTran.GetObject(id, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Material;
                        // Overwriting the stored material keeps its ObjectId, so entities already
                        // using this material show the new settings.
                        eMaterial.CopyFrom(mMaterial);
                        mMaterial.Dispose();//新建的材质未入库，已复制，释放
                    }
                    else
                    {
                        // SetAt returns the new id, and AddNewlyCreatedDBObject hands ownership to
                        // the transaction, so the object is saved only if Commit runs.
                        id = pDict.SetAt(mMaterial.Name, mMaterial);
                        pTran.AddNewlyCreatedDBObject(mMaterial, true);
                        bRet = true;
                    }
                    ///   commit the transaction

                    pTran.Commit();
                }
            }
            return bRet;
        }
        //
        // Summary: 
        // 判断数据中是否有相同的材质

        public static bool hasMaterial(string MaterName, ref ObjectId id)
        {
            bool bRet = true;
            // Reset first so that a name that is not found leaves ObjectId.Null in the caller's
            // id.
            id = new ObjectId();
            DBDictionary dict;
            ObjectId matId = CAcadDb.CurrentDB.MaterialDictionaryId;
            using (DocumentLock doclock = CAcadDb.acDoc.LockDocument())
            {
                Transaction pTran = CAcadDb.CurrentDB.TransactionManager.StartTransaction();
                using (pTran)
                {
                    dict = pTran.GetObject(matId, OpenMode.ForRead) as DBDictionary;
                    if (dict.Contains(MaterName))
                    {
                        id = dict.GetAt(MaterName);
                    }
                    else
                    {
                        bRet = false;
                    }
                    pTran.Commit();

                }
            }
            return bRet;
        }

        /// <summary>
        /// Moves along Z by vZ, so vZ = 2.5 takes a vertex at (1,2,3) to (1,2,5.5). With bCopy the
        /// clone is moved and the original is left alone; the clone is not in any database until
        /// the caller adds it.
        /// </summary>
        public static Solid3d CopyMove(Solid3d mSolid, double  vZ, bool bCopy)
        {
            if (bCopy)
            {
                Solid3d pNode = mSolid.Clone() as Solid3d;
                Vector3d v = Vector3d.ZAxis;
                Matrix3d m = Matrix3d.Displacement(v * vZ);
                pNode.TransformBy(m);
                return pNode;
            }
            else
            {
                // Moves the passed solid itself, so a database-resident solid must already be open
                // for write.
                Vector3d v = Vector3d.ZAxis;
               
                Matrix3d m = Matrix3d.Displacement(v * vZ);  //创建一个移动矩阵
                mSolid.TransformBy(m);
                return mSolid;
            }
        }

    }
}
