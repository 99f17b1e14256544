/*
 * Clips map data against a polygon feature class through BaseClip. The Map overload runs a fixed
 * chain of BaseClip setters, stops with 0 when any of them fails, then clips and adjusts the
 * output map and returns 1 or 0. The URL-list overload opens the clip class, optionally resolves a
 * target spatial reference from a temporary database, and clips each URL that contains "/sfcls/",
 * collecting the non-empty result URLs. Its finally block frees the temporary database, the
 * reference data and the clip class, including after an early return.
 */
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GeoDataBase;
using MapGIS.GeoMap;
using MapGIS.GeoObjects.SpatialRef;
using System.Collections.Generic;
using Bridador.BaseOper;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 地图裁剪类
    /// </summary>
    public class ClipMapOper
    {
        /// <summary>
        /// Static, so it is shared by every caller; whatever it holds at call time is passed to
        /// SetFolderPath on each Map clip, and it starts as an empty string.
        /// </summary>
        public static string outfolderpath = "";//土地编号掉的比对文件的路径
        /// <summary>
        /// 裁剪训职地图
        /// </summary>
        /// <param name="srcMap">源校正地图</param>
        /// <param name="outMap">输出训职地图</param>
        /// <param name="sfclsClip">训职区划（图廓层）</param>
        /// <param name="strOutURL">训职数据URL 例如 C:/data.wp/Layer.map </param>
        /// <param name="strLyrNames">需要参加裁剪的图层名数组</param>
        /// <param name="bSaveEmpty">是否保存训职后空的要素类：true 保存、false 不保存</param>
        /// <param name="option"></param>
        /// <param name="dTolerance"></param>
        /// <param name="dMinLength"></param>
        /// <param name="dLinLRLength"></param>
        /// <param name="bClipCurTJ"></param>
        /// <returns></returns>
        public static int bridadorClipMap(Map srcMap, ref Map outMap, SFeatureCls sfclsClip, string strOutURL, string strLyrNames, bool bSaveEmpty = true, OverlayOption option = null, double dTolerance = 0.0001, double dMinLength = 0.0001, double dLinLRLength = 0.001, bool bClipCurTJ = true, bool bClipK9Ver = false, bool bIsSuffix = true)
        {
            // strLyrNames is not part of this null check; a null or invalid layer list is caught
            // later, when SetClipLayers fails.
            if (srcMap == null || outMap == null || sfclsClip == null || strOutURL == null)
            {
                return 0;
            }

            int nRet = 0;
            BaseClip baseClip = new BaseClip();

            // The four setup steps run in this order, and the first failure logs a message and
            // returns 0 before any clipping is done.
            if (!baseClip.InitMapClipParam(srcMap, outMap))
            {
                DebugTool.yDebugStrTime("地图参数初始化失败!");
                return 0;
            }
            if (!baseClip.SetClipCls(sfclsClip))
            {
                DebugTool.yDebugStrTime("裁剪简单要素类设置失败!");
                return 0;
            }
            if (!baseClip.SetOutDataURL(strOutURL))
            {
                DebugTool.yDebugStrTime("裁剪结果设置失败!");
                return 0;
            }
            // Layer names come as one string split on '|'; for example, "roads|rivers" selects two
            // layers.
            if (!baseClip.SetClipLayers(strLyrNames, '|'))
            {
                DebugTool.yDebugStrTime("裁剪图层设置失败!");
                return 0;
            }
            // These setters have no result checks; they only pass the caller's flags and
            // tolerances to BaseClip before ClipMap runs.
            baseClip.SetIsUseSuffix(bIsSuffix);
            baseClip.SetSaveEmpty(bSaveEmpty);
            baseClip.SetClipCurTJ(bClipCurTJ);
            baseClip.SetClipVer(bClipK9Ver);
            baseClip.SetClipParam(option,dTolerance, dMinLength, dLinLRLength);
            baseClip.SetFolderPath(outfolderpath);
            nRet = baseClip.ClipMap(srcMap, ref outMap);
            // AdjustResultMap runs even when ClipMap reports no result, so outMap is adjusted
            // either way.
            baseClip.AdjustResultMap(ref outMap);
            // Any positive count from ClipMap becomes 1 and anything else becomes 0, so the caller
            // never sees the count itself.
            if (nRet > 0)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 用裁剪面裁剪要素类集合
        /// </summary>
        /// <param name="lstStrURL"></param>要素类集合
        /// <param name="strClipURL"></param>裁剪面
        /// <param name="strOutURL"></param>裁剪结果URL
        /// <param name="strDesRefName"></param>转换后空间参考
        /// <param name="bSaveEmpty"></param>
        /// <param name="option"></param>
        /// <param name="dTolerance"></param>
        /// <param name="dMinLength"></param>
        /// <param name="dLinLRLength"></param>
        /// <param name="bClipK9Ver"></param>
        /// <returns></returns>
        public static List<string> bridadorClipMap(List<string> lstStrURL, string strClipURL, string strOutURL, string strDesRefName = null, bool bSaveEmpty = true, OverlayOption option = null, double dTolerance = 0.0001, double dMinLength = 0.0001, double dLinLRLength = 0.001, bool bClipK9Ver = false)
        {
            List<string> listBack = new List<string>();

            // Created before the try block so that the finally block can always close and dispose
            // it.
            SFeatureCls sfclsClip = new SFeatureCls();
            SRefData desRefData = null;
            DataBase db = null;

            try
            {
                // These guards return inside the try block, so the finally block still releases
                // the resources set up so far.
                if (lstStrURL == null || lstStrURL.Count <= 0 || string.IsNullOrEmpty(strClipURL) || string.IsNullOrEmpty(strOutURL))
                {
                    return listBack;
                }

                if (!sfclsClip.Open(strClipURL))
                {
                    return listBack;
                }

                // A target spatial reference is resolved only when a name is given; otherwise
                // desRefData stays null and is passed to the clip as null.
                if (!string.IsNullOrWhiteSpace(strDesRefName))
                {
                    desRefData = new SRefData();
                    db = DataBase.OpenTempDB();
                    if (db == null || !db.HasOpened)
                    {
                        return listBack;
                    }
                    int nRefID = db.SpatialRefMng.GetID(strDesRefName);
                    // The empty SRefData created above is disposed and replaced by the object from
                    // the manager; the finally block disposes whichever object the variable holds
                    // at the end.
                    desRefData.Dispose();
                    desRefData = db.SpatialRefMng.Get(nRefID);
                }

             
                int nCount = lstStrURL.Count;
                for (int i = 0; i < nCount; i++)
                {
                    string strUrl = lstStrURL[i];
                    string strRet = "";
                    // URLs without "/sfcls/" are skipped without notice and add nothing to the
                    // returned list.
                    if (strUrl.Contains("/sfcls/"))
                    {
                        strRet = BaseClip.bridadorClipSFclsByUrl(strUrl, strOutURL, sfclsClip, desRefData, option, dTolerance, dMinLength, dLinLRLength, true, bClipK9Ver, bSaveEmpty);
                        // Only non-blank result strings are collected, so the list can be shorter
                        // than the input and has no entries for inputs that produced nothing.
                        if (!string.IsNullOrWhiteSpace(strRet))
                        {
                            listBack.Add(strRet);
                        }
                    }
                }
            }
            finally
            {
                // The temporary database is freed through DataBase.FreeTempDB, the counterpart of
                // the OpenTempDB call above.
                if (db != null)
                {
                    DataBase.FreeTempDB(db);
                }
                if (desRefData != null)
                {
                    desRefData.Dispose();
                }
                if (sfclsClip != null)
                {
                    sfclsClip.Close();
                    sfclsClip.Dispose();
                }
            }

            return listBack;
        }

    }
}
