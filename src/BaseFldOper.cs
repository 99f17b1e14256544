/*
 * Static helpers that build attribute fields on MapGIS field collections and then append, insert,
 * delete, rename, alias and look them up, and fill default values into existing records. Most
 * mutating operations have a core form that edits a Fields collection passed by ref. Thin
 * overloads for AnnotationCls, SFeatureCls, ObjectCls and, for most operations, IVectorCls read
 * the class's Fields, call the core form, and assign the collection back only when the core form
 * reports success. Name lookup through bridadorGetFieldNo underlies delete, rename and name-based
 * alias setting, so its matching rules decide which field those act on. Two lazily built field
 * templates are cached in static fields and handed to every caller.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

using MapGIS.PluginEngine;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoDataBase;
using MapGIS.GISControl;

using Bridador.BaseOper;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// GIS字段属性操作常用类。
    /// </summary>
    public static class BaseFldOper
    {
        /// <summary>
        /// 图层类别字段。
        /// </summary>
        public const string GIS_FLD_CLASS1 = "GIS_FID_Class1";
        /// <summary>
        /// 图层类型字段,OCX专用。
        /// </summary>
        public const string GIS_FLD_CLASS2 = "GIS_FID_Class2";

        /// <summary>
        /// 默认长度字段。
        /// </summary>
        public static MapGIS.GeoObjects.Att.Field DefaultFieldLength
        {
            // Read through MapGISDefaultValues on every access and not cached here, unlike
            // FromStateID and ToStateID below, which build and keep their own Field instances; the
            // area, perimeter and layer properties that follow work the same way.
            get
            {
                return MapGISDefaultValues.DefaultFieldLength;
            }
        }
        /// <summary>
        /// 默认面积字段。
        /// </summary>
        public static MapGIS.GeoObjects.Att.Field DefaultFieldArea
        {
            get { return MapGISDefaultValues.DefaultFieldArea; }
        }
        /// <summary>
        /// 默认周长字段。
        /// </summary>
        public static MapGIS.GeoObjects.Att.Field DefaultFieldPerimeter
        {
            get { return MapGISDefaultValues.DefaultFieldPerimeter; }
        }
        /// <summary>
        /// 默认图层名字段。
        /// </summary>
        public static MapGIS.GeoObjects.Att.Field DefaultFieldLayer
        {
            get { return MapGISDefaultValues.DefaultFieldLayer; }
        }

        /// <summary>
        /// 默认FROM_STATEID字段。
        /// </summary>
        public static MapGIS.GeoObjects.Att.Field FromStateID
        {
            // Built once on the first read and cached in fromStateID, so every later caller gets
            // the same Field instance; setting a property on the returned object changes it for
            // all callers.
            get
            {
                if (fromStateID == null)
                {
                    fromStateID = new MapGIS.GeoObjects.Att.Field();
                    // Fixed sizes for this template: field length 4 and mask length 10, stored as
                    // a text field that is marked editable.
                    fromStateID.FieldLength = 4;
                    fromStateID.FieldName = "FROM_STATEID";
                    fromStateID.FieldType = FieldType.txtFld;
                    fromStateID.MskLength = 10;
                    fromStateID.Editable = 1;

                    // The extension is built from FieldType after that property has been assigned,
                    // so it is created for the text type. The second constructor argument is 1
                    // here, while the field helpers further down pass 0.
                    ExtField ext = new ExtField(fromStateID.FieldType, 1);
                    // The default value 0 is stored on the extension; CalFldDefaultVal reads
                    // DefVal from this kind of extension when it fills records.
                    ext.DefVal = 0;
                    fromStateID.SetExtField(ext);
                }
                return fromStateID;
            }
        }
        /// <summary>
        /// Cache behind FromStateID; null until the first read and never reset in this class.
        /// </summary>
        private static Field fromStateID = null;
        /// <summary>
        /// 默认TO_STATEID字段。
        /// </summary>
        public static MapGIS.GeoObjects.Att.Field ToStateID
        {
            // Same lazy build-and-cache pattern as FromStateID; only the field name and the
            // default value differ.
            get
            {
                if (toStateID == null)
                {
                    toStateID = new MapGIS.GeoObjects.Att.Field();
                    toStateID.FieldLength = 4;
                    toStateID.FieldName = "TO_STATEID";
                    toStateID.FieldType = FieldType.txtFld;
                    toStateID.MskLength = 10;
                    toStateID.Editable = 1;
                    ExtField ext = new ExtField(toStateID.FieldType, 1);
                    // The default for this template is the int 100000000, boxed into the
                    // extension's DefVal.
                    ext.DefVal = 100000000;
                    toStateID.SetExtField(ext);
                }
                return toStateID;
            }
        }
        /// <summary>
        /// Cache behind ToStateID; null until the first read and never reset in this class.
        /// </summary>
        private static Field toStateID = null;

        /// <summary>
        /// 新图层的字段。
        /// </summary>
        /// <returns></returns>
        public static Fields bridadorNewClsFields(GeomType gType)
        {
            // Every geometry type gets ID and mpLayer first, then lines add mpLength and regions
            // add mpArea and mpPerimeter. For example, GeomType.Region yields four fields in the
            // order ID, mpLayer, mpArea, mpPerimeter, while Point or Anno yields only the first
            // two.
            Fields fds = new Fields();
            MapGIS.GeoObjects.Att.Field fd = new MapGIS.GeoObjects.Att.Field();
            fd.FieldName = "ID";
            fd.FieldType = FieldType.txtFld;
            // Both leading fields are non-editable (Editable 0) text fields with mask length 10.
            // PtcPosition -1 is set on every field this method creates.
            fd.Editable = 0;
            fd.MskLength = 10;
            fd.PtcPosition = -1;
            fds.AppendField(fd);

            // fd is pointed at a new Field instead of being reused, so the settings below do not
            // alter the Field object that was already appended.
            fd = new MapGIS.GeoObjects.Att.Field();
            fd.FieldName = "mpLayer";
            fd.FieldType = FieldType.txtFld;
            fd.Editable = 0;
            fd.MskLength = 10;
            fd.PtcPosition = -1;
            fds.AppendField(fd);
            // Anno and Point end here with only the two common fields.
            if (gType == GeomType.Anno || gType == GeomType.Point)
            {
                return fds;
            }
            else if (gType == GeomType.Line)
            {
                // Lines get one real8 length field: mask length 15, 6 digits after the decimal
                // point, not editable.
                fd = new MapGIS.GeoObjects.Att.Field();
                fd.FieldName = "mpLength";
                fd.FieldType = FieldType.real8;
                fd.MskLength = 15;
                fd.Editable = 0;
                fd.PointLength = 6;
                fd.PtcPosition = -1;
                fds.AppendField(fd);
                return fds;
            }
            else if (gType == GeomType.Region)
            {
                // Regions get area and then perimeter, both real8 with the same 15/6 sizing as the
                // line length field; the append order puts area ahead of perimeter.
                MapGIS.GeoObjects.Att.Field fdArea = new MapGIS.GeoObjects.Att.Field();
                MapGIS.GeoObjects.Att.Field fdPerimeter = new MapGIS.GeoObjects.Att.Field();
                fdArea.FieldName = "mpArea";
                fdArea.FieldType = FieldType.real8;
                fdArea.MskLength = 15;
                fdArea.Editable = 0;
                fdArea.PointLength = 6;
                fdArea.PtcPosition = -1;
                fds.AppendField(fdArea);
                fdPerimeter.FieldName = "mpPerimeter";
                fdPerimeter.FieldType = FieldType.real8;
                fdPerimeter.Editable = 0;
                fdPerimeter.MskLength = 15;
                fdPerimeter.PointLength = 6;
                fdPerimeter.PtcPosition = -1;
                fds.AppendField(fdPerimeter);
                return fds;
            }
            else
            {
                // Any other geometry type returns just ID and mpLayer.
                return fds;
            }
        }
        /// <summary>
        /// 新增一个字段。
        /// </summary>
        /// <param name="flds">Fields对象。</param>
        /// <param name="strName">字段名称。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">字段是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字符别名。</param>
        /// <param name="defVal">字段默认值。</param>
        /// <returns>true表示添加成功。</returns>
        public static int bridadorAppendFld(ref Fields flds, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 2,string strAlais =null, object defVal = null)
        {
            // A null collection returns -1 before anything is built. This core form does not check
            // the name; the SFeatureCls, ObjectCls and IVectorCls overloads reject an empty name
            // before calling it.
            if (flds == null) return -1;

            int nRet = -1;
            Field fld = new Field();
            fld.FieldName = strName;
            // Sizing depends on the type. curVertor gets length 16 here. The following if starts a
            // separate chain, and none of its branches match curVertor, so these settings survive.
            if (fType == FieldType.curVertor)
            {
                fld.FieldLength = 16;
                fld.PointLength = PointLength;
                fld.MskLength = MskLength;
            }
            // extArr gets length 255 and the caller's mask length. int4 and txtFld get length 8.
            // Types that match no branch keep the Field's own defaults for length and mask.
            if(fType ==FieldType.extArr)
            {
                fld.FieldLength = 255;
                fld.MskLength = MskLength;
            }
            else if(fType==FieldType.int4||fType ==FieldType.txtFld)
            {
                fld.FieldLength = 8;
                fld.MskLength = MskLength;
            }
            else if(fType ==FieldType.datetime)
            {
                // datetime always gets mask length 20, so the MskLength argument has no effect for
                // this type.
                fld.FieldLength = 8;
                fld.MskLength = 20;
            }
            else if(fType ==FieldType.real4 ||fType ==FieldType.real8)
            {                
                // real4 and real8 get length 16 plus PointLength digits after the point;
                // PointLength defaults to 2 when the caller leaves it out.
                fld.FieldLength = 16;
                fld.PointLength = PointLength;
                fld.MskLength = MskLength;
            }

            // Type and editability are set after the sizing chain. That chain reads only the fType
            // argument, so the order does not change the result.
            fld.FieldType = fType;
            fld.Editable = Editable;
            // An extension is created with second argument 0 and attached on every path, so even a
            // field with no alias and no default carries an ExtField. The alias is applied only
            // when it has non-whitespace text, and the default only when it is non-null.
            ExtField extFld = new ExtField(fld.FieldType, 0);
            if(!string.IsNullOrWhiteSpace(strAlais))
            {
                if (extFld!=null)
                {
                    extFld.Alias = strAlais;
                }
            }
            if(defVal !=null)
            {
                if (extFld != null)
                {
                    extFld.DefVal = defVal;
                }
            }
            if(extFld !=null)
            {
                fld.SetExtField(extFld);
            }
            // Returns what AppendField reports. The class overloads treat a value above 0 as
            // success and only then write the collection back.
            nRet = flds.AppendField(fld);
            return nRet;
        }
        /// <summary>
        /// 为AnnotationCls追加字段。
        /// </summary>
        /// <param name="annoCls">AnnotationCls对象。</param>
        /// <param name="strName">字段名称。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">字段是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字符别名。</param>
        /// <param name="defVal">字段默认值。</param>
        /// <returns>true表示添加成功。</returns>
        public static int bridadorAppendFld(AnnotationCls annoCls, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 2, string strAlais = null, object defVal = null)
        {
            // This overload checks only for a null class, not for an empty name. It reads the
            // class's Fields, appends through the core form, and assigns the collection back only
            // when the result is positive, so a failed append never assigns Fields.
            if (annoCls == null) return -1;
            Fields flds = annoCls.Fields;
            int nRet = bridadorAppendFld(ref flds, strName, fType, Editable, MskLength, PointLength, strAlais, defVal);
            if (nRet >0)
            {
                annoCls.Fields = flds;
            }
            return nRet;
        }

        /// <summary>
        /// 为SFeatureCls追加字段。
        /// </summary>
        /// <param name="sfcls">SFeatureCls对象。</param>
        /// <param name="strName">字段名称。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">字段是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字符别名。</param>
        /// <param name="defVal">字段默认值。</param>
        /// <returns>true表示添加成功。</returns>
        public static int bridadorAppendFld(SFeatureCls sfcls, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 2, string strAlais = null, object defVal = null)
        {
            // A null class or an empty name returns -1 without reading or assigning the class's
            // Fields.
            if (sfcls == null || string.IsNullOrEmpty(strName)) return -1;

            // Copied into a local so it can be passed by ref. The edited collection is assigned
            // back to the class only when the core call returns a positive value.
            Fields flds = sfcls.Fields;
            int nRet = bridadorAppendFld(ref flds, strName, fType, Editable, MskLength, PointLength, strAlais, defVal);
            if (nRet > 0)
            {
                sfcls.Fields = flds;
            }
            return nRet;
        }
        /// <summary>
        /// 为ObjectCls追加字段。
        /// </summary>
        /// <param name="objCls">ObjectCls对象。</param>
        /// <param name="strName">字段名称。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">字段是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字符别名。</param>
        /// <param name="defVal">字段默认值。</param>
        /// <returns>true表示添加成功。</returns>
        public static int bridadorAppendFld(ObjectCls objCls, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 2, string strAlais = null, object defVal = null)
        {
            // Same guard and read, append, write-back sequence as the SFeatureCls overload.
            if (objCls == null || string.IsNullOrEmpty(strName)) return -1;

            Fields flds = objCls.Fields;
            int nRet = bridadorAppendFld(ref flds, strName, fType, Editable, MskLength, PointLength, strAlais, defVal);
            if (nRet > 0)
            {
                objCls.Fields = flds;
            }
            return nRet;
        }

        /// <summary>
        /// 为IVectorCls追加字段。
        /// </summary>
        /// <param name="vectorCls">IVectorCls对象。</param>
        /// <param name="strName">字段名称。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">字段是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字符别名。</param>
        /// <param name="defVal">字段默认值。</param>
        /// <returns>true表示添加成功。</returns>
        public static int bridadorAppendFld(IVectorCls vectorCls, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 2, string strAlais = null, object defVal = null)
        {
            if (vectorCls == null || string.IsNullOrEmpty(strName)) return -1;

            // Same guard and read, append, write-back sequence as the SFeatureCls overload,
            // against the IVectorCls interface.
            Fields flds = vectorCls.Fields;
            int nRet = bridadorAppendFld(ref flds, strName, fType, Editable, MskLength, PointLength, strAlais, defVal);
            if (nRet > 0)
            {
                vectorCls.Fields = flds;
            }
            return nRet;
        }

        /// <summary>
        /// 删除一个字段。
        /// </summary>
        /// <param name="flds">Fields对象。</param>
        /// <param name="strFieldName">字段名/字段别名。</param>
        /// <param name="bIsAlais">是否按照字段的别名查找。</param>
        /// <returns>true表示删除成功。</returns>
        public static bool bridadorDelFld(ref Fields flds, string strFieldName, bool bIsAlais = false)
        {
            // Resolves the name to an index through bridadorGetFieldNo, then deletes by index.
            // With bIsAlais false the name match ignores case, so "id" deletes a field named "ID".
            // A null flds gets past this check, and the lookup then returns -1, so the method
            // returns false.
            if (string.IsNullOrEmpty(strFieldName)) return false;

            int nIndex = bridadorGetFieldNo(flds, strFieldName, bIsAlais);
            if (nIndex >=0)
            {
                // Only the first matching field is removed, because the lookup stops at its first
                // hit.
                return flds.DeleteField(nIndex);
            }
            return false;
        }
        /// <summary>
        /// 删除一个字段。
        /// </summary>
        /// <param name="annoCls">AnnotationCls对象。</param>
        /// <param name="strFieldName">字段名/字段别名。</param>
        /// <param name="bIsAlais">是否按照字段的别名查找。</param>
        /// <returns>true表示删除成功。</returns>
        public static bool bridadorDelFld(AnnotationCls annoCls, string strFieldName, bool bIsAlais = false)
        {
            // The class's Fields property is assigned only after a successful delete; when the
            // core delete returns false, it is not assigned.
            if (annoCls == null || string.IsNullOrEmpty(strFieldName)) return false;

            Fields flds = annoCls.Fields;
            if(bridadorDelFld(ref flds,strFieldName,bIsAlais))
            {
                annoCls.Fields = flds;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除一个字段。
        /// </summary>
        /// <param name="sfcls">SFeatureCls对象。</param>
        /// <param name="strFieldName">字段名/字段别名。</param>
        /// <param name="bIsAlais">是否按照字段的别名查找。</param>
        /// <returns>true表示删除成功。</returns>
        public static bool bridadorDelFld(SFeatureCls sfcls, string strFieldName, bool bIsAlais = false)
        {
            // Same guard, delete and conditional write-back as the AnnotationCls overload.
            if (sfcls == null || string.IsNullOrEmpty(strFieldName)) return false;

            Fields flds = sfcls.Fields;
            if (bridadorDelFld(ref flds, strFieldName, bIsAlais))
            {
                sfcls.Fields = flds;
                return true;
            }
            return false;

        }
        /// <summary>
        /// 删除一个字段。
        /// </summary>
        /// <param name="objCls">ObjectCls对象。</param>
        /// <param name="strFieldName">字段名/字段别名。</param>
        /// <param name="bIsAlais">是否按照字段的别名查找。</param>
        /// <returns>true表示删除成功。</returns>
        public static bool bridadorDelFld(ObjectCls objCls, string strFieldName, bool bIsAlais = false)
        {
            // Same guard, delete and conditional write-back as the AnnotationCls overload.
            if (objCls == null || string.IsNullOrEmpty(strFieldName)) return false;

            Fields flds = objCls.Fields;
            if (bridadorDelFld(ref flds, strFieldName, bIsAlais))
            {
                objCls.Fields = flds;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 删除一个字段。
        /// </summary>
        /// <param name="vectorCls">VectorCls对象。</param>
        /// <param name="strFieldName">字段名/字段别名。</param>
        /// <param name="bIsAlais">是否按照字段的别名查找。</param>
        /// <returns>true表示删除成功。</returns>
        public static bool bridadorDelFld(IVectorCls vectorCls, string strFieldName, bool bIsAlais = false)
        {
            // Same guard, delete and conditional write-back as the AnnotationCls overload.
            if (vectorCls == null || string.IsNullOrEmpty(strFieldName)) return false;

            Fields flds = vectorCls.Fields;
            if (bridadorDelFld(ref flds, strFieldName, bIsAlais))
            {
                vectorCls.Fields = flds;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 修改字段的名称。
        /// </summary>
        /// <param name="flds">Fields对象。</param>
        /// <param name="strOldName">老的字段名字。</param>
        /// <param name="strNewName">新的字段名字。</param>
        /// <param name="bIsAlais">是否是字段别名。</param>
        /// <returns>大于0表示该字段在数组内的下标。</returns>
        public static int bridadorReNameFld(ref Fields flds, string strOldName, string strNewName, bool bIsAlais = false)
        {
            // Finds the field by its old name, or by its alias when bIsAlais is true, and changes
            // either the alias or the real name. The index found is returned, or -1 when nothing
            // matches, so a return of 0 means the first field was changed.
            if (flds == null || string.IsNullOrEmpty(strOldName) || string.IsNullOrEmpty(strNewName)) return -1;

            int nIndex = bridadorGetFieldNo(flds, strOldName, bIsAlais);
            if(nIndex >=0)
            {
                // The item is fetched, edited and stored back through the indexer at the same
                // index, so the change is written into flds even if GetItem returns a separate
                // object.
                Field tmpFld = flds.GetItem(nIndex);
                if (bIsAlais)
                {
                    // On the alias path the field was found by its alias, so its ExtField was
                    // non-null during the lookup. The new text replaces that alias, and the
                    // extension is set back onto the field.
                    ExtField extFld = tmpFld.GetExtField();
                    extFld.Alias = strNewName;
                    tmpFld.SetExtField(extFld);
                }
                else
                {
                    // On the name path only FieldName changes; any alias already on the field
                    // stays as it was.
                    tmpFld.FieldName = strNewName;
                }
                flds[nIndex] = tmpFld;
            }
            return nIndex;
        }

        /// <summary>
        /// 修改字段的名称。
        /// </summary>
        /// <param name="annoCls">AnnotationCls对象。</param>
        /// <param name="strOldName">老的字段名字。</param>
        /// <param name="strNewName">新的字段名字。</param>
        /// <param name="bIsAlais">是否是字段别名。</param>
        /// <returns>大于0表示该字段在数组内的下标。</returns>
        public static int bridadorReNameFld(AnnotationCls annoCls, string strOldName, string strNewName, bool bIsAlais = false)
        {
            // Writes the collection back when the index is 0 or more, following the core's
            // -1-on-miss result.
            if (annoCls == null || string.IsNullOrEmpty(strOldName) || string.IsNullOrEmpty(strNewName)) return -1;

            Fields flds = annoCls.Fields;
            int nIndex = bridadorReNameFld(ref flds, strOldName, strNewName, bIsAlais);
            if(nIndex >=0)
            {
                annoCls.Fields = flds;
            }
            return nIndex;
        }

        /// <summary>
        /// 修改字段的名称。
        /// </summary>
        /// <param name="sfcls">SFeatureCls对象。</param>
        /// <param name="strOldName">老的字段名字。</param>
        /// <param name="strNewName">新的字段名字。</param>
        /// <param name="bIsAlais">是否是字段别名。</param>
        /// <returns>大于0表示该字段在数组内的下标。</returns>
        public static int bridadorReNameFld(SFeatureCls sfcls, string strOldName, string strNewName, bool bIsAlais = false)
        {
            // Unlike the other rename overloads, the write-back is wrapped in try/catch. If
            // assigning Fields throws, a message with the class name and both names goes to
            // DebugTool and -1 is returned, although the local collection has already been
            // changed.
            string strInfor;
            if (sfcls == null || string.IsNullOrEmpty(strOldName) || string.IsNullOrEmpty(strNewName)) return -1;

            Fields flds = sfcls.Fields;
            int nIndex = bridadorReNameFld(ref flds, strOldName, strNewName, bIsAlais);
            if (nIndex >= 0)
            {
                try
                {
                    sfcls.Fields = flds;
                }
                catch
                {
                    strInfor = string.Format("重命名图层{0},{1}->{2}  失败", sfcls.ClsName, strOldName, strNewName);
                    DebugTool.yDebugStr(strInfor);
                    return -1;
                }
            }
            return nIndex;
        }

        /// <summary>
        /// 修改字段的名称。
        /// </summary>
        /// <param name="objCls">ObjectCls对象。</param>
        /// <param name="strOldName">老的字段名字。</param>
        /// <param name="strNewName">新的字段名字。</param>
        /// <param name="bIsAlais">是否是字段别名。</param>
        /// <returns>大于0表示该字段在数组内的下标。</returns>
        public static int bridadorReNameFld(ObjectCls objCls, string strOldName, string strNewName, bool bIsAlais = false)
        {
            // Same guard, rename and write-back on an index of 0 or more as the AnnotationCls
            // overload.
            if (objCls == null || string.IsNullOrEmpty(strOldName) || string.IsNullOrEmpty(strNewName)) return -1;

            Fields flds = objCls.Fields;
            int nIndex = bridadorReNameFld(ref flds, strOldName, strNewName, bIsAlais);
            if (nIndex >= 0)
            {
                objCls.Fields = flds;
            }
            return nIndex;
        }

        /// <summary>
        /// 修改字段的名称。
        /// </summary>
        /// <param name="vectorCls">IVectorCls对象。</param>
        /// <param name="strOldName">老的字段名字。</param>
        /// <param name="strNewName">新的字段名字。</param>
        /// <param name="bIsAlais">是否是字段别名。</param>
        /// <returns>大于0表示该字段在数组内的下标。</returns>
        public static int bridadorReNameFld(IVectorCls vectorCls, string strOldName, string strNewName, bool bIsAlais = false)
        {
            // Same guard, rename and write-back on an index of 0 or more as the AnnotationCls
            // overload.
            if (vectorCls == null || string.IsNullOrEmpty(strOldName) || string.IsNullOrEmpty(strNewName)) return -1;

            Fields flds = vectorCls.Fields;
            int nIndex = bridadorReNameFld(ref flds, strOldName, strNewName, bIsAlais);
            if (nIndex >= 0)
            {
                vectorCls.Fields = flds;
            }
            return nIndex;
        }

        /// <summary>
        /// 在指定下标插入一个字段。
        /// </summary>
        /// <param name="flds">Fields对象。如果字段名字和字段类型一样。该参数也不会为null.</param>
        /// <param name="nPos">插入的下标。-1表示在最后添加。</param>
        /// <param name="strName">字段名字。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字段别名。
        /// <returns>小于0表示失败.某种情况下也会返回null.</returns>
        public static int bridadorInsertFld(ref Fields flds, int nPos, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 0,string strAlais = null)
        {
            // Null collection or empty name gives -1. nPos goes straight to InsertField, whose
            // result is returned unchanged; the doc comment gives -1 as append at the end.
            if (flds == null || string.IsNullOrEmpty(strName)) return -1;

            // Unlike bridadorAppendFld, no field length or point length is set here, and
            // PointLength is accepted but never applied.
            Field fld = new Field();
            fld.FieldName = strName;
            fld.FieldType = fType;
            fld.Editable = Editable;
            fld.MskLength = MskLength;
            // An ExtField is created only when an alias has text; otherwise the inserted field
            // gets no extension. bridadorAppendFld differs: it always attaches one and can also
            // set a default value.
            if(!string.IsNullOrWhiteSpace(strAlais))
            {
                ExtField extFld = new ExtField(fld.FieldType, 0);
                if(extFld !=null)
                {
                    extFld.Alias = strAlais;
                }
                fld.SetExtField(extFld);
            }
            return flds.InsertField(nPos, fld);
        }

        /// <summary>
        /// 在指定下标插入一个字段。
        /// </summary>
        /// <param name="flds">IVectorCls对象。如果字段名字和字段类型一样。该参数也不会为null.</param>
        /// <param name="nPos">插入的下标。-1表示在最后添加。</param>
        /// <param name="strName">字段名字。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字段别名。
        /// <returns>小于0表示失败.某种情况下也会返回null.</returns>
        public static int bridadorInsertFld(IVectorCls vectorCls, int nPos, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 0, string strAlais = null)
        {
            // The class overloads of insert write the collection back only for a result above 0,
            // so a result of 0 leaves the class's Fields unassigned.
            if (vectorCls == null || string.IsNullOrEmpty(strName)) return -1;
            Fields flds = vectorCls.Fields;
            int nRet = bridadorInsertFld(ref flds, nPos, strName, fType, Editable, MskLength, PointLength, strAlais);
            if(nRet > 0)
            {
                vectorCls.Fields = flds;
            }
            return nRet;
        }

        /// <summary>
        /// 在指定下标插入一个字段。
        /// </summary>
        /// <param name="flds">AnnotationCls对象。如果字段名字和字段类型一样。该参数也不会为null.</param>
        /// <param name="nPos">插入的下标。-1表示在最后添加。</param>
        /// <param name="strName">字段名字。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字段别名。
        /// <returns>小于0表示失败.某种情况下也会返回null.</returns>
        public static int bridadorInsertFld(AnnotationCls annoCls, int nPos, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 0, string strAlais = null)
        {
            // Same guard and write-back on a result above 0 as the IVectorCls overload.
            if (annoCls == null || string.IsNullOrEmpty(strName)) return -1;
            Fields flds = annoCls.Fields;
            int nRet = bridadorInsertFld(ref flds, nPos, strName, fType, Editable, MskLength, PointLength, strAlais);
            if (nRet > 0)
            {
                annoCls.Fields = flds;
            }
            return nRet;
        }

        /// <summary>
        /// 在指定下标插入一个字段。
        /// </summary>
        /// <param name="flds">SFeatureCls对象。如果字段名字和字段类型一样。该参数也不会为null.</param>
        /// <param name="nPos">插入的下标。-1表示在最后添加。</param>
        /// <param name="strName">字段名字。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字段别名。
        /// <returns>小于0表示失败.某种情况下也会返回null.</returns>
        public static int bridadorInsertFld(SFeatureCls sfcls, int nPos, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 0, string strAlais = null)
        {
            // Same guard and write-back on a result above 0 as the IVectorCls overload.
            if (sfcls == null || string.IsNullOrEmpty(strName)) return -1;
            Fields flds = sfcls.Fields;
            int nRet = bridadorInsertFld(ref flds, nPos, strName, fType, Editable, MskLength, PointLength, strAlais);
            if (nRet > 0)
            {
                sfcls.Fields = flds;
            }
            return nRet;
        }


        /// <summary>
        /// 在指定下标插入一个字段。
        /// </summary>
        /// <param name="flds">ObjectCls对象。如果字段名字和字段类型一样。该参数也不会为null.</param>
        /// <param name="nPos">插入的下标。-1表示在最后添加。</param>
        /// <param name="strName">字段名字。</param>
        /// <param name="fType">字段类型。</param>
        /// <param name="Editable">是否可编辑。</param>
        /// <param name="MskLength">字段掩码长度。</param>
        /// <param name="PointLength">浮点数的小数点后长度。</param>
        /// <param name="strAlais">字段别名。
        /// <returns>小于0表示失败.某种情况下也会返回null.</returns>
        public static int bridadorInsertFld(ObjectCls objCls, int nPos, string strName, FieldType fType, int Editable, int MskLength, int PointLength = 0, string strAlais = null)
        {
            // Same guard and write-back on a result above 0 as the IVectorCls overload.
            if (objCls == null || string.IsNullOrEmpty(strName)) return -1;
            Fields flds = objCls.Fields;
            int nRet = bridadorInsertFld(ref flds, nPos, strName, fType, Editable, MskLength, PointLength, strAlais);
            if (nRet > 0)
            {
                objCls.Fields = flds;
            }
            return nRet;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="flds">字段集合。</param>
        /// <param name="strFieldName">字段名字。</param>
        /// <param name="strAlais">字段别名。</param>
        /// <returns>true表示操作成功。</returns>
        public static bool bridadorSetAlais(ref Fields flds, string strFieldName, string strAlais)
        {
            // Looks the field up by its real name only (case-insensitive), never by alias, then
            // delegates to the index-based overload. A name that is not found returns false.
            if (flds == null || string.IsNullOrEmpty(strFieldName) || string.IsNullOrEmpty(strAlais)) return false;

            int nIndex = bridadorGetFieldNo(flds, strFieldName, false);
            if(nIndex >=0)
                return bridadorSetAlais(ref flds, nIndex, strAlais);
            else
                return false;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="annoCls">AnnotationCls对象。</param>
        /// <param name="strFieldName">字段名字。</param>
        /// <param name="strAlais">字段别名。</param>
        /// <returns>true表示操作成功。</returns>
        public static bool bridadorSetAlais(AnnotationCls annoCls, string strFieldName, string strAlais)
        {
            // Read, set alias, write back only on success; the same shape is used for the
            // SFeatureCls and ObjectCls overloads below.
            if (annoCls == null || string.IsNullOrEmpty(strFieldName) || string.IsNullOrEmpty(strAlais)) return false;

            Fields flds = annoCls.Fields;
            if(bridadorSetAlais(ref flds,strFieldName,strAlais))
            {
                annoCls.Fields = flds;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="sfcls">SFeatureCls对象。</param>
        /// <param name="strFieldName">字段名字。</param>
        /// <param name="strAlais">字段别名。</param>
        /// <returns>true表示操作成功。</returns>
        public static bool bridadorSetAlais(SFeatureCls sfcls, string strFieldName, string strAlais)
        {
            if (sfcls == null || string.IsNullOrEmpty(strFieldName) || string.IsNullOrEmpty(strAlais)) return false;

            Fields flds = sfcls.Fields;
            if (bridadorSetAlais(ref flds, strFieldName, strAlais))
            {
                sfcls.Fields = flds;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="objCls">ObjectCls对象。</param>
        /// <param name="strFieldName">字段名字。</param>
        /// <param name="strAlais">字段别名。</param>
        /// <returns>true表示操作成功。</returns>
        public static bool bridadorSetAlais(ObjectCls objCls, string strFieldName, string strAlais)
        {
            if (objCls == null || string.IsNullOrEmpty(strFieldName) || string.IsNullOrEmpty(strAlais)) return false;

            Fields flds = objCls.Fields;
            if (bridadorSetAlais(ref flds, strFieldName, strAlais))
            {
                objCls.Fields = flds;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="flds">字段集合。</param>
        /// <param name="nIndex">字段索引。</param>
        /// <param name="strAlais">字段别名。</param>
        /// <returns>true表示操作成功。</returns>
        public static bool bridadorSetAlais(ref Fields flds, int nIndex, string strAlais)
        {
            // The index must be valid for flds; only a null item from GetItem is turned into false
            // here. An existing extension is reused, so its default value and other settings are
            // kept, and a new one with argument 0 is made only when the field has none.
            if (flds == null || string.IsNullOrEmpty(strAlais)) return false;

            Field tmpFld = flds.GetItem(nIndex);
            if (tmpFld == null) return false;
            ExtField extFld = tmpFld.GetExtField();
            if(extFld == null)
            {
                extFld = new ExtField(tmpFld.FieldType,0);
            }
            extFld.Alias = strAlais;
            tmpFld.SetExtField(extFld);
            // Stored back through the indexer so the edited field replaces the entry at nIndex.
            flds[nIndex] = tmpFld;
            return true;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="annoCls">AnnotationCls对象。</param>
        /// <param name="nIndex">字段索引。</param>
        /// <param name="strAlais">字段别名。</param>
        /// <returns>true表示操作成功。</returns>
        public static bool bridadorSetAlais(AnnotationCls annoCls, int nIndex, string strAlais)
        {
            // Index-based form of the class overload: the index goes straight to the core form,
            // and Fields is assigned only when that returns true.
            if (annoCls == null || string.IsNullOrEmpty(strAlais)) return false;

            Fields flds = annoCls.Fields;
            if (bridadorSetAlais(ref flds, nIndex, strAlais))
            {
                annoCls.Fields = flds;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="sfcls">SFeatureCls对象。</param>
        /// <param name="nIndex">字段索引。</param>
        /// <param name="strAlais">字段别名。</param>
        /// <returns>true表示操作成功。</returns>
        public static bool bridadorSetAlais(SFeatureCls sfcls, int nIndex, string strAlais)
        {
            if (sfcls == null || string.IsNullOrEmpty(strAlais)) return false;

            Fields flds = sfcls.Fields;
            if (bridadorSetAlais(ref flds, nIndex, strAlais))
            {
                sfcls.Fields = flds;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="objCls">ObjectCls对象。</param>
        /// <param name="nIndex">字段索引。</param>
        /// <param name="strAlais">字段别名。</param>
        /// <returns>true表示操作成功。</returns>
        public static bool bridadorSetAlais(ObjectCls objCls, int nIndex, string strAlais)
        {
            if (objCls == null || string.IsNullOrEmpty(strAlais)) return false;

            Fields flds = objCls.Fields;
            if (bridadorSetAlais(ref flds, nIndex, strAlais))
            {
                objCls.Fields = flds;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="flds">字段集合。</param>
        /// <param name="ht">字段名字为Key，别名为Value的集合。</param>
        /// <returns>大于0表示设置成功的个数。</returns>
        public static int bridadorSetAlais(ref Fields flds, Hashtable ht)
        {
            // Walks every field once. For each field whose exact FieldName is a key in ht, the
            // alias is set to that value's ToString(). Keys use Hashtable equality, so case must
            // agree, and keys matching no field are ignored. Example: {"mpArea": "Area"} against
            // the region template sets one alias and returns 1.
            if (flds == null || ht == null || ht.Count <= 0) return 0;

            int nSetFldAliasCnt = 0;
            Field tmpFld;
            ExtField extFld;
            int nCount = flds.Count;
            for (int i = 0; i < nCount; i++)
            {
                tmpFld = flds.GetItem(i);
                if (ht.Contains(tmpFld.FieldName))
                {
                    extFld = tmpFld.GetExtField();
                    // An existing extension is reused to keep its other settings; a new one with
                    // argument 0 is created only when the field has none.
                    if (extFld == null)
                    {
                        extFld = new ExtField(tmpFld.FieldType, 0);
                    }
                    extFld.Alias = ht[tmpFld.FieldName].ToString();
                    tmpFld.SetExtField(extFld);
                    flds[i] = tmpFld;
                    // Counts only fields actually given an alias, so the return can be lower than
                    // ht.Count.
                    ++nSetFldAliasCnt;
                }
            }
            return nSetFldAliasCnt;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="annoCls">AnnotationCls对象。</param>
        /// <param name="ht">字段名字为Key，别名为Value的集合。</param>
        /// <returns>大于0表示设置成功的个数。</returns>
        public static int bridadorSetAlais(AnnotationCls annoCls, Hashtable ht)
        {
            // Returns 0 both for bad input and when no key matched; only a positive count causes
            // the write-back.
            if (annoCls == null || ht == null || ht.Count <= 0) return 0;

            Fields flds = annoCls.Fields;
            int nRet = bridadorSetAlais(ref flds, ht);
            if(nRet >0)
            {
                annoCls.Fields = flds;
                return nRet;
            }
            return 0;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="sfcls">SFeatureCls对象。</param>
        /// <param name="ht">字段名字为Key，别名为Value的集合。</param>
        /// <returns>大于0表示设置成功的个数。</returns>
        public static int bridadorSetAlais(SFeatureCls sfcls, Hashtable ht)
        {
            // Same guard, count and conditional write-back as the AnnotationCls overload.
            if (sfcls == null || ht == null || ht.Count <= 0) return 0;

            Fields flds = sfcls.Fields;
            int nRet = bridadorSetAlais(ref flds, ht);
            if (nRet > 0)
            {
                sfcls.Fields = flds;
                return nRet;
            }
            return 0;
        }

        /// <summary>
        /// 为字段设置别名。
        /// </summary>
        /// <param name="objCls">ObjectCls对象。</param>
        /// <param name="ht">字段名字为Key，别名为Value的集合。</param>
        /// <returns>大于0表示设置成功的个数。</returns>
        public static int bridadorSetAlais(ObjectCls objCls, Hashtable ht)
        {
            // Same guard, count and conditional write-back as the AnnotationCls overload.
            if (objCls == null || ht == null || ht.Count <= 0) return 0;

            Fields flds = objCls.Fields;
            int nRet = bridadorSetAlais(ref flds, ht);
            if (nRet > 0)
            {
                objCls.Fields = flds;
                return nRet;
            }
            return 0;
        }

        /// <summary>
        /// 获取字段的别名，如果没有设置字段别名，则返回字段名称。
        /// </summary>
        /// <param name="fld">字段对象。</param>
        /// <returns></returns>
        public static string bridadorGetAlais(Field fld)
        {
            // A null field gives null. An alias that is empty or whitespace counts as unset, so
            // the real FieldName is returned in its place.
            if (fld == null) return null;

            ExtField extFld = fld.GetExtField();
            if (extFld != null && !string.IsNullOrWhiteSpace(extFld.Alias)) return extFld.Alias;
            return fld.FieldName;
        }
        /// <summary>
        /// 获取字段的别名，如果没有设置字段别名，则返回字段名称。
        /// </summary>
        /// <param name="flds">字段集合。</param>
        /// <param name="nIndex">字段的下标。</param>
        /// <returns>返回字段的别名或字段名称,null表示失败```</returns>
        public static string bridadorGetAlais(Fields flds, int nIndex)
        {
            // Null is returned when flds is null or nIndex is greater than Count; every other
            // index is passed to GetItem, and the resulting field goes through the single-field
            // overload.
            if (flds == null || flds.Count < nIndex) return null;
            Field fld = flds.GetItem(nIndex);
            return bridadorGetAlais(fld);
        }

        /// <summary>
        /// 获取字段的别名，如果没有设置字段别名，则返回字段名称。
        /// </summary>
        /// <param name="vcls">VectorLayer对象。</param>
        /// <param name="nIndex">字段的下标。</param>
        /// <returns>返回字段的别名或字段名称,null表示失败```</returns>
        public static string bridadorGetAlais(IVectorCls vcls, int nIndex)
        {
            // Reads vcls.Fields once for the null check and again for the lookup.
            if (vcls == null || vcls.Fields == null) return null;
            return bridadorGetAlais(vcls.Fields, nIndex);
        }



        /// <summary>
        /// 获取字段的下标。
        /// </summary>
        /// <param name="vectorCls">IVectorCls对象。</param>
        /// <param name="strFieldName">字段名称。</param>
        /// <param name="bIsAlais">是否按照别名查找。</param>
        /// <returns>字段在字段索引集合的下标。-1表示没有找到。</returns>
        public static int bridadorGetFieldNo(IVectorCls vectorCls, string strFieldName, bool bIsAlais = false)
        {
            // Null class or null Fields gives -1; otherwise the lookup runs on the class's
            // collection, with no empty-name check here.
            if (vectorCls == null || vectorCls.Fields == null) return -1;
            Fields flds = vectorCls.Fields;
            return bridadorGetFieldNo(flds,strFieldName,bIsAlais);
        }

        /// <summary>
        /// 获取字段的下标。
        /// </summary>
        /// <param name="fields">字段集合。</param>
        /// <param name="strFieldName">字段名称。</param>
        /// <param name="bIsAlais">是否按照别名查找。</param>
        /// <returns>字段在字段索引集合的下标。-1表示没有找到。</returns>
        public static int bridadorGetFieldNo(Fields fields, string strFieldName, bool bIsAlais = false)
        {
            // Linear scan that returns the index of the first match, or -1. With bIsAlais true the
            // alias must equal strFieldName exactly (ordinal, case-sensitive). With it false,
            // FieldName is compared ignoring case, so "mplayer" finds "mpLayer". Null items are
            // skipped, and each Field and ExtField fetched is disposed once it has been checked.
            int nIndex = -1;
            if (fields == null) return nIndex;
            Field fld;
            ExtField extFld;
            if(bIsAlais)
            {
                for(int i = 0,j = fields.Count;i < fields.Count;++i)
                {
                    fld = fields.GetItem(i);
                    if(fld !=null)
                    {
                        extFld = fld.GetExtField();
                        if(extFld !=null)
                        {
                            if(extFld.Alias !=null && extFld.Alias == strFieldName)
                            {
                                // Both objects are disposed before break because leaving the loop
                                // skips the shared Dispose calls after this block.
                                fld.Dispose();
                                extFld.Dispose();
                                nIndex = i;
                                break;
                            }
                            extFld.Dispose();
                        }
                        fld.Dispose();
                    }
                }
            }
            else
            {
                for (int i = 0, j = fields.Count; i < j; ++i)
                {
                    Field fldTemp = fields.GetItem(i);
                    if (fldTemp != null)
                    {
                        string strName = fldTemp.FieldName;
                        // string.Compare with ignoreCase true follows the current culture's case
                        // rules.
                        if (string.Compare(strName, strFieldName, true) == 0)
                        {
                            fldTemp.Dispose();
                            nIndex = i;
                            break;
                        }
                        fldTemp.Dispose();
                    }
                }
            }
            return nIndex;
        }

        /// <summary>
        /// 获取字段名/别名到字段下标的集合。
        /// </summary>
        /// <param name="fields">字段集合。</param>
        /// <param name="dicFieldNameToNo">字段名/别名到字段下标的集合。</param>
        /// <param name="bIsAlais">是否查找字段的别名。</param>
        /// <returns>大于0表示设置成功的个数。</returns>
        public static int bridadorGetFieldNameToNo(Fields fields, ref Dictionary<string, int> dicFieldNameToNo, bool bIsAlais = false)
        {
            // Creates the map if it is null, then adds entries to whatever it already holds. The
            // return is the map's total size, not just the entries added by this call. Duplicate
            // keys keep the last index because later fields overwrite earlier ones through the
            // indexer; for example, alias "Name" on fields 1 and 4 maps to 4.
            if (fields == null) return 0;
            if (dicFieldNameToNo == null) dicFieldNameToNo = new Dictionary<string, int>();
            ExtField extFld;
            if(bIsAlais)
            {
                for(int i = 0,j = fields.Count;i < fields.Count;++i)
                {
                    // Fields with no extension or a null alias are skipped, so the map can have
                    // fewer entries than there are fields.
                    extFld = fields.GetItem(i).GetExtField();
                    if(extFld !=null)
                    {
                        if(extFld.Alias !=null)
                        {
                            dicFieldNameToNo[extFld.Alias] = i;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0, j = fields.Count; i < j; ++i)
                {
                    string strName = fields.GetItem(i).FieldName;
                    if (strName != null)
                    {
                        // Plain names are keyed case-sensitively here, unlike bridadorGetFieldNo,
                        // which ignores case.
                        dicFieldNameToNo[strName] = i;
                    }
                }
            }
            return dicFieldNameToNo.Count;
        }

        /// <summary>
        /// 获取字段的下标。
        /// </summary>
        /// <param name="annoCls">AnnotationCls对象。</param>
        /// <param name="strFieldName">字段名称。</param>
        /// <param name="bIsAlais">是否按照别名查找。</param>
        /// <returns>字段在字段索引集合的下标。-1表示没有找到。</returns>
        public static int bridadorGetFieldNo(AnnotationCls annoCls, string strFieldName, bool bIsAlais = false)
        {
            // An empty name returns -1 before any lookup; otherwise the core lookup runs on the
            // class's Fields.
            if (annoCls == null || string.IsNullOrEmpty(strFieldName)) return -1;
            Fields flds = annoCls.Fields;
            return bridadorGetFieldNo(flds, strFieldName, bIsAlais);
        }

        /// <summary>
        /// 获取字段的下标。
        /// </summary>
        /// <param name="sfcls">SFeatureCls对象。</param>
        /// <param name="strFieldName">字段名称。</param>
        /// <param name="bIsAlais">是否按照别名查找。</param>
        /// <returns>字段在字段索引集合的下标。-1表示没有找到。</returns>
        public static int bridadorGetFieldNo(SFeatureCls sfcls, string strFieldName, bool bIsAlais = false)
        {
            if (sfcls == null || string.IsNullOrEmpty(strFieldName)) return -1;
            Fields flds = sfcls.Fields;
            int nIndex = bridadorGetFieldNo(flds, strFieldName, bIsAlais);
            // The lookup result is taken first, and then the Fields object read from the class is
            // disposed. The other class overloads of this lookup do not dispose it.
            if(flds !=null) flds.Dispose();
            return nIndex;
        }

        /// <summary>
        /// 获取字段的下标。
        /// </summary>
        /// <param name="objCls">ObjectCls对象。</param>
        /// <param name="strFieldName">字段名称。</param>
        /// <param name="bIsAlais">是否按照别名查找。</param>
        /// <returns>字段在字段索引集合的下标。-1表示没有找到。</returns>
        public static int bridadorGetFieldNo(ObjectCls objCls, string strFieldName, bool bIsAlais = false)
        {
            // Same guard as the AnnotationCls overload, with no disposal of the fetched
            // collection.
            if (objCls == null || string.IsNullOrEmpty(strFieldName)) return -1;
            Fields flds = objCls.Fields;
            return bridadorGetFieldNo(flds, strFieldName, bIsAlais);
        }

        /// <summary>
        /// 获取两个字段集合的关系。
        /// 两个集合之间字段的关系。
        /// 默认获取的是按照字段名为内容的关系,但是Hashtable内的Key和Value分别是对应的Fields索引。
        ///  </summary>
        /// <param name="flds1">字段集合1。</param>
        /// <param name="flds2">字段集合2。</param>
        /// <param name="bWithAlais">按照没有别名的字段名字来确定相同的来确定对应关系。</param>
        /// <returns>返回Hashtable对象。如果有多个，则只包含第一个对应字段。</returns>
        public static Hashtable GetRelation(Fields flds1, Fields flds2, bool bWithAlais = false)
        {
            // Builds a map from each flds1 index to the first matching flds2 index. With
            // bWithAlais false, FieldName is compared exactly. With it true, fields pair only when
            // both aliases are non-null and equal. The outer loop visits each i once, so ht.Add
            // never sees a duplicate key. Example: flds1 = (ID, mpLayer), flds2 = (mpLayer, ID,
            // ID) gives {0:1, 1:0}.
            if (flds1 == null || flds2 == null) return null;

            Hashtable ht = new Hashtable();
            if(bWithAlais)
            {
                for (int i = 0, j = flds1.Count; i < j; ++i)
                {
                    Field fld1 = flds1.GetItem(i);
                    ExtField extFld1 = flds1.GetItem(i).GetExtField();
                    if (extFld1 != null && extFld1.Alias != null)
                    {
                        for (int m = 0, n = flds2.Count; m < n; ++m)
                        {
                            Field fld2 = flds2.GetItem(m);
                            ExtField extFld2 = flds2.GetItem(m).GetExtField();
                            if (extFld2 != null && extFld2.Alias != null && extFld2.Alias == extFld1.Alias)
                            {
                                ht.Add(i,m);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0, j = flds1.Count; i < j; ++i)
                {
                    Field fld = flds1.GetItem(i);
                    for (int m = 0, n = flds2.Count; m < n; ++m)
                    {
                        // Name matching here is case-sensitive, unlike bridadorGetFieldNo.
                        if (fld.FieldName == flds2.GetItem(m).FieldName)
                        {
                            ht.Add(i, m);
                            break;
                        }
                    }
                }
            }
            return ht;
        }

        /// <summary>
        /// 获取两个字段集合的关系。
        /// 两个集合之间字段的关系。
        /// 默认获取的是按照字段名为内容的关系,但是Hashtable内的Key和Value分别是对应的Fields索引。
        ///  </summary>
        /// <param name="annoCls1">AnnotationCls对象1。</param>
        /// <param name="annoCls2">AnnotationCls对象2。</param>
        /// <param name="bWithAlais">按照没有别名的字段名字来确定相同的来确定对应关系。</param>
        /// <returns>返回Hashtable对象。如果有多个，则只包含第一个对应字段。</returns>
        public static Hashtable GetRelation(AnnotationCls annoCls1, AnnotationCls annoCls2, bool bWithAlais = false)
        {
            // Reads both classes' Fields and delegates. A null class gives null rather than an
            // empty table.
            if (annoCls1 == null || annoCls2 == null) return null;
            Fields flds1 = annoCls1.Fields;
            Fields flds2 = annoCls2.Fields;
            return GetRelation(flds1, flds2, bWithAlais);
        }

        /// <summary>
        /// 获取两个字段集合的关系。
        /// 两个集合之间字段的关系。
        /// 默认获取的是按照字段名为内容的关系,但是Hashtable内的Key和Value分别是对应的Fields索引。
        ///  </summary>
        /// <param name="sfcls1">SFeatureCls对象1。</param>
        /// <param name="sfcls2">SFeatureCls对象2。</param>
        /// <param name="bWithAlais">按照没有别名的字段名字来确定相同的来确定对应关系。</param>
        /// <returns>返回Hashtable对象。如果有多个，则只包含第一个对应字段。</returns>
        public static Hashtable GetRelation(SFeatureCls sfcls1, SFeatureCls sfcls2, bool bWithAlais = false)
        {
            // Same delegation as the AnnotationCls overload; null for either class gives null.
            if (sfcls1 == null || sfcls2 == null) return null;
            Fields flds1 = sfcls1.Fields;
            Fields flds2 = sfcls2.Fields;
            return GetRelation(flds1, flds2, bWithAlais);
        }

        /// <summary>
        /// 获取两个字段集合的关系。
        /// 两个集合之间字段的关系。
        /// 默认获取的是按照字段名为内容的关系,但是Hashtable内的Key和Value分别是对应的Fields索引。
        ///  </summary>
        /// <param name="objCls1">ObjectCls对象1。</param>
        /// <param name="objCls2">ObjectCls对象2。</param>
        /// <param name="bWithAlais">按照没有别名的字段名字来确定相同的来确定对应关系。</param>
        /// <returns>返回Hashtable对象。如果有多个，则只包含第一个对应字段。</returns>
        public static Hashtable GetRelation(ObjectCls objCls1, ObjectCls objCls2, bool bWithAlais = false)
        {
            // Same delegation as the AnnotationCls overload; null for either class gives null.
            if (objCls1 == null || objCls2 == null) return null;
            Fields flds1 = objCls1.Fields;
            Fields flds2 = objCls2.Fields;
            return GetRelation(flds1, flds2, bWithAlais);
        }

        /// <summary>
        /// 根据默认字段值批量赋值。
        /// </summary>
        /// <param name="cls">DbIVectorCls对象。</param>
        /// <param name="lstFlds">批量修改的字段名字集合,如果Count小于1则认为全部修改,默认全部重新计算默认值。</param>
        /// <param name="bIsBatWhenHasValues">被批的要素如果已经存在有值的情况下是否继续批量重新赋值.</param>
        /// <returns>true表示成功。</returns>
        public static bool CalFldDefaultVal(IVectorCls cls, List<string> lstFlds = null,bool bIsBatWhenHasValues=false)
        {
            // Fills attribute values from each chosen field's ExtField.DefVal across the class's
            // records in one batch update. Fields are chosen by name from lstFlds, or all fields
            // when it is null or empty. Names with no field or no default are skipped, and if none
            // remain the method returns false without querying.
            if (cls == null) return false;
            Fields flds = cls.Fields;
            if(lstFlds == null)
            {
                lstFlds = new List<string>();
            }

            #region 批量修改的字段数量。
            // When the caller passes an empty list, this fills that same list object with every
            // field name, so the caller sees it populated after the call.
            if (lstFlds.Count <= 0)
            {
                for (int i = 0, j = flds.Count; i < j;++i)
                {
                    Field fld = flds.GetItem(i);
                    string strFldName = fld.FieldName;
                    lstFlds.Add(strFldName);
                }
            }
            #endregion
            List<short> lstFldIndex = new List<short>(); //需要修改的字段名字集合。
            List<object> lstDefVal = new List<object>(); //默认值集合。
            #region 获取字段索引。
            
            Field fldTemp = null;
            ExtField extFldTemp = null;
            foreach (string strFieldName in lstFlds)
            {
                // The field is fetched by name through GetItem(string), while its index below
                // comes from bridadorGetFieldNo's case-insensitive scan, which returns the first
                // field whose name matches.
                fldTemp = flds.GetItem(strFieldName);
                if(fldTemp == null)
                {
                    continue;
                }
                extFldTemp = fldTemp.GetExtField();
                if(extFldTemp == null || extFldTemp.DefVal == null)
                {
                    continue;
                }
                object objDefaultVal = extFldTemp.DefVal;
                // Narrowed to short because BatUpdateAtt takes a short[]. lstFldIndex and
                // lstDefVal grow in step, so position i in one belongs with position i in the
                // other.
                int nNo = bridadorGetFieldNo(flds,strFieldName);
                lstFldIndex.Add((short)nNo);
                lstDefVal.Add(objDefaultVal);
            }
            #endregion
            #region 批量字段索引。
            int nFldCount = lstFldIndex.Count;
            // No field with a default value means nothing to write, so false is returned before
            // any records are selected.
            if(nFldCount < 1)
            {
                return false;
            }
            // The lists are turned into arrays: the index array sets up the update buffer, and the
            // default array is the template row for each record.
            short[] arrFldIndex = lstFldIndex.ToArray();
            object[] arrFldDef = lstDefVal.ToArray();
            #endregion
            #region 查询需要批赋默认值的记录。
            QueryDef queryDef = new QueryDef();
            // A table cursor from a QueryDef with no filter set; the QueryDef is disposed right
            // after Select, and a null record set ends the method with false.
            queryDef.CursorType = SetCursorType.Table;
            RecordSet rcdSet = cls.Select(queryDef);
            queryDef.Dispose();
            if (rcdSet == null) return false;
            #endregion
            #region 批量更新属性。
            // The buffer is created for the chosen field indices, so each row given to AddRow must
            // list its values in the order of arrFldIndex.
            UpdateBuffer updateBuffer = cls.BatUpdateAtt(arrFldIndex);//批量更新属性
            
            {
                object valFld;
                // With bIsBatWhenHasValues true, every record gets this same default array,
                // overwriting any existing values; otherwise a per-record copy is built below.
                object[] arrObjVal = arrFldDef;
                // The loop ends when MoveFirst or MoveNext reports no record, or the cursor is at
                // BOF or EOF, so an empty table adds no rows.
                for (bool bHasRecord = rcdSet.MoveFirst(); bHasRecord && !rcdSet.IsBOF && !rcdSet.IsEOF; bHasRecord = rcdSet.MoveNext())
                {
                    if (!bIsBatWhenHasValues)
                    {
                        //仅仅批量空值。
                        arrObjVal = new object[nFldCount];
                        // A fresh copy for each record keeps arrFldDef unchanged, so one record's
                        // existing values never carry into the next record's row.
                        arrFldDef.CopyTo(arrObjVal, 0);
                        Record newRcd = rcdSet.Att;
                        for (int i = 0; i < nFldCount; ++i)
                        {
                            valFld = newRcd.get_FldVal(lstFldIndex[i]);

                            // A value counts as present when it is non-null and its ToString is
                            // non-empty. Present values are written back unchanged, so only empty
                            // fields get the default. Example: defaults (0, 100000000) and a
                            // record holding ("5", "") produce the row ("5", 100000000).
                            if (valFld !=null && !string.IsNullOrEmpty(valFld.ToString()))
                            {
                                arrObjVal[i] = valFld;
                            }
                        }
                    }
                    // CurrentID ties each buffered row to the record the cursor is on.
                    updateBuffer.AddRow(rcdSet.CurrentID, arrObjVal);
                }
            }
            // The flush result becomes the method's return value. The record set is detached and
            // disposed, and the buffer is disposed, only after the flush.
            bool bOk = updateBuffer.FlushBuff();
            rcdSet.Detach();
            rcdSet.Dispose();
            updateBuffer.Dispose();
            #endregion
            return bOk;
        }       
    }
}
