/*
 * Builds short-lived copies of annotation, object and feature classes in a temporary database. The
 * sources can be .6x, shp or dbf files, a class URL, or an existing class copied whole, by
 * attribute filter, by record set or by a list of record IDs. Most paths open a temp database,
 * create a class under a fresh GUID name, reopen it by its URL and then release the database
 * handle. The bridadorOpenTemp* methods instead hand the temp database to the caller through an
 * out parameter, and the caller releases it with bridadorFreeTempCls. The bridadorClsCopy
 * overloads build such a temp copy of the source, map its fields onto the target and import it
 * with bridadorClsMapImportEx.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Convert;
using Bridador.BaseOper;


namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 地理数据库中图层的显示及相关对象获取
    /// </summary>
    public static partial class BaseClsOper
    {
        /// <summary>
        /// 从.6x文件导入获取临时对象类
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns>对象类</returns>
        public static ObjectCls bridadorGetTempOclsFrom6x(string strPath)
        {
            // A null or blank path returns null before any temp database is opened.
            if (string.IsNullOrWhiteSpace(strPath))
            {
                return null;
            }
            // The temp database is freed in finally on every exit, including the successful
            // return. The object class comes back exactly as bridadorOclsImportFrom6x returns it.
            DataBase dbTemp = DataBase.OpenTempDB();
            try
            {
                // A GUID string is 36 characters, such as "3f2504e0-4f89-11d3-9a0c-0305e82c3301".
                // That makes a name collision with classes already in the temp database
                // practically impossible.
                string strCls = Guid.NewGuid().ToString(); //为了避免重名
                return BaseClsOper.bridadorOclsImportFrom6x(strPath, dbTemp, strCls, 0, false);
            }
            catch (System.Exception ex)
            {
                // Any exception from the import is logged and swallowed, so the caller only sees
                // null.
                DebugTool.yDebugStr("从6x数据中获取临时对象类失败:" + ex.Message);
                return null;
            }
            finally
            {
                if (dbTemp != null)
                {
                    DataBase.FreeTempDB(dbTemp);
                }
            }
        }

        /// <summary>
        /// 从6x文件(矢量数据集)导入获取临时类
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns>临时类</returns>
        public static List<IVectorCls> bridadorGetTempClsFrom6x(string strPath)
        {
            // A blank path returns null, while a path of any type other than 6X or shp returns an
            // empty list. Callers must handle both results.
            if (string.IsNullOrWhiteSpace(strPath))
            {
                return null;
            }
            List<IVectorCls> lvc = new List<IVectorCls>();
            // The data type comes from the URL parser, while the extension is taken from the path
            // and lower-cased. So "MAP.WP" matches ".wp" below.
            BridadorDataType type = BaseUrlOper.GetDataTypeByUrl(strPath);
            string strExt = System.IO.Path.GetExtension(strPath).ToLower();
            // For 6x data the extension decides which kinds are tried: .wp tries region, line and
            // point in that order; .wl tries line and point; .wt tries point and then annotation.
            // Each result is added only when non-null, so the list may hold fewer classes or none.
            if (type == BridadorDataType._6X)
            {
                if (strExt == ".wp")
                {
                    IVectorCls vcReg = BaseClsOper.bridadorGetTempSfclsFrom6x(strPath, GeomType.Reg);
                    if (vcReg != null)
                    {
                        lvc.Add(vcReg);
                    }
                    IVectorCls vcLin = BaseClsOper.bridadorGetTempSfclsFrom6x(strPath, GeomType.Lin);
                    if (vcLin != null)
                    {
                        lvc.Add(vcLin);
                    }
                    IVectorCls vcPnt = BaseClsOper.bridadorGetTempSfclsFrom6x(strPath, GeomType.Pnt);
                    if (vcPnt != null)
                    {
                        lvc.Add(vcPnt);
                    }
                }
                // These checks are separate ifs, not else-ifs, but a lower-cased extension can
                // equal only one of them.
                if (strExt == ".wl")
                {
                    IVectorCls vcLin = BaseClsOper.bridadorGetTempSfclsFrom6x(strPath, GeomType.Lin);
                    if (vcLin != null)
                    {
                        lvc.Add(vcLin);
                    }
                    IVectorCls vcPnt = BaseClsOper.bridadorGetTempSfclsFrom6x(strPath, GeomType.Pnt);
                    if (vcPnt != null)
                    {
                        lvc.Add(vcPnt);
                    }
                }
                if (strExt == ".wt")
                {
                    IVectorCls vcPnt = BaseClsOper.bridadorGetTempSfclsFrom6x(strPath, GeomType.Pnt);
                    if (vcPnt != null)
                    {
                        lvc.Add(vcPnt);
                    }
                    // Annotation is tried only for .wt files.
                    IVectorCls vcAnn = BaseClsOper.bridadorGetTempAclsFrom6x(strPath);
                    if (vcAnn != null)
                    {
                        lvc.Add(vcAnn);
                    }
                }
            }
            else if (type == BridadorDataType._shp)
            {
                // For a shapefile the list holds the classes of the shapefile import.
                lvc = BaseClsOper.bridadorGetTempClsFromShp(strPath);
            }
            // In the shapefile branch the returned value is whatever bridadorGetTempClsFromShp
            // gave, which is null when that import throws.
            return lvc;
        }
        /// <summary>
        /// 从shp文件导入获取临时要素类
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns>要素类</returns>
        public static SFeatureCls bridadorGetTempSfclsFromShp(string strPath,GeomType type)
        {
            // This check uses IsNullOrEmpty, so a whitespace-only path passes here.
            // bridadorGetTempClsFromShp then returns null for it.
            if (string.IsNullOrEmpty(strPath))
            {
                return null;
            }

            // The shapefile is imported in full on every call, and the list is scanned in order.
            // The first feature class whose GeomType equals type wins. Null comes back when the
            // import fails or no class matches.
            List<IVectorCls> lvc = bridadorGetTempClsFromShp(strPath);
            if (lvc != null)
            {
                int nCount = lvc.Count;
                for (int i = 0; i < nCount; i++)
                {
                    // Entries that are annotation or object classes are skipped by this type test.
                    if (lvc[i] is SFeatureCls)
                    {
                        SFeatureCls sfCls = lvc[i] as SFeatureCls;
                        if (sfCls.GeomType==type)
                        {
                            return sfCls;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 从shp文件导入获取临时注记类
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns>注记类</returns>
        public static AnnotationCls bridadorGetTempAclsFromShp(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                return null;
            }

            // Same full import as the feature-class variant, but the first annotation class in the
            // list is returned, whatever its position.
            List<IVectorCls> lvc = bridadorGetTempClsFromShp(strPath);
            if (lvc != null)
            {
                int nCount = lvc.Count;
                for (int i = 0; i < nCount; i++)
                {
                    if (lvc[i] is AnnotationCls)
                    {
                        return lvc[i] as AnnotationCls;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 从shp文件导入获取临时类
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns>临时类</returns>
        public static List<IVectorCls> bridadorGetTempClsFromShp(string strPath)
        {
            if (string.IsNullOrWhiteSpace(strPath))
            {
                return null;
            }
            // The temp database is freed in finally even after a successful return. The import
            // receives 0, null and true as its remaining arguments.
            DataBase dbTemp = DataBase.OpenTempDB();

            try
            {
                return bridadorClsImportFromShp(strPath, dbTemp, 0, null, true);
            }
            catch (System.Exception ex)
            {
                // Import exceptions are logged and turned into a null result.
                DebugTool.yDebugStr("从shp数据中获取临时类失败:" + ex.Message);
                return null;
            }
            finally
            {
                 DataBase.FreeTempDB(dbTemp);
            }
        }
        /// <summary>
        /// 从dbf文件导入获取临时对象类
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns>对象类</returns>
        public static ObjectCls bridadorGetTempOclsFromDbf(string strPath)
        {
            if (string.IsNullOrWhiteSpace(strPath))
            {
                return null;
            }

            // The same open, import, log and free pattern as the 6x object import, but the dbf
            // import receives true as its last argument.
            DataBase dbTemp = DataBase.OpenTempDB();
            try
            {
                string strOcls = Guid.NewGuid().ToString(); //为了避免重名.
                return bridadorOclsImportFromDbf(strPath, dbTemp, strOcls, 0, true);
            }
            catch (System.Exception ex)
            {
                DebugTool.yDebugStr("从dbf数据数据中获取临时注记类失败:" + ex.Message);
                return null;
            }
            finally
            {
                DataBase.FreeTempDB(dbTemp);
            }

            
        }
        /// <summary>
        /// 从给定的url中获取临时类
        /// </summary>
        /// <param name="strUrl">类URL</param>
        /// <param name="strExp">过滤条件</param>
        /// <returns>临时类</returns>
        public static IVectorCls bridadorGetTempClsFromUrl(String strUrl, string strExp = null)
        {
            if (string.IsNullOrEmpty(strUrl))
            {
                return null;
            }
            // The type parsed from the URL picks which class kind is opened. Any type other than
            // the three database class types leaves vcls null, and null is returned.
            BridadorDataType type = BaseUrlOper.GetDataTypeByUrl(strUrl);
            IVectorCls vcls = null;
            if (type == BridadorDataType.GeoDB_SFC)
            {

                SFeatureCls sfcls = new SFeatureCls();
                // The source is opened only for the copy and is then closed and disposed. The
                // returned class is the separate temp copy made by bridadorGetTempClsFromCls, so
                // it outlives the source.
                sfcls.Open(strUrl);
                vcls = bridadorGetTempClsFromCls(sfcls, strExp);
                sfcls.Close();
                sfcls.Dispose();
            }
            else if (type == BridadorDataType.GeoDB_ANN)
            {
                AnnotationCls acls = new AnnotationCls();
                acls.Open(strUrl);
                vcls = bridadorGetTempClsFromCls(acls, strExp);
                acls.Close();
                acls.Dispose();
            }
            else if (type == BridadorDataType.GeoDB_OBJ)
            {
                ObjectCls ocls = new ObjectCls();
                ocls.Open(strUrl);
                vcls = bridadorGetTempClsFromCls(ocls, strExp);
                ocls.Close();
                ocls.Dispose();
            }
            return vcls;
        }
        /// <summary>
        /// 根据给定的类得到一个临时类
        /// </summary>
        /// <param name="vcls">给定的类</param>
        /// <param name="strExp">过滤条件</param>
        /// <returns>临时类</returns>
        public static IVectorCls bridadorGetTempClsFromCls(IVectorCls vcls,string strExp = null)
        {
            if (vcls == null)
            {
                return null;
            }
            // The source field structure is read once, used as the schema for the new class, and
            // disposed right after creation.
            Fields flds = vcls.Fields;
            // This temp database is freed once the new class is reopened by its URL, so the
            // returned class does not rest on it.
            DataBase dbTemp = DataBase.OpenTempDB();
            IVectorCls vc_dst = null;
            // The temp class kind follows the source. An annotation copy keeps the source AnnType,
            // and a feature copy keeps the source geometry type. A source of any other class type
            // leaves vc_dst null and ends in null.
            switch (vcls.ClsType)
            {
                case XClsType.ACls:
                    vc_dst = new AnnotationCls(dbTemp);
                    AnnType type = ((vcls as AnnotationCls).ClsInfo as AClsInfo).AnnType;
                    (vc_dst as AnnotationCls).Create(Guid.NewGuid().ToString(), type, 0, 0, flds);
                    break;
                case XClsType.OCls:
                    vc_dst = new ObjectCls(dbTemp);
                    (vc_dst as ObjectCls).Create(Guid.NewGuid().ToString(), 0, 0, flds);
                    break;
                case XClsType.SFCls:
                    vc_dst = new SFeatureCls(dbTemp);
                    (vc_dst as SFeatureCls).Create(Guid.NewGuid().ToString(), (vcls as SFeatureCls).GeomType, 0, 0, flds);
                    break;
                default:
                    break;
            }
            if (flds != null)
                flds.Dispose();
            if (vc_dst != null)
            {
                string strUrl = vc_dst.URL;
                // The class is closed and reopened from its URL before the temp database handle is
                // freed below, and any records are copied only after that reopen.
                vc_dst.Close();
                vc_dst.Open(strUrl);
            }
            DataBase.FreeTempDB(dbTemp);
            if (vc_dst != null)
            {
                // A non-blank filter copies only the matching records through SelectToCls.
                // Annotation and feature sources get an option with AppAttr set to 1, while object
                // classes use the overload without options.
                if (!string.IsNullOrWhiteSpace(strExp))//不为空，给定过滤条件
                {
                    QueryDef def = new QueryDef();
                    def.Filter = strExp;//设置属性过滤条件
                    SelectToClsOption opt = new SelectToClsOption();
                    opt.SetOption(SelToClsType.AppAttr, 1);
                    switch (vcls.ClsType)
                    {
                        case XClsType.ACls:
                            if ((vcls as AnnotationCls).SelectToCls(def, vc_dst, opt))
                            {
                                opt.Dispose();
                                // On a successful selection the option is disposed and the filled
                                // class returned. The query definition is not disposed on this
                                // path.
                                return vc_dst;
                            }
                            break;
                        case XClsType.OCls:
                            if ((vcls as ObjectCls).SelectToCls(def, vc_dst as ObjectCls))
                            {
                                opt.Dispose();
                                return vc_dst;
                            }
                            break;
                        case XClsType.SFCls:
                            if ((vcls as SFeatureCls).SelectToCls(def, vc_dst, opt))
                            {
                                opt.Dispose();
                                return vc_dst;
                            }
                            break;
                    }
                    opt.Dispose();
                    def.Dispose();
                    // When selection fails, the destination is closed and control falls through to
                    // the final return of null.
                    vc_dst.Close();
                }
                else
                {
                    // With no filter, DataConvert copies every record. A Convert result of zero or
                    // less counts as failure: the destination is closed and null is returned.
                    DataConvert cvt = new DataConvert();//全部
                    cvt.OpenSource(vcls);
                    cvt.OpenDestination(vc_dst);
                    if (cvt.Convert() > 0)
                    {
                        cvt.Close();
                        cvt.Dispose();
                        return vc_dst;
                    }
                    cvt.Close();
                    cvt.Dispose();
                    vc_dst.Close();
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// 根给定的类得到一个临时类
        /// </summary>
        /// <param name="vcls">给定的类</param>
        /// <param name="dbTemp">临时数据库</param>
        /// <param name="strExp">过滤条件</param>
        /// <returns>一个临时类</returns>
        public static IVectorCls bridadorGetTempClsFromCls(IVectorCls vcls, DataBase dbTemp, string strExp = null)
        {
            // This overload works in a database the caller supplies, which must already be open.
            // The class is created directly there and is not reopened, so the caller owns both the
            // class and the database.
            if (vcls == null || dbTemp == null || !dbTemp.HasOpened)
            {
                return null;
            }
            IVectorCls vc_dst = null;

            switch (vcls.ClsType)
            {
                case XClsType.ACls:
                    vc_dst = new AnnotationCls(dbTemp);
                    AnnType type = ((vcls as AnnotationCls).ClsInfo as AClsInfo).AnnType;
                    (vc_dst as AnnotationCls).Create(Guid.NewGuid().ToString(), type, 0, 0, vcls.Fields);
                    break;
                case XClsType.OCls:
                    vc_dst = new ObjectCls(dbTemp);
                    (vc_dst as ObjectCls).Create(Guid.NewGuid().ToString(), 0, 0, vcls.Fields);
                    break;
                case XClsType.SFCls:
                    vc_dst = new SFeatureCls(dbTemp);
                    (vc_dst as SFeatureCls).Create(Guid.NewGuid().ToString(), (vcls as SFeatureCls).GeomType, 0, 0, vcls.Fields);
                    break;
                default:
                    break;
            }
            if (vc_dst != null)
            {
                // The filter and no-filter branches match the overload above, except that nothing
                // is reopened or freed here.
                if (!string.IsNullOrWhiteSpace(strExp))//不为空，给定过滤条件
                {
                    QueryDef def = new QueryDef();
                    def.Filter = strExp;//设置属性过滤条件
                    SelectToClsOption opt = new SelectToClsOption();
                    opt.SetOption(SelToClsType.AppAttr, 1);
                    switch (vcls.ClsType)
                    {
                        case XClsType.ACls:
                            if ((vcls as AnnotationCls).SelectToCls(def, vc_dst, opt))
                            {
                                return vc_dst;
                            }
                            break;
                        case XClsType.OCls:
                            if ((vcls as ObjectCls).SelectToCls(def, vc_dst as ObjectCls))
                            {
                                return vc_dst;
                            }
                            break;
                        case XClsType.SFCls:
                            if ((vcls as SFeatureCls).SelectToCls(def, vc_dst, opt))
                            {
                                return vc_dst;
                            }
                            break;
                        default:
                            return null;
                    }
                    // After a failed selection the created class stays in the caller's database
                    // and null is returned.
                    def.Dispose();
                }
                else
                {
                    DataConvert cvt = new DataConvert();//全部
                    cvt.OpenSource(vcls);
                    cvt.OpenDestination(vc_dst);
                    if (cvt.Convert() > 0)
                    {
                        cvt.Close();
                        cvt.Dispose();
                        return vc_dst;
                    }
                    cvt.Close();
                    cvt.Dispose();
                    vc_dst.Close();
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// 根据给定的类和记录集得到一个临时类
        /// </summary>
        /// <param name="vcls">给定的类</param>
        /// <param name="rcdset">记录集</param>
        /// <param name="bKeepSref">临时类是否保持与原类一致的坐标系统</param>
        /// <returns>一个临时类</returns>
        public static IVectorCls bridadorGetTempClsFromCls(IVectorCls vcls, RecordSet rcdset, bool bKeepSref = false)
        {
            if (vcls == null)
            {
                return null;
            }
            DataBase dbTemp = null;
            int nSrid = 0;
            // With bKeepSref the class is created in the source's own database with the source
            // SrID, and a negative SrID is clamped to 0, so -1 becomes 0. Otherwise a new temp
            // database is used with SrID 0.
            if (bKeepSref)
            {
                dbTemp = vcls.GDataBase;
                nSrid = vcls.SrID;
                if (nSrid < 0)
                {
                    nSrid = 0;
                }
            }
            else
            {
                dbTemp = DataBase.OpenTempDB();
            }
            try
            {
                Fields flds = vcls.Fields;
                IVectorCls vc_dst = null;
                switch (vcls.ClsType)
                {
                    case XClsType.ACls:
                        vc_dst = new AnnotationCls(dbTemp);
                        // The annotation copy is created with AnnType.Unknown, not the source's
                        // type. A Create result above 0 counts as success, and the class is then
                        // reopened by URL on a fresh instance not built on dbTemp.
                        if ((vc_dst as AnnotationCls).Create(Guid.NewGuid().ToString(), AnnType.Unknown, 0, nSrid, flds) > 0)
                        {
                            string strAnn = vc_dst.URL;
                            vc_dst.Close();
                            vc_dst = new AnnotationCls();
                            vc_dst.Open(strAnn);
                        }
                        else
                        {
                            // A failed Create leaves vc_dst null, which leads to the final return
                            // of null.
                            vc_dst = null;
                        }
                        break;
                    case XClsType.OCls:
                        vc_dst = new ObjectCls(dbTemp);
                        if ((vc_dst as ObjectCls).Create(Guid.NewGuid().ToString(), 0, nSrid, flds) > 0)
                        {
                            string strObj = vc_dst.URL;
                            vc_dst.Close();
                            vc_dst = new ObjectCls();
                            vc_dst.Open(strObj);
                        }
                        else
                        {
                            vc_dst = null;
                        }
                        break;
                    case XClsType.SFCls:
                        vc_dst = new SFeatureCls(dbTemp);
                        if ((vc_dst as SFeatureCls).Create(Guid.NewGuid().ToString(), (vcls as SFeatureCls).GeomType, 0, nSrid, flds) > 0)
                        {
                            string strSfc = vc_dst.URL;
                            vc_dst.Close();
                            vc_dst = new SFeatureCls();
                            vc_dst.Open(strSfc);
                        }
                        else
                        {
                            vc_dst = null;
                        }
                        break;
                    default:
                        break;
                }
                // flds is disposed unconditionally, so the source must return a non-null Fields
                // here.
                flds.Dispose();
                if (vc_dst != null)
                {
                    // A null record set returns an empty class with the source schema. Otherwise
                    // AddSet must succeed, or the class is closed and null is returned.
                    if (rcdset != null)
                    {
                        if (vc_dst.AddSet(rcdset))
                        {
                            return vc_dst;
                        }
                        vc_dst.Close();
                    }
                    else
                    {
                        return vc_dst;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from creation or AddSet are logged and yield null.
                DebugTool.yDebugStr("从地理数据库中的要素类获取临时要素类失败:" + ex.Message);
                return null;
            }
            finally
            {
                // The temp database handle is disposed in every path but bKeepSref, where it is the
                // source's own database and stays open for the caller. The reopened class does not
                // depend on this handle.
                if (!bKeepSref)
                {
                    dbTemp.Dispose();
                }
            }
            // This line is reached when the class type is unrecognized, creation fails or AddSet
            // fails.
            return null;

        }

        /// <summary>
        /// 根据给定的类和一批记录号获取一个临时类
        /// </summary>
        /// <param name="vcls">给定的类</param>
        /// <param name="oIds">记录号</param>
        /// <returns>一个临时类</returns>
        public static IVectorCls bridadorGetTempClsFromCls1(IVectorCls vcls,List<long> oIds)
        {
            if (vcls == null)
            {
                return null;
            }
            // The temp database is freed in finally, even when the class is returned; the class
            // is reopened by its URL first, so it does not rest on the freed handle.
            DataBase dbTemp = DataBase.OpenTempDB();
            try
            {
                
                IVectorCls vc_dst=null;
                // The annotation copy here also uses AnnType.Unknown, and the class is reopened by
                // URL whatever Create returned.
                switch (vcls.ClsType)
                {
                    case XClsType.ACls:
                        vc_dst = new AnnotationCls(dbTemp);
                        (vc_dst as AnnotationCls).Create(Guid.NewGuid().ToString(), AnnType.Unknown, 0, 0, vcls.Fields);
                        break;
                    case XClsType.OCls:
                        vc_dst = new ObjectCls(dbTemp);
                        (vc_dst as ObjectCls).Create(Guid.NewGuid().ToString(), 0, 0, vcls.Fields);
                        break;
                    case XClsType.SFCls:
                        vc_dst = new SFeatureCls(dbTemp);
                        (vc_dst as SFeatureCls).Create(Guid.NewGuid().ToString(), (vcls as SFeatureCls).GeomType, 0, 0, vcls.Fields);
                        break;
                    default:
                        break;
                }
                if (vc_dst != null)
                {
                    string strUrl = vc_dst.URL;
                    vc_dst.Close();
                    vc_dst.Open(strUrl);
                    // A null ID list returns the empty reopened class.
                    if (oIds != null)
                    {
                        // Records are appended inside one insert batch. For each ID the geometry,
                        // record and geometry info are read from the source with Get and appended
                        // as a new record. The same three variables are reused across iterations.
                        vc_dst.BeginBatch(BatchType.Insert);
                        IGeometry geo = null;
                        Record rcd = null;
                        GeomInfo gInfo = null;
                        foreach (long oId in oIds)
                        {
                            vcls.Get(oId, out geo, out rcd, out gInfo);
                            vc_dst.Append(geo, rcd, gInfo);
                        }
                        // EndBatch closes the insert batch before the class is handed back.
                        vc_dst.EndBatch();
                        return vc_dst;
                    }
                    else
                    {
                        return vc_dst;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure in any Get or Append aborts the whole copy and returns null. The
                // partly filled class is not returned.
                DebugTool.yDebugStr("从地理数据库中的要素类获取临时要素类失败:" + ex.Message);
                return null;
            }
            finally
            {
                DataBase.FreeTempDB(dbTemp);
            }
            return null;
        }
        /// <summary>
        /// 根据给定的类和记录号序列获取临时类
        /// </summary>
        /// <param name="vcls">给定的类</param>
        /// <param name="oIds">给定的记录号序列</param>
        /// <returns>临时类</returns>
        public static IVectorCls bridadorGetTempClsFromCls(IVectorCls vcls, List<long> oIds)
        {
            // A null or empty ID list returns null, unlike bridadorGetTempClsFromCls1, which
            // returns an empty class for null.
            if (vcls == null||oIds==null||oIds.Count<=0)
            {
                return null;
            }
            RecordSet rcdSet = null;//获取记录集
            // The IDs are turned into a record set first. An empty result, for example when none
            // of the IDs exist, returns null.
            rcdSet = BaseClsOper.bridadorRcdsGetFromOids(vcls, oIds);
            if (rcdSet == null || rcdSet.Count <= 0)
            {
                return null;
            }
            // The record-set overload runs with bKeepSref false, so the copy lives in a new temp
            // database with SrID 0.
            IVectorCls vcTemp = BaseClsOper.bridadorGetTempClsFromCls(vcls, rcdSet);
            // The record set is disposed whether or not the copy succeeded.
            rcdSet.Dispose();
            if (vcTemp == null)
            {
                return null;
            }
            return vcTemp;
        }

        /// <summary>
        /// 打开一个临时要素类
        /// </summary>
        /// <param name="GeomType">几何类型</param>
        /// <param name="Fields">属性结构</param>
        /// <param name="dbTemp">临时数据库</param>
        /// <returns>临时要素类</returns>
        public static SFeatureCls bridadorOpenTempSFCls(GeomType GeomType, MapGIS.GeoObjects.Att.Fields Fields, out DataBase dbTemp)
        {
            // The caller receives dbTemp and must free it, for example through
            // bridadorFreeTempCls; it stays open even when creation fails and null is returned.
            dbTemp = DataBase.OpenTempDB();

            SFeatureCls sfcls = null;//地理数据库中得要素类
            sfcls = new SFeatureCls(dbTemp);
            int id = sfcls.Create(Guid.NewGuid().ToString(), GeomType, 0, 0, Fields);//创建

            // The returned class is still bound to dbTemp and has not been reopened. It must be
            // closed before the database is freed, which is the order bridadorFreeTempCls uses.
            if (id > 0)
            {
                return sfcls;
            }
            return null;
        }

        /// <summary>
        /// 打开一个临时要素类
        /// </summary>
        /// <param name="GeomType">几何类型</param>
        /// <param name="Fields">属性结构</param>
        /// <param name="dbTemp">临时数据库</param>
        /// <returns>临时要素类</returns>
        public static SFeatureCls bridadorOpenTempSFCls(GeomType GeomType, MapGIS.GeoObjects.Att.Fields Fields, DataBase dbTemp)
        {
            // The caller's database must already be open. The created class lives there, and
            // closing it is up to the caller.
            if (dbTemp == null || !dbTemp.HasOpened)
            {
                return null;
            }
            SFeatureCls sfcls = null;//地理数据库中得要素类
            sfcls = new SFeatureCls(dbTemp);
            int id = sfcls.Create(Guid.NewGuid().ToString(), GeomType, 0, 0, Fields);//创建
            if (id > 0)
            {
                return sfcls;
            }
            return null;
        }

        /// <summary>
        /// 打开一个临时对象类
        /// </summary>
        /// <param name="Fields">属性结构</param>
        /// <param name="dbTemp">临时数据库</param>
        /// <returns>临时对象类</returns>
        public static ObjectCls bridadorOpenTempOCls(MapGIS.GeoObjects.Att.Fields Fields, out DataBase dbTemp)
        {
            // Same contract as bridadorOpenTempSFCls with an out database: the caller frees
            // dbTemp, for example via bridadorFreeTempCls, even when creation fails and null is
            // returned.
            dbTemp = DataBase.OpenTempDB();

            ObjectCls ocls = null;//地理数据库中得对象类
            ocls = new ObjectCls(dbTemp);
            int id = ocls.Create(Guid.NewGuid().ToString(), 0, 0, Fields);//创建

            if (id > 0)
            {
                return ocls;
            }
            return null;
        }

        /// <summary>
        /// 打开一个临时注记类
        /// </summary>
        /// <param name="anntype">注记类型</param>
        /// <param name="Fields">属性结构</param>
        /// <param name="dbTemp">临时数据库</param>
        /// <returns>临时注记类</returns>
        public static AnnotationCls bridadorOpenTempAnnCls(AnnType anntype, MapGIS.GeoObjects.Att.Fields Fields, out DataBase dbTemp)
        {
            // The annotation class is created with the given AnnType in a new temp database, which
            // the caller must free in every case.
            dbTemp = DataBase.OpenTempDB();

            AnnotationCls acls = null;//地理数据库中得注记类
            acls = new AnnotationCls(dbTemp);
            int id = acls.Create(Guid.NewGuid().ToString(), anntype, 0, 0, Fields);//创建

            if (id > 0)
            {
                return acls;
            }
            return null;
        }

        /// <summary>
        /// 根据给定的类创建一个其属性结构相同的临时类
        /// </summary>
        /// <param name="vcls"></param>
        /// <param name="dbTemp"></param>
        /// <returns>临时类</returns>
        public static IVectorCls bridadorOpenTempClsFromCls(IVectorCls vcls, out DataBase dbTemp)
        {
            // dbTemp is set to null first, so a null source leaves the out parameter null and
            // opens no database.
            dbTemp = null;
            if (vcls == null)
            {
                return null;
            }
            Fields flds = vcls.Fields;
            dbTemp = DataBase.OpenTempDB();
            IVectorCls vc_dst = null;
            // The class kind, AnnType and geometry type follow the source, and the class is left
            // empty. Any other class type returns null while dbTemp is still open.
            switch (vcls.ClsType)
            {
                case XClsType.ACls:
                    vc_dst = new AnnotationCls(dbTemp);
                    AnnType type = ((vcls as AnnotationCls).ClsInfo as AClsInfo).AnnType;
                    (vc_dst as AnnotationCls).Create(Guid.NewGuid().ToString(), type, 0, 0, flds);
                    break;
                case XClsType.OCls:
                    vc_dst = new ObjectCls(dbTemp);
                    (vc_dst as ObjectCls).Create(Guid.NewGuid().ToString(), 0, 0, flds);
                    break;
                case XClsType.SFCls:
                    vc_dst = new SFeatureCls(dbTemp);
                    (vc_dst as SFeatureCls).Create(Guid.NewGuid().ToString(), (vcls as SFeatureCls).GeomType, 0, 0, flds);
                    break;
                default:
                    break;
            }
            flds.Dispose();
            // The Create results are not checked here, and the class is returned bound to dbTemp
            // without a reopen.
            return vc_dst;
        }

        /// <summary>
        /// 关闭一个类并释放其所处的临时数据库
        /// </summary>
        /// <param name="vcls">要素类或对象类或注记类</param>
        /// <param name="dbTemp">临时数据库</param>
        /// <returns>关闭和释放成功返回true，否则返回false</returns>
        public static bool bridadorFreeTempCls(IVectorCls vcls, DataBase dbTemp)
        {
            if (vcls == null || dbTemp == null)
            {
                return false;
            }
            bool bRetCls = false;
            bool bRetDb = false;
            // A class that is already closed leaves bRetCls false. The method then returns false
            // even if the database was freed.
            if (vcls.HasOpen())
            {
                bRetCls = vcls.Close();
            }
            if (dbTemp.HasOpened)
            {
                bRetDb = DataBase.FreeTempDB(dbTemp);
            }
            // True is returned only when the class closed and the temp database was freed in this
            // call.
            if (bRetCls && bRetDb)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 类拷贝
        /// </summary>
        /// <param name="vclsTo">目标vectorcls</param>
        /// <param name="vclsFrom">源vectorcls</param>
        /// <param name="strExp">属性过滤条件</param>
        /// <param name="bClear">清除源类</param>
        /// <returns></returns>
        public static bool bridadorClsCopy(IVectorCls vclsTo, IVectorCls vclsFrom, string strExp = null, bool bClear = true, bool bAppendFld = true)
        {
            if (vclsTo == null || vclsFrom == null)
            {
                return false;
            }
            // Source and target must be of the same class type, or nothing is copied.
            if (vclsTo.ClsType != vclsFrom.ClsType)
            {
                return false;
            }           

            // The source is first copied, through the filter if one is given, into a temp class.
            // The import then reads from that copy rather than the live source.
            IVectorCls vcls = bridadorGetTempClsFromCls(vclsFrom, strExp);
            if (vcls==null)
            {
                return false;
            }

            Fields fldsFrom = vclsFrom.Fields;
            Fields fldsTo = vclsTo.Fields;
            // The field relation maps target fields to source fields by calling GetRelation with
            // false. That mapping, with bClear and bAppendFld, drives bridadorClsMapImportEx.
            Hashtable hashr = BaseFldOper.GetRelation(fldsTo, fldsFrom, false);
            bool bRet = BaseClsOper.bridadorClsMapImportEx(vclsTo, vcls, hashr, bClear, bAppendFld);
            // The temp copy is closed after the import, and both field objects are disposed.
            vcls.Close();
            fldsFrom.Dispose();
            fldsTo.Dispose();
                     
            return bRet;
        }


        /// <summary>
        /// 类拷贝
        /// </summary>
        /// <param name="vclsTo">目标vectorcls</param>
        /// <param name="vclsFrom">源vectorcls</param>
        /// <param name="oIds">拷贝的记录号序列</param>
        /// <param name="bClear">清除源类</param>
        /// <param name="bAppendFld">是否在目标类追加字段</param>
        /// <returns></returns>
        public static bool bridadorClsCopy(IVectorCls vclsTo, IVectorCls vclsFrom,  List<long> oIds, bool bClear = true, bool bAppendFld = true)
        {
            if (vclsTo == null || vclsFrom == null||oIds==null)
            {
                return false;
            }
            if (vclsTo.ClsType != vclsFrom.ClsType)
            {
                return false;
            }

            // This goes through the record-set copy, so an empty ID list, or IDs that match no
            // records, makes the copy null and the method returns false.
            IVectorCls vcls = bridadorGetTempClsFromCls(vclsFrom,oIds);
            if (vcls == null)
            {
                return false;
            }

            Fields fldsFrom = vclsFrom.Fields;
            Fields fldsTo = vclsTo.Fields;
            Hashtable hashr = BaseFldOper.GetRelation(fldsTo, fldsFrom, false);
            bool bRet = BaseClsOper.bridadorClsMapImportEx(vclsTo, vcls, hashr, bClear, bAppendFld);
            if (vcls != null)
            {                
                // After the import the temp class is removed by name from its database through
                // SFeatureCls.Remove.
                SFeatureCls.Remove(vcls.GDataBase, vcls.ClsName);//清理该临时文件
            }
            vcls.Close();
            fldsFrom.Dispose();
            fldsTo.Dispose();
            return bRet;
        }
        /// <summary>
        /// 类拷贝
        /// </summary>
        /// <param name="vclsTo">目标vectorcls</param>
        /// <param name="vclsFrom">源vectorcls</param>
        /// <param name="rcdSet">记录集</param>
        /// <param name="bClear">清除源类</param>
        /// <param name="bAppendFld">是否在目标类追加字段</param>
        /// <returns></returns>
        public static bool bridadorClsCopy(IVectorCls vclsTo, IVectorCls vclsFrom, RecordSet rcdSet, bool bClear = true, bool bAppendFld = true)
        {
            if (vclsTo == null || vclsFrom == null || rcdSet == null)
            {
                return false;
            }
            if (vclsTo.ClsType != vclsFrom.ClsType)
            {
                return false;
            }

            // The record-set overload is used with bKeepSref false, so the copy lives in a temp
            // database.
            IVectorCls vcls = bridadorGetTempClsFromCls(vclsFrom, rcdSet);
            if (rcdSet != null)
            {
                // The caller's record set is detached and disposed right after the copy, even when
                // the copy failed. The caller must not use rcdSet after this call.
                rcdSet.Detach();
                rcdSet.Dispose();
            }
            
            if (vcls == null)
            {
                return false;
            }

            Fields fldsFrom = vclsFrom.Fields;
            Fields fldsTo = vclsTo.Fields;
            Hashtable hashr = BaseFldOper.GetRelation(fldsTo, fldsFrom, false);
            bool bRet = BaseClsOper.bridadorClsMapImportEx(vclsTo, vcls, hashr, bClear, bAppendFld);
            // The database and class name are captured before Close because Remove needs them once
            // the class is closed.
            DataBase dbTemp = vcls.GDataBase;
            string strName = vcls.ClsName;
            vcls.Close();
            // A feature-class temp class is disposed here; the caller's vclsFrom stays usable.
            SFeatureCls sfcls= vcls as SFeatureCls;
            if (sfcls != null)
            {
                sfcls.Dispose();
            }            
            if (vcls != null)
            {
                // A failed removal is only logged with a timestamp and does not change the
                // returned import result.
                if (!SFeatureCls.Remove(dbTemp, strName))//清理该临时文件
                {
                    DebugTool.yDebugStrTime(string.Format("删除要素类{0}失败", strName));
                }
            }
            
            fldsFrom.Dispose();
            fldsTo.Dispose();
            return bRet;
        }



    }
}
