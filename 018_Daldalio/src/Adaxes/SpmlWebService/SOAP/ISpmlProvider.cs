/*
 * WCF service contract whose single operation takes a request XML element and asynchronously
 * returns the response element.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml;

using Daldalio.Adaxes.SpmlWebService.Utils;

namespace Daldalio.Adaxes.SpmlWebService.SOAP
{
	[ServiceContract(Namespace = GlobalConstants.XmlNamespaceUri)]
	public interface ISpmlProvider
	{
		[OperationContract]
		Task<XmlElement> ProcessRequest(XmlElement requestElement);
	}
}
