/*
 * Migration casts the source to UserPhotosElement, which still throws for other types, but copies
 * no value from it. Defaults clear the custom image property, turn on display in the grid and set
 * the image size to 32 by 32.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;


namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class BrowsingUserImagesSettingsMigrator: MigratorBase
	{
		private IAdmWebUIBrowsingUserImagesSettings target;


		public BrowsingUserImagesSettingsMigrator(
			IAdmWebUIBrowsingUserImagesSettings target)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			this.target = target;
		}


		protected override void MigrateCore(object source)
		{
			UserPhotosElement settings = (UserPhotosElement)source;
		}


		protected override void SetDefaultsCore()
		{
			target.CustomUserImageProperty = string.Empty;
			target.CustomUserImagePropertyEnabled = false;
			target.DisplayInGridEnabled = true;
			target.ImageHeight = 32;
			target.ImageWidth = 32;
		}
	}
}
