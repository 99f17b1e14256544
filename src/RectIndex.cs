/*
 * Builds an in-memory bounding-rectangle index over a MapGIS vector class and answers window
 * queries; PntIndex adds a nearest-point search. Init copies every record's rectangle into four
 * arrays sorted by XMin, XMax, YMin and YMax, plus tables recording where each grid line falls in
 * them. A query turns each window edge into a slice of one sorted array through the Get*LstIdx
 * methods, counts OIDs across the four slices in m_pList and keeps those counted four times. Init
 * must run before queries; PntIndex runs it in its constructor and caches point coordinates per
 * OID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoDataBase;


namespace Bridador.BaseGisOper
{
    /*-----------------------------------------------------------------------
      从GeoStar迁移过来的MapGIS矢量数据MBR索引
     ----------------------------------------------------------------------- */
    public class RectIndex
    {
        protected IVectorCls m_pDataCls = null;         //待建空间索引的数据类
        protected GeomType m_cType;                     //sfCls的类型，在创建SFClass时指定

        /// <summary>
        /// Grid spacing in map units; with m_xMin and m_yMin it places band k's lower line at
        /// m_xMin + k*m_dx and m_yMin + k*m_dy.
        /// </summary>
        protected double m_dx = 100;                    //间索引网格间距，根据数据调整
        protected double m_dy = 100;

        protected double m_xMin = 0.0;                  //数据的矩形框
        protected double m_yMin = 0.0;

        protected long m_lRow = 0;                      //矩形框/间距+1=索引表行数和列数
        protected long m_lCol = 0;

        /// <summary>
        /// Largest width and height among all rectangles; RectAskToList widens its edge searches by
        /// these so an object reaching into the window from outside is still found.
        /// </summary>
        protected double m_dWidth = 0.0;                //最大矩形框的宽和高
        protected double m_dHeight = 0.0;

        /// <summary>
        /// Four copies of every rectangle, each sorted on one edge, with lNo holding the OID. Only
        /// the first m_len slots are filled.
        /// </summary>
        protected R_RANGE[] m_xMinList = null;          //按矩形框最小X值排序的数组
        protected R_RANGE[] m_xMaxList = null;
        protected R_RANGE[] m_yMinList = null;
        protected R_RANGE[] m_yMaxList = null;

        /// <summary>
        /// For band k, IdxMin and IdxMax hold the positions in the sorted min and max lists where
        /// the line for k falls. Entry 0 is never written and marks the start of the list.
        /// </summary>
        protected IDXPNT[] m_pXIdxLst = null;           //X方向的索引表，页框顺序，        长度m_lRow
        protected IDXPNT[] m_pYIdxLst = null;           //Y方向的索引表，页框顺序，        长度m_lCol

        /// <summary>
        /// Hit counters indexed by OID rather than by list position, so they are sized by the
        /// largest OID, not the record count.
        /// </summary>
        protected long[] m_pList = null;                //查询时，用于几何体相交数量统计
        protected long[] m_rtList = null;               //只用于保存结果计数

        /// <summary>
        /// m_len bounds the filled part of the sorted lists, while m_lRcdNum bounds the OID-indexed
        /// arrays and the result scan.
        /// </summary>
        protected long m_len = 0;                       //对象数，不是最大OID
        protected long m_lRcdNum = 0;                   /*记录数，最大的OID*/

        public RectIndex(IVectorCls sfcls, GeomType geoType)        //构造方法
        {
            m_pDataCls = sfcls;
            m_cType = geoType;
        }


        protected void swap(R_RANGE[] v, long k, long j)        // 交换v[k]和v[j]
        {
            R_RANGE temp = v[k];
            v[k] = v[j];
            v[j] = temp;
        }
        /// <summary>
        /// Recursive quicksort of v[left..right] inclusive on .min. The middle element is moved to
        /// left as pivot, smaller elements are gathered right after it, the pivot is swapped to
        /// last, and both sides are sorted. Elements equal to the pivot end up on its right.
        /// </summary>
        protected void qSortMin(R_RANGE[] v, long left, long right)     //按矩形框最小值排序
        {
            if (left >= right) return;

            swap(v, left, (left + right) / 2);

            long i;
            long last = left;

            for (i = left + 1; i <= right; i++)
            {
                if (v[i].min < v[left].min)
                {
                    swap(v, ++last, i);
                }
            }

            swap(v, left, last);
            qSortMin(v, left, last - 1);
            qSortMin(v, last + 1, right);
        }
        /// <summary>
        /// Same scheme as qSortMin, keyed on .max.
        /// </summary>
        protected void qSortMax(R_RANGE[] v, long left, long right)     //按矩形框最大值排序
        {
            if (left >= right) return;

            swap(v, left, (left + right) / 2);

            long i;
            long last = left;

            for (i = left + 1; i <= right; i++)
            {
                if (v[i].max < v[left].max)
                {
                    swap(v, ++last, i);
                }
            }

            swap(v, left, last);
            qSortMax(v, left, last - 1);
            qSortMax(v, last + 1, right);
        }


        //半数搜索，x:搜索数据，list:搜索列表，len:搜索列表的长度
        protected long halfSerachMin(double x, R_RANGE[] list, long lStartPos, long len)
        {
            // Binary search over list[lStartPos .. lStartPos+len-1] by .min, returning an offset
            // relative to lStartPos. It gives the s where list[s].min <= x <= list[s+1].min, len-1
            // when x is at or past the last min, 0 when x lies below the slice, and -1 for a null
            // list or an empty slice. E.g. mins 0,10,20,30 with x 15 give 1, x 35 gives 3 and x -5
            // gives 0.
            long low = 0;
            long high = len - 1;
            long s = 0;

            if (list == null || len <= 0) return -1;

            while (low <= high)
            {
                s = (low + high) / 2;

                // The last slot has no successor, so it is tested alone before the pair test reads
                // s+1.
                if (s == len - 1 && x >= list[lStartPos + s].min)
                {
                    return s;
                }

                if (x >= list[lStartPos + s].min && x <= list[lStartPos + s + 1].min)
                {
                    return s;
                }
                else if (x > list[lStartPos + s].min)
                {
                    low = s + 1;
                }
                else if (x < list[lStartPos + s].min)
                {
                    high = s - 1;
                }
            }

            return 0;
        }
        /// <summary>
        /// Counterpart of halfSerachMin on .max. It returns the offset s where list[s-1].max &lt;=
        /// x &lt;= list[s].max, len-1 when x passes every max, and 0 when x falls below the first.
        /// E.g. maxes 5,15,25,35 give 2 for x 20, 3 for x 40 and 0 for x 1. Slices of one or two
        /// entries are answered directly.
        /// </summary>
        protected long halfSerachMax(double x, R_RANGE[] list, long lStartPos, long len)
        {
            long low = 0;
            long high = len - 1;
            long s = 0;

            if (list == null || len <= 0) return -1;
            if (high == 0) return 0;
            if (high == 1)
            {
                if (x >= list[lStartPos].max)
                    return 1;
                else
                    return 0;
            }

            while (low <= high)
            {
                s = (low + high) / 2;
                // Keeps the read inside the array when the slice runs past its end; the search
                // then reports offset 0.
                if (lStartPos + s >= list.Length)
                {
                    return 0;
                }

                // At s 0 there is no s-1 to pair with, so unless x matches the first max within
                // 0.0001 the answer is 0.
                if (s == 0 && Math.Abs(x - list[lStartPos + s].max) >= 0.0001)
                {
                    return 0;
                }

                if ((lStartPos + s - 1 < 0))
                    return 0;

                if (x <= list[lStartPos + s].max && x >= list[lStartPos + s - 1].max)
                {
                    return s;
                }
                else if (x > list[lStartPos + s].max)
                {
                    low = s + 1;
                }
                else if (x < list[lStartPos + s].max)
                {
                    high = s - 1;
                }
            }

            return len - 1;
        }

        /// <summary>
        /// Loads all rectangles, sorts them and builds the band tables. Returns 1 on success, and 0
        /// when the class is missing, has no OIDs, yields no bands or gives no record set. Queries
        /// need this to have run, because RectAskToList returns null while the lists are unset.
        /// </summary>
        protected virtual short Init()          //采用GetItem方法读取矢量数据，并用行列数进行转换
        {
            Rect rc = new Rect(0, 0, 0, 0);
            double r = 0.0;
            double dx = 0.0;
            double dy = 0.0;

            long lPos = 0;

            if (m_pDataCls == null) return 0;

            // The largest OID sizes every OID-indexed array, so each record's OID must not exceed
            // it.
            m_lRcdNum = GetMaxOID(m_pDataCls);      //取得记录数

            if (m_lRcdNum <= 0)
                return 0;

            rc = m_pDataCls.Range;

            /*获取索引的一些行列号*/
            m_xMin = rc.XMin;
            m_yMin = rc.YMin;
            m_lRow = (long)((rc.XMax - rc.XMin) / m_dx) + 2;        //行数+1,因为有个判断相等的量，看有没有必要
            m_lCol = (long)((rc.YMax - rc.YMin) / m_dy) + 2;


            if (m_lRow <= 0 || m_lCol <= 0) return 0;

            /*创建索引列表*/
            m_xMinList = new R_RANGE[m_lRcdNum + 1];
            m_xMaxList = new R_RANGE[m_lRcdNum + 1];
            m_yMinList = new R_RANGE[m_lRcdNum + 1];
            m_yMaxList = new R_RANGE[m_lRcdNum + 1];
            m_pList = new long[m_lRcdNum + 1];
            m_rtList = new long[m_lRcdNum + 1];
            m_pXIdxLst = new IDXPNT[m_lRow];
            m_pYIdxLst = new IDXPNT[m_lCol];

            if (m_xMinList == null || m_xMaxList == null || m_yMinList == null || m_yMaxList == null || m_pList == null || m_rtList == null ||
                m_pXIdxLst == null || m_pYIdxLst == null)

                return 0;


            //循环记录构建矩形框列表
            m_len = 0;
            long lOid = 0;
            long lOidTemp = 1;

            MapGIS.GeoDataBase.QueryDef queryDef = new MapGIS.GeoDataBase.QueryDef();
            queryDef.CursorType = MapGIS.GeoDataBase.SetCursorType.SpatialGEO;      //可更新，支持范围，不重复
            MapGIS.GeoDataBase.RecordSet recordset = m_pDataCls.Select(queryDef);

            if (recordset == null) return 0;
            recordset.MoveFirst();
            // Iteration stops once CurrentID is no longer positive; m_len then holds the number of
            // rows read.
            while (recordset.CurrentID > 0)
            {
                lOidTemp = recordset.CurrentID;

                rc = recordset.Rect;
                m_xMinList[m_len].min = 0.0;
                m_yMinList[m_len].min = 0.0;
                m_xMaxList[m_len].min = 0.0;
                m_yMaxList[m_len].min = 0.0;

                // All four lists get the same OID and rectangle; only the sort applied later
                // differs between them.
                m_xMinList[m_len].lNo = lOidTemp;
                m_yMinList[m_len].lNo = lOidTemp;
                m_xMinList[m_len].min = rc.XMin;
                m_xMinList[m_len].max = rc.XMax;
                m_yMinList[m_len].min = rc.YMin;
                m_yMinList[m_len].max = rc.YMax;

                m_xMaxList[m_len].lNo = lOidTemp;
                m_yMaxList[m_len].lNo = lOidTemp;
                m_xMaxList[m_len].min = rc.XMin;
                m_xMaxList[m_len].max = rc.XMax;
                m_yMaxList[m_len].min = rc.YMin;
                m_yMaxList[m_len].max = rc.YMax;

                // Track the widest and tallest rectangle, used to widen query windows.
                dx = rc.XMax - rc.XMin;
                if (m_dWidth < dx)
                    m_dWidth = dx;

                dy = rc.YMax - rc.YMin;
                if (m_dHeight < dy)
                    m_dHeight = dy;

                m_len++;
                recordset.MoveNext();
            }


            //创建列表
            if (m_len <= 1)
            {
                // With at most one entry nothing needs sorting. The max lists become copies of the
                // min lists, whose entries already hold the same ranges.
                m_xMaxList = (R_RANGE[])m_xMinList.Clone();
                m_yMaxList = (R_RANGE[])m_yMinList.Clone();

        
                /* 取得横向索引的开始和结束索引位置 */
                for (lPos = 1; lPos < m_lRow; lPos++)
                {
                    // Builds the band tables the same way as the sorted branch below.
                    r = m_xMin + m_dx * lPos;

                    //list ,val, idx, len
                    m_pXIdxLst[lPos].IdxMin = halfSerachMin(r, m_xMinList, m_pXIdxLst[lPos - 1].IdxMin, m_len - m_pXIdxLst[lPos - 1].IdxMin);
                    m_pXIdxLst[lPos].IdxMin += m_pXIdxLst[lPos - 1].IdxMin;

                    m_pXIdxLst[lPos].IdxMax = halfSerachMax(r, m_xMaxList, m_pXIdxLst[lPos - 1].IdxMax, m_len - m_pXIdxLst[lPos - 1].IdxMax);
                    m_pXIdxLst[lPos].IdxMax += m_pXIdxLst[lPos - 1].IdxMax;
                }

                for (lPos = 1; lPos < m_lCol; lPos++)
                {
                    r = m_yMin + m_dy * lPos;

                    m_pYIdxLst[lPos].IdxMin = halfSerachMin(r, m_yMinList, m_pYIdxLst[lPos - 1].IdxMin, m_len - m_pYIdxLst[lPos - 1].IdxMin);
                    m_pYIdxLst[lPos].IdxMin += m_pYIdxLst[lPos - 1].IdxMin;

                    m_pYIdxLst[lPos].IdxMax = halfSerachMax(r, m_yMaxList, m_pYIdxLst[lPos - 1].IdxMax, m_len - m_pYIdxLst[lPos - 1].IdxMax);
                    m_pYIdxLst[lPos].IdxMax += m_pYIdxLst[lPos - 1].IdxMax;
                }

                return 1;
            }
            else
            {
                /* 按矩形坐标顺序排序 */
                qSortMin(m_xMinList, 0, m_len - 1);
                qSortMax(m_xMaxList, 0, m_len - 1);
                qSortMin(m_yMinList, 0, m_len - 1);
                qSortMax(m_yMaxList, 0, m_len - 1);

                /* 取得横向索引的开始和结束索引位置 */
                for (lPos = 1; lPos < m_lRow; lPos++)
                {
                    // Band lines rise with lPos, so each line is searched only from the previous
                    // band's position onward, and the relative result is then made absolute. E.g.
                    // with sorted mins 0,50,120,180,250 and m_dx 100, r 100 yields 1 (min 50), and
                    // r 200, searched from 1, yields 2 + 1 = 3 (min 180).
                    r = m_xMin + m_dx * lPos;

                    //list ,val, idx, len
                    m_pXIdxLst[lPos].IdxMin = halfSerachMin(r, m_xMinList, m_pXIdxLst[lPos - 1].IdxMin, m_len - m_pXIdxLst[lPos - 1].IdxMin);
                    m_pXIdxLst[lPos].IdxMin += m_pXIdxLst[lPos - 1].IdxMin;

                    m_pXIdxLst[lPos].IdxMax = halfSerachMax(r, m_xMaxList, m_pXIdxLst[lPos - 1].IdxMax, m_len - m_pXIdxLst[lPos - 1].IdxMax);
                    m_pXIdxLst[lPos].IdxMax += m_pXIdxLst[lPos - 1].IdxMax;
                }

                for (lPos = 1; lPos < m_lCol; lPos++)
                {
                    // The Y bands repeat the scheme over the YMin and YMax lists with m_dy.
                    r = m_yMin + m_dy * lPos;

                    m_pYIdxLst[lPos].IdxMin = halfSerachMin(r, m_yMinList, m_pYIdxLst[lPos - 1].IdxMin, m_len - m_pYIdxLst[lPos - 1].IdxMin);
                    m_pYIdxLst[lPos].IdxMin += m_pYIdxLst[lPos - 1].IdxMin;

                    m_pYIdxLst[lPos].IdxMax = halfSerachMax(r, m_yMaxList, m_pYIdxLst[lPos - 1].IdxMax, m_len - m_pYIdxLst[lPos - 1].IdxMax);
                    m_pYIdxLst[lPos].IdxMax += m_pYIdxLst[lPos - 1].IdxMax;
                }


                return 1;
            }
        }
        /// <summary>
        /// Finds the slice of m_xMinList for XMin in [xs, xe]. Each end takes its band from the
        /// grid and clamps to the list ends outside the grid; otherwise it searches only between
        /// that band's line and the next. Returns 0 when a search gets an empty slice. E.g. with
        /// the tables above, xs 150 is in band 1, searched over positions 1..3 (mins 50,120,180),
        /// giving 1 + 1 = 2.
        /// </summary>
        protected short GetxMinLstIdx(double xs, double xe, ref long sIdx, ref long eIdx)           //按X最小值列表时，二分法查找矩形框X方向值的索引范围
        {
            long lRow = 0;

            // The cast truncates toward zero, so an xs half a band left of m_xMin gives band 0
            // rather than a negative one.
            lRow = (long)((xs - m_xMin) / m_dx);
            if (lRow < 0)
            {
                sIdx = 0;
            }
            else if (lRow >= (m_lRow - 1))
            {
                sIdx = m_len - 1;
            }
            else
            {
                // The +1 takes in the entry at the next band's line, so the slice covers the whole
                // band.
                sIdx = halfSerachMin(xs, m_xMinList, m_pXIdxLst[lRow].IdxMin, m_pXIdxLst[lRow + 1].IdxMin - m_pXIdxLst[lRow].IdxMin + 1);
                if (sIdx == -1) return 0;

                sIdx += m_pXIdxLst[lRow].IdxMin;
            }

            lRow = (long)((xe - m_xMin) / m_dx);
            if (lRow < 0)
            {
                eIdx = 0;
            }
            else if (lRow >= (m_lRow - 1))
            {
                eIdx = m_len - 1;
            }
            else
            {

                eIdx = halfSerachMin(xe, m_xMinList, m_pXIdxLst[lRow].IdxMin, m_pXIdxLst[lRow + 1].IdxMin - m_pXIdxLst[lRow].IdxMin + 1);
                if (eIdx == -1) return 0;

                eIdx += m_pXIdxLst[lRow].IdxMin;
            }

            // The clamp or the search can end on entries whose XMin is past xe (xe left of the
            // entries looked at); they lie outside the window, so the end steps back over them.
            while (eIdx >= 0 && m_xMinList[eIdx].min > xe) eIdx--;

            return 1;
        }
        /// <summary>
        /// Same banding as GetxMinLstIdx over m_xMaxList and the IdxMax tables. Here the start, not
        /// the end, is corrected after the search.
        /// </summary>
        protected short GetxMaxLstIdx(double xs, double xe, ref long sIdx, ref long eIdx)           //按X最大值列表时
        {
            long lRow = 0;

            lRow = (long)((xs - m_xMin) / m_dx);
            if (lRow < 0)
            {
                sIdx = 0;
            }
            else if (lRow >= (m_lRow - 1))
            {
                sIdx = m_len - 1;
            }
            else
            {
                sIdx = halfSerachMax(xs, m_xMaxList, m_pXIdxLst[lRow].IdxMax, m_pXIdxLst[lRow + 1].IdxMax - m_pXIdxLst[lRow].IdxMax + 1);
                if (sIdx == -1) return 0;

                sIdx += m_pXIdxLst[lRow].IdxMax;
            }

            lRow = (long)((xe - m_xMin) / m_dx);
            if (lRow < 0)
            {
                eIdx = 0;
            }
            else if (lRow >= (m_lRow - 1))
            {
                eIdx = m_len - 1;
            }
            else
            {
                eIdx = halfSerachMax(xe, m_xMaxList, m_pXIdxLst[lRow].IdxMax, m_pXIdxLst[lRow + 1].IdxMax - m_pXIdxLst[lRow].IdxMax + 1);
                if (eIdx == -1) return 0;

                eIdx += m_pXIdxLst[lRow].IdxMax;
            }

            // The clamp or the search can start on entries whose XMax is short of xs (xs right of
            // the entries looked at); they lie outside the window, so the start steps over them.
            while (sIdx < m_len && m_xMaxList[sIdx].max < xs) sIdx++;

            return 1;
        }
        /// <summary>
        /// Y counterpart of GetxMinLstIdx. Here xs and xe are Y values, banded by m_yMin, m_dy and
        /// the m_pYIdxLst tables.
        /// </summary>
        protected short GetyMinLstIdx(double xs, double xe, ref long sIdx, ref long eIdx)           //按Y最小值列表时
        {
            long lCol = 0;

            lCol = (long)((xs - m_yMin) / m_dy);
            if (lCol < 0)
            {
                sIdx = 0;
            }
            else if (lCol >= (m_lCol - 1))
            {
                sIdx = m_len - 1;
            }
            else
            {
                sIdx = halfSerachMin(xs, m_yMinList, m_pYIdxLst[lCol].IdxMin, m_pYIdxLst[lCol + 1].IdxMin - m_pYIdxLst[lCol].IdxMin + 1);
                if (sIdx == -1) return 0;

                sIdx += m_pYIdxLst[lCol].IdxMin;
            }

            lCol = (long)((xe - m_yMin) / m_dy);
            if (lCol < 0)
            {
                eIdx = 0;
            }
            else if (lCol >= (m_lCol - 1))
            {
                eIdx = m_len - 1;
            }
            else
            {
                eIdx = halfSerachMin(xe, m_yMinList, m_pYIdxLst[lCol].IdxMin, m_pYIdxLst[lCol + 1].IdxMin - m_pYIdxLst[lCol].IdxMin + 1);
                if (eIdx == -1) return 0;

                eIdx += m_pYIdxLst[lCol].IdxMin;
            }

            while (eIdx >= 0 && m_yMinList[eIdx].min > xe) eIdx--;

            return 1;
        }
        /// <summary>
        /// Y counterpart of GetxMaxLstIdx over m_yMaxList; xs and xe are Y values.
        /// </summary>
        protected short GetyMaxLstIdx(double xs, double xe, ref long sIdx, ref long eIdx)           //按Y最大值列表时
        {
            long lCol = 0;

            lCol = (long)((xs - m_yMin) / m_dy);
            if (lCol < 0)
            {
                sIdx = 0;
            }
            else if (lCol >= (m_lCol - 1))
            {
                sIdx = m_len - 1;
            }
            else
            {
                sIdx = halfSerachMax(xs, m_yMaxList, m_pYIdxLst[lCol].IdxMax, m_pYIdxLst[lCol + 1].IdxMax - m_pYIdxLst[lCol].IdxMax + 1);
                if (sIdx == -1) return 0;

                sIdx += m_pYIdxLst[lCol].IdxMax;
            }

            lCol = (long)((xe - m_yMin) / m_dy);
            if (lCol < 0)
            {
                eIdx = 0;
            }
            else if (lCol >= (m_lCol - 1))
            {
                eIdx = m_len - 1;
            }
            else
            {
                eIdx = halfSerachMax(xe, m_yMaxList, m_pYIdxLst[lCol].IdxMax, m_pYIdxLst[lCol + 1].IdxMax - m_pYIdxLst[lCol].IdxMax + 1);
                if (eIdx == -1) return 0;

                eIdx += m_pYIdxLst[lCol].IdxMax;
            }

            while (sIdx < m_len && m_yMaxList[sIdx].max < xs) sIdx++;

            return 1;
        }

        /// <summary>
        /// Hook for the exact test in RectAskToList, called with an OID and a 0.001 tolerance; a
        /// result of 1 keeps the OID. The base returns 0, so an exact query on a plain RectIndex
        /// keeps nothing, while PntIndex returns 1.
        /// </summary>
        protected virtual short IsInterRect(Rect rc, long lNo, double dEsp)         //两个矩形框相交//代替IsIntersect2D，加快运算速度
        {
            return 0;
        }

        /// <summary>
        /// Returns -1 for a null class. Otherwise it reads a value for the OID field through
        /// BaseGisFun and truncates it to long, which Init takes as the largest OID.
        /// </summary>
        protected long GetMaxOID(IVectorCls sfcls)          //取最大值
        {
            if (sfcls == null) return -1;

            long lRcmNum = 0;
            double dTemp = 0;


            dTemp = BaseGisFun.BridadorSF_Att_GetFldSpcVal(sfcls.Handle, "OID", 6, null);

            lRcmNum = (long)dTemp;
            return lRcmNum;
        }

        /*获取在矩形范围内的对象编号，可选择是否需要精确比较*/
        public List<long> RectAskToList(Rect rc, bool bExact)
        {
            // Returns, in ascending order, the OIDs whose rectangles pass all four edge tests for
            // rc. Returns null when the index is empty or unbuilt, rc is null or a band search
            // fails. With bExact, each survivor must also pass IsInterRect.
            long j = 0;

            long sxMin = 0;
            long exMin = 0;
            long sxMax = 0;
            long exMax = 0;
            long syMin = 0;
            long eyMin = 0;
            long syMax = 0;
            long eyMax = 0;

            Rect drc = new Rect();

            List<long> list = null;

            if (m_xMinList == null || m_xMaxList == null || m_yMinList == null || m_yMaxList == null || m_pList == null || m_rtList == null ||
                m_pXIdxLst == null || m_pYIdxLst == null || m_len == 0)

                return null;

            if (m_lRcdNum == 0)
                return null;

            if (rc == null) return null;



            // rc is grown by 0.001 on every side so that rectangles just touching its edges still
            // count.
            drc.XMin = rc.XMin - 0.001;
            drc.XMax = rc.XMax + 0.001;
            drc.YMin = rc.YMin - 0.001;
            drc.YMax = rc.YMax + 0.001;


            // No rectangle is wider than m_dWidth, so one meeting the window in X has XMin within
            // [XMin−m_dWidth, XMax] and XMax within [XMin, XMax+m_dWidth]; the Y lists use
            // m_dHeight the same way. E.g. window X 100..200 with m_dWidth 30 seeks XMin in
            // 70..200 and XMax in 100..230.
            if (GetxMinLstIdx(drc.XMin - m_dWidth, drc.XMax, ref sxMin, ref exMin) == 0) return null;
            if (GetxMaxLstIdx(drc.XMin, drc.XMax + m_dWidth, ref sxMax, ref exMax) == 0) return null;
            if (GetyMinLstIdx(drc.YMin - m_dHeight, drc.YMax, ref syMin, ref eyMin) == 0) return null;
            if (GetyMaxLstIdx(drc.YMin, drc.YMax + m_dHeight, ref syMax, ref eyMax) == 0) return null;

            // The counters are indexed by OID and reused by every call, so all of them are zeroed
            // first.
            for (j = 0; j < m_lRcdNum + 1; j++)
            {
                m_pList[j] = 0;

            }

            /* 统计X最大值列表中落在范围内的对象 */
            for (j = sxMax; j <= exMax; j++)
            {
                // Each list holds an OID once, so a count rises by at most one per list and
                // reaches 4 only when the OID lies in all four slices.
                m_pList[m_xMaxList[j].lNo]++;
            }

            /* 统计X最小值列表中落在范围内的对象 */
            for (j = sxMin; j <= exMin; j++)
            {
                m_pList[m_xMinList[j].lNo]++;
            }

            /* 统计Y最大值列表中落在范围内的对象 */
            for (j = syMax; j <= eyMax; j++)
            {
                m_pList[m_yMaxList[j].lNo]++;
            }

            /* 统计Y最小值列表中落在范围内的对象 */
            for (j = syMin; j <= eyMin; j++)
            {
                m_pList[m_yMinList[j].lNo]++;
            }

            // 输出结果
            list = new List<long>();

            // Scanning OIDs 1..m_lRcdNum yields the result in ascending OID order; OID 0 is never
            // returned.
            for (j = 1; j <= m_lRcdNum; j++)
            {
                if (m_pList[j] == 4)
                {
                    if (bExact == true && IsInterRect(rc, j, 0.001) != 1)
                        continue;

                    list.Add(j);
                }
            }

            drc.Dispose();
            return list;
        }

    }

    //----------------点对象的索引结构-----------@
    public class PntIndex : RectIndex
    {

        /// <summary>
        /// Point coordinates cached per OID and filled on demand by GetDotParm. Slot 0 is never
        /// read, since RectAskToList yields OIDs from 1.
        /// </summary>
        private PNTPARM[] m_parmList = null;    //记录对象参数列表

        /// <summary>
        /// Builds the index at once, so the instance can be queried right after construction;
        /// m_parmList is then sized by the largest OID that Init read.
        /// </summary>
        public PntIndex(SFeatureCls sfcls) : base(sfcls, GeomType.geomDot)       //构造方法
        {
            base.Init();
            m_parmList = new PNTPARM[m_lRcdNum + 1];
            if (m_parmList == null) return;
        }

        /// <summary>
        /// Accepts every OID, so exact and plain queries on points return the same list.
        /// </summary>
        protected override short IsInterRect(Rect rc, long lNo, double dEsp)
        {
            return 1;
        }

        /// <summary>
        /// Loads and caches a point's coordinates on first use. A failed read leaves an empty
        /// PNTPARM cached, and later calls return 0 for it too.
        /// </summary>
        protected short GetDotParm(long lNo)
        {
            if (m_parmList == null) return 0;
            if (m_parmList[lNo] == null)
            {
                m_parmList[lNo] = new PNTPARM();

                // The cast to SFeatureCls matches the class type taken by the constructor.
                Dot3D dotPos = BaseGeometryOper.GetDotPos(m_pDataCls as MapGIS.GeoDataBase.SFeatureCls, lNo);


                if (dotPos != null)
                {
                    m_parmList[lNo].xy = new Dot(dotPos.X, dotPos.Y);
                    return 1;
                }

                return 0;
            }

            return (short)(m_parmList[lNo].xy == null ? 0 : 1);
        }


        //lLstExcepte 该链表中的点obj排除掉，不加以计算
        public long GetNearestDot(double dX, double dY, ref double dNearX, ref double dNearY, double dMaxRadiu, List<long> lLstExcepte = null)
        {
            // Returns the OID of the nearest point strictly within dMaxRadiu of (dX, dY) that is
            // not in lLstExcepte, writing its coordinates to dNearX and dNearY when one is taken;
            // otherwise returns 0. Windows around the target start at size 5 and double on each
            // pass.
            Dot pnt = new Dot(dX, dY);
            // Window size, doubled right after each window is built, so in the loop test esp/2 is
            // the size of the window just searched.
            double esp = 5.0;
            int i = 0;
            int n = 0;
            long lPnt = 0;
            List<long> lstNearPnt = null;
            // Starting at the radius means only a point within it is taken.
            double dDist = dMaxRadiu;
            double distTemp = 0.0;
            long pntEnd = 0;

            Rect rc;

            // The loop continues while no candidate has been taken, so hits that are all excluded
            // make the search widen again, and while the best distance reaches past the last
            // window, so a nearer point just outside a window's side is still found.
            while (pntEnd <= 0 || dDist > esp / 2)
            {
                // E.g. a point at distance 7 found in the first window (size 5, esp now 10) keeps
                // the loop going since 7 > 5; after the size-10 window esp is 20, 7 > 10 fails,
                // and the loop ends.
                rc = new Rect();

                rc = BaseGeometryOper.DotExtent2Rect(pnt, esp, esp);
                esp = esp * 2;

                // The window doubles until it has covered the radius; the first one is always
                // searched.
                if ((rc.XMax - rc.XMin) / 2 > Math.Max(dMaxRadiu * 2, 5))
                {
                    return 0;
                }

                lstNearPnt = RectAskToList(rc, true);

                if (lstNearPnt != null && lstNearPnt.Count > 0)
                {
                    n = lstNearPnt.Count;

                    if (n <= 0)
                    {
                        continue;
                    }

                    for (i = 0; i < n; i++)
                    {
                        lPnt = lstNearPnt[i];       //记录编号（从1开始）

                        // Exclusions are checked with a linear IndexOf for each candidate.
                        if (lLstExcepte != null && lLstExcepte.IndexOf(lPnt) >= 0)  //只要在这里存在，直接跳过
                            continue;

                        if (GetDotParm(lPnt) <= 0)
                            continue;

                        // Only a strictly nearer point replaces the best, so among equal distances
                        // the one met first, in ascending OID order, wins.
                        distTemp = BaseGeometryOper.DistanceOf2Pnt(pnt, this.m_parmList[lPnt].xy);
                        if (distTemp < dDist)
                        {
                            dNearX = this.m_parmList[lPnt].xy.X;
                            dNearY = this.m_parmList[lPnt].xy.Y;
                            dDist = distTemp;
                            pntEnd = lPnt;
                        }
                    }
                }

            }//end of while

            // Reached only after a point was taken, so the result here is always a positive OID.
            return pntEnd;
        }
    }
}
