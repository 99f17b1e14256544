/*
 * Clips the layers of a MapGIS map, or single vector, annotation and raster classes, against a
 * region feature class and writes each result as a new class or file. An instance is set up
 * through its setters (clip class, output URL, layer list, overlay options, empty-result and
 * suffix flags). InitMapClipParam then caches the layer count, and ClipMap walks the map, rebuilds
 * group layers and sends each layer to a clipper chosen by its class type. Each clipper reprojects
 * the shared clip class to the source reference when isSameSRef reports a difference, runs a
 * static clip routine, and wraps the result in a new layer appended to the output map or group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.GeoMap;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.RasAnalysis;
using MapGIS.Analysis.SpatialAnalysis;
using Bridador.BaseOper;
using Bridador.BaseGisOper;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 裁剪类；
    /// </summary>
    public class BaseClip
    {
        /// <summary>
        /// 判断两个参考系是否一致
        /// </summary>
        /// <param name="ref1"></param>
        /// <param name="ref2"></param>
        /// <returns></returns>
        public static bool isSameSRef(SRefData ref1,SRefData ref2)
        {
            // Either reference missing gives false. The callers in this class test both for null
            // before calling, so this branch only matters to outside callers.
            if (ref1 == null || ref2 == null)
            {
                return false;
            }

            // Zone, zone type, Lon and SRS name must all match exactly, while the GCS and PCS
            // names need only agree on one of the two. Example: two references equal in everything
            // except GCSName but sharing PCSName compare as the same, so no ProjTrans is run for
            // them. Lon is compared with ==, so two values that differ only by rounding count as
            // different.
            if (ref1.Zone == ref2.Zone &&
                ref1.ZoneType == ref2.ZoneType &&
                (ref1.GCSName == ref2.GCSName ||
                ref1.PCSName == ref2.PCSName) &&
                ref1.Lon == ref2.Lon &&
                ref1.SRSName == ref2.SRSName)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断一个矩形是否完全落在另一个矩形范围之内
        /// </summary>
        /// <param name="rectIn">被判定的矩形</param>
        /// <param name="rectOut">对比判定矩形</param>
        /// <param name="dEps">比较判断偏差量</param>
        /// <returns>true-包含；false-不包含</returns>
        public static bool IsRectInRect(Rect rectIn, Rect rectOut, double dEps = 0.0001)
        {
            // Either rectangle missing means not contained, which in the clip routines turns off
            // the copy-without-cutting shortcut.
            if (rectIn == null || rectOut == null)
                return false;

            double xmin, ymin, xmax, ymax;
            xmin = rectIn.XMin - rectOut.XMin;
            xmax = rectIn.XMax - rectOut.XMax;
            ymin = rectIn.YMin - rectOut.YMin;
            ymax = rectIn.YMax - rectOut.YMax;
            // Each side may overshoot by up to dEps. Example with the default 0.0001: rectIn.XMin
            // 9.99995 against rectOut.XMin 10 gives -0.00005, which is not below -0.0001, so that
            // side still counts as inside. A value of 9.9998 would give -0.0002 and fail. Edges
            // that touch exactly count as inside.
            if (xmin >= -dEps && xmax <= dEps && ymin >= -dEps && ymax <= dEps)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判断一个矩形是另一个矩形的倍数
        /// </summary>
        /// <param name="rectIn">被判定的矩形</param>
        /// <param name="rectOut">对比判定矩形</param>
        /// <returns></returns>
        public static double dRectCmpRect(Rect rectIn, Rect rectOut)
        {
            // Returns 0 when either rectangle is missing. In the clip routines that value is below
            // 0.1, so a missing range sends line sources into the candidate-filtering path.
            if (rectIn == null || rectOut == null)
                return 0;

            double dret = 0;
            double dwidtInn = 0, dheighInn = 0;
            double dwidthOut = 0, dheighthOut = 0;
            double dAreaInn = 0, dArreaOut = 0;

            dwidtInn = rectIn.XMax - rectIn.XMin;
            dheighInn = rectIn.YMax - rectIn.YMin;

            dwidthOut = rectOut.XMax - rectOut.XMin;
            dheighthOut = rectOut.YMax - rectOut.YMin;

            dAreaInn = dwidtInn * dheighInn;
            dArreaOut = dwidthOut * dheighthOut;
            // The result is the area of rectIn divided by the area of rectOut. Example: rectIn 10
            // by 5 (area 50) against rectOut 20 by 10 (area 200) gives 0.25. When rectOut has zero
            // or negative area the division is skipped and rectIn's own area is returned, so a
            // degenerate outer rectangle yields a raw area rather than a ratio.
            if (dArreaOut > 0)
                dret = dAreaInn / dArreaOut;
            else
                dret = dAreaInn;

            return dret;
        }

        /// <summary>
        /// 初始化裁剪控制信息
        /// </summary>
        /// <param name="srcMap">被裁剪图件</param>
        /// <param name="outMap">裁剪输出图件</param>
        /// <returns></returns>
        public bool InitMapClipParam(Map srcMap, Map outMap)
        {
            // Only the source map is used; outMap is checked for null and nothing else.
            if ( srcMap == null || outMap == null)
            {
                return false;
            }

            // ClipMap's non-selective loop runs over this cached count rather than reading
            // srcMap.LayerCount again, so this must be called with the same map before ClipMap.
            // Until then the count is 0 and that loop clips nothing.
            m_nLayerCount = srcMap.LayerCount;
            if (m_nLayerCount <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置裁剪控制信息为快速模式
        /// </summary>
        /// <param name="bClipVer"></param>
        /// <returns></returns>
        public bool SetClipVer(Boolean bClipVer)
        {
            // The flag picks the routine in ClipSFLayer: true runs bridadorClipSFclsK9 and false
            // runs bridadorClipSFcls. Raster and annotation clipping do not read it.
            m_bClipVer = bClipVer;
            return true;
        }

        /// <summary>
        /// Stores the clip class that every clipper in this class uses and tries to cache its
        /// spatial reference. A null class returns false and leaves the previous clip class in
        /// place. When the class has no database, no reference manager or no reference for its
        /// SrID, the method still returns true with m_clipSref left null, and ClipSFLayer looks the
        /// reference up again the first time it runs.
        /// </summary>
        public bool SetClipCls(SFeatureCls pClipCls)
        {
            if (pClipCls == null)
            {
                return false;
            }

            if (pClipCls != null)
            {
                DebugTool.yDebugStr(string.Format("裁剪框url:{0}" , pClipCls.URL));
            }
            m_clipSFCls = pClipCls;
            // The reference is taken again on every call, so a later clip class is compared by its
            // own reference.
            m_clipSref = null;
            if (m_clipSref == null)
            {
                if (m_clipSFCls.GDataBase != null)
                {
                    if (m_clipSFCls.GDataBase.SpatialRefMng != null)
                    {

                        DebugTool.yDebugStr(string.Format("裁剪框url:{0}", m_clipSFCls.URL));
                        DebugTool.yDebugStr(string.Format("设置参照系...{0}", m_clipSFCls.SrID.ToString()));
                        if (m_clipSFCls.GDataBase.SpatialRefMng.Get(m_clipSFCls.SrID) != null)
                        {
                            DebugTool.yDebugStr("设置参照系...");
                            // Get is called twice with the same SrID, and the value cached is the
                            // Clone of the second result.
                            m_clipSref = m_clipSFCls.GDataBase.SpatialRefMng.Get(m_clipSFCls.SrID).Clone();
                            DebugTool.yDebugStr("设置参照系成功...");
                        }
                        else
                        {
                            DebugTool.yDebugStr("设置参照系失败...");
                        }
                    }
                    else
                    {
                        DebugTool.yDebugStr("m_clipSFCls.GDataBase.SpatialRefMng == null...");
                    }
                }
                else
                {
                    DebugTool.yDebugStr("m_clipSFCls.GDataBase == null...");
                }
            }
            return true;
        }

        /// <summary>
        /// 设置输出路径
        /// </summary>
        /// <param name="strOutURL"></param>
        /// <returns></returns>
        public bool SetOutDataURL(string strOutURL)
        {
            // Only null is refused here. An empty string is stored, but ClipSFLayer, ClipAClsLayer
            // and the raster clippers then return 0 for every layer. The stored value is the
            // parent to which '/sfcls/' or '/acls/' plus a class name is appended, and the raster
            // catalog clippers cut it at its last '/ds'.
            if (strOutURL == null)
            {
                return false;
            }

            m_strOutURL = strOutURL;
            return true;
        }

        /// <summary>
        /// 设置裁剪参与的图层
        /// <para>strLyrNames：参与裁剪图层列表，返回true</para>
        /// <para>strLyrNames：参与裁剪图层列表-空，默认全部裁剪，返回true</para>
        /// </summary>
        /// <param name="strLyrNames">图层列表用';'分割的用于裁剪的图层名字列表</param>
        /// <param name="split">分割符</param>
        /// <returns></returns>
        public bool SetClipLayers(string strLyrNames , char split)
        {
            // The list is cleared on every call. An empty name string turns selective mode off, so
            // every layer is clipped.
            if (m_strlist.Count > 0)
            {
                m_strlist.Clear();
            }

            // Null or empty input turns selective mode off, so ClipMap then clips every layer and
            // the per-layer name checks in the clippers are skipped.
            if (strLyrNames == null || strLyrNames == "")
            {
                m_shClipType = 0;
                return true;
            }

            // Names are stored exactly as split, with no trimming and with empty pieces kept.
            // Example: 'roads; rivers' split on ';' stores 'roads' and ' rivers', and a layer
            // named 'rivers' is then not found by the name checks.
            string[] strlist = strLyrNames.Split(split);
            int nCount = strlist.Length;
            if (nCount <= 0)
            {
                return true;
            }

            // Mode 1 makes ClipMap fetch layers by these names and makes each per-layer clipper
            // return 0 for a layer whose name is not listed.
            m_shClipType = 1;
            foreach (string str in strlist)
            {
                m_strlist.Add(str);
            }

            return true;
        }

        /// <summary>
        /// 设置裁剪的图层，是否包含裁剪图层
        /// </summary>
        /// <param name="bClipCurTJ"></param>
        public void SetClipCurTJ(bool bClipCurTJ = true)
        {
            // Only ClipMap reads this, in selective mode, where it is handed to
            // BaseMapOper.bridadorMapGetLayer when each listed layer is fetched.
            m_bClipCurTJ = bClipCurTJ;
        }

        /// <summary>
        /// 设置裁剪控制参数
        /// </summary>
        /// <param name="option"></param>
        /// <param name="dTolerance"></param>
        /// <param name="dMinLength"></param>
        /// <param name="dLinLRLength"></param>
        public void SetClipParam(OverlayOption option , double dTolerance, double dMinLength = 0.0001, double dLinLRLength = 0.001)
        {
            // A null option is replaced by a fresh clip option: clip overlay, attributes kept from
            // each side separately, info option file_2, and node cleaning, region validation and
            // label points turned off.
            if (option == null)
            {
                m_option = new OverlayOption();
                m_option.OverlayType = OverlayType.Clip;
                m_option.AttOptType = OverlayAttOptType.UseRespectively;
                m_option.InfoOptType = OverlayInfoOptType.InfoOption_file_2;
                m_option.CleanNode = false;
                m_option.ValidReg = false;
                m_option.LabelPnt = false;
            }
            else
            {
                m_option = option;
            }

            // The tolerance has no default and stays 0 until this method runs. The two lengths are
            // passed to the clip routines as dMinLength and dLinLRLength.
            m_dTolerance = dTolerance;
            m_dMinLength = dMinLength;
            m_dLinLRLength = dLinLRLength;
        }

        /// <summary>
        /// 设置是否将裁剪后为空的图元保存
        /// <para>已经在用户自己的对象里面判断，客户端实际未用该接口</para>
        /// </summary>
        /// <param name="bSaveEmpty"></param>
        public void SetSaveEmpty(bool bSaveEmpty)
        {
            // When false, ClipSFLayer, ClipACls, ClipAClsLayer, ClipRcat and ClipRds append a
            // result layer only if its class holds features or its raster has bands. The group
            // overload of ClipSFLayer does not read this flag and always appends.
            // bridadorClipSFclsByUrl takes its own bSaveEmpty argument instead.
            m_bSaveEmpty = bSaveEmpty;
        }

        /// <summary>
        /// 裁剪结果数据是否加后缀，防止在NTFS文件系统下文件异常的情况
        /// </summary>
        /// <param name="bIsSuffix"></param>

        public void SetIsUseSuffix(bool bIsSuffix)
        {
            // When true, every output class or raster name gets '_' plus the current year, month,
            // hour, minute, second and millisecond appended as plain numbers, with no separators,
            // no padding and no day of month.
            m_bIsSuffix = bIsSuffix;
        }

        public void SetFolderPath(string strfolder)
        {
            // Only ClipRdsLayer reads this, as a plain string prefix: the output file is
            // folderPath + name + '.msi', with no separator inserted. Example: 'clip/' with name
            // 'dem' gives 'clip/dem.msi', but 'clip' gives 'clipdem.msi'.
            folderPath = strfolder;
        }

        private bool IsLayerClipedValid(MapLayer pMapLayer)
        {
            if (pMapLayer == null)
                return false;

            // Outside selective mode every non-null layer passes. In selective mode a layer with a
            // null name, or with a name present in m_strlist, makes this return false, and any
            // other name returns true.
            if (m_shClipType == 1)
            {
                string str = pMapLayer.Name;

                switch (str)
                {
                    case null:
                        return false;

                    default: if (m_strlist.Contains(str))
                            return false;
                        break;
                }
            }

            return true;
        }

        public void AdjustResultMap(ref Map outMap)
        {
            if (outMap == null)
                return;

            int count = outMap.LayerCount;

            // Walks the top-level layers from last to first so that removing a group does not
            // shift the indexes still to be visited. Each group first has its nested empty groups
            // pruned and is then removed itself if nothing is left in it.
            for (int i = count - 1; i >= 0; i--)
            {
                MapLayer pMapLayer;
                pMapLayer = outMap.get_Layer(i);
                if (pMapLayer is MapGIS.GeoMap.GroupLayer)
                {

                    MapGIS.GeoMap.GroupLayer gplayer = pMapLayer as MapGIS.GeoMap.GroupLayer;

                    DelBlankGroupLayer(gplayer);

                    //如果是个空组，则删掉
                    if (gplayer.Count == 0)
                    {
                        outMap.Remove(gplayer);
                    }
                }
            }
        }

        /// <summary>
        /// 删除空的组图层
        /// </summary>
        /// <param name="gpLayerSrc"></param>
        private void DelBlankGroupLayer(GroupLayer gpLayerSrc)
        {
            if (gpLayerSrc == null)
                return;

            int count = gpLayerSrc.Count;

            // Does not remove gpLayerSrc itself. It only hands each child group, again in reverse
            // order, to the two-argument overload, with gpLayerSrc as the parent to remove it
            // from.
            for (int i = count - 1; i >= 0; i--)
            {
                MapLayer pMapLayer;
                pMapLayer = gpLayerSrc[i];
                if (pMapLayer is MapGIS.GeoMap.GroupLayer)
                {

                    MapGIS.GeoMap.GroupLayer gplayer = pMapLayer as MapGIS.GeoMap.GroupLayer;

                    DelBlankGroupLayer(gpLayerSrc, gplayer);
                }
            }
        }

        /// <summary>
        /// 递归地删除空的组图层
        /// </summary>
        /// <param name="gpLayerSrc"></param>
        /// <param name="gpLayer"></param>
        private void DelBlankGroupLayer(GroupLayer gpLayerSrc, GroupLayer gpLayer)
        {
            if (gpLayerSrc == null || gpLayer == null)
                return;

            int count = gpLayer.Count;

            // The emptiness test runs before the child groups are visited, so a group that becomes
            // empty only because its own children were removed in this pass is kept.
            // AdjustResultMap's own check after the call covers that case for top-level groups
            // only.
            if (count == 0)
            {
                gpLayerSrc.Remove(gpLayer);
            }

            // Children are visited from last to first so that a removal inside the recursion does
            // not shift the indexes of the children still to be visited.
            for (int i = count - 1; i >= 0; i--)
            {
                MapLayer pMapLayer;
                pMapLayer = gpLayer[i];
                if (pMapLayer is MapGIS.GeoMap.GroupLayer)
                {

                    MapGIS.GeoMap.GroupLayer gplayer = pMapLayer as MapGIS.GeoMap.GroupLayer;

                    DelBlankGroupLayer(gpLayer, gplayer);
                }
            }
        }

        /// <summary>
        /// 判断一个组图层中是否只有简单要素类图层
        /// </summary>
        /// <param name="pGroupLayer"></param>
        /// <returns></returns>
        private bool IsThereOnlyOCls(GroupLayer pGroupLayer)
        {
            // A null group and an empty group both count as holding only ObjectLayer layers.
            // Nested groups are searched recursively, and the first layer that is neither a group
            // nor an ObjectLayer returns false at once.
            if (pGroupLayer == null)
                return true;

            int count = 0;
            count = pGroupLayer.Count;

            for (int i = 0; i < count; i++)
            {
                MapLayer pMapLayer = null;
                pMapLayer = pGroupLayer[i];

                if (pMapLayer is MapGIS.GeoMap.GroupLayer)
                {
                    if (!IsThereOnlyOCls(pMapLayer as MapGIS.GeoMap.GroupLayer))
                    {
                        return false;
                    }
                }
                else    //不是组则判断是否是要素类
                {
                    if (!(pMapLayer is ObjectLayer))
                        return false;
                }
            }

            return true;
        }

        public int ClipMap(Map srcMap, ref Map outMap)
        {

            if ( outMap == null || srcMap == null)
                return 0;

            // Returns the sum of the ClipLayer and ClipGroupLayer results. ClipLayer returns 1 for
            // any non-null layer whatever happened inside, so the total counts layers visited
            // rather than layers that produced output. Example: a map of three plain layers, one a
            // raster catalog that fails to clip, still returns 3.
            int retClip = 0;

            //如果参与裁剪的图层为选择模式，则从链表中获取图层进行裁剪
            if (m_shClipType == 1)
            {
                foreach (string str in m_strlist)
                {
                    //每个地图图层作为一个组图层进行叠加
                    //创建mapLayer
                    MapLayer mapLayerOverlaied = BaseMapOper.bridadorMapGetLayer(srcMap, str, m_bClipCurTJ);

                    retClip += ClipLayer(mapLayerOverlaied, ref outMap);
                }
            }
            //如果图参与裁剪的图层为非选择模式，则对所有的满足类型的图层进行裁剪
            else
            {
                DebugTool.yDebugStr("非固定模式裁剪");
                // Layers are visited in source order, so the output layers keep that order. A
                // group layer recreates its group in outMap before its children are clipped into
                // it.
                for (int i = 0; i < m_nLayerCount; i++)
                {
                    MapLayer pMapLayer = srcMap.get_Layer(i);
                    if (pMapLayer == null)
                        continue;

                    //如果是组图层

                    if (pMapLayer is GroupLayer)
                    {

                        GroupLayer gpl = pMapLayer as GroupLayer;

                        if (gpl == null)
                            continue;

                        retClip += ClipGroupLayer(gpl, ref outMap);
                    }
                    else    //不是组就是图层
                    {
                        retClip += ClipLayer(pMapLayer, ref outMap);
                    }
                }
            }
            return retClip;
        }
        
        /// <summary>
        /// 模拟原先的组图层的裁剪图层
        /// </summary>
        /// <param name="srcGpLayer"></param>
        /// <param name="outMap"></param>
        /// <returns></returns>
        private int ClipGroupLayer(GroupLayer srcGpLayer , ref Map  outMap)
        {
            if (srcGpLayer == null ||  outMap == null)
                return 0;

            int retClip = 0;
            int nGpLayerCount = srcGpLayer.Count;
            GroupLayer outGpLayer = new GroupLayer();
            // A source group with no children returns 0 before any output group is appended.
            if (nGpLayerCount <= 0)
                return 0;

            outGpLayer.Name = srcGpLayer.Name;
            outGpLayer.State = srcGpLayer.State;
            //在结果图件中创建出相同结构的组图件
            int nAppnd = outMap.Append(outGpLayer);
            if (nAppnd < 0)
                return 0;

            for (int i = 0; i < nGpLayerCount; i++)
            {
                MapLayer pMapLayer = srcGpLayer[i];
                if (pMapLayer == null)
                    continue;

                //如果是组图层则递归地Clip
                if (pMapLayer is GroupLayer)
                {

                    GroupLayer gpl = pMapLayer as GroupLayer;

                    if (gpl == null)
                        continue;

                    // Nested groups go to the overload that appends into a group, so the output
                    // keeps the same nesting as the source.
                    retClip += ClipGroupLayer(gpl, ref outGpLayer);
                }
                else
                {
                    //如果不是组图层，则必然是简单要素层或注记层
                    retClip += ClipLayer(pMapLayer, ref outGpLayer);
                }
            }
            return retClip;
        }

        /// <summary>
        /// 模拟原先的组图层的裁剪图层
        /// </summary>
        /// <param name="srcGpLayer"></param>
        /// <param name="outGpLayer"></param>
        /// <returns></returns>
        private int ClipGroupLayer(GroupLayer srcGpLayer, ref GroupLayer outGpLayer)
        {
            if (srcGpLayer == null || outGpLayer == null)
                return 0;

            int retClip = 0;
            int nGpLayerCount = srcGpLayer.Count;
            // Same steps as the map overload one level down: the new group takes the source name
            // and state and is appended to its parent group before the children are clipped into
            // it.
            GroupLayer gplayer = new GroupLayer();
            if (nGpLayerCount <= 0)
                return 0;

            gplayer.Name = srcGpLayer.Name;
            gplayer.State = srcGpLayer.State;
            //在结果图件中创建出相同结构的组图件
            int nAppnd = outGpLayer.Append(gplayer);
            if (nAppnd < 0)
                return 0;

            for (int i = 0; i < nGpLayerCount; i++)
            {
                MapLayer pMapLayer = srcGpLayer[i];
                if (pMapLayer == null)
                    continue;

                //如果是组图层则递归地Clip
                if (pMapLayer is GroupLayer)
                {

                    GroupLayer gpl = pMapLayer as GroupLayer;

                    if (gpl == null)
                        continue;

                    retClip += ClipGroupLayer(gpl, ref gplayer);
                }
                else
                {
                    //如果不是组图层，则必然是简单要素层或注记层
                    retClip += ClipLayer(pMapLayer, ref gplayer);
                }
            }

            return retClip;
        }

        /// <summary>
        /// 裁剪不同类型的图层
        /// <para>图层List</para>
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="outMap"></param>
        /// <returns></returns>
        private int ClipLayer(MapLayer srcLayer , ref Map outMap)
        {
            if (srcLayer == null || outMap == null)
                return 0;

            // Layers of any other class type are skipped and nothing is created for them.
            switch (srcLayer.ClsType)
			{
                //裁剪简单要素类图层
                case XClsType.SFCls:
                    ClipSFLayer(srcLayer, ref outMap);
                    break;
                case XClsType.AnnotationCls:
                    ClipACls(srcLayer, ref outMap);
                    break;
                case XClsType.RasterCatalog:
                    ClipRcat(srcLayer , ref outMap);
                    break;
                case XClsType.RasterDataset:
                    ClipRds(srcLayer, ref outMap);
                    break;
                default:
                    break;
            }
            // The value is 1 for every non-null layer, whether or not the type-specific clipper
            // produced a layer, so this count does not separate success from failure.
            return 1;
        }
        
        /// <summary>
        /// 裁剪不同的图层类型
        /// <para>图层树方式</para>
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="gplayer"></param>
        /// <returns></returns>
        private int ClipLayer(MapLayer srcLayer, ref GroupLayer gplayer)
        {
            if (srcLayer == null || gplayer == null)
                return 0;

            // This group version has no RasterCatalog case, so raster catalog layers inside a
            // group are skipped, while at the top level ClipLayer hands them to ClipRcat.
            // Annotation layers go to ClipAClsLayer, which reads m_bSaveEmpty as ClipACls does.
            switch (srcLayer.ClsType)
            {
                //裁剪简单要素类图层
                case XClsType.SFCls:
                    ClipSFLayer(srcLayer, ref gplayer);
                    break;
                case XClsType.AnnotationCls:
                    ClipAClsLayer(srcLayer, ref gplayer);
                    break;
                case XClsType.RasterDataset:
                    ClipRds(srcLayer, ref gplayer);
                    break;
                default:
                    break;
            }

            return 1;
        }
        
        /// <summary>
        /// 对矢量图层进行裁剪  -- 输出为List
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="outMap"></param>
        /// <returns></returns>
        private int ClipSFLayer(MapLayer srcLayer, ref Map outMap)
        {
            if (srcLayer == null || outMap == null)
                return 0;

            // The REG vector layer is only a non-null container for the inner ClipSFLayer, which
            // points it at the new class through its URL.
            MapLayer pRetLayer = new VectorLayer(VectorLayerType.REG);
            int nret = ClipSFLayer(srcLayer, ref pRetLayer);
            if (nret <= 0)
                return 0;
            if (pRetLayer == null)
            {
                DebugTool.yDebugStr("mapLayer==null");
                return 0;
            }


            // With m_bSaveEmpty false, the layer is appended only when its data is a feature class
            // with at least one feature. A layer whose data is not a feature class is dropped but
            // the method still returns 1, while null data returns 0.
            if (!m_bSaveEmpty)
            {
                IBasCls pBasCls = pRetLayer.GetData();
                if (pBasCls == null)
                {
                    DebugTool.yDebugStr("basCls==null");
                    return 0;
                }

                SFeatureCls pSFCls = pBasCls as SFeatureCls;
                if (pSFCls != null)
                {
                    if (pSFCls.Count > 0)
                    {
                        DebugTool.yDebugStr("AppendLayer");
                        if (outMap.Append(pRetLayer) <= 0)
                            return 0;
                    }
                }
            }
            else
            {
                if (outMap.Append(pRetLayer) <= 0)
                    return 0;
            }

            return 1;
        }

        /// <summary>
        /// 对注记层进行裁剪 -- 输出为list
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="outMap"></param>
        /// <returns></returns>
        private int ClipACls(MapLayer srcLayer, ref Map outMap)
        {
            if (srcLayer == null || outMap == null)
                return 0;

            // The TXT vector layer is the container that the inner ClipAClsLayer connects to the
            // new annotation class.
            MapLayer pRetLayer = new VectorLayer(VectorLayerType.TXT);
            
            
            if (ClipAClsLayer(srcLayer, ref pRetLayer) <= 0)
                return 0;

            // With m_bSaveEmpty false, the layer is kept only if its data is an annotation class
            // holding at least one annotation. Otherwise it is dropped and 1 is still returned.
            if (!m_bSaveEmpty)
            {
                AnnotationCls acls = pRetLayer.GetData() as AnnotationCls;
                if (acls != null)
                {
                    if (acls.Count > 0)
                    {
                        if (outMap.Append(pRetLayer) <= 0)
                            return 0;
                    }
                }
            }
            else
            {
                if (outMap.Append(pRetLayer) <= 0)
                    return 0;
            }

            return 1;
        }

        /// <summary>
        /// 对栅格数据目录进行裁剪 -- 输出为list
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="outMap"></param>
        /// <returns></returns>
        private int ClipRcat(MapLayer srcLayer, ref Map outMap)
        {
            if (srcLayer == null || outMap == null || srcLayer.GetData() == null)
                return 0;

            // The layer's data must be a RasterCatalog; anything else returns 0 before any item is
            // clipped.
            if (!(srcLayer.GetData() is MapGIS.GeoDataBase.GeoRaster.RasterCatalog))
                return 0;

            RasterCatalog rasCata = srcLayer.GetData() as RasterCatalog;
            if (rasCata == null)
                return 0;

            int nNum = rasCata.GetItemNum();

            // Each item becomes its own raster layer in the output map.
            for (int i = 0; i < nNum; i++)
            {
                // A fresh RasterLayer is made for each item to pass ClipRcatLayer's null check. On
                // success ClipRcatLayer assigns the layer it builds to this reference.
                MapLayer pRetIRasLayer = new RasterLayer();
                if (ClipRcatLayer(srcLayer, i, ref pRetIRasLayer) <= 0)
                    continue;

                //在添加到结果图件前判断是否需要裁剪空栅格数据
                if (!m_bSaveEmpty)
                {
                    RasterDataSet rasOut = pRetIRasLayer.GetData() as RasterDataSet;

                    // With m_bSaveEmpty false, an item result is appended only if it is a raster
                    // dataset with at least one band. Failed items and refused appends are
                    // skipped, and the method returns 1 even when no item was added.
                    if (rasOut != null && rasOut.GetBandNum() > 0)
                    {
                        if (outMap.Append(pRetIRasLayer) <= 0)
                            continue;
                    }
                }
                else
                {
                    if (outMap.Append(pRetIRasLayer) <= 0)
                        continue;
                }
                
            }

            return 1;
        }

        /// <summary>
        /// 裁剪栅格数据到裁剪图内
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="outMap"></param>
        /// <returns></returns>
        private int ClipRds(MapLayer srcLayer, ref Map outMap)
        {
            if (srcLayer == null || outMap == null)
                return 0;

            // ClipRdsLayer assigns its own new RasterLayer, connected to the result file, to this
            // reference on success, so the layer appended below is the one it builds.
            MapLayer pRetLayer = new RasterLayer();
            if (ClipRdsLayer(srcLayer, ref pRetLayer) <= 0)
                return 0;

            // With m_bSaveEmpty false, the result is appended only when its data is a raster
            // dataset with at least one band. A result that is not a raster dataset is dropped
            // while 1 is still returned.
            if (!m_bSaveEmpty)
            {
                RasterDataSet raset = pRetLayer.GetData() as RasterDataSet;
                if (raset != null)
                {
                    int nBandCount = raset.GetBandNum();
                    if (nBandCount > 0)
                    {
                        if (outMap.Append(pRetLayer) <= 0)
                            return 0;
                    }
                }
            }
            else
            {
                if (outMap.Append(pRetLayer) <= 0)
                    return 0;
            }
            return 1;
        }

        /// <summary>
        /// 裁剪栅格数据到裁剪图内
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="gplayer"></param>
        /// <returns></returns>
        private int ClipRds(MapLayer srcLayer, ref GroupLayer gplayer)
        {
            // Appends into a group instead of the map; an Append result of 0 or less is treated as
            // failure.
            if (srcLayer == null || gplayer == null)
                return 0;

            MapLayer pRetLayer = new RasterLayer();
            if (ClipRdsLayer(srcLayer, ref pRetLayer) <= 0)
                return 0;

            if (!m_bSaveEmpty)
            {
                RasterDataSet raset = pRetLayer.GetData() as RasterDataSet;
                if (raset != null)
                {
                    int nBandCount = raset.GetBandNum();
                    if (nBandCount > 0)
                    {
                        if (gplayer.Append(pRetLayer) <= 0)
                            return 0;
                    }
                }
            }
            else
            {
                if (gplayer.Append(pRetLayer) <= 0)
                    return 0;
            }

            return 1;
        }
        
        /// <summary>
        /// 一个可写的矢量图层裁剪得到的矢量图层
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="gplayer"></param>
        /// <returns></returns>
        private int ClipSFLayer(MapLayer srcLayer  ,ref GroupLayer gplayer)
        {
            if (srcLayer == null || gplayer == null)
                return 0;

            MapLayer pRetLayer = new VectorLayer(VectorLayerType.REG);

            if (ClipSFLayer(srcLayer, ref pRetLayer) <= 0)
                return 0;

            // This group path appends the result without reading m_bSaveEmpty, so empty clipped
            // classes stay in the group. Only a negative Append result counts as failure here.
            if (gplayer.Append(pRetLayer) < 0)
                return 0;

            return 1;
        }

        /// <summary>
        /// 返回可写的矢量图层
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="outLayer">返回输出矢量图层</param>
        /// <returns></returns>
        private int ClipSFLayer(MapLayer srcLayer , ref MapLayer outLayer)
        {
            // Every output class is created under m_strOutURL, so a null, empty or blank output
            // URL returns 0 before anything is made. On success the caller's outLayer points at
            // the new class and takes the source layer's name, state, properties and display
            // settings.
            if (srcLayer == null || outLayer == null || string.IsNullOrWhiteSpace(m_strOutURL))
            {
                return 0;
            }

            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 0...");

            /** 1.----------------------------------**/
            string strOutName = "";
            string strOutURL = "";
            GeomType emRegType;
            DateTime now = DateTime.Now;

            //名字
            string pName = srcLayer.Name;
            // FullName and Subject are read from the source layer now and written onto the output
            // layer at the end, after the clip.
            object pFullName = srcLayer.GetProperty("FullName");
            //类型
            object pType = srcLayer.GetProperty("Subject");

            MapGIS.GeoMap.VectorLayer vBaseLayer = null;
            MapGIS.GeoMap.VectorLayer vOutLayer = null;

            MapGIS.GeoMap.SystemLibrary pSysLib = null;
            QueryDef pDispCondition = null;
            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 1...");
            if (srcLayer is MapGIS.GeoMap.VectorLayer)
            {
                DebugTool.yDebugStr("ClipSFLayer lyr2lyr 2...");
                vBaseLayer = srcLayer as MapGIS.GeoMap.VectorLayer;
                if (vBaseLayer != null)
                {
                    DebugTool.yDebugStr("ClipSFLayer lyr2lyr 3...");
                    // The symbol library and display condition are captured here and set on the
                    // result layer after it connects.
                    pSysLib = vBaseLayer.SysLibrary;
                    pDispCondition = vBaseLayer.GetDispCondition();
                }
            }

            // 有可能不许要裁剪某些图层类型，如裁剪数据完整性时：栅格数据不能直接按矢量框裁剪
            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 4...");
            // In selective mode a layer whose name is not in m_strlist returns 0 and nothing is
            // created. Outside selective mode this test never refuses.
            if (!m_strlist.Contains(pName) && m_shClipType == 1)
            {
                DebugTool.yDebugStr("ClipSFLayer lyr2lyr 5...");
                return 0;
            }

            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 6...");

            //1.2 获取原始图形的SFeatureCls
            IBasCls pBasCls = srcLayer.GetData();
            if (pBasCls == null)
                return 0;

            SFeatureCls sfclsSrc = pBasCls as SFeatureCls;
            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 7...");
            // Only layers backed by an SFeatureCls are clipped here; any other data returns 0.
            if (sfclsSrc == null)
            {
                DebugTool.yDebugStr("ClipSFLayer lyr2lyr 8...");
                return 0;
            }

            //1.3 获取原始图形的几何类型
            emRegType = sfclsSrc.GeomType;

            //1.4 名字可能唯一，如果不唯一再改
            strOutName = sfclsSrc.ClsName;
            // The output name starts from the source class name, not the layer name. Slashes are
            // then removed so the name cannot add path levels. Example: class 'roads/main' with
            // suffixes off gives m_strOutURL + '/sfcls/roadsmain'.
            if (m_bIsSuffix)
                strOutName = strOutName + "_" + now.Year + now.Month + now.Hour + now.Minute + now.Second + now.Millisecond;
            //2.1 先创建简单要素类
            //2.1.1 求出URL GetURLName

            strOutName = strOutName.Replace(@"/" , "");
            strOutURL = m_strOutURL + "/sfcls/" + strOutName;
            DebugTool.yDebugStr("创建结果简单要素类:" + strOutURL);


            //2.1.3创建簇
            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 9...");
            SFeatureCls sfclsNewRes = new SFeatureCls();
            // The result class takes the source geometry type, which the clip routines require:
            // they return 0 when source and output types differ.
            if (sfclsNewRes.Create(strOutURL, emRegType) <= 0)
            {
                DebugTool.yDebugStr("ClipSFLayer lyr2lyr 10...");
                return 0;
            }
            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 11...");
            //    2.2 执行投影转换

            SRefData srefSrc = srcLayer.GetSrefInfo();
            if (srefSrc != null)
            {
                DebugTool.yDebugStr("取原始图形的参考系:" + srefSrc.SRSName);
            }
            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 11a1...");
            // If SetClipCls could not obtain the clip reference, it is looked up again here, this
            // time without Clone. This runs before the reprojection test below, which needs both
            // references.
            if (m_clipSref == null)
            {

                DebugTool.yDebugStr("ClipSFLayer lyr2lyr 11a1...1");
                DataBase dbClip = m_clipSFCls.GDataBase;
                if (dbClip != null)
                {
                    DebugTool.yDebugStr("ClipSFLayer lyr2lyr 11a1...2");
                    SpatialRefMng srefMngClip = dbClip.SpatialRefMng;
                    if (srefMngClip != null)
                    {
                        DebugTool.yDebugStr("ClipSFLayer lyr2lyr 11a3...1");
                        DebugTool.yDebugStr(string.Format("取裁剪框的参照系:{0}...", m_clipSFCls.SrID));
                        m_clipSref = srefMngClip.Get(m_clipSFCls.SrID);
                        if (m_clipSref != null)
                        {
                            DebugTool.yDebugStr("取参照系成功:" + m_clipSref.SRSName);
                        }
                        else
                        {
                            DebugTool.yDebugStr("设置参照系失败...");
                        }
                    }
                    else
                    {
                        DebugTool.yDebugStr("m_clipSFCls.GDataBase.SpatialRefMng == null...");
                    }
                }
                else
                {
                    DebugTool.yDebugStr("m_clipSFCls.GDataBase == null...");
                }
            }

            // When both references are known and differ, ProjTrans is called on the clip class
            // with the source reference, and m_clipSref then records the source reference as the
            // clip reference. A later layer in the same reference therefore skips the transform.
            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 11a2...");
            //投影
            if (srefSrc != null && m_clipSref != null
                && !isSameSRef(srefSrc,m_clipSref))
            {
                DebugTool.yDebugStr("ClipSFLayer lyr2lyr 12...");
                DebugTool.yDebugStr("参考系不同,执行参考系转换");
                m_clipSFCls.ProjTrans(srefSrc);
                m_clipSref = srefSrc;
            }

            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 13...");
            //目标参考系
            SRefData srefRes = null;
            string strSRef = null;
            int nID = 0;

            // The output SrID is set from the source class's own reference: its SRS name is looked
            // up in the source database and then resolved by name in the result database with
            // GetID.
            DataBase dataBase = sfclsSrc.GDataBase;
            if (dataBase != null)
            {
                DebugTool.yDebugStr("ClipSFLayer lyr2lyr 13...1");
                SpatialRefMng refMng = dataBase.SpatialRefMng;
                if (refMng != null)
                {
                    DebugTool.yDebugStr("ClipSFLayer lyr2lyr 13...2");
                    srefRes = refMng.Get(sfclsSrc.SrID);
                    if (srefRes != null)
                    {
                        strSRef = srefRes.SRSName;
                    }
                    else
                    {
                        DebugTool.yDebugStr("ClipSFLayer lyr2lyr 13...2参考系为空");
                    }
                }
                else
                {
                    DebugTool.yDebugStr("sfcls.GDataBase.SpatialRefMng == null...");
                }
            }
            else
            {
                DebugTool.yDebugStr("sfcls.GDataBase == null...");
            }

            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 13...3");
            DataBase dataBaseResult = sfclsNewRes.GDataBase;
            if (dataBaseResult != null)
            {
                DebugTool.yDebugStr("ClipSFLayer lyr2lyr 13...4");
                SpatialRefMng refMng = dataBaseResult.SpatialRefMng;
                if (refMng != null)
                {
                    DebugTool.yDebugStr("赋结果简单要素类的参考系为:" + strSRef);
                    nID = refMng.GetID(strSRef);
                    sfclsNewRes.SrID = nID;
                }
                else
                {
                    DebugTool.yDebugStr("sfclsResult.GDataBase.SpatialRefMng == null...");
                }
            }
            else
            {
                DebugTool.yDebugStr("sfclsResult.GDataBase == null...");
            }

            DebugTool.yDebugStr("ClipSFLayer lyr2lyr 14...");

            //    2.3 执行裁剪
            long lncount = 0;
            if (sfclsSrc.Count > 0)
            {
                //快速模式
                if (m_bClipVer)
                {
                    // The minimum length and left/right test length are those of SetClipParam.
                    // bPickUp is true, so a source that lies wholly inside the clip extent is
                    // copied without cutting.
                    lncount = bridadorClipSFclsK9(sfclsSrc, sfclsNewRes, m_clipSFCls, m_option, m_dTolerance, m_dMinLength, m_dLinLRLength, true);
                }
                else
                {
                    lncount = bridadorClipSFcls(sfclsSrc, sfclsNewRes, m_clipSFCls, m_option, m_dTolerance, m_dMinLength, m_dLinLRLength, true);
                }

                
            }
            else
            {
                // An empty source is not handed to the clip routines, which return 0 for it.
                // Instead its fields are copied to the result and the count is set to 1, so an
                // empty result layer is still produced.
                lncount = 1;
                sfclsNewRes.Fields = sfclsSrc.Fields;
            }


            // On failure the new class is closed and 0 returned. It is not removed from the result
            // database, whereas the annotation path removes its class.
            if (lncount <= 0)
            {
                DebugTool.yDebugStrTime(string.Format("裁剪图层:{0}失败...", sfclsSrc.ClsName));
                
                sfclsNewRes.Close();
                return 0;
            }
            DebugTool.yDebugStrTime(string.Format("裁剪完后..."));
            //最后，将结果投影到原始图形的参考系上
            //投影
            DebugTool.yDebugStr(string.Format("裁剪完后，将裁剪结果投影到目标参照系上"));
            // After the clip the result SrID is set again, to the ID of the source reference's SRS
            // name in the result database. An ID of 0 or less leaves the earlier value in place.
            if (srefSrc != null)
            {
                DataBase dataBaseTar = sfclsNewRes.GDataBase;
                if (dataBaseTar != null)
                {
                    SpatialRefMng refMngTar = dataBaseTar.SpatialRefMng;
                    if (refMngTar != null)
                    {
                        int nIDTar = refMngTar.GetID(srefSrc.SRSName);
                        if (nIDTar > 0)
                        {
                            sfclsNewRes.SrID = nIDTar;
                        }
                    }
                }
            }
            // The class is closed and disposed before the layer is set up; the layer opens the
            // data again from strOutURL when ConnectData runs.
            sfclsNewRes.Close();
            sfclsNewRes.Dispose();

            DebugTool.yDebugStr("添加裁剪结果到图层");
            //2.4 将投影转换前后的数据放在一起
            outLayer.SetProperty("FullName", pFullName);
            outLayer.SetProperty("Subject", pType);

            outLayer.URL = strOutURL;//裁剪后的数据
            outLayer.Name = pName;
            outLayer.State = srcLayer.State;
            outLayer.ConnectData();

            // When the output is a vector layer it copies the region border display, border line
            // info, fill, follow-zoom setting and display condition from the source layer.
            if (outLayer is  MapGIS.GeoMap.VectorLayer)
            {
                vOutLayer = outLayer as MapGIS.GeoMap.VectorLayer;

                if (vOutLayer != null)
                {
                    if (pSysLib != null)
                    {
                        vOutLayer.SysLibrary = pSysLib;
                    }

                    vOutLayer.ShowRegBorder = vBaseLayer.ShowRegBorder;
                    vOutLayer.BorderLinInfo = vBaseLayer.BorderLinInfo;
                    vOutLayer.FillReg = vBaseLayer.FillReg;
                    vOutLayer.FollowZoom = vBaseLayer.FollowZoom;

                    vOutLayer.SetDispCondition(pDispCondition);
                }
            }
            return 1;
        }

        /// <summary>
        /// 返回一个注记层
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="gplayer"></param>
        /// <returns></returns>
        private int ClipAClsLayer(MapLayer srcLayer  ,ref GroupLayer gplayer)
        {
            if (srcLayer == null || gplayer == null)
                return 0;

            MapLayer pRetLayer = new VectorLayer(VectorLayerType.TXT);

            if (ClipAClsLayer(srcLayer, ref pRetLayer) <= 0)
                return 0;

            // Unlike the feature-class group path, this one reads m_bSaveEmpty and leaves out
            // annotation results with no entries.
            if (!m_bSaveEmpty)
            {
                AnnotationCls acls = pRetLayer.GetData() as AnnotationCls;
                if (acls != null)
                {
                    if (acls.Count > 0)
                    {
                        if (gplayer.Append(pRetLayer) <= 0)
                            return 0;
                    }
                }
            }
            else
            {
                if (gplayer.Append(pRetLayer) <= 0)
                    return 0;
            }
            return 1;
        }

        /// <summary>
        /// 将整个图层按照注记层处理
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="outLayer"></param>
        /// <returns></returns>
        private int ClipAClsLayer(MapLayer srcLayer  ,ref MapLayer outLayer)
        {
            // Needs a non-empty output URL. Annotation results go under m_strOutURL + '/acls/',
            // named after the source class, with the suffix and slash removal applied as for
            // feature classes.
            if (srcLayer == null || outLayer == null || m_strOutURL == null || m_strOutURL == "")
            {
                return 0;
            }

            string strInURL = "";
            string strOutName = "";
            string strOutURL = "";
            GeomType emRegType;
            DateTime now = DateTime.Now;

            // The new annotation class is built on the clip class's database and then created at
            // strOutURL.
            DataBase pDB = m_clipSFCls.GDataBase;

            //名字
            string pName = srcLayer.Name;
            object pFullName = srcLayer.GetProperty("FullName");
            //类型
            object pType = srcLayer.GetProperty("Subject");

            MapGIS.GeoMap.VectorLayer vBaseLayer = null;
            MapGIS.GeoMap.VectorLayer vOutLayer = null;

            MapGIS.GeoMap.SystemLibrary pSysLib = null;
            if (srcLayer is MapGIS.GeoMap.VectorLayer)
            {
                vBaseLayer = srcLayer as MapGIS.GeoMap.VectorLayer;
                if (vBaseLayer != null)
                {
                    pSysLib = vBaseLayer.SysLibrary;
                }
            }
            // 有可能不许要裁剪某些图层类型，如裁剪数据完整性时：栅格数据不能直接按矢量框裁剪
            if (!m_strlist.Contains(pName) && m_shClipType == 1)
            {
                return 0;
            }

            //1.2 获取原始图形的StAnnoLayer

            IBasCls pBasCls = srcLayer.GetData();
            AnnotationCls acls = pBasCls as AnnotationCls;
            if (acls == null)
                return 0;

            // The annotation class name, not the layer name, is the base of the output name.
            strInURL = acls.ClsName;

            //1.4 名字可能唯一，如果不唯一再改
            strOutName = strInURL;
            if (m_bIsSuffix)
                strOutName = strOutName + "_" + now.Year + now.Month + now.Hour + now.Minute + now.Second + now.Millisecond;

            //2.1 先创建注记类
            //2.1.1 求出URL GetURLName

            strOutName = strOutName.Replace(@"/" , "");
            strOutURL = m_strOutURL + "/acls/" + strOutName;

            AnnotationCls pOutACls = new AnnotationCls(pDB);
            pOutACls.Create(strOutURL);

            //    2.2 执行投影转换

            SRefData srefSrc = srcLayer.GetSrefInfo();
            // The clip reference is read fresh from the manager here; m_clipSref is neither used
            // nor updated by this path.
            SRefData srefClip = m_clipSFCls.GDataBase.SpatialRefMng.Get(m_clipSFCls.SrID);

            if (srefSrc != null && srefClip != null
                && !isSameSRef(srefSrc,srefClip))
            {
                m_clipSFCls.ProjTrans(srefSrc);
            }

            //    2.3 执行裁剪
            long retClip = bridadorClipAnncls(acls, pOutACls, m_clipSFCls, m_option, m_dTolerance);
            // Only the shared option and tolerance reach the annotation clip; the minimum and
            // left/right lengths set by SetClipParam are not passed.
            if (retClip <= 0)
            {
                // On failure the class is closed if open and then removed from pDB by its ID
                // before 0 is returned.
                int nID = pOutACls.ClsID;
                if (pOutACls.HasOpen())
                    pOutACls.Close();


                AnnotationCls.Remove(pDB, nID);
                return 0;
            }

            //最后，将结果投影到原始图形的参考系上
            //投影
            if (srefSrc != null)
            {
                DataBase dataBaseTar = pOutACls.GDataBase;
                if (dataBaseTar != null)
                {
                    SpatialRefMng refMngTar = dataBaseTar.SpatialRefMng;
                    if (refMngTar != null)
                    {
                        int nIDTar = refMngTar.GetID(srefSrc.SRSName);
                        if (nIDTar > 0)
                        {
                            pOutACls.SrID = nIDTar;
                        }
                    }
                }
            }

            //2.5 将投影转换后的数据放在一起
            outLayer.SetProperty("FullName", pFullName);
            outLayer.SetProperty("Subject", pType);

            outLayer.URL = strOutURL;
            outLayer.Name = pName;
            outLayer.State = srcLayer.State;
            outLayer.ConnectData();

            if (outLayer is MapGIS.GeoMap.VectorLayer)
            {
                vOutLayer = outLayer as MapGIS.GeoMap.VectorLayer;
                if (vOutLayer != null)
                {
                    if (pSysLib != null)
                    {
                        vOutLayer.SysLibrary = pSysLib;
                    }
                }
            }

            // The class is closed only after the layer has connected to it by URL.
            if (pOutACls.HasOpen())
                pOutACls.Close();

            return 1;
        }

        /// <summary>
        ///  返回一个栅格数据集类型
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="outLayer"></param>
        /// <returns></returns>
        private int ClipRcatLayer(MapLayer srcLayer,  ref MapLayer outLayer)
        {

            // Clips a whole raster catalog in one call and needs a non-empty output URL and a clip
            // class. On success outLayer is replaced by a new RasCatalogLayer.
            if (srcLayer == null || outLayer == null || m_strOutURL == null || m_strOutURL == "" || m_clipSFCls == null)
            {
                return 0;
            }


            string strOutName = "";
            string strOutURL = "";
            GeomType emRegType;
            DateTime now = DateTime.Now;

            DataBase pDB = m_clipSFCls.GDataBase;

            //名字
            string pName = srcLayer.Name;
            object pFullName = srcLayer.GetProperty("FullName");
            //类型
            object pType = srcLayer.GetProperty("Subject");

            // 有可能不许要裁剪某些图层类型，如裁剪数据完整性时：栅格数据不能直接按矢量框裁剪
            if (!m_strlist.Contains(pName) && m_shClipType == 1)
            {
                return 0;
            }

            RasterCatalog rcatSrc = srcLayer.GetData() as RasterCatalog;

            RasImgSubset rasImgSub = new RasImgSubset();

            //1.4 名字可能唯一，如果不唯一再改
            strOutName = rcatSrc.ClsName;
            if (m_bIsSuffix)
                strOutName = strOutName + "_" + now.Year + now.Month + now.Hour + now.Minute + now.Second + now.Millisecond;
            //2.1 先创建目录影像
            //2.1.1 求出URL GetURLName

            strOutName = strOutName.Replace(@"/" , "");
            // The lower-cased value is stored back into m_strOutURL, so every later clip through
            // this object, vector ones included, uses the lower-case path.
            m_strOutURL = m_strOutURL.ToLower();
            int nPosDs = m_strOutURL.LastIndexOf("/ds");
            if (nPosDs < 0)
                return 0;

            // The catalog URL is built from the part of the output URL before its last '/ds'.
            // Example: an output URL of the form P + '/ds/set' gives P + '/rcat/' + name. Without
            // '/ds' the method returns 0 before any clip.
            strOutURL = string.Format("{0}/rcat/{1}", m_strOutURL.Substring(0, nPosDs), strOutName);

            rasImgSub.SetData(rcatSrc);
            // Uses bilinear interpolation with the OutToMapScope clip method, and only a positive
            // return counts as success.
            if (rasImgSub.RsClipCatalogBySFCls(m_clipSFCls, (sbyte)RasterInterpMethod.Bilinear, (sbyte)RasterClipMethod.OutToMapScope, strOutURL) > 0)
            {

                //给结果加投影
                RasterCatalog rcatRes = new RasterCatalog();
                rcatRes.OpenByURL(strOutURL);
                SRefData refSrc = srcLayer.GetSrefInfo();
                // With no source reference the SrID is 0; otherwise it is the ID of the source SRS
                // name in the result catalog's database.
                int nRefSrcID = refSrc == null ? 0 : rcatRes.GDataBase.SpatialRefMng.GetID(refSrc.SRSName);

                // The source catalog's ClsInfo object receives the new SrID and is written to the
                // result catalog through SetInfo.
                RcatInfo pInfoOut = rcatSrc.ClsInfo as RcatInfo;
                pInfoOut.SrID = nRefSrcID;
                rcatRes.SetInfo(pInfoOut);

                MapLayer mapLay = new RasCatalogLayer();
                mapLay.URL = strOutURL;
                mapLay.ConnectData();
                // outLayer is replaced by the new catalog layer, which then takes the result
                // reference, the source name and the source state.
                outLayer = mapLay;
                outLayer.SetSrefInfo(rcatRes.GDataBase.SpatialRefMng.Get(nRefSrcID));
                outLayer.Name = pName;
                outLayer.State = srcLayer.State;
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 裁剪栅格数据集
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="nIndex"></param>
        /// <param name="outLayer"></param>
        /// <returns></returns>
        private int ClipRcatLayer(MapLayer srcLayer, int nIndex , ref MapLayer outLayer)
        {
            // Clips one item of a raster catalog, chosen by index, into a standalone raster under
            // '/ras/'. On success outLayer is replaced by a new RasterLayer.
            if (srcLayer == null || outLayer == null || m_strOutURL == null || m_strOutURL == "" || m_clipSFCls == null)
            {
                return 0;
            }


            string strInURL = "";
            string strOutName = "";
            string strOutURL = "";
            GeomType emRegType;
            DateTime now = DateTime.Now;

            DataBase pDB = m_clipSFCls.GDataBase;

            //名字
            string pName = srcLayer.Name;
            object pFullName = srcLayer.GetProperty("FullName");
            //类型
            object pType = srcLayer.GetProperty("Subject");

            MapGIS.GeoMap.VectorLayer vBaseLayer = null;
            MapGIS.GeoMap.VectorLayer vOutLayer = null;

            MapGIS.GeoMap.SystemLibrary pSysLib = null;
            if (srcLayer is MapGIS.GeoMap.VectorLayer)
            {
                vBaseLayer = srcLayer as MapGIS.GeoMap.VectorLayer;
                if (vBaseLayer != null)
                {
                    pSysLib = vBaseLayer.SysLibrary;
                }
            }
            // 有可能不许要裁剪某些图层类型，如裁剪数据完整性时：栅格数据不能直接按矢量框裁剪
            if (!m_strlist.Contains(pName) && m_shClipType == 1)
            {
                return 0;
            }

            RasterCatalog rcatSrc = srcLayer.GetData() as RasterCatalog;
            // A null item returns 0, which ClipRcat treats as an item to skip.
            RasterDataSet pRasDataSet = rcatSrc.GetItem(nIndex);
            if (pRasDataSet == null)
            {
                return 0;
            }

            //获取图层类名
            strInURL = pRasDataSet.ClsName;

            //1.4 名字可能唯一，如果不唯一再改
            strOutName = strInURL;
            if (m_bIsSuffix)
                strOutName = strOutName + "_" + now.Year + now.Month + now.Hour + now.Minute + now.Second + now.Millisecond;
            //2.1 先创建目录影像
            //2.1.1 求出URL GetURLName

            strOutName = strOutName.Replace(@"/" , "");
            m_strOutURL = m_strOutURL.ToLower();
            int nPosDs = m_strOutURL.LastIndexOf("/ds");
            if (nPosDs < 0)
                return 0;

            // Uses the same '/ds' cut as the whole-catalog overload, lower-casing m_strOutURL
            // again, but places the raster under '/ras/' and names it after the item's class name.
            strOutURL = m_strOutURL.Substring(0, nPosDs) + "/ras/" + strOutName;

            //    2.2 执行投影转换

            SRefData srefSrc = srcLayer.GetSrefInfo();
            // The clip class is reprojected as in the other raster paths, and m_clipSref is not
            // touched.
            SRefData srefClip = m_clipSFCls.GDataBase.SpatialRefMng.Get(m_clipSFCls.SrID);

            if (srefSrc != null && srefClip != null
                && !isSameSRef(srefSrc,srefClip))
            {
                m_clipSFCls.ProjTrans(srefSrc);
            }

            //    2.3 执行裁剪
            RasImgSubset rasImgSub = new RasImgSubset();
            // Band numbers are one-based and cover every band. Example: a three-band item gives
            // [1, 2, 3].
            long nBandCount = pRasDataSet.BandCount;
            int[] bands = new int[nBandCount];
            for (int i = 0; i < nBandCount; i++)
            {
                bands[i] = i + 1;
            }
            rasImgSub.SetData(pRasDataSet, bands);
            // This path passes 3 as the interpolation argument, where ClipRdsLayer and
            // bridadorClipRds pass 2.
            sbyte emInter = 3;
            // Before each clip, SetRasParam(false) rewrites the raster parameter file so that it
            // records that no pyramid prompt dialog is wanted.
            SetRasParam(false);
            // Only a return value above 0 counts as success, as in bridadorClipRds; otherwise 0 is
            // returned and no layer is made.
            if (rasImgSub.RsClipImageBySFCls(m_clipSFCls, (byte)0, emInter, strOutURL) > 0)
            {


                MapLayer mapLay = new RasterLayer();
                mapLay.URL = strOutURL;
                mapLay.ConnectData();
                outLayer = mapLay;
                outLayer.Name = pName;
                outLayer.State = srcLayer.State;

                if (outLayer is MapGIS.GeoMap.VectorLayer)
                {
                    vOutLayer = outLayer as MapGIS.GeoMap.VectorLayer;
                    if (vOutLayer != null)
                    {
                        if (pSysLib != null)
                        {
                            vOutLayer.SysLibrary = pSysLib;
                        }
                    }
                }
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 将栅格数据裁剪到一个栅格数据结果中
        /// </summary>
        /// <param name="srcLayer"></param>
        /// <param name="outLayer"></param>
        /// <returns></returns>
        private int ClipRdsLayer(MapLayer srcLayer,  ref MapLayer outLayer)
        {
            // Clips a single raster dataset layer into a file under folderPath and, on success,
            // replaces outLayer with a RasterLayer on that file.
            if (srcLayer == null || outLayer == null || m_strOutURL == null || m_strOutURL == "" || m_clipSFCls == null)
            {
                return 0;
            }


            string strInURL = "";
            string strOutName = "";
            string strOutURL = "";
            GeomType emRegType;
            DateTime now = DateTime.Now;
            DataBase pDB = m_clipSFCls.GDataBase;

            //名字
            string pName = srcLayer.Name;
            object pFullName = srcLayer.GetProperty("FullName");
            //类型
            object pType = srcLayer.GetProperty("Subject");

            MapGIS.GeoMap.VectorLayer vBaseLayer = null;
            MapGIS.GeoMap.VectorLayer vOutLayer = null;

            MapGIS.GeoMap.SystemLibrary pSysLib = null;

			string strTempURL = null;
			string strExt = null;
			int nPos = 0;
            if (srcLayer is MapGIS.GeoMap.VectorLayer)
            {
                vBaseLayer = srcLayer as MapGIS.GeoMap.VectorLayer;
                if (vBaseLayer != null)
                {
                    pSysLib = vBaseLayer.SysLibrary;
                }
            }
            // 有可能不许要裁剪某些图层类型，如裁剪数据完整性时：栅格数据不能直接按矢量框裁剪
            if (!m_strlist.Contains(pName) && m_shClipType == 1)
            {
                return 0;
            }

            RasterDataSet rdsSrc = srcLayer.GetData() as RasterDataSet;
			if (rdsSrc == null)
			{
				return 0;
			}
			//获取图层类名
			strInURL = rdsSrc.ClsName;
			// The base name drops the extension after the last '.' and then any directory before
			// the last backslash. Example: 'maps\dem.tif' becomes 'dem'. The extension step runs
			// first, so 'a.b\c' loses everything from the dot and becomes 'a'. A dot at position 0
			// is kept.
			nPos = strInURL.LastIndexOf(".");
			if(nPos > 0)
			{
				strExt = strInURL.Substring(nPos);
				strInURL = strInURL.Substring(0 , nPos);
			}
			nPos = strInURL.LastIndexOf(@"\");
			if(nPos > 0)
			{
				strInURL = strInURL.Substring(nPos + 1);
			}

            //1.4 名字可能唯一，如果不唯一再改
            strOutName = strInURL;
            if (m_bIsSuffix)
                strOutName = strOutName + "_" + now.Year + now.Month + now.Hour + now.Minute + now.Second + now.Millisecond;
            //2.1 先创建目录影像
            //2.1.1 求出URL GetURLName

            strOutName = strOutName.Replace(@"/" , "");
			strTempURL = m_strOutURL;
			nPos = strTempURL.LastIndexOf("/");
			if (nPos > 0)
			{
				strTempURL = strTempURL.Remove(nPos);
			}

			nPos = strTempURL.LastIndexOf("/");
			if (nPos > 0)
			{
				strTempURL = strTempURL.Remove(nPos);
			}
			strOutURL = m_strOutURL + "/ras/" + strOutName;

            //    2.2 执行投影转换

            SRefData srefSrc = srcLayer.GetSrefInfo();
            SRefData srefClip = m_clipSFCls.GDataBase.SpatialRefMng.Get(m_clipSFCls.SrID);

            if (srefSrc != null && srefClip != null
                && !isSameSRef(srefSrc,srefClip))
            {
                m_clipSFCls.ProjTrans(srefSrc);
            }

            //    2.3 执行裁剪
            RasImgSubset rasImgSub = new RasImgSubset();
            long nBandCount = rdsSrc.BandCount;
            int[] bands = new int[nBandCount];
            for (int i = 0; i < nBandCount; i++)
            {
                bands[i] = i + 1;
            }
            rasImgSub.SetData(rdsSrc, bands);
            // IsAddClipAOI is turned off for this clip.
            rasImgSub.IsAddClipAOI(false);
            sbyte emInter = 2;
            SetRasParam(false);
			// The result is written to a '.msi' file under folderPath, not under m_strOutURL, so
			// SetFolderPath must be called first. With the default empty folderPath the path is
			// just the name plus '.msi'.
			string outpath = string.Format("{0}{1}.msi", folderPath, strOutName);
			if (rasImgSub.RsClipImageBySFCls(m_clipSFCls, (byte)0, emInter, outpath) > 0)
			{
                // A new RasterLayer replaces the caller's layer object and connects to the written
                // file.
                outLayer = new RasterLayer();
                outLayer.URL = outpath;
                outLayer.ConnectData();
                outLayer.Name = pName;
                outLayer.State = srcLayer.State;

                if (outLayer is MapGIS.GeoMap.VectorLayer)
                {
                    vOutLayer = outLayer as MapGIS.GeoMap.VectorLayer;
                    if (vOutLayer != null)
                    {
                        if (pSysLib != null)
                        {
                            vOutLayer.SysLibrary = pSysLib;
                        }
                    }
                }
				return 1;
            }
			else
			{
				// The log line records the file path that failed; 0 is returned and outLayer is
				// left as the caller passed it.
				DebugTool.yDebugStr(string.Format("裁剪栅格数据集失败，保存路径{0}", outpath));
				return 0;
			}


        }

        /// <summary>
        /// 设置栅格裁剪是否使用金字塔
        /// </summary>
        /// <param name="showDialog"></param>
        /// <returns></returns>
        static bool SetRasParam(bool showDialog)
        {
            bool ret = false;

            // The file sits in the MapGIS configuration directory. When it is absent nothing is
            // written and false is returned.
            string cfgFolder = MapGIS.GeoDataBase.Config.EnvConfig.GetConfigDirectory(MapGIS.GeoDataBase.Config.SysConfigDirType.Config);

            string rsPath = System.IO.Path.Combine(cfgFolder, "RsParameterSet.xml");

            if (System.IO.File.Exists(rsPath))
            {
                System.Xml.XmlNode node = null;
                System.Xml.XmlElement elem = null;
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // XmlResolver is null, so loading does not resolve external resources the file
                // might reference.
                doc.XmlResolver = null;
                doc.Load(rsPath);

                // Two layouts are handled. In the first, the element that says whether a prompt
                // dialog is needed, under the pyramid layer settings, gets curval '是' or '否' and
                // realval '1' or '0'. Example: showDialog false writes '否' and '0'.
                var xnode = doc.SelectSingleNode("系统配置/金字塔层设置/是否需要提示对话框");
                if (xnode != null)
                {
                    if (xnode is System.Xml.XmlElement)
                    {
                        (xnode as System.Xml.XmlElement).SetAttribute("curval", showDialog ? "是" : "否");
                        (xnode as System.Xml.XmlElement).SetAttribute("realval", showDialog ? "1" : "0");
                        // The file is saved on every call that finds the element, even when the
                        // values were already the same.
                        doc.Save(rsPath);
                        ret = true;
                    }
                }
                else
                {
                    // Fallback layout: the pyramid-build prompt element under the raster dataset
                    // settings stores the inverse flag in 'value', so showDialog false writes '1'
                    // and true writes '0'.
                    node = doc.SelectSingleNode("系统配置/栅格数据集/金字塔构建提示");
                    if (node != null)
                    {
                        elem = node as System.Xml.XmlElement;

                        if (elem != null)
                        {
                            elem.SetAttribute("value", showDialog ? "0" : "1");
                            doc.Save(rsPath);
                            ret = true;
                        }
                    }
                }
            }

            // True only when one of the two elements was found and the file was saved.
            return ret;
        }

        /// <summary>
        /// 提供快速接口，由用户自己管理生成结果路径
        /// <para>成功返回结果路径：bridadorClipSFclsByUrl</para>
        /// <para>失败返回空路径："";</para>
        /// </summary>
        /// <param name="bSaveEmpty">是否保存裁剪后为空的结果</param>
        /// <returns></returns>
        public static string bridadorClipSFclsByUrl(string strSrcURL, string strOutURL, SFeatureCls sfclsClip, SRefData refTarget, OverlayOption option = null, double dTolerance = 0.0001, double dMinLength = 0.0001, double dLinLRLength = 0.001, bool bPickUp = false, bool bClipK9Ver = false, bool bSaveEmpty = true)
        {
            // Failures return an empty string. An empty clip result with bSaveEmpty false returns
            // null, and success returns the full URL of the new class.
            string strRet = "";

            SRefData refSrc = null;
            SFeatureCls sfclsSrcCls = new SFeatureCls();
            SFeatureCls sfclsOutCls = new SFeatureCls();

            GeomType emRegType = GeomType.Default;
            string strGuid = "";
            string strFile = "";

            // A null clip class or a blank source or output URL ends the call before anything is
            // opened; the finally block still runs.
            try
            {
                //1.0选择新创建的
                if (!(sfclsClip != null && !string.IsNullOrWhiteSpace(strSrcURL)) || string.IsNullOrWhiteSpace(strOutURL))
                    return strRet;


                // The clip class must already have a positive class ID.
                int nClip = sfclsClip.ClsID;
                if (nClip <= 0)
                    return strRet;


                strGuid = sfclsClip.URL;
                strFile = sfclsClip.ClsName;
                // The source is opened by URL. The finally block closes and disposes both the
                // source and the output on every exit path, including these early returns.
                if (!sfclsSrcCls.Open(strSrcURL))
                    return strRet;

                //1.1获取原始图形的几何类型
                emRegType = sfclsSrcCls.GeomType;

                //1.4 名字可能唯一，如果不唯一再改
                string strOldSrcName = sfclsSrcCls.ClsName;
                string strOldSrcAlias = sfclsSrcCls.AliasName;

                //先创建簇
                strOutURL = strOutURL + @"/sfcls/" + strOldSrcName + @"_" + System.Guid.NewGuid();
                // The output URL is strOutURL + '/sfcls/' + source class name + '_' + a new GUID,
                // so each call creates a distinct class, and this full URL is what the method
                // returns.
                int nRetCreateOut = sfclsOutCls.Create(strOutURL, emRegType);
                if (nRetCreateOut <= 0)
                    return strRet;


                //2.1获取裁剪框投影
                SRefData refClip = sfclsSrcCls.GDataBase.SpatialRefMng.Get(sfclsSrcCls.SrID);
                // refClip is read from the source class and refClipDes from the clip class. The
                // output class takes refClip's SRS name as its reference, and ProjTrans is called
                // on the clip class with refClip when the two differ.
                SRefData refClipDes = sfclsClip.GDataBase.SpatialRefMng.Get(sfclsClip.SrID);
                // If the source reference is not found, the output keeps no reference and the
                // clip runs without reprojection.
                if (refClip != null)
                    sfclsOutCls.SrID = sfclsOutCls.GDataBase.SpatialRefMng.GetID(refClip.SRSName);
                //存储转换
                if (refClip != null && refClipDes != null
                    && !isSameSRef(refClip,refClipDes))
                {
                    sfclsClip.ProjTrans(refClip);
                }

                //2.3 执行裁剪
                if (bClipK9Ver)
                {
                    // The K9 routine runs when bClipK9Ver is set. bPickUp is passed through, so a
                    // source lying inside the clip range can be copied whole.
                    if (bridadorClipSFclsK9(sfclsSrcCls, sfclsOutCls, sfclsClip, option, dTolerance, dMinLength, dLinLRLength, bPickUp) > 0)
                    {
                        //文件坐标是否为空
                        if (bSaveEmpty == false)
                        {
                            // With bSaveEmpty false an empty result gives null rather than the
                            // URL, and the class created above stays in the database.
                            if (sfclsOutCls.Count <= 0)
                            {
                                sfclsOutCls.Close();
                                strRet = null;
                            }
                            else
                            {
                                //接结果投影到原始图形的参考系上
                                //投影
                                if (refTarget != null)
                                {
                                    // refTarget, when given, is applied to the output through
                                    // ProjTrans after a successful clip. Otherwise the output
                                    // keeps the source reference set earlier.
                                    sfclsOutCls.ProjTrans(refTarget);
                                }

                                strRet = strOutURL;
                            }
                        }
                        else
                        {

                            //最后，如果裁剪结果成功，将结果投影到原始图形的参考系上
                            //投影
                            if (refTarget != null)
                            {
                                sfclsOutCls.ProjTrans(refTarget);
                            }

                            strRet = strOutURL;
                        }
                    }
                }
                else
                {
                    // The non-K9 routine returns 0 for an empty source, so such a source yields an
                    // empty string here.
                    if (bridadorClipSFcls(sfclsSrcCls, sfclsOutCls, sfclsClip, option, dTolerance, dMinLength, dLinLRLength, bPickUp) > 0)
                    {
                        //文件坐标是否为空
                        if (bSaveEmpty == false)
                        {
                            if (sfclsOutCls.Count <= 0)
                            {
                                strRet = null;
                            }
                            else
                            {
                                //接结果投影到原始图形的参考系上
                                //投影
                                if (refTarget != null)
                                {
                                    sfclsOutCls.ProjTrans(refTarget);
                                }

                                strRet = strOutURL;
                            }
                        }
                        else
                        {

                            //最后，如果裁剪结果成功，将结果投影到原始图形的参考系上
                            //投影
                            if (refTarget != null)
                            {
                                sfclsOutCls.ProjTrans(refTarget);
                            }

                            strRet = strOutURL;
                        }
                    }
                }
                return strRet;
            }
            finally
            {
                if (refSrc != null)
                { refSrc.Dispose(); }
                // Both classes are closed and disposed here whatever happened, so callers open the
                // result again by the returned URL.
                if (sfclsSrcCls != null)
                {
                    sfclsSrcCls.Close();
                    sfclsSrcCls.Dispose();
                }
                if (sfclsOutCls != null)
                {
                    sfclsOutCls.Close();
                    sfclsOutCls.Dispose();
                }
            }
        }
        
        /// <summary>
        /// 注记数据裁剪
        /// </summary>
        /// <param name="pSrcCls"></param>
        /// <param name="pOutCls"></param>
        /// <param name="sfclsClip"></param>
        /// <param name="option"></param>
        /// <param name="dTolerance"></param>
        /// <param name="dMinLength"></param>
        /// <param name="dLinLRLength"></param>
        /// <returns></returns>
        public static long bridadorClipAnncls(AnnotationCls pSrcCls, AnnotationCls pOutCls, SFeatureCls sfclsClip, OverlayOption option = null, double dTolerance = 0.0001, double dMinLength = 0.0001, double dLinLRLength = 0.001)
        {
            // Returns 1 when SpatialAnalysis.Clip reports success and 0 otherwise, including when
            // any required argument is missing.
            if (!(pSrcCls != null && pOutCls != null) || sfclsClip == null)
            { return 0; }

            bool bret = false;

            //1 选择适当的叠加分析类型
            SpatialAnalysis sa = new SpatialAnalysis();
            sa.Tolerance = dTolerance;
            // The option is passed as given, null included.
            bret = sa.Clip(pSrcCls, sfclsClip, pOutCls, option);

            if (sa != null)
            {
                sa.Dispose();
            }

            if (bret)
            {
                return 1;
            }
            else
                return 0;
        }

        /// <summary>
        /// 对简单要素类进行裁剪
        /// <para>已公布接口</para>
        /// <para>裁剪框不能为点或线类型，输出的几何类型必须与源数据一致</para>
        /// <para>option为空时默认带属性裁剪</para>
        /// </summary>
        /// <param name="pSrcCls"></param>
        /// <param name="pOutCls"></param>
        /// <param name="sfclsClip"></param>
        /// <param name="option"></param>
        /// <param name="dTolerance"></param>
        /// <param name="dMinLength"></param>
        /// <param name="dLinLRLength"></param>
        /// <param name="bPickUp"></param>
        /// <returns></returns>
        public static long bridadorClipSFcls(SFeatureCls pSrcCls, SFeatureCls pOutCls, SFeatureCls sfclsClip, OverlayOption option = null, double dTolerance = 0.0001, double dMinLength = 0.0001, double dLinLRLength = 0.001, bool bPickUp = false)
        {
            //处理参数
            if (!(pSrcCls != null && pOutCls != null) || sfclsClip == null)
            { return 0; }

            // An empty source or an empty clip class returns 0, which callers read as failure.
            // ClipSFLayer handles an empty source itself before calling.
            if (pSrcCls.Count <= 0)
                return 0;
            if (sfclsClip.Count <= 0)
                return 0;

            GeomType emSrcRegType = pSrcCls.GeomType;
            GeomType emOutRegType = pOutCls.GeomType;
            GeomType emRegType = sfclsClip.GeomType;

            long nRetCount = 0;
            //裁剪输出的对象类型必须与源对象类型一致
            if (emSrcRegType != emOutRegType)
                return 0;
            // Point and line clip classes are refused, and the output class must already have the
            // source's geometry type.
            if (emRegType == GeomType.Point || emRegType == GeomType.Line)
                return 0;


            DebugTool.yDebugStrTime(string.Format("开始裁剪图层:{0}...", pSrcCls.ClsName));

            bool bret = false;

            //裁剪参数设置
            SPOverlayOption optionSPClip = new SPOverlayOption();
            // Only the overlay type, attribute option and info option are copied into the
            // SPOverlayOption. CleanNode, ValidReg and LabelPnt from the caller's option are not
            // carried over.
            if (option == null)
            {
                optionSPClip = new SPOverlayOption();
                optionSPClip.OverlayType = OverlayType.Clip;
                optionSPClip.AttOptType = OverlayAttOptType.UseRespectively;
                optionSPClip.InfoOptType = OverlayInfoOptType.InfoOption_file_2;
            }
            else
            {
                optionSPClip = new SPOverlayOption();
                optionSPClip.OverlayType = option.OverlayType;
                optionSPClip.AttOptType = option.AttOptType;
                optionSPClip.InfoOptType = option.InfoOptType;
            }


            SpatialAnalysis sa = new SpatialAnalysis();
            sa.MinLength = dMinLength;
            sa.Tolerance = dTolerance;

            //选择适当的叠加分析类型
            DebugTool.yDebugStrTime(string.Format("执行裁剪:被裁剪图元个数{0},裁剪框图元个数{1}", pSrcCls.Count, sfclsClip.Count));
            // Clip and ClipInvert go to SP_Clip; any other overlay type goes to SP_OverLay with
            // the same option.
            if (optionSPClip.OverlayType == OverlayType.Clip || optionSPClip.OverlayType == OverlayType.ClipInvert)
            {
                bret = sa.SP_Clip(pSrcCls, sfclsClip, pOutCls, optionSPClip);
            }
            else
            {
                bret = sa.SP_OverLay(pSrcCls, sfclsClip, pOutCls, optionSPClip);
            }

            DebugTool.yDebugStrTime(string.Format("裁剪结果重算面积并重置空间范围:{0}", pOutCls.ClsName));
            // The output range is recalculated whether or not the clip succeeded.
            pOutCls.CalRange();

            if (optionSPClip != null)
                optionSPClip.Dispose();

            if (sa != null)
                sa.Dispose();

            DebugTool.yDebugStrTime(string.Format("结束裁剪图层:{0}...", pSrcCls.ClsName));

            if (bret)
                return 1;

            return 0;
        }

        /// <summary>
        /// 不带提速方法的裁剪方法
        /// </summary>
        /// <param name="pSrcCls"></param>
        /// <param name="pOutCls"></param>
        /// <param name="sfclsClip"></param>
        /// <param name="option"></param>
        /// <param name="dTolerance"></param>
        /// <param name="dMinLength"></param>
        /// <param name="dLinLRLength"></param>
        /// <param name="bPickUp"></param>
        /// <returns></returns>
        public static long bridadorClipSFcls_bak(SFeatureCls pSrcCls, SFeatureCls pOutCls, SFeatureCls sfclsClip, OverlayOption option = null, double dTolerance = 0.0001, double dMinLength = 0.0001, double dLinLRLength = 0.001, bool bPickUp = false)
        {
            //处理参数
            if (!(pSrcCls != null && pOutCls != null) || sfclsClip == null)
            { return 0; }

            if (pSrcCls.Count <= 0)
                return 0;
            if (sfclsClip.Count <= 0)
                return 0;

            GeomType emSrcRegType = pSrcCls.GeomType;
            GeomType emOutRegType = pOutCls.GeomType;
            GeomType emRegType = sfclsClip.GeomType;

            long nRetCount = 0;
            //裁剪输出的对象类型必须与源对象类型一致
            if (emSrcRegType != emOutRegType)
                return 0;
            if (emRegType == GeomType.Point || emRegType == GeomType.Line)
                return 0;


            DebugTool.yDebugStrTime(string.Format("开始裁剪图层:{0}...", pSrcCls.ClsName));
            //1.矢量快速裁剪判断
            Rect rcSrc = pSrcCls.Range;
            if (rcSrc == null)
            {
                pSrcCls.CalRange();
                rcSrc = pSrcCls.Range;
            }
            Rect rcClip = sfclsClip.Range;
            if (rcClip == null)
            {
                sfclsClip.CalRange();
                rcClip = sfclsClip.Range;
            }
            // The fast path needs the source range inside the clip range within the default 0.0001
            // and needs bPickUp set. The whole source is then copied into the output with
            // bridadorClsCopy and 1 is returned with no cutting.
            bool bFastClip = IsRectInRect(rcSrc, rcClip);
            // dIO is the clip-range area over the source-range area. Example: a clip range of 100
            // square units over a source range of 2000 gives 0.05, below 0.1, so a line source
            // goes through candidate filtering.
            double dIO = dRectCmpRect(rcClip, rcSrc);
            // rcSrc is not needed after these two tests. rcClip is kept for the index queries and
            // disposed at the end.
            if (rcSrc != null)
            { rcSrc.Dispose(); }
            //2.快速裁剪特殊处理
            SPOverlayOption optionSPClip;
            DataBase dbTempClsSrc = null;
            SpatialAnalysis sa = null;
            bool bret = false;
            if (bFastClip && bPickUp)
            {
                DebugTool.yDebugStrTime(string.Format("拷贝数据:{0}", pSrcCls.ClsName));
                BaseClsOper.bridadorClsCopy(pOutCls, pSrcCls);

                DebugTool.yDebugStrTime(string.Format("结束裁剪图层:{0}...", pSrcCls.ClsName));
                return 1;
            }

            SFeatureCls clsSrc = pSrcCls;

            //只对线数据做优化，因为点的实际并不大
            if ((dIO < 0.1 || sfclsClip.Count < 100) && emSrcRegType == GeomType.Line)
            {
                //3.1使用内存临时要素类代替矢量数据临时工作
                DebugTool.yDebugStrTime(string.Format("创建临时简单要素类:{0}", pSrcCls.ClsName));
                // Candidates are copied into a temporary class opened from the source, and that
                // class is clipped instead of the source. A null temporary class frees its
                // database and returns 0.
                IVectorCls clsBase = BaseClsOper.bridadorOpenTempClsFromCls(pSrcCls, out dbTempClsSrc);
                if (clsBase != null)
                    clsSrc = clsBase as SFeatureCls;
                else
                {
                    if (dbTempClsSrc != null)
                        DataBase.FreeTempDB(dbTempClsSrc);
                    return 0;
                }

                //抽取ID号
                List<long> slist = new List<long>();
                
                // Candidate IDs come from one of three searches. With fewer than 100 clip features
                // and more than 10000 source features, one rectangle query runs per clip feature.
                // Otherwise, for a URL that bridadorUrlGetDbType accepts and more than 10000
                // features, BaseGeometryOper.RectAskList queries the whole clip range. Otherwise a
                // spatial index is built for the source geometry type and queried with the clip
                // range.
                if (sfclsClip.Count < 100 && pSrcCls.Count > 10000)
                {
                    DebugTool.yDebugStrTime(string.Format("筛选数据(采用逐个图元矩形查询):{0}", pSrcCls.ClsName));
                    RecordSet rsClip = sfclsClip.Select();
                    if (rsClip != null)
                    {
                        for (bool bContinue = rsClip.MoveFirst(); bContinue != rsClip.IsBOF && bContinue != rsClip.IsEOF; bContinue = rsClip.MoveNext())
                        {
                            long id = rsClip.CurrentID;
                            if (id <= 0)
                                continue;

                            Rect rc = sfclsClip.GetRect(id);
                            if (rc == null)
                                continue;

                            QueryDef condition = new QueryDef();
                            condition.CursorType = SetCursorType.ReadOnly;
                            condition.SetRect(rc);

                            RecordSet rs = pSrcCls.Select(condition);
                            if (rs != null)
                            {
                                for (bool barc = rs.MoveFirst(); barc != rs.IsBOF && barc != rs.IsEOF; barc = rs.MoveNext())
                                {
                                    // Contains skips IDs already found, so a line touching several
                                    // clip rectangles is copied once; each check scans the whole
                                    // list.
                                    if (!slist.Contains(rs.CurrentID))
                                    {
                                        slist.Add(rs.CurrentID);
                                    }
                                }

                                rs.Detach();
                                rs.Dispose();
                            }
                            condition.Dispose();
                            rc.Dispose();
                        }
                        rsClip.Detach();
                        rsClip.Dispose();
                    }
                }
                else
                if (BaseUrlOper.bridadorUrlGetDbType(pSrcCls.URL) && pSrcCls.Count > 10000)
                {
                    DebugTool.yDebugStrTime(string.Format("筛选数据(采用平台矩形查询):{0}", pSrcCls.ClsName));
                    slist = BaseGeometryOper.RectAskList(pSrcCls, rcClip);
                }
                else
                //国土索引优化
                {
                    DebugTool.yDebugStrTime(string.Format("筛选数据(采用国土矩形索引):{0}", pSrcCls.ClsName));
                    RegIndex pRegIndex = null;
                    PntIndex pPntIndex = null;
                    LinIndex pLinIndex = null;
                    switch (emSrcRegType)
                    {
                        case GeomType.Point:
                            DebugTool.yDebugStrTime(string.Format("建立空间索引:{0}", pSrcCls.ClsName));
                            pPntIndex = new PntIndex(pSrcCls);
                            DebugTool.yDebugStrTime(string.Format("空间索引矩形查询:{0}", pSrcCls.ClsName));
                            slist = pPntIndex.RectAskToList(rcClip,false);
                            break;
                        case GeomType.Line:
                            DebugTool.yDebugStrTime(string.Format("建立空间索引:{0}", pSrcCls.ClsName));
                            pLinIndex = new LinIndex(pSrcCls);
                            DebugTool.yDebugStrTime(string.Format("空间索引矩形查询:{0}", pSrcCls.ClsName));
                            slist = pLinIndex.RectAskToList(rcClip, false);
                            break;
                        case GeomType.Reg:
                            DebugTool.yDebugStrTime(string.Format("建立空间索引:{0}", pSrcCls.ClsName));
                            pRegIndex = new RegIndex(pSrcCls);
                            DebugTool.yDebugStrTime(string.Format("空间索引矩形查询:{0}", pSrcCls.ClsName));
                            slist = pRegIndex.RectAskToList(rcClip, false);
                            break;
                    }
                }

                // No candidate IDs means nothing to clip, and 0 is returned.
                if (slist == null || slist.Count <= 0)
                    return 0;

                DebugTool.yDebugStrTime(string.Format("开始拷贝筛选数据:{0},个数:{1}", pSrcCls.ClsName,
                    slist.Count));
                // Only the candidate features are copied into the temporary class.
                BaseClsOper.bridadorClsCopy(clsSrc, pSrcCls, slist);
                DebugTool.yDebugStrTime(string.Format("结束拷贝筛选数据:{0},个数:{1}", pSrcCls.ClsName, slist.Count));
            }

            if (clsSrc == null || clsSrc.Count <= 0)
                return 0;

            //3.1裁剪参数设置
            DebugTool.yDebugStrTime(string.Format("裁剪参数设置:{0}", pSrcCls.ClsName));
            optionSPClip = new SPOverlayOption();
            if (option == null)
            {
                optionSPClip = new SPOverlayOption();
                optionSPClip.OverlayType = OverlayType.Clip;
                optionSPClip.AttOptType = OverlayAttOptType.UseRespectively;
                optionSPClip.InfoOptType = OverlayInfoOptType.InfoOption_file_2;
            }
            else
            {
                optionSPClip = new SPOverlayOption();
                optionSPClip.OverlayType = option.OverlayType;
                optionSPClip.AttOptType = option.AttOptType;
                optionSPClip.InfoOptType = option.InfoOptType;
            }


            sa = new SpatialAnalysis();
            sa.MinLength = dMinLength;
            sa.Tolerance = dTolerance;
            //3.2选择适当的叠加分析类型
            DebugTool.yDebugStrTime(string.Format("执行裁剪:被裁剪图元个数{0},裁剪框图元个数{1}", clsSrc.Count, sfclsClip.Count));
            // Point and region sources use SP_Clip for Clip and ClipInvert and SP_OverLay for any
            // other overlay type.
            if (emSrcRegType == GeomType.Point || emSrcRegType == GeomType.Reg)
            {
                if (optionSPClip.OverlayType == OverlayType.Clip || optionSPClip.OverlayType == OverlayType.ClipInvert)
                {
                    if (BaseUrlOper.bridadorUrlGetDbType(clsSrc.URL) && sfclsClip.Count > 1000)
                    {
                        bret = sa.SP_Clip(clsSrc, sfclsClip, pOutCls, optionSPClip);
                    }
                    else
                    {
                        bret = sa.SP_Clip(clsSrc, sfclsClip, pOutCls, optionSPClip);
                    }
                }
                else
                {
                    if (BaseUrlOper.bridadorUrlGetDbType(clsSrc.URL) && sfclsClip.Count > 1000)
                    {
                        bret = sa.SP_OverLay(clsSrc, sfclsClip, pOutCls, optionSPClip);
                    }
                    else
                    {
                        bret = sa.SP_OverLay(clsSrc, sfclsClip, pOutCls, optionSPClip);
                    }
                }
            }
            //SP_OverLay 暂不支持国土裁剪，库ClipObj出现错误，国土裁剪也得不到正确结果
            else if (emSrcRegType == GeomType.Line)
            {
                //3.3透传并调用保留线裁剪操作或叠置复合功能，并赋拓扑、面域化
                optionSPClip.OverlayType = OverlayType.Overlay_KeepLine_Clip;
                // Line sources run with Overlay_KeepLine_Clip, whatever overlay type the caller
                // chose.
                if (BaseUrlOper.bridadorUrlGetDbType(clsSrc.URL) && sfclsClip.Count > 1000)
                {
                    bret = sa.SP_OverLay(clsSrc, sfclsClip, pOutCls, optionSPClip);
                }
                else
                {
                    bret = sa.SP_OverLay(clsSrc, sfclsClip, pOutCls, optionSPClip);
                }

                //3.4功能未开放，乘边进行废弃数据过滤
                if (bret)
                {
                    //3.4.1剔除无用线,直接使用内存方式进行判断
                    DebugTool.yDebugStrTime(string.Format("剔除无用线:{0}", pOutCls.ClsName));
                    // After a successful line overlay, the 2D points of each result line are
                    // tested against a region index of the clip class in mode 1 with dLinLRLength.
                    // A line with no region on either side is collected and deleted once the
                    // record set is detached.
                    RegIndex pRegIndex = new RegIndex(sfclsClip);
                    if (pRegIndex != null)
                    {
                        long lLID = 0;
                        long lrID = 0;
                        long lLineID = 0;

                        QueryDef condition = new QueryDef();
                        condition.CursorType = SetCursorType.ReadOnly;
                        RecordSet rs = pOutCls.Select(condition);
                        if (rs != null && pOutCls.Count > 0)
                        {
                            //可能有属性连接变长，所以用临时链表集合图元ID
                            List<long> rectIDList = new List<long>();

                            for (bool bContinue = rs.MoveFirst(); bContinue != rs.IsBOF && bContinue != rs.IsEOF; bContinue = rs.MoveNext())
                            {
                                lLineID = rs.CurrentID;
                                IGeometry pGeo = rs.Geometry;
                                if (pGeo != null && (pGeo is GeoVarLine))
                                {
                                    GeoVarLine pGeoLine = pGeo as GeoVarLine;
                                    Dots dots = pGeoLine.Get2Dots();
                                    lLID = 0;
                                    lrID = 0;
                                    pRegIndex.GetLinLRReg(dots, ref lLID, ref lrID, 1, dLinLRLength);
                                    if (lLID == 0 && lrID == 0)
                                    {
                                        rectIDList.Add(lLineID);
                                    }

                                    dots.Dispose();
                                    pGeoLine.Dispose();
                                }

                                ((IDisposable)pGeo).Dispose();
                            }
                            rs.Detach();
                            if (rectIDList.Count > 0)
                            {
                                foreach (long id in rectIDList)
                                {
                                    pOutCls.Delete(id);
                                }
                            }
                        }
                        condition.Dispose();
                    }
                }
            }

            DebugTool.yDebugStrTime(string.Format("裁剪结果重算面积并重置空间范围:{0}", pOutCls.ClsName));
            pOutCls.CalRange();

            // The temporary class and its database are freed only when one was opened.
            if (dbTempClsSrc != null)
            {
                BaseClsOper.bridadorFreeTempCls(clsSrc, dbTempClsSrc);
            }
            if (optionSPClip != null)
                optionSPClip.Dispose();

            if (sa != null)
                sa.Dispose();

            DebugTool.yDebugStrTime(string.Format("结束裁剪图层:{0}...", pSrcCls.ClsName));
            if (rcClip != null)
                rcClip.Dispose();

            if (bret)
                return 1;

            return 0;
        }

        /// <summary>
        /// 裁剪图元之类的所有节点之间的连接信息，供以上裁剪操作使用；
        /// 保留共边基于100步以内的拓扑连接信息，大于则不能保证共边连接关系
        /// </summary>
        /// <param name="pSrcCls"></param>
        /// <param name="pOutCls"></param>
        /// <param name="sfclsClip"></param>
        /// <param name="option"></param>
        /// <param name="dTolerance"></param>
        /// <param name="dMinLength"></param>
        /// <param name="dLinLRLength"></param>
        /// <param name="bPickUp"></param>
        /// <returns></returns>
        public static long bridadorClipSFclsK9(SFeatureCls pSrcCls, SFeatureCls pOutCls, SFeatureCls sfclsClip, OverlayOption option = null, double dTolerance = 0.0001, double dMinLength = 0.0001, double dLinLRLength = 0.001, bool bPickUp = false)
        {
            //处理参数
            if (!(pSrcCls != null && pOutCls != null) || sfclsClip == null)
            { return 0; }

            // The guards are the same as in bridadorClipSFcls. An empty source or clip class,
            // different source and output types, or a point or line clip class return 0.
            if (pSrcCls.Count <= 0)
                return 0;
            if (sfclsClip.Count <= 0)
                return 0;

            GeomType emSrcRegType = pSrcCls.GeomType;
            GeomType emOutRegType = pOutCls.GeomType;
            GeomType emRegType = sfclsClip.GeomType;

            long nRetCount = 0;
            //裁剪输出的对象类型必须与源对象类型一致
            if (emSrcRegType != emOutRegType)
                return 0;
            if (emRegType == GeomType.Point || emRegType == GeomType.Line)
                return 0;


            DebugTool.yDebugStrTime(string.Format("开始裁剪图层:{0}...", pSrcCls.ClsName));
            //1.矢量快速裁剪判断
            Rect rcSrc = pSrcCls.Range;
            if (rcSrc == null)
            {
                pSrcCls.CalRange();
                rcSrc = pSrcCls.Range;
            }
            Rect rcClip = sfclsClip.Range;
            if (rcClip == null)
            {
                sfclsClip.CalRange();
                rcClip = sfclsClip.Range;
            }

            // Fast path: when the source range lies inside the clip range within 0.0001 and
            // bPickUp is set, the source is copied whole and 1 is returned with no cutting.
            bool bFastClip = IsRectInRect(rcSrc, rcClip);
            // Example: a source range 100 by 100 with a clip range 20 by 20 gives 400 / 10000 =
            // 0.04, so a line source goes through candidate filtering.
            double dIO = dRectCmpRect(rcClip, rcSrc);
            //2.快速裁剪特殊处理
            DataBase dbTempClsSrc = null;
            OverlayOption optionSPClip = null;
            bool bret = false;
            if (bFastClip && bPickUp)
            {
                DebugTool.yDebugStrTime(string.Format("拷贝数据:{0}", pSrcCls.ClsName));
                BaseClsOper.bridadorClsCopy(pOutCls, pSrcCls);

                DebugTool.yDebugStrTime(string.Format("结束裁剪图层:{0}...", pSrcCls.ClsName));
                return 1;
            }

            SFeatureCls clsSrc = pSrcCls;

            //只对线数据做优化，因为点的实际并不大
            if ((dIO < 0.1 || sfclsClip.Count < 100) && emSrcRegType == GeomType.Line)
            {
                //3.1使用内存临时要素类代替矢量数据临时工作
                DebugTool.yDebugStrTime(string.Format("创建临时简单要素类:{0}", pSrcCls.ClsName));
                // Candidate features are copied into a temporary class, and clsSrc points at that
                // copy from here on. The temporary database is released at the end through
                // bridadorFreeTempCls, and only when dbTempClsSrc was set.
                IVectorCls clsBase = BaseClsOper.bridadorOpenTempClsFromCls(pSrcCls, out dbTempClsSrc);
                if (clsBase != null)
                    clsSrc = clsBase as SFeatureCls;
                else
                    return 0;

                //抽取ID号
                List<long> slist = new List<long>();
                
                // The candidate search follows the same three strategies as bridadorClipSFcls_bak,
                // except that the clip rectangles are widened first and an empty clip record set
                // is skipped.
                if (sfclsClip.Count < 100 && pSrcCls.Count > 10000)
                {
                    DebugTool.yDebugStrTime(string.Format("筛选数据(采用逐个图元矩形查询):{0}", pSrcCls.ClsName));
                    RecordSet rsClip = sfclsClip.Select();
                    if (rsClip != null && rsClip.Count > 0)
                    {
                        for (bool bContinue = rsClip.MoveFirst(); bContinue != rsClip.IsBOF && bContinue != rsClip.IsEOF; bContinue = rsClip.MoveNext())
                        {
                            long id = rsClip.CurrentID;
                            if (id <= 0)
                                continue;

                            Rect rc = sfclsClip.GetRect(id);
                            if (rc == null)
                                continue;

                            //为了与平台结果保持一致
                            rc.XMax = rc.XMax + 0.01;
                            // Each clip rectangle is widened by 0.01 on every side before the
                            // query. Example: X from 10 to 20 becomes 9.99 to 20.01.
                            rc.XMin = rc.XMin - 0.01;
                            rc.YMax = rc.YMax + 0.01;
                            rc.YMin = rc.YMin - 0.01;

                            QueryDef condition = new QueryDef();
                            condition.CursorType = SetCursorType.ReadOnly;
                            condition.SetRect(rc);

                            RecordSet rs = pSrcCls.Select(condition);
                            if (rs == null)
                                continue;

                            for (bool barc = rs.MoveFirst(); barc != rs.IsBOF && barc != rs.IsEOF; barc = rs.MoveNext())
                            {
                                if (!slist.Contains(rs.CurrentID))
                                {
                                    slist.Add(rs.CurrentID);
                                }
                            }
                        }
                    }
                }
                else
                if (BaseUrlOper.bridadorUrlGetDbType(pSrcCls.URL) && pSrcCls.Count > 10000)
                {
                    DebugTool.yDebugStrTime(string.Format("筛选数据(采用平台矩形查询):{0}", pSrcCls.ClsName));
                    slist = BaseGeometryOper.RectAskList(pSrcCls, rcClip);
                }
                else
                //国土索引优化
                {
                    DebugTool.yDebugStrTime(string.Format("筛选数据(采用国土矩形索引):{0}", pSrcCls.ClsName));
                    RegIndex pRegIndex = null;
                    PntIndex pPntIndex = null;
                    LinIndex pLinIndex = null;
                    switch (emSrcRegType)
                    {
                        case GeomType.Point:
                            DebugTool.yDebugStrTime(string.Format("建立空间索引:{0}", pSrcCls.ClsName));
                            pPntIndex = new PntIndex(pSrcCls);
                            DebugTool.yDebugStrTime(string.Format("空间索引矩形查询:{0}", pSrcCls.ClsName));
                            slist = pPntIndex.RectAskToList(rcClip,false);
                            break;
                        case GeomType.Line:
                            DebugTool.yDebugStrTime(string.Format("建立空间索引:{0}", pSrcCls.ClsName));
                            pLinIndex = new LinIndex(pSrcCls);
                            DebugTool.yDebugStrTime(string.Format("空间索引矩形查询:{0}", pSrcCls.ClsName));
                            slist = pLinIndex.RectAskToList(rcClip, false);
                            break;
                        case GeomType.Reg:
                            DebugTool.yDebugStrTime(string.Format("建立空间索引:{0}", pSrcCls.ClsName));
                            pRegIndex = new RegIndex(pSrcCls);
                            DebugTool.yDebugStrTime(string.Format("空间索引矩形查询:{0}", pSrcCls.ClsName));
                            slist = pRegIndex.RectAskToList(rcClip, false);
                            break;
                    }
                }
                
                // When no candidate is found, 0 is returned before any clip.
                if (slist == null || slist.Count <= 0)
                    return 0;

                DebugTool.yDebugStrTime(string.Format("开始拷贝筛选数据:{0},个数:{1}", pSrcCls.ClsName,
                    slist.Count));
                // Candidates are copied with an extra true argument that the _bak routine does not
                // pass.
                BaseClsOper.bridadorClsCopy(clsSrc, pSrcCls, slist, true);
                DebugTool.yDebugStrTime(string.Format("结束拷贝筛选数据:{0},个数:{1}", pSrcCls.ClsName, slist.Count));
            }
            else
            {
                // Otherwise the source itself is clipped, no temporary database is involved, and
                // dbTempClsSrc stays null.
                clsSrc = pSrcCls;
            }

            if (clsSrc == null || clsSrc.Count <= 0)
                return 0;

            //3.1裁剪参数设置
            DebugTool.yDebugStrTime(string.Format("裁剪参数设置:{0}", pSrcCls.ClsName));
            // Unlike bridadorClipSFcls, this routine keeps an OverlayOption and also copies
            // CleanNode, ValidReg and LabelPnt from the caller. A null option turns all three off.
            if (option == null)
            {
                optionSPClip = new OverlayOption();
                optionSPClip.OverlayType = OverlayType.Clip;
                optionSPClip.AttOptType = OverlayAttOptType.UseRespectively;
                optionSPClip.InfoOptType = OverlayInfoOptType.InfoOption_file_2;
                optionSPClip.CleanNode = false;
                optionSPClip.ValidReg = false;
                optionSPClip.LabelPnt = false;
            }
            else
            {
                optionSPClip = new OverlayOption();
                optionSPClip.OverlayType = option.OverlayType;
                optionSPClip.AttOptType = option.AttOptType;
                optionSPClip.InfoOptType = option.InfoOptType;
                optionSPClip.CleanNode = option.CleanNode;
                optionSPClip.ValidReg = option.ValidReg;
                optionSPClip.LabelPnt = option.LabelPnt;
            }

            SpatialAnalysis sa = new SpatialAnalysis();
            sa.MinLength = dMinLength;
            sa.Tolerance = dTolerance;
            //3.2选择适当的叠加分析类型
            DebugTool.yDebugStrTime(string.Format("执行裁剪:被裁剪图元个数{0},裁剪框图元个数{1}", clsSrc.Count, sfclsClip.Count));
            if (emSrcRegType == GeomType.Point || emSrcRegType == GeomType.Reg)
            {
                // Point and region sources always use tolerance 0.001 here, whatever dTolerance
                // was.
                sa.Tolerance = 0.001;
                if (optionSPClip.OverlayType == OverlayType.Clip || optionSPClip.OverlayType == OverlayType.ClipInvert)
                {
                    // The Ex variants are used when bridadorUrlGetDbType accepts the source URL
                    // and the clip class has more than 1000 features; otherwise Clip or OverLay
                    // runs.
                    if (BaseUrlOper.bridadorUrlGetDbType(clsSrc.URL) && sfclsClip.Count > 1000)
                    {
                        bret = sa.ClipEx(clsSrc, sfclsClip, pOutCls, optionSPClip);
                    }
                    else
                    {
                        bret = sa.Clip(clsSrc, sfclsClip, pOutCls, optionSPClip);
                    }
                }
                else
                {
                    if (BaseUrlOper.bridadorUrlGetDbType(clsSrc.URL) && sfclsClip.Count > 1000)
                    {
                        bret = sa.OverLayEx(clsSrc, sfclsClip, pOutCls, optionSPClip);
                    }
                    else
                    {
                        bret = sa.OverLay(clsSrc, sfclsClip, pOutCls, optionSPClip);
                    }
                }
            }
            //SP_OverLay 暂不支持国土裁剪，库ClipObj出现错误，国土裁剪也得不到正确结果
            else if (emSrcRegType == GeomType.Line)
            {
                //3.3透传并调用保留线裁剪操作或叠置复合功能，并赋拓扑、面域化
                optionSPClip.OverlayType = OverlayType.Overlay_KeepLine_Clip;

                //由于缓冲后的多边形与原数据存在误差，导致叠置错误，故提前进行破线，容差为1厘米
                BaseGisFun.bridadorLinBreakByRegForClip(clsSrc.Handle, sfclsClip.Handle, 0.01);
                // Lines are broken against the clip regions twice, with 0.01 and then 0.0001,
                // through the classes' handles. Without a temporary copy, clsSrc is the caller's
                // own source class.
                BaseGisFun.bridadorLinBreakByRegForClip(clsSrc.Handle, sfclsClip.Handle, 0.0001);

                //为了实现线裁剪，这里仍然需要缓冲
                dTolerance = 0.01;
                // dTolerance is now 0.01. That value is the buffer radius on both sides and,
                // later, the length used in the left/right region test in place of dLinLRLength.
                SFeatureCls sfclsBuff = null;
                // The buffer result goes into the existing temporary database when there is one,
                // as a new region class carrying the source fields under a random GUID name.
                // Otherwise a temporary region class is opened for it, and dbTempClsSrc stays
                // null, so the caller's class is not freed at the end.
                if (dbTempClsSrc != null)
                {
                    sfclsBuff = new SFeatureCls(dbTempClsSrc);
                    sfclsBuff.Create(Guid.NewGuid().ToString(), GeomType.Reg, 0, 0, clsSrc.Fields);
                }
                else {
                    IVectorCls clsBuff = BaseClsOper.bridadorTempDb_Open(GeomType.Reg, clsSrc.Fields);
                    if (clsBuff != null)
                        sfclsBuff = clsBuff as SFeatureCls;
                }

                if (sfclsBuff != null)
                {
                    //缓冲只缓冲正右左，不裁剪曲线端点
                    BufferOption bufferOption = new BufferOption();
                    // The buffer uses round joints, dissolved output, no radius by attribute,
                    // dynamic projection and no progress display. The left radius, right radius
                    // and projection radius all equal dTolerance.
                    bufferOption.AngleType = BufJointType.Round;
                    bufferOption.DynPrjRad = dTolerance;
                    bufferOption.FldName = "mpArea";
                    bufferOption.IsByAtt = false;
                    bufferOption.IsDynPrj = true;
                    bufferOption.IsDissolve = true;
                    bufferOption.LeftRad = dTolerance;
                    bufferOption.RightRad = dTolerance;
                    bufferOption.IsShowProgress = false;

                    sa.Tolerance = dTolerance;
                    // The analysis tolerance is 0.01 for the buffer and is then set to 0.00001 for
                    // the overlay that follows.
                    sa.Buffer(sfclsClip, sfclsBuff, null, bufferOption);
                    sa.Tolerance = 0.00001;

                    // OverLayEx is used when bridadorUrlGetDbType accepts the source URL and the
                    // buffer holds more than 1000 regions; otherwise OverLay runs.
                    if (BaseUrlOper.bridadorUrlGetDbType(clsSrc.URL) && sfclsBuff.Count > 1000)
                    {
                        if (sfclsBuff.Count <= 0)
                        {
                            //缓冲结果为空时，使用原始裁剪框
                            bret = sa.OverLayEx(clsSrc, sfclsClip, pOutCls, optionSPClip);
                        }
                        else
                        {
                            bret = sa.OverLayEx(clsSrc, sfclsBuff, pOutCls, optionSPClip);
                        }
                    }
                    else
                    {
                        if (sfclsBuff.Count <= 0)
                        {
                            //缓冲结果为空时，使用原始裁剪框
                            bret = sa.OverLay(clsSrc, sfclsClip, pOutCls, optionSPClip);
                        }
                        else
                        {
                            bret = sa.OverLay(clsSrc, sfclsBuff, pOutCls, optionSPClip);
                        }
                    }

                }
                if (sfclsBuff != null) {
                    // The buffer class is closed and disposed after the overlay, whichever
                    // database it was created in.
                    sfclsBuff.Close();
                    sfclsBuff.Dispose();
                }
                //3.4功能未开放，乘边进行废弃数据过滤
                if (bret)
                {
                    //3.4.1剔除无用线,直接使用内存方式进行判断
                    DebugTool.yDebugStrTime(string.Format("剔除无用线:{0}", pOutCls.ClsName));
                    RegIndex pRegIndex = new RegIndex(sfclsClip);
                    if (pRegIndex != null)
                    {
                        long lLID = 0;
                        long lrID = 0;
                        long lLineID = 0;

                        RecordSet rs = pOutCls.Select();
                        if (rs != null && rs.Count > 0 && pOutCls.Count > 0)
                        {
                            for (bool bContinue = rs.MoveFirst(); bContinue != rs.IsBOF && bContinue != rs.IsEOF; bContinue = rs.MoveNext())
                            {
                                lLineID = rs.CurrentID;
                                lLID = 0;
                                lrID = 0;
                                // Here the left/right test reads each line from the output class
                                // by ID, in mode 0 with the 0.01 tolerance. Lines with no region
                                // on either side are deleted while the record set is still being
                                // walked.
                                pRegIndex.GetLinLRReg(pOutCls, lLineID, ref lLID, ref lrID, 0, dTolerance);
                                if (lLID == 0 && lrID == 0)
                                {
                                    pOutCls.Delete(lLineID);
                                }
                            }
                        }
                    }
                }
            }

            DebugTool.yDebugStrTime(string.Format("裁剪结果重算面积并重置空间范围:{0}", pOutCls.ClsName));
            pOutCls.CalRange();
            if (pOutCls.Count > 0)
            {
                // Default fields are recalculated only for a non-empty result.
                BaseToolOper.bridadorClsRecalcDefault(pOutCls, false);
            }

            if (dbTempClsSrc != null)
            {
                // The temporary copy and its database are freed only when the candidate path
                // opened one.
                BaseClsOper.bridadorFreeTempCls(clsSrc, dbTempClsSrc);
            }

            if (sa != null)
                sa.Dispose();

            DebugTool.yDebugStrTime(string.Format("结束裁剪图层:{0}...", pSrcCls.ClsName));

            if (bret)
                return 1;

            return 0;
        }
        /// <summary>
        ///裁剪栅格数据：原始接口为裁剪的栅格数据需要一层一层的裁剪，该重载方便进行栅格数据的裁剪;
        /// </summary>
        /// <param name="srcRasDs"></param>
        /// <param name="clipSFCls"></param>
        /// <param name="strDesUrl"></param>
        /// <returns></returns>
        public static int bridadorClipRds(RasterDataSet srcRasDs, SFeatureCls clipSFCls,string strDesUrl)
        {
          
                // Returns 1 when RsClipImageBySFCls returns a positive value. It returns 0 for
                // missing input, for a missing reference on either side, or for a failed clip.
                if (srcRasDs == null || clipSFCls == null)
                    return 0;

                // The clip class is brought to the raster's own projection, so a raster without
                // one is refused.
                SRefData srcRef = srcRasDs.GetProj();
                if (srcRef == null)
                {
                    DebugTool.yDebugStrTime("数据参考系为空:" + srcRasDs.URL);
                    return 0;
                }

                SRefData clipRef = clipSFCls.GDataBase.SpatialRefMng.Get(clipSFCls.SrID);
                if (clipRef == null)
                {
                    srcRef.Dispose();
                    DebugTool.yDebugStrTime("裁剪框参考系为空:" + clipSFCls.URL);
                    return 0;
                }
                // ProjTrans is called on the clip class with the raster's reference only when
                // isSameSRef reports a difference.
                if (!isSameSRef(srcRef, clipRef))
                {
                    clipSFCls.ProjTrans(srcRef);
                }

                RasImgSubset rasImgSub = new RasImgSubset();
                long nBandCount = srcRasDs.BandCount;
                int[] bands = new int[nBandCount];
                for (int i = 0; i < nBandCount; i++)
                {
                    bands[i] = i + 1;
                }
                rasImgSub.SetData(srcRasDs, bands);
                sbyte emInter = 2;
                SetRasParam(false);
                // All bands are clipped with interpolation argument 2, and the result goes to
                // strDesUrl as given, with no name or suffix added.
                int nret = rasImgSub.RsClipImageBySFCls(clipSFCls, (byte)0, emInter, strDesUrl);

                // Both references are disposed after the clip, whatever its result.
                srcRef.Dispose();
                clipRef.Dispose();

                if (nret <= 0)
                {
                    //裁剪失败会出错
                    DebugTool.yDebugStrTime("裁剪失败,可能裁剪框和数据不套核,数据URL:" + srcRasDs.URL);
                }
                if (nret > 0)
                {
                    return 1;
                }

            return 0;
        }

        /// <summary>
        /// 裁剪矢量数据为list
        /// </summary>
        private SFeatureCls m_clipSFCls = new SFeatureCls();

        /// <summary>
        /// 裁剪框的参照系
        /// </summary>
        private SRefData m_clipSref = null;

        /// <summary>
        /// 选择裁剪模式
        /// </summary>
        private short m_shClipType = 0;

        /// <summary>
        /// 裁剪控制参数
        /// </summary>
        private OverlayOption m_option = new OverlayOption();

        /// <summary>
        /// 控制容差对结果参数
        /// </summary>
        private double m_dTolerance = 0;

        /// <summary>
        /// 最小长度、线左右判断长度
        /// </summary>
        private double m_dMinLength = 0.0001, m_dLinLRLength = 0.001;

        /// <summary>
        /// 被裁剪数据图层总数
        /// </summary>
        private long m_nLayerCount = 0;

        /// <summary>
        /// 结果数据库全路径
        /// </summary>
        private string m_strOutURL = "";

        /// <summary>
        /// 控制参与裁剪图层的链表
        /// </summary>
        List<string> m_strlist = new List<string>();

        /// <summary>
        /// 是否保留裁剪后为空的简单要素类，默认保存
        /// </summary>
        private bool m_bSaveEmpty = true;

        /// <summary>
        /// 裁剪当前图层，默认裁剪
        /// </summary>
        private bool m_bClipCurTJ = true;

        /// <summary>
        /// 裁剪快速模式，默认不开启
        /// </summary>
        private bool m_bClipVer = false;

        /// <summary>
        /// 多线裁剪事件控制
        /// </summary>
        private System.Threading.AutoResetEvent[] m_AutoResetEvents = null;
		
		/// <summary>
		/// 裁剪出来的栅格数据的路径
		/// </summary>
		private string folderPath = "";

        /// <summary>
        /// True by default, so every output name carries the timestamp suffix until
        /// SetIsUseSuffix(false) is called.
        /// </summary>
        private bool m_bIsSuffix = true;   //防止NTFS文件系统下文件异常，添加数据文件加后缀

        /// <summary>
        /// The constructor sets nothing, and all state comes from the field initializers.
        /// SetClipCls, SetOutDataURL, SetClipLayers, SetClipParam and InitMapClipParam must
        /// therefore run before ClipMap.
        /// </summary>
        public BaseClip()
        {
        }
    }
}
