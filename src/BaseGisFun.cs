/*
 * Wraps native GIS libraries for use from managed code: P/Invoke declarations for dongle and
 * license checks, spatial analysis, area calculation, batch attribute writes and feature class
 * copying, plus helpers that load native DLLs from the folder of the executing assembly. The
 * ellipsoid area wrappers at the end read the feature class's spatial reference and pick a native
 * routine from its geographic coordinate system name. They return 0 for null input, missing data
 * or an unrecognised ellipsoid.
 */
using Bridador.BaseOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.SpatialRef;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// GIS操作类
    /// </summary>
    public static class BaseGisFun
    {
        #region 加载库相关

        /// <summary>
        /// Win32 loader call used by LoadDll and LoadDlls with full paths; on failure it returns a
        /// zero handle, which LoadDlls logs as a failed load.
        /// </summary>
        [DllImport("kernel32.dll")]
        extern static IntPtr LoadLibrary(String path);

        #endregion

        #region 加密狗校验

        /// <summary>
        /// Passes one unsigned function key to the native dongle check and returns the native short
        /// status unchanged.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short Land_CheckFunCode(uint funkey);

        /// <summary>
        /// Same kind of dongle check as Land_CheckFunCode, but takes a sub-function key together
        /// with its parent function key.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short Land_CheckSubFunCode(uint subFunKey, uint funkey);

        /// <summary>
        /// Reads the card number from the native side; the value is returned as is, with no check
        /// in managed code.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static long Land_GetCardNo();

        #endregion

        #region 正版验证功能

        /// <summary>
        /// The system name is marshalled as an ANSI string, so characters outside the current code
        /// page may not reach the native side intact.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short SubSysIsLicense(string szSysName);

        /// <summary>
        /// pSFcls is a raw native handle, such as SFeatureCls.Handle, so the managed feature class
        /// must stay open for the length of the call.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short SubSysLicenseCorData(string szSysName, IntPtr pSFcls, string szFldName, string szCheckDm);
       /// <summary>
        /// 无串码校验
        /// </summary>
        /// <param name="szSysName"></param>
        /// <param name="pSFcls"></param>
        /// <param name="szFldName"></param>
        /// <returns></returns>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short SubSysLicenseCorDataNC(string szSysName, IntPtr pSFcls, string szFldName);
        /// <summary>
        /// Takes only the subsystem name and returns the native short result; no managed state is
        /// touched.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short ShowLicenseClient(string szSysName);

        /// <summary>
        /// All three arguments are marshalled as ANSI strings; the short result is passed back
        /// without interpretation.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short CreateDatLic(string szSerialNo, string szRegionCode, string szDatPath);

        #endregion

        #region 空间分析方法
        /// <summary>
        /// 代码地域授权
        /// </summary>
        /// <param name="szExePathMD5">模块路径</param>
        /// <param name="szRegionCode">行政区划代码</param>
        /// <returns></returns>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short Land_CheckCodeWarrant(string szExePathMD5, string szRegionCode);

        /// <summary>
        /// 当前数据面重叠
        /// </summary>
        /// <returns></returns>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static long BaseSpaSf_Ovly(IntPtr pSfclsA, IntPtr pSfclsB, IntPtr pSfclsRes, double dTol, short shOpFun);

        /// <summary>
        /// 获取最新外接圆圆心点-用于新建土地编号
        /// </summary>
        /// <returns></returns>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static long bridadorSpaGetOutCircle(IntPtr ptSrcCls, IntPtr ptDesCls);

        /// <summary>
        /// 缓冲区分析
        /// </summary>
        /// <param name="pSfcls"></param>
        /// <param name="pSfclsDes"></param>
        /// <param name="dRadius"></param>
        /// <returns></returns>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short bridadorAnalysisBufferCls(IntPtr pSfcls, IntPtr pSfclsDes, double dRadius);
        /// <summary>
        /// 几何求并
        /// </summary>
        /// <returns></returns>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short bridadorUnionRegForCSharp(IntPtr pSfcls, long[] InOid, long[] OutOid);
        /// <summary>
        /// 提取面拓扑线
        /// </summary>
        /// <param name="pSfclsLin"></param> 退化线图层
        /// <param name="pSfclsReg"></param> 提取面图层
        /// <param name="shDelMoreArc"></param> 是否删除的弧段
        /// <returns></returns>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static long BaseSpaLinTopo2RegCls(IntPtr pSfclsLin, IntPtr pSfclsReg, short shDelMoreArc);
       
        /// <summary>
        /// The optional arguments default to a null field list, a null expression, a tolerance of
        /// 0.0001 and false for bLinkMoreThan2, so callers can pass just the line class handle.
        /// </summary>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static long AutoLinkLinesCSharp(IntPtr pSfclsLine, string lpszFldLst = null, string lpszExp = null, double tolence = 0.0001, bool bLinkMoreThan2 = false);

        /// <summary>
        /// xy is an array of native pointers and ne an array of counts; both are passed as is, so
        /// their layout must match what the native routine expects for regNum regions.
        /// </summary>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short BaseSpaIsDotInReg(long regNum, IntPtr[] xy, long[] ne, IntPtr dot, short flg);

        /// <summary>
        /// Same as BaseSpaIsDotInReg, with one more trailing tolerance argument, esp.
        /// </summary>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static short BaseSpaIsDotInReg0(long regNum, IntPtr[] xy, long[] ne, IntPtr dot, short flg, double esp);


        /// <summary>
        /// pArcIDs and pNodIDs are output buffers that the native code fills, so the caller must
        /// allocate them large enough before the call.
        /// </summary>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static bool bridadorGetArcNodIDsEX(IntPtr RegCls, IntPtr ArcCls, IntPtr pNodCls, long plyID, short shDirection1, short shDirection2, long[] pArcIDs, long[] pNodIDs);


        /// <summary>
        /// The three handles and the dEsp tolerance go straight to native code; the bool result is
        /// returned unchanged.
        /// </summary>
        [DllImport("BaseSpaAnlyDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static bool bridadorLinBreakByRegForClip(IntPtr LinCls, IntPtr RegCls, double dEsp);

        /// <summary>
        /// Private native entry point reached only through the public overload of the same name
        /// that takes a Dots object; C# tells them apart by their parameter types.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static double bridadorAreaCalcEllipseArea(IntPtr pDots,long len, double dCenterL);

        /// <summary>
        /// Private and takes a raw point buffer like bridadorAreaCalcEllipseArea; no wrapper in
        /// this class calls it.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static double bridadorCalcGeoEllipse2000Area(IntPtr pDots, long len, double dCenterL);



        /// <summary>
        /// Called by the SFeatureCls overload of bridadorAreaCalcEllipseArea when the coordinate
        /// system is the Xi'an 80 one.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static double bridadorAreaCalcRealAreaEx(IntPtr pSfCls, long loid, double dCenterL);

        /// <summary>
        /// Private; takes a feature class handle, an object id and a central longitude, like the N
        /// variant below.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static double bridadorCalcUniEllipse2000Area(IntPtr pSfCls, long lOid, double dCenterL);

        /// <summary>
        /// This N variant is the one the SFeatureCls area wrapper calls for the China 2000
        /// coordinate system.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static double bridadorCalcUniEllipse2000AreaN(IntPtr pSfCls, long lOid, double dCenterL);
        #endregion

        #region 要素类属性操作
        /// <summary>
        /// 设置指定字段的特定值
        /// </summary>
        /// <param name="pSfCls"></param>
        /// <param name="fldId"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static long bridadorSFClsAttSetBat(IntPtr pSfCls, short fldId, string val);
        /// <summary>
        /// Counterpart of bridadorSFClsAttSetBat that takes an annotation class handle.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static long bridadorAnnClsAttSetBat(IntPtr annCls, short fldId, string val);

        /// <summary>
        /// Counterpart of bridadorSFClsAttSetBat that takes an object class handle.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static long bridadorOClsAttSetBat(IntPtr objCls, short fldId, string val);

        /// <summary>
        /// 返回简单要素类字段特定的值
        /// </summary>
        /// <param name="pSFCls"></param>
        /// <param name="fldName"></param>
        /// <param name="valType"></param>
        /// <param name="ptWhereClause"></param>
        /// <returns></returns>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static double BridadorSF_Att_GetFldSpcVal(IntPtr pSFCls, string fldName, short valType, string ptWhereClause);


        /// <summary>
        /// 返回对象类指定字段类型赋值最大，最小或综合
        /// </summary>
        /// <param name="pObjCls"></param>
        /// <param name="fldName"></param>
        /// <param name="valType"></param>
        /// <param name="ptWhereClause"></param>
        /// <returns></returns>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static double BridadorObj_Att_GetFldSpcVal(IntPtr pObjCls, string fldName, short valType, string ptWhereClause);
        #endregion

        #region TinTin专用

        /// <summary>
        /// Passes a raw handle for pFromIDs; bAppend is forwarded to the native copy, and the
        /// result comes back as a double.
        /// </summary>
        [DllImport("BaseFunDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static double bridadorSFClsCopy(IntPtr pFromCls, IntPtr pToCls, bool bAppend, IntPtr pFromIDs);
        #endregion

        /// <summary>
        /// Builds a fixed list of release DLL names, followed by the same names with a D suffix,
        /// and hands it to LoadDlls. Each name is tried on its own, so one missing file does not
        /// stop the others from loading.
        /// </summary>
        public static void LoadLandDlls()
        {
            List<String> dllNamelist = new List<string>();

            dllNamelist.Add("BaseSqlite3Dll.dll");
            dllNamelist.Add("BaseRegexpDll.dll");
            dllNamelist.Add("BaseXmlCtrlDll.dll");
            dllNamelist.Add("BaseZipDll.dll");

            dllNamelist.Add("BaseDBDll.dll");
            dllNamelist.Add("BaseFunDll.dll");
            dllNamelist.Add("BaseToolDll.dll");
            dllNamelist.Add("BaseRegexpDll.dll");
            dllNamelist.Add("BaseDataCheckDll.dll");
            dllNamelist.Add("BaseSpaAnlyDll.dll");
            dllNamelist.Add("BaseVctConv.dll");
            dllNamelist.Add("BaseAlterFun.dll");

            dllNamelist.Add("ArcGisClrCls.dll");
            
            dllNamelist.Add("BaseXClsModifyIntelligenceDll.dll");

            dllNamelist.Add("BaseRasterOper.dll");
            dllNamelist.Add("BaseDataTransDll");
            dllNamelist.Add("BaseMineAlgorithmDll.dll");
            dllNamelist.Add("DebugWinOperDll.dll");


            // Names with a D suffix follow; where such a file does not exist, LoadDlls only logs a
            // failure for it.
            dllNamelist.Add("BaseSqlite3DllD.dll");
            dllNamelist.Add("BaseRegexpDllD.dll");
            dllNamelist.Add("BaseXmlCtrlDllD.dll");

            dllNamelist.Add("BaseDBDllD.dll");
            dllNamelist.Add("BaseFunDllD.dll");
            dllNamelist.Add("BaseToolDllD.dll");
            dllNamelist.Add("BaseRegexpDllD.dll");
            dllNamelist.Add("BaseDataCheckDllD.dll");
            dllNamelist.Add("BaseSpaAnlyDllD.dll");
            dllNamelist.Add("BaseVctConvD.dll");
            dllNamelist.Add("BaseAlterFunD.dll");

            dllNamelist.Add("ArcGisClrClsD.dll");
      
            dllNamelist.Add("BaseXClsModifyIntelligenceDllD.dll");
            dllNamelist.Add("DebugWinOperDllD.dll");
          
           
           
            LoadDlls(dllNamelist);
        }

        /// <summary>
        /// Single-library form of LoadDlls; the returned handle is neither checked nor logged.
        /// </summary>
        public static void LoadDll(string strDllName)
        {
            // The assembly's own location, not the process working directory, decides where the
            // DLLs are looked for.
            Assembly oAssembly = Assembly.GetExecutingAssembly();
            if (oAssembly != null)
            {
                string strCurrentPath = oAssembly.Location;
                // Keeps everything up to and including the last backslash, for example
                // "C:\app\Bridador.dll" becomes "C:\app\".
                string strFolderName = strCurrentPath.Substring(0, strCurrentPath.LastIndexOf("\\") + 1);

                string strDllPath = null;
                strDllPath = Path.Combine(strFolderName, strDllName);

                // The handle is kept in a local only and never freed here, so the library stays
                // loaded for the life of the process.
                IntPtr pIntPtr = LoadLibrary(strDllPath);
            }
        }

        /// <summary>
        /// Resolves every name against the folder of the executing assembly, calls LoadLibrary on
        /// it and writes the path and the outcome to the debug log. A null list does nothing.
        /// </summary>
        public static void LoadDlls(List<string> listStrDllName)
        {
           
            if (listStrDllName == null)
            {
                return;
            }

            Assembly oAssembly = Assembly.GetExecutingAssembly();
            if (oAssembly != null)
            {
                string strCurrentPath = oAssembly.Location;
                // Same folder derivation as in LoadDll; it is done once, outside the loop.
                string strFolderName = strCurrentPath.Substring(0, strCurrentPath.LastIndexOf("\\") + 1);

                string strDllPath = null;
                foreach (string strDllName in listStrDllName)
                {
                    // Path.Combine adds no separator here because strFolderName already ends in a
                    // backslash.
                    strDllPath = Path.Combine(strFolderName, strDllName);

                    IntPtr pIntPtr = LoadLibrary(strDllPath);
                    DebugTool.yDebugStr(strDllPath);
                    // A non-zero handle counts as success; the handle itself is not kept.
                    if (pIntPtr.ToInt64() > 0)
                    {
                        DebugTool.yDebugStr("加载成功!");
                    }
                    else
                    {
                        DebugTool.yDebugStr("加载失败!");
                    }
                }
            }
        }

        /// <summary>
        /// Public wrapper over the private native routine that takes a point buffer. Only
        /// West80Ellipse reaches native code; every other ellipse type returns 0 without a
        /// calculation.
        /// </summary>
        public static double bridadorAreaCalcEllipseArea(Dots dots,long len, double dCenterL, EllipseType ellipseType)
        {
            if (dots == null)
            {
                return 0.0;
            }
            if (ellipseType == EllipseType.West80Ellipse)
            {
                // Passes the native handle of the managed Dots, so dots must not be disposed
                // before the call returns.
                return bridadorAreaCalcEllipseArea(dots.Handle, len,dCenterL);
            }
            else if (ellipseType == EllipseType.Chinese2000Ellipse)
            {
                return 0;
            }
            else
            {
                return 0;
            }
        
        }

        /// <summary>
        /// 计算椭球面积
        /// </summary>
        /// <param name="pSfCls"></param>
        /// <param name="loid"></param>
        /// <returns></returns>
        public static double bridadorAreaCalcEllipseArea(SFeatureCls pSfCls, long loid)
        {
            // Object ids of 0 or less are rejected up front and give 0.0, as does a null feature
            // class.
            if (pSfCls == null || loid <= 0)
            {
                return 0.0;
            }
            DataBase db = pSfCls.GDataBase;
            if (db == null)
            {
                return 0.0; 
            }
            // The spatial reference is looked up by the feature class's SrID in its own database's
            // manager; if none is found the area is 0.
            SRefData sRefData = db.SpatialRefMng.Get(pSfCls.SrID);
            if (sRefData == null)
            {
                return 0;
            }
            string strGcsName = sRefData.GCSName;
            double dCenterL = sRefData.Lon;
            // The stored longitude is divided by 10000 before it is used as the central meridian;
            // for example, 1170000 becomes 117.
            dCenterL = dCenterL / 10000;

            EllipseType ellipseType = EllipseType.OtherEllipse;
            // Matching is by exact string equality on GCSName, so any other spelling leaves the
            // type as OtherEllipse and the result as 0.
            if (strGcsName == "西安80坐标系")
            {
                ellipseType = EllipseType.West80Ellipse;
            }
            else if (strGcsName == "中国2000坐标系")
            {
                ellipseType = EllipseType.Chinese2000Ellipse;
            }

            if (ellipseType == EllipseType.West80Ellipse)
            {
                // Xi'an 80 data goes to bridadorAreaCalcRealAreaEx, which computes the area from
                // the feature class handle and object id.
                return bridadorAreaCalcRealAreaEx(pSfCls.Handle, loid, dCenterL);
            }
            else if (ellipseType == EllipseType.Chinese2000Ellipse)
            {
                return bridadorCalcUniEllipse2000AreaN(pSfCls.Handle,loid,dCenterL);
            }
            else
            {
                return 0;
            }
        }

    }
}
