/*
 * Runs spatial queries that find features of a vector class standing in a chosen relation to the
 * geometries of a query-frame feature class. The map and group-layer queries walk the layers
 * recursively, keep the vector layers allowed by the layer filter, and append each layer's
 * matching object IDs to a shared SelectSet. The OID overloads run one QueryDef-based select per
 * frame record and collect all IDs into one list, so a feature matched by several frames appears
 * more than once. The output methods instead copy the matched records into a newly created simple
 * feature class. The URL-based path also reprojects the frame and the result when their spatial
 * references differ.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.GeoMap;
using Bridador.BaseOper;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 专题图查询类
    /// </summary>
    public static class SpecialQuery
    {
        #region 对单个图层进行空间查询
        /// <summary>
        /// Returns the number of vector layers that added IDs to set, not the number of features,
        /// because each vector-layer call gives 0 or 1. A null set is not rejected here; the
        /// vector-layer overload returns 0 for it.
        /// </summary>
        public static int Query(MapGIS.GeoMap.Map map, SFeatureCls sfclsFrm, SelectLayerControl LayerCtrl, SpaQueryMode sqMode, ref SelectSet set)
        {
            if (map == null || sfclsFrm == null)
            {
                return 0;
            }

            int nRetCount = 0;

            // LayerCount is read once, layers are visited by index, and null entries are skipped.
            int maxrange = map.LayerCount;
            for (int i = 0; i < maxrange; i++)
            {
                MapLayer ml = map.get_Layer(i);
                if (ml == null)
                    continue;


                // Group layers go through the GroupLayer overload, which applies the same
                // LayerCtrl filter at every nested level.
                if (ml is GroupLayer)
                {
                    nRetCount += Query(ml as GroupLayer, sfclsFrm, LayerCtrl, sqMode, ref set);
                }
                else if (ml is VectorLayer)
                {
                    // All takes every vector layer, NoLocked only layers whose state is
                    // Selectable, and Editable only layers whose state is Editable. Any other
                    // LayerCtrl value adds nothing.
                    if (LayerCtrl == SelectLayerControl.All)
                    {
                        nRetCount += Query(ml as VectorLayer, sfclsFrm, sqMode, ref set);
                    }
                    else if (LayerCtrl == SelectLayerControl.NoLocked)
                    {
                        if (ml.State == LayerState.Selectable)
                        {
                            nRetCount += Query(ml as VectorLayer, sfclsFrm, sqMode, ref set);
                        }

                    }
                    else if (LayerCtrl == SelectLayerControl.Editable)
                    {
                        if (ml.State == LayerState.Editable)
                        {
                            nRetCount += Query(ml as VectorLayer, sfclsFrm, sqMode, ref set);
                        }
                    }
                }
            }
            return nRetCount;
        }
        #endregion
        #region 对组合图层进行查询
        /// <summary>
        /// Mirrors the map overload for the members of one group and recurses into nested groups,
        /// so a layer tree of any depth is searched.
        /// </summary>
        public static int Query(GroupLayer grl, SFeatureCls sfclsFrm, SelectLayerControl LayerCtrl, SpaQueryMode sqMode, ref SelectSet set)
        {
            if (grl == null || sfclsFrm == null)
            {
                return 0;
            }
            int nRetCount = 0;
            int maxrange = grl.Count;

            for (int i = 0; i < maxrange; i++)
            {
                MapLayer ml = grl[i];

                if (ml == null)
                    continue;

                if (ml is GroupLayer)
                {
                    nRetCount += Query(ml as GroupLayer, sfclsFrm, LayerCtrl, sqMode, ref set);
                }
                else if (ml is VectorLayer)
                {
                    if (LayerCtrl == SelectLayerControl.All)
                    {
                        nRetCount += Query(ml as VectorLayer, sfclsFrm, sqMode, ref set);
                    }
                    else if (LayerCtrl == SelectLayerControl.NoLocked)
                    {
                        if (ml.State == LayerState.Selectable)
                        {
                            nRetCount += Query(ml as VectorLayer, sfclsFrm, sqMode, ref set);
                        }

                    }
                    else if (LayerCtrl == SelectLayerControl.Editable)
                    {
                        if (ml.State == LayerState.Editable)
                        {
                            nRetCount += Query(ml as VectorLayer, sfclsFrm, sqMode, ref set);
                        }
                    }

                }
            }
            return nRetCount;
        }
        #endregion
        #region 对单个矢量图层进行空间查询
        /// <summary>
        /// 执行对单个矢量图层进行空间查询 (sfclsFrm--查询框简单要素类 sq--查询类型  set--查询结果集) 
        /// </summary>
        public static int Query(MapGIS.GeoMap.VectorLayer vl, SFeatureCls sfclsFrm, SpaQueryMode sqMode, ref SelectSet set)
        {
            // set is checked here because Append writes into it; with a null set the layer counts
            // 0 even when features match.
            if (vl == null || sfclsFrm == null || set == null)
            {
                return 0;
            }

            // A layer whose data is not an IVectorCls is skipped and counts 0.
            IVectorCls clsSrc = vl.GetData() as IVectorCls;
            if (clsSrc == null)
            {
                return 0;
            }
            List<long> oidList = Query(clsSrc, sfclsFrm, sqMode);
            // The layer counts 1 only when at least one ID was found; an empty or null list leaves
            // set untouched.
            if (oidList != null && oidList.Count > 0)
            {
                set.Append(vl, oidList);
                return 1;
            }
            return 0;
        }
        #endregion
        #region 查询得到OID集合
        /// <summary>
        /// 查询出符合条件的OID（如果框是多要素，遍历所有要素进行查询）
        /// </summary>
        public static List<long> Query(IVectorCls cls, SFeatureCls sfclsFrm, SpaQueryMode sqMode)
        {
            // Null arguments give null. An empty frame class, or one that matches nothing, gives
            // an empty list.
            if (cls == null || sfclsFrm == null)
            {
                return null;
            }
            List<long> oidList = new List<long>();
            //获取图幅的几何对象
            RecordSet recordset = sfclsFrm.Select(null);
            if (recordset != null)
            {
                // MoveFirst must succeed and the cursor must not be at EOF before the do-while
                // reads CurrentID, because the loop body runs once before its condition is tested.
                if (recordset.MoveFirst() && !recordset.IsEOF)
                {
                    do
                    {
                        long lapID = recordset.CurrentID;
                        IGeometry geometryFrm = sfclsFrm.GetGeometry(lapID);

                        // Every frame appends into the same oidList. The bool result is ignored,
                        // so a null frame geometry or a failed select just adds nothing.
                        Query(cls, geometryFrm, sqMode, ref oidList);
                    }
                    while (recordset.MoveNext() && !recordset.IsEOF);
                }
                // Detach comes before Dispose, as after the other cursor loops in this class.
                recordset.Detach();
                recordset.Dispose();
            }
            return oidList;
        }

        /// <summary>
        /// Appends matches to the caller's list rather than replacing it, so repeated calls
        /// accumulate IDs. It returns false only for null input or a null record set, and true even
        /// when nothing matches.
        /// </summary>
        public static bool Query(IVectorCls cls, IGeometry geometryFrm, SpaQueryMode sqMode, ref List<long> oidList)
        {

            if (cls == null || geometryFrm == null || oidList == null)
            {
                return false;
            }

            //设置查询条件
            QueryDef queryDef = new QueryDef();
            // queryDef is disposed as soon as Select returns, before the record set is read.
            queryDef.SetSpatial(geometryFrm, sqMode);


            //查询得到记录集
            RecordSet rdset = cls.Select(queryDef);
            queryDef.Dispose();
            //如果记录集为空，返回false
            if (rdset == null)
            {
                return false;
            }

            //遍历记录集得到所有记录ID
            rdset.MoveFirst();
            while (!rdset.IsEOF)
            {
                //记录ID
                long id = rdset.CurrentID;
                oidList.Add(id);
                rdset.MoveNext();
            }
            //清除记录集
            rdset.Detach();
            rdset.Dispose();
            return true;
        }

        /// <summary>
        /// Like the overload above, a null record set is a failure; here it gives null.
        /// </summary>
        public static List<long> Query(IVectorCls cls, IGeometry geometryFrm, SpaQueryMode sqMode)
        {

            if (cls == null || geometryFrm == null)
            {
                return null;
            }
            List<long> oidList = new List<long>();
            //设置查询条件
            QueryDef queryDef = new QueryDef();
            queryDef.SetSpatial(geometryFrm, sqMode);


            //查询得到记录集
            RecordSet rdset = cls.Select(queryDef);
            queryDef.Dispose();
            if (rdset == null)
            {
                return null;
            }
            //遍历记录集得到所有记录ID
            rdset.MoveFirst();
            while (!rdset.IsEOF)
            {
                //记录ID
                long id = rdset.CurrentID;
                oidList.Add(id);
                rdset.MoveNext();
            }
            //清除记录集
            rdset.Detach();
            rdset.Dispose();
            return oidList;
        }
        #endregion

        //从简单要素类里查询并输出相应的要素
        public static void Query(SFeatureCls sFeatureCls, SFeatureCls sfclsFrm, SpaQueryMode sqMode, string strOutResultPath)
        {
            // Creates a new simple feature class at strOutResultPath with the source's geometry
            // type and fields, then copies into it the source records matching each frame
            // geometry. Every failure is logged through DebugTool and ends the method without a
            // status. If the target class already exists, nothing is written.
            if (sFeatureCls == null || sfclsFrm == null || string.IsNullOrEmpty(strOutResultPath))
            {
                return;
            }
            //解析URL
            string strDBPath = BaseUrlOper.GetGDBUrl(strOutResultPath);
            // GetGDBUrl reduces the class URL to its database URL; the last path segment, taken
            // with Path.GetFileName, becomes the new class name.
            if (string.IsNullOrEmpty(strDBPath))
            {
                DebugTool.yDebugStrTime("解析数据库URL错误");
                return;
            }
            DataBase database = null;
            try
            {
                //打开数据库
                database = DataBase.OpenByURL(strDBPath);
                if (database == null)
                {
                    DebugTool.yDebugStrTime("数据库打开失败");
                    return;
                }

                //判断简单要素类是否存在
                int ret = database.XClsIsExist(XClsType.xcSFCls, Path.GetFileName(strOutResultPath));
                // A positive result means a class with that name already exists, and the method
                // stops without writing into it.
                if (ret > 0)
                {
                    DebugTool.yDebugStrTime("简单要素类已经存在");
                    return;
                }

                //处理投影变换（因为两个类在同一个数据库中，因此不需要投影变换，直接取要素类的第一张表示的投影类型即可）
                SRefData sRef = sFeatureCls.GDataBase.SpatialRefMng.Get(sFeatureCls.SrID);
                // The target database looks up the source reference by its SRS name. A source
                // class without a reference gives nSRID 0.
                int nSRID = sRef == null ? 0 : database.SpatialRefMng.GetID(sRef.SRSName);
                // Stays 0 unless the path names a section under "/ds/" and a section database with
                // exactly that name exists.
                int nParentSecID = 0;

                //创建简单要素类
                if (strOutResultPath.ToLower().Contains("/ds/"))
                {
                    //下面是设置成果图所在文件夹

                    int index1 = strOutResultPath.ToLower().IndexOf("/ds/");
                    // For ".../ds/Grp/sfcls/Out", the name starts 4 characters after "/ds/" and
                    // runs up to "/sfcls", giving "Grp". If "/sfcls" is missing, the length is
                    // negative, Substring throws, and the catch below logs the message.
                    int index2 = strOutResultPath.ToLower().IndexOf("/sfcls");
                    string strParentSecName = strOutResultPath.Substring(index1 + 4, index2 - index1 - 4);
                    // Scans the listed section databases for an exact, case-sensitive name match
                    // and takes the first hit.
                    List<int> xclsIDDss = database.GetXclses(XClsType.xcSectionDB, -1);
                    foreach (int xcID in xclsIDDss)
                    {
                        if (database.GetXclsInfo(XClsType.xcSectionDB, xcID).Name == strParentSecName)
                        {
                            nParentSecID = xcID;
                            break;
                        }
                    }
                }

                string outResultName = Path.GetFileName(strOutResultPath);
                Fields fields = sFeatureCls.Fields;

                SFeatureCls sFeaCls = new SFeatureCls(database);
                // The fields are taken from the source class so copied records keep its attribute
                // layout; nSucNum below 1 means creation failed.
                int nSucNum = sFeaCls.Create(outResultName, sFeatureCls.GeomType, nParentSecID, nSRID, fields);
                fields.Dispose();
                if (nSucNum < 1)
                {
                    DebugTool.yDebugStrTime("创建简单要素类失败：" + strOutResultPath);
                    return;
                }
                //获取查询要素集
                RecordSet rdSet = sfclsFrm.Select(null);
                RecordSet rdResultSet = null;
                //定义查询对象
                QueryDef queryDef = new QueryDef();

                if (rdSet != null)
                {

                    if (rdSet.MoveFirst())
                    {
                        if (!rdSet.IsEOF)
                        {
                            do
                            {

                                long lapOID = rdSet.CurrentID;
                                //获取当前记录的几何对象
                                IGeometry geometryFrm = sfclsFrm.GetGeometry(lapOID);
                                //根据几何几何对象查询要素类
                                queryDef.SetSpatial(geometryFrm, sqMode);
                                rdResultSet = sFeatureCls.Select(queryDef);
                                if (rdResultSet != null)
                                {
                                    // The matches of each frame record are copied into the new
                                    // class as soon as that frame is queried.
                                    sFeaCls.CopySet(rdResultSet);
                                }
                            }
                            while (rdSet.MoveNext() && !rdSet.IsEOF);
                        }
                    }
                    rdSet.Detach();
                    rdSet.Dispose();
                }
                if (rdResultSet != null)
                {
                    rdResultSet.Detach();
                    rdResultSet.Dispose();
                }
                queryDef.Dispose();
            }
            catch (Exception e)
            {
                DebugTool.yDebugStrTime(e.Message);
                return;
            }
            finally
            {
                // The finally block closes the database on every exit after it was opened,
                // including the early returns and the catch.
                if (database != null && database.HasOpened)
                {
                    database.Close();
                    database.Dispose();
                }
            }
        }

        /// <summary>
        /// 不同数据库图层空间查询输出
        /// </summary>
        /// <param name="lstStrURL">查询图层url集合</param>
        /// <param name="strClipURL">查询框要素类url</param>
        /// <param name="strOutURL">输出目标库url</param>
        /// <param name="strDesRefName">输出图层的投影参考名，为空则与查询图层相同</param>
        /// <param name="nQueryType">查询类型，0包含，1相交，2在内，3不确定高一维包含</param>
        /// <param name="bSaveEmpty">查询为空时输出结果：true：原样输出，false:删掉</param>
        public static List<string> BridadorQuery(List<string> lstStrURL, string strClipURL, string strOutURL, string strDesRefName = null, int nQueryType = 1, bool bSaveEmpty = true)
        {
            // Null or empty inputs, or a clip URL that fails to open, give an empty list rather
            // than null.
            List<string> lstRetURLs = new List<string>();
            SFeatureCls fclsClip = new SFeatureCls();
            SRefData refTarget = null;
            DataBase tempDB = null;

            if (lstStrURL != null && lstStrURL.Count > 0 && !string.IsNullOrEmpty(strClipURL) && !string.IsNullOrEmpty(strOutURL))
            {
                //打开查询框
                if (fclsClip.Open(strClipURL))
                {
                    // With no target reference name, bRefReady stays true and refTarget stays
                    // null, so the outputs keep the source reference.
                    bool bRefReady = true;
                    if (!string.IsNullOrWhiteSpace(strDesRefName))
                    {
                        //准备输出的参考系
                        refTarget = new SRefData();
                        // A temporary database provides the spatial-reference manager used to look
                        // up the name. It is released through FreeTempDB at the end, and a failed
                        // open skips all sources.
                        tempDB = DataBase.OpenTempDB();
                        if (tempDB == null || !tempDB.HasOpened)
                        {
                            bRefReady = false;
                        }
                        else
                        {
                            int nSrID = tempDB.SpatialRefMng.GetID(strDesRefName);
                            refTarget = tempDB.SpatialRefMng.Get(nSrID);
                        }
                    }
                    if (bRefReady)
                    {
                        int idxMax = lstStrURL.Count;
                        for (int i = 0; i < idxMax; i++)
                        {
                            String strSrcURL = lstStrURL[i];
                            string strWork = "";
                            // Only URLs containing "/sfcls/" are queried, and the test is
                            // case-sensitive; any other URL adds nothing to the result.
                            if (strSrcURL.Contains("/sfcls/"))
                            {
                                //处理单个要素类
                                strWork = BridadorQuerySfclsByUrl(strSrcURL, strOutURL, fclsClip, refTarget, nQueryType, bSaveEmpty);
                                if (!string.IsNullOrWhiteSpace(strWork))
                                {
                                    lstRetURLs.Add(strWork);
                                }
                            }
                        }
                    }
                }
            }

            // Cleanup runs on every path, in this order: the temporary database, the reference,
            // then the clip class.
            if (tempDB != null)
            {
                DataBase.FreeTempDB(tempDB);
            }
            if (refTarget != null)
            {
                refTarget.Dispose();
            }
            if (fclsClip != null)
            {
                fclsClip.Close();
                fclsClip.Dispose();
            }
            return lstRetURLs;
        }
        /// <summary>
        /// 地图库空间查询
        /// </summary>
        /// <param name="strSrcURL"> 查询要素类</param>
        /// <param name="strOutURL"> 输出数据库URL</param>
        /// <param name="sfclsClip"> 查询框</param>
        /// <param name="refTarget"> 输出参考系</param>
        /// <param name="nQueryType">查询类型，0包含，1相交，2在内，3不确定高一维包含</param>
        /// <param name="bSaveEmpty">查询为空时输出结果：true：原样输出，false:删掉</param>
        public static string BridadorQuerySfclsByUrl(string strSrcURL, string strOutURL, SFeatureCls sfclsClip, SRefData refTarget, int nQueryType = 1, bool bSaveEmpty = true)
        {
            // Returns "" when the input is invalid, the source fails to open, or creation, the
            // field update or the query fails. With bSaveEmpty false, an empty result gives null
            // instead. The caller here tests with IsNullOrWhiteSpace, which treats both as no
            // result.
            string strRetUrl = "";
            SFeatureCls pSrcCls = new SFeatureCls();
            SFeatureCls pOutCls = new SFeatureCls();
            GeomType geomType = default(GeomType);
            // The clip class must have a positive ClsID and the source must open; otherwise
            // nothing is created and "" is returned.
            if (sfclsClip != null && !string.IsNullOrWhiteSpace(strSrcURL) && !string.IsNullOrWhiteSpace(strOutURL)
                && sfclsClip.ClsID > 0 && pSrcCls.Open(strSrcURL))
            {
                geomType = pSrcCls.GeomType;
                string strSrcName = pSrcCls.ClsName;

                // A source named "Roads" gets strOutURL + "/sfcls/Roads_" followed by a new GUID,
                // so repeated runs do not clash with earlier output names.
                strOutURL += ("/sfcls/" + strSrcName + "_" + System.Guid.NewGuid().ToString());
                //创建简单要素类
                int nRetCls = pOutCls.Create(strOutURL, geomType);
                if (nRetCls > 0)
                {
                    //更新结构类型
                    Fields fiSrc = pSrcCls.Fields;
                    // On failure the already created output class is closed at the end rather than
                    // deleted, and "" is returned.
                    if (pOutCls.UpdateFields(fiSrc) <= 0)
                    {
                        fiSrc.Dispose();
                        DebugTool.yDebugStrTime("更新属性结构失败！");
                    }
                    else
                    {
                        fiSrc.Dispose();

                        //投影转换
                        SRefData refSrc = pSrcCls.GDataBase.SpatialRefMng.Get(pSrcCls.SrID);
                        SRefData refClip = sfclsClip.GDataBase.SpatialRefMng.Get(sfclsClip.SrID);
                        if (refSrc != null)
                        {
                            // The output takes the source reference by its SRS name in its own
                            // database, so results are first written in source coordinates.
                            pOutCls.SrID = pOutCls.GDataBase.SpatialRefMng.GetID(refSrc.SRSName);
                        }
                        if (refSrc != null && refClip != null && !BaseClip.isSameSRef(refSrc, refClip))
                        {
                            // ProjTrans is applied to the clip class itself, which BridadorQuery
                            // passes to every source in turn.
                            sfclsClip.ProjTrans(refSrc);
                        }

                        // The integer is cast without a range check, so it must equal the value of
                        // a SpaQueryMode member.
                        SpaQueryMode sqMode = (SpaQueryMode)nQueryType;
                        if (BridadorQuerySfcls(pSrcCls, pOutCls, sfclsClip, sqMode) > 0)
                        {
                            // With bSaveEmpty false, an output with no features returns null.
                            // Otherwise the output is reprojected to refTarget when one is given,
                            // and its URL is returned.
                            if (!bSaveEmpty)
                            {
                                if (pOutCls.Count <= 0)
                                {
                                    strRetUrl = null;
                                }
                                else
                                {
                                    if (refTarget != null)
                                    {
                                        pOutCls.ProjTrans(refTarget);
                                    }
                                    strRetUrl = strOutURL;
                                }
                            }
                            else
                            {
                                if (refTarget != null)
                                {
                                    pOutCls.ProjTrans(refTarget);
                                }
                                strRetUrl = strOutURL;
                            }
                        }
                    }
                }
            }
            // Both classes are closed and disposed on every path, whether or not they were opened
            // or created.
            if (pSrcCls != null)
            {
                pSrcCls.Close();
                pSrcCls.Dispose();
            }
            if (pOutCls != null)
            {
                pOutCls.Close();
                pOutCls.Dispose();
            }

            return strRetUrl;
        }
        /// <summary>
        /// 要素类空间查询
        /// </summary>
        /// <param name="pSrcCls">要查询的原始图层</param>
        /// <param name="pOutCls">查询结果输出图层</param>
        /// <param name="sfclsClip">查询条件图层</param>
        /// <param name="sqMode">查询模式： 包含，相交，在内，三维包含</param>
        public static long BridadorQuerySfcls(SFeatureCls pSrcCls, SFeatureCls pOutCls, SFeatureCls sfclsClip, SpaQueryMode sqMode)
        {
            // Returns 1 after copying the matches. It returns 0 when a class is null or empty, or
            // when the geometry types do not fit.
            if (pSrcCls == null || pOutCls == null || sfclsClip == null)
            {
                return 0;
            }
            if (pSrcCls.Count <= 0 || sfclsClip.Count <= 0)
            {
                return 0;
            }
            GeomType geoSrc = pSrcCls.GeomType;
            GeomType geoOut = pOutCls.GeomType;
            GeomType geoClip = sfclsClip.GeomType;
            // Continues only when source and output share a geometry type and the clip is neither
            // text nor point. For example, a line source, line output and polygon clip pass, while
            // a point clip returns 0.
            if (!(geoSrc == geoOut && geoClip != GeomType.GeomTxt) || geoClip == GeomType.GeomPoint)
            {
                return 0;
            }
            DebugTool.yDebugStrTime(String.Format("开始空间查询图层:{0}...",
           pSrcCls.ClsName));
            DebugTool.yDebugStrTime(String.Format("执行空间查询:被查询图元个数{0},裁剪框图元个数{1}", pSrcCls.Count, sfclsClip.Count));
            // This is the frame-loop overload, so an ID matched by several clip features is
            // appended several times before it becomes an ObjectID.
            List<long> lstOids = Query(pSrcCls, sfclsClip, sqMode);
            // A record set bound to the source class is filled with the matched IDs and added to
            // the output in one AddSet call.
            RecordSet res = new RecordSet(pSrcCls);
            ObjectIDs ids = new ObjectIDs();
            foreach (var oid in lstOids)
            {
                ObjectID objectID = new ObjectID();
                objectID.Int64Val = oid;
                ids.Append(objectID);
                objectID.Dispose();
            }
            res.AddSet(ids);
            res.MoveFirst();
            pOutCls.AddSet(res);
            ids.Dispose();
            res.Dispose();
            DebugTool.yDebugStrTime(String.Format("查询结果重置空间范围:{0}",
                                pOutCls.ClsName));
            // CalRange recomputes the output's extent after the bulk add.
            pOutCls.CalRange();
            DebugTool.yDebugStrTime(String.Format("查询结果图元个数:{0}", pOutCls.Count));
            DebugTool.yDebugStrTime(String.Format("结束空间查询图层:{0}...",
                                pSrcCls.ClsName));
            // Returns 1 even when no IDs matched; BridadorQuerySfclsByUrl checks pOutCls.Count
            // itself when bSaveEmpty is false.
            return 1;
        }
    }
}
