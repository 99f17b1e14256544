/*
 * Holds geometry parameters for area, line and point features. EDGEPARM keeps an array of MapGIS
 * Dots rings and, when given a non-null array, mirrors it into nested lists of Dot; LINPARM and
 * PNTPARM hold one line and one point.
 */
using System.Collections.Generic;
using MapGIS.GeoObjects.Geometry;
using System.Runtime.InteropServices;

namespace Bridador.BaseGisOper
{
    //边界几何数据参数
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class EDGEPARM
    {
        private Dots[] m_xy = null;
        public Dots[] xy
        {
            get { return m_xy; }
            set
            {
                m_xy = value;
                // 将mapgis的实体，转换为c#格式
                if (m_xy != null)
                {
                    // Each non-null assignment rebuilds xyEx from scratch, with one inner list per
                    // Dots in array order; assigning null leaves the previous xyEx in place.
                    xyEx = new List<List<Dot>>();
                    foreach (Dots item in m_xy)
                    {
                        List<Dot> list = new List<Dot>();
                        int len = item.Count;
                        for (int i = 0; i < len; i++)
                        {
                            Dot dot = item.GetItem(i);
                            list.Add(dot);
                        }

                        xyEx.Add(list);
                    }
                }
            }
        }

        /// <summary>
        /// The xy setter does not update this count.
        /// </summary>
        public int CirNum = 0;                       // 圈的个数

        public List<List<Dot>> xyEx = new List<List<Dot>>();    //扩展：将mapgis几何转换为c#几何
    }


    //线状几何数据参数
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LINPARM
    {
        public Dots xy = null;                       //线实体,注意和边界数据不同，这里不用圈
        public long len = 0;            //线长
    }

    //点状几何数据参数
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class PNTPARM
    {
        public Dot xy = null;                        //点实体
    }
}
