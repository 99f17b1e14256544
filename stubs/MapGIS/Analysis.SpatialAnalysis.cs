// Stand-in for the SDK: namespace MapGIS.Analysis.SpatialAnalysis. Clip, overlay and buffer of
// simple feature classes by a region class, clip of annotation classes, and the topology helpers
// (outer lines of regions, regions to lines, merging regions). NetTopologySuite does the geometry;
// each result record carries the attributes of its source record and of the clip region it lies
// in (OverlayAttOptType.UseRespectively) and the graphic parameters of its source record.
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using NetTopologySuite.Operation.Overlay.Snap;
using NetTopologySuite.Operation.Union;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace MapGIS.Analysis.SpatialAnalysis
{
    /// <summary>
    /// 缓冲参数：左右半径（取其大者），或按字段值（IsByAtt）；IsDissolve时结果合并为一个区
    /// </summary>
    public class BufferOption
    {
        public BufferOption()
        {
            AngleType = BufJointType.Round;
        }

        public BufJointType AngleType { get; set; }
        public double DynPrjRad { get; set; }
        public string FldName { get; set; }
        public bool IsByAtt { get; set; }
        public bool IsDissolve { get; set; }
        public bool IsDynPrj { get; set; }
        public bool IsShowProgress { get; set; }
        public double LeftRad { get; set; }
        public double RightRad { get; set; }
    }

    public enum BufJointType
    {
        Round,
    }

    /// <summary>
    /// 结果的属性：UseRespectively 源记录与所在裁剪区的属性各占其字段（同名字段取源记录的值）
    /// </summary>
    public enum OverlayAttOptType
    {
        UseRespectively,
    }

    /// <summary>
    /// 结果的图形参数：取源记录的
    /// </summary>
    public enum OverlayInfoOptType
    {
        InfoOption_file_2,
    }

    public class OverlayOption
    {
        public OverlayOption()
        {
            OverlayType = OverlayType.Clip;
        }

        public OverlayAttOptType AttOptType { get; set; }
        public bool CleanNode { get; set; }
        public OverlayInfoOptType InfoOptType { get; set; }
        public bool LabelPnt { get; set; }
        public OverlayType OverlayType { get; set; }
        public bool ValidReg { get; set; }
    }

    /// <summary>
    /// 叠加方式。Clip：源要素与每个裁剪区的交（1，同叠加代码的交）；Overlay_KeepLine_Clip：源要素沿裁剪区边界分开，
    /// 各段都保留，区内的带该区属性（2，同叠加代码的识别）；ClipInvert：源要素在全部裁剪区以外的部分（0，不是叠加代码）
    /// </summary>
    public enum OverlayType
    {
        ClipInvert = 0,
        Clip = 1,
        Overlay_KeepLine_Clip = 2,
    }

    public class SPOverlayOption
    {
        public SPOverlayOption()
        {
            OverlayType = OverlayType.Clip;
        }

        public OverlayAttOptType AttOptType { get; set; }
        public OverlayInfoOptType InfoOptType { get; set; }
        public OverlayType OverlayType { get; set; }

        public void Dispose() { }
    }

    /// <summary>
    /// 空间分析：结果追加到输出类，输出类缺的源类、裁剪类字段先补上。
    /// Tolerance：源几何先捕捉到裁剪区的容差；MinLength：短于它的线段不输出
    /// </summary>
    public class SpatialAnalysis
    {
        public SpatialAnalysis() { }

        public double MinLength { get; set; }
        public double Tolerance { get; set; }

        /// <summary>
        /// 每个要素按半径缓冲成区写入sfclsBuff（带源属性）；IsDissolve时全部合并成一个区（无属性）
        /// </summary>
        public void Buffer(SFeatureCls sfclsSrc, SFeatureCls sfclsBuff, object p3, BufferOption option)
        {
            if (sfclsSrc == null || sfclsSrc.Cls == null || sfclsBuff == null || sfclsBuff.Cls == null || option == null)
            {
                return;
            }
            GdbCls src = sfclsSrc.Cls;
            GdbCls dst = sfclsBuff.Cls;
            int nFld = option.IsByAtt ? src.Fields.IndexOf(option.FldName) : -1;
            List<NtsGeometry> bufs = new List<NtsGeometry>();
            List<GdbRow> rows = new List<GdbRow>();
            foreach (GdbRow row in src.Rows.Values.Where(item => item.Geom != null))
            {
                double dRad = Math.Max(option.LeftRad, option.RightRad);
                if (option.IsByAtt)
                {
                    object val = nFld < 0 ? null : row.Vals[nFld];
                    dRad = val == null ? 0 : System.Convert.ToDouble(val);
                }
                NtsGeometry buf = BufferOp.Buffer(NtsGeom.ToNts(row.Geom), dRad, new BufferParameters { JoinStyle = JoinStyle.Round });
                if (!buf.IsEmpty)
                {
                    bufs.Add(buf);
                    rows.Add(row);
                }
            }
            if (option.IsDissolve)
            {
                if (bufs.Count > 0)
                {
                    dst.Append(NtsGeom.FromNts(UnaryUnionOp.Union(bufs)), null, null);
                }
                return;
            }
            for (int i = 0; i < bufs.Count; i++)
            {
                dst.Append(NtsGeom.FromNts(bufs[i]), new Record(src.Fields, rows[i].Vals), null);
            }
        }

        /// <summary>
        /// 注记裁剪：注记不能切开，定位点在裁剪区内（含边上）的注记整条输出；ClipInvert时输出定位点在全部区外的
        /// </summary>
        public bool Clip(AnnotationCls pSrcCls, SFeatureCls sfclsClip, AnnotationCls pOutCls, OverlayOption option)
        {
            OverlayType type = option == null ? OverlayType.Clip : option.OverlayType;
            ClipRun run = ClipRun.Start(pSrcCls, sfclsClip, pOutCls, type);
            if (run == null)
            {
                return false;
            }
            foreach (GdbRow row in run.Src.Rows.Values)
            {
                TextAnno anno = row.Geom as TextAnno;
                if (anno == null || anno.AnchorDot == null)
                {
                    continue;
                }
                Point pnt = NtsGeom.Factory.CreatePoint(new Coordinate(anno.AnchorDot.X, anno.AnchorDot.Y));
                if (type == OverlayType.ClipInvert)
                {
                    if (!run.Union.Covers(pnt))
                    {
                        run.Emit(anno, row, null);
                    }
                    continue;
                }
                foreach (KeyValuePair<GdbRow, NtsGeometry> reg in run.Regs.Where(item => item.Value.Covers(pnt)))
                {
                    run.Emit(anno, row, reg.Key);
                }
            }
            return true;
        }

        public bool Clip(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, OverlayOption option)
        {
            return Overlay(clsSrc, sfclsClip, pOutCls, option == null ? OverlayType.Clip : option.OverlayType);
        }

        public bool ClipEx(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, OverlayOption option)
        {
            return Clip(clsSrc, sfclsClip, pOutCls, option);
        }

        public void Dispose() { }

        public bool OverLay(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, OverlayOption option)
        {
            return Overlay(clsSrc, sfclsClip, pOutCls, option == null ? OverlayType.Overlay_KeepLine_Clip : option.OverlayType);
        }

        public bool OverLayEx(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, OverlayOption option)
        {
            return OverLay(clsSrc, sfclsClip, pOutCls, option);
        }

        public bool SP_Clip(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, SPOverlayOption option)
        {
            return Overlay(clsSrc, sfclsClip, pOutCls, option == null ? OverlayType.Clip : option.OverlayType);
        }

        public bool SP_OverLay(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, SPOverlayOption option)
        {
            return Overlay(clsSrc, sfclsClip, pOutCls, option == null ? OverlayType.Overlay_KeepLine_Clip : option.OverlayType);
        }

        /// <summary>
        /// 简单要素类按区类裁剪或叠加；输出类须与源类同几何类型
        /// </summary>
        private bool Overlay(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, OverlayType type)
        {
            ClipRun run = clsSrc == null || pOutCls == null || clsSrc.GeomType != pOutCls.GeomType ? null : ClipRun.Start(clsSrc, sfclsClip, pOutCls, type);
            if (run == null)
            {
                return false;
            }
            foreach (GdbRow row in run.Src.Rows.Values.Where(item => item.Geom != null))
            {
                NtsGeometry geom = NtsGeom.ToNts(row.Geom);
                if (Tolerance > 0 && !run.Union.IsEmpty)
                {
                    geom = GeometrySnapper.Snap(geom, run.Union, Tolerance)[0];
                }
                Dimension dim = geom.Dimension;
                if (type == OverlayType.ClipInvert)
                {
                    Emit(run, geom.Difference(run.Union), dim, row, null, false);
                    continue;
                }
                foreach (KeyValuePair<GdbRow, NtsGeometry> reg in run.Regs.Where(item => item.Value.Intersects(geom)))
                {
                    Emit(run, geom.Intersection(reg.Value), dim, row, reg.Key, type != OverlayType.Clip);
                }
                if (type != OverlayType.Clip)
                {
                    Emit(run, geom.Difference(run.Union), dim, row, null, true);
                }
            }
            return true;
        }

        /// <summary>
        /// 写出结果几何中与源几何同维的部分：bSplit时每部分一条记录，否则合为一条；短于MinLength的线不要
        /// </summary>
        private void Emit(ClipRun run, NtsGeometry geom, Dimension dim, GdbRow rowSrc, GdbRow rowClip, bool bSplit)
        {
            List<NtsGeometry> parts = new List<NtsGeometry>();
            for (int i = 0; i < geom.NumGeometries; i++)
            {
                NtsGeometry part = geom.GetGeometryN(i);
                if (part.Dimension == dim && !part.IsEmpty && (dim != Dimension.Curve || part.Length >= MinLength))
                {
                    parts.Add(part);
                }
            }
            if (parts.Count == 0)
            {
                return;
            }
            if (!bSplit)
            {
                parts = new List<NtsGeometry> { NtsGeom.Factory.BuildGeometry(parts) };
            }
            foreach (NtsGeometry part in parts)
            {
                run.Emit(NtsGeom.FromNts(part), rowSrc, rowClip);
            }
        }
    }

    /// <summary>
    /// 一次裁剪：源类、裁剪区（及其并）、输出类（字段已补齐）
    /// </summary>
    internal class ClipRun
    {
        internal GdbCls Src;
        internal GdbCls Clip;
        internal GdbCls Out;
        internal List<KeyValuePair<GdbRow, NtsGeometry>> Regs;
        internal NtsGeometry Union;

        /// <summary>
        /// 类都已打开、裁剪类是区类时开始，输出类补上源类（及ClipInvert以外时裁剪类）的字段；否则null
        /// </summary>
        internal static ClipRun Start(VectorClsBase clsSrc, SFeatureCls sfclsClip, VectorClsBase clsOut, OverlayType type)
        {
            if (clsSrc == null || clsSrc.Cls == null || sfclsClip == null || sfclsClip.Cls == null || clsOut == null || clsOut.Cls == null
                || sfclsClip.GeomType != GeomType.Reg)
            {
                return null;
            }
            ClipRun run = new ClipRun { Src = clsSrc.Cls, Clip = sfclsClip.Cls, Out = clsOut.Cls };
            run.Regs = run.Clip.Rows.Values.Where(row => row.Geom != null)
                .Select(row => new KeyValuePair<GdbRow, NtsGeometry>(row, NtsGeom.ToNts(row.Geom)))
                .Where(item => !item.Value.IsEmpty).ToList();
            run.Union = run.Regs.Count == 0 ? NtsGeom.Factory.CreatePolygon() : UnaryUnionOp.Union(run.Regs.Select(item => item.Value).ToList());
            Fields flds = run.Out.Fields.Clone();
            IEnumerable<Field> fldsAdd = type == OverlayType.ClipInvert ? run.Src.Fields.Items : run.Src.Fields.Items.Concat(run.Clip.Fields.Items);
            foreach (Field fld in fldsAdd.Where(item => flds.IndexOf(item.FieldName) < 0))
            {
                flds.AppendField(fld);
            }
            if (flds.Count != run.Out.Fields.Count)
            {
                run.Out.SetFields(flds);
            }
            return run;
        }

        /// <summary>
        /// 追加一条结果：各字段按名取源记录的值，源类没有的取裁剪区的；图形参数取源记录的
        /// </summary>
        internal void Emit(IGeometry geom, GdbRow rowSrc, GdbRow rowClip)
        {
            object[] vals = new object[Out.Fields.Count];
            for (int i = 0; i < vals.Length; i++)
            {
                string strName = Out.Fields.Items[i].FieldName;
                int j = Src.Fields.IndexOf(strName);
                if (j >= 0)
                {
                    vals[i] = rowSrc.Vals[j];
                }
                else if (rowClip != null && (j = Clip.Fields.IndexOf(strName)) >= 0)
                {
                    vals[i] = rowClip.Vals[j];
                }
            }
            Out.Append(geom, new Record(Out.Fields, vals), rowSrc.Info);
        }
    }

    /// <summary>
    /// 区类的拓扑处理
    /// </summary>
    public class TopoOperation
    {
        public TopoOperation() { }

        /// <summary>
        /// 区类全部区合并后的边界（外边界及合并区的洞），每圈一条闭合线写入线类
        /// </summary>
        public bool GetOutLines(SFeatureCls srcFcls, SFeatureCls dstFcls)
        {
            if (srcFcls == null || srcFcls.Cls == null || dstFcls == null || dstFcls.Cls == null || dstFcls.GeomType != GeomType.Lin)
            {
                return false;
            }
            List<NtsGeometry> regs = srcFcls.Cls.Rows.Values.Where(row => row.Geom != null).Select(row => NtsGeom.ToNts(row.Geom)).ToList();
            if (regs.Count == 0)
            {
                return true;
            }
            NtsGeometry bound = UnaryUnionOp.Union(regs).Boundary;
            for (int i = 0; i < bound.NumGeometries; i++)
            {
                dstFcls.Cls.Append(NtsGeom.FromNts(bound.GetGeometryN(i)), null, null);
            }
            return true;
        }

        /// <summary>
        /// 区类转线类：每个区的每一圈成一条线，属性按字段名带过去
        /// </summary>
        public bool SRegToSLin(SFeatureCls sfclsReg, SFeatureCls sfclsLin)
        {
            if (sfclsReg == null || sfclsReg.Cls == null || sfclsLin == null || sfclsLin.Cls == null
                || sfclsReg.GeomType != GeomType.Reg || sfclsLin.GeomType != GeomType.Lin)
            {
                return false;
            }
            GdbCls src = sfclsReg.Cls;
            foreach (GdbRow row in src.Rows.Values.Where(item => item.Geom != null))
            {
                NtsGeometry bound = NtsGeom.ToNts(row.Geom).Boundary;
                for (int i = 0; i < bound.NumGeometries; i++)
                {
                    sfclsLin.Cls.Append(NtsGeom.FromNts(bound.GetGeometryN(i)), new Record(src.Fields, row.Vals), null);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 区类上的拓扑编辑
    /// </summary>
    public class TopoSFCls
    {
        private readonly SFeatureCls m_cls;

        public TopoSFCls(SFeatureCls sFeatureCls)
        {
            m_cls = sFeatureCls;
        }

        /// <summary>
        /// 把所列的区合并成一个区：删去原区，追加合并的区（属性、参数取第一个区的），新ID放在ols2
        /// </summary>
        public void UnionRegion(ObjectIDs ols, out ObjectIDs ols2)
        {
            ols2 = new ObjectIDs();
            GdbCls cls = m_cls == null ? null : m_cls.Cls;
            if (cls == null || ols == null || m_cls.GeomType != GeomType.Reg)
            {
                return;
            }
            List<long> ids = ols.Ids.Where(id => cls.Row(id) != null && cls.Row(id).Geom != null).Distinct().ToList();
            if (ids.Count == 0)
            {
                return;
            }
            GdbRow rowFirst = cls.Row(ids[0]);
            IGeometry geom = NtsGeom.FromNts(UnaryUnionOp.Union(ids.Select(id => NtsGeom.ToNts(cls.Row(id).Geom)).ToList()));
            long lNew = cls.Append(geom, new Record(cls.Fields, rowFirst.Vals), rowFirst.Info);
            if (lNew <= 0)
            {
                return;
            }
            ids.ForEach(id => cls.Rows.Remove(id));
            cls.Changed();
            ols2.Append(new ObjectID { Int64Val = lNew });
        }
    }
}
