/*
 * Tests for the global connection lookup, the update-task queue and annotation field text, each
 * run inside a ConfigCopy scope whose PathOf gives the location of SysSet.ini and SysDB.db. Some
 * tests rewrite or delete SysSet.ini partway through and then call the same methods again, so they
 * rely on each call reading the settings afresh. Every lookup is called with a null application,
 * so the results come from the settings file alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Bridador.BaseGisOper;
using Bridador.BaseOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    public class OperTests
    {
        [Fact]
        public void SystemDatabaseComesFromSysSetIniWithoutAnApplication()
        {
            // Each test opens its own ConfigCopy, so changes made to SysSet.ini stay inside that
            // test.
            using (ConfigCopy cfg = new ConfigCopy())
            {
                string conn = BaseGlobalOper.bridadorGetCurConnectionStr(null);
                const string head = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
                Assert.StartsWith(head, conn);
                // Both sides go through GetFullPath, so a relative Data Source still matches the
                // absolute path of the copied SysDB.db.
                Assert.Equal(Path.GetFullPath(cfg.PathOf("SysDB.db")), Path.GetFullPath(conn.Substring(head.Length)));
                DsnInfo dsn = BaseGlobalOper.bridadorGetCurConnectionDsnInfo(null);
                Assert.Equal("ACCESS", dsn.m_strDBType);
                Assert.Equal("ACCESS", BaseGlobalOper.bridadorGetCurConnectionType(null));
                // No map database is set up here, so the map type is Unknown.
                Assert.Equal(ConnectType.Unknown, BaseGlobalOper.bridadorGetCurMapDbType());
                // Every ref argument starts as "x", so an empty concatenation shows that each one
                // was cleared rather than left as it was, and the return value is 0.
                string svr = "x", user = "x", psw = "x", dsnName = "x", ip = "x", str = "x";
                Assert.Equal(0, BaseGlobalOper.bridadorGetCurMapDbInfo(null, ref svr, ref user, ref psw, ref dsnName, ref ip, ref str));
                Assert.Equal("", svr + user + psw + dsnName + ip + str);
            }
        }

        [Fact]
        public void ServerDatabasesAndMissingSettingsGiveTheirTypes()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                string ini = cfg.PathOf("SysSet.ini");
                // Replacing the whole file changes the system database to ORACLE; the settings
                // become User ID and Password parts of an OraOLEDB string.
                File.WriteAllText(ini, "[SysDB]\nDBType=ORACLE\nDataSource=orcl\nUser=land\nPassword=pw\n");
                Assert.Equal("Provider=OraOLEDB.Oracle.1;Data Source=orcl;User ID=land;Password=pw", BaseGlobalOper.bridadorGetCurConnectionStr(null));
                Assert.Equal("ORACLE", BaseGlobalOper.bridadorGetCurConnectionType(null));
                Assert.Equal("land", BaseGlobalOper.bridadorGetCurConnectionDsnInfo(null).m_strUser);
                // Appending a task under this ORACLE setting gives null instead of a task ID.
                Assert.Null(TDFUpdateTask.AppendTask(new Rect(0, 0, 1, 1)));

                // MSSQL is reported as "SQL SERVER", and DbName becomes the Initial Catalog.
                File.WriteAllText(ini, "[SysDB]\nDBType=MSSQL\nDataSource=dbhost\nDbName=land\nUser=sa\nPassword=pw\n");
                Assert.Equal("SQL SERVER", BaseGlobalOper.bridadorGetCurConnectionType(null));
                Assert.Contains("Initial Catalog=land", BaseGlobalOper.bridadorGetCurConnectionStr(null));

                // DB2 is not a recognised type, so the string and the type are both null.
                File.WriteAllText(ini, "[SysDB]\nDBType=DB2\n");
                Assert.Null(BaseGlobalOper.bridadorGetCurConnectionStr(null));
                Assert.Null(BaseGlobalOper.bridadorGetCurConnectionType(null));

                // With no settings file, the DSN info is null and no task can be appended.
                File.Delete(ini);
                Assert.Null(BaseGlobalOper.bridadorGetCurConnectionDsnInfo(null));
                Assert.Null(BaseGlobalOper.bridadorGetCurConnectionStr(null));
                Assert.Null(TDFUpdateTask.AppendTask(new Rect(0, 0, 1, 1)));
            }
        }

        [Fact]
        public void TaskQueueAppendsUpdatesListsAndRemoves()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                // Only the first task has a URL; the second shows that the URL argument can be
                // left out.
                string first = TDFUpdateTask.AppendTask(new Rect(1.5, 2, 10, 20), "GDBP://MapGisLocal/db/sfcls/a");
                string second = TDFUpdateTask.AppendTask(new Rect(0, 0, 5, 5));
                Assert.NotNull(first);

                TDFTaskInfo info = TDFUpdateTask.GetTaskInfo(first, TaskFlag.All);
                Assert.Equal(first, info.m_strTaskID);
                Assert.Equal("GDBP://MapGisLocal/db/sfcls/a", info.m_strURL);
                // The Rect arguments come back as XMin, YMin, XMax, YMax in that order.
                Assert.Equal(new[] { 1.5, 2, 10, 20 }, new[] { info.m_dXMin, info.m_dYMin, info.m_dXMax, info.m_dYMax });
                // A new task starts with flag 0, which is why both tasks appear under UnRun below.
                Assert.Equal(0, info.m_nFlag);
                Assert.True((DateTime.Now - info.m_dt).TotalMinutes < 1);

                DataTable open = TDFUpdateTask.GetTaskInfo(TaskFlag.UnRun);
                // Rows come back in the order the tasks were appended.
                Assert.Equal(new object[] { first, second }, new object[] { open.Rows[0]["TaskID"], open.Rows[1]["TaskID"] });
                Assert.Empty(TDFUpdateTask.GetTaskInfo(TaskFlag.Run).Rows);

                // An update replaces both the rectangle and the URL of an existing task.
                Assert.True(TDFUpdateTask.UpdateTask(first, new Rect(3, 4, 30, 40), "GDBP://MapGisLocal/db/sfcls/b"));
                info = TDFUpdateTask.GetTaskInfo(first, TaskFlag.UnRun);
                Assert.Equal(new[] { 3.0, 4, 30, 40 }, new[] { info.m_dXMin, info.m_dYMin, info.m_dXMax, info.m_dYMax });
                Assert.Equal("GDBP://MapGisLocal/db/sfcls/b", info.m_strURL);
                // An unknown ID gives false instead of throwing.
                Assert.False(TDFUpdateTask.UpdateTask("no-such-task", new Rect(0, 0, 1, 1)));
                // A flag that does not match gives an info with a null ID rather than a null
                // result.
                Assert.Null(TDFUpdateTask.GetTaskInfo(first, TaskFlag.Run).m_strTaskID);

                // Removal succeeds once and then gives false; only the second task remains.
                Assert.True(TDFUpdateTask.RemovTask(first));
                Assert.False(TDFUpdateTask.RemovTask(first));
                Assert.Single(TDFUpdateTask.GetTaskInfo(TaskFlag.All).Rows);
            }
        }

        [Fact]
        public void AnnotationFieldTextIsLookedUpAndCut()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                AnnTextFormat format = new AnnTextFormat();
                // The DLBM field is set to take its text from the dictionary under the given code
                // type.
                List<StruAnnFromFld> lookup = new List<StruAnnFromFld>
                {
                    new StruAnnFromFld { strFldName = "DLBM", bLookUpDic = true, strCodeType = "地类" }
                };
                // A code that is found in the dictionary is replaced by its text.
                Assert.Equal("水田", format.GetAnnFldText("DLBM", "011", lookup));
                // A code missing from the dictionary, a quoted value, a field not in the list and
                // a null list all give the value back unchanged.
                Assert.Equal("099", format.GetAnnFldText("DLBM", "099", lookup));
                Assert.Equal("0'1", format.GetAnnFldText("DLBM", "0'1", lookup));
                Assert.Equal("011", format.GetAnnFldText("TBBH", "011", lookup));
                Assert.Equal("011", format.GetAnnFldText("DLBM", "011", null));

                List<StruAnnFromFld> cut = new List<StruAnnFromFld>
                {
                    new StruAnnFromFld { strFldName = "DLBM", bLookUpDic = true, iSubLength = 2, strCodeType = "地类" }
                };
                // The cut to iSubLength is applied to the dictionary text, not to the code: "012"
                // is looked up first and then cut to two characters.
                Assert.Equal("水浇", format.GetAnnFldText("DLBM", "012", cut));
                // Without a lookup the raw value is cut, so "012" gives "01", and a value already
                // two long stays as it is.
                cut[0] = new StruAnnFromFld { strFldName = "DLBM", iSubLength = 2 };
                Assert.Equal("01", format.GetAnnFldText("DLBM", "012", cut));
                Assert.Equal("01", format.GetAnnFldText("DLBM", "01", cut));

                // Without the settings file no lookup happens, and the code comes back unchanged.
                File.Delete(cfg.PathOf("SysSet.ini"));
                Assert.Equal("011", format.GetAnnFldText("DLBM", "011", lookup));
            }
        }
    }
}
