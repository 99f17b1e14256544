using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Conversions: save a class into a database (D5), export to 6x files, shapefiles and Excel
    /// (D6), import 6x, shapefile and dbf files (D7), temporary classes from a whole class or a
    /// where-clause (D8), load one class into another with field matching (D9).
    /// </summary>
    public class ConvTests
    {
        static IVectorCls Land(string strGdb)
        {
            // saving into another database looks the spatial reference up by name: give one
            DataBase db;
            IVectorCls vcls = BaseUrlOper.CreateVectCLS(strGdb + "/sfcls/land" + Guid.NewGuid().ToString("N").Substring(0, 6), GeomType.Region,
                GdbData.NewFields("DLBM", FieldType.String, "AREA", FieldType.real8, "N", FieldType.Int), true, out db, 2);
            GdbData.Add(vcls, GdbData.Rect(0, 0, 1, 1), "DLBM", "011", "AREA", 1.5, "N", 1);
            GdbData.Add(vcls, GdbData.Rect(1, 0, 2, 1), "DLBM", "011", "AREA", 2.5, "N", 2);
            GdbData.Add(vcls, GdbData.Rect(5, 5, 1, 3), "DLBM", "水田", "AREA", 3.5, "N", 3);
            return vcls;
        }

        static string Dir()
        {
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
            return BaseClsOper.bridadorGetOidsByExp(vcls, "").Select(id => ((VectorClsBase)vcls).GetAtt(id).get_FldVal(strFld)).ToArray();
        }

        static double[] Areas(IVectorCls vcls)
        {
            return BaseClsOper.bridadorGetOidsByExp(vcls, "").Select(id => NetArea(vcls.GetGeometry(id))).ToArray();
        }

        static double NetArea(IGeometry geom)
        {
            return Math.Round(geom is GeoPolygons ? ((GeoPolygons)geom)[0].CalArea() : ((GeoPolygon)geom).CalArea(), 9);
        }

        [Fact]
        public void D5_ClassIsSavedWholeByWhereClauseByIdsAndBySpatialHits()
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
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, GdbData.Rect(4, 4, 3, 3), SpaQueryMode.Intersect, db, "byhit"));
            Assert.Equal(new object[] { 3 }, Column(Open(db, "byhit"), "N"));
            IVectorCls frames = GdbData.NewCls(strGdb + "/sfcls/frames", GeomType.Region);
            GdbData.Add(frames, GdbData.Rect(-1, -1, 2.5, 3));
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, (SFeatureCls)frames, SpaQueryMode.Contain, db, "byframe"));
            Assert.Equal(new object[] { 1 }, Column(Open(db, "byframe"), "N"));

            // to a class URL in another database
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, db.URL + "/sfcls/byurl"));
            Assert.Equal(3, Open(db, "byurl").Count);
        }

        [Fact]
        public void D5_SaveOverwritesOnlyWithOverlayAndAnEmptySelectionFails()
        {
            IVectorCls land = Land(GdbData.NewGdb());
            DataBase db = DataBase.OpenByURL(GdbData.NewGdb());
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, "N=1", db, "dst"));
            Assert.False(BaseClsOper.bridadorClsSaveAs(land, "N>1", db, "dst", 0, false));
            Assert.Equal(new object[] { 1 }, Column(Open(db, "dst"), "N"));
            Assert.True(BaseClsOper.bridadorClsSaveAs(land, "N>1", db, "dst"));
            Assert.Equal(new object[] { 2, 3 }, Column(Open(db, "dst"), "N"));
            // a selection of nothing copies nothing and reports it
            Assert.False(BaseClsOper.bridadorClsSaveAs(land, "N>5", db, "none"));
            Assert.False(BaseClsOper.bridadorClsSaveAs(land, new List<long>(), db, "none"));
        }

        [Fact]
        public void D5_XClsCopy7x7xCopiesByNameOrClassAndRefusesAnExistingName()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls land = Land(strGdb);
            IVectorCls labels = GdbData.NewCls(strGdb + "/ds/notes/acls/labels", GeomType.Anno, "NOTE", FieldType.String);
            GdbData.Add(labels, GdbData.Text("河", 1, 2), "NOTE", "a");
            DataBase dbFrom = DataBase.OpenByURL(strGdb);
            DataBase db = DataBase.OpenByURL(GdbData.NewGdb());
            XClsCopy copy = new XClsCopy();

            Assert.Equal(3, copy.XClsCopy7x_7x(dbFrom, land.ClsName, XClsType.XClsTypeFeatureCls, db));
            Assert.Equal(0, copy.XClsCopy7x_7x(dbFrom, land.ClsName, XClsType.XClsTypeFeatureCls, db));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Areas(Open(db, land.ClsName)));
            // annotation goes into a dataset of the same name, made in the target
            Assert.Equal(1, copy.XClsCopy7x_7x(dbFrom, "labels", XClsType.XClsTypeAnnotationCatalog, db));
            AnnotationCls copied = new AnnotationCls();
            Assert.True(copied.Open(db.URL + "/ds/notes/acls/labels"));
            Assert.Equal("河", ((TextAnno)copied.GetGeometry(1)).Text);
            Assert.Equal("a", copied.GetAtt(1).get_FldVal("NOTE"));

            Assert.Equal(3, copy.XClsCopy7x_7x(land, "again", db));
            Assert.Equal(new object[] { "011", "011", "水田" }, Column(Open(db, "again"), "DLBM"));
            // an empty class copies nothing and leaves no class behind
            IVectorCls empty = GdbData.NewCls(strGdb + "/sfcls/empty", GeomType.Point);
            Assert.Equal(0, copy.XClsCopy7x_7x(empty, null, db));
            Assert.Equal(0, db.XClsIsExist(XClsType.SFCls, "empty"));
        }
    }
}
