using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// Represents common home page pane settings.
	/// </summary>
	public class AdmWebUIHomePagePaneSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIHomePagePaneSettings
	{
		/// <summary>
		/// False by default, so a missing "enabled" attribute leaves the pane turned off.
		/// </summary>
		private bool enabled;

		/// <summary>
		/// Gets or sets value indicating whether the component
		/// is enabled.
		/// </summary>
		/// <value>
		/// True if the component is enabled,
		/// false otherwise.
		/// </value>
		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}
	}
}
