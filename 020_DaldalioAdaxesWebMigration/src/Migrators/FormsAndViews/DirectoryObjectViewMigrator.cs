/*
 * Holds the setting shared by details and form views. Migration assigns nothing here, while
 * setting defaults turns section navigation links off inside a mark named after that property.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews
{
	internal class DirectoryObjectViewMigrator : MigratorBase
	{
		IAdmWebUIDirectoryObjectView target;

		public DirectoryObjectViewMigrator(IAdmWebUIDirectoryObjectView target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
		}

		protected override void SetDefaultsCore()
		{
			using (new SectionMark(nameof(target.NavigationLinksEnabled)))
			{
				target.NavigationLinksEnabled = false;
			}
		}
	}
}
