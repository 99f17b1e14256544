/*
 * Turns MapGIS vector data into System.Data tables and runs a set of region (polygon) operations
 * on OID lists. The table conversions take one of two routes. For classes whose database server
 * connects as CNTMDB or CNTMFDB, the Ex overloads build SQL text against the class's attribute
 * table and fill a DataTable through an OleDbDataAdapter. For any other class, the class Handle
 * goes to BridadorBaseClrCls converters. The IVectorCls overloads pick the typed overload from
 * ClsType, and the RecordSet overloads first reduce the record set to an OID list with
 * bridadorRcdsGetOids. The region half groups OIDs by equal field values, picks the largest or
 * touching regions, merges a list of regions while keeping one saved attribute record, and copies
 * region boundaries into a line class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.OleDb;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects;
using MapGIS.GeoMap;
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GeoObjects.Geometry;

namespace Bridador.BaseGisOper
{
    public static partial class BaseClsOper
    {
        #region  RcdSet Convert
        /// <summary>
        /// 矢量类所有记录转DataTable记录集
        ///</summary>
        /// <param name="set">矢量记录集</param>
        /// <param name="table">DataTable记录集</param>
        /// <param name="KeepOID">是否获取OID</param>
        /// <param name="strTblName">属性记录表名</param>
        /// <returns>转换是否成功</returns>
        public static bool bridadorRcdSetToTable(MapGIS.GeoDataBase.RecordSet set, out System.Data.DataTable table, bool KeepOID = false, string strTblName = "")
        {
            // The table is created before any check so the out parameter is always assigned. On a
            // false return the caller still gets an empty table that carries only the given name.
            table = new DataTable(strTblName);

            // A null record set or one without attributes yields false and a column-less table; no
            // cursor movement happens.
            if (null == set || !set.HasAtt)
                return false;

            // The OID column is added before any field column, so it sits at index 0, which the
            // row loop relies on when it writes row[0].
            if (KeepOID)
                table.Columns.Add("OID", typeof(Int64));

            int nFldCnt = set.Fields.Count;

            for (int i = 0; i < nFldCnt; ++i)
            {
                // Column types start as string, and only boolean, double, float, both integer
                // kinds, short integer and string change it. Every case with a bare break
                // (counter, long integer, text, binary, blob, unknown and the other string kinds)
                // therefore gets a string column.
                var colType = typeof(string);
                switch (set.Fields.GetItem(i).FieldType)
                {
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_BOOLEAN:
                        colType = typeof(bool);
                        break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_COUNTER:     break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_DOUBLE:     
                        colType = typeof(double); 
                        break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_FIXEDLENSTRING: break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_FLOAT:
                        colType = typeof(float);
                        break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_FULLBOUNDED:    break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_INT64:
                        colType = typeof(Int64);
                        break;
                    // Both INT64 and INTEGER map to Int64, so a 32-bit integer field arrives
                    // widened to a long column, while SHORTINTEGER keeps a short column.
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_INTEGER:
                        colType = typeof(Int64);
                        break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_LONGBINARY:     break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_LONGINTEGER:     break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_LONGSTRING:     break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_SHORTINTEGER:
                        colType = typeof(short);
                        break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_SHORTSTRING:     break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_STRING:
                        colType = typeof(string);
                        break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_TEXT:     break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_UNKNOWN:     break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_VARBINARY:     break;
                    case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_BLOB:     break;
                }

                // Columns are named by FieldName in field order. Rows are filled by that same name
                // below, so the two loops must stay in step.
                table.Columns.Add(set.Fields.GetItem(i).FieldName, colType);

            }
            // The loop is a do/while, so its body runs once even on an empty set. The CurrentID
            // check is what stops an empty or exhausted cursor before a row is built. Example:
            // three records give three MoveNext calls, and the third leaves IsEOF true, ending the
            // loop with three rows.
            set.MoveFirst(); 
            do
            {
                if (set.CurrentID <= 0)
                {
                    break;
                }
                var row = table.NewRow();

                if (KeepOID)
                    row[0] = set.CurrentID;

                int nCnt = set.Fields.Count;

                for (int j = 0; j < nCnt; ++j)
                {
                    // A DataRow cell does not take a C# null, so a missing field value is stored
                    // as DBNull.Value. Other values are converted by the DataRow to the column
                    // type chosen above.
                    if (null == set.Att.get_FldVal(j))
                    {
                       
                        row[set.Fields.GetItem(j).FieldName] = DBNull.Value;
                    }
                    else
                    row[set.Fields.GetItem(j).FieldName] = set.Att.get_FldVal(j);
                }

                table.Rows.Add(row);

                // The cursor moves after the row is added, and the loop condition then reads IsEOF
                // to decide whether another record exists.
                set.MoveNext();

            } while (!set.IsEOF);

            if (null == table)
                return false;

            return true;
        }

        /// <summary>
        /// 矢量类带字段名称列表记录转DataTable记录集
        ///</summary>
        /// <param name="set">矢量记录集</param>
        /// <param name="table">DataTable记录集</param>
        /// <param name="strListFlds">字段名称列表</param>
        /// <param name="KeepOID">是否获取OID</param>
        /// <param name="strTblName">属性记录表名</param>
        /// <returns>转换是否成功</returns>
        public static bool bridadorRcdSetToTableEx(MapGIS.GeoDataBase.RecordSet set, out System.Data.DataTable table, List<string> strListFlds = null, bool KeepOID = false, string strTblName = "")
        {
            // Same result as bridadorRcdSetToTable, but only the fields named in strListFlds
            // become columns. A null list keeps every field.
            table = new DataTable(strTblName);

            if (null == set || !set.HasAtt)
                return false;

            if (KeepOID)
                table.Columns.Add("OID", typeof(Int64));

            int nFldCnt = set.Fields.Count;

            for (int i = 0; i < nFldCnt; ++i)
            {
                // The match uses List.Contains, so names must equal FieldName exactly, including
                // case. Names in the list that match no field are ignored.
                if (strListFlds == null || strListFlds.Contains(set.Fields.GetItem(i).FieldName))
                {
                    var colType = typeof(string);
                    switch (set.Fields.GetItem(i).FieldType)
                    {
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_BOOLEAN:
                            colType = typeof(bool);
                            break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_COUNTER: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_DOUBLE:
                            colType = typeof(double);
                            break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_FIXEDLENSTRING: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_FLOAT:
                            colType = typeof(float);
                            break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_FULLBOUNDED: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_INT64:
                            colType = typeof(Int64);
                            break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_INTEGER:
                            colType = typeof(Int64);
                            break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_LONGBINARY: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_LONGINTEGER: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_LONGSTRING: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_SHORTINTEGER:
                            colType = typeof(short);
                            break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_SHORTSTRING: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_STRING:
                            colType = typeof(string);
                            break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_TEXT: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_UNKNOWN: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_VARBINARY: break;
                        case MapGIS.GeoDataBase.DataType.E_SE_FIELD_TYPE_BLOB: break;
                    }

                    table.Columns.Add(set.Fields.GetItem(i).FieldName, colType);
                }

            }
            set.MoveFirst();

            // Here the loop ends when MoveNext returns false rather than by reading IsEOF. The
            // CurrentID guard still stops an empty set before the first row.
            do
            {
                if (set.CurrentID <= 0)
                {
                    break;
                }

                var row = table.NewRow();

                if (KeepOID)
                    row[0] = set.CurrentID;

                int nCnt = set.Fields.Count;

                for (int j = 0; j < nCnt; ++j)
                {
                    // The same filter as the column loop is applied per cell; writing a field
                    // whose column was never added would fail on the unknown column name. Null
                    // values become DBNull through the ?? operator.
                    if (strListFlds == null || strListFlds.Contains(set.Fields.GetItem(j).FieldName))
                    row[set.Fields.GetItem(j).FieldName] = set.Att.get_FldVal(j) ?? DBNull.Value;
                }

                table.Rows.Add(row);

            } while (set.MoveNext());

            if (null == table)
                return false;

            return true;
        }
        #endregion
        #region Cls Convert

        #region 带连接参数的处理方法
        /// <summary>
        /// 要素类的所有属性和字段构成DataTable表
        ///</summary>
        /// <param name="sfcls">点、线、面矢量类</param>
        /// <param name="strFlds">属性名称列表（为null，则全部）</param>
        /// <param name="IDList">Oid列表（为null，则全部）</param>
        /// <param name="bAlais">是否采用表头别名（默认为true）</param>
        /// <returns>DataTable形式属性表</returns>
public static System.Data.DataTable bridadorClsToDataTable(MapGIS.GeoDataBase.SFeatureCls sfcls, string[] strFlds = null, List<long> IDList = null, bool bAlais = true)
{
            // A null class gives null rather than an empty table.
            if (null == sfcls)
                return null;
            //解决数据库类型下SFeatureCls存储的Handle为空的问题
            if (sfcls.GDataBase!=null&&sfcls.GDataBase.Server!=null&&(sfcls.GDataBase.Server.ConnectType==ConnectType.CNTMDB||sfcls.GDataBase.Server.ConnectType==ConnectType.CNTMFDB))
            {
                // Database-connected classes take the SQL route. The List<long> argument type
                // selects the Ex overload that pages through the OID list.
                return bridadorClsToDataTableEx(sfcls, strFlds, IDList, bAlais);
            }
            // With no OID list, the native converter reads every record of the class through its
            // Handle.
            if (null == IDList)
            {
                return BridadorBaseClrCls.ToDataTable.SfclsConvert(sfcls.Handle, strFlds, bAlais);
            }
            else
            {
                // The native converter takes Int32 ids, so each long OID is cast to Int32 into an
                // array of the same length and order.
                Int32[] IDs = new Int32[IDList.Count];

                int nCnt = IDList.Count;
                for (int i = 0; i < nCnt; ++i)
                {
                    IDs[i] = (Int32)IDList[i];
                }

                return BridadorBaseClrCls.ToDataTable.SfclsConvert(sfcls.Handle, strFlds, IDs, bAlais);
            }

        
}

        /// <summary>
        /// 要素类的所有属性和字段构成DataTable表
        ///</summary>
        /// <param name="annocls">注记矢量类</param>
        /// <param name="strFlds">属性名称列表（为null，则全部）</param>
        /// <param name="IDList">Oid列表（为null，则全部）</param>
        /// <param name="bAlais">是否采用表头别名（默认为true）</param>
        /// <returns>DataTable形式属性表</returns>
        public static System.Data.DataTable bridadorClsToDataTable(MapGIS.GeoDataBase.AnnotationCls annocls, string[] strFlds = null, List<long> IDList = null, bool bAlais = true)
        {
            // Same routing as the simple feature overload, but the native call is the annotation
            // converter.
            if (null == annocls)
                return null;
            //解决数据库类型下SFeatureCls存储的Handle为空的问题
            if (annocls.GDataBase != null && annocls.GDataBase.Server != null && (annocls.GDataBase.Server.ConnectType == ConnectType.CNTMDB || annocls.GDataBase.Server.ConnectType == ConnectType.CNTMFDB))
            {
                return bridadorClsToDataTableEx(annocls, strFlds, IDList, bAlais);
            }
            // A null IDList means the whole annotation class is converted.
            if (null == IDList)
            {
                return BridadorBaseClrCls.ToDataTable.AnnoclsConvert(annocls.Handle, strFlds, bAlais);
            }
            else
            {
                Int32[] IDs = new Int32[IDList.Count];

                int nCnt = IDList.Count;
                for (int i = 0; i < nCnt; ++i)
                {
                    IDs[i] = (Int32)IDList[i];
                }

                return BridadorBaseClrCls.ToDataTable.AnnoclsConvert(annocls.Handle, strFlds, IDs, bAlais);
            }
        }

        /// <summary>
        /// 要素类的所有属性和字段构成DataTable表
        ///</summary>
        /// <param name="objcls">内点矢量类</param>
        /// <param name="strFlds">属性名称列表（为null，则全部）</param>
        /// <param name="IDList">Oid列表（为null，则全部）</param>
        /// <param name="bAlais">是否采用表头别名（默认为true）</param>
        /// <returns>DataTable形式属性表</returns>
        public static System.Data.DataTable bridadorClsToDataTable(MapGIS.GeoDataBase.ObjectCls objcls, string[] strFlds = null, List<long> IDList = null, bool bAlais = true)
        {
            // Same routing as the simple feature overload, but the native call is the object class
            // converter.
            if (null == objcls)
                return null;
            //解决数据库类型下SFeatureCls存储的Handle为空的问题
            if (objcls.GDataBase != null && objcls.GDataBase.Server != null && (objcls.GDataBase.Server.ConnectType == ConnectType.CNTMDB || objcls.GDataBase.Server.ConnectType == ConnectType.CNTMFDB))
            {
                return bridadorClsToDataTableEx(objcls, strFlds, IDList, bAlais);
            }

            // A null IDList means the whole object class is converted.
            if (null == IDList)
            {
                return BridadorBaseClrCls.ToDataTable.ObjclsConvert(objcls.Handle, strFlds, bAlais);
            }
            else
            {
                Int32[] IDs = new Int32[IDList.Count];

                int nCnt = IDList.Count;
                for (int i = 0; i < nCnt; ++i)
                {
                    IDs[i] = (Int32)IDList[i];
                }

                return BridadorBaseClrCls.ToDataTable.ObjclsConvert(objcls.Handle, strFlds, IDs, bAlais);
            }
        }

        /// <summary>
        /// 要素类的所有属性和字段构成DataTable表
        ///</summary>
        /// <param name="vcls"> 点、线、面等矢量类</param>
        /// <param name="strFlds">属性名称列表（为null，则全部）</param>
        /// <param name="IDList">Oid列表（为null，则全部）</param>
        /// <param name="bAlais">是否采用表头别名（默认为true）</param>
        /// <returns>DataTable形式属性表</returns>
        public static System.Data.DataTable bridadorClsToDataTable(MapGIS.GeoDataBase.IVectorCls vcls, string[] strFlds = null, List<long> IDList =null, bool bAlais = true)
        {
            // Dispatches on ClsType to the typed overloads. Each branch casts with as, which
            // matches the ClsType that was just tested.
            if (null == vcls)
                return null;

            if (XClsType.CT_Annotation == vcls.ClsType)
            {
                return bridadorClsToDataTable(vcls as MapGIS.GeoDataBase.AnnotationCls, strFlds, IDList, bAlais);
            }
            else if (XClsType.CT_Object == vcls.ClsType)
            {
                return bridadorClsToDataTable(vcls as MapGIS.GeoDataBase.ObjectCls, strFlds, IDList, bAlais);
            }
            else if (XClsType.CT_SimpleFeature == vcls.ClsType)
            {
                return bridadorClsToDataTable(vcls as MapGIS.GeoDataBase.SFeatureCls, strFlds, IDList, bAlais);
            }
        
            // Class types other than annotation, object and simple feature produce null.
            return null;
        }

        /// <summary>
        /// 要素类的所有属性和字段构成DataTable表
        ///</summary>
        /// <param name="vcls"> 点、线、面等矢量类</param>
        /// <param name="strFlds">属性名称列表（为null，则全部）</param>
        /// <param name="rcdSet">查询结果记录集（为null，则全部）</param>
        /// <param name="bAlais">是否采用表头别名（默认为true）</param>
        /// <returns>DataTable形式属性表</returns>
        public static System.Data.DataTable bridadorClsToDataTable(MapGIS.GeoDataBase.IVectorCls vcls, string[] strFlds = null, bool bAlais = true, MapGIS.GeoDataBase.RecordSet rcdSet = null)
        {
            if (null == vcls)
                return null;

            List<long> IDList = null;
            if (null != rcdSet)
            {
                 // A query record set is reduced to its OIDs first. A null record set leaves
                 // IDList null, which the typed overloads treat as every record.
                 IDList = bridadorRcdsGetOids(rcdSet);
            }
           
            // The dispatch is the same as in the OID-list overload, so both overloads share one
            // conversion path per class type.
            if (XClsType.CT_Annotation == vcls.ClsType)
            {
                return bridadorClsToDataTable(vcls as MapGIS.GeoDataBase.AnnotationCls, strFlds, IDList, bAlais);
            }
            else if (XClsType.CT_Object == vcls.ClsType)
            {
                return bridadorClsToDataTable(vcls as MapGIS.GeoDataBase.ObjectCls, strFlds, IDList, bAlais);
            }
            else if (XClsType.CT_SimpleFeature == vcls.ClsType)
            {
                return bridadorClsToDataTable(vcls as MapGIS.GeoDataBase.SFeatureCls, strFlds, IDList, bAlais);
            }

            return null;
        }

        /// <summary>
        /// 要素类的所有属性和字段构成DataTable表
        ///</summary>
        /// <param name="vcls"> 点、线、面等矢量类</param>
        /// <param name="bAlais">是否采用表头别名（默认为true）</param>
        /// <param name="strFlds">字段名称列表（为null，则全部）</param>
        /// <param name="strExp">查询条件表达式（为null，则全部）</param>
        /// <returns>DataTable形式属性表</returns>
        public static System.Data.DataTable bridadorClsToDataTable(MapGIS.GeoDataBase.IVectorCls vcls, bool bAlais = true, string[] strFlds = null, string strExp = null)
        {
            if (null == vcls)
                return null;

            // For database classes strExp is pasted into the SQL WHERE clause, so here it must be
            // written in the database's SQL dialect.
            if (null != vcls.GDataBase && null != vcls.GDataBase.Server && (vcls.GDataBase.Server.ConnectType == ConnectType.CNTMDB || vcls.GDataBase.Server.ConnectType == ConnectType.CNTMFDB))
                return bridadorClsToDataTableEx(vcls,strFlds, strExp, bAlais);

            // table stays null for unsupported class types, and the null is returned as is.
            DataTable table = null;
            if (XClsType.CT_Annotation == vcls.ClsType)
            {
                table = bridadorClsToDataTable(vcls as MapGIS.GeoDataBase.AnnotationCls, strFlds, null, bAlais);
            }
            else if (XClsType.CT_Object == vcls.ClsType)
            {
                table= bridadorClsToDataTable(vcls as MapGIS.GeoDataBase.ObjectCls, strFlds, null, bAlais);
            }
            else if (XClsType.CT_SimpleFeature == vcls.ClsType)
            {
                table= bridadorClsToDataTable(vcls as MapGIS.GeoDataBase.SFeatureCls, strFlds, null, bAlais);
            }

            // For non-database classes the whole class is converted first, and strExp is then
            // applied as a DataView RowFilter. It therefore uses DataColumn expression syntax and
            // column names, not captions.
            if (null != strExp && null != table)
            {
                //指定筛选器
                DataView customView = new DataView(table);
                // ToTable copies the filtered rows into a new DataTable, so the full table built
                // above is not returned. Example: strExp "Area > 100" keeps only rows whose Area
                // column exceeds 100.
                customView.RowFilter = strExp;

                // as a separate DataTable object 
                return (customView.ToTable());
            }

            // Reached when strExp is null or no table was built; the unfiltered table, or null, is
            // returned.
            return table;
        }

       /// <summary>
        /// 要素类的属性表格带Oid列表的带别名字段名称列表形式DataTable表
        ///</summary>
        /// <param name="vcls"> 点、线、面等矢量类</param>
        /// <param name="strFlds">字段名称列表（为null，则全部）</param>
        /// <param name="IDList">Oid列表（为null，则全部）</param>
        /// <param name="bAlais">是否采用表头别名（默认为true）</param>
        /// <returns>DataTable形式属性表</returns>
        public static System.Data.DataTable bridadorClsToDataTableEx(MapGIS.GeoDataBase.IVectorCls vcls, string[] strFlds = null, List<long> IDList = null, bool bAlais = true)
        {
            // Only database-connected classes are served; every other class returns null from the
            // last line, so callers must check the connect type or the result.
            if (null == vcls)
                return null;

            if (null != vcls.GDataBase && null != vcls.GDataBase.Server && (vcls.GDataBase.Server.ConnectType == ConnectType.CNTMDB || vcls.GDataBase.Server.ConnectType == ConnectType.CNTMFDB))
            {
                // The connection string comes from bridadorGetConnetionStr and is used by every
                // OleDbDataAdapter in this method.
                string strConn = bridadorGetConnetionStr(vcls);

                String strSql = null;

                // Without a field list every column is selected. With one, OID is always selected
                // first so the paging filter and callers can key rows by OID.
                if (null ==strFlds )
                {
                    strSql = string.Format(("select * from {0} "), bridadorGetMATableName(vcls, true));
                }
                else
                {
                    // Field names are appended with a trailing comma each. Example:
                    // {"Name","Area"} gives "select OID,Name,Area," before the last comma is
                    // trimmed.
                    strSql = string.Format(("select OID,"));
                    foreach (string str in strFlds)
                    {
                        strSql += str;
                        strSql += ",";
                    }
                    // Trimming one character removes the final comma. An empty field array leaves
                    // "select OID" so the query still selects one column.
                    strSql = strSql.Substring(0, strSql.Length - 1);
                    strSql += string.Format(" from {0} ", bridadorGetMATableName(vcls, true));
                }
            
               

                DataTable table = null;
                // With an OID list, ids are queried in pages through IN lists instead of one large
                // statement.
                if (null != IDList)
                {
                    string strWhere = null;
                    string strNewSql = null;

                    // Sort reorders the caller's own list in place, so ids come back grouped in
                    // ascending pages.
                    IDList.Sort();
                    int nPageCount = 100;
                    table = new DataTable();

                    // The page count is a ceiling division. Example: 250 ids give (250 + 99) / 100
                    // = 3 pages, covering indexes 0–99, 100–199 and 200–249, and 0 ids give 0
                    // pages so no query runs.
                    int nPage = (IDList.Count + nPageCount - 1) / nPageCount;
                    for (int i = 0; i < nPage; ++i)
                    {
                        strWhere = ("where OID in ( ");

                        // The inner bound stops at both the page end and the list end, so the last
                        // page may hold fewer than 100 ids.
                        for (int j = 0 + i * nPageCount; j < (i +1)*nPageCount && j< IDList.Count; ++j)
                        {
                            strWhere += IDList[j].ToString() + ",";
                        }
                        // The trailing comma after the last id is removed before the closing
                        // parenthesis, giving text such as "where OID in ( 3,7,9)".
                        strWhere = strWhere.Substring(0, strWhere.Length - 1);
                        strWhere += (")");
                        strNewSql = strSql + strWhere;
                        try
                        {
                            OleDbDataAdapter adapter = new OleDbDataAdapter(strNewSql, strConn);
                            DataTable tempTable = new DataTable();
           

                            adapter.Fill(tempTable);
                            // Merge into the initially empty table takes the page's columns on
                            // first use and then appends the rows of each later page.
                            table.Merge(tempTable);
                        }
                        catch (System.SystemException ex)
                        {
                            // A failure on any page discards the pages already merged and returns
                            // null for the whole call.
                            return null;
                        }

                    }
                }

                else
                {
                    try
                    {
                        OleDbDataAdapter adapter = new OleDbDataAdapter(strSql, strConn);
                        table = new DataTable();
                       
                        // Without an OID list a single query fills the table with every row the
                        // SQL selects.
                        adapter.Fill(table);
                    }
                    catch (System.Exception ex)
                    {
                        return null;
                    }
                }


                //更改返回别名
                if (bAlais && null != table)
                {                    
                    #region 增加别名
                    // With bAlais, extended-field aliases are written to column Captions only.
                    // ColumnName keeps the field name, so rows are still addressed by field name.
                    Fields field = vcls.Fields;
                    if (null != strFlds)
                    {
                        for (int i = 0, nFldsCount = field.Count; i < nFldsCount; ++i)
                        {
                            var fld = field.GetItem(i);

                            // With a field list only those fields get captions; OID and unlisted
                            // fields keep their plain names as captions.
                            if (strFlds.Contains(fld.FieldName))
                            {
                                var fldres = fld.GetExtField();
                                // An empty id list gives a table with no columns to name.
                                if (null != fldres && !string.IsNullOrWhiteSpace(fldres.Alias) && table.Columns.Contains(fld.FieldName))
                                    table.Columns[fld.FieldName].Caption = fldres.Alias;
                            }

                            // Each field item is disposed whether or not its name was in the list.
                            fld.Dispose();
                        }

                       
                        
                    }
                    else
                    {
                        #region 查询所有
                        // With select * every class field whose name appears as a column and has a
                        // non-blank alias gets that alias as its caption.
                        for (int i = 0, nFldsCount = field.Count; i < nFldsCount; ++i)
                        {
                            var fld = field.GetItem(i);

                            var fldres = fld.GetExtField();
                            if (null != fldres && !string.IsNullOrWhiteSpace(fldres.Alias) && table.Columns.Contains(fld.FieldName))
                                table.Columns[fld.FieldName].Caption = fldres.Alias;

                            fld.Dispose();
                        }
                        #endregion
                    }
                    // The Fields collection taken from the class is disposed after all captions
                    // are set.
                    field.Dispose();
                    #endregion
                }


                // The table is returned even when no caption was changed.
                return table;
            }

            return null;
        }

        /// <summary>
        /// 要素类的属性表格带查询结果记录集的带别名字段名称列表形式DataTable表
        ///</summary>
        /// <param name="vcls"> 点、线、面等矢量类</param>
        /// <param name="strFlds">字段名称列表（为null，则全部）</param>
        /// <param name="rcdSet">查询结果记录集（为null，则全部）</param>
        /// <param name="bAlais">是否采用表头别名（默认为true）</param>
        /// <returns>DataTable形式属性表</returns>
        public static System.Data.DataTable bridadorClsToDataTableEx(MapGIS.GeoDataBase.IVectorCls vcls, string[] strFlds = null, MapGIS.GeoDataBase.RecordSet rcdSet = null, bool bAlais = true)
        {
            if (null == vcls)
                return null;

            // The record set only supplies OIDs; the rows themselves are read again through SQL by
            // the OID-list overload.
            List<long> IDList = null;
            if (null != rcdSet)
            {
                IDList = bridadorRcdsGetOids(rcdSet);
            }

            // A null rcdSet passes a null list, which makes the OID-list overload select every
            // row.
            return bridadorClsToDataTableEx(vcls, strFlds, IDList, bAlais);
        }

        /// <summary>
        /// 要素类的属性表格带查询条件的带别名字段名称列表形式DataTable表
        ///</summary>
        /// <param name="vcls"> 点、线、面等矢量类</param>
        /// <param name="strFlds">字段名称列表（为null，则全部）</param>
        /// <param name="strExp">查询条件表达式（为空，则全部）</param>
        /// <param name="bAlais">是否采用表头别名（默认为true）</param>
        /// <returns>DataTable形式属性表</returns>
        public static System.Data.DataTable bridadorClsToDataTableEx(MapGIS.GeoDataBase.IVectorCls vcls, string[] strFlds = null, string strExp = null, bool bAlais = true)
        {
            if (null == vcls)
                return null;

            // As with the OID-list overload, classes without a CNTMDB or CNTMFDB connection return
            // null.
            if (null != vcls.GDataBase && null != vcls.GDataBase.Server && (vcls.GDataBase.Server.ConnectType == ConnectType.CNTMDB || vcls.GDataBase.Server.ConnectType == ConnectType.CNTMFDB))
            {
                string strConn = bridadorGetConnetionStr(vcls);

                string strSql = null;

                if (null == strFlds)
                {
                    // The select list is built the same way as in the OID-list overload: select *
                    // without fields, and OID first with them.
                    strSql = string.Format("select * from {0} ", bridadorGetMATableName(vcls, true));
                }
                else
                {
                    strSql = "select OID,";
                    foreach (string str in strFlds)
                    {
                        strSql += str;
                        strSql += ",";
                    }
                    strSql = strSql.Substring(0, strSql.Length - 1);
                    strSql += string.Format(" from {0} ", bridadorGetMATableName(vcls, true));
                }

                // A null, empty or whitespace expression adds no WHERE clause. Otherwise the text
                // is appended verbatim. Example: "Area > 100" gives "select * from T  where Area >
                // 100".
                if (!string.IsNullOrWhiteSpace(strExp))
                {
                    strSql += " where ";
                    strSql += strExp;
                }

                DataTable table = null;
                try
                {
                    OleDbDataAdapter adapter = new OleDbDataAdapter(strSql, strConn);
                    table = new DataTable();

                    adapter.Fill(table);
                }
                catch (System.Exception)
                {
                    // Any exception from the adapter, including SQL errors in strExp, is turned
                    // into a null result.
                    return null;
                }

                //更改返回别名
                if (bAlais && null != table)
                {
                    // Captions are set from field aliases as in the OID-list overload. ColumnName
                    // stays unchanged so strExp-style column access keeps working.
                    Fields field = vcls.Fields;
                    if (null != strFlds)
                    {
                        for (int i = 0, nFldsCount = field.Count; i < nFldsCount; ++i)
                        {
                            var fld = field.GetItem(i);

                            if (strFlds.Contains(fld.FieldName))
                            {
                                var fldres = fld.GetExtField();
                                if (null != fldres && !string.IsNullOrWhiteSpace(fldres.Alias))
                                    table.Columns[fld.FieldName].Caption = fldres.Alias;
                            }

                            fld.Dispose();
                        }
                    }
                    else
                    {
                        for (int i = 0, nFldsCount = field.Count; i < nFldsCount; ++i)
                        {
                            var fld = field.GetItem(i);

                            var fldres = fld.GetExtField();
                            if (null != fldres && !string.IsNullOrWhiteSpace(fldres.Alias))
                                table.Columns[fld.FieldName].Caption = fldres.Alias;

                            fld.Dispose();
                        }
                    }
                    field.Dispose();
                }

                // Returned without paging, since the whole filtered result comes from one query.
                return table;
            }

            return null;
        }

        /// <summary>
        /// 要素类属性表与图形表联合查询的DataTable表
        ///</summary>
        /// <param name="vcls"> 点、线、面等矢量类</param>
        /// <param name="strExp">附加查询条件表达式（为空，则全部）</param>
        /// <returns>DataTable形式属性表</returns>
        public static System.Data.DataTable bridadorClsToDataTableEx(MapGIS.GeoDataBase.IVectorCls vcls, string strExp = null)
        {
            if (null == vcls)
                return null;

            if (null != vcls.GDataBase && null != vcls.GDataBase.Server && (vcls.GDataBase.Server.ConnectType == ConnectType.CNTMDB || vcls.GDataBase.Server.ConnectType == ConnectType.CNTMFDB))
            {
                string strConn = bridadorGetConnetionStr(vcls);

                // The attribute table and the table from bridadorGetMFTableName are joined by
                // matching attribute OID to FID, giving one row per matching pair with the columns
                // of both tables.
                string strSql = string.Format("select * from {0},{1} where {0}.OID = {1}.FID", bridadorGetMATableName(vcls, true), bridadorGetMFTableName(vcls, true));

                // An extra condition is joined with " and " after the join condition. Example:
                // "Area > 100" gives "... where T.OID = F.FID and Area > 100"; a column name found
                // in both tables may need a table prefix.
                if (!string.IsNullOrWhiteSpace(strExp))
                {
                    strSql += " and ";
                    strSql += strExp;
                }

                DataTable table = null;
                try
                {
                    OleDbDataAdapter adapter = new OleDbDataAdapter(strSql, strConn);
                    table = new DataTable();

                    adapter.Fill(table);
                }
                catch (System.Exception)
                {
                    return null;
                }

                // No captions are changed in this overload; columns carry the names the database
                // returns.
                return table;
            }

            return null;
        }

        /// <summary>
        /// 矢量类指定属性列表的字段值列表
        ///</summary>
        /// <param name="vcls">矢量类</param>
        /// <param name="strFld">查询字段名称</param>
        /// <param name="IDList">oid列表（为null则为全部）</param>
        /// <returns>字段值列表</returns>
        public static List<object> bridadorClsBatGetValue(MapGIS.GeoDataBase.IVectorCls vcls, string strFld, List<long> IDList = null)
        {
            if (null == vcls)
                return null;

            // A blank or whitespace field name returns null before any native call.
            if (null == vcls || string.IsNullOrWhiteSpace(strFld))
                return null;

            // Dispatch by ClsType mirrors the table conversion. The IDList is passed through
            // unchanged to the native value reader for the chosen class kind.
            if (XClsType.CT_Annotation == vcls.ClsType)
            {
                return BridadorBaseClrCls.ToList.AnnoclsGetValueList((vcls as MapGIS.GeoDataBase.AnnotationCls).Handle ,strFld, IDList);
            }
            else if (XClsType.CT_Object == vcls.ClsType)
            {
                return BridadorBaseClrCls.ToList.ObjclsGetValueList((vcls as MapGIS.GeoDataBase.ObjectCls).Handle, strFld, IDList);
            }
            else if (XClsType.CT_SimpleFeature == vcls.ClsType)
            {
                return BridadorBaseClrCls.ToList.SfclsGetValueList((vcls as MapGIS.GeoDataBase.SFeatureCls).Handle, strFld, IDList);
            }
            // Unsupported class types return null.
            return null;
        }
        #endregion
        #endregion

        #region 面矢量类处理
        /// <summary>
        /// 面矢量类对字段列表的相同用户值进行合并，将重合部分处理为一个面
        /// </summary>
        /// <param name="SFCls">面矢量类</param>
        /// <param name="strListFldName">字段名称列表</param>
        /// <returns>是否操作成功</returns>
        public static bool UnionFeatureByField(MapGIS.GeoDataBase.SFeatureCls SFCls, List<string> strListFldName)
        {
            // At least one field name is required; an empty or null list returns false with
            // nothing changed.
            if (null == SFCls || null==strListFldName ||strListFldName.Count <1)
            {
                return false;
            }

            // A null expression is passed to bridadorGetOidsByExp to collect the OIDs handed to
            // the merge.
            var IDList = bridadorGetOidsByExp(SFCls, null);

            // The native union receives the class Handle, the OID list and the field names as an
            // array.
            BridadorBaseClrCls.UnionSame.CLR_UnionSame(SFCls.Handle, IDList,strListFldName.ToArray(), null, false);

            // Returns true whenever the inputs pass the check and the native call returns without
            // throwing.
            return true;
        }
        /// <summary>
        /// 查询面矢量类字段列表值相同的记录，分类别返回oid列表
        /// </summary>
        /// <param name="sFeatureCls">面矢量类</param>
        /// <param name="listOIDs">oid列表</param>
        /// <param name="listFields">字段名称列表</param>
        /// <returns>分类别oid列表集合</returns>
        public static List<List<long>> GetOIDsByFields(MapGIS.GeoDataBase.SFeatureCls sFeatureCls, List<long> listOIDs,List<string> listFields)
        {
            // Every argument must be non-null and both lists non-empty; otherwise null is returned
            // and listOIDs is left untouched.
            if (null == sFeatureCls || null == listOIDs || null == listFields ||listOIDs.Count <= 0||listFields.Count <= 0)
            {
                return null;
            }

         // Each inner list is one group of OIDs whose listed field values all match. Only groups
         // with two or more members are kept.
         List<List<long> > rtnListOIDs = new List<List<long>>();
            //对fields进行处理，分离出各个不同组的oids，判断是否有字段的值不一致
        
       foreach (long objoid in listOIDs)
        {
   
               //判断目标oid是否已经存在于返回列表中，如果存在，则跳过
            bool bFind = false;
           // An OID already placed in a group is skipped. Matching is symmetric and transitive
           // here, so that OID's group is already complete.
           foreach (List<long> objExitOIDs in rtnListOIDs)
           {
               if (objExitOIDs.Contains(objoid))
               {
                   bFind = true;
                   break;
               }
           }

           // Each remaining OID is compared with every OID in the list, so a list of n ids costs
           // up to n² GetAtt reads.
           if (bFind) continue;


           //如果字段值相同，则加入返回值列表中，最终最少也有一个ID，如果是自己。


           MapGIS.GeoObjects.Att.Record objRecord = sFeatureCls.GetAtt(objoid);

               // The group starts with the seed OID, and the seed is skipped later when it matches
               // itself because Contains already finds it.
               List < long> listNewOIDs = new List<long>();
            listNewOIDs.Add(objoid);


               // Every OID in the list is tested against the seed, including ones that come before
               // it and ones already tested.
               foreach (long oid in listOIDs)
               {
                   MapGIS.GeoObjects.Att.Record testRecord = sFeatureCls.GetAtt(oid);

                   bool bValuseEqual = true;
                   foreach (string strFld in listFields)
                   {

                       // Values are compared as strings ignoring case. A null value equals only
                       // another null, and an empty string does not equal null. Example: values
                       // "A", "a", "B" for OIDs 1, 2, 3 group 1 with 2 and leave 3 alone.
                       if (string.Compare((objRecord.get_FldVal(strFld))?.ToString(), (testRecord.get_FldVal(strFld))?.ToString(),true) != 0)
                       {
                           bValuseEqual = false;
                           break;
                       }
                   }

                   if (bValuseEqual)
                   {
                       if (! listNewOIDs.Contains(oid))
                       {
                           listNewOIDs.Add(oid);
                       }

                   }

               }


                // A seed that matched nothing but itself is dropped, so OIDs without a twin never
                // appear in the result.
                if (listNewOIDs.Count >1)
               {
                   rtnListOIDs.Add(listNewOIDs);
               }

         
        }

           // Every grouped OID is removed from the caller's listOIDs. Continuing the example, the
           // result is [[1,2]] and listOIDs becomes [3].
           foreach(List<long> listObj in rtnListOIDs)
           {
               foreach (long lngObj in listObj)
               {
                   listOIDs.Remove( lngObj);
               }
           }

           // An empty list of groups is possible when no two OIDs share all the values.
           return rtnListOIDs;

        }

        /// <summary>
        /// 获取最大面矢量oid,需要保证listOIDs操作的是面矢量类
        /// </summary>
        /// <param name="sFeatureCls"></param>
        /// <param name="listOIDs"></param>
        /// <returns></returns>
        public static long GetMaxRegOid(MapGIS.GeoDataBase.SFeatureCls sFeatureCls, List<long> listOIDs)
        {

            // -1 means no answer: a null class or a null or empty OID list.
            if (null == sFeatureCls) return -1;

            if (null != listOIDs && listOIDs.Count > 0)
            {
                // The first OID is the starting maximum, so a single-element list returns that
                // OID.
                long lngMaxOid = listOIDs[0];
                IGeometry pGeoPg = sFeatureCls.GetGeometry(listOIDs[0]);

                // A region's area is the sum of CalArea over the parts returned by
                // BaseGeometryOper.RegParts, so multi-part regions count all their parts.
                double Dbl_Area_Max = BaseGeometryOper.RegParts(pGeoPg).Sum(pg => pg.CalArea());

                // The loop includes the first OID again. Its area is not greater than itself, so
                // it cannot replace the starting value.
                foreach (long templng  in listOIDs)
                {
              
                    double dblTempArea = BaseGeometryOper.RegParts(sFeatureCls.GetGeometry(templng)).Sum(pg => pg.CalArea());
                    // Strict comparison keeps the earliest OID on ties. Example: areas 5, 8, 8
                    // return the second OID.
                    if (dblTempArea > Dbl_Area_Max)
                    {
               Dbl_Area_Max = dblTempArea;
                lngMaxOid = templng;
                     
                    }
                }

                return lngMaxOid;
            }

            // Reached only when listOIDs is null or empty.
            return -1;
        }

        /// <summary>
        /// 获取相邻面矢量oids
        /// </summary>
        /// <param name="sFeatureCls"></param>
        /// <param name="listOIDs"></param>
        /// <param name="oID"></param>
        /// <returns></returns>
        public static List<long> GetCloseRegOids(MapGIS.GeoDataBase.SFeatureCls sFeatureCls, List<long> listOIDs, long oID)
        {
            // A null class or a null or empty candidate list gives null rather than an empty list.
            if (null == sFeatureCls
                || null == listOIDs ||  listOIDs.Count <= 0
                )
            {
                return null;
            }

             // A multi-part region touches a region that one of its parts touches and none
             // overlaps.
             List<GeoPolygon> listParts = BaseGeometryOper.RegParts(sFeatureCls.GetGeometry(oID));

             // oID itself need not be in listOIDs, and when it is it is skipped below.
             List<long> rtnList = new List<long>();
             foreach (long lngOID in listOIDs)
             {
                 // Skipping oID itself keeps a region from being reported as its own neighbour.
                 if (lngOID == oID) continue;

                 IGeometry geoTest = sFeatureCls.GetGeometry(lngOID);
                 // Both tests run per part of oID's region against the candidate's whole geometry,
                 // using the MapGIS Touches and Intersects predicates.
                 if (listParts.Any(pg => pg.Touches(geoTest)) && listParts.All(pg => pg.Touches(geoTest) || !pg.Intersects(geoTest)))
                 {
                     rtnList.Add(lngOID);
                 }
             }

             // The result keeps the candidates' order in listOIDs and may be empty.
             return rtnList;
        }

        /// <summary>
        /// 根据矢量类合并面
        /// </summary>
        /// <param name="sFeatureCls">目标面矢量类</param>
        /// <param name="listOldID">合并面OID列表</param>
        /// <param name="SaveRecordID">合并之前记录id</param>
        /// <returns>合并后矢量oid</returns>
        public static long UnionRegionBySFeatureCls(MapGIS.GeoDataBase.SFeatureCls sFeatureCls, List<long> listOldID, long SaveRecordID)
        {
            // -1 signals rejected input: a null class or a null or empty OID list.
            if (null == sFeatureCls
                || null == listOldID || listOldID.Count <= 0
                )
            {
                return -1;
            }


            // The saved record is read before the union, so it holds the attributes SaveRecordID
            // had before merging. SaveRecordID does not have to appear in listOldID.
            MapGIS.GeoObjects.Att.Record SaveRecord = sFeatureCls.GetAtt(SaveRecordID);
            //合并
            TopoSFCls topo = new TopoSFCls(sFeatureCls );

            // Each long OID is wrapped in an ObjectID and appended, so the topology call sees the
            // ids in list order.
            ObjectIDs ols = new ObjectIDs ();
            foreach (long tempLng in listOldID)
            {
                ols.Append( new ObjectID () {Int64Val = tempLng});
            }

            ObjectIDs olsNew = new ObjectIDs ();
          // UnionRegion fills olsNew with the ids of the result regions.
          topo.UnionRegion(ols, out olsNew);

            // Only the first result id receives the saved attributes through UpdateAtt.
            sFeatureCls.UpdateAtt(olsNew.GetItem(0).Int64Val, SaveRecord);
        

            // The first result id is returned; this and the previous line both read item 0 of
            // olsNew.
            return olsNew.GetItem(0).Int64Val;
        }

        /// <summary>
        /// 根据地图图层合并面
        /// </summary>
        /// <param name="mapLayer">目标面矢量类</param>
        /// <param name="listOldID">合并面OID列表</param>
        /// <param name="SaveRecordID">合并之前记录id</param>
        /// <returns>合并后矢量oid</returns>
        public static long UnionRegionByMapLyaer(MapGIS.GeoMap.MapLayer mapLayer, List<long> listOldID, long SaveRecordID)
        {
            // Input is checked here as well, so a null layer returns -1 before GetData is called.
            if (null == mapLayer
               || null == listOldID || listOldID.Count <= 0
               )
            {
                return -1;
            }

            // A layer whose data is not an SFeatureCls yields null through the as cast, and the
            // called method then returns -1.
            MapGIS.GeoDataBase.SFeatureCls sFeatureCls = mapLayer.GetData() as MapGIS.GeoDataBase.SFeatureCls;


            // Merging itself is fully delegated, so both entry points behave the same once a class
            // is found.
            return UnionRegionBySFeatureCls(sFeatureCls, listOldID, SaveRecordID);
        }
        #endregion
        /// <summary>
        /// 根据面矢量类和线矢量类（两个矢量类都得为非空间数据库数据）,Oids，获取线矢量数据
        /// </summary>
        /// <param name="SFClsRegFrom"></param>
        /// <param name="SFClsLineDes"></param>
        /// <param name="listOID"></param>
        /// <param name="bIsCopyAtt"></param>
        /// <returns></returns>
        public static Boolean bridadorGetSFClsLineFromReg(MapGIS.GeoDataBase.SFeatureCls SFClsRegFrom, MapGIS.GeoDataBase.SFeatureCls SFClsLineDes
            , List<long> listOID=null, Boolean bIsCopyAtt=false)
        {
          
            // The source must be a region class and the destination a line class; any other
            // pairing returns false before anything is changed.
            if (null == SFClsRegFrom || null == SFClsLineDes 
                || SFClsLineDes.GeomType != MapGIS.GeoObjects.GeomType.GeoLine
                || SFClsRegFrom.GeomType !=MapGIS.GeoObjects.GeomType.GeoRegion )
            {
                return false;
            }

            // A null OID list means every region, collected with a null expression through
            // bridadorGetOidsByExp.
            if (null == listOID)
            {
                listOID = bridadorGetOidsByExp(SFClsRegFrom, null);
            }

            // If no OID list could be obtained, nothing is written and false is returned.
            if (null == listOID)  { return false; }


            Record pRecordFrom = null;
            Record pRecordDes = null;

            Fields pFieldFrom = null;
            // Attributes are copied only on request; without it the line class keeps its own
            // fields.
            if (bIsCopyAtt)
            {
                //获取面矢量属性字段，并复制到线数据中来。
                pFieldFrom = SFClsRegFrom.Fields;
                // The region field set is taken and its mpArea field deleted before it is set on
                // the line class.
                pFieldFrom.DeleteField("mpArea");
               

                // The edited field set becomes the line class's fields, so the records copied
                // below can match them.
                SFClsLineDes.Fields = pFieldFrom;

            }


            // Regions are processed in listOID order, one GetAtt and one geometry read per OID.
            int nCnt = listOID.Count;
            for (int i = 0; i < nCnt; ++i)
            {
                // The attribute record of the current region is fetched so it can travel with the
                // lines made from that region.
                pRecordFrom = SFClsRegFrom.GetAtt(listOID[i]);

                if (null != pRecordFrom)
                {
                   // The destination record is a new Record built on the source record's Handle.
                   pRecordDes = new Record (pRecordFrom.Handle );
                }


                // Only single polygons and multi-polygons are handled; any other geometry type for
                // an OID is passed over without error.
                switch (SFClsRegFrom.GetGeometryType(listOID[i]) )
                {
                     case GeometryType.GeoPolygon :
                    {
                    GeoPolygon pRegTemp = SFClsRegFrom.GetGeometry (listOID[i]) as GeoPolygon;
                        bridadorSFClsAddPolyToSFLine(SFClsLineDes, pRegTemp, bIsCopyAtt, pRecordDes);
                    break;

                    }

                    // A multi-polygon is split into its polygons, and each non-null polygon is
                    // handed on separately with the same attribute record.
                    case GeometryType.GeoMultiPolygon :
                    {
                        GeoPolygons pRegTemp = SFClsRegFrom.GetGeometry(listOID[i]) as GeoPolygons;

                        GeoPolygon pTemp2 = null;
                        int nCnt2 = pRegTemp.Count ;
                        for (int j = 0; j <nCnt2; j++)
                        {
                            pTemp2 = pRegTemp[j]  ;   
                            // Null entries inside the polygon collection are skipped rather than
                            // passed to the helper.
                            if (null == pTemp2)
                            {
                                continue ;
                            }

                            // Each part gets its own call to bridadorSFClsAddPolyToSFLine, so one
                            // region can produce several line entries.
                            bridadorSFClsAddPolyToSFLine(SFClsLineDes, pTemp2, bIsCopyAtt, pRecordDes);

                     
                        }

                    break ;
                    }
                }

            

             }
            // True is returned once every OID has been visited, whatever the individual add calls
            // did.
            return true;
        }



    }
}
