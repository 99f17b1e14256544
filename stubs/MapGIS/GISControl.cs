// Stand-in for the SDK: namespace MapGIS.GISControl, the map control of the desktop host. It draws
// nothing; it keeps its active map, the logical range it shows (moved by jumps), the features
// given to flash or to focus, and whether it is flashing. Also the hot key value.
using System.Collections.Generic;
using System.Windows.Forms;
using MapGIS.GeoMap;
using MapGIS.GeoObjects.Geometry;

namespace MapGIS.GISControl
{
    public enum FocusDataType
    {
        Default,
    }

    public class HotKey
    {
        public HotKey(Keys key, int nModifiers1, int nModifiers2)
        {
            Key = key;
            Modifiers1 = nModifiers1;
            Modifiers2 = nModifiers2;
        }

        public Keys Key { get; private set; }
        public int Modifiers1 { get; private set; }
        public int Modifiers2 { get; private set; }
    }

    /// <summary>
    /// 地图控件
    /// </summary>
    public class MapControl
    {
        private readonly List<KeyValuePair<VectorLayer, long>> m_flashData = new List<KeyValuePair<VectorLayer, long>>();
        private readonly List<KeyValuePair<VectorLayer, long>> m_focusData = new List<KeyValuePair<VectorLayer, long>>();

        /// <summary>
        /// 设备（窗口）宽高800×600像素
        /// </summary>
        public MapControl()
        {
            Transformation = new Transformation(this, 800, 600);
        }

        public Map ActiveMap { get; set; }
        public bool IsDisposed { get; private set; }
        public Transformation Transformation { get; private set; }
        public bool IsFlashing { get; private set; }

        /// <summary>
        /// 闪烁的要素（副本）
        /// </summary>
        public List<KeyValuePair<VectorLayer, long>> FlashData
        {
            get { return new List<KeyValuePair<VectorLayer, long>>(m_flashData); }
        }

        /// <summary>
        /// 焦点要素（副本）
        /// </summary>
        public List<KeyValuePair<VectorLayer, long>> FocusData
        {
            get { return new List<KeyValuePair<VectorLayer, long>>(m_focusData); }
        }

        public void Dispose()
        {
            IsDisposed = true;
            IsFlashing = false;
        }

        public void ClearFlashData()
        {
            m_flashData.Clear();
        }

        public void ClearFocusData()
        {
            m_focusData.Clear();
        }

        public void EndFlash()
        {
            IsFlashing = false;
        }

        /// <summary>
        /// 显示范围移到以设备点为中心，大小不变
        /// </summary>
        public void JumpTo(Dot dpCenter)
        {
            Rect disp = Transformation.GetDispRect();
            Dot center = Transformation.DpToLp(dpCenter.X, dpCenter.Y);
            double dHalfW = (disp.XMax - disp.XMin) / 2, dHalfH = (disp.YMax - disp.YMin) / 2;
            Transformation.SetDispRect(new Rect(center.X - dHalfW, center.Y - dHalfH, center.X + dHalfW, center.Y + dHalfH));
        }

        /// <summary>
        /// 显示设备矩形所对应的逻辑范围
        /// </summary>
        public void JumpTo(Rect dpRect)
        {
            Dot min = Transformation.DpToLp(dpRect.XMin, dpRect.YMin);
            Dot max = Transformation.DpToLp(dpRect.XMax, dpRect.YMax);
            Transformation.SetDispRect(new Rect(min.X, min.Y, max.X, max.Y));
        }

        public void PushFocusData(VectorLayer vctLyr, long lOid, FocusDataType focusedDataType)
        {
            m_focusData.Add(new KeyValuePair<VectorLayer, long>(vctLyr, lOid));
        }

        /// <summary>
        /// 不绘制
        /// </summary>
        public void Refresh() { }

        /// <summary>
        /// 复位到活动地图的全图范围（范围为空时不变）
        /// </summary>
        public void Restore()
        {
            Rect range = ActiveMap == null ? null : ActiveMap.GetViewRange();
            if (range != null && range.XMax > range.XMin && range.YMax > range.YMin)
            {
                Transformation.SetDispRect(range);
            }
        }

        /// <summary>
        /// 加入一个闪烁要素并开始闪烁（间隔、次数只影响绘制）
        /// </summary>
        public void StartFlash(VectorLayer vl, long oid, int nInterval, int nTimes, int nWidth)
        {
            m_flashData.Add(new KeyValuePair<VectorLayer, long>(vl, oid));
            IsFlashing = true;
        }

        /// <summary>
        /// 闪烁已有的闪烁数据和焦点数据
        /// </summary>
        public void StartFlash()
        {
            IsFlashing = m_flashData.Count > 0 || m_focusData.Count > 0;
        }
    }
}
