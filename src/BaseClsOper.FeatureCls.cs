/*
 * Static helpers for MapGIS simple feature classes. They turn polygon classes into line classes,
 * append polygon rings as line features, rebuild frame and attribute cluster indexes, and read a
 * sample field value. They also extract outer boundaries, refresh area, perimeter and length
 * fields, and manage throwaway classes in the temporary database. A temporary class comes from
 * bridadorTempDb_Open and must be closed and then freed by bridadorTempDb_Close and
 * bridadorTempDb_Free, as bridadorSpaGetOutCircle does. The only shared state is the two read-only
 * protocol prefix strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Info;

using MapGIS.GeoDataBase;
using MapGIS.Analysis.SpatialAnalysis;

using Bridador.BaseOper;
using System.Data;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 要素类操作类
    /// </summary>
    public static partial class BaseClsOper
    {
        /// <summary>
        /// 获取区要素类的线
        /// </summary>
        /// <param name="SFClsRegFrom"></param>
        /// <param name="SFClsLineDes"></param>
        /// <param name="strExp"></param>
        /// <returns></returns>
        public static bool bridadorGetSFClsLineFromRegByExp(SFeatureCls SFClsRegFrom, SFeatureCls SFClsLineDes, string strExp = null)
        {
            // The source must be a polygon class and the destination a polyline class, both
            // non-null; otherwise false is returned and nothing is written.
            if (SFClsRegFrom == null || SFClsLineDes == null || (SFClsLineDes.GeomType != GeomType.eGTPolyline) || SFClsRegFrom.GeomType != GeomType.eGTPolygon)
            {
                return false;
            }

            IVectorCls iCls = null;
            bool IsSucess = false;
            SFeatureCls sfclsClone = null;
            TopoOperation topoop = null;

            // The polygons converted are those of the class returned for strExp, not SFClsRegFrom
            // itself; any result other than a simple feature class gives false.
            iCls = bridadorGetTempClsFromCls(SFClsRegFrom, strExp);
            if (iCls is SFeatureCls)
            {
                sfclsClone = iCls as SFeatureCls;
                if (sfclsClone == null)
                {
                    return false;
                }

                topoop = new TopoOperation();
                // The conversion result is kept and returned only after the cleanup below, so
                // cleanup runs whether or not the conversion succeeded.
                IsSucess = topoop.SRegToSLin(sfclsClone, SFClsLineDes);

                // The temporary class is closed and dropped from its database once the lines are
                // written.
                DataBase dbTemp = sfclsClone.GDataBase;
                // The database and name are read before Close because Remove needs them once the
                // class is closed.
                string strTemp = sfclsClone.ClsName;
                sfclsClone.Close();
                SFeatureCls.Remove(dbTemp, strTemp);
                return IsSucess;
            }
            return false;
        }

        /// <summary>
        /// 向要素类的指定图层中追加面要素
        /// </summary>
        /// <param name="SFClsLine"></param>
        /// <param name="polygon"></param>
        /// <param name="bIsCopyAtt"></param>
        /// <param name="recordClone"></param>
        /// <returns></returns>
        public static void bridadorSFClsAddPolyToSFLine(SFeatureCls SFClsLine, GeoPolygon polygon, bool bIsCopyAtt = false,
            Record recordClone = null)
        {
            if (SFClsLine == null || polygon == null)
            {
                return;
            }

            // One LinInfo instance is shared by every line appended in the loop.
            GeomInfo geomInfo = new LinInfo(); ;
            int Count = polygon.CircleNum;
            // When bIsCopyAtt is false, any recordClone passed in is replaced by an empty Record;
            // when true, it is used as passed.
            if (!bIsCopyAtt)
            {
                recordClone = new Record();
            }
            // Each ring of the polygon becomes its own line feature, so a polygon with one outer
            // ring and two holes adds three features. A ring made of a single line is appended as
            // that line, and otherwise as the whole line collection.
            for (int i = 0; i < Count; i++)
            {
                GeoLines circle = polygon.Get(i);
                if (circle.Count == 1)
                {
                    SFClsLine.Append(circle[0], recordClone, geomInfo);
                }
                else
                {
                    SFClsLine.Append(circle, recordClone, geomInfo);

                }
            }
        }

        /// <summary>
        /// 创建聚集索引和图幅索引
        /// </summary>
        /// <param name="iVectorCls"></param>
        /// <returns></returns>
        public static bool CreateLayerIndex(IVectorCls iVectorCls)
        {
            // Object classes carry no geometry to grid, so they are rejected before any index
            // work.
            if (iVectorCls is ObjectCls)
            {
                DebugTool.yDebugStr("索引创建失败,数据为对象类");
                return false;
            }

            int nfieldNoFrom = -1;
            int nfieldNoTo = -1;

            int nFieldCount = iVectorCls.Fields.Count;

            List<string> fieldNames = new List<string>();
            fieldNames.Add("FROM_STATEID");
            fieldNames.Add("TO_STATEID");

            // Looks up the positions of FROM_STATEID and TO_STATEID and stops scanning as soon as
            // both are found; a missing field leaves its index at -1.
            for (int i = 0; i < nFieldCount; i++)
            {
                Field fld = iVectorCls.Fields.GetItem(i);
                if (fld == null)
                {
                    continue;
                }

                if (fld.FieldName == "FROM_STATEID")
                {
                    nfieldNoFrom = i;
                }

                else if (fld.FieldName == "TO_STATEID")
                {
                    nfieldNoTo = i;
                }

                if (nfieldNoFrom >= 0 && nfieldNoTo >= 0)
                {
                    break;
                }
            }

            //求出创建多少个图幅
            var iMeshCount = (int)Math.Sqrt((iVectorCls.Count / 1500.0));

            // The grid side is floor(sqrt(Count / 1500)): 90,000 features give sqrt(60) ≈ 7.7, so
            // a 7 × 7 grid. Any class with fewer than 1,500 features gives 0, and no index is
            // built.
            if (iMeshCount == 0)
            {
                return false;
            }

            //图幅索引对象
            var meshIndex = new FrameNoIndex();

            //图幅设置
            meshIndex.DivClsID = iVectorCls.ClsID;
            // Division uses the explicit DivRect below rather than rectangle centres.
            meshIndex.UseRectCenter = false;
            Rect rect = new Rect();

            //判断是否为null 若为null可能会出现以下异常
            //System.Runtime.InteropServices.COMException (0x8007057F): 无法将索引附加到类上，给定的位置无效。
            //   在 MapGIS.GeoDataBase.RecordSet.CreateSIndex(ISIndex pIndex)

            if (iVectorCls.Range != null)
            {
                // DivRect is the lower-left grid cell, one iMeshCount-th of the extent on each
                // axis: for X from 0 to 700 and 7 meshes, the cell spans X 0 to 100.
                rect.XMin = iVectorCls.Range.XMin;
                rect.YMin = iVectorCls.Range.YMin;
                rect.XMax = iVectorCls.Range.XMin + (iVectorCls.Range.XMax - iVectorCls.Range.XMin) / Convert.ToDouble(iMeshCount);
                rect.YMax = iVectorCls.Range.YMin + (iVectorCls.Range.YMax - iVectorCls.Range.YMin) / Convert.ToDouble(iMeshCount);
                meshIndex.DivRect = rect;

                #region 建立图幅索引

                // The simple feature and annotation branches run the same steps; any other class
                // type falls through to false.
                if (iVectorCls is SFeatureCls)
                {
                    SFeatureCls sfcls = iVectorCls as SFeatureCls;

                    // Existing frame and attribute indexes are dropped first, so every call
                    // rebuilds both.
                    if (sfcls.HasSIndex(SIndexType.eTDivIndex))
                    {
                        DebugTool.yDebugStr("图幅索引已存在，重新建立!");
                        sfcls.DropSIndex(SIndexType.eTDivIndex);
                    }

                    //属性聚集索引
                    if (sfcls.HasSIndex(SIndexType.eTAttDataIndex))
                    {
                        DebugTool.yDebugStr("属性聚集索引已存在，重新建立!");
                        sfcls.DropSIndex(SIndexType.eTAttDataIndex);
                    }


                    // A failed frame index is only logged and does not change the return value.
                    var iGridNum = sfcls.CreateSIndex(meshIndex);
                    if (iGridNum > 0)
                    {
                        DebugTool.yDebugStr("图幅索引创建成功!");
                    }
                    else
                    {
                        DebugTool.yDebugStr("图幅索引创建失败!");
                    }

                    // The attribute cluster index over the two state-ID fields is built only when
                    // both fields exist. If they do not, the method still returns true; a failed
                    // build returns false.
                    if (nfieldNoFrom >= 0 && nfieldNoTo >= 0)
                    {
                        if (sfcls.CreateAttIndex(fieldNames, false, true))
                        {
                            DebugTool.yDebugStr("属性聚集索引创建成功!");

                        }
                        else
                        {
                            return false;
                        }
                    }

                    return true;

                }
                else if (iVectorCls is AnnotationCls)
                {
                    AnnotationCls tcls = iVectorCls as AnnotationCls;

                    if (tcls.HasSIndex(SIndexType.eTDivIndex))
                    {
                        DebugTool.yDebugStr("图幅索引已存在，重新建立!");
                        tcls.DropSIndex(SIndexType.eTDivIndex);
                    }

                    //属性聚集索引
                    if (tcls.HasSIndex(SIndexType.eTAttDataIndex))
                    {
                        DebugTool.yDebugStr("属性聚集索引已存在，重新建立!");
                        tcls.DropSIndex(SIndexType.eTAttDataIndex);
                    }


                    var iGridNum = tcls.CreateSIndex(meshIndex);
                    if (iGridNum > 0)
                    {
                        DebugTool.yDebugStr("图幅索引创建成功!");
                    }
                    else
                    {
                        DebugTool.yDebugStr("图幅索引创建失败!");
                    }


                    if (nfieldNoFrom >= 0 && nfieldNoTo >= 0)
                    {
                        if (tcls.CreateAttIndex(fieldNames, false, true))
                        {
                            DebugTool.yDebugStr("属性聚集索引创建成功!");

                        }
                        else
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }



            #endregion

            // Reached when the class has no range or is neither a simple feature nor an annotation
            // class.
            return false;
        }

        public static short GetRadomRcd(SFeatureCls sfcls,string strFld, ref string strVal)
        {
            // Invalid input returns 0 and leaves strVal as the caller passed it.
            if (sfcls == null || string.IsNullOrEmpty(strFld))
                return 0;

            // Cleared before lookup so that every later return leaves strVal empty unless a field
            // value is found.
            strVal = "";

            Record rcd;
            Random rdom = new Random();
            short iflag=0;
            // Looks for a record in three stages: a random OID from 0 to 99, then a random OID
            // from 0 to 9, then a forward scan to the first record with attributes.
            long oid = rdom.Next(0, 100);
            rcd = sfcls.GetAtt(oid);
            if (rcd == null)
            {
                long oid1 = rdom.Next(0, 10);
                rcd = sfcls.GetAtt(oid1);
                if (rcd == null)
                {
                    RecordSet rcdSet;
                    QueryDef queryRef = new QueryDef();
                    // A forward-only, read-only cursor is enough because the scan stops at the
                    // first usable record.
                    queryRef.CursorType = SetCursorType.eDynamicForwardCursor | SetCursorType.eReadOnlyCursor;
                    rcdSet = sfcls.Select(queryRef);
                    queryRef.Dispose();
                    if (rcdSet != null)
                    {
                        rcdSet.MoveFirst();
                        while (rcdSet.IsEOF == false)
                        {
                            if (rcdSet.Att != null)
                            {
                                rcd = rcdSet.Att;
                                iflag = 1;
                                break;
                            }

                            rcdSet.MoveNext();
                        }
                        // The record set is detached and disposed once the scan ends.
                        rcdSet.Detach();
                        rcdSet.Dispose();

                    }
                }
                else
                    iflag = 1;
            }
            else
                iflag = 1;

            // Returns 1 whenever a record was found, even if the field value is null; strVal then
            // stays empty.
            if (iflag == 1)
            {
                object obj = rcd.get_FldVal(strFld);
                if (obj != null)
                    strVal = obj.ToString();
            }
            else
            {
                return 0;
            }
            return 1;

        }

        /// <summary>
        /// 裁剪区要素类外部
        /// </summary>
        /// <param name="srcFcls"></param>
        /// <param name="dstFcls"></param>
        /// <returns></returns>
        public static long bridadorSpaGetOutCircle(SFeatureCls srcFcls, SFeatureCls dstFcls)
        {
            // On success the result is dstFcls.Count, the destination's total feature count after
            // the operation; 0 means bad input or a failed operation.
            long tmpReCnt = 0;
            if (srcFcls == null || dstFcls == null)
                return tmpReCnt;
            bool IsComponent = false;

            // Selecting with no query definition walks every feature of the source.
            RecordSet rcdSet = srcFcls.Select(null);
            if (rcdSet != null && rcdSet.Count > 0)
            {
                rcdSet.MoveFirst();
                // The scan stops at the first multi-polygon geometry; one is enough to switch to
                // the part-by-part path.
                while (!rcdSet.IsEOF)
                {
                    IGeometry geo = rcdSet.Geometry as GeoPolygons;
                    if (geo != null)
                    {
                        IsComponent = true;
                        break;
                    }
                    rcdSet.MoveNext();
                }

            }

            TopoOperation topoOp = new TopoOperation();
            if (IsComponent == false)
            {
                // With no multi-polygons the source class is passed straight to GetOutLines.
                if (topoOp.GetOutLines(srcFcls, dstFcls))
                {
                    tmpReCnt = dstFcls.Count;
                }
            }

            if (IsComponent)
            {
                bool bol = false;

                // Every polygon, including each part of a multi-polygon, is copied as a separate
                // feature into a temporary polygon class, and outer lines are taken from that
                // copy.
                SFeatureCls sfclsTmp = bridadorTempDb_Open(GeomType.eGTPolygon);

                rcdSet.MoveFirst();
                while (!rcdSet.IsEOF)
                {
                    IGeometry geo = rcdSet.Geometry;

                    if (geo is GeoPolygon)
                    {
                        sfclsTmp.Append(geo);
                    }
                    else if (geo is GeoPolygons)
                    {
                        GeoPolygons geos = geo as GeoPolygons;
                        int iCount = geos.Count;
                        for (int igeos = 0; igeos < iCount; igeos++)
                        {
                            sfclsTmp.Append(geos[igeos]);
                        }

                    }

                    rcdSet.MoveNext();
                }

                // An empty temporary class skips GetOutLines, so bol stays false and 0 is
                // returned.
                if (sfclsTmp.Count > 0)
                {
                    bol = topoOp.GetOutLines(sfclsTmp, dstFcls);
                }

                // Close comes before Free; Free closes again only if the class is still open.
                bridadorTempDb_Close(sfclsTmp);
                bridadorTempDb_Free(sfclsTmp);

                if (bol)
                {
                    tmpReCnt = dstFcls.Count;
                }
            }

            // The source record set is released last because both branches above use it.
            if (rcdSet != null)
            {
                rcdSet.Detach();
                rcdSet.Dispose();
            }
            return tmpReCnt;

        }

        /// <summary>
        /// 创建临时数据库
        /// </summary>
        /// <param name="enumGeomType"></param>
        /// <param name="pAttStru"></param>
        /// <param name="strClsName"></param>
        /// <param name="strPreFix"></param>
        /// <param name="srefData"></param>
        /// <returns></returns>
        public static SFeatureCls bridadorTempDb_Open(GeomType enumGeomType,
            Fields pAttStru = null,
            string strClsName = null, string strPreFix = null, SRefData srefData = null)
        {
            DataBase dbOpen = null;
            SFeatureCls pSFCls = null;

            string strTmpPreClsName = null;

            IVectorCls ivcls = null;
            int iRelpt = 0;

            // With no name the class is named Temp_ plus a new GUID; otherwise strPreFix and
            // strClsName are joined, and a null prefix formats as empty.
            if (strClsName == null)
            {
                string strNewId = Guid.NewGuid().ToString();
                strTmpPreClsName = String.Format("Temp_{0}", strNewId);
            }
            else
            {
                strTmpPreClsName = string.Format("{0}{1}", strPreFix, strClsName);
            }

            dbOpen = DataBase.OpenTempDB();
            if (dbOpen == null)
            {
                return null;
            }

            pSFCls = new SFeatureCls();

            DateTime dt = DateTime.Now;
            // The current date and time parts are appended without separators or zero padding, so
            // a month of 3 contributes "3" rather than "03".
            var strTmpClsName = string.Format("{0}_{1}{2}{3}{4}{5}{6}{7}", strTmpPreClsName, dt.Year, dt.Month, dt.Day,
                       dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
            // A layer count of 0 is passed, meaning no extra versions of the class.
            iRelpt = bridadorNewCls(strTmpClsName, //输入的数据文件名(要素类的名称)
                              dbOpen, //要素类所属的数据库
                              enumGeomType, //新建的要素类的要素集类型
                              srefData, //要素类的空间参考
                              0,//图层数目(在这里的图层不是MapGIS里面具有意义的概念,而是要素类的不同版本)
                              out ivcls);//返回的要素类指针

            // The temporary database handle is freed straight after creation; the returned class
            // stays in use and later goes to bridadorTempDb_Close and bridadorTempDb_Free.
            DataBase.FreeTempDB(dbOpen);
            if (ivcls == null)
            {
                return null;
            }

            // Any other kind of class returned by bridadorNewCls is treated as a failure and gives
            // null.
            if (!(ivcls is SFeatureCls))
            {
                return null;
            }

            pSFCls = ivcls as SFeatureCls;
            // The attribute structure is replaced only when one is given.
            if (pAttStru != null)
            {
                pSFCls.Fields = pAttStru;
            }

            return pSFCls;

        }

        /// <summary>
        /// 关闭要素类(用于临时数据库)
        /// </summary>
        /// <param name="sfcls"></param>
        /// <returns></returns>
        public static long bridadorTempDb_Close(SFeatureCls sfcls)
        {
            // Returns 0 only when an open class fails to close; null or already closed classes
            // count as success.
            if (sfcls != null)
            {
                if (sfcls.HasOpen())
                {
                    //关闭CLS
                    if (sfcls.Close())
                    {
                        return 1;
                    }
                    return 0;
                }

                return 1;
            }
            return 1;
        }
        /// <summary>
        /// 释放要素类(用于临时数据库)
        /// </summary>
        /// <param name="sfcls"></param>
        /// <returns></returns>
        public static long bridadorTempDb_Free(SFeatureCls sfcls)
        {
            // A null class counts as already freed.
            if (sfcls == null)
            {
                return 1;
            }

            // The class is disposed only after a successful close; a failed close returns 0 and
            // leaves it undisposed.
            if (bridadorTempDb_Close(sfcls) <= 0)
            {
                return 0;
            }

            sfcls.Dispose();

            // Only the local parameter is cleared; the caller's reference still points at the
            // disposed class.
            sfcls = null;
            return 1;
        }
        /// <summary>
        /// 更新字段
        /// </summary>
        /// <param name="sfCls"></param>
        public static void UpdateDefValueOfCls(SFeatureCls sfCls)
        {
            if (sfCls == null)
            {
                return;
            }

            GeomType geomType = sfCls.GeomType;
            // Polygon classes get area and perimeter written to mpArea and mpPerimeter, polyline
            // classes get length written to mpLength, and other geometry types are left unchanged.
            switch (geomType)
            {
                case GeomType.eGTPolygon:
                    {
                        int iIndex;
                        //更新面积
                        iIndex = BaseFldOper.bridadorGetFieldNo(sfCls, "mpArea", false);
                        sfCls.AreaToField(false, iIndex);
                        //更新周长
                        iIndex = BaseFldOper.bridadorGetFieldNo(sfCls, "mpPerimeter", false);
                        sfCls.LengthToField(false, iIndex);

                    }
                    break;
                case GeomType.eGTPolyline:
                    {
                        //更新长度
                        int iIndex = BaseFldOper.bridadorGetFieldNo(sfCls, "mpLength", false);
                        sfCls.LengthToField(false, iIndex);

                    }
                    break;
            }
        }

        /// <summary>
        /// GDB协议
        /// </summary>
        public static readonly string m_GDBProName = "GDBP://";

        /// <summary>
        /// 数据库协议
        /// </summary>
        public static readonly string m_TableProName = "DBMS://";



    }
}
