/*
 * Turns on the self-service home page cards when the configuration name marks a self-service
 * configuration, and otherwise leaves the cards as they are. The source object passed to
 * MigrateCore is not read. The defaults switch all three cards off and set both password
 * expiration periods to zero.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class HomePageCardsSettingsMigrator : MigratorBase
	{
		private IAdmWebUIHomePageCardsSettings target;
		/// <summary>
		/// The whole migration depends on this name through AppConfigSection.IsSelfServiceConfig;
		/// it is not null-checked here.
		/// </summary>
		private string configurationName;

		public HomePageCardsSettingsMigrator(IAdmWebUIHomePageCardsSettings target, string configurationName)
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
			bool isSsp = AppConfigSection.IsSelfServiceConfig(configurationName);

			if (isSsp)
			{
				// Mark names add "Enabled" to the pane property name, while the change-password
				// block nests one mark per property inside a mark for the pane.
				using (new SectionMark(nameof(target.PasswordSelfServicePane) + "Enabled"))
				{
					target.PasswordSelfServicePane.Enabled = true;
				}

				using (new SectionMark(nameof(target.ChangePasswordPane)))
				{
					using (new SectionMark(nameof(target.ChangePasswordPane.Enabled)))
					{
						target.ChangePasswordPane.Enabled = true;
					}

					using (new SectionMark(nameof(target.ChangePasswordPane.AccentTimePeriodOfPasswordExpiration)))
					{
						// Both expiration periods are set to 0, matching the defaults, so a
						// self-service configuration ends with the same periods whether or not
						// defaults were applied.
						target.ChangePasswordPane.AccentTimePeriodOfPasswordExpiration = 0;
					}

					using (new SectionMark(nameof(target.ChangePasswordPane.TimePeriodOfPasswordExpiration)))
					{
						target.ChangePasswordPane.TimePeriodOfPasswordExpiration = 0;
					}
				}

				using (new SectionMark(nameof(target.MyAccountPane) + "Enabled"))
				{
					target.MyAccountPane.Enabled = true;
				}
			}
		}

		protected override void SetDefaultsCore()
		{
			//// CAUTION These are defaults in OLD ADAXES.
			target.PasswordSelfServicePane.Enabled = false;
			target.ChangePasswordPane.Enabled = false;
			target.ChangePasswordPane.AccentTimePeriodOfPasswordExpiration = 0;
			target.ChangePasswordPane.TimePeriodOfPasswordExpiration = 0;
			target.MyAccountPane.Enabled = false;
		}
	}
}
