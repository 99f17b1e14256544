/*
 * Appends timestamped lines to TDFUpdate.log in the TFDUpdate folder under the main config path.
 * The instance method fixes the path when the object is constructed, while writeLogS rebuilds it
 * on each call. Each entry is the current local time, a hyphen, then the message.
 */
using System;
using System.IO;
using Bridador.BaseOper;

namespace Bridador.BaseGisOper
{
    public class TDFUpdateLog
    {
        private String _strLogFilePath = null;
        public TDFUpdateLog()
        {
            _strLogFilePath = BaseOperate.GetMainConfigPath() + "\\TFDUpdate\\TDFUpdate.log";
        }

        public void writeLog(String strLog)
        {
            String strOneLog = System.DateTime.Now.ToString() + "-" + strLog;
            System.IO.File.AppendAllLines(_strLogFilePath, new String[] { strOneLog });
        }

        static public void writeLogS(String strLog)
        {
            String strLogFilePath = BaseOperate.GetMainConfigPath() + "\\TFDUpdate\\TDFUpdate.log";
            String strOneLog = System.DateTime.Now.ToString() + "-" + strLog;
            System.IO.File.AppendAllLines(strLogFilePath, new String[] { strOneLog });
        }
    }
}
