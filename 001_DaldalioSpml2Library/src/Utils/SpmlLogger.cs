using System;
using System.Diagnostics;

namespace Daldalio.Spml2Library.Utils
{
    /// <summary>
    /// Logs messages to the external receiver, represented by
    /// <see cref="LoggerEvent"/>.
    /// </summary>
    public static class SpmlLogger
    {
        /// <summary>
        /// This is true while at least one handler is attached. Callers can check it to skip
        /// building costly log messages.
        /// </summary>
        public static bool HasSubscribers
        {
            get { return LoggerEvent != null; }
        }

        /// <summary>
        /// Logs a debug information to the external receiver,
        /// represented by <see cref="LoggerEvent"/>.
        /// </summary>
        /// <param name="type">An arbitrary type of the logged information.</param>
        /// <param name="exception">The debug information.</param>
        /// <remarks>
        /// The method is active only in the debug version.
        /// </remarks>
        [Conditional("DEBUG")]
        public static void Debug(MessageType type, Exception exception)
        {
            // The Debug overloads are Conditional("DEBUG"), so calls to them, including their
            // argument expressions, are removed from callers compiled without DEBUG.
            OnLoggerEvent(null, type, exception);
        }

        /// <summary>
        /// Logs a debug information to the external receiver,
        /// represented by <see cref="LoggerEvent"/>.
        /// </summary>
        /// <param name="type">An arbitrary type of the logged information.</param>
        /// <param name="message">The debug information message.</param>
        /// <remarks>
        /// The method is active only in the debug version.
        /// </remarks>
        [Conditional("DEBUG")]
        public static void Debug(MessageType type, string message)
        {
            OnLoggerEvent(null, type, message);
        }

        /// <summary>
        /// Logs a debug information to the external receiver,
        /// represented by <see cref="LoggerEvent"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="type">An arbitrary type of the logged information.</param>
        /// <param name="message">The debug information message.</param>
        /// <remarks>
        /// The method is active only in the debug version.
        /// </remarks>
        [Conditional("DEBUG")]
        public static void Debug(object sender, MessageType type, string message)
        {
            OnLoggerEvent(sender, type, message);
        }

        /// <summary>
        /// Logs a debug information to the external receiver,
        /// represented by <see cref="LoggerEvent"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="type">An arbitrary type of the logged information.</param>
        /// <param name="exception">The debug information.</param>
        /// <remarks>
        /// The method is active only in the debug version.
        /// </remarks>
        [Conditional("DEBUG")]
        public static void Debug(object sender, MessageType type, Exception exception)
        {
            OnLoggerEvent(sender, type, exception);
        }

        /// <summary>
        /// Logs an error information to the external receiver,
        /// represented by <see cref="LoggerEvent"/>.
        /// </summary>
        /// <param name="type">An arbitrary type of the logged information.</param>
        /// <param name="exception">The error information to log.</param>
        public static void Log(MessageType type, Exception exception)
        {
            // The Log overloads are always compiled in. With no subscribers they do nothing.
            OnLoggerEvent(null, type, exception);
        }

        /// <summary>
        /// Logs an error information to the external receiver,
        /// represented by <see cref="LoggerEvent"/>.
        /// </summary>
        /// <param name="type">An arbitrary type of the logged information.</param>
        /// <param name="message">The error information message.</param>
        public static void Log(MessageType type, string message)
        {
            OnLoggerEvent(null, type, message);
        }

        /// <summary>
        /// Logs an error information to the external receiver,
        /// represented by <see cref="LoggerEvent"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="type">An arbitrary type of the logged information.</param>
        /// <param name="message">The error information message.</param>
        public static void Log(object sender, MessageType type, string message)
        {
            OnLoggerEvent(sender, type, message);
        }

        /// <summary>
        /// Logs an error information to the external receiver,
        /// represented by <see cref="LoggerEvent"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="type">An arbitrary type of the logged information.</param>
        /// <param name="exception">The error information to log.</param>
        public static void Log(object sender, MessageType type, Exception exception)
        {
            OnLoggerEvent(sender, type, exception);
        }

        private static void OnLoggerEvent(
            object sender, MessageType type, string message)
        {
            // When there is no subscriber, no event args object is created.
            if (LoggerEvent != null)
            {
                // The overloads without a sender pass null as the sender to handlers.
                LoggerEvent(sender, new SpmlLoggerEventArgs(message, type));
            }
        }

        private static void OnLoggerEvent(
            object sender, MessageType type, Exception e)
        {
            if (LoggerEvent != null)
            {
                LoggerEvent(sender, new SpmlLoggerEventArgs(e, type));
            }
        }

        /// <summary>
        /// Occurs when one of logging methods is called.
        /// </summary>
        /// <remarks>
        /// If debug messages are logged then the handler
        /// for <see cref="LoggerEvent"/> is called only
        /// in the debug build.
        /// </remarks>
        public static event EventHandler<SpmlLoggerEventArgs> LoggerEvent;
    }

    /// <summary>
    /// Provides data for
    /// <see cref="SpmlLogger.LoggerEvent"/> event handler.
    /// </summary>
    public class SpmlLoggerEventArgs : EventArgs
    {
        private Exception exception;

        private string message;

        private MessageType messageType;

        // Workaround to be able
        // to raise this event from SpmlLogger
        // but not to allow to create instances
        // from an external code
        internal SpmlLoggerEventArgs(
            Exception exception, MessageType messageType)
        {
            // Each instance has only one of exception and message set. The other stays null.
            this.exception = exception;
            this.messageType = messageType;
        }

        internal SpmlLoggerEventArgs(
            string message, MessageType messageType)
        {
            this.message = message;
            this.messageType = messageType;
        }

        /// <summary>
        /// Gets extended information about 
        /// the event.
        /// </summary>
        /// <value>The extended information about 
        /// the event.</value>
        public Exception Exception
        {
            get { return exception; }
        }

        /// <summary>
        /// Gets the message describing the event.
        /// </summary>
        /// <value>The message describing the event.</value>
        /// <remarks>
        /// If <see cref="SpmlLoggerEventArgs.Exception"/>
        /// is not <c>null</c>
        /// then <see cref="Message"/> will contain
        /// message provided by the exception value
        /// if a separate message wasn't set.
        /// </remarks>
        public string Message
        {
            get
            {
                // A non-empty message wins, then the exception's message, otherwise null. For
                // example, an instance built from an exception returns exception.Message.
                if (!string.IsNullOrEmpty(message))
                {
                    return message;
                }
                if (exception != null)
                {
                    return exception.Message;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the type of a debug event.
        /// </summary>
        /// <value>The type of a debug event.</value>
        public MessageType MessageType
        {
            get { return messageType; }
        }
    }
}
