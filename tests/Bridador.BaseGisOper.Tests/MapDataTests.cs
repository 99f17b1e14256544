/*
 * Tests how BaseMapOper finds layers and their classes in a map made of connected layers and one
 * group, how it adds or re-points a feature layer by class URL, and how it rewrites class names in
 * a project XML file. DataMap builds a fresh geodatabase and a map that most tests share. Lyr,
 * Group and Names keep the setup short and turn a list of layers into one comma-joined string, so
 * a single Equal checks both which layers are returned and their order. Name lookups depend on the
 * current figure set in the shipped Subject.ini, so results differ inside and outside the group
 * named there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Layers connected to data: lookups by geometry type and the current-figure rule, a
    /// named layer's class, appending a layer by URL, class names rewritten to URLs in a
    /// project file.
    /// </summary>
    public class MapDataTests
    {
        /// <summary>
        /// Builds a layer and connects it to its class, failing the test at once if the connection
        /// fails. A URL containing "/ocls/" gets an ObjectLayer and any other URL gets a feature
        /// VectorLayer, because object classes have no geometry.
        /// </summary>
        static MapLayer Lyr(string strName, string strUrl, LayerState state = LayerState.Visible)
        {
            MapLayer layer = strUrl.Contains("/ocls/") ? (MapLayer)new ObjectLayer() : new VectorLayer(VectorLayerType.Feature);
            layer.Name = strName;
            layer.State = state;
            layer.URL = strUrl;
            Assert.True(layer.ConnectData());
            return layer;
        }

        /// <summary>
        /// Appends the layers to a new group in the order given, and that order is what the name
        /// lookups return.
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
        /// For example, layers wells and roads give "wells,roads". An empty sequence gives "".
        /// </summary>
        static string Names(IEnumerable<MapLayer> layers)
        {
            return string.Join(",", layers.Select(l => l.Name));
        }

        /// <summary>
        /// wells(points) | 土地利用现状图[roads(lines, active) 地类图斑(regions) notes(annotation) owners(objects)]
        /// | parcels(regions, active); the group is the current figure named in the shipped Subject.ini
        /// </summary>
        static Map DataMap(out string strGdb)
        {
            // Each call makes a new geodatabase, so tests do not share classes. The layer 地类图斑
            // points at class tb, so a check on the class name can tell the layer name apart from
            // the class name.
            strGdb = GdbData.NewGdb();
            GdbData.NewCls(strGdb + "/sfcls/wells", GeomType.Point, "NAME", FieldType.String);
            GdbData.NewCls(strGdb + "/sfcls/roads", GeomType.Line, "NAME", FieldType.String);
            GdbData.NewCls(strGdb + "/sfcls/tb", GeomType.Region, "DLBM", FieldType.String);
            GdbData.NewCls(strGdb + "/sfcls/parcels", GeomType.Region, "DLBM", FieldType.String);
            GdbData.NewCls(strGdb + "/acls/notes", GeomType.Anno, "TXT", FieldType.String);
            GdbData.NewCls(strGdb + "/ocls/owners", GeomType.GeomTypeUnknown, "OWNER", FieldType.String);
            Map map = new Map();
            map.Append(Lyr("wells", strGdb + "/sfcls/wells"));
            map.Append(Group("土地利用现状图", Lyr("roads", strGdb + "/sfcls/roads", LayerState.Active), Lyr("地类图斑", strGdb + "/sfcls/tb"),
                Lyr("notes", strGdb + "/acls/notes"), Lyr("owners", strGdb + "/ocls/owners")));
            map.Append(Lyr("parcels", strGdb + "/sfcls/parcels", LayerState.Active));
            return map;
        }

        [Fact]
        public void LayersAreFoundByGeometryTypeAndTheCurrentFigureLimitsNameLookups()
        {
            string strGdb;
            Map map = DataMap(out strGdb);
            // Lookups walk into the group. The annotation layer notes and the object layer owners
            // are left out of the point, line, region and combined lists.
            Assert.Equal("wells", Names(BaseMapOper.bridadorMapGetPointMapLayer(map)));
            Assert.Equal("roads", Names(BaseMapOper.bridadorMapGetLinMapLayer(map)));
            Assert.Equal("地类图斑,parcels", Names(BaseMapOper.bridadorMapGetRegMapLayer(map)));
            Assert.Equal("notes", Names(BaseMapOper.bridadorMapGetAnnMapLayer(map)));
            Assert.Equal("wells,roads,地类图斑,parcels", Names(BaseMapOper.bridadorMapGetPntLinRegMapLayer(map)));
            // Both parcels and roads are active, so the active layer is chosen per geometry type.
            // No point layer is active, so the point lookup gives null.
            Assert.Equal("parcels", BaseMapOper.bridadorMapGetActiveLayer(map, GeomType.Region).Name);
            Assert.Equal("roads", BaseMapOper.bridadorMapGetActiveLayer(map, GeomType.Line).Name);
            Assert.Null(BaseMapOper.bridadorMapGetActiveLayer(map, GeomType.Point));

            // the shipped Subject.ini names 土地利用现状图 as the current figure: by default only
            // that group is searched
            Assert.Equal("roads", BaseMapOper.bridadorMapGetLayer(map, "roads").Name);
            Assert.Null(BaseMapOper.bridadorMapGetLayer(map, "wells"));
            // Passing false searches the whole map and not just the current figure.
            Assert.Equal("wells", BaseMapOper.bridadorMapGetLayer(map, "wells", false).Name);
            // without that group the whole map is searched
            map.Remove(BaseMapOper.bridadorMapGetGroupLayer(map, "土地利用现状图"));
            Assert.Equal("wells", BaseMapOper.bridadorMapGetLayer(map, "wells").Name);
        }

        [Fact]
        public void FirstLayerIsTheFirstWithData()
        {
            string strGdb;
            Map map = DataMap(out strGdb);
            // The first layer of this map has no data, and the second is an object layer, which
            // sets up the cases for the optional flag.
            Map other = new Map();
            other.Append(new VectorLayer(VectorLayerType.Feature) { Name = "empty" });
            other.Append(Group("g", Lyr("owners", strGdb + "/ocls/owners"), Lyr("roads", strGdb + "/sfcls/roads")));
            Assert.Equal("wells", BaseMapOper.bridadorMapGetFirstLayer(map).Name);
            // The unconnected layer empty is skipped, and owners is the first layer with data even
            // though it is inside a group.
            Assert.Equal("owners", BaseMapOper.bridadorMapGetFirstLayer(other).Name);
            // With true, the object layer owners is passed over and the feature layer roads is
            // returned.
            Assert.Equal("roads", BaseMapOper.bridadorMapGetFirstLayer(other, true).Name);
            // An empty map has no layer to return, so the result is null.
            Assert.Null(BaseMapOper.bridadorMapGetFirstLayer(new Map()));
        }

        [Fact]
        public void NamedLayerGivesItsClassOfEachKind()
        {
            string strGdb;
            Map map = DataMap(out strGdb);
            Assert.Equal(strGdb + "/sfcls/tb", BaseMapOper.bridadorMapGetsfcls(map, "地类图斑").URL);
            Assert.Equal(strGdb + "/acls/notes", BaseMapOper.bridadorMapGetAnnocls(map, "notes").URL);
            Assert.Equal(strGdb + "/ocls/owners", BaseMapOper.bridadorMapGetObjcls(map, "owners").URL);
            // With false, parcels is found outside the current figure. ClsInfo.Name is the class
            // name, here the same as the layer name.
            Assert.Equal("parcels", BaseMapOper.bridadorMapGetLayerData(map, "parcels", false).ClsInfo.Name);
            // a class of another kind, or a layer outside the current figure, gives null
            Assert.Null(BaseMapOper.bridadorMapGetsfcls(map, "notes"));
            Assert.Null(BaseMapOper.bridadorMapGetAnnocls(map, "owners"));
            Assert.Null(BaseMapOper.bridadorMapGetObjcls(map, "roads"));
            // parcels is a feature class but lies outside the current figure, so the default
            // search misses it.
            Assert.Null(BaseMapOper.bridadorMapGetsfcls(map, "parcels"));

            // The group overloads search only that group's members and do not apply the
            // current-figure rule.
            GroupLayer grp = BaseMapOper.bridadorMapGetGroupLayer(map, "土地利用现状图");
            Assert.Equal("roads", BaseMapOper.bridadorMapGetsfcls(grp, "roads").ClsName);
            Assert.Equal("notes", BaseMapOper.bridadorMapGetAnnocls(grp, "notes").ClsName);
            Assert.Equal("owners", BaseMapOper.bridadorMapGetObjcls(grp, "owners").ClsName);
            // The layer is named 地类图斑 but its class is tb, so the class name is what comes back.
            Assert.Equal("tb", BaseMapOper.bridadorMapGetLayerData(grp, "地类图斑").ClsInfo.Name);
            Assert.Null(BaseMapOper.bridadorMapGetLayerData(grp, "wells"));
        }

        [Fact]
        public void FeatureLayerIsAppendedByUrlIntoAGroup()
        {
            string strGdb;
            Map map = DataMap(out strGdb);
            GroupLayer grp = BaseMapOper.bridadorMapGetGroupLayer(map, "土地利用现状图");
            GdbData.NewCls(strGdb + "/sfcls/rivers", GeomType.Line, "NAME", FieldType.String);
            // The return value is the group's new count: 4 members plus rivers gives 5, and rivers
            // sits at index 4.
            Assert.Equal(5, BaseMapOper.bridadorAppendSFclsLyr(map, "土地利用现状图", strGdb + "/sfcls/rivers", "rivers"));
            Assert.Same(grp[4], BaseMapOper.bridadorMapGetLayer(map, "rivers"));
            Assert.Equal(GeomType.Line, grp[4].GeometryType);

            // with no group the layer goes to the top of the map
            GdbData.NewCls(strGdb + "/sfcls/lakes", GeomType.Region, "NAME", FieldType.String);
            // Here the result is the map's new top-level count: 3 plus lakes gives 4, with lakes
            // at index 3.
            Assert.Equal(4, BaseMapOper.bridadorAppendSFclsLyr(map, null, strGdb + "/sfcls/lakes", "lakes"));
            Assert.Equal("lakes", map.get_Layer(3).Name);
        }

        [Fact]
        public void ExistingLayerIsRepointedAndAMissingGroupOrClassAddsNothing()
        {
            string strGdb;
            Map map = DataMap(out strGdb);
            // a layer of that name is re-pointed to the new class, not added again
            Assert.Equal(1, BaseMapOper.bridadorAppendSFclsLyr(map, "土地利用现状图", strGdb + "/sfcls/parcels", "地类图斑"));
            MapLayer layer = BaseMapOper.bridadorMapGetLayer(map, "地类图斑");
            Assert.Equal(strGdb + "/sfcls/parcels", layer.URL);
            Assert.Equal("parcels", layer.GetData().ClsInfo.Name);
            Assert.Equal(4, BaseMapOper.bridadorMapGetGroupLayer(map, "土地利用现状图").Count);
            // re-pointed to a class that does not exist
            Assert.Equal(-1, BaseMapOper.bridadorAppendSFclsLyr(map, null, strGdb + "/sfcls/none", "roads"));
            Assert.Null(BaseMapOper.bridadorMapGetLayer(map, "roads").GetData());

            // a missing group gives 0 and the layer is not added; a missing class gives -1
            GdbData.NewCls(strGdb + "/sfcls/rivers", GeomType.Line, "NAME", FieldType.String);
            Assert.Equal(0, BaseMapOper.bridadorAppendSFclsLyr(map, "none", strGdb + "/sfcls/rivers", "rivers"));
            Assert.Equal(-1, BaseMapOper.bridadorAppendSFclsLyr(map, null, strGdb + "/sfcls/none", "none"));
            Assert.Null(BaseMapOper.bridadorMapGetLayer(map, "rivers", false));
            Assert.Null(BaseMapOper.bridadorMapGetLayer(map, "none", false));
            // The failed calls left the map at its original three top-level layers.
            Assert.Equal(3, map.LayerCount);
            // A null map and an empty URL each give 0 without adding anything.
            Assert.Equal(0, BaseMapOper.bridadorAppendSFclsLyr(null, null, strGdb + "/sfcls/rivers", "rivers"));
            Assert.Equal(0, BaseMapOper.bridadorAppendSFclsLyr(map, null, "", "rivers"));
        }

        [Fact]
        public void ClassNamesInAProjectFileAreRewrittenToTheirUrls()
        {
            string strGdb = GdbData.NewGdb();
            GdbData.NewCls(strGdb + "/sfcls/parcels", GeomType.Region, "DLBM", FieldType.String);
            // roads and notes sit inside the dataset ds/net, so the rewrite has to find classes
            // below a dataset and not only at the top level.
            GdbData.NewCls(strGdb + "/ds/net/sfcls/roads", GeomType.Line, "NAME", FieldType.String);
            GdbData.NewCls(strGdb + "/ds/net/acls/notes", GeomType.Anno, "TXT", FieldType.String);
            // The file name is built in the temp directory with a GUID, so parallel runs do not
            // clash.
            string strDoc = Path.Combine(Path.GetDirectoryName(Path.GetTempFileName()), "bgo-" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(strDoc, "<datacenter><root>"
                + "<subnode><url>parcels</url><url>roads</url><name>notes</name></subnode>"
                + "<subnode><url>notes</url><url>Parcels</url><url>rivers</url></subnode>"
                + "</root><url>roads</url></datacenter>");
            DataBase db = DataBase.OpenByURL(strGdb);

            Assert.True(BaseMapOper.bridadorNewProject(db, strDoc));
            XmlDocument xml = new XmlDocument();
            xml.Load(strDoc);
            string[] urls = xml.SelectNodes("datacenter/root/subnode/url").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
            // Matching is by exact name: "Parcels" differs in case from parcels and stays
            // unchanged, and rivers has no class and stays unchanged.
            Assert.Equal(new[] { strGdb + "/sfcls/parcels", strGdb + "/ds/net/sfcls/roads", strGdb + "/ds/net/acls/notes", "Parcels", "rivers" }, urls);
            // only url elements under subnode are rewritten
            Assert.Equal("notes", xml.SelectSingleNode("datacenter/root/subnode/name").InnerText);
            Assert.Equal("roads", xml.SelectSingleNode("datacenter/url").InnerText);

            // A null database gives false.
            Assert.False(BaseMapOper.bridadorNewProject(null, strDoc));
            // a missing file is not created
            Assert.True(BaseMapOper.bridadorNewProject(db, strDoc + ".none"));
            Assert.False(File.Exists(strDoc + ".none"));
        }
    }
}
