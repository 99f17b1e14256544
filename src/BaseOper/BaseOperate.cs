/*
 * Resolves the configuration directory, reads ini values in managed code with Win32-like rules,
 * and writes a DataTable out as a SpreadsheetML workbook. GetFrameIniPath returns the same
 * directory as GetMainConfigPath, and callers join "SysSet.ini" to it before reading.
 * GetPrivateProfileString first passes the path through FindPathIgnoreCase. That function recurses
 * up the directory chain to match each name ignoring case, after which the file is scanned line by
 * line for the section and key.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace Bridador.BaseOper
{
    public static class BaseOperate
    {
        /// <summary>
        /// 主配置目录的环境变量; 未设置时用库旁的config目录
        /// </summary>
        private const string m_strConfigPathEnv = "BRIDADOR_CONFIG_PATH";

        /// <summary>
        /// 主配置目录, 末尾无分隔符; 调用方用"\\"拼接, 故分隔符统一为"\\"
        /// </summary>
        public static string GetMainConfigPath()
        {
            string strPath = Environment.GetEnvironmentVariable(m_strConfigPathEnv);
            if (string.IsNullOrEmpty(strPath))
            {
                // Assembly.Location is this library's own file, so the default is a "config"
                // directory beside it.
                strPath = Path.Combine(Path.GetDirectoryName(typeof(BaseOperate).Assembly.Location), "config");
            }
            // Example: "/opt/cfg/" is trimmed to "/opt/cfg" and then becomes "\\opt\\cfg".
            return strPath.TrimEnd('\\', '/').Replace('/', '\\');
        }

        /// <summary>
        /// 框架SysSet.ini所在目录
        /// </summary>
        public static string GetFrameIniPath()
        {
            return GetMainConfigPath();
        }

        /// <summary>
        /// 读ini值, 同Win32: 节和键不分大小写, 文件、节或键不存在时取默认值, 结果截到nSize-1个字符
        /// </summary>
        public static void GetPrivateProfileString(string strSection, string strKey, string strDefault, StringBuilder builder, int nSize, string strIniPath)
        {
            // A null default is treated as an empty string.
            string strValue = strDefault == null ? "" : strDefault;
            strIniPath = FindPathIgnoreCase(strIniPath);
            if (File.Exists(strIniPath))
            {
                string strCurSection = null;
                // The whole file is read as UTF-8 on every call. The break keeps the first match,
                // so a repeated key later in the same section is ignored. Keys above any section
                // header have a null section and never match.
                foreach (string strLine in File.ReadAllLines(strIniPath, Encoding.UTF8))
                {
                    string strText = strLine.Trim();
                    // nPos > 0 requires a non-empty key before the '='. Everything after the first
                    // '=' is the value, so "a=b=c" yields "b=c".
                    int nPos = strText.IndexOf('=');
                    if (strText.StartsWith("[") && strText.EndsWith("]"))
                    {
                        // The section name is trimmed, so "[ SysDB ]" matches "SysDB".
                        strCurSection = strText.Substring(1, strText.Length - 2).Trim();
                    }
                    else if (nPos > 0 && !strText.StartsWith(";")
                        && string.Equals(strCurSection, strSection, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(strText.Substring(0, nPos).Trim(), strKey, StringComparison.OrdinalIgnoreCase))
                    {
                        strValue = strText.Substring(nPos + 1).Trim();
                        break;
                    }
                }
            }
            builder.Clear();
            // Example: value "abcdef" with nSize 4 is cut to "abc". An nSize of 0 or less gives an
            // empty result through Math.Max.
            builder.Append(strValue.Length < nSize ? strValue : strValue.Substring(0, Math.Max(nSize - 1, 0)));
        }

        /// <summary>
        /// 像Windows一样不分大小写地找路径(Mono的MONO_IOMAP不映射目录名的大小写); 找不到时原样返回
        /// </summary>
        private static string FindPathIgnoreCase(string strPath)
        {
            // Recursion stops at a path that already exists, or where GetDirectoryName yields null
            // or empty at the root or a bare name.
            if (string.IsNullOrEmpty(strPath) || File.Exists(strPath) || Directory.Exists(strPath))
            {
                return strPath;
            }
            string strParent = Path.GetDirectoryName(strPath);
            if (string.IsNullOrEmpty(strParent))
            {
                return strPath;
            }
            // The parent is resolved first, so a wrong case in any ancestor directory is corrected
            // before its entries are listed. For example, "/Data/cfg/sysset.ini" can resolve to
            // "/data/cfg/SysSet.ini".
            strParent = FindPathIgnoreCase(strParent);
            if (Directory.Exists(strParent))
            {
                foreach (string strEntry in Directory.GetFileSystemEntries(strParent))
                {
                    // If several entries differ only by case, the first one in listing order wins.
                    if (string.Equals(Path.GetFileName(strEntry), Path.GetFileName(strPath), StringComparison.OrdinalIgnoreCase))
                    {
                        return strEntry;
                    }
                }
            }
            // An unresolved path is returned as given, so the caller's File.Exists fails and the
            // default value is used.
            return strPath;
        }

        /// <summary>
        /// 表导出为单表的Excel工作簿(SpreadsheetML 2003 XML, Excel与LibreOffice都能打开)
        /// </summary>
        public static bool ExportToExcel(DataTable dt, string strSheetName, string strFilePath)
        {
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            XElement xeTable = new XElement(ss + "Table");
            XElement xeRow = new XElement(ss + "Row");
            // The header row holds each column name as a String cell.
            foreach (DataColumn col in dt.Columns)
            {
                xeRow.Add(new XElement(ss + "Cell", new XElement(ss + "Data", new XAttribute(ss + "Type", "String"), col.ColumnName)));
            }
            xeTable.Add(xeRow);
            foreach (DataRow dr in dt.Rows)
            {
                xeRow = new XElement(ss + "Row");
                foreach (DataColumn col in dt.Columns)
                {
                    object objValue = dr[col];
                    // Numeric primitives and decimal become Number cells. bool, char, DateTime,
                    // string and all other types become String cells.
                    bool bNumber = (col.DataType.IsPrimitive && col.DataType != typeof(bool) && col.DataType != typeof(char)) || col.DataType == typeof(decimal);
                    XElement xeCell = new XElement(ss + "Cell");
                    // A DBNull value still adds an empty Cell, which keeps later cells in their
                    // columns.
                    if (objValue != DBNull.Value)
                    {
                        xeCell.Add(new XElement(ss + "Data", new XAttribute(ss + "Type", bNumber ? "Number" : "String"),
                            Convert.ToString(objValue, CultureInfo.InvariantCulture)));
                    }
                    xeRow.Add(xeCell);
                }
                xeTable.Add(xeRow);
            }
            // Excel opens only sheet names of 1 to 31 characters without \ / ? * [ ] :
            StringBuilder sbSheet = new StringBuilder(strSheetName ?? "");
            foreach (char ch in "\\/?*[]:")
            {
                sbSheet.Replace(ch, '_');
            }
            // Example: "a/b:c" becomes "a_b_c". A null or empty name becomes "Sheet1", and names
            // longer than 31 characters are cut to the first 31.
            string strSheet = sbSheet.Length == 0 ? "Sheet1" : sbSheet.ToString(0, Math.Min(31, sbSheet.Length));
            // The mso-application processing instruction lets spreadsheet programs recognise the
            // XML file as a workbook.
            XDocument xdoc = new XDocument(new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""),
                new XElement(ss + "Workbook", new XAttribute(XNamespace.Xmlns + "ss", ss.NamespaceName),
                    new XElement(ss + "Worksheet", new XAttribute(ss + "Name", strSheet), xeTable)));
            try
            {
                // Only the save is inside the try. Building the XML above it runs unguarded.
                xdoc.Save(strFilePath);
            }
            catch (Exception ex)
            {
                DebugTool.yDebugStr("导出Excel失败:" + ex.Message);
                return false;
            }
            return true;
        }
    }
}
