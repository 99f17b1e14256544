// Stand-in for the SDK maker's native libraries (BaseSpaAnlyDll), managed side: the analyses on
// whole classes (overlay, buffer, union, lines to regions, line linking, breaking lines by
// regions, a region's arcs and nodes in order), done with NetTopologySuite on the stand-in
// geodatabase's records.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using NetTopologySuite.Geometries;
using NetTopologySuite.LinearReferencing;
using NetTopologySuite.Operation.Overlay;
using NetTopologySuite.Operation.OverlayNG;
using NetTopologySuite.Operation.Polygonize;

namespace MapGIS
{
    internal static partial class NativeBridge
    {
        // 弧段、节点与区边界重合的容差
        private const double ArcEsp = 0.0001;

        // pArcIDs、pNodIDs的长度（GetArcsAndNodsIDs的MAX_POST）
        private const int MaxArcNum = 1000;

        private static GdbCls ClsOf(IntPtr pCls)
        {
            VectorClsBase vcls = HandleTable.Get<VectorClsBase>(pCls);
            return vcls == null ? null : vcls.Cls;
        }

        private static Geometry NtsOf(GdbRow row)
        {
            return NtsGeom.ToNts(row.Geom);
        }

        private static Geometry UnionOf(IEnumerable<Geometry> geoms)
        {
            return NtsGeom.Factory.BuildGeometry(geoms.ToList()).Union();
        }

        /// <summary>
        /// 追加NTS几何为一条记录，返回新ID；空几何或不合本类为0
        /// </summary>
        private static long AppendNts(GdbCls cls, Geometry geom, Record rcd, GeomInfo info)
        {
            IGeometry geo = NtsGeom.FromNts(geom);
            return geo == null ? 0 : cls.Append(geo, rcd, info);
        }

        /// <summary>
        /// 叠加A、B两区类到结果类：shOpFun 1交（重叠部分），2识别（A按B分割），3并（两类之和，重叠处分割），
        /// 4异或（不重叠部分）。属性按字段名取自A，A没有的取自B；dTol为结点捕捉的格网。成功1
        /// </summary>
        private static long SfOvly(IntPtr pClsA, IntPtr pClsB, IntPtr pClsRes, double dTol, short shOpFun)
        {
            GdbCls clsA = ClsOf(pClsA);
            GdbCls clsB = ClsOf(pClsB);
            GdbCls clsRes = ClsOf(pClsRes);
            if (clsA == null || clsB == null || clsRes == null || shOpFun < 1 || shOpFun > 4)
            {
                return 0;
            }
            PrecisionModel pm = dTol > 0 ? new PrecisionModel(1 / dTol) : new PrecisionModel();
            List<GdbRow> rowsA = clsA.Rows.Values.ToList();
            List<GdbRow> rowsB = clsB.Rows.Values.ToList();
            if (shOpFun != 4)
            {
                foreach (GdbRow rowA in rowsA)
                {
                    foreach (GdbRow rowB in rowsB)
                    {
                        AppendNts(clsRes, OverlayNG.Overlay(NtsOf(rowA), NtsOf(rowB), SpatialFunction.Intersection, pm),
                            JoinedRecord(clsA, rowA, clsB, rowB), rowA.Info);
                    }
                }
            }
            if (shOpFun != 1)
            {
                Geometry unionB = UnionOf(rowsB.Select(NtsOf));
                foreach (GdbRow rowA in rowsA)
                {
                    AppendNts(clsRes, OverlayNG.Overlay(NtsOf(rowA), unionB, SpatialFunction.Difference, pm), new Record(clsA.Fields, rowA.Vals), rowA.Info);
                }
            }
            if (shOpFun >= 3)
            {
                Geometry unionA = UnionOf(rowsA.Select(NtsOf));
                foreach (GdbRow rowB in rowsB)
                {
                    AppendNts(clsRes, OverlayNG.Overlay(NtsOf(rowB), unionA, SpatialFunction.Difference, pm), new Record(clsB.Fields, rowB.Vals), rowB.Info);
                }
            }
            return 1;
        }

        /// <summary>
        /// A记录的字段值，加上B记录中A没有的字段
        /// </summary>
        private static Record JoinedRecord(GdbCls clsA, GdbRow rowA, GdbCls clsB, GdbRow rowB)
        {
            Fields flds = clsA.Fields.Clone();
            List<object> vals = rowA.Vals.ToList();
            for (int i = 0; i < clsB.Fields.Count; i++)
            {
                if (flds.AppendField(clsB.Fields.Items[i]) > 0)
                {
                    vals.Add(rowB.Vals[i]);
                }
            }
            return new Record(flds, vals.ToArray());
        }

        /// <summary>
        /// 类中每个要素按半径缓冲，结果区带着原属性（按字段名）追加到目标类；成功1
        /// </summary>
        private static short BufferCls(IntPtr pCls, IntPtr pClsDes, double dRadius)
        {
            GdbCls cls = ClsOf(pCls);
            GdbCls clsDes = ClsOf(pClsDes);
            if (cls == null || clsDes == null)
            {
                return 0;
            }
            foreach (GdbRow row in cls.Rows.Values.ToList())
            {
                AppendNts(clsDes, NtsOf(row).Buffer(dRadius), new Record(cls.Fields, row.Vals), null);
            }
            return 1;
        }

        /// <summary>
        /// 合并InOid所列的区（以非正数结束）为一个区，取第一个区的属性与参数，原区删去；
        /// 新ID写入OutOid（以0结束）。有ID不是本类的区时不改动，返回0；成功1
        /// </summary>
        private static short UnionReg(IntPtr pCls, IntPtr pInOid, IntPtr pOutOid)
        {
            GdbCls cls = ClsOf(pCls);
            List<long> ids = new List<long>();
            for (int i = 0; pInOid != IntPtr.Zero && Marshal.ReadInt64(pInOid, i * sizeof(long)) > 0; i++)
            {
                ids.Add(Marshal.ReadInt64(pInOid, i * sizeof(long)));
            }
            List<GdbRow> rows = cls == null ? null : ids.Select(cls.Row).ToList();
            if (rows == null || rows.Count == 0 || pOutOid == IntPtr.Zero || rows.Any(row => row == null || !(row.Geom is GeoPolygon || row.Geom is GeoPolygons)))
            {
                return 0;
            }
            Geometry union = UnionOf(rows.Select(NtsOf));
            ids.ForEach(id => cls.Rows.Remove(id));
            Marshal.WriteInt64(pOutOid, AppendNts(cls, union, new Record(cls.Fields, rows[0].Vals), rows[0].Info));
            Marshal.WriteInt64(pOutOid, sizeof(long), 0);
            return 1;
        }

        /// <summary>
        /// 线类的线在交点处打断后构面，各面追加到区类；shDelMoreArc为1时从线类删去不在任何面边界上的线（冗余弧段）；成功1
        /// </summary>
        private static long LinTopo2RegCls(IntPtr pClsLin, IntPtr pClsReg, short shDelMoreArc)
        {
            GdbCls clsLin = ClsOf(pClsLin);
            GdbCls clsReg = ClsOf(pClsReg);
            if (clsLin == null || clsReg == null)
            {
                return 0;
            }
            Polygonizer polygonizer = new Polygonizer();
            polygonizer.Add(UnionOf(clsLin.Rows.Values.Select(NtsOf)));
            List<Geometry> polys = polygonizer.GetPolygons().ToList();
            polys.ForEach(poly => AppendNts(clsReg, poly, null, null));
            if (shDelMoreArc == 1)
            {
                Geometry edges = UnionOf(polys.Select(poly => poly.Boundary));
                foreach (KeyValuePair<long, GdbRow> item in clsLin.Rows.ToList())
                {
                    if (NtsOf(item.Value).Intersection(edges).Length <= 0)
                    {
                        clsLin.Rows.Remove(item.Key);
                    }
                }
                clsLin.Changed();
            }
            return 1;
        }
        /// <summary>
        /// 端点在容差内相接、所列字段（分号隔开）值相同且满足条件的线接成一条：留ID小者（方向、属性、参数不变，
        /// 长度重算），删另一条。bLinkMoreThan2为0时只在恰有两个线端（全类计）相会处连接。成功1，字段不存在0
        /// </summary>
        private static long AutoLinkLines(IntPtr pClsLin, IntPtr pFldLst, IntPtr pExp, double dTol, int bLinkMoreThan2)
        {
            SFeatureCls sfcls = HandleTable.Get<SFeatureCls>(pClsLin);
            GdbCls cls = sfcls == null ? null : sfcls.Cls;
            int[] flds = (Marshal.PtrToStringAnsi(pFldLst) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(strFld => cls == null ? -1 : cls.Fields.IndexOf(strFld.Trim())).ToArray();
            if (cls == null || flds.Any(nFld => nFld < 0))
            {
                return 0;
            }
            QueryDef def = new QueryDef();
            def.Filter = Marshal.PtrToStringAnsi(pExp);
            List<long> ids = def.Run(cls).Where(id => cls.Rows[id].Geom is GeoVarLine).ToList();
            bool bLinked = true;
            while (bLinked)
            {
                bLinked = false;
                for (int i = 0; i < ids.Count && !bLinked; i++)
                {
                    for (int j = i + 1; j < ids.Count && !bLinked; j++)
                    {
                        bLinked = LinkTwo(cls, ids[i], ids[j], flds, dTol, bLinkMoreThan2 != 0);
                        if (bLinked)
                        {
                            sfcls.CalcGeomFeature(ids[i]);
                            ids.RemoveAt(j);
                        }
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// 线B接到线A上（端点相接、字段值相同时），删去B；接上了为真
        /// </summary>
        private static bool LinkTwo(GdbCls cls, long lIdA, long lIdB, int[] flds, double dTol, bool bMoreThan2)
        {
            GdbRow rowA = cls.Row(lIdA);
            GdbRow rowB = cls.Row(lIdB);
            if (flds.Any(nFld => !Equals(rowA.Vals[nFld], rowB.Vals[nFld])))
            {
                return false;
            }
            Coordinate[] a = NtsOf(rowA).Coordinates;
            Coordinate[] b = NtsOf(rowB).Coordinates;
            foreach (bool bAEnd in new[] { true, false })
            {
                foreach (bool bBStart in new[] { true, false })
                {
                    Coordinate at = bAEnd ? a[a.Length - 1] : a[0];
                    if (at.Distance(bBStart ? b[0] : b[b.Length - 1]) > dTol || (!bMoreThan2 && EndCount(cls, at, dTol) != 2))
                    {
                        continue;
                    }
                    // A以相接端在后，B以相接端在前，接起后回到A的方向
                    List<Coordinate> coords = (bAEnd ? a : a.Reverse()).ToList();
                    coords.AddRange((bBStart ? b : b.Reverse()).Skip(1));
                    if (!bAEnd)
                    {
                        coords.Reverse();
                    }
                    rowA.Geom = NtsGeom.FromNts(NtsGeom.Factory.CreateLineString(coords.ToArray()));
                    cls.Rows.Remove(lIdB);
                    cls.Changed();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 类中在点的容差内的线端个数
        /// </summary>
        private static int EndCount(GdbCls cls, Coordinate at, double dTol)
        {
            return cls.Rows.Values.Where(row => row.Geom is GeoVarLine).Select(row => NtsOf(row).Coordinates)
                .Sum(coords => (coords[0].Distance(at) <= dTol ? 1 : 0) + (coords[coords.Length - 1].Distance(at) <= dTol ? 1 : 0));
        }

        /// <summary>
        /// 区plyID各圈上的弧段（弧类中整条落在圈上的线）沿圈的走向依次写入pArcIDs，圈间以-1隔开，0结束；
        /// pNodIDs同样写各弧段的节点：shDirIn为1时取弧段沿走向所指的节点，否则取其起始节点。shDirOut为0时
        /// 逆走向输出。区不存在、不是单区、没有弧段或超出MaxArcNum时为假
        /// </summary>
        private static int GetArcNodIDs(IntPtr pClsReg, IntPtr pClsArc, IntPtr pClsNod, long lPlyID, short shDirOut, short shDirIn, IntPtr pArcIDs, IntPtr pNodIDs)
        {
            GdbCls clsReg = ClsOf(pClsReg);
            GdbCls clsArc = ClsOf(pClsArc);
            GdbCls clsNod = ClsOf(pClsNod);
            GdbRow rowReg = clsReg == null ? null : clsReg.Row(lPlyID);
            Polygon poly = rowReg == null || clsArc == null || clsNod == null ? null : NtsOf(rowReg) as Polygon;
            if (poly == null || pArcIDs == IntPtr.Zero || pNodIDs == IntPtr.Zero)
            {
                return 0;
            }
            List<long> arcs = new List<long>();
            List<long> nods = new List<long>();
            foreach (LineString ring in new[] { poly.ExteriorRing }.Concat(poly.InteriorRings))
            {
                LengthIndexedLine along = new LengthIndexedLine(ring);
                Geometry near = ring.Buffer(ArcEsp);
                // 弧段按其中点在圈上的位置排序
                var ringArcs = clsArc.Rows.Where(item => item.Value.Geom is GeoVarLine && near.Covers(NtsOf(item.Value)))
                    .Select(item => new { Id = item.Key, Lin = NtsOf(item.Value) })
                    .OrderBy(arc => along.Project(new LengthIndexedLine(arc.Lin).ExtractPoint(arc.Lin.Length / 2))).ToList();
                if (shDirOut == 0)
                {
                    ringArcs.Reverse();
                }
                if (arcs.Count > 0 && ringArcs.Count > 0)
                {
                    arcs.Add(-1);
                    nods.Add(-1);
                }
                foreach (var arc in ringArcs)
                {
                    Coordinate[] coords = arc.Lin.Coordinates;
                    // 弧段第一段沿圈前进不到半圈，即与圈同向
                    double dStep = (along.Project(coords[1]) - along.Project(coords[0]) + ring.Length) % ring.Length;
                    bool bWithWalk = (dStep < ring.Length / 2) == (shDirOut != 0);
                    Point nodAt = NtsGeom.Factory.CreatePoint(bWithWalk == (shDirIn == 1) ? coords[coords.Length - 1] : coords[0]);
                    arcs.Add(arc.Id);
                    nods.AddRange(clsNod.Rows.Where(item => item.Value.Geom != null && NtsOf(item.Value).Distance(nodAt) <= ArcEsp).Select(item => item.Key).Take(1));
                }
            }
            if (arcs.Count == 0 || arcs.Count >= MaxArcNum || nods.Count >= MaxArcNum)
            {
                return 0;
            }
            Marshal.Copy(arcs.Concat(new long[] { 0 }).ToArray(), 0, pArcIDs, arcs.Count + 1);
            Marshal.Copy(nods.Concat(new long[] { 0 }).ToArray(), 0, pNodIDs, nods.Count + 1);
            return 1;
        }

        /// <summary>
        /// 线类的线在区类各区边界穿过、触及或重合的端点处（容差dEsp的格网上求交）打断：第一段留在原记录，
        /// 其余各段带原属性与参数追加；离线端或别的断点不过dEsp处不断。成功为真
        /// </summary>
        private static int LinBreakByReg(IntPtr pClsLin, IntPtr pClsReg, double dEsp)
        {
            GdbCls clsLin = ClsOf(pClsLin);
            GdbCls clsReg = ClsOf(pClsReg);
            if (clsLin == null || clsReg == null || dEsp <= 0)
            {
                return 0;
            }
            Geometry edges = UnionOf(clsReg.Rows.Values.Select(row => NtsOf(row).Boundary));
            PrecisionModel pm = new PrecisionModel(1 / dEsp);
            foreach (KeyValuePair<long, GdbRow> item in clsLin.Rows.ToList())
            {
                LineString lin = NtsOf(item.Value) as LineString;
                if (lin == null)
                {
                    continue;
                }
                LengthIndexedLine along = new LengthIndexedLine(lin);
                Geometry inter = OverlayNG.Overlay(lin, edges, SpatialFunction.Intersection, pm);
                List<double> cuts = new List<double> { 0 };
                foreach (double dAt in Enumerable.Range(0, inter.NumGeometries).Select(inter.GetGeometryN).Where(part => !part.IsEmpty)
                    .SelectMany(part => new[] { part.Coordinates[0], part.Coordinates[part.Coordinates.Length - 1] })
                    .Select(along.Project).OrderBy(dAt => dAt))
                {
                    if (dAt > cuts[cuts.Count - 1] + dEsp && dAt < lin.Length - dEsp)
                    {
                        cuts.Add(dAt);
                    }
                }
                cuts.Add(lin.Length);
                item.Value.Geom = NtsGeom.FromNts(along.ExtractLine(cuts[0], cuts[1]));
                for (int k = 1; k < cuts.Count - 1; k++)
                {
                    AppendNts(clsLin, along.ExtractLine(cuts[k], cuts[k + 1]), new Record(clsLin.Fields, item.Value.Vals), item.Value.Info);
                }
            }
            clsLin.Changed();
            return 1;
        }
    }
}
