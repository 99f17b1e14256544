/*
 * Checks two things through the batch setters in BaseToolOper and BaseGisFun. One is setting a
 * single field value on every record, or on the filtered records, of feature, annotation and
 * object classes. The other is the ellipsoidal area of the regions stored in a class. Each test
 * builds a fresh geodatabase with GdbData and adds records whose OIDs run from 1 in the order they
 * are added. It then calls the operation and reads the values or areas back by OID.
 */
using System.Linq;
using Bridador.BaseGisOper;
using Bridador.BaseOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// One value set across a class, and the ellipsoidal area of a class's region, by the native
    /// replacement.
    /// </summary>
    public class NativeClsAttTests
    {
        /// <summary>
        /// Reads the field for OIDs 1, 2 and 3 in that order, so each class passed in must hold
        /// exactly those records. The cast to VectorClsBase lets feature, annotation and object
        /// classes share one read path. The result is compared as object[], so the stored type must
        /// match, for example int 7 and not "7".
        /// </summary>
        static object[] Values(IVectorCls vcls, string strFld)
        {
            return new[] { 1L, 2L, 3L }.Select(id => ((VectorClsBase)vcls).GetAtt(id).get_FldVal(strFld)).ToArray();
        }

        [Fact]
        public void OneValueIsSetAcrossFeatureAnnotationAndObjectClasses()
        {
            string strUrl = GdbData.NewGdb();
            // The three classes carry the same two fields, so the loop below can run identical
            // checks on each of them.
            IVectorCls sfcls = GdbData.NewCls(strUrl + "/sfcls/regs", GeomType.Region, "DLBM", FieldType.String, "NO", FieldType.Int);
            IVectorCls acls = GdbData.NewCls(strUrl + "/acls/anns", GeomType.Anno, "DLBM", FieldType.String, "NO", FieldType.Int);
            IVectorCls ocls = GdbData.NewCls(strUrl + "/ocls/objs", GeomType.GeomTypeUnknown, "DLBM", FieldType.String, "NO", FieldType.Int);
            for (int i = 1; i <= 3; i++)
            {
                GdbData.Add(sfcls, GdbData.Rect(i, 0, 1, 1), "NO", i);
                GdbData.Add(acls, GdbData.Text("t", i, 0), "NO", i);
                // The object class has no geometry, so its records are added with a null shape.
                GdbData.Add(ocls, null, "NO", i);
            }
            foreach (IVectorCls vcls in new[] { sfcls, acls, ocls })
            {
                Assert.True(BaseToolOper.bridadorVecClsAttSetBatEx(vcls, "DLBM", "011"));
                Assert.Equal(new object[] { "011", "011", "011" }, Values(vcls, "DLBM"));
                // The value is passed as text but NO is an Int field, so it must be converted: "7"
                // reads back as int 7.
                Assert.True(BaseToolOper.bridadorVecClsAttSetBat(vcls, "NO", "7"));
                Assert.Equal(new object[] { 7, 7, 7 }, Values(vcls, "NO"));
                // with a filter only the records it selects
                Assert.True(BaseToolOper.AttSetBat(vcls, "DLBM", "021", "OID >= 2"));
                // Record 1 keeps its earlier "011" because the filter only selects OIDs 2 and 3.
                Assert.Equal(new object[] { "011", "021", "021" }, Values(vcls, "DLBM"));
                // a field the class lacks; the server route is for server connections only
                Assert.False(BaseToolOper.bridadorVecClsAttSetBat(vcls, "NOSUCH", "1"));
                Assert.False(BaseToolOper.AttSetBat(vcls, "NOSUCH", "1"));
                Assert.False(BaseToolOper.bridadorVecClsAttSetBatNet(vcls, "DLBM", "1"));
            }
            Assert.True(BaseToolOper.bridadorSfclsAttSetBat((SFeatureCls)sfcls, "DLBM", "031"));
            Assert.True(BaseToolOper.bridadorAnnClsAttSetBat((AnnotationCls)acls, "DLBM", "031"));
            Assert.True(BaseToolOper.bridadorObjClsAttSetBat((ObjectCls)ocls, "DLBM", "031"));
            Assert.Equal(new object[] { "031", "031", "031" }, Values(ocls, "DLBM"));
            // an empty class has nothing to set
            IVectorCls empty = GdbData.NewCls(strUrl + "/sfcls/empty", GeomType.Region, "DLBM", FieldType.String);
            // The field exists here, so the false result comes only from the class having no
            // records.
            Assert.False(BaseToolOper.bridadorVecClsAttSetBatEx(empty, "DLBM", "011"));
        }

        [Fact]
        public void EllipsoidAreaOfRegionInClassOnBothEllipsoids()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls regs = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/regs", GeomType.Region, "NAME", FieldType.String);
            // a 1 km square 100 km west of the central meridian 117 (zone 39), and the same with
            // its southern half as a hole
            GeoPolygon square = GdbData.Rect(39399500, 3000000, 1000, 1000);
            GdbData.Add(regs, square);
            // The second record is the same square with its southern half cut out as a hole, so
            // its area is half of the first: 999753.253 / 2.
            GdbData.Add(regs, new GeoPolygon(new[] { square.Dots[0], GdbData.Rect(39399500, 3000000, 1000, 500).Dots[0] }));
            foreach (string strSRef in new[] { "西安80_3度带_39", "中国2000_3度带_39" })
            {
                // Only the spatial reference changes while the coordinates stay the same, and both
                // references are expected to give the same area to within 0.01.
                regs.SrID = regs.GDataBase.SpatialRefMng.GetID(strSRef);
                // The second argument is the OID. The area is about 247 m² below 1,000,000 because
                // 100 km off the meridian the scale factor k is about 1.000123, and the area
                // scales by 1 / k² ≈ 0.999754.
                Assert.Equal(999753.253, BaseGisFun.bridadorAreaCalcEllipseArea(regs, 1), 0.01);
                Assert.Equal(999753.253 / 2, BaseGisFun.bridadorAreaCalcEllipseArea(regs, 2), 0.01);
            }
            Assert.Equal(999753.253, BaseToolOper.bridadorAreaCalcRealArea(square, 117, EllipseType.West80Ellipse), 0.01);
            // This overload takes a polygon and returns 0 for the 2000 ellipsoid, whereas the
            // class overload above computes it.
            Assert.Equal(0, BaseToolOper.bridadorAreaCalcRealArea(square, 117, EllipseType.Chinese2000Ellipse));
            // other references, and records that are not there, give 0
            regs.SrID = regs.GDataBase.SpatialRefMng.GetID("WGS84");
            Assert.Equal(0, BaseGisFun.bridadorAreaCalcEllipseArea(regs, 1));
            regs.SrID = regs.GDataBase.SpatialRefMng.GetID("西安80_3度带_39");
            Assert.Equal(0, BaseGisFun.bridadorAreaCalcEllipseArea(regs, 3));
            // OID 0 is no record, just as OID 3 is not.
            Assert.Equal(0, BaseGisFun.bridadorAreaCalcEllipseArea(regs, 0));
        }
    }
}
