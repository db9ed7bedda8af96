/*
 * Wraps two native scanner libraries behind static calls that each return a ReturnCode, and
 * useWS600 picks WS600Native or A6Native for every call. Each call sets isWorking while it runs so
 * the button-polling loop backs off. A missing library becomes DllNotFound, and any other
 * exception is logged and becomes OtherError. Scan hands ScanCallback to the native IO_ScanEx,
 * which delivers the image three lines per block. The callback copies each block into tempArray
 * and rebuilds tempImage from everything received so far, and Scan returns that bitmap when the
 * native call reports success.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace ZenlaVio.A6
{
    static class A6Manager
    {
        #region Const

        /// <summary>
        /// 掃描後顯示圖片間隔
        /// </summary>
        const int reportInterval = 3;
        const int BYTE_PER_PIXEL = 3; // constant, Use 24bpp
        const ushort IMAGE_HEIGHT = 1440;  // constant, A6 height ( short grain direction )
        const ushort IMAGE_WIDTH = 1440;   // constant, A6 width
        const ushort IMAGE_MIN_WIDTH = 1080;
        const ushort LINE_PER_BLOCK = 3;   // constant, Lines per block
        const ushort SCAN_MODE = 3;        // constant, Use single side 24 bit color
        const ushort MIN_LINE = 2;         // constant, The minimum value is 2

        /// <summary>
        /// Scan rejects any dpi below this value with InvalidParameter.
        /// </summary>
        public const ushort MIN_DPI = 300;

        #endregion

        #region Event

        /// <summary>
        /// Raised from the polling worker with ButtonId 0 or 1.
        /// </summary>
        public static event EventHandler<ButtonEventArgs> ButtonEvent;

        #endregion

        #region Field

        /// <summary>
        /// Set by Scan and read by ScanCallback: the pixel width of the current scan.
        /// </summary>
        static ushort calculatedWidth = 0;
        /// <summary>
        /// Counts the three-line blocks already copied into tempArray, and sets both the copy
        /// offset and the bitmap height.
        /// </summary>
        static int blockCount = 0;

        static byte[] tempArray; // 掃描中的影像
        /// <summary>
        /// Holds the latest partial or complete picture, which is disposed and replaced after every
        /// block.
        /// </summary>
        static Bitmap tempImage;
        static BackgroundWorker buttonWorker;
        /// <summary>
        /// True during every native call so that ButtonWorker_DoWork stops querying the device.
        /// </summary>
        static bool isWorking = false;

        #endregion

        #region Public Function

        /// <summary>
        /// The native call writes its first argument into the local named pid and its second into
        /// vid. One matching comparison is enough for Success.
        /// </summary>
        public static ReturnCode InitTest(bool useWS600)
        {
            try
            {
                isWorking = true;
                ulong vid = 0;
                ulong pid = 0;
                if (useWS600)
                {
                    WS600Native.IO_GetVidPid(ref pid, ref vid);
                    if (vid == 1130 || pid == 1130)
                        return ReturnCode.Success;
                }
                else
                {
                    A6Native.IO_GetVidPid(ref pid, ref vid);
                    if (pid == 1130 || vid == 1117)
                        return ReturnCode.Success;
                }
                // No comparison matched, so the device counts as not opened.
                return ReturnCode.ScannerOpenFailed;
            }
            catch (DllNotFoundException e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 init test DllNotFoundException");
                return ReturnCode.DllNotFound;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 init test error: " + e);
                return ReturnCode.OtherError;
            }
            finally
            {
                // Runs on every return path, including the early Success returns, so polling can
                // resume.
                isWorking = false;
            }            
        }

        /// <summary>
        /// Success here means no calibration is needed, not that one was performed.
        /// </summary>
        public static ReturnCode IsCalibrationNeeded(bool useWS600)
        {
            try
            {
                isWorking = true;
                bool result;
                if (useWS600)
                    result = WS600Native.IO_IsCalibrationNeeded();
                else
                    result = A6Native.IO_IsCalibrationNeeded();
                return result? ReturnCode.NeedCalibrate : ReturnCode.Success;
            }
            catch (DllNotFoundException e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 IsCalibrationNeeded DllNotFoundException");
                return ReturnCode.DllNotFound;
            }
            catch (Exception e)
            {
                Logger.WriteLog( LOG_LEVEL.LL_SERIOUS_ERROR,"A6 IsCalibrationNeeded error " + e);
                return ReturnCode.OtherError;
            }
            finally
            {
                isWorking = false;
            }          
        }

        public static ReturnCode Calibrate(bool useWS600)
        {
            try
            {
                isWorking = true;
                // Paper must be present first. Without it the method returns NoPaper and never
                // reaches the native calibration.
                if (!(useWS600 ? WS600Native.IO_IsPaperOn() : A6Native.IO_IsPaperOn()))
                    return ReturnCode.NoPaper;
                // Both libraries get calibration index 1. A false result is reported as
                // NeedCalibrate rather than as an error.
                if (useWS600 ? WS600Native.IO_CalibrateScanner(1) : A6Native.IO_CalibrateScanner(1))
                    return ReturnCode.Success;
                return ReturnCode.NeedCalibrate;
            }
            catch (DllNotFoundException e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 Calibrate DllNotFoundException");
                return ReturnCode.DllNotFound;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 Calibrate error " + e);
                return ReturnCode.OtherError;
            }
            finally
            {
                isWorking = false;
            }
        }

        public static ReturnCode IsPaperOn(bool useWS600)
        {
            try
            {
                isWorking = true;
                bool result;
                if (useWS600)
                    result = WS600Native.IO_IsPaperOn();
                else
                    result = A6Native.IO_IsPaperOn();
                return (result ? ReturnCode.Success : ReturnCode.NoPaper);
            }
            catch (DllNotFoundException e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 IsPaperOn DllNotFoundException");
                return ReturnCode.DllNotFound;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 IsPaperOn error " + e);
                return ReturnCode.OtherError;
            }
            finally
            {
                isWorking = false;
            }
        }

        /// <summary>
        /// IO_AbortScan returns nothing, so any call that doesn't throw reports Success.
        /// </summary>
        public static ReturnCode Abort(bool useWS600)
        {
            try
            {
                isWorking = true;
                if (useWS600)
                    WS600Native.IO_AbortScan();
                else
                    A6Native.IO_AbortScan();
                return ReturnCode.Success;
            }
            catch (DllNotFoundException e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 Abort DllNotFoundException");
                return ReturnCode.DllNotFound;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 Abort error " + e);
                return ReturnCode.OtherError;
            }
            finally
            {
                isWorking = false;
            }
        }

        /// <summary>
        /// Leaves result null on every failure path. On success, result is the Bitmap that
        /// tempImage held, handed to the caller: tempImage is cleared so the next scan leaves it be.
        /// </summary>
        public static ReturnCode Scan(bool useWS600, ushort dpi, out Bitmap result)
        {
            result = null;
            if (dpi < MIN_DPI)
                return ReturnCode.InvalidParameter;
            isWorking = true;
            // Reset so the callback starts writing at the beginning of the new buffer.
            blockCount = 0;

            // Width is 3.6 pixels per dpi: 400 dpi gives 1440 and 600 gives 2160. Exactly 300 dpi
            // uses IMAGE_MIN_WIDTH, 1080, which also equals 3.6 × 300.
            if (dpi > MIN_DPI)
                calculatedWidth = (ushort)(3.6 * dpi);
            else
                calculatedWidth = IMAGE_MIN_WIDTH;

            // 480 blocks × 3 lines = 1440 lines, exactly IMAGE_HEIGHT, so the buffer holds the
            // whole image. At width 1080 it is 1080 × 1440 × 3 = 4,665,600 bytes.
            int buffer_height = 480;
            tempArray = new byte[calculatedWidth * buffer_height * LINE_PER_BLOCK * BYTE_PER_PIXEL];
            try
            {
                int ret;
                if (useWS600)
                {
                    WS600Native.ScanCallback callback = ScanCallback;
                    // SCAN_MODE fills both the bits-per-pixel slot and the scan-mode slot. The
                    // delegate is passed as a native function pointer and fills tempArray block by
                    // block.
                    ret = WS600Native.IO_ScanEx(SCAN_MODE, dpi, IMAGE_HEIGHT, calculatedWidth, LINE_PER_BLOCK, callback, SCAN_MODE, MIN_LINE);
                }
                else
                {
                    A6Native.ScanCallback callback = ScanCallback;
                    ret = A6Native.IO_ScanEx(SCAN_MODE, dpi, IMAGE_HEIGHT, calculatedWidth, LINE_PER_BLOCK, callback, SCAN_MODE, MIN_LINE);
                }
                // Forces a collection after the native call, once the callback has allocated a new
                // block array and bitmap for each block.
                GC.Collect();

                // Only a positive native result counts as success. Zero or negative is logged and
                // reported as InvalidParameter, whatever its cause.
                if (ret > 0)
                {
                    result = tempImage;
                    tempImage = null;
                    return ReturnCode.Success;
                }

                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "A6 scan return error=" + ret);
                return ReturnCode.InvalidParameter;
            }
            catch (DllNotFoundException e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 Scan DllNotFoundException");
                return ReturnCode.DllNotFound;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 Scan error " + e);
                return ReturnCode.OtherError;
            }
            finally
            {
                // Drops the large buffer on every exit path, while result (tempImage after a
                // failure) keeps the built picture.
                tempArray = null;
                isWorking = false;
            }
        }

        /// <summary>
        /// 掃描工作
        /// </summary>
        static void ScanCallback(IntPtr hBuf, uint nLines, uint nStatus)
        {
            // Ignores blocks once 1440 lines are stored, which keeps every copy inside tempArray.
            // At width 1080, block 479 writes the last 9,720 bytes.
            if (blockCount * LINE_PER_BLOCK >= IMAGE_HEIGHT)
            {
                return;
            }
            try
            {
                // Disposes the previous partial bitmap before a taller one replaces it.
                tempImage?.Dispose();

                // One block is width × 3 bytes × 3 lines, for example 1080 × 9 = 9,720 bytes.
                int BufSize = calculatedWidth * BYTE_PER_PIXEL * LINE_PER_BLOCK;
                byte[] arrCallBackBuf = new byte[BufSize];
                // Copies out of native memory first, then into this block's slot at offset
                // blockCount × BufSize.
                Marshal.Copy(hBuf, arrCallBackBuf, 0, BufSize);
                Buffer.BlockCopy(arrCallBackBuf, 0, tempArray, blockCount * BufSize, BufSize);

                blockCount++;
                // Rebuilds the picture from every line received so far, so after block n the
                // bitmap is n × 3 lines tall.
                tempImage = BitmapHelper.BufferToBmp(tempArray, calculatedWidth, blockCount * LINE_PER_BLOCK, BYTE_PER_PIXEL);
            }
            catch (Exception e)
            {
                // Exceptions stop here so they never unwind into the native caller. A failed block
                // is skipped.
                Console.WriteLine(e);
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "A6 ScanCallback error " + e);
            }
        }

        #endregion

        #region Button Worker

        /// <summary>
        /// Starts polling the buttons, unless a worker already polls.
        /// </summary>
        public static void StartButtonWorker()
        {
            if (buttonWorker != null)
                return;
            buttonWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            buttonWorker.DoWork += ButtonWorker_DoWork;
            buttonWorker.ProgressChanged += ButtonWorker_ProgressChanged;
            buttonWorker.RunWorkerCompleted += ButtonWorker_RunWorkerCompleted;
            buttonWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Cancels the polling worker and clears it, so no press is raised after this call.
        /// </summary>
        public static void StopButtonWorker()
        {
            buttonWorker?.CancelAsync();
            buttonWorker = null;
        }

        /// <summary>
        /// Polls the buttons while buttonWorker is set and exits on cancellation. It only queries
        /// A6Native, whichever library scans.
        /// </summary>
        private static void ButtonWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while(buttonWorker!=null)
            {
                if (buttonWorker.CancellationPending)
                {
                    return;
                }
                // While another call holds isWorking, it waits 200 ms instead of touching the
                // device.
                if(isWorking)
                {
                    Thread.Sleep(200);
                    continue;
                }
                else
                {
                    // Progress 0 reports IO_A6IsButtonOn and 1 reports IO_IsButtonOn. Both can
                    // fire in one pass before the 100 ms wait.
                    if (A6Native.IO_A6IsButtonOn())
                    {
                        buttonWorker?.ReportProgress(0);
                    }
                    if (A6Native.IO_IsButtonOn())
                    {
                        buttonWorker?.ReportProgress(1);
                    }
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Forwards the progress number as ButtonId with a null sender, and raises nothing once
        /// buttonWorker is cleared.
        /// </summary>
        private static void ButtonWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (buttonWorker == null)
                return;
            ButtonEvent?.Invoke(null, new ButtonEventArgs() { ButtonId = e.ProgressPercentage });
        }

        private static void ButtonWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        #endregion

    }
}
