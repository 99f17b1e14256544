// Stand-in for the SDK: namespace MapGIS.GeoDataBase.Convert. DataConvert copies the records of a
// source into a destination; each is a class of a geodatabase or a file that ConvertFile reads and
// writes (GeoDataBase.Convert.Files.cs: MapGIS 6x .wt/.wl/.wp/.wb in the stand-in's own format,
// shapefiles, dbf tables). SelectToClsOption carries the attribute option of SelectToCls;
// MPDNativeInterface is the hook for the SDK's native progress callback.
using System.Linq;
using MapGIS.GeoObjects.Att;

namespace MapGIS.GeoDataBase.Convert
{
    public enum ConvertOptionType
    {
        ConvertOptionGenerateCacheFile,
        conOption_SubUseScreenSref,
    }

    /// <summary>
    /// 数据转换：源为类或文件，目标为类或文件
    /// </summary>
    public class DataConvert
    {
        private GdbCls m_src;
        private GdbCls m_dst;
        private string m_strDstPath;
        private bool m_bAppend;

        public DataConvert() { }

        public void Close()
        {
            m_src = null;
            m_dst = null;
            m_strDstPath = null;
        }

        /// <summary>
        /// 转换，返回转入的记录数。目标为类时：不是追加方式先清空目标；没有字段的目标取源的字段；
        /// 属性按字段名对应，几何不合目标类的记录不转。目标为文件时写文件
        /// </summary>
        public int Convert()
        {
            if (m_src == null)
            {
                return 0;
            }
            if (m_strDstPath != null)
            {
                return ConvertFile.Write(m_src, m_strDstPath);
            }
            if (m_dst == null)
            {
                return 0;
            }
            if (!m_bAppend)
            {
                m_dst.Rows.Clear();
                m_dst.LastOid = 0;
            }
            if (m_dst.Fields.Count == 0)
            {
                m_dst.SetFields(m_src.Fields);
            }
            int nCount = 0;
            foreach (GdbRow row in m_src.Rows.Values.ToList())
            {
                if (m_dst.Append(row.Geom, new Record(m_src.Fields, row.Vals), row.Info) > 0)
                {
                    nCount++;
                }
            }
            m_dst.Changed();
            return nCount;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// 目标为打开的类；成功返回1，否则0
        /// </summary>
        public int OpenDestination(IBasCls vclsTo)
        {
            m_strDstPath = null;
            m_dst = ClsOf(vclsTo);
            return m_dst == null ? 0 : 1;
        }

        /// <summary>
        /// 目标为文件（.wt .wl .wp .wb .shp .dbf，目录须存在），转换时写入；成功返回1，否则0
        /// </summary>
        public int OpenDestination(string strDstUrl)
        {
            m_dst = null;
            m_strDstPath = ConvertFile.CanWrite(strDstUrl) ? strDstUrl : null;
            return m_strDstPath == null ? 0 : 1;
        }

        /// <summary>
        /// 源为打开的类；成功返回1，否则0
        /// </summary>
        public int OpenSource(IBasCls vcls)
        {
            m_src = ClsOf(vcls);
            return m_src == null ? 0 : 1;
        }

        /// <summary>
        /// 源为文件，此时读入；读不了返回0，否则1
        /// </summary>
        public int OpenSource(string str6XPath)
        {
            m_src = ConvertFile.Read(str6XPath);
            return m_src == null ? 0 : 1;
        }

        /// <summary>
        /// 追加方式：转换时不清空目标类
        /// </summary>
        public void SetAppendMode()
        {
            m_bAppend = true;
        }

        /// <summary>
        /// 缓存文件与屏幕坐标两项只关乎SDK自己的文件缓存和坐标显示；替身按原坐标转换，不做缓存，两项都不改变转换
        /// </summary>
        public void SetOption(ConvertOptionType optType, bool bOn) { }

        private static GdbCls ClsOf(IBasCls cls)
        {
            VectorClsBase vcls = cls as VectorClsBase;
            return vcls == null ? null : vcls.Cls;
        }
    }

    /// <summary>
    /// SDK转换进度的本地回调；替身的转换在本进程内完成、不报进度，没有要登记的回调
    /// </summary>
    public class MPDNativeInterface
    {
        public MPDNativeInterface() { }
        public void RegisterCallback() { }
    }

    /// <summary>
    /// SelectToCls的选项：AppAttr为0时只追加几何和参数，不追加属性（默认追加）
    /// </summary>
    public class SelectToClsOption
    {
        internal bool AppAttr = true;

        public SelectToClsOption() { }

        public void Dispose() { }

        public void SetOption(SelToClsType optType, int nValue)
        {
            if (optType == SelToClsType.AppAttr)
            {
                AppAttr = nValue != 0;
            }
        }
    }

    public enum SelToClsType
    {
        AppAttr,
    }
}
