using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// The interface represents a converter of the sign-in brute force protection settings.
    /// </summary>
    public interface ISignInBruteForceProtectionSettingsConverter : IConfigurationConverter
    {
        /// <summary>
        /// Creates the <see cref="SignInBruteForceProtectionSettings"/> instance which contains the data extracted from the
        /// specified object.
        /// </summary>
        /// <param name="admSettings">The object which contains the extracted data.</param>
        SignInBruteForceProtectionSettings ConvertFromAdmConfiguration(
            IAdmWebUISignInBruteForceProtectionSettings admSettings);
    }
}
