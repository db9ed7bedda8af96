/*
 * Declares the cdecl entry points of the native library loaded from the WS600Native folder.
 * A6Manager calls them when useWS600 is true. If the library can't be loaded, the call throws
 * DllNotFoundException, which A6Manager turns into ReturnCode.DllNotFound.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZenlaVio.A6
{
    internal class WS600Native
    {       
        /// <summary>
        /// Both ids are passed by reference as pointers to 64-bit values that the library fills in.
        /// </summary>
        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl,CharSet = CharSet.Unicode)]
        internal static extern void IO_GetVidPid(ref UInt64 pdwVid, ref UInt64 pdwPid);

        /// <summary>
        /// A bool return uses the default marshalling, a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern bool IO_IsCalibrationNeeded();

        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern bool IO_CalibrateScanner(int index);

        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern bool IO_IsPaperOn();

        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern bool IO_IsButtonOn();

        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern bool IO_A6IsButtonOn();

        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void IO_FeedOn();

        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void IO_AbortScan();

        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void IO_Scan(ushort m_BitPerPixel, ushort m_DPI, ushort m_Height, ushort m_Width, 
            [MarshalAs(UnmanagedType.FunctionPtr)] ScanCallback pCallback);

        /// <summary>
        /// Returns an int, and A6Manager treats only values above zero as a completed scan.
        /// </summary>
        [DllImport("WS600Native\\Plsk_A6.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern int IO_ScanEx(ushort m_BitPerPixel, ushort m_DPI, ushort m_Height, ushort m_Width, ushort m_LinesPerBlock,
            [MarshalAs(UnmanagedType.FunctionPtr)] ScanCallback pCallback, ushort m_ScanMode, ushort m_MinLine);

        /// <summary>
        /// The callback uses StdCall while the exports use Cdecl, so the library must invoke it
        /// with StdCall.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void ScanCallback (IntPtr hBuf, uint nLines, uint nStatus);

    }
}
