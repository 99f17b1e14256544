// Stand-in for the SDK: namespace MapGIS.GeoDataBase.Config, the SDK's environment settings: its
// configuration folder (a "Config" folder beside the program) and the list of configured remote
// data servers, empty here since the stand-in has only the local server.
using System;
using System.Collections.Generic;
using System.IO;

namespace MapGIS.GeoDataBase.Config
{
    public enum SysConfigDirType
    {
        Config,
    }

    public static class EnvConfig
    {
        private static readonly string s_strConfigDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");

        public static string GetConfigDirectory(SysConfigDirType dirType)
        {
            return s_strConfigDir;
        }
    }

    /// <summary>
    /// 数据服务配置：本替身只有本地服务器，没有配置远程数据服务，表为空
    /// </summary>
    public static class SvcConfig
    {
        private static readonly List<SvcInfo> s_svcs = new List<SvcInfo>();

        public static int Count
        {
            get { return s_svcs.Count; }
        }

        public static SvcInfo Get(int i)
        {
            return s_svcs[i];
        }
    }

    public class SvcInfo
    {
        private SvcInfo() { }

        public string DNSName { get; private set; }
        public string IpAdd { get; private set; }
        public string Name { get; private set; }
    }
}
