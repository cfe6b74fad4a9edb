/*
 * Configuration for the common sign-in page, built on WebInterfaceConfigurationBase from a
 * CommonSignInConfigurationDto. When the DTO leaves password self-service or web-interface
 * selection unset, the constructor supplies disabled defaults, so both properties are never null.
 * IsResourceItemUsedByConfiguration decides by key prefix which localization resources belong to
 * this configuration.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface
{
	public class CommonSignInConfiguration : WebInterfaceConfigurationBase
	{
		public CommonSignInConfiguration(Models.WebApp.WebInterfaceConfiguration.CommonSignInConfigurationDto dto, TranslationCollection embeddedTranslations, string initialBuiltInId) : base(dto, embeddedTranslations, initialBuiltInId)
		{
			// This check runs only after the base constructor has already been given dto.
			if (dto == null)
			{
				throw new ArgumentNullException(nameof(dto));
			}

			if (dto.SignInPasswordSelfService != null)
			{
				SignInPasswordSelfService = dto.SignInPasswordSelfService;
			}
			else
			{
				// Defaults turn off password generation and spell-out and give an empty custom
				// message rather than null.
				var passwordSelfServiceComponentDefaults = new PasswordSelfServiceComponentSettingsDto
				{
					GenerateEnabled = false,
					SpelloutEnabled = false,
					CustomMessage = new ConfigurableTextDto()
				};

				// With no settings supplied, the forgot-password link is disabled.
				SignInPasswordSelfService = new PasswordSelfServiceSettingsDto
				{
					ForgotPasswordEnabled = false,
					Settings = passwordSelfServiceComponentDefaults
				};
			}

			if (dto.WebInterfaceSelection != null)
			{
				WebInterfaceSelection = dto.WebInterfaceSelection;
			}
			else
			{
				// With no selection supplied, no redirection to a web interface happens, and both
				// selection modes are left null.
				WebInterfaceSelection = new WebInterfaceSelectionSettingsDto
				{
					Type = WebInterfaceRedirectionType.None,
					AutoSelection = null,
					ManualSelection = null
				};
			}
		}

		public PasswordSelfServiceSettingsDto SignInPasswordSelfService { get; }
		public WebInterfaceSelectionSettingsDto WebInterfaceSelection { get; }

		public override Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType Type => Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.CommonSignIn;
		public override string DisplayName => Web.Core.Resources.Strings.CommonSignIn;

		/// <summary>
		/// The match is ordinal and therefore case-sensitive. For example, "SignIn.Title" and
		/// "Pss.Reset" belong to this configuration, while "signin.Title" and "Reports.List" do
		/// not.
		/// </summary>
		protected override bool IsResourceItemUsedByConfiguration(string resourceKey)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(resourceKey, nameof(resourceKey));
			
			return resourceKey.StartsWith("Common.", StringComparison.Ordinal)
				   || resourceKey.StartsWith("SignIn.", StringComparison.Ordinal)
				   || resourceKey.StartsWith("Support.", StringComparison.Ordinal)
				   || resourceKey.StartsWith("Pss.", StringComparison.Ordinal)
				   || resourceKey.StartsWith("Configuration.", StringComparison.Ordinal)
				   || resourceKey.StartsWith("OperationNames.", StringComparison.Ordinal)
				   || resourceKey.StartsWith("Directory.", StringComparison.Ordinal)
				   || resourceKey.StartsWith("ApprovalRequests.", StringComparison.Ordinal);
		}
	}
}
