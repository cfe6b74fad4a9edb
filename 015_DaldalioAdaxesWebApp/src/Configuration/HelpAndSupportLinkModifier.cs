using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Dto;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

namespace Daldalio.Adaxes.Web.App.Configuration
{
	/// <summary>
	/// TIT-23189. Web UI Configuration should support http://server/instance/#/Support URL. This custom
	/// modifier replaces #/Support with server/instance/#/Support, because AdSelfService does not support
	/// this notation in the Help&Support link in the menu. This is a temporary solution. It is hard to decide
	/// what should be done in a long.
	/// </summary>
	public class HelpAndSupportLinkModifier : WebUIConfigurationSnapshotModifier
	{
		private const string id = nameof(HelpAndSupportLinkModifier);

		public override string Id => id;

		public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			// Other configuration types pass through unchanged.
			if (configuration.Type == WebInterfaceConfigurationType.WebInterface)
			{
				// only SelfService for now
				var linkSettings = configuration.HelpAndSupportLinks.SupportLink;
				// A null Url is treated as empty, and surrounding spaces are ignored, so "
				// #/support " also matches.
				var urlValue = (linkSettings.Url ?? string.Empty).Trim();
				if (StringComparer.OrdinalIgnoreCase.Equals(urlValue, "#/Support"))
				{
					// looks like a hack
					urlValue = configuration.Name + "/#/Support";
					// New settings objects are built, and the existing ones are not edited, so the
					// snapshot's original link settings stay as they were.
					linkSettings = new LinkElementSettingsDto
					{
						// copy all existing values
						Enabled = linkSettings.Enabled,
						Url = urlValue,
						Text = linkSettings.Text,
						HintText = linkSettings.HintText,
						NewWindow = linkSettings.NewWindow
					};

					configuration.HelpAndSupportLinks = new HelpSupportLinkSettingsDto
					{
						// copy Help link as it is
						HelpLink = configuration.HelpAndSupportLinks.HelpLink,
						SupportLink = linkSettings
					};
				}
			}
		}
	}
}
