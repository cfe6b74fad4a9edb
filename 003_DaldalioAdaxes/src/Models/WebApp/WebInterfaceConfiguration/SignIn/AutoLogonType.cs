namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn
{
	/// <summary>
	/// Disabled is 0 and therefore the default.
	/// </summary>
	public enum AutoLogonType // WI_AUTOLOGONTYPE_ENUM
	{
		Disabled = 0,
		Windows,
		Saml,
		/// <summary>Sign-in through another web interface configuration (the configurator keeps its name).</summary>
		ExternalConfigurationSignIn
	}
}
