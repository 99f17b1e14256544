// Stand-in for the SDK: namespace MapGIS.GeoObjects.Geometry.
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
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoObjects.Geometry
{
    /// <summary>
    /// 二维点
    /// </summary>
    public class Dot
    {
        public Dot(double dX, double dY)
        {
            X = dX;
            Y = dY;
        }

        public Dot() { }

        public IntPtr Handle
        {
            get { return HandleTable.Of(this); }
        }

        public double X { get; set; }
        public double Y { get; set; }

        public void Dispose() { }
    }

    /// <summary>
    /// 三维点
    /// </summary>
    public class Dot3D
    {
        public Dot3D(double dX, double dY, double dZ)
        {
            X = dX;
            Y = dY;
            Z = dZ;
        }

        public Dot3D() { }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// 二维点序列（点存为值，取出的是副本）
    /// </summary>
    public class Dots
    {
        internal readonly List<Dot> Items = new List<Dot>();

        public Dots() { }

        public int Count
        {
            get { return Items.Count; }
        }

        public IntPtr Handle
        {
            get { return HandleTable.Of(this); }
        }

        public void Append(double dX, double dY)
        {
            Items.Add(new Dot(dX, dY));
        }

        public void Append(Dot dot)
        {
            Items.Add(new Dot(dot.X, dot.Y));
        }

        public Dots Clone()
        {
            Dots dots = new Dots();
            foreach (Dot dot in Items)
            {
                dots.Append(dot);
            }
            return dots;
        }

        public void Dispose() { }

        public Dot GetItem(int i)
        {
            return new Dot(Items[i].X, Items[i].Y);
        }
    }

    /// <summary>
    /// 三维点序列（点存为值，取出的是副本）
    /// </summary>
    public class Dots3D
    {
        internal readonly List<Dot3D> Items = new List<Dot3D>();

        public Dots3D() { }

        public int Count
        {
            get { return Items.Count; }
        }

        public void Append(Dot3D dot)
        {
            Items.Add(new Dot3D(dot.X, dot.Y, dot.Z));
        }

        public Dot3D GetItem(int k)
        {
            return new Dot3D(Items[k].X, Items[k].Y, Items[k].Z);
        }
    }

    public class GeoLines : IGeometry
    {
        public int Count { get; }
        public IGeometry this[int p1] { get { throw new NotImplementedException(); } }
        public GeometryType Type { get; }
        public Rect CalRect() { throw new NotImplementedException(); }
        public IGeometry TransSRS(SRefData srcsr, SRefData desc) { throw new NotImplementedException(); }
    }

    public class GeoPoint : IGeometry
    {
        public GeoPoint(Dot3D dot_min) { }
        public Dot3D Get() { throw new NotImplementedException(); }
        public IGeometry TransSRS(SRefData srcsr, SRefData desc) { throw new NotImplementedException(); }
        public GeometryType Type { get; }
        public Rect CalRect() { throw new NotImplementedException(); }
    }

    public class GeoPoints : IGeometry
    {
        public GeoPoints() { }
        public int Count { get; }
        public void Append(Dot3D dotCenter) { throw new NotImplementedException(); }
        public Dot3D GetItem(int p1) { throw new NotImplementedException(); }
        public GeometryType Type { get; }
        public Rect CalRect() { throw new NotImplementedException(); }
        public IGeometry TransSRS(SRefData srcsr, SRefData desc) { throw new NotImplementedException(); }
    }

    public class GeoPolygon : IGeometry
    {
        public int CircleNum { get; }
        public Dots3D[] Dots { get; }
        public Dot CaculateLabel() { throw new NotImplementedException(); }
        public double CalArea() { throw new NotImplementedException(); }
        public GeoLines Get(int i) { throw new NotImplementedException(); }
        public bool Intersects(IGeometry geoPolyB) { throw new NotImplementedException(); }
        public bool Touches(IGeometry p1) { throw new NotImplementedException(); }
        public GeometryType Type { get; }
        public Rect CalRect() { throw new NotImplementedException(); }
        public IGeometry TransSRS(SRefData srcsr, SRefData desc) { throw new NotImplementedException(); }
    }

    public class GeoPolygons : IGeometry
    {
        public int Count { get; }
        public GeoPolygon this[int j] { get { throw new NotImplementedException(); } }
        public bool Intersects(IGeometry geoPolyB) { throw new NotImplementedException(); }
        public GeometryType Type { get; }
        public Rect CalRect() { throw new NotImplementedException(); }
        public IGeometry TransSRS(SRefData srcsr, SRefData desc) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// 折线
    /// </summary>
    public class GeoVarLine : IGeoLine
    {
        private readonly Dots m_dots;

        public GeoVarLine(Dots dots)
        {
            m_dots = dots.Clone();
        }

        public int DotNum
        {
            get { return m_dots.Count; }
        }

        public double CalLength()
        {
            double dLen = 0;
            for (int i = 1; i < m_dots.Items.Count; i++)
            {
                dLen += GisMath.DistanceOf2Pnt(m_dots.Items[i - 1].X, m_dots.Items[i - 1].Y, m_dots.Items[i].X, m_dots.Items[i].Y);
            }
            return dLen;
        }

        public void Dispose() { }

        public Dots Get2Dots()
        {
            return m_dots.Clone();
        }
        public GeometryType Type { get; }
        public Rect CalRect() { throw new NotImplementedException(); }
        public IGeometry TransSRS(SRefData srcsr, SRefData desc) { throw new NotImplementedException(); }
    }

    public interface IGeoLine : IGeometry
    {
        Dots Get2Dots();
    }

    public interface IGeometry
    {
        GeometryType Type { get; }
        Rect CalRect();
        IGeometry TransSRS(SRefData srcsr, SRefData desc);
    }

    /// <summary>
    /// 矩形范围
    /// </summary>
    public class Rect
    {
        public Rect(double dXMin, double dYMin, double dXMax, double dYMax)
        {
            XMin = dXMin;
            YMin = dYMin;
            XMax = dXMax;
            YMax = dYMax;
        }

        public Rect() { }

        public double XMax { get; set; }
        public double XMin { get; set; }
        public double YMax { get; set; }
        public double YMin { get; set; }

        public void Dispose() { }
    }

    public class TextAnno : IGeometry
    {
        public TextAnno() { }
        public Dot AnchorDot { get; set; }
        public float Height { get; set; }
        public string Text { get; set; }
        public float Width { get; set; }
        public Rect CalRect() { throw new NotImplementedException(); }
        public void SetAnnInfo(TextAnnInfo textAnnInfo) { throw new NotImplementedException(); }
        public void SetAnnInfo(AnnInfo ai) { throw new NotImplementedException(); }
        public GeometryType Type { get; }
        public IGeometry TransSRS(SRefData srcsr, SRefData desc) { throw new NotImplementedException(); }
    }
}
