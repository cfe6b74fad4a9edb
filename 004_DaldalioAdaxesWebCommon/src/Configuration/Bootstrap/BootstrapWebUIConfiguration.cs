/*
 * Abstract base that captures the settings shared by every web interface configuration from a
 * WebUIConfigurationSnapshot and exposes them as read-only properties. All values are read once in
 * the constructor and stored in private fields, so later changes to the snapshot are not seen
 * through these getters. Derived classes must supply ExecutionLogSettings.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;

namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
	public abstract class BootstrapWebUIConfiguration
	{
		/// <summary>
		/// Abstract so each derived configuration decides where its execution log settings come
		/// from.
		/// </summary>
		public abstract ManagementExecutionLogSettings ExecutionLogSettings { get; }

		public string Name => name;

		public string DisplayName => displayName;

		public WebUIConfigurationType ConfigurationType => configurationType;

		public ADM_WEBUI_AUTOLOGONTYPE_ENUM AutoLogonType => autoLogonType;

		public bool IsLogoEnabled => isLogoEnabled;

		public bool IsDefaultLogo => isDefaultLogo;

		public bool RequestSigningEnabled => requestSigningEnabled;

		public DesignColorsSettings DesignColorsSettings => designColorsSettings;

		public HelpSupportLinkSettings HelpSupportLinkSettings => helpSupportLinkSettings;

		public PreauthPageSettings PreauthPageSettings => preauthPageSettings;

		public System.Collections.ObjectModel.ReadOnlyCollection<string> AllowedForRedirectionHosts => allowedForRedirectionHosts;

		public SignInTotpSettings TotpSettings => totpSettings;

		/// <summary>
		/// Throws ArgumentNullException for a null snapshot before any field is set.
		/// </summary>
		protected BootstrapWebUIConfiguration(WebUIConfigurationSnapshot configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			name = configuration.Name;
			displayName = configuration.DisplayName;
			configurationType = configuration.ConfigurationType;
			// Both the auto-logon type and the TOTP settings come from the same
			// SignInAutoLogonSettings object of the snapshot.
			autoLogonType = configuration.SignInAutoLogonSettings.LogonType;
			totpSettings = configuration.SignInAutoLogonSettings.TotpSettings;
			isLogoEnabled = configuration.DesignLogoSettings.LogoEnabled;
			// Derived from whether custom logo bytes exist, not from LogoEnabled. With LogoEnabled
			// true and LogoBytes null, IsLogoEnabled and IsDefaultLogo are both true.
			isDefaultLogo = configuration.DesignLogoSettings.LogoBytes == null;
			requestSigningEnabled = configuration.AdvancedParameters.RequestSigningEnabled;
			designColorsSettings = configuration.DesignColorsSettings;
			helpSupportLinkSettings = configuration.HelpSupportLinkSettings;
			// Combines three separate snapshot settings (page customization, username, brute-force
			// protection) into one object for the pre-authentication page.
			preauthPageSettings = new PreauthPageSettings(configuration.SignInPageCustomizationSettings, configuration.SignInUsernameSettings, configuration.SignInBruteForceProtectionSettings);
			allowedForRedirectionHosts = configuration.AdvancedParameters.AllowedForRedirectionHosts; 
		}

		private string name;
		private string displayName;
		private WebUIConfigurationType configurationType;
		private ADM_WEBUI_AUTOLOGONTYPE_ENUM autoLogonType;
		private bool isLogoEnabled;
		private bool isDefaultLogo;
		private bool requestSigningEnabled;
		private DesignColorsSettings designColorsSettings;
		private HelpSupportLinkSettings helpSupportLinkSettings;
		private PreauthPageSettings preauthPageSettings;
		private System.Collections.ObjectModel.ReadOnlyCollection<string> allowedForRedirectionHosts;
		private SignInTotpSettings totpSettings;
	}
}
