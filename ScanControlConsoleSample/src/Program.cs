/*
 * Finds a connected scanner, opens it, and runs blocking scans until the user answers anything but
 * Y, printing timestamped results. Every exit from Main goes through Uninit, which closes the
 * shared static scanControl, waits for a key and ends. Open must succeed before TestScan runs.
 * WriteLogLevel clamps a level to 1–4 and stores it under the current user's registry key,
 * creating the key if absent. MyLogger, handed to ScanControl, prints messages at level 4 or
 * below.
 */
using System;
using System.IO;
using System.Globalization;
using ZenlaVio;
using Microsoft.Win32;

namespace ScanControl_ConsoleSample
{
    public class Program
    {
        private const string SUB_KEY_PATH = "SOFTWARE\\SollaNo\\ScannerManager";

        /// <summary>
        /// Shared by Main, TestScan and Uninit; set at the start of Main and set to null by Uninit
        /// after a successful Close, so nothing may use it after Uninit.
        /// </summary>
        private static ScanControl scanControl;

        public static void Main(string[] args)
        {
            scanControl = new ScanControl(new MyLogger());

            WriteLog("Detecting...");
            ScannerType scannerType = scanControl.GetConnectedScanner();

            if(scannerType == ScannerType.None)
            {
                WriteLog("No scanner detected.");
                // Close is still attempted here even though Open never ran; any exception it
                // throws is caught inside Uninit.
                Uninit();
                return;
            }
            else
            {
                WriteLog($"Detected scanner: {scannerType}");
            }

            WriteLog("Opening...");
            ReturnCode ret = scanControl.Open(scannerType);
            if(ret != ReturnCode.Success)
            {
                WriteLog($"Open failed: {ret}");
                // Uninit is needed on this path too so the console waits for a key before Main
                // returns.
                Uninit();
                return;
            }
            else
            {
                WriteLog("Open success.");
            }

            bool bScanAgain = true;
            do
            {
                TestScan();

                WriteLog("Scan another card? (Y/N)");
                // ReadKey echoes the pressed key; the WriteLine below moves past it. Key ignores
                // Shift, so both y and Y continue.
                ConsoleKeyInfo cki = Console.ReadKey();
                if(cki.Key != ConsoleKey.Y)
                {
                    bScanAgain = false;
                }
                Console.WriteLine();
            } while (bScanAgain);

            Uninit();
            return;
        }

        private static void TestScan()
        {
            WriteLog("Scanning...");
            int nDpi = 300;
            ImageType imageType = ImageType.PNG;
            // If no input file name, control will use default file path.
            string myPictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            // The invariant-culture pattern gives eight date digits, a dash and six time digits,
            // so two scans within the same second produce the same name.
            string sInputFileName = DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + ".png";
            // The file goes into a PPScanner folder under the user's Pictures folder.
            sInputFileName = Path.Combine(myPictures, "PPScanner", sInputFileName);

            ScanCompletedEventArgs e = scanControl.StartScanBlocking(nDpi, imageType, sInputFileName);

            if(e.Result == ReturnCode.Success)
            {
                WriteLog("Scan success.");
                if(e.FileName != null)
                {
                    // Each index of FileName is listed with its position, so several output files
                    // appear as entries 0, 1 and so on.
                    for(int i = 0; i < e.FileName.Length; ++i)
                    {
                        WriteLog($"File name [{i}]: {e.FileName[i]}");
                    }
                }
                else
                {
                    WriteLog("File name: null");
                }

                if(e.ImageData != null)
                {
                    for (int i = 0; i < e.ImageData.Length; ++i)
                    {
                        string sTemp = $"Image data [{i}]: ";
                        if (string.IsNullOrEmpty(e.ImageData[i]))
                        {
                            sTemp += "null";
                        }
                        else
                        {
                            // Only the first 30 characters of each image string are printed,
                            // followed by an ellipsis.
                            sTemp += e.ImageData[i].Substring(0, 30) + "...";
                        }
                        WriteLog(sTemp);
                    }
                }
                else
                {
                    WriteLog("Image data: null");
                }
            }
            else
            {
                WriteLog($"Scan failed: {e.Result}");
            }        
        }
        
        private static void Uninit()
        {
            WriteLog("Closing...");
            try
            {
                scanControl.Close();
                scanControl = null;
                WriteLog("Close success.");
            }
            catch (Exception e)
            {
                WriteLog("Close error: " + e?.ToString());
            }

            WriteLog("Press any key to exit...");
            // Waits for a key so the output stays visible before the program ends.
            Console.ReadKey();
            WriteLog("Bye");
        }

        private static void WriteLog(string log)
        {
            log = $"{DateTime.Now.ToString("[HH:mm:ss.fff]", CultureInfo.InvariantCulture)} " + log;
            Console.WriteLine(log);
        }

        public static bool WriteLogLevel(int level)
        {
            int nLevel = level;
            // Clamps the level to 1–4: for example 7 becomes 4, and 0 or -3 becomes 1.
            if(nLevel > 4)
            {
                nLevel = 4;
            }

            if (nLevel < 1)
            {
                nLevel = 1;
            }

            try
            {
                // Opened writable; a null result means the key is absent, which leads to the
                // create branch.
                RegistryKey subKey = Registry.CurrentUser.OpenSubKey(SUB_KEY_PATH, true);
                if (subKey != null)
                {
                    subKey.SetValue("LogLevel", nLevel);
                    subKey.Close();
                    subKey.Dispose();
                    subKey = null;
                    WriteLog("Set LogLevel to " + nLevel.ToString());
                }
                else
                {
                    WriteLog("Create key: SOFTWARE\\SollaNo\\ScannerManager");
                    // CreateSubKey also creates any missing parent keys along the path.
                    subKey = Registry.CurrentUser.CreateSubKey(SUB_KEY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (subKey != null)
                    {
                        subKey.SetValue("LogLevel", nLevel);
                        subKey.Close();
                        subKey.Dispose();
                        subKey = null;
                        WriteLog("Set LogLevel to " + nLevel.ToString());
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                // Any exception, such as denied registry access, is reported only as false,
                // without a log line.
                return false;
            }

            return true;
        }
    }

    public class MyLogger : ILogger
    {
        /// <summary>
        /// Messages with a level above this are dropped; the rest are printed tab-indented with
        /// their level in brackets.
        /// </summary>
        private const int logLevel = 4;
        public void WriteLog(int level, string log)
        {
            if(level > logLevel)
            {
                return;
            }

            Console.WriteLine($"\t[{level}] {log}");
        }
    }
}
