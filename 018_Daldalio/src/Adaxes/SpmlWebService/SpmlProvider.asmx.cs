/*
 * Exposes one SOAP method that takes an SPML request element, rejects null and returns the element
 * produced by the shared SpmlRequestProcessor instance.
 */
using System;
using System.ComponentModel;
using System.Xml;

using System.Web.Services;
using Daldalio.Spml2Library.Provider;

namespace Daldalio.Adaxes.SpmlWebService
{
	/// <summary>
	/// Web service class.
	/// </summary>
	[WebService(Namespace = "http://spmlservice.example/adaxes/spmlwebservice")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
	public class SpmlProvider : System.Web.Services.WebService
	{
		[WebMethod]
		public XmlElement ProcessRequest(XmlElement requestElement)
		{
			if (requestElement == null)
			{
				throw new ArgumentNullException("requestElement");
			}

			return SpmlRequestProcessor.Instance.ProcessRequest(requestElement);
		}

	}
}
