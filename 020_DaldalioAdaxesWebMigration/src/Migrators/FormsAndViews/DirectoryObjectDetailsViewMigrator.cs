/*
 * Migrates a legacy details-view element onto a directory object view. The base step runs first,
 * then the navigation-links flag is copied and the legacy sections are rebuilt by a section
 * collection migrator created with isDetailsView true. Resetting to defaults follows the same
 * order and ends with an emptied section collection.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews
{
	internal class DirectoryObjectDetailsViewMigrator : DirectoryObjectViewMigrator
	{
		/// <summary>
		/// Kept here because the base class's own reference is private.
		/// </summary>
		IAdmWebUIDirectoryObjectView target;

		public DirectoryObjectDetailsViewMigrator(IAdmWebUIDirectoryObjectView target)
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
			DirectoryObjectDetailsViewElement legacy = (DirectoryObjectDetailsViewElement)source;

			base.MigrateCore(source);

			using (new SectionMark(nameof(target.NavigationLinksEnabled)))
			{
				target.NavigationLinksEnabled = legacy.DisplaySectionNavigationLinks;
			}

			SectionMark.Reset();
			new DirectoryObjectViewSectionCollectionMigrator(target.Sections, isDetailsView: true).Migrate(legacy.Sections);
		}

		protected override void SetDefaultsCore()
		{
			base.SetDefaultsCore();

			SectionMark.Reset();
			new DirectoryObjectViewSectionCollectionMigrator(target.Sections, isDetailsView: true).SetDefaults();
		}
	}
}
