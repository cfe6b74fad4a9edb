using System.Linq;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	//This class is used to hold services from server responce of O365 tenant management service.
	[XmlRoot("services", Namespace = "http://daldalio.com/adaxes")]
	public class AdmO365ServicesHolder
	{
		/// <summary>
		/// Both the root and the elements use the same namespace, so a response with unqualified
		/// elements would not deserialize.
		/// </summary>
		[XmlElement("service", Namespace = "http://daldalio.com/adaxes")]
		public AdmO365Service[] Services { get; set; }
	}
}
