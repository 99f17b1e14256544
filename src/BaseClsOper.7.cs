using System;
using System.Collections.Generic;

using MapGIS.GeoObjects;
using MapGIS.GeoDataBase;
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
        public static ObjectCls bridadorOclsImportFrom6x(string strPath, DataBase db, string strClsName, int nDsId, bool bShowProgress)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 从6x文件导入获取临时简单要素类
        /// </summary>
        public static SFeatureCls bridadorGetTempSfclsFrom6x(string strPath, GeomType geomType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 从6x文件导入获取临时注记类
        /// </summary>
        public static AnnotationCls bridadorGetTempAclsFrom6x(string strPath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 从shp文件导入类
        /// </summary>
        public static List<IVectorCls> bridadorClsImportFromShp(string strPath, DataBase db, int nDsId, object objReserved, bool bShowProgress)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 从dbf文件导入对象类
        /// </summary>
        public static ObjectCls bridadorOclsImportFromDbf(string strPath, DataBase db, string strClsName, int nDsId, bool bShowProgress)
        {
            throw new NotImplementedException();
        }
    }
}
