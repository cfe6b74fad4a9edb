using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;
using System.Security.Permissions;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// Logging events are raised from this class.
    /// </summary>
    public static class Logger
    {
        #region Private static fields

        /// <summary>
        /// Plain Dictionary without locking: registrations should finish before concurrent logging
        /// starts.
        /// </summary>
        private static readonly Dictionary<int, LogMessageDef> messageDefs = new Dictionary<int, LogMessageDef>();

        #endregion

        #region Events

        /// <summary>
        /// Occurs when new log entry message is ready to write to a log storage.
        /// </summary>
        public static event EventHandler<LoggerEventArgs> LoggerEvent;

        #endregion

        #region Properties

        /// <summary>
        /// Returns true if at least one subscriber attached to LoggerEvent
        /// </summary>
        public static bool HasSubscribers
        {
            get { return LoggerEvent != null; }
        }

        #endregion

        #region Registration

        public static void RegisterMessages(IEnumerable<LogMessageDef> defs)
        {
            if (defs == null)
            {
                throw new ArgumentNullException("defs");
            }
            foreach (var d in defs)
            {
                // The first definition registered for an id wins; later duplicates are ignored
                // silently.
                if (!messageDefs.ContainsKey(d.Id))
                {
                    messageDefs.Add(d.Id, d);
                }
            }
        }

        #endregion

        #region Basic methods

        /// <summary>
        /// Writes a debug exception to log (this method is available in debug versions only)
        /// </summary>
        /// <param name="type">Error type.</param>
        /// <param name="exception">Exception to be logged.</param>
        [Conditional("DEBUG")]
        public static void Debug(MessageType type, Exception exception)
        {
            // Calls to these Debug overloads are removed at compile time from callers built
            // without DEBUG.
            OnLoggerEvent(null, type, exception);
        }

        /// <summary>
        /// Writes a debug message with specified error type (this method is available in debug versions only)
        /// </summary>
        /// <param name="type">Error type.</param>
        /// <param name="msg">Debug message to be logged.</param>
        [Conditional("DEBUG")]
        public static void Debug(MessageType type, string msg)
        {
            OnLoggerEvent(null, type, msg);
        }

        /// <summary>
        /// Writes a debug message with specified sender and error type (this method is available in debug versions only).
        /// </summary>
        /// <param name="sender">Object issued the debug message.</param>
        /// <param name="type">Debug message type.</param>
        /// <param name="msg">Debug message to be logged.</param>
        [Conditional("DEBUG")]
        public static void Debug(object sender, MessageType type, string msg)
        {
            OnLoggerEvent(sender, type, msg);
        }

        /// <summary>
        /// Writes a debug exception with specified sender and error type (this method is available in debug versions only).
        /// </summary>
        /// <param name="sender">Object issued the exception.</param>
        /// <param name="type">Debug message type.</param>
        /// <param name="exception">Exception to be logged.</param>
        [Conditional("DEBUG")]
        public static void Debug(object sender, MessageType type, Exception exception)
        {
            OnLoggerEvent(sender, type, exception);
        }

        #endregion

        #region Plain messages

        /// <summary>
        /// Writes a message with specified type to log.
        /// </summary>
        /// <param name="type">Message type.</param>
        /// <param name="msg">Message to be logged.</param>
        public static void Log(MessageType type, string msg)
        {
            OnLoggerEvent(null, type, msg);
        }

        /// <summary>
        /// Writes an exception with specified type to log.
        /// </summary>
        /// <param name="type">Message type.</param>
        /// <param name="exception">Exception to be logged.</param>
        public static void Log(MessageType type, Exception exception)
        {
            OnLoggerEvent(null, type, exception);
        }

        /// <summary>
        /// Writes a message and the exception it tells of, with specified type, to log.
        /// </summary>
        /// <param name="type">Message type.</param>
        /// <param name="msg">Message to be logged.</param>
        /// <param name="exception">Exception to be logged after the message.</param>
        public static void Log(MessageType type, string msg, Exception exception)
        {
            OnLoggerEvent(null, type, msg);
            OnLoggerEvent(null, type, exception);
        }

        #endregion

        #region Predefined messages

        /// <summary>
        /// Logs a predefined message
        /// </summary>
        /// <param name="id">Message Id (see definition).</param>
        /// <param name="options">Overriden message options.</param>
        /// <param name="sender">Object issued the message.</param>
        public static void Log(int id, LogMessageOptions options = null, object sender = null)
        {
            // An empty array, not null, is passed so the definition's formatter always gets an
            // args array.
            LogMessage(id, new object[0], options, sender);
        }

        /// <summary>
        /// Logs a predefined message
        /// </summary>
        /// <param name="id">Message Id (see definition).</param>
        /// <param name="arg1">Message format argument #1.</param>
        /// <param name="options">Overriden message options.</param>
        public static void Log(int id, object arg1, LogMessageOptions options = null)
        {
            LogMessage(id, new[] { arg1 }, options, null);
        }

        /// <summary>
        /// Logs a predefined message
        /// </summary>
        /// <param name="id">Message Id (see definition).</param>
        /// <param name="arg1">Message format argument #1.</param>
        /// <param name="arg2">Message format argument #2.</param>
        /// <param name="options">Overriden message options.</param>
        public static void Log(int id, object arg1, object arg2, LogMessageOptions options = null)
        {
            LogMessage(id, new[] { arg1, arg2 }, options, null);
        }

        /// <summary>
        /// Logs a predefined message
        /// </summary>
        /// <param name="id">Message Id (see definition).</param>
        /// <param name="args">Message format arguments.</param>
        /// <param name="options">Overriden message options.</param>
        /// <param name="sender">Object issued the message.</param>
        public static void Log(int id, object[] args, LogMessageOptions options = null, object sender = null)
        {
            LogMessage(id, args, options, sender);
        }

        private static void LogMessage(int id, object[] args, LogMessageOptions options, object sender)
        {
            LogMessageDef def;
            // Ids with no registered definition are dropped without error.
            if (!messageDefs.TryGetValue(id, out def))
            {
                return;
            }

            // An explicit type in options overrides the definition's default.
            MessageType type = options?.MessageType ?? def.DefaultType;
            string text = def.Format(args, options);
            var logEvent = new LoggerEventArgs(def.Id, text, type);
            OnLoggerEvent(sender, logEvent);
        }

        #endregion

        #region Private methods

        private static void OnLoggerEvent(object sender, MessageType type, string message)
        {
            OnLoggerEvent(sender, new LoggerEventArgs(message, type));
        }

        private static void OnLoggerEvent(object sender, MessageType type, Exception exception)
        {
            OnLoggerEvent(sender, new LoggerEventArgs(exception, type));
        }

        private static void OnLoggerEvent(object sender, LoggerEventArgs args)
        {
            // The null test and the raise read the field separately, so a handler removed between
            // them on another thread could leave the delegate null.
            if (LoggerEvent != null)
            {
                LoggerEvent(sender, args);
            }
        }
        #endregion
    }
}
