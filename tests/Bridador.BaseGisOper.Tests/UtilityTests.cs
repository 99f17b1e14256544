/*
 * Tests for file-size conversion, SQLite file creation and connection strings, and the text form
 * of hotkeys. Each file test works in a fresh temporary directory, so the tests do not depend on
 * each other.
 */
using System;
using System.IO;
using System.Data.SQLite;
using System.Windows.Forms;
using Bridador.BaseGisOper;
using MapGIS.GISControl;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// Uses a GUID name so that each call gets a new empty directory; the directory is not
        /// deleted afterwards.
        /// </summary>
        static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bgo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void FileSizeInBytesKbAndMb()
        {
            string file = Path.Combine(NewTempDir(), "size.bin");
            File.WriteAllBytes(file, new byte[1234567]);
            Assert.Equal(1234567, FileSizeHelper.GetFileSize(file));
            // Unit 1 divides by 1024 and rounds to two places: 1234567 / 1024 = 1205.631… gives
            // 1205.63, and unit 2 gives 1234567 / 1048576 = 1.177… which is 1.18.
            Assert.Equal(1205.63, FileSizeHelper.GetFileSize(file, 1));
            Assert.Equal(1.18, FileSizeHelper.GetFileSize(file, 2));
            // Unit 3 and a missing file both give 0.
            Assert.Equal(0, FileSizeHelper.GetFileSize(file, 3));
            Assert.Equal(0, FileSizeHelper.GetFileSize(file + ".missing"));
        }

        [Fact]
        public void SqliteFileIsCreatedAndOpened()
        {
            // The "sub" folder does not exist yet, so the create call must also make the missing
            // directory.
            string path = NewTempDir() + @"\sub\local.db";
            Assert.True(SqliteOper.CreateSqliteDb(path));
            Assert.True(File.Exists(path));
            // Forward slashes are accepted when building the connection string.
            using (SQLiteConnection con = new SQLiteConnection(SqliteOper.GetSqliteConnStr(path.Replace('\\', '/'))))
            {
                con.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("create table t(a int); insert into t values(7); select a from t", con))
                {
                    Assert.Equal(7L, Convert.ToInt64(cmd.ExecuteScalar()));
                }
            }
            // A path of only whitespace gives a null string, and an empty path cannot be created.
            Assert.Null(SqliteOper.GetSqliteConnStr(" "));
            Assert.False(SqliteOper.CreateSqliteDb(""));
        }

        [Fact]
        public void HotKeyReadsAsText()
        {
            // The two numbers set Ctrl and Shift; digit and numpad keys are shown as the bare
            // digit.
            Assert.Equal("Ctrl+Shift+5", new MyHotKey(new HotKey(Keys.D5, 1, 1)).ToString());
            Assert.Equal("Ctrl+7", new MyHotKey(new HotKey(Keys.NumPad7, 2, 0)).ToString());
            Assert.Equal("Shift+D", new MyHotKey(new HotKey(Keys.D, 0, 1)).ToString());
            // A null hotkey is shown as "none".
            Assert.Equal("none", new MyHotKey(null).ToString());
        }
    }
}
