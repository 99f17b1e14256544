using Bridador.BaseOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Convert;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Bridador.BaseGisOper
{
    public static partial class BaseClsOper
    {
        /// <summary>
        /// Copies records from the class at strUrlFrom into a target class that is already open. A
        /// null target or an empty or whitespace URL returns false before anything is opened. The
        /// source is loaded through bridadorGetTempClsFromUrl with strExp, and the copy itself is
        /// done by the class-to-class overload, called with null as its third argument.
        /// </summary>
        public static bool bridadorClsCopy(IVectorCls vclsTo, string strUrlFrom, string strExp = null, bool bClear = true, bool bAppendFld = true)
        {
            if (null == vclsTo)
                return false;
            if (string.IsNullOrWhiteSpace(strUrlFrom))
                return false;
            IVectorCls vclsFrom = BaseGisOper.BaseClsOper.bridadorGetTempClsFromUrl(strUrlFrom, strExp);
            bool bDone = BaseGisOper.BaseClsOper.bridadorClsCopy(vclsTo, vclsFrom, (string)null, bClear, bAppendFld);
            // The temporary source was opened by this method through bridadorGetTempClsFromUrl, so
            // it is closed here whatever the copy returned.
            vclsFrom.Close();
            return bDone;
        }
        /// <summary>
        /// Same as the overload above, but the target is opened here from strUrlTo. Its class kind
        /// follows the data type that BaseUrlOper.GetDataTypeByUrl derives from the URL. A Point
        /// type opens an SFeatureCls, Anno an AnnotationCls and ObjAtt an ObjectCls.
        /// </summary>
        public static bool bridadorClsCopy(string strUrlTo, string strUrlFrom, string strExp = null, bool bClear = true, bool bAppendFld = true)
        {
            if (string.IsNullOrWhiteSpace(strUrlTo))
                return false;
            if (string.IsNullOrWhiteSpace(strUrlFrom))
                return false;
            BridadorDataType iTypeTo = BaseUrlOper.GetDataTypeByUrl(strUrlTo);
            IVectorCls vclsTo = null;
            if (BridadorDataType.Point == iTypeTo)
            {
                vclsTo = new SFeatureCls();
                vclsTo.Open(strUrlTo);
            }
            else if (BridadorDataType.Anno == iTypeTo)
            {
                vclsTo = new AnnotationCls();
                vclsTo.Open(strUrlTo);
            }
            else if (BridadorDataType.ObjAtt == iTypeTo)
            {
                vclsTo = new ObjectCls();
                vclsTo.Open(strUrlTo);
            }
            else
                return false;
            // This line is reached only after the target was opened, so a URL of an unsupported
            // type returns false without ever creating the temporary source.
            IVectorCls vclsFrom = BaseGisOper.BaseClsOper.bridadorGetTempClsFromUrl(strUrlFrom, strExp);
            bool bDone = BaseGisOper.BaseClsOper.bridadorClsCopy(vclsTo, vclsFrom, (string)null, bClear, bAppendFld);
            vclsFrom.Close();
            return bDone;
        }
        /// <summary>
        /// 转换注记类到点类
        /// </summary>
        /// <param name="acls"></param>
        /// <param name="sfcls"></param>
        /// <returns></returns>
        public static short CnvAnnClsToPntCls(AnnotationCls acls, SFeatureCls sfcls)
        {
            // Returns 0 only for a null argument. Otherwise it returns 1, even when the annotation
            // class is empty and nothing is appended.
            if (null == acls || null == sfcls)
                return 0;
            IGeometry geomAnn = default(IGeometry);
            RecordSet recs;
            GeomInfo geomInfo = null;
            // A single default point info object is shared by every point appended below.
            PntInfo pntInfo = new PntInfo();

            Fields fldsAnn = acls.Fields;

            // The query is passed to Select with only its cursor type set.
            QueryDef queryDef = new QueryDef();
            queryDef.CursorType = SetCursorType.UpdateCursor;
            recs = acls.Select(queryDef);

            // The walk runs only when the class reports records. The record set is detached and
            // disposed inside this branch.
            if (acls.Count > 0)
            {
                recs.MoveFirst();
                do
                {
                    // A current ID of 0 or less stops the walk at once, and no further records are
                    // read.
                    if (recs.CurrentID <= 0)
                        break;

                    Record rds = default(Record);
                    recs.Get(ref geomAnn, ref rds, ref geomInfo);
                    // An annotation whose geometry comes back null is skipped, but the cursor
                    // still advances.
                    if (null != geomAnn)
                    {
                        // Each annotation becomes one point at the lower-left corner of its
                        // bounding rectangle, with Z set to 0. For example, a rectangle from (100,
                        // 200) to (140, 215) yields the point (100, 200, 0).
                        Rect rt = geomAnn.CalRect();
                        Dot3D dotLowerLeft = new Dot3D(rt.XMin, rt.YMin, 0);
                        GeoPoints points = new GeoPoints();
                        points.Append(dotLowerLeft);
                        // The annotation's own attribute record is appended together with the
                        // point.
                        sfcls.Append(points, rds, pntInfo);
                    }
                    recs.MoveNext();
                } while (!recs.IsEOF);
                recs.Detach();
                recs.Dispose();
            }
            queryDef.Dispose();
            return 1;
        }
        /// <summary>
        /// 转换点类到注记类
        /// </summary>
        /// <param name="acls"></param>
        /// <param name="sfcls"></param>
        /// <returns></returns>
        public static short CnvPntClsToAnnCls(AnnotationCls acls, SFeatureCls sfcls)
        {
            // Same contract as CnvAnnClsToPntCls: 0 for a null argument, 1 otherwise, whether or
            // not any point was converted.
            if (null == acls || null == sfcls)
                return 0;
            IGeometry geomPnt = default(IGeometry);
            RecordSet recs;
            GeomInfo geomInfo = null;

            QueryDef queryDef = new QueryDef();
            queryDef.CursorType = SetCursorType.UpdateCursor;
            recs = sfcls.Select(queryDef);

            if (sfcls.Count > 0)
            {
                recs.MoveFirst();
                do
                {
                    if (recs.CurrentID <= 0)
                        break;
                    Record rds = default(Record);
                    recs.Get(ref geomPnt, ref rds, ref geomInfo);
                    // Only the first dot of each point geometry is used, and the cast expects the
                    // record set to hand back GeoPoints.
                    Dot3D dt = (geomPnt as GeoPoints).GetItem(0);
                    GeoPoints gpts = new GeoPoints();
                    gpts.Append(dt);

                    // Each point becomes a text annotation with empty text, height and width 14,
                    // and its anchor at the point's X and Y. It carries the point's attribute
                    // record, and no annotation info object is supplied.
                    TextAnno text = new TextAnno();
                    text.Text = "";
                    AnnInfo ai = null;
                    Record rdsTmp = new Record();
                    GeomInfo gi = ai;
                    text.Height = 14;
                    text.Width = 14;
                    text.SetAnnInfo(ai);
                    text.AnchorDot = new Dot(dt.X, dt.Y);
                    acls.Append(text, rds, gi);
                    recs.MoveNext();
                } while (!recs.IsEOF);
                recs.Detach();
                recs.Dispose();
            }
            queryDef.Dispose();
            return 1;
        }
        /// <summary>
        /// 修订图层输入
        /// </summary>
        /// <param name="sfclsTo"></param>
        /// <param name="sfclsFrom"></param>
        /// <param name="bClear"></param>
        /// <param name="bAppend"></param>
        /// <returns></returns>
        public static bool bridadorClsMapImport(IVectorCls sfclsTo, IVectorCls sfclsFrom,
            bool bClear = true, bool bAppend = true)
        {
            if (null == sfclsFrom || null == sfclsTo)
                return false;
            // Builds the field relation with BaseFldOper.GetRelation, passing the target fields
            // first, and hands it to the Hashtable overload. Both Fields objects are disposed once
            // the relation exists.
            Fields fldsFrom = sfclsFrom.Fields;
            Fields fldsTo = sfclsTo.Fields;
            Hashtable ht =  BaseFldOper.GetRelation(fldsTo, fldsFrom, false);
            fldsFrom.Dispose();
            fldsTo.Dispose();
            return bridadorClsMapImport(sfclsTo,sfclsFrom,ht,bClear,bAppend);
        }
        /// <summary>
        /// Copies the source into a new class in the temporary database and imports from that copy
        /// with bridadorClsMapImportEx. That method renames, reorders and rewrites the fields of
        /// the class it gets as source, so sfclsFrom itself keeps its schema. ht maps target field
        /// index to source field index.
        /// </summary>
        public static bool bridadorClsMapImport(IVectorCls sfclsTo, IVectorCls sfclsFrom, Hashtable ht,
            bool bClear = true, bool bAppend = true)
        {
            if (null == sfclsFrom || null == sfclsTo ||null ==ht)
                return false;
            DataBase vtmpDB = MapGIS.GeoDataBase.DataBase.OpenTempDB();
            IVectorCls sfclsTmp = null;
            // Only annotation, attribute and point classes get a temporary copy. For other types
            // sfclsTmp stays null, and the null check in bridadorClsMapImportEx then returns
            // false.
            switch (sfclsFrom.ClsType)
            {
                // Each temporary class gets a new GUID as its name, so repeated imports in the
                // same temporary database create distinct classes. Each is created with the
                // source's fields.
                case XClsType.Anno:
                    sfclsTmp = new AnnotationCls(vtmpDB);
                    (sfclsTmp as AnnotationCls).Create(System.Guid.NewGuid().ToString(), (AnnType)(-1), 0, 0, sfclsFrom.Fields);
                    break;
                case XClsType.AttrDoc:
                    sfclsTmp = new ObjectCls(vtmpDB);
                    (sfclsTmp as ObjectCls).Create(System.Guid.NewGuid().ToString(), 0, 0, sfclsFrom.Fields);
                    break;
                // The point case casts the source to SFeatureCls to reuse its geometry type for
                // the copy.
                case XClsType.Point:
                    sfclsTmp = new SFeatureCls(vtmpDB);
                    (sfclsTmp as SFeatureCls).Create(System.Guid.NewGuid().ToString(), (sfclsFrom as SFeatureCls).GeomType, 0, 0, sfclsFrom.Fields);
                    break;
                default:
                    break;
            }
            if (null != sfclsTmp)
            {
                // DataConvert copies the source records into the temporary class. A Convert result
                // of 0 or less ends the import with false after the converter is closed and
                // disposed.
                DataConvert map = new DataConvert();
                map.OpenSource(sfclsFrom);
                map.OpenDestination(sfclsTmp);
                if (map.Convert() <= 0)
                {
                    map.Close();
                    map.Dispose();
                    return false;
                }
                map.Close();
                map.Dispose();
            }
            // A source class with no records also ends as false here, because
            // bridadorClsMapImportEx rejects a source whose Count is 0 or less.
            return bridadorClsMapImportEx(sfclsTo, sfclsTmp, ht, bClear, bAppend);
        }
        /// <summary>
        /// 20160209 更换关联方式,先关联字段,在修改字段名称
        /// 修订图层输入方法
        /// </summary>
        /// <param name="sfclsTo">接受数据的图层</param>
        /// <param name="sfclsFrom">需要输入的数据图层</param>
        /// <param name="ht">字段关联,按照sfclsTo在前面排</param>
        /// <param name="bClear">是否清除目标数据</param>
        /// <param name="bAppend">是否追加新字段</param>
        /// <returns></returns>
        public static bool bridadorClsMapImportEx2(IVectorCls sfclsTo, IVectorCls sfclsFrom, Hashtable ht, bool bClear = true, bool bAppend = true)
        {
            // Works like bridadorClsMapImportEx but renames related source fields in two passes
            // through unique temporary names. It also aligns null flags and the Editable setting,
            // and it writes the schema changes to sfclsFrom itself instead of to a copy.
            if (null == sfclsTo || null == sfclsFrom || null == ht)
                return false;
            Fields fldsTo = sfclsTo.Fields;
            Fields fldsFrom = sfclsFrom.Fields;
            if (null == fldsFrom || null == fldsTo)
                return false;
            Dictionary<string, string> dict = new Dictionary<string, string>(); 
            // Every key must be an int. Each value goes through Convert.ToInt32, so a null value
            // reads as source field 0. A pair whose source or target index yields no field is
            // skipped.
            foreach (int indexto in ht.Keys)
            {
                Field fldFrom = fldsFrom.GetItem(Convert.ToInt32(ht[indexto]));
                Field fldTo = fldsTo.GetItem(indexto);
                if (null == fldFrom || null == fldTo)
                {
                    continue;
                }
                string tempGuid = null;
                while (true)
                {
                    // A temporary name is "Temp" followed by the first 16 hex digits of a new
                    // GUID, 20 characters in all. It is drawn again until no source field already
                    // has that name.
                    tempGuid = "Temp" + Guid.NewGuid().ToString().Replace("-", "");
                    tempGuid = tempGuid.Substring(0, 20);
                    if (fldsFrom.IndexOf(tempGuid) < 0)
                        break;
                }
                // Renaming straight to target names would give two source fields one name when
                // names are exchanged. Example: target [A, B], source [A, B, C] and ht {0→1, 1→0}
                // turn the source into [T2, T1, C] here. The delete pass then finds no A or B, and
                // the rename pass yields [B, A, C], so the old A field is now named B and the old
                // B field is named A.
                fldFrom.FieldName = tempGuid;
                dict[fldFrom.FieldName]=fldTo.FieldName;//保存关联后的from属性名, to 属性名
                fldsFrom.SetItem(Convert.ToInt32(ht[indexto]), fldFrom);
                
                fldFrom.Dispose();
                fldTo.Dispose();
            }
            //删除from中与关联的to属性同名的属性
            foreach (KeyValuePair<string, string> keyvalue in dict)
            {
                string strOld = keyvalue.Value;
                fldsFrom.DeleteField(strOld);
            }
            //修改from属性 名称为 to属性名称
            foreach (KeyValuePair<string,string> keyvalue  in dict)
            {
                string strTempFrom = keyvalue.Key;
                string StrNameTo = keyvalue.Value;
                 // The field is looked up by its temporary name because the deletions above may
                 // have shifted its position.
                 int indexNewFrom = BaseFldOper.bridadorGetFieldNo(fldsFrom, strTempFrom, false);
                 if (indexNewFrom < 0)
                 {
                     continue;
                 }
                 Field fldnew = fldsFrom.GetItem(indexNewFrom);
                 if (null == fldnew)
                     continue;
                 fldnew.FieldName = StrNameTo;
                 fldsFrom.SetItem(indexNewFrom, fldnew);

            }
            // Unrelated target positions are those missing from ht's keys. With every key a valid
            // target index there are exactly fldsTo.Count − ht.Count of them. Example: five target
            // fields and keys {0, 2} give indexNo [1, 3, 4], and those three target fields are
            // appended to the source.
            if (fldsTo.Count > ht.Count)
            {
                //将to多余的属性直接增加到 from的属性中
                int ind = 0;
                int[] indexTo = new int[ht.Count];
                int[] indexNo = new int[fldsTo.Count - ht.Count];
                ht.Keys.CopyTo(indexTo, 0);
                for (int indexall = 0; indexall < fldsTo.Count; indexall++)
                {
                    if (indexTo.Contains(indexall))
                        continue;
                    indexNo[ind++] = indexall;
                }
                int lenindexNo = indexNo.Length;
                
                for (int j = 0; j < lenindexNo; j++)
                {
                    fldsFrom.AppendField(fldsTo.GetItem(indexNo[j]));
                }
            }
            
            // A source field whose name the target lacks is either appended to the target when
            // bAppend is set, or listed for removal from the source after the target schema is
            // stored.
            List<string> fldsNames = new List<string>();
            int index = 0;
            int lenfrom = fldsFrom.Count;
            for (int a = 0; a < lenfrom; a++)
            {
                string fldNamefrom = fldsFrom.GetItem(a).FieldName;
                index = BaseFldOper.bridadorGetFieldNo(fldsTo, fldNamefrom, false);
                if (index < 0)
                {
                    if (bAppend)
                    {
                        fldsTo.AppendField(fldsFrom.GetItem(a));
                    }
                    else
                    {
                        fldsNames.Add(fldsFrom.GetItem(a).FieldName);
                    }
                }
            }
            // The target is cleared before its new schema is assigned. The Fields are then read
            // back from the class, so the later lookups see the stored schema.
            if (bClear)
                sfclsTo.Clear();
            sfclsTo.Fields = fldsTo;
            fldsTo = sfclsTo.Fields;


            // Removal runs after the target schema is stored, so with bAppend false these fields
            // end up in neither class.
            foreach (string strname in fldsNames)
            {
                fldsFrom.DeleteField(strname);
            }


            // The source fields are reordered to the target order, so both tables keep the same
            // field at the same position when the records are converted. A target field still
            // missing from the source (a skipped pair) is appended to the source first.
            index = 0;
            int count = fldsTo.Count;
            for (int i = 0; i < count; i++)
            {
                string fldName = fldsTo.GetItem(i).FieldName;
                index = BaseFldOper.bridadorGetFieldNo(fldsFrom, fldName, false);
                if (index < 0)
                {
                    fldsFrom.AppendField(fldsTo.GetItem(i));
                    index = fldsFrom.Count - 1;
                }
                if (index != i)
                {
                    fldsFrom.Move(index, i);
                }
            }
            // A source field with a same-named target field takes the target's extended field
            // settings when their null flags differ. When mask length or Editable differ, and for
            // String and Int also when field length differs, it takes the target's field length,
            // mask length and Editable. Any changed field is written back by name.
            lenfrom = fldsFrom.Count;
            for (int k = 0; k < lenfrom; k++)
            {
                Field fldFrom = fldsFrom.GetItem(k);
                if (fldFrom.FieldType == FieldType.Blob)
                {
                    Field fldTo = fldsTo.GetItem(fldFrom.FieldName);
                    if (null != fldTo)
                    {
                        bool bSet = false;
                        ExtField extFildFrom = fldFrom.GetExtField();
                        ExtField extFildTo = fldTo.GetExtField();
                        if (null != extFildTo && null != extFildFrom)
                        {
                            if (extFildFrom.IsNull != extFildTo.IsNull)
                            {
                                fldFrom.SetExtField(extFildTo);
                                bSet = true;
                            }
                        }
                        if (fldFrom.MskLength != fldTo.MskLength || fldFrom.Editable != fldTo.Editable)
                        {
                            fldFrom.FieldLength = fldTo.FieldLength;
                            fldFrom.MskLength = fldTo.MskLength;
                            fldFrom.Editable = fldTo.Editable;
                            bSet = true;
                        }
                        if (bSet)
                        {
                            fldsFrom.SetItem(fldFrom.FieldName, fldFrom);
                        }
                        fldTo.Dispose();
                    }
                }
                else if (fldFrom.FieldType == FieldType.String)
                {
                    Field fldTo = fldsTo.GetItem(fldFrom.FieldName);
                    if (null != fldTo)
                    {
                        bool bSet = false;
                        ExtField extFildFrom = fldFrom.GetExtField();
                        ExtField extFildTo = fldTo.GetExtField();
                        if (null != extFildTo && null != extFildFrom)
                        {
                            if (extFildFrom.IsNull != extFildTo.IsNull)
                            {
                                fldFrom.SetExtField(extFildTo);
                                bSet = true;
                            }
                        }
                        if (fldFrom.MskLength != fldTo.MskLength || fldFrom.FieldLength != fldTo.FieldLength
                            || fldFrom.Editable != fldTo.Editable)
                        {
                            fldFrom.FieldLength = fldTo.FieldLength;
                            fldFrom.MskLength = fldTo.MskLength;
                            fldFrom.Editable = fldTo.Editable;
                            bSet = true;
                        }
                        if (bSet)
                        {
                            fldsFrom.SetItem(fldFrom.FieldName, fldFrom);
                        }

                        fldTo.Dispose();
                    }
                }
                else if (fldFrom.FieldType == FieldType.Int)
                {
                    Field fldTo = fldsTo.GetItem(fldFrom.FieldName);
                    if (null != fldTo)
                    {
                        bool bSet = false;
                        ExtField extFildFrom = fldFrom.GetExtField();
                        ExtField extFildTo = fldTo.GetExtField();
                        if (null != extFildTo && null != extFildFrom)
                        {
                            if (extFildFrom.IsNull != extFildTo.IsNull)
                            {
                                fldFrom.SetExtField(extFildTo);
                                bSet = true;
                            }
                        }
                        if (fldFrom.MskLength != fldTo.MskLength || fldFrom.FieldLength != fldTo.FieldLength
                            || fldFrom.Editable != fldTo.Editable)
                        {
                            fldFrom.FieldLength = fldTo.FieldLength;
                            fldFrom.MskLength = fldTo.MskLength;
                            fldFrom.Editable = fldTo.Editable;
                            bSet = true;
                        }
                        if (bSet)
                        {
                            fldsFrom.SetItem(fldFrom.FieldName, fldFrom);
                        }
                        fldTo.Dispose();
                    }
                }
                else
                {
                    Field fldTo = fldsTo.GetItem(fldFrom.FieldName);
                    if (null != fldTo)
                    {
                        bool bSet = false;
                        ExtField extFildFrom = fldFrom.GetExtField();
                        ExtField extFildTo = fldTo.GetExtField();
                        if (null != extFildTo && null != extFildFrom)
                        {
                            if (extFildFrom.IsNull != extFildTo.IsNull)
                            {
                                fldFrom.SetExtField(extFildTo);
                                bSet = true;
                            }
                        }
                        if (fldFrom.MskLength != fldTo.MskLength || fldFrom.Editable != fldTo.Editable)
                        {
                            fldFrom.FieldLength = fldTo.FieldLength;
                            fldFrom.MskLength = fldTo.MskLength;
                            fldFrom.Editable = fldTo.Editable;
                            bSet = true;
                        }
                        if (bSet)
                        {
                            fldsFrom.SetItem(fldFrom.FieldName, fldFrom);
                        }
                        fldTo.Dispose();
                    }
                }
                fldFrom.Dispose();

            }
            // Assigning the rewritten Fields changes the schema of the caller's source class. The
            // Fields are read back so the conversion below uses the stored version.
            sfclsFrom.Fields = fldsFrom;
            fldsFrom = sfclsFrom.Fields;

            // This block is diagnostic only. When the two schemas differ it logs a count mismatch
            // and every position where name, type and length all differ. Exceptions here are
            // logged and never change the result.
            try
            {
                if (!sfclsTo.Fields.Equals(sfclsFrom.Fields))
                {
                    if (sfclsTo.Fields.Count != sfclsFrom.Fields.Count)
                    {
                        DebugTool.yDebugStr("The Count of fields no Equals");
                    }
                    int FieldCount = sfclsTo.Fields.Count;
                    for (int i = 0; i < FieldCount; i++)
                    {
                        Field fldTo = sfclsTo.Fields.GetItem(i);
                        Field fldFrom = sfclsFrom.Fields.GetItem(i);
                        if (null == fldTo || null == fldFrom)
                            continue;
                        if (fldTo.FieldName != fldFrom.FieldName && fldTo.FieldType != fldFrom.FieldType &&
                            fldTo.FieldLength != fldFrom.FieldLength)
                        {
                            DebugTool.yDebugStr(string.Format("to {0} {1} {2} from {3} {4} {5}",
                                sfclsTo.Fields.GetItem(i).FieldName, sfclsTo.Fields.GetItem(i).FieldType,
                                sfclsTo.Fields.GetItem(i).FieldLength, sfclsFrom.Fields.GetItem(i).FieldName,
                                sfclsFrom.Fields.GetItem(i).FieldType, sfclsFrom.Fields.GetItem(i).FieldLength));
                            DebugTool.yDebugStr(i.ToString());
                        }
                        fldTo.Dispose();
                        fldFrom.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                DebugTool.yDebugStr(string.Format("判断字段结构是否一致出错:{0}", e.Message));
            }
            

            // bResult becomes true only when Convert reports a positive value. An exception during
            // conversion is logged and leaves it false.
            bool bResult = false;
            try
            {
                // The target's model name is saved before the conversion and assigned back after
                // it, so the import leaves it as it was.
                string model = sfclsTo.ModelName;
                // With bClear the target was already emptied above, and a plain conversion fills
                // it. Otherwise SetAppendMode makes the converter add the source records to those
                // already in the target.
                if (bClear)
                {
                    DataConvert map = new DataConvert();
                    map.OpenSource(sfclsFrom);
                    map.OpenDestination(sfclsTo);
                    if (map.Convert() > 0)
                    {
                        bResult = true;
                    }
                    map.Close();
                    map.Dispose();
                }
                else
                {
                    DataConvert map = new DataConvert();
                    map.SetAppendMode();
                    map.OpenSource(sfclsFrom);
                    map.OpenDestination(sfclsTo);
                    if (map.Convert() > 0)
                    {
                        bResult = true;
                    }
                    map.Close();
                    map.Dispose();
                }
                sfclsTo.ModelName = model;
            }
            catch (Exception e)
            {
                DebugTool.yDebugStr(e.ToString());
            }
            fldsTo.Dispose();
            fldsFrom.Dispose();
            return bResult;
        }

        public static bool bridadorClsMapImportEx(IVectorCls sfclsTo, IVectorCls sfclsFrom, Hashtable ht, bool bClear = true, bool bAppend = true)
        {
            // Rewrites the schema of sfclsFrom to match sfclsTo and then converts its records,
            // returning false for a source with no records. Each related source field is renamed
            // straight to its target field's name, without the temporary names used by
            // bridadorClsMapImportEx2.
            if (null == sfclsTo || null == sfclsFrom || sfclsFrom.Count <= 0 || null == ht)
                return false;
            int nHtCount = ht.Count;
            Fields fldsTo = sfclsTo.Fields;
            Fields fldsFrom = sfclsFrom.Fields;
            if (null == fldsFrom || null == fldsTo)
                return false;
            object indexFrom = null;
            int nIndexFrom = 0;
            foreach (int indexto in ht.Keys)
            {
                indexFrom = ht[indexto];
                if (null == indexFrom)
                    continue;
                // If the value cannot be parsed, nIndexFrom becomes 0, so the pair reads source field
                // 0.
                int.TryParse(indexFrom.ToString(), out nIndexFrom);
                // Example: the pair 3 → 1 renames source field 1 to the name of target field 3.
                Field fldFrom = fldsFrom.GetItem(nIndexFrom);
                Field fldTo = fldsTo.GetItem(indexto);
                if (null == fldFrom || null == fldTo)
                {
                    continue;
                }
                fldFrom.FieldName = fldTo.FieldName;
                fldsFrom.SetItem(nIndexFrom, fldFrom);
                fldFrom.Dispose();
                fldTo.Dispose();
            }
            int countFldsTo = fldsTo.Count;
            // As in bridadorClsMapImportEx2, target fields not named by any key are appended to
            // the source, so each can be lined up by name below.
            if (countFldsTo > nHtCount)
            {
                //将to多余的属性直接增加到 from的属性中
                int ind = 0;
                int[] indexKeys = new int[nHtCount];
                int[] indexNo = new int[countFldsTo - nHtCount];
                ht.Keys.CopyTo(indexKeys, 0);
                for (int indexall = 0; indexall < countFldsTo; indexall++)
                {
                    if (indexKeys.Contains(indexall))
                        continue;
                    indexNo[ind++] = indexall;
                }
                int lenindexNo = indexNo.Length;
                Field fldNo = null;
                for (int j = 0; j < lenindexNo; j++)
                {
                    fldNo = fldsTo.GetItem(indexNo[j]);
                    fldsFrom.AppendField(fldNo);
                }
            }
            // Names are matched here with IndexOf. A source name the target lacks is added to the
            // target when bAppend is set, and otherwise is removed from the source once the target
            // schema is stored.
            List<string> fldsNames = new List<string>();
            int index = 0;
            int lenfrom = fldsFrom.Count;
            Field fldAdd = null;
            for (int i = 0; i < lenfrom; i++)
            {
                fldAdd = fldsFrom.GetItem(i);
                string fldAdd_Name = fldAdd.FieldName;
                index = fldsTo.IndexOf(fldAdd_Name);
                if (index < 0)
                {
                    if (bAppend)
                    {
                        fldsTo.AppendField(fldAdd);
                    }
                    else
                    {
                        fldsNames.Add(fldAdd_Name);
                    }
                }
            }
            // The target is cleared before its schema changes. CalLengthOffset runs on the
            // extended Fields before UpdateFields stores them, and the Fields are then read back
            // from the class.
            if (bClear)
                sfclsTo.Clear();
            fldsTo.CalLengthOffset();
            sfclsTo.UpdateFields(fldsTo);
            fldsTo.Dispose();
            fldsTo = sfclsTo.Fields;
            foreach (string strname in fldsNames)
            {
                fldsFrom.DeleteField(strname);
            }
            Field fldTo_at_i = null;
            index = 0;
            int countTo = fldsTo.Count;
            // The source is reordered to the target order. A target name still missing from the
            // source (a skipped pair) is appended to the source first, so every target name
            // exists there.
            for (int i = 0; i < countTo; i++)
            {
                fldTo_at_i = fldsTo.GetItem(i);
                string fldName = fldTo_at_i.FieldName;
                index = fldsFrom.IndexOf(fldName);
                if (index < 0)
                {
                    fldsFrom.AppendField(fldTo_at_i);
                    index = fldsFrom.Count - 1;
                }
                if (index != i)
                {
                    fldsFrom.Move(index, i);
                }
            }
            // Only Blob and String source fields are aligned here. A Blob takes the target's field
            // length and mask length when the mask lengths differ, and a String does so when
            // either length differs. Fields of other types keep their own settings.
            string fldName_i = null;
            lenfrom = fldsFrom.Count;
            for (int i = 0; i < lenfrom; i++)
            {
                Field fldFrom = fldsFrom.GetItem(i);
                fldName_i = fldFrom.FieldName;
                if (fldFrom.FieldType == FieldType.Blob)
                {
                    Field fldTo = fldsTo.GetItem(fldName_i);
                    if (null != fldTo)
                    {
                        if (fldFrom.MskLength != fldTo.MskLength)
                        {
                            fldFrom.FieldLength = fldTo.FieldLength;
                            fldFrom.MskLength = fldTo.MskLength;
                            fldsFrom.SetItem(fldName_i, fldFrom);
                        }
                        fldTo.Dispose();
                    }
                }
                else if (fldFrom.FieldType == FieldType.String)
                {
                    Field fldTo = fldsTo.GetItem(fldName_i);
                    if (null != fldTo)
                    {
                        if (fldFrom.MskLength != fldTo.MskLength || fldFrom.FieldLength != fldTo.FieldLength)
                        {
                            fldFrom.FieldLength = fldTo.FieldLength;
                            fldFrom.MskLength = fldTo.MskLength;
                            fldsFrom.SetItem(fldName_i, fldFrom);
                        }
                        fldTo.Dispose();
                    }
                }
                fldFrom.Dispose();
            }
            // UpdateFields writes the rewritten schema to sfclsFrom. When called from
            // bridadorClsMapImport, that class is the temporary copy.
            sfclsFrom.UpdateFields(fldsFrom);
            fldsFrom.Dispose();
            fldsFrom = sfclsFrom.Fields;

            // Same diagnostic comparison as in bridadorClsMapImportEx2. It only logs and does not
            // affect bResult.
            Fields fld1 = sfclsTo.Fields;
            Fields fld2 = sfclsFrom.Fields;
            Field tempFld = null;
            Field tempFld1 = null;
            try
            {
                if (!fld1.Equals(fld2))
                {
                    if (fld1.Count != fld2.Count)
                    {
                        DebugTool.yDebugStr("fields no Equals");
                    }
                    int len = fld1.Count;
                    for (int i = 0; i < len; i++)
                    {
                        tempFld = fld1.GetItem(i);
                        tempFld1 = fld2.GetItem(i);
                        if (tempFld.FieldName != tempFld1.FieldName && tempFld.FieldType != tempFld1.FieldType &&
                            tempFld.FieldLength != tempFld1.FieldLength)
                        {
                            DebugTool.yDebugStr(string.Format("to {0} {1} {2} from {3} {4} {5}",
                                 tempFld.FieldName, tempFld.FieldType,
                                 tempFld.FieldLength, tempFld1.FieldName, tempFld1.FieldType, tempFld1.FieldLength));
                            DebugTool.yDebugStr(i.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugTool.yDebugStr(string.Format("判断字段结构是否一致出错:{0}", e.Message));
            }

            // The conversion, its result and the saving and restoring of the model name work
            // exactly as in bridadorClsMapImportEx2.
            bool bResult = false;
            try
            {
                string model = sfclsTo.ModelName;
                if (bClear)
                {
                    DataConvert map = new DataConvert();
                    map.OpenSource(sfclsFrom);
                    map.OpenDestination(sfclsTo);
                    if (map.Convert() > 0)
                    {
                        bResult = true;
                    }
                    map.Close();
                    map.Dispose();
                }
                else
                {
                    DataConvert map = new DataConvert();
                    map.SetAppendMode();
                    map.OpenSource(sfclsFrom);
                    map.OpenDestination(sfclsTo);
                    if (map.Convert() > 0)
                    {
                        bResult = true;
                    }
                    map.Close();
                    map.Dispose();
                }
                sfclsTo.ModelName = model;
            }
            catch (Exception e)
            {
                DebugTool.yDebugStr(e.ToString());
            }
            fldsTo.Dispose();
            fldsFrom.Dispose();
            return bResult;
        }

        /// <summary>
        /// Reads the connection details of the database the class belongs to.
        /// BaseDbOper.bridadorGetConnetionInfo fills the ref arguments and supplies the result. A
        /// null class, or a class without a database, returns false and leaves the arguments
        /// untouched.
        /// </summary>
        public static bool bridadorGetConnetionInfo(IVectorCls cls, ref ConnectType ConnectType, ref string strUser, ref string strPsw, ref string strHost, ref string strDbName)
        {
            if (null == cls)
                return false;
            DataBase db = cls.GDataBase;
            if (null == db)
                return false;
            return BaseDbOper.bridadorGetConnetionInfo(db, ref ConnectType, ref strUser, ref strPsw, ref strHost,
                                                  ref strDbName);
        }

        /// <summary>
        /// Returns the connection string that BaseDbOper builds for the class's database, or null
        /// when the class has no database.
        /// </summary>
        public static string bridadorGetConnetionStr(IVectorCls cls)
        {
            // Unlike bridadorGetConnetionInfo, a null cls is not checked here.
            DataBase db = cls.GDataBase;
            if (null == db)
                return null;
            return BaseDbOper.bridadorGetConnetionStr(db);
        }

        /// <summary>
        /// Builds the MA table name from the class ID. ID 12 gives "MA12", or "OWNER.MA12" when
        /// bWithOwner is set and ClsInfo.Owner is "OWNER". A blank owner falls back to "MA12". A
        /// null class or an ID of 0 or less gives null.
        /// </summary>
        public static string bridadorGetMATableName(IVectorCls cls, bool bWithOwner=true)
        {
            string strMaTbl = null;
            if(null ==cls)
                return null;
            int nID = cls.ClsID;
            if (nID <= 0)
                return null;
            if (bWithOwner)
            {
                string strOwner = cls.ClsInfo.Owner;
                if (string.IsNullOrWhiteSpace(strOwner))
                    strMaTbl = string.Format("MA{0}", nID);
                else
                     strMaTbl = string.Format("{0}.MA{1}", strOwner, nID);
            }
            else
            strMaTbl = string.Format("MA{0}", nID);
            return strMaTbl;
        }

        /// <summary>
        /// Same rules as bridadorGetMATableName with the prefix MF. For example, ID 12 with owner
        /// "OWNER" gives "OWNER.MF12", and without an owner gives "MF12".
        /// </summary>
        public static string bridadorGetMFTableName(IVectorCls cls, bool bWithOwner=true)
        {
            string strMfTbl = null;
            if(null ==cls)
                return null;
            int nID = cls.ClsID;
            if (nID <= 0)
                return null;
            if (bWithOwner)
            {
                string strOwner = cls.ClsInfo.Owner;
                if (string.IsNullOrWhiteSpace(strOwner))
                    strMfTbl = string.Format("MF{0}", nID);
                else
                    strMfTbl = string.Format("{0}.MF{1}", strOwner, nID);
            }
            else
                strMfTbl = string.Format("MF{0}", nID);
            return strMfTbl;
        }
    }
}
