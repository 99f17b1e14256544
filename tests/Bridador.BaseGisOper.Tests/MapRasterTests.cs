/*
 * Creates a 4x4 single-band raster and an empty region class in a fresh geodatabase, then clips
 * the raster with BaseClip.bridadorClipRds. The clip result is reopened from its URL to check the
 * cropped window, the copied spatial reference and the masked cells. The other test checks that
 * each case with nothing to clip returns 0 and writes no dataset.
 */
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.SpatialRef;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// A raster dataset clipped by a region class.
    /// </summary>
    public class MapRasterTests
    {
        /// <summary>
        /// A 4x4 one-band raster over 0,0-40,40 in 中国2000_3度带_38, cell (row, col) = row*4+col,
        /// row 0 at the top; and an empty region class in the same reference.
        /// </summary>
        static RasterDataSet Dem(out string strGdb, out SFeatureCls clip)
        {
            strGdb = GdbData.NewGdb();
            DataBase db = DataBase.OpenByURL(strGdb);
            // The raster and the region class share this reference ID; one test later sets the
            // class's ID to 0.
            int nSrId = db.SpatialRefMng.GetID("中国2000_3度带_38");
            RasterDataSet rds = new RasterDataSet(db);
            Assert.True(rds.Create("dem", 1, 4, 4, new Rect(0, 0, 40, 40), db.SpatialRefMng.Get(nSrId)));
            for (int i = 0; i < 16; i++)
            {
                // Row is i/4 and column i%4, so each cell's value equals row*4+col; for example,
                // i=6 is row 1, column 2.
                rds.SetCell(1, i / 4, i % 4, i);
            }
            // Cast to SFeatureCls so the reference ID can be set below.
            clip = (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/clip", GeomType.Region, "NAME", FieldType.String);
            clip.SrID = nSrId;
            return rds;
        }

        [Fact]
        public void RasterIsClippedByTheRegionsOfAClass()
        {
            string strGdb;
            SFeatureCls clip;
            RasterDataSet rds = Dem(out strGdb, out clip);
            GdbData.Add(clip, GdbData.Rect(0, 0, 20, 20));
            GdbData.Add(clip, GdbData.Rect(22, 22, 6, 6));
            // Returns 1 when a clipped dataset was written at the given URL.
            Assert.Equal(1, BaseClip.bridadorClipRds(rds, clip, strGdb + "/ras/dem_clip"));

            // the window over the regions' extent (rows 1-3, columns 0-2); cells whose centre is
            // outside every region are NaN
            RasterDataSet result = new RasterDataSet(null);
            // Reopens the clipped dataset from its URL to read the cells back.
            Assert.True(result.Open(strGdb + "/ras/dem_clip", RasAccessType.AccessReadWrite));
            Assert.Equal(3, result.Rows);
            Assert.Equal(3, result.Cols);
            Assert.Equal(30, result.Range.YMax);
            Assert.Equal(30, result.Range.XMax);
            Assert.Equal("中国2000_3度带_38", result.GetProj().SRSName);
            // Trace, with 10-unit cells and output row r matching source row r+1: the square at
            // 0-20 takes cell centres (5,15), (15,15), (5,5) and (15,5), which hold the values 8,
            // 9, 12 and 13. The square at 22-28 takes only centre (25,25), which holds 6. Every
            // other cell is NaN.
            double[] expected = { double.NaN, double.NaN, 6, 8, 9, double.NaN, 12, 13, double.NaN };
            for (int i = 0; i < 9; i++)
            {
                Assert.Equal(expected[i], result.GetCell(1, i / 3, i % 3));
            }
        }

        [Fact]
        public void NoResultOutsideTheRasterOrWithoutReferences()
        {
            string strGdb;
            SFeatureCls clip;
            RasterDataSet rds = Dem(out strGdb, out clip);
            // A class with no regions yields 0.
            Assert.Equal(0, BaseClip.bridadorClipRds(rds, clip, strGdb + "/ras/none"));
            GdbData.Add(clip, GdbData.Rect(50, 50, 10, 10));
            // A region at 50-60 lies wholly outside the 0-40 raster, so the result is 0 and, as
            // the next line shows, no dataset is created.
            Assert.Equal(0, BaseClip.bridadorClipRds(rds, clip, strGdb + "/ras/none"));
            Assert.False(new RasterDataSet(null).Open(strGdb + "/ras/none", RasAccessType.AccessReadWrite));

            GdbData.Add(clip, GdbData.Rect(0, 0, 20, 20));
            clip.SrID = 0;
            // The region overlaps the raster, but the class now has reference ID 0, so nothing is
            // clipped.
            Assert.Equal(0, BaseClip.bridadorClipRds(rds, clip, strGdb + "/ras/none"));
            RasterDataSet noRef = new RasterDataSet(DataBase.OpenByURL(strGdb));
            Assert.True(noRef.Create("noref", 1, 2, 2, new Rect(0, 0, 40, 40), null));
            // A raster created with a null reference is refused in the same way, and so is a null
            // raster.
            Assert.Equal(0, BaseClip.bridadorClipRds(noRef, clip, strGdb + "/ras/none"));
            Assert.Equal(0, BaseClip.bridadorClipRds(null, clip, strGdb + "/ras/none"));
        }
    }
}
