// Stand-in for the SDK: namespace MapGIS.GeoMap.EditUtility.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GISControl;
using MapGIS.GeoDataBase;
using MapGIS.GeoDataBase.Config;
using MapGIS.GeoDataBase.Convert;
using MapGIS.GeoDataBase.GeoRaster;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.SpatialRef;
using MapGIS.PluginEngine;
using MapGIS.RasAnalysis;

namespace MapGIS.GeoMap.EditUtility
{
    /// <summary>
    /// 编辑用的平面几何计算
    /// </summary>
    public static class GisMath
    {
        /// <summary>
        /// 从dot0指向dot1的方向角，弧度，取值[0, 2π)
        /// </summary>
        public static double Cal_2PIAngle(Dot dot0, Dot dot1)
        {
            double dAngle = Math.Atan2(dot1.Y - dot0.Y, dot1.X - dot0.X);
            return dAngle < 0 ? dAngle + 2 * Math.PI : dAngle;
        }

        /// <summary>
        /// 两点间距离
        /// </summary>
        public static double DistanceOf2Pnt(double dX1, double dY1, double dX2, double dY2)
        {
            double dx = dX2 - dX1;
            double dy = dY2 - dY1;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
