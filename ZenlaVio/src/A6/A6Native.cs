/*
 * Declares direct P/Invoke entry points into a native scanner library for reading an ID pair,
 * checking and running calibration, polling paper and button state, feeding, aborting and
 * scanning. No managed state sits between caller and library, so any required call order is the
 * library's own. A scan hands over a ScanCallback that the library invokes with a buffer handle, a
 * line count and a status.
 */
namespace ZenlaVio.A6
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal static class A6Native
    {
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern void IO_GetVidPid(ref ulong pdwVid, ref ulong pdwPid);
        /// <summary>
        /// Plain bool returns marshal as a 4-byte Win32 BOOL, so any nonzero value from the library
        /// reads as true.
        /// </summary>
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern bool IO_IsCalibrationNeeded();
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern bool IO_CalibrateScanner(int index);
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern bool IO_IsPaperOn();
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern bool IO_IsButtonOn();
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern bool IO_A6IsButtonOn();
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern void IO_FeedOn();
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern void IO_AbortScan();
        /// <summary>
        /// The delegate crosses as a raw function pointer, so the caller must keep it referenced
        /// for as long as the library may call back; otherwise the garbage collector can reclaim it
        /// while native code still holds the pointer.
        /// </summary>
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern void IO_Scan(ushort m_BitPerPixel, ushort m_DPI, ushort m_Height, ushort m_Width, [MarshalAs(UnmanagedType.FunctionPtr)] ScanCallback pCallback);
        [DllImport(@"A6Native\Plsk_A6.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=false)]
        internal static extern int IO_ScanEx(ushort m_BitPerPixel, ushort m_DPI, ushort m_Height, ushort m_Width, ushort m_LinesPerBlock, [MarshalAs(UnmanagedType.FunctionPtr)] ScanCallback pCallback, ushort m_ScanMode, ushort m_MinLine);

        /// <summary>
        /// Marshalled as stdcall while the imports above are cdecl; each side of the boundary uses
        /// the convention declared for it here.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void ScanCallback(IntPtr hBuf, uint nLines, uint nStatus);
    }
}
