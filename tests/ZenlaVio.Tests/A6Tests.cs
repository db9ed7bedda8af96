/*
 * Drives the A6 card-scanner side of ScanControl against a file-based Bench. The bench's usb list,
 * feeder images and marker files set what the control sees. Each test opens a control, then checks
 * detection, opening, scanning, calibration and closing. Asynchronous scans run through
 * Bench.Wait, which hands back the ScanCompleted arguments, while refusals are read straight from
 * the ReturnCode the call returns.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace ZenlaVio.Tests
{
    public class A6Tests
    {
        /// <summary>
        /// Default bench: the 73F id on the usb list, a 120 by 80 card in the feeder and the
        /// calibrated marker, so a scan can succeed with no more setup.
        /// </summary>
        static Bench ReadyBench(string usb = Bench.A673F)
        {
            return new Bench(usb).Card("card", 120, 80).With("calibrated");
        }

        /// <summary>
        /// Fails the test at once unless Open returns Success, so later asserts never run against
        /// an unopened control.
        /// </summary>
        static ScanControl Opened(ScannerType type)
        {
            var control = new ScanControl();
            Assert.Equal(ReturnCode.Success, control.Open(type));
            return control;
        }

        [Fact]
        public void Detect()
        {
            // The first usb line holds an id the test expects detection to pass over, so the 73F
            // on the next line is reported.
            using (var bench = new Bench("VID_0638&PID_FFFF", Bench.A673F))
            {
                var control = new ScanControl();
                Assert.Equal(ScannerType.SollaNo_A6_73F, control.GetConnectedScanner());
                // With the nodriver suffix detection still reports the 73C, while OpenRefusals
                // shows the same suffix makes Open fail with DriverError.
                bench.With("usb", Bench.A673C + " nodriver\n");
                Assert.Equal(ScannerType.SollaNo_A6_73C, control.GetConnectedScanner());
                bench.With("usb");
                Assert.Equal(ScannerType.None, control.GetConnectedScanner());
            }
        }

        [Fact]
        public void Open()
        {
            using (ReadyBench())
            {
                var control = Opened(ScannerType.SollaNo_A6_73F);
                Assert.Equal(ScannerType.SollaNo_A6_73F, control.GetOpenedScanner());
                control.Close();
            }
        }

        [Fact]
        public void OpenRefusals()
        {
            using (var bench = ReadyBench())
            {
                var control = new ScanControl();
                // Only the 73F is listed, so asking for the 73C gives ScannerNotFound rather than
                // a driver error.
                Assert.Equal(ReturnCode.ScannerNotFound, control.Open(ScannerType.SollaNo_A6_73C));
                bench.With("usb", Bench.A673F + " nodriver\n");
                Assert.Equal(ReturnCode.DriverError, control.Open(ScannerType.SollaNo_A6_73F));
                Assert.Equal(ScannerType.None, control.GetOpenedScanner());
            }
        }

        [Fact]
        public void ScanToFile()
        {
            using (var bench = ReadyBench())
            {
                var control = Opened(ScannerType.SollaNo_A6_73F);
                // Bench makes only the feeder folder, so the out folder has to be created by the
                // scan for SizeOf below to find the file.
                string path = bench.PathOf("out/card.png");
                var result = Bench.Wait(control, () =>
                {
                    // Runs inside Wait's callback, after its ScanCompleted handler is attached, so
                    // the finishing event cannot be missed.
                    var started = control.StartScan(300, ImageType.PNG, path);
                    // A blocking scan asked for meanwhile is refused and leaves the running scan's output alone
                    Assert.Equal(ReturnCode.Busy, control.StartScanBlocking(300, ImageType.JPG, bench.PathOf("other/card.jpg")).Result);
                    return started;
                });
                Assert.Equal(ReturnCode.Success, result.Result);
                Assert.Equal(new[] { path }, result.FileName);
                Assert.Null(result.ImageData);
                // The feeder bitmap is 132 by 92 (the card plus 6 pixels of margin on each side)
                // and must come out at the card's own 120 by 80.
                Assert.Equal(new Size(120, 80), Bench.SizeOf(path));
                control.Close();
            }
        }

        [Fact]
        public void ScanToMemory()
        {
            using (ReadyBench())
            {
                var control = Opened(ScannerType.SollaNo_A6_73F);
                // An empty path asks for the image in memory: FileName stays null and ImageData
                // holds base64 text.
                var result = Bench.Wait(control, () => control.StartScan(400, ImageType.JPG, ""));
                Assert.Equal(ReturnCode.Success, result.Result);
                Assert.Null(result.FileName);
                // Assert.Single demands exactly one image for one card; its bytes are decoded back
                // into an image to check the cropped size.
                using (var image = Image.FromStream(new MemoryStream(Convert.FromBase64String(Assert.Single(result.ImageData)))))
                {
                    Assert.Equal(new Size(120, 80), image.Size);
                }
                // A picture the SDK handed over stays whole through the next scan
                var first = ScanControl.A6Scan(ScannerType.SollaNo_A6_73F, 300).Image;
                // The second picture is disposed before the first is measured, so first.Size
                // passes only if the first picture does not depend on the second.
                ScanControl.A6Scan(ScannerType.SollaNo_A6_73F, 300).Image.Dispose();
                Assert.Equal(new Size(1080, 1440), first.Size);
                first.Dispose();
                control.Close();
            }
        }

        [Fact]
        public void ScanRefusals()
        {
            using (var bench = ReadyBench())
            {
                var control = Opened(ScannerType.SollaNo_A6_73F);
                // 250 dpi is refused while 300 and 400 pass elsewhere; the next line refuses a
                // bare file name, whereas an empty path or a full path is accepted.
                Assert.Equal(ReturnCode.InvalidParameter, control.StartScan(250, ImageType.PNG, ""));
                Assert.Equal(ReturnCode.InvalidParameter, control.StartScan(300, ImageType.PNG, "card.png"));
                bench.Without("calibrated");
                Assert.Equal(ReturnCode.NeedCalibrate, control.StartScan(300, ImageType.PNG, ""));
                File.Delete(bench.PathOf("feeder/card.bmp"));
                // The calibrated marker is still missing here, yet NoPaper is expected, so an
                // empty feeder is reported ahead of missing calibration.
                Assert.Equal(ReturnCode.NoPaper, control.StartScan(300, ImageType.PNG, ""));
                control.Close();
            }
        }

        [Fact]
        public void Calibrate()
        {
            using (var bench = new Bench(Bench.A673F))
            {
                var control = Opened(ScannerType.SollaNo_A6_73F);
                Assert.Equal(ReturnCode.NeedCalibrate, control.IsCalibrateNeeded());
                // With no calibrated marker and an empty feeder, calibrating is refused for lack
                // of a sheet.
                Assert.Equal(ReturnCode.NoPaper, control.Calibrate());
                bench.Card("white", 40, 30);
                // Any sheet in the feeder lets calibration succeed, after which IsCalibrateNeeded
                // answers Success.
                Assert.Equal(ReturnCode.Success, control.Calibrate());
                Assert.Equal(ReturnCode.Success, control.IsCalibrateNeeded());
                control.Close();
            }
        }

        [Fact]
        public void Close()
        {
            using (ReadyBench())
            {
                var control = Opened(ScannerType.SollaNo_A6_73F);
                control.Close();
                Assert.Equal(ScannerType.None, control.GetOpenedScanner());
                // After Close the control refuses to scan with Uninitalized, the same code a
                // never-opened control returns.
                Assert.Equal(ReturnCode.Uninitalized, control.StartScan(300, ImageType.PNG, ""));
            }
        }

        [Fact]
        public void ScanThroughWS600()
        {
            using (var bench = ReadyBench(Bench.A673C))
            {
                var control = Opened(ScannerType.SollaNo_A6_73C);
                string path = bench.PathOf("card.bmp");
                // The 73C writes a BMP straight into the bench folder and must also crop to the
                // card's 120 by 80.
                var result = Bench.Wait(control, () => control.StartScan(300, ImageType.BMP, path));
                Assert.Equal(new[] { path }, result.FileName);
                Assert.Equal(new Size(120, 80), Bench.SizeOf(path));
                control.Close();
            }
        }
    }
}
