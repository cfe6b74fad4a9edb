/*
 * Turns on file logging of this library's Logger messages when the registry asks for it:
 * Initialize reads a bit set from the provider key, first in the current user hive and then in the
 * local machine hive, and if logging is enabled it opens a UTF-8 log file and subscribes
 * LoggerEventHandler to Logger.LoggerEvent. From then on every logged message is written with a
 * timestamp and a level tag. Initialize must run before anything is written, since the handler
 * writes through the shared static writer it sets up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;

using Microsoft.Win32;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Utils
{
    /// <summary>
    /// A helper class to log debug information.
    /// </summary>
    internal static class DebugLogListener
    {
        /// <summary>
        /// Bit flags taken straight from the registry value, so a value of 3 means Enabled and
        /// AppendLog together.
        /// </summary>
        private enum Options
        {
            None = 0x00,
            Enabled = 0x01,
            AppendLog = 0x02
        }

        private const string loggingValueName = "Logging";

        private static StreamWriter? writer;

        private static Options options;

        /// <summary>
        /// Initializes the current instance
        /// </summary>
        internal static void Initialize()
        {
            // The local machine hive is read only when the current user hive gives None. For
            // example, a current user value of 2 (AppendLog only) is not None, so the local
            // machine setting is ignored and logging stays off.
            options = GetOptions(Registry.CurrentUser);
            if (options == Options.None)
                options = GetOptions(Registry.LocalMachine);

            if ((options & Options.Enabled) != 0)
            {
                Assembly currentAssembly = Assembly.GetExecutingAssembly();
                Process currentProcess = Process.GetCurrentProcess();
                // The name is relative, so the file goes in the process's current directory, named
                // after the manifest module and the process, for example "X.dll(Y).log".
                string fileName = currentAssembly.ManifestModule!.Name + "(" + currentProcess.ProcessName + ").log";

                try
                {
                    bool appendLog = (options & Options.AppendLog) != 0;
                    // Without AppendLog the file is overwritten each time Initialize runs. If
                    // opening the file fails with one of the caught exceptions, logging is skipped
                    // with no error.
                    writer = new StreamWriter(fileName, appendLog, Encoding.UTF8);
                    Logger.LoggerEvent += LoggerEventHandler;
                    Logger.Log(111, currentAssembly.GetName().Version, currentProcess.MainModule.FileName, null);
                }
                catch (Exception ex) when (ex is UnauthorizedAccessException or ArgumentException or IOException or SecurityException)
                {
                }
            }
        }

        private static void LoggerEventHandler(object? sender, LoggerEventArgs e)
        {
            switch (e.Type)
            {
                case MessageType.Error:
                    writer.WriteLine("{0}: [ERROR]: {1}", DateTime.Now, e.Message);
                    break;

                case MessageType.Warning:
                    writer.WriteLine("{0}: [WARNING]: {1}", DateTime.Now, e.Message);
                    break;

                case MessageType.Information:
                    writer.WriteLine("{0}: [INFO]: {1}", DateTime.Now, e.Message);
                    break;

                case MessageType.DebugFail:
                    writer.WriteLine("{0}: [DEBUG_FAIL]: {1}", DateTime.Now, e.Message);
                    break;

                default:
                    writer.WriteLine("{0}: {1}", DateTime.Now, e.Message);
                    break;
            }

            // Flushing after every line keeps the file current even if the writer is never closed.
            writer.Flush();
        }

        private static Options GetOptions(RegistryKey registryHive)
        {
            try
            {
                using (RegistryKey key = registryHive.OpenSubKey(ComRegistrationHelper.AdaxesProviderRegistryPath, false))
                {
                    if (key != null)
                    {
                        // A missing value gives 0 (None). A value that is not an integer throws
                        // InvalidCastException, which is caught below and also gives None.
                        var value = (int?)key.GetValue(loggingValueName);
                        return (Options)(value ?? 0);
                    }
                }
            }
            catch (Exception ex) when (ex is ArgumentException or SecurityException or IOException or UnauthorizedAccessException or InvalidOperationException or InvalidCastException)
            {
            }

            return Options.None;
        }
    }
}
