// Stand-in for the SDK maker's native libraries (BaseFunDll, BaseSpaAnlyDll), managed side: the C
// library built from stubs/native forwards each function that takes a class, dot or dots handle to
// the delegates registered here, which do the work on the stand-in's objects (point in region,
// ellipsoidal area, attributes; the analyses on whole classes are in NativeBridge.Cls.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using MapGIS.GeoDataBase;
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace MapGIS
{
    /// <summary>
    /// 原生库的托管实现：C库把带句柄的函数转给这里登记的委托
    /// </summary>
    internal static partial class NativeBridge
    {
        [DllImport("BridadorNative", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BridadorNativeRegister(string szName, IntPtr pfn);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate short DotInRegFun(long lRegNum, IntPtr pXy, IntPtr pNe, IntPtr pDot, short shFlg, double dEsp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double AreaFun(IntPtr pObj, long lNum, double dCenterL);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate long AttSetBatFun(IntPtr pCls, short shFldId, IntPtr pVal);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double FldSpcValFun(IntPtr pCls, IntPtr pFldName, short shValType, IntPtr pWhere);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate long OvlyFun(IntPtr pClsA, IntPtr pClsB, IntPtr pClsRes, double dTol, short shOpFun);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate short BufferFun(IntPtr pCls, IntPtr pClsDes, double dRadius);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate short UnionRegFun(IntPtr pCls, IntPtr pInOid, IntPtr pOutOid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate long LinTopo2RegFun(IntPtr pClsLin, IntPtr pClsReg, short shDelMoreArc);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate long AutoLinkLinesFun(IntPtr pClsLin, IntPtr pFldLst, IntPtr pExp, double dTol, int bLinkMoreThan2);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ArcNodIDsFun(IntPtr pClsReg, IntPtr pClsArc, IntPtr pClsNod, long lPlyID, short shDirOut, short shDirIn, IntPtr pArcIDs, IntPtr pNodIDs);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int LinBreakByRegFun(IntPtr pClsLin, IntPtr pClsReg, double dEsp);

        // 西安80与国家2000椭球：长半轴，扁率倒数
        private const double West80A = 6378140;
        private const double West80InvF = 298.257;
        private const double Cgcs2000A = 6378137;
        private const double Cgcs2000InvF = 298.257222101;

        // 委托存于静态字段，C库只持有其函数指针；键为其服务的导出函数名
        private static readonly Dictionary<string, Delegate> s_funs = new Dictionary<string, Delegate>
        {
            { "BaseSpaIsDotInReg0", new DotInRegFun(IsDotInReg) },
            { "bridadorAreaCalcEllipseArea", new AreaFun(DotsWest80Area) },
            { "bridadorAreaCalcRealAreaEx", new AreaFun(ClsWest80Area) },
            { "bridadorCalcUniEllipse2000AreaN", new AreaFun(ClsCgcs2000Area) },
            { "bridadorSFClsAttSetBat", new AttSetBatFun(SFClsAttSetBat) },
            { "bridadorAnnClsAttSetBat", new AttSetBatFun(AnnClsAttSetBat) },
            { "bridadorOClsAttSetBat", new AttSetBatFun(OClsAttSetBat) },
            { "BridadorSF_Att_GetFldSpcVal", new FldSpcValFun(GetFldSpcVal) },
            { "BaseSpaSf_Ovly", new OvlyFun(SfOvly) },
            { "bridadorAnalysisBufferCls", new BufferFun(BufferCls) },
            { "bridadorUnionRegForCSharp", new UnionRegFun(UnionReg) },
            { "BaseSpaLinTopo2RegCls", new LinTopo2RegFun(LinTopo2RegCls) },
            { "AutoLinkLinesCSharp", new AutoLinkLinesFun(AutoLinkLines) },
            { "bridadorGetArcNodIDsEX", new ArcNodIDsFun(GetArcNodIDs) },
            { "bridadorLinBreakByRegForClip", new LinBreakByRegFun(LinBreakByReg) },
        };

        /// <summary>
        /// 向C库登记全部托管实现（HandleTable首次使用前调用）
        /// </summary>
        internal static void Register()
        {
            foreach (KeyValuePair<string, Delegate> fun in s_funs)
            {
                if (BridadorNativeRegister(fun.Key, Marshal.GetFunctionPointerForDelegate(fun.Value)) == 0)
                {
                    throw new InvalidOperationException("the native library has no function " + fun.Key);
                }
            }
        }

        #region 点在区内
        /// <summary>
        /// 点与区（若干圈，奇偶规则，圈可闭合可不闭合）的关系：0区外，1区内，2边上，3节点上，-1数据不合法。
        /// xy为regNum圈的点句柄依次排列，ne为各圈点数。flg只选原库射线遇节点时的步进方式，此处半开规则无需步进，结果相同
        /// </summary>
        private static short IsDotInReg(long lRegNum, IntPtr pXy, IntPtr pNe, IntPtr pDot, short shFlg, double dEsp)
        {
            List<Coordinate[]> rings = new List<Coordinate[]>();
            Dot dot = HandleTable.Get<Dot>(pDot);
            bool bValid = lRegNum > 0 && pXy != IntPtr.Zero && pNe != IntPtr.Zero && dot != null;
            long lIndex = 0;
            for (long i = 0; bValid && i < lRegNum; i++)
            {
                long lNum = Marshal.ReadInt64(pNe, (int)(i * sizeof(long)));
                bValid = lNum >= 3;
                Coordinate[] ring = new Coordinate[bValid ? lNum + 1 : 0];
                for (long j = 0; bValid && j < lNum; j++, lIndex++)
                {
                    Dot dotItem = HandleTable.Get<Dot>(Marshal.ReadIntPtr(pXy, (int)(lIndex * IntPtr.Size)));
                    bValid = dotItem != null;
                    ring[j] = bValid ? new Coordinate(dotItem.X, dotItem.Y) : null;
                }
                if (bValid)
                {
                    ring[lNum] = ring[0];
                    rings.Add(ring);
                }
            }
            // 点句柄只为这次调用而给出
            HandleTable.ReleaseHeld();
            if (!bValid)
            {
                return -1;
            }

            Coordinate pnt = new Coordinate(dot.X, dot.Y);
            foreach (Coordinate[] ring in rings)
            {
                foreach (Coordinate vertex in ring)
                {
                    if (pnt.Distance(vertex) <= dEsp)
                    {
                        return 3;
                    }
                }
            }
            foreach (Coordinate[] ring in rings)
            {
                for (int j = 1; j < ring.Length; j++)
                {
                    if (DistanceComputer.PointToSegment(pnt, ring[j - 1], ring[j]) <= dEsp)
                    {
                        return 2;
                    }
                }
            }
            bool bIn = false;
            foreach (Coordinate[] ring in rings)
            {
                if (PointLocation.LocateInRing(pnt, ring) == Location.Interior)
                {
                    bIn = !bIn;
                }
            }
            return (short)(bIn ? 1 : 0);
        }
        #endregion

        #region 椭球面积
        /// <summary>
        /// 点序列（前len个点）围成的西安80椭球面积
        /// </summary>
        private static double DotsWest80Area(IntPtr pDots, long lLen, double dCenterL)
        {
            Dots dots = HandleTable.Get<Dots>(pDots);
            if (dots == null)
            {
                return 0;
            }
            List<Dot> ring = new List<Dot>();
            for (int i = 0; i < Math.Min(lLen, dots.Count); i++)
            {
                ring.Add(dots.GetItem(i));
            }
            return EllipsoidArea(ring, dCenterL, West80A, West80InvF);
        }

        private static double ClsWest80Area(IntPtr pCls, long lOid, double dCenterL)
        {
            return ClsEllipsoidArea(pCls, lOid, dCenterL, West80A, West80InvF);
        }

        private static double ClsCgcs2000Area(IntPtr pCls, long lOid, double dCenterL)
        {
            return ClsEllipsoidArea(pCls, lOid, dCenterL, Cgcs2000A, Cgcs2000InvF);
        }

        /// <summary>
        /// 要素类中一个区（或复合区）的椭球面积：各区外圈减去内圈
        /// </summary>
        private static double ClsEllipsoidArea(IntPtr pCls, long lOid, double dCenterL, double dA, double dInvF)
        {
            SFeatureCls sfcls = HandleTable.Get<SFeatureCls>(pCls);
            IGeometry geom = sfcls == null ? null : sfcls.GetGeometry(lOid);
            List<GeoPolygon> polys = new List<GeoPolygon>();
            if (geom is GeoPolygon)
            {
                polys.Add((GeoPolygon)geom);
            }
            else if (geom is GeoPolygons)
            {
                GeoPolygons geoPolys = (GeoPolygons)geom;
                for (int i = 0; i < geoPolys.Count; i++)
                {
                    polys.Add(geoPolys[i]);
                }
            }
            double dArea = 0;
            foreach (GeoPolygon poly in polys)
            {
                Dots3D[] rings = poly.Dots;
                for (int i = 0; i < rings.Length; i++)
                {
                    List<Dot> ring = new List<Dot>();
                    for (int j = 0; j < rings[i].Count; j++)
                    {
                        ring.Add(new Dot(rings[i].GetItem(j).X, rings[i].GetItem(j).Y));
                    }
                    dArea += (i == 0 ? 1 : -1) * EllipsoidArea(ring, dCenterL, dA, dInvF);
                }
            }
            return dArea;
        }

        /// <summary>
        /// 高斯-克吕格坐标（X东坐标，含500公里东偏，可带带号前缀；Y北坐标；中央经线dCenterL度）
        /// 的一圈在椭球（长半轴dA，扁率倒数dInvF）上围成的面积（平方米）。
        /// 各点经ProjNET反算为经纬度，再按等积纬度函数q沿边积分
        /// </summary>
        private static double EllipsoidArea(List<Dot> ring, double dCenterL, double dA, double dInvF)
        {
            if (ring.Count < 3)
            {
                return 0;
            }
            string strWkt = string.Format(CultureInfo.InvariantCulture,
                "PROJCS[\"GK\",GEOGCS[\"GK\",DATUM[\"GK\",SPHEROID[\"GK\",{0},{1}]],PRIMEM[\"Greenwich\",0],"
                + "UNIT[\"degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],"
                + "PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",{2}],PARAMETER[\"scale_factor\",1],"
                + "PARAMETER[\"false_easting\",500000],PARAMETER[\"false_northing\",0],UNIT[\"metre\",1]]",
                dA.ToString("R", CultureInfo.InvariantCulture), dInvF.ToString("R", CultureInfo.InvariantCulture),
                dCenterL.ToString("R", CultureInfo.InvariantCulture));
            ProjectedCoordinateSystem pcs = (ProjectedCoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(strWkt);
            MathTransform inverse = new CoordinateTransformationFactory().CreateFromCoordinateSystems(pcs, pcs.GeographicCoordinateSystem).MathTransform;

            double dF = 1 / dInvF;
            double dE = Math.Sqrt(dF * (2 - dF));
            // 经度（弧度）与q；带号前缀（如39500000中的39）不属东坐标
            Func<double, double, Coordinate> toLonQ = (dX, dY) =>
            {
                (double dLon, double dLat) = inverse.Transform(dX % 1000000, dY);
                double dSin = Math.Sin(dLat * Math.PI / 180);
                return new Coordinate(dLon * Math.PI / 180, (1 - dE * dE) * (dSin / (1 - dE * dE * dSin * dSin)
                    - Math.Log((1 - dE * dSin) / (1 + dE * dSin)) / (2 * dE)));
            };
            // 平面直边反算后是曲线：每边分成不过1公里的段，各段取中点，以半段与整段的梯形和外推（辛普森）
            double dSum = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                Dot dot0 = ring[i];
                Dot dot1 = ring[(i + 1) % ring.Count];
                int nPiece = Math.Max(1, (int)Math.Ceiling(GisMath.DistanceOf2Pnt(dot0.X, dot0.Y, dot1.X, dot1.Y) / 1000));
                Coordinate[] lonQs = new Coordinate[2 * nPiece + 1];
                double dFine = 0;
                double dCoarse = 0;
                for (int k = 0; k < lonQs.Length; k++)
                {
                    double dT = k / (2.0 * nPiece);
                    lonQs[k] = toLonQ(dot0.X + dT * (dot1.X - dot0.X), dot0.Y + dT * (dot1.Y - dot0.Y));
                    if (k > 0)
                    {
                        dFine += (lonQs[k].X - lonQs[k - 1].X) * (lonQs[k].Y + lonQs[k - 1].Y);
                    }
                    if (k > 1 && k % 2 == 0)
                    {
                        dCoarse += (lonQs[k].X - lonQs[k - 2].X) * (lonQs[k].Y + lonQs[k - 2].Y);
                    }
                }
                dSum += (4 * dFine - dCoarse) / 3;
            }
            return Math.Abs(dSum) * dA * dA / 4;
        }
        #endregion

        #region 属性
        private static long SFClsAttSetBat(IntPtr pCls, short shFldId, IntPtr pVal)
        {
            SFeatureCls sfcls = HandleTable.Get<SFeatureCls>(pCls);
            return sfcls == null ? 0 : AttSetBat(sfcls, shFldId, Marshal.PtrToStringAnsi(pVal), sfcls.UpdateAtt);
        }

        private static long AnnClsAttSetBat(IntPtr pCls, short shFldId, IntPtr pVal)
        {
            AnnotationCls annCls = HandleTable.Get<AnnotationCls>(pCls);
            return annCls == null ? 0 : AttSetBat(annCls, shFldId, Marshal.PtrToStringAnsi(pVal), annCls.UpdateAtt);
        }

        private static long OClsAttSetBat(IntPtr pCls, short shFldId, IntPtr pVal)
        {
            ObjectCls objCls = HandleTable.Get<ObjectCls>(pCls);
            return objCls == null ? 0 : AttSetBat(objCls, shFldId, Marshal.PtrToStringAnsi(pVal), objCls.UpdateAtt);
        }

        /// <summary>
        /// 把一个值写入类中每条记录的第shFldId个字段，返回写入的记录数
        /// </summary>
        private static long AttSetBat(IVectorCls vcls, short shFldId, string strVal, Action<long, Record> updateAtt)
        {
            if (shFldId < 0 || vcls.Fields == null || shFldId >= vcls.Fields.Count)
            {
                return 0;
            }
            long lNum = 0;
            RecordSet rcdSet = vcls.Select(new QueryDef());
            for (rcdSet.MoveFirst(); !rcdSet.IsEOF; rcdSet.MoveNext())
            {
                Record rcd = rcdSet.Att;
                rcd.set_FldVal(shFldId, strVal);
                updateAtt(rcdSet.CurrentID, rcd);
                lNum++;
            }
            return lNum;
        }

        /// <summary>
        /// 类（RectIndex也传注记类）中满足条件（空为全部）的记录里字段的特定值；valType 6 为最大值
        /// （RectIndex以此取最大OID），字段OID为记录ID。没有记录或没有该字段时为0
        /// </summary>
        private static double GetFldSpcVal(IntPtr pCls, IntPtr pFldName, short shValType, IntPtr pWhere)
        {
            VectorClsBase vcls = HandleTable.Get<VectorClsBase>(pCls);
            string strFld = Marshal.PtrToStringAnsi(pFldName);
            if (vcls == null || strFld == null || shValType != 6)
            {
                return 0;
            }
            bool bOid = string.Equals(strFld, "OID", StringComparison.OrdinalIgnoreCase);
            if (!bOid && (vcls.Fields == null || vcls.Fields.IndexOf(strFld) < 0))
            {
                return 0;
            }
            QueryDef def = new QueryDef();
            def.Filter = Marshal.PtrToStringAnsi(pWhere);
            double dMax = 0;
            bool bAny = false;
            RecordSet rcdSet = vcls.Select(def);
            for (rcdSet.MoveFirst(); !rcdSet.IsEOF; rcdSet.MoveNext())
            {
                double dVal = bOid ? rcdSet.CurrentID : Convert.ToDouble(rcdSet.Att.get_FldVal(strFld), CultureInfo.InvariantCulture);
                dMax = bAny ? Math.Max(dMax, dVal) : dVal;
                bAny = true;
            }
            return dMax;
        }
        #endregion
    }
}
