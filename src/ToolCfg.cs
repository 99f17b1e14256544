/*
 * Holds the tool settings, which are a TDFInfo list plus a start and end hour that default to 0
 * and 4. It loads and saves them as XML through SerializeOper. When no path is given, the file
 * used is TFDUpdate\ToolConfig.xml under the main config path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bridador.BaseOper;

namespace Bridador.BaseGisOper
{
    [Serializable]
    public class ToolCfg
    {
        public List<TDFInfo> m_cfgList = null;
        public int m_nStartHour = 0;
        public int m_nEndHour = 4;

        /// <summary>
        /// Returns null when the file is missing, or when it deserializes to something other than a
        /// ToolCfg.
        /// </summary>
        static public ToolCfg ReadXML(String strFilePath = null)
        {
            if (String.IsNullOrEmpty(strFilePath))
            {
                strFilePath = BaseOperate.GetMainConfigPath() + "\\TFDUpdate\\ToolConfig.xml";
            }

            if (!File.Exists(strFilePath))
            {
                return null;
            }


            object cfgObj = SerializeOper.DeSerialize(typeof(ToolCfg), strFilePath);
            if (cfgObj is ToolCfg)
            {
                return cfgObj as ToolCfg;
            }
            return null;


        }

        /// <summary>
        /// Returns false only for a null object. Otherwise it serializes and returns true, without
        /// checking the result of the write.
        /// </summary>
        static public bool WriteXML(ToolCfg cfgObj, String strFilePath = null)
        {
            if (String.IsNullOrEmpty(strFilePath))
            {
                strFilePath = BaseOperate.GetMainConfigPath() + "\\TFDUpdate\\ToolConfig.xml";
            }

            if (cfgObj == null || String.IsNullOrEmpty(strFilePath))
            {
                return false;
            }

            SerializeOper.Serialize(cfgObj, strFilePath);
            return true;
        }


    }





}
