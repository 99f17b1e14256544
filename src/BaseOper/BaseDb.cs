/*
 * Reads the [SysDB] section of an ini file into a DsnInfo and turns it into an OLE DB connection
 * string for one of three database types. acGetSysDBConnectString calls acGetSysDBConnectDsnInfo,
 * which reads each key through GetIniValue and BaseOperate.GetPrivateProfileString. A missing ini
 * file makes both public methods return null. For ACCESS, a relative DataSource is resolved
 * against the ini's directory before the string is built.
 */
using System;
using System.IO;
using System.Text;

namespace Bridador.BaseOper
{
    /// <summary>
    /// 系统数据库的连接信息, 读自SysSet.ini的[SysDB]节
    /// </summary>
    public class DsnInfo
    {
        public string m_strDBType;      //ACCESS(本地文件), MSSQL, ORACLE
        public string m_strDataSource;  //库文件路径(相对ini所在目录)、服务器或Oracle服务名
        public string m_strDbName;      //MSSQL的库名
        public string m_strUser;
        public string m_strPassword;
    }

    public static class BaseDb
    {
        /// <summary>
        /// 从SysSet.ini读系统数据库信息; ini不存在时返回null
        /// </summary>
        public static DsnInfo acGetSysDBConnectDsnInfo(string strIniPath)
        {
            if (!File.Exists(strIniPath))
            {
                DebugTool.yDebugStr("找不到系统配置文件:" + strIniPath);
                return null;
            }
            DsnInfo dsnInfo = new DsnInfo();
            // A missing key comes back as an empty string, never null, because GetIniValue passes
            // "" as the default. So the ToUpper calls on DBType cannot throw on an absent key.
            dsnInfo.m_strDBType = GetIniValue(strIniPath, "DBType");
            dsnInfo.m_strDataSource = GetIniValue(strIniPath, "DataSource");
            dsnInfo.m_strDbName = GetIniValue(strIniPath, "DbName");
            dsnInfo.m_strUser = GetIniValue(strIniPath, "User");
            dsnInfo.m_strPassword = GetIniValue(strIniPath, "Password");
            // 本地库文件的相对路径相对于ini所在目录
            if (dsnInfo.m_strDBType.ToUpper() == "ACCESS" && dsnInfo.m_strDataSource != "")
            {
                // Path.Combine returns the second part unchanged when it is already rooted, so an
                // absolute DataSource is kept. For example, "C:\\cfg\\SysSet.ini" with "sys.mdb"
                // gives "C:\\cfg\\sys.mdb".
                dsnInfo.m_strDataSource = Path.Combine(Path.GetDirectoryName(strIniPath), dsnInfo.m_strDataSource);
            }
            return dsnInfo;
        }

        /// <summary>
        /// 从SysSet.ini组织系统数据库的OLE DB连接串; ini不存在或类型未知时返回null
        /// </summary>
        public static string acGetSysDBConnectString(string strIniPath)
        {
            DsnInfo dsnInfo = acGetSysDBConnectDsnInfo(strIniPath);
            if (dsnInfo == null)
            {
                return null;
            }
            // The type is matched ignoring case, so "access" and "Access" both hit the first case.
            // MSSQL uses DbName as the Initial Catalog, and ORACLE ignores DbName.
            switch (dsnInfo.m_strDBType.ToUpper())
            {
                case "ACCESS":
                    return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dsnInfo.m_strDataSource;
                case "MSSQL":
                    return string.Format("Provider=SQLOLEDB.1;Data Source={0};Initial Catalog={1};User ID={2};Password={3}",
                        dsnInfo.m_strDataSource, dsnInfo.m_strDbName, dsnInfo.m_strUser, dsnInfo.m_strPassword);
                case "ORACLE":
                    return string.Format("Provider=OraOLEDB.Oracle.1;Data Source={0};User ID={1};Password={2}",
                        dsnInfo.m_strDataSource, dsnInfo.m_strUser, dsnInfo.m_strPassword);
            }
            // Reached for any other type, including an empty DBType.
            DebugTool.yDebugStr("未知的系统数据库类型:" + dsnInfo.m_strDBType);
            return null;
        }

        private static string GetIniValue(string strIniPath, string strKey)
        {
            // A value longer than 1023 characters is cut to 1023, because GetPrivateProfileString
            // keeps at most nSize-1 characters.
            StringBuilder builder = new StringBuilder(1024);
            BaseOperate.GetPrivateProfileString("SysDB", strKey, "", builder, 1024, strIniPath);
            return builder.ToString();
        }
    }
}
