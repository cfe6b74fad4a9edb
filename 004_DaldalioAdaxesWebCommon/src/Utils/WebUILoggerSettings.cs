/*
 * Logger settings registered for ILoggerSettings, whose log source name depends on the configured
 * mode.
 */
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    [ServiceRegistration(typeof(ILoggerSettings))]
    public class WebUILoggerSettings : LoggerSettings
    {
        public WebUILoggerSettings(WebInterfaceSection configSection) : base(configSection)
        {
        }

        /// <summary>
        /// RestApi mode gives the REST API source name; every other mode gives the web UI one.
        /// </summary>
        public override string LogSourceName => ((WebInterfaceSection)ConfigSection).Mode == WebInterfaceApplicationMode.RestApi ? "REST API" : "Adaxes Web UI";
    }
}
