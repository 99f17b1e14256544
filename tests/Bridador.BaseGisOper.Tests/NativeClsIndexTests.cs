using System.Collections.Generic;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Which region holds a point, a line's left and right regions, and the grid indexes over a
    /// class (they take the class's largest OID from the native replacement).
    /// </summary>
    public class NativeClsIndexTests
    {
        // two squares side by side, (0,0)-(100,100) and (100,0)-(200,100), and a region of two
        // squares far off
        static SFeatureCls Regions(string strUrl)
        {
            SFeatureCls regs = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/regs", GeomType.Region, "NAME", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(0, 0, 100, 100), "NAME", "west");
            GdbData.Add(regs, GdbData.Rect(100, 0, 100, 100), "NAME", "east");
            GdbData.Add(regs, new GeoPolygons(new[] { GdbData.Rect(500, 500, 50, 50), GdbData.Rect(600, 500, 50, 50) }), "NAME", "far");
            return regs;
        }

        [Fact]
        public void G2_RegionHoldingPointAndLeftRightRegionsOfLine()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls regs = Regions(strUrl);
            Assert.Equal(1, BaseGeometryOper.DotSeekReg(new Dot(50, 50), regs));
            Assert.Equal(2, BaseGeometryOper.DotSeekReg(new Dot(150, 0), regs));
            Assert.Equal(3, BaseGeometryOper.DotSeekReg(new Dot(625, 525), regs));
            Assert.Equal(0, BaseGeometryOper.DotSeekReg(new Dot(300, 300), regs));
            Assert.Equal(-1, BaseGeometryOper.DotSeekReg(null, regs));

            // the shared edge, drawn northwards: west on its left, east on its right
            SFeatureCls lins = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/lins", GeomType.Line, "NAME", FieldType.String);
            GdbData.Add(lins, GdbData.Line(100, 0, 100, 100));
            GdbData.Add(lins, GdbData.Line(100, 0, 200, 0));
            long lLeft = -1, lRight = -1;
            Assert.Equal(1, BaseGeometryOper.GetLinLRReg(lins, 1, regs, ref lLeft, ref lRight, 0, 0.01));
            Assert.Equal(new[] { 1L, 2L }, new[] { lLeft, lRight });
            // eastwards along the east square's bottom edge: the square lies on its left only
            Assert.Equal(1, BaseGeometryOper.GetLinLRReg(lins, 2, regs, ref lLeft, ref lRight, 0, 0.01));
            Assert.Equal(new[] { 2L, 0L }, new[] { lLeft, lRight });
        }
    }
}
