/*
 * Builds the data the geodatabase tests share. NewGdb makes a uniquely named database file in a
 * folder of its own and returns its URL. NewCls creates a class under that URL, with fields built
 * from name and type pairs, and Add appends a feature and writes its attribute values. The
 * geometry helpers make the shapes Add takes, so a test calls NewGdb, then NewCls, then Add.
 */
using System;
using System.IO;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Data the geodatabase tests make: a fresh local database file, classes in it, features.
    /// </summary>
    static class GdbData
    {
        /// <summary>
        /// Creates and attaches a database file in a fresh folder; returns its URL.
        /// </summary>
        public static string NewGdb(out string strPath)
        {
            // The name is "t" plus the first 12 hex digits of a GUID, 13 characters in all, so
            // databases made by separate calls get distinct names.
            string strName = "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // A second GUID gives each call its own temp folder, so database files from separate
            // tests never share a folder.
            string strDir = Path.Combine(Path.GetTempPath(), "bgo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            strPath = Path.Combine(strDir, strName + ".hdf");
            // A result of 0 or less fails the test at once, before any URL is handed out.
            Assert.True(BaseDbOper.AttatchOrCreatGdb(strPath, strName) > 0);
            // The URL holds only the database name, not the file path, so the unique name is what
            // tells attached databases apart.
            return "gdbp://MapGisLocal/" + strName;
        }

        public static string NewGdb()
        {
            string strPath;
            return NewGdb(out strPath);
        }

        /// <summary>
        /// nameTypes must alternate a field name and a FieldType, read in pairs at i and i + 1. An
        /// empty array gives empty Fields. Every field gets length 20 and MskLength 20, whatever
        /// its type.
        /// </summary>
        public static Fields NewFields(params object[] nameTypes)
        {
            Fields flds = new Fields();
            for (int i = 0; i < nameTypes.Length; i += 2)
            {
                flds.AppendField(new Field { FieldName = (string)nameTypes[i], FieldType = (FieldType)nameTypes[i + 1], FieldLength = 20, MskLength = 20 });
            }
            return flds;
        }

        /// <summary>
        /// Creates a class at the URL (…/sfcls|acls|ocls/name) with the given fields.
        /// </summary>
        public static IVectorCls NewCls(string strUrl, GeomType type, params object[] nameTypes)
        {
            DataBase db;
            IVectorCls vcls = BaseUrlOper.CreateVectCLS(strUrl, type, NewFields(nameTypes), true, out db);
            Assert.NotNull(vcls);
            return vcls;
        }

        /// <summary>
        /// Appends a feature and sets the given field values; returns its id.
        /// </summary>
        public static long Add(IVectorCls vcls, IGeometry geom, params object[] nameVals)
        {
            // The id comes from Append, and the test requires it to be above 0.
            long id = vcls.Append(geom);
            Assert.True(id > 0);
            // The record is read back, the values are set on it by field name in pairs like
            // NewFields, and it is written once with UpdateAtt. The cast requires a class deriving
            // from VectorClsBase.
            MapGIS.GeoObjects.Att.Record rcd = ((VectorClsBase)vcls).GetAtt(id);
            for (int i = 0; i < nameVals.Length; i += 2)
            {
                rcd.set_FldVal((string)nameVals[i], nameVals[i + 1]);
            }
            ((VectorClsBase)vcls).UpdateAtt(id, rcd);
            return id;
        }

        /// <summary>
        /// The ring runs through four corners and repeats the first dot to close, five dots in all.
        /// Rect(0, 0, 2, 3) spans (0,0) to (2,3), with area 6 and perimeter 10.
        /// </summary>
        public static GeoPolygon Rect(double dX, double dY, double dW, double dH)
        {
            Dots3D ring = new Dots3D();
            ring.Append(new Dot3D(dX, dY, 0));
            ring.Append(new Dot3D(dX + dW, dY, 0));
            ring.Append(new Dot3D(dX + dW, dY + dH, 0));
            ring.Append(new Dot3D(dX, dY + dH, 0));
            ring.Append(new Dot3D(dX, dY, 0));
            return new GeoPolygon(new[] { ring });
        }

        /// <summary>
        /// xy is a flat list x0, y0, x1, y1 and so on. Line(0, 0, 3, 4, 3, 10) has segments of
        /// length 5 and 6.
        /// </summary>
        public static GeoVarLine Line(params double[] xy)
        {
            Dots dots = new Dots();
            for (int i = 0; i < xy.Length; i += 2)
            {
                dots.Append(xy[i], xy[i + 1]);
            }
            return new GeoVarLine(dots);
        }

        public static GeoPoints Point(double dX, double dY)
        {
            GeoPoints pnts = new GeoPoints();
            pnts.Append(new Dot3D(dX, dY, 0));
            return pnts;
        }

        public static TextAnno Text(string strText, double dX, double dY)
        {
            // Width 2 and height 3 are fixed, and the text is anchored at (dX, dY).
            return new TextAnno { Text = strText, AnchorDot = new Dot(dX, dY), Width = 2, Height = 3 };
        }
    }
}
