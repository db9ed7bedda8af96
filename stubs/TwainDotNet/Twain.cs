/*
 * Stand-in for the TWAIN library that ScanControl uses, and for the TWAIN data sources of the
 * scanners. No TWAIN stack exists here: the data sources are the names in the bench's `sources`
 * file, and the paper is the bench's `feeder/` folder (see "The bench" in README.md). Only the
 * types and members that ScanControl and MessageHandler use are written.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace TwainDotNet
{
    /// <summary>
    /// The window whose message loop TWAIN talks through.
    /// </summary>
    public interface IWindowsMessageHook
    {
        IntPtr WindowHandle { get; }
    }

    public class TwainException : Exception
    {
        public TwainException(string message) : base(message)
        {
        }
    }

    public class FeederEmptyException : TwainException
    {
        public FeederEmptyException() : base("The feeder is empty.")
        {
        }
    }

    public class PaperJamException : TwainException
    {
        public PaperJamException() : base("The paper is jammed.")
        {
        }
    }

    public class DeviceOpenExcetion : TwainException
    {
        public DeviceOpenExcetion() : base("The data source is not open.")
        {
        }
    }

    public class TransferImageEventArgs : EventArgs
    {
        public Bitmap Image { get; }

        public TransferImageEventArgs(Bitmap image)
        {
            Image = image;
        }
    }

    public class ScanningCompleteEventArgs : EventArgs
    {
        public bool IsCancelled { get; }

        public ScanningCompleteEventArgs(bool isCancelled)
        {
            IsCancelled = isCancelled;
        }
    }

    public class Twain : IDisposable
    {
        readonly Action<int, string> log;
        string selectedSource;
        bool isOpened;

        public event EventHandler<TransferImageEventArgs> TransferImage;
        public event EventHandler<ScanningCompleteEventArgs> ScanningComplete;

        public Twain(IWindowsMessageHook messageHook, bool useIncrementalMemoryXfer, Action<int, string> logger)
        {
            if (messageHook == null || messageHook.WindowHandle == IntPtr.Zero)
            {
                throw new TwainException("TWAIN needs a window handle.");
            }
            log = logger;
        }

        static string Bench(string name)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("SCANNER_BENCH") ?? ".", name);
        }

        static string[] FeederSheets()
        {
            var feeder = Bench("feeder");
            return Directory.Exists(feeder) ? Directory.GetFiles(feeder, "*.bmp").OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
        }

        public bool SelectSource(string sourceName)
        {
            var sources = File.Exists(Bench("sources")) ? File.ReadAllLines(Bench("sources")) : new string[0];
            selectedSource = sources.Select(s => s.Trim()).FirstOrDefault(s => s.Length > 0 && s == sourceName);
            log?.Invoke(4, "TWAIN SelectSource(" + sourceName + ") = " + (selectedSource != null));
            return selectedSource != null;
        }

        public void OpenSelectedSource()
        {
            if (selectedSource == null)
            {
                throw new InvalidOperationException("No data source is selected.");
            }
            isOpened = true;
        }

        public void CloseSelectedSource()
        {
            isOpened = false;
        }

        public bool IsSourceOpened()
        {
            return isOpened;
        }

        void CheckOpened()
        {
            if (!isOpened)
            {
                throw new DeviceOpenExcetion();
            }
        }

        public bool IsFeederEnabled_Static()
        {
            CheckOpened();
            return true;
        }

        public bool A8NeedCalibrate_Static()
        {
            CheckOpened();
            return !File.Exists(Bench("calibrated"));
        }

        public bool IsPaperOn_Static()
        {
            CheckOpened();
            if (File.Exists(Bench("jam")))
            {
                throw new PaperJamException();
            }
            return FeederSheets().Length > 0;
        }

        /// <summary>
        /// TransferImage for each sheet and then ScanningComplete are raised on the calling thread
        /// before this returns. TwainDotNet raises them later, from the window's message loop. Of
        /// the settings, only UseDocumentFeeder is read here, so ShowTwainUI, UseDuplex, Resolution
        /// and the rest change nothing.
        /// </summary>
        public void StartScanning(ScanSettings settings)
        {
            CheckOpened();
            if (File.Exists(Bench("jam")))
            {
                throw new PaperJamException();
            }
            var sheets = FeederSheets();
            if (sheets.Length == 0)
            {
                throw new FeederEmptyException();
            }
            if (settings.UseDocumentFeeder != true)
            {
                sheets = sheets.Take(1).ToArray();
            }
            foreach (var sheet in sheets)
            {
                Bitmap image;
                using (var file = new Bitmap(sheet))
                {
                    image = new Bitmap(file);
                }
                TransferImage?.Invoke(this, new TransferImageEventArgs(image));
            }
            ScanningComplete?.Invoke(this, new ScanningCompleteEventArgs(false));
        }

        public void Dispose()
        {
            CloseSelectedSource();
        }
    }
}
