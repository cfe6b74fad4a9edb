/*
 * Copies the logo display flag and the logo image from SourceWebuiSettings onto an
 * IAdmWebUIDesignLogoSettings target; the defaults are logo off and an empty image. The two values
 * are handled independently, so an image is copied even when the display flag is false or missing.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class DesignLogoSettingsMigrator : MigratorBase
	{
		private IAdmWebUIDesignLogoSettings target;

		public DesignLogoSettingsMigrator(IAdmWebUIDesignLogoSettings target)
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
			var srcObject = (SourceWebuiSettings)source;

			using (new SectionMark($"{nameof(target.LogoEnabled)}"))
			{
				// The section is looked up by name in the legacy web UI configuration. When it or
				// its branding element is missing, LogoEnabled keeps its current value.
				var webInterfaceSection =
					(WebInterfaceSection)srcObject.WebUIConfiguration.GetSection("daldalio.adaxes/web.ui");

				if (webInterfaceSection != null && webInterfaceSection.BrandableUIElement != null)
				{
					target.LogoEnabled = webInterfaceSection.BrandableUIElement.DisplayLogo;
				}
			}

			// A null logo leaves LogoBytes untouched rather than clearing it.
			if (srcObject.CompanyLogo != null)
			{
				using (new SectionMark($"{nameof(target.LogoBytes)}"))
				{
					target.LogoBytes = srcObject.CompanyLogo;
				}
			}
		}

		protected override void SetDefaultsCore()
		{
			target.LogoEnabled = false;
			target.LogoBytes = new byte[0];
		}
	}
}
