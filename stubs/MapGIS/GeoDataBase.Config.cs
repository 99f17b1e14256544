// Stand-in for the SDK: namespace MapGIS.GeoDataBase.Config, the SDK's environment settings: its
// configuration folder (a "Config" folder beside the program unless a caller points it elsewhere)
// and the list of configured data servers, which a caller fills.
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
        private static string s_strConfigDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");

        public static void SetConfigDirectory(string strDir)
        {
            s_strConfigDir = strDir;
        }

        public static string GetConfigDirectory(SysConfigDirType dirType)
        {
            return s_strConfigDir;
        }
    }

    /// <summary>
    /// 数据服务配置
    /// </summary>
    public static class SvcConfig
    {
        private static readonly List<SvcInfo> s_svcs = new List<SvcInfo>();

        public static int Count
        {
            get { return s_svcs.Count; }
        }

        public static void Append(SvcInfo svc)
        {
            s_svcs.Add(svc);
        }

        public static SvcInfo Get(int i)
        {
            return s_svcs[i];
        }
    }

    public class SvcInfo
    {
        public SvcInfo(string strName, string strDNSName, string strIpAdd)
        {
            Name = strName;
            DNSName = strDNSName;
            IpAdd = strIpAdd;
        }

        public string DNSName { get; private set; }
        public string IpAdd { get; private set; }
        public string Name { get; private set; }
    }
}
