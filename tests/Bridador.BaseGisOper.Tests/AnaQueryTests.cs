/*
 * Builds throwaway geodatabases holding a 10 x 10 frame region and four parcel regions, then
 * checks SpecialQuery's spatial selection in several forms. The forms are ID arrays, an ID list
 * that is appended to, selection sets filled from a map or a group layer, and copies written to
 * new classes or to output databases given by URL. Frame and Parcels must run before any query.
 * Both pass their classes through SetRef so the compared geometries share one spatial reference.
 * The expected IDs assume that parcels receive IDs 1 to 4 in the order they are added.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Spatial select against a frame class or a geometry into ID lists and selections,
    /// and written to new classes.
    /// </summary>
    public class AnaQueryTests
    {
        /// <summary>
        /// The frame: one region over x 0-10, y 0-10; all classes in one planar reference.
        /// </summary>
        static SFeatureCls Frame(string strGdb)
        {
            // Rect takes x, y, width and height, so the single frame record spans 0 to 10 on both
            // axes and gets ID 1.
            IVectorCls frame = GdbData.NewCls(strGdb + "/sfcls/frame", GeomType.Reg, "ZONE", FieldType.String);
            GdbData.Add(frame, GdbData.Rect(0, 0, 10, 10), "ZONE", "F");
            return (SFeatureCls)SetRef(frame);
        }

        /// <summary>
        /// 1 inside the frame, 2 across its edge, 3 outside, 4 around it.
        /// </summary>
        static SFeatureCls Parcels(string strGdb, string strName = "parcels")
        {
            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/" + strName, GeomType.Reg, "NAME", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(1, 1, 2, 2), "NAME", "inside");
            // This square spans 8 to 12, so it straddles the frame's edge at 10.
            GdbData.Add(regs, GdbData.Rect(8, 8, 4, 4), "NAME", "across");
            GdbData.Add(regs, GdbData.Rect(20, 20, 2, 2), "NAME", "outside");
            // This square spans -5 to 25, which encloses the whole frame.
            GdbData.Add(regs, GdbData.Rect(-5, -5, 30, 30), "NAME", "around");
            return (SFeatureCls)SetRef(regs);
        }

        static IVectorCls SetRef(IVectorCls vcls)
        {
            VectorClsBase cls = (VectorClsBase)vcls;
            // Looks up the named spatial reference in the class's own database and stores its ID
            // on the class. Classes built without this call keep no reference, and the plain-class
            // cases below cover that situation.
            cls.SrID = cls.GDataBase.SpatialRefMng.GetID("西安80_3度带_38");
            return vcls;
        }

        static VectorLayer Layer(string strUrl, LayerState state)
        {
            // The layer binds to its class by URL. If ConnectData fails, the assert stops the test
            // before the layer is added to a map.
            VectorLayer vl = new VectorLayer(VectorLayerType.Feature) { URL = strUrl, State = state };
            Assert.True(vl.ConnectData());
            return vl;
        }

        [Fact]
        public void SelectAgainstAFrameInEachMode()
        {
            string strGdb = GdbData.NewGdb();
            SFeatureCls frame = Frame(strGdb);
            SFeatureCls parcels = Parcels(strGdb);
            // the frame contains the record; intersects it; lies within it; covers it
            Assert.Equal(new long[] { 1 }, SpecialQuery.Query(parcels, frame, SpaQueryMode.Contain));
            // Parcel 1 lies inside the frame, parcel 2 overlaps it from 8 to 10 and parcel 4
            // encloses it, so only the outside parcel 3 is missed.
            Assert.Equal(new long[] { 1, 2, 4 }, SpecialQuery.Query(parcels, frame, SpaQueryMode.Intersect));
            Assert.Equal(new long[] { 4 }, SpecialQuery.Query(parcels, frame, SpaQueryMode.Within));
            // Cover gives the same result as Contain here because parcel 1 does not touch the
            // frame's boundary.
            Assert.Equal(new long[] { 1 }, SpecialQuery.Query(parcels, frame, SpaQueryMode.Cover));

            // a line on the frame's edge is covered by it, not contained
            IVectorCls lins = GdbData.NewCls(strGdb + "/sfcls/edges", GeomType.Lin);
            GdbData.Add(lins, GdbData.Line(0, 0, 5, 0));
            // Record 1 is the frame region, and passing its geometry instead of the class goes
            // through the geometry overload.
            IGeometry geomFrame = frame.GetGeometry(1);
            Assert.Empty(SpecialQuery.Query(lins, geomFrame, SpaQueryMode.Contain));
            Assert.Equal(new long[] { 1 }, SpecialQuery.Query(lins, geomFrame, SpaQueryMode.Cover));
            // the list overload appends to what the list holds
            List<long> oids = new List<long> { 7 };
            Assert.True(SpecialQuery.Query(parcels, geomFrame, SpaQueryMode.Within, ref oids));
            // The hit 4 is added after the 7 that was already in the list; the list is not
            // replaced.
            Assert.Equal(new long[] { 7, 4 }, oids);
            // With a null geometry, the array overload returns null rather than an empty array.
            Assert.Null(SpecialQuery.Query(parcels, (IGeometry)null, SpaQueryMode.Intersect));
        }

        [Fact]
        public void MapSelectionCountsLayersWithHitsByLayerState()
        {
            string strGdb = GdbData.NewGdb();
            SFeatureCls frame = Frame(strGdb);
            Parcels(strGdb, "a");
            Parcels(strGdb, "b");
            VectorLayer lyrA = Layer(strGdb + "/sfcls/a", LayerState.Selectable);
            VectorLayer lyrB = Layer(strGdb + "/sfcls/b", LayerState.Editable);
            GroupLayer grp = new GroupLayer { Name = "g" };
            grp.Append(lyrB);
            Map map = new Map();
            map.Append(lyrA);
            map.Append(grp);

            SelectSet set = new SelectSet();
            // The top-level layer and the layer nested in the group each have a hit, so the count
            // is 2. The count is of layers with hits, not of records.
            Assert.Equal(2, SpecialQuery.Query(map, frame, SelectLayerControl.All, SpaQueryMode.Contain, ref set));
            Assert.Equal(new long[] { 1 }, set.GetOids(lyrA));
            Assert.Equal(new long[] { 1 }, set.GetOids(lyrB));

            set = new SelectSet();
            // NoLocked is expected to pass over the editable layer B here, so only A counts and
            // B's selection stays empty.
            Assert.Equal(1, SpecialQuery.Query(map, frame, SelectLayerControl.NoLocked, SpaQueryMode.Intersect, ref set));
            Assert.Equal(new long[] { 1, 2, 4 }, set.GetOids(lyrA));
            Assert.Empty(set.GetOids(lyrB));
            set = new SelectSet();
            // Querying the group alone with Editable still reaches the editable layer nested
            // inside it.
            Assert.Equal(1, SpecialQuery.Query(grp, frame, SelectLayerControl.Editable, SpaQueryMode.Within, ref set));
            Assert.Equal(new long[] { 4 }, set.GetOids(lyrB));
        }

        static string[] Names(VectorClsBase vcls)
        {
            // It is called with a null expression to list every record, and returns the NAME
            // values in the order the IDs come back.
            return BaseClsOper.bridadorGetOidsByExp(vcls, null).Select(id => (string)vcls.GetAtt(id).get_FldVal("NAME")).ToArray();
        }

        [Fact]
        public void SelectIsWrittenToANewClass()
        {
            string strGdb = GdbData.NewGdb();
            SFeatureCls frame = Frame(strGdb);
            SFeatureCls parcels = Parcels(strGdb);
            string strOut = GdbData.NewGdb();
            SpecialQuery.Query(parcels, frame, SpaQueryMode.Intersect, strOut + "/sfcls/hits");
            SFeatureCls hits = new SFeatureCls();
            Assert.True(hits.Open(strOut + "/sfcls/hits"));
            Assert.Equal(new[] { "inside", "across", "around" }, Names(hits));
            // Record 1 of the output is the 2 x 2 inside square, whose area is 4.
            Assert.Equal(4.0, ((GeoPolygon)hits.GetGeometry(1)).CalArea());

            SFeatureCls outCls = (SFeatureCls)GdbData.NewCls(strOut + "/sfcls/within", GeomType.Reg, "NAME", FieldType.String);
            // This overload fills a class that already exists and returns the number of records it
            // wrote. Under Within only the around parcel qualifies, so it returns 1.
            Assert.Equal(1, SpecialQuery.BridadorQuerySfcls(parcels, outCls, frame, SpaQueryMode.Within));
            Assert.Equal(new[] { "around" }, Names(outCls));

            // an output database whose name ends in "ds", at its root and in a feature dataset
            string strPath;
            GdbData.NewGdb(out strPath);
            // The new database takes the fresh database's file name plus "ds", and its .hdf file
            // is placed in the same folder.
            string strName = Path.GetFileNameWithoutExtension(strPath) + "ds";
            Assert.True(BaseDbOper.AttatchOrCreatGdb(Path.Combine(Path.GetDirectoryName(strPath), strName + ".hdf"), strName) > 0);
            string strOutDs = "gdbp://MapGisLocal/" + strName;
            // Creating a class under /ds/set first makes that feature dataset exist before hits2
            // is written into it.
            GdbData.NewCls(strOutDs + "/ds/set/sfcls/other", GeomType.Reg);
            SpecialQuery.Query(parcels, frame, SpaQueryMode.Within, strOutDs + "/sfcls/hits");
            SpecialQuery.Query(parcels, frame, SpaQueryMode.Within, strOutDs + "/ds/set/sfcls/hits2");
            Assert.True(hits.Open(strOutDs + "/sfcls/hits"));
            Assert.Equal(new[] { "around" }, Names(hits));
            // After the reopen, hits belongs to the output database, so that database's class URL
            // list should name the class in the dataset.
            Assert.Contains(strOutDs + "/ds/set/sfcls/hits2", BaseDbOper.bridadorGetSfclsUrl(hits.GDataBase));

            // a class with no spatial reference
            SFeatureCls plain = (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/plain", GeomType.Reg, "NAME", FieldType.String);
            GdbData.Add(plain, GdbData.Rect(2, 2, 1, 1), "NAME", "plain");
            // The plain class has no reference while the frame has one, and the query is still
            // expected to find the plain class's one record.
            SpecialQuery.Query(plain, frame, SpaQueryMode.Intersect, strOut + "/sfcls/plainhits");
            Assert.True(hits.Open(strOut + "/sfcls/plainhits"));
            Assert.Equal(new[] { "plain" }, Names(hits));
        }

        [Fact]
        public void QueryByUrlsIntoAnOutputDatabase()
        {
            string strGdb = GdbData.NewGdb();
            Frame(strGdb);
            Parcels(strGdb);
            IVectorCls far = GdbData.NewCls(strGdb + "/sfcls/far", GeomType.Pnt, "NAME", FieldType.String);
            GdbData.Add(SetRef(far), GdbData.Point(50, 50), "NAME", "far");
            string strOut = GdbData.NewGdb();
            // The list mixes a region class, an object-table URL that was never created and a
            // point class far from the frame. With empty results kept, the parcels result and the
            // empty far result make two outputs, and the table yields none.
            List<string> urls = new List<string> { strGdb + "/sfcls/parcels", strGdb + "/ocls/table", strGdb + "/sfcls/far" };

            // Mode 0 selects only the inside parcel, matching what Contain gave above.
            List<string> outs = SpecialQuery.BridadorQuery(urls, strGdb + "/sfcls/frame", strOut, null, 0);
            Assert.Equal(2, outs.Count);
            // Output class names start with the source class's name and an underscore.
            Assert.StartsWith(strOut + "/sfcls/parcels_", outs[0]);
            SFeatureCls hits = new SFeatureCls();
            Assert.True(hits.Open(outs[0]));
            Assert.Equal(new[] { "inside" }, Names(hits));

            // empty results are dropped when they are not to be saved
            outs = SpecialQuery.BridadorQuery(urls, strGdb + "/sfcls/frame", strOut, null, 1, false);
            Assert.Single(outs);
            Assert.True(hits.Open(outs[0]));
            Assert.Equal(new[] { "inside", "across", "around" }, Names(hits));

            // a class with no spatial reference
            IVectorCls plain = GdbData.NewCls(strGdb + "/sfcls/plain", GeomType.Reg, "NAME", FieldType.String);
            GdbData.Add(plain, GdbData.Rect(2, 2, 1, 1), "NAME", "plain");
            outs = SpecialQuery.BridadorQuery(new List<string> { strGdb + "/sfcls/plain" }, strGdb + "/sfcls/frame", strOut, null, 0);
            Assert.Single(outs);
            Assert.True(hits.Open(outs[0]));
            Assert.Equal(new[] { "plain" }, Names(hits));
        }
    }
}
