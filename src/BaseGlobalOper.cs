/*
 * Static helpers that find the running plugin application and, through it, the active map control,
 * map, document and document paths. Other helpers build on these to activate dock windows and
 * content views, open documents, show maps in views and look up layers by name. Most public
 * methods take an optional application and fall back to the plugin engine's one, returning null,
 * Unknown, 0 or false when there is none. Database details come from the server behind the map's
 * first suitable feature-class layer, or from a SysSet.ini searched beside the document and then
 * in the framework ini folder. Subject, HDF and MDB names are read from template\Subject.ini under
 * the main config path, and a version string is the only state kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Xml.Linq;

using MapGIS.GeoDataBase;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.GeoObjects.Geometry;

using MapGIS.PluginEngine;
using MapGIS.GISControl;

using Bridador.BaseOper;
using Bridador.BasePluginEngine;
namespace Bridador.BaseGisOper
{
    /// <summary>
    /// Every member is static; apart from the version string field, each call reads the current
    /// application, document and map afresh rather than caching them.
    /// </summary>
    public static class BaseGlobalOper
    {
        // 获取当前应用程序
        public static IApplication bridadorGetCurApplication()
        {
            // Returns whatever the plugin engine's static field holds at call time; callers in
            // this class treat null as no running application and stop early.
            return BridadorPluginEngine.m_app;
        }
        //  获取当前活动的地图控件
        public static MapControl bridadorGetCurMapCtrl( IApplication app  = null)
        {
            // Same fallback used across the class: a null argument means use the engine's
            // application, and if that is still null there is nothing to query.
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return null;
 
            // 活动的视图是地图视图
            if ((app.ActiveContentsView != null) &&  (app.ActiveContentsView is IMapContentsView))
            {
                MapControl mapCtrl = null;
                // Any exception while reading the active view's map control gives null here, and
                // the search through the other views below is not tried in that case.
                try
                {
                    IContentsView CurView = app.ActiveContentsView;
                    if (CurView is IMapContentsView)
                    {
                        mapCtrl = (app.ActiveContentsView as IMapContentsView).MapControl;
                    }
                    else
                    {
                        DebugTool.yDebugStr("获取地图视图失败!");
                    }
                }
                catch (System.Exception)
                {
                    return null;
                }

                return mapCtrl;
            }

            // 否则,就找第一个视图是地图视图
            foreach (IContentsView value  in app.PluginContainer.ContentsViews.Values)
            {
                // Takes the first map view met while enumerating the container's dictionary, which
                // need not be the view the user last looked at; with no map views the method
                // returns null.
                if ( value  is IMapContentsView)
                {
                    return (value as IMapContentsView).MapControl;
                }
            }
            // 如果没找到，就返回空
            return null;
        }
        // 激活地图展示工作空间 -- 很有必要
        public static void bridadorActiveWorkspace(IApplication app = null)
        {
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return ;

            IDockWindow cDockWindowBase = null;
            // The workspace dock window is looked up by its fixed plugin key; TryGetValue leaves
            // the variable null when that key is absent, so the method returns without activating
            // anything.
            app.PluginContainer.DockWindows.TryGetValue("MapGIS.WorkSpace.Plugin.DwWorkSpace", out cDockWindowBase);
            if (cDockWindowBase == null) return;

            app.PluginContainer.ActiveDockWindow(cDockWindowBase);
        }
        // 激活当前地图视图
        public static void bridadorActiveCurMapView(IApplication app = null)
        {
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return;

            // The loop does not break, so each map view is passed to ActiveContentsView in turn;
            // with several map views the last one enumerated is activated last.
            foreach (IContentsView value in app.PluginContainer.ContentsViews.Values)
            {
                if (value is IMapContentsView)
                {
                    app.PluginContainer.ActiveContentsView(value);
                }
            }
        }
        // 只激活一个名字的窗口或视图
        public static void bridadorActiveDockWindow(string strName, IApplication app = null)
        {
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return;

            IDockWindow cDockWindowBase = null;
            // Matching is by the exact dictionary key; an unknown name is ignored without error.
            app.PluginContainer.DockWindows.TryGetValue(strName, out cDockWindowBase);
            if (cDockWindowBase != null)
            {
                app.PluginContainer.ActiveDockWindow(cDockWindowBase);
            }
        }
        public static void bridadorActiveContentsView(string strName, IApplication app = null)
        {
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return;

            // Matches on each view's Name property rather than the dictionary key, and like
            // bridadorActiveCurMapView it keeps going, so views sharing a name are all activated
            // in turn.
            foreach (IContentsView value in app.PluginContainer.ContentsViews.Values)
            {
                if (value.Name == strName)
                {
                    app.PluginContainer.ActiveContentsView(value);
                }
            }
        }
       //  获取当前地图的投影信息 
        public static SRefData bridadorGetCurSRefData()
        {
            // Starts from a new SRefData so the caller receives an object even when there is no
            // current map or the map has no SRSInfo.
            SRefData tagData = new SRefData();

            Map map = bridadorGetCurMap(null);
            if (map != null)
            {
                // With projection transform switched on, the reference from GetProjTrans is
                // returned in place of the map's own SRSInfo.
                if (map.IsProjTrans)
                {
                    tagData = map.GetProjTrans();
                }
                else
                {
                    if (map.SRSInfo != null)
                        tagData = map.SRSInfo;
                }
            }
            return tagData;
        }

        // 获取当前活动地图
        public static Map bridadorGetCurMap( IApplication app = null)
        {
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return null;

            // The active map of the map view found by bridadorGetCurMapCtrl wins; only when no map
            // view exists does the code fall back to the first map stored in the document.
            MapControl curMapCtrl = bridadorGetCurMapCtrl(app);
            if (curMapCtrl == null)
            {
                Document doc = bridadorGetCurDocumet(app);
                if (doc != null)
                {
                    Maps maps = doc.GetMaps();
                    if (maps != null)
                    {
                        try
                        {
                            // Any exception thrown by GetMap(0) is turned into a null result.
                            return maps.GetMap(0);
                        }
                        catch
                        {
                            return null;
                        }
                    }
                    else if (maps == null)
                    {
                        return null;
                    }
                }
                else if (doc == null)
                {
                    return null;
                }
            }

            // Reached only with a non-null map control, because every branch of the fallback above
            // returns.
            return curMapCtrl.ActiveMap;
        }
        // 获取当前文档的地图集
        public static Maps bridadorGetCurMaps(IApplication app)
        {
            // Although app has no default value here, passing null still falls back to the
            // engine's application.
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return null;

            Document doc = bridadorGetCurDocumet(app);
            if (doc != null)
            {
                return doc.GetMaps();
            }
            else
                return null;
        }
        // 获取当前的文档
        public static Document bridadorGetCurDocumet(IApplication app  = null)
        {
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return null;

            // The application's Document is returned as is.
            return app.Document;
        }
        //  获取当前文档的路径
        public static String bridadorGetCurDocumetFilePath( IApplication app  = null)
        {
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return null;

           Document doc = bridadorGetCurDocumet(app);
            if (doc == null)  return null;

            // The full file path of the document, including its file name.
            return doc.GetFilePath();
        }
        // 获取当前文档路径--获取文档所在的文件
        public static String bridadorGetCurDocumetPath( IApplication app  = null)
        {
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return null;

            Document doc = bridadorGetCurDocumet(app);
            if (doc == null) return null;

            String strPath = doc.GetFilePath();
            if (string.IsNullOrEmpty(strPath)) return null;

            // Cuts at the last backslash and drops it, so a document at "C:\a\b.mapx" yields
            // "C:\a" with no trailing separator.
            return  strPath.Substring (0, strPath.LastIndexOf ('\\'));// 只获取 path 路径
        }
        // 获取当前文档的History 路径
        public static string bridadorGetCurHistoryPath(IApplication app = null)
        {
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return null;



            // A User_Path environment variable takes precedence and is returned unchanged; only
            // when it is unset or empty is a History folder under the document folder used.
            string strHisPath = System.Environment.GetEnvironmentVariable("User_Path");
            if (string.IsNullOrEmpty(strHisPath))
            {
                string strUserPath = bridadorGetCurDocumetPath(app);
                if (string.IsNullOrWhiteSpace(strUserPath)) return null;

                // For a document folder "C:\a" this gives "C:\a\History"; whether that folder
                // exists is not checked.
                strUserPath = strUserPath + "\\History";
                strHisPath = strUserPath;
            }
            return strHisPath;
        }
        // 获取当前文档的 数据库连接类型
        public static ConnectType bridadorGetCurMapDbType(IApplication app = null)
        {
            // Unknown is what the caller gets when there is no application, no map, or no layer
            // leads to a server.
            ConnectType dbType = ConnectType.Unknown;
            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return dbType;

            Map map = bridadorGetCurMap(app);
            if (map == null) return dbType;

            // 获取当前的所有 地图图层
            List<MapLayer> lyList = new List<MapLayer>();
            // bridadorMapGetAllLayer fills the list passed by ref with the map's layers.
            BaseMapOper.bridadorMapGetAllLayer(map, ref lyList);
            if (lyList == null) return dbType;

            int nLayerCount = lyList.Count;
            // The first layer whose data is a feature class with a database and server decides the
            // result; layers holding other data kinds fail the SFeatureCls cast and are skipped.
            for (int i = 0; i < nLayerCount; i++)
            {
                // 获取当前地图的 要素类
                SFeatureCls curSfCls = null;
                curSfCls = lyList[i].GetData() as SFeatureCls;
                if (curSfCls == null) continue;


                DataBase dBase = curSfCls.GDataBase;
                if (dBase == null) continue;

                Server server = dBase.Server;
                if (server == null) continue;

                dbType = server.ConnectType;
                break;
            }

            return dbType;
        }

        //  获取当前打开文档的地图的服务器的连接信息
        public static short bridadorGetCurMapDbInfo(IApplication app, ref string strSvrName, ref string strUser, ref string strPsw,
                                               ref string strDNSName, ref string strIpAdd, ref string strConnectString)
        {
            // All out strings are reset first so that every early return of 0 leaves them empty
            // rather than holding stale caller values.
            strSvrName = "";
            strUser = "";
            strPsw = "";
            strDNSName = "";
            strIpAdd = "";
            strConnectString = "";

            if (app == null) app = bridadorGetCurApplication();
            if (app == null) return 0;

            Map map = bridadorGetCurMap(app);
            if (map == null) return 0;


            // 获取当前的所有 地图图层
            List<MapLayer> lyList = new List<MapLayer>();
            BaseMapOper.bridadorMapGetAllLayer(map, ref lyList);
            if (lyList == null) return 0;

            int nLayerCount = lyList.Count;
            for (int i = 0; i < nLayerCount; i++)
            {
                // 获取当前地图的 要素类
                SFeatureCls curSfCls = null;
                curSfCls = lyList[i].GetData() as SFeatureCls;
                if (curSfCls == null) continue;


                DataBase dBase = curSfCls.GDataBase;
                if (dBase == null) continue;

                Server server = dBase.Server;
                if (server == null) continue;

                strSvrName = server.SvrName;
                // bridadorGetSvrHost derives the IP address and DNS name from the server name and
                // writes them into the corresponding ref parameters.
                BaseDbOper.bridadorGetSvrHost(strSvrName, out strIpAdd, out strDNSName);

                // LogIn is read as a pair here, index 0 used as the user and index 1 as the
                // password.
                strUser = server.LogIn[0];
                strPsw = server.LogIn[1];


                ConnectType dbType = server.ConnectType;
                // For Oracle the OLE DB data source is the DNS name resolved above.
                if (dbType == ConnectType.Oracle)
                {
                    // OleDB连接字符串
                    strConnectString = string.Format("Provider=OraOLEDB.Oracle.1;Password={0};Persist Security Info=True;User ID={1};Data Source={2}",
                                                                                    strPsw, strUser, strDNSName);
                }
                else if (dbType == ConnectType.SQLServer)
                {
                    // For SQL Server the DNS output is overwritten with the user name, the user
                    // also serves as the initial catalog, and the data source is the IP address.
                    strDNSName = strUser;
                    strConnectString = string.Format("Provider=SQLOLEDB.1;Password={0};Persist Security Info=True;User ID={1};Initial Catalog={1};Data Source={2}",
                    		strPsw,strUser, strIpAdd);
                }
                else continue;


                // Returns 1 at the first layer whose server is one of these two types; layers with
                // any other connect type fall to the continue above, and 0 means no layer
                // qualified.
                return 1;
            }


            return 0;
        }
        // 获取系统的OLE DB数据库连接,注意：有可能找不到SysSet.INI文件

        public static string bridadorGetCurConnectionStr(IApplication app)
        {

            // The app argument is passed through, so null still falls back to the engine's
            // application inside bridadorGetCurDocumet.
            Document doc = bridadorGetCurDocumet(app);
            string strDocPath = "";
            if (doc != null)
            {
                strDocPath = doc.GetFilePath();
            }

            string strIniPath = "";

            // With no document, or a document whose path is empty or blank, the framework ini
            // folder is the only place searched.
            if (string.IsNullOrWhiteSpace(strDocPath))
            {
                strIniPath = System.IO.Path.Combine(BaseOperate.GetFrameIniPath(), "SysSet.ini");
                return BaseDb.acGetSysDBConnectString(strIniPath);
            }
            else
            {
                // Remove keeps everything up to and including the last backslash, so "C:\a\b.mapx"
                // becomes "C:\a\" and then "C:\a\SysSet.ini".
                strIniPath = strDocPath.Remove(strDocPath.LastIndexOf('\\') + 1);
                strIniPath += "SysSet.ini";
                if (!System.IO.File.Exists(strIniPath))
                {
                    // The framework copy is used without checking that it exists; what happens on
                    // a missing file is left to acGetSysDBConnectString.
                    strIniPath = System.IO.Path.Combine(BaseOperate.GetFrameIniPath(), "SysSet.ini");
                    return BaseDb.acGetSysDBConnectString(strIniPath);
                }
                else
                {
                    return BaseDb.acGetSysDBConnectString(strIniPath);
                }
            }

        }

        // 获取系统的OLE DB数据库连接,注意：有可能找不到SysSet.INI文件
        public static DsnInfo bridadorGetCurConnectionDsnInfo(IApplication app)
        {

            // Same path resolution as bridadorGetCurConnectionStr, but the ini is parsed into a
            // DsnInfo instead of a connection string.
            Document doc = bridadorGetCurDocumet(app);
            string strDocPath = "";
            if (doc != null)
            {
                strDocPath = doc.GetFilePath();
            }

            string strIniPath = "";
            if (string.IsNullOrWhiteSpace(strDocPath))
            {
                strIniPath = System.IO.Path.Combine(BaseOperate.GetFrameIniPath(), "SysSet.ini");
                return BaseDb.acGetSysDBConnectDsnInfo(strIniPath);
            }
            else
            {
                // Uses the same lookup order as bridadorGetCurConnectionStr: first the document
                // folder, then the framework ini folder.
                strIniPath = strDocPath.Remove(strDocPath.LastIndexOf('\\') + 1);
                strIniPath += "SysSet.ini";
                if (!System.IO.File.Exists(strIniPath))
                {
                    strIniPath = System.IO.Path.Combine(BaseOperate.GetFrameIniPath(), "SysSet.ini");
                    return BaseDb.acGetSysDBConnectDsnInfo(strIniPath);
                }
                else
                {
                    return BaseDb.acGetSysDBConnectDsnInfo(strIniPath);
                }
            }

        }

        public static string bridadorGetCurConnectionType(IApplication app)
        {
            // The provider is inferred from the connection string read from SysSet.ini, not from
            // the layers of the current map.
            string strConnectString = bridadorGetCurConnectionStr(app);
            // Checks run in the order shown using plain substring tests; a null or empty string,
            // or one naming none of the listed providers, ends in a null return.
            if (!string.IsNullOrEmpty(strConnectString))
            {
                //1.oracle的 Provider=OraOLEDB.Oracle.1
                // 2 sql的Provider = SQLOLEDB.1
                // 3 access的Provider = Microsoft.Jet.OLEDB.4.0
                if (strConnectString.Contains("Provider=OraOLEDB.Oracle.1"))
                {
                    return "ORACLE";
                }
                else if (strConnectString.Contains( "Provider=SQLOLEDB.1"))
                {
                    return "SQL SERVER";
                }
                else if(   strConnectString.Contains( "Provider=Microsoft.Jet.OLEDB.4.0")
                         || strConnectString.Contains("Provider=Microsoft.ACE.OLEDB.12.0"))
                {
                    // Both the Jet 4.0 and ACE 12.0 providers are reported under the same ACCESS
                    // label.
                    return "ACCESS";
                }

            }

            return null;

        }

        /// <summary>
        /// 获取系统的学科
        /// </summary>
        /// <returns></returns>
        public static string bridadorGetCurSystemSubject()
        {
            // Reads key Current of section Subject; when the key is missing the literal default
            // "NoSubject" comes back, with 255 passed as the buffer size.
            string iniPath = BaseOperate.GetMainConfigPath() + "\\template\\Subject.ini";
            StringBuilder builder = new StringBuilder(255);
            BaseOperate.GetPrivateProfileString("Subject", "Current", "NoSubject", builder, 255, iniPath);
            string currentSubject = builder.ToString();
            return currentSubject;
        }

        /// <summary>
        /// 获取系统的hdf名称
        /// </summary>
        /// <param name="strSubject"></param>
        /// <returns></returns>
        public static string bridadorGetCurSystemHdfName(string strSubject = null)
        {
            string iniPath = BaseOperate.GetMainConfigPath() + "\\template\\Subject.ini";
            // Only when no subject is given is the current one read from the Subject section, as
            // bridadorGetCurSystemSubject does.
            if (string.IsNullOrEmpty(strSubject))
            {
                StringBuilder builder = new StringBuilder(255);
                BaseOperate.GetPrivateProfileString("Subject", "Current", "NoSubject", builder, 255, iniPath);
                strSubject = builder.ToString();
            }
            StringBuilder builder2 = new StringBuilder(255);
            // The subject name is used as the section name; if that section has no hdf key the
            // result is the literal "hdf".
            BaseOperate.GetPrivateProfileString(strSubject, "hdf", "hdf", builder2, 255, iniPath);
            string hdfName = builder2.ToString();
            return hdfName;
        }

        /// <summary>
        /// A given strSubSN maps to Template\&lt;strSubSN&gt;.HDF under the main config path;
        /// otherwise the default HDF from Subject.ini is used.
        /// </summary>
        public static string bridadorGetCurSystemHdfFilePath(string strSubSN = null, bool isChooseDefualt = false)
        {
            string strPath = "";
            if (!string.IsNullOrEmpty(strSubSN))
            {
                strPath = System.IO.Path.Combine(BaseOperate.GetMainConfigPath(), "Template");
                strPath = System.IO.Path.Combine(strPath, strSubSN) + ".HDF";
            }
            else
            {
                strPath = GetDefualtHDf();
            }

            // The existence check and fallback happen only when isChooseDefualt is true; without
            // it a missing path is still returned, and the default path itself is never checked.
            if (isChooseDefualt)
            {
                if (!System.IO.File.Exists(strPath))
                {
                    strPath = GetDefualtHDf();
                }
            }

            return strPath;
        }
        /// <summary>
        /// Combines the current subject and its hdf key; for subject "A" whose hdf key is "B", the
        /// result is the main config path plus "\template\B.hdf".
        /// </summary>
        private static string GetDefualtHDf()
        {
            string iniPath = BaseOperate.GetMainConfigPath() + "\\template\\Subject.ini";
            string filePath = null;
            StringBuilder builder = new StringBuilder(255);
            BaseOperate.GetPrivateProfileString("Subject", "Current", "NoSubject", builder, 255, iniPath);
            string currentSubject = builder.ToString();
            StringBuilder builder2 = new StringBuilder(255);
            BaseOperate.GetPrivateProfileString(currentSubject, "hdf", "hdf", builder2, 255, iniPath);
            string hdfName = builder2.ToString();
            filePath = BaseOperate.GetMainConfigPath() + "\\template\\" + hdfName + ".hdf";
            return filePath;
        }
        /// <summary>
        /// 获取系统的Mdb名称
        /// </summary>
        /// <returns></returns>
        public static string bridadorGetCurSystemMdbName()
        {
            // Same two-step lookup as the HDF name, reading key mdb with "mdb" as the default
            // value.
            string iniPath = BaseOperate.GetMainConfigPath() + "\\template\\Subject.ini";
            StringBuilder builder = new StringBuilder(255);
            BaseOperate.GetPrivateProfileString("Subject", "Current", "NoSubject", builder, 255, iniPath);
            string currentSubject = builder.ToString();
            StringBuilder builder2 = new StringBuilder(255);
            BaseOperate.GetPrivateProfileString(currentSubject, "mdb", "mdb", builder2, 255, iniPath);
            string mdbName = builder2.ToString();
            return mdbName;
        }

        /// <summary>
        /// 获取系统当前mdb文件名称
        /// </summary>
        /// <returns></returns>
        public static string bridadorGetCurSystemMdbFilePath()
        {
            // Repeats bridadorGetCurSystemMdbName and appends the name to the template folder with
            // a ".mdb" extension; the file's existence is not checked.
            string iniPath = BaseOperate.GetMainConfigPath() + "\\template\\Subject.ini";
            StringBuilder builder = new StringBuilder(255);
            BaseOperate.GetPrivateProfileString("Subject", "Current", "NoSubject", builder, 255, iniPath);
            string currentSubject = builder.ToString();
            StringBuilder builder2 = new StringBuilder(255);
            BaseOperate.GetPrivateProfileString(currentSubject, "mdb", "mdb", builder2, 255, iniPath);
            string mdbName = builder2.ToString();
            return BaseOperate.GetMainConfigPath() + "\\template\\" + mdbName + ".mdb";
        }

        /// <summary>
        /// 打开Mapgis文档
        /// </summary>
        /// <param name="strPath">文档路径</param>
        /// <returns></returns>
        public static void BridadorOpenMapDocument(string strPath)
        {
            // Does nothing when there is no running application.
            IApplication app = BaseGlobalOper.bridadorGetCurApplication();
            if (app != null)
            {
                // The current document's dirty flag is cleared and it is closed with false before
                // strPath is opened into the same Document object.
                app.Document.ClearDirty();
                app.Document.Close(false);
                app.Document.Open(strPath);
                // Shows the first map of the opened document, when it holds one.
                if (app.Document.GetMaps().Count > 0)
                {
                    BaseGlobalOper.bridadorPreViewMap(app.Document.GetMaps().GetMap(0));
                }
            }
        }


        // 创建地图窗口 同时 将地图窗口放置到当前的插件容器中
        public static void bridadorPreViewMap(Map map)
        {
            // Views are keyed by the map handle plus "$MapView", so this method creates at most
            // one view per map and later calls reuse it.
            IContentsView contentView = null;
            IApplication app = BaseGlobalOper.bridadorGetCurApplication();
            app.PluginContainer.ContentsViews.TryGetValue(map.Handle.ToString()+"$MapView", out contentView);

            if (contentView == null)
            {
                // A new view of the workspace MapView plugin type is created, captioned with the
                // map name and bound to the map.
                contentView = app.PluginContainer.CreateContentsView("MapGIS.WorkSpace.Plugin.MapView", map.Handle.ToString() + "$MapView");
                if (contentView != null && contentView is IMapContentsView)
                {
                    IMapContentsView mapContentsView = contentView as IMapContentsView;
                    app.PluginContainer.SetContentsViewText(contentView, map.Name);
                    mapContentsView.MapControl.ActiveMap = map;

                    // The display rectangle is set only when the view range has positive width and
                    // height; x is reused for the height inside the condition, and a null range
                    // leaves x at 0 so the height test is never reached.
                    double x = 0.0;
                    Rect ViewRange = map.GetViewRange();
                    if (ViewRange != null)
                    {
                        x = ViewRange.XMax - ViewRange.XMin;
                    }
                    if ((x.CompareTo(0.0) > 0) && ((x = ViewRange.YMax - ViewRange.YMin).CompareTo(0.0) > 0))
                    {
                        mapContentsView.MapControl.Transformation.SetDispRect(ViewRange);
                    }
                    mapContentsView.MapControl.Refresh();
                    // Raises a state change with empty arguments once the new view is bound and
                    // refreshed.
                    app.StateManager.OnStateChanged(null, new StateEventArgs());
                }
            }
            else
            {
                // An existing view is activated and its map control's Restore is called instead of
                // rebuilding the view.
                IMapContentsView activeMapContentView = contentView as IMapContentsView;
                if (activeMapContentView != null)
                {
                    app.PluginContainer.ActiveContentsView(activeMapContentView);
                    activeMapContentView.MapControl.Restore();
                }
            }

        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        public static bool BridadorInitView()
        {


            // Returns false only when there is no current document.
            MapGIS.GeoMap.Document doc = BaseGlobalOper.bridadorGetCurDocumet();
            if (doc != null)
            {
                MapGIS.GeoMap.Map m = new MapGIS.GeoMap.Map();

                m.Description = "地图";
                m.Name       = "地图";

                // Every map already in the document is removed, and one new empty map is appended
                // and shown in its own view.
                doc.GetMaps().Clear();

                doc.GetMaps().Append(m);

                BaseGlobalOper.bridadorPreViewMap(m);

                return true;
            }
            return false;
        }
        /// <summary>
        /// 加载样式
        /// </summary>
        /// <returns></returns>
        public static bool LoadStyle(string strName)
        {

            IApplication app = BaseGlobalOper.bridadorGetCurApplication();
            if (app == null) return false;

            // strName is resolved against the folder of the executing assembly; a missing file is
            // skipped silently and true is still returned, so false means only that there is no
            // application.
            String strPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), strName);
            if (System.IO.File.Exists(strPath))
            {
                app.WorkSpaceEngine.LoadCustomWorkSpace(strPath);
            }
            return true;
        }

       
        /// <summary>
        /// Looks up a feature class by layer name in the current map, returning null when there is
        /// no map.
        /// </summary>
        public static SFeatureCls bridadorMapCurGetSfcls(string strLyName)
        {
            Map map = BaseGlobalOper.bridadorGetCurMap();
            if (map != null)
            {
                // These lookups pass true as the third argument, which is the same flag the
                // single-argument bridadorMapCurGetLayer overload passes as bGetCurTJ.
                return BaseMapOper.bridadorMapGetsfcls(map, strLyName, true);
            }
            return null;
        }
        /// <summary>
        /// Annotation-class counterpart of bridadorMapCurGetSfcls, with the same null result when
        /// there is no map.
        /// </summary>
        public static AnnotationCls bridadorMapCurGetAnnocls(string strLyName)
        {
            Map map = BaseGlobalOper.bridadorGetCurMap();
            if (map != null)
            {
                return BaseMapOper.bridadorMapGetAnnocls(map, strLyName, true);
            }
            return null;
        }
        /// <summary>
        /// Object-class counterpart of bridadorMapCurGetSfcls, with the same null result when there
        /// is no map.
        /// </summary>
        public static ObjectCls bridadorMapCurGetObjcls(string strLyName)
        {
            Map map = BaseGlobalOper.bridadorGetCurMap();
            if (map != null)
            {
               return BaseMapOper.bridadorMapGetObjcls(map, strLyName, true);
            }
            return null;
        }

        //8.获取指定名称的图层
        public static MapLayer bridadorMapCurGetLayer(string strLyName,bool bGetCurTJ)
        {
            Map map = BaseGlobalOper.bridadorGetCurMap();
            if (map != null)
            {
                // bGetCurTJ is passed through unchanged to bridadorMapGetLayer.
                return BaseMapOper.bridadorMapGetLayer(map, strLyName, bGetCurTJ);
            }
            return null;
        }
        public static MapLayer bridadorMapCurGetLayer(string strLyName)
        {
            // Convenience overload that always passes true for bGetCurTJ.
            return bridadorMapCurGetLayer(strLyName, true);
        }
        //9.获取指定名称的专题图
        public static GroupLayer bridadorMapCurGetGroupLayer(string strGlyName)
        {
            Map map = BaseGlobalOper.bridadorGetCurMap();
            if (map != null)
            {
                // Unlike the layer lookups, this call takes no extra flag, only the map and the
                // group layer name.
                return BaseMapOper.bridadorMapGetGroupLayer(map, strGlyName);
            }
            return null;
        }

        //获取指定类型的当前活动图层(点、线、区)
        public static MapLayer bridadorMapGetCurActiveLayer(GeomType geoType)
        {
            Map map = BaseGlobalOper.bridadorGetCurMap();
            if (map != null)
            {
                // The choice of active layer for the given geometry type is left to
                // bridadorMapGetActiveLayer; null means no current map.
                return  BaseMapOper.bridadorMapGetActiveLayer(map, geoType);
            }
            return null;
        }
        /// <summary>
        /// Holds whatever was last passed to BridadorSetSysVersion. It stays empty until that call
        /// is made.
        /// </summary>
        private static string m_strSysVersion = "";
        /// <summary>
        /// Overwrites the stored version with the argument as given, null included, and later calls
        /// replace it again.
        /// </summary>
        public static void BridadorSetSysVersion(string strSysVersion)
        {
            m_strSysVersion = strSysVersion;
        }
        public static string BridadorGetSysVersion()
        {
            // Returns the empty string until BridadorSetSysVersion has been called.
            return m_strSysVersion;
        }
    }
}
