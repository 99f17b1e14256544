/*
 * Exercises the geodatabase helpers of BaseDbOper, BaseClsOper and BaseUrlOper, plus XCLsReName
 * and XClsDel, against local geodatabases that each test builds with GdbData.NewGdb. Classes are
 * addressed by URLs made of the database URL plus "/sfcls/name", "/acls/name" or "/ocls/name",
 * with "/ds/dataset" in front for a class inside a feature dataset. The tests check the return
 * codes (a class id or 1 on success; 0, -1 or null on refusal) and what the database then shows.
 * Temporary classes are checked for where they live, which spatial reference they keep and how
 * they are freed. Names turns a Fields collection into an array so that field layouts compare in
 * one assertion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.SpatialRef;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Geodatabases and classes: create, attach, list, detach; new classes; temporary
    /// classes; rename and delete classes, table names.
    /// </summary>
    public class GdbTests
    {
        /// <summary>
        /// Builds a line class inside dataset net, a region class at the root and an annotation
        /// class. It reads them back through the listing helpers, then detaches, reattaches from
        /// the file and checks that a stored feature and its attribute survive.
        /// </summary>
        [Fact]
        public void GdbIsCreatedListedDetachedAndAttachedAgainFromItsFile()
        {
            string strPath;
            string strUrl = GdbData.NewGdb(out strPath);
            string strName = Path.GetFileNameWithoutExtension(strPath);
            IVectorCls roads = GdbData.NewCls(strUrl + "/ds/net/sfcls/roads", GeomType.Line, "NAME", FieldType.String);
            GdbData.Add(roads, GdbData.Line(0, 0, 3, 4), "NAME", "main");
            IVectorCls parcels = GdbData.NewCls(strUrl + "/sfcls/parcels", GeomType.Region, "AREA", FieldType.real8);
            GdbData.Add(parcels, GdbData.Rect(0, 0, 2, 5), "AREA", 10.0);
            GdbData.NewCls(strUrl + "/acls/labels", GeomType.Anno, "TXT", FieldType.String);
            roads.Close();
            parcels.Close();

            DataBase db = BaseDbOper.AttatchHDF(strPath, strName);
            // Feature classes from the dataset and from the root come back together, in creation
            // order; the annotation class labels is not among them.
            Assert.Equal(new[] { "roads", "parcels" }, BaseDbOper.bridadorGetSfclsName(db));
            // Passing 0 limits the list to classes outside any dataset, so only parcels remains.
            Assert.Equal(new[] { "parcels" }, BaseDbOper.bridadorGetSfclsName(db, 0));
            Assert.Equal(new[] { strUrl + "/ds/net/sfcls/roads", strUrl + "/sfcls/parcels" }, BaseDbOper.bridadorGetSfclsUrl(db));
            Assert.Equal(new[] { strUrl + "/acls/labels" }, BaseDbOper.bridadorGetAnnoclsUrl(db));
            Assert.Equal(new[] { "net" }, BaseDbOper.bridadorGetFdsName(db));
            // The one dataset gets id 1, and an unknown dataset name yields -1 rather than an
            // exception.
            Assert.Equal(1, BaseDbOper.bridadorGetFdId(db, "net"));
            Assert.Equal(-1, BaseDbOper.bridadorGetFdId(db, "none"));
            // With no raster catalog in the database the result is null, not an empty list.
            Assert.Null(BaseDbOper.bridadorGetRasterCatalogNames(db));
            DataTable dtInfo = BaseDbOper.bridadorGetSfclsInfo(db);
            // The info table holds one row per feature class, with the class name in the Name
            // column, in the same order as the name list.
            Assert.Equal(new object[] { "roads", "parcels" }, dtInfo.Rows.Cast<DataRow>().Select(row => row["Name"]).ToArray());
            Assert.True(BaseDbOper.DetachLocalDB(db));

            // attached again, the classes come back from the file
            DataBase db2 = BaseDbOper.AttatchHDF(strPath, strName);
            Assert.NotNull(db2);
            DataBase dbOut;
            // The cast holds because the URL names a simple feature class.
            SFeatureCls parcels2 = (SFeatureCls)BaseUrlOper.OpenVectCLS(strUrl + "/sfcls/parcels", out dbOut);
            Assert.Equal(1, parcels2.Count);
            // The attribute written before the detach is read back from feature 1 after
            // reattaching.
            Assert.Equal(10.0, parcels2.GetAtt(1).get_FldVal("AREA"));
            // GdbData.Rect(0, 0, 2, 5) acts as origin plus width and height, so the area is 2 x 5
            // = 10, checked to nine decimal places.
            Assert.Equal(10, ((GeoPolygon)parcels2.GetGeometry(1)).CalArea(), 9);
            parcels2.Close();
            Assert.True(BaseDbOper.DetachLocalDB(db2));
        }

        /// <summary>
        /// Attachment failures return null and report through the ref error string.
        /// </summary>
        [Fact]
        public void AttachRefusesAMissingFileAndASecondNameForTheSameFile()
        {
            string strPath;
            GdbData.NewGdb(out strPath);
            string strError = "";
            // The random name keeps this call clear of any name already attached, so the failure
            // can only come from the missing file.
            Assert.Null(BaseDbOper.AttatchHDF(strPath + ".missing", ref strError, "x" + Guid.NewGuid().ToString("N")));
            Assert.Contains("不存在", strError);
            // Attaching the same file again under a second name, here the default one when none is
            // passed, is refused, and strError is overwritten with the new message.
            Assert.Null(BaseDbOper.AttatchHDF(strPath, ref strError));
            Assert.StartsWith("与已有库引用了相同的数据库文件", strError);
            // an attached name opens without looking at the file again
            Assert.Equal(1, BaseDbOper.AttatchOrCreatGdb(strPath, Path.GetFileNameWithoutExtension(strPath)));
        }

        /// <summary>
        /// Creates region classes four ways: by name in a database, from a template class, from a
        /// template URL, and as an annotation class from a template. It checks the ids, fields,
        /// URLs and the overwrite behaviour.
        /// </summary>
        [Fact]
        public void NewClassesByNameTemplateAndUrl()
        {
            string strUrl = GdbData.NewGdb();
            DataBase db = DataBase.OpenByURL(strUrl);
            // The spatial reference is looked up by its registered name and given to the new
            // class.
            SRefData sref = db.SpatialRefMng.Get(db.SpatialRefMng.GetID("中国2000_3度带_38"));
            IVectorCls vcls;
            int nId = BaseClsOper.bridadorNewCls("regs", db, GeomType.eGTRegion, sref, 0, out vcls);
            Assert.True(nId > 0);
            // A new region class gets these four system fields before any user field.
            Assert.Equal(new[] { "ID", "mpLayer", "mpArea", "mpPerimeter" }, Names(vcls.Fields));
            Assert.Equal("中国2000_3度带_38", db.SpatialRefMng.Get(vcls.SrID).SRSName);
            GdbData.Add(vcls, GdbData.Rect(0, 0, 1, 1));

            // the same name again: overlay clears and reuses it, no overlay refuses
            IVectorCls vclsAgain;
            Assert.Equal(nId, BaseClsOper.bridadorNewCls("regs", db, GeomType.eGTRegion, sref, 0, out vclsAgain));
            // The reused class keeps its id but has lost the rectangle added above.
            Assert.Equal(0, vclsAgain.Count);
            Assert.Equal(0, BaseClsOper.bridadorNewCls("regs", db, GeomType.eGTRegion, sref, 0, out vclsAgain, false));

            // by template, in another dataset of the same database
            IVectorCls vclsCopy;
            // CreateFds returns the dataset id, which places the copy inside copies.
            int nFds = db.CreateFds("copies");
            Assert.True(BaseClsOper.bridadorNewCls(vcls, "regs2", db, nFds, out vclsCopy) > 0);
            Assert.Equal(Names(vcls.Fields), Names(vclsCopy.Fields));
            // The URL shows that the copy landed in the copies dataset of the same database.
            Assert.Equal(strUrl + "/ds/copies/sfcls/regs2", vclsCopy.URL);

            // by URL from a template URL
            IVectorCls vclsByUrl;
            Assert.True(BaseClsOper.bridadorNewCls(strUrl + "/sfcls/regs3", strUrl + "/sfcls/regs", out vclsByUrl) > 0);
            // The geometry type comes from the template, which was made as a region class.
            Assert.Equal(GeomType.Reg, ((SFeatureCls)vclsByUrl).GeomType);
            DataBase dbOut;
            Assert.NotNull(BaseUrlOper.OpenVectCLS(strUrl + "/sfcls/regs3", out dbOut));
            // A class name that does not exist opens as null.
            Assert.Null(BaseUrlOper.OpenVectCLS(strUrl + "/sfcls/none", out dbOut));
            // regs3 exists only as a feature class, so asking for it under /acls yields null.
            Assert.Null(BaseUrlOper.OpenVectCLS(strUrl + "/acls/regs3", out dbOut));

            // an annotation class from a template class
            IVectorCls vclsAnn = GdbData.NewCls(strUrl + "/acls/notes", GeomType.Anno, "TXT", FieldType.String);
            AnnotationCls annNew;
            // The target dataset copies was created above, and the new annotation class takes the
            // template's single TXT field.
            Assert.True(BaseClsOper.bridadorNewCls(strUrl + "/ds/copies/acls/notes2", (AnnotationCls)vclsAnn, out annNew) > 0);
            Assert.Equal(new[] { "TXT" }, Names(annNew.Fields));
        }

        /// <summary>
        /// Creating from a template with overlay off on an existing URL hands back the existing
        /// class's id and leaves its feature in place.
        /// </summary>
        [Fact]
        public void NewClassByTemplateWithoutOverlayKeepsTheExistingClass()
        {
            string strUrl = GdbData.NewGdb();
            IVectorCls tmpl = GdbData.NewCls(strUrl + "/sfcls/tmpl", GeomType.Region, "N", FieldType.Int);
            IVectorCls regs = GdbData.NewCls(strUrl + "/sfcls/regs", GeomType.Region, "N", FieldType.Int);
            GdbData.Add(regs, GdbData.Rect(0, 0, 1, 1), "N", 1);
            IVectorCls vclsOut;
            Assert.Equal(regs.ClsID, BaseClsOper.bridadorNewCls(strUrl + "/sfcls/regs", tmpl, out vclsOut, false));
            Assert.Equal(1, vclsOut.Count);
        }

        /// <summary>
        /// The database part of the URL is a random name that no attached database carries. Both
        /// template overloads therefore return -1.
        /// </summary>
        [Fact]
        public void NewAnnotationAndObjectClassInAMissingDatabaseAreRefused()
        {
            string strUrl = GdbData.NewGdb();
            IVectorCls notes = GdbData.NewCls(strUrl + "/acls/notes", GeomType.Anno, "TXT", FieldType.String);
            IVectorCls table = GdbData.NewCls(strUrl + "/ocls/table", GeomType.Default, "TXT", FieldType.String);
            string strMissing = "gdbp://MapGisLocal/none" + Guid.NewGuid().ToString("N").Substring(0, 8);
            AnnotationCls annNew;
            ObjectCls objNew;
            Assert.Equal(-1, BaseClsOper.bridadorNewCls(strMissing + "/acls/notes", (AnnotationCls)notes, out annNew));
            Assert.Equal(-1, BaseClsOper.bridadorNewCls(strMissing + "/ocls/table", (ObjectCls)table, out objNew));
        }

        /// <summary>
        /// CreateVectCLS builds classes from a URL with a geometry type, fields or a template.
        /// Create7xCls builds point, line, region and annotation classes from one base name.
        /// </summary>
        [Fact]
        public void CreateVectClsByUrlTemplateAndSevenClassSets()
        {
            string strUrl = GdbData.NewGdb();
            DataBase db;
            // The request spells the dataset as "/fds/water", and no water dataset existed before.
            // The class is created in it, and its URL uses the "/ds/" form.
            IVectorCls vcls = BaseUrlOper.CreateVectCLS(strUrl + "/fds/water/sfcls/rivers", GeomType.Line, true, out db, -1);
            Assert.Equal(strUrl + "/ds/water/sfcls/rivers", vcls.URL);
            // With -1 as the last argument the class ends up with spatial reference id 1.
            Assert.Equal(1, vcls.SrID);
            // an object class without fields gets one placeholder field
            IVectorCls ocls = BaseUrlOper.CreateVectCLS(strUrl + "/ocls/table", GeomType.Default, null, true, out db);
            Assert.Equal(new[] { "aaa" }, Names(ocls.Fields));
            // A template object class passes its placeholder field on to the copy.
            IVectorCls copy = BaseUrlOper.CreateVectCLS(strUrl + "/ocls/table2", ocls, true, out db);
            Assert.Equal(new[] { "aaa" }, Names(copy.Fields));
            // an existing class is kept unless asked to delete it
            Assert.Null(BaseUrlOper.CreateVectCLS(strUrl + "/ds/water/sfcls/rivers", GeomType.Line, false, out db, 0));
            // With the flag true the same class is created again.
            Assert.NotNull(BaseUrlOper.CreateVectCLS(strUrl + "/ds/water/sfcls/rivers", GeomType.Line, true, out db, 0));
            // with no source class nothing is created and the existing class stays
            Assert.Null(BaseUrlOper.CreateVectCLS(strUrl + "/ds/water/sfcls/rivers", null, true, out db));
            Assert.NotNull(BaseUrlOper.OpenVectCLS(strUrl + "/ds/water/sfcls/rivers", out db));

            SFeatureCls pnt, lin, reg;
            AnnotationCls ann;
            // Each class name is the base name from the URL, map, followed by _pnt, _lin, _reg or
            // _ann.
            Assert.True(BaseUrlOper.Create7xCls(strUrl + "/sfcls/map", false, out pnt, out lin, out reg, out ann, out db, 0));
            Assert.Equal(new[] { "map_pnt", "map_lin", "map_reg" }, new[] { pnt.ClsName, lin.ClsName, reg.ClsName });
            Assert.Equal(new[] { GeomType.Pnt, GeomType.Lin, GeomType.Reg }, new[] { pnt.GeomType, lin.GeomType, reg.GeomType });
            Assert.Equal("map_ann", ann.ClsName);
            // A second call with the same base name does not reuse map_pnt but creates map_pnt2.
            Assert.True(BaseUrlOper.Create7xCls(strUrl + "/sfcls/map", false, out pnt, out lin, out reg, out ann, out db, 0));
            Assert.Equal("map_pnt2", pnt.ClsName);
        }

        /// <summary>
        /// A temporary class opened on its own carries the Temp_ prefix and can be reopened by URL.
        /// Free closes it, and Close after Free still reports 1.
        /// </summary>
        [Fact]
        public void TempDbClassOutlivesTheFreedDatabase()
        {
            SFeatureCls sfcls = BaseClsOper.bridadorTempDb_Open(GeomType.eGTPolygon);
            Assert.NotNull(sfcls);
            Assert.StartsWith("Temp_", sfcls.ClsName);
            Assert.True(sfcls.Append(GdbData.Rect(0, 0, 1, 1)) > 0);
            Assert.Equal(1, sfcls.Count);
            // the class is found again by its URL
            SFeatureCls again = new SFeatureCls();
            // A second object opening the same URL sees the feature appended through the first.
            Assert.True(again.Open(sfcls.URL));
            Assert.Equal(1, again.Count);
            Assert.Equal(1, BaseClsOper.bridadorTempDb_Free(sfcls));
            Assert.False(sfcls.HasOpen());
            Assert.Equal(1, BaseClsOper.bridadorTempDb_Close(sfcls));
        }

        [Fact]
        public void TempDbClassTakesTheGivenFields()
        {
            // Starts from the default region fields and adds a 20-character string field N.
            Fields flds = BaseFldOper.bridadorNewClsFields(GeomType.eGTPolygon);
            flds.AppendField(new Field { FieldName = "N", FieldType = FieldType.String, FieldLength = 20, MskLength = 20 });
            // The class name is built from the prefix, then the given name, then an underscore and
            // further characters.
            SFeatureCls sfcls = BaseClsOper.bridadorTempDb_Open(GeomType.eGTPolygon, flds, "tmp", "pre_");
            Assert.StartsWith("pre_tmp_", sfcls.ClsName);
            // The given fields are used as they stand: system fields first, N last.
            Assert.Equal(new[] { "ID", "mpLayer", "mpArea", "mpPerimeter", "N" }, Names(sfcls.Fields));
            long lOid = GdbData.Add(sfcls, GdbData.Rect(0, 0, 1, 1), "N", "x");
            Assert.Equal("x", sfcls.GetAtt(lOid).get_FldVal("N"));
        }

        /// <summary>
        /// Copies chosen features into temporary classes, either in a separate temporary database
        /// or kept in the source database. It also opens empty temporary feature, annotation and
        /// object classes.
        /// </summary>
        [Fact]
        public void TempClassesFromIdsAndRecordSets()
        {
            string strUrl = GdbData.NewGdb();
            IVectorCls vcls = GdbData.NewCls(strUrl + "/sfcls/land", GeomType.Region, "DLBM", FieldType.String);
            DataBase db = DataBase.OpenByURL(strUrl);
            vcls.SrID = db.SpatialRefMng.GetID("西安80_3度带_38");
            for (int i = 0; i < 4; i++)
            {
                // Feature i + 1 lies at x = i with DLBM "0" + i, so ids 1 to 4 carry 00 to 03 and
                // x values 0 to 3.
                GdbData.Add(vcls, GdbData.Rect(i, 0, 1, 1), "DLBM", "0" + i);
            }
            // Id 7 does not exist and is skipped. The other two are copied in the order given, so
            // the copy's feature 1 is source 4 (DLBM 03, XMin 3) and its feature 2 is source 2
            // (DLBM 01).
            IVectorCls tmp = BaseClsOper.bridadorGetTempClsFromCls(vcls, new List<long> { 4, 2, 7 });
            Assert.Equal(2, tmp.Count);
            Assert.Equal(new object[] { "03", "01" }, new[] { ((SFeatureCls)tmp).GetAtt(1).get_FldVal("DLBM"), ((SFeatureCls)tmp).GetAtt(2).get_FldVal("DLBM") });
            Assert.Equal(3, ((SFeatureCls)tmp).GetRect(1).XMin);
            // The copy in its own database carries spatial reference 0, not the source's
            // reference.
            Assert.Equal(0, tmp.SrID);
            Assert.NotEqual(vcls.GDataBase.Name, tmp.GDataBase.Name);
            // When none of the ids exists, no class is returned at all.
            Assert.Null(BaseClsOper.bridadorGetTempClsFromCls(vcls, new List<long> { 9 }));

            // kept in the source database with its reference
            IVectorCls kept = BaseClsOper.bridadorGetTempClsFromCls(vcls, BaseClsOper.bridadorGetRecordSetByExp(vcls, "DLBM > '01'"), true);
            Assert.Equal(2, kept.Count);
            Assert.Equal(vcls.SrID, kept.SrID);
            // The source database now lists two feature classes: land and the kept copy.
            Assert.Equal(2, BaseDbOper.bridadorGetSfclsName(db).Count);
            // the source's database stays open for a second kept copy
            Assert.Equal(1, BaseClsOper.bridadorGetTempClsFromCls(vcls, BaseClsOper.bridadorGetRecordSetByExp(vcls, "DLBM = '00'"), true).Count);
            // A null record set still yields a class, but an empty one.
            Assert.Equal(0, BaseClsOper.bridadorGetTempClsFromCls(vcls, (RecordSet)null).Count);

            // Ids are not deduplicated, so id 1 given twice produces two features.
            IVectorCls tmp1 = BaseClsOper.bridadorGetTempClsFromCls1(vcls, new List<long> { 1, 1 });
            Assert.Equal(2, tmp1.Count);
            // the class and its temporary database are freed together
            Assert.True(BaseClsOper.bridadorFreeTempCls(tmp1, tmp1.GDataBase));

            DataBase dbTemp;
            // The temporary line class takes the source's field layout and hands its database back
            // through dbTemp for freeing later.
            SFeatureCls sfTemp = BaseClsOper.bridadorOpenTempSFCls(GeomType.Lin, vcls.Fields, out dbTemp);
            Assert.Equal(new[] { "DLBM" }, Names(sfTemp.Fields));
            Assert.True(BaseClsOper.bridadorFreeTempCls(sfTemp, dbTemp));
            // Freeing the same class and database a second time reports false.
            Assert.False(BaseClsOper.bridadorFreeTempCls(sfTemp, dbTemp));
            // Given no fields and the database freed just above, no class is opened.
            Assert.Null(BaseClsOper.bridadorOpenTempSFCls(GeomType.Lin, null, dbTemp));
            AnnotationCls annTemp = BaseClsOper.bridadorOpenTempAnnCls(AnnType.AnnTypeText, null, out dbTemp);
            Assert.Equal(AnnType.AnnTypeText, ((AClsInfo)annTemp.ClsInfo).AnnType);
            // A temporary object class built from the source fields becomes the source of another
            // temporary class, which is still an object class with the same field.
            IVectorCls oTemp = BaseClsOper.bridadorOpenTempClsFromCls(BaseClsOper.bridadorOpenTempOCls(vcls.Fields, out dbTemp), out dbTemp);
            Assert.Equal(XClsType.OCls, oTemp.ClsType);
            Assert.Equal(new[] { "DLBM" }, Names(oTemp.Fields));
        }

        /// <summary>
        /// Renames and removes classes in place, and derives the attribute table names of a class
        /// from its id.
        /// </summary>
        [Fact]
        public void ClassesAreRenamedAndRemovedAndNameTheirTables()
        {
            string strUrl = GdbData.NewGdb();
            GdbData.NewCls(strUrl + "/sfcls/a", GeomType.Point);
            IVectorCls ocls = GdbData.NewCls(strUrl + "/ocls/b", GeomType.Default, "X", FieldType.Int);
            DataBase db = DataBase.OpenByURL(strUrl);

            Assert.Equal(1, new XCLsReName().XClsReName7x(db, "a", "a2", XClsType.XClsTypeFeatureCls));
            // The old name is gone after the first rename, so renaming it again returns 0.
            Assert.Equal(0, new XCLsReName().XClsReName7x(db, "a", "a3", XClsType.XClsTypeFeatureCls));
            Assert.Equal(new[] { "a2" }, BaseDbOper.bridadorGetSfclsName(db));

            // The object class b has id 1, which gives the table names MA1 and MF1.
            Assert.Equal("MA1", BaseClsOper.bridadorGetMATableName(ocls));
            Assert.Equal("MF1", BaseClsOper.bridadorGetMFTableName(ocls, false));
            Assert.Equal(1, new XClsDel().RemoveXCls(db, "b", XClsType.SObjectClass));
            // Removing a class that is already gone returns 0.
            Assert.Equal(0, new XClsDel().RemoveXCls(db, "b", XClsType.SObjectClass));
            Assert.Empty(BaseDbOper.bridadorGetObjclsName(db));

            // a database opened with a login names its owner in front of the tables
            DataBase dbUser = DataBase.OpenByURL(strUrl.Replace("//", "//gis:secret@"));
            IVectorCls vcls = dbUser.GetXClass(XClsType.SFCls) as IVectorCls;
            ((SFeatureCls)vcls).Create("c", GeomType.Pnt);
            // c is the second feature class in this database, so its id is 2.
            Assert.Equal("gis.MA2", BaseClsOper.bridadorGetMATableName(vcls));
            ConnectType type = ConnectType.Oracle;
            string strUser = null, strPsw = null, strHost = null, strDb = null;
            // no server configuration lists the local server, but the login is still read
            Assert.False(BaseClsOper.bridadorGetConnetionInfo(vcls, ref type, ref strUser, ref strPsw, ref strHost, ref strDb));
            // The user name and password are taken from the login in the URL.
            Assert.Equal(new[] { "gis", "secret" }, new[] { strUser, strPsw });
            // The connection type passed in as Oracle is overwritten with Unknown.
            Assert.Equal(ConnectType.Unknown, type);
            // No connection string is produced either.
            Assert.Null(BaseClsOper.bridadorGetConnetionStr(vcls));
        }

        /// <summary>
        /// Lists, removes and renames raster catalogs and raster datasets, and checks that only the
        /// targeted database changes.
        /// </summary>
        [Fact]
        public void RasterClassesAreListedRemovedAndRenamed()
        {
            // a catalog of the same name in another database stays as it is
            string strUrlOther = GdbData.NewGdb();
            Assert.True(new RasterCatalog().Create(strUrlOther + "/rcat/cat1"));
            string strUrl = GdbData.NewGdb();
            DataBase db = DataBase.OpenByURL(strUrl);
            Assert.True(new RasterCatalog().Create(strUrl + "/rcat/cat1"));
            Assert.True(new RasterCatalog().Create(strUrl + "/rcat/img"));
            // A raster dataset is not a catalog and stays out of the catalog name list below.
            Assert.True(new RasterDataSet(db).Create("dem1", 1, 2, 2, new Rect(0, 0, 2, 2), null));
            Assert.Equal(new[] { "cat1", "img" }, BaseDbOper.bridadorGetRasterCatalogNames(db));

            Assert.Equal(1, new XClsDel().RemoveXCls(db, "dem1", XClsType.DemClass));
            // After removal the dataset no longer opens for read and write.
            Assert.False(new RasterDataSet(db).Open("dem1", RasAccessType.AccessReadWrite));
            Assert.Equal(1, new XCLsReName().XClsReName7x(db, "cat1", "cat2", XClsType.RasterCatalog));
            Assert.Equal(new[] { "cat2", "img" }, BaseDbOper.bridadorGetRasterCatalogNames(db));
            // Renaming in one database leaves the catalog of the same name in the other database
            // as it was.
            Assert.Equal(new[] { "cat1" }, BaseDbOper.bridadorGetRasterCatalogNames(DataBase.OpenByURL(strUrlOther)));
        }

        /// <summary>
        /// Reads field names by index from 0 to Count - 1, so the array keeps the class's field
        /// order.
        /// </summary>
        internal static string[] Names(Fields flds)
        {
            return Enumerable.Range(0, flds.Count).Select(i => flds.GetItem(i).FieldName).ToArray();
        }
    }
}
