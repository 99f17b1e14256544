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
    /// Clip of point, line, region and annotation classes by a region class (G9), clip of classes
    /// given by URL into an output database with reprojection (G10).
    /// </summary>
    public class AnaClipTests
    {
        /// <summary>
        /// Two clip regions side by side: A over x 0-10, B over x 10-20 (y 0-10).
        /// </summary>
        static SFeatureCls Zones(string strGdb)
        {
            IVectorCls zones = GdbData.NewCls(strGdb + "/sfcls/zones", GeomType.Reg, "ZONE", FieldType.String);
            GdbData.Add(zones, GdbData.Rect(0, 0, 10, 10), "ZONE", "A");
            GdbData.Add(zones, GdbData.Rect(10, 0, 10, 10), "ZONE", "B");
            return (SFeatureCls)zones;
        }

        static SFeatureCls Out(string strGdb, string strName, GeomType type)
        {
            return (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/" + strName, type);
        }

        /// <summary>
        /// Each record as "NAME/ZONE:geometry summary", in id order.
        /// </summary>
        static string[] Rows(VectorClsBase vcls, Func<IGeometry, string> geom)
        {
            return BaseClsOper.bridadorGetOidsByExp(vcls, null).Select(id =>
            {
                MapGIS.GeoObjects.Att.Record rcd = vcls.GetAtt(id);
                return rcd.get_FldVal("NAME") + "/" + rcd.get_FldVal("ZONE") + ":" + geom(vcls.GetGeometry(id));
            }).ToArray();
        }

        static string Pnt(IGeometry geom)
        {
            Dot3D dot = ((GeoPoints)geom).GetItem(0);
            return dot.X + " " + dot.Y;
        }

        static string Len(IGeometry geom)
        {
            return Math.Round(((GeoVarLine)geom).CalLength(), 6).ToString();
        }

        static string Area(IGeometry geom)
        {
            return Math.Round(((GeoPolygon)geom).CalArea(), 6).ToString();
        }

        [Fact]
        public void G9_ClassesAreClippedByRegionsKeepingBothAttributes()
        {
            string strGdb = GdbData.NewGdb();
            SFeatureCls zones = Zones(strGdb);

            IVectorCls pnts = GdbData.NewCls(strGdb + "/sfcls/wells", GeomType.Pnt, "NAME", FieldType.String);
            GdbData.Add(pnts, GdbData.Point(5, 5), "NAME", "p1");
            GdbData.Add(pnts, GdbData.Point(15, 5), "NAME", "p2");
            GdbData.Add(pnts, GdbData.Point(25, 5), "NAME", "p3");
            SFeatureCls pntsOut = Out(strGdb, "wellsOut", GeomType.Pnt);
            Assert.Equal(1, BaseClip.bridadorClipSFcls((SFeatureCls)pnts, pntsOut, zones));
            Assert.Equal(new[] { "p1/A:5 5", "p2/B:15 5" }, Rows(pntsOut, Pnt));

            IVectorCls lins = GdbData.NewCls(strGdb + "/sfcls/roads", GeomType.Lin, "NAME", FieldType.String);
            GdbData.Add(lins, GdbData.Line(-5, 5, 25, 5), "NAME", "l1");
            GdbData.Add(lins, GdbData.Line(-5, 20, 25, 20), "NAME", "l2");
            SFeatureCls linsOut = Out(strGdb, "roadsOut", GeomType.Lin);
            Assert.Equal(1, BaseClip.bridadorClipSFcls((SFeatureCls)lins, linsOut, zones));
            Assert.Equal(new[] { "l1/A:10", "l1/B:10" }, Rows(linsOut, Len));

            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/parcels", GeomType.Reg, "NAME", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(5, 2, 10, 4), "NAME", "r1");
            GdbData.Add(regs, GdbData.Rect(-8, 2, 4, 4), "NAME", "r2");
            SFeatureCls regsOut = Out(strGdb, "parcelsOut", GeomType.Reg);
            Assert.Equal(1, BaseClip.bridadorClipSFcls((SFeatureCls)regs, regsOut, zones));
            Assert.Equal(new[] { "r1/A:20", "r1/B:20" }, Rows(regsOut, Area));

            IVectorCls anns = GdbData.NewCls(strGdb + "/acls/labels", GeomType.Anno, "NAME", FieldType.String);
            GdbData.Add(anns, GdbData.Text("甲", 15, 5), "NAME", "t1");
            GdbData.Add(anns, GdbData.Text("乙", 30, 30), "NAME", "t2");
            AnnotationCls annsOut = (AnnotationCls)GdbData.NewCls(strGdb + "/acls/labelsOut", GeomType.Anno);
            Assert.Equal(1, BaseClip.bridadorClipAnncls((AnnotationCls)anns, annsOut, zones));
            Assert.Equal(new[] { "t1/B:甲 15" }, Rows(annsOut, geom => ((TextAnno)geom).Text + " " + ((TextAnno)geom).AnchorDot.X));
        }

        [Fact]
        public void G9_BackupClipCutsRegionsAlongEveryClipRegion()
        {
            string strGdb = GdbData.NewGdb();
            SFeatureCls zones = Zones(strGdb);
            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/parcels", GeomType.Reg, "NAME", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(5, 2, 10, 4), "NAME", "r1");
            SFeatureCls regsOut = Out(strGdb, "parcelsOut", GeomType.Reg);
            Assert.Equal(1, BaseClip.bridadorClipSFcls_bak((SFeatureCls)regs, regsOut, zones));
            Assert.Equal(new[] { "r1/A:20", "r1/B:20" }, Rows(regsOut, Area));
        }
    }
}
