/*
 * Runs table operations against the system database through ADO.NET, opening local file databases
 * with SQLite. The constructor parses a connection string, or builds one from SysSet.ini. It
 * creates a connection only for providers that are neither SQL Server nor Oracle; for those two,
 * every read and write logs and fails. OpenTbl should succeed first, because Insert, Update,
 * Delete and GetDataSet build SQL on the remembered table name. Reads go through GetDataTable and
 * writes through Execute, and both open the shared connection lazily and leave it open until
 * Close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Bridador.BaseOper
{
    public enum BaseDbType
    {
        ACCESS,
        MSSQL,
        ORACLE,
    }

    /// <summary>
    /// 系统数据库上的表操作. 这里没有可用的OLE DB驱动(Mono连OleDbConnection都不能创建):
    /// 本地文件库(Access)由SQLite打开; SQL Server与Oracle库连不上, 各操作返回失败. 新值一律以参数传入
    /// </summary>
    public class CBaseOleDb
    {
        private DbConnection m_conn = null;
        private BaseDbType m_dbType = BaseDbType.ACCESS;
        private string m_strTbName = null;

        /// <summary>
        /// strDsn为OLE DB连接串; 不是连接串时(如"代码")用SysSet.ini的系统数据库
        /// </summary>
        public CBaseOleDb(string strDsn)
        {
            // Any string without '=' counts as no connection string: null, a bare name and so on.
            // It is replaced by the string built from SysSet.ini in the config directory.
            if (strDsn == null || !strDsn.Contains("="))
            {
                strDsn = BaseDb.acGetSysDBConnectString(Path.Combine(BaseOperate.GetFrameIniPath(), "SysSet.ini"));
            }
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = strDsn;
            object objProvider = null;
            object objSource = null;
            builder.TryGetValue("Provider", out objProvider);
            builder.TryGetValue("Data Source", out objSource);
            // Convert.ToString(null) gives "", so a string with no Provider key falls to the
            // SQLite branch. "SQLOLEDB.1" gives MSSQL, any provider containing "ORACLE" gives
            // ORACLE, and anything else, such as the Jet provider, gives SQLite.
            string strProvider = Convert.ToString(objProvider).ToUpper();
            if (strProvider.StartsWith("SQLOLEDB"))
            {
                m_dbType = BaseDbType.MSSQL;
            }
            else if (strProvider.Contains("ORACLE"))
            {
                m_dbType = BaseDbType.ORACLE;
            }
            else
            {
                // 本地SQLite不认"\\"分隔的路径; 库文件不存在时打开失败, 不新建
                SQLiteConnectionStringBuilder sqliteBuilder = new SQLiteConnectionStringBuilder();
                // Example: "C:\\cfg\\sys.mdb" becomes "C:/cfg/sys.mdb".
                sqliteBuilder.DataSource = Convert.ToString(objSource).Replace('\\', '/');
                sqliteBuilder.FailIfMissing = true;
                m_conn = new SQLiteConnection(sqliteBuilder.ToString());
            }
        }

        public BaseDbType GetDBType()
        {
            return m_dbType;
        }

        /// <summary>
        /// 打开表; 表不存在或库打不开时返回false
        /// </summary>
        public bool OpenTbl(string strTbName)
        {
            // "where 1 = 0" returns columns but no rows, so this only checks that the table can be
            // queried. On failure the previous table name is kept.
            if (GetDataTable("select * from " + strTbName + " where 1 = 0") == null)
            {
                return false;
            }
            m_strTbName = strTbName;
            return true;
        }

        public void ExecSql(string strSql)
        {
            Execute(strSql, new List<object>());
        }

        public bool Insert(Dictionary<string, object> dicFieldValues)
        {
            // Example: {"A": 1, "B": "x"} becomes "insert into T (A, B) values (?, ?)" with
            // parameters 1 and "x". This relies on Keys and Values enumerating in the same order.
            // A failure returns -1, which gives false.
            string strSql = string.Format("insert into {0} ({1}) values ({2})", m_strTbName,
                string.Join(", ", dicFieldValues.Keys), string.Join(", ", Enumerable.Repeat("?", dicFieldValues.Count)));
            return Execute(strSql, new List<object>(dicFieldValues.Values)) > 0;
        }

        /// <summary>
        /// 按条件更新, 返回更新的行数, 失败时为-1
        /// </summary>
        public int Update(Dictionary<string, object> dicFieldValues, string strWhere)
        {
            List<string> lstSets = new List<string>();
            foreach (string strFld in dicFieldValues.Keys)
            {
                lstSets.Add(strFld + " = ?");
            }
            // Only the SET values are bound as parameters. strWhere is inserted as literal SQL, so
            // it must not contain "?".
            string strSql = string.Format("update {0} set {1} where {2}", m_strTbName, string.Join(", ", lstSets), strWhere);
            return Execute(strSql, new List<object>(dicFieldValues.Values));
        }

        public int Update(Dictionary<string, string> dicFieldValues, string strWhere)
        {
            Dictionary<string, object> dicValues = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> kv in dicFieldValues)
            {
                dicValues.Add(kv.Key, kv.Value);
            }
            return Update(dicValues, strWhere);
        }

        /// <summary>
        /// 删除各字段等于给定值的行; 删掉了行时返回true
        /// </summary>
        public bool Delete(Dictionary<string, string> dicWhere)
        {
            List<string> lstConds = new List<string>();
            foreach (string strFld in dicWhere.Keys)
            {
                // Conditions are joined with "and", and the values are bound in key order.
                lstConds.Add(strFld + " = ?");
            }
            string strSql = string.Format("delete from {0} where {1}", m_strTbName, string.Join(" and ", lstConds));
            return Execute(strSql, new List<object>(dicWhere.Values)) > 0;
        }

        /// <summary>
        /// 按where后的条件(可带order by)取表中的行; 失败时返回null
        /// </summary>
        public DataSet GetDataSet(string strWhere)
        {
            string strSql = "select * from " + m_strTbName;
            // A null or blank condition selects every row. The text is appended after "where", so
            // an "order by" can follow the condition.
            if (!string.IsNullOrWhiteSpace(strWhere))
            {
                strSql += " where " + strWhere;
            }
            DataTable dt = GetDataTable(strSql);
            if (dt == null)
            {
                return null;
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// 执行查询SQL, 返回结果行; 失败时返回null
        /// </summary>
        public DataRow[] GetDataRow(string strSql)
        {
            DataTable dt = GetDataTable(strSql);
            // Select() with no filter returns every row in table order.
            return dt == null ? null : dt.Select();
        }

        public void Close()
        {
            if (m_conn != null)
            {
                // The connection object is kept, so the next read or write reopens it because its
                // State is no longer Open.
                m_conn.Close();
            }
        }

        private DataTable GetDataTable(string strSql)
        {
            if (m_conn == null)
            {
                DebugTool.yDebugStr("没有可用的OLE DB驱动, 不能连接" + m_dbType + "库");
                return null;
            }
            try
            {
                // The connection is opened on first use and stays open across later calls.
                if (m_conn.State != ConnectionState.Open)
                {
                    m_conn.Open();
                }
                using (DbCommand cmd = m_conn.CreateCommand())
                {
                    cmd.CommandText = strSql;
                    DataTable dt = new DataTable();
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        // DataTable.Load takes both the schema and all rows from the reader.
                        dt.Load(reader);
                    }
                    return dt;
                }
            }
            catch (Exception ex)
            {
                DebugTool.yDebugStr("查询失败:" + strSql + " " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 执行SQL, 值按"?"的顺序作参数; 返回影响的行数, 失败时为-1
        /// </summary>
        private int Execute(string strSql, List<object> lstValues)
        {
            if (m_conn == null)
            {
                DebugTool.yDebugStr("没有可用的OLE DB驱动, 不能连接" + m_dbType + "库");
                return -1;
            }
            try
            {
                if (m_conn.State != ConnectionState.Open)
                {
                    m_conn.Open();
                }
                using (DbCommand cmd = m_conn.CreateCommand())
                {
                    cmd.CommandText = strSql;
                    foreach (object objValue in lstValues)
                    {
                        DbParameter param = cmd.CreateParameter();
                        // Parameters are unnamed and bound to the "?" marks in the order they are
                        // added. A null value is sent as DBNull.
                        param.Value = objValue == null ? DBNull.Value : objValue;
                        cmd.Parameters.Add(param);
                    }
                    // Returns the number of affected rows, so an update that matches nothing gives
                    // 0, not -1.
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                DebugTool.yDebugStr("执行SQL失败:" + strSql + " " + ex.Message);
                return -1;
            }
        }
    }
}
