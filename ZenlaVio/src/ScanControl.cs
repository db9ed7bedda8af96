/*
 * Opens one scanner at a time and scans from it. Open checks that the USB device is present and
 * its driver is ready, then either starts the A6 SDK with its button worker or builds a TWAIN
 * session around a message window. SollaNo_A6_7P3 additionally starts the S602 SDK on top of
 * TWAIN. StartScan checks state and parameters, stores the image type and file name in fields, and
 * runs the scan on a BackgroundWorker. The result arrives later through ScanCompleted, raised from
 * the A6 worker's completion, from the TWAIN worker on failure, or from TWAIN's ScanningComplete
 * after the transferred images are collected in tempImages. isOpened and isScanning gate every
 * public operation, so Open must succeed before scanning or calibrating, and Close releases the
 * SDK hooks, TWAIN, the STA thread and the buffered images.
 */
using ZenlaVio.A6;
using ZenlaVio.AutoCrop;
using ZenlaVio.S602;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using TwainDotNet;

namespace ZenlaVio
{
    /// <summary>
    /// Holds the state of the currently opened scanner, shared between the public calls and the
    /// worker and TWAIN callbacks that finish a scan; only one scan may be in flight per instance.
    /// </summary>
    public class ScanControl
    {
        /// <summary>
        /// Returned by GetApiVersion and written to the trace log at construction when no external
        /// logger is given.
        /// </summary>
        const string API_VERSION = "1.1.0";

        // Power on/off and other auto crop option
        internal const bool USE_AUTO_CROP = true;

        // Incremental mode for ADF
        const bool USE_INCREMENTAL = false;

        // ZenlaVio status
        bool isOpened;
        /// <summary>
        /// Set when a scan is started and cleared when it completes or fails to start; while true,
        /// StartScan, StartScanBlocking, IsCalibrateNeeded and Calibrate return Busy.
        /// </summary>
        bool isScanning;

        // Current setting
        ScannerType currentScanner;
        /// <summary>
        /// Stored per scan because the completion handlers, which run after StartScan has returned,
        /// read it to build the ScanCompletedEventArgs.
        /// </summary>
        ImageType imageType;
        /// <summary>
        /// Null or empty means the image is returned in memory; for ADF models CheckOutputDirectory
        /// may have replaced the file name with its directory.
        /// </summary>
        string saveFileName;

        // TWAIN, MessageHandler & Thread resource
        Twain twain;
        /// <summary>
        /// Window handed to the Twain constructor; created on the caller's thread when that is the
        /// WPF dispatcher thread, otherwise on staThread.
        /// </summary>
        MessageHandler messageWindow;
        /// <summary>
        /// Only set when the message window needs its own STA thread; CloseTwainAndMessage joins it
        /// and clears it.
        /// </summary>
        Thread staThread;
        /// <summary>
        /// Dispatcher of staThread, captured inside the thread so CloseTwainAndMessage can shut its
        /// Run loop down.
        /// </summary>
        Dispatcher guiDispatcher;

        // Tempt image
        readonly List<Bitmap> tempImages = new List<Bitmap>();

        /// <summary>
        /// Set only when an external logger is passed in; Open then passes its WriteLog to Twain,
        /// otherwise Twain gets null.
        /// </summary>
        private readonly ILogger logger;

        // Event handler
        public event EventHandler<ScanCompletedEventArgs> ScanCompleted;
        public event EventHandler<ButtonEventArgs> ButtonPressed;

        /// <summary>
        /// With an external logger, that logger also becomes the static Logger's sink; without one,
        /// the default log level is applied and the API version is logged. ScannerId is initialised
        /// in both cases, before any other member can use it.
        /// </summary>
        public ScanControl(ILogger externalLogger = null)
        {
            if (externalLogger != null)
            {
                // Store the external logger locally and update the static Logger class
                logger = externalLogger;
                Logger.SetExternalLogger(logger);
            }
            else
            {
                // If no external logger is provided, use the default logger
                Logger.TrySetDefaultLogLevel();
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "ScanControl version " + API_VERSION + " init.");
            }
            ScannerId.Init();
        }

        public string GetApiVersion()
        {
            return API_VERSION;
        }

        // Find USB device, No matter if drivers are ready
        public ScannerType GetConnectedScanner()
        {
            // Only looks at USB enumeration, so a type can be returned here and Open can still
            // fail with DriverError.
            return Win32.FindUsbDevice();
        }

        public ScannerType GetOpenedScanner()
        {
            // Returns None until Open succeeds and again after Close or a failed Open.
            return currentScanner;
        }

        /// <summary>
        /// Returns ScannerNotFound for None. Reopening the same type while opened returns Success
        /// without touching any state, while any other type first tears down the existing TWAIN
        /// session.
        /// </summary>
        public ReturnCode Open(ScannerType scannerType)
        {
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, string.Format("Open({0})...", scannerType));
            if (scannerType == ScannerType.None) return ReturnCode.ScannerNotFound;
            if (isOpened && scannerType == currentScanner)
            {
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Same scanner type already opened.");
                return ReturnCode.Success;
            }

            // Twain must be closed before re-open another source
            CloseTwainAndMessage();

            // Reset before the checks so that every failure return below leaves the object
            // unopened.
            isOpened = false;
            currentScanner = ScannerType.None;

            // Is USB device connected?
            if (!IsConnected(scannerType))
            {
                Logger.WriteLog(LOG_LEVEL.LL_NORMAL_LOG, string.Format("Scanner {0} is not conneted to USB.", scannerType));
                return ReturnCode.ScannerNotFound;
            }
            if (!IsDriverReady(scannerType))
            {
                Logger.WriteLog(LOG_LEVEL.LL_NORMAL_LOG, string.Format("Scanner {0}'s driver is not ready.", scannerType));
                return ReturnCode.DriverError;
            }

            // S1100A uses A6 SDK
            if (ScannerId.IsA6SDK(scannerType))
            {
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "A6 init test...");
                // The flag passed to the A6 manager is true only for SollaNo_A6_73C; the same test
                // is repeated for every later A6 call.
                var retCode = A6Manager.InitTest(scannerType == ScannerType.SollaNo_A6_73C);
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "A6 init test = " + retCode);
                if (retCode == ReturnCode.Success)
                {
                    currentScanner = scannerType;
                    isOpened = true;

                    // Report the buttons of the models that support them
                    if (Constants.SUPPORT_BUTTON && (Constants.SUPPORT_A673F_BUTTON || scannerType != ScannerType.SollaNo_A6_73F))
                    {
                        // Buttons are forwarded only when Constants.SUPPORT_BUTTON is set, and
                        // SollaNo_A6_73F is excluded unless SUPPORT_A673F_BUTTON is also set; the
                        // button worker below starts in either case.
                        A6Manager.ButtonEvent += OnButtonEvent;
                    }
                    A6Manager.StartButtonWorker();
                }
                // The A6 path returns here with the InitTest result, so no TWAIN session or
                // message window is created for these models.
                return retCode;
            }


            // Open TWAIN source
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Starting twain...");
            try
            {
                // Start a MessageHandler (Window) for Twain
                if (Application.Current != null && Application.Current.Dispatcher.CheckAccess())
                {
                    // On the WPF application's own dispatcher thread the window is created
                    // directly, since that thread already runs a message loop.
                    messageWindow = new MessageHandler();  // Put in MTA will cause freezing
                }
                else
                {
                    Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Starting MessageHandler in STA...");
                    // Otherwise a new STA thread captures its dispatcher, creates the window and
                    // then blocks in Dispatcher.Run to pump its messages until
                    // CloseTwainAndMessage shuts it down.
                    staThread = new Thread(() =>
                    {
                        guiDispatcher = Dispatcher.CurrentDispatcher;
                        messageWindow = new MessageHandler();  // Put in STA thread
                        Dispatcher.Run();
                    });
                    staThread.SetApartmentState(ApartmentState.STA);
                    staThread.Start();
                    // Polls for the window at most 10 times, 100 ms apart, so the wait ends after
                    // about one second whether or not the thread has created it yet.
                    for (int i = 0; i < 10 && (messageWindow == null); i++) Thread.Sleep(100);
                    Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Starting MessageHandler in STA... done.");
                }

                // Create TWAIN
                if (logger != null)
                {
                    // The external logger's WriteLog is handed to Twain so TWAIN messages reach
                    // the same log.
                    twain = new Twain(messageWindow, false, logger.WriteLog);
                }
                else
                {
                    twain = new Twain(messageWindow, false, null);
                }

                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Selecting twain source...");
                string twainName = ScannerId.GetDataSourceName(scannerType);
                // The data source name comes from ScannerId. When the source cannot be selected,
                // ScannerOpenFailed is returned and the session stays in place until the next Open
                // or Close tears it down.
                if (twain.SelectSource(twainName))
                {
                    Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Selecting twain source success. Opening...");
                    twain.OpenSelectedSource();

                    // Check ADF status
                    if (scannerType == ScannerType.SollaNo_A6_7P3)
                    {
                        // For S602, use sdk instead of twain source
                        var retCode = S602Manager.InitialSdk(USE_AUTO_CROP);
                        // If the S602 SDK fails to start, the TWAIN source just opened is torn
                        // down before its error code is returned.
                        if (retCode != ReturnCode.Success)
                        {
                            CloseTwainAndMessage();
                            return retCode;
                        }
                        // S602 button events are forwarded through ButtonPressed; Close
                        // unsubscribes the handler.
                        S602Manager.ButtonEvent += OnButtonEvent;
                    }
                    else
                    {
                        // Check feader status
                        var feeder = twain.IsFeederEnabled_Static();
                        // A false feeder state is treated as an open failure, and the TWAIN
                        // session is closed before returning.
                        Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Twain source feeder enabled=" + feeder);
                        if (!feeder)
                        {
                            //  S1100-BTL feeder is disabled even cable is not inserted
                            CloseTwainAndMessage();
                            return ReturnCode.ScannerOpenFailed;
                        }
                    }

                    Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Open twain source success.");
                    // The TWAIN path marks the scanner opened only here, after the source opened
                    // and the feeder or SDK check passed.
                    currentScanner = scannerType;
                    isOpened = true;
                    return ReturnCode.Success;
                }
                else
                {
                    return ReturnCode.ScannerOpenFailed;
                }
            }
            catch (InvalidOperationException e)
            {
                // An InvalidOperationException maps to ScannerOpenFailed, and any other exception
                // maps to OtherError; the scanner stays unopened in both cases.
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "Open twain source InvalidOperationException: " + e.Message);
                return ReturnCode.ScannerOpenFailed;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "Open twain source error: " + e);
                return ReturnCode.OtherError;
            }
        }

        /// <summary>
        /// Undoes Open in reverse: detaches the SDK button hooks and stops the SDK, then closes
        /// TWAIN and the message thread, then disposes the buffered images. Both flags are reset at
        /// the end.
        /// </summary>
        public void Close()
        {
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Close()...");
            if (ScannerId.IsA6SDK(currentScanner))
            {
                A6Manager.StopButtonWorker();
                A6Manager.ButtonEvent -= OnButtonEvent;
                // The A6 manager is stopped with the same SollaNo_A6_73C flag that Open used.
                A6Manager.Abort(currentScanner == ScannerType.SollaNo_A6_73C);
            }
            else if (currentScanner == ScannerType.SollaNo_A6_7P3)
            {
                S602Manager.ButtonEvent -= OnButtonEvent;
                S602Manager.UninitialSdk();
            }
            CloseTwainAndMessage();
            ClearTwainTempImages();

            // dispose unmanaged resource as well as managed resource
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // Reset last, after all resources are released, so GetOpenedScanner reports None only
            // once Close is done.
            currentScanner = ScannerType.None;
            isOpened = false;
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Close()... done.");
        }

        /// <summary>
        /// Can be called repeatedly: each resource is checked for null and set to null once it is
        /// released. The order is TWAIN first, then the window it was built on, then the thread
        /// hosting that window.
        /// </summary>
        void CloseTwainAndMessage()
        {
            // Close twain
            if (twain != null)
            {
                try
                {
                    // Close errors are only logged, and twain is cleared regardless, so a failing
                    // driver cannot block a later Open.
                    twain.CloseSelectedSource();
                    twain.Dispose();
                }
                catch (Exception e)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_NORMAL_LOG, "Close twain error: " + e);
                }
                twain = null;
            }

            // Close MessageHandler
            if (messageWindow != null)
            {
                messageWindow.Dispose();
                messageWindow = null;
            }

            // Close STA thread
            if (staThread != null)
            {
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Shutting down STA thread...");
                try
                {
                    // InvokeShutdown stops the dispatcher loop, the empty Send-priority item wakes
                    // a loop that is waiting for work, and Join waits at most 1.5 seconds for the
                    // thread to end.
                    guiDispatcher?.InvokeShutdown();
                    guiDispatcher?.BeginInvoke(DispatcherPriority.Send, new Action(() => { }));   // Wakes a Run() that waits for work (Mono), so it sees the shutdown
                    staThread.Join(1500);   // Dispatcher.Run() must be stopped before closing
                }
                catch (Exception e)
                {
                    // Errors here go to the console rather than the Logger.
                    Console.WriteLine("STA thread stop error." + e.Message);
                }
                finally
                {
                    // The fields are cleared in finally even if the thread did not end within the
                    // timeout, so the next Open starts fresh.
                    guiDispatcher = null;
                    staThread = null;
                    Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Shutting down STA thread... done.");
                }
            }
        }

        /// <summary>
        /// A Success return only means the scan was started; the image or failure arrives later
        /// through ScanCompleted. The checks run in the order shown, and the first failure is
        /// returned without changing state.
        /// </summary>
        public ReturnCode StartScan(int dpi, ImageType type, string outputFileName)
        {
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, string.Format("StartScan() dpi={0}, type={1}", dpi, type));

            // Check if opened
            if (!isOpened) return ReturnCode.Uninitalized;

            // Check if busy
            if (isScanning) return ReturnCode.Busy;

            // Check if any scanner opened
            if (currentScanner == ScannerType.None) return ReturnCode.ScannerNotFound;

            // Check if opened scanner is still connected
            if (!IsConnected(currentScanner)) return ReturnCode.ScannerNotFound;

            // Check parameter
            if (dpi < 200 || dpi > 1000)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "StartScan() dpi out of range!");
                return ReturnCode.InvalidParameter;
            }

            // Check if image file need to save
            if (string.IsNullOrEmpty(outputFileName))
            {
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "StartScan() file name is empty, save to memory instead.");
            }
            else
            {
                // Check is file output directory exists
                var ret = CheckOutputDirectory(currentScanner, ref outputFileName);
                // CheckOutputDirectory may create the directory and, for ADF models, replaces
                // outputFileName with the directory, which is the value stored in saveFileName
                // below.
                if (ret != ReturnCode.Success)
                {
                    return ret;
                }
            }

            // Set before the backend is started, so a second call made while this one is still
            // starting already sees Busy.
            isScanning = true;
            // Set before the scan starts: its completion reads them, and may come first
            imageType = type;
            saveFileName = outputFileName;
            ReturnCode retCode;
            // A6 SDK models scan through the A6 manager; every other model, SollaNo_A6_7P3
            // included, scans through TWAIN.
            if (ScannerId.IsA6SDK(currentScanner))
                retCode = A6StartScan(dpi);
            else
                retCode = TwainStartScan(dpi);

            if (retCode != ReturnCode.Success)
            {
                // A start failure raises no ScanCompleted, so the flag is cleared here and the
                // caller must act on the returned code.
                isScanning = false;
            }

            return retCode;
        }

        // Run ScanForm for blocking scan
        public ScanCompletedEventArgs StartScanBlocking(int dpi, ImageType type, string outputFileName)
        {
            // Runs the same checks as StartScan but returns the outcome directly. imageType and
            // saveFileName are written before the later checks, so a call that fails those checks
            // still replaces the values from the previous scan.
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, string.Format("StartScanBlocking() dpi={0}, type={1}", dpi, type));
            ScanCompletedEventArgs ret = new ScanCompletedEventArgs();

            // Check if opened
            if (!isOpened)
            {
                ret.Result = ReturnCode.Uninitalized;
                return ret;
            }

            // Check if busy
            if (isScanning)
            {
                ret.Result = ReturnCode.Busy;
                return ret;
            }
            imageType = type;
            saveFileName = outputFileName;

            // Check if any scanner opened
            if (currentScanner == ScannerType.None)
            {
                ret.Result = ReturnCode.ScannerNotFound;
                return ret;
            }

            // Check if opened scanner is still connected
            if (!IsConnected(currentScanner))
            {
                ret.Result = ReturnCode.ScannerNotFound;
                return ret;
            }

            // Check if dpi is in hardware resolution
            if (dpi < 200 || dpi > 1000)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "StartScanBlocking() dpi out of range!");
                ret.Result = ReturnCode.InvalidParameter;
                return ret;
            }

            // Check if image file need to save
            if (string.IsNullOrEmpty(saveFileName))
            {
                Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "StartScanBlocking() file name is empty, save to memory instead.");
            }
            else
            {
                // Check is file output directory exists
                ret.Result = CheckOutputDirectory(currentScanner, ref saveFileName);
                if (ret.Result != ReturnCode.Success)
                {
                    return ret;
                }
            }

            isScanning = true;
            try
            {
                // The dialog runs the whole scan with the static helpers below; twain is passed as
                // it stands, so it is null for A6 SDK models.
                var form = new ScanForm(currentScanner, dpi, imageType, saveFileName, twain);
                form.ShowDialog();
                ret = form.CompletedArgs;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "Start ScanForm error: " + e);
                // On an exception ret is still the object created at the top, so only its Result
                // is set.
                ret.Result = ReturnCode.OtherError;
            }
            // Cleared after the dialog closes, whether the scan succeeded or threw.
            isScanning = false;

            return ret;
        }

        // A6 scan image and then post the event
        ReturnCode A6StartScan(int dpi)
        {
            // When a pre-scan check fails, the button worker is left running and no background
            // work is started.
            var ret = A6CheckScan(currentScanner, dpi);
            if (ret != ReturnCode.Success)
            {
                return ret;
            }

            // Stop button monitor thread to avoid sdk confliction
            A6Manager.StopButtonWorker();

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += A6Worker_DoWork;
            worker.RunWorkerCompleted += A6Worker_RunWorkerCompleted;
            // The dpi travels as the worker argument and is cast back to int in A6Worker_DoWork.
            worker.RunWorkerAsync(dpi);

            return ReturnCode.Success;
        }

        // Checks before an A6 scan, for StartScan and ScanForm
        internal static ReturnCode A6CheckScan(ScannerType currentScanner, int dpi)
        {
            // The checks run in order: dpi minimum, paper present, calibration needed. The first
            // code that is not Success is returned, so a scanner that has no paper and also needs
            // calibration reports the paper problem.
            if (dpi < A6Manager.MIN_DPI)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "A6StartScan() dpi is too small!");
                return ReturnCode.InvalidParameter;
            }

            // Check if paper detected
            bool isPP11 = currentScanner == ScannerType.SollaNo_A6_73C;
            var ret = A6Manager.IsPaperOn(isPP11);
            if (ret != ReturnCode.Success)
            {
                Logger.WriteLog(LOG_LEVEL.LL_NORMAL_LOG, "A6StartScan() no paper detected.");
                return ret;
            }

            // Check if calibration needed
            ret = A6Manager.IsCalibrationNeeded(isPP11);
            if (ret != ReturnCode.Success)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "A6StartScan() need calibration first.");
                return ret;
            }

            return ReturnCode.Success;
        }

        void A6Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The "as" cast gives null for any result that is not an A6ScanResult, and
            // A6ScanCompleted then returns default args.
            ScanCompletedEventArgs args = A6ScanCompleted(currentScanner, e.Result as A6ScanResult, imageType, saveFileName);

            // Handlers run before isScanning is cleared, so a StartScan called from inside a
            // handler returns Busy.
            ScanCompleted?.Invoke(this, args);

            isScanning = false;
            // AutoCropNet.FreeAll is called after the event, once handlers have used the result.
            AutoCropNet.FreeAll();

            // Resume button monitor thread
            A6Manager.StartButtonWorker();
        }

        void A6Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; it reads currentScanner, which Close could change while
            // the scan is running.
            e.Result = A6Scan(currentScanner, (int)e.Argument);
        }

        // A6 scan, for StartScan and ScanForm
        internal static A6ScanResult A6Scan(ScannerType currentScanner, int dpi)
        {
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "A6 Scan()...");
            // The dpi is narrowed to ushort, and the 200 to 1000 range accepted by StartScan fits
            // without overflow.
            var ret = A6Manager.Scan(currentScanner == ScannerType.SollaNo_A6_73C, (ushort)dpi, out var image);
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "A6 Scan() result=" + ret);
            return new A6ScanResult { Status = ret, Image = image };
        }

        // Crop and save the image of an A6 scan, for StartScan and ScanForm
        internal static ScanCompletedEventArgs A6ScanCompleted(ScannerType currentScanner, A6ScanResult result, ImageType imageType, string saveFileName)
        {
            ScanCompletedEventArgs args = new ScanCompletedEventArgs();
            // A null result gives args with default values. When an image is present, args is
            // rebuilt by FromResult, so the status copied just above is replaced by whatever
            // FromResult sets.
            if (result != null)
            {
                args.Result = result.Status;

                if (result.Image != null)
                {
                    args = ScanCompletedEventArgs.FromResult(currentScanner, new List<Bitmap> { result.Image }, imageType, saveFileName);
                    // The bitmap is disposed once FromResult has been given it, so the returned
                    // args must not rely on the original Bitmap object.
                    result.Image?.Dispose();
                }
            }
            return args;
        }

        // Scan image with TWAIN and then post the event
        ReturnCode TwainStartScan(int dpi)
        {
            // A null twain means the TWAIN session is gone, and this is reported as
            // ScannerOpenFailed.
            if (twain == null)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "TwainStartScan() twain is null!");
                return ReturnCode.ScannerOpenFailed;
            }

            var check = TwainCheckScan(twain, currentScanner);
            if (check != ReturnCode.Success)
            {
                return check;
            }

            // The handlers are attached before the worker starts so no transfer is missed. They
            // are detached in Twain_ScanningComplete on success, or in
            // S602Worker_RunWorkerCompleted on failure.
            twain.TransferImage += Twain_TransferImage;
            twain.ScanningComplete += Twain_ScanningComplete;
            BackgroundWorker worker = new BackgroundWorker();
            // These worker handlers serve every TWAIN model, not only SollaNo_A6_7P3.
            worker.DoWork += S602Worker_DoWork;
            worker.RunWorkerCompleted += S602Worker_RunWorkerCompleted;
            worker.RunWorkerAsync(dpi);

            return ReturnCode.Success;
        }

        // Checks before a TWAIN scan, for StartScan and ScanForm
        internal static ReturnCode TwainCheckScan(Twain twain, ScannerType currentScanner)
        {
            // Try to attach twain dll
            try
            {
                // A failure to reopen the source is only logged; the calibration and paper checks
                // below then report the problem through their own codes.
                if (!twain.IsSourceOpened())
                {
                    twain.OpenSelectedSource();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "TwainStartScan() fail to open twain: " + e);
            }

            // Check if calibrate is needed
            if (currentScanner == ScannerType.SollaNo_A6_7P3)
            {
                // S602 need calibration from sdk
                if (S602Manager.IsCalibrationNeeded(true))
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "TwainStartScan() need calibration first.");
                    return ReturnCode.NeedCalibrate;
                }
            }
            else if (ScannerId.IsA8(currentScanner))
            {
                // A8(S1150A) can do calibration itself
                try
                {
                    // Any exception while asking the A8 source maps to OtherError, not to
                    // NeedCalibrate.
                    if (twain.A8NeedCalibrate_Static())
                    {
                        return ReturnCode.NeedCalibrate;
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "TwainStartScan() cannot detect calibrate: " + e);
                    return ReturnCode.OtherError;
                }
            }

            // Check if paper detected
            if (currentScanner == ScannerType.SollaNo_A6_7P3)
            {
                // S602 can detect paper from sdk
                var ret = S602Manager.IsPaperOn();
                if (ret != ReturnCode.Success)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "TwainStartScan() cannot detect paper.");
                    return ret;
                }
            }
            else
            {
                try
                {
                    // A paper jam is told apart from a missing sheet by the exception, not by the
                    // return value.
                    if (!twain.IsPaperOn_Static())
                    {
                        return ReturnCode.NoPaper;
                    }
                }
                catch (PaperJamException)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "TwainStartScan() detect paper jam.");
                    return ReturnCode.PaperJam;
                }
                catch (Exception e)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "TwainStartScan() cannot detect paper: " + e);
                    return ReturnCode.OtherError;
                }
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Acts only when starting the TWAIN scan failed; on success, completion is reported by
        /// Twain_ScanningComplete instead.
        /// </summary>
        void S602Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var ret = (ReturnCode)e.Result;
            if (ret != ReturnCode.Success)
            {
                if (twain != null)
                {
                    twain.TransferImage -= Twain_TransferImage;
                    twain.ScanningComplete -= Twain_ScanningComplete;
                }
                // The failure event carries no file name and no image data, only the code returned
                // by TwainScan.
                ScanCompleted?.Invoke(this, new ScanCompletedEventArgs
                {
                    FileName = null,
                    ImageData = null,
                    Result = ret
                });

                ClearTwainTempImages();
                isScanning = false;
            }
        }

        void S602Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Passes the twain field as it is when the worker runs.
            e.Result = TwainScan(twain, currentScanner, (int)e.Argument);
        }

        // TWAIN scan with the model's settings, for StartScan and ScanForm
        internal static ReturnCode TwainScan(Twain twain, ScannerType currentScanner, int dpi)
        {
            // Starts a TWAIN scan from a base profile: colour, a 2.1 by 3.7 inch area, no
            // automatic rotation or border detection, flatbed mode and no TWAIN UI. A8 and other
            // ADF models then override parts of it, and exceptions from StartScanning are mapped
            // to return codes.
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Twain Scan()...");

            ReturnCode ret;
            try
            {
                var scanSetting = new ScanSettings
                {
                    Area = new AreaSettings(TwainDotNet.TwainNative.Units.Inches, 0, 0, 2.1f, 3.7f),
                    Resolution = new ResolutionSettings
                    {
                        ColourSetting = ColourSetting.Colour,
                        Dpi = dpi
                    },
                    Rotation = new RotationSettings
                    {
                        AutomaticRotate = false,            // Whether the flip should be determined automatically.
                        AutomaticBorderDetection = false    // Whether the image should be cropped to remove any border that the camera in an A-Series scanner may pick up.
                    },
                    Brightness = 10,
                    Contrast = 10,
                    UseDocumentFeeder = false,              // Whether to use flatbed mode or feeder mode. Defaults to null in which case the setting on the scanner is not modified.
                    ShowTwainUI = false,                    // Whether TWAIN user interface should be shown. Defaults to true. 
                    ShouldTransferAllPages = true,          // Whether to transfer all available pages whenScanningComplete event gets triggered before raising an exception. Applicable and defaults to true only for ADF scanning.
                    AbortWhenNoPaperDetectable = true,      // If no paper is detecyed for the Adf, whether to throw exception or just abort the scanning. Defaults to false.
                };

                // The A8 profile swaps the area to 3.7 by 2.1 inches (landscape), clears the
                // rotation settings, uses the feeder in simplex and sets contrast 400 and
                // brightness 90.
                if (ScannerId.IsA8(currentScanner))
                {
                    // A8, S1150A has 4 issues
                    scanSetting.Rotation = null;                    // Don't set rotate setting even A6Cap change orientation automatically
                    scanSetting.UseDocumentFeeder = true;
                    scanSetting.ShowProgressIndicatorUI = false;    // Don't show twain progress UI
                    scanSetting.UseDuplex = false;
                    scanSetting.Area = new AreaSettings(TwainDotNet.TwainNative.Units.Inches, 0, 0, 3.7f, 2.1f); // Scan the paper horizontally
                    scanSetting.Contrast = 400;
                    scanSetting.Brightness = 90;
                }
                else if (ScannerId.IsAdf(currentScanner))
                {
                    // Other ADF scanner
                    scanSetting.Rotation = new RotationSettings
                    {
                        AutomaticRotate = false,
                        AutomaticBorderDetection = true,
                    };
                    // Other ADF models use the feeder in duplex with border detection on. The page
                    // size is None and the area is null, so no fixed scan region is requested.
                    scanSetting.UseDocumentFeeder = true;
                    scanSetting.UseDuplex = true;
                    scanSetting.Page = new PageSettings() { Size = TwainDotNet.TwainNative.PageType.None };
                    scanSetting.Area = null;
                    scanSetting.Contrast = 200;
                    scanSetting.Brightness = 00;
                }
                // Success here only means scanning started; images then arrive through
                // TransferImage and the end through ScanningComplete.
                twain.StartScanning(scanSetting);
                ret = ReturnCode.Success;
            }
            catch (FeederEmptyException)
            {
                // FeederEmptyException maps to NoPaper and PaperJamException to PaperJam;
                // device-open and other TWAIN errors map to ScannerOpenFailed, and anything else
                // maps to OtherError.
                ret = ReturnCode.NoPaper;
            }
            catch (PaperJamException)
            {
                ret = ReturnCode.PaperJam;
            }
            catch (DeviceOpenExcetion)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "Twain StartScanning() cannot open device.");
                ret = ReturnCode.ScannerOpenFailed;
            }
            catch (TwainException e2)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "Twain StartScanning() TwainException: " + e2);
                ret = ReturnCode.ScannerOpenFailed;
            }
            catch (Exception e2)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "Twain StartScanning() other error: " + e2);
                ret = ReturnCode.OtherError;
            }
            Logger.WriteLog(LOG_LEVEL.LL_TRACE_LOG, "Twain Scan() result=" + ret);
            return ret;
        }

        /// <summary>
        /// The handlers are detached first so a late transfer cannot add to tempImages after the
        /// result is built. A cancelled scan reports default args.
        /// </summary>
        void Twain_ScanningComplete(object sender, ScanningCompleteEventArgs e)
        {
            // Don't receive anymore TransferImage
            if (twain != null)
            {
                twain.TransferImage -= Twain_TransferImage;
                twain.ScanningComplete -= Twain_ScanningComplete;
            }

            ScanCompletedEventArgs args = new ScanCompletedEventArgs();
            if (!e.IsCancelled)
            {
                // The args are built from tempImages before ClearTwainTempImages disposes them, so
                // this step must come before the cleanup below.
                args = ScanCompletedEventArgs.FromResult(currentScanner, tempImages, imageType, saveFileName);
            }

            // Release resource if file output, Or return ImageData if direct output
            ClearTwainTempImages();

            // Event handler
            ScanCompleted?.Invoke(this, args);

            // Cleared after ScanCompleted handlers run, so a scan started from a handler gets
            // Busy.
            isScanning = false;
            AutoCropNet.FreeAll();
        }

        void Twain_TransferImage(object sender, TransferImageEventArgs e)
        {
            // Images whose pixel format is Undefined or Extended are skipped and never reach
            // tempImages.
            if (e.Image.PixelFormat == System.Drawing.Imaging.PixelFormat.Undefined || e.Image.PixelFormat == System.Drawing.Imaging.PixelFormat.Extended)
            {
                return;
            }

            if (ScannerId.IsAdf(currentScanner))
            {
                tempImages.Add(e.Image);
            }
            else
            {
                tempImages.Add(e.Image);
            }
        }

        /// <summary>
        /// Runs the same opened, busy and connected checks as StartScan, then asks the backend that
        /// matches the model. Models that are not A6 SDK, SollaNo_A6_7P3 or A8 always report
        /// Success.
        /// </summary>
        public ReturnCode IsCalibrateNeeded()
        {
            // Check if opened
            if (!isOpened) return ReturnCode.Uninitalized;

            // Check if busy
            if (isScanning) return ReturnCode.Busy;

            // Check if opened scanner is still connected
            if (!IsConnected(currentScanner)) return ReturnCode.ScannerNotFound;

            if (ScannerId.IsA6SDK(currentScanner))
            {
                return A6Manager.IsCalibrationNeeded(currentScanner == ScannerType.SollaNo_A6_73C);
            }
            else if (currentScanner == ScannerType.SollaNo_A6_7P3)
            {
                // Inside this branch the argument is always true, since currentScanner is
                // SollaNo_A6_7P3 here.
                return S602Manager.IsCalibrationNeeded(currentScanner == ScannerType.SollaNo_A6_7P3)
                    ? ReturnCode.NeedCalibrate : ReturnCode.Success;
            }
            else if (ScannerId.IsA8(currentScanner))
            {
                if (twain == null) return ReturnCode.ScannerOpenFailed;

                // Try to attach twain dll
                try
                {
                    if (!twain.IsSourceOpened())
                    {
                        twain.OpenSelectedSource();
                    }

                    if (twain.A8NeedCalibrate_Static())
                    {
                        return ReturnCode.NeedCalibrate;
                    }
                }
                catch (Exception e)
                {
                    // Any TWAIN error on the A8 path is reported as ScannerOpenFailed.
                    Logger.WriteLog(LOG_LEVEL.LL_SERIOUS_ERROR, "IsCalibrateNeeded() twain error: " + e);
                    // Open twain error, means device is attached to other process
                    return ReturnCode.ScannerOpenFailed;
                }
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Calibration is only possible for A6 SDK models and SollaNo_A6_7P3; other models get
        /// InvalidParameter.
        /// </summary>
        public ReturnCode Calibrate()
        {
            // Check if opened
            if (!isOpened) return ReturnCode.Uninitalized;

            // Check if busy
            if (isScanning) return ReturnCode.Busy;

            // Check if opened scanner is still connected
            if (!IsConnected(currentScanner)) return ReturnCode.ScannerNotFound;

            if (ScannerId.IsA6SDK(currentScanner))
            {
                bool isPP11 = (currentScanner == ScannerType.SollaNo_A6_73C);
                // A6 calibration requires paper in the scanner, and the paper check's code is
                // returned as is when it fails.
                var ret = A6Manager.IsPaperOn(isPP11);
                if (ret != ReturnCode.Success) return ret;
                // Stop button monitor thread to avoid sdk confliction
                A6Manager.StopButtonWorker();

                // The button worker is stopped around the calibration and restarted afterwards, as
                // it is for A6 scans.
                var result = A6Manager.Calibrate(isPP11);

                // Resume button monitor thread
                A6Manager.StartButtonWorker();
                return result;
            }
            else if (currentScanner == ScannerType.SollaNo_A6_7P3)
            {
                return S602Manager.CalibrateFromSdk();
            }
            else
            {
                // TWAIN doesn't support calibrate with out scanning, but S602 and A6 do
                return ReturnCode.InvalidParameter;
            }
        }

        // Private functions
        static bool IsConnected(ScannerType type)
        {
            // An empty product id from ScannerId means the type is unknown, and it is reported as
            // not connected without searching USB.
            var (vendor, product) = ScannerId.GetUsbId(type);
            if (string.IsNullOrEmpty(product)) return false;
            return Win32.FindUsbDevice(vendor, product);
        }

        static bool IsDriverReady(ScannerType type)
        {
            // Uses the same id lookup as IsConnected, but asks whether a driver is bound to the
            // device.
            var (vendor, product) = ScannerId.GetUsbId(type);
            if (string.IsNullOrEmpty(product)) return false;
            return Win32.DetectUsbDriver(vendor, product);
        }

        void OnButtonEvent(object sender, ButtonEventArgs e)
        {
            // Re-raises the SDK button event with this control as the sender.
            ButtonPressed?.Invoke(this, e);
        }

        void ClearTwainTempImages()
        {
            // Disposes each buffered bitmap, skipping null entries, then empties the list so the
            // next scan starts with no images.
            foreach (var bmp in tempImages)
            {
                bmp?.Dispose();
            }
            tempImages.Clear();
        }

        /// <summary>
        /// "scan.jpg" has no directory part, so it gives InvalidParameter. "C:\out\scan.jpg" gives
        /// "C:\out", which is created if missing. For ADF models the ref path then becomes
        /// "C:\out".
        /// </summary>
        static ReturnCode CheckOutputDirectory(ScannerType type, ref string path)
        {
            // Check is file output directory exists
            string directory = Path.GetDirectoryName(path);
            if (string.IsNullOrEmpty(directory))
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "CheckOutputDirectory() file name is invalid!\n" + path);
                // File name is not a path
                return ReturnCode.InvalidParameter;
            }

            if (!Directory.Exists(directory))
            {
                Logger.WriteLog(LOG_LEVEL.LL_NORMAL_LOG, "CheckOutputDirectory() creating directory: " + directory);
                try
                {
                    // An IOException while creating the directory maps to IOException, and any
                    // other exception, such as a permission or path-format error, maps to
                    // InvalidParameter.
                    Directory.CreateDirectory(directory);
                }
                catch (IOException e)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "CheckOutputDirectory() create directory IOException: " + e);
                    return ReturnCode.IOException;
                }
                catch (Exception e)
                {
                    Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "CheckOutputDirectory() create directory error: " + e);
                    return ReturnCode.InvalidParameter;
                }

            }

            if (ScannerId.IsAdf(type))
            {
                path = directory;
            }

            return ReturnCode.Success;
        }
    }
}
