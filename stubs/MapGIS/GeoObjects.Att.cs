// Stand-in for the SDK: namespace MapGIS.GeoObjects.Att.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GISControl;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Config;
using MapGIS.GeoDataBase.Convert;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoMap;
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoObjects.Att
{
    public class ExtField
    {
        public ExtField(FieldType p1, int p2) { }
        public string Alias { get; set; }
        public object DefVal { get; set; }
        public object IsNull { get; }
        public void Dispose() { throw new NotImplementedException(); }
    }

    public class Field
    {
        public Field() { }
        public int Editable { get; set; }
        public int FieldLength { get; set; }
        public string FieldName { get; set; }
        public FieldType FieldType { get; set; }
        public int MskLength { get; set; }
        public int PointLength { get; set; }
        public int PtcPosition { get; set; }
        public void Dispose() { throw new NotImplementedException(); }
        public ExtField GetExtField() { throw new NotImplementedException(); }
        public void SetExtField(ExtField extFildTo) { throw new NotImplementedException(); }
    }

    public class Fields
    {
        public Fields() { }
        public int Count { get; }
        public Field this[int nIndex] { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int AppendField(Field fd) { throw new NotImplementedException(); }
        public void CalLengthOffset() { throw new NotImplementedException(); }
        public Fields Clone() { throw new NotImplementedException(); }
        public bool DeleteField(string strname) { throw new NotImplementedException(); }
        public bool DeleteField(int nIndex) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public Field GetItem(int i) { throw new NotImplementedException(); }
        public Field GetItem(string fldName_i) { throw new NotImplementedException(); }
        public int IndexOf(string tempGuid) { throw new NotImplementedException(); }
        public int InsertField(int nPos, Field fld) { throw new NotImplementedException(); }
        public void Move(int index, int i) { throw new NotImplementedException(); }
        public void SetItem(int indexNewFrom, Field fldFrom) { throw new NotImplementedException(); }
        public void SetItem(string fldName_i, Field fldFrom) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// 字段类型；同一类的各种写法取同一个值
    /// </summary>
    public enum FieldType
    {
        String = 0,
        txtFld = String,
        fldString = String,
        dtChar = String,
        dtMChar = String,
        Field_String = String,
        dtMText = 1,
        fldByte = 2,
        fldShort = 3,
        Int = 4,
        int4 = Int,
        fldInt = Int,
        fldLInt = 5,
        real4 = 6,
        fldFloat = real4,
        real8 = 7,
        fldDouble = real8,
        dtDouble = real8,
        datetime = 8,
        dtDate = 9,
        dtTime = 10,
        Blob = 11,
        fldGuid = 12,
        curVertor = 13,
        extArr = 14,
    }

    public class Record
    {
        public Record(IntPtr p1) { }
        public Record() { }
        public Fields Fields { get; }
        public IntPtr Handle { get; }
        public object get_FldVal(int iFd) { throw new NotImplementedException(); }
        public object get_FldVal(string strFld) { throw new NotImplementedException(); }
        public void set_FldVal(int iFldNo, object value) { throw new NotImplementedException(); }
        public void set_FldVal(string fldName, object value) { throw new NotImplementedException(); }
    }
}
