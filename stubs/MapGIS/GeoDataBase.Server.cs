// Stand-in for the SDK: the data server and its geodatabases. "MapGisLocal" (any case) is the
// only server: it keeps the databases attached in this process by name, each with a database file
// (see GeoDataBase.Store.cs), and one temporary database that is never written to a file.
// Databases are reached by name, id or gdbp URL: gdbp://[user[:pswd]@]server/gdb[/...].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoObjects.SpatialRef;

namespace MapGIS.GeoDataBase
{
    /// <summary>
    /// 本地数据服务器：已附加的数据库（名称到ID和内容），临时库，各服务器名最近一次登录的用户
    /// </summary>
    internal static class LocalServer
    {
        internal const string Name = "MapGisLocal";
        internal const string TempName = "MapGISTempDB";

        private class Entry
        {
            internal int Id;
            internal string Name;
            internal GdbStore Store;
        }

        private static readonly List<Entry> s_entries = new List<Entry>();
        private static readonly Dictionary<string, string[]> s_logins = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private static int s_lastId;
        internal static readonly GdbStore Temp = new GdbStore(null);

        static LocalServer()
        {
            Attach(TempName, Temp);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => SaveAll();
        }

        internal static bool IsLocal(string strServer)
        {
            return string.Compare(strServer, Name, true) == 0;
        }

        internal static void SaveAll()
        {
            lock (s_entries)
            {
                s_entries.ForEach(entry => entry.Store.Save());
            }
        }

        internal static int Attach(string strName, GdbStore store)
        {
            lock (s_entries)
            {
                s_entries.Add(new Entry { Id = ++s_lastId, Name = strName, Store = store });
                return s_lastId;
            }
        }

        internal static int IdOf(string strName)
        {
            lock (s_entries)
            {
                Entry entry = s_entries.Find(item => string.Compare(item.Name, strName, true) == 0);
                return entry == null ? 0 : entry.Id;
            }
        }

        internal static string NameOf(int nId)
        {
            lock (s_entries)
            {
                Entry entry = s_entries.Find(item => item.Id == nId);
                return entry == null ? null : entry.Name;
            }
        }

        internal static GdbStore StoreOf(string strName)
        {
            lock (s_entries)
            {
                Entry entry = s_entries.Find(item => string.Compare(item.Name, strName, true) == 0);
                return entry == null ? null : entry.Store;
            }
        }

        /// <summary>
        /// 已附加的、文件为strPath的库
        /// </summary>
        internal static bool FileAttached(string strPath)
        {
            lock (s_entries)
            {
                return s_entries.Exists(item => item.Store.Path != null && string.Compare(FullPath(item.Store.Path), FullPath(strPath), true) == 0);
            }
        }

        /// <summary>
        /// 分离：写文件后不再记在服务器上；临时库不能分离
        /// </summary>
        internal static bool Detach(string strName)
        {
            lock (s_entries)
            {
                Entry entry = s_entries.Find(item => string.Compare(item.Name, strName, true) == 0);
                if (entry == null || entry.Store == Temp)
                {
                    return false;
                }
                entry.Store.Save();
                entry.Store.Attached = false;
                s_entries.Remove(entry);
                return true;
            }
        }

        internal static void SetLogin(string strServer, string strUser, string strPswd)
        {
            lock (s_logins)
            {
                s_logins[strServer] = new[] { strUser ?? "", strPswd ?? "" };
            }
        }

        internal static string[] GetLogin(string strServer)
        {
            lock (s_logins)
            {
                string[] login;
                return s_logins.TryGetValue(strServer ?? "", out login) ? login : new[] { "", "" };
            }
        }

        /// <summary>
        /// 文件路径：src的Windows写法（\）在此换为本机分隔符
        /// </summary>
        internal static string FilePath(string strPath)
        {
            return strPath.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }

        private static string FullPath(string strPath)
        {
            return System.IO.Path.GetFullPath(FilePath(strPath));
        }
    }

    /// <summary>
    /// 数据服务器的连接
    /// </summary>
    public class Server
    {
        private bool m_bConnected;
        private string m_strName;
        private string m_strUser = "";
        private string m_strPswd = "";

        public Server() { }

        /// <summary>
        /// 本地库不是任何数据库服务的连接：Unknown
        /// </summary>
        public ConnectType ConnectType
        {
            get { return ConnectType.Unknown; }
        }

        /// <summary>
        /// 连接的句柄（可由CommFun取回登录信息）
        /// </summary>
        public string Handle
        {
            get { return HandleTable.Of(this).ToInt64().ToString(); }
        }

        /// <summary>
        /// 登录信息：用户名、密码
        /// </summary>
        public string[] LogIn
        {
            get { return new[] { m_strUser, m_strPswd }; }
        }

        public string SvrName
        {
            get { return m_strName; }
        }

        /// <summary>
        /// 附加数据库文件，返回库ID；失败返回错误码：-1002文件打不开，-1003库名已存在，-1004文件已被别的库附加
        /// </summary>
        public int AttachGDB(string strGdbName, string strPath, object logPath, bool bReserved = false)
        {
            if (!m_bConnected || string.IsNullOrEmpty(strGdbName) || string.IsNullOrEmpty(strPath))
            {
                return -1002;
            }
            if (LocalServer.IdOf(strGdbName) > 0)
            {
                return -1003;
            }
            if (LocalServer.FileAttached(strPath))
            {
                return -1004;
            }
            GdbStore store;
            try
            {
                store = GdbStore.Load(LocalServer.FilePath(strPath));
            }
            catch (Exception)
            {
                return -1002;
            }
            return LocalServer.Attach(strGdbName, store);
        }

        /// <summary>
        /// 连接服务器；只有本地服务器"MapGisLocal"
        /// </summary>
        public bool Connect(string strServer, string strUser, string strPswd)
        {
            if (!LocalServer.IsLocal(strServer))
            {
                return false;
            }
            m_strName = strServer;
            m_strUser = strUser ?? "";
            m_strPswd = strPswd ?? "";
            m_bConnected = true;
            LocalServer.SetLogin(strServer, m_strUser, m_strPswd);
            return true;
        }

        /// <summary>
        /// 在第一个数据文件的路径创建数据库文件并附加，返回库ID；库名已存在、文件已存在或写不了返回0
        /// </summary>
        public int CreateGDB(GDBCreateParam param, object logParam)
        {
            if (!m_bConnected || param == null || string.IsNullOrEmpty(param.GDBName) || param.DataFileInfos == null || param.DataFileInfos.Count == 0)
            {
                return 0;
            }
            string strPath = param.DataFileInfos[0].FilePath;
            if (string.IsNullOrEmpty(strPath) || LocalServer.IdOf(param.GDBName) > 0 || File.Exists(LocalServer.FilePath(strPath)))
            {
                return 0;
            }
            GdbStore store = new GdbStore(LocalServer.FilePath(strPath));
            store.Dirty = true;
            try
            {
                store.Save();
            }
            catch (Exception)
            {
                return 0;
            }
            return LocalServer.Attach(param.GDBName, store);
        }

        public bool DetachGDB(string strGdbName)
        {
            return m_bConnected && LocalServer.Detach(strGdbName);
        }

        public bool DetachGDB(int nId)
        {
            return m_bConnected && LocalServer.Detach(LocalServer.NameOf(nId));
        }

        public void DisConnect()
        {
            m_bConnected = false;
        }

        public void Dispose()
        {
            DisConnect();
        }

        /// <summary>
        /// 已附加库的ID；没有返回0
        /// </summary>
        public int GetDBID(string strGdbName)
        {
            return m_bConnected ? LocalServer.IdOf(strGdbName) : 0;
        }

        /// <summary>
        /// 该服务器名最近一次连接用的用户名和密码
        /// </summary>
        public static void GetLogInfo(string strServer, out string strUser, out string strPswd)
        {
            string[] login = LocalServer.GetLogin(strServer);
            strUser = login[0];
            strPswd = login[1];
        }

        public DataBase OpenGDB(string strGdbName)
        {
            GdbStore store = m_bConnected ? LocalServer.StoreOf(strGdbName) : null;
            return store == null ? null : new DataBase(LocalServer.NameOf(LocalServer.IdOf(strGdbName)), store, m_strUser, m_strPswd);
        }

        public DataBase OpenGDB(int nId)
        {
            string strName = LocalServer.NameOf(nId);
            return strName == null ? null : OpenGDB(strName);
        }
    }

    /// <summary>
    /// 打开的地理数据库；关闭只结束此对象，已打开的类仍可用
    /// </summary>
    public class DataBase
    {
        internal readonly GdbStore Store;
        private readonly string m_strName;
        private readonly string m_strUser;
        private readonly string m_strPswd;
        private bool m_bOpened = true;

        internal DataBase(string strName, GdbStore store, string strUser, string strPswd)
        {
            m_strName = strName;
            Store = store;
            m_strUser = strUser;
            m_strPswd = strPswd;
        }

        public bool HasOpened
        {
            get { return m_bOpened; }
        }

        public string Name
        {
            get { return m_strName; }
        }

        /// <summary>
        /// 库所在的服务器（新的连接）
        /// </summary>
        public Server Server
        {
            get
            {
                Server svr = new Server();
                svr.Connect(LocalServer.Name, m_strUser, m_strPswd);
                return svr;
            }
        }

        public SpatialRefMng SpatialRefMng
        {
            get { return Store.SRefs; }
        }

        public string URL
        {
            get { return "gdbp://" + LocalServer.Name + "/" + m_strName; }
        }

        /// <summary>
        /// 登录用户（新建类的属主）
        /// </summary>
        internal string User
        {
            get { return m_strUser; }
        }

        public void Close()
        {
            Store.Save();
            m_bOpened = false;
        }

        /// <summary>
        /// 创建要素数据集，返回其ID；名称为空或已有返回0
        /// </summary>
        public int CreateFds(string strName, int nSrId = 0)
        {
            if (!m_bOpened || string.IsNullOrEmpty(strName) || XClsIsExist(XClsType.Fds, strName) > 0)
            {
                return 0;
            }
            GdbFds fds = new GdbFds { Id = Store.NewId(XClsType.Fds), Name = strName, SrId = nSrId };
            Store.Fdses.Add(fds);
            Store.Dirty = true;
            return fds.Id;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// 释放临时库的此对象；临时库里的类仍可用
        /// </summary>
        public static bool FreeTempDB(DataBase db)
        {
            if (db == null || db.Store != LocalServer.Temp)
            {
                return false;
            }
            db.m_bOpened = false;
            return true;
        }

        /// <summary>
        /// 此库上某种类的未打开的对象
        /// </summary>
        public IBasCls GetXClass(XClsType type)
        {
            switch (type)
            {
                case XClsType.SFCls:
                    return new SFeatureCls(this);
                case XClsType.ACls:
                    return new AnnotationCls(this);
                case XClsType.OCls:
                    return new ObjectCls(this);
                case XClsType.XCT_CADCls:
                    return new CADCls(this);
                case XClsType.RasterCatalog:
                    return new RasterCatalog(this);
                default:
                    return null;
            }
        }

        public IXClsInfo GetXclsInfo(XClsType type, int nId)
        {
            if (type == XClsType.Fds)
            {
                GdbFds fds = Store.Fdses.Find(item => item.Id == nId);
                return fds == null ? null : new XClsInfo(0, fds.Name, m_strUser);
            }
            List<string> rasNames = RasterStore.NamesOf(this, type);
            if (rasNames != null)
            {
                return nId < 1 || nId > rasNames.Count ? null : new RcatInfo(rasNames[nId - 1], 0);
            }
            GdbCls cls = Store.Find(type, nId);
            return cls == null ? null : cls.Info();
        }

        public string GetXclsName(XClsType type, int nId)
        {
            IXClsInfo info = GetXclsInfo(type, nId);
            return info == null ? null : info.Name;
        }

        /// <summary>
        /// 某种类的ID：nDsId为-1时全库，0时不在数据集里的，否则该数据集里的；数据集和栅格类总是全部
        /// </summary>
        public List<int> GetXclses(XClsType type, int nDsId = -1)
        {
            if (type == XClsType.Fds)
            {
                return Store.Fdses.Select(fds => fds.Id).ToList();
            }
            List<string> rasNames = RasterStore.NamesOf(this, type);
            if (rasNames != null)
            {
                return Enumerable.Range(1, rasNames.Count).ToList();
            }
            return Store.Classes.Where(cls => cls.Kind == type && (nDsId == -1 || cls.DsId == nDsId)).Select(cls => cls.Id).ToList();
        }

        /// <summary>
        /// 按URL打开库：gdbp://[用户[:密码]@]服务器/库名[/...]，前缀不区分大小写
        /// </summary>
        public static DataBase OpenByURL(string strUrl)
        {
            const string strPro = "gdbp://";
            if (strUrl == null || !strUrl.StartsWith(strPro, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string[] parts = strUrl.Substring(strPro.Length).Split('/');
            if (parts.Length < 2)
            {
                return null;
            }
            string strServer = parts[0];
            string strUser = "";
            string strPswd = "";
            int nAt = strServer.LastIndexOf('@');
            if (nAt >= 0)
            {
                string strLogin = strServer.Substring(0, nAt);
                strServer = strServer.Substring(nAt + 1);
                int nColon = strLogin.IndexOf(':');
                strUser = nColon < 0 ? strLogin : strLogin.Substring(0, nColon);
                strPswd = nColon < 0 ? "" : strLogin.Substring(nColon + 1);
            }
            Server svr = new Server();
            return svr.Connect(strServer, strUser, strPswd) ? svr.OpenGDB(parts[1]) : null;
        }

        /// <summary>
        /// 打开临时库
        /// </summary>
        public static DataBase OpenTempDB()
        {
            return new DataBase(LocalServer.TempName, LocalServer.Temp, "", "");
        }

        /// <summary>
        /// 按名称（不区分大小写）查类或数据集，返回其ID；没有返回0
        /// </summary>
        public int XClsIsExist(XClsType type, string strName)
        {
            if (type == XClsType.Fds)
            {
                GdbFds fds = Store.Fdses.Find(item => string.Compare(item.Name, strName, true) == 0);
                return fds == null ? 0 : fds.Id;
            }
            List<string> rasNames = RasterStore.NamesOf(this, type);
            if (rasNames != null)
            {
                return rasNames.FindIndex(name => string.Compare(name, strName, true) == 0) + 1;
            }
            GdbCls cls = Store.Find(type, strName);
            return cls == null ? 0 : cls.Id;
        }
    }
}
