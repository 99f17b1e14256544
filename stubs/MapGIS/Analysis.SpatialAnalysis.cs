// Stand-in for the SDK: namespace MapGIS.Analysis.SpatialAnalysis.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MapGIS.GISControl;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Config;
using MapGIS.GeoDataBase.Convert;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoMap;
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.Analysis.SpatialAnalysis
{
    public class BufferOption
    {
        public BufferOption() { }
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

    public enum OverlayAttOptType
    {
        UseRespectively,
    }

    public enum OverlayInfoOptType
    {
        InfoOption_file_2,
    }

    public class OverlayOption
    {
        public OverlayOption() { }
        public OverlayAttOptType AttOptType { get; set; }
        public bool CleanNode { get; set; }
        public OverlayInfoOptType InfoOptType { get; set; }
        public bool LabelPnt { get; set; }
        public OverlayType OverlayType { get; set; }
        public bool ValidReg { get; set; }
    }

    public enum OverlayType
    {
        Clip,
        ClipInvert,
        Overlay_KeepLine_Clip,
    }

    public class SpatialAnalysis
    {
        public SpatialAnalysis() { }
        public double MinLength { get; set; }
        public double Tolerance { get; set; }
        public void Buffer(SFeatureCls sfclsClip, SFeatureCls sfclsBuff, object p3, BufferOption modelScopeBufferOption) { throw new NotImplementedException(); }
        public bool Clip(AnnotationCls pSrcCls, SFeatureCls sfclsClip, AnnotationCls pOutCls, OverlayOption option) { throw new NotImplementedException(); }
        public bool Clip(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, OverlayOption optionSPClip) { throw new NotImplementedException(); }
        public bool ClipEx(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, OverlayOption optionSPClip) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public bool OverLay(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, OverlayOption optionSPClip) { throw new NotImplementedException(); }
        public bool OverLayEx(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, OverlayOption optionSPClip) { throw new NotImplementedException(); }
        public bool SP_Clip(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, SPOverlayOption optionSPClip) { throw new NotImplementedException(); }
        public bool SP_OverLay(SFeatureCls clsSrc, SFeatureCls sfclsClip, SFeatureCls pOutCls, SPOverlayOption optionSPClip) { throw new NotImplementedException(); }
    }

    public class SPOverlayOption
    {
        public SPOverlayOption() { }
        public OverlayAttOptType AttOptType { get; set; }
        public OverlayInfoOptType InfoOptType { get; set; }
        public OverlayType OverlayType { get; set; }
        public void Dispose() { throw new NotImplementedException(); }
    }

    public class TopoOperation
    {
        public TopoOperation() { }
        public bool GetOutLines(SFeatureCls srcFcls, SFeatureCls dstFcls) { throw new NotImplementedException(); }
        public bool SRegToSLin(SFeatureCls sfclsClone, SFeatureCls sFClsLineDes) { throw new NotImplementedException(); }
    }

    public class TopoSFCls
    {
        public TopoSFCls(SFeatureCls sFeatureCls) { }
        public void UnionRegion(ObjectIDs ols, out ObjectIDs ols2) { throw new NotImplementedException(); }
    }
}
