using System;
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
    /// Clip of point, line, region and annotation classes by a region class, clip of classes
    /// given by URL into an output database with reprojection.
    /// </summary>
    public class AnaClipTests
    {
        /// <summary>
        /// Two clip regions side by side: A over x 0-10, B over x 10-20 (y 0-10).
        /// </summary>
        static SFeatureCls Zones(string strGdb)
        {
            // GdbData.Rect takes a corner, then a width and a height, so the second rectangle
            // spans x 10 to 20. The two zones share the edge x = 10, which is where the tests
            // expect lines and regions to be split.
            IVectorCls zones = GdbData.NewCls(strGdb + "/sfcls/zones", GeomType.Reg, "ZONE", FieldType.String);
            GdbData.Add(zones, GdbData.Rect(0, 0, 10, 10), "ZONE", "A");
            GdbData.Add(zones, GdbData.Rect(10, 0, 10, 10), "ZONE", "B");
            return (SFeatureCls)zones;
        }

        static SFeatureCls Out(string strGdb, string strName, GeomType type)
        {
            // Output classes are made without fields. The assertions then expect the clip to add
            // NAME from the source and, for the ordinary clip, ZONE from the clip class.
            return (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/" + strName, type);
        }

        /// <summary>
        /// Each record as "NAME/ZONE:geometry summary", in id order.
        /// </summary>
        static string[] Rows(VectorClsBase vcls, Func<IGeometry, string> geom)
        {
            // Ids come from bridadorGetOidsByExp with a null expression and keep their order, so
            // the expected arrays also fix the order in which each clip writes its records.
            return BaseClsOper.bridadorGetOidsByExp(vcls, null).Select(id =>
            {
                MapGIS.GeoObjects.Att.Record rcd = vcls.GetAtt(id);
                return rcd.get_FldVal("NAME") + "/" + rcd.get_FldVal("ZONE") + ":" + geom(vcls.GetGeometry(id));
            }).ToArray();
        }

        static string Pnt(IGeometry geom)
        {
            // Only the first point is summarized, and every point record built here holds exactly
            // one.
            Dot3D dot = ((GeoPoints)geom).GetItem(0);
            return dot.X + " " + dot.Y;
        }

        static string Len(IGeometry geom)
        {
            // Rounding to 6 decimals keeps floating noise at the cut points out of the string, so
            // a 10-unit piece reads as "10".
            return Math.Round(((GeoVarLine)geom).CalLength(), 6).ToString();
        }

        static string Area(IGeometry geom)
        {
            return Math.Round(((GeoPolygon)geom).CalArea(), 6).ToString();
        }

        [Fact]
        public void ClassesAreClippedByRegionsKeepingBothAttributes()
        {
            string strGdb = GdbData.NewGdb();
            SFeatureCls zones = Zones(strGdb);

            IVectorCls pnts = GdbData.NewCls(strGdb + "/sfcls/wells", GeomType.Pnt, "NAME", FieldType.String);
            GdbData.Add(pnts, GdbData.Point(5, 5), "NAME", "p1");
            GdbData.Add(pnts, GdbData.Point(15, 5), "NAME", "p2");
            GdbData.Add(pnts, GdbData.Point(25, 5), "NAME", "p3");
            SFeatureCls pntsOut = Out(strGdb, "wellsOut", GeomType.Pnt);
            // A return of 1 is the success value. p3 at x 25 lies outside both zones and is
            // dropped, while p1 and p2 each take the ZONE of the zone that holds them.
            Assert.Equal(1, BaseClip.bridadorClipSFcls((SFeatureCls)pnts, pntsOut, zones));
            Assert.Equal(new[] { "p1/A:5 5", "p2/B:15 5" }, Rows(pntsOut, Pnt));

            IVectorCls lins = GdbData.NewCls(strGdb + "/sfcls/roads", GeomType.Lin, "NAME", FieldType.String);
            // l1 runs along y 5 from x -5 to 25. Its parts from 0 to 10 and from 10 to 20 fall in
            // A and B, 10 long each, and the ends beyond the zones are dropped. l2 at y 20 misses
            // both zones.
            GdbData.Add(lins, GdbData.Line(-5, 5, 25, 5), "NAME", "l1");
            GdbData.Add(lins, GdbData.Line(-5, 20, 25, 20), "NAME", "l2");
            SFeatureCls linsOut = Out(strGdb, "roadsOut", GeomType.Lin);
            Assert.Equal(1, BaseClip.bridadorClipSFcls((SFeatureCls)lins, linsOut, zones));
            Assert.Equal(new[] { "l1/A:10", "l1/B:10" }, Rows(linsOut, Len));

            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/parcels", GeomType.Reg, "NAME", FieldType.String);
            // r1 spans x 5 to 15 and y 2 to 6, so 5 by 4 = 20 lies in each zone. r2 spans x -8 to
            // -4 and gives nothing.
            GdbData.Add(regs, GdbData.Rect(5, 2, 10, 4), "NAME", "r1");
            GdbData.Add(regs, GdbData.Rect(-8, 2, 4, 4), "NAME", "r2");
            SFeatureCls regsOut = Out(strGdb, "parcelsOut", GeomType.Reg);
            Assert.Equal(1, BaseClip.bridadorClipSFcls((SFeatureCls)regs, regsOut, zones));
            Assert.Equal(new[] { "r1/A:20", "r1/B:20" }, Rows(regsOut, Area));

            IVectorCls anns = GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno, "NAME", FieldType.String);
            // t1 sits at 15,5 inside B, and t2 sits at 30,30 outside both zones. The kept label is
            // summarized by its text and its anchor x.
            GdbData.Add(anns, GdbData.Text("甲", 15, 5), "NAME", "t1");
            GdbData.Add(anns, GdbData.Text("乙", 30, 30), "NAME", "t2");
            AnnotationCls annsOut = (AnnotationCls)GdbData.NewCls(strGdb + "/acls/labelsOut", GeomType.Anno);
            Assert.Equal(1, BaseClip.bridadorClipAnncls((AnnotationCls)anns, annsOut, zones));
            Assert.Equal(new[] { "t1/B:甲 15" }, Rows(annsOut, geom => ((TextAnno)geom).Text + " " + ((TextAnno)geom).AnchorDot.X));
        }

        [Fact]
        public void TheOptionChoosesInvertedClipOrOverlay()
        {
            string strGdb = GdbData.NewGdb();
            SFeatureCls zones = Zones(strGdb);
            IVectorCls lins = GdbData.NewCls(strGdb + "/sfcls/roads", GeomType.Lin, "NAME", FieldType.String);
            GdbData.Add(lins, GdbData.Line(-5, 5, 25, 5), "NAME", "l1");

            // what lies outside every region, with the source attributes only
            SFeatureCls invOut = Out(strGdb, "invOut", GeomType.Lin);
            OverlayOption inv = new OverlayOption { OverlayType = OverlayType.ClipInvert };
            Assert.Equal(1, BaseClip.bridadorClipSFcls((SFeatureCls)lins, invOut, zones, inv));
            Assert.Equal(-1, invOut.Fields.IndexOf("ZONE"));
            // Record 1 holds both outside parts of l1, x -5 to 0 and x 20 to 25, as one GeoLines
            // of two parts.
            GeoLines parts = Assert.IsType<GeoLines>(invOut.GetGeometry(1));
            Assert.Equal(2, parts.Count);

            // the overlay keeps every piece, each on its own; pieces outside have no zone
            SFeatureCls ovlOut = Out(strGdb, "ovlOut", GeomType.Lin);
            OverlayOption ovl = new OverlayOption { OverlayType = OverlayType.Overlay_KeepLine_Clip };
            Assert.Equal(1, BaseClip.bridadorClipSFcls((SFeatureCls)lins, ovlOut, zones, ovl));
            // The two inside pieces come first with their zones, followed by the two 5-long ends
            // with an empty ZONE.
            Assert.Equal(new[] { "l1/A:10", "l1/B:10", "l1/:5", "l1/:5" }, Rows(ovlOut, Len));

            // the output must have the source's geometry type, the clip class must hold regions
            Assert.Equal(0, BaseClip.bridadorClipSFcls((SFeatureCls)lins, Out(strGdb, "regOut", GeomType.Reg), zones));
            Assert.Equal(0, BaseClip.bridadorClipSFcls(zones, Out(strGdb, "zonesOut", GeomType.Reg), (SFeatureCls)lins));
        }

        [Fact]
        public void BackupClipCutsLinesAndRegionsAlongEveryClipRegion()
        {
            string strGdb = GdbData.NewGdb();
            SFeatureCls zones = Zones(strGdb);
            IVectorCls lins = GdbData.NewCls(strGdb + "/sfcls/roads", GeomType.Lin, "NAME", FieldType.String);
            GdbData.Add(lins, GdbData.Line(-5, 5, 25, 5), "NAME", "l1");
            GdbData.Add(lins, GdbData.Line(-5, 20, 25, 20), "NAME", "l2");
            // l3 lies wholly in A, so it is kept whole, 6 long, after both pieces of l1. l2 at y
            // 20 again gives nothing.
            GdbData.Add(lins, GdbData.Line(2, 2, 8, 2), "NAME", "l3");
            SFeatureCls linsOut = Out(strGdb, "roadsOut", GeomType.Lin);
            Assert.Equal(1, BaseClip.bridadorClipSFcls_bak((SFeatureCls)lins, linsOut, zones));
            Assert.Equal(new[] { "l1/A:10", "l1/B:10", "l3/A:6" }, Rows(linsOut, Len));

            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/parcels", GeomType.Reg, "NAME", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(5, 2, 10, 4), "NAME", "r1");
            SFeatureCls regsOut = Out(strGdb, "parcelsOut", GeomType.Reg);
            Assert.Equal(1, BaseClip.bridadorClipSFcls_bak((SFeatureCls)regs, regsOut, zones));
            Assert.Equal(new[] { "r1/A:20", "r1/B:20" }, Rows(regsOut, Area));
        }

        static string Ends(IGeometry geom)
        {
            // Only the first and last vertices are compared, so the expected strings also fix the
            // direction of each piece.
            Dots dots = ((GeoVarLine)geom).Get2Dots();
            Dot dot1 = dots.GetItem(0), dot2 = dots.GetItem(dots.Count - 1);
            return dot1.X + " " + dot1.Y + " " + dot2.X + " " + dot2.Y;
        }

        [Fact]
        public void FastClipCutsLinesAtTheRegionBoundariesAndRegionsByEachRegion()
        {
            string strGdb = GdbData.NewGdb();
            SFeatureCls zones = Zones(strGdb);
            IVectorCls zoneA = GdbData.NewCls(strGdb + "/sfcls/zoneA", GeomType.Reg, "ZONE", FieldType.String);
            GdbData.Add(zoneA, GdbData.Rect(0, 0, 10, 10), "ZONE", "A");
            IVectorCls lins = GdbData.NewCls(strGdb + "/sfcls/roads", GeomType.Lin, "NAME", FieldType.String);
            GdbData.Add(lins, GdbData.Line(-5, 5, 25, 5), "NAME", "l1");
            GdbData.Add(lins, GdbData.Line(-5, 20, 25, 20), "NAME", "l2");
            GdbData.Add(lins, GdbData.Line(12, 2, 18, 2), "NAME", "l3");

            // lines are clipped by the clip regions merged: they keep their own attributes only
            SFeatureCls linsOut = Out(strGdb, "roadsOut", GeomType.Lin);
            Assert.Equal(1, BaseClip.bridadorClipSFclsK9((SFeatureCls)lins, linsOut, zones));
            // Although the zones are merged, l1 is still split at their shared edge x = 10. l3,
            // which lies wholly inside B, is expected ahead of the pieces of l1.
            Assert.Equal(new[] { "l3/:12 2 18 2", "l1/:0 5 10 5", "l1/:10 5 20 5" }, Rows(linsOut, Ends));
            linsOut = Out(strGdb, "roadsOutA", GeomType.Lin);
            Assert.Equal(1, BaseClip.bridadorClipSFclsK9((SFeatureCls)lins, linsOut, (SFeatureCls)zoneA));
            // Against zone A alone, only the part of l1 from x 0 to 10 is left.
            Assert.Equal(new[] { "l1/:0 5 10 5" }, Rows(linsOut, Ends));
            // a hundred clip regions over more than a tenth of the lines' extent: no prefilter,
            // and the caller's line class stays open for the next clip
            IVectorCls cells = GdbData.NewCls(strGdb + "/sfcls/cells", GeomType.Reg);
            // The hundred unit squares tile x 0 to 10 and y 0 to 10. That covers an area of 100,
            // against 540 for the lines' extent (x -5 to 25 by y 2 to 20).
            for (int i = 0; i < 100; i++)
            {
                GdbData.Add(cells, GdbData.Rect(i % 10, i / 10, 1, 1));
            }
            linsOut = Out(strGdb, "roadsOutCells", GeomType.Lin);
            Assert.Equal(1, BaseClip.bridadorClipSFclsK9((SFeatureCls)lins, linsOut, (SFeatureCls)cells));
            // l1 runs along y 5, the shared edge between two rows of cells, and the count of 10
            // matches one piece per unit of x from 0 to 10. l2 and l3 lie outside the cells.
            Assert.Equal(10, linsOut.Count);
            linsOut = Out(strGdb, "roadsOutA2", GeomType.Lin);
            Assert.Equal(1, BaseClip.bridadorClipSFclsK9((SFeatureCls)lins, linsOut, (SFeatureCls)zoneA));

            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/parcels", GeomType.Reg, "NAME", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(5, 2, 10, 4), "NAME", "r1");
            GdbData.Add(regs, GdbData.Rect(-8, 2, 4, 4), "NAME", "r2");
            SFeatureCls regsOut = Out(strGdb, "parcelsOut", GeomType.Reg);
            // Unlike lines, regions are cut by each zone separately and keep the zone's attribute.
            // r1 gives two 20-unit parts tagged A and B, and r2, lying outside, gives none.
            Assert.Equal(1, BaseClip.bridadorClipSFclsK9((SFeatureCls)regs, regsOut, zones));
            Assert.Equal(new[] { "r1/A:20", "r1/B:20" }, Rows(regsOut, Area));
            regsOut = Out(strGdb, "parcelsOutA", GeomType.Reg);
            Assert.Equal(1, BaseClip.bridadorClipSFclsK9((SFeatureCls)regs, regsOut, (SFeatureCls)zoneA));
            // With zone A alone, only the part of r1 over x 5 to 10 remains.
            Assert.Equal(new[] { "r1/A:20" }, Rows(regsOut, Area));
        }

        /// <summary>
        /// Sets the class's reference by name (a default reference of every database).
        /// </summary>
        static void SetRef(IVectorCls vcls, string strRef)
        {
            VectorClsBase cls = (VectorClsBase)vcls;
            // The id is looked up in the reference manager of the database that holds the class,
            // and only the class's SrID changes.
            cls.SrID = cls.GDataBase.SpatialRefMng.GetID(strRef);
        }

        static SFeatureCls OpenOut(string strUrl, out string strRef)
        {
            SFeatureCls sfcls = new SFeatureCls();
            Assert.True(sfcls.Open(strUrl));
            // The reference name is read back through the output database's own manager, since the
            // output class's SrID is an id within that database.
            strRef = sfcls.GDataBase.SpatialRefMng.Get(sfcls.SrID).SRSName;
            return sfcls;
        }

        [Fact]
        public void ClassesGivenByUrlAreClippedIntoTheOutputDatabaseAndReprojected()
        {
            // wells and roads in Gauss-Kruger zone 38 (central meridian 114); the clip frame in degrees
            string strSrc = GdbData.NewGdb();
            IVectorCls frame = GdbData.NewCls(strSrc + "/sfcls/frame", GeomType.Reg, "ZONE", FieldType.String);
            SetRef(frame, "中国2000");
            // The frame spans longitude 113.9 to 114.1 and latitude 27.0 to 27.2.
            GdbData.Add(frame, GdbData.Rect(113.9, 27.0, 0.2, 0.2), "ZONE", "F");
            IVectorCls wells = GdbData.NewCls(strSrc + "/sfcls/wells", GeomType.Pnt, "NAME", FieldType.String);
            SetRef(wells, "中国2000_3度带_38");
            // The leading 38 is the zone number, so "in" has easting 500000, the false easting on
            // meridian 114. With northing 3000000 it lies near latitude 27.11, inside the frame.
            // "out" is 50 km further east, about half a degree of longitude at this latitude,
            // which puts it near 114.5 and outside the frame.
            GdbData.Add(wells, GdbData.Point(38500000, 3000000), "NAME", "in");
            GdbData.Add(wells, GdbData.Point(38550000, 3000000), "NAME", "out");
            IVectorCls far = GdbData.NewCls(strSrc + "/sfcls/far", GeomType.Pnt, "NAME", FieldType.String);
            SetRef(far, "中国2000_3度带_38");
            // far lies 100 km east of the meridian, near longitude 115, so its clip is empty.
            GdbData.Add(far, GdbData.Point(38600000, 3000000), "NAME", "far");
            GdbData.NewCls(strSrc + "/acls/labels", GeomType.Anno);
            // The class named none is never created, and labels is an annotation class with no
            // records.
            List<string> urls = new List<string> { strSrc + "/sfcls/wells", strSrc + "/acls/labels", strSrc + "/sfcls/none", strSrc + "/sfcls/far" };

            string strOut = GdbData.NewGdb();
            // a class whose reference its database does not hold is clipped as it is
            IVectorCls loose = GdbData.NewCls(strSrc + "/sfcls/loose", GeomType.Pnt, "NAME", FieldType.String);
            ((VectorClsBase)loose).SrID = 999;
            // Taken as degrees, 114, 27.1 lies inside the frame. The expected row keeps these
            // coordinates and takes the frame's ZONE F.
            GdbData.Add(loose, GdbData.Point(114, 27.1), "NAME", "loose");
            List<string> outs = ClipMapOper.bridadorClipMap(new List<string> { strSrc + "/sfcls/loose" }, strSrc + "/sfcls/frame", strOut);
            Assert.Single(outs);
            SFeatureCls looseOut = new SFeatureCls();
            Assert.True(looseOut.Open(outs[0]));
            Assert.Equal(new[] { "loose/F:114 27.1" }, Rows(looseOut, Pnt));

            outs = ClipMapOper.bridadorClipMap(urls, strSrc + "/sfcls/frame", strOut);
            // Two results are expected, in the order of urls: wells and the empty far. Neither
            // labels nor none gives an entry.
            Assert.Equal(2, outs.Count);
            // Output names begin with the source name and an underscore; the rest of each name is
            // not checked.
            Assert.StartsWith(strOut + "/sfcls/wells_", outs[0]);
            Assert.StartsWith(strOut + "/sfcls/far_", outs[1]);
            string strRef;
            SFeatureCls wellsOut = OpenOut(outs[0], out strRef);
            // the same reference as the source: coordinates are left as they are
            Assert.Equal("中国2000_3度带_38", strRef);
            Assert.Equal(new[] { "in/F:38500000 3000000" }, Rows(wellsOut, Pnt));
            // The output class for far exists but holds no records.
            Assert.Equal(0, OpenOut(outs[1], out strRef).Count);

            // into a geographic target, empty results dropped
            outs = ClipMapOper.bridadorClipMap(urls, strSrc + "/sfcls/frame", strOut, "中国2000", false);
            // The false argument is what drops far here, whereas the call without it kept far's
            // empty class.
            Assert.Single(outs);
            wellsOut = OpenOut(outs[0], out strRef);
            Assert.Equal("中国2000", strRef);
            Dot3D dot = ((GeoPoints)wellsOut.GetGeometry(1)).GetItem(0);
            // "in" lies on the central meridian, so its longitude comes out as 114 to nine
            // decimals.
            Assert.Equal(114.0, dot.X, 9);
            // the latitude whose meridian arc on the CGCS2000 ellipsoid is 3000 km
            Assert.Equal(27.1116355, dot.Y, 6);
        }
    }
}
