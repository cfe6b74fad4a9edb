// A stand-in for NLog.Targets.EventLogTarget of NLog's NLog.WindowsEventLog package, written for this
// project because no registry here serves that package. It writes each log event to the Windows event
// log named by Log on MachineName under Source, with the entry type taken from the level and the event
// id rendered by EventId. Where the event log does not exist (any system but Windows), EventLog throws
// and NLog reports the failed write through its internal logger, as with the real target.
using System;
using System.Diagnostics;
using System.Globalization;
using NLog.Layouts;

namespace NLog.Targets
{
    [Target("EventLog")]
    public class EventLogTarget : TargetWithLayout
    {
        /// <summary>The event log holds at most this many characters in one entry.</summary>
        private const int MaxMessageLength = 16384;

        public EventLogTarget()
        {
            MachineName = ".";
            Log = "Application";
        }

        /// <summary>Name of the machine whose event log is written ("." for this one).</summary>
        public string MachineName { get; set; }

        /// <summary>The event source the entries are written under.</summary>
        public Layout Source { get; set; }

        /// <summary>Name of the event log to write to.</summary>
        public string Log { get; set; }

        /// <summary>Renders the numeric event id; an empty or non-numeric result writes id 0.</summary>
        public Layout EventId { get; set; }

        protected override void Write(LogEventInfo logEvent)
        {
            string message = RenderLogEvent(Layout, logEvent);
            if (message.Length > MaxMessageLength)
            {
                message = message.Substring(0, MaxMessageLength);
            }

            string source = RenderLogEvent(Source, logEvent);
            int.TryParse(RenderLogEvent(EventId, logEvent), NumberStyles.Integer, CultureInfo.InvariantCulture, out int eventId);

            using (var eventLog = new EventLog(Log, MachineName, source))
            {
                eventLog.WriteEntry(message, GetEntryType(logEvent.Level), eventId);
            }
        }

        private static EventLogEntryType GetEntryType(LogLevel level)
        {
            if (level >= LogLevel.Error)
            {
                return EventLogEntryType.Error;
            }

            return level >= LogLevel.Warn ? EventLogEntryType.Warning : EventLogEntryType.Information;
        }
    }
}
