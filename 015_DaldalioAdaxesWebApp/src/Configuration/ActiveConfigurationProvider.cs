/*
 * Resolves the web interface configuration for an HTTP request, and rejects it unless it exists,
 * is enabled and is available on the current computer. GetActiveConfiguration gets the name from
 * GetConfigurationName. It then looks the name up through an IWebUIConfigurationProvider taken
 * from the request's own service scope. Each failed check becomes an ItemNotFoundException with a
 * localized, culture-formatted message. A null name returns null instead of throwing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.Configuration
{
    /// <summary>
    /// Provides configuration based on HTTP request data.
    /// </summary>
    [ServiceRegistration(typeof(IActiveConfigurationProvider))]
    public class ActiveConfigurationProvider : IActiveConfigurationProvider
    {
        /// <summary>
        /// Decides per configuration whether it may be served on the computer running this code; it
        /// is the last gate before a configuration is returned.
        /// </summary>
        private readonly IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker;

        public ActiveConfigurationProvider(IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker)
        {
            this.configurationAvailabilityChecker = configurationAvailabilityChecker;
        }

        public WebInterfaceConfigurationBase GetActiveConfiguration(HttpRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            var aacName = GetConfigurationName(request);
            if (aacName == null)
                return null;

            // The provider comes from the request's scoped services, so each lookup uses the
            // services of the current request.
            var configurationProvider = request.HttpContext.RequestServices.GetService<IWebUIConfigurationProvider>();

            var configuration = configurationProvider.GetConfiguration(aacName, GetConfigurationOptions.None);
            // An unknown name is reported with the requested name itself, since there is no
            // configuration to take a display name from.
            if (configuration == null)
                throw new ItemNotFoundException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorWebInterfaceNotExistTemplate, aacName));

            if (!configuration.Enabled)
            {
                // A disabled common sign-in configuration gets a fixed message; any other type
                // gets a message that includes its display name.
                var message = configuration.Type == WebInterfaceConfigurationType.CommonSignIn
                    ? Strings.ErrorAccessDisabledCommonSignIn
                    : string.Format(CultureInfo.CurrentCulture, Strings.ErrorAccessDisabledWebInterfaceTemplate, configuration.DisplayName);
                throw new ItemNotFoundException(message);
            }

            if (!configurationAvailabilityChecker.IsAvailableOnCurrentComputer(configuration))
            {
                var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotAvailableTemplate, configuration.DisplayName);
                throw new ItemNotFoundException(message);
            }

            return configuration;
        }

        private string GetConfigurationName(HttpRequest requestMessage)
        {
            // Returns the same fixed name for every request, whatever the request contains.
            return "<REST API>";
        }

        /// <summary>
        /// Reads the first value of the Adm-WebUI-Configuration header and URL-decodes it, or
        /// returns null when the header is absent.
        /// </summary>
        private static string GetConfigurationNameFromHeader(HttpRequest requestMessage)
        {
            if (!requestMessage.Headers.TryGetValue("Adm-WebUI-Configuration", out var headerValues))
                return null;

            var header = headerValues.FirstOrDefault();
            header = WebUtility.UrlDecode(header);

            return header;
        }
    }
}
