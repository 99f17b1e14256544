// Stand-in for the SDK: namespace MapGIS.PluginEngine.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GISControl;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Config;
using MapGIS.GeoDataBase.Convert;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoMap;
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.RasAnalysis;

namespace MapGIS.PluginEngine
{
    public interface IApplication
    {
        IContentsView ActiveContentsView { get; }
        Document Document { get; }
        PluginContainer PluginContainer { get; }
        StateManager StateManager { get; }
        WorkSpaceEngine WorkSpaceEngine { get; }
    }

    public interface IContentsView
    {
        string Name { get; }
    }

    public interface IDockWindow
    {
    }

    public interface IMapContentsView : IContentsView
    {
        MapControl MapControl { get; }
    }

    public class StateEventArgs : EventArgs
    {
        public StateEventArgs() { }
    }

    public class PluginContainer
    {
        public Dictionary<string, IContentsView> ContentsViews { get; }
        public Dictionary<string, IDockWindow> DockWindows { get; }
        public void ActiveContentsView(IContentsView value) { throw new NotImplementedException(); }
        public void ActiveDockWindow(IDockWindow cDockWindowBase) { throw new NotImplementedException(); }
        public IContentsView CreateContentsView(string p1, string p2) { throw new NotImplementedException(); }
        public void SetContentsViewText(IContentsView contentView, string p2) { throw new NotImplementedException(); }
    }

    public class StateManager
    {
        public void OnStateChanged(object p1, StateEventArgs p2) { throw new NotImplementedException(); }
    }

    public class WorkSpaceEngine
    {
        public void LoadCustomWorkSpace(string strPath) { throw new NotImplementedException(); }
    }
}
