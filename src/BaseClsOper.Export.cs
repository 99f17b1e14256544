/*
 * Exports a vector class, whether a simple feature class, annotation class or object table, to
 * another database class, to a class created from a URL, to a MapGIS file, to a shapefile set or
 * to an Excel file. Each format has a ladder of overloads. Typed-class entry points widen to
 * IVectorCls, filter expressions become a record set through Select, and spatial queries yield
 * object ids that are then turned into a record set. A record set is copied into a temporary
 * class, converted with DataConvert, and then closed and removed from its database, while a null
 * record set converts the whole source class. Excel output is built as a DataTable instead of
 * going through DataConvert.
 */
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Convert;
using MapGIS.GeoObjects.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 地图要素类对象处理工具类
    /// </summary>
    public static partial class BaseClsOper
    {
        #region bridadorClsSaveAs
        /// <summary>
        /// 地图要素类对象存储，根据条件获取要素
        /// </summary>
        /// <param name="vcls">原始要素类对象</param>
        /// <param name="db">目的数据源</param>
        /// <param name="strClsName">待存储要素类名称,若为空则会保存到原始要素类的名</param>
        /// <param name="nFdsId">要素集ID，默认值为0不处理</param>
        /// <param name="bOverlay">是否覆盖，默认值为true</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(IVectorCls vcls, string strExp, DataBase db, string strClsName = null, int nFdsId = 0, bool bOverlay = true)
        {
            // A null source or database fails at once. A null or empty target name is replaced by
            // the source class name, so omitting strClsName writes a class with the same name as
            // vcls into db.
            if (vcls == null || db == null) { return false; }
            if (String.IsNullOrEmpty(strClsName)) strClsName = vcls.ClsName;

            RecordSet rcdsFrm = null;
            // An empty or whitespace-only expression leaves rcdsFrm null and skips Select
            // entirely; for example, strExp "  " passes a null record set on.
            if (!String.IsNullOrWhiteSpace(strExp))
            {
                QueryDef qd = new QueryDef();
                qd.Filter = strExp;
                rcdsFrm = vcls.Select(qd);
                // The query definition is disposed as soon as Select has returned. The record set
                // it produced is kept and passed on, and it is not released in this method.
                qd.Dispose();
            }

            // Hands the record set, null or not, to the database overload that takes a RecordSet
            // together with the target name, the feature-set id and the overwrite flag.
            return bridadorClsSaveAs(vcls, rcdsFrm, db, strClsName, nFdsId, bOverlay);
        }

        /// <summary>
        /// 地图要素类对象存储，根据条件获取要素
        /// </summary>
        /// <param name="vcls">原始要素类对象</param>
        /// <param name="db">目的数据源</param>
        /// <param name="strClsName">待存储要素类名称,若为空则会保存到原始要素类的名</param>
        /// <param name="nFdsId">要素集ID，默认值为0不处理</param>
        /// <param name="bOverlay">是否覆盖，默认值为true</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(IVectorCls vcls, SFeatureCls sfclsFrm, SpaQueryMode sqMode, DataBase db, string strClsName = null, int nFdsId = 0, bool bOverlay = true)
        {
            if (vcls == null || db == null) { return false; }
            if (String.IsNullOrEmpty(strClsName)) strClsName = vcls.ClsName;
            // SpecialQuery.Query turns the condition class and the query mode into a list of
            // object ids, and the list goes to the database overload that takes List<long>. The
            // name fallback above runs first, so the list overload always gets a non-empty name.
            List<long> oids = SpecialQuery.Query(vcls, sfclsFrm, sqMode);
            return bridadorClsSaveAs(vcls, oids, db, strClsName, nFdsId, bOverlay);
        }
        /// <summary>
        /// 地图要素类对象存储，根据条件获取要素
        /// </summary>
        /// <param name="vcls">原始要素类对象</param>
        /// <param name="db">目的数据源</param>
        /// <param name="strClsName">待存储要素类名称,若为空则会保存到原始要素类的名</param>
        /// <param name="nFdsId">要素集ID，默认值为0不处理</param>
        /// <param name="bOverlay">是否覆盖，默认值为true</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(IVectorCls vcls, IGeometry geometryFrm, SpaQueryMode sqMode, DataBase db, string strClsName = null, int nFdsId = 0, bool bOverlay = true)
        {
            if (vcls == null || db == null) { return false; }
            if (String.IsNullOrEmpty(strClsName)) strClsName = vcls.ClsName;
            // Follows the same route as the class-condition overload, except that the condition is
            // a single geometry.
            List<long> oids = SpecialQuery.Query(vcls, geometryFrm, sqMode);
            return bridadorClsSaveAs(vcls, oids, db, strClsName, nFdsId, bOverlay);
        }
        /// <summary>
        /// 转换SFeatureCls到空间数据文件
        /// </summary>
        /// <param name="sfcls">源管理要素类SFeatureCls</param>
        /// <param name="strUrl">存储地址</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(SFeatureCls sfcls, string strUrl, bool bOverlay = true)
        {
            if (sfcls == null || String.IsNullOrEmpty(strUrl)) return false;

            // The cast to IVectorCls routes the call to the general overload. Without it, overload
            // resolution would pick this SFeatureCls method again and recurse without end.
            return bridadorClsSaveAs(sfcls as IVectorCls, strUrl, bOverlay);
        }
        /// <summary>
        /// 转换AnnotationCls到空间数据文件
        /// </summary>
        /// <param name="annocls">源管理要素类AnnotationCls</param>
        /// <param name="strUrl">存储地址</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(AnnotationCls annocls, string strUrl, bool bOverlay = true)
        {
            if (annocls == null || String.IsNullOrEmpty(strUrl)) return false;

            // As with the feature-class entry point, the cast selects the IVectorCls overload
            // rather than this method.
            return bridadorClsSaveAs(annocls as IVectorCls, strUrl, bOverlay);
        }
        /// <summary>
        /// 转换ObjectCls到空间数据文件
        /// </summary>
        /// <param name="objcls">源管理要素类ObjectCls</param>
        /// <param name="strUrl">存储地址</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(ObjectCls objcls, string strUrl, bool bOverlay = true)
        {
            if (objcls == null || String.IsNullOrEmpty(strUrl)) return false;

            // The cast again prevents this ObjectCls overload from calling itself.
            return bridadorClsSaveAs(objcls as IVectorCls, strUrl, bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到其他介质
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="strUrl">存储地址</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(IVectorCls vcls, string strUrl, bool bOverlay = true)
        {
            if (vcls == null || String.IsNullOrEmpty(strUrl)) return false;
            // rcdSet is named because a bare null would match the RecordSet, List<long> and
            // string-expression overloads alike and would not compile as ambiguous. Naming it
            // picks the RecordSet overload, where null means the whole class is converted.
            return bridadorClsSaveAs(vcls, rcdSet: null, strUrl: strUrl, bOverlay: bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到其他介质
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="oIds">当前待存储对象ID集合</param>
        /// <param name="strUrl">存储地址</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(IVectorCls vcls, List<long> oIds, string strUrl, bool bOverlay = true)
        {
            // A null id list is refused here; an empty list gives no record set and is refused
            // below.
            if (String.IsNullOrEmpty(strUrl) || oIds == null) return false;
            bool ret = false;
            if (oIds != null)
            {
                // bridadorRcdsGetFromOids builds a record set of the listed objects from vcls. A
                // null result ends the call with false before anything is created at strUrl.
                RecordSet rcds = bridadorRcdsGetFromOids(vcls, oIds);
                if (rcds == null) return false;
                ret = bridadorClsSaveAs(vcls, rcds, strUrl, bOverlay);
                // The record set is detached and disposed only after the save has finished,
                // because the RecordSet overload copies from it into a temporary class during the
                // call.
                rcds.Detach(); rcds.Dispose();
            }
            else
            {
                ret = bridadorClsSaveAs(vcls, rcdSet: null, strUrl: strUrl, bOverlay: bOverlay);
            }
            return ret;
        }

        /// <summary>
        /// 转换真实系统中的地图要素类对象到其他介质
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="rcdSet">查询结果记录集</param>
        /// <param name="strUrl">存储地址</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(IVectorCls vcls, RecordSet rcdSet, string strUrl, bool bOverlay = true)
        {
            // Here strUrl is only checked for emptiness. Whether it names a usable destination is
            // decided by bridadorNewCls.
            if (String.IsNullOrEmpty(strUrl) || vcls == null) return false;

            // nRet starts at -1, so a class type that no case handles falls through to the failure
            // check below.
            IVectorCls vclsTo = null; int nRet = -1;
            SFeatureCls sfcls = null;
            ObjectCls ocls = null;
            AnnotationCls anocls = null;
            switch (vcls.ClsType)
            {
                // Each case asks bridadorNewCls to create the destination at strUrl for the
                // source's class type, passing bOverlay along. The case then receives the new
                // class through the out parameter and records it as vclsTo for the converter.
                case XClsType.enumClsAnno: anocls = new AnnotationCls(); nRet = bridadorNewCls(strUrl, vcls as AnnotationCls, out anocls, bOverlay); vclsTo = anocls; break;
                case XClsType.enumClsTable: ocls = new ObjectCls(); nRet = bridadorNewCls(strUrl, vcls as ObjectCls, out ocls, bOverlay); vclsTo = ocls; break;
                case XClsType.enumClsSFeatureGeoVector: sfcls = new SFeatureCls(); nRet = bridadorNewCls(strUrl, vcls as SFeatureCls, out sfcls, bOverlay); vclsTo = sfcls; break;
            }
            // A negative result from bridadorNewCls, or the initial -1, stops here with false. For
            // example, a source whose ClsType matches none of the three cases returns false
            // without creating anything at strUrl.
            if (nRet < 0) return false;
            //创建转换器DataConvert，转换要素到新的空间数据文件
            bool bRet = false;
            // A null record set converts every object of the source class. A non-null set is first
            // copied into a temporary class, because OpenSource is given a class in both branches.
            if (rcdSet == null)
            {
                DataConvert cvt = new DataConvert();
                cvt.OpenSource(vcls);
                cvt.OpenDestination(vclsTo);
                // A positive return from Convert counts as success. Zero or a negative value
                // leaves bRet false.
                if (cvt.Convert() > 0) bRet = true;
                // The converter is closed and disposed before the destination class is closed
                // further down, so the class is released only after writing has ended.
                cvt.Close(); cvt.Dispose();
            }
            else
            {
                // bridadorGetTempClsFromCls copies the records into a temporary class. The third
                // argument is fixed at false here, whereas the shapefile export passes its
                // bKeepSref flag in that position.
                IVectorCls vclsTemp = bridadorGetTempClsFromCls(vcls, rcdSet, false);
                if (vclsTemp == null) return false;
                DataConvert cvt = new DataConvert();
                cvt.OpenSource(vclsTemp);
                cvt.OpenDestination(vclsTo);
                if (cvt.Convert() > 0) bRet = true;
                cvt.Close(); cvt.Dispose();
                // The temporary class is closed before it is removed from its database, so the
                // removal does not act on a class that is still open; its name is read first.
                DataBase dbTemp = vclsTemp.GDataBase;
                string strTemp = vclsTemp.ClsName;
                vclsTemp.Close();

                if (vclsTemp != null)
                {
                    SFeatureCls.Remove(dbTemp, strTemp);
                }
                // The is-check disposes the temporary class only when its concrete type supports
                // IDisposable.
                if (vclsTemp is IDisposable) (vclsTemp as IDisposable).Dispose();
            }
            // The destination objects are closed and released whether or not conversion succeeded,
            // before the result is returned.
            if (vclsTo != null)
            {
                vclsTo.Close();
                // As with the temporary class, disposal depends on the runtime type implementing
                // IDisposable.
                if (vclsTo is IDisposable) (vclsTo as IDisposable).Dispose();
            }
            if (sfcls != null) { sfcls.Close(); sfcls.Dispose(); }
            if (ocls != null) { ocls.Close(); ocls.Dispose(); }
            if (anocls != null) { anocls.Close(); anocls.Dispose(); }
            return bRet;
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到其他介质,并根据单一条件获取查询结果记录集
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="strExp">查询条件:比如 "xzbm='350000' and gddm='35000001'"</param>
        /// <param name="strUrl">存储地址</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(IVectorCls vcls, string strExp, string strUrl, bool bOverlay = true)
        {
            // Both strUrl and vcls are checked here, before the query runs.
            if (String.IsNullOrEmpty(strUrl) || vcls == null) return false;
            RecordSet rcdSet = null;
            // A null or blank expression leaves rcdSet null, so the whole class is saved; for
            // example, strExp null exports every object of vcls.
            if (!String.IsNullOrWhiteSpace(strExp))
            {
                QueryDef qd = new QueryDef();
                qd.Filter = strExp;
                rcdSet = vcls.Select(qd);
                // Only the query definition is released. The selected record set stays alive for
                // the conversion that follows.
                qd.Dispose();
            }
            return bridadorClsSaveAs(vcls, rcdSet, strUrl, bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到其他介质,并根据条件获取查询结果记录集
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="sfclsFrm">条件对象</param>
        /// <param name="sqMode">查询方式("包含"/"完全包含"/"相交"/"最近"等等)</param>
        /// <param name="strUrl">存储地址</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(IVectorCls vcls, SFeatureCls sfclsFrm, SpaQueryMode sqMode, string strUrl, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strUrl) || vcls == null) return false; 

            // The spatial query's ids go to the id-list overload, which returns false for a null
            // list rather than saving the whole class.
            List<long> oids = SpecialQuery.Query(vcls, sfclsFrm, sqMode);

            return bridadorClsSaveAs(vcls, oids, strUrl, bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到其他介质,并根据条件获取查询结果记录集
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="geometryFrm">条件地物</param>
        /// <param name="sqMode">查询方式("包含"/"完全包含"/"相交"/"最近"等等)</param>
        /// <param name="strUrl">存储地址</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsSaveAs(IVectorCls vcls, IGeometry geometryFrm, SpaQueryMode sqMode, string strUrl, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strUrl) || vcls == null) return false;

            // Same route as the class-condition overload, with one geometry as the condition. A
            // null id list again ends in false.
            List<long> oids = SpecialQuery.Query(vcls, geometryFrm, sqMode);

            return bridadorClsSaveAs(vcls, oids, strUrl, bOverlay);
        }
        #endregion

        #region bridadorClsToMapGIS
        /// <summary>
        /// 存储SFeatureCls到MapGIS文件
        /// </summary>
        /// <param name="sfcls">源管理要素类SFeatureCls</param>
        /// <param name="strFilePath">MapGIS文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportTo6x(SFeatureCls sfcls, string strFilePath, bool bOverlay = true)
        {
            if (sfcls == null || String.IsNullOrEmpty(strFilePath)) return false;

            // A null record set makes the file overload write the whole class. The cast and the
            // named rcdSet together avoid recursion into this method and overload ambiguity.
            return bridadorClsExportTo6x(sfcls as IVectorCls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
        }
        /// <summary>
        /// 存储AnnotationCls到MapGIS文件
        /// </summary>
        /// <param name="annocls">源管理要素类AnnotationCls</param>
        /// <param name="strFilePath">MapGIS文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportTo6x(AnnotationCls annocls, string strFilePath, bool bOverlay = true)
        {
            if (annocls == null || String.IsNullOrEmpty(strFilePath)) return false;

            // The annotation entry point widens to IVectorCls and exports the whole class, in the
            // same way as the feature-class one.
            return bridadorClsExportTo6x(annocls as IVectorCls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
        }
        /// <summary>
        /// 存储ObjectCls到MapGIS文件
        /// </summary>
        /// <param name="objcls">源管理要素类ObjectCls</param>
        /// <param name="strFilePath">MapGIS文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportTo6x(ObjectCls objcls, string strFilePath, bool bOverlay = true)
        {
            if (objcls == null || String.IsNullOrEmpty(strFilePath)) return false;

            // The object-table entry point exports the whole table through the same record-set
            // overload.
            return bridadorClsExportTo6x(objcls as IVectorCls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
        }
        /// <summary>
        /// 存储IVectorCls到MapGIS文件
        /// </summary>
        /// <param name="vcls">待存储要素类</param>
        /// <param name="oIds">当前选中的对象ID集合</param>
        /// <param name="strFilePath">MapGIS文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportTo6x(IVectorCls vcls, List<long> oIds, string strFilePath, bool bOverlay = true)
        {
            // Here a null id list is not refused. It exports the whole class, unlike the URL
            // id-list overload, which returns false for null.
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            bool ret = false;
            if (oIds != null)
            {
                // A non-null list is turned into a record set. If that fails, the method returns
                // false before the target file is checked or deleted.
                RecordSet rcds = bridadorRcdsGetFromOids(vcls, oIds);
                if (rcds == null) return false;
                ret = bridadorClsExportTo6x(vcls, rcds, strFilePath, bOverlay);
                // The record set is released only after the file overload has finished reading it
                // through the temporary class.
                rcds.Detach(); rcds.Dispose();
            }
            else
            {
                ret = bridadorClsExportTo6x(vcls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
            }
            return ret;
        }
        /// <summary>
        /// 存储IVectorCls到MapGIS文件
        /// </summary>
        /// <param name="vcls">待存储要素类</param>
        /// <param name="rcdSet">如果不为空，则存储为</param>
        /// <param name="strFilePath">MapGIS文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportTo6x(IVectorCls vcls, RecordSet rcdSet, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            // When bOverlay is true, an existing file is deleted before conversion, so a
            // conversion that then fails leaves no file at the path. With bOverlay false, an
            // existing file makes the call return false without writing anything.
            if (System.IO.File.Exists(strFilePath))
            {
                if (bOverlay)
                    System.IO.File.Delete(strFilePath);
                else
                    return false;
            }

            bool bRet = false;
            // With no record set, the converter reads vcls directly. Otherwise a temporary class
            // built from the set is converted.
            if (rcdSet== null)
            {
                DataConvert cvt = new DataConvert();
                cvt.OpenSource(vcls);
                // The destination is opened from the file path itself, not from a class created
                // beforehand as in the URL save.
                cvt.OpenDestination(strFilePath);
                // Success needs a positive return from Convert. The converter is closed and
                // disposed either way.
                if (cvt.Convert() > 0) bRet = true;
                cvt.Close(); cvt.Dispose();
            }
            else
            {
                // The fixed false argument matches the URL save; only the shapefile export passes
                // a caller-chosen value here.
                IVectorCls vclsTemp = bridadorGetTempClsFromCls(vcls, rcdSet, false);
                if (vclsTemp == null) return false;

                DataConvert cvt = new DataConvert();
                cvt.OpenSource(vclsTemp);
                cvt.OpenDestination(strFilePath);
                if (cvt.Convert() > 0) bRet = true;
                cvt.Close(); cvt.Dispose();

                // The temporary class is closed, then dropped from its database, once the file has
                // been written.
                DataBase dbTemp = vclsTemp.GDataBase;
                string strTemp = vclsTemp.ClsName;
                vclsTemp.Close();
                SFeatureCls.Remove(dbTemp, strTemp);
            }
            return bRet;
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到MapGIS
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="strExp">查询条件:比如 "xzbm='350000' and gddm='35000001'"</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportTo6x(IVectorCls vcls, string strExp, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            RecordSet rcdSet = null;
            // A null or blank expression gives a null record set, which makes the file overload
            // export the whole class; for example, strExp "" writes every object.
            if (!String.IsNullOrWhiteSpace(strExp))
            {
                QueryDef qd = new QueryDef();
                qd.Filter = strExp;
                rcdSet = vcls.Select(qd);
                // The query definition is disposed, while the record set goes on to the file
                // overload.
                qd.Dispose();
            }

            return bridadorClsExportTo6x(vcls, rcdSet, strFilePath, bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到MapGIS,并根据条件获取查询结果记录集
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="sfclsFrm">条件对象</param>
        /// <param name="sqMode">查询方式("包含"/"完全包含"/"相交"/"最近"等等)</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportTo6x(IVectorCls vcls, SFeatureCls sfclsFrm, SpaQueryMode sqMode, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            // The ids from the spatial query go through the id-list overload.
            List<long> oids = SpecialQuery.Query(vcls, sfclsFrm, sqMode);

            // A null id list from the query is exported as the whole class, because the id-list
            // overload treats null that way.
            return bridadorClsExportTo6x(vcls, oids, strFilePath, bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到MapGIS,并根据条件获取查询结果记录集
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="geometryFrm">条件地物</param>
        /// <param name="sqMode">查询方式("包含"/"完全包含"/"相交"/"最近"等等)</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportTo6x(IVectorCls vcls, IGeometry geometryFrm, SpaQueryMode sqMode, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;
            // The geometry condition follows the same path. The ids feed the id-list overload,
            // where null means the whole class rather than a failure.
            List<long> oids = SpecialQuery.Query(vcls, geometryFrm, sqMode);
            return bridadorClsExportTo6x(vcls, oids, strFilePath, bOverlay);
        }
        #endregion

        #region bridadorClsToSHP
        /// <summary>
        /// 转换SFeatureCls到SHP
        /// </summary>
        /// <param name="sfcls">源管理要素类SFeatureCls</param>
        /// <param name="strFilePath">SHP文件路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportToShape(SFeatureCls sfcls, string strFilePath, bool bOverlay = true)
        {
            if (sfcls == null || String.IsNullOrEmpty(strFilePath)) return false;

            // The cast and the named null record set route the call to the whole-class shapefile
            // export with bKeepSref at its default.
            return bridadorClsExportToShape(sfcls as IVectorCls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
        }
        /// <summary>
        /// 转换AnnotationCls到SHP
        /// </summary>
        /// <param name="annocls">源管理要素类AnnotationCls</param>
        /// <param name="strFilePath">SHP文件路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportToShape(AnnotationCls annocls, string strFilePath, bool bOverlay = true)
        {
            if (annocls == null || String.IsNullOrEmpty(strFilePath)) return false;

            // The annotation class is widened and exported whole, in the same way as the feature
            // class.
            return bridadorClsExportToShape(annocls as IVectorCls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
        }
        /// <summary>
        /// 转换ObjectCls到SHP
        /// </summary>
        /// <param name="objcls">源管理要素类ObjectCls</param>
        /// <param name="strFilePath">SHP文件路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportToShape(ObjectCls objcls, string strFilePath, bool bOverlay = true)
        {
            if (objcls == null || String.IsNullOrEmpty(strFilePath)) return false;

            // The object table is widened and exported whole through the record-set overload.
            return bridadorClsExportToShape(objcls as IVectorCls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
        }
        /// <summary>
        /// 转换IVectorCls到SHP
        /// </summary>
        /// <param name="vcls">待存储要素类</param>
        /// <param name="oIds">当前选中的对象ID集合</param>
        /// <param name="strFilePath">SHP文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <param name="bKeepSref">是否保持原始坐标，bool==true则使用屏幕坐标/==false,使用空间参考坐标</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportToShape(IVectorCls vcls, List<long> oIds, string strFilePath, bool bOverlay = true, bool bKeepSref = false)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;
            bool ret = false;
            // A null id list exports the whole class. Otherwise the ids become a record set that
            // is released once the export returns.
            if (oIds != null)
            {
                RecordSet rcds = bridadorRcdsGetFromOids(vcls, oIds);
                if (rcds == null) return false;
                // bKeepSref is passed through to the record-set overload, where it reaches only
                // the temporary-class builder.
                ret = bridadorClsExportToShape(vcls, rcds, strFilePath, bOverlay, bKeepSref);
                rcds.Detach(); rcds.Dispose();
            }
            else
            {
                ret = bridadorClsExportToShape(vcls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay, bKeepSref: bKeepSref);
            }
            return ret;
        }
        /// <summary>
        /// 转换IVectorCls到SHP
        /// </summary>
        /// <param name="vcls">待存储要素类</param>
        /// <param name="rcdSet">如果不为空，则存储为</param>
        /// <param name="strFilePath">SHP文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <param name="bKeepSref">是否保持原始坐标，bool==true则使用屏幕坐标/==false,使用空间参考坐标</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportToShape(IVectorCls vcls, RecordSet rcdSet, string strFilePath, bool bOverlay = true, bool bKeepSref = false)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            // The .prj, .shx and .dbf companions are deleted only when the main file itself
            // exists. With bOverlay false, an existing main file makes the call return false.
            if (System.IO.File.Exists(strFilePath))
            {
                if (bOverlay)
                {
                    string strPath1 = strFilePath;
                    // Each companion name replaces the last four characters of the path, which are
                    // taken to be the extension. For example, out/roads.shp gives the prefix
                    // out/roads and so out/roads.prj, out/roads.shx and out/roads.dbf.
                    string strPath2 = strFilePath.Substring(0, strFilePath.Length - 4) + ".prj";
                    string strPath3 = strFilePath.Substring(0, strFilePath.Length - 4) + ".shx";
                    string strPath4 = strFilePath.Substring(0, strFilePath.Length - 4) + ".dbf";
                    // Each file is checked before it is deleted, so a companion that is not
                    // present is simply skipped.
                    if (System.IO.File.Exists(strPath1))
                        System.IO.File.Delete(strPath1);
                    if (System.IO.File.Exists(strPath2))
                        System.IO.File.Delete(strPath2);
                    if (System.IO.File.Exists(strPath3))
                        System.IO.File.Delete(strPath3);
                    if (System.IO.File.Exists(strPath4))
                        System.IO.File.Delete(strPath4);
                }
                else
                    return false;
            }

            bool bRet = false;
            // With no record set, the source class is converted directly and bKeepSref plays no
            // part.
            if (rcdSet == null)
            {
                DataConvert cvt = new DataConvert();
                cvt.OpenSource(vcls);
                cvt.OpenDestination(strFilePath);
                // The screen spatial reference option is set to true on this path and on the
                // record-set path alike, whatever value bKeepSref has.
                cvt.SetOption(ConvertOptionType.conOption_SubUseScreenSref, true);
                if (cvt.Convert() > 0) bRet = true;
                cvt.Close(); cvt.Dispose();
            }
            else
            {
                // This is the only place bKeepSref is used. It affects output only when a record
                // set is given, by being handed to the temporary-class builder.
                IVectorCls vclsTemp = bridadorGetTempClsFromCls(vcls, rcdSet, bKeepSref);
                if (vclsTemp == null) return false;

                DataConvert cvt = new DataConvert();
                cvt.OpenSource(vclsTemp);
                cvt.OpenDestination(strFilePath);
                cvt.SetOption(ConvertOptionType.conOption_SubUseScreenSref, true);
                // The same success rule applies: a positive Convert result sets bRet. The
                // converter is released before the temporary class is closed.
                if (cvt.Convert() > 0) bRet = true;
                cvt.Close(); cvt.Dispose();

                // The temporary class is closed, then removed, after the shapefile set has been
                // written.
                DataBase dbTemp = vclsTemp.GDataBase;
                string strTemp = vclsTemp.ClsName;
                vclsTemp.Close();
                SFeatureCls.Remove(dbTemp, strTemp);
            }
            return bRet;
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到SHP
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="strExp">查询条件:比如 "xzbm='350000' and gddm='35000001'"</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportToShape(IVectorCls vcls, string strExp, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            RecordSet rcdSet = null;
            // A blank expression exports the whole class. This overload does not expose bKeepSref,
            // so the record-set overload runs with its default of false.
            if (!String.IsNullOrWhiteSpace(strExp))
            {
                QueryDef qd = new QueryDef();
                qd.Filter = strExp;
                rcdSet = vcls.Select(qd);
                qd.Dispose();
            }

            return bridadorClsExportToShape(vcls, rcdSet, strFilePath, bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到SHP,并根据条件获取查询结果记录集
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="sfclsFrm">条件对象</param>
        /// <param name="sqMode">查询方式("包含"/"完全包含"/"相交"/"最近"等等)</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportToShape(IVectorCls vcls, SFeatureCls sfclsFrm, SpaQueryMode sqMode, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            List<long> oids = SpecialQuery.Query(vcls, sfclsFrm, sqMode);

            // The id-list overload is called without bKeepSref, so it uses its default of false.
            return bridadorClsExportToShape(vcls, oids, strFilePath, bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到SHP,并根据条件获取查询结果记录集
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="geometryFrm">条件地物</param>
        /// <param name="sqMode">查询方式("包含"/"完全包含"/"相交"/"最近"等等)</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportToShape(IVectorCls vcls, IGeometry geometryFrm, SpaQueryMode sqMode, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            List<long> oids = SpecialQuery.Query(vcls, geometryFrm, sqMode);

            // The geometry condition also leaves bKeepSref at its default.
            return bridadorClsExportToShape(vcls, oids, strFilePath, bOverlay);
        }
        #endregion

        #region bridadorClsToExcel
        /// <summary>
        /// 存储SFeatureCls到Excel文件
        /// </summary>
        /// <param name="sfcls">源管理要素类SFeatureCls</param>
        /// <param name="strFilePath">Excel文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportToExcel(SFeatureCls sfcls, string strFilePath, bool bOverlay = true)
        {
            if (sfcls == null || string.IsNullOrEmpty(strFilePath)) return false;

            // Whole-class Excel export uses the record-set overload with a null set, so the table
            // builder receives no record set.
            return bridadorClsExportToExcel(sfcls as IVectorCls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
        }
        /// <summary>
        /// 存储AnnotationCls到Excel文件
        /// </summary>
        /// <param name="annocls">源管理要素类AnnotationCls</param>
        /// <param name="strFilePath">Excel文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportToExcel(AnnotationCls annocls, string strFilePath, bool bOverlay = true)
        {
            if (annocls == null || string.IsNullOrEmpty(strFilePath)) return false;

            // The annotation class is widened and written whole through the record-set overload.
            return bridadorClsExportToExcel(annocls as IVectorCls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
        }
        /// <summary>
        /// 存储ObjectCls到Excel文件
        /// </summary>
        /// <param name="objcls">源管理要素类ObjectCls</param>
        /// <param name="strFilePath">Excel文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportToExcel(ObjectCls objcls, string strFilePath, bool bOverlay = true)
        {
            if (objcls == null || string.IsNullOrEmpty(strFilePath)) return false;

            // The object table is widened and written whole through the record-set overload.
            return bridadorClsExportToExcel(objcls as IVectorCls, rcdSet: null, strFilePath: strFilePath, bOverlay: bOverlay);
        }
        /// <summary>
        /// 存储要素类型的多个要素到Excel文件
        /// </summary>
        /// <param name="vcls">待存储要素类型</param>
        /// <param name="oIds">当前要素对应Oid的集合</param>
        /// <param name="strFilePath">Excel文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportToExcel(IVectorCls vcls, List<long> oIds, string strFilePath, bool bOverlay = true)
        {
            if (string.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            // The existing workbook is deleted before the table is built. If the table then comes
            // back null, the call returns false and the old file is already gone.
            if (System.IO.File.Exists(strFilePath))
            {
                if (bOverlay)
                    System.IO.File.Delete(strFilePath);
                else
                    return false;
            }
            // The id list, null or not, goes to bridadorClsToDataTable together with a null second
            // argument and false.
            System.Data.DataTable dt = bridadorClsToDataTable(vcls, null, oIds, false);
            if (dt != null)
                return Bridador.BaseOper.BaseOperate.ExportToExcel(dt, vcls.ClsName, strFilePath);
            return false;
        }
        /// <summary>
        /// 存储要素类型的多个要素到Excel文件
        /// </summary>
        /// <param name="vcls">待存储要素类型</param>
        /// <param name="rcdSet">要素记录集</param>
        /// <param name="strFilePath">Excel文件路径</param>
        /// <param name="bOverlay">如果源存在是否覆盖</param>
        /// <returns>true-操作成功, false-操作失败</returns>
        public static bool bridadorClsExportToExcel(IVectorCls vcls, RecordSet rcdSet, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            if (System.IO.File.Exists(strFilePath))
            {
                if (bOverlay)
                    System.IO.File.Delete(strFilePath);
                else
                    return false;
            }
            // The record set comes last in this call, which selects the record-set variant of
            // bridadorClsToDataTable. A null set is passed on as is.
            System.Data.DataTable dt = bridadorClsToDataTable(vcls, null, false, rcdSet);
            if (dt != null)
                return Bridador.BaseOper.BaseOperate.ExportToExcel(dt, vcls.ClsName, strFilePath);
            return false;
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到Excel
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="strExp">查询条件:比如 "xzbm='350000' and gddm='35000001'"</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportToExcel(IVectorCls vcls, string strExp, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            RecordSet rcdSet = null;
            // A blank expression leaves rcdSet null for the record-set overload, which then builds
            // the table with a null set.
            if (!String.IsNullOrWhiteSpace(strExp))
            {
                QueryDef qd = new QueryDef();
                qd.Filter = strExp;
                rcdSet = vcls.Select(qd);
                qd.Dispose();
            }

            return bridadorClsExportToExcel(vcls, rcdSet, strFilePath, bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到Excel,并根据条件获取查询结果记录集
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="sfclsFrm">条件对象</param>
        /// <param name="sqMode">查询方式("包含"/"完全包含"/"相交"/"最近"等等)</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportToExcel(IVectorCls vcls, SFeatureCls sfclsFrm, SpaQueryMode sqMode, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            // The spatial-query ids are written through the id-list overload, which passes them
            // unchanged to the table builder.
            List<long> oids = SpecialQuery.Query(vcls, sfclsFrm, sqMode);

            return bridadorClsExportToExcel(vcls, oids, strFilePath, bOverlay);
        }
        /// <summary>
        /// 转换真实系统中的地图要素类对象到Excel,并根据条件获取查询结果记录集
        /// </summary>
        /// <param name="vcls">源地图要素类对象</param>
        /// <param name="geometryFrm">条件地物</param>
        /// <param name="sqMode">查询方式("包含"/"完全包含"/"相交"/"最近"等等)</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="bOverlay">是否覆盖</param>
        /// <returns>true-操作成功，false-操作失败</returns>
        public static bool bridadorClsExportToExcel(IVectorCls vcls, IGeometry geometryFrm, SpaQueryMode sqMode, string strFilePath, bool bOverlay = true)
        {
            if (String.IsNullOrEmpty(strFilePath) || vcls == null) return false;

            // The geometry condition takes the same id-list route, including the file deletion
            // that happens before the table is built.
            List<long> oids = SpecialQuery.Query(vcls, geometryFrm, sqMode);

            return bridadorClsExportToExcel(vcls, oids, strFilePath, bOverlay);
        }
        #endregion
    }
}
