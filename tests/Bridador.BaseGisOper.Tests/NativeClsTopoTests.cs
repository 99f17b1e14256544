/*
 * Checks topology operations on feature classes. These are finding a region's arcs and nodes,
 * joining lines, deleting redundant arcs, overlay, buffer, region union, building regions from
 * lines, auto-linking lines and breaking lines at region boundaries. Each test creates classes in
 * a fresh geodatabase through GdbData, so OIDs follow insertion order from 1. It runs one
 * operation and checks the surviving OIDs with bridadorGetOidsByExp and a null expression, along
 * with vertices, areas and attributes. JoinTwoLine and bridadorUnionReg delete their inputs and
 * append the result under a new OID. AutoLinkLines and bridadorLinBreakByRegForClip keep the first
 * line's OID for the result or its first piece.
 */
using System.Collections.Generic;
using System.Linq;
using Bridador.BaseGisOper;
using MapGIS.Analysis.SpatialAnalysis;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// A region's arcs and nodes, joining lines, redundant arcs, and the analyses on whole classes
    /// that the native replacement does.
    /// </summary>
    public class NativeClsTopoTests
    {
        /// <summary>
        /// Places the class under sfcls/ and casts it. nameTypes alternates field names and field
        /// types.
        /// </summary>
        static SFeatureCls NewCls(string strUrl, string strName, GeomType type, params object[] nameTypes)
        {
            return (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/" + strName, type, nameTypes);
        }

        static double[] Coords(SFeatureCls sfcls, long lOid)
        {
            // The cast to GeoVarLine means this helper only works on line classes. The vertices
            // are flattened to x,y pairs in drawing order, so a comparison also checks a line's
            // direction.
            Dots dots = ((GeoVarLine)sfcls.GetGeometry(lOid)).Get2Dots();
            return Enumerable.Range(0, dots.Count).SelectMany(i => new[] { dots.GetItem(i).X, dots.GetItem(i).Y }).ToArray();
        }

        static double Area(SFeatureCls sfcls, long lOid)
        {
            IGeometry geom = sfcls.GetGeometry(lOid);
            // Overlay and union results may be multi-part, so the area of every part is summed. A
            // single polygon gives its own area.
            return geom is GeoPolygons ? Enumerable.Range(0, ((GeoPolygons)geom).Count).Sum(i => ((GeoPolygons)geom)[i].CalArea()) : ((GeoPolygon)geom).CalArea();
        }

        // a square (0,0)-(100,100) with a hole (40,40)-(60,60); its arcs: the bottom edge, the
        // right edge, the top and left edges as one, and the hole; a node at each arc's start
        static void SquareWithArcs(string strUrl, out SFeatureCls regs, out SFeatureCls arcs, out SFeatureCls nods)
        {
            regs = NewCls(strUrl, "regs", GeomType.Region, "NAME", FieldType.String);
            arcs = NewCls(strUrl, "arcs", GeomType.Line, "NAME", FieldType.String);
            nods = NewCls(strUrl, "nods", GeomType.Point, "NAME", FieldType.String);
            GeoPolygon hole = GdbData.Rect(40, 40, 20, 20);
            // The outer square with the hole as its second ring, so the region has one hole.
            GdbData.Add(regs, new GeoPolygon(new[] { GdbData.Rect(0, 0, 100, 100).Dots[0], hole.Dots[0] }));
            GdbData.Add(arcs, GdbData.Line(0, 0, 100, 0));
            // The right edge is drawn from (100,100) down to (100,0), against the
            // counter-clockwise way round the square.
            GdbData.Add(arcs, GdbData.Line(100, 100, 100, 0));
            GdbData.Add(arcs, GdbData.Line(100, 100, 0, 100, 0, 0));
            GdbData.Add(arcs, GdbData.Line(40, 40, 60, 40, 60, 60, 40, 60, 40, 40));
            // Node OIDs 1 to 3 are the outer corners (0,0), (100,0) and (100,100), and node 4 is
            // the hole's corner (40,40). This lets the expected node lists below be read as arc
            // ends.
            GdbData.Add(nods, GdbData.Point(0, 0));
            GdbData.Add(nods, GdbData.Point(100, 0));
            GdbData.Add(nods, GdbData.Point(100, 100));
            GdbData.Add(nods, GdbData.Point(40, 40));
        }

        [Fact]
        public void ArcsAndNodesOfRegionInOrder()
        {
            SFeatureCls regs, arcs, nods;
            SquareWithArcs(GdbData.NewGdb(), out regs, out arcs, out nods);
            List<long> lstArcs = new List<long>();
            List<long> lstNods = new List<long>();
            // along the rings, with each arc's node ahead of it; the hole after a -1
            Assert.True(BaseGeometryOper.GetArcsAndNodsIDs(regs, 1, arcs, nods, ref lstArcs, ref lstNods, 1, 1));
            Assert.Equal(new long[] { 1, 2, 3, -1, 4 }, lstArcs);
            // Traced counter-clockwise, arc 1 ends at (100,0) (node 2), arc 2 at (100,100) (node
            // 3) and arc 3 back at (0,0) (node 1). The hole's closed arc starts and ends at node
            // 4.
            Assert.Equal(new long[] { 2, 3, 1, -1, 4 }, lstNods);
            // the nodes the arcs start from
            lstArcs.Clear();
            lstNods.Clear();
            Assert.True(BaseGeometryOper.GetArcsAndNodsIDs(regs, 1, arcs, nods, ref lstArcs, ref lstNods, 1, 0));
            Assert.Equal(new long[] { 1, 2, 3, -1, 4 }, lstArcs);
            // With the last flag 0, each node listed is the one the arc leaves: (0,0), (100,0) and
            // (100,100).
            Assert.Equal(new long[] { 1, 2, 3, -1, 4 }, lstNods);
            // the other way round
            lstArcs.Clear();
            lstNods.Clear();
            Assert.True(BaseGeometryOper.GetArcsAndNodsIDs(regs, 1, arcs, nods, ref lstArcs, ref lstNods, 0, 1));
            // Going clockwise from (0,0), the arcs come in the order 3, 2, 1 and end at (100,100),
            // (100,0) and (0,0). The node list therefore equals the arc list.
            Assert.Equal(new long[] { 3, 2, 1, -1, 4 }, lstArcs);
            Assert.Equal(new long[] { 3, 2, 1, -1, 4 }, lstNods);

            // Region 2 does not exist yet.
            Assert.False(BaseGeometryOper.GetArcsAndNodsIDs(regs, 2, arcs, nods, ref lstArcs, ref lstNods, 1, 1));
            // a region none of whose arcs is in the arc class
            GdbData.Add(regs, GdbData.Rect(200, 0, 10, 10));
            Assert.False(BaseGeometryOper.GetArcsAndNodsIDs(regs, 2, arcs, nods, ref lstArcs, ref lstNods, 1, 1));
        }

        [Fact]
        public void EveryEdgeOfEachPartOfARegionGivesItsArc()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls regs = NewCls(strUrl, "regs", GeomType.Region, "NAME", FieldType.String);
            SFeatureCls arcs = NewCls(strUrl, "arcs", GeomType.Line, "FROM_STATEID", FieldType.String);
            SFeatureCls nods = NewCls(strUrl, "nods", GeomType.Point, "FROM_STATEID", FieldType.String);
            GdbData.Add(regs, new GeoPolygons(new[] { GdbData.Rect(0, 0, 10, 10), GdbData.Rect(20, 0, 10, 10) }));
            foreach (double dX in new double[] { 0, 20 })
            {
                // The five corners run counter-clockwise and repeat the first, so each step of 2
                // in the loop gives one edge. Arcs 1 to 4 bound the first part and arcs 5 to 8
                // bound the second.
                double[] xy = { dX, 0, dX + 10, 0, dX + 10, 10, dX, 10, dX, 0 };
                for (int i = 0; i < 8; i += 2)
                {
                    GdbData.Add(arcs, GdbData.Line(xy[i], xy[i + 1], xy[i + 2], xy[i + 3]), "FROM_STATEID", "0");
                    GdbData.Add(nods, GdbData.Point(xy[i], xy[i + 1]), "FROM_STATEID", "0");
                }
            }
            List<long> lstArcs = new List<long>();
            List<long> lstNods = new List<long>();
            Assert.True(BaseGeometryOper.GetArcsAndNodsIDs(regs, 1, arcs, nods, ref lstArcs, ref lstNods, 1, 1));
            // The parts follow one another with no -1 between them, unlike the hole in the test
            // above.
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6, 7, 8 }, lstArcs);
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6, 7, 8 }, lstNods);
        }

        [Fact]
        public void JoinTwoLinesAndDeleteRedundantArcs()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls lins = NewCls(strUrl, "lins", GeomType.Line, "NAME", FieldType.String, "mpLength", FieldType.real8);
            GdbData.Add(lins, GdbData.Line(0, 0, 10, 0), "NAME", "a");
            GdbData.Add(lins, GdbData.Line(20, 0, 10, 0), "NAME", "b");
            GdbData.Add(lins, GdbData.Line(50, 50, 60, 50), "NAME", "c");
            // end meets end: the second line follows reversed, with the first line's attributes
            Assert.True(BaseGeometryOper.JoinTwoLine(lins, 1, 2, 0.001));
            Assert.Equal(new long[] { 3, 4 }, BaseClsOper.bridadorGetOidsByExp(lins, null));
            Assert.Equal(new double[] { 0, 0, 10, 0, 20, 0 }, Coords(lins, 4));
            Assert.Equal("a", lins.GetAtt(4).get_FldVal("NAME"));
            // mpLength holds the joined length: 10 + 10 = 20.
            Assert.Equal(20.0, lins.GetAtt(4).get_FldVal("mpLength"));
            Assert.False(BaseGeometryOper.JoinTwoLine(lins, 3, 4, 0.001));

            SFeatureCls regs, arcs, nods;
            SquareWithArcs(strUrl, out regs, out arcs, out nods);
            // Arc 5 lies inside the square and bounds nothing, so it is the one redundant arc
            // removed.
            GdbData.Add(arcs, GdbData.Line(10, 10, 20, 20));
            Assert.Equal(1, BaseGeometryOper.DelMoreArc(regs, arcs, 0.001));
            Assert.Equal(new long[] { 1, 2, 3, 4 }, BaseClsOper.bridadorGetOidsByExp(arcs, null));
        }
        [Fact]
        public void OverlayOfTwoRegionClasses()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls a = NewCls(strUrl, "a", GeomType.Region, "NAME", FieldType.String);
            SFeatureCls b = NewCls(strUrl, "b", GeomType.Region, "CODE", FieldType.String);
            GdbData.Add(a, GdbData.Rect(0, 0, 10, 10), "NAME", "a1");
            GdbData.Add(b, GdbData.Rect(5, 0, 10, 10), "CODE", "b1");
            // b2 lies apart from a, so it only appears in results that keep b's area outside a.
            GdbData.Add(b, GdbData.Rect(50, 50, 1, 1), "CODE", "b2");
            // codes 1 to 4: intersect, identity, union, xor
            int[] counts = new int[5];
            for (int nOp = 1; nOp <= 4; nOp++)
            {
                // The result class has both NAME and CODE, so attributes from both inputs can be
                // written.
                SFeatureCls res = NewCls(strUrl, "res" + nOp, GeomType.Region, "NAME", FieldType.String, "CODE", FieldType.String);
                Assert.Equal(1, BaseGeometryOper.bridador_Sf_Ovly(a, b, res, 0.0001, (OverlayType)nOp));
                counts[nOp] = (int)res.Count;
                if (nOp == 1)
                {
                    // The overlap is (5..10) x (0..10), which gives an area of 50.
                    Assert.Equal(50, Area(res, 1), 9);
                    Assert.Equal(new object[] { "a1", "b1" }, new[] { res.GetAtt(1).get_FldVal("NAME"), res.GetAtt(1).get_FldVal("CODE") });
                }
                if (nOp == 4)
                {
                    Assert.Equal(new[] { 50, 50, 1.0 }, new[] { Area(res, 1), Area(res, 2), Area(res, 3) });
                    // In the xor result, record 1 is a's part outside b and carries no CODE, while
                    // record 2 is b1's part outside a.
                    Assert.Equal(new object[] { "a1", null, "b1" }, new[] { res.GetAtt(1).get_FldVal("NAME"), res.GetAtt(1).get_FldVal("CODE"), res.GetAtt(2).get_FldVal("CODE") });
                }
            }
            // Index 0 is unused. Identity gives 2 regions (the overlap and the rest of a). Union
            // gives 4 (the rest of a, the overlap, the rest of b1, and b2). Xor gives 3, dropping
            // the overlap.
            Assert.Equal(new[] { 0, 1, 2, 4, 3 }, counts);
            // Operation code 5 is out of range.
            Assert.Equal(0, BaseGeometryOper.bridador_Sf_Ovly(a, b, a, 0.0001, (OverlayType)5));
            Assert.Equal(0, BaseGeometryOper.bridador_Sf_Ovly(a, b, null, 0.0001, (OverlayType)1));
        }

        [Fact]
        public void BufferAndUnionOfRegions()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls lins = NewCls(strUrl, "lins", GeomType.Line, "NAME", FieldType.String);
            SFeatureCls regs = NewCls(strUrl, "regs", GeomType.Region, "NAME", FieldType.String);
            GdbData.Add(lins, GdbData.Line(0, 0, 10, 0), "NAME", "road");
            Assert.Equal(1, BaseGeometryOper.bridadorAnalysisBufferCls(lins, regs, 1));
            // A buffer of radius 1 around a 10-long line is a 10 x 2 strip plus two half-discs: 20
            // + π. The loose one-decimal check allows for the arcs being drawn as polygons.
            Assert.Equal(20 + System.Math.PI, Area(regs, 1), 1);
            Assert.Equal("road", regs.GetAtt(1).get_FldVal("NAME"));

            GdbData.Add(regs, GdbData.Rect(100, 0, 10, 10), "NAME", "p2");
            GdbData.Add(regs, GdbData.Rect(110, 0, 10, 10), "NAME", "p3");
            long[] outOids = new long[2];
            // The id list ends at 0. outOids receives the new OID followed by 0.
            Assert.Equal(1, BaseGeometryOper.bridadorUnionReg(regs, new long[] { 2, 3, 0 }, outOids));
            Assert.Equal(new long[] { 4, 0 }, outOids);
            Assert.Equal(new long[] { 1, 4 }, BaseClsOper.bridadorGetOidsByExp(regs, null));
            // The squares (100..110) and (110..120) share an edge, so the union is one polygon of
            // area 200.
            Assert.Equal(200, Area(regs, 4), 9);
            Assert.IsType<GeoPolygon>(regs.GetGeometry(4));
            Assert.Equal("p2", regs.GetAtt(4).get_FldVal("NAME"));
            // an id that is no region of the class changes nothing
            Assert.Equal(0, BaseGeometryOper.bridadorUnionReg(regs, new long[] { 1, 9, 0 }, outOids));
            Assert.Equal(new long[] { 1, 4 }, BaseClsOper.bridadorGetOidsByExp(regs, null));
        }

        [Fact]
        public void LinesToRegions()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls lins = NewCls(strUrl, "lins", GeomType.Line, "NAME", FieldType.String);
            SFeatureCls regs = NewCls(strUrl, "regs", GeomType.Region, "NAME", FieldType.String);
            // a square's outline, a line across it, and a dangling line
            GdbData.Add(lins, GdbData.Line(0, 0, 20, 0, 20, 10));
            GdbData.Add(lins, GdbData.Line(20, 10, 0, 10, 0, 0));
            // The line across the rectangle at x = 10 overshoots both long sides, and it still
            // splits the outline into two 10 x 10 regions.
            GdbData.Add(lins, GdbData.Line(10, -5, 10, 15));
            GdbData.Add(lins, GdbData.Line(30, 30, 40, 40));
            Assert.Equal(1, BaseGeometryOper.bridadorLinTopo2RegCls(lins, regs, 0));
            Assert.Equal(2, regs.Count);
            Assert.Equal(new[] { 100.0, 100.0 }, new[] { Area(regs, 1), Area(regs, 2) });
            // With the third argument 0, no line is removed.
            Assert.Equal(4, lins.Count);
            // deleting redundant arcs drops the line that bounds no region
            Assert.Equal(1, BaseGeometryOper.bridadorLinTopo2RegCls(lins, regs));
            // The two new regions are appended to the two already there, because the region class
            // is not emptied first.
            Assert.Equal(4, regs.Count);
            Assert.Equal(new long[] { 1, 2, 3 }, BaseClsOper.bridadorGetOidsByExp(lins, null));
        }

        [Fact]
        public void LinesAreLinkedByFieldsWhereClauseAndTolerance()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls lins = NewCls(strUrl, "lins", GeomType.Line, "NAME", FieldType.String, "mpLength", FieldType.real8);
            GdbData.Add(lins, GdbData.Line(0, 0, 10, 0), "NAME", "x");
            GdbData.Add(lins, GdbData.Line(20, 0, 10.00001, 0), "NAME", "x");
            GdbData.Add(lins, GdbData.Line(20, 0, 30, 0), "NAME", "y");
            GdbData.Add(lins, GdbData.Line(100, 0, 110, 0), "NAME", "z");
            GdbData.Add(lins, GdbData.Line(110, 0, 120, 0), "NAME", "z");
            GdbData.Add(lins, GdbData.Line(110, 0, 110, 10), "NAME", "z");
            Assert.Equal(1, BaseGeometryOper.AutoLinkLines(lins, "NAME", "OID < 4"));
            Assert.Equal(new long[] { 1, 3, 4, 5, 6 }, BaseClsOper.bridadorGetOidsByExp(lins, null));
            Assert.Equal(new double[] { 0, 0, 10, 0, 20, 0 }, Coords(lins, 1));
            Assert.Equal(20, (double)lins.GetAtt(1).get_FldVal("mpLength"), 4);
            // three lines meet at (110,0): linked there only when allowed
            Assert.Equal(1, BaseGeometryOper.AutoLinkLines(lins, "NAME"));
            // With three lines meeting at (110,0), nothing links by default, so all 5 lines
            // remain.
            Assert.Equal(5, lins.Count);
            Assert.Equal(1, BaseGeometryOper.AutoLinkLines(lins, "NAME", null, 0.0001, true));
            Assert.Equal(new long[] { 1, 3, 4, 6 }, BaseClsOper.bridadorGetOidsByExp(lins, null));
            Assert.Equal(new double[] { 100, 0, 110, 0, 120, 0 }, Coords(lins, 4));
            // without fields the ends decide alone (the last line meets the linked one mid-way);
            // a field the class lacks fails
            Assert.Equal(1, BaseGeometryOper.AutoLinkLines(lins));
            Assert.Equal(new long[] { 1, 4, 6 }, BaseClsOper.bridadorGetOidsByExp(lins, null));
            Assert.Equal(new double[] { 0, 0, 10, 0, 20, 0, 30, 0 }, Coords(lins, 1));
            Assert.Equal(0, BaseGeometryOper.AutoLinkLines(lins, "NAME;NOSUCH"));
        }
        [Fact]
        public void LinesAreBrokenAtRegionBoundariesForFastClip()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls zones = NewCls(strUrl, "zones", GeomType.Region, "ZONE", FieldType.String);
            SFeatureCls lins = NewCls(strUrl, "lins", GeomType.Line, "NAME", FieldType.String);
            GdbData.Add(zones, GdbData.Rect(0, 0, 10, 10));
            GdbData.Add(zones, GdbData.Rect(10, 0, 10, 10));
            GdbData.Add(lins, GdbData.Line(-5, 5, 25, 5), "NAME", "l1");
            GdbData.Add(lins, GdbData.Line(2, 2, 8, 2), "NAME", "l2");
            // ends within the tolerance of a boundary are not cut off
            GdbData.Add(lins, GdbData.Line(12, 2, 19.995, 2), "NAME", "l3");
            Assert.True(BaseGisFun.bridadorLinBreakByRegForClip(lins.Handle, zones.Handle, 0.01));
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6 }, BaseClsOper.bridadorGetOidsByExp(lins, null));
            Assert.Equal(new double[] { -5, 5, 0, 5 }, Coords(lins, 1));
            Assert.Equal(new double[] { 0, 5, 10, 5 }, Coords(lins, 4));
            Assert.Equal(new double[] { 10, 5, 20, 5 }, Coords(lins, 5));
            Assert.Equal(new double[] { 20, 5, 25, 5 }, Coords(lins, 6));
            Assert.Equal("l1", lins.GetAtt(6).get_FldVal("NAME"));
            Assert.Equal(new double[] { 12, 2, 19.995, 2 }, Coords(lins, 3));
        }
    }
}
