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
        public void RegionHoldingPointAndLeftRightRegionsOfLine()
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
        [Fact]
        public void PointIndexFindsNearestPointWithinRadius()
        {
            SFeatureCls pnts = (SFeatureCls)GdbData.NewCls(GdbData.NewGdb() + "/sfcls/pnts", GeomType.Point, "NAME", FieldType.String);
            GdbData.Add(pnts, GdbData.Point(130, 100));
            GdbData.Add(pnts, GdbData.Point(100, 103));
            GdbData.Add(pnts, GdbData.Point(100, 96));
            GdbData.Add(pnts, GdbData.Point(400, 400));
            GdbData.Add(pnts, GdbData.Point(304.5, 304.5));
            GdbData.Add(pnts, GdbData.Point(294.4, 300));
            PntIndex index = new PntIndex(pnts);
            double dX = 0, dY = 0;
            Assert.Equal(2, index.GetNearestDot(100, 100.5, ref dX, ref dY, 50));
            Assert.Equal(new[] { 100.0, 103.0 }, new[] { dX, dY });
            // the excluded point is passed over
            Assert.Equal(3, index.GetNearestDot(100, 100.5, ref dX, ref dY, 50, new List<long> { 2 }));
            Assert.Equal(new[] { 100.0, 96.0 }, new[] { dX, dY });
            // a lone point 30 away, within a radius of 40
            Assert.Equal(1, index.GetNearestDot(160, 100, ref dX, ref dY, 40));
            Assert.Equal(new[] { 130.0, 100.0 }, new[] { dX, dY });
            Assert.Equal(1, index.GetNearestDot(131, 101, ref dX, ref dY, 5));
            // none within the radius
            Assert.Equal(0, index.GetNearestDot(160, 100, ref dX, ref dY, 20));
            Assert.Equal(new long[] { 2, 3 }, index.RectAskToList(new Rect(90, 90, 110, 110), true));
            // a point in the first window's corner is farther than one just outside it
            Assert.Equal(6, index.GetNearestDot(300, 300, ref dX, ref dY, 50));
            // rectangles right and left of all points, level with some of them
            Assert.Empty(index.RectAskToList(new Rect(600, 390, 610, 410), false));
            Assert.Empty(index.RectAskToList(new Rect(50, 95, 60, 105), false));
            // a point deleted after the index was built is passed over as the window widens
            pnts.Delete(4);
            Assert.Equal(0, index.GetNearestDot(401, 401, ref dX, ref dY, 50));
        }

        [Fact]
        public void LineIndexFindsSameLineAndLinesSharingSegments()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls lins = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/lins", GeomType.Line, "NAME", FieldType.String);
            GdbData.Add(lins, GdbData.Line(0, 0, 100, 0, 100, 100));
            GdbData.Add(lins, GdbData.Line(50, 0, 150, 0));
            GdbData.Add(lins, GdbData.Line(0, 50, 100, 50));
            GdbData.Add(lins, GdbData.Line(300, 300, 400, 300));
            SFeatureCls other = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/other", GeomType.Line, "NAME", FieldType.String);
            GdbData.Add(other, GdbData.Line(100, 100, 100, 0, 0, 0));
            GdbData.Add(other, GdbData.Line(0, 0, 100, 0));
            LinIndex index = new LinIndex(lins);

            long lNum = 0;
            Dots dots = index.GetDots(1, ref lNum);
            Assert.Equal(3, lNum);
            Assert.Equal(100, dots.GetItem(2).Y);
            // the same line drawn the other way; a part of it is not the same line
            Assert.Equal(1, index.LinAskSameLin(other, 1));
            Assert.Equal(0, index.LinAskSameLin(other, 2));
            // lines sharing a stretch with the first: itself and the one along its first segment
            List<long> lstAsk = new List<long>();
            Assert.Equal(1, index.LinAskLinToList(lins, 1, ref lstAsk, 0, 0));
            Assert.Equal(new long[] { 1, 2 }, lstAsk);
            // crossing the rectangle, exactly or by bounding box
            Assert.Equal(new long[] { 3 }, index.RectAskToList(new Rect(10, 40, 20, 60), true));
            Assert.Equal(new long[] { 1, 3 }, index.RectAskToList(new Rect(10, 40, 20, 60), false));
        }

        [Fact]
        public void RegionIndexFindsRegionsOfPointAndLine()
        {
            string strUrl = GdbData.NewGdb();
            RegIndex index = new RegIndex(Regions(strUrl));
            Assert.Equal(1, index.SeekReg(new Dot(50, 50)));
            Assert.Equal(2, index.SeekReg(new Dot(150, 50)));
            Assert.Equal(3, index.SeekReg(new Dot(525, 525)));
            // in the second part of a two-part region
            Assert.Equal(3, index.SeekReg(new Dot(625, 525)));
            Assert.Equal(0, index.SeekReg(new Dot(300, 50)));
            Assert.Equal(new long[] { 2 }, index.SeekRegs(new Dot(150, 50)));
            Assert.Empty(index.SeekRegs(new Dot(300, 50)));
            Assert.Equal(1, index.IsDotInReg(new Dot(50, 50), 1, 1));
            Assert.Equal(0, index.IsDotInReg(new Dot(150, 50), 1, 1));

            long lLeft = -1, lRight = -1;
            Assert.Equal(1, index.GetLinLRReg(GdbData.Line(100, 0, 100, 100).Get2Dots(), ref lLeft, ref lRight, 0, 0.01));
            Assert.Equal(new[] { 1L, 2L }, new[] { lLeft, lRight });
            // regions a line touches or crosses
            Assert.Equal(new long[] { 1, 2 }, index.LinAskReg(GdbData.Line(50, 50, 150, 50).Get2Dots(), 0, 0.001));
            Assert.Equal(new long[] { 2 }, index.LinAskReg(GdbData.Line(200, 50, 300, 50).Get2Dots(), 0, 0.001));
            Assert.Null(index.LinAskReg(GdbData.Line(300, 50, 400, 50).Get2Dots(), 0, 0.001));
            // a line along a region's edge is one of its arcs
            Assert.True(index.IsLinIsArc(GdbData.Line(0, 0, 0, 100).Get2Dots(), 0.001));
            Assert.False(index.IsLinIsArc(GdbData.Line(10, 10, 10, 90).Get2Dots(), 0.001));
        }

        [Fact]
        public void RegionIndexOverOneRegion()
        {
            SFeatureCls regs = (SFeatureCls)GdbData.NewCls(GdbData.NewGdb() + "/sfcls/regs", GeomType.Region, "NAME", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(0, 0, 100, 100));
            RegIndex index = new RegIndex(regs);
            Assert.Equal(1, index.SeekReg(new Dot(50, 50)));
            Assert.Equal(new long[] { 1 }, index.SeekRegs(new Dot(50, 50)));
            Assert.Equal(0, index.SeekReg(new Dot(150, 50)));
        }

        [Fact]
        public void AnnotationIndexAsksByRectangle()
        {
            AnnotationCls anns = (AnnotationCls)GdbData.NewCls(GdbData.NewGdb() + "/acls/anns", GeomType.Anno, "NAME", FieldType.String);
            GdbData.Add(anns, GdbData.Text("a", 10, 10));
            GdbData.Add(anns, GdbData.Text("b", 200, 200));
            GdbData.Add(anns, GdbData.Text("c", 12, 11));
            AnnIndex index = new AnnIndex(anns);
            Assert.Equal(new long[] { 1, 3 }, index.RectAskToList(new Rect(0, 0, 20, 20), true));
            Assert.Empty(index.RectAskToList(new Rect(50, 50, 60, 60), true));
        }
    }
}
