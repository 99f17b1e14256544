/*
 * Labels region features with text annotation that follows a named format. It also checks
 * AnnTextFormat on its own: how the field pieces A to D and the combined piece E are placed around
 * a point, and how field text is looked up in a code dictionary and cut to length. Expected anchor
 * X values are the left ends of the pieces, which is the centre minus half the text width.
 */
using System.Collections.Generic;
using System.Linq;
using Bridador.BaseGisOper;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Att;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using Xunit;

namespace Bridador.BaseGisOper.Tests
{
    /// <summary>
    /// Regions labelled with annotation laid out from a configured format.
    /// </summary>
    public class MapAnnTests
    {
        /// <summary>
        /// Compares the text exactly and the anchor to six decimal places.
        /// </summary>
        static void AssertAnno(string strText, double dX, double dY, TextAnno anno)
        {
            Assert.Equal(strText, anno.Text);
            Assert.Equal(dX, anno.AnchorDot.X, 6);
            Assert.Equal(dY, anno.AnchorDot.Y, 6);
        }

        [Fact]
        public void RegionIsLabelledFromTheShippedFormatWithDictionaryNames()
        {
            // the shipped AnnStyle.xml: 地类图斑注记 shows /TBBH/DLBM/ in 4x4 characters, DLBM named
            // through the 地类 dictionary of the system database
            string strGdb = GdbData.NewGdb();
            // GdbData.Rect acts as origin plus width and height, so the first region spans 0..100
            // by 0..100 and the second 200..240 by 0..10.
            IVectorCls regs = GdbData.NewCls(strGdb + "/sfcls/地类图斑", GeomType.Region, "TBBH", FieldType.String, "DLBM", FieldType.String);
            GdbData.Add(regs, GdbData.Rect(0, 0, 100, 100), "TBBH", "12", "DLBM", "011");
            GdbData.Add(regs, GdbData.Rect(200, 0, 40, 10), "TBBH", "13", "DLBM", "099");
            AnnotationCls anns = (AnnotationCls)GdbData.NewCls(strGdb + "/acls/地类图斑注记", GeomType.Anno, "TXT", FieldType.String);

            // The last argument is the id of the feature to label. The call returns 1 and adds one
            // annotation.
            Assert.Equal(1, BaseToolOper.GenerateAnnClsByRegSF("地类图斑注记", anns, (SFeatureCls)regs, 1));
            Assert.Equal(1, anns.Count);
            TextAnno anno = (TextAnno)anns.GetGeometry(1);
            // seven characters 4 wide, centred on the label point (50, 50)
            AssertAnno("/12/水田/", 50 - 14, 50, anno);
            Assert.Equal(4, anno.Height);
            // The right end is 36 + 7 × 4 = 64.
            Assert.Equal(64, anno.CalRect().XMax, 6);
            // a code missing from the dictionary is shown as it is
            Assert.Equal(1, BaseToolOper.GenerateAnnClsByRegSF("地类图斑注记", anns, (SFeatureCls)regs, 2));
            // "/13/099/" has eight characters, 32 wide, centred on the second region's centre
            // (220, 5), so the text starts at 204.
            AssertAnno("/13/099/", 220 - 16, 5, (TextAnno)anns.GetGeometry(2));

            // Ids 0 and 3 name no feature and add nothing.
            Assert.Equal(0, BaseToolOper.GenerateAnnClsByRegSF("地类图斑注记", anns, (SFeatureCls)regs, 0));
            Assert.Equal(0, BaseToolOper.GenerateAnnClsByRegSF("地类图斑注记", anns, (SFeatureCls)regs, 3));
            IVectorCls lines = GdbData.NewCls(strGdb + "/sfcls/lines", GeomType.Line, "TBBH", FieldType.String);
            GdbData.Add(lines, GdbData.Line(0, 0, 10, 10));
            // A line class gets no label, and the count stays at the two annotations made above.
            Assert.Equal(0, BaseToolOper.GenerateAnnClsByRegSF("地类图斑注记", anns, (SFeatureCls)lines, 1));
            Assert.Equal(2, anns.Count);
        }

        [Fact]
        public void EachFormatLaysItsPiecesOutAroundThePoint()
        {
            AnnTextFormat fmt = new AnnTextFormat
            {
                StrFldA = "TBBH",
                StrFldB = "DLBM",
                StrFldC = "DLMC",
                StrFldD = "QS",
                textAnnInfo = new TextAnnInfo { Width = 2, Height = 3, IsHzpl = true },
            };
            fmt.AnnFromFlds.Add(new StruAnnFromFld { strFldName = "QS", iSubLength = 2 });
            Dot dot = new Dot(100, 50);
            // widths: A 4, B 6, C 2, D 4 (cut to two characters), E "/12/011/" 16
            fmt.FormatType = EnumFormatType.A;
            // A alone is 4 wide and is centred on x = 100, so it starts at 98.
            AssertAnno("12", 98, 50, fmt.GeneratetextAnn(dot, "12", "011", "7", "abcd").Single());
            fmt.FormatType = EnumFormatType.AB;
            List<TextAnno> annos = fmt.GeneratetextAnn(dot, "12", "011", "7", "abcd");
            // A and B are laid side by side, 4 + 6 = 10 wide starting at 95, so B starts at 95 + 4
            // = 99.
            AssertAnno("12", 95, 50, annos[0]);
            AssertAnno("011", 99, 50, annos[1]);
            fmt.FormatType = EnumFormatType.ADivB;
            // The empty A shows as a space between the slashes. The seven characters are 14 wide,
            // so the text starts at 100 - 7 = 93.
            AssertAnno("/ /011/", 93, 50, fmt.GeneratetextAnn(dot, "", "011", "7", "abcd").Single());
            fmt.FormatType = EnumFormatType.ABC;
            annos = fmt.GeneratetextAnn(dot, "12", "011", "7", "abcd");
            // E and C together start at 91; E is 16 wide and C follows at 108.
            AssertAnno("/12/011/", 91, 50, annos[0]);
            AssertAnno("7", 108, 50, annos[1]);
            // D is centred over E, half of E's height above the point; E and C half of D's below
            fmt.FormatType = EnumFormatType.ABCD;
            annos = fmt.GeneratetextAnn(dot, "12", "011", "7", "abcd");
            Assert.Equal(3, annos.Count);
            AssertAnno("/12/011/", 91, 48.5, annos[0]);
            AssertAnno("7", 108, 48.5, annos[1]);
            // E's centre is 91 + 8 = 99, so the 4-wide D starts at 97. The two rows sit 1.5, half
            // the height of 3, below and above y = 50.
            AssertAnno("ab", 97, 51.5, annos[2]);
        }

        /// <summary>
        /// GetAnnFldText takes the rule whose field name matches, replaces the code by its
        /// dictionary name when asked, then cuts the text to iSubLength characters.
        /// </summary>
        [Fact]
        public void FieldTextIsLookedUpThenCut()
        {
            AnnTextFormat fmt = new AnnTextFormat();
            List<StruAnnFromFld> rules = new List<StruAnnFromFld>
            {
                new StruAnnFromFld { strFldName = "DLBM", bLookUpDic = true, strCodeType = "地类", iSubLength = 1 },
                new StruAnnFromFld { strFldName = "QS", iSubLength = 9 },
            };
            // With the dictionary lookup on, 013 is replaced by its dictionary name and then cut
            // to the first character.
            Assert.Equal("旱", fmt.GetAnnFldText("DLBM", "013", rules));
            // 099 has no dictionary entry, so the code itself is cut to one character.
            Assert.Equal("0", fmt.GetAnnFldText("DLBM", "099", rules));
            // A cut length of 9 is longer than abcd, so the text stays whole.
            Assert.Equal("abcd", fmt.GetAnnFldText("QS", "abcd", rules));
            // A field with no rule is returned unchanged, as is any field when the rule list is
            // null.
            Assert.Equal("abcd", fmt.GetAnnFldText("OTHER", "abcd", rules));
            Assert.Equal("013", fmt.GetAnnFldText("DLBM", "013", null));
            // an empty value with the default empty rule list stays empty
            Assert.Null(fmt.GetAnnFldText("QS", null, fmt.AnnFromFlds));
        }

        /// <summary>
        /// The dictionary is read from the system database under a copied configuration. After the
        /// lookup no handle to SysDB.db may remain open.
        /// </summary>
        [Fact]
        public void DictionaryLookupLeavesNoConnectionOpen()
        {
            // The using block disposes the copied configuration when the test ends, even if an
            // assertion fails.
            using (ConfigCopy cfg = new ConfigCopy())
            {
                List<StruAnnFromFld> rules = new List<StruAnnFromFld>
                {
                    new StruAnnFromFld { strFldName = "DLBM", bLookUpDic = true, strCodeType = "地类" },
                };
                Assert.Equal("水田", new AnnTextFormat().GetAnnFldText("DLBM", "011", rules));
                Assert.Equal(0, MapTileTests.OpenHandles(cfg.PathOf("SysDB.db")));
            }
        }
    }
}
