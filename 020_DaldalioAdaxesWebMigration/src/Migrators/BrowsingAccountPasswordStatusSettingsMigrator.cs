/*
 * Sets the Web UI account and password status display. Migration ignores the source and changes
 * only DisplayStatus, to locked-unlock-required, when AppConfigSection.IsSelfServiceConfig accepts
 * the configuration name. Defaults turn the display on, set 7 days for account expiration and 3
 * for password expiration, and show all statuses.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Web.Migration.Utils;


namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class BrowsingAccountPasswordStatusSettingsMigrator: MigratorBase
	{
		private IAdmWebUIBrowsingAccountPasswordStatusSettings target;
		private string configurationName;


		public BrowsingAccountPasswordStatusSettingsMigrator(
			string configurationName,
			IAdmWebUIBrowsingAccountPasswordStatusSettings target)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			this.target = target;
			this.configurationName = configurationName;
		}


		protected override void MigrateCore(object source)
		{
			if (AppConfigSection.IsSelfServiceConfig(
				this.configurationName))
			{
				// For other configurations DisplayStatus is not written, so it keeps its current
				// value.
				target.DisplayStatus = ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.
					adwapsLockedUnlockRequired;
			}
		}


		protected override void SetDefaultsCore()
		{
			target.DisplayStatusEnabled = true;
			target.AccountExpirationAfterDays = 7;
			target.PasswordExpirationAfterDays = 3;
			target.DisplayStatus =
				ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.adwapsAll;
		}
	}
}
