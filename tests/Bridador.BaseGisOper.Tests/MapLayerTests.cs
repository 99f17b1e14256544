/*
 * Builds small in-memory maps of vector, raster and group layers and checks the BaseMapOper
 * helpers that find layers by name, collect them by type or state, set edit and visible states,
 * prune hidden layers and set scale ranges. Each test builds a fresh tree from Tree(), so state
 * changed by one test never reaches another. The expected name lists follow drawing order: a
 * group's children come right after the group, before its next sibling.
 */
using System.Collections.Generic;
using System.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoMap;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    public class MapLayerTests
    {
        /// <summary>
        /// Makes a feature vector layer, Visible unless a state is given, so the fixtures only
        /// spell out the states that matter.
        /// </summary>
        static VectorLayer Lyr(string strName, LayerState state = LayerState.Visible)
        {
            return new VectorLayer(VectorLayerType.Feature) { Name = strName, State = state };
        }

        /// <summary>
        /// Appends the children in argument order, so the argument order is the drawing order the
        /// search tests rely on.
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
        /// Layers are appended at the top level in argument order, so map.get_Layer(0) is the first
        /// argument.
        /// </summary>
        static Map NewMap(params MapLayer[] layers)
        {
            Map map = new Map();
            foreach (MapLayer layer in layers)
            {
                map.Append(layer);
            }
            return map;
        }

        /// <summary>
        /// Joins names with commas, so a whole traversal order, duplicates included, is checked in
        /// one string assertion.
        /// </summary>
        static string Names(IEnumerable<MapLayer> layers)
        {
            return string.Join(",", layers.Select(l => l.Name));
        }

        // roads | 城区[parcels blocks inner[wells roads]] | 郊区[fields farms dem] | lakes[lakes]
        static Map Tree()
        {
            // The only raster layer, and so the sole result of the raster filter below; no state
            // is set on it.
            RasterLayer dem = new RasterLayer { Name = "dem" };
            // Two leaves are named roads, one at the top and one two levels down, and the lakes
            // group holds a lakes leaf, so the tests can tell which match wins.
            return NewMap(Lyr("roads"),
                Group("城区", Lyr("parcels", LayerState.Active), Lyr("blocks", LayerState.Active),
                    Group("inner", Lyr("wells", LayerState.Editable), Lyr("roads"))),
                Group("郊区", Lyr("fields", LayerState.Invisible), Lyr("farms", LayerState.Active), dem),
                Group("lakes", Lyr("lakes")));
        }

        [Fact]
        public void LayersAndGroupsAreFoundByNameDepthFirst()
        {
            Map map = Tree();
            GroupLayer city = BaseMapOper.bridadorMapGetGroupLayer(map, "城区");
            GroupLayer inner = BaseMapOper.bridadorMapGetGroupLayer(map, "inner");
            // The third child of 城区 is the nested inner group, so group lookup descends below the
            // top level.
            Assert.Same(city[2], inner);
            Assert.Same(inner[0], BaseMapOper.bridadorMapGetLayer(map, "wells", false));
            // the first match in drawing order wins; the group overload searches only that group
            Assert.Same(map.get_Layer(0), BaseMapOper.bridadorMapGetLayer(map, "roads", false));
            Assert.Same(inner[1], BaseMapOper.bridadorMapGetLayer(city, "roads"));
            // a group named like the layer yields its same-named child
            Assert.IsType<VectorLayer>(BaseMapOper.bridadorMapGetLayer(map, "lakes", false));
            // A name that matches no layer gives null rather than throwing.
            Assert.Null(BaseMapOper.bridadorMapGetLayer(map, "nothing", false));
            // A leaf name does not count as a group, and a blank name matches no group either.
            Assert.Null(BaseMapOper.bridadorMapGetGroupLayer(map, "wells"));
            Assert.Null(BaseMapOper.bridadorMapGetGroupLayer(map, " "));

            List<MapLayer> all = new List<MapLayer>();
            // The list is filled through ref with leaves only; groups are left out, and both roads
            // leaves are kept.
            BaseMapOper.bridadorMapGetAllLayer(map, ref all);
            Assert.Equal("roads,parcels,blocks,wells,roads,fields,farms,dem,lakes", Names(all));
            List<GroupLayer> groups = new List<GroupLayer>();
            // Groups come in pre-order: 城区 before its child inner, then 郊区 and lakes.
            BaseMapOper.bridadorMapGetAllGroupLayer(map, ref groups);
            Assert.Equal("城区,inner,郊区,lakes", Names(groups));
            List<MapLayer> rasters = new List<MapLayer>();
            BaseMapOper.bridadorMapGetAllLayer(map, LayerType.Raster, ref rasters);
            Assert.Equal("dem", Names(rasters));
        }

        [Fact]
        public void LayersAreCollectedByState()
        {
            Map map = Tree();
            // Active leaves are taken from every level; a map with no active leaf gives null, not
            // an empty list.
            Assert.Equal("parcels,blocks,farms", Names(BaseMapOper.bridadorMapGetAllActiveLayer(map)));
            Assert.Null(BaseMapOper.bridadorMapGetAllActiveLayer(NewMap(Lyr("a"))));
            // every leaf of the state is taken, at each level
            List<MapLayer> list = new List<MapLayer>();
            BaseMapOper.bridadorMapGetLayer(map, LayerState.Active, ref list);
            Assert.Equal("parcels,blocks,farms", Names(list));

            // By default only leaves in the Visible state are returned: the active parcels, blocks
            // and farms, the editable wells and the invisible fields are all left out.
            Assert.Equal("roads,roads,dem,lakes", Names(BaseMapOper.bridadorMapGetVisibleLayer(map)));
            // With both flags true, active and editable leaves count as well, so only the
            // invisible fields is missing: 8 of the 9 leaves.
            Assert.Equal("roads,parcels,blocks,wells,roads,farms,dem,lakes", Names(BaseMapOper.bridadorMapGetVisibleLayer(map, true, true)));
            // With false, the invisible leaves are returned instead, and in this tree that is
            // fields alone.
            Assert.Equal("fields", Names(BaseMapOper.bridadorMapGetVisibleLayer(map, false)));
        }

        [Fact]
        public void UrlIsLookedUpInEveryMapOfTheDocument()
        {
            // The URL sits inside a group in the second map, so the lookup has to walk every map
            // and descend into groups.
            Document doc = new Document();
            doc.GetMaps().Append(NewMap(Lyr("a")));
            doc.GetMaps().Append(NewMap(Group("g", new VectorLayer(VectorLayerType.Feature) { Name = "b", URL = "gdbp://MapGisLocal/db/sfcls/Roads" })));
            // The query differs from the stored URL only in letter case and still matches, so the
            // comparison ignores case.
            Assert.True(BaseMapOper.bridadorMapURLIsExist(doc, "GDBP://MAPGISLOCAL/DB/SFCLS/roads"));
            Assert.False(BaseMapOper.bridadorMapURLIsExist(doc, "gdbp://MapGisLocal/db/sfcls/Rivers"));
            Assert.False(BaseMapOper.bridadorMapURLIsExist(new Document(), "gdbp://MapGisLocal/db/sfcls/Roads"));
        }

        [Fact]
        public void EditAndVisibleStatesReachEveryLeaf()
        {
            Map map = Tree();
            GroupLayer city = BaseMapOper.bridadorMapGetGroupLayer(map, "城区");
            // The group is hidden first, so the next assertions show whether SetEdit touches the
            // group itself or only its leaves.
            city.State = LayerState.Invisible;
            BaseMapOper.bridadorMapSetEdit(map);
            // All 9 leaves now appear in the widened list, yet the group keeps its Invisible
            // state, so only the leaves were changed.
            Assert.Equal(9, BaseMapOper.bridadorMapGetVisibleLayer(map, true, true).Count);
            Assert.Equal(LayerState.Invisible, city.State);
            BaseMapOper.bridadorMapSetVisible(map, false);
            Assert.Equal(9, BaseMapOper.bridadorMapGetVisibleLayer(map, false).Count);
            // Called on a group with the default argument, it shows just that group's four leaves,
            // including the two in the nested inner group; every other leaf stays hidden.
            BaseMapOper.bridadorMapSetVisible(city);
            Assert.Equal("parcels,blocks,wells,roads", Names(BaseMapOper.bridadorMapGetVisibleLayer(map)));
        }

        [Fact]
        public void HiddenLayersAndGroupsWithoutVisibleLayersAreRemoved()
        {
            Map map = Tree();
            // In this tree only fields is Invisible, so it is the one layer removed.
            BaseMapOper.bridadorMapDelUnVisibelLayer(map);
            // only the hidden leaf goes: each group still holds a Visible leaf somewhere
            List<GroupLayer> groups = new List<GroupLayer>();
            BaseMapOper.bridadorMapGetAllGroupLayer(map, ref groups);
            Assert.Equal("城区,inner,郊区,lakes", Names(groups));
            List<MapLayer> all = new List<MapLayer>();
            BaseMapOper.bridadorMapGetAllLayer(map, ref all);
            Assert.Equal("roads,parcels,blocks,wells,roads,farms,dem,lakes", Names(all));

            // groups whose shown leaves are all editable or active stay, at every level
            Map hidden = NewMap(Lyr("x", LayerState.Invisible), Group("g", Lyr("y", LayerState.Editable)),
                Group("h", Group("i", Lyr("z", LayerState.Invisible)), Group("j", Lyr("v", LayerState.Active)), Lyr("w")));
            // Trace: x is invisible and goes; g keeps its editable y; inside h, i holds only an
            // invisible leaf and goes, while j, holding an active leaf, stays along with w. That
            // leaves g and h at the top, and j and w inside h.
            BaseMapOper.bridadorMapDelUnVisibelLayer(hidden);
            Assert.Equal(2, hidden.LayerCount);
            Assert.Equal("g", hidden.get_Layer(0).Name);
            GroupLayer h = (GroupLayer)hidden.get_Layer(1);
            Assert.Equal("j,w", Names(Enumerable.Range(0, h.Count).Select(i => h[i])));
        }

        [Fact]
        public void ScaleRangesAreSetOnEveryLeafOfAGroup()
        {
            Map map = Tree();
            GroupLayer city = BaseMapOper.bridadorMapGetGroupLayer(map, "城区");
            MapLayer wells = BaseMapOper.bridadorMapGetLayer(map, "wells", false);
            // Reused through ref for both reads below.
            double dMin = 0, dMax = 0;

            // The range is set on a group, and wells, two levels below it, receives both bounds.
            BaseMapOper.bridadorMapSetMaxScale(city, 50000);
            BaseMapOper.bridadorMapSetMinScale(city, 1000);
            wells.GetScaleRange(ref dMin, ref dMax);
            Assert.Equal(1000, dMin);
            Assert.Equal(50000, dMax);
            // The top-level roads layer is outside the group, so its maximum stays at 0.
            Assert.Equal(0, map.get_Layer(0).MaxScale);

            // Clearing puts both bounds of the nested leaf back to 0.
            BaseMapOper.bridadorMapClearScale(city);
            wells.GetScaleRange(ref dMin, ref dMax);
            Assert.Equal(0, dMin);
            Assert.Equal(0, dMax);
        }
    }
}
