// Stand-in for the SDK: the classes of a geodatabase: simple feature classes (points, lines,
// regions), annotation classes, object classes (attributes only) and CAD classes. A class object
// is opened on a class of a database (by id, name or gdbp URL) or creates one; every object opened
// on the same class sees the same records. Records: append, get, update attributes and graphic
// parameters, delete, batch update buffers; fields; area, length and perimeter to fields.
using System;
using System.Collections.Generic;
using System.Linq;
using MapGIS.GeoDataBase.Convert;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;

namespace MapGIS.GeoDataBase
{
    /// <summary>
    /// 各种类共有的实现
    /// </summary>
    public abstract class VectorClsBase : IVectorCls
    {
        internal DataBase Db;
        internal GdbCls Cls;

        internal VectorClsBase(DataBase db)
        {
            Db = db;
        }

        internal abstract XClsType Kind { get; }

        public string AliasName
        {
            get { return Cls == null ? null : Cls.AliasName; }
        }

        public int ClsID
        {
            get { return Cls == null ? 0 : Cls.Id; }
        }

        public IXClsInfo ClsInfo
        {
            get { return Cls == null ? null : Cls.Info(); }
        }

        public XClsType ClsType
        {
            get { return Kind; }
        }

        public DataBase GDataBase
        {
            get { return Db; }
        }

        /// <summary>
        /// 类名；设值即改名（同种类里已有该名时不变）
        /// </summary>
        public string ClsName
        {
            get { return Cls == null ? null : Cls.Name; }
            set
            {
                if (Cls != null && !string.IsNullOrEmpty(value) && Cls.Store.Find(Kind, value) == null)
                {
                    Cls.Name = value;
                    Cls.Changed();
                }
            }
        }

        public long Count
        {
            get { return Cls == null ? 0 : Cls.Rows.Count; }
        }

        /// <summary>
        /// 字段结构的副本；设值即UpdateFields
        /// </summary>
        public Fields Fields
        {
            get { return Cls == null ? null : Cls.Fields.Clone(); }
            set { UpdateFields(value); }
        }

        public IntPtr Handle
        {
            get { return HandleTable.Of(this); }
        }

        public string ModelName
        {
            get { return Cls == null ? null : Cls.ModelName; }
            set
            {
                if (Cls != null)
                {
                    Cls.ModelName = value ?? "";
                    Cls.Changed();
                }
            }
        }

        public Rect Range
        {
            get { return Cls == null ? null : Cls.Range(); }
        }

        public int SrID
        {
            get { return Cls == null ? 0 : Cls.SrId; }
            set
            {
                if (Cls != null)
                {
                    Cls.SrId = value;
                    Cls.Changed();
                }
            }
        }

        public string URL
        {
            get { return Cls == null ? null : Cls.Url(Db); }
        }

        /// <summary>
        /// 追加记录集的全部记录（几何、属性按字段名、参数）
        /// </summary>
        public bool AddSet(RecordSet rcdset)
        {
            return Cls != null && rcdset != null && rcdset.Cls != null && Cls.AppendFrom(rcdset.Cls, rcdset.Ids);
        }

        /// <summary>
        /// 追加一条记录，返回新ID；类未打开或几何不合本类返回0
        /// </summary>
        public long Append(IGeometry geom, Record rcd = null, GeomInfo info = null)
        {
            return Cls == null ? 0 : Cls.Append(geom, rcd, info);
        }

        public UpdateBuffer BatUpdateAtt(short[] arrFldIndex)
        {
            return Cls == null ? null : new UpdateBuffer(Cls, arrFldIndex);
        }

        /// <summary>
        /// 批处理：改动在EndBatch时写入数据库文件
        /// </summary>
        public void BeginBatch(BatchType type) { }

        /// <summary>
        /// 删除全部记录，ID重新从1起
        /// </summary>
        public void Clear()
        {
            if (Cls != null)
            {
                Cls.Rows.Clear();
                Cls.LastOid = 0;
                Cls.Changed();
            }
        }

        /// <summary>
        /// 关闭：有改动时写数据库文件；未打开返回false
        /// </summary>
        public bool Close()
        {
            if (Cls == null)
            {
                return false;
            }
            Cls.Store.Save();
            Cls = null;
            return true;
        }

        public bool CreateAttIndex(List<string> fieldNames, bool bUnique, bool bCluster)
        {
            if (Cls == null || fieldNames == null || fieldNames.Any(name => Cls.Fields.IndexOf(name) < 0))
            {
                return false;
            }
            Cls.Indexes.Add(SIndexType.eTAttDataIndex);
            Cls.Changed();
            return true;
        }

        /// <summary>
        /// 图幅索引：按DivRect的大小划分类的范围，返回格网数；类空或格网大小无效返回0
        /// </summary>
        public int CreateSIndex(FrameNoIndex meshIndex)
        {
            if (Cls == null || meshIndex == null || meshIndex.DivRect == null || Cls.Rows.Count == 0)
            {
                return 0;
            }
            double dW = meshIndex.DivRect.XMax - meshIndex.DivRect.XMin;
            double dH = meshIndex.DivRect.YMax - meshIndex.DivRect.YMin;
            if (dW <= 0 || dH <= 0)
            {
                return 0;
            }
            Rect rc = Cls.Range();
            int nX = Math.Max(1, (int)Math.Ceiling((rc.XMax - rc.XMin) / dW - 1e-9));
            int nY = Math.Max(1, (int)Math.Ceiling((rc.YMax - rc.YMin) / dH - 1e-9));
            Cls.Indexes.Add(SIndexType.eTDivIndex);
            Cls.Changed();
            return nX * nY;
        }

        public void Delete(long id)
        {
            if (Cls != null && Cls.Rows.Remove(id))
            {
                Cls.Changed();
            }
        }

        public void Dispose()
        {
            Close();
        }

        public void DropSIndex(SIndexType type)
        {
            if (Cls != null && Cls.Indexes.Remove(type))
            {
                Cls.Changed();
            }
        }

        /// <summary>
        /// 批处理结束：写数据库文件
        /// </summary>
        public void EndBatch()
        {
            if (Cls != null)
            {
                Cls.Store.Save();
            }
        }

        /// <summary>
        /// 取一条记录的几何、属性、参数（副本）；没有该记录返回false
        /// </summary>
        public bool Get(long oId, out IGeometry geo, out Record rcd, out GeomInfo gInfo)
        {
            GdbRow row = Cls == null ? null : Cls.Row(oId);
            geo = row == null || row.Geom == null ? null : GeomXml.Clone(row.Geom);
            rcd = row == null ? null : new Record(Cls.Fields, row.Vals);
            gInfo = row == null || row.Info == null ? null : row.Info.Clone();
            return row != null;
        }

        public Record GetAtt(long oid)
        {
            GdbRow row = Cls == null ? null : Cls.Row(oid);
            return row == null ? null : new Record(Cls.Fields, row.Vals);
        }

        public IGeometry GetGeometry(long oid)
        {
            GdbRow row = Cls == null ? null : Cls.Row(oid);
            return row == null || row.Geom == null ? null : GeomXml.Clone(row.Geom);
        }

        public Rect GetRect(long id)
        {
            GdbRow row = Cls == null ? null : Cls.Row(id);
            return row == null || row.Geom == null ? null : row.Geom.CalRect();
        }

        public bool HasOpen()
        {
            return Cls != null;
        }

        public bool HasSIndex(SIndexType type)
        {
            return Cls != null && Cls.Indexes.Contains(type);
        }

        /// <summary>
        /// 按ID打开本库中的类（库须已打开）
        /// </summary>
        public bool Open(int nId, int nMode)
        {
            GdbCls cls = Db == null || !Db.HasOpened ? null : Db.Store.Find(Kind, nId);
            if (cls == null)
            {
                return false;
            }
            Cls = cls;
            return true;
        }

        /// <summary>
        /// 按类名打开本库中的类，或按URL打开（gdbp://.../类型/类名，类型须合本类）
        /// </summary>
        public bool Open(string szName, int nMode = 0)
        {
            if (szName != null && szName.StartsWith("gdbp://", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = szName.Split('/');
                DataBase db = parts.Length >= 6 && string.Compare(parts[parts.Length - 2], GdbCls.KindSegment(Kind), true) == 0
                    ? DataBase.OpenByURL(szName) : null;
                if (db == null)
                {
                    return false;
                }
                Db = db;
                szName = parts[parts.Length - 1];
            }
            GdbCls cls = Db == null || !Db.HasOpened ? null : Db.Store.Find(Kind, szName);
            if (cls == null)
            {
                return false;
            }
            Cls = cls;
            return true;
        }

        public RecordSet Select(QueryDef qd)
        {
            return Cls == null ? null : new RecordSet(Cls, qd == null ? Cls.Rows.Keys.ToList() : qd.Run(Cls));
        }

        public RecordSet Select()
        {
            return Select(null);
        }

        public void UpdateAtt(long id, Record rcd)
        {
            GdbRow row = Cls == null || rcd == null ? null : Cls.Row(id);
            if (row != null)
            {
                Cls.MapValues(rcd, row.Vals);
                Cls.Changed();
            }
        }

        /// <summary>
        /// 换字段结构，记录的值按字段保留；成功返回1，类未打开返回0
        /// </summary>
        public int UpdateFields(Fields fields)
        {
            if (Cls == null || fields == null)
            {
                return 0;
            }
            Cls.SetFields(fields);
            return 1;
        }

        public bool UpdateInfo(long id, GeomInfo geomInfo)
        {
            GdbRow row = Cls == null || geomInfo == null ? null : Cls.Row(id);
            if (row == null)
            {
                return false;
            }
            row.Info = geomInfo.Clone();
            Cls.Changed();
            return true;
        }

        /// <summary>
        /// 把查询到的记录追加到另一个类（几何、属性按字段名、参数）；opt不追加属性时只追加几何和参数
        /// </summary>
        internal bool SelectTo(QueryDef def, IVectorCls dst, SelectToClsOption opt = null)
        {
            VectorClsBase clsDst = dst as VectorClsBase;
            if (Cls == null || clsDst == null || clsDst.Cls == null)
            {
                return false;
            }
            List<long> ids = def == null ? Cls.Rows.Keys.ToList() : def.Run(Cls);
            if (opt == null || opt.AppAttr)
            {
                clsDst.Cls.AppendFrom(Cls, ids);
            }
            else
            {
                ids.ForEach(id => clsDst.Cls.Append(Cls.Row(id).Geom, null, Cls.Row(id).Info));
            }
            return true;
        }

        /// <summary>
        /// 在本库创建类并打开它，返回类ID；库未打开、名称为空或已有、数据集不存在时返回0
        /// </summary>
        internal int CreateCls(string strName, int nDsId, int nSrId, Fields flds, GeomType geomType, AnnType annType)
        {
            // 名称也可是URL（gdbp://.../[ds/数据集/]类型/类名）：在URL所指的库（及数据集）中创建
            string[] parts = strName == null ? new string[0] : strName.Split('/');
            if (strName != null && strName.StartsWith("gdbp://", StringComparison.OrdinalIgnoreCase) && parts.Length >= 6
                && string.Compare(parts[parts.Length - 2], GdbCls.KindSegment(Kind), true) == 0)
            {
                Db = DataBase.OpenByURL(strName);
                strName = parts[parts.Length - 1];
                int nDs = Array.FindIndex(parts, part => string.Compare(part, "ds", true) == 0);
                if (Db != null && nDs > 3 && nDs == parts.Length - 4)
                {
                    nDsId = Db.XClsIsExist(XClsType.Fds, parts[nDs + 1]);
                    nDsId = nDsId > 0 ? nDsId : -1;
                }
            }
            if (Db == null || !Db.HasOpened || string.IsNullOrEmpty(strName) || Db.Store.Find(Kind, strName) != null
                || (nDsId != 0 && !Db.Store.Fdses.Exists(fds => fds.Id == nDsId)))
            {
                return 0;
            }
            GdbCls cls = new GdbCls
            {
                Store = Db.Store,
                Kind = Kind,
                Id = Db.Store.NewId(Kind),
                Name = strName,
                DsId = nDsId,
                SrId = nSrId,
                GeomType = geomType,
                AnnType = annType,
                Owner = Db.User,
            };
            if (flds != null)
            {
                cls.SetFields(flds);
            }
            Db.Store.Classes.Add(cls);
            Db.Store.Dirty = true;
            Cls = cls;
            return cls.Id;
        }

        /// <summary>
        /// 从库中删除某种类；没有该类返回false
        /// </summary>
        internal static bool RemoveCls(DataBase db, XClsType kind, GdbCls cls)
        {
            if (db == null || cls == null || cls.Kind != kind)
            {
                return false;
            }
            db.Store.Classes.Remove(cls);
            db.Store.Dirty = true;
            return true;
        }
    }

    /// <summary>
    /// 简单要素类：点（GeoPoints）、线（GeoVarLine或GeoLines）、区（GeoPolygon或GeoPolygons）；几何类型为注记（6x点文件）的类存点
    /// </summary>
    public class SFeatureCls : VectorClsBase
    {
        public SFeatureCls(DataBase db) : base(db) { }

        public SFeatureCls() : base(null) { }

        internal override XClsType Kind
        {
            get { return XClsType.SFCls; }
        }

        public GeomType GeomType
        {
            get { return Cls == null ? GeomType.GeomTypeUnknown : Cls.GeomType; }
        }

        public object ScaleX
        {
            get { return Cls == null ? null : Cls.ScaleX; }
            set
            {
                if (Cls != null)
                {
                    Cls.ScaleX = System.Convert.ToDouble(value);
                    Cls.Changed();
                }
            }
        }

        public object ScaleY
        {
            get { return Cls == null ? null : Cls.ScaleY; }
            set
            {
                if (Cls != null)
                {
                    Cls.ScaleY = System.Convert.ToDouble(value);
                    Cls.Changed();
                }
            }
        }

        /// <summary>
        /// 各区的面积写入第nFld个字段；realArea时地理坐标系下算椭球（球面）面积。不是区类或字段号无效返回false
        /// </summary>
        public bool AreaToField(bool realArea, int nFld)
        {
            if (Cls == null || GeomType != GeomType.Reg || nFld < 0 || nFld >= Cls.Fields.Count)
            {
                return false;
            }
            SRefData sref = realArea ? Db.SpatialRefMng.Get(Cls.SrId) : null;
            foreach (GdbRow row in Cls.Rows.Values)
            {
                row.Vals[nFld] = FieldValue.Convert(Cls.Fields.Items[nFld].FieldType, Measure.Area(row.Geom, sref));
            }
            Cls.Changed();
            return true;
        }

        /// <summary>
        /// 范围在每次读取时算出
        /// </summary>
        public void CalRange() { }

        /// <summary>
        /// 重算一条记录的mpArea、mpPerimeter（区）或mpLength（线）字段（有该字段时）
        /// </summary>
        public void CalcGeomFeature(long oId)
        {
            GdbRow row = Cls == null ? null : Cls.Row(oId);
            if (row == null)
            {
                return;
            }
            if (GeomType == GeomType.Reg)
            {
                SetMeasure(row, "mpArea", Measure.Area(row.Geom, null));
                SetMeasure(row, "mpPerimeter", Measure.Length(row.Geom, null));
            }
            else if (GeomType == GeomType.Lin)
            {
                SetMeasure(row, "mpLength", Measure.Length(row.Geom, null));
            }
        }

        private void SetMeasure(GdbRow row, string strFld, double dValue)
        {
            int nFld = Cls.Fields.IndexOf(strFld);
            if (nFld >= 0)
            {
                row.Vals[nFld] = FieldValue.Convert(Cls.Fields.Items[nFld].FieldType, dValue);
                Cls.Changed();
            }
        }

        /// <summary>
        /// 追加记录集的全部记录
        /// </summary>
        public void CopySet(RecordSet rdResultSet)
        {
            AddSet(rdResultSet);
        }

        /// <summary>
        /// 创建简单要素类，返回类ID，失败返回0
        /// </summary>
        public int Create(string strClsName, GeomType geomType, int fdsID = 0, int iSRSID = 0, Fields fields = null)
        {
            if (geomType != GeomType.Pnt && geomType != GeomType.Lin && geomType != GeomType.Reg && geomType != GeomType.Anno)
            {
                return 0;
            }
            return CreateCls(strClsName, fdsID, iSRSID, fields, geomType, AnnType.Unknown);
        }

        public GeometryType GetGeometryType(long oid)
        {
            IGeometry geom = GetGeometry(oid);
            return geom == null ? GeometryType.Unknown : geom.Type;
        }

        /// <summary>
        /// 各线的长度（区为周长）写入第nFld个字段；realArea时地理坐标系下算球面长度。点类或字段号无效返回false
        /// </summary>
        public bool LengthToField(bool realArea, int nFld)
        {
            if (Cls == null || (GeomType != GeomType.Lin && GeomType != GeomType.Reg) || nFld < 0 || nFld >= Cls.Fields.Count)
            {
                return false;
            }
            SRefData sref = realArea ? Db.SpatialRefMng.Get(Cls.SrId) : null;
            foreach (GdbRow row in Cls.Rows.Values)
            {
                row.Vals[nFld] = FieldValue.Convert(Cls.Fields.Items[nFld].FieldType, Measure.Length(row.Geom, sref));
            }
            Cls.Changed();
            return true;
        }

        /// <summary>
        /// 全部几何从本类的参照系变换到refTarget（相同时坐标不变），本类改用该参照系；本类没有参照系时返回false
        /// </summary>
        public bool ProjTrans(SRefData refTarget)
        {
            SRefData refSrc = Cls == null || refTarget == null ? null : Db.SpatialRefMng.Get(Cls.SrId);
            if (refSrc == null)
            {
                return false;
            }
            foreach (GdbRow row in Cls.Rows.Values.Where(item => item.Geom != null))
            {
                row.Geom = row.Geom.TransSRS(refSrc, refTarget);
            }
            Cls.SrId = Db.SpatialRefMng.AppendEx(refTarget);
            Cls.Changed();
            return true;
        }

        public static bool Remove(DataBase db, string strName)
        {
            return RemoveCls(db, XClsType.SFCls, db == null ? null : db.Store.Find(XClsType.SFCls, strName));
        }

        public static bool Remove(DataBase db, int nId)
        {
            return RemoveCls(db, XClsType.SFCls, db == null ? null : db.Store.Find(XClsType.SFCls, nId));
        }

        /// <summary>
        /// 把查询到的记录追加到另一个类；属性按字段名追加（opt的AppAttr为0时不追加属性）
        /// </summary>
        public bool SelectToCls(QueryDef def, IVectorCls vc_dst, SelectToClsOption opt)
        {
            return SelectTo(def, vc_dst, opt);
        }
    }

    /// <summary>
    /// 注记类：文本注记（TextAnno）及其参数
    /// </summary>
    public class AnnotationCls : VectorClsBase
    {
        public AnnotationCls(DataBase db) : base(db) { }

        public AnnotationCls() : base(null) { }

        internal override XClsType Kind
        {
            get { return XClsType.ACls; }
        }

        public object ScaleX
        {
            get { return Cls == null ? null : Cls.ScaleX; }
        }

        public object ScaleY
        {
            get { return Cls == null ? null : Cls.ScaleY; }
        }

        public int Create(string strClsName, AnnType type = AnnType.Unknown, int nDsId = 0, int iSrId = 0, Fields flds = null)
        {
            return CreateCls(strClsName, nDsId, iSrId, flds, GeomType.Anno, type);
        }

        public static bool Remove(DataBase db, int nId)
        {
            return RemoveCls(db, XClsType.ACls, db == null ? null : db.Store.Find(XClsType.ACls, nId));
        }

        public static bool Remove(DataBase db, string strName)
        {
            return RemoveCls(db, XClsType.ACls, db == null ? null : db.Store.Find(XClsType.ACls, strName));
        }

        /// <summary>
        /// 把查询到的记录追加到另一个类；属性按字段名追加（opt的AppAttr为0时不追加属性）
        /// </summary>
        public bool SelectToCls(QueryDef def, IVectorCls vc_dst, SelectToClsOption opt)
        {
            return SelectTo(def, vc_dst, opt);
        }
    }

    /// <summary>
    /// 对象类：只有属性的记录
    /// </summary>
    public class ObjectCls : VectorClsBase
    {
        public ObjectCls(DataBase db) : base(db) { }

        public ObjectCls() : base(null) { }

        internal override XClsType Kind
        {
            get { return XClsType.OCls; }
        }

        public int Create(string strClsName, int fdsID, int iSRSID, Fields flds = null)
        {
            return CreateCls(strClsName, fdsID, iSRSID, flds, GeomType.GeomTypeUnknown, AnnType.Unknown);
        }

        public static bool Remove(DataBase db, string strName)
        {
            return RemoveCls(db, XClsType.OCls, db == null ? null : db.Store.Find(XClsType.OCls, strName));
        }

        public static bool Remove(DataBase db, int nId)
        {
            return RemoveCls(db, XClsType.OCls, db == null ? null : db.Store.Find(XClsType.OCls, nId));
        }

        public bool SelectToCls(QueryDef def, ObjectCls dst)
        {
            return SelectTo(def, dst);
        }
    }

    /// <summary>
    /// CAD类：任意几何的记录
    /// </summary>
    public class CADCls : VectorClsBase
    {
        internal CADCls(DataBase db) : base(db) { }

        internal override XClsType Kind
        {
            get { return XClsType.XCT_CADCls; }
        }

        public int Create(string szName, int fdsID, int iSRSID, Fields flds)
        {
            return CreateCls(szName, fdsID, iSRSID, flds, GeomType.GeomTypeUnknown, AnnType.Unknown);
        }

        public static void Remove(DataBase db, int nId)
        {
            RemoveCls(db, XClsType.XCT_CADCls, db == null ? null : db.Store.Find(XClsType.XCT_CADCls, nId));
        }
    }

    /// <summary>
    /// 几何的面积、长度：平面的；给了地理坐标系时在椭球长半轴为半径的球面上算
    /// </summary>
    internal static class Measure
    {
        internal static double Area(IGeometry geom, SRefData sref)
        {
            NetTopologySuite.Geometries.Geometry nts = NtsGeom.ToNts(geom);
            if (!IsGeographic(sref))
            {
                return nts.Area;
            }
            double dArea = 0;
            for (int i = 0; i < nts.NumGeometries; i++)
            {
                NetTopologySuite.Geometries.Polygon poly = nts.GetGeometryN(i) as NetTopologySuite.Geometries.Polygon;
                if (poly != null)
                {
                    dArea += RingArea(poly.ExteriorRing.Coordinates, sref.SemiMajor);
                    dArea -= poly.InteriorRings.Sum(ring => RingArea(ring.Coordinates, sref.SemiMajor));
                }
            }
            return dArea;
        }

        internal static double Length(IGeometry geom, SRefData sref)
        {
            NetTopologySuite.Geometries.Geometry nts = NtsGeom.ToNts(geom);
            if (!IsGeographic(sref))
            {
                return nts.Length;
            }
            if (nts is NetTopologySuite.Geometries.IPolygonal)
            {
                nts = nts.Boundary;
            }
            double dLen = 0;
            for (int i = 0; i < nts.NumGeometries; i++)
            {
                NetTopologySuite.Geometries.Coordinate[] coords = nts.GetGeometryN(i).Coordinates;
                for (int k = 1; k < coords.Length; k++)
                {
                    dLen += Arc(coords[k - 1], coords[k]) * sref.SemiMajor;
                }
            }
            return dLen;
        }

        private static bool IsGeographic(SRefData sref)
        {
            return sref != null && string.IsNullOrEmpty(sref.PCSName) && sref.SemiMajor > 0;
        }

        /// <summary>
        /// 球面多边形面积（经纬度，度）
        /// </summary>
        private static double RingArea(NetTopologySuite.Geometries.Coordinate[] coords, double dRadius)
        {
            double dSum = 0;
            for (int k = 1; k < coords.Length; k++)
            {
                dSum += Rad(coords[k].X - coords[k - 1].X) * (2 + Math.Sin(Rad(coords[k - 1].Y)) + Math.Sin(Rad(coords[k].Y)));
            }
            return Math.Abs(dSum * dRadius * dRadius / 2);
        }

        /// <summary>
        /// 两点间的球心角（haversine）
        /// </summary>
        private static double Arc(NetTopologySuite.Geometries.Coordinate c1, NetTopologySuite.Geometries.Coordinate c2)
        {
            double dLat = Rad(c2.Y - c1.Y);
            double dLon = Rad(c2.X - c1.X);
            double dH = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(Rad(c1.Y)) * Math.Cos(Rad(c2.Y)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * Math.Asin(Math.Min(1, Math.Sqrt(dH)));
        }

        private static double Rad(double dDeg)
        {
            return dDeg * Math.PI / 180;
        }
    }
}
