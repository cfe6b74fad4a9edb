using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// The interface represents a converter of the management forms views settings.
    /// </summary>
    public interface IManagementFormsViewsSettingsConverter : IConfigurationConverter
    {
        /// <summary>
        /// Creates the <see cref="ManagementFormsViewsSettings"/> instance which contains the data extracted from the
        /// specified object.
        /// </summary>
        /// <param name="admSettings">The object which contains the extracted data.</param>
        ManagementFormsViewsSettings ConvertFromAdmConfiguration(
            IAdmWebUIManagementFormsViewsSettings admSettings);
    }
}
