using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Provides methods and properties to manage REST API client applications.
    /// </summary>
    public interface IAdmRestApiClientApplication : IAdmTop
    {
        /// <summary>
        /// Gets or sets the settings of sign-in brute force protection.
        /// </summary>
        IAdmWebUISignInBruteForceProtectionSettings SignInBruteForceProtectionSettings { get; set; }

        /// <summary>
        /// Gets or sets the settings of access control for users.
        /// </summary>
        IAdmWebUIAccessControlSettings AccessControlForUsers { get; set; }

        /// <summary>
        /// Gets or sets the settings of user interface components available for users.
        /// </summary>
        IAdmWebUIComponentsSettings ComponentsSettings { get; set; }

        /// <summary>
        /// Gets or sets the user interface settings of directory browsing and filtering options.
        /// </summary>
        IAdmWebUIBrowsingFilterOptionsSettings FilterOptionsSettings { get; set; }

        /// <summary>
        /// Gets or sets the settings of Management Operations.
        /// </summary>
        IAdmWebUIManagementOperationsSettings OperationsSettings { get; set; }

        /// <summary>
        /// Gets or sets the settings of Advanced Parameters.
        /// </summary>
        IAdmWebUIAdvancedParameters AdvancedParameters { get; set; }
    }
}
