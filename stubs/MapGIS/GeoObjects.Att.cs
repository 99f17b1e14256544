// Stand-in for the SDK: namespace MapGIS.GeoObjects.Att. Field definitions (with extended info:
// alias, default value), field sets and attribute records. Fields and records are values: what a
// getter returns is a copy, and a change reaches a collection or class only when written back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using MapGIS.GeoDataBase;

namespace MapGIS.GeoObjects.Att
{
    /// <summary>
    /// 字段的扩展信息：别名、默认值
    /// </summary>
    public class ExtField
    {
        private readonly FieldType m_type;
        private object m_defVal;

        public ExtField(FieldType type, int nIsNull)
        {
            m_type = type;
            IsNull = nIsNull;
        }

        public string Alias { get; set; }

        /// <summary>
        /// 默认值，存为字段类型的值
        /// </summary>
        public object DefVal
        {
            get { return m_defVal; }
            set { m_defVal = FieldValue.Convert(m_type, value); }
        }

        /// <summary>
        /// 建立时给的空值标志
        /// </summary>
        public int IsNull { get; private set; }

        public void Dispose() { }

        internal ExtField Clone()
        {
            return (ExtField)MemberwiseClone();
        }
    }

    /// <summary>
    /// 字段定义
    /// </summary>
    public class Field
    {
        private static long s_lastSlot;
        private ExtField m_ext;

        public Field() { }

        public int Editable { get; set; }
        public int FieldLength { get; set; }
        public string FieldName { get; set; }
        public FieldType FieldType { get; set; }
        public int MskLength { get; set; }
        public int PointLength { get; set; }
        public int PtcPosition { get; set; }

        /// <summary>
        /// 字段在类中的标识：改名、移位后仍能找到原来的值；0表示新字段
        /// </summary>
        internal long Slot;

        public void Dispose() { }

        public ExtField GetExtField()
        {
            return m_ext == null ? null : m_ext.Clone();
        }

        public void SetExtField(ExtField ext)
        {
            m_ext = ext == null ? null : ext.Clone();
        }

        internal Field Clone()
        {
            Field fld = (Field)MemberwiseClone();
            fld.m_ext = m_ext == null ? null : m_ext.Clone();
            return fld;
        }

        internal static long NewSlot()
        {
            return Interlocked.Increment(ref s_lastSlot);
        }
    }

    /// <summary>
    /// 字段集合；字段名不区分大小写，不可重名
    /// </summary>
    public class Fields
    {
        internal readonly List<Field> Items = new List<Field>();

        public Fields() { }

        public int Count
        {
            get { return Items.Count; }
        }

        public Field this[int nIndex]
        {
            get { return GetItem(nIndex); }
            set { SetItem(nIndex, value); }
        }

        /// <summary>
        /// 追加字段（存副本），返回追加后的字段数；字段名为空或重名返回-1
        /// </summary>
        public int AppendField(Field fld)
        {
            return InsertField(-1, fld);
        }

        /// <summary>
        /// 不保存字节布局，没有偏移量可算
        /// </summary>
        public void CalLengthOffset() { }

        public Fields Clone()
        {
            Fields flds = new Fields();
            Items.ForEach(fld => flds.Items.Add(fld.Clone()));
            return flds;
        }

        public bool DeleteField(string strName)
        {
            return DeleteField(IndexOf(strName));
        }

        public bool DeleteField(int nIndex)
        {
            if (nIndex < 0 || nIndex >= Items.Count)
            {
                return false;
            }
            Items.RemoveAt(nIndex);
            return true;
        }

        public void Dispose() { }

        public Field GetItem(int i)
        {
            return i >= 0 && i < Items.Count ? Items[i].Clone() : null;
        }

        public Field GetItem(string strName)
        {
            return GetItem(IndexOf(strName));
        }

        public int IndexOf(string strName)
        {
            return Items.FindIndex(fld => string.Compare(fld.FieldName, strName, true) == 0);
        }

        /// <summary>
        /// 在nPos处插入字段（存副本，-1表示追加），返回插入后的字段数；位置无效、字段名为空或重名返回-1
        /// </summary>
        public int InsertField(int nPos, Field fld)
        {
            if (nPos == -1)
            {
                nPos = Items.Count;
            }
            if (fld == null || string.IsNullOrEmpty(fld.FieldName) || IndexOf(fld.FieldName) >= 0 || nPos < 0 || nPos > Items.Count)
            {
                return -1;
            }
            Field fldNew = fld.Clone();
            fldNew.Slot = 0;
            Items.Insert(nPos, fldNew);
            return Items.Count;
        }

        public void Move(int nFrom, int nTo)
        {
            Field fld = Items[nFrom];
            Items.RemoveAt(nFrom);
            Items.Insert(nTo, fld);
        }

        /// <summary>
        /// 以fld的定义替换第i个字段，字段仍是原来那个（值保留）
        /// </summary>
        public void SetItem(int i, Field fld)
        {
            if (fld == null || i < 0 || i >= Items.Count)
            {
                return;
            }
            int nSame = IndexOf(fld.FieldName);
            if (nSame >= 0 && nSame != i)
            {
                return;
            }
            Field fldNew = fld.Clone();
            fldNew.Slot = Items[i].Slot;
            Items[i] = fldNew;
        }

        public void SetItem(string strName, Field fld)
        {
            SetItem(IndexOf(strName), fld);
        }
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

    /// <summary>
    /// 属性记录：字段结构和各字段的值（值存为字段类型）
    /// </summary>
    public class Record
    {
        internal readonly Fields Flds;
        internal readonly object[] Vals;

        public Record()
        {
            Flds = new Fields();
            Vals = new object[0];
        }

        /// <summary>
        /// 句柄所指记录的副本
        /// </summary>
        public Record(IntPtr handle)
        {
            Record rcd = HandleTable.Get<Record>(handle) ?? new Record();
            Flds = rcd.Flds.Clone();
            Vals = (object[])rcd.Vals.Clone();
        }

        internal Record(Fields flds, object[] vals)
        {
            Flds = flds.Clone();
            Vals = (object[])vals.Clone();
        }

        public Fields Fields
        {
            get { return Flds.Clone(); }
        }

        public IntPtr Handle
        {
            get { return HandleTable.Of(this); }
        }

        public object get_FldVal(int i)
        {
            return i >= 0 && i < Vals.Length ? Vals[i] : null;
        }

        public object get_FldVal(string strFld)
        {
            return get_FldVal(Flds.IndexOf(strFld));
        }

        /// <summary>
        /// 设值，按字段类型转换；没有该字段时不变
        /// </summary>
        public void set_FldVal(int i, object value)
        {
            if (i >= 0 && i < Vals.Length)
            {
                Vals[i] = FieldValue.Convert(Flds.Items[i].FieldType, value);
            }
        }

        public void set_FldVal(string strFld, object value)
        {
            set_FldVal(Flds.IndexOf(strFld), value);
        }
    }

    /// <summary>
    /// 字段值：按字段类型的.NET类型、转换、文本形式
    /// </summary>
    internal static class FieldValue
    {
        internal static Type ClrType(FieldType type)
        {
            switch (type)
            {
                case FieldType.fldByte:
                    return typeof(byte);
                case FieldType.fldShort:
                    return typeof(short);
                case FieldType.Int:
                    return typeof(int);
                case FieldType.fldLInt:
                    return typeof(long);
                case FieldType.real4:
                    return typeof(float);
                case FieldType.real8:
                case FieldType.curVertor:
                    return typeof(double);
                case FieldType.datetime:
                case FieldType.dtDate:
                case FieldType.dtTime:
                    return typeof(DateTime);
                case FieldType.Blob:
                    return typeof(byte[]);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// 值转为字段类型；null、DBNull和数值字段的空串为null；不能转换时抛出异常
        /// </summary>
        internal static object Convert(FieldType type, object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            Type clrType = ClrType(type);
            if (clrType == typeof(string))
            {
                return value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
            }
            if (clrType == typeof(byte[]))
            {
                return value is string ? System.Convert.FromBase64String((string)value) : (byte[])value;
            }
            string strValue = value as string;
            if (strValue != null && strValue.Trim().Length == 0)
            {
                return null;
            }
            return System.Convert.ChangeType(strValue != null ? strValue.Trim() : value, clrType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 值的文本形式（可用Convert读回）
        /// </summary>
        internal static string ToText(object value)
        {
            if (value is byte[])
            {
                return System.Convert.ToBase64String((byte[])value);
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            if (value is double || value is float)
            {
                return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
            }
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 记录集字段的数据类型
        /// </summary>
        internal static DataType ToDataType(FieldType type)
        {
            switch (type)
            {
                case FieldType.String:
                case FieldType.fldGuid:
                case FieldType.extArr:
                    return DataType.E_SE_FIELD_TYPE_STRING;
                case FieldType.dtMText:
                    return DataType.E_SE_FIELD_TYPE_TEXT;
                case FieldType.fldByte:
                case FieldType.fldShort:
                    return DataType.E_SE_FIELD_TYPE_SHORTINTEGER;
                case FieldType.Int:
                    return DataType.E_SE_FIELD_TYPE_INTEGER;
                case FieldType.fldLInt:
                    return DataType.E_SE_FIELD_TYPE_INT64;
                case FieldType.real4:
                    return DataType.E_SE_FIELD_TYPE_FLOAT;
                case FieldType.real8:
                case FieldType.curVertor:
                    return DataType.E_SE_FIELD_TYPE_DOUBLE;
                case FieldType.Blob:
                    return DataType.E_SE_FIELD_TYPE_BLOB;
                default:
                    return DataType.E_SE_FIELD_TYPE_UNKNOWN;
            }
        }
    }
}
