// Stand-in for the SDK: the files DataConvert reads and writes. MapGIS 6x files (.wt points and
// annotation, .wl lines, .wp regions, .wb tables) can't be read here, so the stand-in writes its
// own plain format in their place: the XML of the class (fields, records with geometry, graphic
// parameters and values), the same as in the database file. Shapefiles and dbf tables go through
// NetTopologySuite.IO.Esri.Shapefile: points, lines and regions with their attributes; annotation
// is written as points with its text, height and width in the fields ANN_TEXT, ANN_HEIGHT and
// ANN_WIDTH, and a point shapefile with ANN_TEXT reads back as annotation. An object class written
// to a .shp path gives the .dbf beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;

namespace MapGIS.GeoDataBase.Convert
{
    /// <summary>
    /// 转换用的文件：6x（替身自己的格式）、shapefile、dbf
    /// </summary>
    internal static class ConvertFile
    {
        private const string AnnText = "ANN_TEXT";
        private const string AnnHeight = "ANN_HEIGHT";
        private const string AnnWidth = "ANN_WIDTH";

        private static readonly string[] s_exts = { ".wt", ".wl", ".wp", ".wb", ".shp", ".dbf" };

        private static string Ext(string strPath)
        {
            return Path.GetExtension(strPath).ToLowerInvariant();
        }

        private static bool Is6x(string strExt)
        {
            return strExt == ".wt" || strExt == ".wl" || strExt == ".wp" || strExt == ".wb";
        }

        /// <summary>
        /// 能写的文件：扩展名是6x、shp或dbf，所在目录存在
        /// </summary>
        internal static bool CanWrite(string strPath)
        {
            if (string.IsNullOrEmpty(strPath) || !s_exts.Contains(Ext(strPath)))
            {
                return false;
            }
            string strDir = Path.GetDirectoryName(Path.GetFullPath(LocalServer.FilePath(strPath)));
            return Directory.Exists(strDir);
        }

        /// <summary>
        /// 读文件为一个（不在任何库里的）类；文件不存在、格式不对或读不了时返回null
        /// </summary>
        internal static GdbCls Read(string strPath)
        {
            if (string.IsNullOrEmpty(strPath) || !File.Exists(LocalServer.FilePath(strPath)))
            {
                return null;
            }
            string strFile = LocalServer.FilePath(strPath);
            try
            {
                string strExt = Ext(strFile);
                if (Is6x(strExt))
                {
                    return GdbCls.FromXml(XElement.Load(strFile), new GdbStore(null));
                }
                if (strExt == ".shp")
                {
                    return ReadShp(strFile);
                }
                if (strExt == ".dbf")
                {
                    return ReadDbf(strFile);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// 把类写到文件（覆盖），返回写入的记录数
        /// </summary>
        internal static int Write(GdbCls cls, string strPath)
        {
            string strFile = LocalServer.FilePath(strPath);
            string strExt = Ext(strFile);
            if (Is6x(strExt))
            {
                cls.ToXml().Save(strFile);
                return cls.Rows.Count;
            }
            if (strExt == ".dbf" || cls.Kind == XClsType.OCls)
            {
                return WriteDbf(cls, Path.ChangeExtension(strFile, ".dbf"));
            }
            return WriteShp(cls, strFile);
        }

        private static GdbCls NewCls(XClsType kind, GeomType geomType)
        {
            return new GdbCls { Store = new GdbStore(null), Kind = kind, Name = "", GeomType = geomType };
        }

        private static GdbCls ReadShp(string strFile)
        {
            using (ShapefileReader reader = Shapefile.OpenRead(strFile, new ShapefileReaderOptions()))
            {
                List<DbfField> dbfFlds = Enumerable.Range(0, reader.Fields.Count).Select(i => reader.Fields[i]).ToList();
                bool bAnno = reader.ShapeType.IsPoint() && dbfFlds.Exists(fld => fld.Name == AnnText);
                GeomType geomType = reader.ShapeType.IsPolygon() ? GeomType.Reg : reader.ShapeType.IsPolyLine() ? GeomType.Lin : GeomType.Pnt;
                GdbCls cls = NewCls(bAnno ? XClsType.ACls : XClsType.SFCls, bAnno ? GeomType.Anno : geomType);
                List<DbfField> attFlds = dbfFlds.Where(fld => !bAnno || !new[] { AnnText, AnnHeight, AnnWidth }.Contains(fld.Name)).ToList();
                attFlds.ForEach(fld => cls.Fields.Items.Add(FieldOf(fld)));
                while (reader.Read())
                {
                    IGeometry geom = NtsGeom.FromNts(reader.Geometry);
                    if (bAnno && reader.Geometry != null && !reader.Geometry.IsEmpty)
                    {
                        geom = new TextAnno
                        {
                            Text = System.Convert.ToString(reader.Fields[AnnText].Value),
                            AnchorDot = new Dot(reader.Geometry.Coordinate.X, reader.Geometry.Coordinate.Y),
                            Height = System.Convert.ToSingle(reader.Fields[AnnHeight].Value ?? 0),
                            Width = System.Convert.ToSingle(reader.Fields[AnnWidth].Value ?? 0),
                        };
                    }
                    cls.Rows.Add(++cls.LastOid, new GdbRow { Geom = geom, Vals = ValuesOf(cls, attFlds) });
                }
                return cls;
            }
        }

        private static GdbCls ReadDbf(string strFile)
        {
            using (DbfReader reader = new DbfReader(strFile, null))
            {
                GdbCls cls = NewCls(XClsType.OCls, GeomType.GeomTypeUnknown);
                List<DbfField> dbfFlds = Enumerable.Range(0, reader.Fields.Count).Select(i => reader.Fields[i]).ToList();
                dbfFlds.ForEach(fld => cls.Fields.Items.Add(FieldOf(fld)));
                while (reader.Read())
                {
                    cls.Rows.Add(++cls.LastOid, new GdbRow { Vals = ValuesOf(cls, dbfFlds) });
                }
                return cls;
            }
        }

        private static object[] ValuesOf(GdbCls cls, List<DbfField> dbfFlds)
        {
            return dbfFlds.Select((fld, i) => FieldValue.Convert(cls.Fields.Items[i].FieldType, fld.Value)).ToArray();
        }

        /// <summary>
        /// dbf字段对应的字段：字符串、整数（10位以上为长整数）、实数、日期；逻辑值存为字符串
        /// </summary>
        private static Field FieldOf(DbfField dbf)
        {
            Field fld = new Field { FieldName = dbf.Name, FieldType = FieldType.String, FieldLength = dbf.Length, MskLength = dbf.Length, PtcPosition = -1, Editable = 1 };
            if (dbf.FieldType == DbfType.Numeric && dbf.NumericScale == 0)
            {
                fld.FieldType = dbf.Length > 10 ? FieldType.fldLInt : FieldType.Int;
                fld.FieldLength = dbf.Length > 10 ? 8 : 4;
            }
            else if (dbf.FieldType == DbfType.Numeric || dbf.FieldType == DbfType.Float)
            {
                fld.FieldType = FieldType.real8;
                fld.FieldLength = 8;
                fld.PointLength = dbf.NumericScale;
            }
            else if (dbf.FieldType == DbfType.Date)
            {
                fld.FieldType = FieldType.datetime;
                fld.FieldLength = 8;
            }
            return fld;
        }

        /// <summary>
        /// 字段对应的dbf字段（二进制字段不写，返回null）；字符串的长度按值的字节数放宽，值不被截断
        /// </summary>
        private static DbfField DbfFieldOf(GdbCls cls, int nFld)
        {
            Field fld = cls.Fields.Items[nFld];
            // dbf字段名至多10个字符
            string strName = fld.FieldName.Length > 10 ? fld.FieldName.Substring(0, 10) : fld.FieldName;
            switch (fld.FieldType)
            {
                case FieldType.fldByte:
                case FieldType.fldShort:
                case FieldType.Int:
                    return new DbfNumericInt32Field(strName);
                case FieldType.fldLInt:
                    return new DbfNumericInt64Field(strName);
                case FieldType.real4:
                case FieldType.real8:
                case FieldType.curVertor:
                    return new DbfNumericDoubleField(strName);
                case FieldType.datetime:
                case FieldType.dtDate:
                case FieldType.dtTime:
                    return new DbfDateField(strName);
                case FieldType.Blob:
                    return null;
                default:
                    int nBytes = cls.Rows.Values.Select(row => Encoding.UTF8.GetByteCount(System.Convert.ToString(FieldValue.Convert(FieldType.String, row.Vals[nFld])) ?? "")).DefaultIfEmpty(0).Max();
                    return new DbfCharacterField(strName, Math.Min(254, Math.Max(1, Math.Max(fld.FieldLength, nBytes))));
            }
        }

        /// <summary>
        /// 值转为dbf字段的类型
        /// </summary>
        private static object DbfValue(DbfField dbf, object value)
        {
            if (value == null)
            {
                return null;
            }
            if (dbf is DbfNumericInt32Field)
            {
                return System.Convert.ToInt32(value);
            }
            if (dbf is DbfNumericInt64Field)
            {
                return System.Convert.ToInt64(value);
            }
            if (dbf is DbfNumericDoubleField)
            {
                return System.Convert.ToDouble(value);
            }
            return dbf is DbfDateField ? value : FieldValue.Convert(FieldType.String, value);
        }

        /// <summary>
        /// 类的各字段（二进制字段除外）写为dbf字段：返回(字段号, dbf字段)
        /// </summary>
        private static List<KeyValuePair<int, DbfField>> DbfFields(GdbCls cls)
        {
            return Enumerable.Range(0, cls.Fields.Count).Select(i => new KeyValuePair<int, DbfField>(i, DbfFieldOf(cls, i)))
                .Where(item => item.Value != null).ToList();
        }

        private static int WriteDbf(GdbCls cls, string strFile)
        {
            List<KeyValuePair<int, DbfField>> flds = DbfFields(cls);
            using (DbfWriter writer = new DbfWriter(strFile, flds.Select(item => item.Value).ToList(), Encoding.UTF8))
            {
                foreach (GdbRow row in cls.Rows.Values)
                {
                    for (int k = 0; k < flds.Count; k++)
                    {
                        writer.Fields[k].Value = DbfValue(flds[k].Value, row.Vals[flds[k].Key]);
                    }
                    writer.Write();
                }
            }
            return cls.Rows.Count;
        }

        private static int WriteShp(GdbCls cls, string strFile)
        {
            List<KeyValuePair<int, DbfField>> flds = DbfFields(cls);
            bool bAnno = cls.Kind == XClsType.ACls;
            List<DbfField> dbfFlds = flds.Select(item => item.Value).ToList();
            if (bAnno)
            {
                dbfFlds.Add(new DbfCharacterField(AnnText, 254));
                dbfFlds.Add(new DbfNumericDoubleField(AnnHeight));
                dbfFlds.Add(new DbfNumericDoubleField(AnnWidth));
            }
            ShapeType type = ShapeType.Point;
            if (cls.GeomType == GeomType.Lin)
            {
                type = ShapeType.PolyLine;
            }
            else if (cls.GeomType == GeomType.Reg)
            {
                type = ShapeType.Polygon;
            }
            else if (!bAnno && cls.Rows.Values.Any(row => NtsGeom.ToNts(row.Geom).NumPoints > 1))
            {
                type = ShapeType.MultiPoint;
            }
            using (ShapefileWriter writer = Shapefile.OpenWrite(strFile, new ShapefileWriterOptions(type, dbfFlds.ToArray()) { Encoding = Encoding.UTF8 }))
            {
                foreach (GdbRow row in cls.Rows.Values)
                {
                    TextAnno anno = row.Geom as TextAnno;
                    Dot dot = anno == null ? null : anno.AnchorDot ?? new Dot(0, 0);
                    writer.Geometry = anno == null ? NtsGeom.ToNts(row.Geom) : NtsGeom.Factory.CreatePoint(new NetTopologySuite.Geometries.Coordinate(dot.X, dot.Y));
                    for (int k = 0; k < flds.Count; k++)
                    {
                        writer.Fields[k].Value = DbfValue(flds[k].Value, row.Vals[flds[k].Key]);
                    }
                    if (anno != null)
                    {
                        writer.Fields[AnnText].Value = anno.Text;
                        writer.Fields[AnnHeight].Value = (double)anno.Height;
                        writer.Fields[AnnWidth].Value = (double)anno.Width;
                    }
                    writer.Write();
                }
            }
            return cls.Rows.Count;
        }
    }
}
