/*
 * Describes one service entry with a name, a default state flag and a visibility flag, all written
 * by XmlSerializer as attributes; AdmWebUIO365SkuSettings keeps an array of these objects.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.O365
{
	[Serializable]
	public class AdmWebUIO365ServiceSettings: Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365ServiceSettings
	{
		#region Properties
		private string serviceName;
		[XmlAttribute("serviceName")]
		public string ServiceName
		{
			get { return serviceName; }
			set { serviceName = value; }
		}

		private bool defaultState;
		[XmlAttribute("defaultState")]
		public bool DefaultState
		{
			get { return defaultState; }
			set { defaultState = value; }
		}

		private bool visible;
		[XmlAttribute("visible")]
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
		#endregion Properties
	}
}
