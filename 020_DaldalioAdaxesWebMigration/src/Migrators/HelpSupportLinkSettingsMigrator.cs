/*
 * Migrates the help and support links of a legacy WebInterfaceSection into the target's HelpLink
 * and SupportLink. The per-link copy and defaults are delegated to LinkElementSettingsMigrator.
 * After each delegated migration, a legacy default URL is recognised and adjusted on the target
 * link, so that adjustment is the last write made to the link here.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class HelpSupportLinkSettingsMigrator : MigratorBase
	{
		private IAdmWebUIHelpSupportLinkSettings target;

		public HelpSupportLinkSettingsMigrator(IAdmWebUIHelpSupportLinkSettings target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
		}

		// ReSharper disable once SuggestBaseTypeForParameter
		protected override void MigrateCore(object source)
		{
			HelpLinkElement srcHelpLink = ((WebInterfaceSection)source).HelpLink;
			SupportLinkElement srcSupportLink = ((WebInterfaceSection)source).SupportLink;

			if (srcHelpLink != null)
			{
				using (new SectionMark("HelpLink"))
				{
					// Held in a local so the follow-up fix writes to the same object that was
					// passed to the delegated migrator.
					var targetHelpLink = target.HelpLink;

					new LinkElementSettingsMigrator(targetHelpLink)
						.Migrate(srcHelpLink);

					//// CAUTION Backward compat - support old default values.
					if (StringComparer.OrdinalIgnoreCase.Equals(srcHelpLink.Url, "~/Help/default.htm"))
					{
						// The match ignores case, so "~/HELP/Default.htm" also hides the help
						// link.
						targetHelpLink.DisplayEnabled = false;
					}
				}
			}

			if (srcSupportLink != null)
			{
				using (new SectionMark("SupportLink"))
				{
					var targetSupportLink = target.SupportLink;

					new LinkElementSettingsMigrator(targetSupportLink)
						.Migrate(srcSupportLink);

					//// CAUTION Backward compat - support old default values.
					if (StringComparer.OrdinalIgnoreCase.Equals(srcSupportLink.Url, "~/Support.aspx"))
					{
						// The old support page path is replaced by a client-side route; any other
						// URL keeps the value copied by the delegated migrator.
						targetSupportLink.Url = "#/Support";
					}
				}
			}
		}

		protected override void SetDefaultsCore()
		{
			new LinkElementSettingsMigrator(target.HelpLink)
				.SetDefaults();

			new LinkElementSettingsMigrator(target.SupportLink)
				.SetDefaults();
		}
	}
}
