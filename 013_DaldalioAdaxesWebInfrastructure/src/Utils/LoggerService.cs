/*
 * Sends the application's log output through NLog. The constructor builds one configuration: Info
 * and above always go to the local Windows event log "Adaxes". When the settings enable trace,
 * Trace and above also go to a file. Error, Info and Warning take a numeric message id, look up
 * its text in WebLogMessageIds, format it with the parameters, and attach the id as the "EventId"
 * property that the event log target reads. Trace takes raw message text. BeginNestedScope pushes
 * scopes that only the file layout renders.
 */
using System.Globalization;
using NLog;
using NLog.Config;
using NLog.Targets;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils
{
	public class LoggerService : ILogger
	{
		private readonly NLog.Logger logger;
		/// <summary>
		/// A fixed en-US culture makes numbers and dates in formatted parameters look the same
		/// whatever culture the server or request uses.
		/// </summary>
		private readonly CultureInfo logCulture = CultureInfo.CreateSpecificCulture("en-US");
		public LoggerService(ILoggerSettings loggerSettings)
		{
			if (loggerSettings == null)
			{
				throw new ArgumentNullException(nameof(loggerSettings));
			}
			LoggingConfiguration config = new NLog.Config.LoggingConfiguration();
			// "." means the local machine. EventId is read from the per-event "EventId" property,
			// which only Error, Info and Warning set, so Trace events carry none.
			EventLogTarget eventLogTarget = new NLog.Targets.EventLogTarget()
			{
				Source = loggerSettings.LogSourceName,
				Log = "Adaxes",
				MachineName = ".",
				Layout = "${message}",
				EventId = "${event-properties:EventId}",
			};
			config.AddTarget("EventLogTarget", eventLogTarget);
			// "*" matches every logger name, and the Info minimum keeps Trace and Debug out of the
			// event log.
			LoggingRule eventLogRule = new LoggingRule("*", NLog.LogLevel.Info, eventLogTarget);
			config.LoggingRules.Add(eventLogRule);

			FileTarget fileTarget;
			if (loggerSettings.IsTraceEnabled)
			{
				fileTarget = new NLog.Targets.FileTarget()
				{
					FileName = loggerSettings.TraceFilePath,
					Layout = @"${date:format=yyyy-MM-dd HH\:mm\:ss.fff}|${level}|${scopeindent}${message} ${scopenested}"
				};
				config.AddTarget("FileTarget", fileTarget);
				LoggingRule fileRule = new LoggingRule("*", NLog.LogLevel.Trace, fileTarget);
				config.LoggingRules.Add(fileRule);
			}

			// This must come after all targets and rules are added. Assigning it replaces NLog's
			// configuration for the whole process, so a LoggerService built later overrides this
			// one.
			LogManager.Configuration = config;
			logger = LogManager.GetLogger("Adm.WebUILogger");
		}

		/// <summary>
		/// This follows NLog's effective configuration, so it is true only if the trace file rule
		/// was added in the constructor.
		/// </summary>
		public bool IsTraceEnabled => logger.IsTraceEnabled;

		public void Error(int messageId, params object[] parameters) =>
			logger.WithProperty("EventId", messageId)
			      .Error(logCulture, WebLogMessageIds.GetMessage(messageId), parameters);

		public void Info(int messageId, params object[] parameters) =>
			logger.WithProperty("EventId", messageId)
			      .Info(logCulture, WebLogMessageIds.GetMessage(messageId), parameters);

		public void Trace(string message, params object[] parameters)
			=> logger.Trace(logCulture, message, parameters);

		public void Warning(int messageId, params object[] parameters) =>
			logger.WithProperty("EventId", messageId)
			      .Warn(logCulture, WebLogMessageIds.GetMessage(messageId), parameters);

		/// <summary>
		/// Disposing the returned object pops the scope, which ${scopeindent} and ${scopenested}
		/// render in the trace file.
		/// </summary>
		public IDisposable BeginNestedScope<T>(T state) => logger.PushScopeNested(state);
	}
}
