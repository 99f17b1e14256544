/*
 * Tests for splitting GDBP URLs into server, database, dataset and class parts, for typing file
 * paths by extension, and for building destination URLs from a type. One full URL with credentials
 * is checked against every parser, and the results show which methods keep the user:pw part and
 * which drop it.
 */
using System.IO;
using Bridador.BaseGisOper;
using Bridador.BaseOper;
using MapGIS.GeoDataBase;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    public class UrlTests
    {
        /// <summary>
        /// Holds credentials, the server, the database, a dataset called roads and the simple
        /// feature class road.
        /// </summary>
        const string FullUrl = "GDBP://user:pw@MapGisLocal/landdb/ds/roads/sfcls/road";

        [Fact]
        public void GdbUrlIsTakenApart()
        {
            string server, gdb, ds, rcat, d3fds, user;
            // The outputs come back in the order server, database, dataset, then rcat, d3fds and
            // user; rcat stays null for this URL.
            BaseUrlOper.AnalyseURLEx(FullUrl, out server, out gdb, out ds, out rcat, out d3fds, out user);
            Assert.Equal(new[] { "MapGisLocal", "landdb", "roads", "user" }, new[] { server, gdb, ds, user });
            Assert.Null(rcat);

            string pswd;
            BaseUrlOper.GetLogInfoByGDBUrl(FullUrl, out user, out pswd);
            Assert.Equal("pw", pswd);

            Assert.Equal(BridadorDataType.GeoDB_SFC, BaseUrlOper.GetDataTypeByUrl(FullUrl));
            Assert.Equal("road", BaseUrlOper.GetDataNameByUrl(FullUrl));
            // The directory keeps the credentials, while GetGDBUrl and GetGDBDir below drop them.
            Assert.Equal("GDBP://user:pw@MapGisLocal/landdb/ds/roads/sfcls", BaseUrlOper.GetDataDirByUrl(FullUrl));
            Assert.Equal("GDBP://MapGisLocal/landdb", BaseUrlOper.GetGDBUrl(FullUrl));
            Assert.Equal("GDBP://MapGisLocal/landdb/ds/roads", BaseUrlOper.GetGDBDir(FullUrl));

            XClsType type;
            string clsName;
            Assert.True(BaseUrlOper.bridadorUrlGetClsInfo(FullUrl, out type, out clsName));
            Assert.Equal(XClsType.SFeatureCls, type);
            Assert.Equal("road", clsName);
            Assert.True(BaseUrlOper.bridadorUrlGetDbInfo(FullUrl, out server, out gdb, out ds));
            // Gives false for this GDBP URL, even though the database info above was read.
            Assert.False(BaseUrlOper.bridadorUrlGetDbType(FullUrl));
        }

        [Fact]
        public void FilePathsAreTypedByExtension()
        {
            Assert.Equal(BridadorDataType._shp, BaseUrlOper.GetDataTypeByUrl(@"C:\data\parcel.shp"));
            Assert.Equal(BridadorDataType._6X, BaseUrlOper.GetDataTypeByUrl(@"C:\data\parcel.wp"));
            // The "@LINE" suffix does not change the typing; ".wl" still gives _6X.
            Assert.Equal(BridadorDataType._6X, BaseUrlOper.GetDataTypeByUrl(@"C:\data\parcel.wl@LINE"));
            // A path with no extension gives LándShùJùLèiXíng_WeiKnown.
            Assert.Equal(BridadorDataType.LándShùJùLèiXíng_WeiKnown, BaseUrlOper.GetDataTypeByUrl(@"C:\data\parcel"));
            // A DBMS URL that points at an .xls workbook is typed as an Excel file.
            Assert.Equal(BridadorDataType.LándShùJùLèiXíng_EXCELFile, BaseUrlOper.GetDataTypeByUrl("DBMS://C:/t.xls/sheet1"));
            Assert.Equal("parcel", BaseUrlOper.GetDataNameByUrl(@"C:\data\parcel.shp"));
        }

        [Fact]
        public void EmptyUrlGivesNothing()
        {
            // Empty or null input gives LándShùJùLèiXíng_Wèijīng, null strings, or false, and
            // never throws.
            Assert.Equal(BridadorDataType.LándShùJùLèiXíng_Wèijīng, BaseUrlOper.GetDataTypeByUrl(""));
            Assert.Null(BaseUrlOper.GetDataNameByUrl(""));
            Assert.Null(BaseUrlOper.GetDataDirByUrl(null));
            Assert.Null(BaseUrlOper.GetGDBUrl(""));
            string server, gdb, ds;
            Assert.False(BaseUrlOper.bridadorUrlGetDbInfo("", out server, out gdb, out ds));
            Assert.False(BaseUrlOper.bridadorUrlGetDbType(""));
        }

        [Fact]
        public void DestinationUrlFollowsTheType()
        {
            // For Anno the name goes under ds/<set>/acls of the database URL.
            Assert.Equal("GDBP://MapGisLocal/db/ds/set/acls/anno",
                BaseUrlOper.GetDesURLByDataType("anno", "GDBP://MapGisLocal/db", "set", BridadorDataType.Anno));
            // A base that is not a GDBP URL gives null.
            Assert.Null(BaseUrlOper.GetDesURLByDataType("anno", @"C:\no\gdb", null, BridadorDataType.Anno));

            string dir = Path.GetTempPath();
            // A _shp target is the name plus ".shp" inside an existing directory; a directory that
            // does not exist gives null.
            Assert.Equal(Path.Combine(dir, "roads.shp"), BaseUrlOper.GetDesURLByDataType("roads", dir, null, BridadorDataType._shp));
            Assert.Null(BaseUrlOper.GetDesURLByDataType("roads", Path.Combine(dir, "missing-dir-x"), null, BridadorDataType._shp));
        }
    }
}
