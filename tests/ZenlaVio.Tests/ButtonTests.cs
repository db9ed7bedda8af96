/*
 * Checks which models raise ButtonPressed. A press is made by writing a button id into the bench's
 * button file, and Press collects the ids the control reports. The 73C must report each press
 * once, the 73F nothing after a scan, and the 7P3 presses only while open.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace ZenlaVio.Tests
{
    public class ButtonTests
    {
        // Presses the button and gives the device time to report it
        static List<int> Press(Bench bench, ScanControl control, params int[] ids)
        {
            var pressed = new List<int>();
            // The event may come on another thread, hence the lock; the handler is never removed,
            // which the last test uses to see whether events stop after Close.
            control.ButtonPressed += (s, e) => { lock (pressed) pressed.Add(e.ButtonId); };
            foreach (var id in ids)
            {
                bench.With("button", id.ToString());
                // Waits up to 50 rounds of 50 ms for the file to be taken, then 400 ms for the
                // event, so a press nobody reads costs about 2.9 seconds.
                for (int i = 0; i < 50 && System.IO.File.Exists(bench.PathOf("button")); i++) Thread.Sleep(50);
                Thread.Sleep(400);
            }
            return pressed;
        }

        [Fact]
        public void A673CReportsEachPressOnce()
        {
            using (var bench = new Bench(Bench.A673C))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A6_73C));
                // Two presses must give exactly 0 then 1, with no repeats.
                Assert.Equal(new List<int> { 0, 1 }, Press(bench, control, 0, 1));
                control.Close();
            }
        }

        [Fact]
        public void A673FReportsNone()
        {
            using (var bench = new Bench(Bench.A673F).Card("card", 60, 40).With("calibrated"))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A6_73F));
                // A scan runs first and its result is ignored; the press afterwards must raise
                // nothing.
                Bench.Wait(control, () => control.StartScan(300, ImageType.PNG, ""));
                Assert.Empty(Press(bench, control, 0));
                control.Close();
            }
        }

        [Fact]
        public void A67P3ReportsUntilClose()
        {
            using (var bench = new Bench(Bench.A67P3).With("sources", "SollaNo A6 7P3"))
            {
                var control = new ScanControl();
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A6_7P3));
                var pressed = Press(bench, control, 2);
                Assert.Equal(new List<int> { 2 }, pressed);
                control.Close();
                // The handler is still attached, so an unchanged list shows the control stopped
                // reading the button after Close.
                bench.With("button", "2");
                Thread.Sleep(400);
                Assert.Equal(new List<int> { 2 }, pressed);
            }
        }
    }
}
