/*
 * Checks the running program's license and passes two other calls straight through to BaseGisFun.
 * Both license calls identify the program by an MD5 hash of its lower-cased executable path, which
 * MD5Encrypt formats as a braced GUID. Bridador_CheckCodeWarrant shows a message and ends the
 * process when the check reports an error code from -1 to -9.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
using MapGIS.GISControl;
using Bridador.BaseOper;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MapGIS.GeoDataBase;

namespace Bridador.BaseGisOper
{
    public class CheckSmaryun
    {
        public static void Bridador_CheckCodeWarrant(string strCode)
        {
            // Lower-casing the path makes the identifier the same however the letter case of the
            // path is reported.
            string exeMD5 = MD5Encrypt(Process.GetCurrentProcess().MainModule.FileName.ToLower(), true);

            // Each result from -1 to -9 stops the program below; any other value, including 0 or a
            // positive code, returns normally.
            int iResult = BaseGisFun.Land_CheckCodeWarrant(exeMD5, strCode);
            if (iResult == -9)
            {
                // -9 reports a MapGis license failure, -8 to -4 a product license failure, and -3
                // to -1 a license that does not match the data; each case shows its code and kills
                // the current process.
                MessageBox.Show("您的MapGis授权失败,请与样例软件中心联系！错误代码:-9");
                Process.GetCurrentProcess().Kill();
            }
            if (iResult == -8)
            {
                MessageBox.Show("您的产品授权失败,请与样例软件中心联系！错误代码:-8");
                Process.GetCurrentProcess().Kill();
            }
            if (iResult == -7)
            {
                MessageBox.Show("您的产品授权失败,请与样例软件中心联系！错误代码:-7");
                Process.GetCurrentProcess().Kill();
            }
            if (iResult == -6)
            {
                MessageBox.Show("您的产品授权失败,请与样例软件中心联系！错误代码:-6");
                Process.GetCurrentProcess().Kill();
            }
            if (iResult == -5)
            {
                MessageBox.Show("您的产品授权失败,请与样例软件中心联系！错误代码:-5");
                Process.GetCurrentProcess().Kill();
            }
            if (iResult == -4)
            {
                MessageBox.Show("您的产品授权失败,请与样例软件中心联系！错误代码:-4");
                Process.GetCurrentProcess().Kill();
            }
            if (iResult == -3)
            {
                MessageBox.Show("您的产品授权与数据不匹配,请与样例软件中心联系！错误代码:-3");
                Process.GetCurrentProcess().Kill();
            }
            if (iResult == -2)
            {
                MessageBox.Show("您的产品授权与数据不匹配,请与样例软件中心联系！错误代码:-2");
                Process.GetCurrentProcess().Kill();
            }
            if (iResult == -1)
            {
                MessageBox.Show("您的产品授权与数据不匹配,请与样例软件中心联系！错误代码:-1");
                Process.GetCurrentProcess().Kill();
            }
        }
        //MapGis SmaryunV20 License授权管理
        public static void Land_ShowLicenseClient()
        {
            // Uses the same path hash as Bridador_CheckCodeWarrant, so both calls identify the
            // same installation.
            string exeMD5 = MD5Encrypt(Process.GetCurrentProcess().MainModule.FileName.ToLower(), true);
            BaseGisFun.ShowLicenseClient(exeMD5);
        }


        public static short CreateDatLic(string strSerialNo, string strRegionCode, string strDatPath)
        {
            // Returns BaseGisFun's status code unchanged.
            return BaseGisFun.CreateDatLic(strSerialNo, strRegionCode, strDatPath);
        }




        /// <summary>
        /// Hashes cleanStr with MD5 after converting it with the system's default ANSI code page,
        /// so non-ASCII text can hash differently on a machine with another code page.
        /// </summary>
        public static string MD5Encrypt(string cleanStr, bool bFormat)
        {
            string encrypedStr = "";
            Encoding encoder = Encoding.Default;
            byte[] buffer = encoder.GetBytes(cleanStr);
            byte[] hash;
            MD5 mD5 = new MD5CryptoServiceProvider();
            try
            {
                hash = mD5.ComputeHash(buffer);
                if (bFormat)
                {
                    // Guid reads the first 4, 2 and 2 bytes as little-endian numbers, so this form
                    // shows those bytes in a different order from the plain hex form; with braces
                    // and hyphens the result is 38 characters.
                    Guid guid = new Guid(hash);
                    encrypedStr = guid.ToString().ToUpper();
                    encrypedStr = "{" + encrypedStr + "}";
                }
                else
                {
                    // BitConverter gives uppercase pairs such as "AB-CD-..."; joining the pieces
                    // gives 32 hex characters with no separators.
                    string strTemp = BitConverter.ToString(hash);
                    string[] strArray = strTemp.Split('-');
                    StringBuilder strResult = new StringBuilder();
                    for (int i = 0; i < strArray.Length; i++)
                    {
                        strResult.Append(strArray[i]);
                    }
                    encrypedStr = strResult.ToString().Trim();
                }
            }
            finally
            {
                // The hash object is disposed even if hashing throws.
                if (mD5 != null)
                    ((IDisposable)mD5).Dispose();
            }
            return encrypedStr;
        }
    }
}
