/*
 * Writes one attribute value across the records of a vector class and recomputes geometry-derived
 * fields for simple feature classes. It also computes ellipsoid areas and builds label annotations
 * from polygons. bridadorVecClsAttSetBatEx picks the write path by connection type:
 * server-connected classes get one SQL UPDATE over OLE DB on the class's attribute table, and
 * local classes are dispatched by class type to native batch routines that take the class handle.
 * The recalc overloads first make sure the mpArea, mpPerimeter and mpLength fields (and, in the Ex
 * and URL variants, mpLayer) are present. They then look up those field numbers again and ask the
 * class to fill them. The area helpers flatten 3D rings to 2D and subtract each hole ring's area
 * from the outer ring's.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;

using System.Windows;
using System.Globalization;
using Bridador.BaseOper;

using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GISControl;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 2016-01-23:基础工具操作函数
    /// </summary>
    public static class BaseToolOper
    {
        /// <summary>
        /// 增量批量更新属性值(请谨慎使用)
        /// </summary>
        /// <param name="iVecCls"></param>
        /// <param name="strFldName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public static bool bridadorVecClsAttSetBatEx(IVectorCls iVecCls, String strFldName,String strValue)
        {
            // A null class returns false here, and an empty class returns false just below, so a
            // class with no records reports false rather than a successful no-op.
            if (iVecCls == null)
            {
                return false;
            }
             if(iVecCls.Count<=0)
            {
                return false;
            }
             // Either of the two server connection types sends the call to the SQL path. A class
             // with no server, or with any other connection type, goes to the local path, which is
             // dispatched by class type.
             if (iVecCls.GDataBase.Server != null
                 && (iVecCls.GDataBase.Server.ConnectType == MapGIS.GeoDataBase.ConnectType.GSERVERCONNET ||
                 iVecCls.GDataBase.Server.ConnectType == MapGIS.GeoDataBase.ConnectType.GSERVERDIRECT)
                 )
             {
                 return bridadorVecClsAttSetBatNet(iVecCls, strFldName, strValue);
             }
             else
             {
                 return bridadorVecClsAttSetBat(iVecCls, strFldName, strValue);
             }
        }
        /// <summary>
        /// 网络类批量更新属性值(请谨慎使用)
        /// </summary>
        /// <param name="iVecCls"></param>
        /// <param name="strFldName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public static bool bridadorVecClsAttSetBatNet(IVectorCls iVecCls, String strFldName,String strValue)
        {
            // Repeats the null and empty checks from bridadorVecClsAttSetBatEx because this method
            // is public and may be called directly.
            if(iVecCls == null)
            {
                return false;
            }
            if (iVecCls.Count <= 0)
            {
                return false;
            }
            Int16 sFldNo = -1;
            // The field number is narrowed to Int16. A name that is not found gives a negative
            // number, which is logged and stops the call before any SQL is built.
            sFldNo = (Int16)BaseFldOper.bridadorGetFieldNo(iVecCls, strFldName, false);
            if (sFldNo < 0)
            {
                DebugTool.yDebugStr(string.Format("属性结构中可能不存在{0}字段",strFldName));
                return false;
            }
            //网络类的改点属性
            if (iVecCls.GDataBase.Server != null
                &&
                (iVecCls.GDataBase.Server.ConnectType == MapGIS.GeoDataBase.ConnectType.GSERVERCONNET ||
                iVecCls.GDataBase.Server.ConnectType == MapGIS.GeoDataBase.ConnectType.GSERVERDIRECT)
                )
            {
                System.Data.OleDb.OleDbConnection connect = null;
                String connetStr=BaseClsOper.bridadorGetConnetionStr(iVecCls);
                String iSql = null;
                String strMATbName = null;
                // The UPDATE targets the attribute table name resolved by BaseClsOper. A null or
                // blank name means there is no table to write to, so the call returns false.
                strMATbName = BaseClsOper.bridadorGetMATableName(iVecCls, true);
                if (String.IsNullOrWhiteSpace(strMATbName))
                {
                    return false;
                }
                Field fld = iVecCls.Fields[sFldNo];
                // Char, MChar, MText, date and time fields are written as quoted literals with
                // each single quote doubled, so O'Neil becomes 'O''Neil'. A null value is written
                // as an empty quoted string.
                if ( fld.FieldType == FieldType.dtChar 
                    || fld.FieldType == FieldType.dtMChar
                    || fld.FieldType == FieldType.dtMText
                    || fld.FieldType == FieldType.dtDate
                    || fld.FieldType == FieldType.dtTime)
                {
                    iSql = String.Format("update {0} set {1} = '{2}'",strMATbName,strFldName,(strValue ?? "").Replace("'", "''"));
                }
                else
                {
                    // Every other field type must parse as an invariant-culture float: "12.5" and
                    // "1e3" pass, while "12,5" or "abc" return false. The original text, not the
                    // parsed double, is then placed unquoted in the statement.
                    double dNumValue;
                    if (!double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dNumValue))
                    {
                        return false;
                    }
                    // Neither statement has a WHERE clause, so every row of the attribute table
                    // receives the same value.
                    iSql = String.Format("update {0} set {1} = {2}",strMATbName,strFldName,strValue);
                }
                // The connection string comes from BaseClsOper for the same class. A failure to
                // open is logged and reported as false, and no command is created.
                connect = new System.Data.OleDb.OleDbConnection(connetStr);
                try
                {
                    connect.Open();
                }
                catch (Exception e)
                {
                    DebugTool.yDebugStr(e.ToString());
                    return false;
                }
                System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand(iSql, connect);
                comm.CommandType = System.Data.CommandType.Text;
                // On success the connection is closed and the method falls through to return true.
                // Any exception during execution also closes the connection but returns false.
                try
                {
                    comm.ExecuteNonQuery();
                    connect.Close();
                }
                catch
                {
                    connect.Close();
                    return false;
                }
            }
            else
            {
                return false;
            }
           
            return true;
        }
        /// <summary>
        /// Routes a local class by its ClsType to the annotation, object or simple-feature
        /// overload. Any other class type returns false.
        /// </summary>
        public static bool bridadorVecClsAttSetBat(IVectorCls iVecCls, String strFldName, String strValue)
        {
            if (iVecCls == null)
            {
                return false;
            }
            if(iVecCls.ClsType == XClsType.XACLS)
            {
                return bridadorAnnClsAttSetBat(iVecCls as AnnotationCls, strFldName, strValue);
            }
            if (iVecCls.ClsType == XClsType.XBCLS)
            {
                return bridadorObjClsAttSetBat(iVecCls as ObjectCls, strFldName, strValue);
            }
            if (iVecCls.ClsType == XClsType.XSFCLS)
            {
                return bridadorSfclsAttSetBat(iVecCls as SFeatureCls, strFldName, strValue);
            }
            return false;
        }
        /// <summary>
        /// Sets one field to strValue on every record of an object class by handing the class
        /// handle and field number to a native batch routine in BaseGisFun. True is returned once
        /// the field exists and the native call has returned.
        /// </summary>
        public static bool bridadorObjClsAttSetBat(ObjectCls objCls, String strFldName, String strValue)
        {
            Int16 iFldNo = -1;
            if(objCls == null || objCls.Count == 0)
            {
                return false;
            }
            // Field lookup fails for a name that is not in the attribute structure; that case is
            // logged and returns false before the native routine is called.
            iFldNo = (Int16)BaseFldOper.bridadorGetFieldNo(objCls, strFldName, false);
            if (iFldNo < 0)
            {
                DebugTool.yDebugStr(string.Format("属性结构中可能不存在{0}字段", strFldName));
                return false;
            }
            BaseGisFun.bridadorOClsAttSetBat(objCls.Handle, iFldNo, strValue);
            return true;
        }
        /// <summary>
        /// Same steps as the object-class overload, for an annotation class: null or empty returns
        /// false, a missing field is logged, and otherwise the native annotation batch routine
        /// runs.
        /// </summary>
        public static bool bridadorAnnClsAttSetBat(AnnotationCls annCls, String strFldName, String strValue)
        {
            Int16 iFldNo = -1;
            if (annCls == null || annCls.Count == 0)
            {
                return false;
            }
            iFldNo = (Int16)BaseFldOper.bridadorGetFieldNo(annCls, strFldName, false);
            if (iFldNo < 0)
            {
                DebugTool.yDebugStr(string.Format("属性结构中可能不存在{0}字段", strFldName));
                return false;
            }
            BaseGisFun.bridadorAnnClsAttSetBat(annCls.Handle, iFldNo, strValue);
            return true;
        }
        /// <summary>
        /// Same steps as the object-class overload, for a simple feature class, using the native
        /// simple-feature batch routine on the class handle.
        /// </summary>
        public static bool bridadorSfclsAttSetBat(SFeatureCls sfcl, String strFldName, String strValue)
        {
            Int16 iFldNo = -1;
            if (sfcl == null || sfcl.Count == 0)
            {
                return false;
            }
            iFldNo = (Int16)BaseFldOper.bridadorGetFieldNo(sfcl, strFldName, false);
            if (iFldNo < 0)
            {
                DebugTool.yDebugStr(string.Format("属性结构中可能不存在{0}字段", strFldName));
                return false;
            }
            BaseGisFun.bridadorSFClsAttSetBat(sfcl.Handle, iFldNo, strValue);
            return true;
        }
        /// <summary>
        /// Writes several fields on every record. For each record, FldNoArr[i] receives
        /// strValueArr[i], in array order. If the arrays differ in length, the method returns false
        /// before anything is selected or changed.
        /// </summary>
        private static bool bridadorSfclsAttSetBat(SFeatureCls sfcls, int[] FldNoArr, String[] strValueArr)
        {
            if(sfcls == null)
                return false;
            int iFldNumber = FldNoArr.Length;
            int iValueNumber = strValueArr.Length;
            if (iFldNumber != iValueNumber)
                return false;
            QueryDef selDef = null;
            RecordSet rs = null;
            selDef = new QueryDef();
            // No filter is set, so the forward-only cursor covers the whole class. The query
            // definition is disposed as soon as Select returns because the record set no longer
            // needs it.
            selDef.CursorType = SetCursorType.CUR_FORWONLY | SetCursorType.CUR_SELECTABLE;
            rs = sfcls.Select(selDef);
            selDef.Dispose();
            if (rs == null)
                return false;
            try
            {
                // All per-record updates run inside one batch opened without history, and EndBatch
                // closes it after the last record. The record set is detached and disposed only on
                // the successful path.
                sfcls.BeginBatch(BatchType.BtNoHistorys);
                rs.MoveFirst();
                while (!rs.IsEOF)
                {
                    Record rcdA = null;
                    // Uses the current record's attribute buffer, overwrites only the listed field
                    // numbers, and writes it back under the record's own ID. Fields not listed
                    // keep their stored values.
                    rcdA = rs.Att;
                    for (int i = 0; i < iFldNumber; i++)
                    {
                        int iFldNo =FldNoArr[i];
                        String strValue = strValueArr[i];
                        rcdA.set_FldVal(iFldNo, strValue);

                    }
                    sfcls.UpdateAtt(rs.CurrentID, rcdA);
                    rs.MoveNext();
                }
                sfcls.EndBatch();
                rs.Detach();
                rs.Dispose();
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
            }
            return true;
        }
        /// <summary>
        /// Same multi-field loop as the simple-feature overload, applied to an annotation class:
        /// equal-length arrays are required, and the writes run inside one history-free batch.
        /// </summary>
        private static bool bridadorAnnClsAttSetBat(AnnotationCls annCls, int[] FldNoArr, String[] strValueArr)
        {
            if(annCls == null)
                return false;
            int iFldNumber = FldNoArr.Length;
            int iValueNumber = strValueArr.Length;
            if (iFldNumber != iValueNumber)
                return false;
            QueryDef selDef = null;
            RecordSet rs = null;
            selDef = new QueryDef();
            selDef.CursorType = SetCursorType.CUR_FORWONLY | SetCursorType.CUR_SELECTABLE;
            rs = annCls.Select(selDef);
            selDef.Dispose();
            if (rs == null)
                return false;
            try
            {
                annCls.BeginBatch(BatchType.BtNoHistorys);
                rs.MoveFirst();
                while (!rs.IsEOF)
                {
                    Record rcdA = null;
                    rcdA = rs.Att;
                    for (int i = 0; i < iFldNumber; i++)
                    {
                        int iFldNo = FldNoArr[i];
                        String strValue = strValueArr[i];
                        rcdA.set_FldVal(iFldNo, strValue);

                    }
                    annCls.UpdateAtt(rs.CurrentID, rcdA);
                    rs.MoveNext();
                }
                annCls.EndBatch();
                rs.Detach();
                rs.Dispose();
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
            }
            return true;
        }
        /// <summary>
        /// Same multi-field loop as the simple-feature overload, applied to an object class, with
        /// the same array-length rule and batch bracketing.
        /// </summary>
        private static bool bridadorObjClsAttSetBat(ObjectCls objCls, int[] FldNoArr, String[] strValueArr)
        {
            if(objCls == null)
                return false;
            int iFldNumber = FldNoArr.Length;
            int iValueNumber = strValueArr.Length;
            if (iFldNumber != iValueNumber)
                return false;
            QueryDef selDef = null;
            RecordSet rs = null;
            selDef = new QueryDef();
            selDef.CursorType = SetCursorType.CUR_FORWONLY | SetCursorType.CUR_SELECTABLE;
            rs = objCls.Select(selDef);
            selDef.Dispose();
            if (rs == null)
                return false;
            try
            {
                objCls.BeginBatch(BatchType.BtNoHistorys);
                rs.MoveFirst();
                while (!rs.IsEOF)
                {
                    Record rcdA = null;
                    rcdA = rs.Att;
                    for (int i = 0; i < iFldNumber; i++)
                    {
                        int iFldNo = FldNoArr[i];
                        String strValue = strValueArr[i];
                        rcdA.set_FldVal(iFldNo, strValue);

                    }
                    objCls.UpdateAtt(rs.CurrentID, rcdA);
                    rs.MoveNext();
                }
                objCls.EndBatch();
                rs.Detach();
                rs.Dispose();
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
            }
            return true;
        }

        #region 矢量要素类属性批量赋值()
        /// <summary>
        /// 矢量要素类属性批量赋值()
        /// </summary>
        /// <param name="sfCls">待操作的矢量类</param>
        /// <param name="strFldName">待赋值的字段名称</param>
        /// <param name="strVal">待赋的值</param>
        /// <param name="strExp">过滤表达式</param>
        /// <returns>bool</returns>
        public static bool AttSetBat(IVectorCls sfCls, String strFldName, String strVal, String strExp = null)
        {
            if (sfCls == null)//initialize check
            {
                return false;
            }

            // A null or blank field name returns false before the field list is read.
            if (String.IsNullOrWhiteSpace(strFldName))//fldName check
            {
                return false;
            }
            Int16 iFldNo = -1;

            // The field index and the Field definition are both resolved by name. A name with no
            // matching Field returns false.
            Fields fs = sfCls.Fields;
            iFldNo = (Int16)fs.IndexOf(strFldName);
            Field fld = fs.GetItem(strFldName);//矢量要素类中字段结构

            if (fld == null)
            {
                return false;
            }

            // Values longer than the field's MskLength are cut to that many characters. For
            // example, a 40-character string written to a field with MskLength 32 keeps its first
            // 32 characters. A null value is passed on unchanged.
            if (strVal != null)
            {
                if (strVal.Length > fld.MskLength)
                {
                    strVal = strVal.Substring(0, fld.MskLength);
                }
            }

            RecordSet rs = null;
            QueryDef qd = new QueryDef();

            // The optional filter expression restricts which records are selected. The cursor is
            // opened as forward-only and updatable.
            qd.Filter = strExp;//写表达式
            qd.CursorType = SetCursorType.CUR_FORWONLY | SetCursorType.CUR_UPDATABLE;

            rs = sfCls.Select(qd);

            qd.Dispose();

            if (rs == null)
            {
                return false;
            }

            // The update buffer is bound to this single field number, so each AddRow supplies a
            // one-element value array matching that field.
            Int16[] f = new Int16[] { iFldNo };

            UpdateBuffer updbuf = sfCls.BatUpdateAtt(f);
            rs.MoveFirst();
            // Queues one row per selected record. Nothing is written until FlushBuff, whose result
            // becomes the method's return value.
            while (!rs.IsEOF)
            {
                object[] valobjs = new object[] { strVal };
                updbuf.AddRow(rs.CurrentID, valobjs);
                rs.MoveNext();
            }

            bool suc = updbuf.FlushBuff();
            rs.Detach();
            rs.Dispose();
            updbuf.Dispose();

            fld.Dispose();
            fs.Dispose();
            fld.Dispose();
            fs.Dispose();
            return suc;
        }
        #endregion

        #region 矢量要素类重算字段（多边形重算面积，线类重算长度）
        /// <summary>
        /// 矢量要素类重算字段（多边形重算面积，线类重算长度）
        /// </summary>
        /// <param name="sfcls">要素类类对象</param>
        /// <param name="rcdSet">要操作的记录的集合，为Null则计算整个类</param>
        /// <returns>重算值</returns>
        public static int bridadorClsRecalcDefault(SFeatureCls sfcls, RecordSet rcdSet)
        {
            // Returns how many records were visited; a null class gives 0.
            int res = 0;
            if (sfcls == null)
            {
                return res;
            }
            // With no record set supplied, the whole class is selected with an empty filter, so
            // every feature is recalculated.
            if (rcdSet == null)
            {
                QueryDef qd = new QueryDef();

                qd.CursorType = SetCursorType.CUR_FORWONLY | SetCursorType.CUR_SELECTABLE;
                qd.Filter = "";
                rcdSet = sfcls.Select(qd);
                qd.Dispose();
            }
            rcdSet.MoveFirst();
            while (!rcdSet.IsEOF)
            {
                // CalcGeomFeature recomputes the derived geometry attributes of the current
                // record. res counts records walked, so a set of 3 records returns 3.
                sfcls.CalcGeomFeature(rcdSet.CurrentID);
                rcdSet.MoveNext();
                res++;
            }

            return res;
        }

        /// <summary>
        /// 矢量要素类重算字段（多边形重算面积，线类重算长度）
        /// </summary>
        /// <param name="sfcls">要素类类对象</param>
        /// <param name="oIds">要操作的记录ID集合</param>
        /// <returns>重算值</returns>
        public static int bridadorClsRecalcDefault(SFeatureCls sfcls, List<long> oIds)
        {
            // A null class or list gives 0. Otherwise each ID in the list is recalculated,
            // duplicates included, and the list length is returned regardless of what
            // CalcGeomFeature reports.
            if (sfcls == null || oIds == null)
            {
                return 0;
            }
            foreach (var oId in oIds)
            {
                sfcls.CalcGeomFeature(oId);
            }
            return oIds.Count;
        }

        /// <summary>
        /// 矢量要素类重算字段（多边形重算面积，线类重算长度）
        /// </summary>
        /// <param name="sfcls">要素类类对象</param>
        /// <param name="realArea">是否带偏差改正，暂时不做处理</param>
        /// <returns></returns>
        public static bool bridadorClsRecalcDefault(SFeatureCls sfcls, bool realArea = false)
        {
            if (sfcls == null)
            {
                return false;
            }

            #region  要素类的字段结构检查（多边形面积，周长，线长度）
            //取字段结构
            Fields fields = sfcls.Fields;

            // A polygon class gains mpArea and mpPerimeter if they are missing, and a line class
            // gains mpLength; each is a double field of length 16 with 5 decimals. Offsets are
            // then recalculated and the list is assigned back to the class. Other geometry types
            // leave the structure as it is.
            switch (sfcls.GeomType)
            {
                case MapGIS.GeoObjects.GeomType.geoPolygon://区域图层
                    //判断字段集合中是否包含多边形面积属性
                    Field fldArea = fields.GetItem("mpArea");
                    if (fldArea == null)
                    {
                        fldArea = new Field();
                        fldArea.FieldName = "mpArea";
                        fldArea.FieldType = FieldType.dtDouble;
                        fldArea.Editable = 1;
                        fldArea.FieldLength = 16;
                        fldArea.PointLength = 5;
                        fldArea.MskLength = 32;
                        fields.AppendField(fldArea);
                    }
                    fldArea.Dispose();

                    //判断字段集合中是否包含多边形周长属性
                    Field fldPerimeter = sfcls.Fields.GetItem("mpPerimeter");
                    if (fldPerimeter == null)
                    {
                        fldPerimeter = new Field();
                        fldPerimeter.FieldName = "mpPerimeter";
                        fldPerimeter.FieldType = FieldType.dtDouble;
                        fldPerimeter.Editable = 1;
                        fldPerimeter.FieldLength = 16;
                        fldPerimeter.PointLength = 5;
                        fldPerimeter.MskLength = 32;
                        fields.AppendField(fldPerimeter);
                    }
                    fldPerimeter.Dispose();

                    //更新字段结构偏移量
                    fields.CalLengthOffset();

                    //更新矢量要素类中字段结构
                    sfcls.Fields = fields;
                    break;

                case MapGIS.GeoObjects.GeomType.geoPolyline://线图层
                    //判断字段集合中是否包含线长度属性
                    Field fldLength = sfcls.Fields.GetItem("mpLength");
                    if (fldLength == null)
                    {
                        fldLength = new Field();
                        fldLength.FieldName = "mpLength";

                        fldLength.FieldType = FieldType.dtDouble;
                        fldLength.Editable = 1;
                        fldLength.FieldLength = 16;
                        fldLength.PointLength = 5;
                        fldLength.MskLength = 32;

                        fields.AppendField(fldLength);
                    }
                    fldLength.Dispose();

                    //更新字段结构偏移量
                    fields.CalLengthOffset();

                    //更新矢量要素类中字段结构
                    sfcls.Fields = fields;
                    break;
            }

            fields.Dispose();
            #endregion
            bool suc = false;
            int iFldAreaNo = 0;
            int iFldLengthNo = 0;
            // Field numbers are read again after the structure change so that newly appended
            // fields are found. A polygon class has no mpLength, so the length slot falls back to
            // mpPerimeter.
            iFldAreaNo = BaseFldOper.bridadorGetFieldNo(sfcls, "mpArea", false);

            iFldLengthNo = BaseFldOper.bridadorGetFieldNo(sfcls, "mpLength", false);
            if (iFldLengthNo < 0)
            {
                iFldLengthNo = BaseFldOper.bridadorGetFieldNo(sfcls, "mpPerimeter", false);
            }

            // The area is written first and then the length. When both run, only the LengthToField
            // result is returned; for example, a polygon whose area write fails but whose
            // perimeter write succeeds returns true.
            if (iFldAreaNo >= 0)
            {
                suc = sfcls.AreaToField(realArea, iFldAreaNo);
            }

            if (iFldLengthNo >= 0)
            {
                suc = sfcls.LengthToField(realArea, iFldLengthNo);
            }
            return suc;
        }
        /// <summary>
        /// Like bridadorClsRecalcDefault, but existing mpArea, mpPerimeter and mpLength definitions
        /// are replaced with the MapGISDefaultValues versions. It also adds mpLayer for polygon,
        /// line and point classes and applies the list through UpdateFields.
        /// </summary>
        public static bool bridadorClsRecalcDefaultEx(SFeatureCls sfcls, bool realArea = false)
        {
            if (sfcls == null)
            {
                return false;
            }

            #region  要素类的字段结构检查（多边形面积，周长，线长度）
            //取字段结构
            Fields fields = sfcls.Fields;

            switch (sfcls.GeomType)
            {
                case MapGIS.GeoObjects.GeomType.geoPolygon://区域图层
                    //判断字段集合中是否包含多边形面积属性
                    Field fldArea = fields.GetItem("mpArea");
                    if (fldArea == null)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldArea);
                    }
                    else
                    {
                        // An existing field is overwritten by name with the default definition, so
                        // a customised width or precision on that field is reset.
                        fields.SetItem("mpArea", MapGISDefaultValues.DefaultFieldArea);
                    }

                    //判断字段集合中是否包含多边形周长属性
                    Field fldPerimeter = fields.GetItem("mpPerimeter");
                    if (fldPerimeter == null)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldPerimeter);
                    }
                    else
                    {
                        fields.SetItem("mpPerimeter", MapGISDefaultValues.DefaultFieldPerimeter);
                    }

                    //判断字段集合中是否包含图层名属性
                    Field fldLayer = fields.GetItem("mpLayer");
                    if (fldLayer == null)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldLayer);
                    }
                    else
                    {
                        fields.SetItem("mpLayer", MapGISDefaultValues.DefaultFieldLayer);
                    }

                    //更新字段结构偏移量
                    fields.CalLengthOffset();

                    //更新矢量要素类中字段结构
                    sfcls.UpdateFields(fields);
                    break;

                case MapGIS.GeoObjects.GeomType.geoPolyline://线图层
                    //判断字段集合中是否包含线长度属性
                    Field fldLength = fields.GetItem("mpLength");
                    if (fldLength == null)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldLength);
                    }
                    else
                    {
                        fields.SetItem("mpLength", MapGISDefaultValues.DefaultFieldLength);
                    }

                    //判断字段集合中是否包含图层名属性
                    Field fldLayer1 = fields.GetItem("mpLayer");
                    if (fldLayer1 == null)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldLayer);
                    }
                    else
                    {
                        fields.SetItem("mpLayer", MapGISDefaultValues.DefaultFieldLayer);
                    }

                    //更新字段结构偏移量
                    fields.CalLengthOffset();

                    //更新矢量要素类中字段结构
                    sfcls.UpdateFields(fields);
                    break;

                // A point class only gets mpLayer. Unless it already has area or length fields, no
                // write runs below and the method returns false.
                case MapGIS.GeoObjects.GeomType.geoPoint:
                    //判断字段集合中是否包含图层名属性
                    Field fldLayer2 = fields.GetItem("mpLayer");
                    if (fldLayer2 == null)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldLayer);
                    }
                    else
                    {
                        fields.SetItem("mpLayer", MapGISDefaultValues.DefaultFieldLayer);
                    }

                    //更新字段结构偏移量
                    fields.CalLengthOffset();

                    //更新矢量要素类中字段结构
                    sfcls.UpdateFields(fields);
                    break;
            }

            fields.Dispose();
            #endregion
            bool suc = false;
            int iFldAreaNo = 0;
            int iFldLengthNo = 0;
            // Uses the same lookup order and return rule as bridadorClsRecalcDefault: mpArea, then
            // mpLength falling back to mpPerimeter, with the last write deciding the result.
            iFldAreaNo = BaseFldOper.bridadorGetFieldNo(sfcls, "mpArea", false);

            iFldLengthNo = BaseFldOper.bridadorGetFieldNo(sfcls, "mpLength", false);
            if (iFldLengthNo < 0)
            {
                iFldLengthNo = BaseFldOper.bridadorGetFieldNo(sfcls, "mpPerimeter", false);
            }

            if (iFldAreaNo >= 0)
            {
                suc = sfcls.AreaToField(realArea, iFldAreaNo);
            }

            if (iFldLengthNo >= 0)
            {
                suc = sfcls.LengthToField(realArea, iFldLengthNo);
            }
            return suc;
        }
        /// <summary>
        /// 矢量要素类重算字段（多边形重算面积，线类重算长度）
        /// </summary>
        /// <param name="strURL">图层URL</param>
        /// <param name="realArea">面积或长度（是否带偏差改正，暂时不做处理）</param>
        /// <returns></returns>
        public static bool bridadorClsRecalcDefaultByURL(string strURL, bool realArea = false)
        {
            // Opens its own simple feature class from strURL, maintains the default fields as
            // bridadorClsRecalcDefaultEx does, writes area and length, and closes the class. A
            // null or empty URL returns false.
            if (string.IsNullOrEmpty(strURL))
            {
                return false;
            }
            // Only URLs containing the /sfcls/ segment are accepted. Any other URL is logged as an
            // unsupported class kind and returns false.
            if (!strURL.Contains("/sfcls/"))
            {
                DebugTool.yDebugStr("不支持非简单要素类的默认属性维护");
                return false;
            }
            var sfClsTemp = new SFeatureCls();
            if (!sfClsTemp.Open(strURL))
            {
                return false;
            }
            // A class that fails to open, has no records, or has no field list returns false
            // before any structure change.
            if (!(sfClsTemp.Count > 0))
            {
                return false;
            }
            #region  要素类的字段结构检查（多边形面积，周长，线长度）
            //取字段结构
            Fields fields = sfClsTemp.Fields;
            if (fields == null)
            {
                return false;
            }

            switch (sfClsTemp.GeomType)
            {
                case MapGIS.GeoObjects.GeomType.geoPolygon://区域图层
                    //判断字段集合中是否包含多边形面积属性
                    int iFldAreaNo1 = fields.IndexOf("mpArea");
                    if (iFldAreaNo1 < 0)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldArea);
                    }
                    else
                    {
                        fields.SetItem("mpArea", MapGISDefaultValues.DefaultFieldArea);
                    }

                    //判断字段集合中是否包含多边形周长属性
                    int iFldPerimeter1 = fields.IndexOf("mpPerimeter");
                    if (iFldPerimeter1 < 0)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldPerimeter);
                    }
                    else
                    {
                        fields.SetItem("mpPerimeter", MapGISDefaultValues.DefaultFieldPerimeter);
                    }

                    //判断字段集合中是否包含图层名属性
                    int iFldLayerNo = fields.IndexOf("mpLayer");
                    if (iFldLayerNo < 0)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldLayer);
                    }
                    else
                    {
                        fields.SetItem("mpLayer", MapGISDefaultValues.DefaultFieldLayer);
                    }

                    //更新字段结构偏移量
                    fields.CalLengthOffset();

                    //更新矢量要素类中字段结构
                    sfClsTemp.UpdateFields(fields);
                    break;

                case MapGIS.GeoObjects.GeomType.geoPolyline://线图层
                    //判断字段集合中是否包含线长度属性
                    int iFldLengthNo3 = fields.IndexOf("mpLength");
                    if (iFldLengthNo3 < 0)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldLength);
                    }
                    else
                    {
                        fields.SetItem("mpLength", MapGISDefaultValues.DefaultFieldLength);
                    }

                    //判断字段集合中是否包含图层名属性
                    int iFldLayerNo1 = fields.IndexOf("mpLayer");
                    if (iFldLayerNo1 < 0)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldLayer);
                    }
                    else
                    {
                        fields.SetItem("mpLayer", MapGISDefaultValues.DefaultFieldLayer);
                    }

                    //更新字段结构偏移量
                    fields.CalLengthOffset();

                    //更新矢量要素类中字段结构
                    sfClsTemp.UpdateFields(fields);
                    break;
                case MapGIS.GeoObjects.GeomType.geoPoint:
                    //判断字段集合中是否包含图层名属性
                    int iFldLayerNo2 = fields.IndexOf("mpLayer");
                    if (iFldLayerNo2 < 0)
                    {
                        fields.AppendField(MapGISDefaultValues.DefaultFieldLayer);
                    }
                    else
                    {
                        fields.SetItem("mpLayer", MapGISDefaultValues.DefaultFieldLayer);
                    }

                    //更新字段结构偏移量
                    fields.CalLengthOffset();

                    //更新矢量要素类中字段结构
                    sfClsTemp.UpdateFields(fields);
                    break;
            }

            fields.Dispose();
            #endregion
            bool suc = false;
            int iFldAreaNo = 0;
            int iFldLengthNo = 0;
            iFldAreaNo = BaseFldOper.bridadorGetFieldNo(sfClsTemp, "mpArea", false);

            iFldLengthNo = BaseFldOper.bridadorGetFieldNo(sfClsTemp, "mpLength", false);
            if (iFldLengthNo < 0)
            {
                iFldLengthNo = BaseFldOper.bridadorGetFieldNo(sfClsTemp, "mpPerimeter", false);
            }

            if (iFldAreaNo >= 0)
            {
                suc = sfClsTemp.AreaToField(realArea, iFldAreaNo);
            }

            if (iFldLengthNo >= 0)
            {
                suc = sfClsTemp.LengthToField(realArea, iFldLengthNo);
            }
            // The class opened by this method is closed after the writes. suc reflects the last
            // write that ran.
            sfClsTemp.Close();
            return suc;
        }
        #endregion

        #region 椭球面积计算函数
        /// <summary>
        /// [功能]：根据所给的多边形对象，所在区域的中央子午线，椭球类型，计算椭球面积
        /// </summary>
        /// <param name="poly">多边形对象</param>
        /// <param name="dCenterL">中央子午线</param>
        /// <param name="ellipseType">椭球类型，如80年椭球等</param>
        /// <returns></returns>
        public static double bridadorAreaCalcRealArea(GeoPolygon poly, double dCenterL, EllipseType ellipseType)
        {
            // Flattens the polygon's 3D rings to 2D through BaseGeometryOper. A failed conversion
            // returns -1 instead of an area.
            Dots3D[] dots3D = poly.Dots;
            Dots[] dotsarr = null;
            if (!BaseGeometryOper.Convert3DTo2D(dots3D, ref dotsarr))
            {
                return -1;
            }
            return bridadorAreaCalcRealArea(dotsarr, dCenterL, ellipseType);
        }
        /// <summary>
        /// [功能]：根据所给的多边形对象，所在区域的中央子午线，椭球类型，计算椭球面积
        /// </summary>
        /// <param name="lstDots">多边形节点</param>
        /// <param name="dCenterL">中央子午线</param>
        /// <param name="ellipseType">椭球类型，如80年椭球等</param>
        /// <returns></returns>
        public static double bridadorAreaCalcRealArea(Dots[] lstDots, double dCenterL, EllipseType ellipseType)
        {
            // The first ring is taken as the outer boundary and each later ring as a hole. For
            // example, an outer area of 100 with holes of 10 and 5 gives 85. A null array returns
            // -1.
            if (lstDots == null)
            {
                return -1;
            }
            Dots dotsOuter = lstDots[0];
            int iRingNo = 0;
            double dArea = 0;
            dArea = bridadorAreaCalcRealArea(dotsOuter, dCenterL, ellipseType);
            for (iRingNo = 1; iRingNo < lstDots.Length; iRingNo++)
            {
                dArea -= bridadorAreaCalcRealArea(lstDots[iRingNo], dCenterL, ellipseType);
            }
            return dArea;
        }

        /// <summary>
        /// [功能]：根据所给的多边形对象，所在区域的中央子午线，椭球类型，计算椭球面积
        /// </summary>
        /// <param name="dots">多边形节点</param>
        /// <param name="dCenterL">中央子午线</param>
        /// <param name="ellipseType">椭球类型，如80年椭球等</param>
        /// <returns></returns>
        public static double bridadorAreaCalcRealArea(Dots dots, double dCenterL, EllipseType ellipseType)
        {
            // A null ring contributes 0. Otherwise the ring, its point count, the central meridian
            // and the ellipsoid type go to the native ellipsoid area routine in BaseGisFun.
            if (dots == null)
            {
                return 0;
            }
            int iDotCount = dots.Count;
            //计算椭球面积
            return BaseGisFun.bridadorAreaCalcEllipseArea(dots, (long)iDotCount, dCenterL, ellipseType);
        }

        //根据区实体对象生成注记对象
        public static int GenerateAnnClsByRegSF(string strAnnLyrName,AnnotationCls annCls,SFeatureCls sfClsReg,long lOIDReg)
        { 
            // Returns the number of annotations appended. It returns 0 for a null name, class or
            // layer, an object ID below 1, a geometry that is missing or not a polygon, or no
            // label point.
            if((strAnnLyrName==null)||(annCls==null)||(sfClsReg==null)||lOIDReg<1)
                return 0;
            Record rcdSF = null;
            IGeometry geo = null;
            GeomInfo geomSF = null;
            sfClsReg.Get(lOIDReg, out geo, out rcdSF, out geomSF);
            if (geo == null)
                return 0;
            var geoPoly = geo as GeoPolygon;
            if (geoPoly==null)
                return 0;
            // The polygon's computed label point anchors all generated text.
            var pntLabel = geoPoly.CaculateLabel();
            if (pntLabel == null)
                return 0;

            int iResult = 0;
            
            // The text format is chosen by annotation layer name and names four fields. Their
            // values from the polygon's record become the name and three code strings, and a null
            // value leaves an empty string.
            var fmt = AnnStyleCfgManager.GetTextFormatByLyrName(strAnnLyrName);
            var annUsr = new TextAnno();
            if (annUsr != null)
            {
                int iStyleNo = 0;
                string strName = "";
                string strCode1 = "";
                string strCode2 = "";
                string strCode3 = "";

                object objVal = rcdSF.get_FldVal(fmt.StrFldA);
                if (objVal != null)
                {
                    strName = objVal.ToString();
                }
                objVal = rcdSF.get_FldVal(fmt.StrFldB);
                if (objVal != null)
                {
                    strCode1 = objVal.ToString();
                }
                objVal = rcdSF.get_FldVal(fmt.StrFldC);
                if (objVal != null)
                {
                    strCode2 = objVal.ToString();
                }
                objVal = rcdSF.get_FldVal(fmt.StrFldD);
                if (objVal != null)
                {
                    strCode3 = objVal.ToString();
                }
                // GeneratetextAnn may return several annotations. An empty or null list returns 0;
                // otherwise each annotation is appended without info or attributes and counted.
                var LstAnn = fmt.GeneratetextAnn(pntLabel, strName, strCode1, strCode2, strCode3);
                if (LstAnn == null || LstAnn.Count == 0)
                    return 0;
                foreach (var anno in LstAnn)
                {
                    annCls.Append(anno, null, null);
                    iResult++;
                }
            }

            return iResult;
        }
        #endregion
    }
}
