/*
 * Migrates a legacy O365 section. After the common section step, the edit-button flag becomes the
 * section's editable setting, and any legacy O365 properties present are migrated into the section
 * parameters. Defaults make the section editable and reset the parameters.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.O365;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections
{
	internal class O365PropertiesSectionMigrator : DirectoryObjectViewSectionMigrator
	{
		IAdmWebUIO365PropertiesSection target;

		public O365PropertiesSectionMigrator(IAdmWebUIO365PropertiesSection target)
			: base(target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
			DirectoryObjectO365SectionElement legacy = (DirectoryObjectO365SectionElement)source;

			base.MigrateCore(source);

			using (new SectionMark(nameof(target.IsEditable)))
			{
				target.IsEditable = legacy.ShowEditButton;
			}

			SectionMark.Reset();
			O365PropertiesElement legacyOffice365 = legacy.Office365Properties;
			// Without legacy O365 properties, the parameters are left as they are.
			if (legacyOffice365 != null)
			{
				// Parameters are read, changed by the settings migrator and assigned back to the
				// section.
				var parameters = target.Parameters;
				new O365PropertiesSettingsMigrator(parameters).Migrate(legacyOffice365);
				target.Parameters = parameters;
			}
		}

		protected override void SetDefaultsCore()
		{
			base.SetDefaultsCore();

			using (new SectionMark(nameof(target.IsEditable)))
			{
				target.IsEditable = true;
			}

			var parameters = target.Parameters;
			new O365PropertiesSettingsMigrator(parameters).SetDefaults();
			target.Parameters = parameters;
		}
	}
}
