using System;
using System.Diagnostics;
using System.Globalization;
using System.Security.Permissions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// Defines the class intended for using with Logger.LoggerEvent in order to write to event log.
    /// </summary>
    /// <example title="Writing log to event log">
    /// <code language="cs">
    /// EventLogListener listener = new EventLogListener("Adaxes Service");
    /// listener.Subscribe();
    /// </code>
    /// </example>
    public sealed class EventLogListener : IDisposable
    {
        #region Constants

        /// <summary>
        /// Event log name to which Adaxes writes event log records.
        /// </summary>
        public const string EventLogName = "Adaxes";

        /// <summary>
        /// Event log source for Adaxes service
        /// </summary>
        public const string ServiceSource = "Adaxes Service";

        /// <summary>
        /// Event log source for Adaxes Web UI
        /// </summary>
        public const string WebUISource = "Adaxes Web UI";

        /// <summary>
        /// Event log source for Adaxes REST API
        /// </summary>
        public const string RestApiSource = "REST API";

        /// <summary>
        /// Event log source for Adaxes SPML Web service
        /// </summary>
        public const string SpmlWebServiceSource = "Adaxes SPML Web Service";

        /// <summary>
        /// Kept below the Windows entry limit noted here, leaving room for the " ..." suffix and
        /// any insertion overhead.
        /// </summary>
        private const int LogEntryTextMaxLength = 31000; //Max log entry message in Windows = 32 766
        private const string applicationSource = "Application Error";

        #endregion

        #region Private members

        private EventLog eventLog;
        private bool disposed = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the EventLogListener class with specified log name and event source value.
        /// </summary>
        /// <param name="eventLogSource">Application name written to event log. The maximum length is 255 characters.</param>
        public EventLogListener(string eventLogSource)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(eventLogSource, "eventLogSource");
            // "." targets the local machine. The source must already be registered under this log
            // for WriteEntry to succeed.
            eventLog = new EventLog(EventLogName, ".", eventLogSource);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the event log currently in use.
        /// </summary>
        public EventLog EventLog
        {
            get
            {
                ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());
                return eventLog;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// To subscribe to log messages sent by Logger class and thereafter write them to event log.
        /// </summary>
        public void Subscribe()
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());
            // Each call adds another handler, so subscribing twice writes every message twice;
            // each Unsubscribe removes one.
            Logger.LoggerEvent += LoggerEventHandler;
        }

        /// <summary>
        /// To unsubscribe from log messages sent by Logger class.
        /// </summary>
        public void Unsubscribe()
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());
            Logger.LoggerEvent -= LoggerEventHandler;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// When an exception is present its full ToString, with stack trace, replaces the plain
        /// message.
        /// </summary>
        private void LoggerEventHandler(object sender, LoggerEventArgs args)
        {
            string msg;
            if (args.Exception != null)
            {
                msg = args.Exception.ToString();
            }
            else
            {
                msg = args.Message;
            }

            EventLogEntryType type;
            switch (args.Type)
            {
                case MessageType.Error:
                    type = EventLogEntryType.Error;
                    break;
                case MessageType.Warning:
                    type = EventLogEntryType.Warning;
                    break;
                case MessageType.Information:
                    type = EventLogEntryType.Information;
                    break;
                case MessageType.DebugFail:
                    type = EventLogEntryType.Error;
                    msg = "[DEBUG_FAIL] " + msg;
                    break;
                // Any other message type is dropped without writing.
                default:
                    return;
            }

            // Empty text, for example an args object with neither message nor exception, produces
            // no entry.
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            if (msg.Length > LogEntryTextMaxLength)
            {
                msg = string.Concat(msg.Substring(0, LogEntryTextMaxLength), " ...");
            }

            int eventId = args.Id;
            try
            {
                this.eventLog.WriteEntry(msg, type, eventId);
            }
            catch (Exception exc)
            {
                //last try to write error to event log
                try
                {
                    //because event source can be not registered, but the event should be written because this is an error event, we use "Application Error" source 
                    using (var appErrorEventLog = new EventLog())
                    {
                        // Falls back to the built-in "Application Error" source so the failure is
                        // still recorded when this source is unregistered or unavailable.
                        appErrorEventLog.Source = applicationSource;
                        string message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorWriteEventLogMessageTemplate, eventLog.LogDisplayName, exc.Message, msg);
                        message = FormattedMessageUtils.EnsureAccuracy(message);
                        appErrorEventLog.WriteEntry(message, EventLogEntryType.Error);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Only the managed EventLog is released; the flag makes repeat calls no-ops.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    eventLog.Dispose();
                    eventLog = null;
                }
                disposed = true;
            }
        }

        #endregion
    }
}
