/*
 * Mutable set of parameters for the common sign-in page configuration. It adds password
 * self-service settings and sign-in target selection settings to the base
 * WebUIConfigurationParameters.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.WebUISelection;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public class CommonSignInConfigurationParameters : WebUIConfigurationParameters
	{

		/// <summary>
		/// Both settings start null and may stay so. CommonSignInConfigurationSnapshot puts
		/// disabled defaults in place of nulls when it is built from these parameters.
		/// </summary>
		private PasswordSelfServiceSettings passwordSelfServiceSettings;

		private SignInTargetWebUISelectionSettings signInTargetWebUISelectionSettings;

		public override WebUIConfigurationType ConfigurationType
		{
			get
			{
				return WebUIConfigurationType.CommonSignInPage;
			}
		}

		public SignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings
		{
			get
			{
				return signInTargetWebUISelectionSettings;
			}
			set
			{
				signInTargetWebUISelectionSettings = value;
			}
		}

		public PasswordSelfServiceSettings PasswordSelfServiceSettings
		{
			get
			{
				return passwordSelfServiceSettings;
			}
			set
			{
				passwordSelfServiceSettings = value;
			}
		}

		public CommonSignInConfigurationParameters()
		{
		}
	}
}
