/*
 * Checks StartScanBlocking, which hands back its ScanCompletedEventArgs directly instead of
 * through the ScanCompleted event. The tests cover an A6 model, a multi-sheet TWAIN feeder and the
 * refusal paths, and each one reads Result, FileName and ImageData from the returned value.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace ZenlaVio.Tests
{
    public class BlockingScanTests
    {
        [Fact]
        public void A6ScanToFile()
        {
            using (var bench = new Bench(Bench.A673C).Card("card", 120, 80).With("calibrated"))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A6_73C));
                string path = bench.PathOf("out/card.png");
                // No Bench.Wait is needed: by the time the call returns, the file already exists
                // at the card's size.
                var result = control.StartScanBlocking(300, ImageType.PNG, path);
                Assert.Equal(ReturnCode.Success, result.Result);
                Assert.Equal(new[] { path }, result.FileName);
                Assert.Equal(new Size(120, 80), Bench.SizeOf(path));
                control.Close();
            }
        }

        [Fact]
        public void TwainFeederToMemoryAndFolder()
        {
            // The sources file names the TWAIN source the control must find, and two cards, 50 by
            // 70 and 60 by 70, fill the feeder.
            using (var bench = new Bench(Bench.AD215).With("sources", "Avision AD215").Card("1", 50, 70).Card("2", 60, 70))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.Avision_AD215));
                // A null path is treated like an empty one: every sheet comes back as image data,
                // here two.
                var result = control.StartScanBlocking(300, ImageType.PNG, null);
                Assert.Equal(ReturnCode.Success, result.Result);
                Assert.Equal(2, result.ImageData.Length);

                // With two sheets and one path, only the file count and their folder are checked,
                // not their names.
                result = control.StartScanBlocking(300, ImageType.PNG, bench.PathOf("pages/scan.png"));
                Assert.Equal(2, result.FileName.Length);
                Assert.All(result.FileName, f => Assert.Equal(bench.PathOf("pages"), Path.GetDirectoryName(f)));
                control.Close();
            }
        }

        [Fact]
        public void Refusals()
        {
            using (var bench = new Bench(Bench.A673F).Card("card", 60, 40))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A6_73F));
                // 1200 dpi is refused although the bench is not calibrated yet, so the parameter
                // check comes first.
                Assert.Equal(ReturnCode.InvalidParameter, control.StartScanBlocking(1200, ImageType.PNG, "").Result);
                Assert.Equal(ReturnCode.NeedCalibrate, control.StartScanBlocking(300, ImageType.PNG, "").Result);
                bench.With("calibrated");
                // Calibrated now, but the only card is gone, so the refusal becomes NoPaper.
                File.Delete(bench.PathOf("feeder/card.bmp"));
                Assert.Equal(ReturnCode.NoPaper, control.StartScanBlocking(300, ImageType.PNG, "").Result);
                control.Close();
            }
            // A second bench in the same test repoints SCANNER_BENCH; without its calibrated
            // marker the A8 refuses a blocking scan too.
            using (var bench = new Bench(Bench.A8).With("sources", "SollaNo A8").Card("card", 60, 40))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A8));
                Assert.Equal(ReturnCode.NeedCalibrate, control.StartScanBlocking(300, ImageType.PNG, "").Result);
                control.Close();
            }
        }
    }
}
