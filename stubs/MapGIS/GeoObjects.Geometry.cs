// Stand-in for the SDK: namespace MapGIS.GeoObjects.Geometry. Dots, rectangles and the
// geometries that records hold (points, lines, regions, text annotation) with their real
// computations: rectangle, length, area, label point, intersects and touches (NetTopologySuite),
// reprojection (TransSRS, through ProjNET).
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;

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

        internal Dots3D Clone()
        {
            Dots3D dots = new Dots3D();
            foreach (Dot3D dot in Items)
            {
                dots.Append(dot);
            }
            return dots;
        }
    }

    /// <summary>
    /// 几何对象
    /// </summary>
    public interface IGeometry
    {
        GeometryType Type { get; }
        Rect CalRect();
        IGeometry TransSRS(SRefData srcsr, SRefData desc);
    }

    /// <summary>
    /// 线
    /// </summary>
    public interface IGeoLine : IGeometry
    {
        Dots Get2Dots();
    }

    /// <summary>
    /// 单点
    /// </summary>
    public class GeoPoint : IGeometry
    {
        private readonly Dot3D m_dot;

        public GeoPoint(Dot3D dot)
        {
            m_dot = new Dot3D(dot.X, dot.Y, dot.Z);
        }

        public GeometryType Type
        {
            get { return GeometryType.GeoPoint; }
        }

        public Dot3D Get()
        {
            return new Dot3D(m_dot.X, m_dot.Y, m_dot.Z);
        }

        public Rect CalRect()
        {
            return new Rect(m_dot.X, m_dot.Y, m_dot.X, m_dot.Y);
        }

        /// <summary>
        /// 从srcsr变换到desc的副本；参照系相同时坐标不变
        /// </summary>
        public IGeometry TransSRS(SRefData srcsr, SRefData desc)
        {
            SRefTrans trans = SRefTrans.Of(srcsr, desc);
            return new GeoPoint(trans == null ? m_dot : trans.Trans(m_dot));
        }
    }

    /// <summary>
    /// 点集（点要素类的几何）
    /// </summary>
    public class GeoPoints : IGeometry
    {
        internal readonly Dots3D Points = new Dots3D();

        public GeoPoints() { }

        public int Count
        {
            get { return Points.Count; }
        }

        public GeometryType Type
        {
            get { return GeometryType.GeoPoints; }
        }

        public void Append(Dot3D dot)
        {
            Points.Append(dot);
        }

        public Dot3D GetItem(int i)
        {
            return Points.GetItem(i);
        }

        public Rect CalRect()
        {
            return NtsGeom.RectOf(NtsGeom.ToNts(this));
        }

        public IGeometry TransSRS(SRefData srcsr, SRefData desc)
        {
            SRefTrans trans = SRefTrans.Of(srcsr, desc);
            GeoPoints pnts = new GeoPoints();
            (trans == null ? Points : trans.Trans(Points)).Items.ForEach(pnts.Append);
            return pnts;
        }
    }

    /// <summary>
    /// 折线
    /// </summary>
    public class GeoVarLine : IGeoLine, IDisposable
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

        public GeometryType Type
        {
            get { return GeometryType.GeoVarLine; }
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

        public Rect CalRect()
        {
            return NtsGeom.RectOf(NtsGeom.ToNts(this));
        }

        public IGeometry TransSRS(SRefData srcsr, SRefData desc)
        {
            SRefTrans trans = SRefTrans.Of(srcsr, desc);
            return new GeoVarLine(trans == null ? m_dots : trans.Trans(m_dots));
        }
    }

    /// <summary>
    /// 多条线（多部分的线，或区的一个圈）
    /// </summary>
    public class GeoLines : IGeometry
    {
        internal readonly List<IGeoLine> Lines = new List<IGeoLine>();

        internal GeoLines(IEnumerable<IGeoLine> lines)
        {
            Lines.AddRange(lines);
        }

        public int Count
        {
            get { return Lines.Count; }
        }

        public IGeometry this[int i]
        {
            get { return Lines[i]; }
        }

        public GeometryType Type
        {
            get { return GeometryType.GeoLines; }
        }

        public Rect CalRect()
        {
            return NtsGeom.RectOf(NtsGeom.ToNts(this));
        }

        public IGeometry TransSRS(SRefData srcsr, SRefData desc)
        {
            return new GeoLines(Lines.Select(line => (IGeoLine)line.TransSRS(srcsr, desc)));
        }
    }

    /// <summary>
    /// 区：第一个圈是外圈，其余是洞
    /// </summary>
    public class GeoPolygon : IGeometry
    {
        internal readonly List<Dots3D> Rings = new List<Dots3D>();

        public GeoPolygon(Dots3D[] rings)
        {
            foreach (Dots3D ring in rings)
            {
                Rings.Add(ring.Clone());
            }
        }

        public int CircleNum
        {
            get { return Rings.Count; }
        }

        public Dots3D[] Dots
        {
            get { return Rings.ConvertAll(ring => ring.Clone()).ToArray(); }
        }

        public GeometryType Type
        {
            get { return GeometryType.GeoPolygon; }
        }

        /// <summary>
        /// 区内的标注点
        /// </summary>
        public Dot CaculateLabel()
        {
            NetTopologySuite.Geometries.Point pnt = NtsGeom.ToNts(this).InteriorPoint;
            return pnt.IsEmpty ? null : new Dot(pnt.X, pnt.Y);
        }

        public double CalArea()
        {
            return NtsGeom.ToNts(this).Area;
        }

        /// <summary>
        /// 第i个圈，作为一条闭合线
        /// </summary>
        public GeoLines Get(int i)
        {
            Dots dots = new Dots();
            foreach (Dot3D dot in Rings[i].Items)
            {
                dots.Append(dot.X, dot.Y);
            }
            return new GeoLines(new IGeoLine[] { new GeoVarLine(dots) });
        }

        public bool Intersects(IGeometry geom)
        {
            return NtsGeom.ToNts(this).Intersects(NtsGeom.ToNts(geom));
        }

        public bool Touches(IGeometry geom)
        {
            return NtsGeom.ToNts(this).Touches(NtsGeom.ToNts(geom));
        }

        public Rect CalRect()
        {
            return NtsGeom.RectOf(NtsGeom.ToNts(this));
        }

        public IGeometry TransSRS(SRefData srcsr, SRefData desc)
        {
            SRefTrans trans = SRefTrans.Of(srcsr, desc);
            return new GeoPolygon(Rings.Select(ring => trans == null ? ring : trans.Trans(ring)).ToArray());
        }
    }

    /// <summary>
    /// 多个区（多部分的区）
    /// </summary>
    public class GeoPolygons : IGeometry
    {
        internal readonly List<GeoPolygon> Polygons = new List<GeoPolygon>();

        public GeoPolygons(GeoPolygon[] polygons)
        {
            Polygons.AddRange(polygons);
        }

        public int Count
        {
            get { return Polygons.Count; }
        }

        public GeoPolygon this[int j]
        {
            get { return Polygons[j]; }
        }

        public GeometryType Type
        {
            get { return GeometryType.GeoPolygons; }
        }

        public bool Intersects(IGeometry geom)
        {
            return NtsGeom.ToNts(this).Intersects(NtsGeom.ToNts(geom));
        }

        public Rect CalRect()
        {
            return NtsGeom.RectOf(NtsGeom.ToNts(this));
        }

        public IGeometry TransSRS(SRefData srcsr, SRefData desc)
        {
            return new GeoPolygons(Polygons.Select(poly => (GeoPolygon)poly.TransSRS(srcsr, desc)).ToArray());
        }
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

    /// <summary>
    /// 文本注记：定位点在文字的左下角，字宽、字高和字间距取自注记参数
    /// </summary>
    public class TextAnno : IGeometry
    {
        internal TextAnnInfo Info;

        public TextAnno() { }

        public Dot AnchorDot { get; set; }
        public float Height { get; set; }
        public string Text { get; set; }
        public float Width { get; set; }

        public GeometryType Type
        {
            get { return GeometryType.GeoText; }
        }

        /// <summary>
        /// 文字占的矩形：横排时宽为字数乘字宽加字间距，竖排时高为字数乘字高加字间距；有角度时取旋转后的外包矩形
        /// </summary>
        public Rect CalRect()
        {
            double dX = AnchorDot == null ? 0 : AnchorDot.X;
            double dY = AnchorDot == null ? 0 : AnchorDot.Y;
            int nLen = Text == null ? 0 : Text.Length;
            double dSpace = Info == null ? 0 : Info.Space;
            double dGaps = nLen > 1 ? (nLen - 1) * dSpace : 0;
            double dW = Width;
            double dH = Height;
            if (Info == null || Info.IsHzpl)
            {
                dW = nLen * Width + dGaps;
            }
            else
            {
                dH = nLen * Height + dGaps;
            }
            double dAngle = Info == null ? 0 : Info.Angle * Math.PI / 180;
            double dCos = Math.Cos(dAngle);
            double dSin = Math.Sin(dAngle);
            Rect rc = new Rect(double.MaxValue, double.MaxValue, double.MinValue, double.MinValue);
            foreach (double[] corner in new[] { new[] { 0.0, 0.0 }, new[] { dW, 0.0 }, new[] { dW, dH }, new[] { 0.0, dH } })
            {
                double dCx = dX + corner[0] * dCos - corner[1] * dSin;
                double dCy = dY + corner[0] * dSin + corner[1] * dCos;
                rc.XMin = Math.Min(rc.XMin, dCx);
                rc.YMin = Math.Min(rc.YMin, dCy);
                rc.XMax = Math.Max(rc.XMax, dCx);
                rc.YMax = Math.Max(rc.YMax, dCy);
            }
            return rc;
        }

        /// <summary>
        /// 取注记参数的字宽、字高，并保留其排列、字间距和角度
        /// </summary>
        public void SetAnnInfo(TextAnnInfo textAnnInfo)
        {
            if (textAnnInfo == null)
            {
                return;
            }
            Info = (TextAnnInfo)textAnnInfo.Clone();
            Width = textAnnInfo.Width;
            Height = textAnnInfo.Height;
        }

        public void SetAnnInfo(AnnInfo ai)
        {
            SetAnnInfo(ai as TextAnnInfo);
        }

        public IGeometry TransSRS(SRefData srcsr, SRefData desc)
        {
            SRefTrans trans = SRefTrans.Of(srcsr, desc);
            TextAnno anno = (TextAnno)GeomXml.Clone(this);
            if (trans != null && AnchorDot != null)
            {
                anno.AnchorDot = trans.Trans(AnchorDot);
            }
            return anno;
        }
    }
}
