/*
 * Resolves the web interface configuration that applies to a given HTTP request.
 */
using Microsoft.AspNetCore.Http;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public interface IActiveConfigurationProvider
    {
        WebInterfaceConfigurationBase GetActiveConfiguration(HttpRequest request);
    }
}
