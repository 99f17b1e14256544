/*
 * Tests that move vector classes between geodatabases, 6x files, shapefiles, dbf tables and Excel
 * workbooks, and that load one class into another. Small helpers build a fresh database with
 * GdbData, a three-region land class with known areas, an empty temp folder and a two-field target
 * class holding one old feature. They read results back as attribute columns, rounded region areas
 * or field names for comparison. Each test creates its own databases and folders under new names,
 * so no test reads another's output. Exports are checked by reading the written file back as a
 * temporary class, or the written workbook as XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Conversions: save a class into a database, export to 6x files, shapefiles and Excel,
    /// import 6x, shapefile and dbf files, temporary classes from a whole class or a
    /// where-clause, load one class into another with field matching.
    /// </summary>
    public class ConvTests
    {
        /// <summary>
        /// Builds three regions: a unit square at the origin, a 2 by 1 rectangle from x 1, and a 1
        /// by 3 rectangle at (5,5). Their areas are 1, 2 and 3, N runs 1, 2, 3, and the first two
        /// share DLBM 011. The random suffix lets several calls share one database.
        /// </summary>
        static IVectorCls Land(string strGdb)
        {
            // saving into another database looks the spatial reference up by name: give one
            DataBase db;
            // The trailing 2 is the spatial reference id, which XClsCopy7x_6x later reports back
            // as 2.
            IVectorCls vcls = BaseUrlOper.CreateVectCLS(strGdb + "/sfcls/land" + Guid.NewGuid().ToString("N").Substring(0, 6), GeomType.Region,
                GdbData.NewFields("DLBM", FieldType.String, "AREA", FieldType.real8, "N", FieldType.Int), true, out db, 2);
            GdbData.Add(vcls, GdbData.Rect(0, 0, 1, 1), "DLBM", "011", "AREA", 1.5, "N", 1);
            GdbData.Add(vcls, GdbData.Rect(1, 0, 2, 1), "DLBM", "011", "AREA", 2.5, "N", 2);
            GdbData.Add(vcls, GdbData.Rect(5, 5, 1, 3), "DLBM", "水田", "AREA", 3.5, "N", 3);
            return vcls;
        }

        static string Dir()
        {
            // A new, empty folder for each call, so exported files do not meet files from earlier
            // calls.
            string strDir = Path.Combine(Path.GetTempPath(), "bgo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            return strDir;
        }

        static SFeatureCls Open(DataBase db, string strName)
        {
            SFeatureCls sfcls = new SFeatureCls(db);
            Assert.True(sfcls.Open(strName));
            return sfcls;
        }

        static object[] Column(IVectorCls vcls, string strFld)
        {
            // An empty expression matches every feature. Values come back in the order of the
            // returned ids, so expected arrays follow insertion order.
            return BaseClsOper.bridadorGetOidsByExp(vcls, "").Select(id => ((VectorClsBase)vcls).GetAtt(id).get_FldVal(strFld)).ToArray();
        }

        static double[] Areas(IVectorCls vcls)
        {
            return BaseClsOper.bridadorGetOidsByExp(vcls, "").Select(id => NetArea(vcls.GetGeometry(id))).ToArray();
        }

        static double NetArea(IGeometry geom)
        {
            // For multi-polygons only the first polygon's area counts. Rounding to 9 places lets
            // areas such as 1.0 be compared exactly.
            return Math.Round(geom is GeoPolygons ? ((GeoPolygons)geom)[0].CalArea() : ((GeoPolygon)geom).CalArea(), 9);
        }

        [Fact]
        public void ClassIsSavedWholeByWhereClauseByIdsAndBySpatialHits()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls land = Land(strGdb);
            DataBase db = DataBase.OpenByURL(GdbData.NewGdb());

            Assert.True(BaseClsOper.bridadorClsSaveAs(land, db, "whole"));
            SFeatureCls whole = Open(db, "whole");
            Assert.Equal(new object[] { "011", "011", "水田" }, Column(whole, "DLBM"));
            Assert.Equal(new object[] { 1.5, 2.5, 3.5 }, Column(whole, "AREA"));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Areas(whole));

            Assert.True(BaseClsOper.bridadorClsSaveAs(land, "DLBM='011'", db, "byexp"));
            Assert.Equal(new object[] { 1, 2 }, Column(Open(db, "byexp"), "N"));
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, new List<long> { 3 }, db, "byids"));
            Assert.Equal(new object[] { 3 }, Column(Open(db, "byids"), "N"));
            // The 3 by 3 rectangle from (4,4) touches only the third region, which spans (5,5) to
            // (6,8), so only N 3 is saved.
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, GdbData.Rect(4, 4, 3, 3), SpaQueryMode.Intersect, db, "byhit"));
            Assert.Equal(new object[] { 3 }, Column(Open(db, "byhit"), "N"));
            IVectorCls frames = GdbData.NewCls(strGdb + "/sfcls/frames", GeomType.Region);
            // This frame spans x from -1 to 1.5 and y from -1 to 2. It wholly contains the first
            // square but only part of the second, so Contain keeps N 1 alone.
            GdbData.Add(frames, GdbData.Rect(-1, -1, 2.5, 3));
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, (SFeatureCls)frames, SpaQueryMode.Contain, db, "byframe"));
            Assert.Equal(new object[] { 1 }, Column(Open(db, "byframe"), "N"));

            // to a class URL in another database
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, db.URL + "/sfcls/byurl"));
            // Each URL overload creates the class named at the end of the URL in the target
            // database.
            Assert.Equal(3, Open(db, "byurl").Count);
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, "N=3", db.URL + "/sfcls/byurlexp"));
            Assert.Equal(new object[] { "水田" }, Column(Open(db, "byurlexp"), "DLBM"));
        }

        [Fact]
        public void SaveOverwritesOnlyWithOverlayAndAnEmptySelectionFails()
        {
            IVectorCls land = Land(GdbData.NewGdb());
            DataBase db = DataBase.OpenByURL(GdbData.NewGdb());
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, "N=1", db, "dst"));
            // With the last argument false, the existing dst is kept and the call returns false.
            // The default call that follows replaces it with N 2 and 3.
            Assert.False(BaseClsOper.bridadorClsSaveAs(land, "N>1", db, "dst", 0, false));
            Assert.Equal(new object[] { 1 }, Column(Open(db, "dst"), "N"));
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, "N>1", db, "dst"));
            Assert.Equal(new object[] { 2, 3 }, Column(Open(db, "dst"), "N"));
            // a selection of nothing copies nothing and reports it
            Assert.False(BaseClsOper.bridadorClsSaveAs(land, "N>5", db, "none"));
            Assert.False(BaseClsOper.bridadorClsSaveAs(land, new List<long>(), db, "none"));
        }

        [Fact]
        public void ClassesWithoutSpatialReferenceAreSaved()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/regs", GeomType.Region, "N", FieldType.Int);
            GdbData.Add(regs, GdbData.Rect(0, 0, 1, 1), "N", 1);
            IVectorCls labels = GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno, "NOTE", FieldType.String);
            GdbData.Add(labels, GdbData.Text("河", 1, 2), "NOTE", "a");
            // With SrID set to 0 the classes carry no spatial reference, and the saves below must
            // still succeed.
            regs.SrID = 0;
            labels.SrID = 0;
            DataBase db = DataBase.OpenByURL(GdbData.NewGdb());
            Assert.True(BaseClsOper.bridadorClsSaveAs(regs, db, "regs"));
            Assert.Equal(new object[] { 1 }, Column(Open(db, "regs"), "N"));
            // The annotation overload keeps attributes too. The copy opened in the target database
            // reads back NOTE a for feature 1.
            Assert.True(BaseClsOper.bridadorClsSaveAs((AnnotationCls)labels, db, "labels"));
            AnnotationCls copied = new AnnotationCls(db);
            Assert.True(copied.Open("labels"));
            Assert.Equal("a", copied.GetAtt(1).get_FldVal("NOTE"));
        }

        [Fact]
        public void XClsCopy7x7xCopiesByNameOrClassAndRefusesAnExistingName()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls land = Land(strGdb);
            IVectorCls labels = GdbData.NewCls(strGdb + "/ds/notes/acls/labels", GeomType.Anno, "NOTE", FieldType.String);
            GdbData.Add(labels, GdbData.Text("河", 1, 2), "NOTE", "a");
            DataBase dbFrom = DataBase.OpenByURL(strGdb);
            DataBase db = DataBase.OpenByURL(GdbData.NewGdb());
            XClsCopy copy = new XClsCopy();

            // The return value is the number of features copied. It is 3 the first time and 0 once
            // the name already exists in the target.
            Assert.Equal(3, copy.XClsCopy7x_7x(dbFrom, land.ClsName, XClsType.XClsTypeFeatureCls, db));
            Assert.Equal(0, copy.XClsCopy7x_7x(dbFrom, land.ClsName, XClsType.XClsTypeFeatureCls, db));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Areas(Open(db, land.ClsName)));
            // annotation goes into a dataset of the same name, made in the target
            Assert.Equal(1, copy.XClsCopy7x_7x(dbFrom, "labels", XClsType.XClsTypeAnnotationCatalog, db));
            AnnotationCls copied = new AnnotationCls();
            Assert.True(copied.Open(db.URL + "/ds/notes/acls/labels"));
            Assert.Equal("河", ((TextAnno)copied.GetGeometry(1)).Text);
            Assert.Equal("a", copied.GetAtt(1).get_FldVal("NOTE"));

            // The overload taking a class and a new name copies into that name, keeping attribute
            // order.
            Assert.Equal(3, copy.XClsCopy7x_7x(land, "again", db));
            Assert.Equal(new object[] { "011", "011", "水田" }, Column(Open(db, "again"), "DLBM"));
            // an empty class copies nothing and leaves no class behind
            IVectorCls empty = GdbData.NewCls(strGdb + "/sfcls/empty", GeomType.Point);
            Assert.Equal(0, copy.XClsCopy7x_7x(empty, null, db));
            // XClsIsExist returns 0, meaning no class called empty was created.
            Assert.Equal(0, db.XClsIsExist(XClsType.SFCls, "empty"));
        }

        [Fact]
        public void ClassIsExportedTo6xShapefileAndExcelAndReadsBack()
        {
            IVectorCls land = Land(GdbData.NewGdb());
            string strDir = Dir();

            string str6x = Path.Combine(strDir, "land.wp");
            // A null where clause exports every feature. The .wp file reads back as one class of
            // GeomType Reg, with the same values and areas.
            Assert.True(BaseClsOper.bridadorClsExportTo6x(land, (string)null, str6x));
            List<IVectorCls> from6x = BaseClsOper.bridadorGetTempClsFrom6x(str6x);
            Assert.Single(from6x);
            Assert.Equal(GeomType.Reg, ((SFeatureCls)from6x[0]).GeomType);
            Assert.Equal(new object[] { "011", "011", "水田" }, Column(from6x[0], "DLBM"));
            Assert.Equal(new object[] { 1.5, 2.5, 3.5 }, Column(from6x[0], "AREA"));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Areas(from6x[0]));

            string strShp = Path.Combine(strDir, "land.shp");
            // The added field name has 11 characters, to check that the dbf keeps only its first
            // 10.
            BaseFldOper.bridadorAppendFld(land, "ZLDWDM_CODE", FieldType.String, 1, 20);
            // Only N>1 goes out, so features 2 and 3 come back.
            Assert.True(BaseClsOper.bridadorClsExportToShape(land, "N>1", strShp));
            SFeatureCls fromShp = BaseClsOper.bridadorGetTempSfclsFromShp(strShp, GeomType.Reg);
            Assert.Equal(new object[] { "011", "水田" }, Column(fromShp, "DLBM"));
            Assert.Equal(new object[] { 2.5, 3.5 }, Column(fromShp, "AREA"));
            Assert.Equal(new object[] { 2, 3 }, Column(fromShp, "N"));
            // a dbf field name keeps its first 10 characters
            Assert.Contains("ZLDWDM_COD", Enumerable.Range(0, fromShp.Fields.Count).Select(i => fromShp.Fields.GetItem(i).FieldName));
            Assert.Equal(new[] { 2.0, 3.0 }, Areas(fromShp));
            // Asking this region shapefile for lines gives null.
            Assert.Null(BaseClsOper.bridadorGetTempSfclsFromShp(strShp, GeomType.Lin));

            string strXls = Path.Combine(strDir, "land.xls");
            // Ids 1 and 3 give a header row plus two data rows.
            Assert.True(BaseClsOper.bridadorClsExportToExcel(land, new List<long> { 1, 3 }, strXls));
            // The workbook is SpreadsheetML XML, so it is read with LINQ to XML in the spreadsheet
            // namespace. The worksheet is named after the class.
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            XElement xeSheet = XElement.Load(strXls).Element(ss + "Worksheet");
            Assert.Equal(land.ClsName, (string)xeSheet.Attribute(ss + "Name"));
            string[][] cells = xeSheet.Element(ss + "Table").Elements(ss + "Row")
                .Select(row => row.Elements(ss + "Cell").Select(cell => cell.Value).ToArray()).ToArray();
            Assert.Equal(3, cells.Length);
            Assert.Contains("DLBM", cells[0]);
            // The DLBM column is found by its header, so the test does not depend on the field
            // order in the sheet.
            int nCol = Array.IndexOf(cells[0], "DLBM");
            Assert.Equal(new[] { "011", "水田" }, new[] { cells[1][nCol], cells[2][nCol] });
            // an existing workbook stays unless overwriting is allowed
            Assert.False(BaseClsOper.bridadorClsExportToExcel(land, (string)null, strXls, false));
        }

        [Fact]
        public void SelectionsExportOnlyTheirFeaturesAndAnIdListOfNothingWritesNothing()
        {
            IVectorCls land = Land(GdbData.NewGdb());
            string strDir = Dir();
            string str6x = Path.Combine(strDir, "hit.wp");
            // As in the save test, the rectangle from (4,4) hits only the third region.
            Assert.True(BaseClsOper.bridadorClsExportTo6x(land, GdbData.Rect(4, 4, 3, 3), SpaQueryMode.Intersect, str6x));
            Assert.Equal(new object[] { 3 }, Column(BaseClsOper.bridadorGetTempSfclsFrom6x(str6x, GeomType.Reg), "N"));
            IVectorCls frames = GdbData.NewCls(GdbData.NewGdb() + "/sfcls/frames", GeomType.Region);
            GdbData.Add(frames, GdbData.Rect(-1, -1, 2.5, 3));
            // The frame reaching x 1.5 contains only the first square, so N 1 alone is written,
            // replacing the earlier file.
            Assert.True(BaseClsOper.bridadorClsExportTo6x(land, (SFeatureCls)frames, SpaQueryMode.Contain, str6x));
            Assert.Equal(new object[] { 1 }, Column(BaseClsOper.bridadorGetTempSfclsFrom6x(str6x, GeomType.Reg), "N"));
            Assert.True(BaseClsOper.bridadorClsExportTo6x(land, new List<long> { 2 }, str6x));
            Assert.Equal(new object[] { 2 }, Column(BaseClsOper.bridadorGetTempSfclsFrom6x(str6x, GeomType.Reg), "N"));

            string strNone = Path.Combine(strDir, "none.wp");
            // Empty id lists make each export return false, and the checks that follow show that
            // no file was written.
            Assert.False(BaseClsOper.bridadorClsExportTo6x(land, new List<long>(), strNone));
            Assert.False(BaseClsOper.bridadorClsExportToShape(land, new List<long>(), Path.Combine(strDir, "none.shp")));
            Assert.False(BaseClsOper.bridadorClsSaveAs(land, new List<long>(), DataBase.OpenByURL(GdbData.NewGdb()).URL + "/sfcls/none"));
            Assert.False(File.Exists(strNone));
            Assert.False(File.Exists(Path.Combine(strDir, "none.shp")));
            // an existing file is kept unless overwriting is allowed
            Assert.False(BaseClsOper.bridadorClsExportTo6x(land, (string)null, str6x, false));
        }

        [Fact]
        public void AnnotationAndTablesExportAndReadBack()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls labels = GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno, "NOTE", FieldType.String);
            GdbData.Add(labels, GdbData.Text("河流", 10, 20), "NOTE", "a");
            GdbData.Add(labels, GdbData.Text("山", 30, 40), "NOTE", "b");
            IVectorCls table = GdbData.NewCls(strGdb + "/ocls/owners", GeomType.GeomTypeUnknown, "NAME", FieldType.String, "SHARE", FieldType.real8);
            GdbData.Add(table, null, "NAME", "张三", "SHARE", 0.25);
            string strDir = Dir();

            string strWt = Path.Combine(strDir, "labels.wt");
            // Annotation goes to a .wt file and reads back as a single AnnotationCls. Its texts
            // come in insertion order under ids 1 and 2.
            Assert.True(BaseClsOper.bridadorClsExportTo6x((AnnotationCls)labels, strWt));
            List<IVectorCls> fromWt = BaseClsOper.bridadorGetTempClsFrom6x(strWt);
            AnnotationCls acls = Assert.IsType<AnnotationCls>(Assert.Single(fromWt));
            Assert.Equal(new[] { "河流", "山" }, new[] { 1L, 2L }.Select(id => ((TextAnno)acls.GetGeometry(id)).Text));
            Assert.Equal(new object[] { "a", "b" }, Column(acls, "NOTE"));

            // in a shapefile annotation is points with their text, and reads back as annotation
            string strShp = Path.Combine(strDir, "labels.shp");
            // Each text is written with its anchor and size, which return through
            // bridadorGetTempAclsFromShp.
            Assert.True(BaseClsOper.bridadorClsExportToShape((AnnotationCls)labels, strShp));
            AnnotationCls fromShp = BaseClsOper.bridadorGetTempAclsFromShp(strShp);
            TextAnno anno = (TextAnno)fromShp.GetGeometry(2);
            Assert.Equal("山", anno.Text);
            // The anchor (30,40) survives the round trip, and so do the width 2 and height 3 read
            // back from the text.
            Assert.Equal(new[] { 30.0, 40.0, 2.0, 3.0 }, new[] { anno.AnchorDot.X, anno.AnchorDot.Y, anno.Width, anno.Height });
            Assert.Equal(new object[] { "a", "b" }, Column(fromShp, "NOTE"));
            // Reading the same file as a point feature class gives null.
            Assert.Null(BaseClsOper.bridadorGetTempSfclsFromShp(strShp, GeomType.Pnt));

            // a table goes to a 6x table file, and to the dbf of a shapefile set
            XClsCopy copy = new XClsCopy();
            string strWb = Path.Combine(strDir, "owners.wb");
            // One record is copied into the .wb table file. A second call into the same file
            // copies nothing.
            Assert.Equal(1, copy.XClsCopy7x_6x(DataBase.OpenByURL(strGdb), "owners", XClsType.XClsTypeObjectCatalog, strWb));
            Assert.Equal(0, copy.XClsCopy7x_6x(DataBase.OpenByURL(strGdb), "owners", XClsType.XClsTypeObjectCatalog, strWb));
            ObjectCls ocls = BaseClsOper.bridadorGetTempOclsFrom6x(strWb);
            Assert.Equal(new object[] { "张三" }, Column(ocls, "NAME"));
            // Exporting a table to owners.shp writes owners.dbf beside it, and that dbf is read
            // back as a table.
            Assert.True(BaseClsOper.bridadorClsExportToShape((ObjectCls)table, Path.Combine(strDir, "owners.shp")));
            ObjectCls fromDbf = BaseClsOper.bridadorGetTempOclsFromDbf(Path.Combine(strDir, "owners.dbf"));
            Assert.Equal(new object[] { 0.25 }, Column(fromDbf, "SHARE"));

            // a temporary class has a 36-character name; Excel takes sheet names of 31 at most
            string strXls = Path.Combine(strDir, "owners.xls");
            Assert.True(BaseClsOper.bridadorClsExportToExcel(fromDbf, strXls));
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            XElement xeSheet = XElement.Load(strXls).Element(ss + "Worksheet");
            // The sheet name is the first 31 characters of the temporary class name.
            Assert.Equal(fromDbf.ClsName.Substring(0, 31), (string)xeSheet.Attribute(ss + "Name"));
            Assert.Contains("张三", xeSheet.Descendants(ss + "Data").Select(xe => xe.Value));
        }

        [Fact]
        public void XClsCopy7x6xAndVclsTo6xShpWriteFilesOfAClass()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls land = Land(strGdb);
            IVectorCls labels = GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno, "NOTE", FieldType.String);
            GdbData.Add(labels, GdbData.Text("河", 10, 20), "NOTE", "a");
            string strDir = Dir();
            XClsCopy copy = new XClsCopy();

            string strUrl = null;
            int nSrId = 0;
            // Besides the feature count of 3, strUrl and nSrId are filled with the source class
            // URL and its spatial reference id, 2 as set in Land.
            Assert.Equal(3, copy.XClsCopy7x_6x(DataBase.OpenByURL(strGdb), land.ClsName, XClsType.XClsTypeFeatureCls, Path.Combine(strDir, "a.wp"), ref strUrl, ref nSrId));
            Assert.Equal(land.URL, strUrl);
            Assert.Equal(2, nSrId);
            Assert.Equal(3, BaseClsOper.bridadorGetTempSfclsFrom6x(Path.Combine(strDir, "a.wp"), GeomType.Reg).Count);

            // annotation becomes points at its anchors
            Assert.True(copy.VclsTo6xShp(labels, Path.Combine(strDir, "b.shp")));
            SFeatureCls pnts = BaseClsOper.bridadorGetTempSfclsFromShp(Path.Combine(strDir, "b.shp"), GeomType.Pnt);
            Assert.Equal(10, ((GeoPoints)pnts.GetGeometry(1)).GetItem(0).X);
            Assert.Equal(new object[] { "a" }, Column(pnts, "NOTE"));
            // A target path ending in .txt is refused with false.
            Assert.False(copy.VclsTo6xShp(land, Path.Combine(strDir, "b.txt")));

            // With a .shp path, all 3 features are written and read back as regions with N 1, 2,
            // 3.
            Assert.Equal(3, copy.XClsCopy7x_6x(land, Path.Combine(strDir, "c.shp")));
            Assert.Equal(new object[] { 1, 2, 3 }, Column(BaseClsOper.bridadorGetTempSfclsFromShp(Path.Combine(strDir, "c.shp"), GeomType.Reg), "N"));
        }

        [Fact]
        public void A6xFileIsImportedIntoADatabaseAndOverwrittenOnlyWithOver()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls land = Land(strGdb);
            string strWp = Path.Combine(Dir(), "land.wp");
            Assert.True(BaseClsOper.bridadorClsExportTo6x(land, (string)null, strWp));
            DataBase db = DataBase.OpenByURL(GdbData.NewGdb());
            XClsCopy copy = new XClsCopy();

            // The arguments are the target database, the source file, the new class name, the
            // kind, SrID 2 and an overwrite flag. All 3 features are imported as regions with SrID
            // 2.
            Assert.Equal(3, copy.XClsCopy6x_7x(db, strWp, "imported", XClsType.XClsTypeFeatureCls, 2, false));
            SFeatureCls imported = Open(db, "imported");
            Assert.Equal(GeomType.Reg, imported.GeomType);
            Assert.Equal(2, imported.SrID);
            Assert.Equal(new object[] { "011", "011", "水田" }, Column(imported, "DLBM"));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Areas(imported));
            // An existing name with the flag false copies 0. With true, the class is replaced and
            // still holds 3 features, not 6.
            Assert.Equal(0, copy.XClsCopy6x_7x(db, strWp, "imported", XClsType.XClsTypeFeatureCls, 2, false));
            Assert.Equal(3, copy.XClsCopy6x_7x(db, strWp, "imported", XClsType.XClsTypeFeatureCls, 2, true));
            Assert.Equal(3, Open(db, "imported").Count);
            // A missing source file gives 0.
            Assert.Equal(0, copy.XClsCopy6x_7x(db, strWp + ".missing", "other", XClsType.XClsTypeFeatureCls, 2, false));

            // a raster file goes into a new raster dataset (the stand-in's engine keeps the cells)
            string strMsi = Path.Combine(Dir(), "dem.msi");
            RasterDataSet rdsFile = new RasterDataSet(null);
            Assert.True(rdsFile.Create(strMsi, 1, 1, 2, new Rect(0, 0, 2, 1), null));
            rdsFile.SetCell(1, 0, 1, 7);
            File.WriteAllText(strMsi, "");
            // For this raster the count returned is 2, and the new dataset reads the cell value 7
            // set earlier.
            Assert.Equal(2, copy.XClsCopy6x_7x(db, strMsi, "dem", XClsType.XClsTypeRasterCatalog, 0, false));
            RasterDataSet rds = new RasterDataSet(db);
            Assert.True(rds.Open("dem", RasAccessType.AccessReadWrite));
            Assert.Equal(7, rds.GetCell(1, 0, 1));
        }

        [Fact]
        public void The6xFilesGiveTemporaryClassesOfTheKindsTheyHold()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls roads = GdbData.NewCls(strGdb + "/sfcls/roads", GeomType.Line, "NAME", FieldType.String);
            GdbData.Add(roads, GdbData.Line(0, 0, 3, 4), "NAME", "main");
            IVectorCls wells = GdbData.NewCls(strGdb + "/sfcls/wells", GeomType.Point, "DEPTH", FieldType.real8);
            GdbData.Add(wells, GdbData.Point(7, 8), "DEPTH", 12.5);
            IVectorCls labels = GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno);
            GdbData.Add(labels, GdbData.Text("井", 7, 8));
            string strDir = Dir();
            DataBase db = DataBase.OpenByURL(strGdb);
            XClsCopy copy = new XClsCopy();
            // Each kind goes to its own 6x file: the line class to .wl, the point and annotation
            // classes to .wt. Each returns 1 feature copied.
            Assert.Equal(1, copy.XClsCopy7x_6x(db, "roads", XClsType.XClsTypeFeatureCls, Path.Combine(strDir, "roads.wl")));
            Assert.Equal(1, copy.XClsCopy7x_6x(db, "wells", XClsType.XClsTypeFeatureCls, Path.Combine(strDir, "wells.wt")));
            Assert.Equal(1, copy.XClsCopy7x_6x(db, "labels", XClsType.XClsTypeAnnotationCatalog, Path.Combine(strDir, "labels.wt")));

            SFeatureCls lines = Assert.IsType<SFeatureCls>(Assert.Single(BaseClsOper.bridadorGetTempClsFrom6x(Path.Combine(strDir, "roads.wl"))));
            Assert.Equal(GeomType.Lin, lines.GeomType);
            // The line from (0,0) to (3,4) has length 5, compared to 9 decimal places.
            Assert.Equal(5, ((GeoVarLine)lines.GetGeometry(1)).CalLength(), 9);
            Assert.Equal(new object[] { "main" }, Column(lines, "NAME"));
            SFeatureCls points = Assert.IsType<SFeatureCls>(Assert.Single(BaseClsOper.bridadorGetTempClsFrom6x(Path.Combine(strDir, "wells.wt"))));
            Assert.Equal(new object[] { 12.5 }, Column(points, "DEPTH"));
            Assert.IsType<AnnotationCls>(Assert.Single(BaseClsOper.bridadorGetTempClsFrom6x(Path.Combine(strDir, "labels.wt"))));
            // annotation of a .wt file goes into an annotation class, or into a class of points
            Assert.Equal(1, copy.XClsCopy6x_7x(db, Path.Combine(strDir, "labels.wt"), "labels2", XClsType.XClsTypeAnnotationCatalog, 0, false));
            Assert.Equal(1, copy.XClsCopy6x_7x(db, Path.Combine(strDir, "wells.wt"), "wells2", XClsType.XClsTypeFeatureCls, 0, false));
            Assert.Equal(new object[] { 12.5 }, Column(Open(db, "wells2"), "DEPTH"));
            // a file that is not of the stand-in's 6x format gives nothing
            File.WriteAllText(Path.Combine(strDir, "bad.wp"), "not 6x");
            // A file of the wrong content gives an empty list, and a .wb that was never written
            // gives null.
            Assert.Empty(BaseClsOper.bridadorGetTempClsFrom6x(Path.Combine(strDir, "bad.wp")));
            Assert.Null(BaseClsOper.bridadorGetTempOclsFrom6x(Path.Combine(strDir, "bad.wb")));
        }

        [Fact]
        public void ShapefilesGiveTheirFeatureClasses()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls land = Land(strGdb);
            IVectorCls roads = GdbData.NewCls(strGdb + "/sfcls/roads", GeomType.Line, "NAME", FieldType.String);
            GdbData.Add(roads, GdbData.Line(0, 0, 3, 4), "NAME", "main");
            string strDir = Dir();
            Assert.True(BaseClsOper.bridadorClsExportToShape(land, (string)null, Path.Combine(strDir, "land.shp")));
            Assert.True(BaseClsOper.bridadorClsExportToShape(roads, (string)null, Path.Combine(strDir, "roads.shp")));

            SFeatureCls regs = Assert.IsType<SFeatureCls>(Assert.Single(BaseClsOper.bridadorGetTempClsFromShp(Path.Combine(strDir, "land.shp"))));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Areas(regs));
            // Here a .shp path passed to the 6x reader also gives the line class with its length
            // and attributes.
            List<IVectorCls> from6x = BaseClsOper.bridadorGetTempClsFrom6x(Path.Combine(strDir, "roads.shp"));
            SFeatureCls lines = Assert.IsType<SFeatureCls>(Assert.Single(from6x));
            Assert.Equal(GeomType.Lin, lines.GeomType);
            Assert.Equal(5, lines.GetGeometry(1) is GeoVarLine ? ((GeoVarLine)lines.GetGeometry(1)).CalLength() : 0, 9);
            Assert.Equal(new object[] { "main" }, Column(lines, "NAME"));
            // A line shapefile does not read as annotation, and a missing shapefile gives an empty
            // list on the next line.
            Assert.Null(BaseClsOper.bridadorGetTempAclsFromShp(Path.Combine(strDir, "roads.shp")));
            Assert.Empty(BaseClsOper.bridadorGetTempClsFromShp(Path.Combine(strDir, "missing.shp")));

            // into a database the class takes the file's name, numbered when the name is taken
            DataBase db = DataBase.OpenByURL(GdbData.NewGdb());
            // The first import, with the last argument false, takes the file name. The next, with
            // true, gets roads_1, and the two are listed in creation order.
            Assert.Equal("roads", Assert.Single(BaseClsOper.bridadorClsImportFromShp(Path.Combine(strDir, "roads.shp"), db, 0, null, false)).ClsName);
            Assert.Equal("roads_1", Assert.Single(BaseClsOper.bridadorClsImportFromShp(Path.Combine(strDir, "roads.shp"), db, 0, null, true)).ClsName);
            Assert.Equal(new object[] { "main" }, Column(Open(db, "roads_1"), "NAME"));
            Assert.Equal(new[] { "roads", "roads_1" }, BaseDbOper.bridadorGetSfclsName(db));
            // land.dbf holds the three attribute rows of the land export and is imported as a
            // table named landatt.
            Assert.Equal(3, BaseClsOper.bridadorOclsImportFromDbf(Path.Combine(strDir, "land.dbf"), db, "landatt", 0, false).Count);
            // A missing dbf returns null and leaves no table behind.
            Assert.Null(BaseClsOper.bridadorOclsImportFromDbf(Path.Combine(strDir, "missing.dbf"), db, "none", 0, false));
            Assert.Equal(0, db.XClsIsExist(XClsType.OCls, "none"));
        }

        [Fact]
        public void TemporaryClassesFromAWholeClassOrAWhereClause()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls land = Land(strGdb);
            IVectorCls labels = GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno, "NOTE", FieldType.String);
            GdbData.Add(labels, GdbData.Text("河", 1, 2), "NOTE", "a");
            GdbData.Add(labels, GdbData.Text("山", 3, 4), "NOTE", "b");
            IVectorCls table = GdbData.NewCls(strGdb + "/ocls/owners", GeomType.GeomTypeUnknown, "NAME", FieldType.String);
            GdbData.Add(table, null, "NAME", "张三");

            // The temporary copy gets a URL of its own but holds the same values and areas.
            IVectorCls whole = BaseClsOper.bridadorGetTempClsFromUrl(land.URL);
            Assert.NotEqual(land.URL, whole.URL);
            Assert.Equal(new object[] { "011", "011", "水田" }, Column(whole, "DLBM"));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Areas(whole));
            // Only feature 2 has DLBM 011 and an AREA above 2, namely 2.5, so it alone is copied,
            // with area 2.
            IVectorCls some = BaseClsOper.bridadorGetTempClsFromUrl(land.URL, "DLBM='011' and AREA > 2");
            Assert.Equal(new object[] { 2 }, Column(some, "N"));
            Assert.Equal(new[] { 2.0 }, Areas(some));
            // For annotation the result is an AnnotationCls, and only the text of the matching
            // label is in it.
            AnnotationCls note = Assert.IsType<AnnotationCls>(BaseClsOper.bridadorGetTempClsFromUrl(labels.URL, "NOTE='b'"));
            Assert.Equal("山", ((TextAnno)note.GetGeometry(1)).Text);
            Assert.Equal(new object[] { "张三" }, Column(BaseClsOper.bridadorGetTempClsFromUrl(table.URL, "NAME like '张%'"), "NAME"));

            DataBase dbTemp = DataBase.OpenTempDB();
            // The overloads taking a database place the temporary class there: all 3 features, or
            // only the labels matching the clause.
            Assert.Equal(3, BaseClsOper.bridadorGetTempClsFromCls(land, dbTemp).Count);
            Assert.Equal(new object[] { "a" }, Column(BaseClsOper.bridadorGetTempClsFromCls(labels, dbTemp, "NOTE='a'"), "NOTE"));
            // an empty class gives no temporary class
            Assert.Null(BaseClsOper.bridadorGetTempClsFromCls(GdbData.NewCls(strGdb + "/sfcls/empty", GeomType.Point)));
        }

        /// <summary>
        /// Builds a region class with NAME and DLBM and one old feature (NAME old, DLBM 999, a unit
        /// square at (9,9)), so that appending and clearing can be told apart.
        /// </summary>
        static IVectorCls Target(string strGdb)
        {
            IVectorCls vcls = GdbData.NewCls(strGdb + "/sfcls/to" + Guid.NewGuid().ToString("N").Substring(0, 6), GeomType.Region,
                "NAME", FieldType.String, "DLBM", FieldType.String);
            GdbData.Add(vcls, GdbData.Rect(9, 9, 1, 1), "NAME", "old", "DLBM", "999");
            return vcls;
        }

        static string[] Names(IVectorCls vcls)
        {
            // Returns the field names in their stored order, which shows whether fields were
            // appended.
            Fields flds = vcls.Fields;
            return Enumerable.Range(0, flds.Count).Select(i => flds.GetItem(i).FieldName).ToArray();
        }

        [Fact]
        public void ClassIsLoadedIntoAnotherByFieldNameClearingOrAppending()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls land = Land(strGdb);

            IVectorCls to = Target(strGdb);
            // The fourth argument false keeps the old feature first. The fifth argument true
            // appends the source fields the target lacks, AREA and N. Fields are matched by name,
            // so NAME stays null for new rows and the old feature has no AREA.
            Assert.True(BaseClsOper.bridadorClsCopy(to, land, "DLBM='011'", false, true));
            Assert.Equal(new[] { "NAME", "DLBM", "AREA", "N" }, Names(to));
            Assert.Equal(new object[] { "999", "011", "011" }, Column(to, "DLBM"));
            Assert.Equal(new object[] { null, 1.5, 2.5 }, Column(to, "AREA"));
            Assert.Equal(new object[] { "old", null, null }, Column(to, "NAME"));
            Assert.Equal(new[] { 1.0, 1.0, 2.0 }, Areas(to));

            IVectorCls cleared = Target(strGdb);
            // With true, false the old feature is removed and no fields are added, so only NAME
            // and DLBM remain and the three source features follow.
            Assert.True(BaseClsOper.bridadorClsCopy(cleared, land, (string)null, true, false));
            Assert.Equal(new[] { "NAME", "DLBM" }, Names(cleared));
            Assert.Equal(new object[] { "011", "011", "水田" }, Column(cleared, "DLBM"));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Areas(cleared));

            IVectorCls byIds = Target(strGdb);
            Assert.True(BaseClsOper.bridadorClsCopy(byIds, land, new List<long> { 3 }, false, false));
            Assert.Equal(new object[] { "999", "水田" }, Column(byIds, "DLBM"));
            // An empty id list copies nothing and returns false.
            Assert.False(BaseClsOper.bridadorClsCopy(byIds, land, new List<long>(), false, false));
            IVectorCls byRcds = Target(strGdb);
            // A record set from the where-clause lookup works as a selection too: N=1 brings only
            // feature 1.
            Assert.True(BaseClsOper.bridadorClsCopy(byRcds, land, BaseClsOper.bridadorGetRecordSetByExp(land, "N=1"), false, false));
            Assert.Equal(new object[] { "999", "011" }, Column(byRcds, "DLBM"));
            // the source class stays open for the caller
            Assert.Equal(3, land.Count);
            IVectorCls byUrl = Target(strGdb);
            // The URL overload with true, true clears the target and copies feature 2 alone, so
            // AREA holds only 2.5.
            Assert.True(BaseClsOper.bridadorClsCopy(byUrl.URL, land.URL, "N=2", true, true));
            Assert.Equal(new object[] { 2.5 }, Column(Open(DataBase.OpenByURL(strGdb), byUrl.ClsName), "AREA"));
            // classes of different kinds do not load into each other
            Assert.False(BaseClsOper.bridadorClsCopy(GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno), land, (string)null));
        }

        [Fact]
        public void MapImportMatchesFieldsByNameOrByTheGivenPairs()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls land = Land(strGdb);

            // fields in another order and one the source lacks
            IVectorCls to = GdbData.NewCls(strGdb + "/sfcls/to", GeomType.Region, "N", FieldType.Int, "NAME", FieldType.String, "AREA", FieldType.real8);
            // Fields are matched by name whatever their order, so N and AREA fill, and the
            // target's field list stays as it was.
            Assert.True(BaseClsOper.bridadorClsMapImport(to, land, true, false));
            Assert.Equal(new[] { "N", "NAME", "AREA" }, Names(to));
            Assert.Equal(new object[] { 1, 2, 3 }, Column(to, "N"));
            Assert.Equal(new object[] { 1.5, 2.5, 3.5 }, Column(to, "AREA"));
            // The source still counts 3, so it was not emptied.
            Assert.Equal(3, land.Count);

            // pairs of target and source field numbers: DLBM goes into NAME
            IVectorCls to2 = Target(strGdb);
            // Each key is a target field index and each value a source field index. Target 0
            // (NAME) takes source 0 (DLBM), and the unpaired DLBM stays null for the new rows.
            System.Collections.Hashtable ht = new System.Collections.Hashtable { { 0, 0 } };
            Assert.True(BaseClsOper.bridadorClsMapImportEx(to2, BaseClsOper.bridadorGetTempClsFromCls(land), ht, false, false));
            Assert.Equal(new object[] { "old", "011", "011", "水田" }, Column(to2, "NAME"));
            Assert.Equal(new object[] { "999", null, null, null }, Column(to2, "DLBM"));
            // a pair with no source field leaves its target field empty
            IVectorCls to4 = Target(strGdb);
            // With no source in the pair, NAME stays empty for the new rows. DLBM is still filled
            // by name, unlike the pair above.
            Assert.True(BaseClsOper.bridadorClsMapImportEx(to4, BaseClsOper.bridadorGetTempClsFromCls(land), new System.Collections.Hashtable { { 0, null } }, false, false));
            Assert.Equal(new object[] { "999", "011", "011", "水田" }, Column(to4, "DLBM"));
            Assert.Equal(new object[] { "old", null, null, null }, Column(to4, "NAME"));
            IVectorCls to3 = Target(strGdb);
            // Both flags true clear the old feature and add AREA. Target 1 (DLBM) takes source 2
            // (N), whose numbers come back as the strings 1, 2 and 3.
            Assert.True(BaseClsOper.bridadorClsMapImportEx2(to3, BaseClsOper.bridadorGetTempClsFromCls(land), new System.Collections.Hashtable { { 1, 2 } }, true, true));
            Assert.Equal(new[] { "NAME", "DLBM", "AREA" }, Names(to3));
            Assert.Equal(new object[] { "1", "2", "3" }, Column(to3, "DLBM"));
            IVectorCls to5 = Target(strGdb);
            // The pair names source field 9, beyond the source's three fields, and DLBM is still
            // filled by name after the kept old feature.
            Assert.True(BaseClsOper.bridadorClsMapImportEx2(to5, BaseClsOper.bridadorGetTempClsFromCls(land), new System.Collections.Hashtable { { 0, 9 } }, false, false));
            Assert.Equal(new object[] { "999", "011", "011", "水田" }, Column(to5, "DLBM"));
        }

        [Fact]
        public void AnnotationBecomesPointsAndPointsBecomeAnnotation()
        {
            string strGdb = GdbData.NewGdb();
            AnnotationCls labels = (AnnotationCls)GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno, "NOTE", FieldType.String);
            GdbData.Add(labels, GdbData.Text("河", 1, 2), "NOTE", "a");
            GdbData.Add(labels, GdbData.Text("山", 3, 4), "NOTE", "b");
            SFeatureCls pnts = (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/pnts", GeomType.Point, "NOTE", FieldType.String);

            // Returns 1. Each label becomes a point at its anchor and keeps its NOTE value.
            Assert.Equal(1, BaseClsOper.CnvAnnClsToPntCls(labels, pnts));
            Assert.Equal(new object[] { "a", "b" }, Column(pnts, "NOTE"));
            Dot3D dot = ((GeoPoints)pnts.GetGeometry(2)).GetItem(0);
            Assert.Equal(new[] { 3.0, 4.0 }, new[] { dot.X, dot.Y });

            AnnotationCls back = (AnnotationCls)GdbData.NewCls(strGdb + "/acls/back", GeomType.Anno, "NOTE", FieldType.String);
            // Converting back keeps the point positions as anchors and the NOTE values, but the
            // text comes back empty.
            Assert.Equal(1, BaseClsOper.CnvPntClsToAnnCls(back, pnts));
            Assert.Equal(new object[] { "a", "b" }, Column(back, "NOTE"));
            TextAnno anno = (TextAnno)back.GetGeometry(1);
            Assert.Equal(new[] { 1.0, 2.0 }, new[] { anno.AnchorDot.X, anno.AnchorDot.Y });
            Assert.Equal("", anno.Text);
        }
    }
}
