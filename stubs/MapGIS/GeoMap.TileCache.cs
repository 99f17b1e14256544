// Stand-in for the SDK: namespace MapGIS.GeoMap, the tile cache. A tile file (this stand-in's own
// text format) holds the cache's extent, its number of levels and how often each tile was
// redrawn; level L splits the extent into 2^L x 2^L tiles, row 0 at the top. Updating a
// rectangle over a range of levels redraws the tiles it touches; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MapGIS.GeoObjects.Geometry;

namespace MapGIS.GeoMap
{
    public enum DisplayHint
    {
        DISPHINT_FORCE,
    }

    public class GeoGCachDisplayInfo
    {
        public GeoGCachDisplayInfo() { }
        public DisplayHint DisplayHit { get; set; }
        public bool IsShowSymbol { get; set; }
    }

    /// <summary>
    /// 瓦片文件
    /// </summary>
    public class GeoTileHDF
    {
        private const string Header = "TDF";
        private readonly Dictionary<string, int> m_updates = new Dictionary<string, int>();
        private string m_strPath;

        public GeoTileHDF() { }

        internal Rect Range { get; private set; }
        internal int LevelCount { get; private set; }

        /// <summary>
        /// 新建瓦片文件：范围和级数，尚无更新
        /// </summary>
        public static void Create(string strPath, Rect range, int nLevelCount)
        {
            GeoTileHDF tdf = new GeoTileHDF();
            tdf.Range = range;
            tdf.LevelCount = nLevelCount;
            tdf.m_strPath = strPath;
            tdf.Close();
        }

        /// <summary>
        /// 打开瓦片文件；成功返回1，不存在或不是瓦片文件返回0
        /// </summary>
        public int Open(string strTDFPath)
        {
            if (string.IsNullOrEmpty(strTDFPath) || !File.Exists(strTDFPath))
            {
                return 0;
            }
            string[] lines = File.ReadAllLines(strTDFPath);
            if (lines.Length < 3 || lines[0] != Header)
            {
                return 0;
            }
            double[] r = Numbers(lines[1]);
            Range = new Rect(r[0], r[1], r[2], r[3]);
            LevelCount = (int)Numbers(lines[2])[0];
            m_updates.Clear();
            for (int i = 3; i < lines.Length; i++)
            {
                double[] t = Numbers(lines[i]);
                m_updates[Key((int)t[0], (int)t[1], (int)t[2])] = (int)t[3];
            }
            m_strPath = strTDFPath;
            return 1;
        }

        /// <summary>
        /// 写回文件并关闭
        /// </summary>
        public void Close()
        {
            if (m_strPath == null)
            {
                return;
            }
            List<string> lines = new List<string>();
            lines.Add(Header);
            lines.Add(string.Format(CultureInfo.InvariantCulture, "{0:R} {1:R} {2:R} {3:R}", Range.XMin, Range.YMin, Range.XMax, Range.YMax));
            lines.Add(LevelCount.ToString(CultureInfo.InvariantCulture));
            foreach (KeyValuePair<string, int> pair in m_updates)
            {
                lines.Add(pair.Key + " " + pair.Value.ToString(CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(m_strPath, lines);
            m_strPath = null;
        }

        /// <summary>
        /// 瓦片被重绘的次数
        /// </summary>
        public int GetUpdateCount(int nLevel, int nRow, int nCol)
        {
            int nCount;
            m_updates.TryGetValue(Key(nLevel, nRow, nCol), out nCount);
            return nCount;
        }

        internal bool IsOpen
        {
            get { return m_strPath != null; }
        }

        /// <summary>
        /// 重绘一级中与矩形相交的瓦片，返回重绘的瓦片数
        /// </summary>
        internal int UpdateLevel(int nLevel, Rect rect)
        {
            int nSide = 1 << nLevel;
            double dTileW = (Range.XMax - Range.XMin) / nSide;
            double dTileH = (Range.YMax - Range.YMin) / nSide;
            int nCol0 = Clamp((int)Math.Floor((rect.XMin - Range.XMin) / dTileW), nSide);
            int nCol1 = Clamp((int)Math.Ceiling((rect.XMax - Range.XMin) / dTileW) - 1, nSide);
            int nRow0 = Clamp((int)Math.Floor((Range.YMax - rect.YMax) / dTileH), nSide);
            int nRow1 = Clamp((int)Math.Ceiling((Range.YMax - rect.YMin) / dTileH) - 1, nSide);
            int nCount = 0;
            for (int row = nRow0; row <= nRow1; row++)
            {
                for (int col = nCol0; col <= nCol1; col++)
                {
                    m_updates[Key(nLevel, row, col)] = GetUpdateCount(nLevel, row, col) + 1;
                    nCount++;
                }
            }
            return nCount;
        }

        private static int Clamp(int n, int nSide)
        {
            return Math.Max(0, Math.Min(nSide - 1, n));
        }

        private static string Key(int nLevel, int nRow, int nCol)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", nLevel, nRow, nCol);
        }

        private static double[] Numbers(string strLine)
        {
            return Array.ConvertAll(strLine.Split(' '), s => double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// 瓦片缓存更新
    /// </summary>
    public class GeoGTileCache
    {
        public GeoGTileCache() { }

        /// <summary>
        /// 不显示进度
        /// </summary>
        public void ShowProgress(bool bShow) { }

        /// <summary>
        /// 用地图重绘矩形在nStartLevel到nEndLevel级（限于文件的级数）的瓦片；返回重绘的瓦片数，
        /// 矩形在缓存范围之外为0，没有地图或文件未打开为-1
        /// </summary>
        public int UpdateTile(Map map, GeoTileHDF tileHDF, GeoGCachDisplayInfo cachDisplayInfo, Rect rect, int nStartLevel, int nEndLevel)
        {
            if (map == null || tileHDF == null || !tileHDF.IsOpen || rect == null)
            {
                return -1;
            }
            Rect range = tileHDF.Range;
            Rect clip = new Rect(Math.Max(rect.XMin, range.XMin), Math.Max(rect.YMin, range.YMin), Math.Min(rect.XMax, range.XMax), Math.Min(rect.YMax, range.YMax));
            if (clip.XMin >= clip.XMax || clip.YMin >= clip.YMax)
            {
                return 0;
            }
            int nCount = 0;
            for (int nLevel = Math.Max(0, nStartLevel); nLevel <= Math.Min(nEndLevel, tileHDF.LevelCount - 1); nLevel++)
            {
                nCount += tileHDF.UpdateLevel(nLevel, clip);
            }
            return nCount;
        }
    }
}
