// Stand-in for the SDK: namespace MapGIS.GeoObjects.SpatialRef.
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
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoObjects.SpatialRef
{
    public class SpatialRefMng
    {
        public int Append(SRefData sfData) { throw new NotImplementedException(); }
        public int AppendEx(SRefData sfRef) { throw new NotImplementedException(); }
        public SRefData Get(int nRefSrcID) { throw new NotImplementedException(); }
        public int GetID(string strDesRefName) { throw new NotImplementedException(); }
    }

    public class SRefData
    {
        public SRefData() { }
        public string GCSName { get; }
        public double Lon { get; }
        public object PCSName { get; }
        public string SRSName { get; }
        public object Zone { get; }
        public object ZoneType { get; }
        public SRefData Clone() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }
}
