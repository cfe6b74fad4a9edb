using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{

    /// <summary>
    /// The interface represents a converter of the browsing filter options settings.
    /// </summary>
    public interface IBrowsingFilterOptionsSettingsConverter : IConfigurationConverter
    {
        /// <summary>
        /// Creates the <see cref="BrowsingFilterOptionsSettings"/> instance which contains the data extracted 
        /// from the specified object.
        /// </summary>
        /// <param name="admSettings">The object which contains the extracted data.</param>
        BrowsingFilterOptionsSettings ConvertFromAdmConfiguration(IAdmWebUIBrowsingFilterOptionsSettings admSettings);

    }
}
