/*
 * Checks the redraw of tile-cache tiles under a rectangle, both called directly through
 * BaseTDFUpdate and queued as tasks in the system database through TDFUpdateTask. Each test runs
 * inside a ConfigCopy scope, which supplies the directory for the map document and tile file and
 * the paths of the log, the SysSet.ini settings file and the SysDB.db database. Tile update
 * counts, read back through GeoTileHDF, show which tiles were redrawn. Task state is checked
 * through m_nFlag: 1 means done and 0 means still open.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Bridador.BaseGisOper;
using MapGIS.GeoMap;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// The tile cache refreshed over a rectangle, directly and through the task queue of the
    /// system database.
    /// </summary>
    public class MapTileTests
    {
        /// <summary>
        /// A map document with one map and a three-level tile file over 0,0-100,100 beside it.
        /// </summary>
        static string NewTiles(ConfigCopy cfg, out string strMapPath, int nMaps = 1)
        {
            // With nMaps 0 the saved document has no maps; a second call overwrites the same
            // files.
            Document doc = new Document();
            for (int i = 0; i < nMaps; i++)
            {
                doc.GetMaps().Append(new Map { Name = "city" });
            }
            strMapPath = Path.Combine(Path.GetDirectoryName(cfg.Dir), "city.mapx");
            doc.SaveAs(strMapPath);
            string strTdf = Path.Combine(Path.GetDirectoryName(cfg.Dir), "city.tdf");
            // Three levels over 0-100: level 0 is one tile, level 1 has 2x2 tiles of 50, level 2
            // has 4x4 tiles of 25, and row 0 is at the top.
            GeoTileHDF.Create(strTdf, new Rect(0, 0, 100, 100), 3);
            return strTdf;
        }

        static int Updates(string strTdf, int nLevel, int nRow, int nCol)
        {
            // A new handle is opened for each read, so each count reflects what is on disk; Open
            // returns 1 on success.
            GeoTileHDF tdf = new GeoTileHDF();
            Assert.Equal(1, tdf.Open(strTdf));
            return tdf.GetUpdateCount(nLevel, nRow, nCol);
        }

        [DllImport("libc")]
        static extern int readlink(string strPath, byte[] buf, int nSize);

        /// <summary>
        /// How many handles this process holds open on the file (Linux).
        /// </summary>
        internal static int OpenHandles(string strFile)
        {
            // Counts the entries under /proc/self/fd whose link target equals the path; this works
            // only on Linux.
            int nCount = 0;
            byte[] buf = new byte[4096];
            foreach (string strFd in Directory.GetFiles("/proc/self/fd"))
            {
                // readlink returns the byte count or -1 and does not add a terminator, so only the
                // first n bytes are decoded.
                int n = readlink(strFd, buf, buf.Length);
                if (n > 0 && Encoding.UTF8.GetString(buf, 0, n) == strFile)
                {
                    nCount++;
                }
            }
            return nCount;
        }

        [Fact]
        public void TilesUnderTheRectangleAreRedrawnOnEachLevel()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                string strMap;
                string strTdf = NewTiles(cfg, out strMap);
                // Rectangle 10-30 on levels 0 to 2: tile (0,0) on level 0; row 1 (y 0-50), column
                // 0 on level 1; rows 2-3 (y 0-50) and columns 0-1 (x 0-50) on level 2.
                Assert.True(BaseTDFUpdate.UpdateTDF(strTdf, strMap, new Rect(10, 10, 30, 30), 0, 2));
                // level 1 has 50x50 tiles, level 2 25x25 tiles; row 0 is at the top
                Assert.Equal(1, Updates(strTdf, 0, 0, 0));
                Assert.Equal(1, Updates(strTdf, 1, 1, 0));
                Assert.Equal(0, Updates(strTdf, 1, 0, 0));
                Assert.Equal(new[] { 1, 1, 1, 1, 0 }, new[] { Updates(strTdf, 2, 2, 0), Updates(strTdf, 2, 2, 1), Updates(strTdf, 2, 3, 0), Updates(strTdf, 2, 3, 1), Updates(strTdf, 2, 1, 0) });
                // Limiting the redraw to level 1 raises that tile's count to 2 and leaves the
                // level 2 count at 1.
                Assert.True(BaseTDFUpdate.UpdateTDF(strTdf, strMap, new Rect(10, 10, 30, 30), 1, 1));
                Assert.Equal(2, Updates(strTdf, 1, 1, 0));
                Assert.Equal(1, Updates(strTdf, 2, 2, 0));
            }
        }

        [Fact]
        public void ARectangleOutsideTheCacheOrMissingFilesRedrawNothing()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                string strMap;
                string strTdf = NewTiles(cfg, out strMap);
                // Lies outside 0-100, so the call fails and no count changes.
                Assert.False(BaseTDFUpdate.UpdateTDF(strTdf, strMap, new Rect(200, 200, 300, 300)));
                Assert.Equal(0, Updates(strTdf, 0, 0, 0));
                // the failed call is written to the log with its inputs
                string[] log = File.ReadAllLines(cfg.PathOf("TFDUpdate/TDFUpdate.log"));
                // Each logged item takes its own line: the failure message on the second line,
                // then the tile path.
                Assert.EndsWith("-底层接口调用失败!", log[1]);
                Assert.EndsWith("-" + strTdf, log[2]);
                Assert.False(BaseTDFUpdate.UpdateTDF(strTdf + ".none", strMap, new Rect(10, 10, 30, 30)));
                Assert.False(BaseTDFUpdate.UpdateTDF(strTdf, strMap + ".none", new Rect(10, 10, 30, 30)));
                // a document without maps
                NewTiles(cfg, out strMap, 0);
                Assert.False(BaseTDFUpdate.UpdateTDF(strTdf, strMap, new Rect(10, 10, 30, 30)));
            }
        }

        [Fact]
        public void RunTaskRunsTheOldestOpenTaskAndMarksItDone()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                string strMap;
                string strTdf = NewTiles(cfg, out strMap);
                string strFirst = TDFUpdateTask.AppendTask(new Rect(0, 60, 10, 70));
                // The pause keeps the two tasks' times distinct, since which task counts as oldest
                // depends on them.
                Thread.Sleep(20);
                string strSecond = TDFUpdateTask.AppendTask(new Rect(60, 0, 70, 10));
                Thread.Sleep(20);
                // changing the first task makes it the newest
                Assert.True(TDFUpdateTask.UpdateTask(strFirst, new Rect(10, 60, 20, 70)));

                // Runs the second task: 60-70 by 0-10 falls in row 3, column 2 of level 2, while
                // the moved first task's tile, row 1, column 0, is still untouched.
                Assert.True(TDFUpdateTask.RunTask(strTdf, strMap, null, 2, 2));
                Assert.Equal(1, TDFUpdateTask.GetTaskInfo(strSecond, TaskFlag.All).m_nFlag);
                Assert.Equal(0, TDFUpdateTask.GetTaskInfo(strFirst, TaskFlag.All).m_nFlag);
                Assert.Equal(1, Updates(strTdf, 2, 3, 2));
                Assert.Equal(0, Updates(strTdf, 2, 1, 0));

                // Now the first task runs, 10-20 by 60-70, which lands in row 1, column 0.
                Assert.True(TDFUpdateTask.RunTask(strTdf, strMap, null, 2, 2));
                Assert.Equal(1, Updates(strTdf, 2, 1, 0));
                Assert.Empty(TDFUpdateTask.GetTaskInfo(TaskFlag.UnRun).Rows);
                // With no open task left, the call fails and the log's last line ends with the
                // no-task message.
                Assert.False(TDFUpdateTask.RunTask(strTdf, strMap));
                Assert.EndsWith("-没有需要执行的任务", File.ReadAllLines(cfg.PathOf("TFDUpdate/TDFUpdate.log")).Last());
                // a finished task can no longer be changed
                Assert.False(TDFUpdateTask.UpdateTask(strSecond, new Rect(0, 0, 1, 1)));
            }
        }

        [Fact]
        public void RunTaskByIdKeepsAFailedTaskOpen()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                string strMap;
                string strTdf = NewTiles(cfg, out strMap);
                string strOutside = TDFUpdateTask.AppendTask(new Rect(200, 200, 300, 300));
                string strInside = TDFUpdateTask.AppendTask(new Rect(10, 10, 20, 20));
                // Run by ID, the task inside the cache succeeds and is marked done.
                Assert.True(TDFUpdateTask.RunTask(strTdf, strMap, strInside));
                Assert.Equal(1, TDFUpdateTask.GetTaskInfo(strInside, TaskFlag.All).m_nFlag);
                // The task outside the cache fails and keeps flag 0, and re-running the finished
                // task by ID fails too.
                Assert.False(TDFUpdateTask.RunTask(strTdf, strMap, strOutside));
                Assert.Equal(0, TDFUpdateTask.GetTaskInfo(strOutside, TaskFlag.All).m_nFlag);
                Assert.False(TDFUpdateTask.RunTask(strTdf, strMap, strInside));
                Assert.False(TDFUpdateTask.RunTask(strTdf + ".none", strMap));
                Assert.True(TDFUpdateTask.RemovTask(strOutside));
                // Once the open task is removed, nothing is left to run.
                Assert.False(TDFUpdateTask.RunTask(strTdf, strMap));
            }
        }

        [Fact]
        public void TaskCallsLeaveNoConnectionOpen()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                string strTask = TDFUpdateTask.AppendTask(new Rect(10, 10, 20, 20));
                // After every task call no handle on SysDB.db stays open.
                Assert.Equal(0, OpenHandles(cfg.PathOf("SysDB.db")));
                Assert.True(TDFUpdateTask.UpdateTask(strTask, new Rect(10, 10, 30, 30)));
                Assert.Equal(0, OpenHandles(cfg.PathOf("SysDB.db")));
                // The read shows the changed rectangle, with XMax now 30.
                Assert.Equal(30, TDFUpdateTask.GetTaskInfo(strTask, TaskFlag.UnRun).m_dXMax);
                Assert.Equal(0, OpenHandles(cfg.PathOf("SysDB.db")));
                Assert.Single(TDFUpdateTask.GetTaskInfo(TaskFlag.All).Rows);
                Assert.Equal(0, OpenHandles(cfg.PathOf("SysDB.db")));
            }
        }

        [Fact]
        public void WithoutASystemDatabaseNoTaskIsFound()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                // Without the settings file, the list query gives null, while the lookup by ID
                // still returns a result whose task ID is null.
                File.Delete(cfg.PathOf("SysSet.ini"));
                Assert.Null(TDFUpdateTask.GetTaskInfo(TaskFlag.All));
                Assert.Null(TDFUpdateTask.GetTaskInfo("1", TaskFlag.All).m_strTaskID);
            }
        }
    }
}
