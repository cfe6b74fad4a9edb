using System.Xml;

namespace Daldalio.Saml.Saml2P;

/// <summary>
/// A SAML 2.0 Response as the identity provider sent it. Reading only parses it; whether it is
/// to be trusted is checked by <see cref="Saml2ResponseHelper.GetNameIdentifier"/>.
/// </summary>
public class Saml2Response
{
	private Saml2Response(XmlDocument document)
	{
		Document = document;
		Element = Saml2Xml.GetRoot(document, "Response");
		Id = Element.GetAttribute("ID");
		InResponseTo = Element.GetAttribute("InResponseTo");
		Issuer = Saml2Xml.ReadIssuer(Element);

		XmlElement status = Saml2Xml.GetChild(Element, "Status", Saml2Xml.ProtocolNamespace);
		XmlElement statusCode = status == null ? null : Saml2Xml.GetChild(status, "StatusCode", Saml2Xml.ProtocolNamespace);
		StatusCodeUri = statusCode?.GetAttribute("Value");
		XmlElement statusMessage = status == null ? null : Saml2Xml.GetChild(status, "StatusMessage", Saml2Xml.ProtocolNamespace);
		StatusMessage = statusMessage?.InnerText;
	}

	/// <summary>Parses the XML of a response (the decoded SAMLResponse value).</summary>
	/// <exception cref="FormatException">The XML is not a SAML 2.0 Response.</exception>
	public static Saml2Response Read(string xml)
	{
		return new Saml2Response(Saml2Xml.Load(xml));
	}

	public string Id { get; }

	/// <summary>Empty for a response that answers no request (unsolicited).</summary>
	public string InResponseTo { get; }

	public EntityId Issuer { get; }

	/// <summary>The top-level status code URI, or null when the response has none.</summary>
	public string StatusCodeUri { get; }

	public string StatusMessage { get; }

	internal XmlDocument Document { get; }

	internal XmlElement Element { get; }
}
