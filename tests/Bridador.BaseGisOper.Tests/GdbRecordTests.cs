/*
 * Checks how BaseClsOper, BaseGeometryOper and BaseToolOper read and write records. Most tests
 * start from Land, a class of three regions with fixed codes and areas, so ids 1 to 3 and their
 * values are known. The other tests build small point, line or region classes in fresh databases.
 * Each test compares the ids, tables, value lists or recalculated fields the helpers return with
 * values traced from that data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Records of a class: ids and record sets by where-clause, attribute tables and value
    /// lists, lookups by rectangle and point, area, perimeter and length fields.
    /// </summary>
    public class GdbRecordTests
    {
        /// <summary>
        /// Rows: id 1 is 011, 420101, 1.0; id 2 is 011, 430101, 2.0; id 3 is 012, 420102, 3.0. They
        /// are unit squares side by side along x.
        /// </summary>
        static IVectorCls Land()
        {
            IVectorCls vcls = GdbData.NewCls(GdbData.NewGdb() + "/sfcls/land", GeomType.Region,
                "DLBM", FieldType.String, "ZLDWDM", FieldType.String, "AREA", FieldType.real8);
            GdbData.Add(vcls, GdbData.Rect(0, 0, 1, 1), "DLBM", "011", "ZLDWDM", "420101", "AREA", 1.0);
            GdbData.Add(vcls, GdbData.Rect(1, 0, 1, 1), "DLBM", "011", "ZLDWDM", "430101", "AREA", 2.0);
            GdbData.Add(vcls, GdbData.Rect(2, 0, 1, 1), "DLBM", "012", "ZLDWDM", "420102", "AREA", 3.0);
            return vcls;
        }

        [Fact]
        public void IdsAndRecordSetsByWhereClause()
        {
            IVectorCls vcls = Land();
            // Only id 1 is both 011 and starts with 42. Id 3 starts with 42 but is 012.
            Assert.Equal(new long[] { 1 }, BaseClsOper.bridadorGetOidsByExp(vcls, "DLBM='011' and ZLDWDM like '42%'"));
            // An empty clause matches every record, with ids in ascending order.
            Assert.Equal(new long[] { 1, 2, 3 }, BaseClsOper.bridadorGetOidsByExp(vcls, ""));
            Assert.Equal(new long[] { 2, 3 }, BaseClsOper.bridadorGetOidsByExp(vcls, "AREA > 1.5"));
            // OID can be used in a clause like a field.
            Assert.Equal(new long[] { 3 }, BaseClsOper.bridadorGetOidsByExp(vcls, "OID = 3"));
            // a clause that names no field fails and gives null
            Assert.Null(BaseClsOper.bridadorGetOidsByExp(vcls, "NOFIELD = 1"));

            RecordSet rcdSet = BaseClsOper.bridadorGetRecordSetByExp(vcls, "DLBM='011'");
            Assert.Equal(new long[] { 1, 2 }, BaseClsOper.bridadorRcdsGetOids(rcdSet));
            // ids keep their order; ids the class does not hold are dropped
            RecordSet rcdIds = BaseClsOper.bridadorRcdsGetFromOids(vcls, new List<long> { 3, 1, 9 });
            Assert.Equal(new long[] { 3, 1 }, BaseClsOper.bridadorRcdsGetOids(rcdIds));
            // An empty id list gives null, not an empty record set.
            Assert.Null(BaseClsOper.bridadorRcdsGetFromOids(vcls, new List<long>()));

            // MoveFirst positions the set on its first entry, id 3, so rcdIds.Att below reads that
            // record.
            rcdIds.MoveFirst();
            BaseFldOper.bridadorSetAlais(vcls as SFeatureCls, "DLBM", "地类编码");
            // A single record becomes one row per field: column 0 holds the alias with true (or
            // the name with false), and column 1 holds the value as text. AREA 3.0 shows as "3".
            DataTable dt = BaseClsOper.bridadorRcdGetDataTable(((SFeatureCls)vcls).GetAtt(3), true);
            Assert.Equal(new object[] { "地类编码", "012" }, dt.Rows[0].ItemArray);
            Assert.Equal(new object[] { "AREA", "3" }, dt.Rows[2].ItemArray);
            Assert.Equal("DLBM", BaseClsOper.bridadorRcdGetDataTable(rcdIds.Att, false).Rows[0][0]);

            string strVal = null;
            // The expected result is 1, and strVal gets the ZLDWDM value of some record. The test
            // only checks that it is one of the three.
            Assert.Equal(1, BaseClsOper.GetRadomRcd(vcls as SFeatureCls, "ZLDWDM", ref strVal));
            Assert.Contains(strVal, new[] { "420101", "430101", "420102" });
        }

        [Fact]
        public void ClassToDataTableWithAliasesIdsAndWhereClause()
        {
            IVectorCls vcls = Land();
            // Index 2 is AREA.
            BaseFldOper.bridadorSetAlais(vcls as SFeatureCls, 2, "面积");
            // OID comes first, then the fields. With true, the alias becomes the Caption, while
            // ColumnName stays the field name. A real8 field becomes double and OID becomes long.
            DataTable dt = BaseClsOper.bridadorClsToDataTable(vcls, null, null, true);
            Assert.Equal(new[] { "OID", "DLBM", "ZLDWDM", "AREA" }, dt.Columns.Cast<DataColumn>().Select(col => col.ColumnName));
            Assert.Equal("面积", dt.Columns["AREA"].Caption);
            Assert.Equal(typeof(double), dt.Columns["AREA"].DataType);
            Assert.Equal(new object[] { 2L, "011", "430101", 2.0 }, dt.Rows[1].ItemArray);
            Assert.Equal("AREA", BaseClsOper.bridadorClsToDataTable(vcls, null, null, false).Columns["AREA"].Caption);

            // The listed fields plus OID are the only columns, and rows follow the given id order,
            // 3 then 1.
            DataTable dtIds = BaseClsOper.bridadorClsToDataTable(vcls, new[] { "AREA" }, new List<long> { 3, 1 }, false);
            Assert.Equal(new[] { "OID", "AREA" }, dtIds.Columns.Cast<DataColumn>().Select(col => col.ColumnName));
            Assert.Equal(new object[] { 3L, 1L }, dtIds.Rows.Cast<DataRow>().Select(row => row["OID"]));

            // Only id 1 is 011 with AREA below 2.
            DataTable dtExp = BaseClsOper.bridadorClsToDataTable(vcls, false, null, "DLBM='011' and AREA < 2");
            Assert.Equal(1, dtExp.Rows.Count);
            Assert.Equal("420101", dtExp.Rows[0]["ZLDWDM"]);

            // Values come in id order. With an id list only those ids are read, and an unknown
            // field gives null.
            Assert.Equal(new object[] { 1.0, 2.0, 3.0 }, BaseClsOper.bridadorClsBatGetValue(vcls, "AREA"));
            Assert.Equal(new object[] { "012" }, BaseClsOper.bridadorClsBatGetValue(vcls, "DLBM", new List<long> { 3 }));
            Assert.Null(BaseClsOper.bridadorClsBatGetValue(vcls, "NOFIELD"));
        }

        [Fact]
        public void RecordSetToTableAllFieldsOrListed()
        {
            IVectorCls vcls = Land();
            DataTable dt;
            // This form adds OID ahead of the fields. The Ex form below takes only the listed
            // fields, or every field with no list, 3 columns here, and has no OID column.
            Assert.True(BaseClsOper.bridadorRcdSetToTable(vcls.Select(new QueryDef { Filter = "DLBM='011'" }), out dt, true, "land"));
            Assert.Equal(new[] { "OID", "DLBM", "ZLDWDM", "AREA" }, dt.Columns.Cast<DataColumn>().Select(col => col.ColumnName));
            Assert.Equal(new object[] { 2L, "011", "430101", 2.0 }, dt.Rows[1].ItemArray);

            Assert.True(BaseClsOper.bridadorRcdSetToTableEx(vcls.Select(), out dt, new List<string> { "ZLDWDM" }));
            Assert.Equal(new[] { "ZLDWDM" }, dt.Columns.Cast<DataColumn>().Select(col => col.ColumnName));
            Assert.Equal(3, dt.Rows.Count);
            // without a list every field is taken
            Assert.True(BaseClsOper.bridadorRcdSetToTableEx(vcls.Select(), out dt));
            Assert.Equal(3, dt.Columns.Count);
            // an empty value becomes DBNull
            GdbData.Add(vcls, GdbData.Rect(3, 0, 1, 1), "DLBM", "013");
            Assert.True(BaseClsOper.bridadorRcdSetToTableEx(vcls.Select(), out dt, new List<string> { "AREA" }));
            Assert.Equal(DBNull.Value, dt.Rows[3]["AREA"]);
        }

        [Fact]
        public void FeaturesWithEqualValuesAreMergedIntoOne()
        {
            // Ids 1 and 2 are touching 'a' squares, id 3 is an 'a' square far off, and id 4 is a
            // 'b' square touching id 2.
            SFeatureCls regs = (SFeatureCls)GdbData.NewCls(GdbData.NewGdb() + "/sfcls/regs", GeomType.Region, "OWNER", FieldType.String, "NO", FieldType.Int);
            GdbData.Add(regs, GdbData.Rect(0, 0, 1, 1), "OWNER", "a", "NO", 1);
            GdbData.Add(regs, GdbData.Rect(1, 0, 1, 1), "OWNER", "a", "NO", 2);
            GdbData.Add(regs, GdbData.Rect(5, 5, 1, 1), "OWNER", "a", "NO", 3);
            GdbData.Add(regs, GdbData.Rect(2, 0, 1, 1), "OWNER", "b", "NO", 4);
            // Ids 1 to 3 are replaced by one new feature, id 5. Id 4 is alone in its group and is
            // kept as it was.
            Assert.True(BaseClsOper.UnionFeatureByField(regs, new List<string> { "OWNER" }));
            Assert.Equal(new long[] { 4, 5 }, BaseClsOper.bridadorGetOidsByExp(regs, null));
            // the merged feature keeps the first one's attributes; its parts stay apart
            Assert.Equal(1, regs.GetAtt(5).get_FldVal("NO"));
            // Three unit squares give two parts whose areas sum to 3, so the touching squares 1
            // and 2 became one part and the distant square 3 the other. The 9 is the number of
            // decimal places compared.
            GeoPolygons merged = (GeoPolygons)regs.GetGeometry(5);
            Assert.Equal(2, merged.Count);
            Assert.Equal(3, merged[0].CalArea() + merged[1].CalArea(), 9);
            // A merged feature with several parts is a GeoMultiPolygon, while id 4 stays a
            // GeoPolygon.
            Assert.Equal(GeometryType.GeoMultiPolygon, regs.GetGeometryType(5));
            Assert.Equal(GeometryType.GeoPolygon, regs.GetGeometryType(4));
        }

        [Fact]
        public void LookupsByRectangleAndPoint()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls nodes = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/nodes", GeomType.Point, "FROM_STATEID", FieldType.String);
            SFeatureCls arcs = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/arcs", GeomType.Line, "FROM_STATEID", FieldType.String);
            GdbData.Add(nodes, GdbData.Point(0, 0), "FROM_STATEID", "0");
            GdbData.Add(nodes, GdbData.Point(10, 0), "FROM_STATEID", "0");
            // Node 3 has the same position as node 2 but FROM_STATEID "1".
            GdbData.Add(nodes, GdbData.Point(10, 0), "FROM_STATEID", "1");
            GdbData.Add(arcs, GdbData.Line(0, 0, 10, 0), "FROM_STATEID", "0");
            GdbData.Add(arcs, GdbData.Line(10, 0, 10, 10), "FROM_STATEID", "0");

            // The rectangle spans x from -1 to 11 and y from -1 to 1, so it holds all three nodes.
            // The next one, around (10, 0), meets both arcs.
            Assert.Equal(new long[] { 1, 2, 3 }, BaseGeometryOper.RectAskList(nodes, new Rect(-1, -1, 11, 1)));
            Assert.Equal(new long[] { 1, 2 }, BaseGeometryOper.RectAskList(arcs, new Rect(9, -1, 11, 1)));
            // only lines the rectangle wholly contains
            Assert.Equal(new long[] { 1 }, BaseGeometryOper.RectAskList(arcs, new Rect(-1, -1, 11, 1), SpaQueryMode.Contain));
            // Arc 2 runs from (10,0) to (10,10). Nodes 2 and 3 sit at (10,0), while node 1 at
            // (0,0) is away from it.
            Assert.Equal(new long[] { 2, 3 }, BaseGeometryOper.RectAskList(nodes, arcs, 2, SpaQueryMode.Intersect, 0.5));
            // Arc 2 gives nodes 2 and 3 first. Arc 1 touches all three, but only node 1 is new, so
            // no id repeats.
            Assert.Equal(new long[] { 2, 3, 1 }, BaseGeometryOper.RectAskList(nodes, arcs, new List<long> { 2, 1 }));

            // the state filter keeps only the live node
            Assert.Equal(new long[] { 2 }, BaseGeometryOper.GetPointByDot(nodes, new Dot3D(10, 0, 0)));
            // No node at a dot gives an empty list, not null.
            Assert.Empty(BaseGeometryOper.GetPointByDot(nodes, new Dot3D(5, 5, 0)));
            // Arc 1 is the one whose ends are (0,0) and (10,0). A point class gives no lines.
            Assert.Equal(new long[] { 1 }, BaseGeometryOper.GetLineByLRDot(arcs, new Dot3D(0, 0, 0), new Dot3D(10, 0, 0)));
            Assert.Empty(BaseGeometryOper.GetLineByLRDot(nodes, new Dot3D(0, 0, 0), new Dot3D(10, 0, 0)));

            long lStart = -1, lEnd = -1;
            // Arc 2 starts at (10,0), where node 2 is found rather than node 3. No node lies at
            // (10,10), so the end stays 0.
            Assert.Equal(1, BaseGeometryOper.ArcAskNode(arcs, nodes, 2, ref lStart, ref lEnd));
            Assert.Equal(2, lStart);
            Assert.Equal(0, lEnd);
            Dot3D dot = BaseGeometryOper.GetDotPos(nodes, 2);
            Assert.Equal(10, dot.X);
            // A line class gives null rather than a dot.
            Assert.Null(BaseGeometryOper.GetDotPos(arcs, 1));
        }

        [Fact]
        public void AreaPerimeterAndLengthFieldsAreAddedAndRecalculated()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls regs = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/regs", GeomType.Region, "NAME", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(0, 0, 2, 3));
            GdbData.Add(regs, GdbData.Rect(5, 5, 1, 1));
            // mpArea and mpPerimeter are added after NAME. The 2 × 3 rectangle gives area 6 and
            // perimeter 10, and the unit square gives area 1.
            Assert.True(BaseToolOper.bridadorClsRecalcDefault(regs));
            Assert.Equal(new[] { "NAME", "mpArea", "mpPerimeter" }, GdbTests.Names(regs.Fields));
            Assert.Equal(new object[] { 6.0, 10.0 }, new[] { regs.GetAtt(1).get_FldVal("mpArea"), regs.GetAtt(1).get_FldVal("mpPerimeter") });
            Assert.Equal(1.0, regs.GetAtt(2).get_FldVal("mpArea"));

            // a stale value is set right again for the given ids only
            BaseToolOper.AttSetBat(regs, "mpArea", "99");
            // Only id 2 is recalculated, and the result counts the records done. Id 1 keeps 99.
            Assert.Equal(1, BaseToolOper.bridadorClsRecalcDefault(regs, new List<long> { 2 }));
            Assert.Equal(new object[] { 99.0, 1.0 }, new[] { regs.GetAtt(1).get_FldVal("mpArea"), regs.GetAtt(2).get_FldVal("mpArea") });
            // A null record set recalculates every record, 2 here.
            Assert.Equal(2, BaseToolOper.bridadorClsRecalcDefault(regs, (RecordSet)null));
            Assert.Equal(6.0, regs.GetAtt(1).get_FldVal("mpArea"));

            SFeatureCls lins = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/lins", GeomType.Line, "NAME", FieldType.String);
            // The segments are 5 and 6 long, so mpLength is 11. The Ex form also adds mpLayer.
            GdbData.Add(lins, GdbData.Line(0, 0, 3, 4, 3, 10));
            Assert.True(BaseToolOper.bridadorClsRecalcDefaultEx(lins));
            Assert.Equal(new[] { "NAME", "mpLength", "mpLayer" }, GdbTests.Names(lins.Fields));
            Assert.Equal(11.0, lins.GetAtt(1).get_FldVal("mpLength"));

            // Going by URL adds mpLayer to the region class too. The acls URL names no existing
            // class and gives false.
            Assert.True(BaseToolOper.bridadorClsRecalcDefaultByURL(strUrl + "/sfcls/regs"));
            Assert.Equal(new[] { "NAME", "mpArea", "mpPerimeter", "mpLayer" }, GdbTests.Names(regs.Fields));
            Assert.False(BaseToolOper.bridadorClsRecalcDefaultByURL(strUrl + "/acls/regs"));
        }
    }
}
