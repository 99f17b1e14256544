// Stand-in for the SDK: namespace MapGIS.GeoObjects.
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
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoObjects
{
    /// <summary>
    /// 注记类型
    /// </summary>
    public enum AnnType
    {
        Unknown = 0,
        ANNO_TEXT = 1,
        AnnTypeText = ANNO_TEXT,
        Ann_Chinese = ANNO_TEXT,
    }

    /// <summary>
    /// 几何对象的类型；同一类的各种写法取同一个值
    /// </summary>
    public enum GeometryType
    {
        Unknown = 0,
        GeoPoint = 1,
        GeoPoints = 2,
        GeoVarLine = 3,
        GeoLines = 4,
        GeoPolygon = 5,
        GeoPolygons = 6,
        GeoMultiPolygon = GeoPolygons,
        GeoText = 7,
    }

    /// <summary>
    /// 要素类的几何类型；同一类的各种写法取同一个值
    /// </summary>
    public enum GeomType
    {
        GeomTypeUnknown = 0,
        eGTUnknown = GeomTypeUnknown,
        Default = GeomTypeUnknown,
        Pnt = 1,
        Point = Pnt,
        GeomPoint = Pnt,
        geomDot = Pnt,
        enumGeomPoint = Pnt,
        eGTPoint = Pnt,
        GeoPoint = Pnt,
        CLSTYPE_POINT = Pnt,
        geoPoint = Pnt,
        Lin = 2,
        Line = Lin,
        GeomTypeArc = Lin,
        enumGeomLine = Lin,
        GeoLine = Lin,
        eGTLine = Lin,
        eGTPolyline = Lin,
        CLSTYPE_LINE = Lin,
        geoPolyline = Lin,
        Reg = 3,
        Region = Reg,
        GeomTypeRegion = Reg,
        enumGeomPoly = Reg,
        GeoRegion = Reg,
        eGTRegion = Reg,
        eGTPolygon = Reg,
        CLSTYPE_REGION = Reg,
        geoPolygon = Reg,
        Anno = 4,
        Annotation = Anno,
        GeomTypeText = Anno,
        GeomTxt = Anno,
        eGTAnno = Anno,
    }
}
