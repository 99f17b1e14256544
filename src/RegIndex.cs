/*
 * Keeps a rectangle-based index over the regions of a feature class and answers point and line
 * queries against it: which region holds a point, which regions may hold it, which regions lie
 * left and right of a line, whether a line follows a region boundary, and which regions a line
 * touches. The constructor runs Init, which does the base setup and then CacheDots, reading each
 * region's rings into m_parmList as 2D point lists keyed by record ID. GetRegEdgeParm fills a
 * missing entry on demand from the feature class. The seek methods first narrow the candidates
 * with the four inherited coordinate lists, counting hits in the shared m_pList scratch array, and
 * then run the exact point test through IsDotInReg. AnnIndex is a point index over a vector class
 * whose rectangle test accepts every record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Geometry;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// Region index built on RectIndex with GeomType.Reg. The ring cache in m_parmList is what this
    /// class adds, and the finalizer releases it through Close.
    /// </summary>
    public class RegIndex : RectIndex
    {
        //-------------------------------------------------------------------------------------------------------------

        private EDGEPARM[] m_parmList = null;  //边界点对应的结构


        //---------------------------------------------------------------------------------
        // Name         :   构造函数
        // Parameters   :   sfcls---要素类
        // Returns      :   
        // Description  :
        //---------------------------------------------------------------------------------
        public RegIndex(SFeatureCls sfcls)
            : base(sfcls, GeomType.Reg)
        {
            // Init is virtual, so this runs RegIndex.Init: the base setup first, then the ring
            // cache.
            Init();
        }

        //---------------------------------------------------------------------------------
        // Name         :   析构函数
        // Parameters   :   
        // Returns      :   
        // Description  :
        //---------------------------------------------------------------------------------
        ~RegIndex()
        {
            // Disposes the cached ring points when the object is finalized; nothing in this class
            // releases them earlier.
            Close();
        }

        //---------------------------------------------------------------------------------
        // Name         :   建索引
        // Parameters   :   
        // Returns      :   1--成功；0--失败
        // Description  :
        //---------------------------------------------------------------------------------
        protected override short Init()
        {
            // If the base setup fails, the cache is never built and 0 is returned.
            if (base.Init() == 0)
            {
                return 0;
            }
            // One slot per record ID plus one, so IDs index the array directly: with m_lRcdNum = 5
            // the array has 6 slots, and the seek loops use slots 1 to 5.
            m_parmList = new EDGEPARM[m_lRcdNum + 1];
            if (m_parmList == null)
            {
                return 0;
            }

            // Entries that CacheDots leaves empty are loaded later by GetRegEdgeParm when first
            // asked for.
            CacheDots();

            return 1;
        }

        //--------------------------------------------------------------------------------
        // Name         :   cache the regs' dot information
        // Parameters   :   
        // Returns      :   
        // Description  :
        //---------------------------------------------------------------------------------
        private void CacheDots()
        {
            QueryDef pQueryDef = new QueryDef();
            // Records are read through a spatially sorted cursor; the order does not affect the
            // cache, since each entry is stored by CurrentID.
            pQueryDef.CursorType = SetCursorType.CursorSpatialSort;
            RecordSet rcdset = m_pDataCls.Select(pQueryDef);
            // The query definition is needed only to open the record set, so it is disposed
            // straight away.
            pQueryDef.Dispose();
            if (rcdset != null)
            {
                GeoPolygon geoPoly = null;

                rcdset.MoveFirst();
                while (!rcdset.IsEOF)
                {
                    long lNo = rcdset.CurrentID;
                    // The entry is created even when the record has no usable geometry. Such a
                    // record keeps CirNum 0 and a null xy, which GetRegEdgeParm treats as not yet
                    // loaded.
                    if (m_parmList[lNo] == null)
                    {
                        m_parmList[lNo] = new EDGEPARM();
                    }
                    IGeometry geo = rcdset.Geometry;
                    // A skipped record must still advance the cursor, or the loop would never
                    // leave it.
                    if (geo == null)
                    {
                        rcdset.MoveNext();
                        continue;
                    }

                    if (geo is GeoPolygon)
                    {
                        geoPoly = geo as GeoPolygon;
                    }
                    if (geo is GeoPolygons)
                    {
                        GeoPolygons geoPolyS = geo as GeoPolygons;
                        if (geoPolyS == null || geoPolyS.Count == 0)
                        {
                            rcdset.MoveNext();
                            continue;
                        }
                        // The first polygon stands for the rings' check; the rings of every part
                        // are cached below.
                        geoPoly = geoPolyS[0];
                    }
                    if (geoPoly == null)
                    {
                        rcdset.MoveNext();
                        continue;
                    }
                    // CircleNum of the chosen polygon only decides whether any rings are cached;
                    // CirNum is overwritten below with the ring count actually stored.
                    m_parmList[lNo].CirNum = geoPoly.CircleNum;
                    if (m_parmList[lNo].CirNum < 1)
                    {
                        m_parmList[lNo].CirNum = 0;
                    }
                    else
                    {
                        // A multi-polygon gives the rings of all its parts; the even-odd point
                        // test tells the parts apart.
                        Dots3D[] dots = geo is GeoPolygons ? BaseGeometryOper.RegParts(geo).SelectMany(pg => pg.Dots).ToArray() : geoPoly.Dots;
                        Dots[] xy = null;
                        BaseGeometryOper.Convert3DTo2D(dots, ref xy);
                        m_parmList[lNo].xy = xy;
                        // CirNum now holds the number of 2D rings in xy, summed over all parts: a
                        // region with two parts of 2 and 1 rings gets 3. The ring loops elsewhere
                        // index xy from 0 to CirNum − 1.
                        m_parmList[lNo].CirNum = dots.Length;
                    }
                    rcdset.MoveNext();
                }
                // The record set is detached once the walk ends; from here on the ring data lives
                // only in m_parmList.
                rcdset.Detach();
            }
        }

        //--------------------------------------------------------------------------------
        // Name         :   close the opened cache
        // Parameters   :   
        // Returns      :   
        // Description  :
        //---------------------------------------------------------------------------------
        private void Close()
        {
            // Frees the point objects of both ring forms, xy and xyEx, in every entry and passes
            // over null entries, rings and points. The array itself is not cleared.
            if (m_parmList != null)
            {
                foreach (EDGEPARM p in m_parmList)
                {
                    if (p != null)
                    {
                        if (p.xy != null)
                        {
                            foreach (Dots d in p.xy)
                            {
                                if (d != null)
                                {
                                    d.Dispose();
                                }
                            }
                        }
                        if (p.xyEx != null)
                        {
                            foreach (List<Dot> q in p.xyEx)
                            {
                                foreach (Dot r in q)
                                {
                                    if (r != null)
                                    {
                                        r.Dispose();
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        //--------------------------------------------------------------------------------
        // Name         :   判断一个区是否在一个矩形内
        // Parameters   :   rc--矩形
        //                  lNo--区索引号
        //                  dEsp--矩形被放大outGridLen
        // Returns      :   1--区在矩形内 0--区不在矩形内
        // Description  :   dEsp >= 0
        //---------------------------------------------------------------------------------
        protected override short IsInterRect(Rect rc, long lNo, double dEsp)
        {
            // Returns 1 when a rectangle corner lies in or on the region, or when a ring vertex
            // lies in the rectangle. It returns 0 otherwise and -1 for a null rectangle. For rc
            // from (0,0) to (10,10) and a region with vertex (3,4), the vertex test returns 1 even
            // if no corner is inside.
            int i = 0;
            long j = 0;

            if (rc == null)
            {
                return -1;
            }
            Dot[] pdot = new Dot[4];
            pdot[0] = new Dot(rc.XMin, rc.YMin);
            pdot[1] = new Dot(rc.XMin, rc.YMax);
            pdot[2] = new Dot(rc.XMax, rc.YMin);
            pdot[3] = new Dot(rc.XMax, rc.YMax);

            for (i = 0; i < 4; ++i)
            {
                // IsDotInReg loads the entry through GetRegEdgeParm, so xy is filled before the
                // ring loop below reads it. A result of 2, a point on the boundary, counts as a
                // hit.
                if (IsDotInReg(pdot[i], lNo, 1) > 0)    //判断这个矩形顶点是否在区里
                {
                    return 1;
                }
            }
            for (i = 0; i < m_parmList[lNo].CirNum; i++)  //判断区域边线是否在矩形内
            {
                Dots xy = m_parmList[lNo].xy[i];
                // A missing ring ends the whole test with 0 instead of moving on to the next ring.
                if (xy == null)
                {
                    return 0;
                }

                int len = xy.Count;
                for (j = 0; j < len; j++)
                {
                    Dot pnt = xy.GetItem((int)j);
                    if (pnt == null)
                    {
                        return 0;
                    }
                    // The bounds are inclusive, so a vertex lying exactly on a rectangle edge
                    // counts.
                    if (pnt.X >= rc.XMin && pnt.X <= rc.XMax &&
                        pnt.Y >= rc.YMin && pnt.Y <= rc.YMax)
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }

        //--------------------------------------------------------------------------------
        // Name         :   get reg edge parameters
        // Parameters   :   lNo--region index no
        // Returns      :   1--success 0--failed
        // Description  :
        //---------------------------------------------------------------------------------
        private short GetRegEdgeParm(long lNo)
        {
            // Loads the rings of region lNo into its entry on first use, the same way CacheDots
            // does, and returns 1 once the entry is ready. It returns 0 for a missing cache, an ID
            // past the array, a region with no geometry, an empty multi-polygon or a polygon with
            // no ring.
            GeoPolygon geoPoly = null;
            if (m_parmList == null)
            {
                return 0;
            }
            if (m_parmList.Length <= lNo)
            {
                return 0;
            }
            if (m_parmList[lNo] == null)
            {
                m_parmList[lNo] = new EDGEPARM();
            }

            // An entry counts as loaded once it has rings or a point list. An entry left empty by
            // CacheDots or by a failed load is read again from the feature class on every call.
            if (m_parmList[lNo].CirNum <= 0 && m_parmList[lNo].xy == null)
            {
                IGeometry geo = m_pDataCls.GetGeometry(lNo);
                if (geo == null)
                {
                    return 0;
                }

                if (geo is GeoPolygon)
                {
                    geoPoly = geo as GeoPolygon;
                }
                if (geo is GeoPolygons)
                {
                    GeoPolygons geoPolyS = geo as GeoPolygons;
                    if (geoPolyS == null || geoPolyS.Count == 0)
                    {
                        return 0;
                    }
                    geoPoly = geoPolyS[0];
                }
                if (geoPoly == null)
                {
                    return 0;
                }

                m_parmList[lNo].CirNum = geoPoly.CircleNum;
                if (m_parmList[lNo].CirNum < 1)
                {
                    m_parmList[lNo].CirNum = 0;
                    // A region without rings is reported as a failure, so IsDotInReg gives -1 for
                    // it.
                    return 0;
                }
                Dots3D[] dots = geo is GeoPolygons ? BaseGeometryOper.RegParts(geo).SelectMany(pg => pg.Dots).ToArray() : geoPoly.Dots;
                Dots[] xy = null;
                BaseGeometryOper.Convert3DTo2D(dots, ref xy);
                m_parmList[lNo].xy = xy;
                m_parmList[lNo].CirNum = dots.Length;
            }
            return 1;
        }

        //--------------------------------------------------------------------------------
        // Name         :   判断dot是否在区域内
        // Parameters   :   xy--点
        //                  lNo--区域索引号
        //                  flg--是否采用精确方式判断,0不采用,1采用
        // Returns      :   2--dot在线上
        //                  1--在区内 
        //                  0--在区外
        //                  -1-错误
        // Description  :
        //---------------------------------------------------------------------------------
        public short IsDotInReg(Dot xy, long lNo, short flg)
        {
            // A null point gives -1, the same code as a region that cannot be loaded; callers that
            // check for a positive result treat both as outside.
            if (xy == null)
            {
                return -1;
            }
            // flg is passed through unchanged; every call inside this class passes 1, the exact
            // mode.
            if (GetRegEdgeParm(lNo) == 0)
            {
                return -1;
            }
            // The test reads xyEx, which EDGEPARM's xy setter fills from the same rings whenever
            // GetRegEdgeParm or CacheDots sets xy.
            return BaseGeometryOper.IsDotInReg(xy, m_parmList[lNo].xyEx, flg);
        }

        //--------------------------------------------------------------------------------
        // Name         :   找存储某点的区域
        // Parameters   :   xy--地图坐标点
        // Returns      :   0--失败
        //                  i--成功
        //                  -1--错误
        // Description  :
        //---------------------------------------------------------------------------------
        public long SeekReg(Dot xy)   //直接法
        {
            // Returns the ID of the first region, in ascending ID order, whose exact test puts the
            // point inside or on its boundary. It returns 0 when no region qualifies or the index
            // is not ready; the loops below never use 0 as a region ID.
            long i = 0;
            long sxMin = 0;
            long exMin = 0;
            long syMin = 0;
            long sxMax = 0;
            long exMax = 0;
            long eyMin = 0;
            long syMax = 0;
            long eyMax = 0;
            long siNo = 0;

            // Any missing list or an empty index makes the search return 0 before any region is
            // tested.
            if (m_xMinList == null || m_xMaxList == null || 
                m_yMinList == null || m_yMaxList == null ||
                m_parmList == null || m_pList == null ||
                m_rtList == null || m_len == 0 || m_lRcdNum == 0)
            {
                return 0;
            }
            // With a single grid cell the coordinate lists are not searched and every region is
            // tested in turn.
            if (m_len == 1)
            {
                // Regions are tried from ID 1 upward, so the lowest matching ID is returned.
                for (i = 1; i <= m_lRcdNum; ++i)
                {
                    if (IsDotInReg(xy, i, 1) > 0)
                    {
                        return i;
                    }
                }
                return 0;
            }

            // Each call asks one sorted coordinate list for its index range within a window beside
            // the point: region minimum X from X − m_dWidth to X, maximum X from X to X +
            // m_dWidth, and the same for Y with m_dHeight. For X = 10 and m_dWidth = 3 the windows
            // are 7..10 and 10..13. Any failed call ends the search with 0.
            if (GetxMinLstIdx(xy.X - m_dWidth, xy.X, ref sxMin, ref exMin) == 0)
            {
                return 0;
            }
            if (GetxMaxLstIdx(xy.X, xy.X + m_dWidth, ref sxMax, ref exMax) == 0)
            {
                return 0;
            }
            if (GetyMinLstIdx(xy.Y - m_dHeight, xy.Y, ref syMin, ref eyMin) == 0)
            {
                return 0;
            }
            if (GetyMaxLstIdx(xy.Y, xy.Y + m_dHeight, ref syMax, ref eyMax) == 0)
            {
                return 0;
            }
          
            // m_pList is inherited scratch space with one counter per record ID. It is zeroed here
            // because SeekMaybeRegs and SeekRegs leave their own counts in it.
            for (i = 0; i < (m_lRcdNum + 1); ++i)
            {
                m_pList[i] = 0;
            }

            // Each list entry inside a window adds one to its region's counter, so a region listed
            // in all four windows reaches 4.
            for (i = sxMax; i <= exMax; ++i)
            {
                m_pList[m_xMaxList[i].lNo]++;
            }
            for (i = sxMin; i <= exMin; ++i)
            {
                m_pList[m_xMinList[i].lNo]++;
            }

            for (i = syMax; i <= eyMax; ++i)
            {
                m_pList[m_yMaxList[i].lNo]++;
            }
            for (i = syMin; i <= eyMin; ++i)
            {
                m_pList[m_yMinList[i].lNo]++;
            }

            for (i = 1; i <= m_lRcdNum; ++i)
            {
                // Only regions that reached 4, meaning all four of their bounds fell inside the
                // windows, get the costlier point-in-region test.
                if (m_pList[i] != 4)
                {
                    continue;
                }
                if (IsDotInReg(xy, i, 1) > 0)
                {
                    siNo = i;
                    // The search stops at the first hit, so when regions overlap, the lowest ID
                    // wins.
                    break;
                }
            }

            return siNo;
        }

        //--------------------------------------------------------------------------------
        // Name         :   可能存储某点的所有区域
        // Parameters   :   xy--地图坐标点
        // Returns      :   null--失败
        //                  list--成功
        // Description  :
        //---------------------------------------------------------------------------------
        public List<long> SeekMaybeRegs(Dot xy)
        {
            // Runs the same window filter as SeekReg but skips the exact test, so the list holds
            // every region that passed all four windows, in ascending ID order. It gives null when
            // the index is not ready or a window lookup fails, and an empty list when no region
            // passes.
            long i = 0;
            long sxMin = 0;
            long exMin = 0;
            long syMin = 0;
            long sxMax = 0;
            long exMax = 0;
            long eyMin = 0;
            long syMax = 0;
            long eyMax = 0;

            List<long> reglsts = new List<long>();
            
            if (m_xMinList == null || m_xMaxList == null || 
                m_yMinList == null || m_yMaxList == null ||
                m_parmList == null || m_pList == null ||
                m_rtList == null || m_len == 0 || m_lRcdNum == 0)
            {
                return null;
            }
            // With one grid cell, no filter runs and every ID from 1 to m_lRcdNum is returned as a
            // candidate.
            if (m_len == 1)
            {
                for (i = 1; i <= m_lRcdNum; ++i)
                {
                    reglsts.Add(i);
                }
                return reglsts;
            }

            if (GetxMinLstIdx(xy.X - m_dWidth, xy.X, ref sxMin, ref exMin) == 0)
            {
                return null;
            }
            if (GetxMaxLstIdx(xy.X, xy.X + m_dWidth, ref sxMax, ref exMax) == 0)
            {
                return null;
            }
            if (GetyMinLstIdx(xy.Y - m_dHeight, xy.Y, ref syMin, ref eyMin) == 0)
            {
                return null;
            }
            if (GetyMaxLstIdx(xy.Y, xy.Y + m_dHeight, ref syMax, ref eyMax) == 0)
            {
                return null;
            }

            // The counters are reset for this call, since SeekReg and SeekRegs write their own
            // counts into the same array.
            for (i = 0; i < (m_lRcdNum + 1); ++i)
            {
                m_pList[i] = 0;
            }
            for (i = sxMax; i <= exMax; ++i)
            {
                m_pList[m_xMaxList[i].lNo]++;
            }
            for (i = sxMin; i <= exMin; ++i)
            {
                m_pList[m_xMinList[i].lNo]++;
            }
            for (i = syMax; i <= eyMax; ++i)
            {
                m_pList[m_yMaxList[i].lNo]++;
            }
            for (i = syMin; i <= eyMin; ++i)
            {
                m_pList[m_yMinList[i].lNo]++;
            }

            for (i = 1; i <= m_lRcdNum; ++i)
            {
                if (m_pList[i] != 4)
                {
                    continue;
                }
                reglsts.Add(i);
            }
            return reglsts;
        }

        //--------------------------------------------------------------------------------
        // Name         :   存储某点的所有区域
        // Parameters   :   xy--地图坐标点
        // Returns      :   null--失败
        //                  list--成功
        // Description  :
        //---------------------------------------------------------------------------------
        public List<long> SeekRegs(Dot xy)
        {
            // Returns every region whose exact test puts the point inside or on its boundary, not
            // just the first one. A null point gives an empty list, an index that is not ready
            // gives null, and the multi-cell path gives an empty list when no region holds the
            // point.
            if (xy == null) 
            {
                return new List<long>();
            }
            long i = 0;
            long sxMin = 0;
            long exMin = 0;
            long syMin = 0;
            long sxMax = 0;
            long exMax = 0;
            long eyMin = 0;
            long syMax = 0;
            long eyMax = 0;

            List<long> reglsts = new List<long>();
            i=0;
            if (m_xMinList == null || m_xMaxList == null || 
                m_yMinList == null || m_yMaxList == null ||
                m_parmList == null || m_pList == null ||
                m_rtList == null || m_len == 0 || m_lRcdNum == 0)
            {
                return null;
            }
            if (m_len == 1)
            {
                for (i = 1; i <= m_lRcdNum; ++i)
                {
                    if(IsDotInReg(xy, i, 1) > 0)
                    {
                        reglsts.Add(i);
                        // The single-cell path stops at the first hit, so its list holds at most
                        // one ID, unlike the path below.
                        return reglsts;
                    }
                }
                // In the single-cell path, returning null here means no region held the point. It
                // does not mean the index failed.
                return null;
            }

            if (GetxMinLstIdx(xy.X - m_dWidth, xy.X, ref sxMin, ref exMin) == 0)
            {
                return null;
            }
            if (GetxMaxLstIdx(xy.X, xy.X + m_dWidth, ref sxMax, ref exMax) == 0)
            {
                return null;
            }
            if (GetyMinLstIdx(xy.Y - m_dHeight, xy.Y, ref syMin, ref eyMin) == 0)
            {
                return null;
            }
            if (GetyMaxLstIdx(xy.Y, xy.Y + m_dHeight, ref syMax, ref eyMax) == 0)
            {
                return null;
            }

            for (i = 0; i < (m_lRcdNum + 1); ++i)
            {
                m_pList[i] = 0;
            }
            for (i = sxMax; i <= exMax; ++i)
            {
                m_pList[m_xMaxList[i].lNo]++;
            }
            for (i = sxMin; i <= exMin; ++i)
            {
                m_pList[m_xMinList[i].lNo]++;
            }
            for (i = syMax; i <= eyMax; ++i)
            {
                m_pList[m_yMaxList[i].lNo]++;
            }
            for (i = syMin; i <= eyMin; ++i)
            {
                m_pList[m_yMinList[i].lNo]++;
            }

            for (i = 1; i <= m_lRcdNum; ++i)
            {
                if (m_pList[i] != 4)
                {
                    continue;
                }
                // There is no break here, so all overlapping regions land in the list, in
                // ascending ID order.
                if (IsDotInReg(xy, i, 1) > 0)
                {
                    reglsts.Add(i);
                }
            }
            return reglsts;
        }

        public long GetLinLRReg(SFeatureCls sfclsLin, long lLinNo, ref long lRegNo, ref long rRegNo, short shMethod, double dEsp) 
        {
            // Reads line lLinNo from sfclsLin as a GeoVarLine, takes its 2D points and hands them
            // to the Dots overload. A result of 0 means the line could not be read, and lRegNo and
            // rRegNo are left as they were.
            if (sfclsLin == null || lLinNo <= 0)
            {
                return 0;
            }
            GeoVarLine geo = sfclsLin.GetGeometry(lLinNo) as GeoVarLine;
            if (geo == null)
            {
                return 0;
            }
            Dots dotsLin = geo.Get2Dots();
            return GetLinLRReg(dotsLin, ref lRegNo, ref rRegNo, shMethod, dEsp);
        }

        public long GetLinLRReg(Dots dotsLin, ref long lRegNo, ref long rRegNo, short shMethod, double dEsp) 
        {
            Dot dotL = new Dot();
            Dot dotR = new Dot();
            // CalculLinLRSkewingDot gives one point on each side of the line, placed according to
            // shMethod and dEsp. A result of 0 or less leaves both region numbers unchanged.
            if (BaseGeometryOper.CalculLinLRSkewingDot(dotsLin, ref dotL, ref dotR, dEsp, shMethod) <= 0)
            {
                return 0;
            }
            // Each side point is looked up with SeekReg, so a side with no region gets 0 while the
            // method still returns 1.
            lRegNo = SeekReg(dotL);
            rRegNo = SeekReg(dotR);
            return 1;
        }

        public long GetLinLRRegs(Dots dotsLin, ref List<long> reglstNo, short shMethod, double dEsp, out Dot dotL, out Dot dotR)
        {
            // The out points are assigned first so they are set even on an early return; on
            // success they hold the side points used for the lookup.
            dotL = new Dot();
            dotR = new Dot();
            if (reglstNo == null || dotsLin == null)
            {
                return 0;
            }

            if (BaseGeometryOper.CalculLinLRSkewingDot(dotsLin, ref dotL, ref dotR, dEsp, shMethod) <= 0)
            {
                return 0;
            }

            List<long> templsts1 = new List<long>();
            List<long> templsts2 = new List<long>();

            // Only the window filter runs here, so the merged list may name regions that do not
            // actually hold either side point.
            templsts1 = SeekMaybeRegs(dotL);
            templsts2 = SeekMaybeRegs(dotR);

            // IDs are appended only if absent, so the caller's existing entries stay and repeats
            // between the two sides are dropped. Contains makes each check linear in the list's
            // length.
            if (templsts1 != null)
            {
                int len = templsts1.Count;
                for (int i = 0; i < len; ++i)
                {
                    long lNo = templsts1[i];
                    if (!reglstNo.Contains(lNo))
                    {
                        reglstNo.Add(lNo);
                    }
                }
            }
            if (templsts2 != null)
            {
                int len = templsts2.Count;
                for (int i = 0; i < len; ++i)
                {
                    long lNo = templsts2[i];
                    if (!reglstNo.Contains(lNo))
                    {
                        reglstNo.Add(lNo);
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// 获取点附近的区域
        /// </summary>
        /// <param name="dot3D"></param>
        /// <param name="reglstNo"></param>
        /// <returns></returns>
        public long GetPntRegs(Dot3D dot3D, ref List<long> reglstNo)
        {
            // Adds the candidate regions near the point to reglstNo, with the same no-duplicate
            // merge as GetLinLRRegs. Z is ignored. It returns 1 even when nothing was added, and 0
            // only for a null list or point.
            if (reglstNo == null || dot3D == null)
            {
                return 0;
            }

            Dot dot2D = new Dot();
            dot2D.X = dot3D.X;
            dot2D.Y = dot3D.Y;

            List<long> templsts1 = new List<long>();

            templsts1 = SeekMaybeRegs(dot2D);

            if (templsts1 != null)
            {
                int len = templsts1.Count;
                for (int i = 0; i < len; ++i)
                {
                    long lNo = templsts1[i];
                    if (!reglstNo.Contains(lNo))
                    {
                        reglstNo.Add(lNo);
                    }
                }
            }

            return 1;
        }

        public bool IsLinIsArc(Dots dotsLin, double dEsp)
        {
            if (dotsLin == null)
            {
                return false;
            }
            int i = 0;
            int j = 0;

            int tLngestSegNo = -1;
            long lRltRegNo = 0;

            // Decides whether the line follows a region boundary by probing only around the middle
            // of its longest segment. For a longest segment from (0,0) to (4,2), the probe point
            // is (2,1).
            tLngestSegNo = BaseGeometryOper.GetLinLongestSegNo(dotsLin);//最长线段的索引

            // 以tLngestSegNo为起点的线段的中点
            //线段中点
            Dot pPnt1 = dotsLin.GetItem(tLngestSegNo);
            Dot pPnt2 = dotsLin.GetItem(tLngestSegNo + 1);
            Dot ptPnt = new Dot((pPnt1.X + pPnt2.X) * 0.5,
                            (pPnt1.Y + pPnt2.Y) * 0.5);//t1

            // The search box is built around the probe point from 2 × dEsp, and RectAskToList
            // returns the candidate regions for it.
            Rect rect = BaseGeometryOper.DotExtent2Rect(ptPnt, dEsp * 2, dEsp * 2);//t3
            List<long> tRegsList = RectAskToList(rect, true);//t2

            if (tRegsList == null)
            {
                return false;
            }
            for (i = 0; i < tRegsList.Count; ++i)
            {
                lRltRegNo = tRegsList[i];//change
                // Entries are loaded on demand here. A region that cannot be loaded is passed over
                // instead of ending the search.
                if (GetRegEdgeParm(lRltRegNo) > 0)
                {
                    for (j = 0; j < m_parmList[lRltRegNo].CirNum; j++)
                    {
                        Dots pXY = m_parmList[lRltRegNo].xy[j];
                        if (pXY == null)
                        {
                            continue;
                        }
                        // Returns true on the first ring for which IsLinAIsPartOfLinB accepts the
                        // line with tolerance dEsp; each ring is tried on its own.
                        if (BaseGeometryOper.IsLinAIsPartOfLinB(dotsLin, pXY, dEsp) == true)//t6
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //--------------------------------------------------------------------------------
        // Name         :   找线所在的区域list
        // Parameters   :   dotsLin--线的坐标点
        // Returns      :   null--失败
        //                  list--成功
        // Description  :
        //---------------------------------------------------------------------------------
        public List<long> LinAskReg(Dots dotsLin, short shMethod, double dEsp)
        {
            // Finds the regions a line touches or crosses. Candidates come from the line's
            // bounding rectangle, and each is then checked against its rings with tolerance dEsp.
            // Only shMethod 0 runs the check, so any other value ends with null. The result is
            // also null, not an empty list, when no region qualifies.
            if(dotsLin==null)
            {
                return null;
            }
            int i = 0;

            Rect rect = null;
            // The line's bounding rectangle is the search box; if it cannot be formed, the method
            // returns null.
            rect = BaseGeometryOper.CalDotsRect(dotsLin);
            if (rect == null)
            {
                return null;
            }

            List<long> rectslist = RectAskToList(rect, true);
            if (rectslist == null)
            {
                return null;
            }

            List<long> linklist = new List<long>();

            for (i = 0; i < rectslist.Count; i++)
            {
                // The shMethod test comes first, so with any other method no entry is loaded at
                // all.
                if ((shMethod == 0) && (GetRegEdgeParm(rectslist[i])>0))//t3 change
                {
                    if (BaseGeometryOper.IsLinTouchOrInterReg(dotsLin, m_parmList[rectslist[i]].xy, dEsp) > 0)
                    {
                        linklist.Add(rectslist[i]);
                    }
                }
            }

            if (linklist.Count > 0)
            {
                return linklist;
            }
            return null;
        }
    }

    /// <summary>
    /// Point index over a vector class. It reuses the RectIndex machinery with GeomType.Pnt and
    /// keeps one PNTPARM slot per record ID.
    /// </summary>
    public class AnnIndex : RectIndex
    {
        private PNTPARM[] m_parmList = null;

        public AnnIndex(IVectorCls vcls)
            : base(vcls, GeomType.Pnt)
        {
            Init();
            // Sized from m_lRcdNum after Init has run: one slot per record ID plus slot 0, like
            // the region cache. Nothing in this class fills it.
            m_parmList = new PNTPARM[m_lRcdNum + 1];
            if (m_parmList == null)
            { }
        }
        protected override short IsInterRect(Rect rc, long lNo, double dEsp)
        {
            // Every record is reported as meeting the rectangle, whatever rc, lNo and dEsp are; no
            // finer test is made for points.
            return 1;
        }
    }
}
