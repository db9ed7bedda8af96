/*
 * Gives each test a throwaway scanner environment. The constructor makes a uniquely named temp
 * folder with a feeder subfolder and a usb file of device ids, then points SCANNER_BENCH at it.
 * With, Without and Card add or remove marker files and feeder images, Wait runs an asynchronous
 * scan to its ScanCompleted event, and Dispose deletes the folder. SCANNER_BENCH is one
 * process-wide variable, so the assembly attribute turns off parallel test runs to keep two
 * benches from overwriting each other's path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenlaVio.Tests
{
    // A bench of its own for each test, in a temporary folder named by SCANNER_BENCH
    public sealed class Bench : IDisposable
    {
        public const string A673F = "VID_046A&PID_045D";
        public const string A673C = "VID_046A&PID_045E";
        public const string A67P3 = "VID_046A&PID_045F";
        public const string A8 = "VID_046A&PID_0460";
        public const string AD215 = "VID_0638&PID_2A02";

        /// <summary>
        /// The N format gives 32 hex digits with no dashes, so each bench gets a fresh folder.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "bench-" + Guid.NewGuid().ToString("N"));

        public Bench(params string[] usb)
        {
            Directory.CreateDirectory(Path.Combine(Dir, "feeder"));
            // One id per line; with no ids the file is empty, which the tests treat as nothing
            // connected.
            File.WriteAllLines(Path.Combine(Dir, "usb"), usb);
            Environment.SetEnvironmentVariable("SCANNER_BENCH", Dir);
        }

        public string PathOf(string name) => Path.Combine(Dir, name);

        public Bench With(string name, string content = "")
        {
            File.WriteAllText(PathOf(name), content);
            return this;
        }

        public Bench Without(string name)
        {
            File.Delete(PathOf(name));
            return this;
        }

        // A light card of the given size in the feeder, on a dark margin that AutoCrop cuts away
        public Bench Card(string name, int width, int height)
        {
            const int margin = 6;
            // Card("card", 120, 80) gives a 132 by 92 bitmap: the light card at (6, 6) sized 120
            // by 80 and a dark blue block at (36, 26) sized 60 by 40.
            using (var bmp = new Bitmap(width + 2 * margin, height + 2 * margin, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.FromArgb(20, 20, 20));
                    g.FillRectangle(new SolidBrush(Color.FromArgb(230, 220, 200)), margin, margin, width, height);
                    g.FillRectangle(Brushes.DarkBlue, margin + width / 4, margin + height / 4, width / 2, height / 2);
                }
                bmp.Save(Path.Combine(Dir, "feeder", name + ".bmp"), ImageFormat.Bmp);
            }
            return this;
        }

        public static ScanCompletedEventArgs Wait(ScanControl control, Func<ReturnCode> start)
        {
            var done = new TaskCompletionSource<ScanCompletedEventArgs>();
            // TrySetResult ignores a second completion instead of throwing inside the control's
            // event.
            EventHandler<ScanCompletedEventArgs> handler = (s, e) => done.TrySetResult(e);
            control.ScanCompleted += handler;
            try
            {
                Assert.Equal(ReturnCode.Success, start());
                // A scan that raises no ScanCompleted within 60 seconds fails the test here.
                Assert.True(done.Task.Wait(60000), "no ScanCompleted");
                // The control counts as scanning until its handlers have returned
                for (int i = 0; i < 100 && control.IsCalibrateNeeded() == ReturnCode.Busy; i++) Thread.Sleep(20);
                // The loop above gives up after 100 rounds of 20 ms, about two seconds, and the
                // result is returned whether or not Busy has cleared.
                return done.Task.Result;
            }
            finally
            {
                // Removed in finally, also when start or the wait fails, so handlers do not pile
                // up on a control used for several scans.
                control.ScanCompleted -= handler;
            }
        }

        public static Size SizeOf(string file)
        {
            using (var image = Image.FromFile(file))
            {
                return image.Size;
            }
        }

        public void Dispose()
        {
            // Removes the whole folder, scan output included; SCANNER_BENCH is left naming the
            // deleted path.
            Directory.Delete(Dir, true);
        }
    }
}
