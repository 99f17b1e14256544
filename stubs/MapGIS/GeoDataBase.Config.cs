// Stand-in for the SDK: namespace MapGIS.GeoDataBase.Config.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GISControl;
using MapGIS.GeoDataBase;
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
using MapGIS.RasAnalysis;

namespace MapGIS.GeoDataBase.Config
{
    public static class EnvConfig
    {
        public static string GetConfigDirectory(SysConfigDirType p1) { throw new NotImplementedException(); }
    }

    public static class SvcConfig
    {
        public static int Count { get; }
        public static SvcInfo Get(int i) { throw new NotImplementedException(); }
    }

    public class SvcInfo
    {
        public string DNSName { get; }
        public string IpAdd { get; }
        public string Name { get; }
    }

    public enum SysConfigDirType
    {
        Config,
    }
}
