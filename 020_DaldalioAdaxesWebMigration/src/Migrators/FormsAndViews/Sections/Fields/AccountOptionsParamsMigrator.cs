/*
 * Migrates the legacy "accountOptions" parameter of a directory-properties field into a typed
 * account-options flag value on the web UI item. MigrateCore parses the value with the base
 * class's enum helper. SetDefaultsCore writes zero instead. After migration, OnPostMigrate removes
 * the item's parameters entirely when no flag ended up set.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections.Fields
{
	internal class AccountOptionsParamsMigrator : BaseParamsMigrator
	{
		/// <summary>
		/// The web UI parameters object that the migrated or default flags are written to.
		/// </summary>
		private IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams target;

		public AccountOptionsParamsMigrator(IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			this.target = target;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
			Justification = "It is necessary to set various UI item properties")]
		protected override void MigrateCore(object source)
		{
			KeyValueConfigurationCollection parameters = (KeyValueConfigurationCollection)source;
			using (new SectionMark("AccountOptions"))
			{
				// A missing key, an empty value or an unknown name all fall back to 0, meaning no
				// flags.
				target.AccountOptions = GetEnumValue<ADS_USER_FLAG_ENUM>("accountOptions", parameters, (ADS_USER_FLAG_ENUM)0);
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
			Justification = "It is necessary to set various UI item properties")]
		protected override void SetDefaultsCore()
		{
			using (new SectionMark("AccountOptions"))
			{
				target.AccountOptions = (ADS_USER_FLAG_ENUM)0;
			}
		}

		internal override void OnPostMigrate(IAdmWebUIDirectoryPropertiesSectionItem item)
		{
			// Zero flags can come from a missing, empty or unparseable value as well as from the
			// defaults, and in each case the parameters object is detached from the item.
			if (target.AccountOptions == (ADS_USER_FLAG_ENUM)0)
			{
				item.Parameters = null;
			}
		}
	}
}
