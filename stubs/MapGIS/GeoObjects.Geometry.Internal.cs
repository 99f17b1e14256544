// Stand-in for the SDK: internal helpers of the geometries. NtsGeom turns the SDK geometries
// into NetTopologySuite geometries and back (for spatial predicates, clip, overlay, buffer);
// GeomXml writes a geometry to XML and reads it back (the database file, copies).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using MapGIS.GeoObjects.Info;
using NetTopologySuite.Geometries;

namespace MapGIS.GeoObjects.Geometry
{
    /// <summary>
    /// SDK几何与NetTopologySuite几何的互相转换
    /// </summary>
    internal static class NtsGeom
    {
        internal static readonly GeometryFactory Factory = new GeometryFactory();

        /// <summary>
        /// 转为NTS几何；空对象或未知类型得到空几何
        /// </summary>
        internal static NetTopologySuite.Geometries.Geometry ToNts(IGeometry geom)
        {
            if (geom is GeoPoint)
            {
                return Factory.CreatePoint(Coord((geom as GeoPoint).Get()));
            }
            if (geom is GeoPoints)
            {
                Coordinate[] coords = (geom as GeoPoints).Points.Items.Select(Coord).ToArray();
                if (coords.Length == 1)
                {
                    return Factory.CreatePoint(coords[0]);
                }
                return Factory.CreateMultiPointFromCoords(coords);
            }
            if (geom is GeoVarLine)
            {
                Coordinate[] coords = (geom as GeoVarLine).Get2Dots().Items.Select(dot => new Coordinate(dot.X, dot.Y)).ToArray();
                if (coords.Length == 1)
                {
                    return Factory.CreatePoint(coords[0]);
                }
                return Factory.CreateLineString(coords);
            }
            if (geom is GeoLines)
            {
                return Factory.CreateMultiLineString((geom as GeoLines).Lines.Select(ToNts).OfType<LineString>().ToArray());
            }
            if (geom is GeoPolygon)
            {
                return ToPolygon(geom as GeoPolygon);
            }
            if (geom is GeoPolygons)
            {
                return Factory.CreateMultiPolygon((geom as GeoPolygons).Polygons.Select(ToPolygon).Where(p => !p.IsEmpty).ToArray());
            }
            if (geom is TextAnno)
            {
                return ToNts((geom as TextAnno).CalRect());
            }
            return Factory.CreateGeometryCollection();
        }

        /// <summary>
        /// 矩形转为NTS几何（退化的矩形得到点或线）
        /// </summary>
        internal static NetTopologySuite.Geometries.Geometry ToNts(Rect rc)
        {
            return Factory.ToGeometry(new Envelope(rc.XMin, rc.XMax, rc.YMin, rc.YMax));
        }

        /// <summary>
        /// NTS几何的外包矩形
        /// </summary>
        internal static Rect RectOf(NetTopologySuite.Geometries.Geometry geom)
        {
            Envelope env = geom.EnvelopeInternal;
            if (env.IsNull)
            {
                return new Rect();
            }
            return new Rect(env.MinX, env.MinY, env.MaxX, env.MaxY);
        }

        /// <summary>
        /// NTS几何转为SDK几何：点为GeoPoints，线为GeoVarLine或GeoLines，区为GeoPolygon或GeoPolygons；
        /// 混合的集合只取最高维的部分；空几何得到null
        /// </summary>
        internal static IGeometry FromNts(NetTopologySuite.Geometries.Geometry geom)
        {
            if (geom == null || geom.IsEmpty)
            {
                return null;
            }
            if (geom is Point || geom is MultiPoint)
            {
                GeoPoints pnts = new GeoPoints();
                foreach (Coordinate coord in geom.Coordinates)
                {
                    pnts.Append(new Dot3D(coord.X, coord.Y, double.IsNaN(coord.Z) ? 0 : coord.Z));
                }
                return pnts;
            }
            if (geom is LineString)
            {
                Dots dots = new Dots();
                foreach (Coordinate coord in geom.Coordinates)
                {
                    dots.Append(coord.X, coord.Y);
                }
                return new GeoVarLine(dots);
            }
            if (geom is Polygon)
            {
                Polygon poly = geom as Polygon;
                List<Dots3D> rings = new List<Dots3D> { Ring(poly.ExteriorRing) };
                rings.AddRange(poly.InteriorRings.Select(Ring));
                return new GeoPolygon(rings.ToArray());
            }
            List<IGeometry> parts = new List<IGeometry>();
            int nDim = (int)geom.Dimension;
            for (int i = 0; i < geom.NumGeometries; i++)
            {
                NetTopologySuite.Geometries.Geometry part = geom.GetGeometryN(i);
                if ((int)part.Dimension == nDim && !part.IsEmpty)
                {
                    parts.Add(FromNts(part));
                }
            }
            if (parts.Count == 1)
            {
                return parts[0];
            }
            if (nDim == 0)
            {
                GeoPoints pnts = new GeoPoints();
                foreach (GeoPoints part in parts.OfType<GeoPoints>())
                {
                    part.Points.Items.ForEach(pnts.Append);
                }
                return pnts;
            }
            if (nDim == 1)
            {
                return new GeoLines(parts.SelectMany(part => part is GeoLines ? (part as GeoLines).Lines : new List<IGeoLine> { part as IGeoLine }));
            }
            return new GeoPolygons(parts.SelectMany(part => part is GeoPolygons ? (part as GeoPolygons).Polygons : new List<GeoPolygon> { part as GeoPolygon }).ToArray());
        }

        private static Coordinate Coord(Dot3D dot)
        {
            return new CoordinateZ(dot.X, dot.Y, dot.Z);
        }

        private static Dots3D Ring(LineString ring)
        {
            Dots3D dots = new Dots3D();
            foreach (Coordinate coord in ring.Coordinates)
            {
                dots.Append(new Dot3D(coord.X, coord.Y, double.IsNaN(coord.Z) ? 0 : coord.Z));
            }
            return dots;
        }

        /// <summary>
        /// 圈转为闭合的环；不足三个点的圈不成环
        /// </summary>
        private static LinearRing ToRing(Dots3D dots)
        {
            List<Coordinate> coords = dots.Items.Select(Coord).ToList();
            if (coords.Count > 0 && !coords[0].Equals2D(coords[coords.Count - 1]))
            {
                coords.Add(coords[0].Copy());
            }
            return coords.Count < 4 ? null : Factory.CreateLinearRing(coords.ToArray());
        }

        private static Polygon ToPolygon(GeoPolygon poly)
        {
            LinearRing shell = poly.Rings.Count > 0 ? ToRing(poly.Rings[0]) : null;
            if (shell == null)
            {
                return Factory.CreatePolygon();
            }
            return Factory.CreatePolygon(shell, poly.Rings.Skip(1).Select(ToRing).Where(ring => ring != null).ToArray());
        }
    }

    /// <summary>
    /// 几何写为XML与读回（数据库文件与几何副本）
    /// </summary>
    internal static class GeomXml
    {
        internal static XElement Write(IGeometry geom)
        {
            if (geom is GeoPoint)
            {
                return new XElement("pt", Text((geom as GeoPoint).Get()));
            }
            if (geom is GeoPoints)
            {
                return new XElement("pts", Text((geom as GeoPoints).Points));
            }
            if (geom is GeoVarLine)
            {
                Dots3D dots = new Dots3D();
                (geom as GeoVarLine).Get2Dots().Items.ForEach(dot => dots.Append(new Dot3D(dot.X, dot.Y, 0)));
                return new XElement("lin", Text(dots));
            }
            if (geom is GeoLines)
            {
                return new XElement("lins", (geom as GeoLines).Lines.Select(Write));
            }
            if (geom is GeoPolygon)
            {
                return new XElement("reg", (geom as GeoPolygon).Rings.Select(ring => new XElement("ring", Text(ring))));
            }
            if (geom is GeoPolygons)
            {
                return new XElement("regs", (geom as GeoPolygons).Polygons.Select(Write));
            }
            TextAnno anno = geom as TextAnno;
            if (anno != null)
            {
                XElement xe = new XElement("ann",
                    new XAttribute("w", anno.Width.ToString("R", CultureInfo.InvariantCulture)),
                    new XAttribute("h", anno.Height.ToString("R", CultureInfo.InvariantCulture)));
                if (anno.AnchorDot != null)
                {
                    xe.Add(new XAttribute("at", Text(new Dot3D(anno.AnchorDot.X, anno.AnchorDot.Y, 0))));
                }
                if (anno.Text != null)
                {
                    xe.Add(new XAttribute("text", anno.Text));
                }
                if (anno.Info != null)
                {
                    xe.Add(anno.Info.ToXml());
                }
                return xe;
            }
            return null;
        }

        internal static IGeometry Read(XElement xe)
        {
            if (xe == null)
            {
                return null;
            }
            switch (xe.Name.LocalName)
            {
                case "pt":
                    return new GeoPoint(ReadDots(xe.Value).Items[0]);
                case "pts":
                    GeoPoints pnts = new GeoPoints();
                    ReadDots(xe.Value).Items.ForEach(pnts.Append);
                    return pnts;
                case "lin":
                    Dots dots = new Dots();
                    ReadDots(xe.Value).Items.ForEach(dot => dots.Append(dot.X, dot.Y));
                    return new GeoVarLine(dots);
                case "lins":
                    return new GeoLines(xe.Elements().Select(Read).OfType<IGeoLine>());
                case "reg":
                    return new GeoPolygon(xe.Elements("ring").Select(ring => ReadDots(ring.Value)).ToArray());
                case "regs":
                    return new GeoPolygons(xe.Elements().Select(Read).OfType<GeoPolygon>().ToArray());
                case "ann":
                    TextAnno anno = new TextAnno();
                    anno.Width = float.Parse((string)xe.Attribute("w"), CultureInfo.InvariantCulture);
                    anno.Height = float.Parse((string)xe.Attribute("h"), CultureInfo.InvariantCulture);
                    if (xe.Attribute("at") != null)
                    {
                        Dot3D dot = ReadDots((string)xe.Attribute("at")).Items[0];
                        anno.AnchorDot = new Dot(dot.X, dot.Y);
                    }
                    anno.Text = (string)xe.Attribute("text");
                    anno.Info = GeomInfo.FromXml(xe.Element("info")) as TextAnnInfo;
                    return anno;
            }
            return null;
        }

        /// <summary>
        /// 几何的副本
        /// </summary>
        internal static IGeometry Clone(IGeometry geom)
        {
            return Read(Write(geom));
        }

        private static string Text(Dot3D dot)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:R} {1:R} {2:R}", dot.X, dot.Y, dot.Z);
        }

        private static string Text(Dots3D dots)
        {
            return string.Join(",", dots.Items.Select(Text));
        }

        private static Dots3D ReadDots(string strText)
        {
            Dots3D dots = new Dots3D();
            foreach (string strDot in strText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                double[] xyz = strDot.Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                dots.Append(new Dot3D(xyz[0], xyz[1], xyz[2]));
            }
            return dots;
        }
    }
}
