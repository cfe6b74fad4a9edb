/*
 * Trace settings: whether it is on, the trace file path and the log source name.
 */
namespace Daldalio.Adaxes.Web.Core.Utils.Logging
{
	public interface ILoggerSettings
	{
		bool IsTraceEnabled { get; }
		string TraceFilePath { get; }
		string LogSourceName { get; }
	}
}
