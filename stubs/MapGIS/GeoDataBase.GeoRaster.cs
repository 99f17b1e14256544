// Stand-in for the SDK: namespace MapGIS.GeoDataBase.GeoRaster, raster datasets and raster
// catalogs. A raster dataset is a small grid of cells (bands x rows x columns, row 0 at the top)
// over a rectangle, with its spatial reference; a catalog is a named list of datasets. The raster
// engine keeps them in this process, each under its location: a GDB URL (.../ras/<name>,
// .../rcat/<name>) or a file path. Cells outside a clip hold NaN.
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.SpatialRef;

namespace MapGIS.GeoDataBase.GeoRaster
{
    public enum RasAccessType
    {
        AccessReadWrite,
    }

    /// <summary>
    /// 栅格数据：波段×行×列的像元
    /// </summary>
    internal class RasterData
    {
        public string Location;
        public string Name;
        public int Rows;
        public int Cols;
        public Rect Range;
        public SRefData Proj;
        public double[][] Bands;

        public RasterData(string strLocation, int nBands, int nRows, int nCols, Rect range, SRefData proj)
        {
            Location = strLocation;
            Name = NameOf(strLocation);
            Rows = nRows;
            Cols = nCols;
            Range = new Rect(range.XMin, range.YMin, range.XMax, range.YMax);
            Proj = proj;
            Bands = new double[nBands][];
            for (int i = 0; i < nBands; i++)
            {
                Bands[i] = new double[nRows * nCols];
            }
        }

        /// <summary>
        /// URL取最后一段为名，文件路径整体为名
        /// </summary>
        public static string NameOf(string strLocation)
        {
            return strLocation.Contains("://") ? strLocation.Substring(strLocation.LastIndexOf('/') + 1) : strLocation;
        }
    }

    internal class CatalogData
    {
        public string URL;
        public int SrID;
        public readonly List<RasterData> Items = new List<RasterData>();
    }

    /// <summary>
    /// 栅格引擎保存的数据集和目录（按位置，不分大小写与斜杠方向）
    /// </summary>
    internal static class RasterStore
    {
        public static readonly List<RasterData> Rasters = new List<RasterData>();
        public static readonly List<CatalogData> Catalogs = new List<CatalogData>();

        public static bool Same(string strLoc1, string strLoc2)
        {
            return string.Equals(strLoc1.Replace('\\', '/'), strLoc2.Replace('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        public static RasterData FindRaster(string strLocation)
        {
            return Rasters.Find(r => Same(r.Location, strLocation));
        }

        public static CatalogData FindCatalog(string strURL)
        {
            return Catalogs.Find(c => Same(c.URL, strURL));
        }

        /// <summary>
        /// 保存数据集，同一位置的旧数据被替换
        /// </summary>
        public static void PutRaster(RasterData data)
        {
            Rasters.RemoveAll(r => Same(r.Location, data.Location));
            Rasters.Add(data);
        }

        /// <summary>
        /// 库中的栅格数据集（按建立顺序）
        /// </summary>
        public static List<RasterData> RastersOf(DataBase db)
        {
            string strPrefix = db.URL + "/ras/";
            return Rasters.FindAll(r => r.Location.Replace('\\', '/').StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 库中栅格数据集或栅格目录的名称（按建立顺序，ID为序号+1）；别的类型返回null
        /// </summary>
        public static List<string> NamesOf(DataBase db, XClsType type)
        {
            if (type == XClsType.RasterDataset)
            {
                return RastersOf(db).Select(r => r.Name).ToList();
            }
            if (type != XClsType.RasterCatalog)
            {
                return null;
            }
            string strPrefix = db.URL + "/rcat/";
            return Catalogs.Where(c => c.URL.Replace('\\', '/').StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase)).Select(c => RasterData.NameOf(c.URL)).ToList();
        }
    }

    /// <summary>
    /// 栅格数据集
    /// </summary>
    public class RasterDataSet : IBasCls
    {
        private readonly DataBase m_db;
        private RasterData m_data;

        /// <summary>
        /// svrDsn为null时按URL或文件路径打开、新建
        /// </summary>
        public RasterDataSet(DataBase svrDsn)
        {
            m_db = svrDsn;
        }

        internal RasterDataSet(RasterData data)
        {
            m_data = data;
        }

        public long BandCount
        {
            get { return m_data == null ? 0 : m_data.Bands.Length; }
        }

        public string ClsName
        {
            get { return m_data == null ? null : m_data.Name; }
        }

        public string URL
        {
            get { return m_data == null ? null : m_data.Location; }
        }

        public int Rows
        {
            get { return m_data.Rows; }
        }

        public int Cols
        {
            get { return m_data.Cols; }
        }

        public Rect Range
        {
            get { return new Rect(m_data.Range.XMin, m_data.Range.YMin, m_data.Range.XMax, m_data.Range.YMax); }
        }

        public int ClsID
        {
            get { return m_db == null ? 0 : RasterStore.RastersOf(m_db).IndexOf(m_data) + 1; }
        }

        public IXClsInfo ClsInfo
        {
            get { return new RcatInfo(ClsName, 0); }
        }

        public XClsType ClsType
        {
            get { return XClsType.RasterDataset; }
        }

        public DataBase GDataBase
        {
            get { return m_db; }
        }

        /// <summary>
        /// 新建数据集（像元初值0）并打开；同一位置已有的数据集被替换
        /// </summary>
        public bool Create(string strName, int nBands, int nRows, int nCols, Rect range, SRefData proj)
        {
            if (string.IsNullOrEmpty(strName) || nBands <= 0 || nRows <= 0 || nCols <= 0 || range == null)
            {
                return false;
            }
            m_data = new RasterData(LocationOf(strName), nBands, nRows, nCols, range, proj);
            RasterStore.PutRaster(m_data);
            return true;
        }

        public bool Open(string strClsName, RasAccessType accessType)
        {
            m_data = string.IsNullOrEmpty(strClsName) ? null : RasterStore.FindRaster(LocationOf(strClsName));
            return m_data != null;
        }

        public void Close()
        {
            m_data = null;
        }

        public int GetBandNum()
        {
            return (int)BandCount;
        }

        /// <summary>
        /// 参照系的副本（调用者释放）
        /// </summary>
        public SRefData GetProj()
        {
            return m_data == null || m_data.Proj == null ? null : m_data.Proj.Clone();
        }

        /// <summary>
        /// 像元值，波段从1起
        /// </summary>
        public double GetCell(int nBand, int nRow, int nCol)
        {
            return m_data.Bands[nBand - 1][nRow * m_data.Cols + nCol];
        }

        public void SetCell(int nBand, int nRow, int nCol, double dValue)
        {
            m_data.Bands[nBand - 1][nRow * m_data.Cols + nCol] = dValue;
        }

        /// <summary>
        /// 删除库中第nIndex个（从1起）栅格数据集
        /// </summary>
        public static bool DeleteFromGDB(DataBase datDsn, int nIndex)
        {
            List<RasterData> rasters = RasterStore.RastersOf(datDsn);
            if (nIndex < 1 || nIndex > rasters.Count)
            {
                return false;
            }
            return RasterStore.Rasters.Remove(rasters[nIndex - 1]);
        }

        internal RasterData Data
        {
            get { return m_data; }
        }

        private string LocationOf(string strName)
        {
            return m_db != null && !strName.Contains("://") ? m_db.URL + "/ras/" + strName : strName;
        }
    }

    /// <summary>
    /// 栅格目录：数据集的列表，项从0起
    /// </summary>
    public class RasterCatalog : IBasCls
    {
        private readonly DataBase m_db;
        private CatalogData m_cat;

        public RasterCatalog() { }

        /// <summary>
        /// 库上的目录对象（GetXClass）：按名打开该库中的目录
        /// </summary>
        internal RasterCatalog(DataBase db)
        {
            m_db = db;
        }

        public string URL
        {
            get { return m_cat == null ? null : m_cat.URL; }
        }

        /// <summary>
        /// 目录名；设置即改名（URL的最后一段随之改变）
        /// </summary>
        public string ClsName
        {
            get { return m_cat == null ? null : RasterData.NameOf(m_cat.URL); }
            set { m_cat.URL = m_cat.URL.Substring(0, m_cat.URL.LastIndexOf('/') + 1) + value; }
        }

        public IXClsInfo ClsInfo
        {
            get { return new RcatInfo(ClsName, m_cat.SrID); }
        }

        public DataBase GDataBase
        {
            get { return DataBase.OpenByURL(m_cat.URL.Substring(0, m_cat.URL.ToLower().LastIndexOf("/rcat/"))); }
        }

        public int ClsID
        {
            get { return RasterStore.Catalogs.IndexOf(m_cat) + 1; }
        }

        public XClsType ClsType
        {
            get { return XClsType.RasterCatalog; }
        }

        /// <summary>
        /// 在URL（…/rcat/名称）处新建空目录并打开；已有则替换
        /// </summary>
        public bool Create(string strURL)
        {
            if (string.IsNullOrEmpty(strURL) || !strURL.ToLower().Contains("/rcat/"))
            {
                return false;
            }
            RasterStore.Catalogs.RemoveAll(c => RasterStore.Same(c.URL, strURL));
            m_cat = new CatalogData { URL = strURL };
            RasterStore.Catalogs.Add(m_cat);
            return true;
        }

        /// <summary>
        /// 把数据集（的副本）追加为目录的项
        /// </summary>
        public void Append(RasterDataSet rds)
        {
            RasterData src = rds.Data;
            RasterData item = new RasterData(src.Location, src.Bands.Length, src.Rows, src.Cols, src.Range, src.Proj);
            for (int i = 0; i < src.Bands.Length; i++)
            {
                Array.Copy(src.Bands[i], item.Bands[i], src.Bands[i].Length);
            }
            m_cat.Items.Add(item);
        }

        /// <summary>
        /// 按URL或目录名打开（按名时取库中的目录；无库时取第一个同名目录）
        /// </summary>
        public bool Open(string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return false;
            }
            if (m_db != null && !strName.Contains("://"))
            {
                strName = m_db.URL + "/rcat/" + strName;
            }
            m_cat = strName.Contains("://") ? RasterStore.FindCatalog(strName) : RasterStore.Catalogs.Find(c => RasterData.NameOf(c.URL) == strName);
            return m_cat != null;
        }

        public void Close()
        {
            m_cat = null;
        }

        public bool OpenByURL(string strURL)
        {
            m_cat = string.IsNullOrEmpty(strURL) ? null : RasterStore.FindCatalog(strURL);
            return m_cat != null;
        }

        public int GetItemNum()
        {
            return m_cat == null ? 0 : m_cat.Items.Count;
        }

        /// <summary>
        /// 第nIndex项；越界返回null
        /// </summary>
        public RasterDataSet GetItem(int nIndex)
        {
            return nIndex < 0 || nIndex >= GetItemNum() ? null : new RasterDataSet(m_cat.Items[nIndex]);
        }

        public string GetItemName(int nIndex)
        {
            return nIndex < 0 || nIndex >= GetItemNum() ? null : m_cat.Items[nIndex].Name;
        }

        public void SetInfo(RcatInfo info)
        {
            m_cat.SrID = info.SrID;
        }

        internal CatalogData Data
        {
            get { return m_cat; }
        }
    }

    /// <summary>
    /// 栅格类信息
    /// </summary>
    public class RcatInfo : IXClsInfo
    {
        internal RcatInfo(string strName, int nSrID)
        {
            Name = strName;
            SrID = nSrID;
            Owner = "";
        }

        public int SrID { get; set; }
        public int DsID { get; private set; }
        public string Name { get; private set; }
        public string Owner { get; private set; }
    }
}
