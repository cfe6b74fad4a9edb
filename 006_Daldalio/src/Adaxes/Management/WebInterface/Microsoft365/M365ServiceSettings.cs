using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365;

namespace Daldalio.Adaxes.Management.WebInterface.Microsoft365
{
	/// <summary>
	/// Per-service settings inside a SKU: the service name, its default state and whether it is
	/// shown.
	/// </summary>
	public class M365ServiceSettings
	{

		private string serviceName;

		/// <summary>
		/// Determines the service name.
		/// </summary>
		[XmlAttribute( "serviceName" )]
		public string ServiceName
		{
			get { return serviceName; }
			set { serviceName = value; }
		}


		private bool defaultState;

		/// <summary>
		/// Determines the default service state.
		/// </summary>
		[XmlAttribute( "defaultState" )]
		public bool DefaultState
		{
			get { return defaultState; }
			set { defaultState = value; }
		}

		private bool visible;

		/// <summary>
		/// Determines the visibility of a service.
		/// </summary>
		[XmlAttribute( "visible" )]
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>
		/// Only the outward conversion exists; these settings are not filled from a transfer object
		/// here.
		/// </summary>
		public M365ServiceSettingsDto ToDto()
		{
			return new M365ServiceSettingsDto()
			{
				ServiceName = ServiceName,
				DefaultState = DefaultState,
				Visible = Visible,
			};
		}
	}
}
