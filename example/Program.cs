/*
 * Builds a small demo end to end. It creates a local geodatabase in the directory given as the
 * first argument, or in a temp folder. It adds a region class with two adjacent squares and a line
 * class with three roads. It then clips the roads by the squares into a third class and exports
 * that class to a shapefile. The three helpers build the geometries and fill one string field per
 * feature.
 */
using System;
using System.IO;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;

namespace Bridador.BaseGisOper.Example
{
    /// <summary>
    /// Creates a local geodatabase with a region class and a line class, clips the lines by the
    /// regions and exports the result to a shapefile.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string strDir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "bridador-example");
            Directory.CreateDirectory(strDir);
            // The timestamp name serves as both the .hdf file name and the database name in the
            // gdbp URL built below, so the two must stay in step.
            string strGdbName = "example" + DateTime.Now.ToString("yyyyMMddHHmmss");
            string strGdbPath = Path.Combine(strDir, strGdbName + ".hdf");
            // Any result of zero or below is treated as failure, and the program exits with code
            // 1.
            if (BaseDbOper.AttatchOrCreatGdb(strGdbPath, strGdbName) <= 0)
            {
                Console.WriteLine("Could not create the geodatabase " + strGdbPath);
                return 1;
            }
            string strGdbUrl = "gdbp://MapGisLocal/" + strGdbName;
            Console.WriteLine("Geodatabase: " + strGdbPath);

            // the regions: two fields, two squares
            DataBase db;
            Fields fldsReg = BaseFldOper.bridadorNewClsFields(GeomType.Region);
            BaseFldOper.bridadorAppendFld(ref fldsReg, "NAME", FieldType.String, 1, 20);
            SFeatureCls sfclsReg = (SFeatureCls)BaseUrlOper.CreateVectCLS(strGdbUrl + "/sfcls/zones", GeomType.Region, fldsReg, true, out db);
            AddFeature(sfclsReg, Square(0, 0, 10), "NAME", "west");
            AddFeature(sfclsReg, Square(10, 0, 10), "NAME", "east");

            // the lines: three roads, one inside, one across both squares, one outside
            Fields fldsLin = BaseFldOper.bridadorNewClsFields(GeomType.Line);
            BaseFldOper.bridadorAppendFld(ref fldsLin, "ROAD", FieldType.String, 1, 20);
            SFeatureCls sfclsLin = (SFeatureCls)BaseUrlOper.CreateVectCLS(strGdbUrl + "/sfcls/roads", GeomType.Line, fldsLin, true, out db);
            AddFeature(sfclsLin, Line(2, 2, 8, 2), "ROAD", "inside");
            // This road runs from x -5 to x 25 at y 5, crossing the west square (x 0 to 10) and
            // the east square (x 10 to 20); the last road, from (30,30) to (40,40), touches
            // neither.
            AddFeature(sfclsLin, Line(-5, 5, 25, 5), "ROAD", "across");
            AddFeature(sfclsLin, Line(30, 30, 40, 40), "ROAD", "outside");
            Console.WriteLine("Created {0} regions and {1} lines", sfclsReg.Count, sfclsLin.Count);

            // clip the lines by the regions into a new class
            SFeatureCls sfclsOut = (SFeatureCls)BaseUrlOper.CreateVectCLS(strGdbUrl + "/sfcls/roads_clipped", GeomType.Line, sfclsLin.Fields, true, out db);
            long lClipped = BaseClip.bridadorClipSFcls(sfclsLin, sfclsOut, sfclsReg);
            Console.WriteLine("Clipped: {0} features in {1}", sfclsOut.Count, sfclsOut.URL);

            // export the result to a shapefile
            string strShp = Path.Combine(strDir, "roads_clipped.shp");
            if (!BaseClsOper.bridadorClsExportToShape(sfclsOut, strShp))
            {
                Console.WriteLine("Export to " + strShp + " failed");
                return 1;
            }
            Console.WriteLine("Shapefile: " + strShp);

            sfclsReg.Close();
            sfclsLin.Close();
            sfclsOut.Close();
            // Exit code 0 requires the clip call to return a positive count as well as a
            // successful export.
            return lClipped > 0 ? 0 : 1;
        }

        static void AddFeature(SFeatureCls sfcls, IGeometry geom, string strFld, string strValue)
        {
            // Append returns the new feature's id, and that id is then used to read, change and
            // write back the feature's attribute record.
            long lId = sfcls.Append(geom);
            Record rcd = sfcls.GetAtt(lId);
            rcd.set_FldVal(strFld, strValue);
            sfcls.UpdateAtt(lId, rcd);
        }

        static GeoPolygon Square(double dX, double dY, double dSize)
        {
            Dots3D ring = new Dots3D();
            ring.Append(new Dot3D(dX, dY, 0));
            ring.Append(new Dot3D(dX + dSize, dY, 0));
            ring.Append(new Dot3D(dX + dSize, dY + dSize, 0));
            ring.Append(new Dot3D(dX, dY + dSize, 0));
            ring.Append(new Dot3D(dX, dY, 0));
            // The ring repeats its first corner to close, so it has five points; Square(10, 0, 10)
            // gives (10,0), (20,0), (20,10), (10,10), (10,0).
            return new GeoPolygon(new[] { ring });
        }

        static GeoVarLine Line(double dX1, double dY1, double dX2, double dY2)
        {
            Dots dots = new Dots();
            dots.Append(dX1, dY1);
            dots.Append(dX2, dY2);
            return new GeoVarLine(dots);
        }
    }
}
