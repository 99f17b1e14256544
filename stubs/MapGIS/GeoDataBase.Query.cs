// Stand-in for the SDK: queries on a class and their record sets. An attribute filter is a
// System.Data expression (DataTable.Select) over the records' fields, with the record id as OID
// (unless a field has that name); a spatial filter (rectangle or geometry, with a query mode) is
// tested with NetTopologySuite. Record sets are cursors over the ids found; batch update buffers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;

namespace MapGIS.GeoDataBase
{
    /// <summary>
    /// 查询条件：属性条件和空间条件（都给时须都满足）
    /// </summary>
    public class QueryDef
    {
        private NetTopologySuite.Geometries.Geometry m_spatial;
        private SpaQueryMode m_mode;

        public QueryDef() { }

        public SetCursorType CursorType { get; set; }

        /// <summary>
        /// 属性条件，System.Data表达式，如 DLBM='011' and ZLDWDM like '42%'；空为全部
        /// </summary>
        public string Filter { get; set; }

        public void Dispose() { }

        public void SetRect(Rect rect, SpaQueryMode mode = SpaQueryMode.Intersect)
        {
            m_spatial = NtsGeom.ToNts(rect);
            m_mode = mode;
        }

        public void SetSpatial(IGeometry geom, SpaQueryMode mode)
        {
            m_spatial = NtsGeom.ToNts(geom);
            m_mode = mode;
        }

        /// <summary>
        /// 满足条件的记录ID（升序）；属性条件有错时抛出System.Data的异常
        /// </summary>
        internal List<long> Run(GdbCls cls)
        {
            IEnumerable<long> ids = cls.Rows.Keys;
            if (!string.IsNullOrWhiteSpace(Filter))
            {
                DataTable table = FilterTable(cls);
                int nOid = table.Columns.Count - 1;
                ids = table.Select(Filter).Select(row => (long)row[nOid]);
            }
            if (m_spatial != null)
            {
                ids = ids.Where(id => Hit(cls.Rows[id].Geom));
            }
            return ids.OrderBy(id => id).ToList();
        }

        private bool Hit(IGeometry geom)
        {
            if (geom == null)
            {
                return false;
            }
            NetTopologySuite.Geometries.Geometry nts = NtsGeom.ToNts(geom);
            switch (m_mode)
            {
                case SpaQueryMode.Contain:
                    return m_spatial.Contains(nts);
                case SpaQueryMode.Within:
                    return m_spatial.Within(nts);
                case SpaQueryMode.Cover:
                    return m_spatial.Covers(nts);
                default:
                    return m_spatial.Intersects(nts);
            }
        }

        /// <summary>
        /// 记录的属性表：各字段一列（字段类型），最后一列是记录ID（列名OID，已有OID字段时另取名）
        /// </summary>
        private static DataTable FilterTable(GdbCls cls)
        {
            DataTable table = new DataTable();
            foreach (Field fld in cls.Fields.Items)
            {
                table.Columns.Add(fld.FieldName, FieldValue.ClrType(fld.FieldType));
            }
            table.Columns.Add(cls.Fields.IndexOf("OID") < 0 ? "OID" : Guid.NewGuid().ToString(), typeof(long));
            foreach (KeyValuePair<long, GdbRow> item in cls.Rows)
            {
                object[] vals = new object[item.Value.Vals.Length + 1];
                for (int i = 0; i < item.Value.Vals.Length; i++)
                {
                    vals[i] = item.Value.Vals[i] ?? DBNull.Value;
                }
                vals[vals.Length - 1] = item.Key;
                table.Rows.Add(vals);
            }
            return table;
        }
    }

    /// <summary>
    /// 记录集：类中一组记录的游标（建立时位于第一条）
    /// </summary>
    public class RecordSet
    {
        internal GdbCls Cls;
        internal List<long> Ids;
        private int m_nPos;

        /// <summary>
        /// 类上的空记录集，用AddSet加入记录
        /// </summary>
        public RecordSet(IVectorCls vcls)
        {
            VectorClsBase cls = vcls as VectorClsBase;
            Cls = cls == null ? null : cls.Cls;
            Ids = new List<long>();
        }

        internal RecordSet(GdbCls cls, List<long> ids)
        {
            Cls = cls;
            Ids = ids;
        }

        private GdbRow Row
        {
            get { return IsEOF || Cls == null ? null : Cls.Row(Ids[m_nPos]); }
        }

        public Record Att
        {
            get { return Row == null ? null : new Record(Cls.Fields, Row.Vals); }
        }

        public int Count
        {
            get { return Ids.Count; }
        }

        /// <summary>
        /// 当前记录ID；在末尾时为0
        /// </summary>
        public long CurrentID
        {
            get { return IsEOF ? 0 : Ids[m_nPos]; }
        }

        public RcdFields Fields
        {
            get { return new RcdFields(Cls == null ? new Fields() : Cls.Fields); }
        }

        public IGeometry Geometry
        {
            get { return Row == null || Row.Geom == null ? null : GeomXml.Clone(Row.Geom); }
        }

        /// <summary>
        /// 记录是否带属性（类有字段）
        /// </summary>
        public bool HasAtt
        {
            get { return Cls != null && Cls.Fields.Count > 0; }
        }

        public GeomInfo Info
        {
            get { return Row == null || Row.Info == null ? null : Row.Info.Clone(); }
        }

        public bool IsBOF
        {
            get { return m_nPos < 0; }
        }

        public bool IsEOF
        {
            get { return m_nPos >= Ids.Count; }
        }

        public Rect Rect
        {
            get { return Row == null || Row.Geom == null ? null : Row.Geom.CalRect(); }
        }

        /// <summary>
        /// 加入类中存在且尚未在集中的ID
        /// </summary>
        public void AddSet(ObjectIDs ids)
        {
            if (Cls == null || ids == null)
            {
                return;
            }
            foreach (long id in ids.Ids)
            {
                if (Cls.Rows.ContainsKey(id) && !Ids.Contains(id))
                {
                    Ids.Add(id);
                }
            }
        }

        /// <summary>
        /// 与类脱离：此后为空集
        /// </summary>
        public void Detach()
        {
            Cls = null;
            Ids = new List<long>();
        }

        public void Dispose()
        {
            Detach();
        }

        public void Get(ref IGeometry geom, ref Record rcd, ref GeomInfo info)
        {
            geom = Geometry;
            rcd = Att;
            info = Info;
        }

        /// <summary>
        /// 取当前记录的几何和属性，注记参数写入textAnn
        /// </summary>
        public void Get(out IGeometry geom, out Record rcd, TextAnnInfo textAnn)
        {
            geom = Geometry;
            rcd = Att;
            TextAnnInfo info = Info as TextAnnInfo;
            if (info != null && textAnn != null)
            {
                foreach (System.Reflection.PropertyInfo prop in typeof(TextAnnInfo).GetProperties().Where(prop => prop.GetSetMethod(true) != null))
                {
                    prop.SetValue(textAnn, prop.GetValue(info));
                }
            }
        }

        public bool MoveFirst()
        {
            m_nPos = 0;
            return !IsEOF;
        }

        public bool MoveNext()
        {
            if (!IsEOF)
            {
                m_nPos++;
            }
            return !IsEOF;
        }
    }

    /// <summary>
    /// 记录集的字段
    /// </summary>
    public class RcdFields
    {
        private readonly Fields m_flds;

        internal RcdFields(Fields flds)
        {
            m_flds = flds;
        }

        public int Count
        {
            get { return m_flds.Count; }
        }

        public RcdField GetItem(int i)
        {
            Field fld = m_flds.Items[i];
            return new RcdField(fld.FieldName, FieldValue.ToDataType(fld.FieldType));
        }
    }

    public class RcdField
    {
        internal RcdField(string strName, DataType type)
        {
            FieldName = strName;
            FieldType = type;
        }

        public string FieldName { get; private set; }
        public DataType FieldType { get; private set; }
    }

    /// <summary>
    /// 批量更新属性：按建立时给的字段号，各行给出记录ID和各字段的值，FlushBuff时写入
    /// </summary>
    public class UpdateBuffer
    {
        private readonly GdbCls m_cls;
        private readonly short[] m_fldIndex;
        private readonly List<KeyValuePair<long, object[]>> m_rows = new List<KeyValuePair<long, object[]>>();

        internal UpdateBuffer(GdbCls cls, short[] fldIndex)
        {
            m_cls = cls;
            m_fldIndex = (short[])fldIndex.Clone();
        }

        public void AddRow(long id, object[] vals)
        {
            m_rows.Add(new KeyValuePair<long, object[]>(id, (object[])vals.Clone()));
        }

        public void Dispose()
        {
            m_rows.Clear();
        }

        /// <summary>
        /// 写入各行；有记录不存在、字段号无效或值转换不了时返回false（其余照写）
        /// </summary>
        public bool FlushBuff()
        {
            bool bOk = true;
            foreach (KeyValuePair<long, object[]> item in m_rows)
            {
                GdbRow row = m_cls.Row(item.Key);
                for (int k = 0; k < m_fldIndex.Length; k++)
                {
                    int nFld = m_fldIndex[k];
                    if (row == null || nFld < 0 || nFld >= row.Vals.Length || k >= item.Value.Length)
                    {
                        bOk = false;
                        continue;
                    }
                    try
                    {
                        row.Vals[nFld] = FieldValue.Convert(m_cls.Fields.Items[nFld].FieldType, item.Value[k]);
                    }
                    catch (Exception)
                    {
                        bOk = false;
                    }
                }
            }
            m_rows.Clear();
            m_cls.Changed();
            return bOk;
        }
    }
}
