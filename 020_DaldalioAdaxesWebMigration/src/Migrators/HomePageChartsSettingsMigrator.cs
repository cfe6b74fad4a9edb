/*
 * MigrateCore casts the source to WebInterfaceSection but copies nothing, so only SetDefaultsCore
 * shapes the home page charts, by disabling them and emptying the chart collection.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class HomePageChartsSettingsMigrator : MigratorBase
	{
		private IAdmWebUIHomePageChartsSettings target;

		public HomePageChartsSettingsMigrator(IAdmWebUIHomePageChartsSettings target)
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
			// The cast still throws InvalidCastException for a source of another type, even though
			// no value is taken from it.
			var webUiConfigurationSection = (WebInterfaceSection)source;
		}

		protected override void SetDefaultsCore()
		{
			//// CAUTION These are defaults in OLD ADAXES.
			target.Enabled = false;
			// Clear drops any existing chart entries, so the defaults leave no charts whatever the
			// collection held before.
			target.Charts.Clear();
		}
	}
}
