// Stand-in for the SDK: namespace MapGIS.GeoDataBase, its enums and small types (class kinds,
// cursor types, query modes, create parameters, class infos, object ids, default fields, the
// class interfaces). The server and databases are in GeoDataBase.Server.cs, their content in
// GeoDataBase.Store.cs, the classes in GeoDataBase.Classes.cs, queries and record sets in
// GeoDataBase.Query.cs.
using System;
using System.Collections.Generic;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;

namespace MapGIS.GeoDataBase
{
    /// <summary>
    /// 类的信息
    /// </summary>
    public interface IXClsInfo
    {
        int DsID { get; }
        string Name { get; }
        string Owner { get; }
    }

    /// <summary>
    /// 对象类、要素数据集的信息
    /// </summary>
    internal class XClsInfo : IXClsInfo
    {
        internal XClsInfo(int nDsId, string strName, string strOwner)
        {
            DsID = nDsId;
            Name = strName;
            Owner = strOwner;
        }

        public int DsID { get; private set; }
        public string Name { get; private set; }
        public string Owner { get; private set; }
    }

    /// <summary>
    /// 注记类的信息
    /// </summary>
    public class AClsInfo : IXClsInfo
    {
        internal AClsInfo(int nDsId, string strName, string strOwner, AnnType annType, int nSrId)
        {
            DsID = nDsId;
            Name = strName;
            Owner = strOwner;
            AnnType = annType;
            SrID = nSrId;
        }

        public AnnType AnnType { get; private set; }
        public int SrID { get; private set; }
        public int DsID { get; private set; }
        public string Name { get; private set; }
        public string Owner { get; private set; }
    }

    /// <summary>
    /// 简单要素类的信息
    /// </summary>
    public class SFClsInfo : IXClsInfo
    {
        internal SFClsInfo(int nDsId, string strName, string strOwner, string strModelName)
        {
            DsID = nDsId;
            Name = strName;
            Owner = strOwner;
            ModelName = strModelName;
        }

        public string ModelName { get; private set; }
        public int DsID { get; private set; }
        public string Name { get; private set; }
        public string Owner { get; private set; }
    }

    public enum BatchType
    {
        BtNoHistorys,
        Insert,
        UpdateBatch,
    }

    /// <summary>
    /// 数据源连接类型；同一类的各种写法取同一个值（本地库为Unknown）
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

    /// <summary>
    /// 记录集字段的数据类型
    /// </summary>
    public enum DataType
    {
        E_SE_FIELD_TYPE_UNKNOWN = 0,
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
        E_SE_FIELD_TYPE_VARBINARY,
    }

    /// <summary>
    /// 数据库文件的参数（本地库只用文件路径）
    /// </summary>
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

    /// <summary>
    /// 图幅索引的参数：按DivRect大小的格网划分类的范围
    /// </summary>
    public class FrameNoIndex
    {
        public FrameNoIndex() { }
        public int DivClsID { get; set; }
        public Rect DivRect { get; set; }
        public bool UseRectCenter { get; set; }
    }

    /// <summary>
    /// 创建数据库的参数
    /// </summary>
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
        long Append(IGeometry geom, Record rcd = null, GeomInfo info = null);
        UpdateBuffer BatUpdateAtt(short[] arrFldIndex);
        void BeginBatch(BatchType type);
        void Clear();
        bool Close();
        void EndBatch();
        bool Get(long oId, out IGeometry geo, out Record rcd, out GeomInfo gInfo);
        IGeometry GetGeometry(long oid);
        bool HasOpen();
        bool Open(int nId, int nMode);
        bool Open(string szName, int nMode = 0);
        RecordSet Select(QueryDef qd);
        RecordSet Select();
        int UpdateFields(Fields fields);
        bool UpdateInfo(long id, GeomInfo geomInfo);
    }

    /// <summary>
    /// 默认字段（每次取得新的字段对象）
    /// </summary>
    public static class MapGISDefaultValues
    {
        public static Field DefaultFieldArea
        {
            get { return RealField("mpArea"); }
        }

        public static Field DefaultFieldLayer
        {
            get { return new Field { FieldName = "mpLayer", FieldType = FieldType.String, FieldLength = 10, MskLength = 10, PtcPosition = -1 }; }
        }

        public static Field DefaultFieldLength
        {
            get { return RealField("mpLength"); }
        }

        public static Field DefaultFieldPerimeter
        {
            get { return RealField("mpPerimeter"); }
        }

        private static Field RealField(string strName)
        {
            return new Field { FieldName = strName, FieldType = FieldType.real8, FieldLength = 8, MskLength = 15, PointLength = 6, PtcPosition = -1 };
        }
    }

    /// <summary>
    /// 要素ID
    /// </summary>
    public class ObjectID
    {
        public ObjectID() { }
        public long Int64Val { get; set; }
        public void Dispose() { }
    }

    /// <summary>
    /// 要素ID集合（存ID的值）
    /// </summary>
    public class ObjectIDs
    {
        internal readonly List<long> Ids = new List<long>();

        public ObjectIDs() { }

        public void Append(ObjectID id)
        {
            Ids.Add(id.Int64Val);
        }

        public void Dispose() { }

        public ObjectID GetItem(int i)
        {
            return new ObjectID { Int64Val = Ids[i] };
        }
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

    public enum SIndexType
    {
        eTAttDataIndex,
        eTDivIndex,
    }

    /// <summary>
    /// 空间查询方式（src把0..3直接转为此枚举）：查询几何包含要素、与要素相交、在要素之内、覆盖要素（含边界）
    /// </summary>
    public enum SpaQueryMode
    {
        Contain = 0,
        Intersect = 1,
        Within = 2,
        Cover = 3,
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
}
