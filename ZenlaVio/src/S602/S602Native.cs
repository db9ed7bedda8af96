/*
 * Defines the managed shapes of a native scanner API: result codes, enums for sources, modes and
 * paper, lamp and module states, structs laid out to match native memory, and delegate types for
 * native function pointers and callbacks. S602Native imports a single export,
 * SAA_GetFunctionTable, from four fixed install locations and returns it as a raw pointer.
 * SCANAPI_FUNCTION_TABLE holds one delegate per native function, so such a table of pointers can
 * be marshalled into callable members. Native code reports back through SAA_CALLBACK, PFNCK_EVENT
 * and SCANAPI_FN_CALLBACK, passing IDs, codes and raw pointers.
 */
namespace ZenlaVio.S602
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Pack 1 drops the trailing padding after the ushort, so the struct is 6 bytes (4-byte enum
    /// plus 2) rather than the 8 natural alignment would give, and arrays of it step by 6 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct CalibrateCapability
    {
        public SCANAPI_SOURCE source;
        public ushort wFlag;
    }

    public struct CalibrateInfo
    {
        public uint dwCount;
        /// <summary>
        /// ByValArray with SizeConst 1 marshals exactly one CalibrateCapability inline after
        /// dwCount, whatever count dwCount reports; entries past the first are not copied by the
        /// marshaller.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=1)]
        public CalibrateCapability[] CapsArray;
    }

    /// <summary>
    /// Every field sits at offset 0, so the four names are aliases for one pointer: writing any of
    /// them sets all four, and the struct is pointer-sized (4 bytes in a 32-bit process, 8 in a
    /// 64-bit one).
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct CallbackDataUnion
    {
        [FieldOffset(0)]
        public IntPtr pbMono;
        [FieldOffset(0)]
        public IntPtr pRGB;
        [FieldOffset(0)]
        public IntPtr pBGR;
        [FieldOffset(0)]
        public IntPtr pDuplex;
    }

    /// <summary>
    /// Backed by ushort so it takes 2 bytes inside SCANAPI_DEVICE_STATUS; members combine by
    /// bitwise OR, e.g. Lamp | Paper is 5, and None (0) means no bit is set.
    /// </summary>
    [Flags]
    public enum DeviceRequestFlag : ushort
    {
        Lamp = 1,
        Module = 2,
        None = 0,
        Paper = 4
    }

    public enum EJECT_PAPER_DIRECTION
    {
        DIRECTION_Backwarding = 2,
        DIRECTION_Forwarding = 1
    }

    /// <summary>
    /// Passed as the first argument of PFNCK_EVENT.
    /// </summary>
    public enum EVENT_ID
    {
        EVENTID_Button = 2,
        EVENTID_Calibration = 4,
        EVENTID_CounterPropose = 3,
        EVENTID_PlugAndPlay = 1
    }

    public enum EVENT_RETID
    {
        EVENTRET_Continue = 2,
        EVENTRET_Stop = 1
    }

    public enum LAMPTIME_TYPE
    {
        SCANAPI_ENERGY_SAVE = 1,
        SCANAPI_LAMP_OFF = 0
    }

    public enum ORIGIN_SET_METHOD
    {
        METHOD_Get = 0,
        METHOD_SetPermanently = 1,
        METHOD_SetTemporarily = 2
    }

    /// <summary>
    /// When handed to native code this becomes a function pointer, so the delegate object must stay
    /// referenced while the library may still call it; its EVENT_RETID result goes back to the
    /// native caller.
    /// </summary>
    public delegate EVENT_RETID PFNCK_EVENT(EVENT_ID iEvent, int iParam, IntPtr pUserData);

    /// <summary>
    /// All four port views start at offset 0, so the union is as large as its largest member,
    /// SCANAPI_PORT_SCSI with two ushorts (4 bytes); SCANAPI_PORT.type names which view holds the
    /// data.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct PortTypeInfo
    {
        [FieldOffset(0)]
        public SCANAPI_PORT_PARALLEL port_parallel;
        [FieldOffset(0)]
        public SCANAPI_PORT_USB port_usb;
        [FieldOffset(0)]
        public SCANAPI_PORT_SCSI port_scsi;
        [FieldOffset(0)]
        public SCANAPI_PORT_1394 port_1394;
    }

    /// <summary>
    /// Each import below resolves only on first call, so a location without the library throws
    /// DllNotFoundException only when that particular method is invoked.
    /// </summary>
    public static class S602Native
    {
        /// <summary>
        /// Two install folders, each under both program-file roots: the 7P1 pair uses the sheet-fed
        /// folder and the 7P3 pair the A6 folder.
        /// </summary>
        private const string DLL_PATH_7P1_X64 = @"C:\Program Files (x86)\Sollano\SollaNo Sheetfed Scanner\ScanAdvanced.dll";
        private const string DLL_PATH_7P1_X86 = @"C:\Program Files\Sollano\SollaNo Sheetfed Scanner\ScanAdvanced.dll";
        private const string DLL_PATH_7P3_X64 = @"C:\Program Files (x86)\Sollano\SollaNo A6 Scanner\ScanAdvanced.dll";
        private const string DLL_PATH_7P3_X86 = @"C:\Program Files\Sollano\SollaNo A6 Scanner\ScanAdvanced.dll";

        /// <summary>
        /// All four imports bind the same export through EntryPoint and differ only in which
        /// library is loaded; the result is a raw pointer that the caller must convert.
        /// </summary>
        [DllImport(DLL_PATH_7P1_X64, EntryPoint="SAA_GetFunctionTable", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
        public static extern IntPtr SAA_GetFunctionTable_7P1_X64();
        [DllImport(DLL_PATH_7P1_X86, EntryPoint="SAA_GetFunctionTable", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
        public static extern IntPtr SAA_GetFunctionTable_7P1_X86();
        [DllImport(DLL_PATH_7P3_X64, EntryPoint="SAA_GetFunctionTable", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
        public static extern IntPtr SAA_GetFunctionTable_7P3_X64();
        [DllImport(DLL_PATH_7P3_X86, EntryPoint="SAA_GetFunctionTable", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
        public static extern IntPtr SAA_GetFunctionTable_7P3_X86();
    }

    /// <summary>
    /// Delegate type carried by SAA_START_MULTI_STREAM_SCAN.pfnData; lParam and pUserData cross as
    /// raw pointers, so the handler reads them itself according to id.
    /// </summary>
    public delegate SCANAPI_RET SAA_CALLBACK(SAA_CALLBACK_ID id, IntPtr lParam, IntPtr pUserData);

    /// <summary>
    /// Default sequential layout: three pointers then a uint, giving 16 bytes in a 32-bit process
    /// and 32 in a 64-bit one, where 4 bytes of padding follow dwLines.
    /// </summary>
    public struct SAA_CALLBACK_DATA
    {
        public IntPtr pInfo;
        public IntPtr pProperty;
        public CallbackDataUnion Union;
        public uint dwLines;
    }

    /// <summary>
    /// The IDs run from SCAN_IMAGE_INFO (100) to PAPER_OUT (112) with none skipped; the duplex IDs
    /// 108 to 111 are interleaved with the simplex ones.
    /// </summary>
    public enum SAA_CALLBACK_ID
    {
        DATA = 104,
        DUPLEX_DATA = 110,
        DUPLEX_IMAGE_BEGIN = 108,
        DUPLEX_IMAGE_END = 111,
        DUPLEX_REQUEST_BUFFER = 109,
        ERROR = 107,
        GET_MAP = 106,
        IMAGE_BEGIN = 102,
        IMAGE_END = 105,
        PAPER_OUT = 112,
        REQUEST_BUFFER = 103,
        SCAN = 101,
        SCAN_IMAGE_INFO = 100
    }

    /// <summary>
    /// pSourceCaps is five inline pointer-sized slots (SysUInt); five equals SCANAPI_SOURCE.COUNT,
    /// the number of source values 0 to 4.
    /// </summary>
    public struct SAA_DEVICE_CAP
    {
        public IntPtr pOldCaps;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.SysUInt, SizeConst=5)]
        public IntPtr[] pSourceCaps;
    }

    public struct SAA_MULTI_STREAM_LIMIT
    {
        public uint dwMaxDpi;
        public SCANAPI_MODE Mode;
    }

    /// <summary>
    /// Argument of SFT_pfnSAAStartScan; only its flag word is declared.
    /// </summary>
    public struct SAA_MULTI_STREAM_SETTING
    {
        public MultiStreamSettingFlag Flag;
    }

    public struct SAA_SOURCE_CAP
    {
        public HardwareCapability HwCap;
        public SoftwareCapability SwCap;
        public Filter Filter;
        public SAA_MULTI_STREAM_LIMIT MultiStreamLimit;
        public uint dwMaxPaperLength;
    }

    /// <summary>
    /// pfnData crosses as a function pointer inside the struct, so the delegate must remain
    /// referenced for as long as the scan can invoke it.
    /// </summary>
    public struct SAA_START_MULTI_STREAM_SCAN
    {
        public MultiStreamScanFlag Flag;
        public SAA_CALLBACK pfnData;
        public IntPtr pMap;
        public double dbMultiFeedHeight;
        public IntPtr pUserData;
        public ushort ScanCount;
        public MultiStreamScanAdvancedFlag advance_flag;
        public byte bMultiExposureTimes;
        public byte bIndexOfFrame;
    }

    /// <summary>
    /// Argument of SFT_pfnShowColorDropoutUI; only its flag word is declared.
    /// </summary>
    public struct SAADropoutUIInfo
    {
        public DropoutUiFlag Flag;
    }

    public enum SCANAPI_ADF_ACTION
    {
        EJECT_ALL_PAPER = 2,
        EJECT_CURRENT_PAPER = 1,
        LOAD_PAPER = 0
    }

    /// <summary>
    /// Passed as the code argument of SCANAPI_FN_CALLBACK.
    /// </summary>
    public enum SCANAPI_CALLBACK_CODE
    {
        CALIBRATING_BEGIN = 2,
        CALIBRATING_END = 3,
        EJECTING_PAPER = 5,
        LOADING_PAPER = 4,
        MODULE_BACKING_TO_HOME = 0,
        WARMING_UP = 1
    }

    /// <summary>
    /// ALL and GRAY share the value 0, so a 0 from native code cannot be told apart, and ToString
    /// may print either name.
    /// </summary>
    public enum SCANAPI_CHANNEL
    {
        ALL = 0,
        BLUE = 3,
        GRAY = 0,
        GREEN = 2,
        RED = 1
    }

    public enum SCANAPI_COUNTER_ACTION
    {
        READ_CURRENT = 0,
        READ_TOTAL = 1,
        RESET = 2
    }

    /// <summary>
    /// Passed by ref to SFT_pfnCounterControl, so the native side can write results back into the
    /// same struct.
    /// </summary>
    public struct SCANAPI_COUNTER_CONTROL
    {
        public SCANAPI_COUNTER_ACTION action;
        public SCANAPI_COUNTER_DATA data;
    }

    public struct SCANAPI_COUNTER_DATA
    {
        public SCANAPI_COUNTER_TYPE type;
        public uint dwTims;
    }

    /// <summary>
    /// Four uints, 16 bytes, filled through the ref parameter of SFT_pfnGetCounterInfo.
    /// </summary>
    public struct SCANAPI_COUNTER_INFO
    {
        public uint dwSupportCap;
        public uint dwProposeCounter_Scan;
        public uint dwProposeCounter_Pad;
        public uint dwProposeCounter_Roller;
    }

    /// <summary>
    /// PAD and SCAN both equal 0, so only ROLLER (1) is distinguishable by value.
    /// </summary>
    public enum SCANAPI_COUNTER_TYPE
    {
        PAD = 0,
        ROLLER = 1,
        SCAN = 0
    }

    /// <summary>
    /// pSourceCaps again holds five pointer-sized slots; the Bool-marshalled fields cross as 4-byte
    /// Win32 BOOLs, so any nonzero native value reads as true.
    /// </summary>
    public struct SCANAPI_DEVICE_CAPABILITY
    {
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.SysUInt, SizeConst=5)]
        public IntPtr[] pSourceCaps;
        public uint dwLampOffTime;
        public SCANAPI_VERSION_INFO verFW;
        public SCANAPI_VERSION_INFO verDll;
        public SCANAPI_VERSION_INFO verDriver;
        public SCANAPI_PORT port;
        public byte bButton;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fIsCIS;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fCheckCalibration;
    }

    /// <summary>
    /// Pack 1 places lamp_status right after the 2-byte request flags at offset 2 instead of 4,
    /// making the struct 22 bytes (2 + 5 × 4) where natural alignment would give 24.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct SCANAPI_DEVICE_STATUS
    {
        public DeviceRequestFlag request;
        public SCANAPI_LAMP_STATUS lamp_status;
        public uint dwTime2LampStable;
        public uint dwStableTimeForLamp;
        public SCANAPI_MODULE_STATUS module_status;
        public SCANAPI_PAPER_STATUS paper_status;
    }

    /// <summary>
    /// Four resolution values; SCANAPI_LENS_CAPABILITY holds one set for x and one for y.
    /// </summary>
    public struct SCANAPI_DPI_DEF
    {
        public uint dwMin;
        public uint dwDef;
        public uint dwMax;
        public uint dwPhy;
    }

    public struct SCANAPI_EXT_CAP
    {
        public OldDriverCapability Capability;
    }

    /// <summary>
    /// Receives a SCANAPI_CALLBACK_CODE and a uint; like the other delegates it must stay
    /// referenced while native code holds the pointer.
    /// </summary>
    public delegate SCANAPI_RET SCANAPI_FN_CALLBACK(SCANAPI_CALLBACK_CODE code, uint dwParam);

    /// <summary>
    /// Each field is a delegate, so marshalling the struct from native memory turns each
    /// pointer-sized slot into a callable delegate in declared order; inserting, removing or
    /// reordering a field shifts every later slot onto the wrong native function.
    /// </summary>
    public struct SCANAPI_FUNCTION_TABLE
    {
        public SFT_pfnRegister Register;
        public SFT_pfnUnregister Unregister;
        public SFT_pfnLock Lock;
        public SFT_pfnGetDeviceCapability GetDeviceCapability;
        public SFT_pfnGetDeviceStatus GetDeviceStatus;
        public SFT_pfnGetImageLayout GetImageLayout;
        public SFT_pfnStartScan StartScan;
        public SFT_pfnRead Read;
        public SFT_pfnStopScan StopScan;
        public SFT_pfnGetButtonStatus GetButtonStatus;
        public SFT_pfnTestUnitReady TestUnitReady;
        public SFT_pfnPrecalibration PreCalibration;
        public SFT_pfnLedControl LedControl;
        public SFT_pfnAdfControl AdfControl;
        public SFT_pfnLampControl LampControl;
        public SFT_pfnMotorControl MotorControl;
        public SFT_pfnModuleControl ModuleControl;
        public SFT_pfnReadCalibration ReadCalibration;
        public SFT_pfnScannerOrigin ScannerOrigin;
        public SFT_pfnWarmUpTime WarmUpTime;
        public SFT_pfnLampOffTime LampOffTime;
        public SFT_pfnReadOneImageLine ReadOneImageLine;
        public SFT_pfnReset Reset;
        public SFT_pfnCISCalibration CisCalibration;
        public SFT_pfnDoCalibration DoCalibration;
        public SFT_pfnGetCalibrationInfo GetCalibrationInfo;
        public SFT_pfnGetRegistryPath GetRegistryPath;
        public SFT_pfnGetExtCapability GetExtCapability;
        public SFT_pfnSAAGetCaps SaaGetCaps;
        public SFT_pfnSAAStartScan SaaStartScan;
        public SFT_pfnScannerEventCallback ScannerEventCallback;
        public SFT_pfnUpgradeFirmware UpgradeFirmware;
        public SFT_pfnGetDeviceSerialNumber GetDeviceSerialNumber;
        public SFT_pfnReadDuplex ReadDuplex;
        public SFT_pfnGetNewExtCapability GetNewExtCapability;
        public SFT_pfnEjectPaperControl EjectPaperControl;
        public SFT_pfnSetPaperSize SetPaperSize;
        public SFT_pfnGetCounterInfo GetCounterInfo;
        public SFT_pfnCounterControl CounterControl;
        public SFT_pfnEndScan EndScan;
        public SFT_pfnCalibratInterval CalibratInterval;
        public SFT_pfnRegisterWia RegisterWia;
        public SFT_pfnUnregisterWia UnregisterWia;
        public SFT_pfnShowColorDropoutUI ShowColorDropoutUi;
        /// <summary>
        /// Last slot of the layout; any native entry beyond it is not read.
        /// </summary>
        public SFT_pfnIsScaning IsScaning;
    }

    public enum SCANAPI_GRAY_CHANNEL
    {
        AllAndWhite = 2,
        AllChannels = 1,
        DefaultAlways = 0
    }

    /// <summary>
    /// Five uints, 20 bytes, filled through the second ref parameter of SFT_pfnGetImageLayout.
    /// </summary>
    public struct SCANAPI_IMAGE_INFO
    {
        public uint dwPixel;
        public uint dwByte;
        public uint dwLine;
        public uint dwOffsetX;
        public uint dwOffsetY;
    }

    public struct SCANAPI_INPUT_SOURCE
    {
        public SCANAPI_SOURCE source;
        public uint dwLens;
    }

    public enum SCANAPI_LAMP_STATUS
    {
        GREEN_MODE = 2,
        OFF = 0,
        ON = 1
    }

    public enum SCANAPI_LED_STATUS
    {
        BLINK = 2,
        OFF = 0,
        ON = 1
    }

    public struct SCANAPI_LENS_CAPABILITY
    {
        public SCANAPI_DPI_DEF xDpi;
        public SCANAPI_DPI_DEF yDpi;
        public SCANAPI_XY xyMinScanSize;
        public SCANAPI_XY xyMaxScanSize;
        public uint dwLampStableTime;
        public int lLeftAdjust;
        public int lUpAdjust;
        public double dbMaxPaperLength;
        public byte bNumberOfFrame;
    }

    public enum SCANAPI_MODE
    {
        BW = 0,
        COLOR = 2,
        GRAY = 1
    }

    public struct SCANAPI_MODULE_CONTROL
    {
        public SCANAPI_INPUT_SOURCE source;
        public SCANAPI_MOUDLE_ACTION action;
        public uint dwTimes;
    }

    public enum SCANAPI_MODULE_STATUS
    {
        AT_HOME_POSITION = 0,
        BACKWARDING = 2,
        FOREWARDING = 1,
        STALL = 3
    }

    public enum SCANAPI_MOUDLE_ACTION
    {
        BACK_TO_HOME = 3,
        BACKWARD = 1,
        FOREWARD = 0,
        FREE_RUN = 2,
        PARK = 4
    }

    /// <summary>
    /// Values 0 to 10 with none skipped; carried in SCANAPI_DEVICE_STATUS.paper_status.
    /// </summary>
    public enum SCANAPI_PAPER_STATUS
    {
        COVER_OPENED = 7,
        EJECTING = 4,
        ERROR_FEEDING = 6,
        JAM = 5,
        LOADING = 3,
        MULTIFEED = 9,
        NO_PAPER = 0,
        ON_DOCUMENT_TRAY = 2,
        READY = 1,
        SCANNING = 8,
        XFER_CONDITION = 10
    }

    /// <summary>
    /// Eight bytes: the 4-byte type tag followed by the 4-byte PortTypeInfo union, whose 2-byte
    /// alignment needs no padding.
    /// </summary>
    public struct SCANAPI_PORT
    {
        public SCANAPI_PORT_TYPE type;
        public PortTypeInfo info;
    }

    public struct SCANAPI_PORT_1394
    {
        public ushort w;
    }

    public struct SCANAPI_PORT_PARALLEL
    {
        public ushort wLPT;
    }

    public struct SCANAPI_PORT_SCSI
    {
        public ushort wAdapterID;
        public ushort wLUN;
    }

    public enum SCANAPI_PORT_TYPE
    {
        TYPE_1394 = 3,
        TYPE_PARALLEL = 0,
        TYPE_SCSI = 2,
        TYPE_USB = 1
    }

    public struct SCANAPI_PORT_USB
    {
        public ushort wVID;
        public ushort wPID;
    }

    public enum SCANAPI_QUALITY
    {
        DRAFT = 1,
        FINE = 2,
        NORMAL = 0,
        SLOW_MOTION = 3
    }

    /// <summary>
    /// Pack 1 removes all padding, so the six short gains and offsets sit back to back and pBuffer
    /// follows dwBytes with no alignment gap.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct SCANAPI_READ_ONE_IMAGE_LINE
    {
        public ImageFlag Flag;
        public SCANAPI_INPUT_SOURCE source;
        public SCANAPI_MODE mode;
        public uint dwDpi;
        public short siRedGain;
        public short siGreenGain;
        public short siBlueGain;
        public short siRedOffset;
        public short siGreenOffset;
        public short siBlueOffset;
        public uint dwPixels;
        public uint dwBytes;
        public IntPtr pBuffer;
    }

    public struct SCANAPI_READ_SHADING_DATA
    {
        public uint dwPixels;
        public uint dwBytes;
        public IntPtr pBuffer;
        /// <summary>
        /// Crosses as a 4-byte Win32 BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool fPixelStyle;
    }

    /// <summary>
    /// Values split by sign: every negative member names an error condition, SUCCESS is 0, and the
    /// positive members report states or control signals such as NO_MORE_DATA (2) and STOP_SCAN
    /// (11).
    /// </summary>
    public enum SCANAPI_RET
    {
        ABORT = 1,
        ADF_COVER_OPENED = -82,
        ADF_ERROR_FEEDING = -81,
        ADF_XFER_CONDITION = 13,
        DRIVER_BAD_FUNCTION = -96,
        DRIVER_BAD_PARAMETER = -95,
        DRIVER_BAD_SEQUENCE = -94,
        DRIVER_BUSY = -100,
        DRIVER_DRIVER_VERSION_MISMATCH = -93,
        DRIVER_MODULE_STALL = -99,
        DRIVER_PAPER_JAM = -98,
        DRIVER_PAPER_NOT_READY = -97,
        DRIVER_REGISTRY_ERROR = -83,
        DRIVER_RESOURCE_LACK = -92,
        GENERAL_ERROR = -89,
        MODULE_BACKWARDING = 8,
        MODULE_FOREWARDING = 7,
        MULTIFEED_ENCOUNTED = -84,
        MULTIFEED_FAILED = -85,
        NO_MORE_DATA = 2,
        NOEXTCAPS = 10,
        PAPER_EJECTING = 4,
        PAPER_LOADING = 3,
        PAPER_NO_DOCUMENT_ON_FLATBED = 12,
        PAPER_NOT_ON_DOCUMENT_TRAY = 5,
        PAPER_OUT = 6,
        SCANNER_LOCK = -86,
        SCANNER_MALFUNCTION = -91,
        SCANNER_NO_CALIBRATION_DATA = -88,
        SCANNER_NOT_FOUND = -90,
        SCANNER_NOT_FOUND_SOURCE = -87,
        SKIP = 9,
        STOP_SCAN = 11,
        SUCCESS = 0
    }

    /// <summary>
    /// unit sets how the doubles in xyOrigin and xySize are measured; with UNIT_INCH, an origin of
    /// x = 1.0 and y = 0.5 means one inch and half an inch.
    /// </summary>
    public struct SCANAPI_SCAN_AREA
    {
        public SCANAPI_XY xyOrigin;
        public SCANAPI_XY xySize;
        public SCANAPI_UNIT unit;
    }

    /// <summary>
    /// wBitDepth is a ushort before a uint, so default layout inserts 2 bytes of padding and dwDpiX
    /// lands at offset 16; fPreview crosses as a 4-byte BOOL.
    /// </summary>
    public struct SCANAPI_SCAN_PROPERTY
    {
        public SCANAPI_INPUT_SOURCE source;
        public SCANAPI_MODE mode;
        public ushort wBitDepth;
        public uint dwDpiX;
        public uint dwDpiY;
        public SCANAPI_SCAN_AREA scan_area;
        public byte bBoundary;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fPreview;
    }

    /// <summary>
    /// Argument of SFT_pfnStartScan; only its flag word is declared.
    /// </summary>
    public struct SCANAPI_STARTSCAN
    {
        public ScanFlag Flag;
    }

    /// <summary>
    /// COUNT (5) follows the five sources 0 to 4 and equals the length of the pSourceCaps arrays.
    /// </summary>
    public enum SCANAPI_SOURCE
    {
        ADF = 3,
        COUNT = 5,
        NEGATIVE = 2,
        POSITIVE = 1,
        REFLECTION = 0,
        SHEETFED = 4
    }

    public enum SCANAPI_UNIT
    {
        UNIT_300DPI = 0,
        UNIT_CM = 2,
        UNIT_INCH = 1,
        UNIT_PIXEL = 3
    }

    public struct SCANAPI_VERSION_INFO
    {
        public ushort wMajor;
        public ushort wMinor;
        public ushort wRelease;
        public ushort wBuilt;
    }

    public struct SCANAPI_XY
    {
        public double x;
        public double y;
    }

    public delegate SCANAPI_RET SFT_pfnAdfControl(SCANAPI_ADF_ACTION action);
    /// <summary>
    /// pdwTime is by ref, so the native side can read or overwrite the caller's value; fSet crosses
    /// as a 4-byte BOOL.
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnCalibratInterval(SCANAPI_SOURCE source, uint dwDpi, ref uint pdwTime, [MarshalAs(UnmanagedType.Bool)] bool fSet);
    public delegate SCANAPI_RET SFT_pfnCISCalibration(SCANAPI_INPUT_SOURCE source);
    public delegate SCANAPI_RET SFT_pfnCounterControl(SCANAPI_SOURCE source, ref SCANAPI_COUNTER_CONTROL pControl);
    public delegate SCANAPI_RET SFT_pfnDoCalibration(SCANAPI_SOURCE source);
    public delegate SCANAPI_RET SFT_pfnEjectPaperControl(SCANAPI_SOURCE source, EJECT_PAPER_DIRECTION direction);
    public delegate SCANAPI_RET SFT_pfnEndScan([MarshalAs(UnmanagedType.Bool)] bool fSet);
    /// <summary>
    /// The button ID comes back through the byte ref, while the SCANAPI_RET result reports the
    /// outcome.
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnGetButtonStatus(ref byte pbButtonID);
    /// <summary>
    /// ppInfo receives a native pointer; the memory behind it is not copied by the marshaller and
    /// must be read by the caller.
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnGetCalibrationInfo([MarshalAs(UnmanagedType.Bool)] bool fGetAll, ref IntPtr ppInfo);
    public delegate SCANAPI_RET SFT_pfnGetCounterInfo(SCANAPI_SOURCE source, ref SCANAPI_COUNTER_INFO pInfo);
    public delegate SCANAPI_RET SFT_pfnGetDeviceCapability(ref IntPtr ppdevice_capability);
    /// <summary>
    /// SizeParamIndex 1 makes the marshaller size the returned byte array from the pbDataLength
    /// argument.
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnGetDeviceSerialNumber([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] ref byte[] ppbData, ref byte pbDataLength);
    /// <summary>
    /// source goes by value and the packed 22-byte SCANAPI_DEVICE_STATUS by ref, so the status is
    /// filled into the caller's variable.
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnGetDeviceStatus(SCANAPI_INPUT_SOURCE source, ref SCANAPI_DEVICE_STATUS pdevice_status);
    public delegate SCANAPI_RET SFT_pfnGetExtCapability(ref SCANAPI_EXT_CAP pExtCap);
    /// <summary>
    /// Both structs cross by ref, so the native side can fill SCANAPI_IMAGE_INFO in the caller's
    /// variable.
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnGetImageLayout(ref SCANAPI_SCAN_PROPERTY pscan_property, ref SCANAPI_IMAGE_INFO pimage_info);
    /// <summary>
    /// Same as SFT_pfnGetExtCapability with a by-value source added as the second argument.
    /// </summary>
    public delegate SCANAPI_RET SFT_pfnGetNewExtCapability(ref SCANAPI_EXT_CAP pExtCap, SCANAPI_SOURCE source);
}
