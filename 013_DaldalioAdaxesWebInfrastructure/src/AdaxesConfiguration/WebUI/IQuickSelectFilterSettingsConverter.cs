using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// The interface represents a converter of the quick select filter settings.
    /// </summary>
    public interface IQuickSelectFilterSettingsConverter : IConfigurationConverter
    {
        /// <summary>
        /// Creates the <see cref="QuickSelectFilterSettings"/> instance which contains the data extracted from
        /// the specified object.
        /// </summary>
        /// <param name="configuration">The object which contains the extracted data.</param>
        QuickSelectFilterSettings ConvertFromAdmConfiguration(
            IAdmWebUITypeConfiguration configuration);
    }
}
