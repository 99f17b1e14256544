using System;

namespace Bridador.BaseGisOper
{
    using MapGIS.GeoDataBase;
    using MapGIS.GeoDataBase.GeoRaster;

    /// <summary>
    /// Renames data classes in a database.
    /// </summary>
    public class XCLsReName
    {
        /// <summary>
        /// 7x 重命名要素类
        /// </summary>
        /// <param name="svrDsn"></param>
        /// <param name="strOldClsName"></param>
        /// <param name="strNewClsName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public long XClsReName7x(DataBase svrDsn, string strOldClsName, string strNewClsName, XClsType type)
        {
            int lret = 0;
            long lrst = 0;
            lret = svrDsn.XClsIsExist(type, strOldClsName);
            if (lret <= 0)
                return lrst;

            if (type.Equals(XClsType.XClsTypeFeatureCls)
                || type.Equals(XClsType.XClsTypeAnnotationCatalog)
                || type.Equals(XClsType.XClsTypeObjectCatalog))
            {
                // The class object comes from the database by type, is opened by its old name, and
                // the new name is set through ClsName.
                IBasCls ret = svrDsn.GetXClass(type);
                IVectorCls bas = ret as IVectorCls;
                bas.Open(strOldClsName, 1);
                bas.ClsName = strNewClsName;
                bas.Close();

                lrst = 1;
            }
            else if (type.Equals(XClsType.XClsTypeRasterCatalog))
            {
                IBasCls ret = svrDsn.GetXClass(type);
                // The raster catalog comes from the database by type, so the catalog of that name
                // in this database is opened, renamed and closed.
                MapGIS.GeoDataBase.GeoRaster.RasterCatalog rcs = ret as RasterCatalog;
                rcs.Open(strOldClsName);
                rcs.ClsName = strNewClsName;
                rcs.Close();

                lrst = 1;
            }
            return lrst;
        }
    }
}
