/*
 * Bridges class handles to MapGIS vector classes for reading attributes as tables and for merging
 * area features. Each entry point resolves its handle through CommFun.ClsOf, which gives null for
 * an unknown or unopened class. It then gets record IDs from CommFun.OidsOf, which scans the whole
 * class and keeps the requested IDs in the order given. ToDataTable builds a DataTable of OID plus
 * the chosen fields, and ToList pulls one field's values. UnionSame groups features by field
 * values, unions each group's polygons through NetTopologySuite, and replaces the group with one
 * new feature.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MapGIS;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Union;

namespace BridadorBaseClrCls
{
    /// <summary>
    /// 公共函数
    /// </summary>
    public static class CommFun
    {
        /// <summary>
        /// 由服务器句柄取登录的用户名和密码；句柄无效时不变
        /// </summary>
        public static void GetLogInfo(string strHandle, ref string strUser, ref string strPsw)
        {
            long lHandle;
            // The handle must parse as a decimal integer. Otherwise, or when no Server is
            // registered under it, both ref values stay unchanged.
            if (!long.TryParse(strHandle, out lHandle))
            {
                return;
            }
            Server svr = HandleTable.Get<Server>(new IntPtr(lHandle));
            if (svr == null)
            {
                return;
            }
            strUser = svr.LogIn[0];
            strPsw = svr.LogIn[1];
        }

        /// <summary>
        /// 句柄所指的类
        /// </summary>
        internal static IVectorCls ClsOf(IntPtr hCls)
        {
            IVectorCls vcls = HandleTable.Get<IVectorCls>(hCls);
            // An unopened class is treated the same as an unknown handle.
            return vcls != null && vcls.HasOpen() ? vcls : null;
        }

        /// <summary>
        /// 类的记录ID：给了ID表时取其中类里有的（按给的顺序），否则全部
        /// </summary>
        internal static List<long> OidsOf(IVectorCls vcls, IEnumerable<long> oids)
        {
            // Every record of the class is read, even when only a few IDs are asked for.
            RecordSet rcdSet = vcls.Select(new QueryDef());
            List<long> lstAll = new List<long>();
            for (bool bHas = rcdSet.MoveFirst(); bHas; bHas = rcdSet.MoveNext())
            {
                lstAll.Add(rcdSet.CurrentID);
            }
            rcdSet.Detach();
            if (oids == null)
            {
                return lstAll;
            }
            HashSet<long> setAll = new HashSet<long>(lstAll);
            // Example: the class has IDs 1, 2 and 3, and oids is {3, 9, 1, 3}. The result is [3,
            // 1, 3]: the unknown 9 is dropped, while order and duplicates are kept.
            return oids.Where(setAll.Contains).ToList();
        }
    }

    /// <summary>
    /// 类的属性转为DataTable
    /// </summary>
    public static class ToDataTable
    {
        /// <summary>
        /// All Anno, Obj and Sfcls overloads forward to Convert, so each accepts any vector class.
        /// The overloads without iDs take every record.
        /// </summary>
        public static DataTable AnnoclsConvert(IntPtr hCls, string[] strFlds, int[] iDs, bool bAlais)
        {
            return Convert(hCls, strFlds, iDs, bAlais);
        }

        public static DataTable AnnoclsConvert(IntPtr hCls, string[] strFlds, bool bAlais)
        {
            return Convert(hCls, strFlds, null, bAlais);
        }

        public static DataTable ObjclsConvert(IntPtr hCls, string[] strFlds, int[] iDs, bool bAlais)
        {
            return Convert(hCls, strFlds, iDs, bAlais);
        }

        public static DataTable ObjclsConvert(IntPtr hCls, string[] strFlds, bool bAlais)
        {
            return Convert(hCls, strFlds, null, bAlais);
        }

        public static DataTable SfclsConvert(IntPtr hCls, string[] strFlds, int[] iDs, bool bAlais)
        {
            return Convert(hCls, strFlds, iDs, bAlais);
        }

        public static DataTable SfclsConvert(IntPtr hCls, string[] strFlds, bool bAlais)
        {
            return Convert(hCls, strFlds, null, bAlais);
        }

        /// <summary>
        /// 列为OID和各字段（strFlds为null时全部字段，否则按类的字段顺序取其中的），列名为字段名，
        /// bAlais时有别名的列以别名为标题；行为iDs中的记录（null时全部）。句柄无效返回null
        /// </summary>
        private static DataTable Convert(IntPtr hCls, string[] strFlds, int[] iDs, bool bAlais)
        {
            IVectorCls vcls = CommFun.ClsOf(hCls);
            if (vcls == null)
            {
                return null;
            }
            Fields flds = vcls.Fields;
            DataTable table = new DataTable(vcls.ClsName);
            table.Columns.Add("OID", typeof(long));
            List<int> lstFldNo = new List<int>();
            for (int i = 0; i < flds.Count; i++)
            {
                Field fld = flds.GetItem(i);
                // A field is kept if any entry of strFlds matches its name ignoring case, and
                // entries naming no field are ignored. Example: with strFlds {"area", "NAME"} and
                // class fields NAME, CODE, AREA, the columns are OID, NAME, AREA.
                if (strFlds != null && !strFlds.Any(strFld => string.Compare(strFld, fld.FieldName, true) == 0))
                {
                    continue;
                }
                DataColumn col = table.Columns.Add(fld.FieldName, ColumnType(fld.FieldType));
                ExtField ext = fld.GetExtField();
                if (bAlais && ext != null && !string.IsNullOrWhiteSpace(ext.Alias))
                {
                    col.Caption = ext.Alias;
                }
                // lstFldNo[k] is the field index for column k+1, because column 0 holds the OID.
                lstFldNo.Add(i);
            }
            // int IDs are widened to long for OidsOf. A duplicate ID produces a duplicate row.
            foreach (long oid in CommFun.OidsOf(vcls, iDs == null ? null : iDs.Select(id => (long)id)))
            {
                Record rcd = ((VectorClsBase)vcls).GetAtt(oid);
                DataRow row = table.NewRow();
                row[0] = oid;
                for (int k = 0; k < lstFldNo.Count; k++)
                {
                    // DataRow needs DBNull rather than null for a missing value.
                    row[k + 1] = rcd.get_FldVal(lstFldNo[k]) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Field types without a case here, including any new ones, become string columns.
        /// </summary>
        private static Type ColumnType(FieldType type)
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
    }

    /// <summary>
    /// 类中一个字段的值
    /// </summary>
    public static class ToList
    {
        public static List<object> AnnoclsGetValueList(IntPtr hCls, string strFld, List<long> iDList)
        {
            return GetValueList(hCls, strFld, iDList);
        }

        public static List<object> ObjclsGetValueList(IntPtr hCls, string strFld, List<long> iDList)
        {
            return GetValueList(hCls, strFld, iDList);
        }

        public static List<object> SfclsGetValueList(IntPtr hCls, string strFld, List<long> iDList)
        {
            return GetValueList(hCls, strFld, iDList);
        }

        /// <summary>
        /// iDList中各记录（null时全部）字段strFld的值；句柄无效或没有该字段返回null
        /// </summary>
        private static List<object> GetValueList(IntPtr hCls, string strFld, List<long> iDList)
        {
            IVectorCls vcls = CommFun.ClsOf(hCls);
            // An unknown field gives null. This differs from an empty list, which means none of
            // the requested IDs exist in the class.
            if (vcls == null || vcls.Fields.IndexOf(strFld) < 0)
            {
                return null;
            }
            // Values come in OidsOf order, one per ID, duplicates included.
            return CommFun.OidsOf(vcls, iDList).Select(oid => ((VectorClsBase)vcls).GetAtt(oid).get_FldVal(strFld)).ToList();
        }
    }

    /// <summary>
    /// 合并同值要素
    /// </summary>
    public static class UnionSame
    {
        /// <summary>
        /// 区类中iDList里的要素（null时全部）按strFlds各字段的值分组，每组多于一个要素的合并为一个：
        /// 几何取并集，属性和参数取组里第一个要素的，追加为新要素并删除原要素
        /// </summary>
        public static void CLR_UnionSame(IntPtr hCls, List<long> iDList, string[] strFlds, object objReserved, bool bReserved)
        {
            // Only an SFeatureCls is processed. Any other class, a null field list or an empty
            // field list returns without doing anything.
            SFeatureCls sfcls = CommFun.ClsOf(hCls) as SFeatureCls;
            if (sfcls == null || strFlds == null || strFlds.Length == 0)
            {
                return;
            }
            List<long> lstOid = CommFun.OidsOf(sfcls, iDList);
            var groups = lstOid.GroupBy(oid => string.Join("\u0001", strFlds.Select(strFld => System.Convert.ToString(sfcls.GetAtt(oid).get_FldVal(strFld)))));
            // Groups with a single feature are left untouched.
            foreach (var group in groups.Where(group => group.Count() > 1))
            {
                List<long> lstGroup = group.ToList();
                IGeometry geo;
                Record rcd;
                GeomInfo info;
                // Attributes and graphic info come from the group's first ID in OidsOf order.
                sfcls.Get(lstGroup[0], out geo, out rcd, out info);
                Geometry union = UnaryUnionOp.Union(lstGroup.Select(oid => NtsOf(sfcls.GetGeometry(oid))).ToList());
                // The originals are deleted only after Append reports a positive ID. A failed
                // append leaves the group as it was.
                if (sfcls.Append(GeomOf(union), rcd, info) > 0)
                {
                    lstGroup.ForEach(sfcls.Delete);
                }
            }
        }

        private static Geometry NtsOf(IGeometry geom)
        {
            GeometryFactory factory = new GeometryFactory();
            List<Polygon> polys = new List<Polygon>();
            // Both multi-polygons and single polygons are accepted. Any other geometry yields an
            // empty MultiPolygon, which adds nothing to the union.
            GeoPolygons multi = geom as GeoPolygons;
            List<GeoPolygon> lstPoly = new List<GeoPolygon>();
            if (multi != null)
            {
                for (int i = 0; i < multi.Count; i++)
                {
                    lstPoly.Add(multi[i]);
                }
            }
            else if (geom is GeoPolygon)
            {
                lstPoly.Add(geom as GeoPolygon);
            }
            foreach (GeoPolygon poly in lstPoly)
            {
                // The first ring of each polygon becomes the shell, and the remaining rings become
                // holes.
                LinearRing[] rings = poly.Dots.Select(dots => factory.CreateLinearRing(Closed(dots))).ToArray();
                polys.Add(factory.CreatePolygon(rings[0], rings.Skip(1).ToArray()));
            }
            return factory.CreateMultiPolygon(polys.ToArray());
        }

        private static Coordinate[] Closed(Dots3D dots)
        {
            List<Coordinate> coords = new List<Coordinate>();
            for (int i = 0; i < dots.Count; i++)
            {
                coords.Add(new Coordinate(dots.GetItem(i).X, dots.GetItem(i).Y));
            }
            // A linear ring must end on its first point. For example, (0,0),(1,0),(1,1) gets (0,0)
            // appended. Z values are dropped here.
            if (!coords[0].Equals2D(coords[coords.Count - 1]))
            {
                coords.Add(coords[0].Copy());
            }
            return coords.ToArray();
        }

        private static IGeometry GeomOf(Geometry union)
        {
            List<GeoPolygon> lstPoly = new List<GeoPolygon>();
            // Parts of the union that are not polygons, and empty polygons, are skipped. Exactly
            // one polygon gives a GeoPolygon, and any other count gives a GeoPolygons.
            for (int i = 0; i < union.NumGeometries; i++)
            {
                Polygon poly = union.GetGeometryN(i) as Polygon;
                if (poly == null || poly.IsEmpty)
                {
                    continue;
                }
                // The exterior ring goes first and the holes follow, the same layout NtsOf reads.
                List<Dots3D> rings = new List<Dots3D> { Ring(poly.ExteriorRing) };
                rings.AddRange(poly.InteriorRings.Select(Ring));
                lstPoly.Add(new GeoPolygon(rings.ToArray()));
            }
            return lstPoly.Count == 1 ? (IGeometry)lstPoly[0] : new GeoPolygons(lstPoly.ToArray());
        }

        private static Dots3D Ring(LineString ring)
        {
            Dots3D dots = new Dots3D();
            foreach (Coordinate coord in ring.Coordinates)
            {
                // Z is written as 0 because NtsOf kept only X and Y. NTS rings are closed, so the
                // last dot repeats the first.
                dots.Append(new Dot3D(coord.X, coord.Y, 0));
            }
            return dots;
        }
    }
}
