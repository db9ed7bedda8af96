/*
 * Wraps a native scanner SDK that is reached through a table of function pointers. InitialSdk
 * picks one of four exported table getters and copies the table into a static struct. It then
 * registers with the SDK, checks that the unit is ready and hooks a native event callback that
 * raises ButtonEvent. The static _functionTable is the shared state: the other methods test one of
 * its delegates for null to tell whether initialization has happened, and UninitialSdk or an
 * exception in InitialSdk clears it. Paper status, SDK calibration, an external calibration
 * program and a file-based check of whether calibration is needed are offered alongside.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ZenlaVio.S602
{
    internal static class S602Manager
    {
        /// <summary>
        /// Managed copy of the native function table filled by InitialSdk; its delegate fields
        /// double as the initialized flag, since ClearFunctionTable sets them to null.
        /// </summary>
        private static SCANAPI_FUNCTION_TABLE _functionTable;
        /// <summary>
        /// Raised from inside ScannerCallback with a null sender, so handlers run on whatever
        /// thread the SDK uses for callbacks; ButtonId carries the event's integer parameter.
        /// </summary>
        public static event EventHandler<ButtonEventArgs> ButtonEvent;

        /// <summary>
        /// Held in a static readonly field so the same delegate instance is passed both to register
        /// and to unregister the callback, and so the garbage collector cannot reclaim it while
        /// native code keeps the function pointer.
        /// </summary>
        private static readonly PFNCK_EVENT _callbackFP = ScannerCallback;

        /// <summary>
        /// 初始化掃描器與 SDK 物件
        /// </summary>
        /// <returns></returns>
        public static ReturnCode InitialSdk(bool is7p3)
        {
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 InitialSdk()...");
            try
            {
                IntPtr ptr;

                // The table getter is chosen by operating system bitness and by the is7p3 flag,
                // which gives four possible exports.
                if (Environment.Is64BitOperatingSystem)
                {
                    ptr = is7p3 ? S602Native.SAA_GetFunctionTable_7P3_X64() : S602Native.SAA_GetFunctionTable_7P1_X64();
                }
                else
                {
                    ptr = is7p3 ? S602Native.SAA_GetFunctionTable_7P3_X86() : S602Native.SAA_GetFunctionTable_7P1_X86();
                }

                // Marshals the unmanaged table into managed delegates; any exception from here on
                // reaches the generic catch, which clears the table.
                _functionTable = Marshal.PtrToStructure<SCANAPI_FUNCTION_TABLE>(ptr);

                var info = new SCANAPI_VERSION_INFO { wMajor = 1, wMinor = 0, wRelease = 1, wBuilt = 0 };
                var result = _functionTable.Register(ref info);

                if (result != SCANAPI_RET.SUCCESS)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "S602 Register return=" + result);
                    return ReturnCode.OtherError;
                }

                // Readiness is checked before events are hooked; if it fails, the IsConnected code
                // is returned to the caller unchanged.
                var error = IsConnected();

                if (error != ReturnCode.Success)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "S602 IsConnected return=" + error);
                    return error;
                }

                // The final true argument turns the callback on; UninitialSdk passes false with
                // the same delegate to turn it off.
                result = _functionTable.ScannerEventCallback(_callbackFP, IntPtr.Zero, true);

                if (result != SCANAPI_RET.SUCCESS)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "S602 register event callback return=" + result);
                    return ReturnCode.OtherError;
                }
            }
            catch (DllNotFoundException ex)
            {
                //遺失的Dll
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "S602 InitialSdk() DllNotFoundException: " + ex);
                // A missing native library gets its own return code so callers can tell it apart
                // from other failures.
                return ReturnCode.DllNotFound;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "S602 InitialSdk() error: " + ex);
                ClearFunctionTable();
                return ReturnCode.OtherError;
            }

            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 InitialSdk()... done.");
            return ReturnCode.Success;
        }

        /// <summary>
        /// 關閉掃描器與 SDK 物件
        /// </summary>
        /// <returns></returns>
        public static ReturnCode UninitialSdk()
        {
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 UninitialSdk()...");

            // A null Unregister means InitialSdk never filled the table or the table was already
            // cleared.
            if (_functionTable.Unregister == null)
            {
                return ReturnCode.Uninitalized;
            }

            try
            {
                // The callback is disabled first and its result is only logged, so a failure here
                // does not stop Unregister from running.
                var result = _functionTable.ScannerEventCallback(_callbackFP, IntPtr.Zero, false);
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 unregister event callback return=" + result);

                result = _functionTable.Unregister();

                if (result != SCANAPI_RET.SUCCESS)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "S602 Unregister() return=" + result);
                    return ReturnCode.OtherError;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "S602 UninitialSdk() error: " + ex);
                return ReturnCode.OtherError;
            }
            finally
            {
                // Runs on success, failure and exception alike, so after this call every guard
                // check reports Uninitalized.
                ClearFunctionTable();
            }

            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 UninitialSdk()... done.");
            return ReturnCode.Success;
        }

        /// <summary>
        /// 初始化掃描器連線狀態
        /// </summary>
        /// <returns></returns>
        public static ReturnCode IsConnected()
        {
            // Uses Unregister as the initialization marker, matching UninitialSdk.
            if (_functionTable.Unregister == null)
            {
                return ReturnCode.Uninitalized;
            }

            try
            {
                // TestUnitReady is bracketed by Lock(true) and Lock(false); any result other than
                // SUCCESS maps to ScannerOpenFailed.
                _functionTable.Lock(true);
                var result = _functionTable.TestUnitReady();
                _functionTable.Lock(false);

                return result == SCANAPI_RET.SUCCESS ? ReturnCode.Success : ReturnCode.ScannerOpenFailed;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "S602 TestUnitReady() error: " + ex);
                return ReturnCode.OtherError;
            }
        }

        /// <summary>
        /// 確認掃描器進紙匣狀態
        /// </summary>
        /// <returns></returns>
        public static ReturnCode IsPaperOn()
        {
            if (_functionTable.GetDeviceStatus == null)
            {
                return ReturnCode.Uninitalized;
            }

            // Only the sheet-fed source is queried, with dwLens set to 0.
            var source = new SCANAPI_INPUT_SOURCE()
            {
                source = SCANAPI_SOURCE.SHEETFED,
                dwLens = 0
            };

            // request selects which part of the status the SDK fills; only paper_status is read
            // below.
            var info = new SCANAPI_DEVICE_STATUS
            {
                request = DeviceRequestFlag.Paper
            };

            try
            {
                var result = _functionTable.GetDeviceStatus(source, ref info);

                if (result != SCANAPI_RET.SUCCESS)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "S602 GetDeviceStatus() result=" + result);
                    return ReturnCode.OtherError;
                }

                // READY, JAM, SCANNING and NO_PAPER map to Success, PaperJam, Busy and NoPaper;
                // any other value is logged and reported as OtherError.
                if (info.paper_status == SCANAPI_PAPER_STATUS.READY)
                {
                    return ReturnCode.Success;
                }

                if (info.paper_status == SCANAPI_PAPER_STATUS.JAM)
                {
                    return ReturnCode.PaperJam;
                }

                if (info.paper_status == SCANAPI_PAPER_STATUS.SCANNING)
                {
                    return ReturnCode.Busy;
                }

                if (info.paper_status == SCANAPI_PAPER_STATUS.NO_PAPER)
                {
                    return ReturnCode.NoPaper;
                }

                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "S602 GetDeviceStatus() other paper status=" + info.paper_status);
                return ReturnCode.OtherError;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "S602 GetDeviceStatus() error: " + ex);
                return ReturnCode.OtherError;
            }
        }

        /// <summary>
        /// 使用 SDK 進行校正
        /// </summary>
        /// <returns></returns>
        public static ReturnCode CalibrateFromSdk()
        {
            if (_functionTable.DoCalibration == null)
            {
                return ReturnCode.Uninitalized;
            }

            // Calibration is attempted only when IsPaperOn returns Success; for example, an empty
            // tray returns NoPaper here without calling the SDK.
            var status = IsPaperOn();

            if (status != ReturnCode.Success)
            {
                return status;
            }

            try
            {
                var result = _functionTable.DoCalibration(SCANAPI_SOURCE.SHEETFED);
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 DoCalibration() return=" + result);

                switch (result)
                {
                    case SCANAPI_RET.SUCCESS:
                        return ReturnCode.Success;
                    case SCANAPI_RET.DRIVER_BUSY:
                        return ReturnCode.Busy;
                    case SCANAPI_RET.DRIVER_PAPER_JAM:
                        return ReturnCode.PaperJam;
                    // Every other driver result, including errors not tied to calibration, is
                    // reported as NeedCalibrate.
                    default:
                        return ReturnCode.NeedCalibrate;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "S602 DoCalibration() error: " + ex);
                return ReturnCode.OtherError;
            }
        }

        /// <summary>
        /// 讀取校正資訊
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public static ReturnCode GetCalibrationInfo()
        {
            if (_functionTable.GetCalibrationInfo == null)
            {
                return ReturnCode.Uninitalized;
            }

            try
            {
                // Requests duplex information; only the first CapsArray entry is printed, and only
                // when dwCount is above zero, while Success is returned whatever the SDK result
                // was.
                bool wDuplex = true;
                IntPtr lpCalibrateInfo = IntPtr.Zero;
                var result = _functionTable.GetCalibrationInfo(wDuplex, ref lpCalibrateInfo);

                if (result == SCANAPI_RET.SUCCESS)
                {
                    // The SDK hands back a pointer that is read as a CalibrateInfo struct.
                    var info = Marshal.PtrToStructure<CalibrateInfo>(lpCalibrateInfo);

                    if (info.dwCount > 0)
                    {
                        Console.WriteLine($"calibrateInfo calibrateInfo.CapsArray={info.CapsArray[0].source}, "
                            + $"{info.CapsArray[0].wFlag}");
                    }
                }

                Marshal.FreeHGlobal(lpCalibrateInfo);

                return ReturnCode.Success;
            }
            catch (Exception)
            {
                return ReturnCode.OtherError;
            }
        }

        /// <summary>
        /// The attribute's error flag makes any call a compile-time error; the body decodes the
        /// returned bytes as ASCII on SUCCESS and otherwise logs and returns null.
        /// </summary>
        [Obsolete("Memory leaking.", true)]
        private static string GetSerial()
        {
            if (_functionTable.GetDeviceSerialNumber == null)
            {
                return null;
            }

            byte pszSerialNumberLength = 0;
            byte[] pszSerialNumber = null;

            try
            {
                var result = _functionTable.GetDeviceSerialNumber(ref pszSerialNumber, ref pszSerialNumberLength);

                if (result == SCANAPI_RET.SUCCESS)
                {
                    return Encoding.ASCII.GetString(pszSerialNumber);
                }

                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 GetSerial() result=" + result);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "S602 GetSerial() error: " + ex);
            }

            return null;
        }

        /// <summary>
        /// 掃描器事件callback
        /// </summary>
        /// <param name="iEvent"></param>
        /// <param name="iParam"></param>
        /// <param name="pUserData"></param>
        /// <returns></returns>
        private static EVENT_RETID ScannerCallback(EVENT_ID iEvent, int iParam, IntPtr pUserData)
        {
            // Only button events are handled: the handler is raised and EVENTRET_Stop is returned
            // to the SDK, while any other event ID returns EVENTRET_Continue.
            if (iEvent == EVENT_ID.EVENTID_Button)
            {
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 EVENTID_Button iParam=" + iParam);
                ButtonEvent?.Invoke(null, new ButtonEventArgs
                {
                    ButtonId = iParam
                });
                return EVENT_RETID.EVENTRET_Stop;
            }
            else
            {
                // 繼續監聽
                return EVENT_RETID.EVENTRET_Continue;
            }
        }

        /// <summary>
        /// 清除 SDK 函數指標
        /// </summary>
        private static void ClearFunctionTable()
        {
            // Nulls each delegate that the guard checks test, which returns the manager to the
            // uninitialized state; InitialSdk must run again before further SDK calls.
            _functionTable.Register = null;
            _functionTable.Unregister = null;
            _functionTable.Lock = null;
            _functionTable.ScannerEventCallback = null;
            _functionTable.DoCalibration = null;
            _functionTable.GetDeviceStatus = null;
            _functionTable.GetDeviceSerialNumber = null;
            _functionTable.GetCalibrationInfo = null;
        }

        /// <summary>
        /// 根據機型讀取檔案確認是否需要校正
        /// </summary>
        /// <param name="is7p3u"></param>
        /// <returns></returns>
        public static bool IsCalibrationNeeded(bool is7p3u)
        {
            string dirPath;

            // The flag picks one of two per-model data folders under the common application data
            // folder.
            if(is7p3u)
            {
                dirPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    @"Sollano\7p3U\");
            }
            else
            {
                dirPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    @"Sollano\7p1U\");
            }

            if (Directory.Exists(dirPath))
            {
                int count = 0;

                // Counts files whose full path ends with one of three .shd names; the match is by
                // suffix, so a name such as ASC300.shd also counts.
                foreach (var file in Directory.GetFiles(dirPath))
                {
                    if (file.EndsWith("SC300.shd") 
                        || file.EndsWith("SC600.shd") 
                        || file.EndsWith("SC1200.shd"))
                    {
                        count++;
                    }
                }

                // Three matches are treated as a complete set and mean no calibration is needed;
                // two matches, for instance, fall through to the default of true.
                if (count >= 3)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 IsCalibrationNeeded() find all shd files.");
                    return false;
                }
                else
                {
                    Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 IsCalibrationNeeded() cannot find shd files.");
                }
            }
            else
            {
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "S602 IsCalibrationNeeded() directory not exist.");
            }

            //預設需要校正
            return true;
        }

        /// <summary>
        /// 使用外部 Exe 進行校正
        /// </summary>
        /// <returns></returns>
        public static ReturnCode CalibrateFromExe()
        {
            try
            {
                // The calibration program is looked up under the 32-bit Program Files folder.
                var path = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                        @"SollaNo\SollaNo A6 Scanner\Calibrate.exe");

                if (File.Exists(path))
                {
                    // 啟動應用程式
                    Process process = new Process
                    {
                        StartInfo =
                        {
                            FileName = path,
                            UseShellExecute = true
                        }
                    };

                    // Blocks the caller until the program exits; its exit code is not read, so
                    // Success only means that it ran.
                    process.Start();
                    process.WaitForExit();
                    process.Dispose();
                }
                else
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "S602 CalibrateFromExe() cannot find Calibrate.exe!");
                    // A missing program is reported with the same code as a missing native
                    // library.
                    return ReturnCode.DllNotFound;
                }

                return ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Failures here go to the console rather than to the Logger.
                Console.WriteLine(ex);
                return ReturnCode.OtherError;
            }
        }
    }
}
