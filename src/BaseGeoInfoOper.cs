/*
 * Bulk-assigns graphic parameters (GeomInfo) to features of a vector class, choosing between a
 * record-by-record path through the class API and a database path over OleDb. On the database
 * path, one matching feature is updated through the API so the library stores a parameter record
 * for it, its INFID is read back from the MF table, and a single UPDATE then points every feature
 * matching the filter in the MA table at that same INFID. OID restrictions are pushed to the
 * database through a temporary table that is created, joined by an OID subquery, and dropped after
 * use. Filters are built from the key field's type by GetFieldFormatString and FormatFilter, and
 * the update paths first check with IsGeomInfoMatchSFCls that the GeomInfo kind suits the class.
 * Area parameters may be changed in place by FixRegInfoByOperType before they are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MapGIS;
using MapGIS.GeoDataBase;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.Att;


using Bridador.BaseOper;
using System.Data.OleDb;
using System.Globalization;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 图形参数操作类，用于优化 的图形参数更新操作
    /// </summary>
    public class BaseGeoInfoOper
    {
        /// <summary>
        /// 通用更新图形参数方法
        /// </summary>
        /// <param name="vectorCls">目标简单要素类</param>
        /// <param name="geomInfo">图形参数信息</param>
        /// <param name="attFilter">筛选条件</param>
        /// <param name="filterOIDs">过滤OID集合</param>
        /// <param name="operType">操作的参数类型，当图形参数为面图形参数时有意义</param>
        /// <returns>更新的图形数量</returns>
        public static long UpdateGeomInfo(IVectorCls vectorCls,GeomInfo geomInfo,string attFilter,List<Int64> filterOIDs = null,
            RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
            // Returns 0 for a null class or parameter; callers read the result as an update count,
            // so 0 also means nothing was done.
            if (vectorCls == null || geomInfo == null)
            {
                return 0;
            }
            // The parameter kind must suit the class, e.g. a LinInfo for a line class; a mismatch
            // stops before any record is touched.
            if (!IsGeomInfoMatchSFCls(geomInfo, vectorCls))
            {
                DebugTool.yDebugStrTime("图形参数与目标简单要素类不匹配！");
                return 0;
            }

            string connectionString = BaseClsOper.bridadorGetConnetionStr(vectorCls);
            // An empty connection string means the class cannot be reached over OleDb, and
            // annotation classes always take the API path because the SQL path works on the MA and
            // MF tables of an SFeatureCls.
            if (string.IsNullOrEmpty(connectionString) || vectorCls is AnnotationCls)
            {// 若简单要素类的连接字符串为空，则走简单要素类更新通道
                // filterOIDs and operType are passed through, so the API path applies the same OID
                // restriction record by record.
                return UpdateGeomInfoNormal(vectorCls, geomInfo, attFilter, filterOIDs, operType);
            }

            DebugTool.yDebugStrTime("UpdateGeomInfoBySql 开始");
            // The as cast yields null for a class that is not an SFeatureCls, and
            // UpdateGeomInfoBySql then returns 0; that method also returns 0 for an empty
            // attFilter, whereas the API path hands any filter to Select unchanged.
            return UpdateGeomInfoBySql(connectionString, vectorCls as SFeatureCls, geomInfo, attFilter,filterOIDs,operType);
        }

        /// <summary>
        /// 通用更新图形参数方法
        /// </summary>
        /// <param name="vectorCls">目标简单要素类</param>
        /// <param name="attFilter">筛选条件</param>
        /// <param name="geomInfo">图形参数信息</param>
        /// <param name="operType">操作的参数类型，当图形参数为面图形参数时有意义</param>
        public static long UpdateGeomInfo(IVectorCls vectorCls, string attFilter, GeomInfo geomInfo, 
            RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
            if (vectorCls == null || geomInfo == null)
            {
                DebugTool.yDebugStr("UpdateGeomInfo失败  vectorCls == null || geomInfo == null");
                return 0;
            }

            if (!IsGeomInfoMatchSFCls(geomInfo, vectorCls))
            {
                DebugTool.yDebugStrTime("图形参数与目标简单要素类不匹配！");
                return 0;
            }

            // Same routing as the overload above, with no OID restriction on either path.
            string connectionString = BaseClsOper.bridadorGetConnetionStr(vectorCls);
            if (string.IsNullOrEmpty(connectionString) || vectorCls is AnnotationCls)
            {// 若简单要素类的连接字符串为空，则走简单要素类更新通道
                return UpdateGeomInfoNormal(vectorCls, geomInfo, attFilter,null,operType);
            }

            return UpdateGeomInfoBySql(connectionString, vectorCls as SFeatureCls, geomInfo, attFilter,null,operType);
        }

        /// <summary>
        /// 更新图层的图形参数方法（在已知筛选条件）
        /// </summary>
        /// <param name="mapLayer">图层指针</param>
        /// <param name="attFilter">筛选条件</param>
        /// <param name="geomInfo">要更新的图形参数</param>
        /// <param name="operType">操作的参数类型，当图形参数为面图形参数时有意义</param>
        public static long UpdateGeomInfo(MapLayer mapLayer, string attFilter, GeomInfo geomInfo,
            RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
            // Unlike the IVectorCls overloads, an empty filter is rejected here, so this layer
            // overload never runs without a condition.
            if (mapLayer == null || string.IsNullOrEmpty(attFilter) || geomInfo == null)
            {
                return 0;
            }

            // GetData is cast to SFeatureCls, so a layer holding another class type arrives as
            // null and the callee returns 0; the argument order binds to the (IVectorCls, string,
            // GeomInfo) overload.
            return UpdateGeomInfo(mapLayer.GetData() as SFeatureCls,attFilter,geomInfo,operType);
        }


        /// <summary>
        /// 更新图层的图形参数方法（在已知关键字段及其值的情况下）
        /// </summary>
        /// <param name="mapLayer">目标图层</param>
        /// <param name="keyFieldName">关键字段</param>
        /// <param name="keyFieldValue">关键字段值</param>
        /// <param name="geomInfo">要更新的图形参数</param>
        /// <param name="operType">操作的参数类型，当图形参数为面图形参数时有意义</param>
        public static long UpdateGeomInfo(MapLayer mapLayer, string keyFieldName,string keyFieldValue, GeomInfo geomInfo,
            RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
            if (mapLayer == null || string.IsNullOrEmpty(keyFieldName) || geomInfo == null)
            {
                return 0;
            }

            // Binds to the key-field overload below; keyFieldValue is not checked here, and
            // FormatFilter decides whether it can form a filter for the field's type.
            return UpdateGeomInfo(mapLayer.GetData() as SFeatureCls, keyFieldName, keyFieldValue, geomInfo,operType);
        } 

        /// <summary>
        /// 简单要素类图形参数更新方法（在已知关键字段及其取值的情况下）
        /// </summary>
        /// <param name="vectorCls">目标简单要素类</param>
        /// <param name="keyFieldName">关键字段名称</param>
        /// <param name="keyFieldValue">关键字段取值</param>
        /// <param name="geomInfo">图形参数信息</param>
        public static long UpdateGeomInfo(IVectorCls vectorCls, string keyFieldName,string keyFieldValue,GeomInfo geomInfo,
            RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
            if (vectorCls == null || string.IsNullOrEmpty(keyFieldName) || geomInfo == null)
            {
                DebugTool.yDebugStr("UpdateGeomInfo失败  vectorCls == null || string.IsNullOrEmpty(keyFieldName) || geomInfo == null");
                return 0;
            }

            if (!IsGeomInfoMatchSFCls(geomInfo, vectorCls))
            {
                DebugTool.yDebugStrTime("图形参数与目标简单要素类不匹配！");
                return 0;
            }

            // The field is looked up before the filter is built so a missing column is logged with
            // the class URL and field name instead of failing inside a query.
            if (BaseFldOper.bridadorGetFieldNo(vectorCls, keyFieldName, false) < 0)
            {
                DebugTool.yDebugStr(string.Format("简单要素类{0}缺少字段{1}，无法统改图形参数！", vectorCls.URL, keyFieldName));
                return 0;
            }

            // Only numeric, string and Guid fields yield a format; any other field type gives null
            // and ends the call.
            string strFormat = GetFieldFormatString(vectorCls, keyFieldName);
            if(string.IsNullOrEmpty(strFormat))
            {
                DebugTool.yDebugStrTime("获取关键字段序号失败！");
                return 0;
            }
            // Example: a string field name with value a'b gives name='a''b'; a numeric field code
            // with value 12 gives code=12, while abc gives null and the call returns 0.
            string attFilter = FormatFilter(strFormat, keyFieldName, keyFieldValue);
            if (string.IsNullOrEmpty(attFilter))
            {
                return 0;
            }

            // Argument order (string, GeomInfo) binds to the second overload, which does the
            // routing between the SQL and API paths.
            return UpdateGeomInfo(vectorCls, attFilter, geomInfo,operType);
        }

        /// <summary>
        /// 批量的简单要素类图形参数更新方法（在已知关键字段及其各个取值的情况下）
        /// </summary>
        /// <param name="vectorCls">目标简单要素类</param>
        /// <param name="keyFieldName">关键字段名称</param>
        /// <param name="dicValueGeomInfo">通过关键字段各个取值和其对应的目标图形参数形成的键值对，其中字典键值应该为关键值段的值转化为String，目标关键字段可以为字符串或者数值型</param>
        /// <param name="operType">操作的参数类型，当图形参数为面图形参数时有意义</param>
        /// <param name="bBatch">逐条更新时是否开启批量更新模式</param>
        public static long UpdateGeomInfoBatch(IVectorCls vectorCls, string keyFieldName, Dictionary<string, GeomInfo> dicValueGeomInfo,  
            RegInfoOperType operType = RegInfoOperType.ColorAndSymbol,bool bBatch =true)
        {
            if (vectorCls == null || string.IsNullOrEmpty(keyFieldName) || dicValueGeomInfo == null)
            {
                DebugTool.yDebugStr("UpdateGeomInfo失败  vectorCls == null || string.IsNullOrEmpty(keyFieldName) || dicValueGeomInfo == null");
                return 0;
            }

            if (BaseFldOper.bridadorGetFieldNo(vectorCls, keyFieldName, false) < 0)
            {
                DebugTool.yDebugStr(string.Format("简单要素类{0}缺少字段{1}，无法统改图形参数！", vectorCls.URL, keyFieldName));
                return 0;
            }

            // Non-database and annotation classes go to the private overload: null cannot convert
            // to RegInfoOperType, so it binds to the List<Int64> parameter; that method walks
            // every record once and looks each key value up in the dictionary, honouring bBatch.
            string connectionString = BaseClsOper.bridadorGetConnetionStr(vectorCls);
            if (string.IsNullOrEmpty(connectionString) || vectorCls is AnnotationCls)
            {// 若简单要素类的连接字符串为空，则走简单要素类更新通道
                return UpdateGeomInfoBatch(vectorCls,keyFieldName,dicValueGeomInfo,null,operType,bBatch);
            }
            
            // The total is the sum of rows reported by each per-key SQL update; bBatch has no
            // effect on this path.
            long lRetCode = 0;
            DebugTool.yDebugStrTime("获取关键字段序号！");
            // The format is taken once and reused for every key in the loop.
            string strFormat = GetFieldFormatString(vectorCls, keyFieldName);
            if (string.IsNullOrEmpty(strFormat))
            {
                DebugTool.yDebugStrTime("获取关键字段序号失败！");
                return 0;
            }

            // Each key gets its own UpdateGeomInfoBySql call, which opens and closes its own
            // connection; null parameters, mismatched kinds and keys that cannot form a filter are
            // skipped without stopping the rest.
            foreach (var item in dicValueGeomInfo)
            {
                GeomInfo geomInfo = item.Value;
                if (geomInfo == null)
                {
                    continue;
                }
                if (!IsGeomInfoMatchSFCls(geomInfo, vectorCls))
                {
                    DebugTool.yDebugStrTime("图形参数与目标简单要素类不匹配！");
                    continue;
                }

                string attFilter = FormatFilter(strFormat, keyFieldName, item.Key);
                if (string.IsNullOrEmpty(attFilter))
                {
                    continue;
                }
                // vectorCls is an SFeatureCls here in practice, since annotation classes returned
                // above; a failed SQL update for one key adds 0.
                lRetCode += UpdateGeomInfoBySql(connectionString, vectorCls as SFeatureCls, geomInfo, attFilter,null,operType);
            }

            return lRetCode;
        }

 

        /// <summary>
        /// 根据关键字段值更新参数
        /// </summary>
        /// <param name="vectorCls">目标简单要素类</param>
        /// <param name="listOid">oid列表</param>
        /// <param name="keyFieldName">关键字段名称</param>
        /// <param name="keyFieldValue">关键字段取值</param>
        /// <param name="geomInfo">图形参数信息</param>
        public static long UpdateGeomInfo(IVectorCls vectorCls, List<long> listOid, string keyFieldName, 
            string keyFieldValue,GeomInfo geomInfo, RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
            if (vectorCls == null || string.IsNullOrEmpty(keyFieldName) || geomInfo == null)
            {
                return 0;
            }

            if(!IsGeomInfoMatchSFCls(geomInfo,vectorCls))
            {
                DebugTool.yDebugStrTime("图形参数与目标简单要素类不匹配！");
                return 0;
            }

            if (BaseFldOper.bridadorGetFieldNo(vectorCls, keyFieldName, false) < 0)
            {
                DebugTool.yDebugStr(string.Format("简单要素类{0}缺少字段{1}，无法统改图形参数！", vectorCls.URL, keyFieldName));
                return 0;
            }
            // Unlike the overload without an OID list, a missing format returns 0 here without a
            // log line.
            string strFormat = GetFieldFormatString(vectorCls, keyFieldName);
            
            if(string.IsNullOrEmpty(strFormat))
            {
                return 0;
            }
            string attFilter = FormatFilter(strFormat, keyFieldName, keyFieldValue);
            if (string.IsNullOrEmpty(attFilter))
            {
                return 0;
            }

            // Binds to the first overload, which carries listOid into either path as an OID
            // restriction; a null list means no restriction.
            return UpdateGeomInfo(vectorCls, geomInfo, attFilter, listOid,operType);
        }

        /// <summary>
        /// 根据指定关键字段的各个不同值更新不同的参数
        /// </summary>
        /// <param name="vectorCls">目标简单要素类</param>
        /// <param name="listOid">指定更新的oid列表</param>
        /// <param name="keyFieldName">关键字段名称</param>
        /// <param name="dicValueGeomInfo">通过关键字段各个取值和其对应的目标图形参数形成的键值对，其中字典键值应该为关键值段的值转化为String，目标关键字段可以为字符串或者数值型</param>
        /// <param name="operType">操作的参数类型，当图形参数为面图形参数时有意义</param>
        public static long UpdateGeomInfoMult(IVectorCls vectorCls, List<long> listOid, string keyFieldName, 
            Dictionary<string, GeomInfo> dicValueGeomInfo,
            RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
            if (vectorCls == null || string.IsNullOrEmpty(keyFieldName) || dicValueGeomInfo == null)
            {
                return 0;
            }
            // A null list means no OID restriction, so the whole class is updated through the
            // public batch method with bBatch left at true.
            if (listOid == null)
            {
                DebugTool.yDebugStrTime("listOid=null，开始全图层更新");
                return UpdateGeomInfoBatch(vectorCls, keyFieldName, dicValueGeomInfo,operType);
            }
            // An empty list returns 1 and updates nothing, so in this case the return value is not
            // a feature count.
            if(listOid.Count < 1)
            {
                DebugTool.yDebugStrTime(string.Format("listOid.Count = {0},不执行更新图例函数，直接返回", listOid.Count));
                return 1;
            }
            if (BaseFldOper.bridadorGetFieldNo(vectorCls, keyFieldName, false) < 0)
            {
                DebugTool.yDebugStr(string.Format("简单要素类{0}缺少字段{1}，无法统改图形参数！", vectorCls.URL, keyFieldName));
                return 0;
            }

            long lRetCode = 0;
            DebugTool.yDebugStrTime("获取关键字段:" + keyFieldName);
            string strFormat = GetFieldFormatString(vectorCls, keyFieldName);
            if (string.IsNullOrEmpty(strFormat))
            {
                DebugTool.yDebugStrTime("获取关键字段序号失败！");
                return 0;
            }
            DebugTool.yDebugStrTime("开始取连接字符串信息");
            // 取连接字符串时常出现异常，此时根据服务器登录信息自行组织连接字符串
            var strConnetion = "";
            // If reading the connection string throws, one is assembled from login details
            // instead: user and password from the class URL or else the server's saved login, and
            // the database name from the URL or else the server host lookup.
            try
            {
                strConnetion = BaseClsOper.bridadorGetConnetionStr(vectorCls);
            }
            catch (Exception e)
            {
                // 若获取不正常
                
                string strUser = "";
                string strPsw = "";
                string strDbName = "";
                GDBURLHelp.GetServer(vectorCls.URL,ref strUser,ref strPsw,ref strDbName);
                if (string.IsNullOrEmpty(strUser) || string.IsNullOrEmpty(strPsw))
                {
                    MapGIS.GeoDataBase.Server.GetLogInfo(vectorCls.GDataBase.Server.SvrName, out strUser, out strPsw);
                    DebugTool.yDebugStrTime("strUser = " + strUser);
                    // Asterisks are logged in place of a found password; an empty one logs as
                    // empty.
                    DebugTool.yDebugStrTime("strPsw = " + (string.IsNullOrEmpty(strPsw) ? "" : "******"));
                }
                if (string.IsNullOrEmpty(strDbName))
                {
                    string strHost = "";
                    BaseDbOper.bridadorGetSvrHost(vectorCls.GDataBase.Server.SvrName, out strHost, out strDbName);
                    DebugTool.yDebugStrTime("strDbName = " + strDbName);
                }

                // A string is built only when user, password and database name are all known and
                // the server is one of the two connect types below; otherwise strConnetion stays
                // empty and every entry takes the API path.
                if (!string.IsNullOrEmpty(strUser) && !string.IsNullOrEmpty(strPsw) && !string.IsNullOrEmpty(strDbName))
                {
                    if (vectorCls.GDataBase.Server.ConnectType == MapGIS.GeoDataBase.ConnectType.CTYPE_ORACLE)
                    {
                        strConnetion = string.Format("Provider=OraOLEDB.Oracle.1;Password={0};Persist Security Info=True;User ID={1};Data Source={2}", strPsw, strUser, strDbName);
                    }
                    else if (vectorCls.GDataBase.Server.ConnectType == MapGIS.GeoDataBase.ConnectType.CTYPE_MSSQL)
                    {
                        strConnetion = string.Format("Provider=SQLOLEDB.1;Password={0};Persist Security Info=True;User ID={1};Data Source={2}", strPsw, strUser, strDbName);
                    }
                }
                
            }
            
            if (string.IsNullOrEmpty(strConnetion))
            {
                DebugTool.yDebugStrTime("取连接字符串信息失败:");
            }
            else
            {
                DebugTool.yDebugStrTime("取连接字符串信息完毕");
            }

            // The connection and the temporary OID table are created on the first entry that takes
            // the SQL path, shared by all later entries, then dropped and closed after the loop.
            OleDbConnection con = null;
            string strTableName = null;

            try
            {
                foreach (var item in dicValueGeomInfo)
                {
                    GeomInfo geomInfo = item.Value;
                    if (geomInfo == null)
                    {
                        continue;
                    }

                    // A mismatched parameter skips only its own entry; other entries are still
                    // applied.
                    if (!IsGeomInfoMatchSFCls(geomInfo, vectorCls))
                    {
                        DebugTool.yDebugStrTime("图形参数与目标简单要素类不匹配！");
                        continue;
                    }
                    // 进行SQL 条件筛选

                    string attFilter = FormatFilter(strFormat, keyFieldName, item.Key);
                    if (string.IsNullOrEmpty(attFilter))
                    {
                        continue;
                    }
                    DebugTool.yDebugStrTime("开始统赋图形参数，筛选语句：" + attFilter);


                    // With no connection or an annotation class the API path is used with listOid
                    // applied record by record, and its feature count is added to the same total.
                    if (string.IsNullOrEmpty(strConnetion) || vectorCls is AnnotationCls)
                    {// 若简单要素类的连接字符串为空，则无法使用数据库属性更新操作
                        DebugTool.yDebugStrTime("注记类或非网络数据的图形参数信息无法通过sql语句更新,转为操作简单要素类的方式予以更新...");
                        lRetCode += UpdateGeomInfoNormal(vectorCls, geomInfo, attFilter, listOid, operType); 
                    }
                    else
                    {
                       
                        if (con == null)
                        {
                            try
                            {
                                con = new OleDbConnection(strConnetion);
                                con.Open();

                                DebugTool.yDebugStrTime("创建临时表");
                                // listOid is non-empty at this point, since null and empty lists
                                // returned earlier, so a table is always attempted once the
                                // connection opens.
                                if (listOid != null && listOid.Count > 0)
                                {
                                    strTableName = CreateFilterOIDsTable(con, listOid);
                                }

                            }
                            catch(Exception e)
                            {
                                DebugTool.yDebugStrTime("数据库打开失败："+e.Message);
                                // A failure to open the connection or create the table returns 0
                                // at once, dropping counts from entries already processed.
                                return 0;
                            }
                        }

                       

                        
                        if (!string.IsNullOrEmpty(strTableName))
                        {
                            // Example: name='a' becomes name='a' and OID in (select OID from t…),
                            // limiting the update to the listed OIDs.
                            attFilter += string.Format(" and OID in (select OID from {0})", strTableName);
                        }
                        else
                        {
                            DebugTool.yDebugStrTime("创建临时表失败");
                            // Without the temporary table the OID restriction cannot be applied,
                            // so the loop stops and no further entries are processed.
                            break;
                        }
                      

                        if (geomInfo is RegInfo)
                        {
                            DebugTool.yDebugStrTime("修改参数类型");
                            // The RegInfo is altered in place, so the object held in the caller's
                            // dictionary is changed too.
                            FixRegInfoByOperType(vectorCls, geomInfo as RegInfo, operType);
                        }

                        DebugTool.yDebugStrTime(string.Format("获取新的INFID",vectorCls.URL));
                        SFeatureCls sfcls = vectorCls as SFeatureCls;
                        // GetNewInfID updates the first matching feature through the API and
                        // returns the INFID the library gave it; 0 or less means no feature
                        // matched or a query failed.
                        int infID = GetNewInfID(con, sfcls, attFilter, geomInfo);
                        if (infID > 0)
                        {
                            DebugTool.yDebugStrTime("开始组织sql语句更新图形参数...");
                            // The same INFID is then written to every MF row whose FID is an OID
                            // selected by attFilter in the MA table.
                            lRetCode += GenerateAndExcuteUpdateSql(con, sfcls.ClsID, infID, sfcls.GDataBase.Name, attFilter);
                        }
                        else
                        {
                            DebugTool.yDebugStrTime(string.Format("获取新的INFID失败，不执行图形参数统改", vectorCls.URL));
                        }
                    } 
                    
                }
            }
            catch(Exception e)
            {
                // Any exception ends the loop, but counts gathered so far are still returned after
                // the cleanup below.
                DebugTool.yDebugStrTime("UpdateGeomInfoMult 失败："+ e.ToString());
            }


            // Cleanup runs after the try, so the temporary table is dropped and the connection
            // closed whether the loop finished, broke or threw.
            if (con != null)
            {
                if (!string.IsNullOrEmpty(strTableName))
                {
                    DebugTool.yDebugStrTime("删除临时表：" + strTableName);
                    DropTable(con, strTableName);
                }
                con.Close();
            }
            return lRetCode;
        }

        /// <summary>
        /// 从简单要素类中获取各个唯一值的产生OID的图形参数
        /// </summary>
        /// <param name="vectorCls">简单要素类</param>
        /// <param name="attExp">额外筛选条件</param>
        /// <param name="uniqueField">唯一值字段(支持数值型和字符串型）</param>
        /// <returns>唯一值-图形参数键值对</returns>
        public static Dictionary<string, GeomInfo> GetInfosFromCls(IVectorCls vectorCls,string uniqueField,string attExp)
        {
            if (vectorCls == null || string.IsNullOrEmpty(uniqueField))
            {
                return null;
            }

            // A missing unique field returns null, the same result as finding no parameters.
            if (BaseFldOper.bridadorGetFieldNo(vectorCls, uniqueField, false) < 0)
            {
                return null;
            }

            string strFilter = null;
            Dictionary<string, GeomInfo> dicUniqueInfo = null;
            string strFormat = GetFieldFormatString(vectorCls, uniqueField);
            if (string.IsNullOrEmpty(strFormat))
            {
                return null;
            }

            // 计算vectorCls中uniqueField-OID的取值映射
            List<string> lstUniqueValue = null;
            // CalculateUniqueValues supplies the distinct values as strings under attExp; each is
            // turned back into a filter, so for numeric fields a value must parse as a number or
            // it is skipped.
            ThemeCalculator.CalculateUniqueValues(vectorCls, attExp,uniqueField, out lstUniqueValue);
            if (lstUniqueValue != null && lstUniqueValue.Count > 0)
            {
                dicUniqueInfo = new Dictionary<string, GeomInfo>();
                foreach(var keyValue in lstUniqueValue)
                {
                    strFilter = FormatFilter(strFormat, uniqueField, keyValue);
                    if (string.IsNullOrEmpty(strFilter))
                    {
                        continue;
                    }
                    if(!string.IsNullOrEmpty(attExp))
                    {
                        // attExp is appended with and after the key condition, e.g. code=3 and
                        // type=1.
                        strFilter = string.Format("{0} and {1}", strFilter, attExp);
                    }
                    RecordSet rcSet = vectorCls.Select(new QueryDef() { Filter = strFilter });
                    if(rcSet != null && rcSet.Count > 0)
                    {

                        // Only the first record with a non-null Info is kept per value; later
                        // records with the same value are not read.
                        for (bool bRet = rcSet.MoveFirst(); bRet && !rcSet.IsEOF; bRet = rcSet.MoveNext())
                        {
                            if (rcSet.Info != null)
                            {
                                dicUniqueInfo.Add(keyValue, rcSet.Info);
                                break;
                            }
                        }
                        // The record set is detached and disposed for each value before the next
                        // Select.
                        rcSet.Detach();
                        rcSet.Dispose();
                    }
                }
            }

            // An empty result is reported as null rather than as an empty dictionary, so callers
            // test for null.
            if (dicUniqueInfo == null || dicUniqueInfo.Count == 0)
            {
                return null;
            }

            return dicUniqueInfo;
        }

        /// <summary>
        /// 将modCls中属性值取值不同的取值对应的图形参数全部赋给desCls中对应唯一字段取值一致的空间对象
        /// </summary>
        /// <param name="modCls">提供图形参数的矢量类</param>
        /// <param name="desCls">目标矢量类</param>
        /// <param name="modFldName">提供图形参数的矢量类中的唯一值字段</param>
        /// <param name="desFldName">目标矢量类中对应的字段</param>
        /// <param name="clearDesGeomInfo">是否先清空目标矢量类的图形参数表</param>
        /// <param name="modAttExp">提供图形参数的矢量类的额外筛选条件</param>
        /// <returns>更新的图形数量</returns>
        public static long BatUpdateGeomInfo(IVectorCls modCls, IVectorCls desCls, string modFldName, string desFldName, 
            bool clearDesGeomInfo =false, string modAttExp =null )
        {
            if(modCls == null || desCls == null || string.IsNullOrEmpty(modFldName) || string.IsNullOrEmpty(desFldName))
            {
                return 0;
            }
            // 两个类的类型不一致
            if(modCls.ClsType != desCls.ClsType)
            {
                return 0;
            }
            if (modCls is SFeatureCls && desCls is SFeatureCls)
            {
                // 两个简单要素类除了内部构成要素类型不同的情况，其余一律不统赋
                if ((modCls as SFeatureCls).GeomType != (desCls as SFeatureCls).GeomType)
                {
                    return 0;
                }
            }

            if(modCls.Fields == null || desCls.Fields == null)
            {
                return 0;
            }
            // Both fields must exist by name; the destination field's type is not compared with
            // the source field's type.
            if(modCls.Fields.GetItem(modFldName)== null || desCls.Fields.GetItem(desFldName) ==null)
            {
                return 0;
            }
                       
            long lRetCode = 0;
            string strFilter = null;
            Dictionary<string, GeomInfo> dicUniqueInfo = null;
            // The quoting format comes from the source field's type and is reused for desFldName,
            // so both fields need to be alike, either numeric or text.
            string strFormat = GetFieldFormatString(modCls, modFldName);
            if (string.IsNullOrEmpty(strFormat))
            {
                return 0;
            }

            dicUniqueInfo = GetInfosFromCls(modCls, modFldName, modAttExp);

            if (dicUniqueInfo != null && dicUniqueInfo.Count > 0)
            {
                OleDbConnection con = null;

                // With a connection string the destination is updated by SQL; without one con
                // stays null and every key uses the API path.
                string strConnectionString = BaseClsOper.bridadorGetConnetionStr(desCls);
                try
                {
                    // 尝试通过Sql语句批量更新图层参数
                    if (!string.IsNullOrEmpty(strConnectionString))
                    {
                        con = new OleDbConnection(strConnectionString);
                        con.Open();

                        string strTableName = GetGeomInfoTblName(desCls);
                        // With clearDesGeomInfo every row of the destination's parameter table is
                        // deleted before new parameters are written; for an annotation class the
                        // table name is null and nothing is deleted.
                        if (clearDesGeomInfo && !string.IsNullOrEmpty(strTableName))
                        {
                            string strDelete = string.Format("delete from {0}", strTableName);
                            OleDbCommand cmdDelete = new OleDbCommand(strDelete, con);
                            cmdDelete.ExecuteNonQuery();
                        }
                    }

 
                    foreach (var keyValue in dicUniqueInfo.Keys)
                    {
                        strFilter = FormatFilter(strFormat, desFldName, keyValue);
                        if (string.IsNullOrEmpty(strFilter))
                        {
                            continue;
                        }

                        GeomInfo geomInfo = dicUniqueInfo[keyValue];

                        // GetNewInfID returns -1 when con is null or desCls is not an SFeatureCls,
                        // which the test below sends to the API path.
                        int infID = GetNewInfID(con, desCls as SFeatureCls, strFilter, geomInfo);

                        // On the SQL path a key whose first-feature update yields no INFID is
                        // skipped entirely.
                        if (infID > 0 || con == null || desCls is AnnotationCls)
                        {
                            if (con == null ||  desCls is AnnotationCls)
                            {// 若无法使用sql语句批量更新图层参数，则改成逐个更新
                                // Called with default arguments, so no OID list and
                                // ColorAndSymbol: area parameters are written unchanged.
                                lRetCode += UpdateGeomInfoNormal(desCls, geomInfo, strFilter);
                            }
                            else
                            {
                                lRetCode += GenerateAndExcuteUpdateSql(con, desCls.ClsID, infID,desCls.GDataBase.Name, strFilter);
                            }


                        }
                    }

                    if (con != null)
                    {
                        con.Close();
                    }
                }
                catch(System.Exception ex)
                {
                    DebugTool.yDebugStr(ex.Message);
                }

            }
       
            return lRetCode;
           
        }

        /// <summary>
        /// Layer wrapper: passes the layer's data cast to SFeatureCls, so a layer holding another
        /// class type arrives as null and the callee returns 0.
        /// </summary>
        public static long BatUpdateGeomInfo(IVectorCls modCls, MapLayer desMapLayer, string modFldName, string desFldName,
            bool clearDesGeomInfo = false, string modAttExp = null)
        {
            if(desMapLayer == null)
            {
                return 0;
            }
            return BatUpdateGeomInfo(modCls,desMapLayer.GetData()as SFeatureCls ,modFldName,desFldName,clearDesGeomInfo, modAttExp);
        }

        /// <summary>
        /// 根据对应矢量类字段类型获取筛选条件字符串的格式字符串
        /// </summary>
        /// <param name="vectorCls">矢量类</param>
        /// <param name="keyFieldName">关键字段名称</param>
        /// <returns>格式字符串，字段类型不支持时返回null</returns>
        public static string GetFieldFormatString(IVectorCls vectorCls, string keyFieldName)
        {
            if (vectorCls == null || BaseFldOper.bridadorGetFieldNo(vectorCls, keyFieldName, false) < 0)
            {
                return null;
            }

            string strFormat = null;
            // The format's two placeholders take the field name and the value; text and Guid
            // values are quoted, numeric ones are not.
            switch (vectorCls.Fields.GetItem(keyFieldName).FieldType)
            {
                case FieldType.fldShort: // 数值型
                case FieldType.fldInt: // 数值型
                case FieldType.fldFloat: // 数值型
                case FieldType.fldDouble: // 数值型
                case FieldType.fldLInt: // 数值型
                case FieldType.fldByte: // 数值型
                    strFormat = "{0}={1}";
                    break;
                case FieldType.fldString: // 字符串类型
                case FieldType.fldGuid:   // Guid类型
                    strFormat = "{0}='{1}'";
                    break;
                // Any other field type leaves the format null, which every caller treats as
                // failure.
                default:
                    break;
            }

            return strFormat;

        }

        /// <summary>
        /// 转义筛选条件中的取值
        /// </summary>
        /// <param name="value">取值</param>
        /// <returns>转义后的取值</returns>
        private static string EscapeFilterValue(string value)
        {
            // Doubling each single quote keeps a value such as it's inside a quoted literal as
            // it''s; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 根据格式字符串组织筛选条件，数值型取值须为合法数值
        /// </summary>
        /// <param name="strFormat">格式字符串</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="value">取值</param>
        /// <returns>筛选条件，取值不合法时返回null</returns>
        private static string FormatFilter(string strFormat, string fieldName, string value)
        {
            // A quote in the format marks a text or Guid field: the value is escaped and inserted
            // without further checks, and a null value formats as the empty literal ''.
            if (strFormat.Contains("'"))
            {
                return string.Format(strFormat, fieldName, EscapeFilterValue(value));
            }
            double number;
            // Numeric values must parse under the invariant culture as a finite number, e.g. 12,
            // -3.5 or 1e3; 12,5, NaN, Infinity or null give null.
            if (value == null || !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                || double.IsNaN(number) || double.IsInfinity(number))
            {
                return null;
            }
            // The original string, not the parsed number, is inserted, so code=1e3 is sent as
            // written.
            return string.Format(strFormat, fieldName, value);
        }

        /// <summary>
        /// 获取数据库中图形参数表名
        /// </summary>
        /// <param name="vectorCls">矢量类</param>
        /// <returns>图形参数表名，注记类返回null</returns>
        private static string GetGeomInfoTblName(IVectorCls vectorCls)
        {
            if(vectorCls == null)
            {
                return null;
            }

            string TableName = null;
            // The name is a geometry prefix plus ClsID, e.g. a polygon class with ClsID 7 gives
            // MIR7, a line class MIL7 and a point class MIP7; other geometry and class types give
            // null.
            switch (vectorCls.ClsType)
            {
                case XClsType.ANNO_FEATURE://注记层
                    return null;
                case XClsType.FEATURE://简单要素
                    switch ((vectorCls as SFeatureCls).GeomType)
                    {
                        case GeomType.enumGeomPoint:
                            TableName = string.Format("MIP{0}", vectorCls.ClsID);
                            break;
                        case GeomType.enumGeomLine:
                            TableName = string.Format("MIL{0}", vectorCls.ClsID);
                            break;
                        case GeomType.enumGeomPoly:
                            TableName = string.Format("MIR{0}", vectorCls.ClsID);
                            break;
                    }
                    break;
            }
            return TableName;

        }

        /// <summary>
        /// 根据关键字段值更新图形参数
        /// </summary>
        /// <param name="vectorCls">目标简单要素类</param>
        /// <param name="keyFieldName">关键字段名称</param>
        /// <param name="dicValueGeomInfo">通过关键字段各个取值和其对应的目标图形参数形成的键值对，其中字典键值应该为关键值段的值转化为String，目标关键字段可以为字符串或者数值型</param>
        /// <param name="filterOIDs">过滤OID集合</param>
        /// <param name="operType">操作的参数类型，当图形参数为面图形参数时有意义</param>
        /// <param name="bBatch">是否开启批量更新模式</param>
        private static long UpdateGeomInfoBatch(IVectorCls vectorCls, string keyFieldName, Dictionary<string, GeomInfo> dicValueGeomInfo,
            List<Int64> filterOIDs = null, RegInfoOperType operType = RegInfoOperType.ColorAndSymbol, bool bBatch = true)
        {
            if (vectorCls == null || string.IsNullOrEmpty(keyFieldName) || dicValueGeomInfo == null)
            {
                DebugTool.yDebugStrTime("UpdateGeomInfoNormal 失败");
                return 0;
            }

            // dicInfo is filled first so every parameter is checked and adjusted before any record
            // is written; one mismatched entry aborts the whole call with 0, unlike the SQL batch,
            // which skips it.
            Dictionary<string, GeomInfo> dicInfo = new Dictionary<string, GeomInfo>();
            foreach (var item in dicValueGeomInfo)
            {
                GeomInfo itemGeomInfo = item.Value;
                if (itemGeomInfo == null)
                {
                    continue;
                }

                if (!IsGeomInfoMatchSFCls(itemGeomInfo, vectorCls))
                {
                    DebugTool.yDebugStrTime("图形参数与目标简单要素类不匹配！");
                    return 0;
                }
                if (itemGeomInfo is RegInfo)
                {
                    // The caller's RegInfo objects are adjusted in place.
                    FixRegInfoByOperType(vectorCls, itemGeomInfo as RegInfo, operType);
                }
                dicInfo.Add(item.Key, itemGeomInfo);
            }
            int fieldNo = BaseFldOper.bridadorGetFieldNo(vectorCls, keyFieldName, false);
            if (fieldNo < 0)
            {
                DebugTool.yDebugStr(string.Format("简单要素类{0}缺少字段{1}，无法统改图形参数！", vectorCls.URL, keyFieldName));
                return 0;
            }
            long lRetCode = 0;
            // Every record is selected with an update-batch cursor; the key match is done per
            // record in the loop instead of in a filter.
            QueryDef queryFilter = new QueryDef();
            queryFilter.CursorType = SetCursorType.CURSOR_UPDATE_BATCH;
            RecordSet updateRecordSet = vectorCls.Select(queryFilter);
            queryFilter.Dispose();
            if (updateRecordSet == null || updateRecordSet.Count <= 0)
            {
                return 0;
            }
            DebugTool.yDebugStrTime("开始更新参数...");
            long id = 0;
            object fieldValue = null;
            string value = "";
            GeomInfo geomInfo = null;
            if(bBatch)
            {
                // BeginBatch here and EndBatch after the loop are paired by the same bBatch test,
                // so one is never called without the other.
                vectorCls.BeginBatch(BatchType.UpdateBatch);
            }
            for (bool bRet = updateRecordSet.MoveFirst(); bRet != updateRecordSet.IsBOF && bRet != updateRecordSet.IsEOF;
                bRet = updateRecordSet.MoveNext())
            {
                id = updateRecordSet.CurrentID;
                // filterOIDs is a List, so Contains is a linear search for every record.
                if (filterOIDs != null && !filterOIDs.Contains(id))
                {
                    continue;
                }
                fieldValue = updateRecordSet.Att.get_FldVal(fieldNo);
                if (fieldValue == null)
                {
                    continue;
                }
                // Keys are matched against ToString of the field value, so a key must be written
                // in that text form, e.g. 12 for an integer field holding 12.
                value = fieldValue.ToString();
                if (!dicInfo.ContainsKey(value))
                {
                    continue;
                }
                geomInfo = dicInfo[value];
                if (geomInfo == null)
                {
                    continue;
                }
                // 操作图形参数更新部分结果
                if (vectorCls.UpdateInfo(id, geomInfo))
                {
                    ++lRetCode;
                }
                else
                {
                    DebugTool.yDebugStrTime(string.Format("图形{0}更新失败", id, geomInfo.LibID));
                }
            }
            if(bBatch)
            {
                vectorCls.EndBatch();
            }
            updateRecordSet.Detach();
            updateRecordSet.Dispose();
            queryFilter.Dispose();

            DebugTool.yDebugStrTime("结束更新参数...");
            return lRetCode;
        }

        /// <summary>
        /// 采用调用vectorCls的UpdateInfo()函数统一更新图形参数方法
        /// </summary>
        /// <param name="vectorCls">目标简单要素类</param>
        /// <param name="attFilter">属性筛选条件</param>
        /// <param name="geomInfo">图形参数信息</param>
        /// <param name="filterOIDs">过滤oid集合</param>
        /// <param name="operType">操作的参数类型，当图形参数为面图形参数时有意义</param>
        /// <returns>更新的图形数量</returns>
        private static long UpdateGeomInfoNormal(IVectorCls vectorCls, GeomInfo geomInfo, 
            string attFilter,List<Int64> filterOIDs = null,RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
            if (vectorCls == null || geomInfo == null)
            {
                DebugTool.yDebugStrTime("UpdateGeomInfoNormal 失败");
                return 0;
            }

            if (!IsGeomInfoMatchSFCls(geomInfo, vectorCls))
            {
                DebugTool.yDebugStrTime("检查图形参数与目标简单要素类是否匹配失败");
                return 0;
            }

            long lRetCode = 0;
            // The filter is applied by Select; filterOIDs is applied record by record below.
            QueryDef queryFilter = new QueryDef() { Filter = attFilter };
            RecordSet updateRecordSet = vectorCls.Select(queryFilter);
            if (updateRecordSet == null || updateRecordSet.Count <= 0)
            {
                return 0;
            }
            // The RegInfo is adjusted in place only once at least one record matched the filter.
            if (geomInfo is RegInfo)
            {
                DebugTool.yDebugStrTime("FixRegInfoByOperType 开始");
                FixRegInfoByOperType(vectorCls, geomInfo as RegInfo,operType);
            }
            DebugTool.yDebugStrTime("开始更新参数...");
            bool bRet = updateRecordSet.MoveFirst();
            // 调用vectorCls的第二个版本的UpdateInfo()函数统一更新图形参数
            long lIter = 0;
            string s = "";
            while (bRet && !updateRecordSet.IsEOF)
            {
                if (++lIter % 100 == 0)
                {
                    s = string.Format("{0}", lIter);
                }
                // 若有过滤否id集合，则对非过滤集合中的oid，不对其进行相应的参数统赋
                if(filterOIDs != null && !filterOIDs.Contains(updateRecordSet.CurrentID))
                {
                    bRet = updateRecordSet.MoveNext();
                    continue;
                }
                // Every remaining record gets the same GeomInfo; only successful updates are
                // counted.
                if (vectorCls.UpdateInfo(updateRecordSet.CurrentID, geomInfo))
                {
                    ++lRetCode;
                }

                bRet = updateRecordSet.MoveNext();
            }


            updateRecordSet.Detach();
            updateRecordSet.Dispose();
            queryFilter.Dispose();


            DebugTool.yDebugStrTime("结束更新参数...");

            return lRetCode;
        }

        /// <summary>
        /// 根据简单要素类路径获取对应的矢量符号库指针
        /// </summary>
        /// <param name="vcls">矢量类</param>
        /// <returns>符号库，获取失败时返回null</returns>
        private static  SystemLibrary GetSysLibOfSFCls(IVectorCls vcls)
        {
            if(vcls == null)
            {
                return null;
            }

            try
            {
                // The class's ModelName is read as the Guid of its symbol library; a value that is
                // not a Guid makes Guid.Parse throw, which is caught and gives null.
                SFClsInfo sfclsInfo = (vcls as IBasCls).ClsInfo as SFClsInfo;
                if (sfclsInfo != null)
                {
                    Guid sysLibGuid = Guid.Parse(sfclsInfo.ModelName);

                    return MapGIS.GeoMap.SystemLibrarys.GetSystemLibrarys().GetSystemLibrary(sysLibGuid);
                }
                
            }
            catch (Exception e)
            {
                DebugTool.yDebugStr("获取简单要素类对应的符号库失败:" + e.Message);
            }
            return null;
        }

        /// <summary>
        /// 根据统更参数的类型修正面图形参数信息
        /// </summary>
        /// <param name="operType">操作的参数类型</param>
        public static void FixRegInfoByOperType(IVectorCls vcls, RegInfo regInfo,RegInfoOperType operType)
        {
            // Null arguments, ColorAndSymbol and None leave the parameters untouched; only Color
            // and Symbol alter the object, which callers then write to features.
            if(!(vcls != null && regInfo != null) || operType == RegInfoOperType.ColorAndSymbol)
            {
                return;
            }
            else if(operType == RegInfoOperType.Color)
            {// 仅需统一颜色
                // Pattern number 0 clears the fill pattern, so only the colour takes effect.
                regInfo.PatID = 0;
            }
            else if(operType == RegInfoOperType.Symbol)
            {// 仅需更该符号，修改填充颜色为白色
                SystemLibrary sysLib = GetSysLibOfSFCls(vcls);
                // Fallback colour number used when no symbol library is found for the class.
                int fillClrNo = 9;
                if(sysLib != null)
                {
                    // The fill colour becomes the library colour number closest to RGB 255, 255,
                    // 255.
                    fillClrNo = sysLib.GetColorLibrary().FindNearColorNoByRgb(255, 255, 255);
                }
                else
                {
                    DebugTool.yDebugStr("未能找到简单要素类对应的符号库!");
                }
                
                regInfo.FillClr = fillClrNo;
            }
            
        }

        /// <summary>
        /// 通过sql语句直接更新图层参数方法
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        /// <param name="sfcls">简单要素类指针</param>
        /// <param name="geomInfo">图形参数</param>
        /// <param name="attFilter">筛选条件</param>
        /// <param name="filterOIDs">过滤OID集合</param>
        /// <param name="operType">操作类型</param>
        /// <returns>更新的图形数量</returns>
        private static long UpdateGeomInfoBySql(string connectionString,SFeatureCls sfcls, GeomInfo geomInfo,string attFilter,
            List<Int64> filterOIDs = null,RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
          

            // A non-empty filter is required, so this path never updates a whole class without a
            // condition.
            if(string.IsNullOrEmpty(connectionString) || sfcls == null || string.IsNullOrEmpty(attFilter) || geomInfo == null)
            {
                return 0;
            }
           

            long lRetCode = 0;

            // 数据库连接
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                try
                {
                    con.Open();
                    string strFilterTable = null;
                    DebugTool.yDebugStrTime("创建临时表");
                    if (filterOIDs != null && filterOIDs.Count > 0)
                    {
                        strFilterTable = CreateFilterOIDsTable(con, filterOIDs);
                        if (!string.IsNullOrEmpty(strFilterTable))
                        {
                            // Example: code=3 becomes code=3 and OID in (select OID from t…), so
                            // both the INFID lookup and the UPDATE see only listed OIDs.
                            attFilter += string.Format(" and OID in (select OID from {0})", strFilterTable);
                        }
                        else
                        {
                            // 创建临时表失败
                            return 0;
                        }
                    }

                    DebugTool.yDebugStrTime("筛选语句：" + attFilter);
                    if (geomInfo is RegInfo)
                    {
                        DebugTool.yDebugStrTime("修改参数类型");
                        FixRegInfoByOperType(sfcls,geomInfo as RegInfo, operType);
                    }

                    DebugTool.yDebugStrTime(string.Format("获取图层{0}第一个满足属性条件的记录的oid并更新其图形参数", sfcls.URL));
                    // A non-positive INFID leaves the count at 0 and skips the UPDATE, but the
                    // temporary table is still dropped.
                    int infID = GetNewInfID(con, sfcls, attFilter, geomInfo);
                    if( infID > 0)
                    {
                        DebugTool.yDebugStrTime("开始组织sql语句更新图形参数...");
                        lRetCode += GenerateAndExcuteUpdateSql(con, sfcls.ClsID, infID, sfcls.GDataBase.Name, attFilter);
                    }

                    DebugTool.yDebugStrTime("删除临时表");
                    // DropTable returns false without running SQL when no table was created.
                    DropTable(con, strFilterTable);

                    return lRetCode;
                }
                catch (Exception e)
                {
                    // On an exception the temporary table, if any, is not dropped here, and the
                    // method falls through to return 0.
                    con.Close();
                    DebugTool.yDebugStrTime(string.Format("SQL更新图形参数失败：{0}!", e.Message));
                }
            }
            return 0;

        }

        /// <summary>
        /// 根据数据库连接更新图层参数的函数
        /// </summary>
        /// <param name="con">数据库连接</param>
        /// <param name="sfcls">简单要素类指针</param>
        /// <param name="geomInfo">图形参数</param>
        /// <param name="attFilter">筛选条件</param>
        /// <param name="filterOIDs">过滤OID集合</param>
        /// <param name="operType">操作类型</param>
        /// <returns>更新的图形数量</returns>
        private static long UpdateGeomInfoBySql(OleDbConnection con, SFeatureCls sfcls,GeomInfo geomInfo, string attFilter,
            List<Int64> filterOIDs = null, RegInfoOperType operType = RegInfoOperType.ColorAndSymbol)
        {
            if (con == null || sfcls == null || string.IsNullOrEmpty(attFilter) || geomInfo == null)
            {
                return 0;
            }
            long lRetCode = 0;
            
            try
            {
                // The connection is opened here and closed in finally, so it must be passed
                // closed; opening one that is already open throws InvalidOperationException, which
                // is caught and yields 0.
                con.Open();
                string strFilterTable = null;
                DebugTool.yDebugStrTime("创建临时表");
                if (filterOIDs != null && filterOIDs.Count > 0)
                {
                    strFilterTable = CreateFilterOIDsTable(con, filterOIDs);
                    if (!string.IsNullOrEmpty(strFilterTable))
                    {
                        // The OID restriction is appended exactly as in the string-based overload
                        // above.
                        attFilter += string.Format(" and OID in (select OID from {0})", strFilterTable);
                    }
                    else
                    {
                        // 创建临时表失败
                        return 0;
                    }
                }

                DebugTool.yDebugStrTime("筛选语句：" + attFilter);
                if (geomInfo is RegInfo)
                {
                    DebugTool.yDebugStrTime("修改参数类型");
                    FixRegInfoByOperType(sfcls,geomInfo as RegInfo, operType);
                }

                DebugTool.yDebugStrTime(string.Format("获取图层{0}第一个满足属性条件的记录的oid并更新其图形参数", sfcls.URL));
                int infID = GetNewInfID(con, sfcls, attFilter, geomInfo);
                if (infID > 0)
                {
                    DebugTool.yDebugStrTime("开始组织sql语句更新图形参数...");
                    lRetCode += GenerateAndExcuteUpdateSql(con, sfcls.ClsID, infID, sfcls.GDataBase.Name, attFilter);
                }

                DebugTool.yDebugStrTime("删除临时表");
                DropTable(con, strFilterTable);

                return lRetCode;
            }
            catch (Exception e)
            {
                DebugTool.yDebugStrTime(string.Format("SQL更新图形参数失败：{0}!", e.Message));
            }
            finally
            {
                // finally closes the connection on every exit, including the early return after a
                // failed table creation.
                con.Close();
            }

            return 0;
        } 



        /// <summary>
        /// 创建对其进行修改的OID集合
        /// </summary>
        /// <param name="con">数据库连接</param>
        /// <param name="filterOIDs">过滤OID集合</param>
        /// <returns>临时表名，创建失败时返回null</returns>
        private static string CreateFilterOIDsTable(OleDbConnection con, List<Int64> filterOIDs)
        {
            // A null connection, a null list or an empty list returns null, which callers read as
            // a failed restriction.
            if(!(con != null && filterOIDs != null) || filterOIDs.Count == 0)
            {
                return null;
            }
            
            // The table name is t followed by the current two-digit year, month, day, hour,
            // minute, second and milliseconds with the colons removed.
            string tableName =DateTime.Now.ToString("yy:MM:dd:HH:mm:ss:fff");
            tableName = tableName.Replace(":", "");
            tableName = "t" + tableName;
            // The table holds a single int column named OID, which the OID subquery selects.
            string createSql = string.Format("create table {0} (OID int)", tableName);
            DebugTool.yDebugStrTime(string.Format("创建表SQL语句为：{0}", createSql));
            
            try
            {
                OleDbCommand command = new OleDbCommand(createSql, con);
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                DebugTool.yDebugStrTime("过滤OID集合临时表创建失败！");
                DebugTool.yDebugStrTime(string.Format("数据库错误提示：{0}", e.Message));
                return null;
            }


            // 插入数据
            List<string> lstSql = new List<string>();
            // One INSERT per OID, e.g. insert into t… values(42); duplicate OIDs become duplicate
            // rows, which an IN subquery treats as one.
            foreach (Int64 oID in filterOIDs)
            {
                createSql = string.Format("insert into {0} values({1})", tableName,oID);
                lstSql.Add(createSql);
                DebugTool.yDebugStrTime(string.Format("插入记录SQL语句为：{0}", createSql));
            }

            // If the inserts fail the name is not returned, so callers give up the restriction and
            // stop.
            if(!ExecuteSqlList.ExecuteMultiSql(lstSql,con))
            {
                return null;
            }

            return tableName;
        }

        /// <summary>
        /// 删除表
        /// </summary>
        /// <param name="con">数据库连接</param>
        /// <param name="tblName">表名</param>
        /// <returns>操作是否成功</returns>
        private static bool DropTable(OleDbConnection con, string tblName)
        {
            if(con == null || string.IsNullOrEmpty(tblName))
            {
                return false;
            }

            // Failures are logged with the SQL and the database message and reported as false;
            // nothing is thrown to the caller.
            string tblSql = string.Format("drop table {0}", tblName);
            try
            {
                OleDbCommand command = new OleDbCommand(tblSql, con);
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                DebugTool.yDebugStrTime("过滤OID集合临时表删除失败！");
                DebugTool.yDebugStrTime(string.Format("删除表SQL语句为：{0}", tblSql));
                DebugTool.yDebugStrTime(string.Format("数据库错误提示：{0}", e.Message));
                return false;
            }

            return true;
        }


        /// <summary>
        /// 获第一个满足属性筛选条件的记录的oid编号并根据传入的geomInfo更新其图形参数，然后再提取该图形的图形参数编号INFID
        /// </summary>
        /// <param name="sfcls">目标简单要素类</param>
        /// <param name="attFilter">筛选条件</param>
        /// <param name="geomInfo">图形参数</param>
        /// <returns>图形参数编号，若返回值小于等于0则表示获取非法</returns>
        private static int GetNewInfID(OleDbConnection con,SFeatureCls sfcls,String attFilter,GeomInfo geomInfo)
        {
            if(con == null || sfcls == null)
            {
                return -1;
            }

            int fid = 0;
            int infid = 0;
            // Only an open connection is queried; with a closed one the result is 0.
            if (con.State == System.Data.ConnectionState.Open)
            {
                // Selects OIDs from the owner's MA table of the class, e.g. select oid from
                // gdb.ma12 b where code=3; only the first row is read.
                string strSql = string.Format("select oid from {0}.ma{1} b where {2}", sfcls.GDataBase.Name, sfcls.ClsID,attFilter);
                DebugTool.yDebugStrTime(strSql);
                try
                {
                    DebugTool.yDebugStrTime(con.DataSource);
                    OleDbCommand command = new OleDbCommand(strSql, con);
                    OleDbDataReader result = command.ExecuteReader();
                    if (result != null && result.Read())
                    {
                        // Convert.ToInt32 throws for an OID outside the Int32 range; the catch
                        // below then leaves the result at 0.
                        fid = Convert.ToInt32(result[0]);
                    }
                    if (result != null)
                    {
                        result.Close();
                    }
                    // 提取出fid对应的infid
                    if (fid > 0)
                    {
                        // Writing the parameters to one feature through the class API makes the
                        // library store a parameter record for it; its INFID is then read from the
                        // MF row with the same FID so other matching features can share that
                        // record.
                        if (sfcls.UpdateInfo(fid, geomInfo))
                        {
                            strSql = string.Format("select infid from {0}.mf{1} where fid={2}",
                                     sfcls.GDataBase.Name, sfcls.ClsID, fid);
                            DebugTool.yDebugStrTime(strSql);
                            OleDbCommand command1 = new OleDbCommand(strSql, con);
                            OleDbDataReader result1 = command1.ExecuteReader();
                            if (result1 != null && result1.Read())
                            {
                                infid = Convert.ToInt32(result1[0]);
                            }
                            if (result1 != null)
                            {
                                result1.Close();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugTool.yDebugStrTime(string.Format("获取第一个满足属性条件的记录的oid并更新其图形参数出错：{0}", e.Message));
                }
            }
            // 0 means no matching feature, a failed update or a query error; -1 is returned only
            // for null arguments.
            return infid;
        }


        /// <summary>
        /// 根据infID和各个参数组织sql语句并执行命令
        /// </summary>
        /// <param name="sfclsConnection">数据库连接</param>
        /// <param name="clsID">类ID</param>
        /// <param name="infID">图形参数编号</param>
        /// <param name="strOwner">数据库名</param>
        /// <param name="attFilter">筛选条件</param>
        /// <returns>更新的记录数</returns>
        private static long GenerateAndExcuteUpdateSql(OleDbConnection sfclsConnection, int clsID, int infID, string strOwner,string attFilter)
        {
            if(sfclsConnection == null)
            {
                // -1 for a null connection; a closed connection returns 0 because the update is
                // not attempted.
                return -1;
            }

            long lRetCode = 0;
            if (sfclsConnection.State == System.Data.ConnectionState.Open)
            {
                string updateSql = null;
                // Example: owner gdb, ClsID 12, INFID 5 and filter code=3 give UPDATE gdb.MF12 SET
                // INFID = 5 WHERE FID IN(SELECT OID FROM gdb.MA12 WHERE code=3); MF rows are
                // matched to MA rows by FID equal to OID.
                updateSql = string.Format("UPDATE {0}.MF{1} SET INFID = {2} WHERE FID IN" +
                           "(SELECT OID FROM {0}.MA{1} WHERE {3})", strOwner, clsID, infID,attFilter);
                try
                {
                    DebugTool.yDebugStrTime("图形参数更新语句:"+ updateSql);
                    OleDbCommand command = new OleDbCommand(updateSql, sfclsConnection);
                    // The row count from ExecuteNonQuery becomes the result, including the feature
                    // already updated by GetNewInfID.
                    lRetCode = command.ExecuteNonQuery();
                    DebugTool.yDebugStrTime("图形参数更新成功");
                }
                catch (Exception e)
                {
                    DebugTool.yDebugStrTime(string.Format("图形参数更新失败！"));
                    DebugTool.yDebugStrTime(string.Format("更新SQL语句为：{0}", updateSql));
                    DebugTool.yDebugStrTime(string.Format("数据库错误提示：{0}", e.Message));
                }
            }
            return lRetCode;
        }

        /// <summary>
        /// 判断图形参数是否与目标简单要素类信息类型匹配
        /// </summary>
        /// <param name="geomInfo">图形参数</param>
        /// <param name="vectorCls">目标矢量类</param>
        /// <returns>是否匹配</returns>
        private static bool IsGeomInfoMatchSFCls(GeomInfo geomInfo, IVectorCls vectorCls)
        {
            if (geomInfo == null || vectorCls == null)
            {
                return false;
            }

            bool bRet = false;

            // Annotation classes accept TextAnnInfo; simple feature classes accept PntInfo,
            // LinInfo or RegInfo according to geometry type; any other class or geometry type
            // gives false.
            switch (vectorCls.ClsType)
            {
                case XClsType.ANNO_FEATURE://注记层
                    if (geomInfo is TextAnnInfo)
                    {
                        bRet = true;
                    }
                    else
                    {
                        bRet = false;
                    }
                    break;
                case XClsType.FEATURE://简单要素
                    switch ((vectorCls as SFeatureCls).GeomType)
                    {
                        case GeomType.enumGeomPoint:
                            if (geomInfo is PntInfo)
                            {
                                bRet = true;
                            }
                            else
                            {
                                bRet = false;
                            }
                            break;
                        case GeomType.enumGeomLine:
                            if (geomInfo is LinInfo)
                            {
                                bRet = true;
                            }
                            else
                            {
                                bRet = false;
                            }
                            break;
                        case GeomType.enumGeomPoly:
                            if (geomInfo is RegInfo)
                            {
                                bRet = true;
                            }
                            else
                            {
                                bRet = false;
                            }
                            break;
                    }
                    break;
            }
            return bRet;

        }


    }

    /// <summary>
    /// 面图形参数操作类型
    /// </summary>
    public enum RegInfoOperType
    {
        /// <summary>
        /// None changes nothing in FixRegInfoByOperType, the same as ColorAndSymbol; the later
        /// members take the values 1 to 3.
        /// </summary>
        None = 0,
        ColorAndSymbol,//同时操作颜色和符号
        Color,//只操作颜色
        Symbol//只操作符号
    }
}
