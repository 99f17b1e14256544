/*
 * Shared helpers for the base-operation layer. They cover a data-type enum whose alias members
 * share values, Trace-based debug output that the other helpers use to log failures, in-order SQL
 * execution on an OleDbConnection, and extraction of user, password and database name from a
 * gdbp-style URL. They also provide XML serialization that logs and swallows errors, and a
 * rounding extension. None of these types holds state, and they depend on each other only through
 * DebugTool.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace Bridador.BaseOper
{
    /// <summary>
    /// 数据类型；同一类数据的各种写法取同一个值
    /// </summary>
    public enum BridadorDataType
    {
        LándShùJùLèiXíng_Wèijīng = 0,
        LándShùJùLèiXíng_WeiKnown = 1,
        LándShùJùLèiXíng_YàosùLéi = 2,
        /// <summary>
        /// Several members share one value: GeoDB_SFC, Point and enNull_RegionPoint all equal 2.
        /// Comparisons therefore treat them as the same, and ToString on such a value may return
        /// any one of its names.
        /// </summary>
        GeoDB_SFC = LándShùJùLèiXíng_YàosùLéi,
        Point = LándShùJùLèiXíng_YàosùLéi,
        enNull_RegionPoint = LándShùJùLèiXíng_YàosùLéi,
        LándShùJùLèiXíng_Zhùjì = 3,
        GeoDB_ANN = LándShùJùLèiXíng_Zhùjì,
        Anno = LándShùJùLèiXíng_Zhùjì,
        enNull_Annotation = LándShùJùLèiXíng_Zhùjì,
        LándShùJùLèiXíng_Duìxiàng = 4,
        GeoDB_OBJ = LándShùJùLèiXíng_Duìxiàng,
        ObjAtt = LándShùJùLèiXíng_Duìxiàng,
        enNull_AttObj = LándShùJùLèiXíng_Duìxiàng,
        LándShùJùLèiXíng_CADLéi = 5,
        LándShùJùLèiXíng_Tújì = 6,
        LándShùJùLèiXíng_Suòyǐn = 7,
        LándShùJùLèiXíng_Wèizhì = 8,
        _6X = LándShùJùLèiXíng_Wèizhì,
        LándShùJùLèiXíng_SHP = 9,
        _shp = LándShùJùLèiXíng_SHP,
        LándShùJùLèiXíng_BenDIsTable = 10,
        LándShùJùLèiXíng_EXCELFile = 11,
        LándShùJùLèiXíng_DBASEFile = 12,
        LándShùJùLèiXíng_TXTFile = 13,
        LándShùJùLèiXíng_Gùtài = 14,
        LándShùJùLèiXíng_GameGISData = 15,
        LándShùJùLèiXíng_MIF = 16,
        LándShùJùLèiXíng_DXF = 17,
        LándShùJùLèiXíng_E00 = 18,
        LándShùJùLèiXíng_VCT = 19,
        LándShùJùLèiXíng_GML = 20,
        LándShùJùLèiXíng_DGN = 21,
        LándShùJùLèiXíng_KML = 22,
        LándShùJùLèiXíng_TXT = 23,
        LándShùJùLèiXíng_SJTF = 24,
        LándShùJùLèiXíng_GRD = 25,
        LándShùJùLèiXíng_ADF = 26,
        LándShùJùLèiXíng_DEM = 27,
        LándShùJùLèiXíng_BIL = 28,
        LándShùJùLèiXíng_XYZ = 29,
        LándShùJùLèiXíng_MDB = 30,
        LándShùJùLèiXíng_HDF = 31,
    }

    public static class DebugTool
    {
        /// <summary>
        /// 输出调试信息
        /// </summary>
        public static void yDebugStr(string strInfor)
        {
            // Output goes to whatever Trace listeners are configured for the process.
            Trace.WriteLine(strInfor);
        }

        /// <summary>
        /// 输出带时间的调试信息
        /// </summary>
        public static void yDebugStrTime(string strInfor)
        {
            // The stamp is local time to the millisecond, followed by a space and the message.
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + strInfor);
        }
    }

    public enum EllipseType
    {
        Chinese2000Ellipse,
        OtherEllipse,
        West80Ellipse,
    }

    public static class ExecuteSqlList
    {
        /// <summary>
        /// 在打开的连接上逐条执行SQL; 有一条失败即返回false
        /// </summary>
        public static bool ExecuteMultiSql(List<string> lstSql, OleDbConnection con)
        {
            // Statements run in list order on the caller's already-open connection, with no
            // transaction around them. Statements before a failing one stay applied, and those
            // after it are not run.
            foreach (string strSql in lstSql)
            {
                try
                {
                    OleDbCommand cmd = new OleDbCommand(strSql, con);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    DebugTool.yDebugStrTime("执行SQL失败:" + strSql + " " + ex.Message);
                    return false;
                }
            }
            return true;
        }
    }

    public static class GDBURLHelp
    {
        /// <summary>
        /// 从gdbp://[user[:pswd]@]server/gdb/...取用户、密码和库名; URL中没有的项不改
        /// </summary>
        public static void GetServer(string strUrl, ref string strUser, ref string strPsw, ref string strDbName)
        {
            int nPos = strUrl == null ? -1 : strUrl.IndexOf("://");
            if (nPos < 0)
            {
                return;
            }
            string[] strParts = strUrl.Substring(nPos + 3).Split('/');
            // LastIndexOf keeps any earlier '@' inside the login part. Splitting into at most two
            // pieces keeps any ':' inside the password.
            int nAt = strParts[0].LastIndexOf('@');
            if (nAt >= 0)
            {
                string[] strLog = strParts[0].Substring(0, nAt).Split(new char[] { ':' }, 2);
                strUser = strLog[0];
                if (strLog.Length > 1)
                {
                    strPsw = strLog[1];
                }
            }
            if (strParts.Length > 1 && strParts[1] != "")
            {
                strDbName = strParts[1];
            }
        }
    }

    public static class SerializeOper
    {
        /// <summary>
        /// 从XML文件反序列化; 失败时返回null
        /// </summary>
        public static object DeSerialize(Type type, string strFilePath)
        {
            try
            {
                // A missing file, unreadable XML and XML that does not fit the type all give the
                // same null. Callers cannot tell these cases apart.
                using (FileStream fs = File.OpenRead(strFilePath))
                {
                    return new XmlSerializer(type).Deserialize(fs);
                }
            }
            catch (Exception ex)
            {
                DebugTool.yDebugStr("反序列化失败:" + strFilePath + " " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 序列化为XML文件; 失败只记调试信息
        /// </summary>
        public static void Serialize(object cfgObj, string strFilePath)
        {
            try
            {
                // File.Create replaces any existing file at this path.
                using (FileStream fs = File.Create(strFilePath))
                {
                    new XmlSerializer(cfgObj.GetType()).Serialize(fs, cfgObj);
                }
            }
            catch (Exception ex)
            {
                DebugTool.yDebugStr("序列化失败:" + strFilePath + " " + ex.Message);
            }
        }
    }

    public static class DoubleExtensions
    {
        public static double xcKeepPoint(this double value, int digits)
        {
            // Math.Round uses round-half-to-even by default: 0.125 with digits 2 gives 0.12, not
            // 0.13. digits must be 0 to 15, or Math.Round throws.
            return Math.Round(value, digits);
        }
    }
}
