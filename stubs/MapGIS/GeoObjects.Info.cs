// Stand-in for the SDK: namespace MapGIS.GeoObjects.Info.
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
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoObjects.Info
{
    public class AnnInfo : GeomInfo
    {
    }

    public class GeomInfo
    {
        public int LibID { get; }
    }

    public class LinInfo : GeomInfo
    {
        public LinInfo() { }
    }

    public class PntInfo : GeomInfo
    {
        public PntInfo() { }
    }

    public class RegInfo : GeomInfo
    {
        public int FillClr { get; set; }
        public int PatID { get; set; }
    }

    public class TextAnnInfo : GeomInfo
    {
        public TextAnnInfo() { }
        public float Angle { get; set; }
        public bool Back { get; set; }
        public int BackClr { get; set; }
        public float BackExp { get; set; }
        public bool Bold { get; set; }
        public int Chnt { get; set; }
        public int Color { get; set; }
        public float FontAngle { get; set; }
        public float Height { get; set; }
        public bool Hollow { get; set; }
        public int Ifnt { get; set; }
        public int Ifnx { get; set; }
        public bool IsFilled { get; set; }
        public bool IsHzpl { get; set; }
        public bool Italic { get; set; }
        public int ItalicType { get; }
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
        public bool OutLine { get; set; }
        public bool Shadow { get; set; }
        public float Space { get; set; }
        public bool StrikeOut { get; set; }
        public bool UnderLine { get; set; }
        public float Width { get; set; }
    }
}
