/*
 * Imports records from .wb, .dbf and shp files into classes of a MapGIS database. Each public
 * method creates an empty target class, either in the given database or in a temporary one, and
 * passes it to bridadorClsImportFromFile. That helper runs a DataConvert from the file into the
 * class and returns the record count. When nothing is converted, the helper closes the target
 * class and removes it from its database, so callers only check the count and return the class or
 * null.
 */
using System;
using System.Collections.Generic;

using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Convert;
using Bridador.BaseOper;


namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 6x、shp、dbf文件导入
    /// </summary>
    public static partial class BaseClsOper
    {
        /// <summary>
        /// 从6x表文件导入对象类
        /// </summary>
        /// <param name="strPath">6x表文件(.wb)</param>
        /// <param name="db">目标数据库</param>
        /// <param name="strClsName">对象类名称</param>
        /// <param name="nDsId">要素集ID</param>
        /// <param name="bShowProgress">是否输出导入信息</param>
        /// <returns>对象类，没有导入记录时为null</returns>
        public static ObjectCls bridadorOclsImportFrom6x(string strPath, DataBase db, string strClsName, int nDsId, bool bShowProgress)
        {
            // The .wb and .dbf entry points share one helper, so both build an object class in the
            // same way.
            return bridadorOclsImportFromFile(strPath, db, strClsName, nDsId, bShowProgress);
        }

        /// <summary>
        /// 从6x文件导入获取临时简单要素类
        /// </summary>
        /// <param name="strPath">6x文件(.wt/.wl/.wp)</param>
        /// <param name="geomType">要取的几何类型</param>
        /// <returns>临时要素类，文件中没有该类型的要素时为null</returns>
        public static SFeatureCls bridadorGetTempSfclsFrom6x(string strPath, GeomType geomType)
        {
            // A blank path returns null before any temporary database is opened.
            if (string.IsNullOrWhiteSpace(strPath))
            {
                return null;
            }
            DataBase dbTemp = DataBase.OpenTempDB();
            try
            {
                SFeatureCls sfcls = new SFeatureCls(dbTemp);
                // A GUID name keeps each call's class apart inside the temporary database. A
                // Create result of zero or less means the class could not be made.
                if (sfcls.Create(Guid.NewGuid().ToString(), geomType, 0, 0, new Fields()) <= 0)
                {
                    return null;
                }
                // A count of zero or less has already made the helper remove the class, so no
                // empty class is left behind.
                return bridadorClsImportFromFile(strPath, sfcls, false) > 0 ? sfcls : null;
            }
            catch (System.Exception ex)
            {
                DebugTool.yDebugStr("从6x数据中获取临时要素类失败:" + ex.Message);
                return null;
            }
            finally
            {
                // The temporary database is freed on every path, including the early null return
                // and the catch block.
                DataBase.FreeTempDB(dbTemp);
            }
        }

        /// <summary>
        /// 从6x文件导入获取临时注记类
        /// </summary>
        /// <param name="strPath">6x点文件(.wt)</param>
        /// <returns>临时注记类，文件中没有注记时为null</returns>
        public static AnnotationCls bridadorGetTempAclsFrom6x(string strPath)
        {
            if (string.IsNullOrWhiteSpace(strPath))
            {
                return null;
            }
            DataBase dbTemp = DataBase.OpenTempDB();
            try
            {
                AnnotationCls acls = new AnnotationCls(dbTemp);
                // The annotation class is made as a text annotation class, with an empty field
                // list, under a GUID name.
                if (acls.Create(Guid.NewGuid().ToString(), AnnType.AnnTypeText, 0, 0, new Fields()) <= 0)
                {
                    return null;
                }
                return bridadorClsImportFromFile(strPath, acls, false) > 0 ? acls : null;
            }
            catch (System.Exception ex)
            {
                DebugTool.yDebugStr("从6x数据中获取临时注记类失败:" + ex.Message);
                return null;
            }
            finally
            {
                DataBase.FreeTempDB(dbTemp);
            }
        }

        /// <summary>
        /// 从shp文件导入类：点、线、区要素按文件的类型导入为一个要素类，带文字的点导入为注记类；
        /// 类名取文件名，库中已有时加序号
        /// </summary>
        /// <param name="strPath">shp文件</param>
        /// <param name="db">目标数据库</param>
        /// <param name="nDsId">要素集ID</param>
        /// <param name="objReserved">保留</param>
        /// <param name="bShowProgress">是否输出导入信息</param>
        /// <returns>导入的类（没有导入时为空）</returns>
        public static List<IVectorCls> bridadorClsImportFromShp(string strPath, DataBase db, int nDsId, object objReserved, bool bShowProgress)
        {
            List<IVectorCls> lvc = new List<IVectorCls>();
            if (string.IsNullOrWhiteSpace(strPath) || db == null)
            {
                return lvc;
            }
            string strName = System.IO.Path.GetFileNameWithoutExtension(strPath);
            // One feature class is tried for each geometry type. Any class that gets no records is
            // removed by the helper and is left out of the list.
            foreach (GeomType type in new GeomType[] { GeomType.Pnt, GeomType.Lin, GeomType.Reg })
            {
                SFeatureCls sfcls = new SFeatureCls(db);
                // A free name is looked up again for each type, because a class kept from an
                // earlier pass takes the plain name. For example, roads.shp with points and lines
                // gives "roads" and then "roads_1".
                if (sfcls.Create(bridadorGetFreeClsName(db, XClsType.SFCls, strName), type, nDsId, 0, new Fields()) > 0
                    && bridadorClsImportFromFile(strPath, sfcls, bShowProgress) > 0)
                {
                    lvc.Add(sfcls);
                }
            }
            AnnotationCls acls = new AnnotationCls(db);
            // The annotation name is checked only against annotation classes, so it can match the
            // name of a feature class made above.
            if (acls.Create(bridadorGetFreeClsName(db, XClsType.ACls, strName), AnnType.AnnTypeText, nDsId, 0, new Fields()) > 0
                && bridadorClsImportFromFile(strPath, acls, bShowProgress) > 0)
            {
                lvc.Add(acls);
            }
            return lvc;
        }

        /// <summary>
        /// 从dbf文件导入对象类
        /// </summary>
        /// <param name="strPath">dbf文件</param>
        /// <param name="db">目标数据库</param>
        /// <param name="strClsName">对象类名称</param>
        /// <param name="nDsId">要素集ID</param>
        /// <param name="bShowProgress">是否输出导入信息</param>
        /// <returns>对象类，没有导入记录时为null</returns>
        public static ObjectCls bridadorOclsImportFromDbf(string strPath, DataBase db, string strClsName, int nDsId, bool bShowProgress)
        {
            // The .dbf entry point uses the same path as the .wb one.
            return bridadorOclsImportFromFile(strPath, db, strClsName, nDsId, bShowProgress);
        }

        /// <summary>
        /// 在库中建对象类，导入文件(.wb/.dbf)的记录
        /// </summary>
        private static ObjectCls bridadorOclsImportFromFile(string strPath, DataBase db, string strClsName, int nDsId, bool bShowProgress)
        {
            // An empty class name is rejected along with a blank path or a null database.
            if (string.IsNullOrWhiteSpace(strPath) || db == null || string.IsNullOrEmpty(strClsName))
            {
                return null;
            }
            ObjectCls ocls = new ObjectCls(db);
            // If Create fails, null is returned and no import is attempted.
            if (ocls.Create(strClsName, nDsId, 0, new Fields()) <= 0)
            {
                return null;
            }
            return bridadorClsImportFromFile(strPath, ocls, bShowProgress) > 0 ? ocls : null;
        }

        /// <summary>
        /// 把文件中合目标类的记录转入目标类（目标类没有字段时取文件的字段）；
        /// 没有转入记录时关闭并删除目标类
        /// </summary>
        /// <returns>转入的记录数</returns>
        private static int bridadorClsImportFromFile(string strPath, IVectorCls vclsTo, bool bShowProgress)
        {
            int nCount = 0;
            DataConvert cvt = new DataConvert();
            // Convert runs only when both the source and the destination open. Otherwise nCount
            // stays 0 and the target is removed below.
            if (cvt.OpenSource(strPath) > 0 && cvt.OpenDestination(vclsTo) > 0)
            {
                nCount = cvt.Convert();
            }
            // The converter is closed and disposed whether or not the conversion ran.
            cvt.Close();
            cvt.Dispose();
            if (bShowProgress)
            {
                DebugTool.yDebugStr(string.Format("导入{0}到{1}:{2}条", strPath, vclsTo.ClsName, nCount));
            }
            if (nCount <= 0)
            {
                // The database, name and type are read before Close, because Remove works by name
                // on the database after the class object is closed.
                DataBase db = vclsTo.GDataBase;
                string strName = vclsTo.ClsName;
                XClsType type = vclsTo.ClsType;
                vclsTo.Close();
                // Any type other than SFCls or ACls is removed as an object class.
                if (type == XClsType.SFCls)
                {
                    SFeatureCls.Remove(db, strName);
                }
                else if (type == XClsType.ACls)
                {
                    AnnotationCls.Remove(db, strName);
                }
                else
                {
                    ObjectCls.Remove(db, strName);
                }
            }
            return nCount;
        }

        /// <summary>
        /// 库中该种类没有用到的类名：strName，已有时为strName_1、strName_2……
        /// </summary>
        private static string bridadorGetFreeClsName(DataBase db, XClsType type, string strName)
        {
            string strFree = strName;
            // Names are checked only within the given class type. For example, with "roads" and
            // "roads_1" taken, i=1 is in use and i=2 gives "roads_2".
            for (int i = 1; db.XClsIsExist(type, strFree) > 0; i++)
            {
                strFree = strName + "_" + i;
            }
            return strFree;
        }
    }
}
