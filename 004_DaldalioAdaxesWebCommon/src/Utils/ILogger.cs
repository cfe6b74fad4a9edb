/*
 * A four-level logger whose methods take a composite-format message with params arguments,
 * matching the LogStrings templates; IsTraceEnabled lets callers check before tracing.
 */
namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface ILogger
    {
        bool IsTraceEnabled { get; }

        void Error(string message, params object[] parameters);

        void Info(string message, params object[] parameters);

        void Trace(string message, params object[] parameters);

        void Warning(string message, params object[] parameters);
    }
}
