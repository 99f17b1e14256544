using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace BridadorBaseClrCls
{
    public static class CommFun
    {
        public static void GetLogInfo(string strHandle, ref string strUser, ref string strPsw) { throw new NotImplementedException(); }
    }

    public static class ToDataTable
    {
        public static DataTable AnnoclsConvert(IntPtr p1, string[] strFlds, int[] iDs, bool bAlais) { throw new NotImplementedException(); }
        public static DataTable AnnoclsConvert(IntPtr p1, string[] strFlds, bool bAlais) { throw new NotImplementedException(); }
        public static DataTable ObjclsConvert(IntPtr p1, string[] strFlds, int[] iDs, bool bAlais) { throw new NotImplementedException(); }
        public static DataTable ObjclsConvert(IntPtr p1, string[] strFlds, bool bAlais) { throw new NotImplementedException(); }
        public static DataTable SfclsConvert(IntPtr p1, string[] strFlds, int[] iDs, bool bAlais) { throw new NotImplementedException(); }
        public static DataTable SfclsConvert(IntPtr p1, string[] strFlds, bool bAlais) { throw new NotImplementedException(); }
    }

    public static class ToList
    {
        public static List<object> AnnoclsGetValueList(IntPtr p1, string strFld, List<long> iDList) { throw new NotImplementedException(); }
        public static List<object> ObjclsGetValueList(IntPtr p1, string strFld, List<long> iDList) { throw new NotImplementedException(); }
        public static List<object> SfclsGetValueList(IntPtr p1, string strFld, List<long> iDList) { throw new NotImplementedException(); }
    }

    public static class UnionSame
    {
        public static void CLR_UnionSame(IntPtr p1, List<long> iDList, string[] p3, object p4, bool p5) { throw new NotImplementedException(); }
    }
}
