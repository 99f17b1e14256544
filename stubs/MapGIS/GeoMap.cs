// Stand-in for the SDK: namespace MapGIS.GeoMap.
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
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoMap
{
    public enum DisplayHint
    {
        DISPHINT_FORCE,
    }

    public class Document
    {
        public Document() { }
        public void ClearDirty() { throw new NotImplementedException(); }
        public void Close(bool p1) { throw new NotImplementedException(); }
        public string GetFilePath() { throw new NotImplementedException(); }
        public Maps GetMaps() { throw new NotImplementedException(); }
        public int Open(string strMapPath) { throw new NotImplementedException(); }
    }

    public class GeoGCachDisplayInfo
    {
        public GeoGCachDisplayInfo() { }
        public DisplayHint DisplayHit { get; set; }
        public bool IsShowSymbol { get; set; }
    }

    public class GeoGTileCache
    {
        public GeoGTileCache() { }
        public void ShowProgress(bool p1) { throw new NotImplementedException(); }
        public int UpdateTile(Map map, GeoTileHDF _geoTileHDF, GeoGCachDisplayInfo cachDisplayInfo, Rect rect, int nStartLevel, int nEndLevel) { throw new NotImplementedException(); }
    }

    public class GeoTileHDF
    {
        public GeoTileHDF() { }
        public void Close() { throw new NotImplementedException(); }
        public int Open(string strTDFPath) { throw new NotImplementedException(); }
    }

    public class GroupLayer : MapLayer
    {
        public GroupLayer() { }
        public int Count { get; }
        public MapLayer this[int i] { get { throw new NotImplementedException(); } }
        public int Append(MapLayer pRetLayer) { throw new NotImplementedException(); }
        public void Remove(MapLayer gpLayer) { throw new NotImplementedException(); }
    }

    public enum LayerState
    {
        Active,
        Editable,
        Invisible,
        Selectable,
        Visible,
    }

    public enum LayerType
    {
    }

    public class Map
    {
        public Map() { }
        public string Description { get; set; }
        public IntPtr Handle { get; }
        public bool IsProjTrans { get; }
        public int LayerCount { get; }
        public string Name { get; set; }
        public SRefData SRSInfo { get; }
        public int Append(MapLayer pRetLayer) { throw new NotImplementedException(); }
        public SRefData GetProjTrans() { throw new NotImplementedException(); }
        public Rect GetViewRange() { throw new NotImplementedException(); }
        public void Remove(MapLayer gplayer) { throw new NotImplementedException(); }
        public MapLayer get_Layer(int i) { throw new NotImplementedException(); }
    }

    public class MapLayer
    {
        public XClsType ClsType { get; }
        public GeomType GeometryType { get; }
        public double MaxScale { get; set; }
        public string Name { get; set; }
        public LayerState State { get; set; }
        public LayerType Type { get; }
        public string URL { get; set; }
        public bool ConnectData() { throw new NotImplementedException(); }
        public IBasCls GetData() { throw new NotImplementedException(); }
        public object GetProperty(string p1) { throw new NotImplementedException(); }
        public void GetScaleRange(ref double dMinScale, ref double dMaxScale) { throw new NotImplementedException(); }
        public SRefData GetSrefInfo() { throw new NotImplementedException(); }
        public void SetProperty(string p1, object pFullName) { throw new NotImplementedException(); }
        public void SetScaleRange(double dScale, double dMaxScale) { throw new NotImplementedException(); }
        public void SetSrefInfo(SRefData p1) { throw new NotImplementedException(); }
    }

    public class Maps
    {
        public int Count { get; }
        public void Append(Map m) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public Map GetMap(int i) { throw new NotImplementedException(); }
    }

    public class ObjectLayer : MapLayer
    {
    }

    public class RasCatalogLayer : MapLayer
    {
        public RasCatalogLayer() { }
    }

    public class RasterLayer : MapLayer
    {
        public RasterLayer() { }
    }

    public enum SelectLayerControl
    {
        All,
        Editable,
        NoLocked,
    }

    public class SelectSet
    {
        public void Append(VectorLayer vl, List<long> oidList) { throw new NotImplementedException(); }
    }

    public class SystemLibrary
    {
        public ColorLibrary GetColorLibrary() { throw new NotImplementedException(); }
    }

    public class SystemLibrarys
    {
        public SystemLibrary GetSystemLibrary(Guid sysLibGuid) { throw new NotImplementedException(); }
        public static SystemLibrarys GetSystemLibrarys() { throw new NotImplementedException(); }
    }

    public static class ThemeCalculator
    {
        public static void CalculateUniqueValues(IVectorCls vectorCls, string attExp, string uniqueField, out List<string> lstUniqueValue) { throw new NotImplementedException(); }
    }

    public class Transformation
    {
        public bool IsProjTrans { get; }
        public SRefData GetTargetSRef() { throw new NotImplementedException(); }
        public void LpToDp(double p1, double p2, ref double dLeft, ref double dRight) { throw new NotImplementedException(); }
        public void SetDispRect(Rect viewRange) { throw new NotImplementedException(); }
    }

    public class VectorLayer : MapLayer
    {
        public VectorLayer(VectorLayerType p1) { }
        public object BorderLinInfo { get; set; }
        public object FillReg { get; set; }
        public object FollowZoom { get; set; }
        public object ShowRegBorder { get; set; }
        public SystemLibrary SysLibrary { get; set; }
        public QueryDef GetDispCondition() { throw new NotImplementedException(); }
        public void SetDispCondition(QueryDef pDispCondition) { throw new NotImplementedException(); }
    }

    public enum VectorLayerType
    {
        Feature,
        REG,
        TXT,
    }

    public class ColorLibrary
    {
        public int FindNearColorNoByRgb(int p1, int p2, int p3) { throw new NotImplementedException(); }
    }
}
