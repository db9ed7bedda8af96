/*
 * Writes the library's log lines: to the host's ILogger with their numeric level when one is set,
 * else to the console, the lines at or under the level stored in the registry.
 */
using System;
using Microsoft.Win32;

namespace ZenlaVio
{
    internal static class Logger
    {
        const string SUB_KEY_PATH = "SOFTWARE\\SollaNo\\ScannerManager";

        static ILogger externalLogger;
        static LOG_LEVEL defaultLogLevel = LOG_LEVEL.LL_SERIOUS_ERROR;

        public static void SetExternalLogger(ILogger logger)
        {
            externalLogger = logger;
        }

        // Use the console with the level stored by the host, when it stored one
        public static void TrySetDefaultLogLevel()
        {
            externalLogger = null;
            try
            {
                using (var subKey = Registry.CurrentUser.OpenSubKey(SUB_KEY_PATH))
                {
                    if (subKey?.GetValue("LogLevel") is int level && level >= 1 && level <= 4)
                    {
                        defaultLogLevel = (LOG_LEVEL)level;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Read log level error." + e.Message);
            }
        }

        public static void WriteLog(LOG_LEVEL level, string log)
        {
            var logger = externalLogger;
            if (logger != null)
            {
                logger.WriteLog((int)level, log);
            }
            else if (level <= defaultLogLevel)
            {
                Console.WriteLine(log);
            }
        }
    }
}
