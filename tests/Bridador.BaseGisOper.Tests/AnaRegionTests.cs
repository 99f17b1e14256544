/*
 * Tests region helpers. BaseGeometryOper is checked for region-to-region intersection and label
 * points. BaseClsOper is checked for grouping by field values, finding the largest and
 * neighbouring regions, merging regions, turning rings into lines and extracting outer boundaries.
 * U supplies a concave shape whose centroid falls outside the shape itself. Row supplies four
 * squares whose owners and codes drive the grouping cases. The merge test changes its class as it
 * runs, so later assertions depend on the IDs that earlier merges return.
 */
using System.Collections.Generic;
using System.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Region intersects region and label points; region operations: groups by field values,
    /// largest and neighbouring regions, merging regions, regions to lines, outer lines.
    /// </summary>
    public class AnaRegionTests
    {
        /// <summary>
        /// A U: a bottom bar over y 0-10 and two arms over x 0-10 and 20-30 up to y 30.
        /// </summary>
        static GeoPolygon U()
        {
            Dots3D ring = new Dots3D();
            // The ring closes by repeating its first vertex, and it leaves an open notch over x 10
            // to 20 above y 10.
            foreach (double[] xy in new[] { new[] { 0.0, 0 }, new[] { 30.0, 0 }, new[] { 30.0, 30 }, new[] { 20.0, 30 }, new[] { 20.0, 10 }, new[] { 10.0, 10 }, new[] { 10.0, 30 }, new[] { 0.0, 30 }, new[] { 0.0, 0 } })
            {
                ring.Append(new Dot3D(xy[0], xy[1], 0));
            }
            return new GeoPolygon(new[] { ring });
        }

        [Fact]
        public void RegionsIntersectAndLabelPointsLieInside()
        {
            // The squares overlap over 5 to 10 on both axes.
            Assert.True(BaseGeometryOper.IsRegInterReg(GdbData.Rect(0, 0, 10, 10), GdbData.Rect(5, 5, 10, 10), 0));
            // The squares span 0 to 10 and 11 to 21, which leaves a gap of 1 between them.
            Assert.False(BaseGeometryOper.IsRegInterReg(GdbData.Rect(0, 0, 10, 10), GdbData.Rect(11, 0, 10, 10), 0));
            // the U's notch holds the square, which touches neither arm
            Assert.False(BaseGeometryOper.IsRegInterReg(U(), GdbData.Rect(12, 12, 6, 6), 0));
            // One part lies far away at 40 to 45; the other sits in the U's notch at x 14 to 16, y
            // 20 to 22.
            GeoPolygons two = new GeoPolygons(new[] { GdbData.Rect(40, 0, 5, 5), GdbData.Rect(14, 20, 2, 2) });
            Assert.False(BaseGeometryOper.IsRegInterReg(two, U(), 0));
            // The small square lies inside the first part, so the multi-part region counts as
            // meeting it.
            Assert.True(BaseGeometryOper.IsRegInterReg(two, GdbData.Rect(42, 2, 1, 1), 0));
            // only regions are compared
            Assert.False(BaseGeometryOper.IsRegInterReg(GdbData.Rect(0, 0, 10, 10), GdbData.Line(0, 0, 5, 5), 0));

            string strGdb = GdbData.NewGdb();
            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/regs", GeomType.Reg);
            long id = GdbData.Add(regs, U());
            Dot dot = null;
            // A return of 1 marks a label found for a region record.
            Assert.Equal(1, BaseGeometryOper.bridadorSFClsGetLabel((SFeatureCls)regs, id, ref dot));
            // the U's centroid (15, 13.6) lies in the notch; the label lies in the U
            Assert.True(dot.Y < 10 || dot.X < 10 || dot.X > 20);
            // A 0.02-wide square centred on the label must meet the U, which places the label
            // inside the shape.
            Assert.True(BaseGeometryOper.IsRegInterReg(U(), GdbData.Rect(dot.X - 0.01, dot.Y - 0.01, 0.02, 0.02), 0));

            IVectorCls pnts = GdbData.NewCls(strGdb + "/sfcls/pnts", GeomType.Pnt);
            GdbData.Add(pnts, GdbData.Point(3, 4));
            Assert.Equal(1, BaseGeometryOper.bridadorSFClsGetLabel((SFeatureCls)pnts, 1, ref dot));
            // For a point record, the label is the point itself.
            Assert.Equal(new[] { 3.0, 4.0 }, new[] { dot.X, dot.Y });
            IVectorCls lins = GdbData.NewCls(strGdb + "/sfcls/lins", GeomType.Lin);
            GdbData.Add(lins, GdbData.Line(0, 0, 1, 1));
            // A line record returns 0, and the dot is not checked afterwards.
            Assert.Equal(0, BaseGeometryOper.bridadorSFClsGetLabel((SFeatureCls)lins, 1, ref dot));
        }

        /// <summary>
        /// A row of squares: 1 (0-10) and 2 (10-30, the largest) owned by A, 3 (30-40) by B, and 4 apart by A.
        /// </summary>
        static SFeatureCls Row(string strGdb)
        {
            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/row", GeomType.Reg, "OWNER", FieldType.String, "CODE", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(0, 0, 10, 10), "OWNER", "A", "CODE", "1");
            // The lower-case owner "a" is meant to match "A" when grouping.
            GdbData.Add(regs, GdbData.Rect(10, 0, 20, 10), "OWNER", "a", "CODE", "1");
            GdbData.Add(regs, GdbData.Rect(30, 0, 10, 10), "OWNER", "B", "CODE", "1");
            GdbData.Add(regs, GdbData.Rect(50, 0, 10, 10), "OWNER", "A", "CODE", "2");
            return (SFeatureCls)regs;
        }

        [Fact]
        public void RegionsAreGroupedMeasuredAndMerged()
        {
            SFeatureCls regs = Row(GdbData.NewGdb());
            // equal values (case ignored) group, single ones stay in the list
            List<long> ids = new List<long> { 1, 2, 3, 4 };
            // GetOIDsByFields removes grouped IDs from the list it is given, so only the singleton
            // 3 is left in that list.
            List<List<long>> groups = BaseClsOper.GetOIDsByFields(regs, ids, new List<string> { "OWNER" });
            Assert.Equal(new[] { new long[] { 1, 2, 4 } }, groups.Select(g => g.ToArray()));
            Assert.Equal(new long[] { 3 }, ids);
            ids = new List<long> { 1, 2, 3, 4 };
            groups = BaseClsOper.GetOIDsByFields(regs, ids, new List<string> { "OWNER", "CODE" });
            // Adding CODE splits record 4 (code 2) away from records 1 and 2 (code 1).
            Assert.Equal(new[] { new long[] { 1, 2 } }, groups.Select(g => g.ToArray()));

            // The areas are 100, 200, 100 and 100, so record 2 is the largest; an empty list gives
            // -1.
            Assert.Equal(2, BaseClsOper.GetMaxRegOid(regs, new List<long> { 1, 2, 3, 4 }));
            Assert.Equal(-1, BaseClsOper.GetMaxRegOid(regs, new List<long>()));
            // Record 2 spans 10 to 30 and shares its edge at 10 with record 1 and its edge at 30
            // with record 3.
            Assert.Equal(new long[] { 1, 3 }, BaseClsOper.GetCloseRegOids(regs, new List<long> { 1, 2, 3, 4 }, 2));
            // Record 4 spans 50 to 60 and touches no other square.
            Assert.Empty(BaseClsOper.GetCloseRegOids(regs, new List<long> { 1, 2, 3, 4 }, 4));

            // 1 and 2 become one region that keeps the attributes of 2
            long idNew = BaseClsOper.UnionRegionBySFeatureCls(regs, new List<long> { 1, 2 }, 2);
            // Records 1 and 2 are removed, and the merged record is listed after the remaining
            // ones.
            Assert.Equal(new long[] { 3, 4, idNew }, BaseClsOper.bridadorGetOidsByExp(regs, null));
            // The merged area is 100 + 200 = 300.
            Assert.Equal(300.0, ((GeoPolygon)regs.GetGeometry(idNew)).CalArea());
            Assert.Equal("a", regs.GetAtt(idNew).get_FldVal("OWNER"));
            Assert.Equal(-1, BaseClsOper.UnionRegionBySFeatureCls(regs, new List<long>(), 3));

            // through a layer; regions apart make one two-part region
            VectorLayer layer = new VectorLayer(VectorLayerType.Feature) { URL = regs.URL };
            Assert.True(layer.ConnectData());
            // Records 3 (30 to 40) and 4 (50 to 60) do not touch, and the merged record keeps
            // record 4's attributes, including owner "A".
            long idLyr = BaseClsOper.UnionRegionByMapLyaer(layer, new List<long> { 3, 4 }, 4);
            GeoPolygons parts = Assert.IsType<GeoPolygons>(regs.GetGeometry(idLyr));
            Assert.Equal(2, parts.Count);
            Assert.Equal("A", regs.GetAtt(idLyr).get_FldVal("OWNER"));
            // a two-part region is measured too; regions with no owner group together
            Assert.Equal(idNew, BaseClsOper.GetMaxRegOid(regs, new List<long> { idLyr, idNew }));
            // The merge spans 0 to 30 and touches the part of the two-part region that spans 30 to
            // 40.
            Assert.Equal(new[] { idNew }, BaseClsOper.GetCloseRegOids(regs, new List<long> { idNew, idLyr }, idLyr));
            ids = new List<long> { idLyr, GdbData.Add(regs, GdbData.Rect(70, 0, 1, 1)), GdbData.Add(regs, GdbData.Rect(80, 0, 1, 1)) };
            // Records added without attributes have no owner, so they group together while idLyr
            // stays apart.
            Assert.Equal(new[] { new long[] { ids[1], ids[2] } }, BaseClsOper.GetOIDsByFields(regs, ids, new List<string> { "OWNER" }).Select(g => g.ToArray()));
        }

        [Fact]
        public void RegionsBecomeLinesAndOuterLines()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/regs", GeomType.Reg, "OWNER", FieldType.String, "mpArea", FieldType.real8);
            GeoPolygon holed = GdbData.Rect(0, 0, 10, 10);
            GeoPolygon hole = GdbData.Rect(2, 2, 2, 2);
            // The holed region has an outer ring 10 x 10 and a 2 x 2 hole ring, so 100 - 4 = 96.
            GdbData.Add(regs, new GeoPolygon(new[] { holed.Dots[0], hole.Dots[0] }), "OWNER", "A", "mpArea", 96.0);
            GdbData.Add(regs, GdbData.Rect(10, 0, 10, 10), "OWNER", "B", "mpArea", 100.0);

            // every ring a line, attributes copied but for the area
            SFeatureCls lins = (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/lins", GeomType.Lin);
            Assert.True(BaseClsOper.bridadorGetSFClsLineFromReg((SFeatureCls)regs, lins, null, true));
            // The line class was created with no fields, and the conversion adds only OWNER to it.
            Assert.Equal(new[] { "OWNER" }, Enumerable.Range(0, lins.Fields.Count).Select(i => lins.Fields.GetItem(i).FieldName));
            string[] rows = BaseClsOper.bridadorGetOidsByExp(lins, null)
                .Select(id => lins.GetAtt(id).get_FldVal("OWNER") + ":" + ((GeoVarLine)lins.GetGeometry(id)).CalLength()).ToArray();
            // The lengths are the outer ring's 40, the hole's 8 and region B's 40.
            Assert.Equal(new[] { "A:40", "A:8", "B:40" }, rows);
            // A line class given as the source is rejected.
            Assert.False(BaseClsOper.bridadorGetSFClsLineFromReg(lins, lins));
            // only the regions the filter picks
            SFeatureCls linsB = (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/linsB", GeomType.Lin, "OWNER", FieldType.String);
            int nTemp = BaseDbOper.bridadorGetSfclsName(DataBase.OpenTempDB()).Count;
            Assert.True(BaseClsOper.bridadorGetSFClsLineFromRegByExp((SFeatureCls)regs, linsB, "OWNER='B'"));
            // the filtered copy of the regions does not stay behind in the temporary database
            Assert.Equal(nTemp, BaseDbOper.bridadorGetSfclsName(DataBase.OpenTempDB()).Count);
            Assert.Equal(new[] { "B:40" }, BaseClsOper.bridadorGetOidsByExp(linsB, null)
                .Select(id => linsB.GetAtt(id).get_FldVal("OWNER") + ":" + ((GeoVarLine)linsB.GetGeometry(id)).CalLength()));

            // without attributes, straight from a geometry
            SFeatureCls bare = (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/bare", GeomType.Lin, "OWNER", FieldType.String);
            // Passing false writes no attributes: the two rings give two lines whose OWNER stays
            // null.
            BaseClsOper.bridadorSFClsAddPolyToSFLine(bare, (GeoPolygon)regs.GetGeometry(1), false, ((SFeatureCls)regs).GetAtt(1));
            Assert.Equal(2, bare.Count);
            Assert.Null(bare.GetAtt(1).get_FldVal("OWNER"));

            // the outer lines of the merged regions: the rectangle 20 x 10 and the hole
            SFeatureCls outer = (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/outer", GeomType.Lin);
            Assert.Equal(2, BaseClsOper.bridadorSpaGetOutCircle((SFeatureCls)regs, outer));
            // The merged outline runs 0 to 20 by 0 to 10, giving 60, and the hole gives 8.
            Assert.Equal(new[] { 60.0, 8.0 }, new[] { 1L, 2L }.Select(id => ((GeoVarLine)outer.GetGeometry(id)).CalLength()));
            // two-part regions are split first
            IVectorCls multi = GdbData.NewCls(strGdb + "/sfcls/multi", GeomType.Reg);
            GdbData.Add(multi, new GeoPolygons(new[] { GdbData.Rect(0, 0, 1, 1), GdbData.Rect(5, 0, 1, 1) }));
            GdbData.Add(multi, GdbData.Rect(1, 0, 1, 1));
            SFeatureCls outerMulti = (SFeatureCls)GdbData.NewCls(strGdb + "/sfcls/outerMulti", GeomType.Lin);
            Assert.Equal(2, BaseClsOper.bridadorSpaGetOutCircle((SFeatureCls)multi, outerMulti));
            // After the split, the squares at 0 to 1 and 1 to 2 merge into a 2 x 1 outline of 6,
            // and the square at 5 to 6 has an outline of 4.
            Assert.Equal(new[] { 6.0, 4.0 }, new[] { 1L, 2L }.Select(id => ((GeoVarLine)outerMulti.GetGeometry(id)).CalLength()));
        }
    }
}
