/*
 * Copies MapGIS data classes between databases, from a database or an opened class to a single
 * file, and from a file into a database, using DataConvert for vector classes and RasTrans for
 * rasters. Methods taking a source name or path first check that the source exists and that the
 * target is absent, unless overwriting is allowed. The long-returning copies open or create both
 * ends, run one conversion and return its count, or 0 or less when a check fails or no branch
 * matches. Database-to-database copies mirror the source's feature dataset by name, creating it if
 * missing, and remove the new class when nothing was converted. Annotation exports first turn text
 * anchors into points in a temporary feature class.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Bridador.BaseGisOper
{
    using MapGIS.GeoDataBase;
    using MapGIS.GeoObjects;
    using MapGIS.GeoObjects.Geometry;
    using MapGIS.GeoObjects.Info;
    using MapGIS.RasAnalysis;
    using MapGIS.GeoObjects.Att;

using Bridador.BaseOper;
    /// <summary>
    /// Holds no fields, so one instance serves every copy method; each method builds and releases
    /// its own converter, except the VclsTo6xShp overload that receives one.
    /// </summary>
    public class XClsCopy    
    {
        public  XClsCopy()
	    {
		    
	    }
	    //源为7x,目标也为7x
	    public long XClsCopy7x_7x(DataBase svrDsn, string strClsName, XClsType type, DataBase datDsn)
	    {
		    // Copies a class by name from svrDsn to datDsn. nResult first holds the target-side
		    // existence check, then the source class's ID, which the Open calls below use. Returns
		    // 0 when the target already has the name or the source lacks it, otherwise the
		    // converted count; raster datasets and unhandled types return 0.
		    int nResult = 0;

            MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();
            long lRecordCount = 0;

		    // 检查目标源中是否已经包含同名的数据类
		    nResult = datDsn.XClsIsExist(type, strClsName);
		    // Any positive value means the name is taken in the target, so the copy stops instead
		    // of overwriting it.
		    if (nResult > 0)
            {
                return 0;
            }

		    // 检查源库是否已经包含要拷贝的数据类
		    nResult = svrDsn.XClsIsExist(type, strClsName);
		    // A value below 1 means the class is absent; a positive value is kept as the class ID
		    // for Open below.
		    if (nResult < 1)
            {
                return 0;
            }

		    // 赋值Feature类型类
		    if (type.Equals(XClsType.XClsTypeFeatureCls))
		    {
			    SFeatureCls pSpatialCls = new SFeatureCls(svrDsn);

                //打开数据类
			     pSpatialCls.Open(nResult, 1);

                //创建目标类
			    SFeatureCls pNewSpatialCls = new SFeatureCls(datDsn);

                int nNewDoBaseTableID = 0;
				// A DsID below 1 means the source class is outside any feature dataset, so the
				// copy is created at the target's top level with dataset ID 0; otherwise the
				// source's dataset is mirrored in the target.
				if (pSpatialCls.ClsInfo.DsID < 1)
				{
					// The new class takes the source's geometry type, spatial reference ID and
					// field set, so among the Create arguments only the name and parent dataset
					// can differ from the source.
					nNewDoBaseTableID = pNewSpatialCls.Create(strClsName, pSpatialCls.GeomType, 0, pSpatialCls.SrID, pSpatialCls.Fields);
				}
				else
				{
					// The source dataset ID is turned into its name in svrDsn and that name is
					// looked up in datDsn, so the target dataset is matched by name; a positive
					// result is its ID in the target.
					int nFDSDoBaseTableID = datDsn.XClsIsExist(XClsType.XClsTypeFeatureDataset, svrDsn.GetXclsName(XClsType.XClsTypeFeatureDataset, pSpatialCls.ClsInfo.DsID));

				    if (nFDSDoBaseTableID > 0)
				    {
                        nNewDoBaseTableID = pNewSpatialCls.Create(strClsName, pSpatialCls.GeomType, nFDSDoBaseTableID, pSpatialCls.SrID, pSpatialCls.Fields);
				    }
				    else
				    {
					    // When the target lacks that dataset, it is created under the source
					    // dataset's name with the class's spatial reference ID, and the returned
					    // ID becomes the new class's parent.
					    nFDSDoBaseTableID = datDsn.CreateFds(svrDsn.GetXclsName(XClsType.XClsTypeFeatureDataset, pSpatialCls.ClsInfo.DsID), pSpatialCls.SrID);
					    nNewDoBaseTableID = pNewSpatialCls.Create(strClsName, pSpatialCls.GeomType, nFDSDoBaseTableID, pSpatialCls.SrID, pSpatialCls.Fields);
				    }
				}

                // 设置数据转换参数
                dataConvert.OpenSource(pSpatialCls);
                // Both ends must be opened on the converter before Convert, which returns the
                // number of records copied.
                dataConvert.OpenDestination(pNewSpatialCls);

                //开始转换数据
                lRecordCount = dataConvert.Convert();

			    // 转换失败，删除目标数据类
			    if (lRecordCount <= 0)
			    {
                    // On a count of 0 or less the class created above is deleted by its ID, before
                    // the objects are closed; a feature dataset created above for it stays in the
                    // target.
                    SFeatureCls.Remove(datDsn, nNewDoBaseTableID);
			    }

                pSpatialCls.Close();
				pNewSpatialCls.Close();
                pNewSpatialCls.Dispose();
		    }
		    else if (type.Equals(XClsType.XClsTypeAnnotationCatalog))
		    {
			    AnnotationCls pAnnoCls = new AnnotationCls(svrDsn);
                //打开数据类
                pAnnoCls.Open(nResult, 1);

			    AnnotationCls pNewAnnoCls = new AnnotationCls(datDsn);

			    int nNewDoBaseTableID = 0;

                // ClsInfo is cast to AClsInfo to read the annotation type the new class must
                // share; the spatial reference ID is also taken from this info rather than from
                // the class itself.
                AClsInfo clsInfo = pAnnoCls.ClsInfo as AClsInfo;

				if (pAnnoCls.ClsInfo.DsID < 1)
				{
					nNewDoBaseTableID = pNewAnnoCls.Create(strClsName, clsInfo.AnnType, 0, clsInfo.SrID, pAnnoCls.Fields);
				}
				else
				{
					int nFDSDoBaseTableID = datDsn.XClsIsExist(XClsType.XClsTypeFeatureDataset, svrDsn.GetXclsName(XClsType.XClsTypeFeatureDataset, pAnnoCls.ClsInfo.DsID));

				    if (nFDSDoBaseTableID > 0)
				    {
					    nNewDoBaseTableID = pNewAnnoCls.Create(strClsName, clsInfo.AnnType, nFDSDoBaseTableID, clsInfo.SrID, pAnnoCls.Fields);
				    }
				    else
				    {
					    nFDSDoBaseTableID = datDsn.CreateFds(svrDsn.GetXclsName(XClsType.XClsTypeFeatureDataset, pAnnoCls.ClsInfo.DsID), clsInfo.SrID);
					    nNewDoBaseTableID = pNewAnnoCls.Create(strClsName, clsInfo.AnnType, nFDSDoBaseTableID, clsInfo.SrID, pAnnoCls.Fields);
				    }
				}

                // 设置数据转换参数
                dataConvert.OpenSource(pAnnoCls);
                dataConvert.OpenDestination(pNewAnnoCls);

                //开始转换数据
                lRecordCount = dataConvert.Convert();

			    // 转换失败，删除目标数据类
			    if (lRecordCount <= 0)
			    {
                    AnnotationCls.Remove(datDsn, nNewDoBaseTableID);
			    }

				pAnnoCls.Close();
				pNewAnnoCls.Close();
                pNewAnnoCls.Dispose();
		    }
		    else if (type.Equals(XClsType.XClsTypeObjectCatalog))
		    {
			    ObjectCls pObjCls = new ObjectCls(svrDsn);
                //打开数据类
                pObjCls.Open(nResult, 1);

			    ObjectCls pNewObjCls = new ObjectCls(datDsn);

			    int nNewDoBaseTableID = 0;
				if (pObjCls.ClsInfo.DsID < 1)
				{
					// Create here takes no geometry or annotation type, only name, parent dataset
					// ID, spatial reference ID and fields; the dataset lookup matches the two
					// branches above.
					nNewDoBaseTableID = pNewObjCls.Create(strClsName, 0, pObjCls.SrID, pObjCls.Fields);
				}
				else
				{
					int nFDSDoBaseTableID = datDsn.XClsIsExist(XClsType.XClsTypeFeatureDataset, svrDsn.GetXclsName(XClsType.XClsTypeFeatureDataset, pObjCls.ClsInfo.DsID));

				    if (nFDSDoBaseTableID > 0)
				    {
					    nNewDoBaseTableID = pNewObjCls.Create(strClsName, nFDSDoBaseTableID, pObjCls.SrID, pObjCls.Fields);
				    }
				    else
				    {
					    nFDSDoBaseTableID = datDsn.CreateFds(svrDsn.GetXclsName(XClsType.XClsTypeFeatureDataset, pObjCls.ClsInfo.DsID), pObjCls.SrID);
					    nNewDoBaseTableID = pNewObjCls.Create(strClsName, nFDSDoBaseTableID, pObjCls.SrID, pObjCls.Fields);
				    }
				}

                // 设置数据转换参数
                dataConvert.OpenSource(pObjCls);
                dataConvert.OpenDestination(pNewObjCls);

                //开始转换数据
                lRecordCount = dataConvert.Convert();

			    // 转换失败，删除目标数据类
			    if (lRecordCount <= 0)
			    {
                    ObjectCls.Remove(datDsn, nNewDoBaseTableID);
			    }

				pObjCls.Close();
				pNewObjCls.Close();
                pNewObjCls.Dispose();
		    }
		    else if (type.Equals(XClsType.XClsTypeRasterDataset))
		    {
                // Raster datasets only produce a debug message; nothing is copied and lRecordCount
                // stays 0.
                DebugTool.yDebugStr("暂不支持删除数据集！");
		    }

            //关闭资源
            dataConvert.Close();
            // The single converter is released here for whichever branch ran, including when no
            // branch matched.
            dataConvert.Dispose();

		    return lRecordCount;
	    }

	    /// <summary>
	    /// 文件数据交换 源为 GeoDataBase.IVectorCls,目标也为GeoDataBase.DataBase
	    /// </summary>
	    /// <param name="srcIVectorCls">拷贝源数据类</param>
	    /// <param name="strDesDataName">目标数据类名称</param>
	    /// <param name="datDsn">拷贝到的目标数据库连接对象</param>
	    /// <returns></returns>
	    public long XClsCopy7x_7x(IVectorCls srcIVectorCls, string strDesDataName, DataBase datDsn) 
	    {
		    // Copies an already opened vector class into datDsn. Only the target side is created
		    // and released here; the source class passed in is read but not closed, so it stays
		    // with the caller. There is no existence check on the target name.
		    int nResult = 0;
		
		    if ((srcIVectorCls == null) || (datDsn == null))
		    {
                // -1 marks a missing argument, apart from the converter's count returned
                // otherwise.
                return -1;
		    }

		    if (string.IsNullOrEmpty(strDesDataName))
		    {
                // A null or empty name falls back to the source's own name: copying a class named
                // roads with an empty strDesDataName creates roads in datDsn.
                strDesDataName = srcIVectorCls.ClsName;
		    }

            MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();
            long lRecordCount = 0;

		    // 赋值Feature类型类
		    if (srcIVectorCls.ClsType.Equals(XClsType.XClsTypeFeatureCls))
		    {
			    SFeatureCls pSpatialCls = srcIVectorCls as SFeatureCls;

			    SFeatureCls pNewSpatialCls = new SFeatureCls(datDsn);

				int nNewDoBaseTableID = 0;
				if (pSpatialCls.ClsInfo.DsID < 1)
				{
					nNewDoBaseTableID = pNewSpatialCls.Create(strDesDataName, pSpatialCls.GeomType, 0, pSpatialCls.SrID, pSpatialCls.Fields);
				}
				else
				{
					// No source database is passed to this overload, so the dataset name is read
					// from the source's own database through GDataBase.
					nResult = datDsn.XClsIsExist(XClsType.XClsTypeFeatureDataset, pSpatialCls.GDataBase.GetXclsName(XClsType.XClsTypeFeatureDataset, pSpatialCls.ClsInfo.DsID));

				    if (nResult > 0)
				    {
					    nNewDoBaseTableID = pNewSpatialCls.Create(strDesDataName, pSpatialCls.GeomType, nResult, pSpatialCls.SrID, pSpatialCls.Fields);
				    }
				    else
				    {
					    nResult = datDsn.CreateFds(pSpatialCls.GDataBase.GetXclsName(XClsType.XClsTypeFeatureDataset, pSpatialCls.ClsInfo.DsID), pSpatialCls.SrID);
					    nNewDoBaseTableID = pNewSpatialCls.Create(strDesDataName, pSpatialCls.GeomType, nResult, pSpatialCls.SrID, pSpatialCls.Fields);
				    }
				}

                // 设置数据转换参数
                dataConvert.OpenSource(pSpatialCls);
                dataConvert.OpenDestination(pNewSpatialCls);

                //开始转换数据
                lRecordCount = dataConvert.Convert();

				// Here the new class is closed and disposed before a failed copy is removed;
				// Remove works from the database and the table ID, not from the object.
				pNewSpatialCls.Close();
				pNewSpatialCls.Dispose();

			    // 转换失败，删除目标数据类
			    if (lRecordCount <= 0)
			    {
                    SFeatureCls.Remove(datDsn, nNewDoBaseTableID);
			    }
		    }
		    else if (srcIVectorCls.ClsType.Equals(XClsType.XClsTypeAnnotationCatalog))
		    {
			    AnnotationCls pAnnoCls = srcIVectorCls as AnnotationCls;

			    AnnotationCls pNewAnnoCls = new AnnotationCls(datDsn);

				int nNewDoBaseTableID = 0;
                AClsInfo clsInfo = pAnnoCls.ClsInfo as AClsInfo;
				if (pAnnoCls.ClsInfo.DsID < 1)
				{
					nNewDoBaseTableID = pNewAnnoCls.Create(strDesDataName, clsInfo.AnnType, 0, clsInfo.SrID, pAnnoCls.Fields);
				}
				else
				{
					// Same dataset mirroring as the feature branch, with the annotation's own
					// spatial reference ID used when the dataset must be created.
					nResult = datDsn.XClsIsExist(XClsType.XClsTypeFeatureDataset, pAnnoCls.GDataBase.GetXclsName(XClsType.XClsTypeFeatureDataset, pAnnoCls.ClsInfo.DsID));

				    if (nResult > 0)
				    {
					    nNewDoBaseTableID = pNewAnnoCls.Create(strDesDataName, clsInfo.AnnType, nResult, clsInfo.SrID, pAnnoCls.Fields);
				    }
				    else
				    {
					    nResult = datDsn.CreateFds(pAnnoCls.GDataBase.GetXclsName(XClsType.XClsTypeFeatureDataset, pAnnoCls.ClsInfo.DsID), clsInfo.SrID);
					    nNewDoBaseTableID = pNewAnnoCls.Create(strDesDataName, clsInfo.AnnType, nResult, clsInfo.SrID, pAnnoCls.Fields);
				    }
				}

                // 设置数据转换参数
                dataConvert.OpenSource(pAnnoCls);
                dataConvert.OpenDestination(pNewAnnoCls);

                //开始数据转换
                lRecordCount = dataConvert.Convert();

				pNewAnnoCls.Close();
				pNewAnnoCls.Dispose();

			    // 转换失败，删除目标数据类
			    if (lRecordCount <= 0)
			    {
                    AnnotationCls.Remove(datDsn, nNewDoBaseTableID);
			    }
		    }
		    else if (srcIVectorCls.ClsType.Equals(XClsType.XClsTypeObjectCatalog))
		    {
			    ObjectCls pObjCls = srcIVectorCls as ObjectCls;

			    ObjectCls pNewObjCls = new ObjectCls(datDsn);

				int nNewDoBaseTableID = 0;
				if (pObjCls.ClsInfo.DsID < 1)
				{
					nNewDoBaseTableID = pNewObjCls.Create(strDesDataName, 0, pObjCls.SrID, pObjCls.Fields);
				}
				else
				{
					// Same dataset mirroring as the other branches; nResult is reused as the
					// target dataset ID.
					nResult = datDsn.XClsIsExist(XClsType.XClsTypeFeatureDataset, pObjCls.GDataBase.GetXclsName(XClsType.XClsTypeFeatureDataset, pObjCls.ClsInfo.DsID));

				    if (nResult > 0)
				    {
					    nNewDoBaseTableID = pNewObjCls.Create(strDesDataName, nResult, pObjCls.SrID, pObjCls.Fields);
				    }
				    else
				    {
					    nResult = datDsn.CreateFds(pObjCls.GDataBase.GetXclsName(XClsType.XClsTypeFeatureDataset, pObjCls.ClsInfo.DsID), pObjCls.SrID);
					    nNewDoBaseTableID = pNewObjCls.Create(strDesDataName, nResult, pObjCls.SrID, pObjCls.Fields);
				    }
				}

			    // 设置数据转换参数
                dataConvert.OpenSource(pObjCls);
                dataConvert.OpenDestination(pNewObjCls);

				//开始数据转换
                lRecordCount = dataConvert.Convert();
				pNewObjCls.Close();
				pNewObjCls.Dispose();

			    // 转换失败，删除目标数据类
			    if (lRecordCount <= 0)
			    {
                    ObjectCls.Remove(datDsn, nNewDoBaseTableID);
			    }
		    }

		    // Reached by every branch, including a source whose ClsType matches none of them,
		    // which returns 0.
		    dataConvert.Close();
            dataConvert.Dispose();

		    return lRecordCount;
	    }

	    //源为7x,目标为6x
	    public long XClsCopy7x_6x(DataBase svrDsn, string strClsName, 
		    XClsType type, string strDanUrl, ref string strUrl, ref int nSrID)
	    {
		    // Exports a named class to a single file and hands back, through strUrl and nSrID, the
		    // source's URL and spatial reference ID. Both stay unchanged when a check fails or no
		    // branch matches, and the raster branch sets strUrl but not nSrID.
		    int nResult = 0;
		    long lRecordCount = 0;
		
            nResult = svrDsn.XClsIsExist(type, strClsName);
		    if (nResult < 1) return 0;

		    //检查目标矢量库是否已经包含同名矢量文件
		    if (System.IO.File.Exists(strDanUrl))
		    {
			    // An existing file at strDanUrl is never overwritten; the export is skipped and 0
			    // returned.
			    return 0;
		    }	

		    //赋值Feature类型类
		    if (type.Equals(XClsType.XClsTypeFeatureCls))
		    {
			    SFeatureCls pSpatialCls = new SFeatureCls(svrDsn);
			    //打开数据类
			    pSpatialCls.Open(nResult, 1);
			    //方便后面创建影像类时调用
			    nSrID = pSpatialCls.SrID;

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.OpenSource(pSpatialCls);
			    strUrl = pSpatialCls.URL;   //方便后面创建影像类时调用
                // The destination is a file path rather than a class, so the converter writes the
                // class out as a single file.
                dataConvert.OpenDestination(strDanUrl);
                lRecordCount = dataConvert.Convert();

			    //关闭资源
			    dataConvert.Close();
                dataConvert.Dispose();
			    // The converter is closed before the source class it reads from.
			    pSpatialCls.Close();
		    }
		    else if (type.Equals(XClsType.XClsTypeAnnotationCatalog))
		    {			
			    AnnotationCls pAnnoCls = new AnnotationCls(svrDsn);

			    //打开数据类
                pAnnoCls.Open(nResult, 1);
                //方便后面创建影像类时调用
                nSrID = pAnnoCls.SrID;

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.OpenSource(pAnnoCls);
			    strUrl = pAnnoCls.URL;   //方便后面创建影像类时调用
                dataConvert.OpenDestination(strDanUrl);
                lRecordCount = dataConvert.Convert();

			    dataConvert.Close();
                dataConvert.Dispose();
			    pAnnoCls.Close();
		    }
		    else if (type.Equals(XClsType.XClsTypeObjectCatalog))
		    {
			    ObjectCls pObjCls = new ObjectCls(svrDsn);

			    //打开数据类
                pObjCls.Open(nResult, 1);
                //方便后面创建影像类时调用
                nSrID = pObjCls.SrID; 

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.OpenSource(pObjCls);
			    strUrl = pObjCls.URL;   //方便后面创建影像类时调用
                dataConvert.OpenDestination(strDanUrl);
                lRecordCount = dataConvert.Convert();

			    dataConvert.Close();
                dataConvert.Dispose();
			    pObjCls.Close();
		    }
		    else if (type.Equals(XClsType.XClsTypeRasterCatalog))
		    {
                // The raster is opened by name only to read its URL, and is closed before
                // RsImgTrans reads the data from that URL.
                MapGIS.GeoDataBase.GeoRaster.RasterDataSet pSrcRasClass = new MapGIS.GeoDataBase.GeoRaster.RasterDataSet(svrDsn);

			    // 打开数据类
			    pSrcRasClass.Open(strClsName, MapGIS.GeoDataBase.GeoRaster.RasAccessType.AccessReadWrite);
			    string strSrcUrl = pSrcRasClass.URL;

			    //方便后面创建创建符号/注记类时调用
			    strUrl = pSrcRasClass.URL;

			    pSrcRasClass.Close();

                MapGIS.RasAnalysis.RasTrans rasTrans = new MapGIS.RasAnalysis.RasTrans();

                // The same single-file format tag as the overloads that do not return URL and SrID.
                lRecordCount = rasTrans.RsImgTrans(strSrcUrl, strDanUrl, "MAPGISMSI");
		    }

		    return lRecordCount;
	    }

        /// <summary>
        /// 文件数据交换 源为GeoDataBase.DataBase,目标为SingleFile
        /// </summary>
        /// <param name="svrDsn"></param>
        /// <param name="strClsName"></param>
        /// <param name="type"></param>
        /// <param name="strDanUrl"></param>
        /// <returns></returns>
	    public long XClsCopy7x_6x(DataBase svrDsn, string strClsName, XClsType type, string strDanUrl)
	    {
		    // Runs the same checks and exports as the overload above, without handing back the
		    // source URL or spatial reference ID.
		    int nResult = 0;
		    long lRecordCount = 0;
		
		    // 检查源库是否已经包含要拷贝的数据类
		    nResult = svrDsn.XClsIsExist(type, strClsName);
		    if (nResult < 1) return 0;

		    //检查目标矢量库是否已经包含同名矢量文件
		    if (System.IO.File.Exists(strDanUrl))
		    {
			    return 0;
		    }

		    // 赋值Feature类型类
		    if (type.Equals(XClsType.XClsTypeFeatureCls))
		    {
			    SFeatureCls pSpatialCls = new SFeatureCls(svrDsn);

			    // 打开数据类
				pSpatialCls.Open(nResult, 1);

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.OpenSource(pSpatialCls);
                dataConvert.OpenDestination(strDanUrl);
                lRecordCount = dataConvert.Convert();

			    // 关闭资源
                dataConvert.Close();
                dataConvert.Dispose();
			    pSpatialCls.Close();
		    }
		    else if (type.Equals(XClsType.XClsTypeAnnotationCatalog))
		    {
			    AnnotationCls pAnnoCls = new AnnotationCls(svrDsn);

			    // 打开数据类
                pAnnoCls.Open(nResult, 1);

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.OpenSource(pAnnoCls);
                dataConvert.OpenDestination(strDanUrl);
                lRecordCount = dataConvert.Convert();

			    // 关闭关闭资源
                dataConvert.Close();
                dataConvert.Dispose();
			    pAnnoCls.Close();
		    }
		    else if (type.Equals(XClsType.XClsTypeObjectCatalog))
		    {
			    ObjectCls pObjCls = new ObjectCls(svrDsn);

			    // 打开数据类
                pObjCls.Open(nResult, 1);

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.OpenSource(pObjCls);
                dataConvert.OpenDestination(strDanUrl);
                lRecordCount = dataConvert.Convert();

			    dataConvert.Close();
                dataConvert.Dispose();
			    pObjCls.Close();
		    }
		    else if (type.Equals(XClsType.XClsTypeRasterCatalog))
		    {
			    MapGIS.GeoDataBase.GeoRaster.RasterDataSet pSrcRasClass = new MapGIS.GeoDataBase.GeoRaster.RasterDataSet(svrDsn);

			    // 打开数据类
			    pSrcRasClass.Open(strClsName, MapGIS.GeoDataBase.GeoRaster.RasAccessType.AccessReadWrite);
			    string strSrcUrl = pSrcRasClass.URL;
			    pSrcRasClass.Close();

                MapGIS.RasAnalysis.RasTrans rasTrans = new MapGIS.RasAnalysis.RasTrans();
			    // The raster transfer's result is returned in place of a record count.
			    lRecordCount = rasTrans.RsImgTrans(strSrcUrl, strDanUrl, "MAPGISMSI");		    
		    }

		    return lRecordCount;
	    }

	    /// <summary>
	    /// Exports an already opened class, chosen by its runtime type, to the file strDanUrl. The
	    /// class passed in is closed afterwards, so a caller must reopen it to keep using it. A
	    /// null class or an unmatched type passes every branch and returns 0.
	    /// </summary>
	    public long XClsCopy7x_6x(IVectorCls iVectorCls, string strDanUrl)
	    {
		    long lRecordCount = 0;

		    //检查目标矢量库是否已经包含同名矢量文件
		    if (System.IO.File.Exists(strDanUrl))
		    {
			    return 0;
		    }

		    // 赋值Feature类型类
		    if (iVectorCls is SFeatureCls)
		    {
			    SFeatureCls pSpatialCls = iVectorCls as SFeatureCls;

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.OpenSource(pSpatialCls);
                dataConvert.OpenDestination(strDanUrl);
                lRecordCount = dataConvert.Convert();

			    // 关闭资源
                dataConvert.Close();
                dataConvert.Dispose();
			    pSpatialCls.Close();
		    }
		    else if (iVectorCls is AnnotationCls)
		    {
			    AnnotationCls pAnnoCls = iVectorCls as AnnotationCls;

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.OpenSource(pAnnoCls);
                dataConvert.OpenDestination(strDanUrl);
                lRecordCount = dataConvert.Convert();

			    // 关闭关闭资源
                dataConvert.Close();
                dataConvert.Dispose();
			    pAnnoCls.Close();
		    }
		    else if (iVectorCls is ObjectCls)
		    {
			    ObjectCls pObjCls = iVectorCls as ObjectCls;

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.OpenSource(pObjCls);
                dataConvert.OpenDestination(strDanUrl);
                lRecordCount = dataConvert.Convert();

			    dataConvert.Close();
                dataConvert.Dispose();
			    pObjCls.Close();
		    }
		    else if (iVectorCls is MapGIS.GeoDataBase.GeoRaster.RasterDataSet)
		    {
			    MapGIS.GeoDataBase.GeoRaster.RasterDataSet pSrcRasClass = iVectorCls as MapGIS.GeoDataBase.GeoRaster.RasterDataSet;
			    string strSrcUrl = pSrcRasClass.URL;
			    // Only the URL is kept; the dataset is closed before the transfer reads from that
			    // URL.
			    pSrcRasClass.Close();

                MapGIS.RasAnalysis.RasTrans rasTrans = new MapGIS.RasAnalysis.RasTrans();
			    lRecordCount = rasTrans.RsImgTrans(strSrcUrl, strDanUrl, "MAPGISMSI");		    
		    }

		    return lRecordCount;
	    }

	    //源为6x栅格，目标为7x栅格数据集
	    //svrDsn 目标数据库连接对象
	    //str6XPath    要拷贝的6x矢量数据的完整路径
	    //strClsName   生成6x矢量数据在目标数据库中的名称
	    //type        数据类型
	    //nSrId       数据源库备份时获得的坐标系ID
	    //bOver       是否覆盖
	    public long XClsCopy6x_7x(DataBase svrDsn, string str6XPath, string strClsName, 
		    XClsType type, int nSrID, bool bOver) 
	    {
		    // Imports a file into the class strClsName of svrDsn. The file must exist. If the
		    // class already exists it is used only when bOver is set, and the file is then
		    // converted into that existing class rather than a new one.
		    if (!System.IO.File.Exists(str6XPath))
		    {
			    return 0;
		    }

		    // 检查源库是否已经包含要拷贝的数据类
		    int nResult = 0;
		    long lRecordCount = 0;
		    bool bReCreate = false;

		    // Matching is exact and case-sensitive: .wt gives text, .wl arcs and .wp regions,
		    // while a path such as a.WL or any other ending keeps GeomTypeUnknown. Only a new
		    // feature class uses this value.
		    GeomType geomType = GeomType.GeomTypeUnknown;

		    //生成点航线面，数据的类型
		    if (str6XPath.EndsWith(".wt"))
		    {
			    geomType = GeomType.GeomTypeText;
		    }
		    else if (str6XPath.EndsWith(".wl"))
		    {
			    geomType = GeomType.GeomTypeArc;
		    }
		    else if (str6XPath.EndsWith(".wp"))
		    {
			    geomType = GeomType.GeomTypeRegion;
		    }

		    nResult = svrDsn.XClsIsExist(type, strClsName);
		    if (nResult > 0)
		    {
			    if (!bOver) return 0;
			    // bReCreate tells the branches below to open the existing class by nResult instead
			    // of creating one.
			    bReCreate = true;
		    }

		    // 赋值Feature类型类
		    if (type.Equals(XClsType.XClsTypeFeatureCls))
		    {
			    SFeatureCls pSpatialCls = null;

			    // A new class is created at the top level with dataset ID 0, the geometry type
			    // taken from the extension, the caller's nSrID and a null field set.
			    if (bReCreate)
			    {
				    pSpatialCls = new SFeatureCls(svrDsn);
				    //打开数据类
				    pSpatialCls.Open(nResult, 1);
			    }
			    else
			    {
				    // 数据类的集合(因为6x支持一库一窗口多文件导出，所以设置要素类集合拷贝及文件名过滤拷贝)
				    pSpatialCls = new SFeatureCls(svrDsn);
				    //方便后面创建影像类时调用
				    pSpatialCls.Create(strClsName, geomType, 0, nSrID, null);
			    }

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();
                // ConvertOptionGenerateCacheFile is switched on for each vector import in this
                // method, always before OpenSource.
                dataConvert.SetOption(MapGIS.GeoDataBase.Convert.ConvertOptionType.ConvertOptionGenerateCacheFile, true);

		
			    // The source is a file path and the destination a class, the reverse of the
			    // exports above.
			    dataConvert.OpenSource(str6XPath);
                dataConvert.OpenDestination(pSpatialCls);
                lRecordCount = dataConvert.Convert();

			    //关闭资源
			    dataConvert.Close();
                dataConvert.Dispose();
			    // The target is closed and disposed whether it was opened or created above.
			    pSpatialCls.Close();
                pSpatialCls.Dispose();
		    }
		    else if (type.Equals(XClsType.XClsTypeAnnotationCatalog))
		    {
			    AnnotationCls pAnnoCls = null;

			    // A new annotation class is always AnnTypeText; the type derived from the
			    // extension is not used here.
			    if (bReCreate)
			    {
				    pAnnoCls = new AnnotationCls(svrDsn);
				    //打开数据类
				    pAnnoCls.Open(nResult, 1);
			    }
			    else
			    {
				    // 数据类的集合
				    pAnnoCls = new AnnotationCls(svrDsn);
				    //方便后面注记类时调用
				    pAnnoCls.Create(strClsName, AnnType.AnnTypeText, 0, nSrID, null);
			    }

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();

                dataConvert.SetOption(MapGIS.GeoDataBase.Convert.ConvertOptionType.ConvertOptionGenerateCacheFile, true);
                dataConvert.OpenSource(str6XPath);
                dataConvert.OpenDestination(pAnnoCls);
                lRecordCount = dataConvert.Convert();

			    //关闭资源
			    dataConvert.Close();
                dataConvert.Dispose();
			    pAnnoCls.Close();
                pAnnoCls.Dispose();
		    }
		    else if (type.Equals(XClsType.XClsTypeObjectCatalog))
		    {
			    ObjectCls pObjCls = null;

			    // A new object class is created with an empty Fields instance, where the other two
			    // branches pass null.
			    if (bReCreate)
			    {
				    pObjCls = new ObjectCls(svrDsn);
				    //打开数据类
				    pObjCls.Open(nResult, 1);
			    }
			    else
			    {
				    // 数据类的集合(因为6x支持一库一窗口多文件导出，所以设置要素类集合拷贝及文件名过滤拷贝)
				    pObjCls = new ObjectCls(svrDsn);
				    //方便后面创建影像类时调用
                    pObjCls.Create(strClsName, 0, nSrID, new Fields());
			    }

                MapGIS.GeoDataBase.Convert.DataConvert dataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();
                dataConvert.SetOption(MapGIS.GeoDataBase.Convert.ConvertOptionType.ConvertOptionGenerateCacheFile, true);
                dataConvert.OpenSource(str6XPath);
                dataConvert.OpenDestination(pObjCls);
                lRecordCount = dataConvert.Convert();

			    //关闭资源
			    dataConvert.Close();
                dataConvert.Dispose();
			    pObjCls.Close();
                pObjCls.Dispose();
		    }
		    else if (type.Equals(XClsType.XClsTypeRasterCatalog))
		    {
                // When the class is new, the raster dataset is not opened, so the target is its
                // URL in the database, where the conversion creates it.
                MapGIS.GeoDataBase.GeoRaster.RasterDataSet pDesRasClass = null;

				if (bReCreate)
				{
                    pDesRasClass = new MapGIS.GeoDataBase.GeoRaster.RasterDataSet(svrDsn);
					// 打开数据类
					pDesRasClass.Open(strClsName, MapGIS.GeoDataBase.GeoRaster.RasAccessType.AccessReadWrite);
				}
				else
				{
					// 数据类的集合(因为6x支持一库一窗口多文件导出，所以设置要素类集合拷贝及文件名过滤拷贝)
                    pDesRasClass = new MapGIS.GeoDataBase.GeoRaster.RasterDataSet(svrDsn);
				}

			    // For a new class named dem the target is svrDsn.URL followed by /ras/dem; for an
			    // existing class the opened dataset's own URL is used.
			    string strDesUrl = bReCreate ? pDesRasClass.URL : svrDsn.URL + "/ras/" + strClsName;

			    // The dataset object is closed in both cases, including when it was never opened,
			    // before RsImgTrans writes to the URL.
			    pDesRasClass.Close();

                MapGIS.RasAnalysis.RasTrans rasTrans = new MapGIS.RasAnalysis.RasTrans();
                lRecordCount = rasTrans.RsImgTrans(str6XPath, strDesUrl, "MAPGISMSI");
  		    }

		    return lRecordCount;
	    }

	    /// <summary>
	    /// 把矢量图形导出成文件数据格式
	    /// </summary>
	    /// <param name="dc"></param>
	    /// <param name="srcVcls"></param>
	    /// <param name="destFileUrl"></param>
	    /// <returns></returns>
	    public bool VclsTo6xShp(
            MapGIS.GeoDataBase.Convert.DataConvert dc, 
            IVectorCls srcVcls, 
            string destFileUrl)
	    {
		    // Runs a conversion on the converter handed in; only dc is used here, so its source
		    // and destination must already be opened by the caller. dc is closed and disposed
		    // before returning, so the caller must not reuse it. Returns true only for a positive
		    // count.
		    bool bResult = false;

            MapGIS.GeoDataBase.Convert.MPDNativeInterface cBp = new MapGIS.GeoDataBase.Convert.MPDNativeInterface();
            // The native callback is registered immediately before Convert, as in the overload
            // below.
            cBp.RegisterCallback();

            bResult = dc.Convert() > 0;

            //资源关闭
            dc.Close();
            dc.Dispose();

		    return bResult;
	    }

	    public bool VclsTo6xShp(IVectorCls srcVcls, string destFileUrl)
	    {
		    // A null class or an empty path returns false without creating anything.
		    if ((srcVcls == null) || string.IsNullOrEmpty(destFileUrl))
		    {
                return false;
		    }

		    bool bResult = false;
		    SFeatureCls pFeatureCls = null; //源为注记，生成矢量图形临时变量
            MapGIS.GeoDataBase.Convert.DataConvert pDataConvert = new MapGIS.GeoDataBase.Convert.DataConvert();
		
		    int nResult = -1;

            // Annotation classes are not converted directly: their text anchors are copied as
            // points into a feature class in a temporary database, and that class becomes the
            // source.
            if (srcVcls is AnnotationCls)
		    {
			    DataBase dsn = DataBase.OpenTempDB();
			    // The temporary class gets a new GUID as its name, so repeated calls do not
			    // collide, and takes the source's spatial reference ID and fields.
			    pFeatureCls = new SFeatureCls(dsn);
                //生成的点，线，面图形存放在系统临时目录中
                if (pFeatureCls.Create(System.Guid.NewGuid().ToString(), GeomType.GeomTypeText, 0, srcVcls.SrID, srcVcls.Fields) > 0)
			    {
				    // nResult stays -1 if either the creation or the annotation copy fails, which
				    // skips the conversion below.
				    if (CnvAnnClsToSfCls(srcVcls as AnnotationCls, pFeatureCls) > 0)
				    {
					    nResult = pDataConvert.OpenSource(pFeatureCls);
				    }
			    }

		    }
		    else
		    {
                nResult = pDataConvert.OpenSource(srcVcls);
		    }

		    // The destination is opened only when the source opened; the && short-circuit skips it
		    // otherwise.
		    if ((nResult > 0) && (pDataConvert.OpenDestination(destFileUrl) > 0))
            {
                MapGIS.GeoDataBase.Convert.MPDNativeInterface cBp = new MapGIS.GeoDataBase.Convert.MPDNativeInterface();
                cBp.RegisterCallback();

                bResult = pDataConvert.Convert() > 0;
            }

		    //资源关闭
            pDataConvert.Close();
            pDataConvert.Dispose();
            // The temporary class is released only if it was created and is still open; for other
            // sources pFeatureCls stays null and srcVcls is left open.
            if ((pFeatureCls != null) && pFeatureCls.HasOpen())
		    {
			    pFeatureCls.Close();
                pFeatureCls.Dispose();
		    }

		    return bResult;
	    }

        /// <summary>
        /// 将AnnotationCls类修改为SFeatureCls类
        /// </summary>
        /// <param name="acls"></param>
        /// <param name="sfcls"></param>
        /// <returns></returns>
        private short CnvAnnClsToSfCls(AnnotationCls acls, SFeatureCls sfcls)
        {
            // Copies each text annotation of acls into sfcls as a point at its anchor, with the
            // record's attributes; other geometries are skipped. Scales and the field set are
            // copied first. Returns 0 only for a null argument and 1 otherwise, even when acls has
            // no records or nothing was appended.
            if ((acls == null) || (sfcls == null))
            {
                return 0;
            }
            sfcls.ScaleX = acls.ScaleX;
            sfcls.ScaleY = acls.ScaleY;

            RecordSet recordset;
            IGeometry geometry = null;
            Record record;
            // textAnn receives each record's annotation info from Get, but nothing from it is
            // written to the points.
            TextAnnInfo textAnn = new TextAnnInfo();
            // One PntInfo instance is passed for every appended point, so all points get the same
            // point parameters.
            PntInfo pntInfo = new PntInfo();
            Fields annFields = acls.Fields;
            sfcls.Fields = annFields;
            // The record set is walked only when Count is positive.
            recordset = acls.Select(new QueryDef());

            long lRecord = acls.Count;
            if (lRecord > 0)
            {
                recordset.MoveFirst();
                while (true)
                {
                    //取出geometry的记录集
                    if (recordset.CurrentID <= 0)
                    {
                        // A current ID of 0 or less means there is no valid record, which ends the
                        // loop.
                        break;
                    }
                    recordset.Get(out geometry, out record, textAnn);

                    if (geometry is TextAnno)
                    {
                        TextAnno tempAnno = geometry as TextAnno;
                        // Only the anchor's X and Y are kept: a text anchored at (10, 20) becomes
                        // the point (10, 20, 0).
                        Dot3D         dot           = new Dot3D(tempAnno.AnchorDot.X, tempAnno.AnchorDot.Y, 0);
                        GeoPoints points = new GeoPoints();
                        points.Append(dot);
                        // The annotation's record is appended with the point, carrying its
                        // attributes into the field set copied above.
                        sfcls.Append(points, record, pntInfo);

                    }
                    recordset.MoveNext();

                     // EOF is tested after MoveNext, so the last record is processed before the
                     // loop ends.
                     if (recordset.IsEOF)
                    {
                        break;
                    }

                }
                // The record set is detached and disposed only inside the Count > 0 block, so an
                // empty class skips this cleanup.
                recordset.Detach();
                recordset.Dispose();
            }

            // 1 is returned even if no text annotation was found.
            return 1;
        }
}

}
