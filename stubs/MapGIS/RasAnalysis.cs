// Stand-in for the SDK: namespace MapGIS.RasAnalysis, the raster engine's clip and transfer. A clip
// keeps the window of cells over the clip regions' extent; cells whose centre lies outside every
// region become NaN (NetTopologySuite tests the centres). A transfer copies a dataset from one
// location to another.
using System;
using System.Collections.Generic;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoObjects.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Prepared;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace MapGIS.RasAnalysis
{
    public enum RasterClipMethod
    {
        OutToMapScope,
    }

    public enum RasterInterpMethod
    {
        Bilinear,
    }

    /// <summary>
    /// 栅格裁剪
    /// </summary>
    public class RasImgSubset
    {
        private RasterDataSet m_rds;
        private int[] m_bands;
        private RasterCatalog m_rcat;

        public RasImgSubset() { }

        /// <summary>
        /// 结果只有像元，不带裁剪区（AOI）
        /// </summary>
        public void IsAddClipAOI(bool bAdd) { }

        public void SetData(RasterDataSet rds, int[] bands)
        {
            m_rds = rds;
            m_bands = bands;
            m_rcat = null;
        }

        public void SetData(RasterCatalog rcat)
        {
            m_rcat = rcat;
            m_rds = null;
        }

        /// <summary>
        /// 用区类裁剪数据集的所设波段，结果存到strOutURL（URL或文件路径）；返回保留的像元数，
        /// 与裁剪区不相交为0（不生成结果），没有数据或裁剪区为-1
        /// </summary>
        public int RsClipImageBySFCls(SFeatureCls clipCls, byte nOption, sbyte nInterp, string strOutURL)
        {
            if (m_rds == null || m_rds.Data == null || clipCls == null || string.IsNullOrEmpty(strOutURL))
            {
                return -1;
            }
            NtsGeometry clip = ClipArea(clipCls);
            if (clip == null)
            {
                return -1;
            }
            int nKept;
            RasterData result = Clip(m_rds.Data, m_bands, clip, strOutURL, out nKept);
            if (result != null)
            {
                RasterStore.PutRaster(result);
            }
            return nKept;
        }

        /// <summary>
        /// 裁剪目录的每一项，有像元保留的项组成strOutURL处的新目录；返回这样的项数，没有数据或裁剪区为-1
        /// </summary>
        public int RsClipCatalogBySFCls(SFeatureCls clipCls, sbyte nInterp, sbyte nMethod, string strOutURL)
        {
            if (m_rcat == null || m_rcat.Data == null || clipCls == null)
            {
                return -1;
            }
            NtsGeometry clip = ClipArea(clipCls);
            RasterCatalog rcatOut = new RasterCatalog();
            if (clip == null || !rcatOut.Create(strOutURL))
            {
                return -1;
            }
            rcatOut.Data.SrID = m_rcat.Data.SrID;
            foreach (RasterData item in m_rcat.Data.Items)
            {
                int[] bands = new int[item.Bands.Length];
                for (int i = 0; i < bands.Length; i++)
                {
                    bands[i] = i + 1;
                }
                int nKept;
                RasterData result = Clip(item, bands, clip, item.Location, out nKept);
                if (result != null)
                {
                    rcatOut.Data.Items.Add(result);
                }
            }
            return rcatOut.Data.Items.Count;
        }

        private static RasterData Clip(RasterData src, int[] bands, NtsGeometry clip, string strOut, out int nKept)
        {
            nKept = 0;
            double dCellW = (src.Range.XMax - src.Range.XMin) / src.Cols;
            double dCellH = (src.Range.YMax - src.Range.YMin) / src.Rows;
            Envelope env = clip.EnvelopeInternal.Intersection(new Envelope(src.Range.XMin, src.Range.XMax, src.Range.YMin, src.Range.YMax));
            if (env.IsNull || env.Width <= 0 || env.Height <= 0)
            {
                return null;
            }
            int nCol0 = (int)Math.Floor((env.MinX - src.Range.XMin) / dCellW);
            int nCol1 = Math.Min(src.Cols, (int)Math.Ceiling((env.MaxX - src.Range.XMin) / dCellW));
            int nRow0 = (int)Math.Floor((src.Range.YMax - env.MaxY) / dCellH);
            int nRow1 = Math.Min(src.Rows, (int)Math.Ceiling((src.Range.YMax - env.MinY) / dCellH));
            Rect range = new Rect(src.Range.XMin + nCol0 * dCellW, src.Range.YMax - nRow1 * dCellH, src.Range.XMin + nCol1 * dCellW, src.Range.YMax - nRow0 * dCellH);
            RasterData result = new RasterData(strOut, bands.Length, nRow1 - nRow0, nCol1 - nCol0, range, src.Proj);
            IPreparedGeometry area = PreparedGeometryFactory.Prepare(clip);
            for (int row = 0; row < result.Rows; row++)
            {
                for (int col = 0; col < result.Cols; col++)
                {
                    Point center = clip.Factory.CreatePoint(new Coordinate(range.XMin + (col + 0.5) * dCellW, range.YMax - (row + 0.5) * dCellH));
                    bool bIn = area.Intersects(center);
                    if (bIn)
                    {
                        nKept++;
                    }
                    for (int b = 0; b < bands.Length; b++)
                    {
                        result.Bands[b][row * result.Cols + col] = bIn ? src.Bands[bands[b] - 1][(nRow0 + row) * src.Cols + nCol0 + col] : double.NaN;
                    }
                }
            }
            return nKept > 0 ? result : null;
        }

        /// <summary>
        /// 区类所有区的并；没有区时为null
        /// </summary>
        private static NtsGeometry ClipArea(SFeatureCls clipCls)
        {
            if (clipCls.Cls == null)
            {
                return null;
            }
            List<NtsGeometry> polys = new List<NtsGeometry>();
            foreach (GdbRow row in clipCls.Cls.Rows.Values)
            {
                NtsGeometry geom = NtsGeom.ToNts(row.Geom);
                if (geom is IPolygonal && !geom.IsEmpty)
                {
                    polys.Add(geom);
                }
            }
            return polys.Count == 0 ? null : NtsGeom.Factory.BuildGeometry(polys).Union();
        }
    }

    /// <summary>
    /// 栅格数据转换：把一处的数据集复制到另一处
    /// </summary>
    public class RasTrans
    {
        public RasTrans() { }

        /// <summary>
        /// 复制数据集；返回复制的像元数（各波段合计），源不存在为0
        /// </summary>
        public long RsImgTrans(string strSrcUrl, string strDesUrl, string strFormat)
        {
            RasterData src = string.IsNullOrEmpty(strSrcUrl) ? null : RasterStore.FindRaster(strSrcUrl);
            if (src == null || string.IsNullOrEmpty(strDesUrl))
            {
                return 0;
            }
            RasterData des = new RasterData(strDesUrl, src.Bands.Length, src.Rows, src.Cols, src.Range, src.Proj);
            for (int i = 0; i < src.Bands.Length; i++)
            {
                Array.Copy(src.Bands[i], des.Bands[i], src.Bands[i].Length);
            }
            RasterStore.PutRaster(des);
            return (long)src.Rows * src.Cols * src.Bands.Length;
        }
    }
}
