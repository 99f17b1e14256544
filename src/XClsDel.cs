/*
 * Deletes a named class from a MapGIS database. It first looks up the class's index with
 * XClsIsExist, then calls the remove routine that matches the class type. Simple feature,
 * annotation, object and DEM classes are handled; for any other type nothing is removed. The
 * result is 1 when a removal call succeeds and 0 in every other case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects;

namespace Bridador.BaseGisOper
{
    public class XClsDel
    {
        public XClsDel()
        {
        }
        /// <summary>
        ///  remove the class with the given name and type from the database
        /// </summary>
        /// <param name="datDsn">the database holding the class</param>
        /// <param name="strClsName">name of the class</param>
        /// <param name="type">type of the class</param>
        public long RemoveXCls(MapGIS.GeoDataBase.DataBase datDsn, String strClsName, MapGIS.GeoDataBase.XClsType type)
        {
            int nIndex = 0;

            // XClsIsExist returns a positive index for an existing class; zero or a negative value
            // means not found, and the method returns 0.
            nIndex = datDsn.XClsIsExist(type, strClsName);
            if (!(nIndex > 0))
            {     //类不存在    
                return 0;
            }

            // Each branch passes the index found above to the static Remove of the matching class
            // type; DEM classes go through RasterDataSet.DeleteFromGDB.
            if (type.Equals(MapGIS.GeoDataBase.XClsType.SFeatureClass))
            {
                if (MapGIS.GeoDataBase.SFeatureCls.Remove(datDsn, nIndex))
                {
                    return 1;
                }
            }
            else if (type.Equals(MapGIS.GeoDataBase.XClsType.SAnnotationClass))
            {
                if (MapGIS.GeoDataBase.AnnotationCls.Remove(datDsn, nIndex))
                {
                    return 1;
                }
            }
            else if (type.Equals(MapGIS.GeoDataBase.XClsType.SObjectClass))
            {
                if (MapGIS.GeoDataBase.ObjectCls.Remove(datDsn, nIndex))
                {
                    return 1;
                }
            }
            else if (type.Equals(MapGIS.GeoDataBase.XClsType.DemClass))
            {
                //栅格要素类
                if (MapGIS.GeoDataBase.GeoRaster.RasterDataSet.DeleteFromGDB(datDsn, nIndex))
                {
                    return 1;
                }
            }

            // Reached for an unsupported type, or when the matching remove call returns false.
            return 0;
        }
    }


}
