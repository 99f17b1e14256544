/*
 * Stand-in for the SDK maker's native libraries BaseFunDll and BaseSpaAnlyDll, and for kernel32's
 * LoadLibrary (Bridador.BaseGisOper.dll.config maps all three names here).
 * Each function that takes a class, record set, dot or dots handle forwards to the managed
 * implementation that the SDK stand-in registers through BridadorNativeRegister (MapGIS.NativeBridge)
 * before it hands out its first handle; an unregistered function returns its failure value.
 * The licence functions are a licence server's replacement: they always refuse.
 * Sizes follow the C# declarations: long is 64-bit, short 16-bit, bool a 4-byte int.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

/* Failure code of every licence function: no licence is ever granted. */
#define LICENCE_REFUSED (-1)

/* Tolerance of BaseSpaIsDotInReg, which takes none (the step its callers document). */
#define DOT_IN_REG_ESP 0.0001

/* Declares the pointer a managed implementation is registered into, and the export forwarding to it. */
#define FORWARD(ret, name, params, args, fail) \
    typedef ret (*name##Fun) params; \
    static name##Fun s_pfn##name; \
    ret name params \
    { \
        return s_pfn##name ? s_pfn##name args : (fail); \
    }

/* BaseSpaAnlyDll */
FORWARD(int16_t, BaseSpaIsDotInReg0, (int64_t regNum, void **xy, int64_t *ne, void *dot, int16_t flg, double esp),
        (regNum, xy, ne, dot, flg, esp), -1)
FORWARD(int64_t, BaseSpaSf_Ovly, (void *pSfclsA, void *pSfclsB, void *pSfclsRes, double dTol, int16_t shOpFun),
        (pSfclsA, pSfclsB, pSfclsRes, dTol, shOpFun), 0)
FORWARD(int16_t, bridadorAnalysisBufferCls, (void *pSfcls, void *pSfclsDes, double dRadius),
        (pSfcls, pSfclsDes, dRadius), 0)
FORWARD(int16_t, bridadorUnionRegForCSharp, (void *pSfcls, int64_t *inOid, int64_t *outOid),
        (pSfcls, inOid, outOid), 0)
FORWARD(int64_t, BaseSpaLinTopo2RegCls, (void *pSfclsLin, void *pSfclsReg, int16_t shDelMoreArc),
        (pSfclsLin, pSfclsReg, shDelMoreArc), 0)
FORWARD(int64_t, AutoLinkLinesCSharp, (void *pSfclsLine, const char *lpszFldLst, const char *lpszExp, double tolence, int32_t bLinkMoreThan2),
        (pSfclsLine, lpszFldLst, lpszExp, tolence, bLinkMoreThan2), 0)
FORWARD(int32_t, bridadorGetArcNodIDsEX, (void *regCls, void *arcCls, void *nodCls, int64_t plyID, int16_t shDirection1, int16_t shDirection2, int64_t *pArcIDs, int64_t *pNodIDs),
        (regCls, arcCls, nodCls, plyID, shDirection1, shDirection2, pArcIDs, pNodIDs), 0)
FORWARD(int32_t, bridadorLinBreakByRegForClip, (void *linCls, void *regCls, double dEsp),
        (linCls, regCls, dEsp), 0)

int16_t BaseSpaIsDotInReg(int64_t regNum, void **xy, int64_t *ne, void *dot, int16_t flg)
{
    return BaseSpaIsDotInReg0(regNum, xy, ne, dot, flg, DOT_IN_REG_ESP);
}

/* BaseFunDll */
FORWARD(double, bridadorAreaCalcEllipseArea, (void *pDots, int64_t len, double dCenterL),
        (pDots, len, dCenterL), 0)
FORWARD(double, bridadorAreaCalcRealAreaEx, (void *pSfCls, int64_t loid, double dCenterL),
        (pSfCls, loid, dCenterL), 0)
FORWARD(double, bridadorCalcUniEllipse2000AreaN, (void *pSfCls, int64_t lOid, double dCenterL),
        (pSfCls, lOid, dCenterL), 0)
FORWARD(int64_t, bridadorSFClsAttSetBat, (void *pSfCls, int16_t fldId, const char *val),
        (pSfCls, fldId, val), 0)
FORWARD(int64_t, bridadorAnnClsAttSetBat, (void *annCls, int16_t fldId, const char *val),
        (annCls, fldId, val), 0)
FORWARD(int64_t, bridadorOClsAttSetBat, (void *objCls, int16_t fldId, const char *val),
        (objCls, fldId, val), 0)
FORWARD(double, BridadorSF_Att_GetFldSpcVal, (void *pSFCls, const char *fldName, int16_t valType, const char *ptWhereClause),
        (pSFCls, fldName, valType, ptWhereClause), 0)

/* Registers a managed implementation by the name of the export it serves; 0 for an unknown name. */
int32_t BridadorNativeRegister(const char *szName, void *pfn)
{
#define REGISTER(name) if (strcmp(szName, #name) == 0) { s_pfn##name = (name##Fun)pfn; return 1; }
    REGISTER(BaseSpaIsDotInReg0)
    REGISTER(BaseSpaSf_Ovly)
    REGISTER(bridadorAnalysisBufferCls)
    REGISTER(bridadorUnionRegForCSharp)
    REGISTER(BaseSpaLinTopo2RegCls)
    REGISTER(AutoLinkLinesCSharp)
    REGISTER(bridadorGetArcNodIDsEX)
    REGISTER(bridadorLinBreakByRegForClip)
    REGISTER(bridadorAreaCalcEllipseArea)
    REGISTER(bridadorAreaCalcRealAreaEx)
    REGISTER(bridadorCalcUniEllipse2000AreaN)
    REGISTER(bridadorSFClsAttSetBat)
    REGISTER(bridadorAnnClsAttSetBat)
    REGISTER(bridadorOClsAttSetBat)
    REGISTER(BridadorSF_Att_GetFldSpcVal)
#undef REGISTER
    return 0;
}

/* Licence functions (BaseFunDll): always refuse. */
int16_t Land_CheckFunCode(uint32_t funkey) { return LICENCE_REFUSED; }
int16_t Land_CheckSubFunCode(uint32_t subFunKey, uint32_t funkey) { return LICENCE_REFUSED; }
int64_t Land_GetCardNo(void) { return LICENCE_REFUSED; }
int16_t SubSysIsLicense(const char *szSysName) { return LICENCE_REFUSED; }
int16_t SubSysLicenseCorData(const char *szSysName, void *pSFcls, const char *szFldName, const char *szCheckDm) { return LICENCE_REFUSED; }
int16_t SubSysLicenseCorDataNC(const char *szSysName, void *pSFcls, const char *szFldName) { return LICENCE_REFUSED; }
int16_t ShowLicenseClient(const char *szSysName) { return LICENCE_REFUSED; }
int16_t CreateDatLic(const char *szSerialNo, const char *szRegionCode, const char *szDatPath) { return LICENCE_REFUSED; }
int16_t Land_CheckCodeWarrant(const char *szExePathMD5, const char *szRegionCode) { return LICENCE_REFUSED; }

/*
 * kernel32's LoadLibrary: "dir\Name.dll" (or "Name") loads "dir/libName.so"; a name without a folder
 * is looked up in this library's own folder, where the application's libraries lie.
 * Returns 0 where no such library is found.
 */
void *LoadLibrary(const char *szPath)
{
    char szFile[4096];
    const char *szDir = szPath;
    const char *szName = szPath;
    const char *p;
    char *q;
    size_t nDir;
    size_t nName;
    Dl_info info;

    for (p = szPath; *p; p++)
    {
        if (*p == '/' || *p == '\\')
        {
            szName = p + 1;
        }
    }
    nDir = (size_t)(szName - szPath);
    if (nDir == 0 && dladdr((void *)LoadLibrary, &info) && strrchr(info.dli_fname, '/'))
    {
        szDir = info.dli_fname;
        nDir = (size_t)(strrchr(szDir, '/') + 1 - szDir);
    }
    nName = strlen(szName);
    if (nName > 4 && strcasecmp(szName + nName - 4, ".dll") == 0)
    {
        nName -= 4;
    }
    if (snprintf(szFile, sizeof(szFile), "%.*slib%.*s.so", (int)nDir, szDir, (int)nName, szName) >= (int)sizeof(szFile))
    {
        return 0;
    }
    for (q = szFile; *q; q++)
    {
        if (*q == '\\')
        {
            *q = '/';
        }
    }
    return dlopen(szFile, RTLD_NOW | RTLD_GLOBAL);
}
