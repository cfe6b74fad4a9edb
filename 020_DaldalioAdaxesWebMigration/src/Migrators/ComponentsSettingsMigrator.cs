/*
 * Maps legacy component toggles from a WebInterfaceSection onto an IAdmWebUIComponentsSettings
 * target, or writes fixed defaults. MigrateCore copies a component's Enabled flag only when that
 * component element exists, so a missing element leaves the target's current value in place. It
 * then derives MyMenuPssEnabled and MyMenuEnabled from values already on the target, so those two
 * steps must stay after every assignment they read. ServiceNotificationsEnabled is set from the
 * configuration name, not from the source.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class ComponentsSettingsMigrator : MigratorBase
	{
		private IAdmWebUIComponentsSettings target;
		/// <summary>
		/// Name of the configuration being migrated. It is not null-checked here and is read only
		/// by AppConfigSection.IsSelfServiceConfig, to decide ServiceNotificationsEnabled.
		/// </summary>
		private string configurationName;

		public ComponentsSettingsMigrator(string configurationName, IAdmWebUIComponentsSettings target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
			this.configurationName = configurationName;
		}

		// ReSharper disable once SuggestBaseTypeForParameter
		protected override void MigrateCore(object source)
		{
			var webUiSection = (WebInterfaceSection)source;

			// Read once up front; when it is null, all six password self-service properties below
			// keep their existing values.
			var pss = ((WebInterfaceSection)source).PasswordSelfServiceComponent;

			using (new SectionMark(nameof(target.FavoritesEnabled)))
			{
				if (webUiSection.MyFavoritesComponent != null)
				{
					target.FavoritesEnabled = webUiSection.MyFavoritesComponent.Enabled;
				}
			}

			using (new SectionMark(nameof(target.BasketEnabled)))
			{
				if (webUiSection.BasketComponent != null)
				{
					target.BasketEnabled = webUiSection.BasketComponent.Enabled;
				}
			}
				
			SectionMark.Reset();

			if (pss != null)
			{
				using (new SectionMark(nameof(target.PasswordSelfServiceEnabled)))
				{
					target.PasswordSelfServiceEnabled = pss.Enabled;
				}

				using (new SectionMark(nameof(target.PasswordSelfServiceEnrollInvitationEnabled)))
				{
					target.PasswordSelfServiceEnrollInvitationEnabled = pss.UserPssPromptConfigEnabled;
				}

				using (new SectionMark(nameof(target.PromptUserToEnrollFrequency)))
				{
					target.PromptUserToEnrollFrequency = EnumsConverter.ConvertUserPssPromptFrequency(pss.PromptUserToEnroll);
				}

				using (new SectionMark(nameof(target.MyMenuPssEnrollEnabled)))
				{
					target.MyMenuPssEnrollEnabled = pss.ShowEnrollLink;
				}

				using (new SectionMark(nameof(target.MyMenuPssReenrollEnabled)))
				{
					target.MyMenuPssReenrollEnabled = pss.ShowReenrollLink;
				}

				using (new SectionMark(nameof(target.MyMenuPssDisenrollEnabled)))
				{
					target.MyMenuPssDisenrollEnabled = pss.ShowDisenrollLink;
				}
			}
				
			using (new SectionMark(nameof(target.MyMenuMyAccountEnabled)))
			{
				if (webUiSection.MyPropertiesComponent != null)
				{
					target.MyMenuMyAccountEnabled = webUiSection.MyPropertiesComponent.Enabled;
				}
			}

			// One element feeds three target flags (ApprovalsEnabled and two My menu entries), so
			// the mark name joins two of the property names with an underscore.
			using (new SectionMark($"{nameof(IAdmWebUIComponentsSettings.MyMenuMyApprovalsEnabled)}_{nameof(IAdmWebUIComponentsSettings.MyMenuMyRequestsEnabled)}"))
			{
				if (webUiSection.ApprovalsComponent != null)
				{
					target.ApprovalsEnabled = webUiSection.ApprovalsComponent.Enabled;
					target.MyMenuMyApprovalsEnabled = webUiSection.ApprovalsComponent.Enabled;
					target.MyMenuMyRequestsEnabled = webUiSection.ApprovalsComponent.Enabled;
				}
			}

			using (new SectionMark(nameof(target.MyMenuMyManagedObjectsEnabled)))
			{
				if (webUiSection.MyManagedObjectsComponent != null)
				{
					target.MyMenuMyManagedObjectsEnabled = webUiSection.MyManagedObjectsComponent.Enabled;
				}
			}

			using (new SectionMark(nameof(target.MyMenuMyDepartmentEnabled)))
			{
				if (webUiSection.MyDepartmentComponent != null)
				{
					target.MyMenuMyDepartmentEnabled = webUiSection.MyDepartmentComponent.Enabled;
				}
			}

			using (new SectionMark(nameof(target.MyMenuMyTeamEnabled)))
			{
				if (webUiSection.MyTeamComponent != null)
				{
					target.MyMenuMyTeamEnabled = webUiSection.MyTeamComponent.Enabled;
				}
			}

			using (new SectionMark(nameof(target.MyMenuSettingsEnabled)))
			{
				if (webUiSection.MySettingsComponent != null)
				{
					target.MyMenuSettingsEnabled = webUiSection.MySettingsComponent.Enabled;
				}
			}

			using (new SectionMark(nameof(target.MyMenuPssEnabled)))
			{
				// Derived from the three PSS link flags as they stand on the target after the
				// block above, e.g. enroll false, re-enroll true and disenroll false give true. If
				// pss was null, the flags read here are whatever the target held before.
				target.MyMenuPssEnabled =
					   target.MyMenuPssEnrollEnabled 
					|| target.MyMenuPssReenrollEnabled
					|| target.MyMenuPssDisenrollEnabled;
			}

			using (new SectionMark(nameof(target.MyMenuEnabled)))
			{
				// The My menu is on if any of its entries is on. MyMenuWebUIEnabled is never
				// assigned in MigrateCore, so it contributes the target's prior value, and
				// MyMenuSignOutEnabled takes no part in this check.
				target.MyMenuEnabled =
					   target.MyMenuMyAccountEnabled
					|| target.MyMenuMyApprovalsEnabled
					|| target.MyMenuMyDepartmentEnabled
					|| target.MyMenuMyManagedObjectsEnabled
					|| target.MyMenuMyRequestsEnabled
					|| target.MyMenuMyTeamEnabled
					|| target.MyMenuPssEnabled
					|| target.MyMenuSettingsEnabled
					|| target.MyMenuWebUIEnabled;
			}

			// A self-service configuration gives false for ServiceNotificationsEnabled and any
			// other gives true, whatever the source section contains.
			bool isSsp = AppConfigSection.IsSelfServiceConfig(configurationName);

			// CAUTION There's no setting in OLD ADAXES for this setting, so it's controlled directly in code.
			target.ServiceNotificationsEnabled = !isSsp;
		}

		protected override void SetDefaultsCore()
		{
			//// CAUTION These are defaults in OLD ADAXES.
			target.FavoritesEnabled = true;
			target.BasketEnabled = true;
			target.ApprovalsEnabled = false;
			target.PasswordSelfServiceEnabled = false;
			target.ServiceNotificationsEnabled = true;
			// Here MyMenuEnabled and MyMenuPssEnabled are written as constants rather than derived
			// from the entry flags as MigrateCore does.
			target.MyMenuEnabled = true;
			target.MyMenuWebUIEnabled = false;
			target.MyMenuMyAccountEnabled = true;
			target.MyMenuMyApprovalsEnabled = true;
			target.MyMenuMyRequestsEnabled = true;
			target.MyMenuMyManagedObjectsEnabled = true;
			target.MyMenuMyDepartmentEnabled = true;
			target.MyMenuMyTeamEnabled = true;
			target.MyMenuPssEnabled = false;
			target.MyMenuSettingsEnabled = true;
			target.PasswordSelfServiceEnrollInvitationEnabled = false;
			target.PromptUserToEnrollFrequency = ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM.ADM_WEBUI_USERPSSPROMPTFREQUENCY_REGULARLY;
			target.MyMenuPssEnrollEnabled = false;
			target.MyMenuPssReenrollEnabled = false;
			target.MyMenuPssDisenrollEnabled = false;
			target.MyMenuSignOutEnabled = true;
		}
	}
}
