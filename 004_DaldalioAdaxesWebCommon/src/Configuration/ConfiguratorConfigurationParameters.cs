/*
 * Parameters for the web interface configurator itself, most of them fixed in code rather than
 * read from stored settings. The configuration type is always Configurator and the name is a
 * constant that cannot be reassigned. The constructor sets colors, brute-force protection and
 * sign-in page and username settings from literals. The only input it takes from
 * WebUIConfiguratorSettings is whether auto-logon is on. NestedConfiguration can hold a separate
 * snapshot that callers set and read.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	public class ConfiguratorConfigurationParameters : WebUIConfigurationParameters
	{
		private WebUIConfigurationSnapshot nestedConfiguration;

		public override WebUIConfigurationType ConfigurationType => WebUIConfigurationType.Configurator;

		/// <summary>
		/// The getter returns a constant, and the setter throws InvalidOperationException, so any
		/// assignment to Name fails at run time.
		/// </summary>
		public override string Name
		{
			get
			{
				return "<Web Interface Configurator>";
			}
			set
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// A plain get/set holder that starts as null. This class never sets it.
		/// </summary>
		public WebUIConfigurationSnapshot NestedConfiguration
		{
			get
			{
				return nestedConfiguration;
			}
			set
			{
				nestedConfiguration = value;
			}
		}

		public ConfiguratorConfigurationParameters(WebUIConfiguratorSettings configuratorSettings)
		{
			if (configuratorSettings == null)
			{
				throw new ArgumentNullException("configuratorSettings");
			}

			// These color values are literals and are not taken from configuratorSettings.
			base.DesignColorsSettings = new DesignColorsSettings(166097, 2840474, 2201331, 16448250, 14540253, 13230327, 6464228, 11549759);
			base.SignInBruteForceProtectionSettings = GetSignInBruteForceProtectionSettings();
			// IsAutologonEnabled chooses IWA auto-logon; otherwise auto-logon is off.
			ADM_WEBUI_AUTOLOGONTYPE_ENUM logonType = (configuratorSettings.IsAutologonEnabled ? ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WUI_ALT_IWA : ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WUI_ALT_NONE);
			SignInAutoLogonSettings signInAutoLogonSettings = new SignInAutoLogonSettings(logonType);
			SignInPageCustomizationSettings signInPageCustomizationSettings = new SignInPageCustomizationSettings(false, null, false, null, false, true);
			SignInUsernameSettings signInUsernameSettings = new SignInUsernameSettings(false, null, Array.Empty<string>(), false, null, true);
			base.SignInAutoLogonSettings = signInAutoLogonSettings;
			base.SignInPageCustomizationSettings = signInPageCustomizationSettings;
			base.SignInUsernameSettings = signInUsernameSettings;
		}
		/// <summary>
		/// Builds a new settings object on each call, using default captcha settings plus fixed
		/// literal arguments.
		/// </summary>
		private static SignInBruteForceProtectionSettings GetSignInBruteForceProtectionSettings()
		{
			CaptchaSettings captchaSettings = CaptchaSettings.CreateDefault();
			return new SignInBruteForceProtectionSettings(true, true, 10, false, 0, false, 0, null, null, false, 10000, captchaSettings);
		}
	}
}
