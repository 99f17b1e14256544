// Stand-in for the SDK: namespace MapGIS.GeoDataBase.Convert.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GISControl;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Config;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoMap;
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoDataBase.Convert
{
    public enum ConvertOptionType
    {
        ConvertOptionGenerateCacheFile,
        conOption_SubUseScreenSref,
    }

    public class DataConvert
    {
        public DataConvert() { }
        public void Close() { throw new NotImplementedException(); }
        public int Convert() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public int OpenDestination(IBasCls vclsTo) { throw new NotImplementedException(); }
        public int OpenDestination(string strDanUrl) { throw new NotImplementedException(); }
        public int OpenSource(IBasCls vcls) { throw new NotImplementedException(); }
        public int OpenSource(string str6XPath) { throw new NotImplementedException(); }
        public void SetAppendMode() { throw new NotImplementedException(); }
        public void SetOption(ConvertOptionType p1, bool p2) { throw new NotImplementedException(); }
    }

    public class MPDNativeInterface
    {
        public MPDNativeInterface() { }
        public void RegisterCallback() { throw new NotImplementedException(); }
    }

    public class SelectToClsOption
    {
        public SelectToClsOption() { }
        public void Dispose() { throw new NotImplementedException(); }
        public void SetOption(SelToClsType p1, int p2) { throw new NotImplementedException(); }
    }

    public enum SelToClsType
    {
        AppAttr,
    }
}
