/*
 * Bridges object IDs, record sets and attribute tables, and creates or copies vector classes
 * (simple feature, annotation and object classes) in a geodatabase. The query helpers pass a
 * filter expression to vcls.Select, then either collect the IDs or return the record set itself.
 * The creation overloads follow one pattern. They resolve a spatial reference in the target
 * database, then check whether a class of that name already exists. Depending on bOverlay, they
 * clear it, remove it or give up, and then create the class. The URL overloads open their own
 * database, close it before returning, and reopen the created class by URL. The save-as overloads
 * all reach the record-set version, which creates the target, optionally builds a temporary class
 * from a selection, and copies with DataConvert.
 */
using System;
using System.Collections.Generic;
using Bridador.BaseOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.SpatialRef;
using System.Data;
using MapGIS.GeoDataBase.Convert;

namespace Bridador.BaseGisOper
{
    public static partial class BaseClsOper
    {
        #region 矢量要素类、RecordSet避免重复代码操作
        /// <summary>
        /// 用ID集 创建结果集
        /// </summary>
        /// <param name="vcls"></param>
        /// <param name="oIds"></param>
        /// <returns></returns>
        static public RecordSet bridadorRcdsGetFromOids(IVectorCls vcls, List<long> oIds)
        {
            // A null class, a null list or an empty list gives null, not an empty record set, so
            // callers must check the result before use.
            if (vcls == null || oIds == null || !(oIds.Count > 0))
            {
                return null;
            }

            RecordSet rcdSet = new RecordSet(vcls);
            ObjectIDs oRcdSetIds = new ObjectIDs();
            // Each long is wrapped in an ObjectID through Int64Val and appended in list order. For
            // example, the list {5, 9} produces a two-entry ID set holding 5 then 9.
            foreach (long oid in oIds)
            {
                ObjectID id = new ObjectID();
                id.Int64Val = oid;
                oRcdSetIds.Append(id);
                id.Dispose();
            }
            // AddSet loads the whole ID set into the record set in one call. The IDs are taken
            // against the vcls passed to the RecordSet constructor, so they must be object IDs of
            // that class.
            rcdSet.AddSet(oRcdSetIds);

            //设置移到首行
            rcdSet.MoveFirst();

            // Only the temporary ID container is disposed here. The returned record set belongs to
            // the caller, as in the ID-list save-as overload, which disposes it after exporting.
            oRcdSetIds.Dispose();
            return rcdSet;
        }
        /// <summary>
        /// 获得结果集里要素的ID
        /// </summary>
        /// <param name="rcdSet"></param>
        /// <returns></returns>
        static public List<Int64> bridadorRcdsGetOids(RecordSet rcdSet)
        {
            // A null record set gives null. A record set with no rows gives an empty list, so the
            // two cases can be told apart.
            if (rcdSet == null)
            {
                return null;
            }

            List<Int64> oIds = new List<long>();
            // Rewinding first means every row is collected wherever the cursor was left. On return
            // the cursor sits at EOF, so a caller that keeps using the set must move it again.
            rcdSet.MoveFirst();
            while (!rcdSet.IsEOF)
            {
                // IDs are taken in cursor order. For example, rows with IDs 3 and 7 give the list
                // [3, 7].
                oIds.Add(rcdSet.CurrentID);
                rcdSet.MoveNext();
            }
            return oIds;
        }

        /// <summary>
        /// 要素取属性内容
        /// </summary>
        /// <param name="rcd"></param>
        /// <param name="bAlais">true:取别名字段;false;取字段名</param>
        /// <returns></returns>
        static public DataTable bridadorRcdGetDataTable(Record rcd, bool bAlais = false)
        {
            // Null is returned when there is no record or the record has no field collection. A
            // record with zero fields yields a table with both columns and no rows.
            if (rcd == null || rcd.Fields == null)
            {
                return null;
            }
            // The table has two columns, the field label and the field value, with one row per
            // field in field-index order.
            DataTable rcdAttTab = new DataTable();
            rcdAttTab.Columns.Add("字段名称");
            rcdAttTab.Columns.Add("字段值");

            Fields fieldsName = rcd.Fields;
            if (rcd != null)
            {
                // In alias mode the label column gets the field's alias when one is usable.
                // Otherwise both branches fill the table the same way.
                if (bAlais)
                {
                    int nNameLen = fieldsName.Count;
                    for (int iFd = 0; iFd < nNameLen; iFd++)
                    {
                        DataRow dr = rcdAttTab.NewRow();
                        Field field = fieldsName.GetItem(iFd);
                        ExtField extField = field.GetExtField();

                        // A null ExtField, or an alias that is null, empty or whitespace, falls
                        // back to the real field name. For example, field AREA with alias "  " is
                        // written as AREA.
                        if (extField != null && !String.IsNullOrWhiteSpace(extField.Alias))
                        {
                            dr[0] = extField.Alias;                            
                        }
                        else
                        {
                            dr[0] = field.FieldName;
                        }

                        // The value is read by the same index iFd used for GetItem, so each label
                        // and value stay on one row.
                        dr[1] = rcd.get_FldVal(iFd);

                        rcdAttTab.Rows.Add(dr);
                    }
                }
                else
                {
                    int nNameLen = fieldsName.Count;
                    for (int iFd = 0; iFd < nNameLen; iFd++)
                    {
                        DataRow dr = rcdAttTab.NewRow();
                        Field field = fieldsName.GetItem(iFd);
                        dr[0] = field.FieldName;
                        dr[1] = rcd.get_FldVal(iFd);
                        rcdAttTab.Rows.Add(dr);
                    }
                }
            }

            return rcdAttTab;
        }

        /// <summary>
        /// 要素取属性内容
        /// </summary>
        /// <param name="rcd">要素</param>
        /// <param name="bAlais">true:取别名字段;false;取字段名</param>
        /// <param name="dt">输出的datatable</param>
        /// <returns></returns>
        static public bool bridadorRcdGetDataTable(Record rcd, bool bAlais, ref DataTable dt)
        {
            // Unlike the other overload, this one appends to a caller-supplied table. It returns
            // false, adding no rows, when the record, its fields or the table is null, or when
            // either named column is missing.
            if (rcd == null || rcd.Fields == null || dt == null)
            {
                return false;
            }
            if (!dt.Columns.Contains("字段名称"))
            {
                return false;
            }
            if (!dt.Columns.Contains("字段值"))
            {
                return false;
            }         

            Fields fieldsName = rcd.Fields;
            if (rcd != null)
            {
                if (bAlais)
                {
                    int nNameLen = fieldsName.Count;
                    for (int iFd = 0; iFd < nNameLen; iFd++)
                    {
                        // Cells are written by position 0 and 1, not by name. The two checked
                        // columns are therefore expected to be the table's first two columns.
                        DataRow dr = dt.NewRow();
                        Field field = fieldsName.GetItem(iFd);
                        ExtField extField = field.GetExtField();
                        if (extField != null && !String.IsNullOrWhiteSpace(extField.Alias))
                        {
                            dr[0] = extField.Alias;
                        }
                        else
                        {
                            dr[0] = field.FieldName;
                        }

                        dr[1] = rcd.get_FldVal(iFd);
                        dt.Rows.Add(dr);
                        // Each Field taken from the collection is disposed once its row has been
                        // added. The record's Fields collection itself is not disposed here.
                        field.Dispose();
                    }
                }
                else
                {
                    int nNameLen = fieldsName.Count;
                    for (int iFd = 0; iFd < nNameLen; iFd++)
                    {                        
                        DataRow dr = dt.NewRow();
                        Field field = fieldsName.GetItem(iFd);
                        dr[0] = field.FieldName;
                        dr[1] = rcd.get_FldVal(iFd);
                        dt.Rows.Add(dr);
                        field.Dispose();
                    }
                }
                // True means every field was appended. Rows already in dt are kept, so calling
                // this twice on the same table lists every field twice.
                return true;
            }
            else
                return false;


        }
        /// <summary>
        /// 根据表达式查询要素,返回ID集
        /// </summary>
        /// <param name="vcls"></param>
        /// <param name="strExp"></param>
        /// <returns></returns>
        static public List<long> bridadorGetOidsByExp(MapGIS.GeoDataBase.IVectorCls vcls, string strExp)
        {
            // A null class gives null. A null or empty expression leaves QueryDef.Filter
            // untouched, so Select runs without a filter supplied by this method.
            if (vcls == null)
            {
                return null;
            }
            List<Int64> oIds1 = null;

            QueryDef queryDef1 = new QueryDef();
            // A forward-only, read-only cursor is enough here because the IDs are read in one pass
            // and the record set is released straight afterwards.
            queryDef1.CursorType = (SetCursorType.Forward | SetCursorType.ReadOnly);
            if (!string.IsNullOrEmpty(strExp))
            {
                queryDef1.Filter = strExp;
            }
            //查询
            RecordSet oRCDSet1 = null;
            // An exception from Select is logged with a timestamp and turned into a null result,
            // so callers see null both for a bad expression and for a null class.
            try
            {
                oRCDSet1 = vcls.Select(queryDef1);
            }
            catch (System.SystemException ee)
            {
                DebugTool.yDebugStrTime(string.Format("{0}", ee.Message));
                return null;
            }
            if (oRCDSet1 != null)
            {
                // The IDs are copied into a plain list before the record set is detached and
                // disposed, so only the list leaves this method.
                oIds1 = bridadorRcdsGetOids(oRCDSet1);
                oRCDSet1.Detach();
                oRCDSet1.Dispose();
            }
            if (queryDef1 != null)
            {
                queryDef1.Dispose();
            }

            // The result is null if Select returned null. Otherwise it is a list that may be empty
            // when nothing matched.
            return oIds1;
        }   
        /// <summary>
        /// 根据表达式查询要素,返回结果集
        /// </summary>
        /// <param name="vcls"></param>
        /// <param name="strExp"></param>
        /// <returns></returns>
        static public RecordSet bridadorGetRecordSetByExp(MapGIS.GeoDataBase.IVectorCls vcls, string strExp)
        {
            // A null class gives null. The expression rules are the same as in
            // bridadorGetOidsByExp.
            if (vcls == null)
            {
                return null;
            }
            QueryDef queryDef = new QueryDef();
            if (!string.IsNullOrEmpty(strExp))
            {
                queryDef.Filter = strExp;
            }
            // The record set is handed back to the caller rather than read here. It uses the
            // PreSearch cursor type, not the forward read-only one used when only IDs are needed.
            queryDef.CursorType = SetCursorType.PreSearch;
            RecordSet oRCDSet = null;
            try
            {
                oRCDSet = vcls.Select(queryDef);
            }
            catch (System.SystemException ee)
            {
                DebugTool.yDebugStrTime(string.Format("{0}", ee.Message));
                return null;
            } 
            // Only the query definition is released. The returned record set is owned by the
            // caller. On an exception null is returned before this line runs.
            queryDef.Dispose();
            return oRCDSet;
        }

        /// <summary>
        /// 按定义创建新建矢量要素类
        /// </summary>
        /// <param name="strClsName"></param>
        /// <param name="db"></param>
        /// <param name="type"></param>
        /// <param name="sfData"></param>
        /// <param name="nDsId"></param>
        /// <returns>新建类ID</returns>
        static public int bridadorNewCls(string strClsName, MapGIS.GeoDataBase.DataBase db, GeomType type, MapGIS.GeoObjects.SpatialRef.SRefData sfData, int nDsId,
            out IVectorCls vcls, bool bOverlay = true)
        {
            // Returns the new or reused class ID (greater than 0) and sets vcls. On any failure it
            // returns 0 with vcls left null. An empty name, a null database or an unknown geometry
            // type is rejected at once.
            vcls = null;
            if (string.IsNullOrWhiteSpace(strClsName) == true || db == null || type == GeomType.eGTUnknown)
            {
                return 0;
            }
            // The field layout comes from BaseFldOper for the given geometry type, and a null
            // layout stops creation.
            MapGIS.GeoObjects.Att.Fields flds = BaseFldOper.bridadorNewClsFields(type);
            if (flds == null)
            {
                return 0;
            }

            //新建空间参考系
            int iSrId = 0;
            // The spatial reference is reused by SRS name when the target database already has it,
            // and appended otherwise. For example, a name already stored as ID 3 gives 3. A name
            // not found (GetID ≤ 0) gives the ID returned by Append. A null sfData leaves the ID
            // at 0.
            if (sfData != null)
            {
                iSrId = db.SpatialRefMng.GetID(sfData.SRSName);
                if (iSrId <= 0)
                {
                    iSrId = db.SpatialRefMng.Append(sfData);
                }
            }

            int iClsId = 0;

            // Point, line and region go to a simple feature class, and annotation goes to an
            // annotation class. Any other geometry falls through to the final return 0.
            if (type == GeomType.eGTPoint || type == GeomType.eGTLine || type == GeomType.eGTRegion)
            {

                iClsId = db.XClsIsExist(XClsType.EXT_SFEATURE_CLASS, strClsName);

                if (iClsId > 0)
                {
                    // With overlay, an existing feature class is kept, not dropped. It is opened
                    // by ID, cleared, given the new fields and spatial reference, and its old ID
                    // is returned. If Open fails, control falls through to Create with the same
                    // name. Without overlay, an existing name returns 0.
                    if (bOverlay)
                    {
                        SFeatureCls featurecls1 = new SFeatureCls(db);
                        if (featurecls1.Open(iClsId, 0))
                        {
                            featurecls1.Clear();
                            featurecls1.Fields = flds;
                            featurecls1.SrID = iSrId;
                            vcls = featurecls1;
                            return iClsId;
                        }
                    }
                    else
                    {
                        return 0;
                    }

                }

                SFeatureCls featCls = new SFeatureCls(db);
                // Create places the class in dataset nDsId. A positive result is the new class ID.
                iClsId = featCls.Create(strClsName, type, nDsId, iSrId, flds);
                if (iClsId > 0)
                {
                    vcls = featCls;
                    return iClsId;
                }
            }
            else if (type == GeomType.eGTAnno)
            {
                //注记类
                iClsId = db.XClsIsExist(XClsType.EXT_ANNOTATION_CLASS, strClsName);

                if (iClsId > 0)
                {
                    // Existing annotation classes are handled differently from feature classes:
                    // overlay removes the class by name and creates it again, and a failed removal
                    // returns 0.
                    if (bOverlay)
                    {
                        if (!AnnotationCls.Remove(db, strClsName))
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }

                AnnotationCls annoCls = new AnnotationCls(db);
                // Annotation classes are always created as text annotation (ANNO_TEXT).
                iClsId = annoCls.Create(strClsName, AnnType.ANNO_TEXT, nDsId, iSrId, flds);
                if (iClsId > 0)
                {
                    vcls = annoCls;
                    return iClsId;
                }

            }

            // This is reached only when no class was returned, that is, when Create failed or the
            // geometry type is unsupported.
            flds.Dispose();
            return 0;

        }
        /// <summary>
        /// （重载）按模板创建新建矢量要素类
        /// </summary>
        /// <param name="vclsTemplate"></param>
        /// <param name="strClsName"></param>
        /// <param name="db"></param>
        /// <param name="nDsId"></param>
        /// <returns></returns>
        static public int bridadorNewCls(IVectorCls vclsTemplate, string strClsName, MapGIS.GeoDataBase.DataBase db, int nDsId, out IVectorCls vcls, bool bOverlay = true)
        {
            // Same contract as the geometry-type overload, but the class kind, geometry and fields
            // are all taken from the template. A null template, empty name or null database
            // returns 0.
            vcls = null;
            if (string.IsNullOrWhiteSpace(strClsName) == true || db == null || vclsTemplate == null)
            {
                return 0;
            }
            //新建空间参考系
            int iSrId = 0;
            // The template's spatial reference is read from the template's own database by SrID
            // and then matched by SRS name in the target database, or appended there when missing.
            // A template with SrID 0 leaves the ID at 0.
            if (vclsTemplate.SrID > 0)
            {
                SRefData sfData1 = vclsTemplate.GDataBase.SpatialRefMng.Get(vclsTemplate.SrID);
                if (sfData1 != null)
                {
                    iSrId = db.SpatialRefMng.GetID(sfData1.SRSName);
                    if (iSrId <= 0)
                    {
                        iSrId = db.SpatialRefMng.Append(sfData1);
                    }
                }
            }

            int iClsId = 0;
            GeomType type1 = GeomType.eGTUnknown;
            XClsType CType = vclsTemplate.ClsType;

            // The class kind comes from the template's ClsType, so this overload also handles
            // object classes, which the geometry-type overload cannot create.
            switch (CType)
            {
                case XClsType.EXT_ANNOTATION_CLASS:
                    iClsId = db.XClsIsExist(XClsType.EXT_ANNOTATION_CLASS, strClsName);

                    if (iClsId > 0)
                    {
                        if (bOverlay)
                        {
                            if (!AnnotationCls.Remove(db, strClsName))
                            {
                                return 0;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    AnnotationCls annoCls = new AnnotationCls(db);
                    iClsId = annoCls.Create(strClsName, AnnType.ANNO_TEXT, nDsId, iSrId, vclsTemplate.Fields);
                    if (iClsId > 0)
                    {
                        vcls = annoCls;
                        return iClsId;
                    }
                    break;
                case XClsType.EXT_SFEATURE_CLASS:
                    // The template is cast by its ClsType, so a feature-class type is assumed to
                    // be an SFeatureCls at runtime. Geometries other than point, line and region
                    // break out and end in 0.
                    type1 = (vclsTemplate as MapGIS.GeoDataBase.SFeatureCls).GeomType;
                    if (type1 != GeomType.eGTPoint && type1 != GeomType.eGTLine && type1 != GeomType.eGTRegion)
                    {
                        break;
                    }
                    iClsId = db.XClsIsExist(XClsType.EXT_SFEATURE_CLASS, strClsName);

                    // An existing feature class gets the same clear-and-redefine treatment as in
                    // the other overload. The annotation and object branches remove and recreate
                    // instead.
                    if (iClsId > 0)
                    {
                        if (bOverlay)
                        {
                            SFeatureCls featurecls1 = new SFeatureCls(db);
                            if (featurecls1.Open(iClsId, 0))
                            {
                                featurecls1.Clear();
                                MapGIS.GeoObjects.Att.Fields flds = vclsTemplate.Fields;
                                featurecls1.Fields = flds;
                                featurecls1.SrID = iSrId;
                                vcls = featurecls1;
                                return iClsId;
                            }
                        }
                        else
                        {
                            return 0;
                        }

                    }

                    SFeatureCls featCls = new SFeatureCls(db);
                    iClsId = featCls.Create(strClsName, type1, nDsId, iSrId, vclsTemplate.Fields);
                    if (iClsId > 0)
                    {
                        vcls = featCls;
                        return iClsId;
                    }
                    break;
                case XClsType.EXT_OBJECT_CLASS:
                    // Object classes follow the annotation pattern: overlay removes the existing
                    // class by name, no overlay returns 0, and the new class takes the template's
                    // fields and mapped spatial reference.
                    iClsId = db.XClsIsExist(XClsType.EXT_OBJECT_CLASS, strClsName);

                    if (iClsId > 0)
                    {
                        if (bOverlay)
                        {
                            if (!ObjectCls.Remove(db, strClsName))
                            {
                                return 0;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    ObjectCls objectCls = new ObjectCls(db);
                    iClsId = objectCls.Create(strClsName, nDsId, iSrId, vclsTemplate.Fields);
                    if (iClsId > 0)
                    {
                        vcls = objectCls;
                        return iClsId;
                    }
                    break;
                default:
                    break;
            }
            // Unsupported class types and failed Create calls in every branch end here with 0.
            return 0;

        }

        /// <summary>
        /// <para>目标系统得有数据源，并必须是ODBC数据源</para>
        /// 根据地址创建新建矢量要素类
        /// </summary>
        /// <param name="strUrlNew">要素类目录</param> 
        /// <param name="strUrlTemplate"></param>
        /// <param name="vcls"></param>
        /// <returns></returns> 
        static public int bridadorNewCls(string strUrlNew, string strUrlTemplate, out IVectorCls vcls, bool bOverlay = true)
        {
            // The template is opened from its URL, and the target URL is split into a class name
            // and a database with a project ID. The template-based overload then does the
            // creation. Empty URLs return 0.
            vcls = null;
            int iClsId = 0;
            if (string.IsNullOrWhiteSpace(strUrlNew) || string.IsNullOrWhiteSpace(strUrlTemplate))
            {
                return 0;
            }

            //查询模板数据
            BridadorDataType enType = BaseUrlOper.GetDataTypeByUrl(strUrlTemplate);

            //打开模板，进行数据拷贝
            IVectorCls vclsTemplate = null;

            // The template is opened as the kind reported for its URL. Other kinds leave
            // vclsTemplate null, which the delegated call rejects with 0.
            if (enType == BridadorDataType.enNull_Annotation)
            {
                AnnotationCls annoCls = new AnnotationCls();
                annoCls.Open(strUrlTemplate);
                vclsTemplate = annoCls;
            }
            else if (enType == BridadorDataType.enNull_RegionPoint)
            {
                SFeatureCls featCls = new SFeatureCls();
                featCls.Open(strUrlTemplate);
                vclsTemplate = featCls;
            }
            else if (enType == BridadorDataType.enNull_AttObj)
            {
                ObjectCls objCls = new ObjectCls();
                objCls.Open(strUrlTemplate);
                vclsTemplate = objCls;
            }

            DataBase db = null;
            int iPrjId = 0;
            string strClsName = null;
            XClsType Cty = XClsType.XCLS_UNKNOWN;


            try
            {
                // A target URL whose class information cannot be parsed returns 0. The finally
                // block still runs and closes the template.
                if (BaseUrlOper.bridadorUrlGetClsInfo(strUrlNew, out Cty, out strClsName) == false)
                {
                    return 0;
                }

                if (BaseUrlOper.bridadorUrlGetDataBase(strUrlNew, out db, out iPrjId) == true)
                {
                    // The ID parsed from the URL is passed as the dataset ID of the new class.
                    iClsId = bridadorNewCls(vclsTemplate, strClsName, db, iPrjId, out vcls, bOverlay);
                }
            }
            catch (System.Exception ex)
            {
                DebugTool.yDebugStr("根据模板新建矢量类出错:" + ex.Message);
            }
            finally
            {
                // Both the database opened from the URL and the template are closed on every path.
                // An exception is logged and leaves iClsId as last set, normally 0.
                if (db != null)
                {
                    db.Close();
                }
                if (vclsTemplate != null)
                {
                    vclsTemplate.Close();
                }
            }
            return iClsId;
        }


        /// <summary>
        /// Returns -1 for an empty URL or when the database cannot be reached or opened, and 0 when
        /// a newly created class cannot be reopened by URL. Otherwise it returns the class ID and
        /// sets sfcls.
        /// </summary>
        static public int bridadorNewCls(string strUrlNew, MapGIS.GeoDataBase.SFeatureCls sfclsTemplate, out MapGIS.GeoDataBase.SFeatureCls sfcls, bool bOverlay = true)
        {
            sfcls = null;
            if (string.IsNullOrEmpty(strUrlNew))
            {
                return -1;
            }
            string dbServer = null;
            string dbName = null;
            string fdsName = null;
            string filePath = null;
            string userName = null;
            string UserPsw = null;
            string strPro = null;

            BridadorDataType enType = BaseUrlOper.GetDataTypeByUrl(strUrlNew);
            // AnalyseURLEx splits the URL into server, database, dataset, file path, user and
            // password. Only the server and database are required here.
            BaseUrlOper.AnalyseURLEx(strUrlNew, out dbServer, out dbName, out fdsName,
                out filePath, out userName, out UserPsw);
            if (dbServer != null && dbName != null)
            {
                // The connection URL is m_GDBProName, then the password and '@' when a password is
                // present, then server/database. For example, server srv, database gdb and no
                // password give m_GDBProName + "srv/gdb".
                if (!String.IsNullOrEmpty(UserPsw))
                {
                    strPro = m_GDBProName + UserPsw + "@" + dbServer + "/" + dbName;
                }
                else
                {
                    strPro = m_GDBProName + dbServer + "/" + dbName;
                }

            }
            else
            {
                return -1;
            }

            // The class name is the text after the last '/'. A URL with no '/' gives LastIndexOf
            // −1, so the whole string becomes the name.
            string clsName = strUrlNew.Substring(strUrlNew.LastIndexOf('/') + 1);

            DataBase newDb = DataBase.OpenByURL(strPro);
            if (newDb == null)
            {
                return -1;
            }
            // A database object that was returned but did not open is treated like a failed open
            // and gives -1.
            if (!newDb.HasOpened)
            {
                return -1;
            }
            //打开数据集

            int fdsId = 0;
            // A named dataset is looked up and created when missing. An empty dataset name leaves
            // fdsId at 0.
            if (!string.IsNullOrEmpty(fdsName))
            {
                fdsId = BaseDbOper.bridadorGetFdId(newDb, fdsName);
                if (fdsId <= 0)
                {
                    fdsId = newDb.CreateFds(fdsName, 0);
                }
            }

            //强制使用系统数据库的坐标系
            int sfRefId = 1;
            MapGIS.GeoObjects.SpatialRef.SRefData sfRef = null;
            // When the template has a spatial reference, AppendEx registers it in the target
            // database and its returned ID replaces the default of 1.
            if (sfclsTemplate.SrID > 0)
            {
                sfRef = sfclsTemplate.GDataBase.SpatialRefMng.Get(sfclsTemplate.SrID);
                if (sfRef != null)
                {
                    sfRefId = newDb.SpatialRefMng.AppendEx(sfRef);
                }
            }

            //创建新数据

            MapGIS.GeoObjects.Att.Fields fields = sfclsTemplate.Fields;

            int newId = newDb.XClsIsExist(XClsType.EXT_SFEATURE_CLASS, clsName);

            // An existing class is opened through its URL. With overlay it is cleared and given
            // the template's fields and spatial reference. Without overlay it is returned
            // unchanged. Either way the positive ID from XClsIsExist is returned.
            if (newId > 0)
            {
                sfcls = new SFeatureCls();
                if (!sfcls.Open(strUrlNew))
                {                    
                    sfcls = null;                    
                    DebugTool.yDebugStrTime("打开简单要素类失败：" + strUrlNew);
                }
                else
                {
                    if (bOverlay)
                    {
                        sfcls.Clear();
                        sfcls.Fields = fields;
                        sfcls.SrID = sfRefId;
                    }
                }
            }
            else
            {
                sfcls = new SFeatureCls(newDb);
                newId = sfcls.Create(clsName, sfclsTemplate.GeomType, fdsId, sfRefId, fields);
                if (newId > 0)
                {
                    // The created class is closed and reopened by URL so that the returned handle
                    // does not depend on newDb, which is closed below. If the reopen fails, the
                    // result becomes 0 and sfcls null.
                    sfcls.Close();
                    sfcls.Dispose();
                    sfcls = new SFeatureCls();
                    if (!sfcls.Open(strUrlNew))
                    {
                        sfcls = null;
                        newId = 0;
                    }
                }
                else
                {
                    sfcls = null;
                }
            }

            //释放状态问题
            if (fields != null)
            {
                // Before returning, the template's field collection, the target database and the
                // looked-up spatial reference are released, whichever branch was taken.
                fields.Dispose();
            }

            if (newDb != null)
            {
                newDb.Close();
            }

            if (sfRef != null)
            {
                sfRef.Dispose();
            }

            return newId;
        }




        static public int bridadorNewCls(string strUrlNew, MapGIS.GeoDataBase.AnnotationCls annoclsTemplate, out MapGIS.GeoDataBase.AnnotationCls Anncls, bool bOverlay = true)
        {
            // This overload does not check for an existing class of the same name. The IVectorCls
            // dispatcher overload removes one beforehand when overlay is on. Returns -1 for an
            // empty URL, a missing server or database, or a database that cannot be opened.
            Anncls = null;
            if (string.IsNullOrEmpty(strUrlNew))
            {
                return -1;
            }
            string dbServer = null;
            string dbName = null;
            string fdsName = null;
            string filePath = null;
            string userName = null;
            string strPro = null;

            BridadorDataType enType = BaseUrlOper.GetDataTypeByUrl(strUrlNew);
            // AnalyseURL yields no password, so this connection URL is always m_GDBProName +
            // server/database.
            BaseUrlOper.AnalyseURL(strUrlNew, out dbServer, out dbName, out fdsName,
                out filePath, out userName);
            if (dbServer != null && dbName != null)
            {
                strPro = m_GDBProName + dbServer + "/" + dbName;
            }
            else
            {
                return -1;
            }

            string clsName = strUrlNew.Substring(strUrlNew.LastIndexOf('/') + 1);

            DataBase newDb = DataBase.OpenByURL(strPro);
            if (newDb == null)
            {
                return -1;
            }

            //打开数据集

            int fdsId = BaseDbOper.bridadorGetFdId(newDb, fdsName);
            // The dataset name is used without an emptiness check. Any ID ≤ 0 leads to CreateFds
            // under that name.
            if (fdsId <= 0)
            {
                fdsId = newDb.CreateFds(fdsName, 0);
            }

            //创建新数据
            Anncls = new AnnotationCls(newDb);

            // The template's SrID is passed through as is, not mapped by SRS name. It therefore
            // refers to whatever spatial reference has that ID in the target database.
            int newId = Anncls.Create(clsName, AnnType.ANNO_TEXT, fdsId, annoclsTemplate.SrID, annoclsTemplate.Fields);
            if (newId > 0)
            {
                // As in the feature-class overload, the class is reopened by URL so that the
                // returned handle does not depend on newDb, which is closed below.
                Anncls.Close();
                Anncls.Dispose();
                Anncls = new AnnotationCls();
                if (!Anncls.Open(strUrlNew))
                {
                    Anncls = null;
                    newId = 0;
                }
            }

            // The database is closed only if it actually opened. The returned class handle was
            // reopened by URL and is unaffected.
            if (newDb != null && newDb.HasOpened)
            {
                newDb.Close();
            }

            return newId;
        }

        public static int bridadorNewCls(string strUrlNew, MapGIS.GeoDataBase.ObjectCls objclsTemplate, out MapGIS.GeoDataBase.ObjectCls objcls, bool bOverlay = true)
        {
            objcls = null;
            // Follows the annotation overload step for step: -1 for bad input or an unreachable
            // database, 0 when the reopen fails, otherwise the class ID.
            if (string.IsNullOrEmpty(strUrlNew) || objclsTemplate == null)
            {
                return -1;
            }
            string dbServer = null;
            string dbName = null;
            string fdsName = null;
            string filePath = null;
            string userName = null;
            string strPro = null;
            objcls = null;

            BridadorDataType enType = BaseUrlOper.GetDataTypeByUrl(strUrlNew);
            BaseUrlOper.AnalyseURL(strUrlNew, out dbServer, out dbName, out fdsName,
                out filePath, out userName);
            if (dbServer != null && dbName != null)
            {
                strPro = m_GDBProName + dbServer + "/" + dbName;
            }
            else
            {
                return -1;
            }

            string clsName = strUrlNew.Substring(strUrlNew.LastIndexOf('/') + 1);

            DataBase newDb = DataBase.OpenByURL(strPro);
            if (newDb == null)
            {
                return -1;
            }
            //打开数据集

            int fdsId = BaseDbOper.bridadorGetFdId(newDb, fdsName);
            if (fdsId <= 0)
            {
                fdsId = newDb.CreateFds(fdsName, 0);
            }

            //创建新数据
            objcls = new ObjectCls(newDb);

            // As with annotation, the template's SrID is used directly as the target's spatial
            // reference ID.
            int newId = objcls.Create(clsName, fdsId, objclsTemplate.SrID, objclsTemplate.Fields);
            if (newId > 0)
            {
                // The class is reopened by URL so that the returned handle does not depend on
                // newDb, which is closed below.
                objcls.Close();
                objcls.Dispose();
                objcls = new ObjectCls();
                if (!objcls.Open(strUrlNew))
                {
                    objcls = null;
                    newId = 0;
                }
            }

            if (newDb != null && newDb.HasOpened)
            {
                newDb.Close();
            }

            return newId;
        }
        public static int bridadorNewCls(string strUrlNew, MapGIS.GeoDataBase.IVectorCls BasTemplate, out IVectorCls BasClsOut, bool bOverlay = true)
        {
            // The target URL is first opened as the same kind of class as the template, only to
            // learn whether a class already exists there. With overlay, that class is removed by
            // its ID before the typed overload creates a fresh one.
            BasClsOut = null;
            int nNewId = -1;
            switch (BasTemplate.ClsType)
            {
                case XClsType.EXT_ANNOTATION_CLASS:
                    {
                        AnnotationCls NewAnnCls = new AnnotationCls();
                        AnnotationCls TemAnnCls = BasTemplate as AnnotationCls;
                        NewAnnCls.Open(strUrlNew);
                        // An existing class at the URL is removed first when overlay is on. The
                        // inner overload is then called with the same overlay choice.
                        if((NewAnnCls.ClsID > 0) & bOverlay)
                        {
                            AnnotationCls.Remove(NewAnnCls.GDataBase, NewAnnCls.ClsID);
                        }
                        // The out argument replaces the local handle with the class returned by
                        // the typed overload, which is null when creation failed.
                        nNewId = bridadorNewCls(strUrlNew, TemAnnCls, out NewAnnCls, bOverlay);
                        BasClsOut = NewAnnCls;
                    }
                    break;
                case XClsType.EXT_OBJECT_CLASS:
                    {
                        ObjectCls NewObjCls = new ObjectCls();
                        ObjectCls TemObjCls = BasTemplate as ObjectCls;
                        NewObjCls.Open(strUrlNew);
                        if (NewObjCls.ClsID > 0 & bOverlay)
                        {
                            ObjectCls.Remove(NewObjCls.GDataBase, NewObjCls.ClsID);
                        }
                        nNewId = bridadorNewCls(strUrlNew, TemObjCls, out NewObjCls, bOverlay);
                        BasClsOut = NewObjCls;
                    }
                    break;
                case XClsType.EXT_SFEATURE_CLASS:
                    {
                        SFeatureCls NewFtrCls = new SFeatureCls();
                        SFeatureCls TemFtrCls = BasTemplate as SFeatureCls;
                        NewFtrCls.Open(strUrlNew);
                        if (NewFtrCls.ClsID > 0 & bOverlay)
                        {
                            SFeatureCls.Remove(NewFtrCls.GDataBase, NewFtrCls.ClsID);
                        }
                        nNewId = bridadorNewCls(strUrlNew, TemFtrCls, out NewFtrCls, bOverlay);
                        BasClsOut = NewFtrCls;
                    }
                    break;
                default:
                    break;
            }
            // Any non-positive result from the typed overloads, including the 0 from a failed
            // reopen and class kinds that match no case, is normalised to -1.
            if (nNewId <= 0 )
            {
                return -1;
            }
            else
            {
                return nNewId;
            }
            
        }
        static public IVectorCls bridadorNewCls(string strClsName, MapGIS.GeoDataBase.DataBase db, GeomType type, MapGIS.GeoObjects.SpatialRef.SRefData sfData, int nDsId,
            bool bOverlay = true)
        {
            // Wraps the out-parameter overload and returns the class or null. Unlike that
            // overload, it also requires a non-null spatial reference.
            if (string.IsNullOrEmpty(strClsName) || db == null || sfData == null)
            {
                return null;
            }

            IVectorCls vcls = null;
            if (bridadorNewCls(strClsName, db, type, sfData, nDsId, out vcls, bOverlay) > 0)
                return vcls;

            return null;

        }

        /// <summary>
        /// 矢量数据另存
        /// </summary>
        /// <param name="annocls"></param>
        /// <param name="db"></param>
        /// <param name="strClsName"></param>
        /// <param name="nFdsId"></param>
        /// <param name="bOverlay"></param>
        /// <returns></returns>
        static public bool bridadorClsSaveAs(AnnotationCls annocls, DataBase db, string strClsName = null,
            int nFdsId = 0, bool bOverlay = true)
        {
            // Each typed wrapper rejects a null class or database, then forwards as IVectorCls.
            // The chain ends in the record-set overload with a null set, which copies the whole
            // class.
            if (annocls == null || db == null)
            {
                return false;
            }
            return bridadorClsSaveAs(annocls as IVectorCls, db, strClsName,nFdsId,bOverlay);
        }

        static public bool bridadorClsSaveAs(SFeatureCls sfcls, DataBase db, string strClsName = null, 
            int nFdsId = 0, bool bOverlay = true)
        {
            if (sfcls == null || db == null)
            {
                return false;
            }

            return bridadorClsSaveAs(sfcls as IVectorCls, db,strClsName,nFdsId,bOverlay);
        }

        static public bool bridadorClsSaveAs(ObjectCls objcls, DataBase db, string strClsName = null, 
            int nFdsId = 0, bool bOverlay = true)
        {
            if (objcls == null || db == null)
            {
                return false;
            }
            return bridadorClsSaveAs(objcls as IVectorCls, db, strClsName, nFdsId, bOverlay);
        }
        /// <summary>
        /// 矢量数据另存
        /// </summary>
        /// <param name="vcls"></param>
        /// <param name="db"></param>
        /// <param name="strClsName"></param>
        /// <param name="nFdsId"></param>
        /// <param name="bOverlay"></param>
        /// <returns></returns>
        static public bool bridadorClsSaveAs(IVectorCls vcls, DataBase db, string strClsName = null,
            int nFdsId = 0, bool bOverlay = true)
        {
            if (vcls == null || db == null)
            {
                return false;
            }
            // A null record set means every record of the source class is copied.
            return bridadorClsSaveAs(vcls, (RecordSet)null, db, strClsName, nFdsId, bOverlay);

        }

        static public bool bridadorClsSaveAs(IVectorCls vcls, List<long> oIds, DataBase db, string strClsName = null,
            int nFdsId = 0, bool bOverlay = true)
        {
            // An empty or null ID list returns false rather than copying the whole class. A
            // missing target name defaults to the source class name.
            if (vcls == null || db == null || oIds == null || !(oIds.Count > 0))
            {
                return false;
            }

            if (String.IsNullOrEmpty(strClsName))
            {
                strClsName = vcls.ClsName;
            }

            bool bIsSucce = false;

            //查询符合的要素集
            if (oIds != null)
            {
                // The IDs become a record set over vcls, which is exported by the record-set
                // overload and disposed here once the export returns.
                RecordSet rcdSet = bridadorRcdsGetFromOids(vcls, oIds);
                //按结果集导出
                bIsSucce = bridadorClsSaveAs(vcls, rcdSet, db, strClsName, nFdsId, bOverlay);
                rcdSet.Dispose();
            }
            else
            {
                bIsSucce = bridadorClsSaveAs(vcls, (RecordSet)null, db, strClsName, nFdsId, bOverlay);
            }

            return bIsSucce;
        }

        /// <summary>
        /// 矢量数据另存(带结果集)
        /// </summary>
        /// <param name="vcls"></param>
        /// <param name="rcdSet"></param>
        /// <param name="db"></param>
        /// <param name="strClsName"></param>
        /// <param name="nFdsId"></param>
        /// <param name="bOverlay"></param>
        /// <returns></returns>
        static public bool bridadorClsSaveAs(IVectorCls vcls, RecordSet rcdSet, DataBase db, string strClsName = null,
            int nFdsId = 0, bool bOverlay = true)
        {
            // Creates the target class in db with the source's kind and fields, then copies either
            // the whole source or only the records in rcdSet. Returns true only when DataConvert
            // reports at least one converted item.
            if (vcls == null || db == null)
            {
                return false;
            }

            // A null or empty name means the target class takes the source class's name.
            if (String.IsNullOrEmpty(strClsName))
            {
                strClsName = vcls.ClsName;
            }
     
            IVectorCls newCls = null;
            SRefData sRef;
            int newId = -1;
            switch (vcls.ClsType)
            {
                case XClsType.EXT_ANNOTATION_CLASS:              
                    // With overlay, any class of that name is removed first and the result of
                    // Remove is ignored, so a missing class is not an error. Without overlay,
                    // Create is attempted directly against the existing name.
                    if (bOverlay)
                    {
                        AnnotationCls.Remove(db, strClsName);
                    }

                    AnnotationCls newAnnoCls = new AnnotationCls(db);
                    AnnotationCls originAnnoCls = vcls as AnnotationCls;
                    sRef = originAnnoCls.GDataBase.SpatialRefMng.Get(originAnnoCls.SrID);
                    // The target class takes the spatial reference ID registered under the same
                    // SRS name in the target database. The reference is looked up by name, not
                    // appended, so it must already exist there; a source without one gives 0.
                    newId = sRef == null ? 0 : db.SpatialRefMng.GetID(sRef.SRSName);
                    newAnnoCls.Create(strClsName, AnnType.ANNO_TEXT, nFdsId, newId, originAnnoCls.Fields);
                    newCls = newAnnoCls;
                    break;
                case XClsType.EXT_OBJECT_CLASS:
                    if (bOverlay)
                    {
                        ObjectCls.Remove(db, strClsName);
                    }

                    ObjectCls newObjectCls = new ObjectCls(db);
                    ObjectCls originObjectCls = vcls as ObjectCls;
                    // Object classes take the source's SrID as is, unlike the annotation and
                    // feature cases, which map the spatial reference by SRS name.
                    newObjectCls.Create(strClsName, nFdsId, originObjectCls.SrID, originObjectCls.Fields);
                    newCls = newObjectCls;
                    break;
                case XClsType.EXT_SFEATURE_CLASS:
                    if (bOverlay)
                    {
                        SFeatureCls.Remove(db, strClsName);
                    }

                    SFeatureCls newFeatureCls = new SFeatureCls(db);
                    SFeatureCls originFeatureCls = vcls as SFeatureCls;
                    sRef = originFeatureCls.GDataBase.SpatialRefMng.Get(originFeatureCls.SrID);
                    newId = sRef == null ? 0 : db.SpatialRefMng.GetID(sRef.SRSName);
                    // The new feature class keeps the source's geometry type. Its spatial
                    // reference ID comes from the SRS-name lookup, and it is 0 when the source has
                    // none.
                    newFeatureCls.Create(strClsName, originFeatureCls.GeomType, nFdsId, newId, originFeatureCls.Fields);
                    newCls = newFeatureCls;
                    break;
            }
            bool bIsSucce = false;
            if (rcdSet == null)
            {
                // Whole-class copy: source and destination are opened on a DataConvert, and a
                // Convert result > 0 counts as success. The target class is closed afterwards, so
                // this method reports success but returns no handle.
                DataConvert dataConvert = new DataConvert();
                dataConvert.OpenSource(vcls);
                dataConvert.OpenDestination(newCls);
                if (dataConvert.Convert() > 0)
                {
                    bIsSucce = true;
                }
                dataConvert.Close();
                dataConvert.Dispose();
                newCls.Close();
            }
            else
            {
                //创建临时缓存类
                IVectorCls cls1 = bridadorGetTempClsFromCls(vcls, rcdSet, false);

                if (cls1 == null)
                {
                    return false;
                }
                                
                //数据转化
                DataConvert dataConvert = new DataConvert();
                dataConvert.OpenSource(cls1);
                dataConvert.OpenDestination(newCls);
                if (dataConvert.Convert() > 0)
                {
                    bIsSucce = true;
                };
                dataConvert.Close();
                dataConvert.Dispose();
                newCls.Close();

                //删除临时要素类               
                if (cls1 != null)
                {                     
                    // The temporary class from bridadorGetTempClsFromCls is closed, then removed by
                    // name from its own database once the copy is done, so it does not outlive this call.
                    DataBase dbTemp = cls1.GDataBase;
                    string strTemp = cls1.ClsName;
                    cls1.Close();
                    SFeatureCls.Remove(dbTemp, strTemp);
                }
            }

            return bIsSucce;
        }
        #endregion

    }
}
