/*
 * Checks the geometry routines that work on plain Dots and lists: point in region, line against
 * region, and ellipsoidal area in Gauss-Krueger coordinates. It also checks the log written while
 * loading libraries. A region is an array of rings, the outer ring first and then its holes.
 * IsDotInReg gives 1 inside, 2 on an edge, 3 on a vertex, 0 outside or in a hole, and -1 for
 * malformed input. The area routines take a central meridian and an ellipsoid and return 0 for
 * ellipsoids they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Bridador.BaseGisOper;
using Bridador.BaseOper;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    public class NativeTests
    {
        /// <summary>
        /// Builds a ring from flat x,y pairs. The hole in SquareWithHole is not closed while the
        /// outer ring is, and both forms are accepted.
        /// </summary>
        static Dots Ring(params double[] xy)
        {
            Dots dots = new Dots();
            for (int i = 0; i < xy.Length; i += 2)
            {
                dots.Append(xy[i], xy[i + 1]);
            }
            return dots;
        }

        // a 10 x 10 square with a 2 x 2 hole in its middle
        static Dots[] SquareWithHole()
        {
            return new[] { Ring(0, 0, 10, 0, 10, 10, 0, 10, 0, 0), Ring(4, 4, 6, 4, 6, 6, 4, 6) };
        }

        [Fact]
        public void PointInRegionWithHole()
        {
            Dots[] reg = SquareWithHole();
            // Both flag values must give the same answers for every point below.
            foreach (short flg in new short[] { 0, 1 })
            {
                Assert.Equal(1, BaseGeometryOper.IsDotInReg(new Dot(2, 2), reg, flg));
                Assert.Equal(2, BaseGeometryOper.IsDotInReg(new Dot(5, 0), reg, flg));
                Assert.Equal(3, BaseGeometryOper.IsDotInReg(new Dot(10, 10), reg, flg));
                Assert.Equal(0, BaseGeometryOper.IsDotInReg(new Dot(12, 5), reg, flg));
                Assert.Equal(0, BaseGeometryOper.IsDotInReg(new Dot(5, 5), reg, flg));
                Assert.Equal(2, BaseGeometryOper.IsDotInReg(new Dot(4, 5), reg, flg));
                Assert.Equal(3, BaseGeometryOper.IsDotInReg(new Dot(6, 6), reg, flg));
                // rays along the hole's bottom edge and through the outer ring's vertices
                Assert.Equal(1, BaseGeometryOper.IsDotInReg(new Dot(2, 4), reg, flg));
                Assert.Equal(0, BaseGeometryOper.IsDotInReg(new Dot(-1, 10), reg, flg));
            }

            // The same rings converted to lists of Dot for the list overload.
            List<List<Dot>> lists = reg.Select(d => Enumerable.Range(0, d.Count).Select(d.GetItem).ToList()).ToList();
            Assert.Equal(1, BaseGeometryOper.IsDotInReg(new Dot(8, 5), lists, 0));
            Assert.Equal(0, BaseGeometryOper.IsDotInReg(new Dot(5.5, 5.5), lists, 0));
            // (0,3) lies on the outer ring's left edge.
            Assert.Equal(2, BaseGeometryOper.IsDotInReg(new Dot(0, 3), lists, 0));
        }

        [Fact]
        public void PointInRegionWithinTolerance()
        {
            Dots[] reg = SquareWithHole();
            // (5,0.05) is 0.05 from the bottom edge. That counts as on the edge with a tolerance
            // of 0.1 and as inside with 0.01.
            Assert.Equal(2, BaseGeometryOper.IsDotInReg0(new Dot(5, 0.05), reg, 0.1, 0));
            Assert.Equal(1, BaseGeometryOper.IsDotInReg0(new Dot(5, 0.05), reg, 0.01, 0));
            Assert.Equal(0, BaseGeometryOper.IsDotInReg0(new Dot(5, -0.05), reg, 0.01, 0));
            Assert.Equal(3, BaseGeometryOper.IsDotInReg0(new Dot(9.95, 9.95), reg, 0.1, 0));
            // (9.95,9.95) is 0.05 from both edges but about 0.071 from the corner. A tolerance of
            // 0.06 reaches the edges but not the vertex.
            Assert.Equal(2, BaseGeometryOper.IsDotInReg0(new Dot(9.95, 9.95), reg, 0.06, 0));
            // (4.5,5) lies in the hole, 0.5 from the hole's edge, which is beyond 0.1.
            Assert.Equal(0, BaseGeometryOper.IsDotInReg0(new Dot(4.5, 5), reg, 0.1, 1));
        }

        [Fact]
        public void PointInRegionRejectsBadRegions()
        {
            Assert.Equal(-1, BaseGeometryOper.IsDotInReg(new Dot(1, 1), new Dots[0], 0));
            Assert.Equal(-1, BaseGeometryOper.IsDotInReg(new Dot(1, 1), new[] { Ring(0, 0, 10, 0) }, 0));
            // A ring of a single point makes the whole region malformed, even though the first
            // ring is valid.
            Assert.Equal(-1, BaseGeometryOper.IsDotInReg0(new Dot(1, 1), new[] { Ring(0, 0, 10, 0, 10, 10), Ring(2, 2) }, 0.1, 0));
            Assert.Equal(-1, BaseGeometryOper.IsDotInReg(null, SquareWithHole(), 0));
        }

        [Fact]
        public void PointInLargeRegionSurvivesCollections()
        {
            // IsDotInReg passes handles of point copies only: the collections that making 50000
            // of them brings must not lose them
            Dots circle = new Dots();
            for (int i = 0; i < 50000; i++)
            {
                // 50000 points on a circle of radius 100 about the origin.
                circle.Append(100 * Math.Cos(i * 2 * Math.PI / 50000), 100 * Math.Sin(i * 2 * Math.PI / 50000));
            }
            Assert.Equal(1, BaseGeometryOper.IsDotInReg(new Dot(0, 0), new[] { circle }, 0));
            Assert.Equal(0, BaseGeometryOper.IsDotInReg(new Dot(100, 100), new[] { circle }, 0));
        }

        [Fact]
        public void LineAgainstRegion()
        {
            Dots reg = Ring(0, 0, 10, 0, 10, 10, 0, 10);
            Assert.Equal(1, BaseGeometryOper.IsLinTouchOrInterReg(Ring(5, 5, 20, 20), reg, 0.001));
            // The line only reaches the square at its corner (10,10), which still counts as
            // touching.
            Assert.Equal(1, BaseGeometryOper.IsLinTouchOrInterReg(Ring(10, 20, 10, 10), reg, 0.001));
            // The line runs parallel to the square's right edge, 10 away, so it neither touches
            // nor crosses.
            Assert.Equal(0, BaseGeometryOper.IsLinTouchOrInterReg(Ring(20, 0, 20, 10), reg, 0.001));
        }

        // A 1 km square in Gauss-Krueger metres; its area on the ellipsoid is the integral of 1 / k^2
        // for the projection's scale factor k (the expected values integrate k independently).
        static Dots KmSquare(double dEastingLeft, double dNorthing)
        {
            return Ring(dEastingLeft, dNorthing, dEastingLeft + 1000, dNorthing, dEastingLeft + 1000, dNorthing + 1000,
                dEastingLeft, dNorthing + 1000);
        }

        [Fact]
        public void EllipsoidAreaOfKnownSquare()
        {
            // on the central meridian (false easting 500 km) the scale is 1
            Dots onMeridian = KmSquare(499500, 3000000);
            // The second argument is the number of points used. The square spans 499500 to 500500,
            // so k stays near 1 and the area is within 0.002 m² of 1,000,000.
            Assert.Equal(999999.998, BaseGisFun.bridadorAreaCalcEllipseArea(onMeridian, 4, 117, EllipseType.West80Ellipse), 0.01);
            // 100 km west of it, written with the zone number 39 in front
            Dots offMeridian = KmSquare(39399500, 3000000);
            // With the leading 39 removed, the easting is 399500, which is 100 km west of the
            // false easting of 500000.
            Assert.Equal(999753.253, BaseGisFun.bridadorAreaCalcEllipseArea(offMeridian, 4, 117, EllipseType.West80Ellipse), 0.01);
            // only the first len points count: a triangle with a 14 km long side, 300 km off the
            // meridian, where the straight plane edge is a curve on the ellipsoid
            Dots far = Ring(190000, 3000000, 200000, 3000000, 200000, 3010000, 190000, 3010000);
            // The triangle's plane area is 10 km x 10 km / 2 = 50,000,000 m². About 305 km off the
            // meridian, 1 / k² ≈ 0.9977, which brings it to about 49,886,630.
            Assert.Equal(49886629.77, BaseGisFun.bridadorAreaCalcEllipseArea(far, 3, 117, EllipseType.West80Ellipse), 0.05);
            // the Dots overload computes Xi'an 80 only
            Assert.Equal(0, BaseGisFun.bridadorAreaCalcEllipseArea(onMeridian, 4, 117, EllipseType.Chinese2000Ellipse));
            Assert.Equal(0, BaseGisFun.bridadorAreaCalcEllipseArea(onMeridian, 4, 117, EllipseType.OtherEllipse));
            Assert.Equal(0, BaseGisFun.bridadorAreaCalcEllipseArea(null, 4, 117, EllipseType.West80Ellipse));
        }

        [Fact]
        public void RealAreaSubtractsHoles()
        {
            Dots outer = Ring(499000, 3000000, 501000, 3000000, 501000, 3002000, 499000, 3002000);
            Dots hole = KmSquare(499500, 3000500);
            // A 2 km square centred on the meridian, about 4,000,000 m².
            Assert.Equal(3999999.967, BaseToolOper.bridadorAreaCalcRealArea(outer, 117, EllipseType.West80Ellipse), 0.01);
            // Subtracting the 1 km hole leaves about 3,000,000 m².
            Assert.Equal(2999999.969, BaseToolOper.bridadorAreaCalcRealArea(new[] { outer, hole }, 117, EllipseType.West80Ellipse), 0.01);
            Assert.Equal(0, BaseToolOper.bridadorAreaCalcRealArea(outer, 117, EllipseType.OtherEllipse));
        }

        [Fact]
        public void LoadingLibrariesIsLogged()
        {
            StringWriter log = new StringWriter();
            // The listener collects everything written to Trace during the loads.
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                BaseGisFun.LoadLandDlls();
                BaseGisFun.LoadDlls(new List<string> { "BridadorNative.dll", "BaseNoSuchDll.dll" });
            }
            finally
            {
                // The listener is removed in finally so later tests do not write into this log
                // even if a load throws.
                Trace.Listeners.Remove(listener);
            }
            // Splitting on '\n' and trimming also removes a '\r' from each line.
            string[] lines = log.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
            // each name is followed by its outcome: none of the maker's 32 libraries is there
            Assert.Equal(2 * 34, lines.Length);
            Assert.Contains("BaseDataTransDll", lines);
            Assert.All(Enumerable.Range(0, 32), i => Assert.Equal("加载失败!", lines[2 * i + 1]));
            // The two listed names come after the first 64 lines. Only BridadorNative.dll is
            // expected to load.
            Assert.Equal(new[] { "BridadorNative.dll", "加载成功!", "BaseNoSuchDll.dll", "加载失败!" }, lines.Skip(64));
        }
    }
}
