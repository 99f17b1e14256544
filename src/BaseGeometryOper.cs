/*
 * Static helpers that query MapGIS feature layers and do plane geometry on their coordinates, with
 * no fields or state shared between calls. Layer lookups mostly build a small rectangle around a
 * coordinate, run an Intersect query through RectAskList or an inline QueryDef, then refine the
 * candidate ids with the native point-in-region test or the segment math. That math stores each
 * line as slope and intercept in SEGMENT_PARAM, so perpendicular feet, intersections and
 * point-to-segment distances all go through CalASegmentParam and
 * CalTwoSegmentIntersection_FromParam. DelMoreArc and JoinTwoLine edit layers; overlay, buffer and
 * topology calls pass layer handles to native routines.
 */
using Bridador.BaseOper;
using MapGIS.GeoMap.EditUtility;
using System;
using System.Collections.Generic;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 几何对象计算操作类。
    /// </summary>
    public static class BaseGeometryOper
    {
        #region 集合 关系 的相关操作 [1.1] 依据几何体相交求面的起始弧段和结束弧段 GetArcsAndNodsIDs

        /// <summary>
        /// 依据几何体相交求面的起始弧段和结束弧段
        /// </summary>
        /// <param name="sfclsReg">面层对象指针</param>
        /// <param name="oid">面层对象的ID</param>
        /// <param name="sfclsArc">弧层对象指针</param>
        /// <param name="sfclsNod">节点层对象指针</param>
        /// <param name="lstArcs">输出的有序弧段ID列表（List&lt;long&gt;）</param>
        /// <param name="lstNods">输出的有序节点ID列表（List&lt;long&gt;）</param>
        /// <param name="shDirOut">输出弧段的顺序，0 表示逆顺序</param>
        /// <param name="shDirIn">节点弧段输入方向,1表示弧段指向节点方向为正向</param>
        /// <returns>true 操作成功 false操作失败</returns>
        public static bool GetArcsAndNodsIDs(MapGIS.GeoDataBase.SFeatureCls sfclsReg, long oid, MapGIS.GeoDataBase.SFeatureCls sfclsArc,
            MapGIS.GeoDataBase.SFeatureCls sfclsNod, ref List<long> lstArcs, ref List<long> lstNods, short shDirOut, short shDirIn)
        {
            // Any null layer or output list, or a non-positive id, returns false before anything
            // is appended. The output lists are only appended to and never cleared, so ids from
            // earlier calls stay in front of the new ones.
            if (sfclsReg == null || oid <= 0 ||sfclsArc == null || sfclsNod == null || lstArcs == null || lstNods == null)
            {
                return false;
            }
            // The region's geometry picks the strategy: a single polygon asks the native topology
            // routine for its ordered arcs and nodes, a multi-part polygon is matched by
            // coordinates.
            MapGIS.GeoObjects.Geometry.IGeometry geoRegObj = sfclsReg.GetGeometry(oid);
            if (geoRegObj == null)
            {
                return false;
            }
            // Geometry that is neither GeoPolygon nor GeoPolygons skips both branches and still
            // reaches the final return true with the lists unchanged.
            if (geoRegObj is MapGIS.GeoObjects.Geometry.GeoPolygon)
            {
                int i = 0;
                int n = 0;
                // Both buffers have a fixed 1000 slots that the native call fills; entries are
                // read only up to the first terminator found by the loops below.
                long MAX_POST = 1000;//最大拓扑弧段个数
                long[] arcs = new long[MAX_POST];
                long[] nods = new long[MAX_POST];
                // shDirOut and shDirIn are handed to the native routine unchanged; it decides arc
                // order and direction, and a false result stops before any id is copied.
                bool bRet = BaseGisFun.bridadorGetArcNodIDsEX(sfclsReg.Handle, sfclsArc.Handle, sfclsNod.Handle,
                     oid, shDirOut, shDirIn, arcs, nods);
                if (!bRet)
                {
                    return false;
                }
                //将得到的弧段及节点列表转换成List<long>
                for (n = 0; n < MAX_POST - 1; n++)
                {
                    if (arcs[n] > 0)
                    {
                        lstArcs.Add(arcs[n]);
                    }
                    else if (arcs[n] == -1 && arcs[n + 1] > 0)
                    {
                        lstArcs.Add(arcs[n]);
                    }
                    else
                    {
                        break;
                    }
                }
                // Nodes follow the same rule as arcs: positive ids kept, a -1 kept only before a
                // positive id, anything else stops the copy.
                for (n = 0; n < MAX_POST - 1; n++)
                {
                    if (nods[n] > 0)
                    {
                        lstNods.Add(nods[n]);
                    }
                    else if (nods[n] == -1 && nods[n + 1] > 0)
                    {
                        lstNods.Add(nods[n]);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else if (geoRegObj is MapGIS.GeoObjects.Geometry.GeoPolygons)
            {
                //通过几何体相交来查询起止弧段与节点
                MapGIS.GeoObjects.Geometry.GeoPolygons geoMult = geoRegObj as MapGIS.GeoObjects.Geometry.GeoPolygons;
                // Every part, every ring of each part and every pair of consecutive vertices is
                // visited, so the work grows with the total vertex count of the region.
                int iCount = geoMult.Count;
                for (int i = 0; i < iCount; i++)
                {
                    MapGIS.GeoObjects.Geometry.GeoPolygon geoPoly = geoMult[i];
                    //获取多边形的坐标
                    MapGIS.GeoObjects.Geometry.Dots3D[] lstDots3d = geoPoly.Dots;
                    int jCount = lstDots3d.Length;
                    // Each ring's vertices come as a Dots3D; only X and Y of each vertex are used
                    // by the lookups that follow.
                    for (int j = 0; j < jCount; j++)
                    {
                        MapGIS.GeoObjects.Geometry.Dots3D dots3d = lstDots3d[j];
                        int kCount = dots3d.Count;
                        // Each edge (k, k+1) of the ring is looked up.
                        for (int k = 0; k < kCount - 1; k++)
                        {
                            //获取与该坐标对应的多条线
                            MapGIS.GeoObjects.Geometry.Dot3D dot3dLeft = dots3d.GetItem(k);
                            MapGIS.GeoObjects.Geometry.Dot3D dot3dRight = dots3d.GetItem(k + 1);
                            // An arc is accepted only when it touches the tiny boxes around both
                            // vertices of this edge; Contains keeps each id once, with a linear
                            // scan per check.
                            List<long> lstNearArc = GetLineByLRDot(sfclsArc, dot3dLeft, dot3dRight);
                            foreach (long arc in lstNearArc)
                            {
                                if (!lstArcs.Contains(arc))
                                {
                                    lstArcs.Add(arc);
                                }
                            }
                            //获取相近节点
                            List<long> lstNodLeft;
                            List<long> lstNodRight;
                            // Nodes are looked up near both vertices. A vertex shared by two
                            // consecutive edges is queried twice, and the Contains checks keep its
                            // nodes from being listed twice.
                            lstNodLeft = GetPointByDot(sfclsNod, dot3dLeft);
                            lstNodRight = GetPointByDot(sfclsNod, dot3dRight);
                            foreach (long nod in lstNodLeft)
                            {
                                if (!lstNods.Contains(nod))
                                {
                                    lstNods.Add(nod);
                                }
                            }
                            foreach (long nod in lstNodRight)
                            {
                                if (!lstNods.Contains(nod))
                                {
                                    lstNods.Add(nod);
                                }
                            }
                        }
                    }
                }
            }
            // Reached for both polygon kinds and for other geometry types, so true means only that
            // the inputs passed the checks and any native call succeeded.
            return true;
        }
        /// <summary>
        /// 根据某个点对(左右各一点)获取可能的弧段数(用交集的方式)
        /// </summary>
        /// <param name="sfclsLin">弧层</param>
        /// <param name="dotLeft">左点</param>
        /// <param name="dotRight">右点</param>
        /// <returns>线的ID列表</returns>
        public static List<long> GetLineByLRDot(MapGIS.GeoDataBase.SFeatureCls sfclsLin, MapGIS.GeoObjects.Geometry.Dot3D dotLeft, MapGIS.GeoObjects.Geometry.Dot3D dotRight)
        {
            // An empty list, never null, is returned when the layer is not a line layer or either
            // point is null.
            List<long> lstRet = new List<long>();
            //线层只接受线类型数据
            if (sfclsLin == null || sfclsLin.GeomType != MapGIS.GeoObjects.GeomType.GeoLine)
            {
                return lstRet;
            }
            //参数不能为空
            if (dotLeft == null || dotRight == null)
            {
                return lstRet;
            }
            // Half-width of the square searched around each point, 1e-7 in the layer's coordinate
            // units, so only arcs passing essentially through the point are matched.
            double dOffSetEspacial = .0000001;
            List<MapGIS.GeoObjects.Geometry.Dot3D> lstDots3d = new List<MapGIS.GeoObjects.Geometry.Dot3D>();
            lstDots3d.Add(dotLeft);
            lstDots3d.Add(dotRight);
            List<long> lstAll = new List<long>();
            List<long> lstTemp = new List<long>();
            //依次获取左右点，然后进行查找
            for (int i = 0; i < 2; i++)
            {
                // Cleared at the start of each pass so that only matches found while scanning the
                // right point survive into the result.
                lstTemp.Clear();
                MapGIS.GeoObjects.Geometry.Dot3D itemDot = lstDots3d[i];
                MapGIS.GeoObjects.Geometry.Rect rect = new MapGIS.GeoObjects.Geometry.Rect(itemDot.X - dOffSetEspacial,
                                                                                        itemDot.Y - dOffSetEspacial,
                                                                                        itemDot.X + dOffSetEspacial,
                                                                                        itemDot.Y + dOffSetEspacial
                                                                                    );
                MapGIS.GeoDataBase.QueryDef qd = new MapGIS.GeoDataBase.QueryDef();
                qd.CursorType = MapGIS.GeoDataBase.SetCursorType.ForwardReadOnly;
                // Only records whose FROM_STATEID is 0 are considered, which the inline note
                // describes as arcs in the normal state.
                qd.Filter = "FROM_STATEID=0";//只查询状态为0,表示正常的弧段对象。
                // Intersect mode returns any arc whose geometry meets the search square, not only
                // arcs with a vertex inside it.
                qd.SetRect(rect, MapGIS.GeoDataBase.SpaQueryMode.Intersect);
                MapGIS.GeoDataBase.RecordSet rs = sfclsLin.Select(qd);
                if (rs != null && rs.Count > 0)
                {
                    rs.MoveFirst();
                    while (!rs.IsEOF)
                    {
                        if (lstAll.Contains(rs.CurrentID))
                        {
                            lstTemp.Add(rs.CurrentID);
                        }
                        else
                        {
                            lstAll.Add(rs.CurrentID);
                        }
                        rs.MoveNext();
                    }
                }
            }
            // lstTemp keeps the order in which the right-point query returned the shared arcs;
            // that order becomes the result order.
            if (lstTemp.Count > 0)
            {
                foreach (long temp in lstTemp)
                {
                    lstRet.Add(temp);
                }
            }
            return lstRet;
        }
        /// <summary>
        /// 根据三维点获取可能的节点（不存在则使用多边形想交进行获取）
        /// </summary>
        /// <param name="sfclsPnt">节点层对象</param>
        /// <param name="dot">点坐标</param>
        /// <returns>节点ID列表</returns>
        public static List<long> GetPointByDot(MapGIS.GeoDataBase.SFeatureCls sfclsPnt, MapGIS.GeoObjects.Geometry.Dot3D dot)
        {
            // As with arcs, a non-point layer or null dot gives an empty list rather than null.
            List<long> lstRet = new List<long>();
            if (sfclsPnt == null || sfclsPnt.GeomType != MapGIS.GeoObjects.GeomType.GeoPoint)
            {
                return lstRet;
            }
            //参数不能为空
            if (dot == null)
            {
                return lstRet;
            }
            // Same 1e-7 half-width as the arc search, so nodes are matched only at essentially the
            // same coordinate.
            double dOffSetEspacial = .0000001;
            MapGIS.GeoObjects.Geometry.Rect rect = new MapGIS.GeoObjects.Geometry.Rect(dot.X - dOffSetEspacial,
                                                                                       dot.Y - dOffSetEspacial,
                                                                                       dot.X + dOffSetEspacial,
                                                                                       dot.Y + dOffSetEspacial);
            MapGIS.GeoDataBase.QueryDef qd = new MapGIS.GeoDataBase.QueryDef();
            qd.CursorType = MapGIS.GeoDataBase.SetCursorType.ForwardReadOnly;
            // The same FROM_STATEID=0 filter is applied here to the node layer.
            qd.Filter = "FROM_STATEID=0";//只查询状态为0,表示正常的弧段对象。
            qd.SetRect(rect, MapGIS.GeoDataBase.SpaQueryMode.Intersect);
            MapGIS.GeoDataBase.RecordSet rs = sfclsPnt.Select(qd);
            if (rs != null && rs.Count > 0)
            {
                rs.MoveFirst();
                while (!rs.IsEOF)
                {
                    // A single query, so each id appears once; several nodes stacked at the same
                    // spot are all returned.
                    lstRet.Add(rs.CurrentID);
                    rs.MoveNext();
                }
            }
            return lstRet;
        }
        #endregion
        #region 集合 关系 的相关操作 [1.2]根据几何体ID取得几何体的坐标 GetDotPos

        /// <summary>
        /// 根据单个几何体的层和ID取得其对应的三维坐标
        /// </summary>
        /// <param name="sfcls">几何体单层指针</param>
        /// <param name="oid">几何对象ID</param>
        /// <returns></returns>
        public static MapGIS.GeoObjects.Geometry.Dot3D GetDotPos(MapGIS.GeoDataBase.SFeatureCls sfcls, long oid)
        {
            MapGIS.GeoObjects.Geometry.GeoPoint dotPos = null;
            MapGIS.GeoObjects.Geometry.GeoPoints dotsPos = null;
            MapGIS.GeoObjects.Geometry.Dot3D result = null;
            // A GeoPoint gives its one coordinate and a GeoPoints gives its first coordinate; any
            // other geometry type leaves the result null.
            switch (sfcls.GetGeometryType(oid))
            {
                case MapGIS.GeoObjects.GeometryType.GeoPoint:
                    dotPos = sfcls.GetGeometry(oid) as MapGIS.GeoObjects.Geometry.GeoPoint;
                    result = dotPos.Get();
                    break;
                case MapGIS.GeoObjects.GeometryType.GeoPoints:
                    dotsPos = sfcls.GetGeometry(oid) as MapGIS.GeoObjects.Geometry.GeoPoints;
                    result = dotsPos.GetItem(0);
                    break;
                default:
                    break;
            }
            return result;
        }
        #endregion

        #region 集合 关系 的相关操作 [2.1]用一种特定的选择运算求出重叠部分 RectAskList

        #region 筛选某范围内的几何对象【矩形空间运算求出与查询矩形接触的记录列表】 Sf_RectAskList
        /// <summary>
        /// 筛选某范围内的几何对象【矩形空间运算求出与查询矩形接触的记录列表】
        /// </summary>
        /// <param name="sfcls">参与矩形筛选的图层</param>
        /// <param name="rc">矩形</param>
        /// <param name="mode">查询模式，默认相交关系</param>
        /// <returns>返回筛选后的几何对象列表</returns>
        public static List<long> RectAskList(MapGIS.GeoDataBase.SFeatureCls sfcls, MapGIS.GeoObjects.Geometry.Rect rc, MapGIS.GeoDataBase.SpaQueryMode mode = MapGIS.GeoDataBase.SpaQueryMode.Intersect)
        {
            // Null inputs return null rather than an empty list; the overloads below pass that
            // null through, so callers must test for it.
            if (sfcls == null || rc == null)
            {
                return null;
            }
            List<long> llstLocObj = new List<long>();
            MapGIS.GeoDataBase.QueryDef lqd = new MapGIS.GeoDataBase.QueryDef();
            // A forward-only, read-only cursor is enough because the records are only walked once
            // to read their ids.
            lqd.CursorType = MapGIS.GeoDataBase.SetCursorType.ForwardOnly | MapGIS.GeoDataBase.SetCursorType.ReadOnly;
            lqd.SetRect(rc, mode);
            MapGIS.GeoDataBase.RecordSet lrcs = sfcls.Select(lqd);
            if (lrcs != null)
            {
                // On a valid record the move returns true while IsBOF and IsEOF are false, so both
                // tests pass; once a move returns false, the first test compares false with a
                // false IsBOF and the loop ends.
                for (bool res = lrcs.MoveFirst(); res != lrcs.IsBOF && res != lrcs.IsEOF; res = lrcs.MoveNext())
                {
                    llstLocObj.Add(lrcs.CurrentID);
                }
                // The record set is detached and disposed, and the query definition after it, so
                // the returned id list holds no reference to query objects.
                lrcs.Detach();
                lrcs.Dispose();
            }
            lqd.Dispose();
            return llstLocObj;
        }
        /// <summary>
        /// 筛选某范围内的几何对象【传入单个几何体筛选参考】 
        /// </summary>
        /// <param name="sfcls">参与筛选的图层</param>
        /// <param name="geom">筛选用单个几何体</param>
        /// <param name="mode">查询模式，默认相交关系</param>
        /// <param name="dTolExtent">扩大空间查询范围的长度</param>
        /// <returns>返回筛选后的几何对象列表</returns>
        public static List<long> RectAskList(MapGIS.GeoDataBase.SFeatureCls sfcls, MapGIS.GeoObjects.Geometry.IGeometry geom, MapGIS.GeoDataBase.SpaQueryMode mode = MapGIS.GeoDataBase.SpaQueryMode.Intersect, double dTolExtent = 0)
        {
            // Null layer or geometry returns null; otherwise the geometry's bounding rectangle is
            // grown by dTolExtent on every side before the rectangle query.
            if (sfcls == null || geom == null)
            {
                return null;
            }
            // Example: extent (0, 0)-(10, 5) with dTolExtent 2 becomes (-2, -2)-(12, 7). A
            // negative tolerance makes ExtentRect return null, and the rectangle overload then
            // returns null.
            MapGIS.GeoObjects.Geometry.Rect rc = ExtentRect(geom.CalRect(), dTolExtent);
            return RectAskList(sfcls, rc, mode);
        }
        /// <summary>
        /// 筛选某范围内的几何对象【外部层内的对象参与筛选】
        /// </summary>
        /// <param name="sfcls">参与筛选的图层</param>
        /// <param name="sfclsRc">查询参考层</param>
        /// <param name="oidRc">参考层的几何对象ID</param>
        /// <param name="mode">查询模式，默认相交关系</param>
        /// <param name="dTolExtent">扩大空间查询范围的长度</param>
        /// <returns>返回筛选后的几何对象列表</returns>
        public static List<long> RectAskList(MapGIS.GeoDataBase.SFeatureCls sfcls, MapGIS.GeoDataBase.SFeatureCls sfclsRc, long oidRc, MapGIS.GeoDataBase.SpaQueryMode mode = MapGIS.GeoDataBase.SpaQueryMode.Intersect, double dTolExtent = 0)
        {
            // A non-positive reference id returns null; a valid id whose geometry lookup gives
            // null also ends as null through the geometry overload.
            if (sfcls == null || sfclsRc == null || oidRc <= 0)
            {
                return null;
            }
            MapGIS.GeoObjects.Geometry.IGeometry geom =  sfclsRc.GetGeometry(oidRc);
            return RectAskList(sfcls, geom, mode, dTolExtent);
        }
        /// <summary>
         /// 筛选某范围内的几何对象【外部层内的对象参与筛选】
         /// </summary>
         /// <param name="sfcls">参与筛选的图层</param>
         /// <param name="sfclsRc">查询参考层</param>
         /// <param name="lLstRc">参考层的几何对象ID列表</param>
         /// <param name="mode">查询模式，默认相交关系</param>
         /// <param name="dTolExtent">扩大空间查询范围的长度</param>
         /// <returns>返回筛选后的几何对象列表</returns>
        public static List<long> RectAskList(MapGIS.GeoDataBase.SFeatureCls sfcls, MapGIS.GeoDataBase.SFeatureCls sfclsRc,
            System.Collections.Generic.List<long> lLstRc, MapGIS.GeoDataBase.SpaQueryMode mode = MapGIS.GeoDataBase.SpaQueryMode.Intersect, double dTolExtent = 0)
        {
            // Returns the union of the matches for every reference object, in first-found order;
            // an empty id list gives an empty list, not null.
            if (sfcls == null || sfclsRc == null || lLstRc == null)
            {
                return null;
            }
            List<long> lRet = new List<long>();
            int lLstRcCount = lLstRc.Count;
            for (int i = 0; i < lLstRcCount; i++)
            {
                // A reference id whose geometry cannot be read yields null from the geometry
                // overload and simply adds nothing.
                List<long> lLstItem = RectAskList(sfcls, sfclsRc.GetGeometry(lLstRc[i]), mode, dTolExtent);
                if (lLstItem != null)
                {
                    int lStCount = lLstItem.Count;
                    long lStItem = 0;
                    for (int j = 0; j < lStCount; j++)
                    {
                        lStItem = lLstItem[j];
                        // IndexOf is a linear scan, so merging is quadratic in the number of
                        // matches; it keeps each feature id once even when several reference
                        // objects hit it.
                        if (lRet.IndexOf(lStItem) < 0)
                        {//查重，没得到重复几何体时，添加进来
                            lRet.Add(lStItem);
                        }
                    }
                }
            }
            return lRet;
        }
        #endregion
        #endregion
        #region 集合 关系 的相关操作 [2.2]用一个限定条件求出划过相交部分[以弧段为依据，求一个弧段的起始节点 ArcAskNode]
        /// <summary>
        /// 以弧段为依据，求一个弧段的起始节点
        /// </summary>
        /// <param name="sfclsArc">弧层指针</param>
        /// <param name="sfclsNod">节点层指针</param>
        /// <param name="lOidArc">弧段ID</param>
        /// <param name="lStartNod">起点的Dot3D对象引用，</param>
        /// <param name="lEndNod">终点的Dot3D对象引用，</param>
        /// <param name="dEsp">容差距离（米）</param>
        /// <returns>1：成功，other：失败</returns>
        public static short ArcAskNode(MapGIS.GeoDataBase.SFeatureCls sfclsArc, MapGIS.GeoDataBase.SFeatureCls sfclsNod,
                                                    long lOidArc, ref long lStartNod, ref long lEndNod, double dEsp = 0.0001)
        {
            // Bad inputs return 0. Success returns 1 even when no node is found at an end; that
            // end's output is then 0.
            if (sfclsArc == null || sfclsNod == null || lOidArc <= 0)
            {
                return 0;
            }
            short lRet = 0;
            // The search half-width never goes below 0.0001; for example 0.00005 or a negative
            // value is raised to 0.0001.
            if (dEsp <= 0.0001)
            {
                dEsp = 0.0001;
            }
            // Only GeoVarLine arcs are handled; any other geometry gives 0 and leaves both outputs
            // untouched.
            MapGIS.GeoObjects.Geometry.GeoVarLine geoVarLin = sfclsArc.GetGeometry(lOidArc) as MapGIS.GeoObjects.Geometry.GeoVarLine;
            if (geoVarLin == null)
            {
                return lRet;
            }
            MapGIS.GeoObjects.Geometry.Rect rc = null;
            List<long> lstRet = null;
            // The arc's 2D vertices supply the two ends: item 0 is the start and item Count - 1 is
            // the end.
            MapGIS.GeoObjects.Geometry.Dots dotsNodExactLocation = geoVarLin.Get2Dots();
            if (dotsNodExactLocation == null)
            {
                return 0;
            }
            //得到弧段的起点，再求出该点附近的一个节点
            rc = DotExtent2Rect(dotsNodExactLocation.GetItem(0), dEsp, dEsp);
            lstRet = RectAskList(sfclsNod, rc);
            if (lstRet == null || lstRet.Count == 0)
            {
                lStartNod = 0;
            }
            else
            {
                lStartNod = lstRet[0];
            }
            if (lstRet != null)
            {
                lstRet.Clear();
            }
            //得到弧段的终点，再求出该点附近的一个节点
            rc = DotExtent2Rect(dotsNodExactLocation.GetItem(dotsNodExactLocation.Count - 1), dEsp, dEsp);
            lstRet = RectAskList(sfclsNod, rc);
            if (lstRet == null || lstRet.Count == 0)
            {
                lEndNod = 0;
            }
            else
            {
                lEndNod = lstRet[0];
            }
            // By this point both outputs have been written, either with a node id or with 0.
            return 1;
        }
        #endregion
        #region 集合 关系 的相关操作 [2.3]在复合条件下的查询
        //
        //集合 关系 的相关操作 [2.3] 求线段的左右面对象 GetLinLRReg
        /// <summary>
        /// 查找已知点所在的面对象
        /// </summary>
        /// <param name="dot">已知对象的三维坐标</param>
        /// <param name="sfclsReg">面层对象指针</param>
        /// <returns>面对象ID,0:点对象落在面外或线面拓扑关系没有建立</returns>
        public static long DotSeekReg(MapGIS.GeoObjects.Geometry.Dot dot, MapGIS.GeoDataBase.SFeatureCls sfclsReg)
        {
            // Returns -1 for null input, 0 when no region contains the point, otherwise the first
            // containing region id.
            if (dot == null || sfclsReg == null)
            {
                return -1;
            }

            //将dot构建成一个0.01长方形区域，然后利用矩形相交求出所有可能的面
            MapGIS.GeoObjects.Geometry.Rect rc = DotExtent2Rect(dot, 0.01, 0.01);
            //使用矩形区域求面
            List<long> result = RectAskList(sfclsReg, rc);
            // Candidates come from a square of half-width 0.01 around the point; no candidate at
            // all means 0.
            if (result == null || result.Count <= 0)
            {
                return 0;//没有找到相交范围
            }
            //判断每一个面是否包含此点
            MapGIS.GeoObjects.Geometry.GeoPolygon geoPoly = null;
            MapGIS.GeoObjects.Geometry.GeoPolygons geoPolys = null;
            MapGIS.GeoObjects.Geometry.Dots3D[] dots3d = null;
            MapGIS.GeoObjects.Geometry.Dots[] dots = null;
            int iCount = result.Count;
            // Candidates are tried in query order, and the first one whose native test returns a
            // positive code wins; codes 1, 2 and 3 all count, so a point on an edge or vertex also
            // matches.
            for (int i = 0; i < iCount; i++)
            {
                geoPoly = sfclsReg.GetGeometry(result[i]) as MapGIS.GeoObjects.Geometry.GeoPolygon;
                if (geoPoly != null)
                {
                    //转换坐标为二维点集数组
                    dots3d = geoPoly.Dots;
                    // The array overload of Convert3DTo2D always allocates a fresh Dots array, so
                    // dots is replaced for every candidate.
                    Convert3DTo2D(dots3d, ref dots);
                    if (IsDotInReg(dot, dots, 1) > 0)
                    {
                        // The converted ring collections are disposed before the matching id is
                        // returned.
                        int jCount = dots.Length;
                        for (int j = 0; j < jCount; j++)
                        {
                            if (dots[j] != null)
                            {
                                dots[j].Dispose();
                            }    
                        }
                        return result[i];//找到了
                    }
                    continue;
                }
                geoPoly = null;
                //判断是否是复合面
                geoPolys = sfclsReg.GetGeometry(result[i]) as MapGIS.GeoObjects.Geometry.GeoPolygons;
                if (geoPolys != null)
                {
                    for (int j = 0; j < geoPolys.Count; j++)
                    {
                        dots3d = geoPolys[j].Dots;
                        Convert3DTo2D(dots3d, ref dots);
                        if (IsDotInReg(dot, dots, 1) > 0)
                        {
                            int jCount = dots.Length;
                            for (int k = 0; k < jCount; k++)
                            {
                                if (dots[k] != null)
                                {
                                    dots[k].Dispose();
                                }
                            }
                            return result[i];//找到了
                        }
                    }
                }
                geoPolys = null;
            }
            // After every candidate has failed, the last converted array is disposed before
            // returning 0.
            int ijCount = dots.Length;
            for (int j = 0; j < ijCount; j++)
            {
                if (dots[j] != null)
                {
                    dots[j].Dispose();
                }
            }
            return 0;
        }
        /// <summary>
        /// 求相近的的多边形地物的编码(Name属性关键字)
        /// </summary>
        /// <param name="dot">地物坐标</param>
        /// <param name="sfclsGeom">查找层</param>
        /// <returns>找到的ID,0:没有符合条件的参考包含关系,-1:-1:初始化参数错误</returns>
        public static long DotSeekNearestGeom(MapGIS.GeoObjects.Geometry.Dot dot, MapGIS.GeoDataBase.SFeatureCls sfclsGeom)
        {

            return 0;
        }
        /// <summary>
        ///  求线段的左右面对象[利用线段垂直方向的左、右两点参与求面]
        /// </summary>
        /// <param name="sfclsLin">线层对象指针</param>
        /// <param name="lLinNo">线对象ID</param>
        /// <param name="sfclsReg">面层对象指针</param>
        /// <param name="lRegNo">左对象ID</param>
        /// <param name="rRegNo">右对象ID</param>
        /// <param name="shMethod">参与计算的线左右法，默认为0：垂直指北方向的左右，1:垂直中间段左右</param>
        /// <param name="dEsp">容差距离（米）</param>
        /// <returns>1：成功，0：失败</returns>
        public static long GetLinLRReg(MapGIS.GeoDataBase.SFeatureCls sfclsLin, long lLinNo, MapGIS.GeoDataBase.SFeatureCls sfclsReg,
                                        ref long lRegNo, ref long rRegNo, short shMethod, double dEsp)
        {
            // A null line layer or non-positive id returns 0 with the outputs untouched, and so
            // does geometry that is not a GeoVarLine.
            if (sfclsLin == null || lLinNo <= 0)
            {
                return 0;
            }
            MapGIS.GeoObjects.Geometry.GeoVarLine geolin = sfclsLin.GetGeometry(lLinNo) as MapGIS.GeoObjects.Geometry.GeoVarLine;
            if (geolin == null)
            {
                return 0;
            }
            // The line's 2D vertices feed the coordinate overload, which does the offset-point
            // work.
            MapGIS.GeoObjects.Geometry.Dots dots = geolin.Get2Dots();
            return GetLinLRReg(dots, sfclsReg, ref lRegNo, ref rRegNo, shMethod, dEsp);
        }

        /// <summary>
        ///  求线段的左右面对象[利用线段垂直方向的左、右两点参与求面]
        /// </summary>
        /// <param name="dotsLin">线层对象坐标</param>
        /// <param name="sfclsReg">面层对象指针</param>
        /// <param name="lRegNo">左对象ID</param>
        /// <param name="rRegNo">右对象ID</param>
        /// <param name="shMethod">参与计算的线左右法，默认为0：垂直指北方向的左右，1:垂直中间段左右</param>
        /// <param name="dEsp">容差距离（米）</param>
        /// <returns>1：成功，0：失败</returns>
        public static long GetLinLRReg(MapGIS.GeoObjects.Geometry.Dots dotsLin, MapGIS.GeoDataBase.SFeatureCls sfclsReg,
            ref long lRegNo, ref long rRegNo, short shMethod, double dEsp)
        {
            // Fresh Dot objects are passed in so the offset routine writes its results into them.
            MapGIS.GeoObjects.Geometry.Dot leftDot = new MapGIS.GeoObjects.Geometry.Dot();
            MapGIS.GeoObjects.Geometry.Dot rightDot = new MapGIS.GeoObjects.Geometry.Dot();
            // Both offset points come from the line's longest segment, using dEsp as the offset
            // and shMethod to pick the construction; failure leaves both outputs unchanged and
            // returns 0.
            if (CalculLinLRSkewingDot(dotsLin, ref leftDot, ref rightDot, dEsp, shMethod) <= 0)
            {
                return 0;
            }
            //左面对象
            lRegNo = DotSeekReg(leftDot, sfclsReg);
            rRegNo = DotSeekReg(rightDot, sfclsReg);
            return 1;
        }
        public static MapGIS.GeoObjects.Geometry.Rect CalDotsRect(MapGIS.GeoObjects.Geometry.Dots dots)
        {
            // Null or empty input returns null; otherwise the rectangle starts at the first vertex
            // and grows to every later one.
            if (dots == null)
            {
                return null;
            }
            MapGIS.GeoObjects.Geometry.Rect rc = new MapGIS.GeoObjects.Geometry.Rect();
            int i = 0;
            int dotnum = dots.Count;
            if (dotnum <= 0)
            {
                return null;
            }
            MapGIS.GeoObjects.Geometry.Dot dot = dots.GetItem(0);
            rc.XMax = dot.X;
            rc.XMin = dot.X;
            rc.YMax = dot.Y;
            rc.YMin = dot.Y;
            // Example: vertices (2, 5), (-1, 3), (4, 7) give XMin -1, XMax 4, YMin 3, YMax 7.
            for (i = 1; i < dotnum; i++)
            {
                dot = dots.GetItem(i);
                rc.XMax = Math.Max(dot.X, rc.XMax);
                rc.XMin = Math.Min(dot.X, rc.XMin);
                rc.YMax = Math.Max(dot.Y, rc.YMax);
                rc.YMin = Math.Min(dot.Y, rc.YMin);
            }
            return rc;
        }
        #endregion

        #region 坐标转换
        /// <summary>
        /// 坐标转换，将二维点转换为三维点
        /// </summary>
        /// <param name="dot">二维点</param>
        /// <param name="dot3d">转换焦后的三维点对象指针</param>
        /// <returns>true:转换成功，false:转换失败</returns>
        public static bool Convert2DTo3D(MapGIS.GeoObjects.Geometry.Dot dot, ref MapGIS.GeoObjects.Geometry.Dot3D dot3d)
        {
            // The source is required; a null target is allocated here and returned through ref.
            if (dot == null)
            {
                return false;
            }
            if (dot3d == null)
            {
                dot3d = new MapGIS.GeoObjects.Geometry.Dot3D();
            }
            dot3d.X = dot.X;
            dot3d.Y = dot.Y;
            // Z is always set to 0, so the resulting 3D point lies on the zero plane.
            dot3d.Z = 0;
            return true;
        }
        /// <summary>
        /// 坐标转换，将二维集合类转换为三维集合类
        /// </summary>
        /// <param name="dots">二维集合类</param>
        /// <param name="dots3d">转换焦后的三维集合类对象指针</param>
        /// <returns>true:转换成功，false:转换失败</returns>
        public static bool Convert2DTo3D(MapGIS.GeoObjects.Geometry.Dots dots, ref MapGIS.GeoObjects.Geometry.Dots3D dots3d)
        {
            if (dots == null)
            {
                return false;
            }
            // A supplied target collection is appended to, not cleared, so existing points remain
            // in front of the converted ones.
            if (dots3d == null)
            {
                dots3d = new MapGIS.GeoObjects.Geometry.Dots3D();
            }
            int count = dots.Count;
            for (int i = 0; i < count; i++)
            {
                MapGIS.GeoObjects.Geometry.Dot3D dot3dItem = new MapGIS.GeoObjects.Geometry.Dot3D();
                MapGIS.GeoObjects.Geometry.Dot dotItem = dots.GetItem(i);
                // On the first point that fails to convert, false is returned and the points
                // already appended stay in dots3d.
                if (!Convert2DTo3D(dotItem, ref dot3dItem))
                {
                    return false;
                }
                dots3d.Append(dot3dItem);
            }
            return true;
        }
        /// <summary>
        /// 坐标转换，将二维集合类数组转换为三维集合类数组
        /// </summary>
        /// <param name="lstDots">二维集合类数组</param>
        /// <param name="lstDots3d">转换焦后的三维集合类数组对象指针</param>
        /// <returns>true:转换成功，false:转换失败</returns>
        public static bool Convert2DTo3D(MapGIS.GeoObjects.Geometry.Dots[] lstDots, ref MapGIS.GeoObjects.Geometry.Dots3D[] lstDots3d)
        {
            if (lstDots == null)
            {
                return false;
            }
            int count = lstDots.Length;
            // The target array is allocated only when null; a supplied array must have at least
            // lstDots.Length slots, and each slot gets a new Dots3D.
            if (lstDots3d == null)
            {
                lstDots3d = new MapGIS.GeoObjects.Geometry.Dots3D[count];
            }
            for (int i = 0; i < count; i++)
            {
                lstDots3d[i] = new MapGIS.GeoObjects.Geometry.Dots3D();
                MapGIS.GeoObjects.Geometry.Dots dotsItem = lstDots[i];
                if (!Convert2DTo3D(dotsItem, ref lstDots3d[i]))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 坐标转换，将三维点转换为二维点
        /// </summary>
        /// <param name="dot3d">3维点</param>
        /// <param name="dot">转换焦后的二维点对象指针</param>
        /// <returns>true:转换成功，false:转换失败</returns>
        public static bool Convert3DTo2D(MapGIS.GeoObjects.Geometry.Dot3D dot3d, ref MapGIS.GeoObjects.Geometry.Dot dot)
        {
            if (dot3d == null)
            {
                return false;
            }
            // X and Y are copied and Z is dropped; a null target is allocated and returned through
            // ref.
            if (dot == null)
            {
                dot = new MapGIS.GeoObjects.Geometry.Dot();
            }
            dot.X = dot3d.X;
            dot.Y = dot3d.Y;
            return true;
        }
        /// <summary>
        /// 坐标转换，将三维集合类转换为二维集合类
        /// </summary>
        /// <param name="dots3d">3维集合类</param>
        /// <param name="dots">转换焦后的二维集合类对象指针</param>
        /// <returns>true:转换成功，false:转换失败</returns>
        public static bool Convert3DTo2D(MapGIS.GeoObjects.Geometry.Dots3D dots3d, ref MapGIS.GeoObjects.Geometry.Dots dots)
        {
            if (dots3d == null)
            {
                return false;
            }
            // As in the 2D-to-3D direction, a supplied collection is appended to rather than
            // cleared.
            if (dots == null)
            {
                dots = new MapGIS.GeoObjects.Geometry.Dots();
            }
            int count = dots3d.Count;
            for (int i = 0; i < count; i++)
            {
                MapGIS.GeoObjects.Geometry.Dot dotItem = new MapGIS.GeoObjects.Geometry.Dot();
                MapGIS.GeoObjects.Geometry.Dot3D dot3dItem = dots3d.GetItem(i);
                if (!Convert3DTo2D(dot3dItem, ref dotItem))
                {
                    return false;
                }
                dots.Append(dotItem);
            }
            return true;
        }
        /// <summary>
        /// 坐标转换，将三维集合类数组转换为二维集合类数组
        /// </summary>
        /// <param name="lstDots3d">3维集合类数组</param>
        /// <param name="lstDots">转换焦后的二维集合类数组对象指针</param>
        /// <returns>true:转换成功，false:转换失败</returns>
        public static bool Convert3DTo2D(MapGIS.GeoObjects.Geometry.Dots3D[] lstDots3d, ref MapGIS.GeoObjects.Geometry.Dots[] lstDots)
        {
            if (lstDots3d == null)
            {
                return false;
            }
            int count = lstDots3d.Length;
            // Unlike the 2D-to-3D array overload, a new array is always created here, so whatever
            // array the caller passed is replaced.
            lstDots = new MapGIS.GeoObjects.Geometry.Dots[count];
            for (int i = 0; i < count; i++)
            {
                lstDots[i] = new MapGIS.GeoObjects.Geometry.Dots();
                MapGIS.GeoObjects.Geometry.Dots3D dots3dItem = lstDots3d[i];
                // Failure at any ring returns false, and the rings converted so far remain in the
                // new array.
                if (!Convert3DTo2D(dots3dItem, ref lstDots[i]))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 求点点长度

        /// <summary>
        /// 比较两个点是否相等
        /// </summary>
        /// <param name="dot1">点1的地址</param>
        /// <param name="dot2">点2的地址</param>
        /// <param name="dEsp">距离相比较的容差长度(米)</param>
        /// <returns>true:相等，false:不等</returns>
        public static bool IsDotEquel(MapGIS.GeoObjects.Geometry.Dot dot1, MapGIS.GeoObjects.Geometry.Dot dot2, double dEsp = 0.0001)
        {
            // Null on either side means not equal.
            if (dot1 == null || dot2 == null)
            {
                return false;
            }
            // The test is per axis, a square rather than a circle: (0, 0) and (0.0001, 0.0001) are
            // equal with dEsp 0.0001 although their distance is about 0.000141.
            if (Math.Abs(dot1.X - dot2.X) <= dEsp)
            {
                if (Math.Abs(dot1.Y - dot2.Y) <= dEsp)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 判断指定线是否闭合
        /// </summary>
        /// <param name="varLin">弧对象</param>
        /// <param name="dEsp">判断闭合的容差长度(米)</param>
        /// <returns>true:闭合，false:不闭合</returns>
        public static bool IsLinClose(MapGIS.GeoObjects.Geometry.GeoVarLine varLin, double dEsp = 0.0001)
        {
            // Closure compares the first vertex with the vertex at DotNum - 1 using the per-axis
            // tolerance of IsDotEquel.
            if (varLin == null)
            {
                return false;
            }
            MapGIS.GeoObjects.Geometry.Dots dots = varLin.Get2Dots();
            if (dots == null)
            {
                return false;
            }
            return IsDotEquel(dots.GetItem(0), dots.GetItem(varLin.DotNum - 1), dEsp);
        }
        /// <summary>
        /// 求2点间的距离
        /// </summary>
        /// <param name="dot1">点1的地址</param>
        /// <param name="dot2">点2的地址</param>
        /// <returns>2个点之间距离(米)</returns>
        public static double DistanceOf2Pnt(MapGIS.GeoObjects.Geometry.Dot dot1, MapGIS.GeoObjects.Geometry.Dot dot2)
        {
            // -1 signals a null input, since a real distance is never negative.
            if (dot1 == null || dot2 == null)
            {
                return -1;
            }
            return MapGIS.GeoMap.EditUtility.GisMath.DistanceOf2Pnt(dot1.X, dot1.Y, dot2.X, dot2.Y);
        }
        /// <summary>
        /// 求点到线段的距离
        /// </summary>
        /// <param name="dot">点的地址</param>
        /// <param name="dotSegBegin">线段的起点</param>
        /// <param name="dotSegEnd">线段的终点</param>
        /// <returns>点到线段上的距离(米)</returns>
        public static double DistancePnt2Segment(MapGIS.GeoObjects.Geometry.Dot dot, MapGIS.GeoObjects.Geometry.Dot dotSegBegin,
            MapGIS.GeoObjects.Geometry.Dot dotSegEnd)
        {
            // -1 for any null point; otherwise the result is the shortest distance from the point
            // to the segment.
            if (dot == null || dotSegBegin == null || dotSegEnd == null)
            {
                return -1;
            }
            MapGIS.GeoObjects.Geometry.Dot dotTemp = new MapGIS.GeoObjects.Geometry.Dot();
            double dRet = -1;
            // The foot of the perpendicular is taken on the segment's infinite line, then kept
            // only if it lies inside the segment's bounding box; otherwise the nearer endpoint
            // decides. Example: segment (0, 0)-(10, 0) and point (5, 3) give foot (5, 0) and
            // distance 3; point (12, 3) has foot (12, 0) outside, so the result is min(12.37,
            // 3.61) = 3.61.
            if (GetAVectDot(dotSegBegin, dotSegEnd, dot, ref dotTemp) > 0)
            {
                if (dotTemp.X <= Math.Max(dotSegBegin.X, dotSegEnd.X) && dotTemp.X >= Math.Min(dotSegBegin.X, dotSegEnd.X)
                   && dotTemp.Y <= Math.Max(dotSegBegin.Y, dotSegEnd.Y) && dotTemp.Y >= Math.Min(dotSegBegin.Y, dotSegEnd.Y))
                {
                    return DistanceOf2Pnt(dot, dotTemp);
                }
            }
            // Also reached when the segment's two ends coincide, because the foot calculation then
            // fails and both endpoint distances are equal.
            return Math.Min(DistanceOf2Pnt(dot, dotSegBegin), DistanceOf2Pnt(dot, dotSegEnd));
        }
        /// <summary>
        /// 求点到线的距离
        /// </summary>
        /// <param name="dot">点的地址</param>
        /// <param name="dotsLin">线的点集</param>
        /// <returns>点到线的距离</returns>
        public static double DistancePnt2Lin(MapGIS.GeoObjects.Geometry.Dot dot, MapGIS.GeoObjects.Geometry.Dots dotsLin)
        {
            // -1 for null input; with fewer than two vertices the loop never runs and -1 is
            // returned as well.
            if (dot == null || dotsLin == null)
            {
                return -1;
            }
            double dRet = 0;
            double dTemp = -1;
            MapGIS.GeoObjects.Geometry.Dot dotSegBegin = null;
            MapGIS.GeoObjects.Geometry.Dot dotSegEnd = null;
            int iDotCount = dotsLin.Count;
            // Each segment reuses the previous end as its start, and the result is the smallest
            // point-to-segment distance over the whole polyline; segments with a null vertex are
            // skipped.
            for (int i = 1; i < iDotCount; i++)
            {
                dotSegBegin = (i == 1) ? dotsLin.GetItem(0) : dotSegEnd;
                dotSegEnd = dotsLin.GetItem(i);
                if (dotSegBegin == null || dotSegEnd == null)
                {
                    continue;
                }
                dRet = DistancePnt2Segment(dot, dotSegBegin, dotSegEnd);
                dTemp = (i == 1) ? dRet : Math.Min(dTemp, dRet);
            }
            return dTemp;
        }
        /// <summary>
        /// 判断点是否在矩形内
        /// </summary>
        /// <param name="dot">点的地址</param>
        /// <param name="rc">矩形的地址</param>
        /// <param name="dEsp">判断点在面内的容差长度(米)</param>
        /// <returns>true:在矩形内，false:不在矩形内</returns>
        public static bool IsDotInRect(MapGIS.GeoObjects.Geometry.Dot dot, MapGIS.GeoObjects.Geometry.Rect rc, double dEsp)
        {
            // The lower edges are inclusive and the upper edges exclusive, each widened by dEsp.
            // Example: XMin 0, XMax 10, dEsp 0.5: x = -0.5 passes, x = 10.49 passes, x = 10.5
            // fails. Null inputs are not checked.
            if (dot.X - rc.XMin >= -1 * dEsp && dot.X - rc.XMax < dEsp && dot.Y - rc.YMin >= -1 * dEsp && dot.Y - rc.YMax < dEsp)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断线段A是否是线段B的一部分
        /// </summary>
        /// <param name="dotsA">线段A的地址</param>
        /// <param name="dotsB">线段B的地址</param>
        /// <param name="dEsp">判断线段是否是一部分的容差长度(米)</param>
        /// <returns>true:是，false:否</returns>
        public static bool IsLinAIsPartOfLinB(MapGIS.GeoObjects.Geometry.Dots dotsA, MapGIS.GeoObjects.Geometry.Dots dotsB, double dEsp)
        {
            // Null input gives false; a line A with fewer than two vertices passes, because no
            // segment is tested.
            if (dotsA == null || dotsB == null)
            {
                return false;
            }
            int i = 0;
            int dotCount = dotsA.Count;
            MapGIS.GeoObjects.Geometry.Dot dotSegBegin = null;
            MapGIS.GeoObjects.Geometry.Dot dotSegEnd = null;
            double dTemp = -1;
            MapGIS.GeoObjects.Geometry.Dots dots = new MapGIS.GeoObjects.Geometry.Dots();//存放新插入点数据
            // For each segment of A, its start vertex and its midpoint must both lie within dEsp
            // of line B; the last vertex of A is covered only through the final midpoint.
            for (i = 0; i < dotCount - 1; i++)
            {
                dotSegBegin = dotsA.GetItem(i);
                if (dotSegEnd == null)
                {
                    dotSegBegin = dotsA.GetItem(i);
                    dotSegEnd = dotsA.GetItem(i + 1);
                }
                else
                {
                    dotSegBegin = dotSegEnd;
                    dotSegEnd = dotsA.GetItem(i + 1);
                }
                // The midpoint test catches a segment whose start lies on B but which then leaves
                // B between vertices.
                if (DistancePnt2Lin(dotSegBegin, dotsB) > dEsp || DistancePnt2Lin(new MapGIS.GeoObjects.Geometry.Dot((dotSegBegin.X + dotSegEnd.X) * 0.5, (dotSegBegin.Y + dotSegEnd.Y) * 0.5), dotsB) > dEsp)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 求两线段交点
        /// <summary>
        /// 确认线是否经过面
        /// </summary>
        /// <param name="dotsLin">线地址</param>
        /// <param name="dotsReg">面地址</param>
        /// <param name="dEsp">判断点在面内的容差长度(米)</param>
        /// <returns>1:线经过面，0:线没经过面，-1:数据错误</returns>
        public static short IsLinTouchOrInterReg(MapGIS.GeoObjects.Geometry.Dots dotsLin, MapGIS.GeoObjects.Geometry.Dots dotsReg, double dEsp)
        {
            // Null input returns 0. The region ring is tested as given, so its closing edge is
            // examined only if the last vertex repeats the first.
            if (dotsLin == null || dotsReg == null)
            {
                return 0;
            }
            int lindotNum = dotsLin.Count;
            int regdotNum = dotsReg.Count;
            MapGIS.GeoObjects.Geometry.Dot dotLinStart = dotsLin.GetItem(0);
            MapGIS.GeoObjects.Geometry.Dot dotLinEnd = dotsLin.GetItem(lindotNum - 1);
            MapGIS.GeoObjects.Geometry.Dots[] lReg = new MapGIS.GeoObjects.Geometry.Dots[1];
            // The ring is cloned into a one-ring array because the native point-in-region test
            // takes an array of rings.
            lReg[0] = dotsReg.Clone();
            // An endpoint inside, on an edge or on a vertex of the region is enough; codes 1 to 3
            // all count.
            if (IsDotInReg(dotLinStart, lReg, 0) >= 1 || IsDotInReg(dotLinEnd, lReg, 0) >= 1)
            {
                return 1;
            }
            int i = 0;
            int j = 0;
            MapGIS.GeoObjects.Geometry.Dot dotStart0 = null;
            MapGIS.GeoObjects.Geometry.Dot dotEnd0 = null;
            MapGIS.GeoObjects.Geometry.Dot dotStart1 = null;
            MapGIS.GeoObjects.Geometry.Dot dotEnd1 = null;
            MapGIS.GeoObjects.Geometry.Dot dotInter = null;
            MapGIS.GeoObjects.Geometry.Rect rc = new MapGIS.GeoObjects.Geometry.Rect();
            short iRet = 0;
            long lInterNum = 0;
            rc = CalDotsRect(dotsReg);
            for (i = 0; i < lindotNum - 1; i++)
            {
                dotStart0 = dotsLin.GetItem(i);
                dotEnd0 = dotsLin.GetItem(i + 1);
                // Every line segment is tested against every region edge, so the cost is the
                // product of the two vertex counts.
                for (j = 0; j < regdotNum - 1; j++)
                {
                    dotStart1 = dotsReg.GetItem(j);
                    dotEnd1 = dotsReg.GetItem(j + 1);
                    iRet = GetIntDotOf2Segment(dotStart0, dotEnd0, dotStart1, dotEnd1, dEsp, ref dotInter);
                    // Both a tolerance-checked crossing (1) and a collinear overlap (-1) count as
                    // touching the region.
                    if (iRet == -1 || iRet == 1)
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// 确认线是否经过面
        /// </summary>
        /// <param name="dotsLin">线地址</param>
        /// <param name="dotsReg">面地址</param>
        /// <param name="dEsp">判断点在面内的容差长度(米)</param>
        /// <param name="dotInter">交点</param>
        /// <returns>1:线经过面，0:线没经过面，-1:数据错误</returns>
        public static short IsLinTouchOrInterReg(MapGIS.GeoObjects.Geometry.Dots dotsLin, MapGIS.GeoObjects.Geometry.Dots dotsReg, double dEsp, ref MapGIS.GeoObjects.Geometry.Dot dotInter)
        {
            // Unlike the overload without dotInter, the endpoint containment test is not applied
            // here; only edge crossings and overlaps are detected.
            if (dotsLin == null || dotsReg == null)
            {
                return 0;
            }
            int lindotNum = dotsLin.Count;
            int regdotNum = dotsReg.Count;
            MapGIS.GeoObjects.Geometry.Dot dotLinStart = dotsLin.GetItem(0);
            MapGIS.GeoObjects.Geometry.Dot dotLinEnd = dotsLin.GetItem(lindotNum - 1);
            MapGIS.GeoObjects.Geometry.Dots[] lReg = new MapGIS.GeoObjects.Geometry.Dots[1];
            lReg[0] = dotsReg.Clone();
            int i = 0;
            int j = 0;
            MapGIS.GeoObjects.Geometry.Dot dotStart0 = null;
            MapGIS.GeoObjects.Geometry.Dot dotEnd0 = null;
            MapGIS.GeoObjects.Geometry.Dot dotStart1 = null;
            MapGIS.GeoObjects.Geometry.Dot dotEnd1 = null;
            MapGIS.GeoObjects.Geometry.Dot dotInterTemp = null;
            MapGIS.GeoObjects.Geometry.Rect rc = new MapGIS.GeoObjects.Geometry.Rect();
            short iRet = 0;
            long lInterNum = 0;
            rc = CalDotsRect(dotsReg);
            for (i = 0; i < lindotNum - 1; i++)
            {
                dotStart0 = dotsLin.GetItem(i);
                dotEnd0 = dotsLin.GetItem(i + 1);
                for (j = 0; j < regdotNum - 1; j++)
                {
                    dotStart1 = dotsReg.GetItem(j);
                    dotEnd1 = dotsReg.GetItem(j + 1);
                    iRet = GetIntDotOf2Segment(dotStart0, dotEnd0, dotStart1, dotEnd1, dEsp, ref dotInterTemp);
                    if (iRet == -1 || iRet == 1)
                    {
                        // dotInter is written only when a crossing or overlap is found; otherwise
                        // the caller's value is left untouched.
                        dotInter = dotInterTemp;
                        return 1;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// 确认线是否经过面
        /// </summary>
        /// <param name="dotsLin">线地址</param>
        /// <param name="dotsReg">面集地址</param>
        /// <param name="dEsp">判断点在面内的容差长度(米)</param>
        /// <returns>1:线经过面，0:线没经过面，-1:数据错误</returns>
        public static short IsLinTouchOrInterReg(MapGIS.GeoObjects.Geometry.Dots dotsLin, MapGIS.GeoObjects.Geometry.Dots[] dotsReg, double dEsp)
        {
            // Null input or a null first ring returns 0.
            if (dotsLin == null || dotsReg == null)
            {
                return 0;
            }
            MapGIS.GeoObjects.Geometry.Dots dotsRegtemp = dotsReg[0];
            if (dotsRegtemp == null)
            {
                return 0;
            }
            // If the first ring is touched the answer is 1 immediately; a single-ring array that
            // is not touched gives 0.
            if (IsLinTouchOrInterReg(dotsLin, dotsRegtemp, dEsp) > 0)
            {
                return 1;
            }
            else
            {
                if (dotsReg.Length == 1)
                {
                    return 0;
                }
            }
            int regnum = dotsReg.Length;
            // When the first ring is not touched, every remaining ring must be touched for a 1;
            // any one untouched ring gives 0.
            for (int i = 1; i < regnum; i++)
            {
                dotsRegtemp = dotsReg[i];
                if (IsLinTouchOrInterReg(dotsLin, dotsRegtemp, dEsp) <= 0)
                {
                    return 0;
                }
            }
            return 1;
        }
        /// <summary>
        /// 计算线段的斜率及截距参数
        /// </summary>
        /// <param name="ddDot0">线上的点0</param>
        /// <param name="ddDot1">线上的点1</param>
        /// <param name="segm">参与两条线交点计算的参数类</param>
        /// <returns>1：成功，other：失败</returns>
        public static long CalASegmentParam(MapGIS.GeoObjects.Geometry.Dot ddDot0, MapGIS.GeoObjects.Geometry.Dot ddDot1, ref SEGMENT_PARAM segm)
        {
            // Null points or identical points give 0 because they define no line.
            if (ddDot0 == null || ddDot1 == null)
            {
                return 0;
            }
            double dTemp1 = 0;
            double dTemp2 = 0;
            double dTemp3 = 0;
            double dTemp4 = 0;
            if ((ddDot0.X == ddDot1.X) && (ddDot0.Y == ddDot1.Y))//是一个点返回错误
                return 0;
            dTemp1 = ddDot0.X;
            dTemp2 = ddDot1.X - ddDot0.X;
            dTemp3 = ddDot0.Y;
            dTemp4 = ddDot1.Y - ddDot0.Y;
            // A non-vertical line is stored as y = dK * x + dB. Example: (0, 1) and (2, 5) give dK
            // = 4 / 2 = 2 and dB = 1 - (4 * 0) / 2 = 1.
            if (dTemp2 != 0)
            {//该线不垂直
                segm.dK = dTemp4 / dTemp2;
                segm.dB = dTemp3 - ((dTemp4 * dTemp1) / dTemp2);
                segm.bVert = false;
                return 1;
            }

            //该线垂直
            segm.bVert = true;
            segm.dB = ddDot0.X;
            segm.dK = 100.0;//给个无穷大，以区分垂直情况

            return 1;
        }
        /// <summary>
        /// 计算2个交点的坐标
        /// </summary>
        /// <param name="Segm0">参与两条线交点计算的参数</param>
        /// <param name="Segm1">参与两条线交点计算的参数</param>
        /// <param name="ddpInterSect">两条线的交点</param>
        /// <returns>1：成功，other：失败</returns>
        public static short CalTwoSegmentIntersection_FromParam(SEGMENT_PARAM Segm0, SEGMENT_PARAM Segm1, ref MapGIS.GeoObjects.Geometry.Dot ddpInterSect)
        {
            // The result is for the two infinite lines; callers check separately whether the point
            // lies on the segments.
            bool iTrue = true;
            // A null output is allocated here so the coordinates below always have somewhere to
            // go.
            if (ddpInterSect == null)
            {
                ddpInterSect = new MapGIS.GeoObjects.Geometry.Dot();
            }
            if (Segm0.bVert == false && Segm1.bVert == false)
            {
                // Equal slopes mean parallel lines: a different intercept gives 0 (no crossing),
                // the same intercept gives -2 (same line).
                if (Segm0.dK == Segm1.dK)
                {
                    if (Segm0.dB != Segm1.dB)
                    {
                        return 0;
                    }
                    return -2;
                }
                // Solves k0 x + b0 = k1 x + b1. Example: y = 2x + 1 and y = -x + 4 give x = (1 -
                // 4) / (-1 - 2) = 1 and y = (-1 * 1 - 2 * 4) / (-3) = 3.
                ddpInterSect.X = (Segm0.dB - Segm1.dB) / (Segm1.dK - Segm0.dK);
                ddpInterSect.Y = (Segm1.dK * Segm0.dB - Segm0.dK * Segm1.dB) / (Segm1.dK - Segm0.dK);
                return 1;
            }
            // One vertical line fixes x at its dB, and the other line's equation gives y.
            if (Segm0.bVert == false && Segm1.bVert == iTrue)
            {
                ddpInterSect.X = Segm1.dB;
                ddpInterSect.Y = Segm0.dK * ddpInterSect.X + Segm0.dB;
                return 1;
            }
            if (Segm0.bVert == iTrue && Segm1.bVert == false)
            {
                ddpInterSect.X = Segm0.dB;
                ddpInterSect.Y = Segm1.dK * ddpInterSect.X + Segm1.dB;
                return 1;
            }
            // Two vertical lines are parallel: different x gives 0, the same x gives -2.
            if (Segm0.bVert == iTrue && Segm1.bVert == iTrue)
            {
                if (Segm0.dB != Segm1.dB)
                {
                    return 0;
                }
                return -2;
            }
            return -3;
        }
        /// <summary>
        /// 求2条线交点的坐标
        /// </summary>
        /// <param name="dot1">线1上的节点1</param>
        /// <param name="dot2">线1上的节点2</param>
        /// <param name="dot3">线2上的节点1</param>
        /// <param name="dot4">线2上的节点2</param>
        /// <param name="dEsp">线经过面计算容差</param>
        /// <param name="ddpInterSect">参与两条线交点计算的参数</param>
        /// <returns>-4: 错误参数，-3:计算交点坐标失败，-2:两线段重叠且有交点，-1:两线段重叠无交点，0:线段不存在交点，1：线段存在交点</returns>
        public static short GetIntDotOf2Segment(MapGIS.GeoObjects.Geometry.Dot dot1,
                                                MapGIS.GeoObjects.Geometry.Dot dot2,
                                                MapGIS.GeoObjects.Geometry.Dot dot3,
                                                MapGIS.GeoObjects.Geometry.Dot dot4, double dEsp, ref MapGIS.GeoObjects.Geometry.Dot ddpInterSect)
        {
            // Null points return 0.
            if (dot1 == null || dot2 == null || dot3 == null || dot4 == null)
            {
                return 0;
            }
            SEGMENT_PARAM segm0;
            SEGMENT_PARAM segm1;
            segm0 = new SEGMENT_PARAM();
            segm1 = new SEGMENT_PARAM();
            // A segment whose two ends coincide gives 0 here.
            if (CalASegmentParam(dot1, dot2, ref segm0) <= 0)
            {
                return 0; //错误参数
            }
            if (CalASegmentParam(dot3, dot4, ref segm1) <= 0)
            {
                return 0; //错误参数
            }
            short sRet = CalTwoSegmentIntersection_FromParam(segm0, segm1, ref ddpInterSect);
            // A crossing of the infinite lines counts only when the point is within dEsp of both
            // segments. Example: (0, 0)-(4, 4) and (0, 4)-(4, 0) cross at (2, 2), giving 1; (0,
            // 0)-(1, 1) against (3, 0)-(3, 5) meet at (3, 3), about 2.83 from the first segment,
            // giving 0.
            if (sRet > 0)
            {
                if (DistancePnt2Segment(ddpInterSect, dot1, dot2) <= dEsp && DistancePnt2Segment(ddpInterSect, dot3, dot4) <= dEsp)
                {//在容差内
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else if (-2 == sRet)
            {//重叠部分
                // For collinear segments, 1 is returned when either end of the second segment lies
                // within dEsp of the first; otherwise -1 reports that they lie on the same line
                // without touching.
                if (DistancePnt2Segment(dot3, dot1, dot2) <= dEsp || DistancePnt2Segment(dot4, dot1, dot2) <= dEsp)
                {//在容差内
                    return 1;
                }
                return -1;
            }
            return 0;
        }
        #endregion

        #region 求点到线的垂足坐标(已修改错误，坐标为绝对未经过缩放)
        /// <summary>
        /// 求点到线的垂足点坐标
        /// </summary>
        /// <param name="dot0">线上的点,起点</param>
        /// <param name="dot1">线上的点,终点</param>
        /// <param name="dot2">点的坐标地址</param>
        /// <param name="dot3">垂足点的地址</param>
        /// <returns>1：成功，other：失败</returns>
        public static short GetAVectDot(MapGIS.GeoObjects.Geometry.Dot dot0,
                                                MapGIS.GeoObjects.Geometry.Dot dot1,
                                                MapGIS.GeoObjects.Geometry.Dot dot2, ref MapGIS.GeoObjects.Geometry.Dot dot3)
        {
            // Null points return 0; dot3 receives the foot and is allocated by the intersection
            // routine when null.
            if (dot1 == null || dot2 == null || dot0 == null)
            {
                return 0;
            }
            SEGMENT_PARAM segm0;
            SEGMENT_PARAM segm1;
            segm0 = new SEGMENT_PARAM();
            segm1 = new SEGMENT_PARAM();
            if (CalASegmentParam(dot0, dot1, ref segm0) <= 0)
            {
                return 0; //错误参数
            }
            // A horizontal line (dK 0) gets a vertical perpendicular x = dot2.X.
            if (segm0.dK == 0)
            {
                segm1.dK = 0;
                segm1.dB = dot2.X;
                segm1.bVert = true;
            }
            else
            {
                // A sloped line gets slope -1 / dK through dot2. Example: line (0, 0)-(2, 2) has
                // dK 1, dB 0; for dot2 (0, 2) the perpendicular is y = -x + 2 and the foot is (1,
                // 1).
                if (segm0.bVert == false)
                {
                    segm1.dK = -1 / segm0.dK;
                    segm1.dB = dot2.Y - segm1.dK * dot2.X;
                    segm1.bVert = false;
                }
                else
                {
                    // A vertical line gets a horizontal perpendicular y = dot2.Y, so the foot is
                    // (line x, dot2.Y).
                    segm1.dK = 0;
                    segm1.dB = dot2.Y;
                    segm1.bVert = false;
                }
            }
            // The foot lies on the infinite line and can fall beyond the segment's ends;
            // DistancePnt2Segment checks that itself.
            return CalTwoSegmentIntersection_FromParam(segm0, segm1, ref dot3);
        }
        #endregion

        #region 判断点是否在线上指定点附近
        /// <summary>
        /// 判断点是否在线上指定点附近
        /// </summary>
        /// <param name="dot1">线上的点,起点</param>
        /// <param name="dot2">线上的点,终点</param>
        /// <param name="dot3">点的坐标地址</param>
        /// <param name="lMid">线上的位置1起点，2终点</param>
        /// <param name="dEsp">点到线上指定点的容差长度(米)</param>
        /// <returns>true:在点附近，false:不在点附近</returns>
        public static bool IsDotAtLin0(MapGIS.GeoObjects.Geometry.Dot dot1,
                                                MapGIS.GeoObjects.Geometry.Dot dot2,
                                                MapGIS.GeoObjects.Geometry.Dot dot3, ref short lMid, double dEsp = 0.000001)
        {
            // Null points return false and leave lMid unchanged; otherwise lMid is first reset to
            // -1.
            if (dot1 == null || dot2 == null || dot3 == null)
            {
                return false;
            }
            lMid = -1;
            double dDistanceMin = DistancePnt2Segment(dot3, dot1, dot2);
            // The distance must be strictly below dEsp. lMid becomes 0 when the segment is shorter
            // than the distance from dot1 to dot3, otherwise 1. Example with dEsp 2 on (0, 0)-(10,
            // 0): dot3 (11, 0) is 1 away and 10 < 11, so lMid is 0; dot3 (5, 0) gives lMid 1.
            if (dDistanceMin < dEsp)
            {
                if (GisMath.DistanceOf2Pnt(dot1.X, dot1.Y, dot2.X, dot2.Y) < GisMath.DistanceOf2Pnt(dot1.X, dot1.Y, dot3.X, dot3.Y))
                {
                    lMid = 0;
                }
                else
                {
                    lMid = 1;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 点到线的垂足点和垂直距离
        /// </summary>
        /// <param name="lxy">线的坐标</param>
        /// <param name="dot">点坐标地址</param>
        /// <param name="VerDot">垂足点坐标地址</param>
        /// <param name="dVerDis">垂足距离</param>
        /// <param name="NearDot">垂足点附近的线上的点坐标地址</param>
        /// <param name="dNearDis">附近点距离</param>
        /// <param name="dSearchDis">搜索的限定距离</param>
        /// <returns>1：成功，other：失败</returns>
        public static bool CalculVerticalDotofMinDis(MapGIS.GeoObjects.Geometry.Dots lxy, MapGIS.GeoObjects.Geometry.Dot dot,
            ref MapGIS.GeoObjects.Geometry.Dot VerDot, ref double dVerDis, ref MapGIS.GeoObjects.Geometry.Dot NearDot, ref  double dNearDis, double dSearchDis = 1)
        {
            // VerDot and NearDot must be supplied by the caller; they are overwritten, never
            // allocated, and null returns false.
            if (lxy == null || dot == null || VerDot == null || NearDot == null)
            {
                return false;
            }
            long iNum = lxy.Count;
            MapGIS.GeoObjects.Geometry.Dot pt = new MapGIS.GeoObjects.Geometry.Dot();
            MapGIS.GeoObjects.Geometry.Dot pt1 = new MapGIS.GeoObjects.Geometry.Dot();
            short iRet = -1;
            MapGIS.GeoObjects.Geometry.Dot pt0 = new MapGIS.GeoObjects.Geometry.Dot();
            bool bFound = false;
            double dis0 = 0;
            double dis1 = 0;
            double dis2 = 0;
            // Both running minima start at dSearchDis + 1, so only candidates closer than that are
            // recorded; with the default 1, anything 2 or more away is ignored.
            double dtemp = dSearchDis + 1;
            double dNearT = dSearchDis + 1;
            // The outputs are reset first: both points to (0, 0) and both distances to -1, the
            // values left when nothing qualifies.
            VerDot.X = 0;
            VerDot.Y = 0;
            NearDot.X = 0;
            NearDot.Y = 0;
            dVerDis = -1;
            dNearDis = -1;
            for (long i = 0; i < iNum - 1; i++)
            {
                pt = lxy.GetItem((int)i);
                pt1 = lxy.GetItem((int)(i + 1));
                dis0 = DistancePnt2Segment(dot, pt, pt1);
                iRet = GetAVectDot(pt, pt1, dot, ref pt0);
                // dVerDis is the distance to the segment, clamped to its ends, and VerDot is the
                // foot on the segment's infinite line; a segment whose ends coincide is skipped
                // here.
                if (iRet > 0 && dis0 < dtemp)
                {
                    dtemp = dis0;
                    dVerDis = dis0;
                    VerDot.X = pt0.X;
                    VerDot.Y = pt0.Y;
                    bFound = true;
                }
                dis1 = GisMath.DistanceOf2Pnt(pt.X, pt.Y, dot.X, dot.Y);
                dis2 = GisMath.DistanceOf2Pnt(pt1.X, pt1.Y, dot.X, dot.Y);
                // The nearest vertex is tracked separately: each segment offers its start and, if
                // closer than the start, its end.
                if (dis1 < dNearT)
                {
                    NearDot.X = pt.X;
                    NearDot.Y = pt.Y;
                    dNearT = dis1;
                    dNearDis = dis1;
                }
                if (dis2 < dis1 && dis2 < dNearT)
                {
                    NearDot.X = pt1.X;
                    NearDot.Y = pt1.Y;
                    dNearT = dis2;
                    dNearDis = dis2;
                }
            }
            // True only when a perpendicular foot was recorded; the nearest-vertex outputs may be
            // filled even when this returns false.
            if (bFound == false)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 点在面中
        /// <summary>
        /// 判断点是否在多边形内
        /// </summary>
        /// <param name="dot">点的地址</param>
        /// <param name="dots">多边形地址</param>
        /// <param name="dEsp">判断点与点之间相等的判定阀值（米）</param>
        /// <param name="flg"> 0 直接用射线,射线穿过点时,向前微移此射线.保证射线不重合</param>
        /// <returns>1：点在多边形内部，2：点在多边形边上，3：点在多边形某一个点上，0：点在多边形之外， -1:点多边形数据为空,已有值不合法</returns>
        public static short IsDotInReg0(MapGIS.GeoObjects.Geometry.Dot dot, MapGIS.GeoObjects.Geometry.Dots[] dots,
             double dEsp, short flg)
        {

            //实际调用方法为：BaseSpaIsDotInReg(long Anum, long[] Ppts, long[] APnum,long Pdot,short flg)

            if (dot == null || dots == null)
            {
                // -1 for null input.
                return -1;
            }
            long lAnum = 0;
            long lPnum = dots.Length;
            long[] APnum = new long[dots.Length];
            long j = 0;
            int i = 0;
            long lIndex = 0;
            long lTotalPoint = 0;
            short sRet = 0;
            // Rings are flattened for the native call: APnum holds each ring's point count and the
            // handles sit back to back. Example: rings of 5 and 4 points give APnum {5, 4} and 9
            // handles.
            for (i = 0; i < lPnum; i++)
            {
                APnum[i] = dots[i].Count;
                lTotalPoint += dots[i].Count;
            }
            //查套合节点
            IntPtr[] APpts = new IntPtr[lTotalPoint];
            MapGIS.GeoObjects.Geometry.Dot[] ddTemp = new MapGIS.GeoObjects.Geometry.Dot[lTotalPoint];

            for (i = 0; i < lPnum; i++)
            {
                lAnum = APnum[i];
                for (j = 0; j < lAnum; j++)
                {
                    // Each vertex is copied into a new Dot so the native call gets handles owned
                    // here, and the copies stay alive until after the call.
                    ddTemp[lIndex] = new MapGIS.GeoObjects.Geometry.Dot();
                    ddTemp[lIndex].X = dots[i].GetItem((int)j).X;
                    ddTemp[lIndex].Y = dots[i].GetItem((int)j).Y;
                    APpts[lIndex] = ddTemp[lIndex].Handle;
                    lIndex++;
                }
            }
            // This native variant also takes dEsp; the copies are disposed only after it returns.
            sRet = BaseGisFun.BaseSpaIsDotInReg0(lPnum, APpts, APnum, dot.Handle, flg, dEsp);
            for (i = 0; i < lTotalPoint; i++)
            {
                if (ddTemp[i] != null)
                {
                    ddTemp[i].Dispose();
                }
            }
            return sRet;
        }
        /// <summary>
        /// 点是否被区域包含(可以是复合多边形)
        /// </summary>
        /// <param name="dot">地物的横坐标网格数(米)</param>
        /// <param name="dots">地物的纵坐标网格数(米)</param>
        /// <param name="flg">0 直接用射线求交，代射线穿过点时，退化射线向前方向平移避免射线与线段交点为边界点(0.0001)</param>
        /// <returns>1：点在多边形内部，2：点在多边形边上，3：点在多边形某一个点上，0：点在多边形之外， -1:点多边形数据为空,已有值不合法</returns>
        public static short IsDotInReg(MapGIS.GeoObjects.Geometry.Dot dot, MapGIS.GeoObjects.Geometry.Dots[] dots, short flg)
        {
            //实际调用方法为：BaseSpaIsDotInReg(long Anum, long[] Ppts, long[] APnum,long Pdot,short flg)
            if (dot == null || dots == null)
            {
                // -1 for null input; rings are flattened exactly as in IsDotInReg0.
                return -1;
            }
            long lAnum = 0;
            long lPnum = dots.Length;
            long[] APnum = new long[lPnum];
            long j = 0;
            int i = 0;
            long lIndex = 0;
            long lTotalPoint = 0;
            short sRet = 0;
            int iLength = 0;
            for (i = 0; i < lPnum; i++)
            {
                iLength = dots[i].Count;
                APnum[i] = iLength;
                lTotalPoint += iLength;
            }
            //查套合节点
            IntPtr[] APpts = new IntPtr[lTotalPoint];
            for (i = 0; i < lPnum; i++)
            {
                lAnum = APnum[i];
                MapGIS.GeoObjects.Geometry.Dots dotsItem = dots[i];
                for (j = 0; j < lAnum; j++)
                {
                    // Handles come straight from the Dot objects returned by GetItem, without
                    // copies, and no tolerance is passed.
                    MapGIS.GeoObjects.Geometry.Dot dotItem = dotsItem.GetItem((int)j);
                    APpts[lIndex] = dotItem.Handle;
                    lIndex++;
                }
            }
            sRet = BaseGisFun.BaseSpaIsDotInReg(lPnum, APpts, APnum, dot.Handle, flg);
            return sRet;
        }
        /// <summary>
        /// 点是否被区域包含(可以是复合多边形)
        /// </summary>
        /// <param name="dot">地物的横坐标网格数(米)</param>
        /// <param name="dots">地物的纵坐标网格数(米)</param>
        /// <param name="flg">0 直接用射线求交，代射线穿过点时，退化射线向前方向平移避免射线与线段交点为边界点(0.0001)</param>
        /// <returns>1：点在多边形内部，2：点在多边形边上，3：点在多边形某一个点上，0：点在多边形之外， -1:点多边形数据为空,已有值不合法</returns>
        public static short IsDotInReg(MapGIS.GeoObjects.Geometry.Dot dot, List<List<MapGIS.GeoObjects.Geometry.Dot>> dots, short flg)
        {
            //实际调用方法为：BaseSpaIsDotInReg(long Anum, long[] Ppts, long[] APnum,long Pdot,short flg)
            if (dot == null || dots == null)
            {
                // -1 for null input; this overload reads the caller's own Dot objects, so they
                // must stay alive until the native call returns.
                return -1;
            }
            long lAnum = 0;
            long lPnum = dots.Count;
            long[] APnum = new long[lPnum];
            long j = 0;
            int i = 0;
            long lIndex = 0;
            long lTotalPoint = 0;
            short sRet = 0;
            int iLength = 0;
            for (i = 0; i < lPnum; i++)
            {
                iLength = dots[i].Count;
                APnum[i] = iLength;
                lTotalPoint += iLength;
            }
            //查套合节点
            IntPtr[] APpts = new IntPtr[lTotalPoint];
            for (i = 0; i < lPnum; i++)
            {
                lAnum = APnum[i];
                List<MapGIS.GeoObjects.Geometry.Dot> dotsItem = dots[i];
                for (j = 0; j < lAnum; j++)
                {
                    MapGIS.GeoObjects.Geometry.Dot dotItem = dotsItem[(int)j];
                    APpts[lIndex] = dotItem.Handle;
                    lIndex++;
                }
            }
            sRet = BaseGisFun.BaseSpaIsDotInReg(lPnum, APpts, APnum, dot.Handle, flg);
            return sRet;
        }
        #endregion

        #region 求2矢量向量间的夹角
        /// <summary>
        /// 求2矢量向量间的夹角
        /// </summary>
        /// <param name="dot1">2矢量第一个点</param>
        /// <param name="dot2">2矢量第二个点</param>
        /// <returns>夹角(弧度)</returns>
        public static double CalAngleOf2Vec(MapGIS.GeoObjects.Geometry.Dot dot1, MapGIS.GeoObjects.Geometry.Dot dot2)
        {
            // The two dots are treated as vectors from the origin. The result is the signed angle
            // in radians, from -π to π, positive when the cross product is non-negative.
            double cross = 0;
            double doc = 0;
            double TotalAngle = 0;
            double temp1 = Math.Sqrt(dot1.X * dot1.X + dot1.Y * dot1.Y);
            double temp2 = Math.Sqrt(dot2.X * dot2.X + dot2.Y * dot2.Y);
            double denom = temp1 * temp2;
            cross = dot1.X * dot2.Y - dot1.Y * dot2.X;
            doc = dot1.X * dot2.X + dot1.Y * dot2.Y;
            // This branch, where denom is near zero and the dot product exceeds denom * 100000,
            // returns π/2 instead of dividing by the tiny denominator.
            if (Math.Abs(denom) <= 0.00001 && Math.Abs(denom * 100000) < doc)
            {
                TotalAngle = Math.Acos(0);
            }
            else
            {
                // Ratios within 1e-9 of 1 or -1 are snapped so rounding cannot push Acos outside
                // its domain and yield NaN.
                if (Math.Abs(doc / denom - 1) <= 0.000000001)
                {
                    TotalAngle = Math.Acos(1);
                }
                else if (Math.Abs(doc / denom + 1) <= 0.000000001)
                {
                    TotalAngle = Math.Acos(-1);
                }
                else
                {
                    TotalAngle = Math.Acos(doc / denom);
                }
            }
            // A negative cross product flips the sign. Example: (1, 0) to (0, 1) gives π/2; (1, 0)
            // to (0, -1) gives -π/2.
            if (cross < 0)
            {
                TotalAngle = -1 * TotalAngle;
            }
            return TotalAngle;
        }
        #endregion

        #region 求线两侧的偏离点
        #region 求线两侧的偏离点
        /// <summary>
        /// 求线两侧的偏离点
        /// </summary>
        /// <param name="dotLin0">线段的起点</param>
        /// <param name="dotLin1">线段的终点</param>
        /// <param name="dotLSk">左侧偏离点</param>
        /// <param name="dotRSk">右侧偏离点</param>
        /// <param name="dEsp">偏移距离(米)</param>
        /// <param name="shMethod">算法参数，0:垂直指北法，在多边形导航及边缘属性中用，1:延线段法，在多边形边界建立中用</param>
        /// <returns>1：成功，0：失败</returns>
        public static short CalculLinSegLRSkewingDot(MapGIS.GeoObjects.Geometry.Dot dotLin0,
                                        MapGIS.GeoObjects.Geometry.Dot dotLin1,
                                        ref MapGIS.GeoObjects.Geometry.Dot dotLSk,
                                        ref MapGIS.GeoObjects.Geometry.Dot dotRSk,
                                        double dEsp, short shMethod)
        {
            // Null ends return 0; null outputs are allocated, so the offset points can be received
            // through ref.
            if (dotLin0 == null || dotLin1 == null)
            {
                return 0;
            }
            // Method 0 offsets from the segment midpoint; the direction angle comes from
            // GisMath.Cal_2PIAngle.
            MapGIS.GeoObjects.Geometry.Dot dottemp = new MapGIS.GeoObjects.Geometry.Dot((dotLin0.X + dotLin1.X) / 2.0, (dotLin0.Y + dotLin1.Y) / 2.0);
            double angle = GisMath.Cal_2PIAngle(dotLin0, dotLin1);
            if (dotLSk == null)
            {
                dotLSk = new MapGIS.GeoObjects.Geometry.Dot();
            }
            if (dotRSk == null)
            {
                dotRSk = new MapGIS.GeoObjects.Geometry.Dot();
            }
            // Method 0 moves the midpoint dEsp along the direction (cos a, sin a) turned by +90°
            // for the left point and by -90° for the right point. Example: segment (0, 0)-(2, 0)
            // with angle 0 and dEsp 1 gives left (1, 1) and right (1, -1).
            if (shMethod == 0)
            {
                dotLSk.X = dottemp.X - dEsp * Math.Sin(angle);
                dotLSk.Y = dottemp.Y + dEsp * Math.Cos(angle);
                dotRSk.X = dottemp.X + dEsp * Math.Sin(angle);
                dotRSk.Y = dottemp.Y - dEsp * Math.Cos(angle);
            }
            else if (shMethod == 1)
            {
                // Method 1 steps from the start point half the segment length along directions
                // rotated by +0.001 and -0.001 radians; a segment of length 1e-6 or less uses dEsp
                // as the step instead.
                double temp = GisMath.DistanceOf2Pnt(dotLin0.X, dotLin0.Y, dotLin1.X, dotLin1.Y);
                if (temp <= 0.000001)
                {
                    temp = dEsp;
                }
                else
                {
                    temp = temp / 2.0;
                }
                // Example: length 10 puts both points 5 units from the start, about 5 * 0.001 =
                // 0.005 to either side of the segment, with the left point on the +0.001 rotation.
                dotLSk.X = dotLin0.X + temp * Math.Cos(angle + 0.001);
                dotLSk.Y = dotLin0.Y + temp * Math.Sin(angle + 0.001);
                dotRSk.X = dotLin0.X + temp * Math.Cos(angle - 0.001);
                dotRSk.Y = dotLin0.Y + temp * Math.Sin(angle - 0.001);
            }

            // A shMethod other than 0 or 1 still returns 1, with the outputs allocated but not
            // set.
            return 1;
        }
        #endregion
        #region 求线中最长线段的线段号
        /// <summary>
        /// 求线中最长线段的线段号
        /// </summary>
        /// <param name="dots">线串的坐标地址</param>
        /// <returns>线段号</returns>
        public static int GetLinLongestSegNo(MapGIS.GeoObjects.Geometry.Dots dots)
        {
            // -1 for null input, for fewer than two vertices, and when every segment has zero
            // length, because only a strictly longer segment replaces the current best.
            if (dots == null)
            {
                return -1;
            }
            MapGIS.GeoObjects.Geometry.Dot dotStart = null;
            MapGIS.GeoObjects.Geometry.Dot dotEnd = null;
            int k = -1;
            int i = -1;
            double dist = 0;
            double distmax = 0;
            int dotNum = dots.Count;
            // Segment k runs from vertex k to vertex k + 1; on equal lengths the first one wins.
            // Example: (0, 0), (1, 0), (1, 5) gives lengths 1 and 5, so the result is 1.
            for (k = 0; k < dotNum - 1; k++)
            {
                dotStart = dots.GetItem(k);
                dotEnd = dots.GetItem(k + 1);
                dist = GisMath.DistanceOf2Pnt(dotStart.X, dotStart.Y, dotEnd.X, dotEnd.Y);
                if (distmax < dist)
                {
                    distmax = dist;
                    i = k;
                }
            }
            return i;
        }
        #endregion
        #region 求线两侧的偏离点
        /// <summary>
        /// 求线两侧的偏离点
        /// </summary>
        /// <param name="dotslin">线的坐标</param>
        /// <param name="dotLSk">左侧偏离点</param>
        /// <param name="dotRSk">右侧偏离点</param>
        /// <param name="dEsp">偏移距离(米)</param>
        /// <param name="shMethod">算法参数，0:垂直指北法，在多边形导航及边缘属性中用，1:延线段法，在多边形边界建立中用</param>
        /// <returns>1：成功，other：失败</returns>
        public static short CalculLinLRSkewingDot(MapGIS.GeoObjects.Geometry.Dots dotslin,
                                            ref MapGIS.GeoObjects.Geometry.Dot dotLSk,
                                            ref MapGIS.GeoObjects.Geometry.Dot dotRSk,
                                            double dEsp, short shMethod)
        {
            if (dotslin == null)
            {
                return 0;
            }
            int n = -1;
            // The longest segment is used so the offset points are built on a segment well away
            // from zero length.
            n = GetLinLongestSegNo(dotslin);
            if (n <= -1)
            {
                return 0;
            }
            // n is at most Count - 2 here, so n + 1 is always a valid vertex.
            MapGIS.GeoObjects.Geometry.Dot dotLin0 = dotslin.GetItem(n);
            MapGIS.GeoObjects.Geometry.Dot dotLin1 = dotslin.GetItem(n + 1);
            return CalculLinSegLRSkewingDot(dotLin0, dotLin1, ref dotLSk, ref dotRSk, dEsp, shMethod);
        }
        #endregion
        #endregion

        #region 二维多面判断是否重叠，也就是判断是否是同一个多边形
        /// <summary>
        /// 判断面是否在另一个面内(是否重叠)
        /// </summary>
        /// <param name="geoPolyA">判断面A的指针</param>
        /// <param name="geoPolyB">判断面的指针</param>
        /// <param name="dTol">未用</param>
        /// <returns>true:是，false:不是</returns>
        public static bool IsRegInterReg(MapGIS.GeoObjects.Geometry.IGeometry geoPolyA, MapGIS.GeoObjects.Geometry.IGeometry geoPolyB, double dTol)
        {
            // Null input gives false, and so does a B that is not a polygon type.
            if (geoPolyA == null || geoPolyB == null)
            {
                return false;
            }
            MapGIS.GeoObjects.GeometryType typeA = geoPolyA.Type;
            MapGIS.GeoObjects.GeometryType typeB = geoPolyB.Type;
            if (typeB != MapGIS.GeoObjects.GeometryType.GeoPolygon && typeB != MapGIS.GeoObjects.GeometryType.GeoPolygons)
            {
                return false;
            }
            // A polygon or multi-polygon A is tested with the library Intersects against B; dTol
            // plays no part.
            try
            {
                switch (typeA)
                {
                    case MapGIS.GeoObjects.GeometryType.GeoPolygon:
                        return (geoPolyA as MapGIS.GeoObjects.Geometry.GeoPolygon).Intersects(geoPolyB);
                    case MapGIS.GeoObjects.GeometryType.GeoPolygons:
                        return (geoPolyA as MapGIS.GeoObjects.Geometry.GeoPolygons).Intersects(geoPolyB);
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the intersection test is logged through DebugTool.yDebugStr
                // and reported as false.
                DebugTool.yDebugStr(ex.Message);
                return false;
            }
        }
        #endregion

        #region 求矩形的外扩矩形
        /// <summary>
        /// 根据点外扩长度构造一个矩形
        /// </summary>
        /// <param name="dot">点的地址</param>
        /// <param name="dX">横向外扩减的长度(米)</param>
        /// <param name="dY">纵向外扩减的长度(米)</param>
        /// <returns>矩形</returns>
        public static MapGIS.GeoObjects.Geometry.Rect DotExtent2Rect(MapGIS.GeoObjects.Geometry.Dot dot, double dX, double dY)
        {
            // Null dot or negative extents return null; zero extents give a rectangle collapsed to
            // the point. Example: (100, 200) with 0.01 gives (99.99, 199.99)-(100.01, 200.01).
            if (dot == null || dX < 0 || dY < 0)
            {
                return null;
            }
            return new MapGIS.GeoObjects.Geometry.Rect(dot.X - dX, dot.Y - dY, dot.X + dX, dot.Y + dY);
        }
        /// <summary>
        /// 矩形外扩长度
        /// </summary>
        /// <param name="rc">矩形的地址</param>
        /// <param name="dX">横向外扩减的长度(米)</param>
        /// <param name="dY">纵向外扩减的长度(米)</param>
        /// <returns>矩形</returns>
        public static MapGIS.GeoObjects.Geometry.Rect ExtentRect(MapGIS.GeoObjects.Geometry.Rect rc, double dX, double dY)
        {
            // Null or negative extents return null; each side is moved out independently, and a
            // new Rect is returned, leaving rc as it was.
            if (rc == null || dX < 0 || dY < 0)
            {
                return null;
            }
            return new MapGIS.GeoObjects.Geometry.Rect(rc.XMin - dX, rc.YMin - dY, rc.XMax + dX, rc.YMax + dY);
        }
        /// <summary>
        /// 矩形外扩长度
        /// </summary>
        /// <param name="rc">矩形的地址</param>
        /// <param name="dExTol">横向及纵向外扩减的长度(米)</param>
        /// <returns>矩形</returns>
        public static MapGIS.GeoObjects.Geometry.Rect ExtentRect(MapGIS.GeoObjects.Geometry.Rect rc, double dExTol)
        {
            // The same tolerance is applied on both axes, so a negative value also returns null
            // here.
            return ExtentRect(rc, dExTol, dExTol);
        }
        #endregion

        #region 删除多余的弧段
        /// <summary>
        /// 使用面域指引的方式对弧层冗余数据进行处理
        /// </summary>
        /// <param name="sfclsReg">面层指针</param>
        /// <param name="sfclsArc">弧层指针</param>
        /// <param name="dEsp">小于多少面积的弧段认为是冗余数据(bisect)</param>
        /// <returns>1：成功，other：失败</returns>
        public static long DelMoreArc(MapGIS.GeoDataBase.SFeatureCls sfclsReg, MapGIS.GeoDataBase.SFeatureCls sfclsArc, double dEsp)
        {
            // Null layers return 0; otherwise the scan runs and 1 is returned regardless of how
            // many arcs are deleted.
            if (sfclsArc == null || sfclsReg == null)
            {
                return 0;
            }
            //遍历弧层，如果存在缩成平线的弧，则删除
            RegIndex regIndex = new RegIndex(sfclsReg);
            List<long> lstRet = new List<long>();
            MapGIS.GeoDataBase.QueryDef lqd;
            lqd = new MapGIS.GeoDataBase.QueryDef();
            // Arcs are walked in ascending ID order; arcs for which IsLinIsArc returns false are
            // collected.
            lqd.CursorType = MapGIS.GeoDataBase.SetCursorType.ForwardUpdate
                             | MapGIS.GeoDataBase.SetCursorType.IDAscending
                             | MapGIS.GeoDataBase.SetCursorType.Shareable;
            MapGIS.GeoDataBase.RecordSet lrs = sfclsArc.Select(lqd);
            lrs.MoveFirst();
            while (!(lrs.IsEOF))
            {
                MapGIS.GeoObjects.Geometry.GeoVarLine varLin = lrs.Geometry as MapGIS.GeoObjects.Geometry.GeoVarLine;
                if (!regIndex.IsLinIsArc(varLin.Get2Dots(), dEsp))
                {
                    lstRet.Add(lrs.CurrentID);
                }
                lrs.MoveNext();
            }
            //删除数据
            foreach (long temp in lstRet)
            {
                sfclsArc.Delete(temp);
            }
            return 1;
        }
        #endregion

        #region 线与线的合并
        /// <summary>
        /// 两条线合并成一条线
        /// </summary>
        /// <param name="sfcls">线层对象指针</param>
        /// <param name="oid1">线1对象ID</param>
        /// <param name="oid2">线2对象ID</param>
        /// <param name="dEsp">节点容差距离(米)</param>
        /// <returns>true:操作成功，false:操作失败</returns>
        public static bool JoinTwoLine(MapGIS.GeoDataBase.SFeatureCls sfcls, long oid1,long oid2, double dEsp)
        {
            // Both ids must be positive and the layer must hold lines, otherwise false.
            if (sfcls == null || oid1 <= 0 || oid2 <= 0)
            {
                return false;
            }
            if (sfcls.GeomType!= MapGIS.GeoObjects.GeomType.GeoLine)
            {
                return false;
            }
            MapGIS.GeoObjects.Att.Record rec = null;
            MapGIS.GeoObjects.Info.GeomInfo geomInfo = null;
            MapGIS.GeoObjects.Geometry.IGeometry geo = null;
            // The first line's record and geometry info are kept; the merged line inherits them,
            // so the second line's attributes are dropped.
            if (!sfcls.Get(oid1, out geo, out rec, out geomInfo))
            {
                return false;
            }
            MapGIS.GeoObjects.Geometry.GeoVarLine varLinFirst = geo as MapGIS.GeoObjects.Geometry.GeoVarLine;
            MapGIS.GeoObjects.Geometry.GeoVarLine varLinSec = sfcls.GetGeometry(oid2) as MapGIS.GeoObjects.Geometry.GeoVarLine;
            if (varLinFirst == null || varLinSec == null)
            {
                return false;
            }
            MapGIS.GeoObjects.Geometry.Dots dotsLinNew=null;
            MapGIS.GeoObjects.Geometry.Dots dotsLinFirst = varLinFirst.Get2Dots();
            MapGIS.GeoObjects.Geometry.Dots dotsLinSec = varLinSec.Get2Dots();
            int iDotCountSec = 0;
            if (dotsLinFirst == null || dotsLinSec == null)
            {
                return false;
            }
            MapGIS.GeoObjects.Geometry.Dot dotItemFirstStart = null;
            MapGIS.GeoObjects.Geometry.Dot dotItemSecStart = null;
            MapGIS.GeoObjects.Geometry.Dot dotItemFirstEnd = null;
            MapGIS.GeoObjects.Geometry.Dot dotItemSecEnd = null;
            MapGIS.GeoObjects.Geometry.Dot dotItemGet = null;
            dotItemFirstStart = dotsLinFirst.GetItem(0);
            dotItemSecStart = dotsLinSec.GetItem(0);
            dotItemFirstEnd = dotsLinFirst.GetItem(dotsLinFirst.Count - 1);
            dotItemSecEnd = dotsLinSec.GetItem(dotsLinSec.Count - 1);
            // Four joins are tried in this order, and the first whose endpoints match within dEsp
            // on each axis wins. Here the two ends meet: A is followed by B reversed, skipping B's
            // last vertex. Example: A (a0, a1), B (b0, b1) with a1 ≈ b1 gives a0, a1, b0.
            if (IsDotEquel(dotItemFirstEnd, dotItemSecEnd, dEsp))
            {//尾尾相连
                dotsLinNew = dotsLinFirst.Clone();
                iDotCountSec = dotsLinSec.Count;
                for (int i = 1; i < iDotCountSec; i++)
                {
                    dotItemGet = dotsLinSec.GetItem(iDotCountSec - i - 1);
                    dotsLinNew.Append(dotItemGet);
                }
            }
            else if (IsDotEquel(dotItemFirstStart, dotItemSecStart, dEsp))
            {//起起相连
                // The two starts meet: A is reversed and B follows from its second vertex, so the
                // shared start appears once. Example: A (a0, a1), B (b0, b1) with a0 ≈ b0 gives
                // a1, a0, b1.
                dotsLinNew = new MapGIS.GeoObjects.Geometry.Dots();
                int iDotCountFirst = dotsLinFirst.Count;
                for (int i = 0; i < iDotCountFirst; i++)
                {
                    dotItemGet = dotsLinFirst.GetItem(iDotCountFirst - i - 1);
                    dotsLinNew.Append(dotItemGet);
                }
                int iDotCountSec2 = dotsLinSec.Count;
                for (int i = 1; i < iDotCountSec2; i++)
                {
                    dotItemGet = dotsLinSec.GetItem(i);
                    dotsLinNew.Append(dotItemGet);
                }
            }
            else if (IsDotEquel(dotItemFirstEnd, dotItemSecStart, dEsp))
            {//尾起相连
                // A's end meets B's start: A is kept as is and B is appended from its second
                // vertex.
                dotsLinNew = dotsLinFirst.Clone();
                int iDotCountFirst2 = dotsLinSec.Count;
                for (int i = 1; i < iDotCountFirst2; i++)
                {
                    dotItemGet = dotsLinSec.GetItem(i);
                    dotsLinNew.Append(dotItemGet);
                }
            }
            else if (IsDotEquel(dotItemFirstStart, dotItemSecEnd, dEsp))
            {//起尾相连
                // A's start meets B's end: B comes first and A is appended from its second vertex,
                // so the merged line runs from B's start to A's end.
                dotsLinNew = dotsLinSec.Clone();
                int iDotCountFirst3 = dotsLinFirst.Count;
                for (int i = 1; i < iDotCountFirst3; i++)
                {
                    dotItemGet = dotsLinFirst.GetItem(i);
                    dotsLinNew.Append(dotItemGet);
                }
            }
            else
            {
                // No endpoint pair within tolerance means no merge, and neither line is changed.
                return false;
            }
            MapGIS.GeoObjects.Geometry.GeoVarLine varLinNew = new MapGIS.GeoObjects.Geometry.GeoVarLine(dotsLinNew);
            //merge 弧段操作
            sfcls.Delete(oid1);
            sfcls.Delete(oid2);
            // The mpLength field of the copied record is set to the merged line's computed length
            // before it is stored.
            rec.set_FldVal("mpLength", varLinNew.CalLength());
            sfcls.Append(varLinNew, rec, geomInfo);
            return true;
        }
        #endregion

        #region 空间拓扑分析 1.1 空间叠加 bridador_Sf_Ovly
        /// <summary>
        /// 空间叠加
        /// </summary>
        /// <param name="sfcls1">要素集1指针</param>
        /// <param name="sfcls2">要素集2指针、</param>
        /// <param name="sfclsRes">结果要素集指针</param>
        /// <param name="dTol">容差距离（米）</param>
        /// <param name="ovlytype">叠加类型，1 INTERSECT 交叠部分，2 IDENTITY分割要素，3 UNION 要素之和，4 XOR 无重叠部分</param>
        /// <returns>1：成功，other：失败</returns>
        public static long bridador_Sf_Ovly(MapGIS.GeoDataBase.SFeatureCls sfcls1, MapGIS.GeoDataBase.SFeatureCls sfcls2,
                MapGIS.GeoDataBase.SFeatureCls sfclsRes, double dTol, MapGIS.Analysis.SpatialAnalysis.OverlayType ovlytype)
        {
            // Null layers return 0; otherwise the native overlay writes into sfclsRes and its
            // result is returned as is.
            if (sfcls1 == null || sfcls2 == null || sfclsRes == null)
            {
                return 0;
            }
            // The overlay kind reaches the native call as a short obtained from the enum's
            // GetHashCode.
            short enumtype = (short)ovlytype.GetHashCode();
            return BaseGisFun.BaseSpaSf_Ovly(sfcls1.Handle, sfcls2.Handle, sfclsRes.Handle, dTol, enumtype);
        }
        #endregion

        #region 空间拓扑分析 2.1 边界外接圆 bridadorSpaGetOutCircle
        /// <summary>
        /// 边界外接圆
        /// </summary>
        /// <param name="sfclsReg">面层指针</param>
        /// <param name="sfclsCir">圆心层指针</param>
        /// <returns>1：成功，other：失败</returns>
        public static long bridadorSpaGetOutCircle(MapGIS.GeoDataBase.SFeatureCls sfclsReg, MapGIS.GeoDataBase.SFeatureCls sfclsCir)
        {
            // Null layers return 0; otherwise the work is delegated to BaseClsOper with both
            // layers.
            if (sfclsReg == null || sfclsCir == null)
            {
                return 0;
            }
            return BaseClsOper.bridadorSpaGetOutCircle(sfclsReg, sfclsCir);
        }

        #endregion

        #region 空间拓扑分析 2.2 缓冲区创建 Analysis_Buffer_cls
        /// <summary>
        /// 缓冲区创建
        /// </summary>
        /// <param name="sfcls">要素对象指针</param>
        /// <param name="sfclsRes">缓冲结果指针</param>
        /// <param name="dTol">缓冲半径（米）</param>
        /// <returns>1：成功，other：失败</returns>
        public static short bridadorAnalysisBufferCls(MapGIS.GeoDataBase.SFeatureCls sfcls, MapGIS.GeoDataBase.SFeatureCls sfclsRes, double dTol)
        {
            // Null layers return 0; dTol is passed to the native buffer routine unchanged as the
            // radius.
            if (sfcls == null || sfclsRes == null)
            {
                return 0;
            }
            return BaseGisFun.bridadorAnalysisBufferCls(sfcls.Handle, sfclsRes.Handle, dTol);
        }

        #endregion

        #region 空间拓扑分析 3.1 足区融合
        /// <summary>
        /// 足区融合
        /// </summary>
        /// <param name="sfcls">面图层指针</param>
        /// <param name="longInOidLst"></param>
        /// <param name="longOutOidLst"></param>
        /// <returns>1：成功，other：失败</returns>
        public static short bridadorUnionReg(MapGIS.GeoDataBase.SFeatureCls sfcls, long[] longInOidLst, long[] longOutOidLst)
        {
            // Null layer or arrays return 0; both id arrays are passed to the native routine as
            // they are.
            if (sfcls == null || longInOidLst == null || longOutOidLst == null)
            {
                return 0;
            }
            return BaseGisFun.bridadorUnionRegForCSharp(sfcls.Handle, longInOidLst, longOutOidLst);
        }

        #endregion

        #region 线拓扑到面

        /// <summary>
        /// 建立线层的拓扑关系
        /// </summary>
        /// <param name="sfclsLin">线层指针</param>
        /// <param name="sfclsReg">区层指针</param>
        /// <param name="shDelMoreArc">是否删除冗余数据，1表示删除1个弧段宽度,0表示不删除</param>
        /// <returns>1：成功，other：失败</returns>
        public static long bridadorLinTopo2RegCls(MapGIS.GeoDataBase.SFeatureCls sfclsLin, MapGIS.GeoDataBase.SFeatureCls sfclsReg, short shDelMoreArc = 1)
        {
            // Null layers return 0; shDelMoreArc defaults to 1 and is passed through unchanged.
            if (sfclsLin == null || sfclsReg == null)
            {
                return 0;
            }
            return BaseGisFun.BaseSpaLinTopo2RegCls(sfclsLin.Handle, sfclsReg.Handle, shDelMoreArc);
        }
        /// <summary>
        /// 自动匹配线头，lpszFldLst 字段列表，以分号隔开 参与线头匹配的字段，用于判断是否进行线头匹配
        /// </summary>
        /// <param name="sfclsLin">线目标层的图层指针</param>
        /// <param name="lpszFldLst">字段列表 参与线头匹配的字段，用于判断是否进行线头匹配 CSharp 传null</param>
        /// <param name="lpszExp">条件。参与线头匹配的条件 CSharp 传null</param>
        /// <param name="tolence">容限</param>
        /// <param name="bLinkMoreThan2">是否允许一个点连接2段以上的线</param>
        /// <returns>1 成功 0 失败</returns>
        public static long AutoLinkLines(MapGIS.GeoDataBase.SFeatureCls sfclsLin, string lpszFldLst = null, string lpszExp = null,  double tolence = 0.0001, bool bLinkMoreThan2 = false)
        {
             // sfclsLin must not be null because its Handle is read directly; the field list and
             // condition may be null, as the parameter notes say.
             return  BaseGisFun.AutoLinkLinesCSharp(sfclsLin.Handle, lpszFldLst, lpszExp, tolence, bLinkMoreThan2);
        }
        #endregion

        #region 几何图形的标注点
        /// <summary>
        /// 求几何图层的标注点
        /// </summary>
        /// <param name="sfcls">面层对象</param>
        /// <param name="lObjID">几何对象在图层内的ID</param>
        /// <param name="dotLabel">返回的标注点</param>
        /// <returns>标注点</returns>
        public static long bridadorSFClsGetLabel(MapGIS.GeoDataBase.SFeatureCls sfcls, long lObjID, ref MapGIS.GeoObjects.Geometry.Dot dotLabel)
        {
            // A null layer or non-positive id returns 0; a null dotLabel is allocated so the
            // result can be written through ref.
            if (sfcls == null || lObjID <= 0)
            {
                return 0;
            }
            if (dotLabel == null)
            {
                dotLabel = new MapGIS.GeoObjects.Geometry.Dot();
            }
            long lRet = 0;
            switch (sfcls.GeomType)
            {
                // Region layers use the polygon's computed label point; a null label point or a
                // geometry that is not a single GeoPolygon gives 0.
                case MapGIS.GeoObjects.GeomType.GeoRegion://区对象
                    MapGIS.GeoObjects.Geometry.GeoPolygon geo = sfcls.GetGeometry(lObjID) as MapGIS.GeoObjects.Geometry.GeoPolygon;
                    if (geo == null)
                    {
                        return 0;
                    }
                    MapGIS.GeoObjects.Geometry.Dot dottemp = geo.CaculateLabel();
                    if (dottemp != null)
                    {
                        dotLabel.X = dottemp.X;
                        dotLabel.Y = dottemp.Y;
                        lRet = 1;
                    }
                    else
                    {
                        lRet = 0;
                    }
                    break;
                // Line layers produce no label point and return 0, leaving dotLabel at its current
                // value.
                case MapGIS.GeoObjects.GeomType.GeoLine: //线对象
                    break;
                case MapGIS.GeoObjects.GeomType.GeoPoint://点对象
                    MapGIS.GeoObjects.Geometry.GeoPoints geoPnts = null;
                    // Point layers take the first coordinate of a GeoPoints geometry; a geometry
                    // that does not cast to GeoPoints returns 0.
                    geoPnts = sfcls.GetGeometry(lObjID) as MapGIS.GeoObjects.Geometry.GeoPoints;
                    if (geoPnts == null)
                    {
                        return 0;
                    }
                    int iCount = geoPnts.Count;
                    MapGIS.GeoObjects.Geometry.Dot3D dot3dItem = geoPnts.GetItem(0);
                    if (iCount >= 1)
                    {
                        dotLabel.X = dot3dItem.X;
                        dotLabel.Y = dot3dItem.Y;
                        lRet = 1;
                    }

                    break;
                default:
                    break;
            }
            return lRet;
        }
        #endregion

        /// <summary>
        /// 区的各部分：多部分的区（GeoPolygons）取其每个部分，单个区取其自身
        /// </summary>
        internal static List<MapGIS.GeoObjects.Geometry.GeoPolygon> RegParts(MapGIS.GeoObjects.Geometry.IGeometry geo)
        {
            // A GeoPolygons yields each of its parts in order; anything else is cast to GeoPolygon
            // and returned as a one-element list, which holds null when the cast fails.
            MapGIS.GeoObjects.Geometry.GeoPolygons geoPolys = geo as MapGIS.GeoObjects.Geometry.GeoPolygons;
            List<MapGIS.GeoObjects.Geometry.GeoPolygon> listParts = new List<MapGIS.GeoObjects.Geometry.GeoPolygon>();
            if (null == geoPolys)
            {
                listParts.Add(geo as MapGIS.GeoObjects.Geometry.GeoPolygon);
                return listParts;
            }
            for (int j = 0; j < geoPolys.Count; j++)
            {
                listParts.Add(geoPolys[j]);
            }
            return listParts;
        }

    }
}
