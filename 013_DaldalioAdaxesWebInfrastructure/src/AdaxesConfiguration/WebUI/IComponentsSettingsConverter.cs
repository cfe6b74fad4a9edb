using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// The interface represents a converter of the components settings.
    /// </summary>
    public interface IComponentsSettingsConverter : IConfigurationConverter
    {
        /// <summary>
        /// Creates the <see cref="ComponentsSettings"/> instance which contains the data extracted from the
        /// specified object.
        /// </summary>
        /// <param name="admSettings">The object which contains the extracted data.</param>
        ComponentsSettings ConvertFromAdmConfiguration(IAdmWebUIComponentsSettings admSettings);
    }
}
