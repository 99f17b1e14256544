/*
 * Static helpers over MapGIS maps, their layer trees, a publishing XML file and the map control.
 * Most layer helpers come in pairs: a Map overload walks the top-level layers and hands each
 * GroupLayer to a GroupLayer overload that recurses, so any depth of nesting is covered in
 * depth-first, index order. Lookups by name, state or geometry type, bulk state and scale setters,
 * and typed layer-data accessors all build on these walks; several name lookups first narrow the
 * search to a group named in Subject.ini. The publishing helpers load the file through
 * PublishMap_GetMapNode and work on the subnode children of its Map node; the ones that write save
 * the file after each change. The jump helpers turn a feature's bounding rect into device
 * coordinates, move the control there, then flash or focus the feature.
 */
using MapGIS.GeoDataBase;
using MapGIS.GeoMap;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using MapGIS.GeoObjects;
using System.Text;
using MapGIS.GISControl;
using Bridador.BaseOper;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.SpatialRef;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 地图操作类
    /// </summary>
    public static class BaseMapOper
    {
        /// <summary>
        /// 新建工程 静态函数
        /// </summary>
        /// <returns></returns>
        public static bool bridadorNewProject(DataBase db, string strDocPath)
        {   //load 文件地 
            // Collects name-to-URL pairs for the feature and annotation classes in db, then
            // rewrites each url element of the XML file at strDocPath whose text equals a class
            // name to that class's URL. A null db or empty path returns false at once; a missing
            // file still returns true, because only the rewrite step is skipped.
            if (db == null || string.IsNullOrEmpty(strDocPath))
            {
                DebugTool.yDebugStr("db为空");
                return false;
            }
            //
            string strTmp = "";
            // fdsLst holds the feature dataset ids; the value first put in anosidLst is replaced
            // inside the annotation loop before it is read.
            List<int> fdsLst = db.GetXclses(XClsType.Fds);
            List<int> soidLst = new List<int>();
            List<int> anosidLst = db.GetXclses(XClsType.AnnotationCls);

            // The two lists run in parallel: entry i of urlList is a class name and entry i of
            // urlListNew is that class's URL, and the XML rewrite relies on the shared index.
            ArrayList urlList = new ArrayList();        //存储url列表
            ArrayList urlListNew = new ArrayList();     //保存url列表
            //获取要素集中的所有矢量类
            if (fdsLst == null) { fdsLst = new List<int>(); }
            // Appending id 0 makes both loops below also ask GetXclses for classes under id 0,
            // besides each listed dataset; the list is non-null from here on.
            fdsLst.Add(0);
            foreach (int fdsid in fdsLst)
            {
                soidLst = db.GetXclses(XClsType.FeatureCls, fdsid);
                if (soidLst != null)
                {
                    foreach (int sOid in soidLst)
                    {
                        strTmp = db.GetXclsName(XClsType.FeatureCls, sOid);
                        if (strTmp != null && strTmp!=string.Empty)
                        {
                            var sfCls = new SFeatureCls(db);
                            if (sfCls.Open(sOid, 1))
                            {
                                // A pair is kept only when neither its name nor its URL is already
                                // recorded, which keeps the two lists aligned; a later class with
                                // an already seen name is dropped even if its URL differs, so the
                                // first class found decides the rewrite for that name.
                                if (sfCls.ClsName != null && sfCls.URL != null && !urlList.Contains(sfCls.ClsName) && !urlListNew.Contains(sfCls.URL))
                                {
                                    urlList.Add(sfCls.ClsName);
                                    urlListNew.Add(sfCls.URL);
                                }
                            }
                            else                //有一个类open不上不能影响其他
                            {
                                strTmp = string.Format("{0} {1}", strTmp, "open 失败");
                                DebugTool.yDebugStr(strTmp);
                            }
                        }
                    }
                }
            }

            #region 标注要素
            // Same walk over the same ids, the appended 0 included, for annotation classes; an
            // annotation class that fails to open is skipped without a log line.
            int fdscnt = fdsLst.Count;
            for (int i = 0; i < fdscnt; i++)
            {
                anosidLst = db.GetXclses(XClsType.AnnotationCls, fdsLst[i]);
                if (anosidLst != null)
                {
                    int cnt = anosidLst.Count;
                    for (int j = 0; j < cnt; j++)
                    {
                        strTmp = db.GetXclsName(XClsType.AnnotationCls, anosidLst[j]);
                        if (strTmp != null && strTmp != string.Empty)
                        {
                            var annCls = new AnnotationCls(db);
                            if (annCls.Open(anosidLst[j], 1))
                            {
                                // Duplicates are checked against the lists the feature loop
                                // already filled, so an annotation class sharing a feature class's
                                // name or URL adds nothing.
                                if (annCls.ClsName != null && annCls.URL != null && !urlList.Contains(annCls.ClsName) && !urlListNew.Contains(annCls.URL))
                                {
                                    urlList.Add(annCls.ClsName);
                                    urlListNew.Add(annCls.URL);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            if (File.Exists(strDocPath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With XmlResolver cleared, loading does not fetch external resources referenced
                // by the file, such as a DTD.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strDocPath);            //
                // The path is evaluated from the document node, so it only matches when the root
                // element is named datacenter, with root children holding the subnode elements.
                XmlNodeList nodeLst = xmlDoc.SelectNodes("datacenter/root/subnode");
                foreach (XmlNode nodeItem in nodeLst)
                {
                    XmlElement xmlElm = nodeItem as XmlElement;
                    // GetElementsByTagName searches all descendants, so url elements at any depth
                    // under each subnode are considered; the comparison below is exact and
                    // case-sensitive.
                    XmlNodeList xmlNodelist = xmlElm.GetElementsByTagName("url");
                    foreach (XmlNode xmlNodeurl in xmlNodelist)
                    {
                        // The loop keeps going after a match, comparing later names with the
                        // already replaced text; e.g. a url text equal to urlList[2] becomes
                        // urlListNew[2] and is then compared with entries 3 onward.
                        for (int i = 0; i < urlList.Count; i++)
                        {
                            string strKeyname = (string)urlList[i];
                            if (strKeyname == xmlNodeurl.InnerText)
                            {
                                xmlNodeurl.InnerText = urlListNew[i].ToString();
                                DebugTool.yDebugStr(xmlNodeurl.InnerText);
                            }
                        }
                    }
                }
                // The file is saved even when no url element matched, so it is rewritten in
                // XmlDocument's output form each time.
                xmlDoc.Save(strDocPath);
            }
            return true;
        }

        #region map layer groupLayer

        /// <summary>
        /// 得到地图中指定名称的组图层，
        /// </summary>
        /// <param name="map"></param>
        /// <param name="strGlyName"></param>
        /// <returns></returns>
        public static GroupLayer bridadorMapGetGroupLayer(MapGIS.GeoMap.Map map, string strGlyName)
        {
            // Depth-first search of the top-level layers in index order for a GroupLayer whose
            // Name equals strGlyName exactly. Leaf layers are ignored; a group with another name
            // is searched through the GroupLayer overload, and the first hit at any depth is
            // returned. A null map or blank name gives null.
            if (map != null && !string.IsNullOrWhiteSpace(strGlyName))
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = map.get_Layer(i);
                    if (layer != null)
                    {
                        if (layer is GroupLayer)
                        {
                            if (layer.Name == strGlyName)
                            {
                                return layer as GroupLayer;
                            }
                            else            //递归函数
                            {
                                // A match nested in an earlier group wins over a same-named group
                                // later in the map; with top-level A holding B, followed by a
                                // top-level B, the nested B is returned.
                                GroupLayer grp = bridadorMapGetGroupLayer(layer as GroupLayer, strGlyName);
                                if (grp != null)
                                {
                                    return grp;
                                }
                            }
                        }
                    }
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// 得到组图层中指定名称的组图层 递归函数
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="strGlyName"></param>
        /// <returns></returns>
        public static GroupLayer bridadorMapGetGroupLayer(GroupLayer glyr, string strGlyName)
        {
            // Same search one level down: children of glyr in index order, recursing into each
            // child group that does not match. glyr itself is never compared, so passing a group
            // named strGlyName can only return a descendant of that name.
            if (glyr != null && !string.IsNullOrWhiteSpace(strGlyName))
            {
                int count = glyr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = glyr[i];
                    if (layer != null)
                    {
                        if (layer is GroupLayer)
                        {
                            if (layer.Name == strGlyName)
                            {
                                return layer as GroupLayer;
                            }
                            else            //递归函数
                            {
                                GroupLayer grp = bridadorMapGetGroupLayer(layer as GroupLayer, strGlyName);
                                if (grp != null)
                                {
                                    return grp;
                                }
                            }
                        }
                    }
                }
                return null;
            }
            else
                return null;
        }

        #endregion

        #region map layer
        /// <summary>
        /// 获得所有图层 地图
        /// </summary>
        /// <param name="map"></param>
        /// <param name="strlyName"></param>
        /// <param name="bGetCurTJ"></param>
        /// <returns></returns>
        public static MapGIS.GeoMap.MapLayer bridadorMapGetLayer(MapGIS.GeoMap.Map map, string strlyName, bool bGetCurTJ = true)
        {
            // Returns the first non-group layer named strlyName, or null for a null map, a blank
            // name or no match.
            if (map != null && !string.IsNullOrWhiteSpace(strlyName))
            {
                // With bGetCurTJ, a display name is read from Template\Subject.ini under the main
                // config path into a 255-character buffer, with an empty default. When it is
                // non-empty and names a group in the map, the search is confined to that group and
                // its result, null included, is returned with no fallback to the whole map;
                // otherwise the whole map is searched.
                if (bGetCurTJ)
                {
                    string strMapPath = BaseOperate.GetMainConfigPath() + "\\Template\\Subject.ini";
                    StringBuilder sb = new StringBuilder(255);
                    BaseOperate.GetPrivateProfileString("当前图件", "图件显示名称", "", sb, 255, strMapPath);
                    if (!string.IsNullOrEmpty(sb.ToString()) && bridadorMapGetGroupLayer(map, sb.ToString()) != null)
                    {
                        GroupLayer grp = bridadorMapGetGroupLayer(map, sb.ToString());
                        return bridadorMapGetLayer(grp, strlyName);
                    }
                }

                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = map.get_Layer(i);
                    // A same-named leaf is returned at once. A same-named group is never returned
                    // itself; only a same-named leaf inside it counts, so a group Roads holding a
                    // leaf Roads yields that leaf.
                    if (layer != null && layer.Name == strlyName)
                    {
                        if (layer is GroupLayer)      //2014-06-24 地图最终打开 组图层含层还有组图层
                        {
                            MapLayer lyrTemp = bridadorMapGetLayer(layer as GroupLayer, strlyName);
                            if (lyrTemp != null)
                            {
                                return lyrTemp;
                            }
                        }
                        else
                        {
                            return layer;
                        }
                    }
                    // Every group, whether its name matched or not, is then searched for the name,
                    // so the first same-named leaf in depth-first order is the result.
                    if (layer != null)
                    {
                        if (layer is GroupLayer)
                        {
                            MapLayer lyrTemp = bridadorMapGetLayer(layer as GroupLayer, strlyName);
                            if (lyrTemp != null)
                            {
                                return lyrTemp;
                            }
                        }
                    }

                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// 得到组图层中指定名称的图层
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="strlyName"></param>
        /// <returns></returns>
        public static MapGIS.GeoMap.MapLayer bridadorMapGetLayer(GroupLayer glyr, string strlyName)
        {
            // Same rules inside glyr: children in index order, leaves matched by exact name,
            // groups recursed into; glyr's own name is not compared.
            if (glyr != null && !string.IsNullOrWhiteSpace(strlyName))
            {
                int count = glyr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = glyr[i];
                    if (layer != null && layer.Name == strlyName)
                    {
                        if (layer is GroupLayer)      //2014-06-20 需要有 如果是地图的话，有的地图直接就是层，有的地图是组图层
                        {
                            MapLayer lyrTemp = bridadorMapGetLayer(layer as GroupLayer, strlyName);
                            if (lyrTemp != null)
                            {
                                return lyrTemp;
                            }
                        }
                        else
                        {
                            return layer;
                        }
                    }
                    if (layer != null)
                    {
                        if (layer is GroupLayer)
                        {
                            MapLayer lyrTemp = bridadorMapGetLayer(layer as GroupLayer, strlyName);
                            if (lyrTemp != null)
                            {
                                return lyrTemp;
                            }
                        }
                    }
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// 获得满足条件的图层
        /// </summary>
        /// <param name="map"></param>
        /// <param name="TempLayerState"></param>
        /// <param name="list"></param>
        public static void bridadorMapGetLayer(MapGIS.GeoMap.Map map, LayerState TempLayerState, ref List<MapLayer> list)
        {
            // Appends to list every non-group layer, at any depth, whose State equals
            // TempLayerState, in depth-first index order. The list is not cleared first, so
            // results pile up across calls; a null map or list makes the call do nothing.
            if (map != null && list != null)
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = map.get_Layer(i);
                    if (layer is GroupLayer)
                    {
                        bridadorMapGetLayer(layer as GroupLayer,TempLayerState,ref list);
                    }
                    else
                    {
                        // Every matching layer of the level is added. A null non-group layer
                        // would throw here.
                        if (layer.State == TempLayerState)
                        {
                            list.Add(layer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// GroupLayer overload of the state filter; its recursion into nested groups keeps
        /// appending to the caller's same list.
        /// </summary>
        public static void bridadorMapGetLayer(GroupLayer glyr, LayerState TempLayerState, ref List<MapLayer> list)
        {
            if (glyr != null && list != null)
            {
                int count = glyr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = glyr[i];
                    if (layer is GroupLayer)
                    {
                        bridadorMapGetLayer(layer as GroupLayer, TempLayerState, ref list);
                    }
                    else
                    {
                        // Same rule as the map overload: every match of the group is added.
                        if (layer.State == TempLayerState)
                        {
                            list.Add(layer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取当前地图中的第一个状态为Active的图层 送入层的类型
        /// </summary>
        /// <param name="map"></param>
        /// <param name="geoType"></param>
        /// <returns></returns>
        public static MapLayer bridadorMapGetActiveLayer(MapGIS.GeoMap.Map map, GeomType geoType)
        {
            // Returns the first leaf in depth-first index order whose GeometryType equals geoType
            // and whose State is Active, or null. A group's result is returned only when non-null,
            // so the scan goes on past groups with no match.
            if (map != null)
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = map.get_Layer(i);
                    if (layer is GroupLayer)
                    {
                        MapLayer lyrtemp = bridadorMapGetActiveLayer(layer as GroupLayer, geoType);
                        if (lyrtemp != null)
                        {
                            return lyrtemp;
                        }
                    }
                    else
                    {
                        if (layer.GeometryType == geoType && layer.State == LayerState.Active)
                        {
                            return layer;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获得地图中所有状态为Active的图层
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static List<MapLayer> bridadorMapGetAllActiveLayer(MapGIS.GeoMap.Map map)
        {
            // Collects every Active leaf at any depth. An empty result comes back as null rather
            // than an empty list, so callers must test for null; nested groups that yield null add
            // nothing.
            if (map != null)
            {
                List<MapLayer> lyrListTemp = new List<MapLayer>();
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = map.get_Layer(i);
                    if (layer is GroupLayer)
                    {
                        List<MapLayer> lyrList = bridadorMapGetAllActiveLayer(layer as GroupLayer);
                        if (lyrList != null)
                        {
                            lyrListTemp.AddRange(lyrList.ToArray());
                        }
                    }
                    else
                    {
                        if (layer.State == LayerState.Active)
                        {
                            lyrListTemp.Add(layer);
                        }
                    }
                }
                if (lyrListTemp.Count > 0)
                    return lyrListTemp;
            }
            return null;
        }

        /// <summary>
        /// 从当前组图层中获取第一个状态为Active的图层 送入层的类型
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="geoType"></param>
        /// <returns></returns>
        public static MapLayer bridadorMapGetActiveLayer(GroupLayer glyr, GeomType geoType)
        {
            // GroupLayer overload of the first-Active search, applying the same geometry and state
            // test to glyr's children.
            if (glyr != null)
            {
                int count = glyr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = glyr[i];
                    if (layer is GroupLayer)
                    {
                        MapLayer lyrtemp = bridadorMapGetActiveLayer(layer as GroupLayer, geoType);
                        if (lyrtemp != null)
                        {
                            return lyrtemp;
                        }
                    }
                    else
                    {
                        if (layer.GeometryType == geoType && layer.State == LayerState.Active)
                        {
                            return layer;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 获得当前组图层中的所有状态为Active的图层
        /// </summary>
        /// <param name="glyr"></param>
        public static List<MapLayer> bridadorMapGetAllActiveLayer(GroupLayer glyr)
        {
            // GroupLayer overload of the Active collector; it also returns null instead of an
            // empty list, which is why the caller tests for null before AddRange.
            if (glyr != null)
            {
                List<MapLayer> lyrListTemp = new List<MapLayer>();
                int count = glyr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer layer = glyr[i];
                    if (layer is GroupLayer)
                    {
                        List<MapLayer> lyrList = bridadorMapGetAllActiveLayer(layer as GroupLayer);
                        if (lyrList != null)
                        {
                            lyrListTemp.AddRange(lyrList.ToArray());
                        }
                    }
                    else
                    {
                        if (layer.State == LayerState.Active)
                        {
                            lyrListTemp.Add(layer);
                        }
                    }
                }
                if (lyrListTemp.Count > 0)
                    return lyrListTemp;
            }
            return null;
        }

        /// <summary>
        /// 获得地图中第一个图层
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static MapLayer bridadorMapGetFirstLayer(MapGIS.GeoMap.Map map, bool bIsVectLyr = false)
        {
            // Returns the first leaf in depth-first index order that has data attached, meaning
            // GetData is not null. With bIsVectLyr only VectorLayer leaves qualify, so a connected
            // non-vector leaf is passed over and the scan continues. Null entries are skipped.
            if (map != null)
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = map.get_Layer(i);
                    if (mLayer != null)
                    {
                        if (mLayer is GroupLayer)
                        {
                            MapLayer mLayerTemp = bridadorMapGetFirstLayer(mLayer as GroupLayer, bIsVectLyr);
                            if (mLayerTemp != null)
                            {
                                return mLayerTemp;
                            }
                        }
                        else
                        {
                            if (mLayer.GetData() != null)
                            {
                                if (bIsVectLyr)
                                {
                                    if (mLayer is VectorLayer)
                                    {
                                        return mLayer;
                                    }
                                }
                                else
                                {
                                    return mLayer;
                                }
                            }
                        }
                    }
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// 获得组图层中在第一个图层
        /// </summary>
        /// <param name="glyr"></param>
        /// <returns></returns>
        public static MapLayer bridadorMapGetFirstLayer(GroupLayer glyr, bool bIsVectLyr = false)
        {
            // GroupLayer overload of the first-layer search, with the same data and vector rules.
            if (glyr != null)
            {
                int count = glyr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glyr[i];
                    if (mLayer != null)
                    {
                        if (mLayer is GroupLayer)
                        {
                            MapLayer layerTemp = bridadorMapGetFirstLayer(mLayer as GroupLayer, bIsVectLyr);
                            if (layerTemp != null)
                            {
                                return layerTemp;
                            }
                        }
                        else
                        {
                            if (mLayer.GetData() != null)
                            {
                                if (bIsVectLyr)
                                {
                                    if (mLayer is VectorLayer)
                                    {
                                        return mLayer;
                                    }
                                }
                                else
                                {
                                    return mLayer;
                                }
                            }
                        }

                    }
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// 获取地图中的所有图层
        /// </summary>
        /// <param name="map"></param>
        /// <param name="listLyr"></param>
        public static void bridadorMapGetAllLayer(MapGIS.GeoMap.Map map, ref List<MapLayer> listLyr)
        {
            // Flattens the tree: each non-null leaf is appended to listLyr in depth-first index
            // order and groups themselves are not added. Items already in the list stay; a map of
            // A, G(B, C), D appends A, B, C, D.
            if (map != null && listLyr != null)
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = map.get_Layer(i);
                    if (mLayer != null)
                    {
                        if (mLayer is GroupLayer)
                        {
                            bridadorMapGetAllLayer(mLayer as GroupLayer, ref listLyr);
                        }
                        else
                        {
                            listLyr.Add(mLayer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取组图中的所有图层
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="listLyr"></param>
        public static void bridadorMapGetAllLayer(GroupLayer glyr, ref List<MapLayer> listLyr)
        {
            // GroupLayer overload used by the flattening; it appends the leaves below glyr, never
            // glyr itself.
            if (glyr != null && listLyr != null)
            {
                int count = glyr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glyr[i];
                    if (mLayer != null)
                    {
                        if (mLayer is GroupLayer)
                        {
                            bridadorMapGetAllLayer(mLayer as GroupLayer, ref listLyr);
                        }
                        else
                        {
                            listLyr.Add(mLayer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取地图中的所有指定类型的图层 递归
        /// </summary>
        /// <param name="map"></param>
        /// <param name="layerType"></param>
        /// <param name="listLyr"></param>
        public static void bridadorMapGetAllLayer(MapGIS.GeoMap.Map map, MapGIS.GeoMap.LayerType layerType, ref List<MapLayer> listLyr)
        {
            // Like the flattening walk, but a leaf is appended only when its Type equals
            // layerType; groups are always descended into, whatever their own Type.
            if (map != null && listLyr != null)
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = map.get_Layer(i);
                    if (mLayer != null)
                    {
                        if (mLayer is GroupLayer)
                        {
                            bridadorMapGetAllLayer(mLayer as GroupLayer, layerType, ref listLyr);
                        }
                        else
                        {
                            if (mLayer.Type == layerType)
                            {
                                listLyr.Add(mLayer);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 递归获取组图层中的所有指定类型的图层
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="layerType"></param>
        /// <param name="listLyr"></param>
        public static void bridadorMapGetAllLayer(GroupLayer glyr, MapGIS.GeoMap.LayerType layerType, ref List<MapLayer> listLyr)
        {
            // GroupLayer overload of the Type filter, appending matching leaves below glyr.
            if (glyr != null && listLyr != null)
            {
                int count = glyr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glyr[i];
                    if (mLayer != null)
                    {
                        if (mLayer is GroupLayer)
                        {
                            bridadorMapGetAllLayer(mLayer as GroupLayer, layerType, ref listLyr);
                        }
                        else
                        {
                            if (mLayer.Type == layerType)
                            {
                                listLyr.Add(mLayer);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取地图中的所有组图层 递归
        /// </summary>
        /// <param name="map"></param>
        /// <param name="listLyr"></param>
        public static void bridadorMapGetAllGroupLayer(MapGIS.GeoMap.Map map, ref List<GroupLayer> listLyr)
        {
            // Collects groups, not leaves, in pre-order: each group is added before the groups
            // nested inside it, so G1(G2(G3)), G4 gives G1, G2, G3, G4.
            if (map != null && listLyr != null)
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = map.get_Layer(i);
                    if (mLayer != null)
                    {
                        if (mLayer is GroupLayer)
                        {
                            listLyr.Add(mLayer as GroupLayer);
                            bridadorMapGetAllGroupLayer(mLayer as GroupLayer, ref listLyr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 递归获取组图层中的组图层类型的图层
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="listLyr"></param>
        public static void bridadorMapGetAllGroupLayer(GroupLayer glyr, ref List<GroupLayer> listLyr)
        {
            // Pre-order group collection below glyr; glyr itself is not added.
            if (glyr != null && listLyr != null)
            {
                int count = glyr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glyr[i];
                    if (mLayer != null)
                    {
                        if (mLayer is GroupLayer)
                        {
                            listLyr.Add(mLayer as GroupLayer);
                            bridadorMapGetAllGroupLayer(mLayer as GroupLayer, ref listLyr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获得所有点图层
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static List<MapLayer> bridadorMapGetPointMapLayer(MapGIS.GeoMap.Map map)
        {
            // Flattens the map with bridadorMapGetAllLayer and keeps leaves whose GeometryType is
            // Point. A map with none gives an empty list; null comes back only for a null map.
            if (map != null)
            {
                List<MapLayer> lyrList = new List<MapLayer>();
                List<MapLayer> lyr = new List<MapLayer>();
                bridadorMapGetAllLayer(map, ref lyrList);
                foreach (MapLayer layer in lyrList)
                {
                    if(layer.GeometryType == GeomType.Point)
                    {
                        lyr.Add(layer);
                    }
                }
                return lyr;
            }
            return null;
        }

        /// <summary>
        /// 获得所有线图层
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static List<MapLayer> bridadorMapGetLinMapLayer(MapGIS.GeoMap.Map map)
        {
            // Same flatten-and-filter as the point version, for Line geometry.
            if (map != null)
            {
                List<MapLayer> lyrList = new List<MapLayer>();
                List<MapLayer> lyr = new List<MapLayer>();
                bridadorMapGetAllLayer(map, ref lyrList);
                foreach (MapLayer layer in lyrList)
                {
                    if (layer.GeometryType == GeomType.Line)
                    {
                        lyr.Add(layer);
                    }
                }
                return lyr;
            }
            return null;
        }

        /// <summary>
        /// 获得所有面图层
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static List<MapLayer> bridadorMapGetRegMapLayer(MapGIS.GeoMap.Map map)
        {
            // Same flatten-and-filter, for Region geometry.
            if (map != null)
            {
                List<MapLayer> lyrList = new List<MapLayer>();
                List<MapLayer> lyr = new List<MapLayer>();
                bridadorMapGetAllLayer(map, ref lyrList);
                foreach (MapLayer layer in lyrList)
                {
                    if (layer.GeometryType == GeomType.Region)
                    {
                        lyr.Add(layer);
                    }
                }
                return lyr;
            }
            return null;
        }


        /// <summary>
        ///  获得所有标注图层
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static List<MapLayer> bridadorMapGetAnnMapLayer(MapGIS.GeoMap.Map map)
        {
            // Same flatten-and-filter, for Annotation geometry.
            if (map != null)
            {
                List<MapLayer> lyrList = new List<MapLayer>();
                List<MapLayer> lyr = new List<MapLayer>();
                bridadorMapGetAllLayer(map, ref lyrList);
                foreach (MapLayer layer in lyrList)
                {
                    if (layer.GeometryType == GeomType.Annotation)
                    {
                        lyr.Add(layer);
                    }
                }
                return lyr;
            }
            return null;
        }

        /// <summary>
        /// 获得点线面图层
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static List<MapLayer> bridadorMapGetPntLinRegMapLayer(MapGIS.GeoMap.Map map)
        {
            // Keeps leaves of any of the three types Point, Line or Region in one list, in
            // flattened order, so annotation leaves are left out.
            if (map != null)
            {
                List<MapLayer> lyrList = new List<MapLayer>();
                List<MapLayer> lyr = new List<MapLayer>();
                bridadorMapGetAllLayer(map, ref lyrList);
                foreach (MapLayer layer in lyrList)
                {
                    if (layer.GeometryType == GeomType.Point || layer.GeometryType == GeomType.Line || layer.GeometryType == GeomType.Region)
                    {
                        lyr.Add(layer);
                    }
                }
                return lyr;
            }
            return null;
        }
        #endregion

        #region map layer data
        /// <summary>
        /// 地图获得图层数据
        /// </summary>
        /// <param name="map"></param>
        /// <param name="strlyName"></param>
        /// <param name="bGetCurTJ"></param>
        /// <returns></returns>
        public static IBasCls bridadorMapGetLayerData(Map map, string strlyName, bool bGetCurTJ = true)
        {
            // Resolves the name with the same current-figure rule as bridadorMapGetLayer, then
            // returns the layer's data, which may be null if the layer is not connected.
            if (map == null || string.IsNullOrEmpty(strlyName))
            {
                return null;
            }
            MapLayer mLayer = bridadorMapGetLayer(map, strlyName, bGetCurTJ);
            if (mLayer != null)
            {
                return mLayer.GetData();
            }
            return null;
        }

        /// <summary>
        ///  组图层获得图层数据
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="strlyName"></param>
        /// <returns></returns>
        public static IBasCls bridadorMapGetLayerData(GroupLayer glyr, string strlyName)
        {
            // Group form: the name is searched only below glyr, with no Subject.ini narrowing.
            if (glyr == null || string.IsNullOrEmpty(strlyName))
            {
                return null;
            }
            MapLayer mLayer = bridadorMapGetLayer(glyr, strlyName);
            if (mLayer != null)
            {
                return mLayer.GetData();
            }
            return null;
        }

        /// <summary>
        /// 地图中获得标注类
        /// </summary>
        /// <param name="map"></param>
        /// <param name="strlyName"></param>
        /// <returns></returns>
        public static AnnotationCls bridadorMapGetAnnocls(Map map, string strlyName, bool bGetCurTJ = true)
        {
            // Resolves the layer's data by name and returns it only when its ClsType is
            // AnnotationCls; a layer holding another class type gives null rather than a failed
            // cast.
            if (map == null || string.IsNullOrEmpty(strlyName))
            {
                return null;
            }
            IBasCls basCls = bridadorMapGetLayerData(map, strlyName, bGetCurTJ);
            if (basCls != null && basCls.ClsType == XClsType.AnnotationCls)
            {
                return basCls as AnnotationCls;
            }
            return null;
        }

        /// <summary>
        /// 组图层中 获得标注类
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="strlyName"></param>
        /// <returns></returns>
        public static AnnotationCls bridadorMapGetAnnocls(GroupLayer glyr, string strlyName)
        {
            // Group form of the annotation accessor, searching only below glyr.
            if (glyr == null || string.IsNullOrEmpty(strlyName))
            {
                return null;
            }
            IBasCls basCls = bridadorMapGetLayerData(glyr, strlyName);
            if (basCls != null && basCls.ClsType == XClsType.AnnotationCls)
            {
                return basCls as AnnotationCls;
            }
            return null;
        }


        /// <summary>
        /// 地图中获得属性类
        /// </summary>
        /// <param name="map"></param>
        /// <param name="strlyName"></param>
        /// <returns></returns>
        public static ObjectCls bridadorMapGetObjcls(Map map, string strlyName, bool bGetCurTJ = true)
        {
            // Same pattern for data whose ClsType is ObjectCls.
            if (map == null || string.IsNullOrEmpty(strlyName))
            {
                return null;
            }
            IBasCls basCls = bridadorMapGetLayerData(map, strlyName, bGetCurTJ);
            if (basCls != null && basCls.ClsType == XClsType.ObjectCls)
            {
                return basCls as ObjectCls;
            }
            return null;
        }

        /// <summary>
        /// 组图层中 获得属性类
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="strlyName"></param>
        /// <returns></returns>
        public static ObjectCls bridadorMapGetObjcls(GroupLayer glyr, string strlyName)
        {
            // Group form of the ObjectCls accessor.
            if (glyr == null || string.IsNullOrEmpty(strlyName))
            {
                return null;
            }
            IBasCls basCls = bridadorMapGetLayerData(glyr, strlyName);
            if (basCls != null && basCls.ClsType == XClsType.ObjectCls)
            {
                return basCls as ObjectCls;
            }
            return null;
        }


        /// <summary>
        /// 地图中获得空间对象
        /// </summary>
        /// <param name="map"></param>
        /// <param name="strlyName"></param>
        /// <returns></returns>
        public static SFeatureCls bridadorMapGetsfcls(Map map, string strlyName, bool bGetCurTJ = true)
        {
            // Same pattern for data whose ClsType is FeatureCls, returned as SFeatureCls.
            if (map == null || string.IsNullOrEmpty(strlyName))
            {
                return null;
            }
            IBasCls basCls = bridadorMapGetLayerData(map, strlyName, bGetCurTJ);
            if (basCls != null && basCls.ClsType == XClsType.FeatureCls)
            {
                return basCls as SFeatureCls;
            }
            return null;
        }

        /// <summary>
        /// 组图层中 获得空间对象
        /// </summary>
        /// <param name="glyr"></param>
        /// <param name="strlyName"></param>
        /// <returns></returns>
        public static SFeatureCls bridadorMapGetsfcls(GroupLayer glyr, string strlyName)
        {
            // Group form of the SFeatureCls accessor.
            if (glyr == null || string.IsNullOrEmpty(strlyName))
            {
                return null;
            }
            IBasCls basCls = bridadorMapGetLayerData(glyr, strlyName);
            if (basCls != null && basCls.ClsType == XClsType.FeatureCls)
            {
                return basCls as SFeatureCls;
            }
            return null;
        }
        #endregion
        #region 地图图层显隐 设置编辑、显示 获得显隐图层
        /// <summary>
        /// 设置编辑状态
        /// </summary>
        /// <param name="map"></param>
        public static void bridadorMapSetEdit(Map map)
        {
            // Sets every leaf at any depth to Editable, overwriting whatever state it had, Active
            // included; group layers keep their own state. A null or empty map does nothing.
            LayerState layerState = LayerState.Editable;
            if (map != null && map.LayerCount > 0)
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = map.get_Layer(i);
                    if (mLayer is GroupLayer)
                    {
                        bridadorMapSetEdit(mLayer as GroupLayer);
                    }
                    else
                    {
                        mLayer.State = layerState;
                    }
                }
            }
        }

        /// <summary>
        /// 设置组图层层的编辑状态  递归
        /// </summary>
        /// <param name="glr"></param>
        public static void bridadorMapSetEdit(GroupLayer glr)
        {
            // Group form: every leaf below glr becomes Editable.
            LayerState layerState = LayerState.Editable;
            if (glr != null && glr.Count > 0)
            {
                int count = glr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glr[i];
                    if (mLayer is GroupLayer)
                    {
                        bridadorMapSetEdit(mLayer as GroupLayer);
                    }
                    else
                    {
                        mLayer.State = layerState;
                    }
                }
            }
        }

        /// <summary>
        /// 设置地图图层显示状态
        /// </summary>
        /// <param name="map"></param>
        /// <param name="bVisible"></param>
        public static void bridadorMapSetVisible(Map map, bool bVisible = true)
        {
            // Sets every leaf to Visible, or to Invisible when bVisible is false; the flag is
            // passed down unchanged, so nested groups get the same state. Editable and Active
            // leaves are overwritten as well.
            if (map == null)
            {
                return;
            }
            LayerState layerState;
            if (bVisible)
            {
                layerState = LayerState.Visible;
            }
            else
            {
                layerState = LayerState.Invisible;
            }
            if (map != null && map.LayerCount > 0)
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = map.get_Layer(i);
                    if (mLayer is GroupLayer)
                    {
                        bridadorMapSetVisible(mLayer as GroupLayer, bVisible);
                    }
                    else
                    {
                        mLayer.State = layerState;
                    }
                }
            }
        }


        /// <summary>
        /// 设置组图层图层显示状态
        /// </summary>
        /// <param name="glr"></param>
        /// <param name="bVisible"></param>
        public static void bridadorMapSetVisible(GroupLayer glr, bool bVisible = true)
        {
            // Group form of the visibility setter, applying the same state to every leaf below
            // glr.
            if (glr == null)
            {
                return;
            }
            LayerState layerState;
            if (bVisible)
            {
                layerState = LayerState.Visible;
            }
            else
            {
                layerState = LayerState.Invisible;
            }
            if (glr != null && glr.Count > 0)
            {
                int count = glr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glr[i];
                    if (mLayer is GroupLayer)
                    {
                        bridadorMapSetVisible(mLayer as GroupLayer, bVisible);
                    }
                    else
                    {
                        mLayer.State = layerState;
                    }
                }
            }
        }

        /// <summary>
        /// 获取或得可编辑或显示的图层 地图
        /// </summary>
        /// <param name="map"></param>
        /// <param name="bVisible"></param>
        /// <param name="bEditable"></param>
        /// <returns></returns>
        public static List<MapLayer> bridadorMapGetVisibleLayer(Map map, bool bVisible = true, bool bEditable = false)
        {
            // Returns leaves at any depth whose State equals the chosen state, Visible, or
            // Invisible when bVisible is false. With bEditable, Editable and Active leaves are
            // returned as well. A non-null map always gives a list, empty when nothing matches.
            if (map == null)
            {
                return null;
            }
            LayerState layerState;
            if (bVisible)
            {
                layerState = LayerState.Visible;
            }
            else
            {
                layerState = LayerState.Invisible;
            }
            List<MapLayer> listLyr = new List<MapLayer>();
            if (map != null && map.LayerCount > 0)
            {
                int count = map.LayerCount;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = map.get_Layer(i);
                    if (mLayer is GroupLayer)
                    {
                        List<MapLayer> listLyrTemp = bridadorMapGetVisibleLayer(mLayer as GroupLayer, bVisible, bEditable);
                        if (listLyrTemp != null && listLyrTemp.Count > 0)
                        {
                            int iCnt = listLyrTemp.Count;
                            for (int l = 0; l < iCnt; l++)
                            {
                                listLyr.Add(listLyrTemp[l]);
                            }
                        }
                    }
                    else
                    {
                        // A leaf is added at most once: the Editable or Active test and the
                        // equality test below cannot both hold, because layerState is Visible or
                        // Invisible.
                        if (bEditable)
                        {
                            if (mLayer.State == LayerState.Editable || mLayer.State == LayerState.Active)
                            {
                                listLyr.Add(mLayer);
                            }
                        }
                        if (mLayer.State == layerState)
                        {
                            listLyr.Add(mLayer);
                        }
                    }
                }
            }
            return listLyr;
        }

        /// <summary>
        /// 获取或得可编辑或显示的图层 组图层
        /// </summary>
        /// <param name="glr"></param>
        /// <param name="bVisible"></param>
        /// <param name="bEditable"></param>
        /// <returns></returns>
        public static List<MapLayer> bridadorMapGetVisibleLayer(GroupLayer glr, bool bVisible = true, bool bEditable = false)
        {
            // Group form of the filter. Here bVisible false also turns bEditable off, so an
            // Invisible request returns only Invisible leaves from this group and every group
            // below it.
            if (glr == null)
            {
                return null;
            }
            LayerState layerState;
            if (bVisible)
            {
                layerState = LayerState.Visible;
            }
            else
            {
                bEditable = false;
                layerState = LayerState.Invisible;
            }
            List<MapLayer> listLyr = new List<MapLayer>();
            if (glr != null && glr.Count > 0)
            {
                int count = glr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glr[i];
                    if (mLayer is GroupLayer)
                    {
                        // Sub-results are copied one by one so their order is kept; nested groups
                        // receive the bEditable value already adjusted above.
                        List<MapLayer> listLyrTemp = bridadorMapGetVisibleLayer(mLayer as GroupLayer, bVisible, bEditable);
                        if (listLyrTemp != null && listLyrTemp.Count > 0)
                        {
                            int iCnt = listLyrTemp.Count;
                            for (int l = 0; l < iCnt; l++)
                            {
                                listLyr.Add(listLyrTemp[l]);
                            }
                        }
                    }
                    else
                    {
                        if (bEditable)
                        {
                            if (mLayer.State == LayerState.Editable || mLayer.State == LayerState.Active)
                            {
                                listLyr.Add(mLayer);
                            }
                        }
                        if (mLayer.State == layerState)
                        {
                            listLyr.Add(mLayer);
                        }
                    }
                }
            }
            return listLyr;
        }

        /// <summary>
        /// 删除地图非显示图层
        /// </summary>
        /// <param name="map"></param>
        public static void bridadorMapDelUnVisibelLayer(MapGIS.GeoMap.Map map)
        {
            if (map == null)
            {
                return;
            }
            // Removes top-level leaves in the Invisible state, and groups that have no Visible,
            // Editable or Active leaf anywhere inside. Removals are collected first and applied afterwards, so the
            // indexes walked in the loop stay valid.
            List<MapLayer> listLyr = new List<MapLayer>();
            int count = map.LayerCount;
            for (int i = 0; i < count; i++)
            {
                MapLayer mLayer = map.get_Layer(i);
                if (mLayer is GroupLayer)
                {
                    // A group counts as empty only when it has no leaf in the Visible, Editable
                    // or Active state, all of which are displayed.
                    List<MapLayer> listLyrTemp = bridadorMapGetVisibleLayer(mLayer as GroupLayer, true, true);
                    if (listLyrTemp == null || listLyrTemp.Count == 0)
                    {
                        listLyr.Add(mLayer);
                    }
                }
                else
                {
                    if (mLayer.State == LayerState.Invisible)
                    {
                        listLyr.Add(mLayer);
                    }
                }
            }
            int iclyrCount = listLyr.Count;
            for (int l = 0; l < iclyrCount; l++)
            {
                map.Remove(listLyr[l]);
            }

            // After removal the count is read again, because the map shrank; each remaining group
            // is then cleaned the same way, so a kept group can still lose its own Invisible
            // leaves or empty sub-groups.
            count = map.LayerCount;
            for (int i = 0; i < count; i++)
            {
                MapLayer mLayer = map.get_Layer(i);
                if (mLayer is GroupLayer)
                {
                    bridadorMapDelUnVisibelLayer(mLayer as GroupLayer);
                }
            }
        }


        /// <summary>
        /// 删除组图层中非显示图层
        /// </summary>
        /// <param name="glr"></param>
        public static void bridadorMapDelUnVisibelLayer(GroupLayer glr)
        {
            // Group form of the cleanup, with the same two passes, collect then remove, followed
            // by recursion into the groups that survived. glr must be non-null.
            List<MapLayer> listLyr = new List<MapLayer>();
            int count = glr.Count;
            for (int i = 0; i < count; i++)
            {
                MapLayer mLayer = glr[i];
                if (mLayer is GroupLayer)
                {
                    List<MapLayer> listLyrTemp = bridadorMapGetVisibleLayer(mLayer as GroupLayer, true, true);
                    if (listLyrTemp == null || listLyrTemp.Count == 0)
                    {
                        listLyr.Add(mLayer);
                    }
                }
                else
                {
                    if (mLayer.State == LayerState.Invisible)
                    {
                        listLyr.Add(mLayer);
                    }
                }
            }
            int iclyrCount = listLyr.Count;
            for (int l = 0; l < iclyrCount; l++)
            {
                glr.Remove(listLyr[l]);
            }

            count = glr.Count;
            for (int i = 0; i < count; i++)
            {
                MapLayer mLayer = glr[i];
                if (mLayer is GroupLayer)
                {
                    bridadorMapDelUnVisibelLayer(mLayer as GroupLayer);
                }
            }
        }

        #endregion




        #region 地图比例尺

        /// <summary>
        /// 设置图层比尺尺
        /// </summary>
        /// <param name="glr"></param>
        /// <param name="dScale"></param>
        public static void bridadorMapSetMaxScale(GroupLayer glr, double dScale)
        {
            // Writes dScale as MaxScale of every leaf below glr at any depth; group layers
            // themselves are not changed.
            if (glr != null && glr.Count > 0)
            {
                int count = glr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glr[i];
                    if (mLayer is GroupLayer)
                    {
                        bridadorMapSetMaxScale(mLayer as GroupLayer, dScale);
                    }
                    else
                    {
                        mLayer.MaxScale = dScale;
                    }
                }
            }
        }

        /// <summary>
        /// 设置地图最小显示比例尺
        /// </summary>
        /// <param name="glr"></param>
        /// <param name="dScale"></param>
        public static void bridadorMapSetMinScale(GroupLayer glr, double dScale)
        {
            // Changes only the lower bound: each leaf's current range is read and written back as
            // dScale and the old maximum, so a range of 500 to 50000 with dScale 1000 becomes 1000
            // to 50000.
            if (glr != null && glr.Count > 0)
            {
                int count = glr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glr[i];
                    if (mLayer is GroupLayer)
                    {
                        bridadorMapSetMinScale(mLayer as GroupLayer, dScale);
                    }
                    else
                    {
                        double dMinScale = 0.0 , dMaxScale =0.0;
                        mLayer.GetScaleRange(ref dMinScale,ref dMaxScale);
                        mLayer.SetScaleRange(dScale, dMaxScale);
                    }
                }
            }
        }

        /// <summary>
        /// 清楚地图的比例尺
        /// </summary>
        /// <param name="glr"></param>
        public static void bridadorMapClearScale(GroupLayer glr)
        {
            // Sets every leaf's range to 0 and 0; the float literals widen to double.
            if (glr != null && glr.Count > 0)
            {
                int count = glr.Count;
                for (int i = 0; i < count; i++)
                {
                    MapLayer mLayer = glr[i];
                    if (mLayer is GroupLayer)
                    {
                        bridadorMapClearScale(mLayer as GroupLayer);
                    }
                    else
                    {
                        mLayer.SetScaleRange(0.0f,0.0f);
                    }
                }
            }
        }

        #endregion


        #region 地图发布寄存

        /// <summary>
        /// 根据地图发布文件 得到Map节点
        /// </summary>
        /// <param name="strXmlPath">地图发布文件对应的xml路径</param>
        /// <param name="xmlDoc">地图发布文件对应的xml对象（需要存起来，不能在这函数内部声明,否则函数一退出，对象会自动释放）</param>
        /// <returns></returns>
        public static XmlNode PublishMap_GetMapNode(string strXmlPath, out XmlDocument xmlDoc)
        {
            // xmlDoc is set to null first, so every early return leaves the out value defined; it
            // only holds a loaded document once the file exists.
            xmlDoc = null;
            if (string.IsNullOrEmpty(strXmlPath) ||!File.Exists(strXmlPath))
            {
                return null;
            }
            xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // Load throws on malformed XML; the exception is not caught here and reaches the
            // caller.
            xmlDoc.Load(strXmlPath);

            //(1)加载根节点
            XmlElement root = xmlDoc.DocumentElement;   //datacenter
            if (root == null)
            {
                return null;
            }

            //(2)加载父节点
            XmlNodeList NodeParentList = root.GetElementsByTagName("root");
            // GetElementsByTagName searches all descendants of the root element, so the first
            // element named root in document order is used, at whatever depth.
            if (NodeParentList == null || NodeParentList.Count < 1)
            {
                return null;
            }
            //(3)加载地图节点
            XmlNode NodeMap = NodeParentList[0].SelectSingleNode("subnode[@name='Map']");
            // Null when that element has no direct subnode child whose name attribute is Map;
            // every caller treats null as a failure.
            return NodeMap;
        }

        /// <summary>
        /// 将当前选择的数据列表的节点保存到配置文件
        /// </summary>
        /// <param name="strXmlPath">XML路径</param>
        /// <param name="strListMapPathList">地图路径列表</param>
        /// <returns>1（保存节点成功）。0（未保存节点）。-1（保存节点失败）。</returns>
        public static int PublishMap_SaveXmlConfigMap(CMapConfig cMapConfig, string strXmlPath, List<string> strListMapPathList)
        {
            //1 获取地图节点
            XmlDocument xmlDoc = null;
            // Returns -1 when the file or its Map node is missing, 1 when at least one entry was
            // added, and 0 when every path already had one. Each path adds one subnode under the
            // Map node, keyed by its last path part; cMapConfig and the list must be non-null.
            XmlNode NodeMap = PublishMap_GetMapNode(strXmlPath, out xmlDoc);
            if (NodeMap == null)
            {
                return -1;
            }

            int nSuc = 0;

            for (int i = 0; i < strListMapPathList.Count; i++)
            {
                //(2)获取地图名称信息
                string strMapPath = strListMapPathList[i];
                // Takes the text after the last backslash as the entry's name.
                string strMapName = strMapPath.Substring(strMapPath.LastIndexOf('\\') + 1);//取得最小的文件夹名称，用以显示
                // Each path must contain a backslash: with none, LastIndexOf gives -1 and
                // Substring(0, -1) throws. D:\maps\city gives the name city and the folder
                // D:\maps.
                string strFolderPath = strMapPath.Substring(0, strMapPath.LastIndexOf('\\'));//去掉名称信息的Folder路径

                // 3检查是否已经有该节点，如果有不再添加
                XmlNode NodeMapTemp = NodeMap.SelectSingleNode(string.Format("subnode[@name='{0}']", strMapName));
                // Entries are matched by name only, so a second path ending in the same last part
                // is skipped even though its full path differs.
                if (NodeMapTemp != null)
                {
                    continue;
                }
                // 4.1声明
                XmlElement xmlElem_NodeMap = xmlDoc.CreateElement("subnode");          // 地图 <subnode name="xxx">(不确定 地图的具体名称)
                //添加到父节点
                NodeMap.AppendChild(xmlElem_NodeMap);
                //设置属性
                xmlElem_NodeMap.SetAttribute("name", strMapName);
                
                //====== 声明部分
                XmlElement xmlElem_FolderType = xmlDoc.CreateElement("FolderType");    //地图FolderType 
                XmlElement xmlElem_Url = xmlDoc.CreateElement("URL");                                  //地图URL
                XmlElement xmlElem_preLoad = xmlDoc.CreateElement("preLoad");
                XmlElement xmlElem_MapType = xmlDoc.CreateElement("MapType");
                XmlElement xmlElem_MapCfgAtt = xmlDoc.CreateElement("MapCfgAtt");
                XmlElement xmlElem_Path = xmlDoc.CreateElement("Path");
                //====== 编辑部分
                XmlText xmlElem_FolderTypeText = xmlDoc.CreateTextNode("Map");         //
                XmlText xmlElem_UrlText = xmlDoc.CreateTextNode(strMapPath);           //
                XmlText xmlElem_preLoadText = xmlDoc.CreateTextNode("1");
                // MapType is MapDoc, the value PublishMap_GetMap selects on when it reads the file
                // back.
                XmlText xmlElem_MapTypeText = xmlDoc.CreateTextNode(@"MapDoc");
                
                  string isLocalData = null;
                    string showCoordPnt = null;
                    string symbleShow = null;
                    // The flags are spelled out as lowercase true and false because the config
                    // text is JSON-style, and bool.ToString would give True and False.
                    if (cMapConfig.isLocalData == true)
                    {
                        isLocalData = "true";
                    }
                    else
                    {
                        isLocalData = "false";
                    }
                    if (cMapConfig.showCoordPnt == true)
                    {
                        showCoordPnt = "true";
                    }
                    else
                    {
                        showCoordPnt = "false";
                    }
                    if (cMapConfig.symbleShow == true)
                    {
                        symbleShow = "true";
                    }
                    else
                    {
                        symbleShow = "false";
                    }

                    // Builds the body of a JSON-style object: seven size and pen-width flags are
                    // fixed to true, showElemRect to false, and the rest come from cMapConfig;
                    // string fields are put inside quotes as given and numbers go through
                    // ToString. The braces are added on the next line, outside Format, so the
                    // format string needs no escaped braces.
                    string strCfg = string.Format("\"annSizeFixed\":{0},\"bigSquareSize\":{1},\"defTileSize\":{2},\"driverQuality\":{3},\"isLocalData\":{4},\"linPenWidFixed\":{5},\"linSizeFixed\":{6},\"password\":\"{7}\",\"pntPenWidFixed\":{8},\"pntSizeFixed\":{9},\"regPenWidFixed\":{10},\"regSizeFixed\":{11},\"serverName\":\"{12}\",\"showCoordPnt\":{13},\"showElemRect\":{14},\"symbleShow\":{15},\"tileGridType\":{16},\"tilePath\":\"{17}\",\"tileType\":{18},\"userName\":\"{19}\"",
                        "true", cMapConfig.bigSquareSize.ToString(), cMapConfig.defTileSize.ToString(), cMapConfig.driverQuality.ToString(), isLocalData, "true", "true", cMapConfig.password, "true", "true", "true", "true", cMapConfig.serverName, showCoordPnt, "false", symbleShow, cMapConfig.tileGridType.ToString(), cMapConfig.tilePath, cMapConfig.tileType.ToString(), cMapConfig.userName);
                    strCfg = "{" + strCfg + "}";
                    XmlText xmlElem_MapCfgAttText = xmlDoc.CreateTextNode(strCfg);


                // Path is /Map/ followed by the entry name, so the path D:\maps\city gives
                // /Map/city.
                XmlText xmlElem_PathText = xmlDoc.CreateTextNode(@"/Map/" + strMapName);


                //====== 层次结构
                NodeMap.AppendChild(xmlElem_NodeMap);
                xmlElem_NodeMap.AppendChild(xmlElem_FolderType);
                xmlElem_NodeMap.AppendChild(xmlElem_Url);
                xmlElem_NodeMap.AppendChild(xmlElem_preLoad);
                xmlElem_NodeMap.AppendChild(xmlElem_MapType);
                xmlElem_NodeMap.AppendChild(xmlElem_MapCfgAtt);
                xmlElem_NodeMap.AppendChild(xmlElem_Path);
                //
                xmlElem_FolderType.AppendChild(xmlElem_FolderTypeText);
                xmlElem_Url.AppendChild(xmlElem_UrlText);
                xmlElem_preLoad.AppendChild(xmlElem_preLoadText);
                xmlElem_MapType.AppendChild(xmlElem_MapTypeText);
                xmlElem_MapCfgAtt.AppendChild(xmlElem_MapCfgAttText);
                xmlElem_Path.AppendChild(xmlElem_PathText);
                // The file is written after each added entry, so entries added before a later
                // exception stay on disk.
                xmlDoc.Save(strXmlPath);

                nSuc++;
            }

            if (nSuc > 0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// 将当前选择的数据列表的节点保存到配置文件
        /// </summary>
        /// <param name="strXmlPath">XML路径</param>
        /// <param name="strListMapPathList">地图路径列表</param>
        /// <returns></returns>
        public static int PublishMap_SaveXmlConfigHDF(string strXmlPath, List<string> strListMapPathList)
        {
            //1 获取地图节点
            XmlDocument xmlDoc = null;
            // Same flow for HDFTile entries: URL holds the full path, tilePath the folder part,
            // tileType the text 2 and MapType HDFTile. Returns -1 on a load failure and also when
            // no entry was added, 1 otherwise.
            XmlNode NodeMap = PublishMap_GetMapNode(strXmlPath, out xmlDoc);
            if (NodeMap == null)
            {
                return -1;
            }

            int nSuc = 0;

            for (int i = 0; i < strListMapPathList.Count; i++)
            {
                //(2)获取地图名称信息
                string strMapPath = strListMapPathList[i];
                string strMapName = strMapPath.Substring(strMapPath.LastIndexOf('\\') + 1);//取得最小的文件夹名称，用以显示
                // Here the folder part is used, as the tilePath text; the backslash requirement of
                // the map version holds here too.
                string strFolderPath = strMapPath.Substring(0, strMapPath.LastIndexOf('\\'));//去掉名称信息的Folder路径

                // 检查是否已经有该节点，如果有不再添加
                XmlNode NodeMapTemp = NodeMap.SelectSingleNode(string.Format("subnode[@name='{0}']", strMapName));
                if (NodeMapTemp != null)
                {
                    continue;
                }

                //(3)声明HDF云地图
                XmlElement xmlElem_NodeMap = xmlDoc.CreateElement("subnode");          // 地图 <subnode name="xxx">(不确定 地图的具体名称)
                xmlElem_NodeMap.SetAttribute("name", strMapName);
                //====== 声明部分
                XmlElement xmlElem_FolderType = xmlDoc.CreateElement("FolderType");    //地图FolderType 
                XmlElement xmlElem_Url = xmlDoc.CreateElement("URL");                                  //地图URL
                XmlElement xmlElem_MapType = xmlDoc.CreateElement("MapType");
                XmlElement xmlElem_Path = xmlDoc.CreateElement("Path");
                //====== 新属性
                XmlElement xmlElem_tilePath = xmlDoc.CreateElement("tilePath");
                XmlElement xmlElem_tileType = xmlDoc.CreateElement("tileType");
                //====== 编辑部分
                XmlText xmlElem_FolderTypeText = xmlDoc.CreateTextNode("Map");         //
                XmlText xmlElem_UrlText = xmlDoc.CreateTextNode(strMapPath);           //
                XmlText xmlElem_MapTypeText = xmlDoc.CreateTextNode(@"HDFTile");
                XmlText xmlElem_PathText = xmlDoc.CreateTextNode(@"/Map/" + strMapName);

                //====== 编辑 新增属性部分
                XmlText xmlElem_tilePathText = xmlDoc.CreateTextNode(strFolderPath);    //
                XmlText xmlElem_tileTypeText = xmlDoc.CreateTextNode(@"2");         //

                //====== 层次结构
                NodeMap.AppendChild(xmlElem_NodeMap);
                //
                xmlElem_NodeMap.AppendChild(xmlElem_FolderType);
                xmlElem_NodeMap.AppendChild(xmlElem_Url);
                xmlElem_NodeMap.AppendChild(xmlElem_MapType);
                xmlElem_NodeMap.AppendChild(xmlElem_Path);
                //--
                xmlElem_NodeMap.AppendChild(xmlElem_tilePath);
                xmlElem_NodeMap.AppendChild(xmlElem_tileType);
                //
                xmlElem_FolderType.AppendChild(xmlElem_FolderTypeText);
                xmlElem_Url.AppendChild(xmlElem_UrlText);
                xmlElem_MapType.AppendChild(xmlElem_MapTypeText);
                xmlElem_Path.AppendChild(xmlElem_PathText);

                //--
                xmlElem_tilePath.AppendChild(xmlElem_tilePathText);
                xmlElem_tileType.AppendChild(xmlElem_tileTypeText);
                xmlDoc.Save(strXmlPath);

                nSuc++;
            }

            if (nSuc > 0)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        #endregion
        #region 地图发布管理：读取、删除、添加地图节点
        /// <summary>
        /// 读取地图节点
        /// </summary>
        /// <param name="strXmlPath"></param>
        /// <returns></returns>
        public static XmlNodeList PublishMap_ReadXmlConfigMapNode(string strXmlPath)
        {
            // Returns the direct subnode children of the Map node, whatever their MapType, or null
            // when the file or Map node is missing. The nodes stay attached to the loaded
            // document, their owner; changes made to them are not saved by this call.
            if (string.IsNullOrEmpty(strXmlPath) || !File.Exists(strXmlPath))
            {
                return null;
            }

            XmlDocument xmlDoc = null;
            XmlNode NodeMap = PublishMap_GetMapNode(strXmlPath, out xmlDoc);
            if (NodeMap == null)
            {
                return null;
            }

            //（2）进一步获取地图节点列表
            XmlNodeList MapSubNodeList = NodeMap.SelectNodes("subnode");

            return MapSubNodeList;
        }

        /// <summary>
        /// 删除地图节点
        /// </summary>
        /// <param name="strXmlPath"></param>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static int PublishMap_DeleteMapNode(string strXmlPath, string strName)
        {
            // Removes the first subnode under the Map node whose name attribute equals strName,
            // then saves. -1 means the file, the Map node or the entry was missing; 1 means it was
            // removed.
            XmlDocument xmlDoc = null;
            XmlNode NodeMap = PublishMap_GetMapNode(strXmlPath, out xmlDoc);
            if (NodeMap == null)
            {
                return -1;
            }


            //(2）检查是否已经有该节点，如果有直接删除,，如果没有不删除
            XmlNode NodeMapTemp = NodeMap.SelectSingleNode(string.Format("subnode[@name='{0}']", strName));
            if (NodeMapTemp == null)
            {
                return -1;
            }
            NodeMap.RemoveChild(NodeMapTemp);
            xmlDoc.Save(strXmlPath);
            return 1;


        }


        /// <summary>
        /// 读取地图发布
        /// </summary>
        /// <param name="strXmlPath"></param>
        /// <returns></returns>
        public static List<string> PublishMap_GetMap(string strXmlPath)
        {
            // Returns the URL text of entries whose MapType child is MapDoc, as
            // PublishMap_SaveXmlConfigMap writes them; HDFTile entries are left out. Null when
            // nothing matches. Each matched entry needs a URL child, or reading InnerText throws
            // on null.
            if (!File.Exists(strXmlPath))
            {
                return null;
            }

            XmlDocument xmlDoc = null;
            XmlNode NodeMap = PublishMap_GetMapNode(strXmlPath, out xmlDoc);
            if (NodeMap == null)
            {
                return null;
            }

            //(2)
            XmlNodeList MapSubNodeList = NodeMap.SelectNodes("subnode[MapType='MapDoc']");
            if (MapSubNodeList == null || MapSubNodeList.Count < 1)
            {
                return null;
            }

            //(3) 
            List<string> listMap = new List<string>();
            XmlNode NodeURL = null;
            for (int i = 0; i < MapSubNodeList.Count; i++)
            {
                NodeURL = MapSubNodeList[i].SelectSingleNode("URL");
                listMap.Add(NodeURL.InnerText);
            }

            return listMap;
        }

        #endregion
        #region 定位

        /// <summary>
        /// 跳转至指定要素
        /// </summary>
        /// <param name="mapCtrl"></param>
        /// <param name="vl"></param>
        /// <param name="Oid"></param>
        /// <param name="bFlash"></param>
        public static void bridadorJumpTo(MapControl mapCtrl, MapGIS.GeoMap.VectorLayer vl, long Oid, bool bFlash = false)
        {
            // Moves the control to one feature; a non-positive Oid or a layer without data returns
            // at once. The layer's data must be an IVectorCls, since the cast result is used
            // without a test.
            if (mapCtrl == null || vl == null || vl.GetData() == null || Oid <= 0)
            {
                return;
            }
            var cls = vl.GetData() as IVectorCls;
            var geometry = cls.GetGeometry(Oid);
            var rect = geometry.CalRect();
            Rect rect_lp = null;
            // When the control projects, the geometry itself is reprojected from the class's
            // spatial reference to the control's target before its rect is taken, so the rect is
            // in the control's own coordinates.
            if (mapCtrl.Transformation.IsProjTrans)     
            {
                var srcsr = cls.GDataBase.SpatialRefMng.Get(cls.SrID);
                var desc = mapCtrl.Transformation.GetTargetSRef();
                var temp = geometry.TransSRS(srcsr, desc);
                rect_lp = temp.CalRect();
            }
            else
            {
                rect_lp = rect;
            }

            //----------
            double dXMin = 0, dYMin = 0, dXMax = 0, dYMax = 0;
            // LpToDp writes x then y, one corner per call, in the order the Rect constructor takes.
            mapCtrl.Transformation.LpToDp(rect_lp.XMin, rect_lp.YMin, ref dXMin, ref dYMin);
            mapCtrl.Transformation.LpToDp(rect_lp.XMax, rect_lp.YMax, ref dXMax, ref dYMax);
            rect = new Rect(dXMin, dYMin, dXMax, dYMax);
            //
            if (geometry.Type == GeometryType.GeoPoint || geometry.Type == GeometryType.GeoText)//点 点
            {
                // A point or text feature has one location, so the min corner of its device rect
                // gives the position, and the control jumps to that dot.
                mapCtrl.JumpTo(new Dot(rect.XMin, rect.YMin));   //set center
            }
            else//线面标注
            {
                // With the default rate 0.2 the rect grows to five times its width and height
                // about the same centre; a 40 by 10 device rect becomes 200 by 50, so the feature
                // fills a fifth of the view.
                AdjustRectByRate(ref rect);     // rectscreen.center = rect.center
                mapCtrl.JumpTo(rect);
            }
            if (bFlash)
            {
                // Any running flash is cleared and stopped before this feature's flash starts, so
                // only it flashes.
                mapCtrl.ClearFlashData();
                mapCtrl.EndFlash();
                mapCtrl.StartFlash(vl, Oid, 500, 6, 5);
            }
        }


        /// <summary>
        /// 跳转至指定要素集合所在区域
        /// </summary>
        /// <param name="mapCtrl"></param>
        /// <param name="vl"></param>
        /// <param name="oIds"></param>
        /// <param name="bFlash"></param>
        public static void bridadorJumpTo(MapControl mapCtrl, MapGIS.GeoMap.VectorLayer vl, List<long> oIds, bool bFlash = false)
        {
            // Frames all features in oIds. The record set from BaseClsOper only gates the call: a
            // null result returns. The layer's data must be an SFeatureCls and oIds must hold at
            // least one id, since oIds[0] seeds the union.
            if (mapCtrl != null && vl != null && vl.GetData() != null && oIds != null)
            {
                var cls = vl.GetData() as IVectorCls;
                RecordSet recordset = BaseClsOper.bridadorRcdsGetFromOids(cls, oIds);
                if (recordset == null)
                {
                    return;
                }
                var rect = recordset.Rect;
                // The record set's rect is replaced by the first feature's rect, which then grows
                // into the union of all features' rects; the first id is visited again, which
                // changes nothing.
                rect = (cls as SFeatureCls).GetGeometry(oIds[0]).CalRect();
                foreach (var oid in oIds)
                {
                    var geometry = (cls as SFeatureCls).GetGeometry(oid);
                    var tempRect = geometry.CalRect();
                    // Union example: rects (0,0)-(10,10) and (5,-2)-(20,8) give (0,-2)-(20,10).
                    if (tempRect.XMin < rect.XMin)
                    {
                        rect.XMin = tempRect.XMin;
                    }
                    if (tempRect.YMin < rect.YMin)
                    {
                        rect.YMin = tempRect.YMin;
                    }
                    if (tempRect.XMax > rect.XMax)
                    {
                        rect.XMax = tempRect.XMax;
                    }
                    if (tempRect.YMax > rect.YMax)
                    {
                        rect.YMax = tempRect.YMax;
                    }
                }
                Rect rect_lp = null;
                if (mapCtrl.Transformation.IsProjTrans)
                {
                    var srcsr = cls.GDataBase.SpatialRefMng.Get(cls.SrID);
                    var desc = mapCtrl.Transformation.GetTargetSRef();
                    // Only the two corners of the union are reprojected, as points, and the new
                    // rect is built from them; the single-feature overload reprojects the whole
                    // geometry instead.
                    var dot_min = new Dot3D(rect.XMin, rect.YMin,0.0);
                    var dot_max = new Dot3D(rect.XMax,rect.YMax,0.0);
                    var temp_dot_min = new GeoPoint(dot_min);
                    var temp_dot_max = new GeoPoint(dot_max);
                    var trans1 = temp_dot_min.TransSRS(srcsr, desc) as GeoPoint;
                    var dot_min_trans = trans1.Get();
                    var trans2 = temp_dot_max.TransSRS(srcsr,desc) as GeoPoint;
                    var dot_max_trans = trans2.Get();
                    rect_lp = new Rect(dot_min_trans.X,dot_min_trans.Y,dot_max_trans.X,dot_max_trans.Y);
                }
                else
                {
                    rect_lp = rect;
                }

                //----------
                double dXMin = 0, dYMin = 0, dXMax = 0, dYMax = 0;
                mapCtrl.Transformation.LpToDp(rect_lp.XMin, rect_lp.YMin, ref dXMin, ref dYMin);
                mapCtrl.Transformation.LpToDp(rect_lp.XMax, rect_lp.YMax, ref dXMax, ref dYMax);
                rect = new Rect(dXMin, dYMin, dXMax, dYMax);

                // No padding is added here, so the union fills the jump rect as it is.
                mapCtrl.JumpTo(rect);

                if (bFlash)
                {
                    // Each id is then flashed in turn with the settings the single-feature
                    // overload uses.
                    mapCtrl.EndFlash();
                    if (oIds != null && !mapCtrl.IsDisposed)
                    {
                        foreach (var id in oIds)
                        {
                            mapCtrl.StartFlash(vl, id, 500, 6, 5);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 定位要素
        /// </summary>
        /// <param name="mapCtrl"></param>
        /// <param name="vctLyr"> 要素要素层 </param>
        /// <param name="lOid"></param>
        /// <param name="focusedDataType"></param>
        /// #requires-- 要素层Data 是IVectorCls 类型 常用于标准内
        public static void bridadorJumpToEx(MapControl mapCtrl, MapGIS.GeoMap.VectorLayer vctLyr, long lOid, FocusDataType focusedDataType)
        {
            // Same steps as bridadorJumpTo, but every intermediate object is null-checked and the
            // call returns quietly at the first missing one. Highlighting goes through the focus
            // data, not a timed flash.
            if (mapCtrl == null || vctLyr == null || vctLyr.GetData() == null || lOid <= 0)
            {
                return;
            }
            var cls = vctLyr.GetData();
            if (cls == null)
            {
                return;
            }
            var geoCls = cls as IVectorCls;
            if (geoCls == null )
            {
                return;
            }
            var geometry = geoCls.GetGeometry(lOid);
            if (geometry == null)
            {
                return;
            }
            var rect = geometry.CalRect();
            if (rect == null)
            {
                return;
            }
            Rect rect_lp = null;
            var Transformation = mapCtrl.Transformation;
            if (Transformation == null)
            {
                return;
            }
            if (Transformation.IsProjTrans)
            {
                var dataBase = geoCls.GDataBase;
                if (dataBase == null)
                {
                    return;
                }
                var srefMng = dataBase.SpatialRefMng;
                if (srefMng == null)
                {
                    return;
                }
                var srcsr = srefMng.Get(geoCls.SrID);
                var desc = Transformation.GetTargetSRef();
                var temp = geometry.TransSRS(srcsr, desc);
                if (temp == null)
                {
                    return;
                }
                rect_lp = temp.CalRect();
            }
            else
            {
                rect_lp = rect;
            }

            //----------
            double dXMin = 0, dYMin = 0, dXMax = 0, dYMax = 0;
            if (rect_lp == null)
            {
                return;
            }
            Transformation.LpToDp(rect_lp.XMin, rect_lp.YMin, ref dXMin, ref dYMin);
            Transformation.LpToDp(rect_lp.XMax, rect_lp.YMax, ref dXMax, ref dYMax);
            rect = new Rect(dXMin, dYMin, dXMax, dYMax);
            //
            if (geometry.Type == GeometryType.GeoPoint || geometry.Type == GeometryType.GeoText)//点 点
            {
                mapCtrl.JumpTo(new Dot(rect.XMin, rect.YMin));
            }
            else//线面标注
            {
                // The padding is added equally on both sides, so the centre is unchanged and the
                // dot passed to JumpTo below is the centre of the feature's device rect.
                AdjustRectByRate(ref rect);     // rectscreen.center = rect.center
                mapCtrl.JumpTo(new Dot(((rect.XMin + rect.XMax) / 2), (rect.YMin + rect.YMax) / 2));
            }

            // The feature is highlighted through the focus list: earlier focus data is cleared and
            // any flash stopped, then this feature is pushed with focusedDataType and the flash
            // started with no arguments.
            mapCtrl.ClearFocusData();
            mapCtrl.EndFlash();
            mapCtrl.PushFocusData(vctLyr, lOid, focusedDataType);
            mapCtrl.StartFlash();
        }

        /// <summary>
        /// Like bridadorJumpToEx, but the rect goes from the geometry straight through Lp2Dp with
        /// no reprojection, and lines, regions and other non-point features are framed by their
        /// device rect doubled about its centre through ZoomRect.
        /// </summary>
        public static void bridadorJumpToEx2(MapControl mapCtrl, MapGIS.GeoMap.VectorLayer vctLyr, long lOid, FocusDataType focusedDataType, double zoomRate)
        {
            if (mapCtrl == null || vctLyr == null || vctLyr.GetData() == null || lOid <= 0)
            {
                return;
            }
            var cls = vctLyr.GetData();
            if (cls == null)
            {
                return;
            }
            var geoCls = cls as IVectorCls;
            if (geoCls == null)
            {
                return;
            }
            var geometry = geoCls.GetGeometry(lOid);
            if (geometry == null)
            {
                return;
            }
            var rect = geometry.CalRect();
            if (rect == null)
            {
                return;
            }
            if (rect != null)
            {
                rect = Lp2Dp(mapCtrl.Transformation, rect);
                if (rect != null)
                {
                    if (geometry.Type == GeometryType.GeoPoint || geometry.Type == GeometryType.GeoText)//点 点
                    {
                        mapCtrl.JumpTo(new Dot(rect.XMin, rect.YMin));
                    }
                    else//线面标注
                    {
                        // ZoomRect with 2 doubles width and height about the centre;
                        // (10,10)-(30,20) becomes (0,5)-(40,25).
                        rect = ZoomRect(rect, 2);
                        if (rect != null)
                            mapCtrl.JumpTo(rect);
                    }
                }
            }

            mapCtrl.ClearFocusData();
            mapCtrl.EndFlash();
            mapCtrl.PushFocusData(vctLyr, lOid, focusedDataType);
            mapCtrl.StartFlash();
        }

        /// <summary>
        /// Converts a logical rectangle to device coordinates using two LpToDp calls, one per
        /// corner, each filling an (x, y) pair. A null transformation or a null rectangle gives
        /// null.
        /// </summary>
        static Rect Lp2Dp(MapGIS.GeoMap.Transformation tran, Rect lpRect)
        {
            Rect re = null;
            if (tran != null && lpRect != null)
            {
                double xMin = 0, yMin = 0, xMax = 0, yMax = 0;
                tran.LpToDp(lpRect.XMin, lpRect.YMin, ref xMin, ref yMin);
                tran.LpToDp(lpRect.XMax, lpRect.YMax, ref xMax, ref yMax);
                re = new Rect(xMin, yMin, xMax, yMax);
            }
            return re;
        }

        /// <summary>
        /// Scales rect about its centre by rate: the half-width and half-height are each multiplied
        /// by rate, so rates above 1 enlarge and rates below 1 shrink. rect must be non-null.
        /// (0,0)-(10,4) with rate 2 gives (-5,-2)-(15,6).
        /// </summary>
        static Rect ZoomRect(Rect rect, double rate)
        {
            var dotCent = new Dot(0.5 * (rect.XMax + rect.XMin), 0.5 * (rect.YMax + rect.YMin));
            var width = rect.XMax - rect.XMin;
            var height = rect.YMax - rect.YMin;

            Rect recshow = new Rect();
            recshow.XMin = dotCent.X - 0.5 * rate * width;
            recshow.XMax = dotCent.X + 0.5 * rate * width;
            recshow.YMin = dotCent.Y - 0.5 * rate * height;
            recshow.YMax = dotCent.Y + 0.5 * rate * height;
            return recshow;
        }

        /// <summary>
        /// Pads rect in place on every side so its old extent becomes the fraction rate of the new
        /// one: new width = width + 2 * width * (1 - rate) / (2 * rate) = width / rate. A rate of 1
        /// adds nothing, a rate above 1 gives negative padding and shrinks the rect, and zero or
        /// negative rates leave it unchanged.
        /// </summary>
        public static void AdjustRectByRate(ref Rect rect, double rate = 0.2)
        {
            if (rate > 0)
            {
                double dPaddingX = (rect.XMax - rect.XMin) * (1 - rate) / (rate * 2);
                double dPaddingY = (rect.YMax - rect.YMin) * (1 - rate) / (rate * 2);
                rect.XMin = rect.XMin - dPaddingX;
                rect.XMax = rect.XMax + dPaddingX;
                rect.YMin = rect.YMin - dPaddingY;
                rect.YMax = rect.YMax + dPaddingY;
            }
        }


        /// <summary>
        /// 地图URL 是否存在
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="strURL"></param>
        /// <returns></returns>
        public static bool bridadorMapURLIsExist(Document doc, string strURL)
        {
            // True when a non-group layer of a map in doc has a URL equal to strURL ignoring case,
            // compared by upper-casing both sides; a null doc, a doc with no maps or an empty URL
            // gives false. Every leaf must have a non-null URL, since ToUpper is called on it.
            bool bIsExist = false;
            if (!(doc != null && doc.GetMaps().Count > 0) || string.IsNullOrEmpty(strURL))
            {
                return false;
            }
            Maps maps = doc.GetMaps();
            int num = maps.Count;
            for (int i = 0; i < num; i++)
            {
                Map map = maps.GetMap(i);
                if (map == null)
                {
                    continue;
                }
                List<MapLayer> listLyr = new List<MapLayer>();
                bridadorMapGetAllLayer(map, ref listLyr);
                if (listLyr == null)
                {
                    continue;
                }
                foreach (MapLayer lyr in listLyr)
                {
                    if (lyr.URL.ToUpper() == strURL.ToUpper())
                    {
                        bIsExist = true;
                        // The inner break ends the layer scan; the flag below then ends the map
                        // loop as well.
                        break;
                    }
                }
                if (bIsExist)
                {
                    break;
                }
            }
            return bIsExist;
        }


        /// <summary>
        /// 添加空间图层
        /// </summary>
        /// <param name="map"></param>
        /// <param name="strGoupName"></param>
        /// <param name="strUrl"></param>
        /// <param name="strLayerName"></param>
        /// <returns></returns>
        public static int bridadorAppendSFclsLyr(Map map, string strGoupName, string strUrl, string strLayerName)
        {
            // Adds a feature layer for strUrl, or reconnects an existing one. Results: 0 for a
            // null map or empty URL, -1 when connecting fails, the index from Append when added, 0
            // when strGoupName names no group (the new layer is then not added anywhere), and 1
            // when an existing layer was reconnected.
            if (map == null || string.IsNullOrEmpty(strUrl))
            {
                return 0;
            }
            int iIdx = -1;
            VectorLayer vctLyr = null;

            if (string.IsNullOrEmpty(strLayerName))
            {
                // A missing layer name defaults to the text after the last backslash, so
                // C:\data\roads gives roads; with no backslash, LastIndexOf is -1 and the whole
                // URL is used.
                strLayerName = strUrl.Substring(strUrl.LastIndexOf('\\') + 1);
            }

            // The lookup uses the current-figure rule of bridadorMapGetLayer, so when a current
            // figure's group exists only that group is searched for an existing layer.
            MapGIS.GeoMap.MapLayer mapLayer = bridadorMapGetLayer(map, strLayerName, true);
            if (mapLayer == null)
            {
                vctLyr = new VectorLayer(VectorLayerType.Feature);
                vctLyr.Name = strLayerName;
                vctLyr.URL = strUrl;
                // The layer is connected before it is added, so a URL that cannot be connected
                // leaves the map unchanged and returns -1.
                if (!vctLyr.ConnectData())
                {
                    return iIdx;
                }

                if (string.IsNullOrEmpty(strGoupName))
                {
                    iIdx = map.Append(vctLyr);
                }
                else
                {
                    // The group is found by name at any depth, and the connected layer is appended
                    // to that group only.
                    GroupLayer groupLy = bridadorMapGetGroupLayer(map, strGoupName);
                    if (groupLy == null)
                    {
                        iIdx = 0;
                    }
                    else
                    {
                        iIdx = groupLy.Append(vctLyr);
                    }
                }
            }
            else
            {
                // An existing layer is pointed at strUrl and reconnected; its name and place in
                // the tree stay as they were.
                mapLayer.URL = strUrl;
                if(!mapLayer.ConnectData())
                {
                    iIdx = -1;
                }else
                {
                    iIdx = 1;
                }
            }
            return iIdx;
        }

       
        
    #endregion
    }
}
