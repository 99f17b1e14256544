/*
 * Tests how BaseGlobalOper and BaseMapOper work with the host application: its map control,
 * current map and document, opening documents, activating views and dock windows, loading a style
 * file, and moving the map view onto features. Each test makes a GisApplication and stores it in
 * the static BridadorPluginEngine.m_app, which is where the operations under test find the host.
 * Dispose clears that field after each test so no host carries over to the next one. The jump
 * tests share JumpView, a map with two parcels and one well whose coordinates make the expected
 * display rectangles easy to work out by hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bridador.BaseGisOper;
using Bridador.BasePluginEngine;
using MapGIS.GISControl;
using MapGIS.GeoDataBase;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Implements IDisposable so that xUnit calls Dispose after each test and the static host is
    /// reset even when an assertion fails.
    /// </summary>
    public class MapHostTests : IDisposable
    {
        public void Dispose()
        {
            BridadorPluginEngine.m_app = null;
        }

        static string NewTempDir()
        {
            // A GUID in the name gives each test its own directory for saved documents and style
            // files.
            string dir = Path.Combine(Path.GetTempPath(), "bgo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static GisApplication NewApp()
        {
            GisApplication app = new GisApplication();
            // The host is found through this static field, so the field must be set before any
            // BaseGlobalOper call.
            BridadorPluginEngine.m_app = app;
            return app;
        }

        [Fact]
        public void HostGivesItsMapControlMapAndDocument()
        {
            GisApplication app = NewApp();
            Assert.Same(app, BaseGlobalOper.bridadorGetCurApplication());
            // Before BridadorInitView there is no view, so there is no map control.
            Assert.Null(BaseGlobalOper.bridadorGetCurMapCtrl());
            // no view and an empty document: no current map
            Assert.Null(BaseGlobalOper.bridadorGetCurMap());

            // BridadorInitView creates a map view showing a new map named 地图 and records one
            // change in the state manager.
            Assert.True(BaseGlobalOper.BridadorInitView());
            MapControl ctrl = BaseGlobalOper.bridadorGetCurMapCtrl();
            Map map = BaseGlobalOper.bridadorGetCurMap();
            Assert.Same(map, ctrl.ActiveMap);
            Assert.Equal("地图", map.Name);
            Assert.Same(app.Document, BaseGlobalOper.bridadorGetCurDocumet());
            // With a null argument, bridadorGetCurMaps gives the host document's map list, which
            // now holds the new map at index 0.
            Assert.Same(map, BaseGlobalOper.bridadorGetCurMaps(null).GetMap(0));
            Assert.Equal(1, app.StateManager.ChangeCount);

            // showing the same map again reuses its view
            BaseGlobalOper.bridadorPreViewMap(map);
            Assert.Single(app.PluginContainer.ContentsViews);
            // with another kind of view active, the first map view's control is taken
            app.PluginContainer.CreateContentsView("Log", "log");
            Assert.Same(ctrl, BaseGlobalOper.bridadorGetCurMapCtrl());

            SRefData sref = new SRefData();
            map.SRSInfo = sref;
            // With no projection transform set, the current spatial reference is the map's
            // SRSInfo.
            Assert.Same(sref, BaseGlobalOper.bridadorGetCurSRefData());
            SRefData target = new SRefData();
            map.SetProjTrans(target);
            // Once SetProjTrans is called, its target replaces SRSInfo as the current spatial
            // reference.
            Assert.Same(target, BaseGlobalOper.bridadorGetCurSRefData());

            BridadorPluginEngine.m_app = null;
            // With the host cleared, both calls fail softly, giving null and false rather than
            // throwing.
            Assert.Null(BaseGlobalOper.bridadorGetCurMap());
            Assert.False(BaseGlobalOper.BridadorInitView());
        }

        [Fact]
        public void DocumentPathsComeFromItsFile()
        {
            GisApplication app = NewApp();
            // A document that was never saved has an empty file path and a null directory.
            Assert.Equal("", BaseGlobalOper.bridadorGetCurDocumetFilePath());
            Assert.Null(BaseGlobalOper.bridadorGetCurDocumetPath());

            string dir = NewTempDir() + @"\maps";
            Directory.CreateDirectory(dir);
            app.Document.SaveAs(dir + @"\city.mapx");
            Assert.Equal(dir + @"\city.mapx", BaseGlobalOper.bridadorGetCurDocumetFilePath());
            Assert.Equal(dir, BaseGlobalOper.bridadorGetCurDocumetPath());
            // User_Path is a process-wide variable, so it is cleared before the check and again at
            // the end so that other tests are not affected.
            Environment.SetEnvironmentVariable("User_Path", null);
            // Without User_Path, the history path is a History folder beside the document, for
            // example dir\maps\History.
            Assert.Equal(dir + @"\History", BaseGlobalOper.bridadorGetCurHistoryPath());
            Environment.SetEnvironmentVariable("User_Path", @"D:\user");
            // When set, User_Path is used as it is, without History appended.
            Assert.Equal(@"D:\user", BaseGlobalOper.bridadorGetCurHistoryPath());
            Environment.SetEnvironmentVariable("User_Path", null);
        }

        [Fact]
        public void OpeningAMapDocumentShowsItsFirstMap()
        {
            GisApplication app = NewApp();
            Document doc = new Document();
            Map map = new Map { Name = "city" };
            GroupLayer grp = new GroupLayer { Name = "water", State = LayerState.Editable };
            VectorLayer wells = new VectorLayer(VectorLayerType.Feature) { Name = "wells", State = LayerState.Active };
            wells.SetScaleRange(1000, 50000);
            grp.Append(wells);
            map.Append(grp);
            doc.GetMaps().Append(map);
            doc.GetMaps().Append(new Map { Name = "other" });
            string path = NewTempDir() + @"\city.mapx";
            doc.SaveAs(path);

            Assert.True(BaseGlobalOper.BridadorInitView());
            // Opening the document replaces the host's document and shows its first map, city, not
            // other.
            BaseGlobalOper.BridadorOpenMapDocument(path);
            Map cur = BaseGlobalOper.bridadorGetCurMap();
            Assert.Equal("city", cur.Name);
            Assert.Equal(2, app.Document.GetMaps().Count);
            Assert.Equal(path, app.Document.GetFilePath());
            // Group and layer states, and the layer's 1000 to 50000 scale range, are kept after
            // saving and reopening.
            Assert.Equal(LayerState.Editable, BaseGlobalOper.bridadorMapCurGetGroupLayer("water").State);
            MapLayer lyr = BaseGlobalOper.bridadorMapCurGetLayer("wells", false);
            double dMin = 0, dMax = 0;
            lyr.GetScaleRange(ref dMin, ref dMax);
            Assert.Equal(LayerState.Active, lyr.State);
            Assert.Equal(50000, dMax);
            Assert.Equal(1000, dMin);

            // a document that holds no map opens without showing one
            string empty = NewTempDir() + @"\empty.mapx";
            new Document().SaveAs(empty);
            BaseGlobalOper.BridadorOpenMapDocument(empty);
            // The empty document still becomes the current document with its path, even though no
            // map is shown.
            Assert.Equal(empty, app.Document.GetFilePath());
            Assert.Equal(0, app.Document.GetMaps().Count);
        }

        [Fact]
        public void ViewsAndDockWindowsAreActivatedByName()
        {
            GisApplication app = NewApp();
            Assert.True(BaseGlobalOper.BridadorInitView());
            IContentsView first = app.ActiveContentsView;
            Map second = new Map { Name = "second" };
            BaseGlobalOper.bridadorPreViewMap(second);
            Assert.Same(second, BaseGlobalOper.bridadorGetCurMap());

            // 地图 is the name of the first view, which BridadorInitView created.
            BaseGlobalOper.bridadorActiveContentsView("地图");
            Assert.Same(first, app.ActiveContentsView);
            BaseGlobalOper.bridadorActiveContentsView("none");
            // An unknown name leaves the active view as it was.
            Assert.Same(first, app.ActiveContentsView);
            // every map view is activated in turn: the last one stays active
            BaseGlobalOper.bridadorActiveCurMapView();
            Assert.Same(second, BaseGlobalOper.bridadorGetCurMap());

            DockWindow ws = new DockWindow("workspace");
            DockWindow props = new DockWindow("props");
            // bridadorActiveWorkspace looks up the dock window under this key, so the workspace
            // window is added under that exact name.
            app.PluginContainer.DockWindows.Add("MapGIS.WorkSpace.Plugin.DwWorkSpace", ws);
            app.PluginContainer.DockWindows.Add("Props", props);
            BaseGlobalOper.bridadorActiveWorkspace();
            Assert.Same(ws, app.PluginContainer.CurrentDockWindow);
            BaseGlobalOper.bridadorActiveDockWindow("Props");
            Assert.Same(props, app.PluginContainer.CurrentDockWindow);
            BaseGlobalOper.bridadorActiveDockWindow("none");
            // An unknown dock window name leaves the current dock window as it was.
            Assert.Same(props, app.PluginContainer.CurrentDockWindow);
        }

        [Fact]
        public void StyleFileIsLoadedIntoTheWorkspaceWhenItExists()
        {
            GisApplication app = NewApp();
            string path = Path.Combine(NewTempDir(), "style.xml");
            // A missing file still gives true but loads nothing, so no custom workspace path is
            // set.
            Assert.True(BaseGlobalOper.LoadStyle(path));
            Assert.Null(app.WorkSpaceEngine.CustomWorkSpacePath);
            File.WriteAllText(path, "<WorkSpace/>");
            Assert.True(BaseGlobalOper.LoadStyle(path));
            // The file's text is loaded into the workspace engine unchanged.
            Assert.Equal("<WorkSpace/>", app.WorkSpaceEngine.CustomWorkSpaceText);
            BridadorPluginEngine.m_app = null;
            // Without a host, loading fails with false even though the file exists.
            Assert.False(BaseGlobalOper.LoadStyle(path));
        }

        /// <summary>
        /// Compares each edge to 9 decimal places, which allows for floating-point error in
        /// centring and scaling.
        /// </summary>
        static void AssertRect(double dXMin, double dYMin, double dXMax, double dYMax, Rect rect)
        {
            Assert.Equal(dXMin, rect.XMin, 9);
            Assert.Equal(dYMin, rect.YMin, 9);
            Assert.Equal(dXMax, rect.XMax, 9);
            Assert.Equal(dYMax, rect.YMax, 9);
        }

        /// <summary>
        /// A map view of the host showing parcels (1: 10,10-20,30; 2: 40,0-50,10) and wells (1: 5,5).
        /// </summary>
        static MapControl JumpView(out VectorLayer parcels, out VectorLayer wells)
        {
            NewApp();
            Assert.True(BaseGlobalOper.BridadorInitView());
            string strGdb = GdbData.NewGdb();
            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/parcels", GeomType.Region, "NAME", FieldType.String);
            // GdbData.Rect takes x, y, width and height, so feature 1 spans 10..20 by 10..30 and
            // feature 2 spans 40..50 by 0..10.
            GdbData.Add(regs, GdbData.Rect(10, 10, 10, 20));
            GdbData.Add(regs, GdbData.Rect(40, 0, 10, 10));
            IVectorCls pnts = GdbData.NewCls(strGdb + "/sfcls/wells", GeomType.Point, "NAME", FieldType.String);
            GdbData.Add(pnts, new GeoPoint(new Dot3D(5, 5, 0)));
            parcels = new VectorLayer(VectorLayerType.Feature) { Name = "parcels", URL = strGdb + "/sfcls/parcels" };
            wells = new VectorLayer(VectorLayerType.Feature) { Name = "wells", URL = strGdb + "/sfcls/wells" };
            // The layers are connected before being appended so that jumps can read feature
            // geometry from their classes.
            Assert.True(parcels.ConnectData() && wells.ConnectData());
            Map map = BaseGlobalOper.bridadorGetCurMap();
            map.Append(parcels);
            map.Append(wells);
            return BaseGlobalOper.bridadorGetCurMapCtrl();
        }

        [Fact]
        public void JumpToOneFeatureWithAndWithoutFlashing()
        {
            VectorLayer parcels, wells;
            MapControl ctrl = JumpView(out parcels, out wells);
            // a region fills 20% of the view, centred on it
            BaseMapOper.bridadorJumpTo(ctrl, parcels, 1);
            // Feature 1 is 10 by 20 with centre (15,20). At 20% it fills a 50 by 100 view, giving
            // -10..40 by -30..70.
            AssertRect(-10, -30, 40, 70, ctrl.Transformation.GetDispRect());
            Assert.False(ctrl.IsFlashing);
            Assert.Empty(ctrl.FlashData);

            BaseMapOper.bridadorJumpTo(ctrl, parcels, 2, true);
            // Feature 2 is 10 by 10 with centre (45,5), so the view is 50 by 50 from 20..70 by
            // -20..30.
            AssertRect(20, -20, 70, 30, ctrl.Transformation.GetDispRect());
            Assert.True(ctrl.IsFlashing);
            Assert.Equal(new[] { new KeyValuePair<VectorLayer, long>(parcels, 2) }, ctrl.FlashData);
            // a point is centred at the same scale; the earlier flash is replaced
            BaseMapOper.bridadorJumpTo(ctrl, wells, 1, true);
            // The point (5,5) is centred in the 50 by 50 view left by the last jump, giving
            // -20..30 on both axes.
            AssertRect(-20, -20, 30, 30, ctrl.Transformation.GetDispRect());
            Assert.Equal(new[] { new KeyValuePair<VectorLayer, long>(wells, 1) }, ctrl.FlashData);
            // an ID of 0 moves nothing
            BaseMapOper.bridadorJumpTo(ctrl, parcels, 0, true);
            AssertRect(-20, -20, 30, 30, ctrl.Transformation.GetDispRect());
        }

        [Fact]
        public void JumpToSeveralFeaturesShowsTheirCommonExtent()
        {
            VectorLayer parcels, wells;
            MapControl ctrl = JumpView(out parcels, out wells);
            BaseMapOper.bridadorJumpTo(ctrl, parcels, new List<long> { 1, 2 });
            // The union of features 1 and 2 is 10..50 by 0..30 and is shown without the 20%
            // padding used for a single feature.
            AssertRect(10, 0, 50, 30, ctrl.Transformation.GetDispRect());
            Assert.False(ctrl.IsFlashing);

            BaseMapOper.bridadorJumpTo(ctrl, parcels, new List<long> { 2 }, true);
            // A list with one feature shows that feature's exact extent, 40..50 by 0..10, unlike
            // the padded single-ID overload.
            AssertRect(40, 0, 50, 10, ctrl.Transformation.GetDispRect());
            Assert.True(ctrl.IsFlashing);
            Assert.Equal(new[] { new KeyValuePair<VectorLayer, long>(parcels, 2) }, ctrl.FlashData);
        }

        static Dot Centre(MapControl ctrl)
        {
            Rect rect = ctrl.Transformation.GetDispRect();
            // Returns the midpoint of the displayed rectangle, which is where a jump centres its
            // feature.
            return new Dot((rect.XMin + rect.XMax) / 2, (rect.YMin + rect.YMax) / 2);
        }

        [Fact]
        public void JumpsFollowTheMapsOnTheFlyProjection()
        {
            VectorLayer parcels, wells;
            MapControl ctrl = JumpView(out parcels, out wells);
            // wells in Gauss-Kruger zone 38 (central meridian 114), the map shown in CGCS2000 degrees
            SFeatureCls pnts = (SFeatureCls)wells.GetData();
            SpatialRefMng refs = pnts.GDataBase.SpatialRefMng;
            pnts.SrID = refs.GetID("中国2000_3度带_38");
            // An easting of 38500000 is the zone prefix 38 plus the 500 km false easting, so this
            // point lies on the central meridian.
            long id1 = GdbData.Add(pnts, new GeoPoint(new Dot3D(38500000, 3000000, 0)));
            long id2 = GdbData.Add(pnts, new GeoPoint(new Dot3D(38510000, 3010000, 0)));
            BaseGlobalOper.bridadorGetCurMap().SetProjTrans(refs.Get(refs.GetID("中国2000")));
            // A tiny view in degree units keeps the jump's scale comparable to the reprojected
            // coordinates.
            ctrl.Transformation.SetDispRect(new Rect(0, 0, 1, 1));

            BaseMapOper.bridadorJumpTo(ctrl, wells, id1);
            Dot dot1 = Centre(ctrl);
            Assert.Equal(114.0, dot1.X, 6);
            // the latitude whose meridian arc on the CGCS2000 ellipsoid is 3000 km
            Assert.Equal(27.1116355, dot1.Y, 6);
            BaseMapOper.bridadorJumpTo(ctrl, wells, id2);
            Dot dot2 = Centre(ctrl);
            // The second well lies 10 km further east and north, so after reprojection both its
            // longitude and latitude are larger.
            Assert.True(dot2.X > dot1.X && dot2.Y > dot1.Y);
            // several features: the extent between the reprojected corners
            BaseMapOper.bridadorJumpTo(ctrl, wells, new List<long> { id1, id2 });
            AssertRect(dot1.X, dot1.Y, dot2.X, dot2.Y, ctrl.Transformation.GetDispRect());
        }

        [Fact]
        public void FocusJumpsRecentreOrZoomToTwiceTheExtent()
        {
            VectorLayer parcels, wells;
            MapControl ctrl = JumpView(out parcels, out wells);
            ctrl.Transformation.SetDispRect(new Rect(0, 0, 100, 100));
            // Ex keeps the scale and centres the feature
            BaseMapOper.bridadorJumpToEx(ctrl, parcels, 1, FocusDataType.Default);
            // The 100 by 100 view is kept and centred on feature 1 at (15,20), giving -35..65 by
            // -30..70.
            AssertRect(-35, -30, 65, 70, ctrl.Transformation.GetDispRect());
            Assert.True(ctrl.IsFlashing);
            Assert.Equal(new[] { new KeyValuePair<VectorLayer, long>(parcels, 1) }, ctrl.FocusData);
            // Ex2 zooms to twice the feature's extent; only the last feature keeps the focus
            BaseMapOper.bridadorJumpToEx2(ctrl, parcels, 2, FocusDataType.Default, 1);
            // Feature 2 is 10 by 10, so doubling it gives 20 by 20 centred on (45,5): 35..55 by
            // -5..15.
            AssertRect(35, -5, 55, 15, ctrl.Transformation.GetDispRect());
            BaseMapOper.bridadorJumpToEx2(ctrl, wells, 1, FocusDataType.Default, 1);
            // The point has no extent, and the result stays 20 wide and is centred on (5,5).
            AssertRect(-5, -5, 15, 15, ctrl.Transformation.GetDispRect());
            Assert.Equal(new[] { new KeyValuePair<VectorLayer, long>(wells, 1) }, ctrl.FocusData);
        }

        [Fact]
        public void JumpRectIsPaddedSoTheFeatureFillsTheRate()
        {
            Rect rect = new Rect(0, 0, 10, 20);
            // Each side is padded by twice the width or height, so a 10 by 20 rectangle becomes 50
            // by 100, and 10 is 20% of 50.
            BaseMapOper.AdjustRectByRate(ref rect);
            Assert.Equal(-20, rect.XMin, 9);
            Assert.Equal(30, rect.XMax, 9);
            Assert.Equal(-40, rect.YMin, 9);
            Assert.Equal(60, rect.YMax, 9);
            // A rate of 0 leaves the rectangle unchanged, so XMin stays -20.
            BaseMapOper.AdjustRectByRate(ref rect, 0);
            Assert.Equal(-20, rect.XMin, 9);

            // a layer without data moves nothing
            MapControl ctrl = new MapControl();
            BaseMapOper.bridadorJumpTo(ctrl, new VectorLayer(VectorLayerType.Feature), 1, true);
            // A new control's display rectangle has an XMax of 800, so that value shows the jump
            // did not move the view.
            Assert.Equal(800, ctrl.Transformation.GetDispRect().XMax);
            Assert.False(ctrl.IsFlashing);
        }
    }
}
