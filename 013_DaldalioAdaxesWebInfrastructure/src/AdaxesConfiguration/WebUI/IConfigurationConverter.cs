using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// The interface represents a converter of a specific part of the Web interface configuration.
    /// </summary>
    public interface IConfigurationConverter
    {
        /// <summary>
        /// Extracts the specific part of data from the specified instance and writes it to the another instance.
        /// </summary>
        /// <param name="source">The instance which contains data.</param>
        /// <param name="target">The instance to which data should be written.</param>
        void ConvertFromAdmConfiguration(IAdmWebUIConfiguration source, WebUIConfigurationParameters target);

        /// <summary>
        /// Writes the specific part of data from the specified instance to the another instance.
        /// </summary>
        /// <param name="source">The instance which contains data.</param>
        /// <param name="target">The instance to which data should be written.</param>
        void ConvertToAdmConfiguration(WebUIConfigurationParameters source, IAdmWebUIConfiguration target);
    }
}
