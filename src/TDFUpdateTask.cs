/*
 * Keeps a queue of tile-update tasks in the BRIDADOR_TDFUPDATETASK table of the current connection
 * and runs them through BaseTDFUpdate. Each row holds a GUID task ID, an optional URL, a
 * rectangle, a date and a flag; the queries treat 0 as pending, and RunTask writes 1 after a
 * successful run. Every public method gets its connection from Init, which opens the table and
 * creates it on first use. The connection is closed on each path after Init succeeds. AppendTask
 * adds a task, UpdateTask and RemovTask change or delete one, RunTask executes one pending task,
 * and the GetTaskInfo overloads read tasks back.
 */
using System;
using System.Collections.Generic;
using Bridador.BaseOper;
using System.Data;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoMap;
using System.IO;
using System.Runtime;
using System.Xml.Serialization;

namespace Bridador.BaseGisOper
{
    #region 定义了任务的类
    public class TDFUpdateTask
    {
        #region 字段
        /// <summary>
        /// All queries use this table name; Init looks it up and creates the table when it is
        /// absent.
        /// </summary>
        static private String m_strTbName = "BRIDADOR_TDFUPDATETASK";
        /// <summary>
        /// These column names are public, so they can be used as keys into the DataTable returned
        /// by GetTaskInfo(TaskFlag).
        /// </summary>
        static public String m_strFldTaskID = "TaskID";
        static public String m_strFldURL = "URL";
        static public String m_strFldXMax = "XMax";
        static public String m_strFldXMin = "XMin";
        static public String m_strFldYMax = "YMax";
        static public String m_strFldYMin = "YMin";
        static public String m_strFldDate = "UpdateDate";
        static public String m_strFldFlag = "UpdateFlag";
        /// <summary>
        /// Creation statement used for ACCESS, MSSQL and every other database type. Coordinates are
        /// numeric(18, 6), so six decimal places are kept.
        /// </summary>
        static private String m_strCreateTablSQL = "CREATE TABLE " + m_strTbName + "(" + m_strFldTaskID + " varchar(100) NOT NULL," + m_strFldURL + " varchar(1000) NULL," + m_strFldXMax + " numeric(18, 6) NULL," + m_strFldXMin + " numeric(18, 6) NULL," +
           m_strFldYMax + " numeric(18, 6) NULL," + m_strFldYMin + " numeric(18, 6) NULL," + m_strFldDate + " datetime NULL," + m_strFldFlag + " int NULL)";
        /// <summary>
        /// Oracle variant with the same columns in the same order, using the VARCHAR2, NUMBER and
        /// Date types.
        /// </summary>
        static private String m_strCreateTablORA = "CREATE TABLE " + m_strTbName + "(" + m_strFldTaskID + " VARCHAR2(100) NOT NULL," + m_strFldURL + " VARCHAR2(1000) NULL," + m_strFldXMax + " NUMBER(18, 6) NULL," + m_strFldXMin + " NUMBER(18, 6) NULL," +
           m_strFldYMax + " NUMBER(18, 6) NULL," + m_strFldYMin + " NUMBER(18, 6) NULL," + m_strFldDate + " Date NULL," + m_strFldFlag + " NUMBER(5) NULL)";

        #endregion

        #region 私有方法

        /// <summary>
        /// Returns an open CBaseOleDb bound to the task table. Returns null when there is no
        /// connection string, or when the table still cannot be opened after the creation attempt.
        /// The caller must Close the returned object.
        /// </summary>
        static private CBaseOleDb Init()
        {
            String strCreateTablSQL = null;
            String strDsn = BaseGlobalOper.bridadorGetCurConnectionStr(null);
            if (String.IsNullOrEmpty(strDsn))
                return null;
            CBaseOleDb dbSql = new CBaseOleDb(strDsn);

            //如果库中不存在 此表 新建
            if (!dbSql.OpenTbl(m_strTbName))
            {
                //创建表
                switch (dbSql.GetDBType())
                {
                    case BaseDbType.ACCESS:
                        strCreateTablSQL = m_strCreateTablSQL;
                        break;
                    case BaseDbType.ORACLE:
                        strCreateTablSQL = m_strCreateTablORA;
                        break;
                    case BaseDbType.MSSQL:
                        strCreateTablSQL = m_strCreateTablSQL;
                        break;
                    default:
                        strCreateTablSQL = m_strCreateTablSQL;
                        break;
                }

                if (String.IsNullOrEmpty(strCreateTablSQL))
                {
                    return dbSql;
                }
                // The result of ExecSql is not checked; whether creation worked is decided only by
                // the OpenTbl call that follows.
                dbSql.ExecSql(strCreateTablSQL);
            }


            //创建了默认的表之后  再次判断 是否存在
            if (!dbSql.OpenTbl(m_strTbName))
                return null;

            return dbSql;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example,
        /// ab'c becomes ab''c. A null input returns null.
        /// </summary>
        static private String EscapeSqlValue(String strValue)
        {
            if (strValue == null)
                return null;
            return strValue.Replace("'", "''");
        }
        #endregion

        #region 共用方法

        /// <summary>
        /// Changes the URL, rectangle and date of a task, but only while its flag is 0. Returns
        /// true when at least one row changed, so a task that has already run, or an unknown ID,
        /// gives false. strURL is included in the update even when it is null.
        /// </summary>
        static public bool UpdateTask(String strTaskID, Rect rect, String strURL = null)
        {
            if (String.IsNullOrEmpty(strTaskID) || rect == null)
            {
                return false;
            }
            String strWhere = String.Format("{0} = '{1}' and {2} = 0", m_strFldTaskID, EscapeSqlValue(strTaskID), m_strFldFlag);
            Dictionary<String, Object> dicFieldValues = new Dictionary<string, object>();
            dicFieldValues.Add(m_strFldURL, strURL);
            // Coordinates are passed as text from double.ToString(), which formats using the
            // current culture.
            dicFieldValues.Add(m_strFldXMax, rect.XMax.ToString());
            dicFieldValues.Add(m_strFldXMin, rect.XMin.ToString());
            dicFieldValues.Add(m_strFldYMax, rect.YMax.ToString());
            dicFieldValues.Add(m_strFldYMin, rect.YMin.ToString());
            dicFieldValues.Add(m_strFldDate, DateTime.Now);
            CBaseOleDb dbSql = Init();
            if (dbSql == null)
                return false;
            int iResult = dbSql.Update(dicFieldValues, strWhere);
            dbSql.Close();
            if (iResult > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Inserts a pending task with a new GUID ID and the current time, and returns that ID.
        /// Returns null when rect is null, the table is unavailable, or Insert fails.
        /// </summary>
        static public String AppendTask(Rect rect, String strURL = null)
        {
            String strTaskID = null;
            if (rect == null)
                return null;
            CBaseOleDb dbSql = Init();
            Dictionary<String, Object> dicFieldValues = new Dictionary<string, object>();
            if (dbSql == null)
            {
                return null;
            }

            // A GUID in the default format is 36 characters, well within the varchar(100) TaskID
            // column.
            strTaskID = Guid.NewGuid().ToString();
            dicFieldValues.Add(m_strFldTaskID, strTaskID);
            dicFieldValues.Add(m_strFldURL, strURL);
            dicFieldValues.Add(m_strFldXMax, rect.XMax.ToString());
            dicFieldValues.Add(m_strFldXMin, rect.XMin.ToString());
            dicFieldValues.Add(m_strFldYMax, rect.YMax.ToString());
            dicFieldValues.Add(m_strFldYMin, rect.YMin.ToString());
            dicFieldValues.Add(m_strFldDate, DateTime.Now);
            dicFieldValues.Add(m_strFldFlag, (int)TaskFlag.UnRun);
            bool bResult = dbSql.Insert(dicFieldValues);
            dbSql.Close();
            if (bResult)
            {
                return strTaskID;
            }
            return null;
        }

        /// <summary>
        /// Deletes the rows whose TaskID equals strTaskID, whatever their flag, and returns the
        /// result of Delete.
        /// </summary>
        static public bool RemovTask(String strTaskID)
        {
            if (String.IsNullOrEmpty(strTaskID))
            {
                return false;
            }

            CBaseOleDb dbSql = Init();
            if (dbSql == null)
            {
                return false;
            }
            Dictionary<String, String> dicWhere = new Dictionary<string, string>();
            dicWhere.Add(m_strFldTaskID, strTaskID);
            bool bResult = dbSql.Delete(dicWhere);
            dbSql.Close();
            return bResult;
        }

        /// <summary>
        /// With no strTaskID, runs the pending task that has the earliest UpdateDate; otherwise
        /// runs that ID only if it is still pending. Returns true only when the tile update
        /// succeeds, after setting the task's flag to 1. Returns false for missing files, an
        /// unopenable document, an unavailable table, no pending row, or a failed update.
        /// </summary>
        static public bool RunTask(String strTDF, String strMapPath, String strTaskID = null, int nStartLevel = 0, int nEndLevel = 14)
        {
            if (String.IsNullOrEmpty(strTDF) || String.IsNullOrEmpty(strMapPath))
            {
                return false;
            }

            if (!System.IO.File.Exists(strTDF) || !System.IO.File.Exists(strMapPath))
            {
                return false;
            }

            // The document is opened here only to check that it opens; it is closed again before
            // UpdateTDF opens the same path itself.
            Document doc = new Document();
            if (!(doc.Open(strMapPath) > 0))
            {
                return false;
            }

            CBaseOleDb dbSql = Init();
            if (dbSql == null)
            {
                doc.Close(false);
                return false;
            }
            String strWhere = null;
            if (String.IsNullOrEmpty(strTaskID))
            {
                // The order by clause travels inside the where text, so rows come back oldest
                // first and row 0 is the earliest pending task.
                strWhere = String.Format("{0} = 0 order by {1}", m_strFldFlag, m_strFldDate);
            }
            else
            {
                strWhere = String.Format("{0} = 0  and {1} = '{2}' order by {3}", m_strFldFlag, m_strFldTaskID, EscapeSqlValue(strTaskID), m_strFldDate);
            }


            DataSet taskDataSet = dbSql.GetDataSet(strWhere);//任务
            // A null data set, no tables, or no rows all mean there is nothing to run, and this is
            // logged.
            if (taskDataSet == null || !(taskDataSet.Tables.Count > 0) || !(taskDataSet.Tables[0].Rows.Count > 0))
            {
                TDFUpdateLog.writeLogS("没有需要执行的任务");
                doc.Close(false);
                dbSql.Close();
                return false;
            }

            String strURL = null;
            // Only row 0 is read, so later pending tasks wait for later calls.
            Rect rect = new Rect();
            //开始执行任务
            if (taskDataSet.Tables[0].Rows[0][m_strFldURL] != null)
            {
                strURL = taskDataSet.Tables[0].Rows[0][m_strFldURL].ToString();
            }

            if (taskDataSet.Tables[0].Rows[0][m_strFldTaskID] != null)
            {
                // strTaskID is overwritten from the row, so the flag update below targets the row
                // that actually ran.
                strTaskID = taskDataSet.Tables[0].Rows[0][m_strFldTaskID].ToString();
            }

            if (taskDataSet.Tables[0].Rows[0][m_strFldXMax] != null)
            {
                rect.XMax = Convert.ToDouble(taskDataSet.Tables[0].Rows[0][m_strFldXMax]);
            }

            if (taskDataSet.Tables[0].Rows[0][m_strFldXMin] != null)
            {
                rect.XMin = Convert.ToDouble(taskDataSet.Tables[0].Rows[0][m_strFldXMin]);
            }

            if (taskDataSet.Tables[0].Rows[0][m_strFldYMax] != null)
            {
                rect.YMax = Convert.ToDouble(taskDataSet.Tables[0].Rows[0][m_strFldYMax]);
            }

            if (taskDataSet.Tables[0].Rows[0][m_strFldYMin] != null)
            {
                rect.YMin = Convert.ToDouble(taskDataSet.Tables[0].Rows[0][m_strFldYMin]);
            }

            // Closed before UpdateTDF, which opens the same map path with its own Document.
            doc.Close(false);

            //写日志
            TDFUpdateLog.writeLogS("任务" + strTaskID + "开始执行!");
            //开始执行

            if (BaseTDFUpdate.UpdateTDF(strTDF, strMapPath, rect, nStartLevel, nEndLevel))
            {
                //更新任务表状态为已执行
                strWhere = String.Format("{0} = '{1}'", m_strFldTaskID, EscapeSqlValue(strTaskID));
                // The flag is written as the string "1" on every row with this ID. The result of
                // Update is not checked, so the return value reflects only the tile update.
                Dictionary<String, String> dicFieldValues = new Dictionary<string, string>();
                dicFieldValues.Add(m_strFldFlag, "1");
                dbSql.Update(dicFieldValues, strWhere);
                dbSql.Close();
                return true;
            }

            // After a failed update the task keeps flag 0, so a later call selects it again.
            dbSql.Close();

            return false;
        }
        #endregion

        /// <summary>
        /// Returns all, run or open tasks ordered by date.
        /// </summary>
        static public DataTable GetTaskInfo(TaskFlag taskFlag)
        {
            // strWhere stays null for any TaskFlag value outside the three cases below.
            String strWhere = null;
            switch (taskFlag)
            {
                case TaskFlag.All:
                    // The 1 = 1 condition lets the all-tasks query keep the same
                    // where-plus-order-by form as the others.
                    strWhere = String.Format("1 = 1 order by {0}", m_strFldDate);
                    break;
                case TaskFlag.Run:
                    strWhere = String.Format(" {0} = 1 order by {1}", m_strFldFlag, m_strFldDate);
                    break;
                case TaskFlag.UnRun:
                    strWhere = String.Format(" {0} = 0 order by {1}", m_strFldFlag, m_strFldDate);
                    break;
            }

            CBaseOleDb dbSql = Init();
            if (dbSql == null)
            {
                return null;
            }
            // Returns the first table, which may have zero rows; null is returned only when the
            // table or the data set is unavailable.
            DataSet tdfDataSet = dbSql.GetDataSet(strWhere);

            if (tdfDataSet == null || !(tdfDataSet.Tables.Count > 0))
            {
                dbSql.Close();
                return null;
            }

            dbSql.Close();
            return tdfDataSet.Tables[0];
        }

        /// <summary>
        /// Reads task strTaskID into a TDFTaskInfo, filtered by taskFlag. When the table or data
        /// set is unavailable, or nothing matches, it returns a default instance rather than null,
        /// so callers should check m_strTaskID.
        /// </summary>
        static public TDFTaskInfo GetTaskInfo(String strTaskID, TaskFlag taskFlag)
        {
            TDFTaskInfo tdfTaskInfo = new TDFTaskInfo();
            String strWhere = null;
            switch (taskFlag)
            {
                case TaskFlag.All:
                    strWhere = String.Format("{0} = '{1}' order by {0}", m_strFldTaskID, EscapeSqlValue(strTaskID), m_strFldDate);
                    break;
                case TaskFlag.Run:
                    strWhere = String.Format(" {0} = 1  and {1} = '{2}' order by {3}", m_strFldFlag, m_strFldTaskID, EscapeSqlValue(strTaskID), m_strFldDate);
                    break;
                case TaskFlag.UnRun:
                    strWhere = String.Format(" {0} = 0 and {1} = '{2}' order by {3}", m_strFldFlag, m_strFldTaskID, EscapeSqlValue(strTaskID), m_strFldDate);
                    break;
            }

            CBaseOleDb dbSql = Init();
            if (dbSql == null)
            {
                return tdfTaskInfo;
            }
            DataSet tdfDataSet = dbSql.GetDataSet(strWhere);

            if (tdfDataSet == null || !(tdfDataSet.Tables.Count > 0))
            {
                dbSql.Close();
                return tdfTaskInfo;
            }

            // Each row overwrites the same object, so when several rows match, the last one read
            // wins. The loop stops early after a row with an empty TaskID.
            foreach (DataRow dr in tdfDataSet.Tables[0].Rows)
            {
                if (dr[m_strFldTaskID] != null)
                {
                    tdfTaskInfo.m_strTaskID = dr[m_strFldTaskID].ToString();
                }

                if (dr[m_strFldURL] != null)
                {
                    tdfTaskInfo.m_strURL = dr[m_strFldURL].ToString();
                }

                if (dr[m_strFldXMax] != null)
                {
                    tdfTaskInfo.m_dXMax = Convert.ToDouble(dr[m_strFldXMax]);
                }

                if (dr[m_strFldXMin] != null)
                {
                    tdfTaskInfo.m_dXMin = Convert.ToDouble(dr[m_strFldXMin]);
                }

                if (dr[m_strFldYMax] != null)
                {
                    tdfTaskInfo.m_dYMax = Convert.ToDouble(dr[m_strFldYMax]);
                }

                if (dr[m_strFldYMin] != null)
                {
                    tdfTaskInfo.m_dYMin = Convert.ToDouble(dr[m_strFldYMin]);
                }

                if (dr[m_strFldDate] != null)
                {
                    tdfTaskInfo.m_dt = Convert.ToDateTime(dr[m_strFldDate]);
                }

                if (dr[m_strFldFlag] != null)
                {
                    // The flag is read with Convert.ToInt16 and stored in m_nFlag.
                    tdfTaskInfo.m_nFlag = Convert.ToInt16(dr[m_strFldFlag]);
                }

                if (String.IsNullOrEmpty(tdfTaskInfo.m_strTaskID))
                {
                    break;
                }
            }
            dbSql.Close();
            return tdfTaskInfo;
        }
    }
    #endregion
}
