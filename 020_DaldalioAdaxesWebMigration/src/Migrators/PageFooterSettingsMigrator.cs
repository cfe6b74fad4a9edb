/*
 * Moves the legacy page footer HTML into the new footer settings after converting it. The text is
 * stored only when the legacy string is non-empty and the converted HTML is not empty markup. The
 * footer is then enabled exactly when the target holds non-empty HTML. The defaults clear the HTML
 * and disable the footer.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class PageFooterSettingsMigrator : MigratorBase
	{
		private IAdmWebUIPageFooterSettings target;
		
		public PageFooterSettingsMigrator(IAdmWebUIPageFooterSettings target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
			ResourceStringElement customFooterHtml = ((WebInterfaceSection)source).PageFooterHtml;
			if (customFooterHtml != null)
			{
				using (new SectionMark("CustomFooterHtml"))
				{
					if (!string.IsNullOrEmpty(customFooterHtml.String))
					{
						string html = ResourceStringElementConverter.ConvertToNewString(customFooterHtml);
						if (!AppConfigSection.IsEmptyHtml(html))
						{
							target.CustomFooterHtml = html;
						}
					}
				}
			}
			using (new SectionMark("CustomFooterEnabled"))
			{
				// This reads the target after any assignment, so a missing or empty legacy footer
				// leaves the flag tracking HTML the target already held.
				target.CustomFooterEnabled = ! string.IsNullOrEmpty(target.CustomFooterHtml);
			}
		}

		protected override void SetDefaultsCore()
		{
			target.CustomFooterHtml = string.Empty;
			target.CustomFooterEnabled = false;
		}
	}
}
