/*
 * Supplies logging options. The trace switch and file path come from the Trace part of the
 * injected AppSettings, and the log source name is a fixed string.
 */
using Daldalio.Adaxes.Web.Common.ApplicationSettings;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Configurator.Utils
{
  [ServiceRegistration(typeof(ILoggerSettings))]
  public class LoggerSettings : ILoggerSettings
  {
    private AppSettings appSettings;

    public LoggerSettings(AppSettings appSettings)
    {
      this.appSettings = appSettings;
    }

    public bool IsTraceEnabled => appSettings.Trace.Enabled;
    public string TraceFilePath => appSettings.Trace.FilePath;
    public string LogSourceName => "Adaxes Web UI";
  }
}
