/*
 * Reads and writes an XML file that maps annotation layers to text styles and label formats, and
 * measures label text for alignment. The constructor loads the file once into m_xeFile, and every
 * lookup walks that in-memory tree. Entries under ActiveAnnStyles are matched on their AnnLyrName
 * attribute to get the related layer name, field names, format index, field-parsing children and a
 * style name. That style name is then matched against the Name child of elements under AnnStyles
 * to build a TextAnnInfo. Save methods edit the same tree and write all of it back to a path. The
 * static helpers build a new manager on each call, so each call reloads the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;

using MapGIS.GeoObjects.Info;
using MapGIS.GeoObjects.Geometry;
using MapGIS.GeoDataBase;
using MapGIS.GeoObjects;

using Bridador.BaseOper;
using Bridador.BaseGisOper;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 注记样式管理类
    /// </summary>
    public class AnnStyleCfgManager
    {
        /// <summary>
        /// Path that the loaded tree is written back to by SaveFormat and SaveAnnStyle, so those
        /// edits land in the file they were read from.
        /// </summary>
        private string m_strAnnCfgPath = null; //注记样式管理类配置路径
        /// <summary>
        /// Shared in-memory tree that every lookup and save works on; it stays null when loading
        /// failed, and edits made here are seen by later reads on the same instance even before or
        /// without a successful save.
        /// </summary>
        private XElement m_xeFile = null; //xml文件的根节点

        #region 构造函数

        /// <summary>
        /// 注记样式管理类构造函数
        /// </summary>
        /// <param name="strAnnCfgPath">注记样式配置路径，为空，则使用默认值</param>
        public AnnStyleCfgManager(string strAnnCfgPath = null)
        {
            m_strAnnCfgPath = strAnnCfgPath;
            // A null path falls back to AnnStyle.xml under the main configuration folder, the same
            // default the static helpers use.
            if (m_strAnnCfgPath == null)
            {
                m_strAnnCfgPath = BaseOperate.GetMainConfigPath() + "\\landtool\\ToolBox\\AnnStyle.xml";
            }
            // A missing or unparsable file does not throw here; it leaves m_xeFile null, and later
            // calls return null or false.
            m_xeFile = LoadCfg(m_strAnnCfgPath);
        }

        #endregion

        #region 其他公共方法

        /// <summary>
        /// 通过注记图层名称获取关联的图层名称
        /// </summary>
        /// <param name="strAnnLyr">注记图层名称</param>
        /// <returns>关联的图层名称</returns>
        public string GetRegLyrName(string strAnnLyr)
        {
            // Only this method and the TextAnnInfo path check for an unloaded file up front; the
            // other public methods rely on their catch blocks instead.
            if (m_xeFile == null)
            {
                return null;
            }

            XElement xeActives = m_xeFile.Element("ActiveAnnStyles");
            var eles = from ele in xeActives.Elements()
                       select ele;

            // Entries are scanned in document order and the first one whose AnnLyrName equals the
            // argument wins, so a later duplicate entry for the same layer is never seen here.
            foreach (XElement xeCur in eles)
            {
                // Both attributes are read before the name comparison, so every entry scanned must
                // carry AnnLyrName and RegLyrName, or the method throws to its caller because it
                // has no try block.
                string strCurAnnLyrName = xeCur.Attribute("AnnLyrName").Value.ToString();
                string strCurRegLyrName = xeCur.Attribute("RegLyrName").Value.ToString();
                if (strCurAnnLyrName == strAnnLyr)
                {
                    return strCurRegLyrName;
                }
            }
            return null;
        }

        /// <summary>
        /// 通过图层名称获取注记样式信息
        /// </summary>
        /// <param name="strAnnLyrName">图层名称</param>
        /// <returns>注记样式信息</returns>
        public TextAnnInfo GetTextAnnInfo(string strAnnLyrName)
        {
            // Two lookups feed the parse: layer name to style name through ActiveAnnStyles, then
            // style name to the style element under AnnStyles. A null at either step passes
            // through as null.
            string strCurAnnStyleName = GetCurAnnStyleName(m_xeFile, strAnnLyrName);
            XElement xeAnnStyle = GetAnnStyle(m_xeFile, strCurAnnStyleName);
            TextAnnInfo annInfo = GetTextAnnInfo(xeAnnStyle);
            // Null here means no entry for the layer, no style with that name, or no loaded file.
            if (annInfo == null)
            {
                DebugTool.yDebugStr(string.Format("获取图层{0}的注记样式失败", strAnnLyrName));
                return null;
            }

            DebugTool.yDebugStr(string.Format("获取图层{0}的注记样式成功,高:{1},宽{2}", strAnnLyrName, annInfo.Height, annInfo.Width));
            return annInfo;
        }

        /// <summary>
        /// 获取注记格式
        /// </summary>
        /// <param name="strAnnLyr"></param>
        /// <param name="strFLdA"></param>
        /// <param name="strFldB"></param>
        /// <param name="strFldC"></param>
        /// <param name="strFldD"></param>
        /// <param name="iFormatIndex"></param>
        /// <returns></returns>
        public bool GetTextFormat(string strAnnLyr, out string strFLdA, out string strFldB,
            out string strFldC, out string strFldD, out int iFormatIndex)
        {
            // The out values are set before the try block, so a caller gets null fields and index
            // 0 when no entry matches or parsing fails.
            strFLdA = null;
            strFldB = null;
            strFldC = null;
            strFldD = null;
            iFormatIndex = 0;
            try
            {
                XElement xeActives = m_xeFile.Element("ActiveAnnStyles");
                var eles = from ele in xeActives.Elements()
                           select ele;

                // The loop does not stop at a match, so when several entries share a layer name
                // the last one's values are returned.
                foreach (XElement xeCur in eles)
                {
                    string strCurAnnLyrName = xeCur.Attribute("AnnLyrName").Value.ToString();
                    string strCurAnnStyleName = xeCur.Attribute("AnnStyleName").Value.ToString();
                    if (strCurAnnLyrName == strAnnLyr)
                    {
                        strFLdA = xeCur.Attribute("FldA").Value.ToString();
                        strFldB = xeCur.Attribute("FldB").Value.ToString();
                        strFldC = xeCur.Attribute("FldC").Value.ToString();
                        strFldD = xeCur.Attribute("FldD").Value.ToString();
                        // A Format value that is not an integer string makes Convert.ToInt32
                        // throw, and the method returns false. Values assigned before the throw
                        // stay in the out parameters.
                        iFormatIndex = Convert.ToInt32(xeCur.Attribute("Format").Value);
                    }
                }
                // True only means nothing threw; it is also returned when no entry matched the
                // layer.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取注记格式
        /// </summary>
        /// <param name="strAnnLyr">注记图层名称</param>
        /// <returns>注记格式</returns>
        public AnnTextFormat GetTextFormat(string strAnnLyr)
        {
            // When no entry matches, this object comes back with its default values, and
            // textAnnInfo is left unset.
            AnnTextFormat annTextFormat = new AnnTextFormat();
            int iFormatIndex = 0;
            string strAnnStyleName = null;
            string strRegLyrName = null;

            try
            {
                XElement xeActives = m_xeFile.Element("ActiveAnnStyles");
                var eles = from ele in xeActives.Elements()
                           select ele;

                // Matching continues past the first hit. With duplicate entries, later entries
                // overwrite the scalar fields, but AnnFromFlds gains the children of every
                // matching entry.
                foreach (XElement xeCur in eles)
                {
                    string strCurAnnLyrName = xeCur.Attribute("AnnLyrName").Value.ToString();
                    if (strCurAnnLyrName == strAnnLyr)
                    {
                        strAnnStyleName = xeCur.Attribute("AnnStyleName").Value.ToString();
                        strRegLyrName = xeCur.Attribute("RegLyrName").Value.ToString();
                        annTextFormat.StrFldA = xeCur.Attribute("FldA").Value.ToString();
                        annTextFormat.StrFldB = xeCur.Attribute("FldB").Value.ToString();
                        annTextFormat.StrFldC = xeCur.Attribute("FldC").Value.ToString();
                        annTextFormat.StrFldD = xeCur.Attribute("FldD").Value.ToString();
                        iFormatIndex = Convert.ToInt32(xeCur.Attribute("Format").Value);

                        annTextFormat.StrAnnLyr = strAnnLyr;
                        annTextFormat.StrAnnStyleName = strAnnStyleName;
                        annTextFormat.StrRegLyr = strRegLyrName;
                        // The cast stores any integer, even one with no named EnumFormatType
                        // member; GenerateAnnText then returns null for such an index.
                        annTextFormat.FormatType = (EnumFormatType)iFormatIndex;

                        //获取字段解析
                        var lstAnnFromFld = from ele in xeCur.Elements()
                                            select ele;

                        // Each child element of the matching entry becomes one StruAnnFromFld,
                        // kept in document order. Every child needs the name, LookupDic, SubLength
                        // and CodeType attributes.
                        foreach (var xeAnnFromFld in lstAnnFromFld)
                        {
                            StruAnnFromFld struAnnFromFld = new StruAnnFromFld();
                            struAnnFromFld.strFldName = xeAnnFromFld.Attribute("name").Value.ToString();
                            // Convert.ToBoolean accepts "True" or "False" in any letter case;
                            // other text throws and sends the whole call to the catch block, which
                            // returns null.
                            struAnnFromFld.bLookUpDic = Convert.ToBoolean(xeAnnFromFld.Attribute("LookupDic").Value.ToString());
                            struAnnFromFld.iSubLength = Convert.ToInt32(xeAnnFromFld.Attribute("SubLength").Value.ToString());
                            struAnnFromFld.strCodeType = xeAnnFromFld.Attribute("CodeType").Value.ToString();

                            annTextFormat.AnnFromFlds.Add(struAnnFromFld);
                        }
                    }
                }

                // The style is fetched only when an entry matched. The call rescans
                // ActiveAnnStyles by layer name, so with duplicates it uses the first entry's
                // style while the fields above come from the last.
                if (strAnnStyleName != null)
                {
                    annTextFormat.textAnnInfo = GetTextAnnInfo(strAnnLyr);
                }

                return annTextFormat;
            }
            catch
            {
                // Any missing attribute or unparsable value in a matching entry, or an entry
                // without AnnLyrName anywhere, leads here, and the caller gets null instead of a
                // partial format.
                DebugTool.yDebugStr(string.Format("解析文件{0}失败", m_strAnnCfgPath));
                return null;
            }
        }

        /// <summary>
        /// 保存注记格式
        /// </summary>
        /// <param name="strAnnLyr"></param>
        /// <param name="strFldA"></param>
        /// <param name="strFldB"></param>
        /// <param name="strFldC"></param>
        /// <param name="strFldD"></param>
        /// <param name="iFormatIndex"></param>
        /// <returns></returns>
        public bool SaveFormat(string strAnnLyr, string strFldA, string strFldB, string strFldC, string strFldD, int iFormatIndex)
        {
            try
            {
                XElement xeActives = m_xeFile.Element("ActiveAnnStyles");
                var eles = from ele in xeActives.Elements()
                           select ele;

                // Every entry with this layer name is updated, not only the first. Each scanned
                // entry must also carry AnnStyleName, or the method returns false.
                foreach (XElement xeCur in eles)
                {
                    string strCurAnnLyrName = xeCur.Attribute("AnnLyrName").Value.ToString();
                    string strCurAnnStyleName = xeCur.Attribute("AnnStyleName").Value.ToString();
                    if (strCurAnnLyrName == strAnnLyr)
                    {
                        // Under LINQ to XML, setting an attribute value to null removes that
                        // attribute. A null field therefore leaves the entry without it, and later
                        // format reads for this layer then fail into their catch blocks.
                        xeCur.SetAttributeValue("FldA", strFldA);
                        xeCur.SetAttributeValue("FldB", strFldB);
                        xeCur.SetAttributeValue("FldC", strFldC);
                        xeCur.SetAttributeValue("FldD", strFldD);
                        xeCur.SetAttributeValue("Format", iFormatIndex.ToString());
                    }
                }
                // The whole tree is saved even when no entry matched. If Save throws, the edits
                // still remain in m_xeFile for later reads on this instance.
                m_xeFile.Save(m_strAnnCfgPath);
                //设置成功
                return true;
            }
            catch
            {
                //设置失败
                return false;
            }
        }

        /// <summary>
        /// 获取所有的注记图层名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllAnnLyr()
        {
            List<string> lstRtn = new List<string>();
            try
            {
                XElement xeActives = m_xeFile.Element("ActiveAnnStyles");
                var res = from ele in xeActives.Elements()
                          select ele;

                foreach (var ele in res)
                {
                    // Names come back in document order, with duplicates kept.
                    var strCurLyrName = ele.Attribute("AnnLyrName").Value.ToString();
                    lstRtn.Add(strCurLyrName);
                }
                return lstRtn;
            }
            catch
            {
                // Null, not an empty list, signals an unloaded file, a missing ActiveAnnStyles
                // section or an entry without AnnLyrName.
                return null;
            }
        }

        /// <summary>
        /// 保存注记样式信息
        /// </summary>
        /// <param name="textAnnInfo">文本注记参数类</param>
        /// <param name="strAnnLyrName">注记图层名称</param>
        /// <returns></returns>
        public bool SaveAnnStyle(TextAnnInfo textAnnInfo, string strAnnLyrName)
        {
            // A layer with no entry yields a null style name here; the save step below then finds
            // no style and returns false.
            string strCurAnnStyleName = GetCurAnnStyleName(m_xeFile, strAnnLyrName);
            return SaveTextAnnInfoToCfg(textAnnInfo, strCurAnnStyleName, m_strAnnCfgPath);
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 加载配置
        /// </summary>
        /// <returns>根节点</returns>
        private XElement LoadCfg(string strAnnCfgPath)
        {
            // The constructor never passes null, but a null path still yields a null root rather
            // than an exception.
            if (strAnnCfgPath == null)
            {
                return null;
            }

            try
            {
                // Every load or parse error is swallowed here, and callers see only a null root.
                return XElement.Load(strAnnCfgPath);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 通过图层名获取注记样式名
        /// </summary>
        /// <param name="xeFile">根节点</param>
        /// <param name="strAnnLyr">图层名</param>
        /// <returns>通过图层全称保存的样式名称</returns>
        private string GetCurAnnStyleName(XElement xeFile, string strAnnLyr)
        {
            if (xeFile == null || strAnnLyr == null)
            {
                return null;
            }

            // Every child named ActiveAnnStyles is searched in turn, unlike the other lookups,
            // which read only the first such section through Element.
            var eles = from ele in xeFile.Elements()
                       select ele;
            foreach (XElement xeCur in eles)
            {
                if (xeCur.Name == "ActiveAnnStyles")
                {
                    var actives = from ele in xeCur.Elements()
                                  select ele;

                    foreach (XElement xeAnnCategory in actives)
                    {
                        // These reads are not guarded. An entry lacking either attribute throws
                        // out to GetTextAnnInfo(string) or SaveAnnStyle, and neither of them
                        // catches the exception.
                        string strCurAnnLyrName = xeAnnCategory.Attribute("AnnLyrName").Value.ToString();
                        string strCurAnnStyleName = xeAnnCategory.Attribute("AnnStyleName").Value.ToString();
                        if (strCurAnnLyrName == strAnnLyr)
                        {
                            return strCurAnnStyleName;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 通过注记样式名称获取xml描述
        /// </summary>
        /// <param name="xeFile">根节点</param>
        /// <param name="strAnnStyleName">注记样式名称</param>
        /// <returns>XElement</returns>
        private XElement GetAnnStyle(XElement xeFile, string strAnnStyleName)
        {
            if (xeFile == null || strAnnStyleName == null)
            {
                return null;
            }

            // Only the first AnnStyles section is searched, and a style is matched by the text of
            // its Name child, not by an attribute.
            XElement xeAnnStyles = xeFile.Element("AnnStyles");
            var eles = from ele in xeAnnStyles.Elements()
                       select ele;

            foreach (XElement xeCur in eles)
            {
                // A style element without a Name child throws here before any later style is
                // compared.
                string strCurAnnStyleName = xeCur.Element("Name").Value.ToString();
                if (strCurAnnStyleName == strAnnStyleName)
                {
                    return xeCur;
                }
            }
            return null;
        }

        /// <summary>
        /// 通过xml描述获取文本注记参数类
        /// </summary>
        /// <param name="xeAnnStyle">注记样式的xml描述</param>
        /// <returns>文本注记参数类</returns>
        private TextAnnInfo GetTextAnnInfo(XElement xeAnnStyle)
        {
            if (xeAnnStyle == null)
            {
                return null;
            }

            TextAnnInfo textAnnInfo = new TextAnnInfo();
            // If any element is missing or unparsable, the exception is logged and the object is
            // still returned. Fields read before the failure keep their values and the rest stay
            // at defaults, so callers cannot tell a partial style from a full one.
            try
            {
                // Convert.ToSingle parses with the current culture, matching the float.ToString
                // calls used when a style is written back, so decimal separators agree on one
                // machine.
                textAnnInfo.Angle = Convert.ToSingle(xeAnnStyle.Element("Angle").Value);                                 //子串串与X轴的夹角（以度为单位）
                textAnnInfo.Back = Convert.ToBoolean(xeAnnStyle.Element("Back").Value);                                   //是否画子串串的背景
                textAnnInfo.BackClr = Convert.ToInt32(xeAnnStyle.Element("BackClr").Value);                               //背景色            
                textAnnInfo.BackExp = Convert.ToSingle(xeAnnStyle.Element("BackExp").Value);                                //子串的背景矩形的高宽与字高的差值
                textAnnInfo.Bold = Convert.ToBoolean(xeAnnStyle.Element("Bold").Value);                                    //是否为粗体
                textAnnInfo.Chnt = Convert.ToInt32(xeAnnStyle.Element("Chnt").Value);                                      //汉字编码种类,1:国标码,0:区位码
                textAnnInfo.Color = Convert.ToInt32(xeAnnStyle.Element("Color").Value);                                    // 子串的颜色
                textAnnInfo.FontAngle = Convert.ToSingle(xeAnnStyle.Element("FontAngle").Value);                          // 库字体子串旋转角度,与Angle不同的是,具有Angle和FontAngle的子串，
                //子串不是按Angle对齐相加的,而是按FontAngle方式整体对齐的
                textAnnInfo.Height = Convert.ToSingle(xeAnnStyle.Element("Height").Value);                               //字高 
                textAnnInfo.Hollow = Convert.ToBoolean(xeAnnStyle.Element("Hollow").Value);                              //是否为空心
                textAnnInfo.Ifnt = Convert.ToInt32(xeAnnStyle.Element("Ifnt").Value);                                    //字库ID
                textAnnInfo.Ifnx = Convert.ToInt32(xeAnnStyle.Element("Ifnx").Value);                                    //外文子字库ID
                textAnnInfo.IsFilled = Convert.ToBoolean(xeAnnStyle.Element("IsFilled").Value);                            //线空心还是线面填充
                textAnnInfo.IsHzpl = Convert.ToBoolean(xeAnnStyle.Element("IsHzpl").Value);                              //是否为汉字排列
                textAnnInfo.Italic = Convert.ToBoolean(xeAnnStyle.Element("Italic").Value);                              //是否为斜体                   
                textAnnInfo.OffsetX = Convert.ToSingle(xeAnnStyle.Element("OffsetX").Value);          // 子串在所在串中的偏移量
                textAnnInfo.OffsetY = Convert.ToSingle(xeAnnStyle.Element("OffsetY").Value);          // 子串在所在串中的偏移量
                textAnnInfo.OutLine = Convert.ToBoolean(xeAnnStyle.Element("OutLine").Value);            // 字表封闭边界
                textAnnInfo.Shadow = Convert.ToBoolean(xeAnnStyle.Element("Shadow").Value);              // 是否为阴影
                textAnnInfo.Space = Convert.ToSingle(xeAnnStyle.Element("Space").Value);             // 行间距
                textAnnInfo.StrikeOut = Convert.ToBoolean(xeAnnStyle.Element("StrikeOut").Value);          // 是否为删除线
                textAnnInfo.UnderLine = Convert.ToBoolean(xeAnnStyle.Element("UnderLine").Value);          // 是否为下划线
                textAnnInfo.Width = Convert.ToSingle(xeAnnStyle.Element("Width").Value);               // 字宽
                // Read last, so a style written without ItalicType still gives every value above.
                textAnnInfo.ItalicType = Convert.ToInt32(xeAnnStyle.Element("ItalicType").Value);
            }
            catch (Exception ex)
            {
                DebugTool.yDebugStr(string.Format("从配置获取注记参数失败:{0}", ex.ToString()));
            }
            return textAnnInfo;
        }

        /// <summary>
        /// 通过文本注记参数创建样式
        /// </summary>
        /// <param name="textAnnInfo">文本注记参数</param>
        /// <param name="strStyleName">样式名称</param>
        /// <returns>根节点</returns>
        private XElement GetXeAnnStyleFromTextAnnInfo(TextAnnInfo textAnnInfo, string strStyleName)
        {
            if (textAnnInfo == null)
            {
                return null;
            }
            // The child order differs from the read order in GetTextAnnInfo, which is harmless
            // because values are read by element name.
            XElement xeCur = new XElement("AnnStyle");
            // The Name child is written from the style name so that GetAnnStyle can find the
            // replaced style again on the next lookup.
            xeCur.SetElementValue("Name", strStyleName);
            xeCur.SetElementValue("Angle", textAnnInfo.Angle.ToString());
            xeCur.SetElementValue("Back", textAnnInfo.Back.ToString());
            xeCur.SetElementValue("BackClr", textAnnInfo.BackClr.ToString());
            xeCur.SetElementValue("BackExp", textAnnInfo.BackExp.ToString());
            xeCur.SetElementValue("Bold", textAnnInfo.Bold.ToString());
            xeCur.SetElementValue("Chnt", textAnnInfo.Chnt.ToString());
            xeCur.SetElementValue("Color", textAnnInfo.Color.ToString());
            xeCur.SetElementValue("FontAngle", textAnnInfo.FontAngle.ToString());
            xeCur.SetElementValue("Height", textAnnInfo.Height.ToString());
            xeCur.SetElementValue("Hollow", textAnnInfo.Hollow.ToString());
            xeCur.SetElementValue("Ifnt", textAnnInfo.Ifnt.ToString());
            xeCur.SetElementValue("Ifnx", textAnnInfo.Ifnx.ToString());
            xeCur.SetElementValue("IsFilled", textAnnInfo.IsFilled.ToString());
            xeCur.SetElementValue("IsHzpl", textAnnInfo.IsHzpl.ToString());
            xeCur.SetElementValue("Italic", textAnnInfo.Italic.ToString());
            // ItalicType is written as its integer value so that it reads back through
            // Convert.ToInt32.
            xeCur.SetElementValue("ItalicType", ((int)textAnnInfo.ItalicType).ToString());
            xeCur.SetElementValue("OffsetX", textAnnInfo.OffsetX.ToString());
            xeCur.SetElementValue("OffsetY", textAnnInfo.OffsetY.ToString());
            xeCur.SetElementValue("OutLine", textAnnInfo.OutLine.ToString());
            xeCur.SetElementValue("Shadow", textAnnInfo.Shadow.ToString());
            xeCur.SetElementValue("Space", textAnnInfo.Space.ToString());
            xeCur.SetElementValue("StrikeOut", textAnnInfo.StrikeOut.ToString());
            xeCur.SetElementValue("UnderLine", textAnnInfo.UnderLine.ToString());
            xeCur.SetElementValue("Width", textAnnInfo.Width.ToString());
            return xeCur;
        }

        /// <summary>
        /// 保存文本注记参数到配置
        /// </summary>
        /// <param name="textAnnInfo">文本注记参数</param>
        /// <param name="strAnnStyleName">注记样式名称</param>
        /// <param name="strCfgPath">配置路径</param>
        /// <returns>是否保存成功</returns>
        private bool SaveTextAnnInfoToCfg(TextAnnInfo textAnnInfo, string strAnnStyleName, string strCfgPath)
        {
            if (m_xeFile == null)
            {
                return false;
            }

            //获取AnnStyles节点
            XElement xeAnnStyles = m_xeFile.Element("AnnStyles");

            //获取被更改的AnnStyle节点
            XElement xeAnnStyleOld = GetAnnStyle(m_xeFile, strAnnStyleName);
            // An unknown style name, including the null returned for a layer with no entry,
            // returns false before the tree or the file is touched.
            if (xeAnnStyleOld == null)
            {
                return false;
            }
            // The old element is removed before the new one is added, so the section never holds
            // two styles with the same name; the replacement ends up last in AnnStyles.
            xeAnnStyleOld.Remove();


            XElement xeAnnStyleNew = GetXeAnnStyleFromTextAnnInfo(textAnnInfo, strAnnStyleName);

            xeAnnStyles.Add(xeAnnStyleNew);

            //保存到配置文件
            m_xeFile.Save(strCfgPath);

            return true;
        }

        #endregion

        #region 静态方法

        /// <summary>
        /// 通过注记图层名称获取注记样式信息
        /// </summary>
        /// <param name="strAnnLyr">注记图层名称</param>
        /// <param name="strCfgPath">配置路径，为空，则使用默认值</param>
        /// <returns>注记样式信息</returns>
        public static TextAnnInfo GetTextAnnInfoByLyrName(string strAnnLyr, string strCfgPath = null)
        {
            if (strCfgPath == null)
            {
                strCfgPath = BaseOperate.GetMainConfigPath() + "\\landtool\\ToolBox\\AnnStyle.xml";
            }

            DebugTool.yDebugStr(string.Format("获取图层{0}的注记样式:配置路径{1}", strAnnLyr, strCfgPath));
            // A new manager is created per call, so the file is reloaded every time and nothing is
            // cached between calls.
            AnnStyleCfgManager mgr = new AnnStyleCfgManager(strCfgPath);
            return mgr.GetTextAnnInfo(strAnnLyr);
        }

        /// <summary>
        /// 根据注记字段生成注记文本
        /// </summary>
        /// <param name="strFldValA"></param>
        /// <param name="strFldValB"></param>
        /// <param name="iFormatIndex"></param>
        public static string GenerateAnnText(string strFldValA, string strFldValB, int iFormatIndex)
        {
            // Example: with values "12" and "34", A gives "12", AB gives "12-34", and ADivB gives
            // "/12/34/".
            switch (iFormatIndex)
            {
                case (int)EnumFormatType.A:
                    {
                        return strFldValA;
                    }
                case (int)EnumFormatType.AB:
                    {
                        return strFldValA + "-" + strFldValB;
                    }
                case (int)EnumFormatType.ADivB:
                    {
                        return "/" + strFldValA + "/" + strFldValB + "/";
                    }
            }

            // Any other index, including one stored from an unexpected Format value, produces null
            // text.
            return null;
        }

        /// <summary>
        /// 获取图层的注记格式
        /// </summary>
        /// <param name="strAnnLyr"></param>
        /// <param name="strFldA"></param>
        /// <param name="strFldB"></param>
        /// <param name="strFldC"></param>
        /// <param name="strFldD"></param>
        /// <param name="iFormatIndex"></param>
        /// <param name="strCfgPath"></param>
        /// <returns></returns>
        public static bool GetTextAnnFormatByLyrName(string strAnnLyr, out string strFldA, out string strFldB,
            out string strFldC, out string strFldD, out int iFormatIndex, string strCfgPath = null)
        {
            if (strCfgPath == null)
            {
                strCfgPath = BaseOperate.GetMainConfigPath() + "\\landtool\\ToolBox\\AnnStyle.xml";
            }

            AnnStyleCfgManager mgr = new AnnStyleCfgManager(strCfgPath);
            return mgr.GetTextFormat(strAnnLyr, out strFldA, out strFldB, out strFldC, out strFldD, out iFormatIndex);
        }

        /// <summary>
        /// 获取图层的注记格式
        /// </summary>
        /// <param name="strAnnLyr">注记图层名称</param>
        /// <param name="strCfgPath">配置路径，为空，则使用默认值</param>
        /// <returns>注记格式</returns>
        public static AnnTextFormat GetTextFormatByLyrName(string strAnnLyr, string strCfgPath = null)
        {
            if (strCfgPath == null)
            {
                strCfgPath = BaseOperate.GetMainConfigPath() + "\\landtool\\ToolBox\\AnnStyle.xml";
            }

            AnnStyleCfgManager mgr = new AnnStyleCfgManager(strCfgPath);
            return mgr.GetTextFormat(strAnnLyr);
        }

        /// <summary>
        /// 控制文本水平偏移,用于中间注记水平居中对齐
        /// </summary>
        /// <param name="iFormatIndex">格式化方式索引</param>
        /// <param name="strText">注记文字</param>
        /// <param name="textAnnInfo">文本样式</param>
        /// <returns></returns>
        public static float CalcuLabelMistakeX(string strText, int iFormatIndex, TextAnnInfo textAnnInfo)
        {
            // Only the ADivB format is shifted; every other format gets an offset of 0.
            if (iFormatIndex != (int)EnumFormatType.ADivB)
            {
                return 0;
            }

            if (strText == null || textAnnInfo == null)
            {
                return 0;
            }
            double w = 0;
            double h = 0;
            // The return code is ignored. For empty text GetNoteSize leaves w at its initial 0, so
            // the offset is 0.
            GetNoteSize(ref w, ref h, strText, textAnnInfo);
            // Half the measured width centres the label. Example: a text width of 7 gives an
            // offset of 3.5.
            return (float)w / 2;
        }

        /// <summary>
        /// 计算注记内容文本占用的宽和高
        /// </summary>
        /// <param name="width">注记内容文本的宽</param>
        /// <param name="height">注记内容文本的高</param>
        /// <param name="strText">注记内容</param>
        /// <param name="textInfo">注记参数</param>
        /// <param name="rate">缩放比例</param>
        private static int GetNoteSize(ref double width, ref double height, string strText, TextAnnInfo textInfo, double rate = 1.0)
        {
            // Returns -1 for null or empty text or a null style and then leaves the caller's width
            // and height untouched; 1 means both were set.
            int rtn = -1;
            if (string.IsNullOrEmpty(strText) || textInfo == null)
            {
                return rtn;
            }
            width = 0;
            height = 0;

            // Character width only feeds vertical layout and character height only horizontal
            // layout; the spacing is added once between each pair of characters.
            double w = textInfo.Width * rate;      //单注记字符宽，实地      
            double h = textInfo.Height * rate;     //单注记字符高，实地
            double s = textInfo.Space * rate;      //单注记字符之间的间隔，实地
            // The TextAnno is placed at the origin only to get its extent from CalRect; only the
            // rectangle's width and height are used, not its position.
            TextAnno ta = new TextAnno();

            //初始化注记
            Dot anchorDot = new Dot(0, 0);          //基地信息
            ta.Width = (float)(textInfo.Width * rate);
            ta.Height = (float)(textInfo.Height * rate);
            ta.AnchorDot = anchorDot;
            ta.Text = strText;

            //获取当前注记占用的实地宽高
            Rect rect = ta.CalRect();
            double dTestw = rect.XMax - rect.XMin;
            double dTesth = rect.YMax - rect.YMin;

            long lenText = strText.Length;
            if (lenText < 1)
            {
                return 1;
            }

            // Example for horizontal text: "ABC" with a measured width of 6 and a Space of 0.5
            // gives a width of 6 + 0.5 × 2 = 7 and the character height as its height.
            if (textInfo.IsHzpl)
            {
                width = dTestw + s * (lenText - 1);
                height = h;
            }
            else
            {
                // For vertical text, the width is one character width and the height is the
                // measured height plus spacing. Example: a height of 9, a Space of 1 and 3
                // characters give 11.
                width = w;
                height = dTesth + s * (lenText - 1);
            }

            rtn = 1;
            return rtn;

        }

        #endregion
    }
}
