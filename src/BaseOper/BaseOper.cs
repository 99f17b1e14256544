using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Text;

namespace Bridador.BaseOper
{
    public static class BaseDb
    {
        public static DsnInfo acGetSysDBConnectDsnInfo(string strIniPath) { throw new NotImplementedException(); }
        public static string acGetSysDBConnectString(string strIniPath) { throw new NotImplementedException(); }
    }

    public enum BaseDbType
    {
        ACCESS,
        MSSQL,
        ORACLE,
    }

    public static class BaseOperate
    {
        public static bool ExportToExcel(DataTable dt, string p2, string strFilePath) { throw new NotImplementedException(); }
        public static string GetFrameIniPath() { throw new NotImplementedException(); }
        public static string GetMainConfigPath() { throw new NotImplementedException(); }
        public static void GetPrivateProfileString(string currentSubject, string p2, string p3, StringBuilder builder, int p5, string iniPath) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// 数据类型；同一类数据的各种写法取同一个值
    /// </summary>
    public enum BridadorDataType
    {
        LándShùJùLèiXíng_Wèijīng = 0,
        LándShùJùLèiXíng_WeiKnown = 1,
        LándShùJùLèiXíng_YàosùLéi = 2,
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

    public class CBaseOleDb
    {
        public CBaseOleDb(string strDsn) { }
        public void Close() { throw new NotImplementedException(); }
        public bool Delete(Dictionary<string, string> dicWhere) { throw new NotImplementedException(); }
        public void ExecSql(string strCreateTablSQL) { throw new NotImplementedException(); }
        public BaseDbType GetDBType() { throw new NotImplementedException(); }
        public DataRow[] GetDataRow(string strSql) { throw new NotImplementedException(); }
        public DataSet GetDataSet(string strWhere) { throw new NotImplementedException(); }
        public bool Insert(Dictionary<string, object> dicFieldValues) { throw new NotImplementedException(); }
        public bool OpenTbl(string m_strTbName) { throw new NotImplementedException(); }
        public int Update(Dictionary<string, object> dicFieldValues, string strWhere) { throw new NotImplementedException(); }
        public int Update(Dictionary<string, string> dicFieldValues, string strWhere) { throw new NotImplementedException(); }
    }

    public static class DebugTool
    {
        /// <summary>
        /// 输出调试信息
        /// </summary>
        public static void yDebugStr(string strInfor)
        {
            Trace.WriteLine(strInfor);
        }

        /// <summary>
        /// 输出带时间的调试信息
        /// </summary>
        public static void yDebugStrTime(string strInfor)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + strInfor);
        }
    }

    public class DsnInfo
    {
    }

    public enum EllipseType
    {
        Chinese2000Ellipse,
        OtherEllipse,
        West80Ellipse,
    }

    public static class ExecuteSqlList
    {
        public static bool ExecuteMultiSql(List<string> lstSql, OleDbConnection con) { throw new NotImplementedException(); }
    }

    public static class GDBURLHelp
    {
        public static void GetServer(string p1, ref string strUser, ref string strPsw, ref string strDbName) { throw new NotImplementedException(); }
    }

    public static class SerializeOper
    {
        public static object DeSerialize(Type p1, string strFilePath) { throw new NotImplementedException(); }
        public static void Serialize(object cfgObj, string strFilePath) { throw new NotImplementedException(); }
    }

    public static class DoubleExtensions
    {
        public static double xcKeepPoint(this double value, int digits)
        {
            return Math.Round(value, digits);
        }
    }
}
