/*
 * Clips maps of feature, annotation, object, raster and raster catalog layers with a region class,
 * then checks the output map. The checks cover which layers and groups remain, how many features
 * each output class holds, and that every output class lies under the chosen output database.
 * ClipMapOper.bridadorClipMap does a clip in one call, while a BaseClip instance is set up step by
 * step and run twice with a new clip class and output. Lyr and Group assemble the input layer
 * trees, and Tree writes a vector output tree as a string such as "g[a:2,b:0]".
 */
using System.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// A whole map clipped into an output map.
    /// </summary>
    public class MapClipTests
    {
        /// <summary>
        /// Returns the same layer so that calls can nest inside Group. ConnectData must succeed, or
        /// the test fails here.
        /// </summary>
        static T Lyr<T>(T layer, string strUrl, string strName) where T : MapLayer
        {
            layer.Name = strName;
            layer.URL = strUrl;
            Assert.True(layer.ConnectData());
            return layer;
        }

        /// <summary>
        /// Layers are appended in argument order, which is also the order Tree prints.
        /// </summary>
        static GroupLayer Group(string strName, params MapLayer[] layers)
        {
            GroupLayer grp = new GroupLayer { Name = strName };
            foreach (MapLayer layer in layers)
            {
                grp.Append(layer);
            }
            return grp;
        }

        /// <summary>
        /// The layer tree as "name:count" and "group[...]"; each layer's class must be in strOut.
        /// </summary>
        static string Tree(MapLayer layer, string strOut)
        {
            // A group recurses into its children in order. Any other layer is cast to IVectorCls,
            // so Tree suits vector and annotation output only.
            GroupLayer grp = layer as GroupLayer;
            if (grp != null)
            {
                return grp.Name + "[" + string.Join(",", Enumerable.Range(0, grp.Count).Select(i => Tree(grp[i], strOut))) + "]";
            }
            IVectorCls vcls = (IVectorCls)layer.GetData();
            // The trailing slash stops a database whose URL merely starts with strOut from
            // passing.
            Assert.StartsWith(strOut + "/", vcls.URL);
            return layer.Name + ":" + vcls.Count;
        }

        static string Tree(Map map, string strOut)
        {
            // Top-level layers are joined with commas, with no brackets around the whole map.
            return string.Join(",", Enumerable.Range(0, map.LayerCount).Select(i => Tree(map.get_Layer(i), strOut)));
        }

        [Fact]
        public void MapIsClippedIntoAnOutputMapOfTheSameGroups()
        {
            // clip regions A (x 0-10) and B (x 10-20); a feature on each, one outside
            string strGdb = GdbData.NewGdb();
            // Here Rect is origin plus width and height: zone A covers x 0..10 and zone B x
            // 10..20, both over y 0..10.
            IVectorCls zones = GdbData.NewCls(strGdb + "/sfcls/zones", GeomType.Reg, "ZONE", FieldType.String);
            GdbData.Add(zones, GdbData.Rect(0, 0, 10, 10), "ZONE", "A");
            GdbData.Add(zones, GdbData.Rect(10, 0, 10, 10), "ZONE", "B");
            IVectorCls wells = GdbData.NewCls(strGdb + "/sfcls/wells", GeomType.Pnt);
            GdbData.Add(wells, GdbData.Point(5, 5));
            GdbData.Add(wells, GdbData.Point(15, 5));
            // The wells at x 5 and x 15 fall in A and B; the one at x 25 is outside both, which
            // leaves 2.
            GdbData.Add(wells, GdbData.Point(25, 5));
            IVectorCls roads = GdbData.NewCls(strGdb + "/sfcls/roads", GeomType.Lin);
            // The road crosses both zones at y = 5 and yields one piece in each.
            GdbData.Add(roads, GdbData.Line(-5, 5, 25, 5));
            IVectorCls far = GdbData.NewCls(strGdb + "/sfcls/far", GeomType.Lin);
            // The line at y = 20 misses both zones, which gives the empty result kept in its
            // group.
            GdbData.Add(far, GdbData.Line(-5, 20, 25, 20));
            IVectorCls parcels = GdbData.NewCls(strGdb + "/sfcls/parcels", GeomType.Reg);
            // The parcel spans x 5..15 and is cut into one piece per zone.
            GdbData.Add(parcels, GdbData.Rect(5, 2, 10, 4));
            IVectorCls labels = GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno);
            GdbData.Add(labels, GdbData.Text("甲", 15, 5));
            // Only the first label, at (15, 5) inside zone B, is kept.
            GdbData.Add(labels, GdbData.Text("乙", 30, 30));
            // Nothing of the group 其他, which holds only this table, appears in the output below.
            GdbData.NewCls(strGdb + "/ocls/table", GeomType.GeomTypeUnknown);

            // 城区[wells inner[roads parcels far]] labels 其他[空[table]]
            Map map = new Map();
            map.Append(Group("城区", Lyr(new VectorLayer(VectorLayerType.Feature), strGdb + "/sfcls/wells", "wells"),
                Group("inner", Lyr(new VectorLayer(VectorLayerType.Feature), strGdb + "/sfcls/roads", "roads"),
                    Lyr(new VectorLayer(VectorLayerType.Feature), strGdb + "/sfcls/parcels", "parcels"),
                    Lyr(new VectorLayer(VectorLayerType.Feature), strGdb + "/sfcls/far", "far"))));
            map.Append(Lyr(new VectorLayer(VectorLayerType.TXT), strGdb + "/acls/labels", "labels"));
            map.Append(Group("其他", Group("空", Lyr(new ObjectLayer(), strGdb + "/ocls/table", "table"))));

            // all layers: the groups are rebuilt, the empty ones dropped; in a group an empty
            // result is kept
            string strOut = GdbData.NewGdb();
            Map outMap = new Map();
            // With a null layer list every layer is clipped.
            Assert.Equal(1, ClipMapOper.bridadorClipMap(map, ref outMap, (SFeatureCls)zones, strOut, null, false));
            Assert.Equal("城区[wells:2,inner[roads:2,parcels:2,far:0]],labels:1", Tree(outMap, strOut));

            // selected layers, found in their groups, are listed at the top; an empty result is dropped
            strOut = GdbData.NewGdb();
            outMap = new Map();
            // Names are separated by '|'. far yields no features and is left out, so parcels and
            // labels are listed at the top without their groups.
            Assert.Equal(1, ClipMapOper.bridadorClipMap(map, ref outMap, (SFeatureCls)zones, strOut, "far|parcels|labels", false, bClipCurTJ: false));
            Assert.Equal("parcels:2,labels:1", Tree(outMap, strOut));

            // An empty map produces nothing, and the call returns 0.
            Assert.Equal(0, ClipMapOper.bridadorClipMap(new Map(), ref outMap, (SFeatureCls)zones, strOut, null));
        }

        [Fact]
        public void OneClipperTakesNewLayerNamesAndANewClipClass()
        {
            // wells in Gauss-Kruger zone 38; a clip region in the same reference holds both, a
            // frame in degrees only the first
            string strGdb = GdbData.NewGdb();
            DataBase db = DataBase.OpenByURL(strGdb);
            IVectorCls wells = GdbData.NewCls(strGdb + "/sfcls/wells", GeomType.Pnt);
            ((SFeatureCls)wells).SrID = db.SpatialRefMng.GetID("中国2000_3度带_38");
            // The eastings carry the zone number 38 in front. The zone covers 38400000..38700000
            // by 2900000..3200000, so both wells lie inside it.
            GdbData.Add(wells, GdbData.Point(38500000, 3000000));
            GdbData.Add(wells, GdbData.Point(38550000, 3000000));
            IVectorCls zone = GdbData.NewCls(strGdb + "/sfcls/zone", GeomType.Reg);
            ((SFeatureCls)zone).SrID = db.SpatialRefMng.GetID("中国2000_3度带_38");
            GdbData.Add(zone, GdbData.Rect(38400000, 2900000, 300000, 300000));
            IVectorCls frame = GdbData.NewCls(strGdb + "/sfcls/frame", GeomType.Reg);
            ((SFeatureCls)frame).SrID = db.SpatialRefMng.GetID("中国2000");
            // The frame spans 113.9..114.1 by 27.0..27.2 degrees.
            GdbData.Add(frame, GdbData.Rect(113.9, 27.0, 0.2, 0.2));
            Map map = new Map();
            map.Append(Lyr(new VectorLayer(VectorLayerType.Feature), strGdb + "/sfcls/wells", "wells"));

            BaseClip clip = new BaseClip();
            Map outMap = new Map();
            string strOut = GdbData.NewGdb();
            // The clipper is set up in this order: input and output maps, clip class, output
            // database, then the layers to clip and the parameters.
            Assert.True(clip.InitMapClipParam(map, outMap) && clip.SetClipCls((SFeatureCls)zone) && clip.SetOutDataURL(strOut));
            Assert.True(clip.SetClipLayers("wells", '|'));
            clip.SetClipParam(null, 0.0001);
            Assert.Equal(1, clip.ClipMap(map, ref outMap));
            Assert.Equal("wells:2", Tree(outMap, strOut));

            // an empty name list clips every layer again; the frame is taken into the wells' reference
            outMap = new Map();
            strOut = GdbData.NewGdb();
            // The same clipper is reused; only the clip class and the output database change.
            Assert.True(clip.SetClipCls((SFeatureCls)frame) && clip.SetOutDataURL(strOut));
            Assert.True(clip.SetClipLayers("", '|'));
            Assert.Equal(1, clip.ClipMap(map, ref outMap));
            Assert.Equal("wells:1", Tree(outMap, strOut));
        }

        [Fact]
        public void EachItemOfARasterCatalogIsClippedIntoItsOwnLayer()
        {
            string strGdb = GdbData.NewGdb();
            DataBase db = DataBase.OpenByURL(strGdb);
            int nSrId = db.SpatialRefMng.GetID("中国2000_3度带_38");
            RasterCatalog cat = new RasterCatalog();
            Assert.True(cat.Create(strGdb + "/rcat/images"));
            // c, and the dataset far, lie outside the clip regions
            foreach (string strName in new[] { "a", "b", "c" })
            {
                RasterDataSet rds = new RasterDataSet(db);
                // These Rect values are corners: a and b cover 0..40, and c covers 100..140. The
                // zone spans 0..20, so it overlaps only a and b.
                Assert.True(rds.Create(strName, 1, 4, 4, strName == "c" ? new Rect(100, 100, 140, 140) : new Rect(0, 0, 40, 40), db.SpatialRefMng.Get(nSrId)));
                cat.Append(rds);
            }
            // A separate dataset, also outside the zone, shown as a raster layer of its own.
            Assert.True(new RasterDataSet(db).Create("far", 1, 4, 4, new Rect(100, 100, 140, 140), db.SpatialRefMng.Get(nSrId)));
            SFeatureCls zones = (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/zones", GeomType.Reg);
            zones.SrID = nSrId;
            GdbData.Add(zones, GdbData.Rect(0, 0, 20, 20));

            Map map = new Map();
            map.Append(Lyr(new RasCatalogLayer(), strGdb + "/rcat/images", "images"));
            map.Append(Lyr(new RasterLayer(), strGdb + "/ras/far", "far"));
            string strOut = GdbData.NewGdb();
            // Each clipped catalog item becomes a raster dataset, named after the item, at the
            // output database root. The URLs are compared in lower case.
            string[] expected = { (strOut + "/ras/a").ToLower(), (strOut + "/ras/b").ToLower() };
            Map outMap = new Map();
            // The output URL names a dataset out, yet the rasters are expected at the database
            // root. With bIsSuffix false the item names are used unchanged.
            Assert.Equal(1, ClipMapOper.bridadorClipMap(map, ref outMap, zones, strOut + "/ds/out", null, true, bIsSuffix: false));
            Assert.Equal(expected, Enumerable.Range(0, outMap.LayerCount).Select(i => outMap.get_Layer(i).URL.ToLower()));

            // empty results not kept
            outMap = new Map();
            // The list is the same as with true: c and far, which lie outside the zone, produce no
            // layer in either run.
            Assert.Equal(1, ClipMapOper.bridadorClipMap(map, ref outMap, zones, strOut + "/ds/out", null, false, bIsSuffix: false));
            Assert.Equal(expected, Enumerable.Range(0, outMap.LayerCount).Select(i => outMap.get_Layer(i).URL.ToLower()));
        }
    }
}
