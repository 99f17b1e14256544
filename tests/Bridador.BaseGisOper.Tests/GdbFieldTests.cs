/*
 * Checks the BaseFldOper field operations on a simple feature class, an annotation class and an
 * object class, each made in a fresh database through GdbData. Each test builds its own classes,
 * changes fields through the helpers, and then reads back field order, names, aliases and values.
 * RegionDefaultsAndLayerIndex also covers the BaseClsOper area and perimeter defaults and spatial
 * indexes on a region class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
    /// Fields of the three class kinds: append, insert, rename, delete, aliases, relations,
    /// default values, layer index.
    /// </summary>
    public class GdbFieldTests
    {
        [Fact]
        public void FieldsAreAppendedInsertedRenamedAndDeletedOnEachClassKind()
        {
            string strUrl = GdbData.NewGdb();
            // The URL segment sfcls, acls or ocls picks the class kind. The object class is given
            // GeomType.Default.
            SFeatureCls sfcls = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/s", GeomType.Point, "NAME", FieldType.String);
            AnnotationCls acls = (AnnotationCls)GdbData.NewCls(strUrl + "/acls/a", GeomType.Anno, "NAME", FieldType.String);
            ObjectCls ocls = (ObjectCls)GdbData.NewCls(strUrl + "/ocls/o", GeomType.Default, "NAME", FieldType.String);
            // Each class is new, so each first feature is id 1, which the later GetAtt(1) calls
            // rely on.
            GdbData.Add(sfcls, GdbData.Point(1, 2), "NAME", "p");
            GdbData.Add(acls, GdbData.Text("abc", 1, 2), "NAME", "t");
            // An object class record has no geometry, so null is passed.
            GdbData.Add(ocls, null, "NAME", "r");

            // The expected results match the field count after each change: NAME plus RATE gives
            // 2, and CODE gives 3 below. Only the sfcls call passes an alias and a default of 0.5.
            Assert.Equal(2, BaseFldOper.bridadorAppendFld(sfcls, "RATE", FieldType.real8, 1, 10, 3, "比率", 0.5));
            Assert.Equal(2, BaseFldOper.bridadorAppendFld(acls, "RATE", FieldType.real8, 1, 10));
            Assert.Equal(2, BaseFldOper.bridadorAppendFld(ocls, "RATE", FieldType.real8, 1, 10));
            // "rate" differs from RATE only in case, and -1 is expected, so an append that matches
            // an existing name case-insensitively is refused.
            Assert.Equal(-1, BaseFldOper.bridadorAppendFld(ocls, "rate", FieldType.int4, 1, 10));
            // Position 0 puts CODE first, -1 on acls puts it last, and 1 on ocls puts it between
            // NAME and RATE, as the three name lists below show.
            Assert.Equal(3, BaseFldOper.bridadorInsertFld(sfcls, 0, "CODE", FieldType.int4, 1, 8));
            Assert.Equal(3, BaseFldOper.bridadorInsertFld(acls, -1, "CODE", FieldType.int4, 1, 8, 0, "编码"));
            // The cast to IVectorCls picks that overload rather than the ObjectCls one.
            Assert.Equal(3, BaseFldOper.bridadorInsertFld((IVectorCls)ocls, 1, "CODE", FieldType.int4, 1, 8));
            Assert.Equal(new[] { "CODE", "NAME", "RATE" }, GdbTests.Names(sfcls.Fields));
            Assert.Equal(new[] { "NAME", "RATE", "CODE" }, GdbTests.Names(acls.Fields));
            Assert.Equal(new[] { "NAME", "CODE", "RATE" }, GdbTests.Names(ocls.Fields));
            Assert.Equal(0.5, sfcls.Fields.GetItem("RATE").GetExtField().DefVal);
            // Index 2 is RATE once CODE sits at 0. A field with no alias gives back its name, as
            // index 1 (NAME) shows.
            Assert.Equal("比率", BaseFldOper.bridadorGetAlais(sfcls, 2));
            Assert.Equal("NAME", BaseFldOper.bridadorGetAlais(sfcls, 1));

            // a renamed field keeps its values
            Assert.Equal(1, BaseFldOper.bridadorReNameFld(sfcls, "name", "TITLE"));
            // The result is the renamed field's index: NAME is at 1 in sfcls (CODE, NAME, RATE)
            // but at 0 in acls and ocls. The lowercase "name" above still finds NAME.
            Assert.Equal(0, BaseFldOper.bridadorReNameFld(acls, "NAME", "TITLE"));
            Assert.Equal(0, BaseFldOper.bridadorReNameFld((IVectorCls)ocls, "NAME", "TITLE"));
            Assert.Equal("p", sfcls.GetAtt(1).get_FldVal("TITLE"));
            Assert.Equal("t", acls.GetAtt(1).get_FldVal("TITLE"));
            // A field that is not found gives -1.
            Assert.Equal(-1, BaseFldOper.bridadorReNameFld(ocls, "NONE", "X"));

            Assert.True(BaseFldOper.bridadorDelFld(sfcls, "CODE"));
            // The true flag looks the field up by alias, here the alias given to CODE when it was
            // inserted into acls.
            Assert.True(BaseFldOper.bridadorDelFld(acls, "编码", true));
            Assert.True(BaseFldOper.bridadorDelFld((IVectorCls)ocls, "code"));
            // CODE is already gone from ocls, so a second delete gives false.
            Assert.False(BaseFldOper.bridadorDelFld(ocls, "CODE"));
            Assert.Equal(new[] { "TITLE", "RATE" }, GdbTests.Names(sfcls.Fields));
            Assert.Equal(new[] { "TITLE", "RATE" }, GdbTests.Names(acls.Fields));
            Assert.Equal(new[] { "TITLE", "RATE" }, GdbTests.Names(ocls.Fields));
            // Field 0 of ocls is now TITLE, the renamed NAME, and still holds "r".
            Assert.Equal("r", ocls.GetAtt(1).get_FldVal(0));
        }

        [Fact]
        public void AliasesAreSetRenamedAndFoundOnEachClassKind()
        {
            string strUrl = GdbData.NewGdb();
            SFeatureCls sfcls = (SFeatureCls)GdbData.NewCls(strUrl + "/sfcls/s", GeomType.Region, "A", FieldType.String, "B", FieldType.String);
            AnnotationCls acls = (AnnotationCls)GdbData.NewCls(strUrl + "/acls/a", GeomType.Anno, "A", FieldType.String, "B", FieldType.String);
            ObjectCls ocls = (ObjectCls)GdbData.NewCls(strUrl + "/ocls/o", GeomType.Default, "B", FieldType.String, "C", FieldType.String);

            // By name, matched case-insensitively ("a" finds A), and below by index, where 1 is B
            // in acls.
            Assert.True(BaseFldOper.bridadorSetAlais(sfcls, "a", "甲"));
            Assert.True(BaseFldOper.bridadorSetAlais(acls, 1, "乙"));
            Assert.False(BaseFldOper.bridadorSetAlais(ocls, "NONE", "丙"));
            // The result counts the aliases set: B and C exist, D does not, so 2.
            Assert.Equal(2, BaseFldOper.bridadorSetAlais(ocls, new Hashtable { { "B", "乙" }, { "C", "丙" }, { "D", "丁" } }));
            Assert.Equal("乙", BaseFldOper.bridadorGetAlais(ocls, 0));
            Assert.Equal("丙", BaseFldOper.bridadorGetAlais(ocls, 1));
            // With true the lookup is by alias, so the alias of C gives 1, while "c" is no alias
            // and gives -1. Without the flag, "c" matches the name C case-insensitively.
            Assert.Equal(1, BaseFldOper.bridadorGetFieldNo(ocls, "丙", true));
            Assert.Equal(-1, BaseFldOper.bridadorGetFieldNo(ocls, "c", true));
            Assert.Equal(1, BaseFldOper.bridadorGetFieldNo(ocls, "c"));

            // renaming an alias keeps the field name
            Assert.Equal(0, BaseFldOper.bridadorReNameFld(sfcls, "甲", "甲甲", true));
            Assert.Equal("甲甲", BaseFldOper.bridadorGetAlais(sfcls, 0));
            Assert.Equal("A", sfcls.Fields.GetItem(0).FieldName);

            // by name: target positions to source positions; by alias only where both have one
            Hashtable htNames = BaseFldOper.GetRelation(sfcls, null);
            // A null second argument gives null rather than an empty table.
            Assert.Null(htNames);
            // ocls has B and C, and sfcls has A and B. Only B is shared, at ocls 0 and sfcls 1, so
            // the table holds the single pair 0 → 1.
            htNames = BaseFldOper.GetRelation(ocls.Fields, sfcls.Fields);
            Assert.Equal(1, htNames.Count);
            Assert.Equal(1, htNames[0]);
            // acls has an alias only on B (index 1). ocls has aliases on B (0) and C (1). The one
            // shared alias maps acls 1 to ocls 0.
            Hashtable htAlias = BaseFldOper.GetRelation(acls.Fields, ocls.Fields, true);
            Assert.Equal(1, htAlias.Count);
            Assert.Equal(0, htAlias[1]);
        }

        [Fact]
        public void DefaultValuesFillEmptyFieldsOnly()
        {
            string strUrl = GdbData.NewGdb();
            ObjectCls ocls = (ObjectCls)GdbData.NewCls(strUrl + "/ocls/o", GeomType.Default, "NAME", FieldType.String);
            GdbData.Add(ocls, null, "NAME", "r");
            // The second record is left with no values, so only it has empty fields to fill.
            GdbData.Add(ocls, null);
            // LEVEL gets a default of 3 (the last argument) and no alias.
            Assert.Equal(2, BaseFldOper.bridadorAppendFld(ocls, "LEVEL", FieldType.int4, 1, 8, 0, null, 3));
            Fields flds = ocls.Fields;
            Field fld = flds.GetItem("NAME");
            // NAME's default is set through its ExtField, then SetItem and the Fields assignment
            // put it on the class. The stored "r" is left as it was.
            ExtField ext = new ExtField(fld.FieldType, 0);
            ext.DefVal = "none";
            fld.SetExtField(ext);
            flds.SetItem("NAME", fld);
            ocls.Fields = flds;
            Assert.Equal("r", ocls.GetAtt(1).get_FldVal("NAME"));

            // Only empty values are filled: record 1 keeps "r" and gets LEVEL 3, while record 2
            // gets "none" and 3.
            Assert.True(BaseFldOper.CalFldDefaultVal(ocls));
            Assert.Equal(new object[] { "r", 3 }, new[] { ocls.GetAtt(1).get_FldVal(0), ocls.GetAtt(1).get_FldVal(1) });
            Assert.Equal(new object[] { "none", 3 }, new[] { ocls.GetAtt(2).get_FldVal(0), ocls.GetAtt(2).get_FldVal(1) });
            // With NAME listed and true, NAME is written even where it holds a value, so record 1
            // now reads "none".
            Assert.True(BaseFldOper.CalFldDefaultVal(ocls, new List<string> { "NAME" }, true));
            Assert.Equal("none", ocls.GetAtt(1).get_FldVal(0));
            // no listed field carries a default
            Assert.False(BaseFldOper.CalFldDefaultVal(GdbData.NewCls(strUrl + "/ocls/p", GeomType.Default, "X", FieldType.String)));
        }

        [Fact]
        public void RegionDefaultsAndLayerIndex()
        {
            string strUrl = GdbData.NewGdb();
            IVectorCls vcls;
            DataBase db = DataBase.OpenByURL(strUrl);
            // eGTRegion makes a region class, returned through vcls.
            BaseClsOper.bridadorNewCls("regs", db, GeomType.eGTRegion, null, 0, out vcls);
            SFeatureCls sfcls = (SFeatureCls)vcls;
            Fields flds = sfcls.Fields;
            // The FromStateID and ToStateID fields from BaseFldOper are added before any feature
            // is appended.
            flds.AppendField(BaseFldOper.FromStateID);
            flds.AppendField(BaseFldOper.ToStateID);
            sfcls.Fields = flds;
            // 1600 rectangles, 1 wide and 2 high, on a 40 × 40 grid: column i % 40 and row i / 40.
            // Rows step by 1, so each rectangle overlaps the row above it, and the last, i = 1599,
            // sits at (39, 39).
            for (int i = 0; i < 1600; i++)
            {
                sfcls.Append(GdbData.Rect(i % 40, i / 40, 1, 2));
            }
            BaseClsOper.UpdateDefValueOfCls(sfcls);
            // Id 1600 is the last rectangle: area 1 × 2 = 2 and perimeter 2 × (1 + 2) = 6.
            Assert.Equal(2.0, sfcls.GetAtt(1600).get_FldVal("mpArea"));
            Assert.Equal(6.0, sfcls.GetAtt(1600).get_FldVal("mpPerimeter"));

            // A region class gets both the eTDivIndex and eTAttDataIndex indexes. An object class
            // with no geometry gives false below.
            Assert.True(BaseClsOper.CreateLayerIndex(sfcls));
            Assert.True(sfcls.HasSIndex(SIndexType.eTDivIndex));
            Assert.True(sfcls.HasSIndex(SIndexType.eTAttDataIndex));
            Assert.False(BaseClsOper.CreateLayerIndex(GdbData.NewCls(strUrl + "/ocls/o", GeomType.Default)));
        }
    }
}
