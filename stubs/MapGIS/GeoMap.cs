// Stand-in for the SDK: namespace MapGIS.GeoMap, the map model. A document holds maps, a map
// holds a tree of layers and groups; a layer connects to its data class by URL through the
// geodatabase's own Open calls. The document is saved to and opened from an XML file of this
// stand-in's own. Also the selection set and the map control's transformation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using MapGIS.GISControl;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.SpatialRef;

namespace MapGIS.GeoMap
{
    /// <summary>
    /// 图层状态
    /// </summary>
    public enum LayerState
    {
        Invisible = 0,
        Visible = 1,
        Editable = 2,
        Active = 3,
        Selectable = 4,
    }

    /// <summary>
    /// 图层种类（由图层的类决定）
    /// </summary>
    public enum LayerType
    {
        Group,
        Vector,
        Raster,
        RasterCatalog,
        Object,
    }

    public enum VectorLayerType
    {
        Feature,
        REG,
        TXT,
    }

    public enum SelectLayerControl
    {
        All,
        Editable,
        NoLocked,
    }

    /// <summary>
    /// 图层：名称、状态、比例尺范围、属性和按URL连接的数据
    /// </summary>
    public abstract class MapLayer
    {
        private string m_strURL = "";
        private IBasCls m_data;
        private SRefData m_sref;
        private double m_dMinScale;
        private readonly Dictionary<string, object> m_props = new Dictionary<string, object>();

        protected MapLayer()
        {
            Name = "";
            State = LayerState.Visible;
        }

        public string Name { get; set; }
        public LayerState State { get; set; }
        public double MaxScale { get; set; }
        public abstract LayerType Type { get; }

        /// <summary>
        /// 数据的URL；改URL即断开原来的数据
        /// </summary>
        public string URL
        {
            get { return m_strURL; }
            set
            {
                m_strURL = value ?? "";
                m_data = null;
            }
        }

        public XClsType ClsType
        {
            get { return m_data == null ? XClsType.XCLS_UNKNOWN : m_data.ClsType; }
        }

        public GeomType GeometryType
        {
            get
            {
                if (m_data is SFeatureCls)
                {
                    return (m_data as SFeatureCls).GeomType;
                }
                if (m_data is AnnotationCls)
                {
                    return GeomType.Anno;
                }
                return GeomType.GeomTypeUnknown;
            }
        }

        /// <summary>
        /// 按URL的种类打开数据类，成功返回true
        /// </summary>
        public bool ConnectData()
        {
            m_data = OpenData(m_strURL);
            return m_data != null;
        }

        public IBasCls GetData()
        {
            return m_data;
        }

        public object GetProperty(string strName)
        {
            object value;
            m_props.TryGetValue(strName, out value);
            return value;
        }

        public void SetProperty(string strName, object value)
        {
            m_props[strName] = value;
        }

        public void GetScaleRange(ref double dMinScale, ref double dMaxScale)
        {
            dMinScale = m_dMinScale;
            dMaxScale = MaxScale;
        }

        public void SetScaleRange(double dMinScale, double dMaxScale)
        {
            m_dMinScale = dMinScale;
            MaxScale = dMaxScale;
        }

        /// <summary>
        /// 图层的参照系：设置过的优先，否则取数据的参照系
        /// </summary>
        public SRefData GetSrefInfo()
        {
            if (m_sref != null)
            {
                return m_sref;
            }
            IVectorCls vcls = m_data as IVectorCls;
            if (vcls != null && vcls.GDataBase != null)
            {
                return vcls.GDataBase.SpatialRefMng.Get(vcls.SrID);
            }
            RasterDataSet rds = m_data as RasterDataSet;
            return rds == null ? null : rds.GetProj();
        }

        public void SetSrefInfo(SRefData sref)
        {
            m_sref = sref;
        }

        /// <summary>
        /// 数据的范围；无数据时为null
        /// </summary>
        internal Rect GetDataRange()
        {
            if (m_data is IVectorCls)
            {
                return (m_data as IVectorCls).Range;
            }
            if (m_data is RasterDataSet)
            {
                return (m_data as RasterDataSet).Range;
            }
            return null;
        }

        private static IBasCls OpenData(string strURL)
        {
            if (string.IsNullOrEmpty(strURL))
            {
                return null;
            }
            string strLow = strURL.ToLower();
            if (strLow.Contains("/sfcls/"))
            {
                SFeatureCls sfcls = new SFeatureCls();
                return sfcls.Open(strURL) ? sfcls : null;
            }
            if (strLow.Contains("/acls/"))
            {
                AnnotationCls acls = new AnnotationCls();
                return acls.Open(strURL) ? acls : null;
            }
            if (strLow.Contains("/ocls/"))
            {
                ObjectCls ocls = new ObjectCls();
                return ocls.Open(strURL) ? ocls : null;
            }
            if (strLow.Contains("/rcat/"))
            {
                RasterCatalog rcat = new RasterCatalog();
                return rcat.OpenByURL(strURL) ? rcat : null;
            }
            RasterDataSet rds = new RasterDataSet((DataBase)null);
            return rds.Open(strURL, RasAccessType.AccessReadWrite) ? rds : null;
        }
    }

    /// <summary>
    /// 组图层：可追加、移除的子图层
    /// </summary>
    public class GroupLayer : MapLayer
    {
        private readonly List<MapLayer> m_layers = new List<MapLayer>();

        public GroupLayer() { }

        public override LayerType Type
        {
            get { return LayerType.Group; }
        }

        public int Count
        {
            get { return m_layers.Count; }
        }

        public MapLayer this[int i]
        {
            get { return m_layers[i]; }
        }

        /// <summary>
        /// 追加图层，返回追加后的图层数（即从1起的位置），null返回-1
        /// </summary>
        public int Append(MapLayer layer)
        {
            return AppendTo(m_layers, layer);
        }

        public void Remove(MapLayer layer)
        {
            m_layers.Remove(layer);
        }

        internal List<MapLayer> Layers
        {
            get { return m_layers; }
        }

        internal static int AppendTo(List<MapLayer> layers, MapLayer layer)
        {
            if (layer == null)
            {
                return -1;
            }
            layers.Add(layer);
            return layers.Count;
        }
    }

    public class VectorLayer : MapLayer
    {
        private QueryDef m_dispCondition;

        public VectorLayer(VectorLayerType vectorType)
        {
            VectorType = vectorType;
        }

        internal VectorLayerType VectorType { get; private set; }

        public override LayerType Type
        {
            get { return LayerType.Vector; }
        }

        public object BorderLinInfo { get; set; }
        public object FillReg { get; set; }
        public object FollowZoom { get; set; }
        public object ShowRegBorder { get; set; }
        public SystemLibrary SysLibrary { get; set; }

        public QueryDef GetDispCondition()
        {
            return m_dispCondition;
        }

        public void SetDispCondition(QueryDef dispCondition)
        {
            m_dispCondition = dispCondition;
        }
    }

    public class RasterLayer : MapLayer
    {
        public RasterLayer() { }

        public override LayerType Type
        {
            get { return LayerType.Raster; }
        }
    }

    public class RasCatalogLayer : MapLayer
    {
        public RasCatalogLayer() { }

        public override LayerType Type
        {
            get { return LayerType.RasterCatalog; }
        }
    }

    public class ObjectLayer : MapLayer
    {
        public ObjectLayer() { }

        public override LayerType Type
        {
            get { return LayerType.Object; }
        }
    }

    /// <summary>
    /// 地图：图层树、参照系和动态投影
    /// </summary>
    public class Map
    {
        private readonly List<MapLayer> m_layers = new List<MapLayer>();
        private SRefData m_projTrans;

        public Map()
        {
            Name = "";
            Description = "";
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public SRefData SRSInfo { get; set; }

        public IntPtr Handle
        {
            get { return HandleTable.Of(this); }
        }

        public int LayerCount
        {
            get { return m_layers.Count; }
        }

        public bool IsProjTrans
        {
            get { return m_projTrans != null; }
        }

        /// <summary>
        /// 追加图层，返回追加后的图层数（即从1起的位置），null返回-1
        /// </summary>
        public int Append(MapLayer layer)
        {
            return GroupLayer.AppendTo(m_layers, layer);
        }

        public void Remove(MapLayer layer)
        {
            m_layers.Remove(layer);
        }

        public MapLayer get_Layer(int i)
        {
            return m_layers[i];
        }

        /// <summary>
        /// 设置动态投影的目标参照系；null取消动态投影
        /// </summary>
        public void SetProjTrans(SRefData target)
        {
            m_projTrans = target;
        }

        public SRefData GetProjTrans()
        {
            return m_projTrans;
        }

        /// <summary>
        /// 全图范围：各图层数据范围的并；没有数据时为空矩形
        /// </summary>
        public Rect GetViewRange()
        {
            Rect rect = null;
            AddRange(m_layers, ref rect);
            return rect ?? new Rect();
        }

        internal List<MapLayer> Layers
        {
            get { return m_layers; }
        }

        private static void AddRange(List<MapLayer> layers, ref Rect rect)
        {
            foreach (MapLayer layer in layers)
            {
                if (layer is GroupLayer)
                {
                    AddRange((layer as GroupLayer).Layers, ref rect);
                    continue;
                }
                Rect r = layer.GetDataRange();
                if (r == null)
                {
                    continue;
                }
                if (rect == null)
                {
                    rect = new Rect(r.XMin, r.YMin, r.XMax, r.YMax);
                    continue;
                }
                rect.XMin = Math.Min(rect.XMin, r.XMin);
                rect.YMin = Math.Min(rect.YMin, r.YMin);
                rect.XMax = Math.Max(rect.XMax, r.XMax);
                rect.YMax = Math.Max(rect.YMax, r.YMax);
            }
        }
    }

    /// <summary>
    /// 文档的地图集
    /// </summary>
    public class Maps
    {
        private readonly List<Map> m_maps = new List<Map>();

        internal Maps() { }

        public int Count
        {
            get { return m_maps.Count; }
        }

        public void Append(Map map)
        {
            m_maps.Add(map);
        }

        public void Clear()
        {
            m_maps.Clear();
        }

        /// <summary>
        /// 第i个地图；越界返回null
        /// </summary>
        public Map GetMap(int i)
        {
            return i < 0 || i >= m_maps.Count ? null : m_maps[i];
        }

        internal List<Map> Items
        {
            get { return m_maps; }
        }
    }

    /// <summary>
    /// 地图文档：打开、保存本替身自己的XML文档文件
    /// </summary>
    public class Document
    {
        private const string RootName = "MapDocument";
        private readonly Maps m_maps;
        private string m_strFilePath = "";

        public Document()
        {
            m_maps = new Maps();
        }

        /// <summary>
        /// 本替身关闭文档时不询问保存，没有要清的改动标记
        /// </summary>
        public void ClearDirty() { }

        public string GetFilePath()
        {
            return m_strFilePath;
        }

        public Maps GetMaps()
        {
            return m_maps;
        }

        /// <summary>
        /// 关闭文档：bSave为true且有文件路径时先保存，然后清空地图
        /// </summary>
        public void Close(bool bSave)
        {
            if (bSave && m_strFilePath != "")
            {
                SaveAs(m_strFilePath);
            }
            m_maps.Items.Clear();
            m_strFilePath = "";
        }

        /// <summary>
        /// 打开文档，连接各图层的数据；成功返回1，文件不存在或不是地图文档返回0
        /// </summary>
        public int Open(string strMapPath)
        {
            if (string.IsNullOrEmpty(strMapPath) || !File.Exists(strMapPath))
            {
                return 0;
            }
            XDocument xdoc;
            try
            {
                xdoc = XDocument.Load(strMapPath);
            }
            catch (XmlException)
            {
                return 0;
            }
            if (xdoc.Root == null || xdoc.Root.Name != RootName)
            {
                return 0;
            }
            m_maps.Items.Clear();
            foreach (XElement xmap in xdoc.Root.Elements("Map"))
            {
                Map map = new Map();
                map.Name = (string)xmap.Attribute("Name") ?? "";
                map.Description = (string)xmap.Attribute("Description") ?? "";
                ReadLayers(xmap, map.Layers);
                m_maps.Items.Add(map);
            }
            m_strFilePath = strMapPath;
            return 1;
        }

        /// <summary>
        /// 保存到文件并以之为文档路径
        /// </summary>
        public bool SaveAs(string strPath)
        {
            XElement root = new XElement(RootName);
            foreach (Map map in m_maps.Items)
            {
                XElement xmap = new XElement("Map", new XAttribute("Name", map.Name), new XAttribute("Description", map.Description));
                WriteLayers(xmap, map.Layers);
                root.Add(xmap);
            }
            new XDocument(root).Save(strPath);
            m_strFilePath = strPath;
            return true;
        }

        private static void WriteLayers(XElement parent, List<MapLayer> layers)
        {
            foreach (MapLayer layer in layers)
            {
                double dMin = 0, dMax = 0;
                layer.GetScaleRange(ref dMin, ref dMax);
                XElement xlayer = new XElement("Layer",
                    new XAttribute("Type", layer.Type),
                    new XAttribute("Name", layer.Name),
                    new XAttribute("State", layer.State),
                    new XAttribute("URL", layer.URL),
                    new XAttribute("MinScale", dMin.ToString("R", CultureInfo.InvariantCulture)),
                    new XAttribute("MaxScale", dMax.ToString("R", CultureInfo.InvariantCulture)));
                if (layer is VectorLayer)
                {
                    xlayer.Add(new XAttribute("VectorType", (layer as VectorLayer).VectorType));
                }
                if (layer is GroupLayer)
                {
                    WriteLayers(xlayer, (layer as GroupLayer).Layers);
                }
                parent.Add(xlayer);
            }
        }

        private static void ReadLayers(XElement parent, List<MapLayer> layers)
        {
            foreach (XElement xlayer in parent.Elements("Layer"))
            {
                MapLayer layer;
                switch ((LayerType)Enum.Parse(typeof(LayerType), (string)xlayer.Attribute("Type")))
                {
                    case LayerType.Group:
                        layer = new GroupLayer();
                        ReadLayers(xlayer, (layer as GroupLayer).Layers);
                        break;
                    case LayerType.Vector:
                        layer = new VectorLayer((VectorLayerType)Enum.Parse(typeof(VectorLayerType), (string)xlayer.Attribute("VectorType")));
                        break;
                    case LayerType.Raster:
                        layer = new RasterLayer();
                        break;
                    case LayerType.RasterCatalog:
                        layer = new RasCatalogLayer();
                        break;
                    default:
                        layer = new ObjectLayer();
                        break;
                }
                layer.Name = (string)xlayer.Attribute("Name");
                layer.State = (LayerState)Enum.Parse(typeof(LayerState), (string)xlayer.Attribute("State"));
                layer.SetScaleRange(double.Parse((string)xlayer.Attribute("MinScale"), CultureInfo.InvariantCulture),
                    double.Parse((string)xlayer.Attribute("MaxScale"), CultureInfo.InvariantCulture));
                layer.URL = (string)xlayer.Attribute("URL");
                if (layer.URL != "")
                {
                    layer.ConnectData();
                }
                layers.Add(layer);
            }
        }
    }

    /// <summary>
    /// 选择集：各矢量图层选中的要素ID
    /// </summary>
    public class SelectSet
    {
        private readonly Dictionary<VectorLayer, List<long>> m_sel = new Dictionary<VectorLayer, List<long>>();

        public void Append(VectorLayer vl, List<long> oidList)
        {
            List<long> oids;
            if (!m_sel.TryGetValue(vl, out oids))
            {
                oids = new List<long>();
                m_sel.Add(vl, oids);
            }
            foreach (long oid in oidList)
            {
                if (!oids.Contains(oid))
                {
                    oids.Add(oid);
                }
            }
        }

        /// <summary>
        /// 图层选中的ID（副本）；未选中时为空表
        /// </summary>
        public List<long> GetOids(VectorLayer vl)
        {
            List<long> oids;
            return m_sel.TryGetValue(vl, out oids) ? new List<long>(oids) : new List<long>();
        }
    }

    /// <summary>
    /// 地图控件的坐标变换：逻辑坐标的显示范围映射到设备的宽高（像素）
    /// </summary>
    public class Transformation
    {
        private readonly MapControl m_ctrl;
        private readonly int m_nDeviceWidth;
        private readonly int m_nDeviceHeight;
        private Rect m_dispRect;

        internal Transformation(MapControl ctrl, int nDeviceWidth, int nDeviceHeight)
        {
            m_ctrl = ctrl;
            m_nDeviceWidth = nDeviceWidth;
            m_nDeviceHeight = nDeviceHeight;
            m_dispRect = new Rect(0, 0, nDeviceWidth, nDeviceHeight);
        }

        /// <summary>
        /// 活动地图有动态投影时为true
        /// </summary>
        public bool IsProjTrans
        {
            get { return m_ctrl.ActiveMap != null && m_ctrl.ActiveMap.IsProjTrans; }
        }

        public SRefData GetTargetSRef()
        {
            return m_ctrl.ActiveMap == null ? null : m_ctrl.ActiveMap.GetProjTrans();
        }

        public void SetDispRect(Rect viewRange)
        {
            m_dispRect = new Rect(viewRange.XMin, viewRange.YMin, viewRange.XMax, viewRange.YMax);
        }

        /// <summary>
        /// 当前显示的逻辑范围（副本）
        /// </summary>
        public Rect GetDispRect()
        {
            return new Rect(m_dispRect.XMin, m_dispRect.YMin, m_dispRect.XMax, m_dispRect.YMax);
        }

        public void LpToDp(double dLpX, double dLpY, ref double dDpX, ref double dDpY)
        {
            dDpX = (dLpX - m_dispRect.XMin) * m_nDeviceWidth / (m_dispRect.XMax - m_dispRect.XMin);
            dDpY = (dLpY - m_dispRect.YMin) * m_nDeviceHeight / (m_dispRect.YMax - m_dispRect.YMin);
        }

        internal Dot DpToLp(double dDpX, double dDpY)
        {
            return new Dot(m_dispRect.XMin + dDpX * (m_dispRect.XMax - m_dispRect.XMin) / m_nDeviceWidth,
                m_dispRect.YMin + dDpY * (m_dispRect.YMax - m_dispRect.YMin) / m_nDeviceHeight);
        }
    }
}
