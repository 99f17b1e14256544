/*
 * Wraps the MapGIS geodatabase API with static helpers for three jobs: building a provider
 * connection string from a server's stored login and configured address, attaching, creating and
 * detaching local HDF geodatabases, and listing the classes, feature datasets and raster catalogs
 * inside a database. Connection data flows from a DataBase to its Server, then to the login lookup
 * by handle and to the SvcConfig entry whose name matches the server. The lifecycle methods each
 * open their own connection to the local server by name, do their work and, on most success paths,
 * disconnect again. The listing methods share one convention: a dataset ID of -1 means every
 * feature dataset followed by the root, ID 0, handled by calling the same method once per ID and
 * merging the results.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Config;
using MapGIS.GeoDataBase.GeoRaster;

using Bridador.BaseOper;
using BridadorBaseClrCls;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// Has no fields; each method works only from its arguments and the library, so the methods can
    /// be called in any order.
    /// </summary>
    public static class BaseDbOper
    {
        /// <summary>
        /// 从服务器配置文件中读取某一服务器的相关参数
        /// </summary>
        /// <param name="strSvrName"></param>
        /// <param name="strHost"></param>
        /// <param name="strServer"></param>
        /// <returns></returns>
        public static bool bridadorGetSvrHost(string strSvrName, out string strHost, out string strServer)
        {
            // Both outputs are set to null first because out parameters must be assigned on every
            // path, including the early return for an empty name.
            strServer = null;
            strHost = null;
            if (string.IsNullOrEmpty(strSvrName))
            {
                return false;
            }
            // Linear scan over the configured service entries; the first entry whose name matches
            // wins, so later entries with the same name are never reached.
            int svrCnt = SvcConfig.Count;
            int i;
            for (i = 0; i < svrCnt; i++)
            {
                SvcInfo si = SvcConfig.Get(i);
                // The third argument makes the comparison ignore case, so a requested "Local"
                // matches a configured "LOCAL".
                if (string.Compare(si.Name, strSvrName, true) == 0)
                {
                    // The DNS name goes to strServer and the IP address to strHost; a caller that
                    // passes its database-name variable as strServer receives the DNS name there.
                    strServer = si.DNSName;
                    strHost = si.IpAdd;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 从数据库中获取连接参数
        /// </summary>
        /// <param name="strSvr"></param>
        /// <param name="strSvrName"></param>
        /// <param name="ConnectType"></param>
        /// <param name="strUser"></param>
        /// <param name="strPsw"></param>
        /// <param name="strHost"></param>
        /// <returns></returns>
        public static bool bridadorGetConnetionInfo(DataBase db, ref ConnectType ConnectType, ref string strUser,
            ref string strPsw, ref string strHost, ref string strDbName)
        {
            // Thin adapter that resolves the database's owning server and defers to the Server
            // overload, returning false if the database or its server is missing.
            if (db == null)
                return false;
            Server svr = db.Server;
            if (svr == null)
                return false;
            if (!bridadorGetConnetionInfo(svr, ref ConnectType, ref strUser, ref strPsw, ref strHost, ref strDbName))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 从数据库中获取连接参数
        /// </summary>
        /// <param name="strSvr"></param>
        /// <param name="strSvrName"></param>
        /// <param name="ConnectType"></param>
        /// <param name="strUser"></param>
        /// <param name="strPsw"></param>
        /// <param name="strHost"></param>
        /// <returns></returns>
        public static bool bridadorGetConnetionInfo(Server svr, ref ConnectType ConnectType, ref string strUser,
            ref string strPsw, ref string strHost, ref string strDbName)
        {
            if (svr == null)
                return false;
            // The login lookup is keyed by the server handle; whatever CommFun.GetLogInfo writes
            // into strUser and strPsw is the only source of those two values here.
            string strHandle = svr.Handle;
            CommFun.GetLogInfo(strHandle, ref strUser, ref strPsw);
            // The connect type, user and password are filled before the host lookup, so they keep
            // their values even when the method returns false because no config entry matches.
            ConnectType = svr.ConnectType;
            string strSvrName = svr.SvrName;
            // strDbName receives the matching config entry's DNS name and strHost its IP address;
            // when nothing matches, both are null after the call.
            if (bridadorGetSvrHost(strSvrName, out strHost, out strDbName))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 组织出一个数据库连接的字符串命令
        /// </summary>
        /// <param name="strSvrName"></param>
        /// <param name="strUser"></param>
        /// <param name="strPsw"></param>
        /// <returns></returns>
        public static string bridadorGetConnetionStr(DataBase db)
        {
            // Returns null for a missing database or server, otherwise exactly what the Server
            // overload builds.
            if (db == null)
                return null;
            if (db.Server == null)
                return null;
            return bridadorGetConnetionStr(db.Server);
        }
        /// <summary>
        /// 组织出一个数据库连接的字符串命令
        /// </summary>
        /// <param name="strSvrName"></param>
        /// <param name="strUser"></param>
        /// <param name="strPsw"></param>
        /// <returns></returns>
        public static string bridadorGetConnetionStr(Server svr)
        {
            if (svr == null)
                return null;
            // A cast of -1 serves as a starting value that matches no branch below;
            // bridadorGetConnetionInfo overwrites it with the server's own connect type before any
            // branch is tested.
            ConnectType ctype = (ConnectType)(-1);
            string strUser = null;
            string strPsw = null;
            string strHost = null;
            string strDbName = null;
            // A failed lookup, such as a server name with no config entry, yields null rather than
            // a partly filled string.
            if (!bridadorGetConnetionInfo(svr, ref ctype, ref strUser, ref strPsw, ref strHost, ref strDbName))
            {
                return null;
            }
            // Stays null for any connect type other than the three handled below, and for a
            // Postgre address that does not parse.
            string strConnect = null;
            if (ctype == ConnectType.Sql)
            {
                // DBFileInfo describes the server's address for SQL Server and Oracle, so the Data
                // Source here is the DNS name returned by bridadorGetSvrHost, not the IP host.
                strConnect = string.Format("Provider=SQLOLEDB.1;Password={0};Persist Security Info=True;User ID={1};Data Source={2}",
                    strPsw, strUser, strDbName);
            }
            else if (ctype == ConnectType.Oracle)
            {
                // Same layout as the Sql branch; only the provider differs, and the Data Source is
                // again the configured DNS name.
                strConnect = string.Format("Provider=OraOLEDB.Oracle.1;Password={0};Persist Security Info=True;User ID={1};Data Source={2}",
                    strPsw, strUser, strDbName);

            }
            else if (ctype == ConnectType.Postgre)
            {
                string strServer = null;
                string strPort = null;
                string strDatabase = null;
                // The configured name is expected as host:port/database. Example:
                // "gishost:5432/gdb" splits on '/' into "gishost:5432" and "gdb", then on ':' into
                // "gishost" and "5432", giving Server=gishost;Port=5432;...;Database=gdb;.
                string[] strs = strDbName.Split('/');
                // Exactly one '/' and one ':' are required; an address without a port, or with
                // extra separators, leaves strConnect null.
                if (strs.Length == 2)
                {
                    strDatabase = strs[1];
                    string[] strs1 = strs[0].Split(':');
                    if (strs1.Length == 2)
                    {
                        strServer = strs1[0];
                        strPort = strs1[1];
                        strConnect = string.Format("Server={0};Port={1};UserID = {2};Password = {3};Database={4};", strServer, strPort, strUser, strPsw, strDatabase);
                    }
                }

            }
            return strConnect;
        }
        /// <summary>
        /// 工具快速包装函数,用于创建新的Gdb数据库
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="strGdbName"></param>
        /// <param name="iInitSize"></param>
        /// <param name="iExtendSize"></param>
        /// <returns></returns>
        public static int bridadorCreateGdb(string strPath, string strGdbName, UInt32 initSize = 20, UInt32 extendSize = 2)
        {
            // 0 is returned when the local server cannot be reached; otherwise the result of
            // CreateGDB is passed back unchanged.
            int nReVal = 0;
            Server svr = new Server();
            if (!svr.Connect("MapGisLocal", null, null))
            {
                return nReVal;// 服务器连接失败
            }
            string strHdfFile = "";
            // A path ending in ".hdf" in any letter case is taken as the full file name, and
            // strGdbName is then only the database name. Substring needs the path to be at least
            // four characters long.
            if (strPath.Substring(strPath.Length - 4).ToLower() == ".hdf")
            {
                strHdfFile = strPath;
            }
            else
            {
                // Otherwise the path is treated as a folder: "D:\gdb" with name "roads" becomes
                // "D:\gdb\roads.hdf", and a trailing backslash is not doubled.
                if (strPath.Substring(strPath.Length - 1) == "\\")
                {
                    strHdfFile = strPath + strGdbName + ".hdf";
                }
                else
                {
                    strHdfFile = strPath + "\\" + strGdbName + ".hdf";
                }
            }
            // A single data file of initial size initSize that grows in steps of extendSize with
            // unit FileExtendByM; with the defaults those values are 20 and 2. MaxFileSize is
            // passed as 0.
            DBFileInfo dbFileInfo = new DBFileInfo
            {
                InitSize = initSize,
                FilePath = strHdfFile,
                ExtendInfo = new FileExtendInfo
                {
                    IsExtendable = true,
                    ExtendMode = FileExtendMode.FileExtendBySize,
                    ExtendSize = extendSize,
                    ExtendUnit = FileExtendUnit.FileExtendByM,
                    MaxFileSize = 0
                }
            };
            List<DBFileInfo> lstDbFileInfos = new List<DBFileInfo>();
            lstDbFileInfos.Add(dbFileInfo);
            // The file list holds one entry, so the new database is made of exactly this HDF file.
            var gdbParams = new GDBCreateParam()
            {
                GDBName = strGdbName,
                DataFileInfos = lstDbFileInfos
            };
            nReVal = svr.CreateGDB(gdbParams, null);

            // The connection is closed whether or not creation succeeded.
            svr.DisConnect();
            return nReVal;
        }
        /// <summary>
        /// 附加hdf数据库，没有数据库则创建
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="strGdbName"></param>
        /// <param name="initSize"></param>
        /// <param name="extendSize"></param>
        /// <returns>成功返回一个大于0的int数，失败返回0</returns>
        public static int AttatchOrCreatGdb(string strPath, string strGdbName, UInt32 initSize = 20, UInt32 extendSize = 2, bool bDeleteInvalid = true)
        {
            // An empty path returns 0 before any name handling, so strPath is non-empty from here
            // on.
            if (string.IsNullOrEmpty(strPath))
                return 0;
            if (string.IsNullOrEmpty(strGdbName))
            {
                // An empty name is derived from the file name without folder and extension: in
                // "D:\data\roads.hdf" the last '\' is at 7 and the last '.' at 13, so Substring(8,
                // 5) gives "roads". The path must contain a '.' after its last backslash.
                strGdbName = strPath.Substring(strPath.LastIndexOf('\\') + 1, strPath.LastIndexOf('.') - strPath.LastIndexOf('\\') - 1);
            }
            DataBase gdb = null;
            Server svr = new Server();
            if (!svr.Connect("MapGisLocal", null, null))
            {
                svr.DetachGDB(strGdbName);
                return 0;
            }
            //附加
            if (svr.GetDBID(strGdbName) > 0)
            {
                gdb = svr.OpenGDB(strGdbName);
                if (gdb != null)
                {
                    gdb.Close();
                    svr.DisConnect();
                    return 1;
                }
                else
                    svr.DetachGDB(strGdbName);
            }
            // Reached when no registration exists, or when one that would not open has just been
            // detached, so the name is free for AttachGDB.
            if (System.IO.File.Exists(strPath))
            {
                // A positive result counts as success and maps to the return value 1; the database
                // is left attached but not opened.
                if (svr.AttachGDB(strGdbName, strPath, null, true) > 0)
                {
                    svr.DisConnect();
                    return 1;
                }
                else if (!bDeleteInvalid)
                {
                    // With bDeleteInvalid false, a file that will not attach is kept on disk and
                    // the method gives up with 0.
                    return 0;
                }
                else
                {
                    // With bDeleteInvalid true, the default, the file that would not attach is
                    // deleted so an empty database can be created at the same path; its previous
                    // contents are lost.
                    System.IO.File.Delete(strPath);
                }
            }
            // Reached when the file does not exist or was just deleted. Because the path ends in
            // ".hdf", bridadorCreateGdb uses it as the full file name.
            return bridadorCreateGdb(strPath, strGdbName, initSize, extendSize);
        }
        /// <summary>
        /// 附加数据库
        /// </summary>
        /// <param name="hdfFilePath">数据库路径</param>
        /// <returns></returns>
        public static DataBase AttatchHDF(string hdfFilePath, string DbName = null)
        {
            // Overload for callers that do not need the failure text; the message is discarded.
            string errorMsg = "";
            return AttatchHDF(hdfFilePath, ref errorMsg, DbName);
        }
        /// <summary>
        /// 附加数据库
        /// </summary>
        /// <param name="hdfFilePath">数据库路径</param>
        /// <returns></returns>
        public static DataBase AttatchHDF(string hdfFilePath, ref string errorMsg, string DbName = null)
        {
            // Unlike AttatchOrCreatGdb, this returns an open DataBase that the caller then owns;
            // DetachLocalDB closes and detaches such a handle.
            if (string.IsNullOrEmpty(hdfFilePath))
                return null;
            DataBase gdb = null;
            Server svr = new Server();

            // If the connection fails, null is returned and errorMsg keeps whatever value the
            // caller passed in.
            bool bConnect = svr.Connect("MapGISLocal", "", "");

            if (bConnect)
            {
                if (string.IsNullOrEmpty(DbName))
                {
                    // Without a name, a new GUID string is used, so each such call registers the
                    // file under a different name; callers that need to find it again later should
                    // pass DbName.
                    DbName = Guid.NewGuid().ToString();
                }
                // An existing registration under the name is returned if it opens; if it will not
                // open, it is detached so the attach below can reuse the name.
                if (svr.GetDBID(DbName) > 0)
                {
                    gdb = svr.OpenGDB(DbName);
                    if (gdb != null)
                        return gdb;
                    svr.DetachGDB(DbName);
                }
                if (System.IO.File.Exists(hdfFilePath))//是否有无此库
                {

                    // A negative result is turned into message text and null is returned; zero or
                    // a positive result counts as attached and the database is opened.
                    int ret = svr.AttachGDB(DbName, hdfFilePath, null);
                    if (ret < 0)
                    {
                        // The generic message stays for any negative code not listed in the
                        // switch.
                        errorMsg = "未知错误!";
                        switch (ret)
                        {
                            case -1002:
                                errorMsg = "数据库文件打不开，";
                                break;
                            case -1003:
                                errorMsg = "数据库已存在，";
                                break;
                            case -1004:
                                errorMsg = "与已有库引用了相同的数据库文件，";
                                break;
                            case -1005:
                                errorMsg = "已有库日志引用了相同的文件，";
                                break;
                            case -1006:
                                errorMsg = "存储桶没有打开，建议重启存储服务，";
                                break;
                            case -1007:
                                errorMsg = "数据库的目录IDF缺失，";
                                break;
                            case -1008:
                                errorMsg = "数据库的目录IDF打不开，";
                                break;
                            case -1009:
                                errorMsg = "数据库GUID已存在，";
                                break;
                            case -1010:
                                errorMsg = "数据库证书错误，";
                                break;
                            case -1011:
                                errorMsg = "数据库目录添加错误，";
                                break;
                            case -6:
                                errorMsg = "地理数据库未正常关闭，";
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // OpenGDB's result is returned as is, so null is still possible here, with
                        // errorMsg left unchanged.
                        gdb = svr.OpenGDB(DbName);
                        return gdb;
                    }
                }
                else
                {
                    // A missing file is reported with its path in the message, and null is
                    // returned.
                    errorMsg = string.Format("地理数据库文件路径不存在:{0}，", hdfFilePath);
                }
            }

            return null;
        }
        /// <summary>
        /// 分离本地数据库
        /// </summary>
        /// <param name="gdb">待分离的数据库</param>
        /// <returns>true:剥离成功，false：剥离失败</returns>
        public static bool DetachLocalDB(DataBase gdb)
        {
            bool bDetached = false;
            // Only an open database is detached; a null or closed one returns false without
            // touching the server.
            if (gdb != null && gdb.HasOpened)
            {
                // The name is read before Close because the detach is done by name through a
                // separate server connection.
                string dbName = gdb.Name;
                gdb.Close();
                Server svr = new Server();
                if (svr.Connect("MapGISLocal", "", ""))
                {
                    // The result is whatever DetachGDB reports; the connection is closed either
                    // way.
                    bDetached = svr.DetachGDB(dbName);
                    svr.DisConnect();
                }
            }
            return bDetached;
        }
        /// <summary>
        /// 获取基础对象名
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="xclsType">基础类类型</param>
        /// <param name="nDsId">数据集ID号</param>
        /// <param name="strPrefix">基础类名的前缀</param>
        /// <param name="strPostfix">基础类名的后缀</param>
        /// <returns></returns>
        public static List<string> bridadorGetBasclsNames(DataBase db, MapGIS.GeoDataBase.XClsType xclsType, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // The result list is never null: a null database or a dataset with no classes gives an
            // empty list.
            List<string> sfclsNames = new List<string>();
            List<string> sfclsNamesTemp = new List<string>();
            string sfclsName = "";

            if (db == null)
            {
                return sfclsNames;
            }
            // A specific ID lists only that dataset, where 0 means the classes at the database
            // root.
            if (nDsId != -1)
            {
                List<int> Xcls = db.GetXclses(xclsType, nDsId);
                if (Xcls != null && Xcls.Count != 0)
                {
                    foreach (int iZbdm in Xcls)
                    {
                        IXClsInfo xClsInfo = db.GetXclsInfo(xclsType, iZbdm);
                        if (xClsInfo == null)
                            continue;
                        sfclsName = xClsInfo.Name;

                        // With the empty defaults, StartsWith and EndsWith accept every name; with
                        // prefix "road" and postfix "_l", "road_main_l" is kept and "main_road_l"
                        // is skipped. The test is case-sensitive and uses the current culture.
                        if (!sfclsName.StartsWith(strPrefix) || !sfclsName.EndsWith(strPostfix))
                        {
                            continue;
                        }
                        sfclsNames.Add(sfclsName);
                    }
                }
                else
                {
                    return sfclsNames;
                }
            }
            else
            {
                // For -1 the feature dataset IDs are visited first and the root (0) last, so root
                // classes come at the end of the merged list.
                List<int> iFds = bridadorGetFdsId(db);//获取要素集
                iFds.Add(0);
                foreach (var item in iFds)
                {
                    // Each recursive call gets a concrete ID, so it takes the branch above and
                    // does not recurse again.
                    sfclsNamesTemp = bridadorGetBasclsNames(db, xclsType, item, strPrefix, strPostfix);
                    if (sfclsNamesTemp != null && sfclsNamesTemp.Count > 0)
                    {
                        sfclsNames.AddRange(sfclsNamesTemp);
                    }
                    // Clearing the per-call list does no harm because AddRange has already copied
                    // its names into sfclsNames.
                    sfclsNamesTemp.Clear();
                }
            }
            return sfclsNames;
        }
        /// <summary>
        /// 获取基础对象的路径
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="xclsType">类型</param>
        /// <param name="nDsId">数据集</param>
        /// <param name="strPrefix"></param>
        /// <param name="strPostfix"></param>
        /// <returns></returns>
        public static List<string> bridadorGetBasclsUrls(DataBase db, MapGIS.GeoDataBase.XClsType xclsType, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // Same traversal and name filter as bridadorGetBasclsNames, but each kept class
            // becomes a path string built on db.URL.
            List<string> sfclsUrls = new List<string>();
            List<string> sfclsUrlsTemp = new List<string>();
            string sfclsName = "";
            if (db == null)
            {
                return sfclsUrls;
            }
            string url = db.URL;
            if (nDsId != -1)
            {
                List<int> Xcls = db.GetXclses(xclsType, nDsId);
                // For nDsId 0 the dataset info is not used.
                IXClsInfo dsClsInfo = db.GetXclsInfo(XClsType.FeatureDataSet, nDsId);
                // A null or empty class list returns the empty result without building any path.
                if (Xcls != null && Xcls.Count != 0)
                {
                    if (nDsId == 0)//数据集为0
                    {
                        foreach (int iZbdm in Xcls)
                        {
                            IXClsInfo sclsInfo = db.GetXclsInfo(xclsType, iZbdm);
                            if (sclsInfo == null)
                                continue;
                            sfclsName = sclsInfo.Name;

                            if (!sfclsName.StartsWith(strPrefix) || !sfclsName.EndsWith(strPostfix))
                            {
                                continue;
                            }
                            // Root classes become "<url>/sfcls/<name>", "<url>/ocls/<name>" or
                            // "<url>/acls/<name>" by type; any other XClsType passes the filter
                            // but adds nothing.
                            switch (xclsType)
                            {
                                case XClsType.SFeatureCls:
                                    {
                                        sfclsUrls.Add(url + "/sfcls/" + sfclsName);
                                        break;
                                    }
                                case XClsType.ObjectCls:
                                    {

                                        sfclsUrls.Add(url + "/ocls/" + sfclsName);
                                        break;
                                    }
                                case XClsType.AnnotationCls:
                                    {
                                        sfclsUrls.Add(url + "/acls/" + sfclsName);

                                        break;
                                    }

                                default:
                                    break;
                            }
                        }
                    }
                    else//数据集不为0
                    {
                        foreach (int iZbdm in Xcls)
                        {
                            IXClsInfo sclsInfo = db.GetXclsInfo(xclsType, iZbdm);
                            if (sclsInfo == null)
                                continue;
                            sfclsName = sclsInfo.Name;

                            if (!sfclsName.StartsWith(strPrefix) || !sfclsName.EndsWith(strPostfix))
                            {
                                continue;
                            }
                            switch (xclsType)
                            {
                                case XClsType.SFeatureCls:
                                    {
                                        // Inside a dataset its name is inserted: class "Line1" in
                                        // dataset "Roads" becomes "<url>/ds/Roads/sfcls/Line1".
                                        sfclsUrls.Add(url + "/ds/" + dsClsInfo.Name + "/sfcls/" + sfclsName);
                                        break;
                                    }
                                case XClsType.ObjectCls:
                                    {

                                        sfclsUrls.Add(url + "/ds/" + dsClsInfo.Name + "/ocls/" + sfclsName);
                                        break;
                                    }
                                case XClsType.AnnotationCls:
                                    {

                                        sfclsUrls.Add(url + "/ds/" + dsClsInfo.Name + "/acls/" + sfclsName);

                                        break;
                                    }

                                default:
                                    break;
                            }
                        }
                    }

                }
                else
                {
                    return sfclsUrls;
                }
            }
            else
            {
                // As in the names method: all feature datasets first, root last, each handled by a
                // recursive call with a concrete ID.
                List<int> iFds = bridadorGetFdsId(db);//获取要素集
                iFds.Add(0);
                foreach (var item in iFds)
                {
                    sfclsUrlsTemp = bridadorGetBasclsUrls(db, xclsType, item, strPrefix, strPostfix);
                    if (sfclsUrlsTemp != null && sfclsUrlsTemp.Count > 0)
                    {
                        sfclsUrls.AddRange(sfclsUrlsTemp);
                    }
                    sfclsUrlsTemp.Clear();
                }
            }
            return sfclsUrls;
        }
        /// <summary>
        /// 获取数据库中空间类名
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nDsId">为-1时，表示从数据库中所有的数据集中获取图层名称，否则则从规定号的数据集中获取图层名称</param>
        /// <returns></returns>
        public static List<string> bridadorGetSfclsName(DataBase db, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // Fixes the class type to simple feature classes; the callee also returns an empty
            // list for a null database, so the early return here gives the same result.
            List<string> sfclsNames = new List<string>();
            if (db == null)
            {
                return sfclsNames;
            }

            return bridadorGetBasclsNames(db, XClsType.SFeatureCls, nDsId, strPrefix, strPostfix);
        }
        /// <summary>
        /// 获取数据库中属性类名
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nDsId">为-1时，表示从数据库中所有的数据集中获取图层名称，否则则从规定号的数据集中获取图层名称</param>
        /// <returns></returns>
        public static List<string> bridadorGetObjclsName(DataBase db, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {

            // Same as the spatial-class wrapper, with the type fixed to object classes.
            List<string> sfclsNames = new List<string>();
            if (db == null)
            {
                return sfclsNames;
            }
            return bridadorGetBasclsNames(db, XClsType.ObjectCls, nDsId, strPrefix, strPostfix);
        }
        /// <summary>
        /// 获取数据库中注记类名
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nDsId">为-1时，表示从数据库中所有的数据集中获取图层名称，否则则从规定号的数据集中获取图层名称</param>
        /// <returns></returns>
        public static List<string> bridadorGetAnnoclsName(DataBase db, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // Same again, with the type fixed to annotation classes.
            List<string> sfclsNames = new List<string>();
            if (db == null)
            {
                return sfclsNames;
            }
            return bridadorGetBasclsNames(db, XClsType.AnnotationCls, nDsId, strPrefix, strPostfix);
        }
        /// <summary>
        /// 获取地理数据库里空间类的URL
        /// </summary>
        /// <param name="db">地理数据库</param>
        /// <param name="nDsId">如果是-1，那么表示获取数据库里所有的空间类，若是0，表示只获取从数据库的根目录是的空间类，否则获取数据集下面的空间类</param>
        /// <returns>返回空间类的URL集合</returns>
        public static List<string> bridadorGetSfclsUrl(DataBase db, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // URL form of the spatial-class listing; -1, 0 and dataset IDs behave as in
            // bridadorGetBasclsUrls.
            List<string> sfclsUrls = new List<string>();
            if (db == null)
            {
                return sfclsUrls;
            }
            return bridadorGetBasclsUrls(db, XClsType.SFeatureCls, nDsId, strPrefix, strPostfix);
        }
        /// <summary>
        /// 获取地理数据库里属性类的URL
        /// </summary>
        /// <param name="db">地理数据库</param>
        /// <param name="nDsId">如果是-1，那么表示获取数据库里所有的空间类，若是0，表示只获取从数据库的根目录是的空间类，否则获取数据集下面的空间类</param>
        /// <returns>返回属性类的URL集合</returns>
        public static List<string> bridadorGetObjclsUrl(DataBase db, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // URL listing fixed to object classes.
            List<string> ocUrls = new List<string>();
            if (db == null)
            {
                return ocUrls;
            }
            return bridadorGetBasclsUrls(db, XClsType.ObjectCls, nDsId, strPrefix, strPostfix);
        }
        /// <summary>
        /// 获取地理数据库里注记类的URL
        /// </summary>
        /// <param name="db">地理数据库</param>
        /// <param name="nDsId">如果是-1，那么表示获取数据库里所有的空间类，若是0，表示只获取从数据库的根目录是的空间类，否则获取数据集下面的空间类</param>
        /// <returns>返回注记类的URL集合</returns>
        public static List<string> bridadorGetAnnoclsUrl(DataBase db, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // URL listing fixed to annotation classes.
            List<string> anUrls = new List<string>();
            if (db == null)
            {
                return anUrls;
            }
            return bridadorGetBasclsUrls(db, XClsType.AnnotationCls, nDsId, strPrefix, strPostfix);
        }
        /// <summary>
        /// 获取数据库中符合条件的空间图层的信息
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="nDsId">要素集号，-1表示所有</param>
        /// <param name="strPrefix">图层名称的前缀</param>
        /// <param name="strPostfix">图层名称的后缀</param>
        /// <returns></returns>
        public static DataTable bridadorGetSfclsInfo(DataBase db, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // Returns null, not an empty table, for a null database, matching
            // bridadorGetBasclsInfo.
            if (db == null)
            {
                return null;
            }

            return bridadorGetBasclsInfo(db, XClsType.SFeatureCls, nDsId, strPrefix, strPostfix);
        }
        /// <summary>
        /// 获取数据库中符合条件的注记类的信息
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="nDsId">要素集号，-1表示所有</param>
        /// <param name="strPrefix">类名的前缀</param>
        /// <param name="strPostfix">类名的后缀</param>
        /// <returns></returns>
        public static DataTable bridadorGetAnnoclsInfo(DataBase db, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // Annotation-class form of the info table.
            if (db == null)
            {
                return null;
            }

            return bridadorGetBasclsInfo(db, XClsType.AnnotationCls, nDsId, strPrefix, strPostfix);
        }

        /// <summary>
        /// 获取数据库中基础对象信息
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="xclsType">基础对象类型,XClsType.SFeatureCls XClsType.ObjectCls XClsType.AnnotationCls</param>
        /// <param name="nDsId">要素集号，-1表示所有</param>
        /// <param name="strPrefix">名称前缀</param>
        /// <param name="strPostfix">名称后缀</param>
        /// <returns></returns>
        public static DataTable bridadorGetBasclsInfo(DataBase db, MapGIS.GeoDataBase.XClsType xclsType, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // A null database gives null; every other path returns a table with the four columns,
            // possibly with no rows.
            if (db == null)
            {
                return null;
            }
            DataTable dtSfcls = new DataTable();
            DataTable dtSfclsTemp = new DataTable();
            // Only ID is typed; Name, AliasName and FdID default to string columns, so FdID holds
            // the dataset ID as text, such as "0" for root classes.
            dtSfcls.Columns.Add(new DataColumn("ID", typeof(int)));
            dtSfcls.Columns.Add(new DataColumn("Name"));
            dtSfcls.Columns.Add(new DataColumn("AliasName"));
            dtSfcls.Columns.Add(new DataColumn("FdID"));
            DataRow dr;
            string clsName = "";
            // One class object per kind is created up front and reopened by ID for each row,
            // instead of building a new object for every class.
            SFeatureCls sfcls = new SFeatureCls(db);//取别名
            AnnotationCls acls = new AnnotationCls(db);//取别名
            ObjectCls ocls = new ObjectCls(db);//取别名

            if (nDsId != -1)
            {
                var xclses = db.GetXclses(xclsType, nDsId);
                if (xclses != null && xclses.Count != 0)
                {
                    foreach (var id in xclses)
                    {
                        IXClsInfo xclsInfo = db.GetXclsInfo(xclsType, id);
                        if (xclsInfo == null)
                            continue;
                        clsName = xclsInfo.Name;
                        if (!clsName.StartsWith(strPrefix) || !clsName.EndsWith(strPostfix))
                            continue;
                        dr = dtSfcls.NewRow();
                        dr["ID"] = id;
                        dr["Name"] = clsName;
                        // FdID records the ID this call was given, so in a merged -1 result each
                        // row still shows which dataset it came from.
                        dr["FdID"] = nDsId.ToString();
                        switch (xclsType)
                        {
                            case XClsType.AnnotationCls:
                                // The class is opened by ID with -1 as the second argument, and
                                // only its alias name is read afterwards.
                                acls.Open(id, -1);
                                dr["AliasName"] = acls.AliasName;
                                break;
                            case XClsType.ObjectCls:
                                ocls.Open(id, -1);
                                dr["AliasName"] = ocls.AliasName;
                                break;
                            case XClsType.SFeatureCls:
                                sfcls.Open(id, -1);
                                dr["AliasName"] = sfcls.AliasName;
                                break;
                            default:
                                break;
                        }
                        dtSfcls.Rows.Add(dr);
                    }
                }
                else
                {
                    return dtSfcls;
                }
            }
            else
            {
                // All feature datasets first and the root last, each filled by a recursive call
                // with a concrete ID.
                List<int> iFds = bridadorGetFdsId(db);//获取要素集
                iFds.Add(0);
                DataRow targetDr = null;
                foreach (var item in iFds)
                {
                    dtSfclsTemp = bridadorGetBasclsInfo(db, xclsType, item, strPrefix, strPostfix);
                    if (dtSfclsTemp != null && dtSfclsTemp.Rows.Count > 0)
                    {
                        foreach (DataRow ds in dtSfclsTemp.Rows)
                        {
                            targetDr = dtSfcls.NewRow();
                            // Values are copied through ItemArray because a DataRow belongs to the
                            // table that created it and cannot be added to another table directly.
                            targetDr.ItemArray = ds.ItemArray;
                            dtSfcls.Rows.Add(targetDr);
                        }
                    }
                    // Clearing the per-call table after its values are copied leaves dtSfcls
                    // untouched.
                    dtSfclsTemp.Clear();
                }
            }
            return dtSfcls;
        }
        /// <summary>
        /// 获取数据库中符合条件的属性图层的信息
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="nDsId">要素集号，-1表示所有</param>
        /// <param name="strPrefix">图层名称的前缀</param>
        /// <param name="strPostfix">图层名称的后缀</param>
        /// <returns></returns>
        public static DataTable bridadorGetObjclsInfo(DataBase db, int nDsId = -1, string strPrefix = "", string strPostfix = "")
        {
            // Object-class form of the info table.
            if (db == null)
                return null;
            return bridadorGetBasclsInfo(db, XClsType.ObjectCls, nDsId, strPrefix, strPostfix);
        }
        /// <summary>
        /// 获取地理数据库FeatureDataSet的信息
        /// </summary>
        /// <param name="db">地理数据库</param>
        /// <returns>返回FeatureDataSet的ID,名称集</returns>
        public static DataTable bridadorGetFdsInfo(DataBase db)
        {
            // Builds a two-column table of ID and Name from bridadorGetFdsId; IDs whose info
            // lookup returns null are left out.
            if (db == null)
                return null;
            DataTable dtFdsInfo = new DataTable();
            dtFdsInfo.Columns.Add(new DataColumn("ID", typeof(int)));
            dtFdsInfo.Columns.Add(new DataColumn("Name"));

            DataRow dr;
            List<int> iFds = bridadorGetFdsId(db);

            // No datasets gives an empty table that still has both columns.
            if (iFds.Count == 0)
                return dtFdsInfo;
            foreach (var item in iFds)
            {
                IXClsInfo fdsInfo = db.GetXclsInfo(XClsType.FeatureDataSet, item);
                if (fdsInfo != null)
                {
                    dr = dtFdsInfo.NewRow();
                    dr["ID"] = item;
                    dr["Name"] = fdsInfo.Name;
                    dtFdsInfo.Rows.Add(dr);
                }
            }
            return dtFdsInfo;
        }
        /// <summary>
        /// 获取地理数据库FeatureDataSet的名称集
        /// </summary>
        /// <param name="db">地理数据库</param>
        /// <returns>返回FeatureDataSet的名称集</returns>
        public static List<string> bridadorGetFdsName(DataBase db)
        {
            // Null for a null database, and an empty list when there are no datasets.
            if (db == null)
                return null;
            List<int> iFds = bridadorGetFdsId(db);
            List<string> strFds = new List<string>();

            if (iFds.Count == 0)
                return strFds;
            foreach (var item in iFds)
            {
                IXClsInfo fdsInfo = db.GetXclsInfo(XClsType.FeatureDataSet, item);
                if (fdsInfo != null)
                {
                    strFds.Add(fdsInfo.Name);
                }
            }
            return strFds;
        }
        /// <summary>
        /// 获取地理数据库FeatureDataSet的ID值
        /// </summary>
        /// <param name="db"></param>
        /// <param name="strFdName"></param>
        /// <returns></returns>
        public static int bridadorGetFdId(DataBase db, string strFdName)
        {
            // Returns 0 for a null database or name, -1 when no dataset has that exact,
            // case-sensitive name, and otherwise the first matching ID.
            if (db == null)
                return 0;
            if (strFdName == null)
                return 0;
            List<int> iFds = bridadorGetFdsId(db);

            if (iFds.Count == 0)
                return -1;
            foreach (var item in iFds)
            {
                IXClsInfo fdsInfo = db.GetXclsInfo(XClsType.FeatureDataSet, item);
                if (fdsInfo != null && fdsInfo.Name == strFdName)
                {
                    return item;
                }
            }
            return -1;
        }
        /// <summary>
        /// 获取地理数据库FeatureDataSet的ID值
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<int> bridadorGetFdsId(DataBase db)
        {
            // Never returns null: a null database or a null result from GetXclses becomes an empty
            // list, which lets callers call Add(0) and iterate without checks.
            List<int> iFds = new List<int>();
            if (db == null)
                return iFds;
            iFds = db.GetXclses(XClsType.FeatureDataSet, -1);
            if (iFds == null)
            {
                iFds = new List<int>();
            }
            return iFds;
        }
        /// <summary>
        /// 获取地理数据库栅格目录名称
        /// </summary>
        /// <param name="db">地理数据库</param>
        /// <returns></returns>
        public static List<string> bridadorGetRasterCatalogNames(DataBase db)
        {
            if (db == null)
            {
                return null;
            }
            List<int> rcIds = bridadorGetRasterCatalogIds(db);
            // Returns null rather than an empty list when there are no catalogs, unlike
            // bridadorGetFdsName.
            if (rcIds == null || rcIds.Count <= 0)
            {
                return null;
            }
            // Catalog IDs whose info lookup returns null are skipped, so this list can be shorter
            // than the ID list.
            List<string> rcNames = new List<string>();
            foreach (int id in rcIds)
            {
                IXClsInfo xclsInfo = db.GetXclsInfo(XClsType.RasterCatalog, id);
                if (xclsInfo != null)
                {
                    rcNames.Add(xclsInfo.Name);
                }
            }
            return rcNames;
        }
        /// <summary>
        /// 获取地理数据库的栅格目录Id
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<int> bridadorGetRasterCatalogIds(DataBase db)
        {
            // The library result is passed straight through, so null is possible;
            // bridadorGetRasterCatalogNames checks for it.
            if (db == null)
            {
                return null;
            }
            return db.GetXclses(XClsType.RasterCatalog, -1);
        }
        /// <summary>
        /// 获取栅格目录中的数据集
        /// </summary>
        /// <param name="rc">栅格目录</param>
        /// <param name="strName">数据集名称</param>
        /// <returns></returns>
        public static RasterDataSet bridadorGetRasterDataSet(RasterCatalog rc, string strName)
        {
            // A null catalog or a null, empty or whitespace-only name returns null without
            // scanning.
            if (rc == null || string.IsNullOrWhiteSpace(strName))
            {
                return null;
            }
            // Linear scan by item index with an exact, case-sensitive comparison; the first match
            // is returned, and null if none matches.
            int nCount = rc.GetItemNum();
            for (int i = 0; i < nCount; i++)
            {
                if (rc.GetItemName(i) == strName)
                {
                    return rc.GetItem(i);
                }
            }
            return null;
        }
        /// <summary>
        /// 附加模板数据库并返回其URL
        /// </summary>
        public static string GetStdGDBUrl(string strSN = null)
        {
            // Returns only the template database's URL string, not a handle: the database is
            // closed and the server disconnected before returning.
            string strUrl = null;
            string hdfDBFilePath=null;
            string strSystemDb = null;
            string errMsg = "";
            // strSN is passed to the path lookup together with true; a null or empty path ends the
            // method with null.
            hdfDBFilePath = BaseGlobalOper.bridadorGetCurSystemHdfFilePath(strSN, true);
            if (string.IsNullOrEmpty(hdfDBFilePath))
            {
                return null;
            }
            
            // The database name is the file name without folder and extension: "C:\sys\Std.hdf"
            // gives "Std.hdf", then "Std". A path ending in a backslash gives an empty name and
            // returns null.
            strSystemDb = hdfDBFilePath.Substring(hdfDBFilePath.LastIndexOf('\\') + 1);
            if (string.IsNullOrEmpty(strSystemDb))
            {
                return null;
            }
            strSystemDb = strSystemDb.Substring(0, strSystemDb.LastIndexOf('.'));
            if (string.IsNullOrEmpty(strSystemDb))
            {
                return null;
            }
            DataBase hdfDb = null;
            Server svr = null;
            try
            {
                svr = new Server();
                if (svr.Connect("MapGisLocal", "", ""))
                {
                    // A GetDBID result above 0 means the name is already registered; otherwise the
                    // file is attached under the derived name and then opened.
                    int nOpened = svr.GetDBID(strSystemDb);
                    if (nOpened <= 0)
                    {
                        if ( svr.AttachGDB(strSystemDb, hdfDBFilePath, null) > 0)
                        {
                            hdfDb = svr.OpenGDB(strSystemDb);
                        }
                    }
                    else
                    {
                        // A registered database that will not open is detached by its ID and
                        // attached again from the file, giving one retry.
                        hdfDb = svr.OpenGDB(svr.GetDBID(strSystemDb));
                        if (hdfDb == null)
                        {
                            svr.DetachGDB(nOpened);
                            if ( svr.AttachGDB(strSystemDb, hdfDBFilePath, null) > 0)
                            {
                                hdfDb = svr.OpenGDB(strSystemDb);
                            }
                        }
                    }
                    // Any failure to obtain a database, on either path, is logged and returns
                    // null.
                    if (hdfDb == null)
                    {
                        DebugTool.yDebugStrTime("模板数据库附加失败!");
                        return null;
                    }
                    // The URL is read before Close, since only the string leaves this method.
                    strUrl = hdfDb.URL;
                    hdfDb.Close();
                    svr.DisConnect();
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised inside the try are logged with their message and turned into
                // null; a failed Connect also ends in null, since strUrl is never set.
                DebugTool.yDebugStrTime(ex.Message);
                return null;
            }
            return strUrl;
        }
    }
}
