/*
 * Builds a read-only snapshot of the common sign-in page configuration from a
 * CommonSignInConfigurationParameters object. The base constructor receives the parameters,
 * translations and built-in configuration id first. This constructor then copies the password
 * self-service settings and the sign-in target selection settings. Where either is null, it puts a
 * disabled or empty default in its place, so neither property of the snapshot is null.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.WebUISelection;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public class CommonSignInConfigurationSnapshot : WebUIConfigurationSnapshot
	{
		private PasswordSelfServiceSettings passwordSelfServiceSettings;

		private SignInTargetWebUISelectionSettings signInTargetWebUISelectionSettings;

		public override WebUIConfigurationType ConfigurationType
		{
			get
			{
				return WebUIConfigurationType.CommonSignInPage;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Strings.CommonSignIn;
			}
		}

		public PasswordSelfServiceSettings PasswordSelfServiceSettings
		{
			get
			{
				return passwordSelfServiceSettings;
			}
		}

		public SignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings
		{
			get
			{
				return signInTargetWebUISelectionSettings;
			}
		}

		public CommonSignInConfigurationSnapshot(CommonSignInConfigurationParameters parameters, TranslationCollection translations, string initialBuiltInConfigurationId)
			: base(parameters, translations, initialBuiltInConfigurationId)
		{
			// The base constructor has already run with these parameters before this check, so a
			// null argument reaches the base first.
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			if (parameters.PasswordSelfServiceSettings != null)
			{
				passwordSelfServiceSettings = parameters.PasswordSelfServiceSettings;
			}
			else
			{
				// The fallback has self-service off and all three component flags false, with a
				// CustomMessage built from false and null for the protected-account content.
				CustomMessage contentForProtectedAccount = new CustomMessage(false, null);
				PasswordSelfServiceComponentSettings passwordSelfServiceComponentSettings = new PasswordSelfServiceComponentSettings(false, false, false, contentForProtectedAccount);
				passwordSelfServiceSettings = new PasswordSelfServiceSettings(false, passwordSelfServiceComponentSettings);
			}
			if (parameters.SignInTargetWebUISelectionSettings != null)
			{
				signInTargetWebUISelectionSettings = parameters.SignInTargetWebUISelectionSettings;
				return;
			}
			// With no selection given, the selection type is None and both other arguments are
			// null.
			signInTargetWebUISelectionSettings = new SignInTargetWebUISelectionSettings(ADM_WEBUI_SELECTIONTYPE_ENUM.adm_wuiSelectionNone, null, null);
		}
	}
}
