using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// The interface represents a converter of the access control settings.
    /// </summary>
    public interface IAccessControlSettingsConverter : IConfigurationConverter
    {
        /// <summary>
        /// Creates the <see cref="Core.AdaxesConfiguration.WebUI.AccessControlSettings"/> instance which contains the data
        /// extracted from the specified object.
        /// </summary>
        /// <param name="admSettings">The object which contains the extracted data.</param>
        AccessControlSettings ConvertFromAdmConfiguration(IAdmWebUIAccessControlSettings admSettings);

        /// <summary>
        /// Writes the data from the specified object to the specified instance.
        /// </summary>
        /// <param name="admSettings">The object to which data should be written.</param>
        /// <param name="settings">The object which contains data.</param>
        void WriteToAdmConfiguration(IAdmWebUIAccessControlSettings admSettings, AccessControlSettings settings);
    }
}
