/*
 * Creates empty SQLite database files and builds connection strings for them. CreateSqliteDbByName
 * places the file in a TEMP folder next to the main config path and hands it to CreateSqliteDb,
 * which makes missing folders and either replaces or keeps an existing file. CreateSqliteDb logs
 * exceptions and returns false.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Bridador.BaseOper;

namespace Bridador.BaseGisOper
{
    public class SqliteOper
    {
        /// <summary>
        ///     生成本地数据库
        /// </summary>
        public static bool CreateSqliteDbByName(string strFileName, bool bOverWrite = true)
        {
            string strConfigPath = BaseOperate.GetMainConfigPath();
            // Keeps only the config path's folder, so C:\App\main.cfg with name "a" gives
            // C:\App\TEMP\a.db.
            string tempSqlite = strConfigPath.Substring(0, strConfigPath.LastIndexOf(@"\")) + @"\TEMP\"+ strFileName + ".db";
            if (!CreateSqliteDb(tempSqlite, bOverWrite))
            {
                DebugTool.yDebugStr("创建临时sqlite数据库失败");
                return false;
            }
            return true;
        }

        /// <summary>
        ///     生成Sqlitedb文件
        /// </summary>
        public static bool CreateSqliteDb(string strPath, bool bOverWrite = true)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                return false;
            }
            string strFolder = strPath.Substring(0, strPath.LastIndexOf('\\'));
            try
            {
                if (Directory.Exists(strFolder) == false)
                {
                    Directory.CreateDirectory(strFolder);
                }
                if (File.Exists(strPath))
                {
                    // Without overwrite, an existing file is kept as it is and still counts as
                    // success.
                    if (bOverWrite)
                    {
                        // Deleting first replaces the old database with an empty one.
                        File.Delete(strPath);
                        SQLiteConnection.CreateFile(strPath);
                    }
                    return true;
                }
                SQLiteConnection.CreateFile(strPath);
            }
            catch (Exception ex)
            {
                DebugTool.yDebugStrTime(ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        ///     获得sqlite链接字符串
        /// </summary>
        public static string GetSqliteConnStr(string strPath)
        {
            if (string.IsNullOrWhiteSpace(strPath))
            {
                return null;
            }
            var conStrBuilder = new SQLiteConnectionStringBuilder();
            // The builder formats the path as a Data Source entry, so callers get a ready
            // connection string.
            conStrBuilder.DataSource = strPath;
            return conStrBuilder.ToString();
        }
    }
}
