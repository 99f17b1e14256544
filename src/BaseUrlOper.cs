/*
 * Classifies and takes apart data-location strings for a GIS library, and creates or opens the
 * geodatabase classes they point to. A URL is recognised by its scheme prefix (the three read-only
 * fields) or, failing that, by its file extension. GDBP URLs are split by AnalyseURL into server,
 * database and dataset parts, which GetGDBUrl, GetGDBDir, bridadorUrlGetDataBase and
 * bridadorUrlGetDbInfo reassemble or use to connect. The CreateVectCLS overloads and the private
 * creators cut a URL into class name, class-kind segment and database prefix; they open the
 * database, find or create the dataset named after "/ds/", optionally remove a same-named class,
 * and then create the class. Create7xCls opens the database through bridadorUrlGetDataBase and
 * builds four sibling classes as a set, removing the ones it made if any of them fails. The class
 * holds no mutable state, and the opened DataBase is handed back to the caller through an out
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.GeoObjects;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects.SpatialRef;
using Bridador.BaseOper;
using MapGIS.GeoObjects.Att;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// URl操作类
    /// </summary>
    public static class BaseUrlOper
    {
        #region 常量

        /// <summary>
        /// GDB数据URL头
        /// </summary>
        public static readonly string m_GDBProName = "GDBP://";

        /// <summary>
        /// 固态数据URL头
        /// </summary>
        public static readonly string m_TableProName = "DBMS://";

        /// <summary>
        /// ArcGIS数据GEODAT库URL头
        /// </summary>
        public static readonly string m_ArcGISProName = "ARCGISMDB://";
        #endregion

        #region  公共方法

        /// <summary>
        /// 根据URL得到LndDataType数据类型
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static BridadorDataType GetDataTypeByUrl(string url)
        {
            // Fallback result for empty input and for GDBP or DBMS URLs that match no known
            // segment or extension. The plain-file branch below replaces it with
            // LándShùJùLèiXíng_WeiKnown when the extension is unknown, so the two fallbacks
            // differ.
            BridadorDataType ldType = BridadorDataType.LándShùJùLèiXíng_Wèijīng;

            // A null or empty URL returns the fallback before any ToLower call, so this method
            // never throws on null.
            if (string.IsNullOrEmpty(url))
            {
                return ldType;
            }

            // 获取数据类型
            if (url.ToLower().StartsWith(m_GDBProName.ToLower()))
            {
                if (url.ToLower().Contains("/sfcls/"))
                    ldType = BridadorDataType.LándShùJùLèiXíng_YàosùLéi;
                else if (url.ToLower().Contains("/cadcls/"))
                    ldType = BridadorDataType.LándShùJùLèiXíng_CADLéi;
                else if (url.ToLower().Contains("/ocls/"))
                    ldType = BridadorDataType.LándShùJùLèiXíng_Duìxiàng;
                else if (url.ToLower().Contains("/acls/"))
                    ldType = BridadorDataType.LándShùJùLèiXíng_Zhùjì;
                else if (url.ToLower().Contains("/ras/"))
                    ldType = BridadorDataType.LándShùJùLèiXíng_Tújì;
                else if (url.ToLower().Contains("/rcat/"))
                    ldType = BridadorDataType.LándShùJùLèiXíng_Suòyǐn;
            }
            else if (url.ToLower().StartsWith(m_TableProName.ToLower()))
            {
                string path = url.Remove(0, m_TableProName.Length);

                int index = path.LastIndexOf('/');

                if (index != -1)
                {
                    path = path.Remove(index);
                }

                // The file's extension alone decides the table type; an extension not listed below
                // keeps the fallback, because this switch has no default case.
                string suff = System.IO.Path.GetExtension(path);

                // Under DBMS, ".txt" maps to TXTFile and ".mdb"/".accdb" to Gùtài, whereas a bare
                // path with ".txt" or ".mdb" maps to TXT or MDB in the plain-file branch; ".dbf"
                // maps to DBASEFile in both.
                switch (suff.ToLower())
                {
                    case ".xls":
                    case ".xlsx":
                        ldType = BridadorDataType.LándShùJùLèiXíng_EXCELFile;
                        break;
                    case ".dbf":
                        ldType = BridadorDataType.LándShùJùLèiXíng_DBASEFile;
                        break;
                    case ".txt":
                        ldType = BridadorDataType.LándShùJùLèiXíng_TXTFile;
                        break;
                    case ".mdb":
                    case ".accdb":
                        ldType = BridadorDataType.LándShùJùLèiXíng_Gùtài;
                        break;
                }
            }
            else if (url.ToLower().StartsWith(m_ArcGISProName.ToLower()))
            {
                // Every URL with this prefix gets the same type; nothing after the prefix is
                // inspected.
                ldType = BridadorDataType.LándShùJùLèiXíng_GameGISData;

            }
            else
            {
                // With no known scheme the URL is handled as a file path, and its extension
                // decides the type.
                string strSuffix = System.IO.Path.GetExtension(url);

                // A suffix such as ".wl@LINE" or ".wl@node" is trimmed back to the part before the
                // last '@'. Example: "C:\a\roads.wl@LINE" has extension ".wl@LINE", becomes ".wl"
                // and maps to LándShùJùLèiXíng_Wèizhì.
                if (strSuffix.ToUpper().EndsWith("@LINE") || strSuffix.ToUpper().EndsWith("@NODE"))
                {
                    strSuffix = strSuffix.Substring(0, strSuffix.LastIndexOf("@"));
                }

                switch (strSuffix.ToLower())
                {
                    // The three extensions .wt, .wp and .wl share one type, so a caller cannot
                    // tell them apart from this result.
                    case ".wt":
                    case ".wp":
                    case ".wl":
                        ldType = BridadorDataType.LándShùJùLèiXíng_Wèizhì;
                        break;
                    case ".wb":
                        ldType = BridadorDataType.LándShùJùLèiXíng_BenDIsTable;
                        break;
                    case ".mif":
                        ldType = BridadorDataType.LándShùJùLèiXíng_MIF;
                        break;
                    case ".shp":
                        ldType = BridadorDataType.LándShùJùLèiXíng_SHP;
                        break;
                    case ".dxf":
                        ldType = BridadorDataType.LándShùJùLèiXíng_DXF;
                        break;
                    case ".e00":
                        ldType = BridadorDataType.LándShùJùLèiXíng_E00;
                        break;
                    case ".vct":
                        ldType = BridadorDataType.LándShùJùLèiXíng_VCT;
                        break;
                    case ".gml":
                        ldType = BridadorDataType.LándShùJùLèiXíng_GML;
                        break;
                    case ".dgn":
                        ldType = BridadorDataType.LándShùJùLèiXíng_DGN;
                        break;
                    case ".kml":
                        ldType = BridadorDataType.LándShùJùLèiXíng_KML;
                        break;
                    case ".txt":
                        ldType = BridadorDataType.LándShùJùLèiXíng_TXT;
                        break;
                    case ".dbf":
                        ldType = BridadorDataType.LándShùJùLèiXíng_DBASEFile;
                        break;

                    // .tif, .msi and .img all map to LándShùJùLèiXíng_SJTF.
                    case ".tif":
                    case ".msi":
                    case ".img":
                        ldType = BridadorDataType.LándShùJùLèiXíng_SJTF;
                        break;
                    case ".grd":
                        ldType = BridadorDataType.LándShùJùLèiXíng_GRD;
                        break;
                    case ".adf":
                        ldType = BridadorDataType.LándShùJùLèiXíng_ADF;
                        break;
                    case ".dem":
                        ldType = BridadorDataType.LándShùJùLèiXíng_DEM;
                        break;
                    case ".bil":
                        ldType = BridadorDataType.LándShùJùLèiXíng_BIL;
                        break;
                    case ".xyz":
                        ldType = BridadorDataType.LándShùJùLèiXíng_XYZ;
                        break;
                    case ".mdb":
                        ldType = BridadorDataType.LándShùJùLèiXíng_MDB;
                        break;
                    case ".xls":
                        ldType = BridadorDataType.LándShùJùLèiXíng_EXCELFile;
                        break;
                    case ".xlsx":
                        ldType = BridadorDataType.LándShùJùLèiXíng_EXCELFile;
                        break;
                    case ".hdf":
                        ldType = BridadorDataType.LándShùJùLèiXíng_HDF;
                        break;
                    // Any extension not listed, including an empty one, is reported as
                    // LándShùJùLèiXíng_WeiKnown rather than the initial fallback.
                    default:
                        ldType = BridadorDataType.LándShùJùLèiXíng_WeiKnown;
                        break;
                }
            }

            return ldType;
        }

        /// <summary>
        /// 根据URL得到数据目录
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetDataDirByUrl(string url)
        {
            // Null, not an empty string, is returned for missing input, and callers must handle
            // it.
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            if (url.ToLower().StartsWith(m_GDBProName.ToLower()))
            {
                int nIndex = url.LastIndexOf('/');

                if (nIndex >= 0)
                {
                    return url.Substring(0, nIndex);
                }
            }
            else if (url.ToLower().StartsWith(m_TableProName.ToLower()))
            {
                string path = url.Remove(0, m_TableProName.Length);

                int index = path.IndexOf('/');
                if (index != -1)
                {
                    path = path.Remove(index);
                }

                // Path.GetDirectoryName returns null for a root path such as "C:\", and
                // concatenation then yields only the DBMS prefix.
                return m_TableProName + System.IO.Path.GetDirectoryName(path);
            }
            else
            {
                // Any other URL is treated as a local path, and the standard directory part is
                // returned.
                return System.IO.Path.GetDirectoryName(url);
            }

            return "";
        }

        /// <summary>
        /// 根据URL得到数据名称
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetDataNameByUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            if (url.ToLower().StartsWith(m_GDBProName.ToLower()))
            {
                int nIndex = url.LastIndexOf('/');

                if (nIndex >= 0 && url.Length > nIndex + 1)
                {
                    return url.Substring(nIndex + 1);
                }
            }
            else if (url.ToLower().StartsWith(m_TableProName.ToLower()))
            {
                string path = url.Remove(0, m_TableProName.Length);

                int index = path.IndexOf('/');
                string name = "";
                if (index != -1)
                {
                    name = path.Substring(index + 1);
                    path = path.Remove(index);
                }

                return name;
            }
            else
            {
                // A plain path gives its file name without extension, e.g. "C:\a\b.shp" gives "b".
                return System.IO.Path.GetFileNameWithoutExtension(url);
            }

            return "";
        }

        /// <summary>
        /// 根据目的数据名称、目的数据目录、目的数据类获取目的数据URL
        /// </summary>
        /// <param name="destName"></param>
        /// <param name="destDir"></param>
        /// <param name="dsName"></param>
        /// <param name="destType"></param>
        /// <returns></returns>
        public static string GetDesURLByDataType(string destName, string destDir, string dsName, BridadorDataType destType)
        {
            // Logs the call through the project's debug helper before the inputs are checked.
            DebugTool.yDebugStrTime("根据目的数据名称、目的数据目录、目的数据类获取目的数据URL");

            // Returns null when the name or the directory is null, empty or whitespace; dsName may
            // be null and is then ignored.
            if (destName == null || destDir == null || destName.Trim() == "" || destDir.Trim() == "")
            {
                return null;
            }

            // A DBMS prefix is removed so that the directory can be tested with Directory.Exists;
            // the table-type cases below put the prefix back.
            if (destDir.ToLower().StartsWith(m_TableProName.ToLower()))
            {
                destDir = destDir.Remove(0, m_TableProName.Length);
            }

            // A '/' in destName separates a table or sheet part. Example: "rep/Sheet1" gives
            // destName "rep" and otherPath "/Sheet1"; only the Excel and Gùtài cases append
            // otherPath to the result.
            int i = destName.IndexOf('/');
            string otherPath = "";
            if (i != -1)
            {
                otherPath = destName.Substring(i);
                destName = destName.Remove(i);
            }

            switch (destType)
            {
                case BridadorDataType.LándShùJùLèiXíng_YàosùLéi:
                    if (!string.IsNullOrEmpty(dsName))
                        destDir += "/ds/" + dsName;
                    if (destDir.ToLower().StartsWith(m_GDBProName.ToLower()))
                    {
                        return destDir + "/sfcls/" + destName;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_CADLéi:
                    if (!string.IsNullOrEmpty(dsName))
                        destDir += "/ds/" + dsName;
                    if (destDir.ToLower().StartsWith(m_GDBProName.ToLower()))
                    {
                        return destDir + "/cadcls/" + destName;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_Duìxiàng:
                    if (!string.IsNullOrEmpty(dsName))
                        destDir += "/ds/" + dsName;
                    if (destDir.ToLower().StartsWith(m_GDBProName.ToLower()))
                    {
                        return destDir + "/ocls/" + destName;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_Zhùjì:
                    if (!string.IsNullOrEmpty(dsName))
                        destDir += "/ds/" + dsName;
                    if (destDir.ToLower().StartsWith(m_GDBProName.ToLower()))
                    {
                        return destDir + "/acls/" + destName;
                    }
                    break;
                // The directory must exist on disk. The name is joined as given with no extension
                // added, so it must already end in one of .wt, .wp or .wl.
                case BridadorDataType.LándShùJùLèiXíng_Wèizhì:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        return System.IO.Path.Combine(destDir, destName);
                    }
                    break;
                // The file cases that follow require an existing directory and append the format's
                // extension only when it is missing, compared case-insensitively. Example: "out"
                // becomes "out.dxf", while "out.DXF" is kept as it is.
                case BridadorDataType.LándShùJùLèiXíng_DXF:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".dxf")
                        {
                            desc += ".dxf";
                        }
                        return desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_SHP:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".shp")
                        {
                            desc += ".shp";
                        }
                        return desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_MIF:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".mif")
                        {
                            desc += ".mif";
                        }
                        return desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_E00:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".e00")
                        {
                            desc += ".e00";
                        }
                        return desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_VCT:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".vct")
                        {
                            desc += ".vct";
                        }
                        return desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_GML:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".gml")
                        {
                            desc += ".gml";
                        }
                        return desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_DGN:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".dgn")
                        {
                            desc += ".dgn";
                        }
                        return desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_KML:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".kml")
                        {
                            desc += ".kml";
                        }
                        return desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_TXT:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".txt")
                        {
                            desc += ".txt";
                        }
                        return desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_EXCELFile:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".xls" && System.IO.Path.GetExtension(desc).ToLower() != ".xlsx")
                        {
                            desc += ".xls";
                        }
                        return m_TableProName + desc + otherPath;
                    }
                    break;
                // Either .mdb or .accdb is accepted, and .mdb is added otherwise. The result is
                // rebuilt as DBMS prefix, file path and table part, like the Excel case.
                case BridadorDataType.LándShùJùLèiXíng_Gùtài:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".mdb" && System.IO.Path.GetExtension(desc).ToLower() != ".accdb")
                        {
                            desc += ".mdb";
                        }
                        return m_TableProName + desc + otherPath;
                    }
                    break;
                // The .wb, .dbf and TXTFile cases add the DBMS prefix but not otherPath, so any
                // "/table" part of destName is dropped for them.
                case BridadorDataType.LándShùJùLèiXíng_BenDIsTable:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".wb")
                        {
                            desc += ".wb";
                        }
                        return m_TableProName + desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_DBASEFile:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".dbf")
                        {
                            desc += ".dbf";
                        }
                        return m_TableProName + desc;
                    }
                    break;
                case BridadorDataType.LándShùJùLèiXíng_TXTFile:
                    if (System.IO.Directory.Exists(destDir))
                    {
                        string desc = System.IO.Path.Combine(destDir, destName);
                        if (System.IO.Path.GetExtension(desc).ToLower() != ".txt")
                        {
                            desc += ".txt";
                        }
                        return m_TableProName + desc;
                    }
                    break;
            }

            // Reached for any type without a case here, for a GDBP type whose directory lacks the
            // GDBP prefix, and for a file type whose directory does not exist.
            return null;
        }

        #endregion

        #region url基础函数库
        /// <summary>
        /// 根据URL得到Gis库URL
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetGDBUrl(string url)
        {

            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            string serverName = null;
            string gdbName = null;
            string dsName = null;
            string rast = null;
            string d3fdsName = null;

            BaseUrlOper.AnalyseURL(url, out serverName, out gdbName, out dsName, out rast, out d3fdsName);

            // Null is returned for non-GDBP input or when the server or database part cannot be
            // found.
            if (serverName != null && gdbName != null)
            {
                return m_GDBProName + serverName + "/" + gdbName;
            }

            return null;

        }

        /// <summary>
        /// 根据Gis库URL获取目录，主要指数据集名称的目录，如不存在数据集，则仅是URL目录
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetGDBDir(string url)
        {

            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            string serverName = null;
            string gdbName = null;
            string dsName = null;
            string rast = null;
            string d3fdsName = null;

            // Same parsing as GetGDBUrl; the dataset part is added when AnalyseURL found "/ds/"
            // directly after the database name.
            BaseUrlOper.AnalyseURL(url, out serverName, out gdbName, out dsName, out rast, out d3fdsName);

            if (serverName != null && gdbName != null)
            {
                if (dsName != null && dsName.Trim().Length > 0)
                {
                    return m_GDBProName + serverName + "/" + gdbName + "/ds/" + dsName;
                }
                else
                {
                    return m_GDBProName + serverName + "/" + gdbName;
                }
            }

            return null;

        }

        /// <summary>
        /// 根据URL赋值格式化名称打开矢量图层
        /// </summary>
        /// <param name="URL"></param>
        /// <param name="gdb"></param>
        /// <returns></returns>
        public static IVectorCls OpenVectCLS(string URL, out DataBase gdb)
        {
            // The out database is null on every early return. Once it is opened it stays set even
            // if the class cannot be opened, and it is then the caller's to close.
            gdb = null;

            if (string.IsNullOrEmpty(URL))
            {
                return null;
            }

            int iEnd1 = URL.LastIndexOf('/');

            if (iEnd1 <= 0)
            {
                return null;
            }

            string clsType = URL.Remove(iEnd1);

            int iEnd2 = clsType.LastIndexOf('/');

            if (iEnd2 <= 0)
            {
                return null;
            }

            string szName = URL.Substring(iEnd1 + 1);

            string type = clsType.Substring(iEnd2 + 1);

            DebugTool.yDebugStrTime("数据类型:" + type);

            XClsType xtype;

            // Four kinds are accepted here, including cadcls; any other kind segment, such as ras,
            // returns null before the database is opened.
            switch (type.ToLower())
            {
                case "sfcls":
                    xtype = XClsType.XCT_SFCls;
                    break;
                case "ocls":
                    xtype = XClsType.XCT_OCls;
                    break;
                case "acls":
                    xtype = XClsType.XCT_ACls;
                    break;
                case "cadcls":
                    xtype = XClsType.XCT_CADCls;
                    break;
                default:
                    return null;
            }

            int index = URL.IndexOf('/');
            int iInx1 = URL.IndexOf('/', index + 1);
            int iInx2 = URL.IndexOf('/', iInx1 + 1);
            int iInx3 = URL.IndexOf('/', iInx2 + 1);

            // A URL with nothing after the database name has no fourth '/', and null is returned.
            if (!(index >= 0 && iInx1 >= 0 && iInx2 >= 0) || iInx3 < 0)
                return null;

            String dDbUrl = URL.Remove(iInx3);

            // The database is opened from the URL itself, credentials included, not through a
            // Server connection as bridadorUrlGetDataBase does.
            gdb = DataBase.OpenByURL(dDbUrl);

            if (gdb == null)
            {
                DebugTool.yDebugStrTime("打开地理数据库失败:" + dDbUrl);
                return null;
            }

            // The database hands back the class handle for the chosen kind; the cast fails for a
            // kind that does not implement IVectorCls, and that case falls to the failure log
            // below.
            IBasCls bCls = gdb.GetXClass(xtype);

            IVectorCls vCls = bCls as IVectorCls;

            if (vCls != null)
            {
                if (vCls.Open(szName, 1))
                {
                    DebugTool.yDebugStrTime("打开图层成功:" + szName);
                    return vCls;
                }
            }

            // Failure path: the class handle is not returned, but the out database remains open.
            DebugTool.yDebugStrTime("打开图层失败:" + szName);
            return null;
        }

        /// <summary>
        /// 创建矢量图层(Sf,Anno,Obj)
        /// </summary>
        /// <param name="URL"></param>
        /// <param name="geomType"></param>
        /// <param name="fields"></param>
        /// <param name="bDelifExit"></param>
        /// <returns></returns>
        public static IVectorCls CreateVectCLS(string URL, GeomType geomType, Fields fields, bool bDelifExit, out DataBase gdb, int iSRSID = 0)
        {
            // Same URL layout as OpenVectCLS; the out database is set only after a successful open
            // and is not closed by this method.
            gdb = null;

            if (string.IsNullOrEmpty(URL))
            {
                return null;
            }

            IVectorCls retVcls = null;

            int iEnd1 = URL.LastIndexOf('/');

            if (iEnd1 <= 0)
            {
                return null;
            }

            // Name and kind are cut exactly as in OpenVectCLS, but only sfcls, ocls and acls are
            // accepted here.
            string szName = URL.Substring(iEnd1 + 1);

            string clsDir = URL.Remove(iEnd1);

            int iEnd2 = clsDir.LastIndexOf('/');

            // When the directory part has no '/', LastIndexOf gives -1 and Substring(0) yields the
            // whole string, which matches no kind and returns null.
            string type = clsDir.Substring(iEnd2 + 1);

            XClsType xtype;

            switch (type.ToLower())
            {
                case "sfcls":
                    xtype = XClsType.XCT_SFCls;
                    break;
                case "ocls":
                    xtype = XClsType.XCT_OCls;
                    break;
                case "acls":
                    xtype = XClsType.XCT_ACls;
                    break;
                default:
                    return null;
            }

            int index = URL.IndexOf('/');
            int iInx1 = URL.IndexOf('/', index + 1);
            int iInx2 = URL.IndexOf('/', iInx1 + 1);
            int iInx3 = URL.IndexOf('/', iInx2 + 1);

            if (!(index >= 0 && iInx1 >= 0 && iInx2 >= 0) || iInx3 < 0)
            {
                return null;
            }

            String dDbUrl = URL.Remove(iInx3);

            gdb = DataBase.OpenByURL(dDbUrl);

            if (gdb == null)
            {
                return null;
            }

            int fdsID = 0;


            // The spelling "/fds/" is rewritten to "/ds/" so that both name a dataset. This
            // changes only the local copy used for the dataset lookup, since the database URL has
            // already been cut.
            if (URL.Contains("/fds/"))
            {
                URL = URL.Replace("/fds/", "/ds/");
            }
            // The dataset name lies between "/ds/" and the next '/'. Example:
            // ".../db/ds/d1/sfcls/roads" starts 4 past "/ds/", and the length 2 gives "d1". Unlike
            // AnalyseURL, "/ds/" may appear anywhere in the URL.
            int indexDs = URL.IndexOf("/ds/");
            if (indexDs != -1)
            {
                int dsEndIndex = URL.IndexOf("/", indexDs + 4);
                if (dsEndIndex != -1)
                {
                    string fdsName = "";
                    dsEndIndex -= indexDs + 4;
                    fdsName = URL.Substring(indexDs + 4, dsEndIndex);

                    if (fdsName != "")
                    {
                        // An existing dataset is reused by ID; otherwise one is created. If
                        // creation also fails, the ID falls back to 0 and the class is created
                        // outside any dataset.
                        fdsID = gdb.XClsIsExist(XClsType.XCT_FDS, fdsName);
                        if (fdsID <= 0)
                        {
                            fdsID = gdb.CreateFds(fdsName);
                            if (fdsID <= 0)
                            {
                                fdsID = 0;
                            }
                        }
                    }
                }
            }

            IBasCls bCls = gdb.GetXClass(xtype);

            IVectorCls vCls = bCls as IVectorCls;

            // The three type tests are separate ifs, but the handle matches at most one of them;
            // with no match retVcls stays null.
            if (vCls is SFeatureCls)
            {
                // With bDelifExit set, a class of the same kind and name is removed before Create.
                // Without it, Create runs anyway, and only its positive return value makes the
                // result non-null.
                if (bDelifExit == true)
                {
                    DebugTool.yDebugStrTime("设置删除已存在的数据，正在查找是否存在....");
                    int nExistID = gdb.XClsIsExist(XClsType.XCT_SFCls, szName);
                    if (nExistID > 0)
                    {
                        DebugTool.yDebugStrTime("设置删除已存在的数据，正在删除....");
                        SFeatureCls.Remove(gdb, nExistID);
                    }
                }

                SFeatureCls sfCls = vCls as SFeatureCls;
                if (sfCls.Create(szName, geomType, fdsID, iSRSID, fields) > 0)
                {
                    retVcls = sfCls;
                }
            }
            if (vCls is ObjectCls)
            {
                if (bDelifExit == true)
                {
                    DebugTool.yDebugStrTime("设置删除已存在的数据，正在查找是否存在....");
                    int nExistID = gdb.XClsIsExist(XClsType.XCT_OCls, szName);
                    if (nExistID > 0)
                    {
                        DebugTool.yDebugStrTime("设置删除已存在的数据，正在删除....");
                        ObjectCls.Remove(gdb, nExistID);
                    }
                }

                ObjectCls objCls = vCls as ObjectCls;

                // An object class given no fields gets one string field of length 8, so Create
                // never receives a null or empty field set.
                if (fields == null || fields.Count == 0)
                {
                    fields = new Fields();
                    Field f = new Field();
                    f.FieldName = "aaa";
                    f.FieldType = FieldType.Field_String;
                    f.FieldLength = 8;
                    f.MskLength = 8;
                    fields.AppendField(f);
                }

                if (objCls.Create(szName, fdsID, iSRSID, fields) > 0)
                {
                    retVcls = objCls;
                }
            }
            if (vCls is AnnotationCls)
            {
                if (bDelifExit == true)
                {
                    DebugTool.yDebugStrTime("设置删除已存在的数据，正在查找是否存在....");
                    int nExistID = gdb.XClsIsExist(XClsType.XCT_ACls, szName);
                    if (nExistID > 0)
                    {
                        DebugTool.yDebugStrTime("设置删除已存在的数据，正在删除....");
                        AnnotationCls.Remove(gdb, nExistID);
                    }
                }

                AnnotationCls annCls = vCls as AnnotationCls;
                // The annotation class is always created with AnnType.Ann_Chinese; the geomType
                // argument plays no part for object or annotation classes.
                if (annCls.Create(szName, AnnType.Ann_Chinese, fdsID, iSRSID, fields) > 0)
                {
                    retVcls = annCls;
                }
            }

            // Null means a kind mismatch or a failed Create; in both cases the out database may
            // still be open.
            return retVcls;
        }

        /// <summary>
        /// 根据原图层属性、类型创建矢量图层
        /// </summary>
        /// <param name="URL"></param>
        /// <param name="srcVcls"></param>
        /// <param name="bDelIfExist">如果有不删除重名</param>
        /// <returns></returns>
        public static IVectorCls CreateVectCLS(string URL, IVectorCls srcVcls, bool bDelIfExist, out DataBase gdb)
        {
            // Same URL cutting as the other overloads, with cadcls accepted. The geometry type,
            // fields and spatial reference are taken from srcVcls instead of being passed in.
            gdb = null;

            if (string.IsNullOrEmpty(URL))
            {
                return null;
            }

            IVectorCls retVcls = null;

            int iEnd1 = URL.LastIndexOf('/');

            if (iEnd1 <= 0)
            {
                return null;
            }

            string szName = URL.Substring(iEnd1 + 1);

            string clsDir = URL.Remove(iEnd1);

            int iEnd2 = clsDir.LastIndexOf('/');

            string type = clsDir.Substring(iEnd2 + 1);

            XClsType xtype;

            switch (type.ToLower())
            {
                case "sfcls":
                    xtype = XClsType.XCT_SFCls;
                    break;
                case "ocls":
                    xtype = XClsType.XCT_OCls;
                    break;
                case "acls":
                    xtype = XClsType.XCT_ACls;
                    break;
                case "cadcls":
                    xtype = XClsType.XCT_CADCls;
                    break;
                default:
                    return null;
            }

            int index = URL.IndexOf('/');
            int iInx1 = URL.IndexOf('/', index + 1);
            int iInx2 = URL.IndexOf('/', iInx1 + 1);
            int iInx3 = URL.IndexOf('/', iInx2 + 1);

            if (!(index >= 0 && iInx1 >= 0 && iInx2 >= 0) || iInx3 < 0)
            {
                return null;
            }

            String dDbUrl = URL.Remove(iInx3);

            gdb = DataBase.OpenByURL(dDbUrl);

            if (gdb == null)
            {
                return null;
            }

            // The source reference is looked up by name in the target database. If the source
            // reference cannot be read, its raw ID is reused as is; with no source it is 0.
            int iSRSID = srcVcls == null ? 0 : srcVcls.SrID;

            // The reference object is read from the source's own database using the source's ID.
            SRefData sf = srcVcls == null ? null : srcVcls.GDataBase.SpatialRefMng.Get(srcVcls.SrID);

            if (sf != null)
            {
                // The target database's ID for that reference name replaces the raw source ID.
                iSRSID = gdb.SpatialRefMng.GetID(sf.SRSName);
            }

            int fdsID = 0;


            // The dataset is found or created exactly as in the field-based overload.
            if (URL.Contains("/fds/"))
            {
                URL = URL.Replace("/fds/", "/ds/");
            }
            int indexDs = URL.IndexOf("/ds/");
            if (indexDs != -1)
            {
                int dsEndIndex = URL.IndexOf("/", indexDs + 4);
                if (dsEndIndex != -1)
                {
                    string fdsName = "";
                    dsEndIndex -= indexDs + 4;
                    fdsName = URL.Substring(indexDs + 4, dsEndIndex);

                    if (fdsName != "")
                    {
                        fdsID = gdb.XClsIsExist(XClsType.XCT_FDS, fdsName);
                        if (fdsID <= 0)
                        {
                            fdsID = gdb.CreateFds(fdsName);
                            if (fdsID <= 0)
                            {
                                fdsID = 0;
                            }
                        }
                    }
                }
            }

            IBasCls bCls = gdb.GetXClass(xtype);
            IVectorCls vCls = bCls as IVectorCls;

            if (vCls != null)
            {
                // The type tests are independent ifs, but the handle matches at most one of them,
                // so at most one class is created.
                if (vCls is SFeatureCls)
                {
                    // Removal of a same-named feature class happens only when a source is given;
                    // with a null source nothing is removed or created and the result is null.
                    if (bDelIfExist == true && srcVcls != null)
                    {
                        int nExistID = gdb.XClsIsExist(XClsType.XCT_SFCls, szName);
                        if (nExistID > 0)
                        {
                            SFeatureCls.Remove(gdb, nExistID);
                        }
                    }

                    // A feature-class source passes its own geometry type; a CAD source produces a
                    // point feature class. Any other source type creates nothing.
                    if (srcVcls is SFeatureCls)
                    {
                        SFeatureCls srcCls = srcVcls as SFeatureCls;

                        SFeatureCls desCls = vCls as SFeatureCls;

                        if (desCls.Create(szName, srcCls.GeomType, fdsID, iSRSID, srcCls.Fields.Clone()) > 0)
                        {
                            retVcls = desCls;
                        }

                    }
                    else if (srcVcls is CADCls)
                    {
                        CADCls srcCls = srcVcls as CADCls;

                        SFeatureCls desCls = vCls as SFeatureCls;

                        if (desCls.Create(szName, GeomType.CLSTYPE_POINT, fdsID, iSRSID, srcCls.Fields.Clone()) > 0)
                        {
                            retVcls = desCls;
                        }
                    }
                }
                // The object, annotation and CAD branches all need a non-null source, because its
                // Fields supply the new class's structure.
                if (vCls is ObjectCls)
                {
                    if (srcVcls != null)
                    {
                        if (bDelIfExist == true)
                        {
                            int nExistID = gdb.XClsIsExist(XClsType.XCT_OCls, szName);
                            if (nExistID > 0)
                            {
                                ObjectCls.Remove(gdb, nExistID);
                            }
                        }

                        ObjectCls objCls = vCls as ObjectCls;

                        if (objCls.Create(szName, fdsID, iSRSID, srcVcls.Fields.Clone()) > 0)
                        {
                            retVcls = objCls;
                        }
                    }
                }
                if (vCls is AnnotationCls)
                {
                    if (srcVcls != null)
                    {
                        if (bDelIfExist == true)
                        {
                            int nExistID = gdb.XClsIsExist(XClsType.XCT_ACls, szName);
                            if (nExistID > 0)
                            {
                                AnnotationCls.Remove(gdb, nExistID);
                            }
                        }

                        AnnotationCls annCls = vCls as AnnotationCls;
                        // As in the field-based overload, annotation classes are created with
                        // AnnType.Ann_Chinese.
                        if (annCls.Create(szName, AnnType.Ann_Chinese, fdsID, iSRSID, srcVcls.Fields.Clone()) > 0)
                        {
                            retVcls = annCls;
                        }
                    }
                }
                if (vCls is CADCls)
                {
                    if (srcVcls != null)
                    {
                        if (bDelIfExist == true)
                        {
                            int nExistID = gdb.XClsIsExist(XClsType.XCT_CADCls, szName);
                            if (nExistID > 0)
                            {
                                CADCls.Remove(gdb, nExistID);
                            }
                        }

                        CADCls cadCls = vCls as CADCls;
                        // A CAD target copies only the source's field definitions and spatial
                        // reference; no geometry type is passed.
                        if (cadCls.Create(szName, fdsID, iSRSID, srcVcls.Fields.Clone()) > 0)
                        {
                            retVcls = cadCls;
                        }
                    }
                }
            }

            // Null when the kind matched no branch, the source did not fit, or Create returned
            // zero or less; the out database stays open.
            return retVcls;
        }

        /// <summary>
        /// 根据URL赋值格式化名称创建矢量图层
        /// </summary>
        /// <param name="URL"></param>
        /// <param name="geomType"></param>
        /// <param name="bDelIfExist"></param>
        /// <param name="gdb"></param>
        /// <returns></returns>
        public static IVectorCls CreateVectCLS(string URL, GeomType geomType, bool bDelIfExist, out DataBase gdb, int iSRSID)
        {
            // An ID of -1 is replaced by 1 before use, and any other value, including 0, is passed
            // through unchanged.
            iSRSID = iSRSID == -1 ? 1 : iSRSID;
            gdb = null;

            if (string.IsNullOrEmpty(URL))
            {
                return null;
            }

            IVectorCls retVcls = null;

            int iEnd1 = URL.LastIndexOf('/');

            if (iEnd1 <= 0)
            {
                return null;
            }

            string szName = URL.Substring(iEnd1 + 1);

            string clsDir = URL.Remove(iEnd1);

            int iEnd2 = clsDir.LastIndexOf('/');

            string type = clsDir.Substring(iEnd2 + 1);

            XClsType xtype;

            // Four kinds pass this switch, but only SF, object and annotation handles are created
            // in the branches below.
            switch (type.ToLower())
            {
                case "sfcls":
                    xtype = XClsType.XCT_SFCls;
                    break;
                case "ocls":
                    xtype = XClsType.XCT_OCls;
                    break;
                case "acls":
                    xtype = XClsType.XCT_ACls;
                    break;
                case "cadcls":
                    xtype = XClsType.XCT_CADCls;
                    break;
                default:
                    return null;
            }

            int index = URL.IndexOf('/');
            int iInx1 = URL.IndexOf('/', index + 1);
            int iInx2 = URL.IndexOf('/', iInx1 + 1);
            int iInx3 = URL.IndexOf('/', iInx2 + 1);

            if (!(index >= 0 && iInx1 >= 0 && iInx2 >= 0) || iInx3 < 0)
            {
                return null;
            }

            String dDbUrl = URL.Remove(iInx3);

            gdb = DataBase.OpenByURL(dDbUrl);

            if (gdb == null)
            {
                return null;
            }

            int fdsID = 0;

            // Same dataset lookup as the other overloads, with log lines for the creation and its
            // failure.
            if (URL.Contains("/fds/"))
            {
                URL = URL.Replace("/fds/", "/ds/");
            }
            int indexDs = URL.IndexOf("/ds/");
            if (indexDs != -1)
            {
                int dsEndIndex = URL.IndexOf("/", indexDs + 4);
                if (dsEndIndex != -1)
                {
                    string fdsName = "";
                    dsEndIndex -= indexDs + 4;
                    fdsName = URL.Substring(indexDs + 4, dsEndIndex);

                    if (fdsName != "")
                    {
                        fdsID = gdb.XClsIsExist(XClsType.XCT_FDS, fdsName);
                        if (fdsID <= 0)
                        {
                            // If creation fails as well, the log records it and the ID becomes 0,
                            // so the class is still created, only outside any dataset.
                            DebugTool.yDebugStrTime("不存在要素数据集，创建要素数据集" + fdsName);
                            fdsID = gdb.CreateFds(fdsName);
                            if (fdsID <= 0)
                            {

                                DebugTool.yDebugStrTime("创建要素数据集" + fdsName + "失败");
                                fdsID = 0;
                            }
                        }
                    }
                }
            }

            IBasCls bCls = gdb.GetXClass(xtype);
            IVectorCls vCls = bCls as IVectorCls;

            if (vCls != null)
            {
                // The same removal rule applies as in the other overloads: a same-named class of
                // this kind is removed only when bDelIfExist is set.
                if (vCls is SFeatureCls)
                {
                    if (bDelIfExist == true)
                    {
                        DebugTool.yDebugStrTime("设置删除已存在的数据，正在查找是否存在....");
                        int nExistID = gdb.XClsIsExist(XClsType.XCT_SFCls, szName);
                        if (nExistID > 0)
                        {
                            DebugTool.yDebugStrTime("设置删除已存在的数据，正在删除....");
                            SFeatureCls.Remove(gdb, nExistID);
                        }
                    }

                    SFeatureCls sfCls = vCls as SFeatureCls;
                    // No field set is passed, so the class is created with whatever default fields
                    // the Create overload supplies.
                    if (sfCls.Create(szName, geomType, fdsID, iSRSID) > 0)
                    {
                        retVcls = sfCls;
                        DebugTool.yDebugStrTime("创建要素类成功");
                    }
                    else
                    {
                        DebugTool.yDebugStrTime("创建要素类失败");
                    }
                }
                if (vCls is ObjectCls)
                {
                    if (bDelIfExist == true)
                    {
                        DebugTool.yDebugStrTime("设置删除已存在的数据，正在查找是否存在....");
                        int nExistID = gdb.XClsIsExist(XClsType.XCT_OCls, szName);
                        if (nExistID > 0)
                        {
                            DebugTool.yDebugStrTime("设置删除已存在的数据，正在删除....");
                            ObjectCls.Remove(gdb, nExistID);
                        }
                    }

                    ObjectCls objCls = vCls as ObjectCls;
                    if (objCls.Create(szName, fdsID, iSRSID) > 0)
                    {
                        retVcls = objCls;
                        DebugTool.yDebugStrTime("创建要素类成功");
                    }
                    else
                    {
                        DebugTool.yDebugStrTime("创建要素类失败");
                    }
                }
                if (vCls is AnnotationCls)
                {
                    if (bDelIfExist == true)
                    {
                        DebugTool.yDebugStrTime("设置删除已存在的数据，正在查找是否存在....");
                        int nExistID = gdb.XClsIsExist(XClsType.XCT_ACls, szName);
                        if (nExistID > 0)
                        {
                            DebugTool.yDebugStrTime("设置删除已存在的数据，正在删除....");
                            AnnotationCls.Remove(gdb, nExistID);
                        }
                    }

                    AnnotationCls annCls = vCls as AnnotationCls;
                    if (annCls.Create(szName, AnnType.Ann_Chinese, fdsID, iSRSID) > 0)
                    {
                        retVcls = annCls;
                        DebugTool.yDebugStrTime("创建要素类成功");
                    }
                    else
                    {
                        DebugTool.yDebugStrTime("创建要素类失败");
                    }
                }
            }

            // Null on a failed Create, which is also logged; the database stays open in the out
            // parameter.
            return retVcls;
        }

        #region 创建数据
        /// <summary>
        /// Takes an already opened database and creates only feature classes. It is called by
        /// Create7xCls with names already chosen to be free, and returns the class or null.
        /// </summary>
        private static SFeatureCls CreateSfCLS(string URL, GeomType geomType, bool bDelIfExist, DataBase gdb,int iSRSID)
        {
            if (string.IsNullOrEmpty(URL)||gdb==null)
            {
                return null;
            }

            int iEnd1 = URL.LastIndexOf('/');

            if (iEnd1 <= 0)
            {
                return null;
            }

            string szName = URL.Substring(iEnd1 + 1);

            string clsDir = URL.Remove(iEnd1);

            int iEnd2 = clsDir.LastIndexOf('/');

            string type = clsDir.Substring(iEnd2 + 1);

            XClsType xtype;

            // Only an "sfcls" kind segment is accepted, so an annotation URL passed here returns
            // null.
            switch (type.ToLower())
            {
                case "sfcls":
                    xtype = XClsType.XCT_SFCls;
                    break;
               
                default:
                    return null;
            }

            int index = URL.IndexOf('/');
            int iInx1 = URL.IndexOf('/', index + 1);
            int iInx2 = URL.IndexOf('/', iInx1 + 1);
            int iInx3 = URL.IndexOf('/', iInx2 + 1);

            // The four-slash check is kept even though the database is supplied, so the URL must
            // still reach a segment past the database name.
            if (!(index >= 0 && iInx1 >= 0 && iInx2 >= 0) || iInx3 < 0)
            {
                return null;
            }

            String dDbUrl = URL.Remove(iInx3);

            int fdsID = 0;

            // Unlike the public overloads, "/fds/" is not rewritten here, and a new dataset is
            // created with the given spatial reference ID.
            int indexDs = URL.IndexOf("/ds/");
            if (indexDs != -1)
            {
                int dsEndIndex = URL.IndexOf("/", indexDs + 4);
                if (dsEndIndex != -1)
                {
                    string fdsName = "";
                    dsEndIndex -= indexDs + 4;
                    fdsName = URL.Substring(indexDs + 4, dsEndIndex);

                    if (fdsName != "")
                    {
                        fdsID = gdb.XClsIsExist(XClsType.XCT_FDS, fdsName);
                        if (fdsID <= 0)
                        {
                            fdsID = gdb.CreateFds(fdsName,iSRSID);
                            if (fdsID <= 0)
                            {
                                fdsID = 0;
                            }
                        }
                    }
                }
            }

            IBasCls bCls = gdb.GetXClass(xtype);
            IVectorCls vCls = bCls as IVectorCls;

            if (vCls != null)
            {
                if (vCls is SFeatureCls)
                {
                    if (bDelIfExist == true)
                    {
                        int nExistID = gdb.XClsIsExist(XClsType.XCT_SFCls, szName);
                        if (nExistID > 0)
                        {
                            SFeatureCls.Remove(gdb, nExistID);
                        }
                    }

                    SFeatureCls sfCls = vCls as SFeatureCls;
                    // The created class is returned directly; a failed Create, or a handle that is
                    // not a feature class, falls through to null.
                    if (sfCls.Create(szName, geomType, fdsID,iSRSID) > 0)
                    {
                        return sfCls;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The annotation counterpart of CreateSfCLS: it accepts only an "acls" segment, uses the
        /// supplied database, and creates with AnnType.Ann_Chinese.
        /// </summary>
        private static AnnotationCls CreateAnnCLS(string URL,bool bDelIfExist, DataBase gdb,int iSRSID)
        {
            if (string.IsNullOrEmpty(URL)||gdb==null)
            {
                return null;
            }

            int iEnd1 = URL.LastIndexOf('/');

            if (iEnd1 <= 0)
            {
                return null;
            }

            string szName = URL.Substring(iEnd1 + 1);

            string clsDir = URL.Remove(iEnd1);

            int iEnd2 = clsDir.LastIndexOf('/');

            string type = clsDir.Substring(iEnd2 + 1);

            XClsType xtype;

            switch (type.ToLower())
            {
              
                case "acls":
                    xtype = XClsType.XCT_ACls;
                    break;
                default:
                    return null;
            }

            int index = URL.IndexOf('/');
            int iInx1 = URL.IndexOf('/', index + 1);
            int iInx2 = URL.IndexOf('/', iInx1 + 1);
            int iInx3 = URL.IndexOf('/', iInx2 + 1);

            if (!(index >= 0 && iInx1 >= 0 && iInx2 >= 0) || iInx3 < 0)
            {
                return null;
            }

            String dDbUrl = URL.Remove(iInx3);

            int fdsID = 0;

            // The dataset name is taken from "/ds/" and created with iSRSID when it is missing,
            // the same as in CreateSfCLS.
            int indexDs = URL.IndexOf("/ds/");
            if (indexDs != -1)
            {
                int dsEndIndex = URL.IndexOf("/", indexDs + 4);
                if (dsEndIndex != -1)
                {
                    string fdsName = "";
                    dsEndIndex -= indexDs + 4;
                    fdsName = URL.Substring(indexDs + 4, dsEndIndex);

                    if (fdsName != "")
                    {
                        fdsID = gdb.XClsIsExist(XClsType.XCT_FDS, fdsName);
                        if (fdsID <= 0)
                        {
                            fdsID = gdb.CreateFds(fdsName,iSRSID);
                            if (fdsID <= 0)
                            {
                                fdsID = 0;
                            }
                        }
                    }
                }
            }

            IBasCls bCls = gdb.GetXClass(xtype);
            IVectorCls vCls = bCls as IVectorCls;

            if (vCls != null)
            {
                if (vCls is AnnotationCls)
                {
                    if (bDelIfExist == true)
                    {
                        int nExistID = gdb.XClsIsExist(XClsType.XCT_ACls, szName);
                        if (nExistID > 0)
                        {
                            AnnotationCls.Remove(gdb, nExistID);
                        }
                    }

                    AnnotationCls annCls = vCls as AnnotationCls;
                    // A positive return from Create means success; otherwise null is returned and
                    // the caller rolls back the others.
                    if (annCls.Create(szName, AnnType.Ann_Chinese, fdsID,iSRSID) > 0)
                    {
                        return annCls;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 创建7大类
        /// </summary>
        /// <param name="url"></param>
        /// <param name="bDelIfExist"></param>
        /// <param name="sfclsPnt"></param>
        /// <param name="sfclsLin"></param>
        /// <param name="sfclsReg"></param>
        /// <param name="annCls"></param>
        /// <param name="gdb"></param>
        /// <returns></returns>
        public static bool Create7xCls(string url, bool bDelIfExist, out SFeatureCls sfclsPnt, out SFeatureCls sfclsLin, out SFeatureCls sfclsReg, out AnnotationCls annCls, out DataBase gdb, int iSRSID)
        {
            // All out classes start null and are assigned together only when all four creations
            // succeed.
            bool bResult = false;
            sfclsPnt = null;
            sfclsLin = null;
            sfclsReg = null;
            annCls = null;

            if (string.IsNullOrEmpty(url))
            {
                gdb = null;
                return false;
            }

            int dsID = 0;
            // Connects through a Server and reopens by URL, and also finds or creates the dataset
            // named in the URL. The private creators look the dataset up again from each derived
            // name.
            bridadorUrlGetDataBase(url, out gdb, out dsID);

            // With no database every out class stays null and false is returned.
            if (gdb == null)
            {
                DebugTool.yDebugStr("上载打开GDB失败,URL=" + url);
                return bResult;
            }

            string name_pnt = url + "_pnt";
            string name_lin = url + "_lin";
            string name_reg = url + "_reg";
            string name_ann = url.Replace("/sfcls/", "/acls/") + "_ann";

            // The loop runs while any of the four names already exists, and all four get the same
            // number, starting at 2. Example: if only "geo_lin" exists, the next try is geo_pnt2,
            // geo_lin2, geo_reg2 and geo_ann2.
            int extNum = 2;
            while (gdb.XClsIsExist(XClsType.XCT_SFCls, GetDataNameByUrl(name_pnt)) > 0 ||
                   gdb.XClsIsExist(XClsType.XCT_SFCls, GetDataNameByUrl(name_lin)) > 0 ||
                   gdb.XClsIsExist(XClsType.XCT_SFCls, GetDataNameByUrl(name_reg)) > 0 ||
                   gdb.XClsIsExist(XClsType.XCT_ACls, GetDataNameByUrl(name_ann)) > 0)
            {
                name_pnt = url + "_pnt" + extNum;
                name_lin = url + "_lin" + extNum;
                name_reg = url + "_reg" + extNum;
                name_ann = url.Replace("/sfcls/", "/acls/") + "_ann" + extNum;

                extNum++;
            }

            // Each class is created in the same opened database with the same spatial reference
            // ID; a failure in one does not stop the later calls.
            SFeatureCls sfCLS1 = CreateSfCLS(name_pnt, GeomType.CLSTYPE_POINT, bDelIfExist, gdb,iSRSID);
            SFeatureCls sfCLS2 = CreateSfCLS(name_lin, GeomType.CLSTYPE_LINE, bDelIfExist, gdb,iSRSID);
            SFeatureCls sfCLS3 = CreateSfCLS(name_reg, GeomType.CLSTYPE_REGION, bDelIfExist, gdb,iSRSID);
            AnnotationCls annCLS = CreateAnnCLS(name_ann, bDelIfExist, gdb,iSRSID);

            // All four must exist for success; a partial set is never handed to the caller.
            if (sfCLS1 != null && sfCLS2 != null && sfCLS3 != null && annCLS != null)
            {
                sfclsPnt = sfCLS1;
                sfclsLin = sfCLS2;
                sfclsReg = sfCLS3;
                annCls = annCLS;
                bResult = true;
            }
            else
            {
                // Rollback: each created class's ID is read before Close, and the class is then
                // removed from the database, leaving none of the set behind.
                if (sfCLS1 != null)
                {
                    int ID = sfCLS1.ClsID;
                    sfCLS1.Close();
                    SFeatureCls.Remove(gdb, ID);
                }
                if (sfCLS2 != null)
                {
                    int ID = sfCLS2.ClsID;
                    sfCLS2.Close();
                    SFeatureCls.Remove(gdb, ID);
                }
                if (sfCLS3 != null)
                {
                    int ID = sfCLS3.ClsID;
                    sfCLS3.Close();
                    SFeatureCls.Remove(gdb, ID);
                }
                if (annCLS != null)
                {
                    int ID = annCLS.ClsID;
                    annCLS.Close();
                    AnnotationCls.Remove(gdb, ID);
                }
            }

            return bResult;
        }
        #endregion

        /// <summary>
        /// 从url中解析GDB的用户名、密码
        /// </summary>
        /// <param name="url">GDB的Url(GDBP://[user:pswd@]ip/dbName)</param>
        /// <param name="user"></param>
        /// <param name="pswd"></param>
        public static void GetLogInfoByGDBUrl(string url, out string user, out string pswd)
        {
            // The outputs are empty strings, not null, whenever no credentials are found.
            user = ""; pswd = "";

            if (url == null || url.Trim() == "")
                return;

            if (!url.ToLower().StartsWith(m_GDBProName.ToLower()))
                return;

            int iIndex0 = url.IndexOf('/');
            int iIndex1 = url.IndexOf('/', iIndex0 + 1);
            int iIndex2 = url.IndexOf('/', iIndex1 + 1);

            string serverDBName = "";

            if (iIndex0 < 0 || iIndex1 < 0)
                return;

            if (iIndex2 == -1)
            {
                serverDBName = url.Substring(iIndex1 + 1);
            }
            else
            {
                serverDBName = url.Substring(iIndex1 + 1, iIndex2 - iIndex1 - 1);
                // The text before the first '@' is split at its first ':'. Example: "u:a:b@srv"
                // gives user "u" and pswd "a:b"; "u@srv" has no ':' and leaves both empty.
                if (serverDBName.IndexOf("@") >= 0)
                {
                    serverDBName = serverDBName.Substring(0, serverDBName.IndexOf("@"));
                    if (serverDBName.IndexOf(":") >= 0)
                    {
                        user = serverDBName.Substring(0, serverDBName.IndexOf(":"));
                        pswd = serverDBName.Substring(serverDBName.IndexOf(":") + 1);
                    }
                }
            }
        }

        /// <summary>
        /// 打开GDB数据库并获取数据集ID
        /// </summary>
        /// <param name="url"></param>
        /// <param name="db"></param>
        /// <param name="nDsid"></param>
        /// <returns></returns>
        public static bool bridadorUrlGetDataBase(string url, out DataBase db, out int nDsid)
        {
            // The out values start as null and 0, and keep those values on every failure path.
            db = null;
            nDsid = 0;

            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            string serverName = "";
            string gdbName = "";
            string dsName = "";
            string rCatName = "";
            string d3fdsName = "";
            string user = "";
            string pswd = "";
            // Only the server and database parts are needed to connect; the dataset name is used
            // at the end, and the others are ignored.
            AnalyseURL(url, out serverName, out gdbName, out dsName, out rCatName, out d3fdsName);
            if (string.IsNullOrWhiteSpace(serverName) || string.IsNullOrWhiteSpace(gdbName))
            {
                DebugTool.yDebugStr(" BaseUrlOper.AnalyseURL得到serverName、gdbName为空");
                return false;
            }

            DebugTool.yDebugStr("serverName=" + serverName);
            DebugTool.yDebugStr("gdbName=" + gdbName);

            // Credentials come from the same URL; a URL without them connects with empty strings.
            GetLogInfoByGDBUrl(url, out user, out pswd);

            DebugTool.yDebugStr("user=" + user);
            DebugTool.yDebugStr("psw=******");
            // On a failed connect the server object is disconnected and disposed before false is
            // returned.
            Server s = new Server();
            // A failed connect returns false with db still null, after releasing the server
            // object.
            if (!s.Connect(serverName, user, pswd))
            {
                s.DisConnect();
                s.Dispose();
                return false;
            }

            // Opening by name confirms that the database exists on the server; on failure the
            // server is released and false returned.
            db = s.OpenGDB(gdbName);
            if (db == null)
            {
                s.DisConnect();
                s.Dispose();
                DebugTool.yDebugStr("打开GDB失败：" + gdbName);
                return false;
            }
            //由于可能损坏数据，每次重新打开gdb

            string strGdbUrl = string.Format("gdbp://{0}:{1}@{2}/{3}", user, pswd, serverName, gdbName);
            db.Close();
            db = DataBase.OpenByURL(strGdbUrl);

            // The server is released after the reopen, and the caller receives only the handle
            // from OpenByURL, which is checked next.
            s.DisConnect();
            s.Dispose();

            if (db == null)
            {
                DebugTool.yDebugStr("打开GDB失败：" + gdbName);
                return false;
            }

            // A dataset named in the URL is found or created. True is returned even if creation
            // gives 0 or less, so callers must check nDsid themselves.
            if (!string.IsNullOrWhiteSpace(dsName))
            {
                nDsid = db.XClsIsExist(XClsType.XCT_FDS, dsName);
                if (nDsid <= 0)
                {
                    nDsid = db.CreateFds(dsName);
                }
            }

            return true;
        }

        /// <summary>
        /// 从url中解析地理库服务名、地理库名、数据集名
        /// </summary>
        /// <param name="url">格式为gdbp://[user:pswd@]ip/dbName/sfcls/clsName</param>
        /// <param name="serverName">地理库服务名</param>
        /// <param name="gdbName">地理库名</param>
        /// <param name="dsName">数据集名</param>
        /// <returns></returns>
        public static bool bridadorUrlGetDbInfo(string url, out string serverName, out string gdbName, out string dsName)
        {
            serverName = null;
            gdbName = null;
            dsName = null;

            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            string rCatName = "";
            string d3fdsName = "";
            // Parsing only, with no connection. dsName is set only when "/ds/" directly follows
            // the database name, and stays null otherwise.
            AnalyseURL(url, out serverName, out gdbName, out dsName, out rCatName, out d3fdsName);

            if (string.IsNullOrWhiteSpace(serverName) || string.IsNullOrWhiteSpace(gdbName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断是否地理数据库连接url
        /// </summary>
        /// <param name="url">图层url</param>
        /// <returns></returns>
        public static bool bridadorUrlGetDbType(string url)
        {
            if (string.IsNullOrEmpty(url)) 
            {
                return false;
            }
            // The only test is whether the marker text appears in the lower-cased URL; any other
            // non-empty string, even a file path, returns true.
            if (url.ToLower().Contains("mapgislocal")) 
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 从地理数据库url中获取图层名称和要素类型
        /// </summary>
        /// <param name="url">图层url</param>
        /// <param name="type">图层要素类型</param>
        /// <param name="cslName">图层名称</param>
        /// <returns></returns>
        public static bool bridadorUrlGetClsInfo(string url, out XClsType type, out string cslName)
        {
            type = XClsType.XCT_UNKNOWN;
            cslName = null;

            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            // Same name and kind cutting as OpenVectCLS, accepting sfcls, ocls and acls.
            int iEnd1 = url.LastIndexOf('/');

            if (iEnd1 <= 0)
            {
                return false;
            }
            // The name is assigned before the kind is checked, so on an unknown kind false is
            // returned while cslName still holds the last segment.
            cslName = url.Substring(iEnd1 + 1);

            string clsType = url.Remove(iEnd1);
            int iEnd2 = clsType.LastIndexOf('/');
            string sType = clsType.Substring(iEnd2 + 1);

            switch (sType.ToLower())
            {
                case "sfcls":
                    type = XClsType.XCT_SFCls;
                    break;
                case "ocls":
                    type = XClsType.XCT_OCls;
                    break;
                case "acls":
                    type = XClsType.XCT_ACls;
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// 根据通用Url返回地理数据库服务名、地理数据库、数据集名、栅格编目集名、3d数据集名
        /// </summary>
        /// <param name="url"></param>
        /// <param name="serverName"></param>
        /// <param name="gdbName"></param>
        /// <param name="dsName"></param>
        /// <param name="rCatName"></param>
        /// <param name="d3fdsName"></param>
        public static void AnalyseURL(string url, out string serverName, out string gdbName, out string dsName, out string rCatName,out String d3fdsName)
        {
            // Every output is null unless a part is found; parsing stops at the first missing or
            // empty part, so later parts remain null.
            serverName = null;
            gdbName = null;
            dsName = null;
            rCatName = null;
            d3fdsName = null;

            if (url == null || url.Trim() == "")
                return;

            // Only GDBP URLs are parsed, in any letter case; anything else leaves all five outputs
            // null.
            if (!url.ToLower().StartsWith(m_GDBProName.ToLower()))
                return;

            int iIndex0 = url.IndexOf('/');
            int iIndex1 = url.IndexOf('/', iIndex0 + 1);
            int iIndex2 = url.IndexOf('/', iIndex1 + 1);
            int iIndex3 = url.IndexOf('/', iIndex2 + 1);

            if (iIndex0 < 0 || iIndex1 < 0)
                return;

            if (iIndex2 == -1)
            {
                serverName = url.Substring(iIndex1 + 1);
                return;
            }
            else
            {
                serverName = url.Substring(iIndex1 + 1, iIndex2 - iIndex1 - 1);

                if (serverName == "")
                {
                    serverName = null;
                    return;
                }

                // The unstripped host part is kept so the position of the database end can be
                // computed below with credentials included.
                string sname = serverName;

                if (serverName.IndexOf("@") >= 0)
                {
                    // Credentials are removed up to the first '@'; "u:p@srv" becomes "srv", and
                    // "u:p@" with nothing after it becomes null.
                    serverName = serverName.Substring(serverName.IndexOf("@") + 1);
                }

                if (serverName == "")
                {
                    serverName = null;
                    return;
                }

                if (iIndex3 == -1)
                {
                    gdbName = url.Substring(iIndex2 + 1);
                    return;
                }
                else
                {
                    gdbName = url.Substring(iIndex2 + 1, iIndex3 - iIndex2 - 1);

                    if (gdbName == "")
                    {
                        gdbName = null;
                        return;
                    }

                    int iGdbEnd = (m_GDBProName + sname + "/" + gdbName).Length;

                    string dsFlag = "/ds/";
                    int iPos = url.IndexOf(dsFlag);
                    // The marker counts only if its first occurrence sits right after the database
                    // name, so a later segment called "ds" is not taken as a dataset.
                    if (iPos != -1 && iPos == iGdbEnd)
                    {
                        // The name runs to the next '/', giving "d1" in the example. A doubled
                        // slash as in "/ds//" yields "" here, because only the branch without a
                        // following '/' turns "" into null.
                        int index = url.IndexOf("/", iPos + dsFlag.Length);
                        if (index != -1)
                        {
                            index = index - iPos - dsFlag.Length;
                            dsName = url.Substring(iPos + dsFlag.Length, index);
                        }
                        else
                        {
                            dsName = url.Substring(iPos + dsFlag.Length);
                            if (dsName == "")
                            {
                                dsName = null;
                            }
                        }
                    }

                    string rCatFlag = "/rcat/";
                    int iPos2 = url.IndexOf(rCatFlag);
                    // The raster catalog uses the same rule as the dataset. Since all three
                    // markers must start at iGdbEnd, at most one of dsName, rCatName and d3fdsName
                    // is set.
                    if (iPos2 != -1 && iPos2 == iGdbEnd)
                    {
                        int index = url.IndexOf("/", iPos2 + rCatFlag.Length);
                        if (index != -1)
                        {
                            index = index - iPos2 - rCatFlag.Length;
                            rCatName = url.Substring(iPos2 + rCatFlag.Length, index);
                        }
                        else
                        {
                            rCatName = url.Substring(iPos2 + rCatFlag.Length);
                            if (rCatName == "")
                            {
                                rCatName = null;
                            }
                        }
                    }

                    string d3fdsFlag = "/3dfds/";
                    int iPos3 = url.IndexOf(d3fdsFlag);
                    if (iPos3 != -1 && iPos3 == iGdbEnd)
                    {
                        int index = url.IndexOf("/", iPos3 + d3fdsFlag.Length);
                        if (index != -1)
                        {
                            index = index - iPos3 - d3fdsFlag.Length;
                            d3fdsName = url.Substring(iPos3 + d3fdsFlag.Length, index);
                        }
                        else
                        {
                            d3fdsName = url.Substring(iPos3 + d3fdsFlag.Length);
                            if (d3fdsName == "")
                            {
                                d3fdsName = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据通用Url返回地理数据库服务名、地理数据库、数据集名、栅格编目集名、3d数据集名、用户名
        /// </summary>
        /// <param name="url"></param>
        /// <param name="serverName"></param>
        /// <param name="gdbName"></param>
        /// <param name="dsName"></param>
        /// <param name="rCatName"></param>
        /// <param name="d3fdsName"></param>
        /// <param name="strUserName"></param>
        public static void AnalyseURLEx(string url, out string serverName, out string gdbName, out string dsName, out string rCatName, out String d3fdsName, out string strUserName)
        {
            // Same parsing as AnalyseURL, with the user name from the host part as a sixth output
            // that stays null when there are no credentials.
            serverName = null;
            gdbName = null;
            dsName = null;
            rCatName = null;
            d3fdsName = null;
            strUserName = null;

            if (url == null || url.Trim() == "")
                return;

            if (!url.ToLower().StartsWith(m_GDBProName.ToLower()))
                return;

            int iIndex0 = url.IndexOf('/');
            int iIndex1 = url.IndexOf('/', iIndex0 + 1);
            int iIndex2 = url.IndexOf('/', iIndex1 + 1);
            int iIndex3 = url.IndexOf('/', iIndex2 + 1);

            if (iIndex0 < 0 || iIndex1 < 0)
                return;

            // As in AnalyseURL, a URL ending after the host is not split at '@', and strUserName
            // stays null.
            if (iIndex2 == -1)
            {
                serverName = url.Substring(iIndex1 + 1);
                return;
            }
            else
            {
                serverName = url.Substring(iIndex1 + 1, iIndex2 - iIndex1 - 1);

                if (serverName == "")
                {
                    serverName = null;
                    return;
                }

                string sname = serverName;

                // The user name is the text before the first ':' when the host part contains one,
                // and otherwise the text before '@'. Example: "u:p@srv" and "u@srv" both give "u".
                if (serverName.IndexOf("@") >= 0)
                {
                    if (serverName.Contains(":"))
                    {
                        strUserName = serverName.Substring(0, serverName.IndexOf(':'));
                    }
                    else
                    {
                        strUserName = serverName.Substring(0, serverName.IndexOf('@'));
                    }
                    serverName = serverName.Substring(serverName.IndexOf("@") + 1);
                }

                if (serverName == "")
                {
                    serverName = null;
                    return;
                }

                if (iIndex3 == -1)
                {
                    gdbName = url.Substring(iIndex2 + 1);
                    return;
                }
                else
                {
                    gdbName = url.Substring(iIndex2 + 1, iIndex3 - iIndex2 - 1);

                    if (gdbName == "")
                    {
                        gdbName = null;
                        return;
                    }

                    // The database end is computed from the unstripped host part, exactly as in
                    // AnalyseURL, and the dataset, catalog and 3D dataset rules that follow are
                    // the same.
                    int iGdbEnd = (m_GDBProName + sname + "/" + gdbName).Length;

                    string dsFlag = "/ds/";
                    int iPos = url.IndexOf(dsFlag);
                    if (iPos != -1 && iPos == iGdbEnd)
                    {
                        int index = url.IndexOf("/", iPos + dsFlag.Length);
                        if (index != -1)
                        {
                            index = index - iPos - dsFlag.Length;
                            dsName = url.Substring(iPos + dsFlag.Length, index);
                        }
                        else
                        {
                            dsName = url.Substring(iPos + dsFlag.Length);
                            if (dsName == "")
                            {
                                dsName = null;
                            }
                        }
                    }

                    string rCatFlag = "/rcat/";
                    int iPos2 = url.IndexOf(rCatFlag);
                    if (iPos2 != -1 && iPos2 == iGdbEnd)
                    {
                        int index = url.IndexOf("/", iPos2 + rCatFlag.Length);
                        if (index != -1)
                        {
                            index = index - iPos2 - rCatFlag.Length;
                            rCatName = url.Substring(iPos2 + rCatFlag.Length, index);
                        }
                        else
                        {
                            rCatName = url.Substring(iPos2 + rCatFlag.Length);
                            if (rCatName == "")
                            {
                                rCatName = null;
                            }
                        }
                    }

                    string d3fdsFlag = "/3dfds/";
                    int iPos3 = url.IndexOf(d3fdsFlag);
                    if (iPos3 != -1 && iPos3 == iGdbEnd)
                    {
                        int index = url.IndexOf("/", iPos3 + d3fdsFlag.Length);
                        if (index != -1)
                        {
                            index = index - iPos3 - d3fdsFlag.Length;
                            d3fdsName = url.Substring(iPos3 + d3fdsFlag.Length, index);
                        }
                        else
                        {
                            d3fdsName = url.Substring(iPos3 + d3fdsFlag.Length);
                            if (d3fdsName == "")
                            {
                                d3fdsName = null;
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Connects through a Server with the URL's credentials and opens the database by its
        /// numeric ID instead of by name; null means either a failed connect or no positive ID for
        /// that database name.
        /// </summary>
        private static MapGIS.GeoDataBase.DataBase GetDataBaseByUrl(string strUrl)
        {
            string user = "";
            string pwd = "";
            GetLogInfoByGDBUrl(strUrl, out user, out pwd);
            string serverName, gdbName, dsName, rCatName, d3fdsName;
            AnalyseURL(strUrl, out serverName, out gdbName, out dsName, out rCatName, out d3fdsName);

            MapGIS.GeoDataBase.DataBase db = null;
            MapGIS.GeoDataBase.Server s = new MapGIS.GeoDataBase.Server();
            // On a failed connect the server object is disconnected and disposed, and null is
            // returned.
            if (!s.Connect(serverName, user, pwd))
            {
                s.DisConnect();
                s.Dispose();
                DebugTool.yDebugStr("打开MapGislocal失败");
                return null;
            }

            // Only a positive ID is opened; otherwise db stays null and is returned as such.
            int dbId = s.GetDBID(gdbName);
            if (dbId > 0)
            {
                db = s.OpenGDB(dbId);
            }

            return db;
        }
    }

}
