/*
 * Tests for reading and writing the library's configuration: subject settings from Subject.ini,
 * annotation styles and formats, the tool configuration XML, the update log and SQLite database
 * creation. Most tests wrap their work in a ConfigCopy, so every write and deletion lands in a
 * fresh temp copy of the config folder found beside the library assembly. BRIDADOR_CONFIG_PATH
 * points at that copy while it is alive and is cleared on disposal. The first test creates no copy
 * and checks that the main config path then resolves to the folder beside the library. Because the
 * variable is process-wide, every library call made while a copy is alive reads that copy.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Text;
using Bridador.BaseGisOper;
using Bridador.BaseOper;
using MapGIS.GeoObjects.Info;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// A fresh copy of the config folder shipped beside the library, made the main config folder
    /// through BRIDADOR_CONFIG_PATH until disposed.
    /// </summary>
    sealed class ConfigCopy : IDisposable
    {
        /// <summary>
        /// Root of the copy: a folder named config inside a uniquely named bgo- temp folder. The
        /// SQLite test relies on its parent holding the TEMP folder.
        /// </summary>
        public readonly string Dir;

        public ConfigCopy()
        {
            // The source is the config folder next to the loaded BaseOperate assembly, the same
            // folder that GetMainConfigPath returns in the first test when no copy is made.
            string shipped = Path.Combine(Path.GetDirectoryName(typeof(BaseOperate).Assembly.Location), "config");
            // A new GUID for each instance keeps copies from different tests apart, and the last
            // segment keeps the shipped folder's name.
            Dir = Path.Combine(Path.GetTempPath(), "bgo-" + Guid.NewGuid().ToString("N"), "config");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string target = Dir + file.Substring(shipped.Length);
                // File.Copy does not create missing folders, so each target's folder is made
                // first.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The variable is set only after every file is copied, so the library never sees a
            // partly filled folder.
            Environment.SetEnvironmentVariable("BRIDADOR_CONFIG_PATH", Dir);
        }

        public string PathOf(string relative)
        {
            return Path.Combine(Dir, relative);
        }

        public void Dispose()
        {
            // Only the variable is cleared. The temp copy stays on disk.
            Environment.SetEnvironmentVariable("BRIDADOR_CONFIG_PATH", null);
        }
    }

    public class ConfigTests
    {
        [Fact]
        public void SubjectSettingsComeFromTheShippedSubjectIni()
        {
            // No copy exists here, so the path is the folder beside the library, with forward
            // slashes turned into backslashes.
            string cfg = BaseOperate.GetMainConfigPath();
            string besideLibrary = Path.Combine(Path.GetDirectoryName(typeof(BaseOperate).Assembly.Location), "config");
            Assert.Equal(besideLibrary.Replace('/', '\\'), cfg);

            Assert.Equal("土地利用", BaseGlobalOper.bridadorGetCurSystemSubject());
            Assert.Equal("TDLY", BaseGlobalOper.bridadorGetCurSystemHdfName());
            Assert.Equal("TDLY", BaseGlobalOper.bridadorGetCurSystemMdbName());
            // The default file paths use a lowercase template folder and a lowercase extension.
            Assert.Equal(cfg + "\\template\\TDLY.hdf", BaseGlobalOper.bridadorGetCurSystemHdfFilePath());
            Assert.Equal(cfg + "\\template\\TDLY.mdb", BaseGlobalOper.bridadorGetCurSystemMdbFilePath());
            // Given a subject name, the path is built as Template plus the name plus .HDF in upper
            // case.
            Assert.Equal(Path.Combine(Path.Combine(cfg, "Template"), "SUB") + ".HDF", BaseGlobalOper.bridadorGetCurSystemHdfFilePath("SUB"));
            // With true as the second argument the name is ignored and the current subject's hdf
            // path comes back.
            Assert.Equal(cfg + "\\template\\TDLY.hdf", BaseGlobalOper.bridadorGetCurSystemHdfFilePath("SUB", true));
        }

        [Fact]
        public void SubjectIniIsReadLikeWin32AndFallsBackToDefaults()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                // The value is padded with spaces, the mdb key is commented out with ';' and HDF
                // is in upper case. The asserts that follow show values trimmed, commented lines
                // skipped and keys matched regardless of case.
                File.WriteAllText(cfg.PathOf("Template/Subject.ini"),
                    "[subject]\n current = 林地 \n[林地]\n;mdb=commented\nHDF=LD\n", Encoding.UTF8);
                Assert.Equal("林地", BaseGlobalOper.bridadorGetCurSystemSubject());
                Assert.Equal("LD", BaseGlobalOper.bridadorGetCurSystemHdfName());
                // A missing key falls back to its default name, and so does every key of an
                // unknown section on the next line.
                Assert.Equal("mdb", BaseGlobalOper.bridadorGetCurSystemMdbName());
                Assert.Equal("hdf", BaseGlobalOper.bridadorGetCurSystemHdfName("其他"));

                StringBuilder sb = new StringBuilder();
                // A buffer size of 2 leaves room for one character plus the terminator, so the
                // value LD is cut to L, as Win32 GetPrivateProfileString does.
                BaseOperate.GetPrivateProfileString("林地", "hdf", "", sb, 2, cfg.PathOf("Template/Subject.ini"));
                Assert.Equal("L", sb.ToString());

                // Once the ini file is gone, the subject reads as NoSubject and both file names
                // take their defaults.
                File.Delete(cfg.PathOf("Template/Subject.ini"));
                Assert.Equal("NoSubject", BaseGlobalOper.bridadorGetCurSystemSubject());
                Assert.Equal("hdf", BaseGlobalOper.bridadorGetCurSystemHdfName());
                Assert.Equal("mdb", BaseGlobalOper.bridadorGetCurSystemMdbName());
            }
        }

        [Fact]
        public void AnnotationStylesAndFormatsAreReadAndSaved()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                // The static lookups read the shipped annotation settings by layer name, and an
                // unknown layer gives null.
                TextAnnInfo info = AnnStyleCfgManager.GetTextAnnInfoByLyrName("地类图斑注记");
                Assert.Equal(4f, info.Height);
                Assert.True(info.IsHzpl);
                Assert.Null(AnnStyleCfgManager.GetTextAnnInfoByLyrName("无此图层"));

                AnnTextFormat format = AnnStyleCfgManager.GetTextFormatByLyrName("地类图斑注记");
                // The format carries two field names and a registered layer, with the A-over-B
                // format type and a text style of its own.
                Assert.Equal(new[] { "TBBH", "DLBM", "地类图斑" }, new[] { format.StrFldA, format.StrFldB, format.StrRegLyr });
                Assert.Equal(EnumFormatType.ADivB, format.FormatType);
                Assert.Equal(4f, format.textAnnInfo.Width);
                Assert.Single(format.AnnFromFlds);
                Assert.True(format.AnnFromFlds[0].bLookUpDic);
                Assert.Equal("地类", format.AnnFromFlds[0].strCodeType);

                // An instance built without a path lists the layers of the shipped file. Saving to
                // a layer that is not listed returns false and adds nothing.
                AnnStyleCfgManager mgr = new AnnStyleCfgManager();
                Assert.Equal(new[] { "地类图斑注记" }, mgr.GetAllAnnLyr().ToArray());
                info.Height = 6;
                info.Bold = true;
                info.ItalicType = 2;
                Assert.True(mgr.SaveAnnStyle(info, "地类图斑注记"));
                Assert.False(mgr.SaveAnnStyle(info, "无此图层"));
                Assert.True(mgr.SaveFormat("地类图斑注记", "DLBM", "TBBH", "QSXZ", "", 3));

                // A second instance opens the copied AnnStyle.xml directly. This proves the style
                // and format saves reached disk, including the empty fourth field and index 3.
                AnnStyleCfgManager reread = new AnnStyleCfgManager(cfg.Dir + "\\landtool\\ToolBox\\AnnStyle.xml");
                Assert.Equal(6f, reread.GetTextAnnInfo("地类图斑注记").Height);
                Assert.True(reread.GetTextAnnInfo("地类图斑注记").Bold);
                Assert.Equal(2, reread.GetTextAnnInfo("地类图斑注记").ItalicType);
                string a, b, c, d;
                int index;
                Assert.True(reread.GetTextFormat("地类图斑注记", out a, out b, out c, out d, out index));
                Assert.Equal(new[] { "DLBM", "TBBH", "QSXZ", "" }, new[] { a, b, c, d });
                Assert.Equal(3, index);
            }
        }

        [Fact]
        public void AnnotationTextFollowsTheFormat()
        {
            // Index 0 gives the first value alone, 1 joins the two with a hyphen, 2 wraps both in
            // slashes, and any other index, such as 3, gives null.
            Assert.Equal("12", AnnStyleCfgManager.GenerateAnnText("12", "3", 0));
            Assert.Equal("12-3", AnnStyleCfgManager.GenerateAnnText("12", "3", 1));
            Assert.Equal("/12/3/", AnnStyleCfgManager.GenerateAnnText("12", "3", 2));
            Assert.Null(AnnStyleCfgManager.GenerateAnnText("12", "3", 3));
        }

        [Fact]
        public void ToolConfigIsWrittenAndReadBack()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                // The shipped tool config has no entries and an end hour of 4.
                ToolCfg shipped = ToolCfg.ReadXML();
                Assert.Empty(shipped.m_cfgList);
                Assert.Equal(4, shipped.m_nEndHour);

                shipped.m_nStartHour = 22;
                shipped.m_cfgList.Add(new TDFInfo { TDF_PATH = @"D:\tiles\a.tdf", MAP_PATH = @"D:\maps\a.mapx", START_LEVEL = 3, END_LEVEL = 9 });
                // The round trip keeps both the changed start hour and the added entry's paths and
                // levels.
                Assert.True(ToolCfg.WriteXML(shipped));
                ToolCfg reread = ToolCfg.ReadXML();
                Assert.Equal(22, reread.m_nStartHour);
                Assert.Equal(@"D:\tiles\a.tdf", reread.m_cfgList[0].TDF_PATH);
                Assert.Equal(9, reread.m_cfgList[0].END_LEVEL);

                // A missing file and a file whose root element is something else both read as
                // null. Writing null returns false.
                Assert.Null(ToolCfg.ReadXML(cfg.PathOf("TFDUpdate/missing.xml")));
                File.WriteAllText(cfg.PathOf("TFDUpdate/ToolConfig.xml"), "<Other/>");
                Assert.Null(ToolCfg.ReadXML());
                Assert.False(ToolCfg.WriteXML(null));
            }
        }

        [Fact]
        public void UpdateLogAppendsLines()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                // The instance writer and the static writer append to the same TDFUpdate.log in
                // the copy. Each adds one line ending in a hyphen and the message.
                new TDFUpdateLog().writeLog("任务开始");
                TDFUpdateLog.writeLogS("任务结束");
                string[] lines = File.ReadAllLines(cfg.PathOf("TFDUpdate/TDFUpdate.log"));
                Assert.Equal(2, lines.Length);
                Assert.EndsWith("-任务开始", lines[0]);
                Assert.EndsWith("-任务结束", lines[1]);
            }
        }

        [Fact]
        public void SqliteDbIsCreatedInTempBesideTheConfigFolder()
        {
            using (ConfigCopy cfg = new ConfigCopy())
            {
                // The database file is created as local.db in a TEMP folder beside the config
                // folder, that is, under the parent of Dir.
                Assert.True(SqliteOper.CreateSqliteDbByName("local"));
                string path = Path.Combine(Path.GetDirectoryName(cfg.Dir), "TEMP", "local.db");
                using (SQLiteConnection con = new SQLiteConnection(SqliteOper.GetSqliteConnStr(path)))
                {
                    con.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("create table t(a int); insert into t values(5); select a from t", con))
                    {
                        Assert.Equal(5L, Convert.ToInt64(cmd.ExecuteScalar()));
                    }
                }
                // not to be overwritten, the file keeps its table
                Assert.True(SqliteOper.CreateSqliteDbByName("local", false));
                using (SQLiteConnection con = new SQLiteConnection(SqliteOper.GetSqliteConnStr(path)))
                {
                    con.Open();
                    Assert.Equal(5L, Convert.ToInt64(new SQLiteCommand("select a from t", con).ExecuteScalar()));
                }
                // The default call overwrites, so the file is recreated with length 0 and the
                // table is gone.
                Assert.True(SqliteOper.CreateSqliteDbByName("local"));
                Assert.Equal(0, new FileInfo(path).Length);
            }
        }
    }
}
