using System;
using System.Collections.Generic;
using System.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoMap;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Restyling features of local classes: by filter, key field, IDs and batch; styles
    /// copied between classes. Local data has no connection string, so the SQL paths are never
    /// taken.
    /// </summary>
    public class MapStyleTests
    {
        /// <summary>
        /// Regions 1-4 with DLBM 011, 012, 011, 013 and CODE 1, 2, 3, 3.
        /// </summary>
        static IVectorCls Parcels(string strGdb, string strName = "parcels")
        {
            IVectorCls vcls = GdbData.NewCls(strGdb + "/sfcls/" + strName, GeomType.Region, "DLBM", FieldType.String, "CODE", FieldType.fldInt, "DAY", FieldType.dtDate);
            string[] codes = { "011", "012", "011", "013" };
            int[] nums = { 1, 2, 3, 3 };
            for (int i = 0; i < codes.Length; i++)
            {
                GdbData.Add(vcls, GdbData.Rect(i * 10, 0, 5, 5), "DLBM", codes[i], "CODE", nums[i]);
            }
            return vcls;
        }

        static RegInfo Reg(int nFillClr, int nPatID = 7)
        {
            return new RegInfo { FillClr = nFillClr, PatID = nPatID };
        }

        static RegInfo InfoOf(IVectorCls vcls, long lOid)
        {
            IGeometry geo;
            MapGIS.GeoObjects.Att.Record rcd;
            GeomInfo info;
            Assert.True(((VectorClsBase)vcls).Get(lOid, out geo, out rcd, out info));
            return (RegInfo)info;
        }

        /// <summary>
        /// Fill colours of features 1-4.
        /// </summary>
        static int[] Fills(IVectorCls vcls)
        {
            return Enumerable.Range(1, 4).Select(i => InfoOf(vcls, i).FillClr).ToArray();
        }

        [Fact]
        public void FeaturesAreRestyledByFilterKeyFieldAndIds()
        {
            IVectorCls vcls = Parcels(GdbData.NewGdb());
            int[] before = Fills(vcls);
            Assert.Equal(2, BaseGeoInfoOper.UpdateGeomInfo(vcls, "DLBM='011'", Reg(5)));
            Assert.Equal(new[] { 5, before[1], 5, before[3] }, Fills(vcls));
            Assert.Equal(7, InfoOf(vcls, 1).PatID);

            // a numeric key field takes an unquoted value, a string one a quoted value
            Assert.Equal(2, BaseGeoInfoOper.UpdateGeomInfo(vcls, "CODE", "3", Reg(6)));
            Assert.Equal(new[] { 5, before[1], 6, 6 }, Fills(vcls));
            Assert.Equal(1, BaseGeoInfoOper.UpdateGeomInfo(vcls, "DLBM", "012", Reg(8)));
            Assert.Equal(new[] { 5, 8, 6, 6 }, Fills(vcls));

            // the filter is narrowed to the given IDs
            Assert.Equal(1, BaseGeoInfoOper.UpdateGeomInfo(vcls, Reg(9), "DLBM='011'", new List<long> { 3, 4 }));
            Assert.Equal(new[] { 5, 8, 9, 6 }, Fills(vcls));
            Assert.Equal(1, BaseGeoInfoOper.UpdateGeomInfo(vcls, new List<long> { 1, 2, 4 }, "CODE", "3", Reg(10)));
            Assert.Equal(new[] { 5, 8, 9, 10 }, Fills(vcls));

            // through a layer
            VectorLayer layer = new VectorLayer(VectorLayerType.Feature) { URL = vcls.URL };
            Assert.True(layer.ConnectData());
            Assert.Equal(2, BaseGeoInfoOper.UpdateGeomInfo(layer, "DLBM='011'", Reg(11)));
            Assert.Equal(1, BaseGeoInfoOper.UpdateGeomInfo(layer, "DLBM", "013", Reg(12)));
            Assert.Equal(new[] { 11, 8, 11, 12 }, Fills(vcls));
        }

        [Fact]
        public void MismatchedStylesFieldsAndValuesRestyleNothing()
        {
            IVectorCls vcls = Parcels(GdbData.NewGdb());
            int[] before = Fills(vcls);
            Assert.Equal(0, BaseGeoInfoOper.UpdateGeomInfo(vcls, "DLBM='011'", new LinInfo()));
            Assert.Equal(0, BaseGeoInfoOper.UpdateGeomInfo(vcls, "NONE", "1", Reg(5)));
            // a value that is no number for a numeric field, a field type without a filter format
            Assert.Equal(0, BaseGeoInfoOper.UpdateGeomInfo(vcls, "CODE", "abc", Reg(5)));
            Assert.Null(BaseGeoInfoOper.GetFieldFormatString(vcls, "DAY"));
            Assert.Equal(0, BaseGeoInfoOper.UpdateGeomInfo(vcls, "DAY", "1", Reg(5)));
            // a layer needs a filter; an empty filter on the class restyles every feature
            VectorLayer layer = new VectorLayer(VectorLayerType.Feature) { URL = vcls.URL };
            Assert.True(layer.ConnectData());
            Assert.Equal(0, BaseGeoInfoOper.UpdateGeomInfo(layer, "", Reg(5)));
            Assert.Equal(before, Fills(vcls));
            Assert.Equal(4, BaseGeoInfoOper.UpdateGeomInfo(vcls, "", Reg(5)));
            Assert.Equal(new[] { 5, 5, 5, 5 }, Fills(vcls));
        }

        [Fact]
        public void BatchRestylesEachKeyValueWithItsStyle()
        {
            IVectorCls vcls = Parcels(GdbData.NewGdb());
            int[] before = Fills(vcls);
            Dictionary<string, GeomInfo> styles = new Dictionary<string, GeomInfo> { { "011", Reg(20) }, { "013", Reg(21) }, { "999", Reg(22) } };
            Assert.Equal(3, BaseGeoInfoOper.UpdateGeomInfoBatch(vcls, "DLBM", styles));
            Assert.Equal(new[] { 20, before[1], 20, 21 }, Fills(vcls));
            // numeric keys match the field's text
            Assert.Equal(1, BaseGeoInfoOper.UpdateGeomInfoBatch(vcls, "CODE", new Dictionary<string, GeomInfo> { { "2", Reg(23) }, { "3.0", Reg(24) } }, RegInfoOperType.ColorAndSymbol, false));
            Assert.Equal(new[] { 20, 23, 20, 21 }, Fills(vcls));
            // one style of the wrong kind refuses the whole batch
            Assert.Equal(0, BaseGeoInfoOper.UpdateGeomInfoBatch(vcls, "DLBM", new Dictionary<string, GeomInfo> { { "011", Reg(25) }, { "012", new PntInfo() } }));
            Assert.Equal(0, BaseGeoInfoOper.UpdateGeomInfoBatch(vcls, "NONE", styles));

            // with no ID list the whole class is batched; an empty list restyles nothing
            Assert.Equal(1, BaseGeoInfoOper.UpdateGeomInfoMult(vcls, new List<long>(), "DLBM", styles));
            Assert.Equal(new[] { 20, 23, 20, 21 }, Fills(vcls));
            Assert.Equal(1, BaseGeoInfoOper.UpdateGeomInfoMult(vcls, null, "DLBM", new Dictionary<string, GeomInfo> { { "012", Reg(26) } }));
            Assert.Equal(new[] { 20, 26, 20, 21 }, Fills(vcls));
            // with an ID list only those features are restyled, each by its key value
            Dictionary<string, GeomInfo> byCode = new Dictionary<string, GeomInfo> { { "1", Reg(41) }, { "2", Reg(42) }, { "3", Reg(43) } };
            Assert.Equal(2, BaseGeoInfoOper.UpdateGeomInfoMult(vcls, new List<long> { 1, 2 }, "CODE", byCode));
            Assert.Equal(new[] { 41, 42, 20, 21 }, Fills(vcls));
        }

        [Fact]
        public void RegionStylesKeepOnlyTheColourOrOnlyTheSymbol()
        {
            IVectorCls vcls = Parcels(GdbData.NewGdb());
            Assert.Equal(2, BaseGeoInfoOper.UpdateGeomInfo(vcls, "DLBM='011'", Reg(5, 7), RegInfoOperType.Color));
            Assert.Equal(0, InfoOf(vcls, 1).PatID);
            Assert.Equal(5, InfoOf(vcls, 1).FillClr);

            // only the symbol: the fill becomes white, colour 9 without a symbol library
            Assert.Equal(1, BaseGeoInfoOper.UpdateGeomInfo(vcls, "DLBM='012'", Reg(5, 7), RegInfoOperType.Symbol));
            Assert.Equal(9, InfoOf(vcls, 2).FillClr);
            Assert.Equal(7, InfoOf(vcls, 2).PatID);
            // with the class's symbol library, its colour nearest to white
            SystemLibrary sysLib = new SystemLibrary(Guid.NewGuid());
            sysLib.GetColorLibrary().Append(0, 0, 0);
            sysLib.GetColorLibrary().Append(250, 250, 240);
            sysLib.GetColorLibrary().Append(255, 0, 0);
            SystemLibrarys.GetSystemLibrarys().Append(sysLib);
            vcls.ModelName = sysLib.Guid.ToString();
            Assert.Equal(1, BaseGeoInfoOper.UpdateGeomInfo(vcls, "DLBM='013'", Reg(5, 7), RegInfoOperType.Symbol));
            Assert.Equal(2, InfoOf(vcls, 4).FillClr);
        }

        [Fact]
        public void StylesAreCopiedBetweenClassesByMatchingValues()
        {
            string strGdb = GdbData.NewGdb();
            IVectorCls mod = Parcels(strGdb, "model");
            BaseGeoInfoOper.UpdateGeomInfo(mod, "DLBM='011'", Reg(30));
            BaseGeoInfoOper.UpdateGeomInfo(mod, "DLBM='013'", Reg(31));
            Dictionary<string, GeomInfo> infos = BaseGeoInfoOper.GetInfosFromCls(mod, "DLBM", null);
            Assert.Equal(new[] { "011", "012", "013" }, infos.Keys.ToArray());
            Assert.Equal(30, ((RegInfo)infos["011"]).FillClr);
            Assert.Equal(new[] { "011" }, BaseGeoInfoOper.GetInfosFromCls(mod, "DLBM", "CODE=1").Keys.ToArray());

            IVectorCls des = GdbData.NewCls(strGdb + "/sfcls/target", GeomType.Region, "DL", FieldType.String);
            foreach (string strCode in new[] { "013", "011", "999" })
            {
                GdbData.Add(des, GdbData.Rect(0, 0, 1, 1), "DL", strCode);
            }
            Assert.Equal(2, BaseGeoInfoOper.BatUpdateGeomInfo(mod, des, "DLBM", "DL"));
            Assert.Equal(31, InfoOf(des, 1).FillClr);
            Assert.Equal(30, InfoOf(des, 2).FillClr);
            // through a layer, limited by a filter on the model class
            BaseGeoInfoOper.UpdateGeomInfo(mod, "DLBM='011'", Reg(32));
            VectorLayer layer = new VectorLayer(VectorLayerType.Feature) { URL = des.URL };
            Assert.True(layer.ConnectData());
            Assert.Equal(1, BaseGeoInfoOper.BatUpdateGeomInfo(mod, layer, "DLBM", "DL", false, "CODE=1"));
            Assert.Equal(32, InfoOf(des, 2).FillClr);
            Assert.Equal(31, InfoOf(des, 1).FillClr);

            // classes of other geometry, or a missing field, copy nothing
            IVectorCls lines = GdbData.NewCls(strGdb + "/sfcls/lines", GeomType.Line, "DL", FieldType.String);
            Assert.Equal(0, BaseGeoInfoOper.BatUpdateGeomInfo(mod, lines, "DLBM", "DL"));
            Assert.Equal(0, BaseGeoInfoOper.BatUpdateGeomInfo(mod, des, "DLBM", "NONE"));
            Assert.Null(BaseGeoInfoOper.GetInfosFromCls(mod, "NONE", null));
        }
    }
}
