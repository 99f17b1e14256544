/*
 * Returns a file's size as bytes, KB or MB, with 0 for a missing file.
 */
using Bridador.BaseOper;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 文件大小帮助类
    /// </summary>
    public class FileSizeHelper
    {
        public static double GetFileSize(string filePath, short sType = 0)
        {
            if (System.IO.File.Exists(filePath))
            {
                System.IO.FileInfo fileFc = new System.IO.FileInfo(filePath);
                long l = fileFc.Length;

                // sType 0 returns bytes, 1 KB, 2 MB; example: 1536 bytes with sType 1 gives 1.5.
                if (sType == 0) //字节
                {
                    return l;
                }
                else if (sType == 1) //KB
                {
                    double dbl = (double)l / 1024.0;
                    dbl = dbl.xcKeepPoint(2); //保留两位小数点;
                    return dbl;
                }
                else if (sType == 2) //MB
                {
                    double dbl = (double)l / 1024 / 1024.0;
                    dbl = dbl.xcKeepPoint(2); //保留两位小数点;
                    return dbl;
                }
            }
            // Reached when the file does not exist or sType is not 0, 1 or 2.
            return 0.0;
        }
    }
}
