/*
 * Checks the plane geometry helpers of BaseGeometryOper and BaseClip on small coordinates whose
 * answers can be worked out by hand. It covers distances, segment intersection, perpendicular
 * feet, angles, side offsets, bounding rectangles and conversion between 2D and 3D dots. Line
 * builds a Dots from alternating x and y values.
 */
using System;
using Bridador.BaseGisOper;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Values are taken in pairs as x then y; an odd count throws IndexOutOfRangeException on
        /// the last xy[i + 1].
        /// </summary>
        static Dots Line(params double[] xy)
        {
            Dots dots = new Dots();
            for (int i = 0; i < xy.Length; i += 2)
            {
                dots.Append(xy[i], xy[i + 1]);
            }
            return dots;
        }

        [Fact]
        public void DistancesToPointsSegmentsAndLines()
        {
            // A 3-4-5 triangle: the distance from (0, 0) to (3, 4) is 5.
            Assert.Equal(5, BaseGeometryOper.DistanceOf2Pnt(new Dot(0, 0), new Dot(3, 4)), 9);
            // The foot of (1, 1) on the segment from (0, 0) to (2, 0) is (1, 0), one unit away.
            Assert.Equal(1, BaseGeometryOper.DistancePnt2Segment(new Dot(1, 1), new Dot(0, 0), new Dot(2, 0)), 9);
            // the foot falls past the end, so the nearer end counts
            Assert.Equal(Math.Sqrt(2), BaseGeometryOper.DistancePnt2Segment(new Dot(3, 1), new Dot(0, 0), new Dot(2, 0)), 9);
            // The nearest part of the polyline is its second segment at x = 2, half a unit from x
            // = 2.5.
            Assert.Equal(0.5, BaseGeometryOper.DistancePnt2Lin(new Dot(2.5, 1), Line(0, 0, 2, 0, 2, 2)), 9);
            // A line of a single dot has no segment, and the result is -1.
            Assert.Equal(-1, BaseGeometryOper.DistancePnt2Lin(new Dot(0, 0), Line(1, 1)));
            // a point midway along the line from the first dot to the second lies on it
            short lMid = 0;
            Assert.True(BaseGeometryOper.IsDotAtLin0(new Dot(0, 0), new Dot(10, 0), new Dot(5, 0), ref lMid, 0.001));
        }

        [Fact]
        public void SegmentIntersectionAndPerpendicularFoot()
        {
            Dot dotInter = null;
            Assert.Equal(1, BaseGeometryOper.GetIntDotOf2Segment(new Dot(0, 0), new Dot(2, 2), new Dot(0, 2), new Dot(2, 0), 0.0001, ref dotInter));
            Assert.Equal(1, dotInter.X, 9);
            Assert.Equal(1, dotInter.Y, 9);
            // the lines meet outside the second segment
            Assert.Equal(0, BaseGeometryOper.GetIntDotOf2Segment(new Dot(0, 0), new Dot(2, 2), new Dot(3, 0), new Dot(4, -1), 0.0001, ref dotInter));
            // Both segments lie on y = x; such parallel segments give -1.
            Assert.Equal(-1, BaseGeometryOper.GetIntDotOf2Segment(new Dot(0, 0), new Dot(1, 1), new Dot(3, 3), new Dot(4, 4), 0.0001, ref dotInter));
            // a vertical segment
            Assert.Equal(1, BaseGeometryOper.GetIntDotOf2Segment(new Dot(1, -1), new Dot(1, 1), new Dot(0, 0), new Dot(2, 0), 0.0001, ref dotInter));
            Assert.Equal(1, dotInter.X, 9);

            Dot foot = null;
            // Dropping (0, 4) onto the line through (0, 0) and (4, 4) projects it at t = 16 / 32 =
            // 0.5 of the way, which is (2, 2).
            Assert.Equal(1, BaseGeometryOper.GetAVectDot(new Dot(0, 0), new Dot(4, 4), new Dot(0, 4), ref foot));
            Assert.Equal(2, foot.X, 9);
            Assert.Equal(2, foot.Y, 9);
        }

        [Fact]
        public void AnglesAndOffsets()
        {
            // The angle is signed: turning counterclockwise from the first vector to the second
            // gives +π/2, and the reverse gives -π/2.
            Assert.Equal(Math.PI / 2, BaseGeometryOper.CalAngleOf2Vec(new Dot(1, 0), new Dot(0, 1)), 9);
            Assert.Equal(-Math.PI / 2, BaseGeometryOper.CalAngleOf2Vec(new Dot(0, 1), new Dot(1, 0)), 9);

            Dot left = null, right = null;
            // For a segment heading along +x, the left dot is offset 0.5 towards +y and the right
            // dot 0.5 towards -y, here at x = 1.
            Assert.Equal(1, BaseGeometryOper.CalculLinSegLRSkewingDot(new Dot(0, 0), new Dot(2, 0), ref left, ref right, 0.5, 0));
            Assert.Equal(1, left.X, 9);
            Assert.Equal(0.5, left.Y, 9);
            Assert.Equal(-0.5, right.Y, 9);
        }

        [Fact]
        public void RectHelpers()
        {
            // The rectangle spans the smallest and largest x and y over the three dots. An empty
            // Dots gives null.
            Rect rc = BaseGeometryOper.CalDotsRect(Line(3, 1, -1, 4, 2, -2));
            Assert.Equal(new[] { -1.0, -2, 3, 4 }, new[] { rc.XMin, rc.YMin, rc.XMax, rc.YMax });
            Assert.Null(BaseGeometryOper.CalDotsRect(new Dots()));
            // Each side moves out by 1 in x and 2 in y: -1 - 1 = -2, 3 + 1 = 4, -2 - 2 = -4 and 4
            // + 2 = 6.
            Rect wide = BaseGeometryOper.ExtentRect(rc, 1, 2);
            Assert.Equal(new[] { -2.0, -4, 4, 6 }, new[] { wide.XMin, wide.YMin, wide.XMax, wide.YMax });
            // The lower-left corner counts as inside with zero tolerance, while (3, 0) on the
            // right edge x = 3 does not.
            Assert.True(BaseGeometryOper.IsDotInRect(new Dot(-1, -2), rc, 0));
            Assert.False(BaseGeometryOper.IsDotInRect(new Dot(3, 0), rc, 0));

            // These Rect values are corner coordinates. The first rectangle is tested for lying
            // within the second, and 0..11 does not fit within 0..10.
            Assert.True(BaseClip.IsRectInRect(new Rect(0, 0, 10, 10), new Rect(-0.00005, 0, 10, 10)));
            Assert.False(BaseClip.IsRectInRect(new Rect(0, 0, 11, 10), new Rect(0, 0, 10, 10)));
            // The result is the first rectangle's area over the second's: 10 × 20 / (40 × 50) =
            // 0.1.
            Assert.Equal(0.1, BaseClip.dRectCmpRect(new Rect(0, 0, 10, 20), new Rect(0, 0, 40, 50)), 9);
        }

        [Fact]
        public void TwoAndThreeDimensionsConvert()
        {
            Dots3D dots3d = null;
            // GetItem is 0-based, so item 1 is (3, 4), and its added Z is 0.
            Assert.True(BaseGeometryOper.Convert2DTo3D(Line(1, 2, 3, 4), ref dots3d));
            Assert.Equal(2, dots3d.Count);
            Assert.Equal(3, dots3d.GetItem(1).X);
            Assert.Equal(0, dots3d.GetItem(1).Z);

            Dots dots = null;
            Assert.True(BaseGeometryOper.Convert3DTo2D(dots3d, ref dots));
            Assert.Equal(4, dots.GetItem(1).Y);
            // A line counts as closed when its last dot equals its first.
            Assert.True(BaseGeometryOper.IsLinClose(new GeoVarLine(Line(0, 0, 1, 0, 0, 0))));
            Assert.False(BaseGeometryOper.IsLinClose(new GeoVarLine(Line(0, 0, 1, 0))));
        }
    }
}
