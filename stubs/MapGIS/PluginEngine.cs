// Stand-in for the SDK: namespace MapGIS.PluginEngine, the desktop host. GisApplication is the
// host a caller creates and hands in; it holds the open document, the plug-in container (contents
// views by key, dock windows, which of them is active), the state manager (counts notifications)
// and the workspace engine (keeps the workspace file loaded). Nothing is shown on screen.
using System;
using System.Collections.Generic;
using MapGIS.GISControl;
using MapGIS.GeoMap;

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

    /// <summary>
    /// 桌面宿主程序
    /// </summary>
    public class GisApplication : IApplication
    {
        public GisApplication()
        {
            Document = new Document();
            PluginContainer = new PluginContainer();
            StateManager = new StateManager();
            WorkSpaceEngine = new WorkSpaceEngine();
        }

        public IContentsView ActiveContentsView
        {
            get { return PluginContainer.CurrentContentsView; }
        }

        public Document Document { get; private set; }
        public PluginContainer PluginContainer { get; private set; }
        public StateManager StateManager { get; private set; }
        public WorkSpaceEngine WorkSpaceEngine { get; private set; }
    }

    /// <summary>
    /// 视图：名称即视图的标题
    /// </summary>
    public class ContentsView : IContentsView
    {
        public ContentsView(string strName)
        {
            Name = strName;
        }

        public string Name { get; internal set; }
    }

    /// <summary>
    /// 地图视图：带一个地图控件
    /// </summary>
    public class MapContentsView : ContentsView, IMapContentsView
    {
        public MapContentsView(string strName) : base(strName)
        {
            MapControl = new MapControl();
        }

        public MapControl MapControl { get; private set; }
    }

    public class DockWindow : IDockWindow
    {
        public DockWindow(string strName)
        {
            Name = strName;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// 插件容器：视图和停靠窗口，以及当前激活的视图和停靠窗口
    /// </summary>
    public class PluginContainer
    {
        /// <summary>
        /// 地图视图的类型名
        /// </summary>
        private const string MapViewType = "MapGIS.WorkSpace.Plugin.MapView";

        public PluginContainer()
        {
            ContentsViews = new Dictionary<string, IContentsView>();
            DockWindows = new Dictionary<string, IDockWindow>();
        }

        public Dictionary<string, IContentsView> ContentsViews { get; private set; }
        public Dictionary<string, IDockWindow> DockWindows { get; private set; }
        internal IContentsView CurrentContentsView { get; private set; }
        public IDockWindow CurrentDockWindow { get; private set; }

        /// <summary>
        /// 激活容器中的视图；不在容器中的视图不激活
        /// </summary>
        public void ActiveContentsView(IContentsView view)
        {
            if (ContentsViews.ContainsValue(view))
            {
                CurrentContentsView = view;
            }
        }

        public void ActiveDockWindow(IDockWindow dockWindow)
        {
            if (DockWindows.ContainsValue(dockWindow))
            {
                CurrentDockWindow = dockWindow;
            }
        }

        /// <summary>
        /// 按类型名建视图（地图视图或普通视图），以strKey登记并激活；strKey已有视图时返回它
        /// </summary>
        public IContentsView CreateContentsView(string strType, string strKey)
        {
            IContentsView view;
            if (!ContentsViews.TryGetValue(strKey, out view))
            {
                view = strType == MapViewType ? new MapContentsView(strKey) : new ContentsView(strKey);
                ContentsViews.Add(strKey, view);
            }
            CurrentContentsView = view;
            return view;
        }

        public void SetContentsViewText(IContentsView contentView, string strText)
        {
            (contentView as ContentsView).Name = strText;
        }
    }

    /// <summary>
    /// 状态管理：记下状态变化通知的次数
    /// </summary>
    public class StateManager
    {
        public int ChangeCount { get; private set; }

        public void OnStateChanged(object sender, StateEventArgs e)
        {
            ChangeCount++;
        }
    }

    /// <summary>
    /// 工作空间引擎：记下加载的自定义工作空间文件及其内容
    /// </summary>
    public class WorkSpaceEngine
    {
        public string CustomWorkSpacePath { get; private set; }
        public string CustomWorkSpaceText { get; private set; }

        public void LoadCustomWorkSpace(string strPath)
        {
            CustomWorkSpaceText = System.IO.File.ReadAllText(strPath);
            CustomWorkSpacePath = strPath;
        }
    }
}
