using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// The interface represents a converter of the REST API client application configuration.
    /// </summary>
    public interface IRestApiConfigurationConverter
    {
        /// <summary>
        /// Converts the configuration of the specified REST API client application to the web type configuration.
        /// </summary>
        /// <param name="source">The instance which contains data.</param>
        /// <param name="target">The instance to which data should be written.</param>
        void ConvertFromAdmConfiguration(IAdmRestApiClientApplication source, WebUITypeConfigurationParameters target);
    }
}
