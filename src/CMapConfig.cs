/*
 * Holds map data-source and display settings as public fields with defaults. These cover local
 * versus server data with server name and credentials, tile grid and tile path settings, and a 256
 * default density tile size. Switches keep pen widths and sizes fixed for points, lines, regions
 * and annotations, toggle drawing of feature end points and bounding rectangles, and set driver
 * quality.
 */
using System.Xml.Serialization;

namespace Bridador.BaseGisOper
{
    //地图配置参数类
    public class CMapConfig
    {
        public bool isLocalData = true;
        public string serverName = null;
        public string userName = null;
        public string password = null;
        public int tileGridType = 0;
        public long bigSquareSize = 8;
        public short tileType = 2;
        public string tilePath = "";
        //密度图默认瓦片尺寸
        public long defTileSize = 256;
        //符号化显示标记
        public bool symbleShow = false;
        //设置线宽是否固定不变
        public bool linPenWidFixed = true;
        //设置线尺寸是否固定不变
        public bool linSizeFixed = true;
        //设置点宽是否固定不变
        public bool pntPenWidFixed = true;
        //设置点尺寸是否固定不变
        public bool pntSizeFixed = true;
        //设置区宽是否固定不变
        public bool regPenWidFixed = true;
        //设置区尺寸是否固定不变
        public bool regSizeFixed = true;
        //设置注记尺寸是否固定不变
        public bool annSizeFixed = true;
        //绘制所有要素的特征端点文件
        public bool showCoordPnt = false;
        //绘制要素的外接矩形文件
        public bool showElemRect = false;
        //设置驱动质量，默认为1
        public int driverQuality = 1;
    }
}
