/*
 * Every Log overload wraps an exception or message text, with a logger message type, into
 * ConfiguratorLoggerEventArgs and passes it to Report. Overloads that take the core
 * Daldalio.Adaxes.MessageType first convert it with ToLoggerType. Report sends each message to
 * exactly one destination.
 */
using System;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// Reports the configurator's errors, warnings and information messages: to the handlers of
    /// <see cref="MessageLogged"/> if any, else in a message box while the configurator's window runs,
    /// else on the console (a restore run from the command line).
    /// </summary>
    internal static class ConfiguratorLogger
    {
        /// <summary>
        /// Occurs when a message is logged.
        /// </summary>
        public static event EventHandler<ConfiguratorLoggerEventArgs> MessageLogged;

        public static void Log(Daldalio.Adaxes.MessageType type, Exception exception)
        {
            Report(new ConfiguratorLoggerEventArgs(exception, ToLoggerType(type)));
        }

        public static void Log(Daldalio.Adaxes.MessageType type, string message)
        {
            Report(new ConfiguratorLoggerEventArgs(message, ToLoggerType(type)));
        }

        public static void Log(MessageType type, Exception exception)
        {
            Report(new ConfiguratorLoggerEventArgs(exception, type));
        }

        public static void Log(MessageType type, string message)
        {
            Report(new ConfiguratorLoggerEventArgs(message, type));
        }

        public static void LogInfo(string message)
        {
            Log(Daldalio.Adaxes.MessageType.Information, message);
        }

        /// <summary>
        /// Only Error and Warning keep their meaning; every other core value becomes Information.
        /// </summary>
        private static MessageType ToLoggerType(Daldalio.Adaxes.MessageType type)
        {
            return type == Daldalio.Adaxes.MessageType.Error ? MessageType.Error
                : type == Daldalio.Adaxes.MessageType.Warning ? MessageType.Warning
                : MessageType.Information;
        }

        private static void Report(ConfiguratorLoggerEventArgs e)
        {
            // Reading the event into a local first means a handler removed on another thread
            // between the check and the call cannot leave a null delegate to invoke.
            EventHandler<ConfiguratorLoggerEventArgs> handler = MessageLogged;
            if (handler != null)
            {
                // The sender is null because the class is static. Once any handler is attached, no
                // message box or console output happens.
                handler(null, e);
                return;
            }

            // MessageLoop is true only while Application.Run is pumping messages on this thread,
            // as it is after Program opens MainForm.
            if (Application.MessageLoop)
            {
                MessageBoxIcon icon = e.Type == MessageType.Error ? MessageBoxIcon.Error
                    : e.Type == MessageType.Warning ? MessageBoxIcon.Warning
                    : MessageBoxIcon.Information;
                MessageBox.Show(e.Message, Application.ProductName, MessageBoxButtons.OK, icon);
                return;
            }

            // Information goes to standard output unchanged. Errors and warnings go to standard
            // error with the type as a prefix, for example "Warning: text".
            if (e.Type == MessageType.Information)
                Console.WriteLine(e.Message);
            else
                Console.Error.WriteLine("{0}: {1}", e.Type, e.Message);
        }
    }
}
