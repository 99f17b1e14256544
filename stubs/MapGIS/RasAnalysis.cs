// Stand-in for the SDK: namespace MapGIS.RasAnalysis.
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
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoMap;
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;

namespace MapGIS.RasAnalysis
{
    public class RasImgSubset
    {
        public RasImgSubset() { }
        public void IsAddClipAOI(bool p1) { throw new NotImplementedException(); }
        public int RsClipCatalogBySFCls(SFeatureCls m_clipSFCls, sbyte p2, sbyte p3, string strOutURL) { throw new NotImplementedException(); }
        public int RsClipImageBySFCls(SFeatureCls m_clipSFCls, byte p2, sbyte p3, string strOutURL) { throw new NotImplementedException(); }
        public void SetData(RasterDataSet pRasDataSet, int[] bands) { throw new NotImplementedException(); }
        public void SetData(RasterCatalog sfclsSrc) { throw new NotImplementedException(); }
    }

    public enum RasterClipMethod
    {
        OutToMapScope,
    }

    public enum RasterInterpMethod
    {
        Bilinear,
    }

    public class RasTrans
    {
        public RasTrans() { }
        public long RsImgTrans(string strSrcUrl, string strDanUrl, string p3) { throw new NotImplementedException(); }
    }
}
