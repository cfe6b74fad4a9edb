/*
 * Maps WebUI components settings between adm configuration and WebUIComponentsSettings. These
 * cover favorites, basket, approvals, service notifications, the password self-service flags, the
 * enroll prompt frequency and the My menu toggles. Reads from the WebUI type configuration and
 * from the REST API client application both end in the public single-settings overload. That
 * overload also reads the password self-service link flags and custom message when the adm object
 * implements IAdmWebUIComponentsSettings2 and its ping call succeeds. Writes use read-modify-write
 * at three levels: components settings, their password self-service settings and the custom
 * message are each fetched, updated in place and assigned back.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

using WebUIComponentsSettings = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.ComponentsSettings;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
	/// <summary>
	/// Converts <see cref="ComponentsSettings"/> 
	/// </summary>
	[ServiceRegistration(typeof(IConfigurationConverter))]
	[ServiceRegistration(typeof(IRestApiConfigurationConverter))]
	[ServiceRegistration(typeof(IComponentsSettingsConverter))]
	public class ComponentsSettingsConverter : WebUITypeConfigurationConverter, IRestApiConfigurationConverter, IComponentsSettingsConverter
	{
		#region .ctor

		/// <summary>
		/// Creates new instance of the <see cref="ComponentsSettingsConverter"/> class.
		/// </summary>
		/// <param name="context">Instance of context for the converter.</param>
		public ComponentsSettingsConverter(ConfigurationConverterContext context)
			: base(context) { }

		#endregion

		#region IConfigurationConverter Members

		/// <summary>
		/// Converts adm rest api configuration to the <see cref="ComponentsSettings"/> instance.
		/// </summary>
		/// <param name="source">Adm rest api configuration.</param>
		/// <param name="target">Instance of the <see cref="WebUITypeConfigurationParameters"/> to convert to.</param>
		public void ConvertFromAdmConfiguration(IAdmRestApiClientApplication source, WebUITypeConfigurationParameters target)
		{
			ExceptionHelper.ThrowIfNull(source, nameof(source));
			ExceptionHelper.ThrowIfNull(target, nameof(target));
			// The REST source's components settings go straight into the public overload. Its null
			// check throws if the client application returns none.
			target.ComponentsSettings = ConvertFromAdmConfiguration(source.ComponentsSettings);
		}

		/// <summary>
		/// Converts adm configuration to the <see cref="ComponentsSettings"/> instance.
		/// </summary>
		/// <param name="source">Adm configuration.</param>
		/// <param name="target">Instance of the <see cref="WebUITypeConfigurationParameters"/> to convert to.</param>
		protected override void ConvertFromAdmConfiguration(IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target)
		{
			ExceptionHelper.ThrowIfNull(source, nameof(source));
			ExceptionHelper.ThrowIfNull(target, nameof(target));

			var admSettings = source.ComponentsSettings;
			target.ComponentsSettings = ConvertFromAdmConfiguration(admSettings);
		}

		/// <summary>
		/// Converts <see cref="ComponentsSettings"/> to the adm configuration.
		/// </summary>
		/// <param name="source">Instance of the <see cref="WebUITypeConfigurationParameters"/> to convert.</param>
		/// <param name="target">Adm configuration.</param>
		protected override void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target)
		{
			ExceptionHelper.ThrowIfNull(source, nameof(source));
			ExceptionHelper.ThrowIfNull(target, nameof(target));

			WriteComponentsSettings(source, target);
		}

		#endregion

		/// <summary>
		/// The result takes one of two shapes. Without a usable extension interface, the password
		/// self-service settings argument is null. With it, they are converted from the extended
		/// adm object.
		/// </summary>
		public WebUIComponentsSettings ConvertFromAdmConfiguration(IAdmWebUIComponentsSettings admSettings)
		{
			ExceptionHelper.ThrowIfNull(admSettings, nameof(admSettings));

			// This stays null unless the extended interface is implemented and its ping succeeds,
			// so the returned settings can carry a null PasswordSelfServiceSettings.
			PasswordSelfServiceComponentSettings pssSettings = null;
			// The pattern match both tests the type and binds admExtSettings. The early return
			// passes every base flag together with the still-null pss settings.
			if (!(admSettings is IAdmWebUIComponentsSettings2 admExtSettings))
			{
				return new WebUIComponentsSettings(admSettings.FavoritesEnabled, admSettings.BasketEnabled
					, admSettings.PasswordSelfServiceEnabled, admSettings.PasswordSelfServiceEnrollInvitationEnabled,
					admSettings.PromptUserToEnrollFrequency, admSettings.ApprovalsEnabled,
					admSettings.ServiceNotificationsEnabled, admSettings.MyMenuEnabled, admSettings.MyMenuWebUIEnabled,
					admSettings.MyMenuMyAccountEnabled, admSettings.MyMenuMyApprovalsEnabled,
					admSettings.MyMenuMyRequestsEnabled, admSettings.MyMenuMyManagedObjectsEnabled,
					admSettings.MyMenuMyDepartmentEnabled, admSettings.MyMenuMyTeamEnabled, admSettings.MyMenuPssEnabled,
					admSettings.MyMenuPssEnrollEnabled
					, admSettings.MyMenuPssReenrollEnabled, admSettings.MyMenuPssDisenrollEnabled,
					admSettings.MyMenuSettingsEnabled, admSettings.MyMenuSignOutEnabled, pssSettings);
			}

			var hasExtSetting = false;
			// Implementing the interface is not treated as enough. The ping call acts as a probe:
			// any exception it throws is swallowed and leaves hasExtSetting false, so conversion
			// still completes without password self-service settings.
			try
			{
				admExtSettings.PingIAdmWebUIComponentsSettings2();
				hasExtSetting = true;
			}
			catch (Exception)
			{
			}

			if (hasExtSetting)
			{
				// Overload resolution selects the private static converter here, because the
				// argument's type is IAdmWebUIPasswordSelfServiceComponentSettings.
				pssSettings = ConvertFromAdmConfiguration(admExtSettings.PasswordSelfServiceSettings);
			}

			return new WebUIComponentsSettings(admSettings.FavoritesEnabled, admSettings.BasketEnabled
				, admSettings.PasswordSelfServiceEnabled, admSettings.PasswordSelfServiceEnrollInvitationEnabled,
				admSettings.PromptUserToEnrollFrequency, admSettings.ApprovalsEnabled,
				admSettings.ServiceNotificationsEnabled, admSettings.MyMenuEnabled, admSettings.MyMenuWebUIEnabled,
				admSettings.MyMenuMyAccountEnabled, admSettings.MyMenuMyApprovalsEnabled,
				admSettings.MyMenuMyRequestsEnabled, admSettings.MyMenuMyManagedObjectsEnabled,
				admSettings.MyMenuMyDepartmentEnabled, admSettings.MyMenuMyTeamEnabled, admSettings.MyMenuPssEnabled,
				admSettings.MyMenuPssEnrollEnabled
				, admSettings.MyMenuPssReenrollEnabled, admSettings.MyMenuPssDisenrollEnabled,
				admSettings.MyMenuSettingsEnabled, admSettings.MyMenuSignOutEnabled, pssSettings);
		}

		private static PasswordSelfServiceComponentSettings ConvertFromAdmConfiguration(
			IAdmWebUIPasswordSelfServiceComponentSettings admSettings)
		{
			// The custom message is converted through ReadCustomMessage. The result is then passed
			// to the constructor with the three link-visibility flags.
			var customMessage = ReadCustomMessage(admSettings.CustomMessage);
			return new PasswordSelfServiceComponentSettings(admSettings.IsGenerateLinkVisible, admSettings.IsSpelloutLinkVisible, admSettings.IsViewPasswordPolicyLinkVisible, customMessage);
		}

		private static void WriteComponentsSettings(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target)
		{
			// Null settings mean nothing is written, and the target's components settings keep
			// their current values.
			var settings = source.ComponentsSettings;
			if(settings is null)
			{
				return;
			}

			// Edits the object the target currently exposes and assigns it back at the end. The
			// general flags and then the My menu flags are copied one to one.
			var admSettings = target.ComponentsSettings;
			admSettings.FavoritesEnabled = settings.FavoritesEnabled;
			admSettings.BasketEnabled = settings.BasketEnabled;
			admSettings.PasswordSelfServiceEnabled = settings.PasswordSelfServiceEnabled;
			admSettings.PasswordSelfServiceEnrollInvitationEnabled = settings.PasswordSelfServiceEnrollInvitationEnabled;
			admSettings.ApprovalsEnabled = settings.ApprovalsEnabled;
			admSettings.ServiceNotificationsEnabled = settings.ServiceNotificationsEnabled;
			admSettings.PromptUserToEnrollFrequency = settings.PromptUserToEnrollFrequency;

			admSettings.MyMenuEnabled = settings.MyMenuEnabled;
			admSettings.MyMenuWebUIEnabled = settings.MyMenuWebUIEnabled;
			admSettings.MyMenuMyAccountEnabled = settings.MyMenuMyAccountEnabled;
			admSettings.MyMenuMyApprovalsEnabled = settings.MyMenuMyApprovalsEnabled;
			admSettings.MyMenuMyRequestsEnabled = settings.MyMenuMyRequestsEnabled;
			admSettings.MyMenuMyManagedObjectsEnabled = settings.MyMenuMyManagedObjectsEnabled;
			admSettings.MyMenuMyDepartmentEnabled = settings.MyMenuMyDepartmentEnabled;
			admSettings.MyMenuMyTeamEnabled = settings.MyMenuMyTeamEnabled;
			admSettings.MyMenuPssEnabled = settings.MyMenuPssEnabled;
			admSettings.MyMenuPssEnrollEnabled = settings.MyMenuPssEnrollEnabled;
			admSettings.MyMenuPssReenrollEnabled = settings.MyMenuPssReenrollEnabled;
			admSettings.MyMenuPssDisenrollEnabled = settings.MyMenuPssDisenrollEnabled;
			admSettings.MyMenuSettingsEnabled = settings.MyMenuSettingsEnabled;
			admSettings.MyMenuSignOutEnabled = settings.MyMenuSignOutEnabled;

			// Uses the same probe as the read side. If the interface is missing or the ping
			// throws, the target's password self-service settings are left unchanged.
			if (admSettings is IAdmWebUIComponentsSettings2 admExtSettings)
			{
				var hasExtSetting = false;
				try
				{
					admExtSettings.PingIAdmWebUIComponentsSettings2();
					hasExtSetting = true;
				}
				catch { }

				if(hasExtSetting)
				{
					// The password self-service settings are fetched, updated by
					// WritePasswordSelfServiceSettings and set back, mirroring the outer
					// read-modify-write.
					var available = admExtSettings.PasswordSelfServiceSettings;
					WritePasswordSelfServiceSettings(settings.PasswordSelfServiceSettings, available);
					admExtSettings.PasswordSelfServiceSettings = available;
				}
			}

			// Assigning the edited object back passes all the flag changes to the target through
			// its setter.
			target.ComponentsSettings = admSettings;
		}

		private static void WritePasswordSelfServiceSettings(PasswordSelfServiceComponentSettings settings, IAdmWebUIPasswordSelfServiceComponentSettings admSettings)
		{
			// Null settings keep the adm link-visibility flags and custom message as they are.
			if(settings is null)
			{
				return;
			}

			admSettings.IsGenerateLinkVisible = settings.IsGenerateLinkVisible;
			admSettings.IsSpelloutLinkVisible = settings.IsSpelloutLinkVisible;
			admSettings.IsViewPasswordPolicyLinkVisible = settings.IsViewPasswordPolicyLinkVisible;
			// The custom message follows the same fetch, update and assign-back sequence one level
			// deeper.
			var available = admSettings.CustomMessage;
			WriteCustomMessage(settings.CustomMessage, available);
			admSettings.CustomMessage = available;
		}

		private static void WriteCustomMessage(Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base.CustomMessage settings, Interop.Adsi.Management.WebUI.Base.IAdmWebUICustomMessage admSettings)
		{
			// A null custom message leaves the adm Enabled and Text values unchanged.
			if (settings is null)
			{
				return;
			}

			admSettings.Enabled = settings.Enabled;
			admSettings.Text = settings.Text;
		}
	}
}
