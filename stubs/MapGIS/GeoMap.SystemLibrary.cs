// Stand-in for the SDK: namespace MapGIS.GeoMap, the system libraries (symbol libraries keyed by
// GUID, each with a colour library the caller fills) and the theme calculator's unique values.
using System;
using System.Collections.Generic;
using MapGIS.GeoDataBase;

namespace MapGIS.GeoMap
{
    /// <summary>
    /// 系统库集合：按GUID登记的系统库
    /// </summary>
    public class SystemLibrarys
    {
        private static readonly SystemLibrarys s_instance = new SystemLibrarys();
        private readonly Dictionary<Guid, SystemLibrary> m_libs = new Dictionary<Guid, SystemLibrary>();

        public static SystemLibrarys GetSystemLibrarys()
        {
            return s_instance;
        }

        public void Append(SystemLibrary sysLib)
        {
            m_libs[sysLib.Guid] = sysLib;
        }

        /// <summary>
        /// 按GUID取系统库；未登记返回null
        /// </summary>
        public SystemLibrary GetSystemLibrary(Guid sysLibGuid)
        {
            SystemLibrary sysLib;
            m_libs.TryGetValue(sysLibGuid, out sysLib);
            return sysLib;
        }
    }

    /// <summary>
    /// 系统库：GUID和颜色库
    /// </summary>
    public class SystemLibrary
    {
        private readonly ColorLibrary m_colorLib = new ColorLibrary();

        public SystemLibrary(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; private set; }

        public ColorLibrary GetColorLibrary()
        {
            return m_colorLib;
        }
    }

    /// <summary>
    /// 颜色库：颜色号从1起，按追加顺序编号
    /// </summary>
    public class ColorLibrary
    {
        private readonly List<int[]> m_colors = new List<int[]>();

        /// <summary>
        /// 追加颜色，返回其颜色号
        /// </summary>
        public int Append(int nRed, int nGreen, int nBlue)
        {
            m_colors.Add(new int[] { nRed, nGreen, nBlue });
            return m_colors.Count;
        }

        /// <summary>
        /// RGB最接近的颜色号；空库返回0
        /// </summary>
        public int FindNearColorNoByRgb(int nRed, int nGreen, int nBlue)
        {
            int nNear = 0;
            long lBest = long.MaxValue;
            for (int i = 0; i < m_colors.Count; i++)
            {
                long dr = m_colors[i][0] - nRed, dg = m_colors[i][1] - nGreen, db = m_colors[i][2] - nBlue;
                long lDist = dr * dr + dg * dg + db * db;
                if (lDist < lBest)
                {
                    lBest = lDist;
                    nNear = i + 1;
                }
            }
            return nNear;
        }
    }

    /// <summary>
    /// 专题图计算
    /// </summary>
    public static class ThemeCalculator
    {
        /// <summary>
        /// 满足attExp的记录中uniqueField的各个不同取值（按出现顺序，空值不计）
        /// </summary>
        public static void CalculateUniqueValues(IVectorCls vectorCls, string attExp, string uniqueField, out List<string> lstUniqueValue)
        {
            lstUniqueValue = new List<string>();
            RecordSet rcSet = vectorCls.Select(new QueryDef() { Filter = attExp });
            if (rcSet == null)
            {
                return;
            }
            for (bool bRet = rcSet.MoveFirst(); bRet && !rcSet.IsEOF; bRet = rcSet.MoveNext())
            {
                object value = rcSet.Att.get_FldVal(uniqueField);
                if (value == null || value is DBNull)
                {
                    continue;
                }
                string strValue = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                if (!lstUniqueValue.Contains(strValue))
                {
                    lstUniqueValue.Add(strValue);
                }
            }
            rcSet.Detach();
        }
    }
}
