/*
 * Covers ScanControl's logging and the refusals of a control that was never opened. ListLogger
 * records each level and text so tests can match exact pairs. Program.WriteLogLevel stores a level
 * in the current user's registry. The last test shows the default logger printing a level-3
 * message to the console and hiding a level-4 one when 3 is stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using ScanControl_ConsoleSample;
using Xunit;

namespace ZenlaVio.Tests
{
    public class ScanControlTests
    {
        class ListLogger : ILogger
        {
            public readonly List<(int, string)> Lines = new List<(int, string)>();

            public void WriteLog(int level, string log)
            {
                Lines.Add((level, log));
            }
        }

        [Fact]
        public void ExternalLoggerReceivesLevels()
        {
            // A bench given no ids writes an empty usb file, so this Open fails with
            // ScannerNotFound.
            using (new Bench())
            {
                var logger = new ListLogger();
                var control = new ScanControl(logger);
                Assert.Equal(ReturnCode.ScannerNotFound, control.Open(ScannerType.Kodak_i940));
                // The Open call is logged at level 4 and the not-connected message at level 3,
                // matched as written.
                Assert.Contains((4, "Open(Kodak_i940)..."), logger.Lines);
                Assert.Contains((3, "Scanner Kodak_i940 is not conneted to USB."), logger.Lines);
            }
        }

        [Fact]
        public void RefusalsBeforeOpen()
        {
            // No bench and a failed Open(None), so every later call meets a control with no
            // scanner.
            var control = new ScanControl(new ListLogger());
            Assert.Equal(ReturnCode.ScannerNotFound, control.Open(ScannerType.None));
            Assert.Equal(ReturnCode.Uninitalized, control.StartScan(300, ImageType.PNG, ""));
            Assert.Equal(ReturnCode.Uninitalized, control.StartScanBlocking(300, ImageType.PNG, "").Result);
            Assert.Equal(ReturnCode.Uninitalized, control.IsCalibrateNeeded());
            Assert.Equal(ReturnCode.Uninitalized, control.Calibrate());
        }

        [Fact]
        public void StoredLogLevelIsClamped()
        {
            // 9 is stored as 4 and -1 as 1, so the stored level stays within 1 to 4; these writes
            // go to the real registry.
            Assert.True(Program.WriteLogLevel(9));
            Assert.Equal(4, Registry.CurrentUser.OpenSubKey("SOFTWARE\\SollaNo\\ScannerManager").GetValue("LogLevel"));
            Assert.True(Program.WriteLogLevel(-1));
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey("SOFTWARE\\SollaNo\\ScannerManager").GetValue("LogLevel"));
        }

        [Fact]
        public void DefaultLoggerWritesStoredLevel()
        {
            var console = Console.Out;
            var output = new StringWriter();
            try
            {
                using (new Bench())
                {
                    // Console.Out is shared by the whole process, so it is swapped only for this
                    // span and restored in finally.
                    Console.SetOut(output);
                    Program.WriteLogLevel(3);
                    new ScanControl(new ListLogger());
                    var control = new ScanControl();
                    control.Open(ScannerType.Kodak_i940);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            // With 3 stored, the level-3 message reaches the console and the level-4 Open line
            // does not.
            Assert.Contains("Scanner Kodak_i940 is not conneted to USB.", output.ToString());
            Assert.DoesNotContain("Open(Kodak_i940)...", output.ToString());
        }
    }
}
