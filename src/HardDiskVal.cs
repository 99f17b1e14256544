/*
 * Declares a kernel32 GetVolumeInformation binding for calling the Windows API from C#; besides
 * the int result, the volume serial number comes back through the ref int.
 */
using System.Runtime.InteropServices;


namespace Bridador.BaseGisOper
{
    public class HardDiskVal
    {
        [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
        public static extern int GetVolumeInformation
        (string
        lpRootPathName,
        string lpVolumeNameBuffer,
        int nVolumeNameSize,
        ref int lpVolumeSerialNumber,
        int lpMaximumComponentLength,
        int lpFileSystemFlags,
        string lpFileSystemNameBuffer,
        int nFileSystemNameSize
        );
    }
}
