/*
 * Declares delegate types that give managed signatures to a table of native scanner functions,
 * each returning a SCANAPI_RET status code. Their marshaling attributes set the native layout of
 * the arguments. Every bool marked UnmanagedType.Bool travels as a 4-byte Win32 BOOL rather than a
 * 1-byte value. The StringBuilder marked LPWStr is passed as a writable UTF-16 buffer, so its
 * capacity must be set before the call, since that capacity bounds what native code can write.
 * Each ref struct or ref uint argument reaches native code as a pointer whose contents the callee
 * may change and the caller then reads. Each ref IntPtr argument lets native code hand back a
 * pointer of its own. Delegates with no UnmanagedFunctionPointer attribute use the platform's
 * default Winapi calling convention when marshaled, so each signature has to match its native
 * counterpart exactly or the stack and arguments will be misread.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZenlaVio.S602
{
    #region ScanFunc API Table
    /// <summary>
    /// SFT_pfnGetRegistryPath
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnGetRegistryPath(
    [MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder pszKeyPath);

    /// <summary>
    /// SFT_pfnIsScaning的委托方法
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnIsScaning();

    /// <summary>
    /// SFT_pfnLampControl
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnLampControl(SCANAPI_INPUT_SOURCE source, SCANAPI_LAMP_STATUS status);


    /// <summary>
    /// SFT_pfnLampOffTime
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnLampOffTime(ref uint pdwTime,
        [MarshalAs(UnmanagedType.Bool)] bool fSet, LAMPTIME_TYPE lampType);

    /// <summary>
    /// SFT_pfnLedControl
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnLedControl
    (byte bLedID, SCANAPI_LED_STATUS status);

    /// <summary>
    /// SFT_pfnLock
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnLock(
     [MarshalAs(UnmanagedType.Bool)] bool fLock);

    /// <summary>
    /// SFT_pfnModuleControl
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnModuleControl(
    ref SCANAPI_MODULE_CONTROL pcontrol);

    /// <summary>
    /// SFT_pfnMotorControl
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnMotorControl(SCANAPI_INPUT_SOURCE source,
        [MarshalAs(UnmanagedType.Bool)] bool fOn);

    /// <summary>
    /// SFT_pfnPrecalibration
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnPrecalibration
        (ref IntPtr ppData, ref SCANAPI_SCAN_PROPERTY pscan_property);

    /// <summary>
    /// SFT_pfnRead
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnRead(ref byte pbyBuffer,
        uint dwBufferSize, ref uint pdwLinesRead);

    /// <summary>
    /// SFT_pfnReadCalibration
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnReadCalibration(
    ref SCANAPI_READ_SHADING_DATA pdata);

    /// <summary>
    /// SFT_pfnReadDuplex
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnReadDuplex
        (ref byte pb1stSide, ref byte pb2ndSide, uint dwSize, ref uint pdwLines);

    /// <summary>
    /// SFT_pfnReadOneImageLine
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnReadOneImageLine(
    ref SCANAPI_READ_ONE_IMAGE_LINE pInfo);

    /// <summary>
    /// SFT_pfnRegister
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnRegister(ref SCANAPI_VERSION_INFO pVer);

    /// <summary>
    /// SFT_pfnRegisterWia
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnRegisterWia(IntPtr hDevice);

    /// <summary>
    /// SFT_pfnReset
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnReset();

    /// <summary>
    /// SFT_pfnSAAGetCaps
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnSAAGetCaps(ref IntPtr ppCaps);

    /// <summary>
    /// SFT_pfnSAAStartScan
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnSAAStartScan
        (ref SAA_MULTI_STREAM_SETTING pSetting, ref SAA_START_MULTI_STREAM_SCAN pScan);

    /// <summary>
    /// SFT_pfnScannerEventCallback
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnScannerEventCallback(PFNCK_EVENT pfn,
        IntPtr pUserData,
        [MarshalAs(UnmanagedType.Bool)]bool fSet);

    /// <summary>
    /// SFT_pfnScannerOrigin
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnScannerOrigin(SCANAPI_INPUT_SOURCE source,
        SCANAPI_UNIT unit, ref SCANAPI_XY pxyOrigin,
        ref SCANAPI_XY pxyAdjustRange, ORIGIN_SET_METHOD iSet);


    /// <summary>
    /// Passes the scan area by reference, so native code receives a pointer to one
    /// SCANAPI_SCAN_AREA rather than a copy on the stack, and any values it writes into that struct
    /// are visible to the caller after the call returns. Because the struct's field layout is
    /// defined elsewhere, changing that layout also changes what this call sends, and a mismatch
    /// with the native struct would corrupt the data exchanged.
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnSetPaperSize(
        ref SCANAPI_SCAN_AREA pscan_paper_area);

    /// <summary>
    /// SFT_pfnShowColorDropoutUI
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnShowColorDropoutUI
    (ref SAADropoutUIInfo pUIInfo);

    /// <summary>
    /// SFT_pfnStartScan
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnStartScan(
    ref SCANAPI_STARTSCAN pstart_scan);

    /// <summary>
    /// SFT_pfnStopScan
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnStopScan();

    /// <summary>
    /// SFT_pfnTestUnitReady
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnTestUnitReady();

    /// <summary>
    /// SFT_pfnUnregister
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnUnregister();

    /// <summary>
    /// SFT_pfnUnregisterWia
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnUnregisterWia();

    /// <summary>
    /// SFT_pfnUpgradeFirmware
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnUpgradeFirmware(
    IntPtr pFWData, uint dwLength, uint dwFormat,
        [MarshalAs(UnmanagedType.Bool)] bool fSet);

    /// <summary>
    /// SFT_pfnWarmUpTime
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnWarmUpTime(SCANAPI_INPUT_SOURCE source,
     ref uint pdwTime, [MarshalAs(UnmanagedType.Bool)] bool fSet);
    #endregion
}
