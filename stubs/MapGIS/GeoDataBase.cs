// Stand-in for the SDK: namespace MapGIS.GeoDataBase.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GISControl;
using MapGIS.GeoDataBase.Config;
using MapGIS.GeoDataBase.Convert;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoMap;
using MapGIS.GeoMap.EditUtility;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoDataBase
{
    public class AClsInfo : IXClsInfo
    {
        public AnnType AnnType { get; }
        public int SrID { get; }
        public int DsID { get; }
        public string Name { get; }
        public string Owner { get; }
    }

    public class AnnotationCls : IVectorCls
    {
        public AnnotationCls(DataBase dbTemp) { }
        public AnnotationCls() { }
        public string AliasName { get; }
        public int ClsID { get; }
        public IXClsInfo ClsInfo { get; }
        public string ClsName { get; set; }
        public long Count { get; }
        public Fields Fields { get; set; }
        public DataBase GDataBase { get; }
        public IntPtr Handle { get; }
        public object ScaleX { get; }
        public object ScaleY { get; }
        public int SrID { get; set; }
        public string URL { get; }
        public void Append(IGeometry points, Record rds = default, GeomInfo geomInfo = default) { throw new NotImplementedException(); }
        public void BeginBatch(BatchType p1) { throw new NotImplementedException(); }
        public bool Close() { throw new NotImplementedException(); }
        public int Create(string strClsName, AnnType type = default, int nDsId = default, int iSrId = default, Fields flds = default) { throw new NotImplementedException(); }
        public bool CreateAttIndex(List<string> fieldNames, bool p2, bool p3) { throw new NotImplementedException(); }
        public int CreateSIndex(FrameNoIndex meshIndex) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public void DropSIndex(SIndexType p1) { throw new NotImplementedException(); }
        public void EndBatch() { throw new NotImplementedException(); }
        public bool HasOpen() { throw new NotImplementedException(); }
        public bool HasSIndex(SIndexType p1) { throw new NotImplementedException(); }
        public bool Open(int nResult, int p2) { throw new NotImplementedException(); }
        public bool Open(string szName, int p2 = default) { throw new NotImplementedException(); }
        public static bool Remove(DataBase gdb, int nExistID) { throw new NotImplementedException(); }
        public static bool Remove(DataBase db, string strClsName) { throw new NotImplementedException(); }
        public RecordSet Select(QueryDef qd) { throw new NotImplementedException(); }
        public bool SelectToCls(QueryDef def, IVectorCls vc_dst, SelectToClsOption opt) { throw new NotImplementedException(); }
        public void UpdateAtt(long p1, Record rcdA) { throw new NotImplementedException(); }
        public string ModelName { get; set; }
        public Rect Range { get; }
        public bool AddSet(RecordSet rcdset) { throw new NotImplementedException(); }
        public UpdateBuffer BatUpdateAtt(short[] arrFldIndex) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public bool Get(long oId, out IGeometry geo, out Record rcd, out GeomInfo gInfo) { throw new NotImplementedException(); }
        public IGeometry GetGeometry(long oid) { throw new NotImplementedException(); }
        public RecordSet Select() { throw new NotImplementedException(); }
        public int UpdateFields(Fields fields) { throw new NotImplementedException(); }
        public bool UpdateInfo(long id, GeomInfo geomInfo) { throw new NotImplementedException(); }
        public XClsType ClsType { get; }
    }

    public enum BatchType
    {
        BtNoHistorys,
        Insert,
        UpdateBatch,
    }

    public class CADCls : IVectorCls
    {
        public Fields Fields { get; set; }
        public int Create(string szName, int fdsID, int iSRSID, Fields p4) { throw new NotImplementedException(); }
        public static void Remove(DataBase gdb, int nExistID) { throw new NotImplementedException(); }
        public string ClsName { get; set; }
        public long Count { get; }
        public IntPtr Handle { get; }
        public string ModelName { get; set; }
        public Rect Range { get; }
        public int SrID { get; set; }
        public string URL { get; }
        public bool AddSet(RecordSet rcdset) { throw new NotImplementedException(); }
        public void Append(IGeometry points, Record rds = default, GeomInfo geomInfo = default) { throw new NotImplementedException(); }
        public UpdateBuffer BatUpdateAtt(short[] arrFldIndex) { throw new NotImplementedException(); }
        public void BeginBatch(BatchType p1) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public bool Close() { throw new NotImplementedException(); }
        public void EndBatch() { throw new NotImplementedException(); }
        public bool Get(long oId, out IGeometry geo, out Record rcd, out GeomInfo gInfo) { throw new NotImplementedException(); }
        public IGeometry GetGeometry(long oid) { throw new NotImplementedException(); }
        public bool HasOpen() { throw new NotImplementedException(); }
        public bool Open(int nResult, int p2) { throw new NotImplementedException(); }
        public bool Open(string szName, int p2 = default) { throw new NotImplementedException(); }
        public RecordSet Select(QueryDef qd) { throw new NotImplementedException(); }
        public RecordSet Select() { throw new NotImplementedException(); }
        public int UpdateFields(Fields fields) { throw new NotImplementedException(); }
        public bool UpdateInfo(long id, GeomInfo geomInfo) { throw new NotImplementedException(); }
        public int ClsID { get; }
        public IXClsInfo ClsInfo { get; }
        public XClsType ClsType { get; }
        public DataBase GDataBase { get; }
    }

    /// <summary>
    /// 数据源连接类型；同一类的各种写法取同一个值
    /// </summary>
    public enum ConnectType
    {
        Unknown = 0,
        Sql = 1,
        SQLServer = Sql,
        CTYPE_MSSQL = Sql,
        Oracle = 2,
        CTYPE_ORACLE = Oracle,
        Postgre = 3,
        CNTMDB = 4,
        CNTMFDB = 5,
        GSERVERCONNET = 6,
        GSERVERDIRECT = 7,
    }

    public class DataBase
    {
        public bool HasOpened { get; }
        public string Name { get; }
        public Server Server { get; }
        public SpatialRefMng SpatialRefMng { get; }
        public string URL { get; }
        public void Close() { throw new NotImplementedException(); }
        public int CreateFds(string fdsName, int iSRSID = default) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public static bool FreeTempDB(DataBase dbTemp) { throw new NotImplementedException(); }
        public IBasCls GetXClass(XClsType xtype) { throw new NotImplementedException(); }
        public IXClsInfo GetXclsInfo(XClsType xclsType, int iZbdm) { throw new NotImplementedException(); }
        public string GetXclsName(XClsType p1, int sOid) { throw new NotImplementedException(); }
        public List<int> GetXclses(XClsType xclsType, int nDsId = default) { throw new NotImplementedException(); }
        public static DataBase OpenByURL(string dDbUrl) { throw new NotImplementedException(); }
        public static DataBase OpenTempDB() { throw new NotImplementedException(); }
        public int XClsIsExist(XClsType type, string szName) { throw new NotImplementedException(); }
    }

    public enum DataType
    {
        E_SE_FIELD_TYPE_BLOB,
        E_SE_FIELD_TYPE_BOOLEAN,
        E_SE_FIELD_TYPE_COUNTER,
        E_SE_FIELD_TYPE_DOUBLE,
        E_SE_FIELD_TYPE_FIXEDLENSTRING,
        E_SE_FIELD_TYPE_FLOAT,
        E_SE_FIELD_TYPE_FULLBOUNDED,
        E_SE_FIELD_TYPE_INT64,
        E_SE_FIELD_TYPE_INTEGER,
        E_SE_FIELD_TYPE_LONGBINARY,
        E_SE_FIELD_TYPE_LONGINTEGER,
        E_SE_FIELD_TYPE_LONGSTRING,
        E_SE_FIELD_TYPE_SHORTINTEGER,
        E_SE_FIELD_TYPE_SHORTSTRING,
        E_SE_FIELD_TYPE_STRING,
        E_SE_FIELD_TYPE_TEXT,
        E_SE_FIELD_TYPE_UNKNOWN,
        E_SE_FIELD_TYPE_VARBINARY,
    }

    public class DBFileInfo
    {
        public DBFileInfo() { }
        public FileExtendInfo ExtendInfo { get; set; }
        public string FilePath { get; set; }
        public uint InitSize { get; set; }
    }

    public class FileExtendInfo
    {
        public FileExtendInfo() { }
        public FileExtendMode ExtendMode { get; set; }
        public uint ExtendSize { get; set; }
        public FileExtendUnit ExtendUnit { get; set; }
        public bool IsExtendable { get; set; }
        public int MaxFileSize { get; set; }
    }

    public enum FileExtendMode
    {
        FileExtendBySize,
    }

    public enum FileExtendUnit
    {
        FileExtendByM,
    }

    public class FrameNoIndex
    {
        public FrameNoIndex() { }
        public int DivClsID { get; set; }
        public Rect DivRect { get; set; }
        public bool UseRectCenter { get; set; }
    }

    public class GDBCreateParam
    {
        public GDBCreateParam() { }
        public List<DBFileInfo> DataFileInfos { get; set; }
        public string GDBName { get; set; }
    }

    public interface IBasCls
    {
        int ClsID { get; }
        IXClsInfo ClsInfo { get; }
        XClsType ClsType { get; }
        DataBase GDataBase { get; }
    }

    public interface IVectorCls : IBasCls
    {
        string ClsName { get; set; }
        long Count { get; }
        Fields Fields { get; set; }
        IntPtr Handle { get; }
        string ModelName { get; set; }
        Rect Range { get; }
        int SrID { get; set; }
        string URL { get; }
        bool AddSet(RecordSet rcdset);
        void Append(IGeometry points, Record rds = default, GeomInfo geomInfo = default);
        UpdateBuffer BatUpdateAtt(short[] arrFldIndex);
        void BeginBatch(BatchType p1);
        void Clear();
        bool Close();
        void EndBatch();
        bool Get(long oId, out IGeometry geo, out Record rcd, out GeomInfo gInfo);
        IGeometry GetGeometry(long oid);
        bool HasOpen();
        bool Open(int nResult, int p2);
        bool Open(string szName, int p2 = default);
        RecordSet Select(QueryDef qd);
        RecordSet Select();
        int UpdateFields(Fields fields);
        bool UpdateInfo(long id, GeomInfo geomInfo);
    }

    public interface IXClsInfo
    {
        int DsID { get; }
        string Name { get; }
        string Owner { get; }
    }

    public static class MapGISDefaultValues
    {
        public static Field DefaultFieldArea { get; }
        public static Field DefaultFieldLayer { get; }
        public static Field DefaultFieldLength { get; }
        public static Field DefaultFieldPerimeter { get; }
    }

    public class ObjectCls : IVectorCls
    {
        public ObjectCls(DataBase dbTemp) { }
        public ObjectCls() { }
        public string AliasName { get; }
        public int ClsID { get; }
        public IXClsInfo ClsInfo { get; }
        public long Count { get; }
        public Fields Fields { get; set; }
        public DataBase GDataBase { get; }
        public IntPtr Handle { get; }
        public int SrID { get; set; }
        public string URL { get; }
        public void BeginBatch(BatchType p1) { throw new NotImplementedException(); }
        public bool Close() { throw new NotImplementedException(); }
        public int Create(string strClsName, int fdsID, int iSRSID, Fields flds = default) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public void EndBatch() { throw new NotImplementedException(); }
        public bool Open(int nResult, int p2) { throw new NotImplementedException(); }
        public bool Open(string szName, int p2 = default) { throw new NotImplementedException(); }
        public static bool Remove(DataBase db, string strClsName) { throw new NotImplementedException(); }
        public static bool Remove(DataBase gdb, int nExistID) { throw new NotImplementedException(); }
        public RecordSet Select(QueryDef qd) { throw new NotImplementedException(); }
        public bool SelectToCls(QueryDef def, ObjectCls p2) { throw new NotImplementedException(); }
        public void UpdateAtt(long p1, Record rcdA) { throw new NotImplementedException(); }
        public string ClsName { get; set; }
        public string ModelName { get; set; }
        public Rect Range { get; }
        public bool AddSet(RecordSet rcdset) { throw new NotImplementedException(); }
        public void Append(IGeometry points, Record rds = default, GeomInfo geomInfo = default) { throw new NotImplementedException(); }
        public UpdateBuffer BatUpdateAtt(short[] arrFldIndex) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public bool Get(long oId, out IGeometry geo, out Record rcd, out GeomInfo gInfo) { throw new NotImplementedException(); }
        public IGeometry GetGeometry(long oid) { throw new NotImplementedException(); }
        public bool HasOpen() { throw new NotImplementedException(); }
        public RecordSet Select() { throw new NotImplementedException(); }
        public int UpdateFields(Fields fields) { throw new NotImplementedException(); }
        public bool UpdateInfo(long id, GeomInfo geomInfo) { throw new NotImplementedException(); }
        public XClsType ClsType { get; }
    }

    public class ObjectID
    {
        public ObjectID() { }
        public long Int64Val { get; set; }
        public void Dispose() { throw new NotImplementedException(); }
    }

    public class ObjectIDs
    {
        public ObjectIDs() { }
        public void Append(ObjectID id) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public ObjectID GetItem(int p1) { throw new NotImplementedException(); }
    }

    public class QueryDef
    {
        public QueryDef() { }
        public SetCursorType CursorType { get; set; }
        public string Filter { get; set; }
        public void Dispose() { throw new NotImplementedException(); }
        public void SetRect(Rect rect, SpaQueryMode p2 = default) { throw new NotImplementedException(); }
        public void SetSpatial(IGeometry geometryFrm, SpaQueryMode sqMode) { throw new NotImplementedException(); }
    }

    public class RecordSet
    {
        public RecordSet(IVectorCls vcls) { }
        public Record Att { get; }
        public int Count { get; }
        public long CurrentID { get; }
        public RcdFields Fields { get; }
        public IGeometry Geometry { get; }
        public bool HasAtt { get; }
        public GeomInfo Info { get; }
        public bool IsBOF { get; }
        public bool IsEOF { get; }
        public Rect Rect { get; }
        public void AddSet(ObjectIDs oRcdSetIds) { throw new NotImplementedException(); }
        public void Detach() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public void Get(ref IGeometry geomAnn, ref Record rds, ref GeomInfo geomInfoStr) { throw new NotImplementedException(); }
        public void Get(out IGeometry geometry, out Record record, TextAnnInfo textAnn) { throw new NotImplementedException(); }
        public bool MoveFirst() { throw new NotImplementedException(); }
        public bool MoveNext() { throw new NotImplementedException(); }
    }

    public class Server
    {
        public Server() { }
        public ConnectType ConnectType { get; }
        public string Handle { get; }
        public string[] LogIn { get; }
        public string SvrName { get; }
        public int AttachGDB(string strGdbName, string strPath, object p3, bool p4 = default) { throw new NotImplementedException(); }
        public bool Connect(string serverName, string user, string pswd) { throw new NotImplementedException(); }
        public int CreateGDB(GDBCreateParam gdbParams, object p2) { throw new NotImplementedException(); }
        public bool DetachGDB(string strGdbName) { throw new NotImplementedException(); }
        public bool DetachGDB(int nOpened) { throw new NotImplementedException(); }
        public void DisConnect() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public int GetDBID(string strSystemDb) { throw new NotImplementedException(); }
        public static void GetLogInfo(string p1, out string strUser, out string strPsw) { throw new NotImplementedException(); }
        public DataBase OpenGDB(string dbName) { throw new NotImplementedException(); }
        public DataBase OpenGDB(int dbId) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// 游标类型；同一类的各种写法取同一个值
    /// </summary>
    public enum SetCursorType
    {
        ReadOnly = 0,
        ForwardReadOnly = ReadOnly,
        eReadOnlyCursor = ReadOnly,
        Forward = ReadOnly,
        ForwardOnly = ReadOnly,
        CUR_FORWONLY = ReadOnly,
        ForwardUpdate = 1,
        UpdateCursor = ForwardUpdate,
        CUR_UPDATABLE = ForwardUpdate,
        eDynamicForwardCursor = ForwardUpdate,
        CURSOR_UPDATE_BATCH = 2,
        CUR_SELECTABLE = 3,
        Shareable = CUR_SELECTABLE,
        Table = 4,
        PreSearch = 5,
        CursorSpatialSort = 6,
        SpatialGEO = 7,
        IDAscending = 8,
    }

    public class SFClsInfo : IXClsInfo
    {
        public string ModelName { get; }
        public int DsID { get; }
        public string Name { get; }
        public string Owner { get; }
    }

    public class SFeatureCls : IVectorCls
    {
        public SFeatureCls(DataBase dbTemp) { }
        public SFeatureCls() { }
        public string AliasName { get; }
        public int ClsID { get; }
        public IXClsInfo ClsInfo { get; }
        public string ClsName { get; set; }
        public long Count { get; }
        public Fields Fields { get; set; }
        public DataBase GDataBase { get; }
        public GeomType GeomType { get; }
        public IntPtr Handle { get; }
        public Rect Range { get; }
        public object ScaleX { get; set; }
        public object ScaleY { get; set; }
        public int SrID { get; set; }
        public string URL { get; }
        public bool AddSet(RecordSet rcdset) { throw new NotImplementedException(); }
        public void Append(IGeometry points, Record rds = default, GeomInfo geomInfo = default) { throw new NotImplementedException(); }
        public bool AreaToField(bool realArea, int iFldAreaNo) { throw new NotImplementedException(); }
        public void BeginBatch(BatchType p1) { throw new NotImplementedException(); }
        public void CalRange() { throw new NotImplementedException(); }
        public void CalcGeomFeature(long oId) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public bool Close() { throw new NotImplementedException(); }
        public void CopySet(RecordSet rdResultSet) { throw new NotImplementedException(); }
        public int Create(string strClsName, GeomType geomType, int fdsID = default, int iSRSID = default, Fields fields = default) { throw new NotImplementedException(); }
        public bool CreateAttIndex(List<string> fieldNames, bool p2, bool p3) { throw new NotImplementedException(); }
        public int CreateSIndex(FrameNoIndex meshIndex) { throw new NotImplementedException(); }
        public void Delete(long id) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public void DropSIndex(SIndexType p1) { throw new NotImplementedException(); }
        public void EndBatch() { throw new NotImplementedException(); }
        public bool Get(long oId, out IGeometry geo, out Record rcd, out GeomInfo gInfo) { throw new NotImplementedException(); }
        public Record GetAtt(long objoid) { throw new NotImplementedException(); }
        public IGeometry GetGeometry(long oid) { throw new NotImplementedException(); }
        public GeometryType GetGeometryType(long oid) { throw new NotImplementedException(); }
        public Rect GetRect(long id) { throw new NotImplementedException(); }
        public bool HasOpen() { throw new NotImplementedException(); }
        public bool HasSIndex(SIndexType p1) { throw new NotImplementedException(); }
        public bool LengthToField(bool realArea, int iFldLengthNo) { throw new NotImplementedException(); }
        public bool Open(int nResult, int p2) { throw new NotImplementedException(); }
        public bool Open(string szName, int p2 = default) { throw new NotImplementedException(); }
        public bool ProjTrans(SRefData refTarget) { throw new NotImplementedException(); }
        public static bool Remove(DataBase dbTemp, string strName) { throw new NotImplementedException(); }
        public static bool Remove(DataBase gdb, int nExistID) { throw new NotImplementedException(); }
        public RecordSet Select(QueryDef qd) { throw new NotImplementedException(); }
        public RecordSet Select() { throw new NotImplementedException(); }
        public bool SelectToCls(QueryDef def, IVectorCls vc_dst, SelectToClsOption opt) { throw new NotImplementedException(); }
        public void UpdateAtt(long p1, Record saveRecord) { throw new NotImplementedException(); }
        public int UpdateFields(Fields fields) { throw new NotImplementedException(); }
        public bool UpdateInfo(long id, GeomInfo geomInfo) { throw new NotImplementedException(); }
        public string ModelName { get; set; }
        public UpdateBuffer BatUpdateAtt(short[] arrFldIndex) { throw new NotImplementedException(); }
        public XClsType ClsType { get; }
    }

    public enum SIndexType
    {
        eTAttDataIndex,
        eTDivIndex,
    }

    public enum SpaQueryMode
    {
        Intersect,
    }

    public class UpdateBuffer
    {
        public void AddRow(long p1, object[] arrObjVal) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public bool FlushBuff() { throw new NotImplementedException(); }
    }

    /// <summary>
    /// 类的种类；同一类的各种写法取同一个值
    /// </summary>
    public enum XClsType
    {
        XCLS_UNKNOWN = 0,
        XCT_UNKNOWN = XCLS_UNKNOWN,
        SFCls = 1,
        SFeatureCls = SFCls,
        FeatureCls = SFCls,
        FEATURE = SFCls,
        XSFCLS = SFCls,
        xcSFCls = SFCls,
        XCT_SFCls = SFCls,
        EXT_SFEATURE_CLASS = SFCls,
        CT_SimpleFeature = SFCls,
        XClsTypeFeatureCls = SFCls,
        SFeatureClass = SFCls,
        enumClsSFeatureGeoVector = SFCls,
        Point = SFCls,
        ACls = 2,
        AnnotationCls = ACls,
        ANNO_FEATURE = ACls,
        Anno = ACls,
        XACLS = ACls,
        XCT_ACls = ACls,
        EXT_ANNOTATION_CLASS = ACls,
        CT_Annotation = ACls,
        XClsTypeAnnotationCatalog = ACls,
        SAnnotationClass = ACls,
        enumClsAnno = ACls,
        OCls = 3,
        ObjectCls = OCls,
        AttrDoc = OCls,
        XBCLS = OCls,
        XCT_OCls = OCls,
        EXT_OBJECT_CLASS = OCls,
        CT_Object = OCls,
        XClsTypeObjectCatalog = OCls,
        SObjectClass = OCls,
        enumClsTable = OCls,
        Fds = 4,
        FeatureDataSet = Fds,
        XCT_FDS = Fds,
        XClsTypeFeatureDataset = Fds,
        xcSectionDB = Fds,
        RasterCatalog = 5,
        XClsTypeRasterCatalog = RasterCatalog,
        RasterDataset = 6,
        XClsTypeRasterDataset = RasterDataset,
        DemClass = RasterDataset,
        XCT_CADCls = 7,
    }

    public class RcdFields
    {
        public int Count { get; }
        public RcdField GetItem(int i) { throw new NotImplementedException(); }
    }

    public class RcdField
    {
        public string FieldName { get; }
        public DataType FieldType { get; }
    }
}
