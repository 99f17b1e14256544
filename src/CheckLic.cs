/*
 * Bit-flag constants for the product license, plus a few static checks that pass a code, subsystem
 * name or feature-class data to BaseGisFun and act on the short it returns. Every public check
 * sends that result through CheckRet. A positive value lets the caller continue; zero or a
 * negative value shows a message with the code and kills the current process, so a failed check
 * never returns to its caller. The constants are grouped by the code space they belong to, and the
 * module codes near the end combine several flag bits into one value.
 */
using System.Diagnostics;
using System.Windows.Forms;
using MapGIS.GeoDataBase;
namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 检验软件是否授权
    /// </summary>
    public static class CheckLic
    {
        /// <summary>
        /// 授权码定义,详见授权系统对应类
        /// </summary>
        public const uint FK_EDIT = 0x10000000;                          //编辑系统
        public const uint FK_OUT = 0x20000000;                           //输出系统
        public const uint FK_SURVEY = 0x40000000;                        //地形图扫描矢量化
        /// <summary>
        /// 0x80000000 is the top bit of a 32-bit value; as an int it would be negative, so these
        /// constants are uint.
        /// </summary>
        public const uint FK_MAPLIB = 0x80000000;                        //宗地图库
        public const uint FK_SPC_ANLY = 0x01000000;                      //空间分析 
        public const uint FK_LANDSCAPE = 0x02000000;                     //土地景观选址系统
        public const uint FK_RSP = 0x08000000;                           //作业软件
        public const uint FK_PIPE_SYN = 0x00100000;                      //地下管网信息综合系统
        public const uint FK_PIPE_POWER = 0x00200000;                    //管网图形编辑
        public const uint FK_LAND = 0x00010000;                          //土地分割线
        public const uint FK_MINE = 0x00020000;                          //线变按面裁矿系统
        public const uint FK_COMNET = 0x00001000;                        //通用网络分析
        public const uint FK_SAFE = 0x00002000;                          //公安地理信息系统
        public const uint FK_CPMIS = 0x00000100;                         //供地管理
        public const uint FK_FOREST = 0x00000200;                        //林业资源调查系统
        public const uint FK_BOUNDARY = 0x00000400;                      //行政区域视图处理软件
        public const uint FK_ENV_GPS = 0x00000010;                       //土地环境GPS
        public const uint FK_ARMY = 0x00000020;                          //军队信息系统
        public const uint FK_NETVER = 0x00000001;                        //网络许可  
        public const uint FK_WEGGIS = 0x00000002;                        //星空网
        /// <summary>
        /// 第二主码
        /// </summary>
        public const uint FK_DD5 = 0x08000000;						    //地籍数据检查系统
        public const uint FK_DD4 = 0x04000000;                          //地籍数据库管理系统
        public const uint FK_DD3 = 0x02000000;                          //地籍数据库转换子系统
        public const uint FK_DD2 = 0x01000000;                          //地籍数据提取子系统
        public const uint FK_DD1 = 0x08000000;                          //地籍数据输出
        public const uint FK_NY = 0x04000000;                           //农用地分等定级
        public const uint FK_TDB = 0x02000000;                           //土地变更调查
        public const uint FK_ZJD = 0x01000000;                           //征地调查
        //子系统三权统一模块
        public const uint FK_DATABASE = 0x00800000;                      // 数据库管理
        public const uint FK_DATACHECK = 0x00400000;                     // 数据检查
        public const uint FK_DEPAREA = 0x00200000;                       // 部门权属
        public const uint FK_DCFRAME = 0x00100000;                       // 调查底图
        public const uint FK_GDHB = 0x00080000;                          // 耕地核保
        public const uint FK_JBNT = 0x00040000;                           // 基本农田
        public const uint FK_KCGL = 0x00020000;                           // 矿产管理
        public const uint FK_NFDDJ = 0x00010000;                           // 农用地分等定级
        public const uint FK_DYNMONITOR = 0x00008000;                     // 动态监测
        public const uint FK_LANDSUPERVISE = 0x00004000;                 // 土地执法监察
        public const uint FK_LANDPLAN = 0x00002000;                       // 土地规划
        public const uint FK_RURALCADA = 0x00001000;                      // 农村地籍调查
        public const uint FK_BUILDLAND = 0x00000800;                     // 建设用地
        public const uint FK_LANDUSE = 0x00000400;                       // 土地利用
        public const uint FK_LANDVALUE = 0x00000200;                     // 土地价值（估价和基准地价）
        public const uint FK_URBANCADA = 0x00000100;                      // 城镇地籍
        public const uint FK_3DANALY = 0x00000080;                       // 三维分析
        public const uint FK_BATCHLIB = 0x00000040;                       // 批量入库
        public const uint FK_WEBPUB = 0x00000020;                       // 网站发布
        public const uint FK_WEBOFFICE = 0x00000010;                       // WebOffice
        public const uint FK_MAPINTEGRATE = 0x00000008;                       // 图数一体化
        public const uint FK_VALUEMONITOR = 0x00000004;                       // 地价管理
        public const uint FK_ANALYGRADE = 0x00000002;                       // 成果分级统计
        public const uint FK_TEMPLATEMANAGE = 0x00000001;                       // 模版管理
        /// <summary>
        /// 0x00FFFFFF sets all 24 subsystem bits; FK_BRIDADOR_ALL_SEVEN (0x0FFFFFFF) also sets the
        /// next four bits above them.
        /// </summary>
        public const uint FK_BRIDADOR_ALL_SIX = 0x00FFFFFF;						//所有
        public const uint FK_BRIDADOR_ALL_SEVEN = 0x0FFFFFFF;						//所有

        /// <summary>
        /// 二调模块
        /// </summary>
        public const uint FK_SECOND_TOOL = 0x00500400;                     // 二调常用工具
        /// <summary>
        /// 0x007C1480 = FK_DATACHECK | FK_DEPAREA | FK_DCFRAME | FK_GDHB | FK_JBNT (together
        /// 0x007C0000) plus FK_RURALCADA 0x1000, FK_LANDUSE 0x400 and FK_3DANALY 0x80.
        /// </summary>
        public const uint FK_SECOND_MANAGE = 0x007C1480;                   // 二调日常管理
        /// <summary>
        /// Compared with FK_SECOND_MANAGE, this value drops FK_DCFRAME (0x00100000) and adds
        /// FK_DATABASE (0x00800000).
        /// </summary>
        public const uint FK_SECOND_MANAGE_SC = 0x00EC1480;// 二调日常管理
        /// <summary>
        /// This is FK_SECOND_MANAGE with FK_DATABASE (0x00800000) added: 0x007C1480 + 0x00800000 =
        /// 0x00FC1480.
        /// </summary>
        public const uint FK_SECOND_PROMANAGE = 0x00FC1480;               // 二调深入管理
        /// <summary>
        /// 0x00500180 = FK_DATACHECK | FK_DCFRAME | FK_URBANCADA (0x100) | FK_3DANALY (0x80);
        /// FK_SECCADA_TOOL below is the same value without FK_3DANALY.
        /// </summary>
        public const uint FK_SECOND_CADA = 0x00500180;             //  二调地籍管理 
        public const uint FK_SECCADA_TOOL = 0x00500100;            //  二调地籍管理工具                      

        /// <summary>
        /// 土地规划模块
        /// </summary>
        public const uint FK_PLAN_BIANZHI = 0x00002004;						                  // 规划编制
        /// <summary>
        /// Bit 0x04000000 sits above the 24 subsystem bits, so this code needs a bit outside
        /// FK_BRIDADOR_ALL_SIX.
        /// </summary>
        public const uint FK_PLAN_SHISHI = 0x04002004;                              // 规划审核入库
        /// <summary>
        /// This is FK_PLAN_SHISHI with FK_URBANCADA added: 0x04002004 + 0x00000100 = 0x04002104.
        /// </summary>
        public const uint FK_PLAN_SHISHI2V = 0x04002104;              // 规划审核入库
        /// <summary>
        /// 0x04502484 = 0x04000000 | FK_DATACHECK | FK_DCFRAME | FK_LANDPLAN (0x2000) | FK_LANDUSE
        /// (0x400) | FK_3DANALY (0x80) | FK_VALUEMONITOR (0x4).
        /// </summary>
        public const uint FK_PLAN_PROMANAGE = 0x04502484;              // 规划深入管理
        /// <summary>
        /// 0x00542800 = FK_DATACHECK | FK_DCFRAME | FK_JBNT | FK_LANDPLAN | FK_BUILDLAND;
        /// FK_PLAN_PROTDZZ adds FK_DATABASE, giving 0x00D42800.
        /// </summary>
        public const uint FK_PLAN_TDZZ = 0x00542800;                               // 土地开发整治
        public const uint FK_PLAN_PROTDZZ = 0x00D42800;               // 土地开发整治深入管理

        /// <summary>
        /// 土地调查模块
        /// </summary>
        public const uint FK_DJPG_NFDDJ = 0x00110000;						                  // 农用地分等定级
        public const uint FK_DJPG_LANDVALUE = 0x00100200;				// 土地价值模块
        public const uint FK_DJPG_DYNMONITOR = 0x00108000;				    // 动态监测
        /// <summary>
        /// These two codes add bit 0x01000000 or 0x02000000, above the 24 subsystem bits, to
        /// FK_DATACHECK | FK_DCFRAME (0x00500000).
        /// </summary>
        public const uint FK_ZJD_MANAGE = 0x01500000;
        public const uint FK_SYQ_MANAGE = 0x02500000;

        /// <summary>
        /// 地籍模块
        /// </summary>
        public const uint FK_NYD_FDDJ = 0x00510000;						                  // 农用地分等定级
        public const uint FK_NYD_CHECK = 0x00410001;				                      // 二调农用地检查软件
        public const uint FK_JBNT_MANAGE = 0x00500001;				                // 二调基本农田管理
        public const uint FK_JBNT_CHECK = 0x00440001;				                        // 二调基本农田检查软件
        /// <summary>
        /// 0x00D00001 = FK_DATABASE | FK_DATACHECK | FK_DCFRAME | FK_TEMPLATEMANAGE.
        /// </summary>
        public const uint FK_JBNT_PROMANAGE = 0x00D00001;			            // 基本农田深入管理（含三维）
        public const uint FK_NY_CBJJQ = 0x04101000;				// 承包经营权功能
        public const uint FK_NY_CBJJQJK = 0x04001000;                         // 农村土地承包经营权相关地籍界址点数据接口
        /// <summary>
        /// This is defined as FK_DD4 rather than as a literal, so the two always share 0x04000000
        /// and change together.
        /// </summary>
        public const uint FK_NY_CBJJQJK_XIANG = FK_DD4;                                           // 调查数据接口
        public const uint FK_NY_GDHB = 0x04180000;      // 耕地核保
        /// <summary>
        /// FK_NY_GDHB is 0x04000000 | FK_DCFRAME | FK_GDHB; this deeper-management code adds
        /// FK_DATABASE and FK_DATACHECK, giving 0x04D80000.
        /// </summary>
        public const uint FK_NY_PROGDHB = 0x04D80000; // 耕地核保模块深入管理（含三维）
        public const uint FK_DLDZJK = 0x00100900;                                                     //地理地质地图数据接口
        public const uint FK_DLDZGL = 0x00900900;                      //地理探矿权管理软件
        public const uint FK_TDBZHGJ = 0x02000040;                                                             //土地变更调查转换工具
        public const uint FK_BDC_MANAGE = 0x03901130;
        public const uint FK_TDJYLYPJ = 0x00300100;
        public const uint FK_DG_GHBZ = 0x08102004;
        public const uint FK_THIRD_TOOL = 0x04700400;
        public const uint FK_THIRD_MANAGE = 0x045C1480;
        public const uint FK_THIRD_SJMANAGE = 0x04542440;
        public const uint FK_BDC_ZRZYJK = 0x03C01000;
        public const uint FK_BDC_ZRZYGL = 0x03C01030;
        #region 国土二调包
        #region 主码检查

        /// <summary>
        /// 检查主授权是否有权限
        /// </summary>
        /// <param name="funkey"></param>
        public static void Land_CheckMainCode(uint funkey)
        {
            // The code goes straight to BaseGisFun.Land_CheckFunCode. If control comes back from
            // CheckRet, the check returned a positive value.
            CheckRet(BaseGisFun.Land_CheckFunCode(funkey));
        }

        /// <summary>
        /// Checks a sub-function code together with its main code. Like every check here, it ends
        /// the process on failure instead of returning a status.
        /// </summary>
        public static void Land_CheckMainSubCode(uint subFunKey, uint funkey)
        {
            CheckRet(BaseGisFun.Land_CheckSubFunCode(subFunKey, funkey));
        }

        /// <summary>
        /// Checks a subsystem by its name rather than by a bit code, with the same stop-on-failure
        /// behaviour.
        /// </summary>
        public static void Land_SubSysIsLicense(string strSysName)
        {
            CheckRet(BaseGisFun.SubSysIsLicense(strSysName));
        }

        /// <summary>
        /// pSFcls must not be null: its Handle is read before the check runs, and a null would
        /// throw a NullReferenceException instead of reaching CheckRet.
        /// </summary>
        public static void Land_SubSysLicenseCorData(string szSysName, SFeatureCls pSFcls, string szFldName, string szCheckDm)
        {
            CheckRet(BaseGisFun.SubSysLicenseCorData(szSysName, pSFcls.Handle, szFldName, szCheckDm));
        }

        /// <summary>
        /// Same call pattern as Land_SubSysLicenseCorData, but it takes no szCheckDm argument.
        /// </summary>
        public static void Land_SubSysLicenseCorDataNC(string szSysName, SFeatureCls pSFcls, string szFldName)
        {
            CheckRet(BaseGisFun.SubSysLicenseCorDataNC(szSysName, pSFcls.Handle, szFldName));
        }

        /// <summary>
        /// 授权检查未通过(返回值不大于0)时提示并结束进程, 同CheckSmaryun.Bridador_CheckCodeWarrant
        /// </summary>
        private static void CheckRet(short sRet)
        {
            // A result of 1 returns at once, while 0 or -3 falls through to the message with that
            // number appended.
            if (sRet > 0)
            {
                return;
            }
            MessageBox.Show("您的产品授权失败,请与样例软件中心联系！错误代码:" + sRet);
            // Kill ends the process without unwinding the stack, so no finally blocks or cleanup
            // in the callers run after a failed check.
            Process.GetCurrentProcess().Kill();
        }
        #endregion
        #endregion
    }
}
