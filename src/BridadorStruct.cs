/*
 * Plain value types and enums shared by the GIS operation code. They cover a line in slope and
 * offset form, data output format codes, annotation field options, tile-cutting and task records,
 * and min/max ranges. None of them has methods, so each only holds data for other code to fill and
 * read.
 */
using System;

namespace Bridador.BaseGisOper
{
    /// <summary>
    /// 带区域范围的段落结构
    /// </summary>
    public struct SEGMENT_PARAM
    {
        /// <summary>
        /// dK and dB describe y = dK·x + dB, which cannot express a vertical line; bVert marks that
        /// case instead.
        /// </summary>
        public double dK;    // 段落方程的斜率
        public double dB;    // 段落方程的偏移
        public bool bVert;  // 是否垂直

    }
    /// <summary>
    /// 数据输出入库格式定义
    /// </summary>
    public enum EnumFormatType
    {
        /// <summary>
        /// The explicit values 0 to 4 fix each member's integer, so integers stored elsewhere map
        /// back to the same member.
        /// </summary>
        A = 0,
        AB = 1,
        ADivB = 2,
        ABC = 3,
        ABCD = 4
    }

    /// <summary>
    /// 图例注记结构体
    /// </summary>
    public struct StruAnnFromFld
    {
        public string strFldName;
        public bool bLookUpDic;
        public int iSubLength;
        public string strCodeType;
    }

    /// <summary>
    /// TDF切片信息
    /// </summary>
    public struct TDFInfo
    {
        public string TDF_PATH;
        public string MAP_PATH;
        public int START_LEVEL;
        public int END_LEVEL;
    }
    /// <summary>
    /// 判断表格中每个数值的范围
    /// </summary>
    public struct R_RANGE
    {
        public double min;
        public double max;
        public long lNo;
    }
    /// <summary>
    /// 在二调中要素批量索引要素需要的结构
    /// </summary>
    public struct IDXPNT
    {
        public long IdxMin;
        public long IdxMax;
    }
    /// <summary>
    /// 任务状态
    /// </summary>
    public enum TaskFlag : int
    {
        UnRun = 0,
        Run = 1,
        All = 2
    }
    /// <summary>
    /// Task任务信息类
    /// </summary>
    public struct TDFTaskInfo
    {
        public string m_strTaskID;
        public string m_strURL;
        public double m_dXMax;
        public double m_dXMin;
        public double m_dYMax;
        public double m_dYMin;
        public System.DateTime m_dt;
        public int m_nFlag;
    }
}
