// Stand-in for the SDK: reprojection between two spatial references (the geometries' TransSRS and
// SFeatureCls.ProjTrans). ProjNET transforms coordinates between a geographic reference (degrees,
// on its ellipsoid) and Gauss-Kruger projections (transverse Mercator, scale 1, x east with the
// false easting); identical references leave the coordinates.
using System;
using System.Globalization;
using MapGIS.GeoObjects.Geometry;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace MapGIS.GeoObjects.SpatialRef
{
    /// <summary>
    /// 两个参照系间的坐标变换
    /// </summary>
    internal class SRefTrans
    {
        private readonly MathTransform m_trans;

        private SRefTrans(MathTransform trans)
        {
            m_trans = trans;
        }

        /// <summary>
        /// 从src到dst的变换；缺一个或两者相同时为null（坐标不变）
        /// </summary>
        internal static SRefTrans Of(SRefData src, SRefData dst)
        {
            if (src == null || dst == null || src.SameAs(dst))
            {
                return null;
            }
            CoordinateSystemFactory factory = new CoordinateSystemFactory();
            ICoordinateTransformation trans = new CoordinateTransformationFactory().CreateFromCoordinateSystems(
                factory.CreateFromWkt(Wkt(src)), factory.CreateFromWkt(Wkt(dst)));
            return new SRefTrans(trans.MathTransform);
        }

        internal Dot3D Trans(Dot3D dot)
        {
            double dX = dot.X;
            double dY = dot.Y;
            m_trans.Transform(ref dX, ref dY);
            return new Dot3D(dX, dY, dot.Z);
        }

        internal Dot Trans(Dot dot)
        {
            Dot3D dot3D = Trans(new Dot3D(dot.X, dot.Y, 0));
            return new Dot(dot3D.X, dot3D.Y);
        }

        internal Dots3D Trans(Dots3D dots)
        {
            Dots3D dotsNew = new Dots3D();
            dots.Items.ForEach(dot => dotsNew.Append(Trans(dot)));
            return dotsNew;
        }

        internal Dots Trans(Dots dots)
        {
            Dots dotsNew = new Dots();
            dots.Items.ForEach(dot => dotsNew.Append(Trans(dot)));
            return dotsNew;
        }

        /// <summary>
        /// 参照系的WKT：地理坐标系（度），有投影名时其上的横轴墨卡托（中央经线由DDDMMSS换成度）
        /// </summary>
        private static string Wkt(SRefData sref)
        {
            string strGcs = string.Format(CultureInfo.InvariantCulture,
                "GEOGCS[\"gcs\",DATUM[\"datum\",SPHEROID[\"spheroid\",{0:R},{1:R}],TOWGS84[0,0,0,0,0,0,0]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]",
                sref.SemiMajor, sref.InvFlattening);
            if (string.IsNullOrEmpty(sref.PCSName))
            {
                return strGcs;
            }
            double dLon = Math.Abs(sref.Lon);
            double dDeg = Math.Floor(dLon / 10000) + Math.Floor(dLon / 100 % 100) / 60 + dLon % 100 / 3600;
            return string.Format(CultureInfo.InvariantCulture,
                "PROJCS[\"pcs\",{0},PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",{1:R}],"
                + "PARAMETER[\"scale_factor\",1],PARAMETER[\"false_easting\",{2:R}],PARAMETER[\"false_northing\",0],UNIT[\"metre\",1]]",
                strGcs, Math.Sign(sref.Lon) * dDeg, sref.FalseEasting);
        }
    }
}
