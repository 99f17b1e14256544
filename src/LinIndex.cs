/*
 * Indexes the line features of one feature class by bounding rectangle and answers line-to-line
 * queries against it. Each indexed line's coordinates are loaded lazily into an array indexed by
 * object ID, so every query calls GetLinParm before reading that cache. LinAskSameLin and
 * LinAskLinToList both take a query line and ask the base rectangle index for candidates around
 * its bounding rectangle. They then test each candidate's cached coordinates: CheckSimilarLin for
 * point-by-point equality in either direction, and CheckOvlayLinSegment, built on GetDistNum, for
 * overlapping segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.PluginEngine;
using MapGIS.GISControl;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoDataBase;

namespace Bridador.BaseGisOper
{
    public class LinIndex : RectIndex
    {
        /// <summary>
        /// Coordinate cache indexed directly by object ID; entries start null and are filled on
        /// first use by GetLinParm.
        /// </summary>
        LINPARM[] m_parmList = null;

        public LinIndex(SFeatureCls sfclsLine): base(sfclsLine, GeomType.enumGeomLine)
        {
            m_parmList = null;
            Init();
        }
        protected override short Init()
        {
            if (0 == base.Init())
                return 0;
            // One extra slot so that an object ID equal to m_lRcdNum is still a valid index
            // without shifting.
            m_parmList = new LINPARM[(m_lRcdNum + 1)];
            if (m_parmList == null)
                return 0;
            return 1;
        }

        /// <summary>
        /// Returns -1 for a null rectangle; otherwise returns the touch-or-intersect test between
        /// the cached line and the rectangle, using a fixed tolerance of 0.0001.
        /// </summary>
        protected override short IsInterRect(Rect rectTmp, long curOid, double dEsp)
        {
            if (rectTmp == null)
            {
                return -1;
            }

            GetLinParm(curOid);

            // The ring repeats its first corner at the end so the rectangle is passed as a closed
            // region.
            Dots dotsA = new Dots();
            dotsA.Append(rectTmp.XMax, rectTmp.YMax);
            dotsA.Append(rectTmp.XMax, rectTmp.YMin);
            dotsA.Append(rectTmp.XMin, rectTmp.YMin);
            dotsA.Append(rectTmp.XMin, rectTmp.YMax);
            dotsA.Append(rectTmp.XMax, rectTmp.YMax);

            return BaseGeometryOper.IsLinTouchOrInterReg(m_parmList[curOid].xy, dotsA, 0.0001);
        }

        /// <summary>
        /// Classifies how two segments meet by counting how many of the four endpoints lie within
        /// dEsp of the other segment. Returns 0 for any null endpoint or for a segment no longer
        /// than dEsp.
        /// </summary>
        protected short GetDistNum(Dot dtA0, Dot dtA1,
          Dot dtB0, Dot dtB1, double dEsp = 0.0001)
        {
            Dots dotsA = new Dots();
            Dots dotsB = new Dots();
            double dDist;
            short sNum = 0;
            if (dtA0 == null || dtA1 == null || dtB0 == null || dtB1 == null)
                return 0;

            if (BaseGeometryOper.DistanceOf2Pnt(dtA0, dtA1) <= dEsp)
                return 0;
            if (BaseGeometryOper.DistanceOf2Pnt(dtB0, dtB1) <= dEsp)
                return 0;
            dotsA.Append(dtA0);
            dotsA.Append(dtA1);
            dotsB.Append(dtB0);
            dotsB.Append(dtB1);

            dDist = BaseGeometryOper.DistancePnt2Lin(dtA0, dotsB);
            if (dDist <= dEsp)
                sNum++;

            dDist = BaseGeometryOper.DistancePnt2Lin(dtA1, dotsB);
            if (dDist <= dEsp)
                sNum++;

            dDist = BaseGeometryOper.DistancePnt2Lin(dtB0, dotsA);
            if (dDist <= dEsp)
                sNum++;

            dDist = BaseGeometryOper.DistancePnt2Lin(dtB1, dotsA);
            if (dDist <= dEsp)
                sNum++;

            // Two hits where an endpoint of A coincides with an endpoint of B mean the segments
            // only meet at that shared end, for example A0 equal to B0 counts once for A0 on B and
            // once for B0 on A, so the count drops to 1. Two hits with no shared endpoint mean a
            // partial overlap and stay 2; identical segments give 4.
            if (sNum == 2)
            {
                short sTmp = 0;
                if (BaseGeometryOper.DistanceOf2Pnt(dtA0, dtB0) <= dEsp)
                    sTmp = 1;
                if (BaseGeometryOper.DistanceOf2Pnt(dtA1, dtB0) <= dEsp)
                    sTmp = 1;
                if (BaseGeometryOper.DistanceOf2Pnt(dtA0, dtB1) <= dEsp)
                    sTmp = 1;
                if (BaseGeometryOper.DistanceOf2Pnt(dtA1, dtB1) <= dEsp)
                    sTmp = 1;
                if (sTmp >= 1)
                    sNum = 1;
            }
            return sNum;
        }

        /// <summary>
        /// Ensures the cache entry for curOid holds that line's coordinates, reading the geometry
        /// only when the entry is empty. Returns 0 only when the cache array was never allocated; a
        /// geometry that is not a GeoVarLine leaves the entry unfilled and still returns 1.
        /// </summary>
        private short GetLinParm(long curOid)
        {
            if (m_parmList == null)
                return 0;

            if (m_parmList[curOid] == null)
            {
                m_parmList[curOid] = new LINPARM();
            }
            if ((m_parmList[curOid].len == 0) || (m_parmList[curOid].xy == null))
            {
                IGeometry IGeom = m_pDataCls.GetGeometry(curOid);
                if (IGeom is GeoVarLine)
                {
                    GeoVarLine pTmpLin = IGeom as GeoVarLine;
                    m_parmList[curOid].xy = pTmpLin.Get2Dots();
                    m_parmList[curOid].len = pTmpLin.Get2Dots().Count;
                }
            }
            return 1;
        }

        /// <summary>
        /// Returns a value above 1 when some segment of lxy1 overlaps some segment of lxy2 by more
        /// than a shared endpoint, and 0 otherwise. Segment pairs that are disjoint or only touch
        /// (GetDistNum 0 or 1) are skipped, and lines with fewer than two points give 0.
        /// </summary>
        private long CheckOvlayLinSegment(Dots lxy1, Dots lxy2,
            ref long RetSegNo, double dEsp = 0.0001)
        {
            long lNo1, lNo2;
            long ret = 0;
            Dot dtE1, dtE2, dtEA, dtEB;
            long segno = 0;
            for (lNo1 = 0; lNo1 < lxy1.Count - 1; lNo1++)
            {
                dtE1 = lxy1.GetItem((int)lNo1);
                dtE2 = lxy1.GetItem((int)(lNo1 + 1));
                for (lNo2 = 0; lNo2 < (lxy2.Count - 1); lNo2++)
                {
                    dtEA = lxy2.GetItem((int)lNo2);
                    dtEB = lxy2.GetItem((int)(lNo2 + 1));
                    segno = GetDistNum(dtE1, dtE2, dtEA, dtEB, 0.0001);
                    if (segno <= 1)
                        continue;
                    ret = segno;
                    // Only the inner loop stops; the outer loop carries on with the next segment
                    // of lxy1, and ret keeps the last overlap count found.
                    break;
                }
                if (ret >= 1)
                    RetSegNo = segno;
            }
            return ret;
        }


        /// <summary>
        /// Returns 1 when both lines have the same number of points and every point lies within
        /// dEsp of its partner, compared in the same or in reversed order; lines with different
        /// point counts never match.
        /// </summary>
        private short CheckSimilarLin(Dots lxy1, Dots lxy2, double dEsp = 0.0001)
        {
            if (lxy1 == null || lxy2 == null)
                return 0;
            if (lxy1.Count != lxy2.Count)
                return 0;
            int num = lxy1.Count;
            double dTmp = 0.0;
            Dot dot1 = null;
            Dot dot2 = null;
            bool bStart = true;
            // A single-point line matches when its only point is closer than dEsp to the other
            // line's only point.
            if (num == 1)
            {
                dot1 = lxy1.GetItem(0);
                dot2 = lxy2.GetItem(0);
                dTmp = BaseGeometryOper.DistanceOf2Pnt(dot1, dot2);
                if (dTmp < dEsp)
                    return 1;
                else
                    return 0;
            }
            else
            {
                // The first two points decide direction: if both match the other line's first two
                // points the lines are compared index by index, otherwise lxy2 is walked backwards.
                // For three points, the reversed order compares 0-2, 1-1, 2-0.
                dot1 = lxy1.GetItem(1);
                dot2 = lxy2.GetItem(1);
                dTmp = BaseGeometryOper.DistanceOf2Pnt(dot1, dot2);
                if (dTmp < dEsp && BaseGeometryOper.DistanceOf2Pnt(lxy1.GetItem(0), lxy2.GetItem(0)) < dEsp)
                    bStart = true;  // 方向相同
                else
                    bStart = false; // 方向相反

                for (int i = 0; i < num; i++)
                {
                    if (bStart)     // 方向相同
                    {
                        dot1 = lxy1.GetItem(i);
                        dot2 = lxy2.GetItem(i);
                    }
                    else            // 方向相反
                    {
                        dot1 = lxy1.GetItem(i);
                        dot2 = lxy2.GetItem(num - i - 1);
                    }
                    dTmp = BaseGeometryOper.DistanceOf2Pnt(dot1, dot2);
                    // Any pair farther apart than dEsp rejects the whole line at once.
                    if (dTmp > dEsp)
                        return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// 根据线的ID号，得到线的坐标
        /// </summary>
        public Dots GetDots(long lNo, ref long lDotsNum)
        {
            // lDotsNum is left unchanged when the cache array is missing.
            if (m_parmList == null)
            {
                return null;
            }
            GetLinParm(lNo);
            lDotsNum = m_parmList[lNo].len;
            return m_parmList[lNo].xy;
        }

        /// <summary>
        /// 根据线的Oid查找坐标完全相同的线（正向或反向一致）
        /// </summary>
        public long LinAskSameLin(
            SFeatureCls pLinCls,
            long LinNo,
            double dEsp = 0.0001)
        {
            // Returns 0 both for invalid input and when nothing matches, so object ID 0 is never a
            // result.
            if (pLinCls == null || LinNo == 0)
                return 0;
            IGeometry pGeo = pLinCls.GetGeometry(LinNo);
            if (LinNo == 0 || pGeo as IGeoLine == null)
                return 0;
            Rect rect = pGeo.CalRect();
            IGeoLine pLin0 = pGeo as IGeoLine;
            Dots lxy0 = pLin0.Get2Dots();
            // Candidates come from the base index's rectangle query on the query line's bounding
            // rectangle. The first candidate whose coordinates match is returned, so when there
            // are several duplicates the order of this list decides which ID comes back.
            List<long> lstOid = this.RectAskToList(rect, false);
            if (lstOid == null)
                return 0;
            foreach (long i in lstOid)
            {
                long ret = 0;
                if (0 == GetLinParm(i))
                    continue;
                ret = CheckSimilarLin(lxy0, m_parmList[i].xy, 0.0001);
                if (ret >= 1)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// 获取所有的相交线
        /// </summary>
        public short LinAskLinToList(
            SFeatureCls pLinCls,
            long LinNo,
            ref List<long> AskLst,
            double CleanRadiu,
            short mode)
        {
            // Returns 0 for invalid input or when the rectangle query yields no candidates, and 1
            // otherwise, even if no candidate was added.
            if (pLinCls == null || LinNo == 0)
                return 0;
            IGeometry pGeo = pLinCls.GetGeometry(LinNo);
            if (LinNo == 0 || pGeo as IGeoLine == null)
                return 0;

            Rect rect = pGeo.CalRect();
            IGeoLine pLin0 = pGeo as IGeoLine;
            Dots lxy0 = pLin0.Get2Dots();

            List<long> lstOid = this.RectAskToList(rect, false);
            if (lstOid == null || lstOid.Count < 1)
            {
                return 0;
            }
            else
            {
                long segno = 0;
                foreach (long i in lstOid)
                {
                    long ret = 0;
                    if (0 == GetLinParm(i))
                        continue;
                    // A candidate is added only when at least one of its segments overlaps a query
                    // segment beyond a shared endpoint. Lines that merely cross, form a T or touch
                    // end to end produce counts of 0 or 1 and are not added.
                    ret = CheckOvlayLinSegment(lxy0, m_parmList[i].xy,
                      ref segno, 0.0000);
                    if (ret < 1)
                        continue;
                    // AskLst must be non-null; it is appended to and never cleared, so results
                    // accumulate across calls.
                    AskLst.Add(i);
                }
                return 1;
            }
        }
    }
}
