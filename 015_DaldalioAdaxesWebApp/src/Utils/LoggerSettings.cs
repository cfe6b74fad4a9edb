/*
 * Supplies the logging layer, through ILoggerSettings, with the trace switch and trace file path
 * from AppSettings on each access, plus a fixed log source name.
 */
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Common.ApplicationSettings;

namespace Daldalio.Adaxes.Web.App.Utils;

[ServiceRegistration(typeof(ILoggerSettings))]
public class LoggerSettings : ILoggerSettings
{
    AppSettings appSettings;

    public LoggerSettings(AppSettings appSettings)
    {
        this.appSettings = appSettings;
    }
    public bool IsTraceEnabled => appSettings.Trace.Enabled;

    public string TraceFilePath => appSettings.Trace.FilePath;

    public string LogSourceName => "Adaxes Web UI";
}
