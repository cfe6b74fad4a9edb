/*
 * Wraps an NLog logger whose configuration is built here from the web interface settings. Info and
 * above always go to a Windows event log target. When trace is enabled in the settings, every
 * level from Trace up also goes to the configured file. Assigning LogManager.Configuration
 * replaces NLog's process-wide configuration, so each new instance resets logging for every NLog
 * logger.
 */
using System;
using System.Globalization;

using NLog;
using NLog.Config;
using NLog.Targets;

using Daldalio.Adaxes.Web.Common.Configuration;
using IFLogger = Daldalio.Adaxes.Web.Common.Utils.ILogger;
using NLLogger = NLog.Logger;
using NLManager = NLog.LogManager;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public class LoggerService : IFLogger
    {
        private NLLogger logger;

        /// <summary>
        /// Messages are formatted with en-US rules so that numbers and dates in the log do not
        /// change with the thread culture.
        /// </summary>
        private readonly CultureInfo logCulture = CultureInfo.CreateSpecificCulture("en-US");

        public LoggerService(WebInterfaceSection configSection)
        {
            if (configSection == null)
            {
                throw new ArgumentNullException("configSection");
            }

            var config = new LoggingConfiguration();

            // The event log target and rule: informational messages and above
            // go to the event log.
            EventLogTarget eventTarget = new EventLogTarget();
            eventTarget.Source = "Adaxes Web UI";
            eventTarget.Log = "Adaxes";
            // "." means the local machine.
            eventTarget.MachineName = ".";
            eventTarget.Layout = "${message}";
            config.AddTarget("EventLogTarget", eventTarget);

            LoggingRule eventLogRule = new LoggingRule("*", LogLevel.Info, eventTarget);
            config.LoggingRules.Add(eventLogRule);

            // The file target and rule: we want to write everything
            // to a file, if the trace is enabled, to help with troubleshooting.
            if (configSection.Trace.Enabled)
            {
                FileTarget fileTarget = new FileTarget();
                fileTarget.FileName = configSection.Trace.FilePath;
                // Each file line holds a millisecond timestamp, the level and the message,
                // separated by pipes.
                fileTarget.Layout = @"${date:format=yyyy-MM-dd HH\:mm\:ss.fff}|${level}|${message}";
                config.AddTarget("FileTarget", fileTarget);

                LoggingRule fileRule = new LoggingRule("*", LogLevel.Trace, fileTarget);
                config.LoggingRules.Add(fileRule);
            }

            NLManager.Configuration = config;

            logger = NLManager.GetLogger("Adm.WebUILogger");
        }

        /// <summary>
        /// The file rule is the only rule that reaches Trace, so this is true only when trace is
        /// enabled in the settings.
        /// </summary>
        public bool IsTraceEnabled
        {
            get { return logger.IsTraceEnabled; }
        }

        public void Error(string message, params object[] parameters)
        {
            logger.Error(logCulture, message, parameters);
        }

        public void Info(string message, params object[] parameters)
        {
            logger.Info(logCulture, message, parameters);
        }

        public void Trace(string message, params object[] parameters)
        {
            logger.Trace(logCulture, message, parameters);
        }

        /// <summary>
        /// Maps to NLog's Warn level.
        /// </summary>
        public void Warning(string message, params object[] parameters)
        {
            logger.Warn(logCulture, message, parameters);
        }
    }
}
