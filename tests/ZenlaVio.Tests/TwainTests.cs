/*
 * Runs ScanControl against TWAIN-based models through Bench. TwainBench lists a decoy and the
 * wanted source in the sources file. The tests cover opening, single-card and multi-sheet scans,
 * paper refusals, the 7P3's calibration flow, its S602 bit-field flags, and the thread Close must
 * stop. For the 7P3, calibration state also depends on a folder under the common application data
 * directory, which one test clears before starting.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace ZenlaVio.Tests
{
    public class TwainTests
    {
        /// <summary>
        /// Machine-wide folder, not inside the bench, so it survives between runs unless deleted.
        /// </summary>
        static readonly string ShadingDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sollano", "7p3U");

        static Bench TwainBench(string usb, string source)
        {
            // The decoy comes first, so Open succeeding proves it looks past the first entry;
            // every TWAIN bench also gets the calibrated marker.
            return new Bench(usb).With("sources", "Other Scanner\n" + source + "\n").With("calibrated");
        }

        [Fact]
        public void Open()
        {
            using (TwainBench(Bench.A8, "SollaNo A8"))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A8));
                Assert.Equal(ScannerType.SollaNo_A8, control.GetOpenedScanner());
                control.Close();
            }
            // A second bench repoints SCANNER_BENCH at its own folder.
            using (TwainBench(Bench.AD215, "Avision AD215"))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.Avision_AD215));
                control.Close();
            }
        }

        [Fact]
        public void OpenRefusesSourceNotInstalled()
        {
            using (TwainBench(Bench.A8, "Avision AD215"))
            {
                var control = new ScanControl();
                // The A8 id is on the usb list but its source is not, so the refusal is
                // ScannerOpenFailed rather than ScannerNotFound; Close on the unopened control
                // must not throw.
                Assert.Equal(ReturnCode.ScannerOpenFailed, control.Open(ScannerType.SollaNo_A8));
                Assert.Equal(ScannerType.None, control.GetOpenedScanner());
                control.Close();
            }
        }

        [Fact]
        public void ScanCard()
        {
            using (var bench = TwainBench(Bench.A8, "SollaNo A8").Card("card", 90, 60))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A8));
                string path = bench.PathOf("out/card.png");
                var result = Bench.Wait(control, () => control.StartScan(300, ImageType.PNG, path));
                Assert.Equal(ReturnCode.Success, result.Result);
                Assert.Equal(new[] { path }, result.FileName);
                Assert.Equal(new Size(90, 60), Bench.SizeOf(path));

                bench.Without("calibrated");
                // The refusal comes straight back from StartScan, so no Wait is used.
                Assert.Equal(ReturnCode.NeedCalibrate, control.StartScan(300, ImageType.PNG, path));
                control.Close();
            }
        }

        [Fact]
        public void ScanFeeder()
        {
            using (var bench = TwainBench(Bench.AD215, "Avision AD215").Card("1", 50, 70).Card("2", 60, 70).Card("3", 70, 70))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.Avision_AD215));
                // Cards 1, 2 and 3, 50, 60 and 70 pixels wide, must come back as three files in
                // the pages folder, widths in that order.
                var result = Bench.Wait(control, () => control.StartScan(300, ImageType.JPG, bench.PathOf("pages/scan.jpg")));
                Assert.Equal(ReturnCode.Success, result.Result);
                Assert.Equal(3, result.FileName.Length);
                Assert.All(result.FileName, f => Assert.Equal(bench.PathOf("pages"), Path.GetDirectoryName(f)));
                Assert.Equal(new[] { 50, 60, 70 }, result.FileName.Select(f => Bench.SizeOf(f).Width));

                // A scan that fails on a sheet the device cannot read leaves no handlers behind
                bench.With("feeder/0.bmp", "not a picture");
                // StartScan itself must still return Success, which Wait asserts; the failure
                // arrives as OtherError in the event.
                Assert.Equal(ReturnCode.OtherError, Bench.Wait(control, () => control.StartScan(300, ImageType.PNG, "")).Result);
                bench.Without("feeder/0.bmp");
                result = Bench.Wait(control, () => control.StartScan(300, ImageType.PNG, ""));
                Assert.Null(result.FileName);
                Assert.Equal(3, result.ImageData.Length);
                control.Close();
            }
        }

        [Fact]
        public void PaperRefusals()
        {
            using (var bench = TwainBench(Bench.A8, "SollaNo A8"))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A8));
                // An empty feeder gives NoPaper; a card plus the jam marker gives PaperJam.
                Assert.Equal(ReturnCode.NoPaper, control.StartScan(300, ImageType.PNG, ""));
                bench.Card("card", 90, 60).With("jam");
                Assert.Equal(ReturnCode.PaperJam, control.StartScan(300, ImageType.PNG, ""));
                control.Close();
            }
        }

        [Fact]
        public void S602CalibrateAndScan()
        {
            // Clearing the folder makes the NeedCalibrate below hold even though TwainBench wrote
            // the calibrated marker.
            if (Directory.Exists(ShadingDir)) Directory.Delete(ShadingDir, true);
            using (var bench = TwainBench(Bench.A67P3, "SollaNo A6 7P3"))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A6_7P3));
                Assert.Equal(ReturnCode.NeedCalibrate, control.IsCalibrateNeeded());
                Assert.Equal(ReturnCode.NoPaper, control.Calibrate());

                bench.Card("card", 80, 50);
                // A scan before calibrating is refused, even with paper present.
                Assert.Equal(ReturnCode.NeedCalibrate, control.StartScan(300, ImageType.PNG, ""));
                Assert.Equal(ReturnCode.Success, control.Calibrate());
                Assert.Equal(ReturnCode.Success, control.IsCalibrateNeeded());

                string path = bench.PathOf("card.bmp");
                var result = Bench.Wait(control, () => control.StartScan(300, ImageType.BMP, path));
                Assert.Equal(new[] { path }, result.FileName);
                Assert.Equal(new Size(80, 50), Bench.SizeOf(path));

                // The jam marker still blocks a scan after a successful calibration.
                bench.With("jam");
                Assert.Equal(ReturnCode.PaperJam, control.StartScan(300, ImageType.PNG, ""));
                control.Close();
            }
        }

        [Fact]
        public void S602FlagsReplaceTheirBits()
        {
            var request = new S602.DeviceRequest { Lamp = 1 };
            // Each setter must replace its field's bits: if the new value were ORed in, Lamp would
            // stay 1 after being set to 0.
            request.Lamp = 0;
            Assert.Equal(0u, request.Lamp);

            var flag = new S602.ScanFlag { BGR = 1, DuplexOutput = 3, MultiColorDropout = 5 };
            flag.BGR = 0;
            // BGR 1 then 0 must read 0; DuplexOutput 3 then 4 must read 4, not 7;
            // MultiColorDropout 5 then 2 must read 2, not 7.
            flag.DuplexOutput = 4;
            flag.MultiColorDropout = 2;
            Assert.Equal(new uint[] { 0, 4, 2 }, new[] { flag.BGR, flag.DuplexOutput, flag.MultiColorDropout });
            // After 8 and 0x1F are written, the three other flags must still read 0, so neither
            // write reaches their bits.
            flag.DuplexOutput = 8;
            flag.MultiColorDropout = 0x1F;
            Assert.Equal(new uint[] { 0, 0, 0 }, new[] { flag.NotifyPaperOut, flag.ScanIR, flag.AdfOverScan });

            var image = new S602.ImageFlag { Side = 1 };
            // Side 1 then 2 must read 2; an OR would give 3.
            image.Side = 2;
            Assert.Equal(2u, image.Side);

            var setting = new S602.MultiStreamSettingFlag { Side = 3 };
            // Side 3 then 1 must read 1; an OR would keep 3.
            setting.Side = 1;
            Assert.Equal(1u, setting.Side);
        }

        [Fact]
        public void CalibrateRefusedOnPlainTwain()
        {
            using (TwainBench(Bench.AD215, "Avision AD215").Card("card", 90, 60))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.Avision_AD215));
                // This model refuses Calibrate with InvalidParameter even with a sheet in the
                // feeder.
                Assert.Equal(ReturnCode.InvalidParameter, control.Calibrate());
                control.Close();
            }
        }

        [Fact]
        public void CloseLeavesNoForegroundThread()
        {
            using (TwainBench(Bench.A8, "SollaNo A8"))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A8));
                // Reads the private staThread field by name, so renaming that field breaks this
                // test.
                var staThread = (Thread)typeof(ScanControl).GetField("staThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
                Assert.True(staThread.IsAlive);
                control.Close();
                // IsAlive is checked right after Close returns, so the thread must already have
                // ended by then.
                Assert.False(staThread.IsAlive);
                Assert.Equal(ScannerType.None, control.GetOpenedScanner());
                Assert.Equal(ReturnCode.Uninitalized, control.StartScan(300, ImageType.PNG, ""));
            }
        }
    }
}
