/*
 * A COM-visible abstract wrapper exposes a Web UI configuration through IAdmWebUIConfiguration
 * without keeping any settings of its own. Every property getter and setter, and the two
 * translation methods, pass this pipelined object to a matching static method on
 * AdmWebUIConfigurationHelper, so the helper decides how each value is read or written.
 * IsAllowedOn is the one member that skips the helper and asks the wrapped non-pipelined object
 * instead. The class is abstract, so a derived type must be created from an existing
 * AdmWebUIConfiguration.
 */
using System.Runtime.InteropServices;
using System.DirectoryServices.Protocols;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Management.WebUI
{
	[ComVisible(true)]
	public abstract class AdmWebUIConfigurationPipelined : AdmContainerPipelined, IAdmWebUIConfiguration
	{
		/// <summary>
		/// The wrapped configuration is passed up as an AdmContainer. Because of that cast, the
		/// argument must be an AdmWebUIConfiguration that is also an AdmContainer.
		/// </summary>
		protected AdmWebUIConfigurationPipelined(AdmWebUIConfiguration nonPipelinedObject) : base((AdmContainer)nonPipelinedObject) { }

		public bool Enabled
		{
			get { return AdmWebUIConfigurationHelper.GetEnabled(this); }
			set { AdmWebUIConfigurationHelper.SetEnabled(this, value); }
		}


		public IAdmWebUISignInAutoLogonSettings SignInAutoLogonSettings
		{
			get { return AdmWebUIConfigurationHelper.GetSignInAutoLogonSettings(this); }
			set { AdmWebUIConfigurationHelper.SetCommonSignInAutoLogonSettings(this, value); }
		}


		public IAdmWebUISignInBruteForceProtectionSettings SignInBruteForceProtectionSettings
		{
			get { return AdmWebUIConfigurationHelper.GetSignInBruteForceProtectionSettings(this); }
			set { AdmWebUIConfigurationHelper.SetSignInBruteForceProtectionSettings(this, value); }
		}


		public IAdmWebUISignInUsernameSettings SignInUsernameSettings
		{
			get { return AdmWebUIConfigurationHelper.GetSignInUsernameSettings(this); }
			set { AdmWebUIConfigurationHelper.SetSignInUsernameSettings(this, value); }
		}


		public IAdmWebUISignInPageCustomizationSettings SignInPageCustomizationSettings
		{
			get { return AdmWebUIConfigurationHelper.GetSignInPageCustomizationSettings(this); }
			set { AdmWebUIConfigurationHelper.SetSignInPageCustomizationSettings(this, value); }
		}


		public IAdmWebUIAccessControlSettings AccessControlForWebServers
		{
			// The true flag selects the web-server access control settings. The getter and setter
			// both pass it, so they read and write the same settings.
			get { return AdmWebUIConfigurationHelper.GetAccessControlSettings(this, true); }
			set { AdmWebUIConfigurationHelper.SetAccessControlSettings(this, true, value); }
		}


		public IAdmWebUIPageFooterSettings PageFooterSettings
		{
			get { return AdmWebUIConfigurationHelper.GetPageFooterSettings(this); }
			set { AdmWebUIConfigurationHelper.SetPageFooterSettings(this, value); }
		}


		public IAdmWebUIDesignLogoSettings DesignLogoSettings
		{
			get { return AdmWebUIConfigurationHelper.GetDesignLogoSettings(this); }
			set { AdmWebUIConfigurationHelper.SetDesignLogoSettings(this, value); }
		}


		public IAdmWebUIDesignFaviconSettings DesignFaviconSettings
		{
			get { return AdmWebUIConfigurationHelper.GetDesignFaviconSettings(this); }
			set { AdmWebUIConfigurationHelper.SetDesignFaviconSettings(this, value); }
		}


		public IAdmWebUIDesignColorsSettings DesignColorsSettings
		{
			get { return AdmWebUIConfigurationHelper.GetDesignColorsSettings(this); }
			set { AdmWebUIConfigurationHelper.SetDesignColorsSettings(this, value); }
		}


		public IAdmWebUIHelpSupportLinkSettings HelpSupportLinkSettings
		{
			get { return AdmWebUIConfigurationHelper.GetHelpSupportLinkSettings(this); }
			set { AdmWebUIConfigurationHelper.SetHelpSupportLinkSettings(this, value); }
		}


		public IAdmWebUIAdvancedParameters AdvancedParameters
		{
			get { return AdmWebUIConfigurationHelper.GetAdvancedParameters(this); }
			set { AdmWebUIConfigurationHelper.SetAdvancedParameters(this, value); }
		}


		public string InitialBuiltInConfigurationId
		{
			get { return AdmWebUIConfigurationHelper.GetInitialBuiltInConfigurationId(this); }
			set { AdmWebUIConfigurationHelper.SetInitialBuiltInConfigurationId(this, value); }
		}

		#region IAdmWebUIConfiguration Methods

		/// <summary>
		/// The helper builds the translation array from this object, so a caller receives whatever
		/// the helper returns.
		/// </summary>
		public IAdmWebUITranslation[] GetTranslations()
		{
			return AdmWebUIConfigurationHelper.GetTranslations(this);
		}

		/// <summary>
		/// The whole array goes to the helper in one call, which sets the translations as a single
		/// unit rather than one at a time.
		/// </summary>
		public void SetTranslations(IAdmWebUITranslation[] translationsArg)
		{
			AdmWebUIConfigurationHelper.SetTranslations(this, translationsArg);
		}

		public bool IsAllowedOn(IAdmObjectReference serverObjRefArg)
		{
			// This cast needs NonPipelinedObject to implement IAdmWebUIConfiguration. If it does
			// not, the call throws InvalidCastException.
			return ((IAdmWebUIConfiguration)this.NonPipelinedObject).IsAllowedOn(serverObjRefArg);
		}
		#endregion
	}
}
