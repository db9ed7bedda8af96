/*
 * The dialog of StartScanBlocking: it runs one scan of the opened model as StartScan does, puts
 * the outcome in CompletedArgs and closes itself. twain is null for the A6 SDK models. The scan
 * runs and finishes on the worker thread, which hands the outcome to the dialog by BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TwainDotNet;
using ZenlaVio.A6;
using ZenlaVio.AutoCrop;

namespace ZenlaVio
{
    /// <summary>
    /// A modal dialog whose Shown event starts the scan. Shown fires only after the window handle
    /// exists, which BeginInvoke in Finish needs. CompletedArgs is replaced once, just before
    /// Close, so a caller reading it after the dialog has closed gets the outcome. If nothing
    /// replaces it, it stays the default Success with no output.
    /// </summary>
    internal class ScanForm : Form
    {
        readonly ScannerType scannerType;
        readonly int dpi;
        readonly ImageType imageType;
        readonly string saveFileName;
        readonly Twain twain;
        /// <summary>
        /// Bitmaps received through TransferImage. This form owns them and disposes them in
        /// ClearImages, either after FromResult has read them or when TwainScan fails.
        /// </summary>
        readonly List<Bitmap> images = new List<Bitmap>();

        public ScanCompletedEventArgs CompletedArgs { get; private set; } = new ScanCompletedEventArgs();

        public ScanForm(ScannerType scannerType, int dpi, ImageType imageType, string saveFileName, Twain twain)
        {
            this.scannerType = scannerType;
            this.dpi = dpi;
            this.imageType = imageType;
            this.saveFileName = saveFileName;
            this.twain = twain;

            Text = "Scanning...";
            ClientSize = new Size(240, 40);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            Controls.Add(new Label { Text = "Scanning, please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            Shown += (sender, e) => StartScan();
        }

        void StartScan()
        {
            var worker = new BackgroundWorker();
            if (ScannerId.IsA6SDK(scannerType))
            {
                // The A6 check runs on the dialog's thread. If it fails, Finish closes the dialog
                // without starting the worker.
                var ret = ScanControl.A6CheckScan(scannerType, dpi);
                if (ret != ReturnCode.Success)
                {
                    Finish(new ScanCompletedEventArgs { Result = ret });
                    return;
                }

                // Stop button monitor thread to avoid sdk confliction
                A6Manager.StopButtonWorker();
                // The whole A6 scan runs on the worker thread. The crop buffers are freed and the
                // button monitor restarted there, before the outcome is handed on, so the monitor
                // is back even when the scan failed.
                worker.DoWork += (sender, e) =>
                {
                    var args = ScanControl.A6ScanCompleted(scannerType, ScanControl.A6Scan(scannerType, dpi), imageType, saveFileName);
                    AutoCropNet.FreeAll();
                    A6Manager.StartButtonWorker();
                    Finish(args);
                };
            }
            else
            {
                // A null twain is reported as ScannerOpenFailed without being touched, so the
                // TWAIN steps below only run with a session.
                var ret = twain == null ? ReturnCode.ScannerOpenFailed : ScanControl.TwainCheckScan(twain, scannerType);
                if (ret != ReturnCode.Success)
                {
                    Finish(new ScanCompletedEventArgs { Result = ret });
                    return;
                }

                // The handlers are attached before the worker starts, so no page is missed. They
                // detach themselves in Twain_ScanningComplete, or in the worker below when
                // TwainScan fails.
                twain.TransferImage += Twain_TransferImage;
                twain.ScanningComplete += Twain_ScanningComplete;
                worker.DoWork += (sender, e) =>
                {
                    var result = ScanControl.TwainScan(twain, scannerType, dpi);
                    // On success the outcome comes from Twain_ScanningComplete, not from here. On
                    // failure the handlers come off and any pages already received are disposed
                    // before closing.
                    if (result != ReturnCode.Success)
                    {
                        twain.TransferImage -= Twain_TransferImage;
                        twain.ScanningComplete -= Twain_ScanningComplete;
                        ClearImages();
                        Finish(new ScanCompletedEventArgs { Result = result });
                    }
                };
            }
            worker.RunWorkerAsync();
        }

        void Twain_TransferImage(object sender, TransferImageEventArgs e)
        {
            images.Add(e.Image);
        }

        void Twain_ScanningComplete(object sender, ScanningCompleteEventArgs e)
        {
            twain.TransferImage -= Twain_TransferImage;
            twain.ScanningComplete -= Twain_ScanningComplete;
            // A cancelled scan gets a fresh instance, which reads as Success with no file names or
            // image data.
            var args = e.IsCancelled ? new ScanCompletedEventArgs() : ScanCompletedEventArgs.FromResult(scannerType, images, imageType, saveFileName);
            // FromResult disposes only its cropped copies, so the scanned originals are disposed
            // here.
            ClearImages();
            AutoCropNet.FreeAll();
            Finish(args);
        }

        void ClearImages()
        {
            foreach (var bmp in images)
            {
                bmp?.Dispose();
            }
            images.Clear();
        }

        // Hand on the outcome and close, from any thread
        void Finish(ScanCompletedEventArgs args)
        {
            // BeginInvoke queues the work to the dialog's thread and returns at once, so the
            // worker threads and event handlers can call this. The property is set before Close so
            // it is ready when the dialog ends.
            BeginInvoke(new Action(() =>
            {
                CompletedArgs = args;
                Close();
            }));
        }
    }
}
