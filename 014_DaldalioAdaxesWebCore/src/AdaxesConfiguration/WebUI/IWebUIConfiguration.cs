/*
 * Contract shared by Web interface configurations: a directory object that can also produce a
 * snapshot. It exposes a name, a type, an Enabled switch, and groups of settings for web server
 * access control, advanced parameters, design, help links, sign-in and translations.
 * WebUIConfigurationType names the three kinds of configuration.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public interface IWebUIConfiguration : IDirectoryObject, IConfigurationSnapshotReader
	{
		#region Properties

		string ConfigurationName { get; }

		/// <summary>
		/// The only settable member of this contract; every other property is read-only.
		/// </summary>
		bool Enabled { get; set; }

		WebUIConfigurationType ConfigurationType { get; }

		AccessControlSettings AccessControlForWebServers { get; }

		AdvancedParameter[] AdvancedParameters { get; }
		DesignColorsSettings DesignColorsSettings { get; }
		DesignFaviconSettings DesignFaviconSettings { get; }
		DesignLogoSettings DesignLogoSettings { get; }
		HelpSupportLinkSettings HelpSupportLinkSettings { get; }
		SignInUsernameSettings SignInUsernameSettings { get; }
		SignInAutoLogonSettings SignInAutoLogonSettings { get; }
		SignInBruteForceProtectionSettings SignInBruteForceProtectionSettings { get; }
		SignInPageCustomizationSettings SignInPageCustomizationSettings { get; }

		TranslationCollection Translations { get; }

		#endregion Properties

		#region Methods

		TranslationCollection BuildTranslations();

		#endregion Methods
	}

	public enum WebUIConfigurationType
	{
		CommonSignInPage,
		WebUIType,
		Configurator,
	}
}
