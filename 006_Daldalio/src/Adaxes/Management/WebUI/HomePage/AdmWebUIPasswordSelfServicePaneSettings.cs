using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// Represents the Password Self-Service register component settings.
	/// </summary>
	public class AdmWebUIPasswordSelfServicePaneSettings : AdmWebUIHomePagePaneSettings, IAdmWebUIPasswordSelfServicePaneSettings
	{
		/// <summary>
		/// False by default, so a missing attribute lets users unregister.
		/// </summary>
		private bool disableDisenroll;

		/// <summary>
		/// Gets or sets value indicating whether the service should forbid
		/// unregistering from the service to the end user.
		/// </summary>
		/// <value>
		/// True if the unregistration is forbidden, false otherwise.
		/// </value>
		[XmlAttribute("disableDisenroll")]
		public bool DisableDisenroll
		{
			get
			{
				return disableDisenroll;
			}
			set
			{
				disableDisenroll = value;
			}
		}

		/// <summary>
		/// Has no body and changes no state.
		/// </summary>
		public void PingIAdmWebUIPasswordSelfServicePaneSettings()
		{
		}
	}
}
