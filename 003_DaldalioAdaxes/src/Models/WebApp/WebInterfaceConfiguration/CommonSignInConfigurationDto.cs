using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration
{
    /// <summary>
    /// Set of common settings of user (Web Interface) sign-in.
    /// </summary>
    public class CommonSignInConfigurationDto : WebInterfaceConfigurationDtoBase
    {
		/// <summary>
		/// <inheritdoc cref="IStronglyTypedWebInterfaceConfiguration.Type"/>
		/// </summary>
		public override WebInterfaceConfigurationType Type => WebInterfaceConfigurationType.CommonSignIn;

		/// <summary>
		/// Gets or sets a list of available Web Interface applications.
		/// </summary>
		public WebInterfaceSelectionSettingsDto WebInterfaceSelection { get; set; }

        /// <summary>
        /// Gets or sets the service arguments for sign-in password self-service.
        /// </summary>
        public PasswordSelfServiceSettingsDto SignInPasswordSelfService { get; set; }
	}
}
