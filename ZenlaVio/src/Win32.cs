/*
 * Asks Windows' SetupAPI which USB devices are present and whether their driver is installed.
 * A device matches when its instance id, like USB\VID_046A&PID_045D\5&1A2B, holds both ids.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZenlaVio
{
    /// <summary>
    /// Each call walks the present USB devices anew and caches nothing.
    /// </summary>
    internal static class Win32
    {
        /// <summary>
        /// DIGCF_PRESENT keeps only connected devices. DIGCF_ALLCLASSES makes the null class guid
        /// mean every class. SPDRP_DRIVER asks for the device's driver key.
        /// </summary>
        const int DIGCF_PRESENT = 0x02;
        const int DIGCF_ALLCLASSES = 0x04;
        const int SPDRP_DRIVER = 0x09;
        static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [StructLayout(LayoutKind.Sequential)]
        struct SP_DEVINFO_DATA
        {
            public int cbSize;
            public Guid ClassGuid;
            public int DevInst;
            public IntPtr Reserved;
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern IntPtr SetupDiGetClassDevsW(IntPtr classGuid, string enumerator, IntPtr hwndParent, int flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, int memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool SetupDiGetDeviceInstanceIdW(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, StringBuilder deviceInstanceId, int deviceInstanceIdSize, out int requiredSize);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool SetupDiGetDeviceRegistryPropertyW(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, int property, out int propertyRegDataType, byte[] propertyBuffer, int propertyBufferSize, out int requiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        // The first model whose USB ids are present, drivers or not
        public static ScannerType FindUsbDevice()
        {
            // The ScannerType values are tried in enum order, so when two known models are plugged
            // in, the one declared first is returned. Types without ids are skipped.
            foreach (ScannerType type in Enum.GetValues(typeof(ScannerType)))
            {
                var (vendor, product) = ScannerId.GetUsbId(type);
                if (!string.IsNullOrEmpty(product) && FindUsbDevice(vendor, product))
                {
                    return type;
                }
            }
            return ScannerType.None;
        }

        public static bool FindUsbDevice(string vendor, string product)
        {
            return FindDevice(vendor, product, false);
        }

        public static bool DetectUsbDriver(string vendor, string product)
        {
            return FindDevice(vendor, product, true);
        }

        static bool FindDevice(string vendor, string product, bool needDriver)
        {
            // Matched as a substring of the upper-cased instance id, so vendor "046a" and product
            // "045d" still match USB\VID_046A&PID_045D\5&1A2B.
            string ids = string.Format("VID_{0}&PID_{1}", vendor, product).ToUpperInvariant();
            IntPtr devices = SetupDiGetClassDevsW(IntPtr.Zero, "USB", IntPtr.Zero, DIGCF_PRESENT | DIGCF_ALLCLASSES);
            // A failed query is logged and then reads the same as an absent device.
            if (devices == INVALID_HANDLE_VALUE)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "SetupDiGetClassDevs() error: " + Marshal.GetLastWin32Error());
                return false;
            }

            try
            {
                // SetupAPI rejects the struct unless cbSize holds its size, which differs between
                // 32-bit and 64-bit processes.
                var info = new SP_DEVINFO_DATA { cbSize = Marshal.SizeOf(typeof(SP_DEVINFO_DATA)) };
                var instanceId = new StringBuilder(512);
                // The loop ends when SetupDiEnumDeviceInfo returns false, which happens after the
                // last device or on an error.
                for (int i = 0; SetupDiEnumDeviceInfo(devices, i, ref info); i++)
                {
                    // An instance id longer than the 512-character buffer makes the call fail, and
                    // that device is skipped.
                    if (!SetupDiGetDeviceInstanceIdW(devices, ref info, instanceId, instanceId.Capacity, out _)
                        || !instanceId.ToString().ToUpperInvariant().Contains(ids))
                    {
                        continue;
                    }
                    if (!needDriver)
                    {
                        return true;
                    }
                    var driver = new byte[512];
                    // The driver key is a UTF-16 string and size counts its bytes with the
                    // terminator, so an empty key gives 2. A matching device with no driver key
                    // makes the loop go on to further matches.
                    if (SetupDiGetDeviceRegistryPropertyW(devices, ref info, SPDRP_DRIVER, out _, driver, driver.Length, out int size) && size > 2)
                    {
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                // Runs on every return, so the device list is freed whatever the result.
                SetupDiDestroyDeviceInfoList(devices);
            }
        }
    }
}
