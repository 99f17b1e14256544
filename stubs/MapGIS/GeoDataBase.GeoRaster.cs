// Stand-in for the SDK: namespace MapGIS.GeoDataBase.GeoRaster.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GISControl;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Config;
using MapGIS.GeoDataBase.Convert;
using MapGIS.GeoMap;
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoDataBase.GeoRaster
{
    public enum RasAccessType
    {
        AccessReadWrite,
    }

    public class RasterCatalog : IBasCls
    {
        public RasterCatalog() { }
        public IXClsInfo ClsInfo { get; }
        public string ClsName { get; set; }
        public DataBase GDataBase { get; }
        public RasterDataSet GetItem(int nIndex) { throw new NotImplementedException(); }
        public string GetItemName(int i) { throw new NotImplementedException(); }
        public int GetItemNum() { throw new NotImplementedException(); }
        public void Open(string strOldClsName) { throw new NotImplementedException(); }
        public void OpenByURL(string strOutURL) { throw new NotImplementedException(); }
        public void SetInfo(RcatInfo pInfoOut) { throw new NotImplementedException(); }
        public int ClsID { get; }
        public XClsType ClsType { get; }
    }

    public class RasterDataSet : IBasCls
    {
        public RasterDataSet(DataBase svrDsn) { }
        public long BandCount { get; }
        public string ClsName { get; }
        public string URL { get; }
        public void Close() { throw new NotImplementedException(); }
        public static bool DeleteFromGDB(DataBase datDsn, int nIndex) { throw new NotImplementedException(); }
        public int GetBandNum() { throw new NotImplementedException(); }
        public SRefData GetProj() { throw new NotImplementedException(); }
        public void Open(string strClsName, RasAccessType p2) { throw new NotImplementedException(); }
        public int ClsID { get; }
        public IXClsInfo ClsInfo { get; }
        public XClsType ClsType { get; }
        public DataBase GDataBase { get; }
    }

    public class RcatInfo : IXClsInfo
    {
        public int SrID { get; set; }
        public int DsID { get; }
        public string Name { get; }
        public string Owner { get; }
    }
}
