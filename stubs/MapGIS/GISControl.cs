// Stand-in for the SDK: namespace MapGIS.GISControl.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MapGIS.Analysis.SpatialAnalysis;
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
using MapGIS.RasAnalysis;

namespace MapGIS.GISControl
{
    public enum FocusDataType
    {
    }

    public class HotKey
    {
        public Keys Key { get; }
        public int Modifiers1 { get; }
        public int Modifiers2 { get; }
    }

    public class MapControl
    {
        public Map ActiveMap { get; set; }
        public bool IsDisposed { get; }
        public Transformation Transformation { get; }
        public void ClearFlashData() { throw new NotImplementedException(); }
        public void ClearFocusData() { throw new NotImplementedException(); }
        public void EndFlash() { throw new NotImplementedException(); }
        public void JumpTo(Dot p1) { throw new NotImplementedException(); }
        public void JumpTo(Rect rect) { throw new NotImplementedException(); }
        public void PushFocusData(VectorLayer vctLyr, long lOid, FocusDataType focusedDataType) { throw new NotImplementedException(); }
        public void Refresh() { throw new NotImplementedException(); }
        public void Restore() { throw new NotImplementedException(); }
        public void StartFlash(VectorLayer vl, long oid, int p3, int p4, int p5) { throw new NotImplementedException(); }
        public void StartFlash() { throw new NotImplementedException(); }
    }
}
