/*
 * Builds map text annotations for a point from up to four field values and places them in one of
 * several fixed layouts chosen by FormatType. GeneratetextAnn turns each raw value into display
 * text through GetAnnFldText, which can cut it short or replace a code with its name from a
 * dictionary table. It then measures every note with CalRect and shifts the anchors so the group
 * sits around the given dot. Shared style comes from textAnnInfo and per-field rules come from
 * AnnFromFlds, so textAnnInfo should be set before generating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MapGIS.GeoObjects;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoObjects.Info;
using MapGIS.RasAnalysis;
using Bridador.BaseOper;
using System.Windows.Forms;
using MapGIS.GeoDataBase;

namespace Bridador.BaseGisOper
{
    public class AnnTextFormat
    {
        public string StrAnnLyr = null;
        public string StrAnnStyleName = null;
        public string StrRegLyr = null;
        /// <summary>
        /// These field names are compared with StruAnnFromFld.strFldName to pick the rule for each
        /// of the four values; a null name matches only a rule whose name is also null.
        /// </summary>
        public string StrFldA = null;
        public string StrFldB = null;
        public string StrFldC = null;
        public string StrFldD = null;
        /// <summary>
        /// Selects which notes GeneratetextAnn returns and where it places them; any value its
        /// switch does not handle yields an empty list.
        /// </summary>
        public EnumFormatType FormatType = EnumFormatType.A;
        /// <summary>
        /// Style applied to every generated note; the ABC and ABCD layouts also read its Width as
        /// the gap before C, so it must not be null for those layouts.
        /// </summary>
        public TextAnnInfo textAnnInfo = null;
        /// <summary>
        /// GetAnnFldText searches these rules; a later rule with the same field name overrides an
        /// earlier rule's length, unless a dictionary lookup ends the search first.
        /// </summary>
        public List<StruAnnFromFld> AnnFromFlds = new List<StruAnnFromFld>();      //注记表达式

        //生成Text  距离等根据文字大小计算得出
        public List<TextAnno> GeneratetextAnn(Dot dot, string strFldValA, string strFldValB, string strFldValC, string strFldValD)
        {
            // Every note is first built at the origin so that CalRect gives its size on its own;
            // the switch then moves only the notes it returns.
            List<TextAnno> lstTextAnn = new List<TextAnno>();
            TextAnno textAnnA = new TextAnno();
            textAnnA.Text = GetAnnFldText(StrFldA, strFldValA, AnnFromFlds);
            textAnnA.AnchorDot = new Dot(0, 0);
            textAnnA.SetAnnInfo(textAnnInfo);

            TextAnno textAnnB = new TextAnno();
            textAnnB.Text = GetAnnFldText(StrFldB, strFldValB, AnnFromFlds);
            textAnnB.AnchorDot = new Dot(0, 0);
            textAnnB.SetAnnInfo(textAnnInfo);

            TextAnno textAnnC = new TextAnno();
            textAnnC.Text = GetAnnFldText(StrFldC, strFldValC, AnnFromFlds);
            textAnnC.AnchorDot = new Dot(0, 0);
            textAnnC.SetAnnInfo(textAnnInfo);

            TextAnno textAnnD = new TextAnno();
            textAnnD.Text = GetAnnFldText(StrFldD, strFldValD, AnnFromFlds);
            textAnnD.AnchorDot = new Dot(0, 0);
            textAnnD.SetAnnInfo(textAnnInfo);

            // E joins A and B as "/A/B/", and an empty or null part becomes a single space so the
            // slashes stay: A "12" with B empty gives "/12/ /".
            TextAnno textAnnE = new TextAnno();
            string strA = GetAnnFldText(StrFldA, strFldValA, AnnFromFlds);
            string strB = GetAnnFldText(StrFldB, strFldValB, AnnFromFlds);
            if (strA == null || strA == "")
            {
                strA = " ";
            }
            if (strB == null || strB == "")
            {
                strB = " ";
            }
            textAnnE.Text = "/" + strA + "/" + strB + "/";
            textAnnE.AnchorDot = new Dot(0, 0);
            textAnnE.SetAnnInfo(textAnnInfo);

            // The widths and heights come from the measured rectangles, so placement follows the
            // actual text length and character size.
            Rect rectA = textAnnA.CalRect();
            Rect rectB = textAnnB.CalRect();
            Rect rectC = textAnnC.CalRect();
            Rect rectD = textAnnD.CalRect();
            Rect rectE = textAnnE.CalRect();
            float fAWidth = (float)(rectA.XMax - rectA.XMin);
            float fBWidth = (float)(rectB.XMax - rectB.XMin);
            float fCWidth = (float)(rectC.XMax - rectC.XMin);
            float fDWidth = (float)(rectD.XMax - rectD.XMin);
            float fEWidth = (float)(rectE.XMax - rectE.XMin);
            float fAHeight = (float)(rectA.YMax - rectA.YMin);
            float fBHeight = (float)(rectB.YMax - rectB.YMin);
            float fCHeight = (float)(rectC.YMax - rectC.YMin);
            float fDHeight = (float)(rectD.YMax - rectD.YMin);
            float fEHeight = (float)(rectE.YMax - rectE.YMin);
            switch (FormatType)
            {
                case EnumFormatType.A:
                    // Centres A horizontally on dot: with a width of 10 and X at 100, the anchor
                    // goes to 95.
                    textAnnA.AnchorDot = new Dot(dot.X - fAWidth / 2, dot.Y);
                    lstTextAnn.Add(textAnnA);
                    break;
                case EnumFormatType.AB:
                    // With A width 10, B width 6 and X at 100, A goes to 92 and B to 102, so B
                    // starts where A ends and the pair, 16 wide, is centred on 100.
                    textAnnA.AnchorDot = new Dot(dot.X - fBWidth / 2 - fAWidth / 2, dot.Y);
                    textAnnB.AnchorDot = new Dot(dot.X + fAWidth / 2 - fBWidth / 2, dot.Y);
                    lstTextAnn.Add(textAnnA);
                    lstTextAnn.Add(textAnnB);
                    break;
                case EnumFormatType.ADivB:
                    textAnnE.AnchorDot = new Dot(dot.X - fEWidth / 2, dot.Y);
                    lstTextAnn.Add(textAnnE);
                    break;
                case EnumFormatType.ABC:
                    // Pairs E and C the same way as AB pairs A and B, and adds half a character
                    // width from textAnnInfo to C's X as a gap.
                    textAnnE.AnchorDot = new Dot(dot.X - fCWidth / 2 - fEWidth / 2, dot.Y);
                    textAnnC.AnchorDot = new Dot(dot.X + fEWidth / 2 - fCWidth / 2 + textAnnInfo.Width / 2, dot.Y);
                    lstTextAnn.Add(textAnnE);
                    lstTextAnn.Add(textAnnC);
                    break;
                case EnumFormatType.ABCD:
                    // E and C move by half of D's height, and D moves by half of E's height the
                    // other way, which puts D on a second line; D's X centres it on E's width.
                    textAnnE.AnchorDot = new Dot(
                            dot.X - fCWidth / 2 - fEWidth / 2,
                            dot.Y - fDHeight / 2);
                    textAnnC.AnchorDot = new Dot(
                            dot.X + fEWidth / 2 - fCWidth / 2 + textAnnInfo.Width / 2,
                            textAnnE.AnchorDot.Y);
                    textAnnD.AnchorDot = new Dot(
                                textAnnE.AnchorDot.X + fEWidth / 2 - fDWidth / 2,
                                dot.Y + fEHeight / 2);
                    lstTextAnn.Add(textAnnE);
                    lstTextAnn.Add(textAnnC);
                    lstTextAnn.Add(textAnnD);
                    break;
                default:
                    break;
            }
            // The returned notes keep the anchors set above; for an unhandled FormatType the list
            // is empty.
            return lstTextAnn;
        }


        /// <summary>
        /// Returns the raw value when no rules are given; otherwise a matching rule supplies a cut
        /// length and, if bLookUpDic is set, the value is swapped for its 代码名称 from
        /// BRIDADOR_DATADICTIONARY.
        /// </summary>
        public string GetAnnFldText(string strFldName, string strFldValue, List<StruAnnFromFld> lstAnnFromFld)
        {
            if (lstAnnFromFld == null)
            {
                return strFldValue;
            }
            string strRes = strFldValue;
            int iLen = 0;
            foreach (StruAnnFromFld struAnnFromFld in lstAnnFromFld)
            {
                if (strFldName == struAnnFromFld.strFldName)
                {
                    iLen = struAnnFromFld.iSubLength;
                    if (struAnnFromFld.bLookUpDic)
                    {
                        CBaseOleDb cBaseOleDb = new CBaseOleDb("代码");
                        // Single quotes are doubled so that values containing them still form a
                        // valid SQL string literal.
                        string strCodeType = struAnnFromFld.strCodeType == null ? null : struAnnFromFld.strCodeType.Replace("'", "''");
                        string strCode = strFldValue == null ? null : strFldValue.Replace("'", "''");
                        string strSql = string.Format(@"select  代码名称 from {0} where 代码类型 ='{1}' and 代码 ='{2}'"
                            , "BRIDADOR_DATADICTIONARY", strCodeType, strCode);
                        DataRow[] drs = cBaseOleDb.GetDataRow(strSql);
                        // The connection is closed as soon as the rows are read, and only those
                        // rows are used after this point.
                        cBaseOleDb.Close();
                        if (drs == null || drs.Length == 0)
                        {
                            // When no code matches, the raw value is kept and is still cut below.
                            break;
                        }
                        object objCodeValue = drs[0]["代码名称"];
                        if (objCodeValue == null || objCodeValue == DBNull.Value)
                        {
                            // A null name returns the raw value at once and skips the cutting
                            // step.
                            return strRes;
                        }
                        strRes = objCodeValue.ToString();
                        // Only the first row's name is used; as in the empty case, running a
                        // lookup ends the search over the rules.
                        break;
                    }
                }
            }

            // Truncation happens only when 0 < iLen <= length; a null value stays null.
            if (strRes != null && iLen <= strRes.Length && iLen > 0)
            {
                // For example, an iSubLength of 4 turns "ABCDEFG" into "ABCD".
                strRes = strRes.Substring(0, iLen);
            }
            return strRes;
        }
        private int GetNoteSize(ref double width, ref double height, string strText,
            TextAnnInfo textInfo, double rate = 1)
        {
            // Returns -1 for empty text or a null textInfo and leaves width and height untouched;
            // otherwise it fills them with the text's extent scaled by rate and returns 1.
            int ret = -1;
            if (string.IsNullOrEmpty(strText) || (null == textInfo))
            {
                return ret;
            }
            width = 0;
            height = 0;
            double fUserDefWidth = textInfo.Width * rate;
            double fUserDefHeight = textInfo.Height * rate;
            double fUserDefSpace = textInfo.Space * rate;
            TextAnno textAnno = new TextAnno();
            Dot dot = new Dot(0, 0);

            // The probe note takes only the scaled character size from textInfo and none of its
            // other style settings.
            textAnno.Width = (float)(textInfo.Width * rate);
            textAnno.Height = (float)(textInfo.Height * rate);


            textAnno.AnchorDot = dot;
            textAnno.Text = strText;

            Rect rect = textAnno.CalRect();
            double iRectW = rect.XMax - rect.XMin;
            double iRectH = rect.YMax - rect.YMin;

            long len = strText.Length;
            if (len < 1)
            {
                return 1;
            }
            if (textInfo.IsHzpl)
            {
                // When IsHzpl is set, the spacing between each pair of characters is added to the
                // measured width: a rect width of 30, space 2 and 4 characters give 36, and the
                // height is one character.
                width = iRectW + fUserDefSpace * (len - 1);
                height = fUserDefHeight;
            }
            else
            {
                // Otherwise the width is one character and the spacing is added to the measured
                // height instead.
                width = fUserDefWidth;
                height = iRectH + fUserDefSpace * (len - 1);
            }
            ret = 1;
            return ret;
        }

    }
}
