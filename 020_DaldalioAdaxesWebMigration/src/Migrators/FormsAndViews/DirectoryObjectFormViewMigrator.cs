/*
 * Migrates a legacy form-view element onto a directory object view in the same order as the
 * details migrator. The difference is that sections go through a collection migrator created with
 * isDetailsView false, and defaults likewise end with an emptied section collection.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews
{
	internal class DirectoryObjectFormViewMigrator : DirectoryObjectViewMigrator
	{
		IAdmWebUIDirectoryObjectView target;

		public DirectoryObjectFormViewMigrator(IAdmWebUIDirectoryObjectView target)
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
			// The cast runs before base.MigrateCore, so a source of the wrong type throws before
			// anything on the target is changed.
			DirectoryObjectFormViewElement legacy = (DirectoryObjectFormViewElement)source;

			base.MigrateCore(source);

			using (new SectionMark(nameof(target.NavigationLinksEnabled)))
			{
				target.NavigationLinksEnabled = legacy.DisplaySectionNavigationLinks;
			}

			SectionMark.Reset();
			new DirectoryObjectViewSectionCollectionMigrator(target.Sections, isDetailsView: false).Migrate(legacy.Sections);
		}

		protected override void SetDefaultsCore()
		{
			base.SetDefaultsCore();

			SectionMark.Reset();
			new DirectoryObjectViewSectionCollectionMigrator(target.Sections, isDetailsView: false).SetDefaults();
		}
	}
}
