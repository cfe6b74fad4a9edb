using System.Xml;

namespace Daldalio.Saml.Saml2P;

/// <summary>
/// A SAML 2.0 LogoutRequest that an identity provider sent to end the user's session.
/// </summary>
public class Saml2LogoutRequest
{
	private Saml2LogoutRequest(XmlElement element)
	{
		Id = element.GetAttribute("ID");
		Issuer = Saml2Xml.ReadIssuer(element);

		XmlElement nameId = Saml2Xml.GetChild(element, "NameID", Saml2Xml.AssertionNamespace);
		NameId = nameId == null ? null : new Saml2NameIdentifier(nameId.InnerText.Trim());
	}

	/// <summary>Parses the XML of a logout request (the decoded SAMLRequest value).</summary>
	/// <exception cref="FormatException">The XML is not a SAML 2.0 LogoutRequest.</exception>
	public static Saml2LogoutRequest Read(string xml)
	{
		return new Saml2LogoutRequest(Saml2Xml.GetRoot(Saml2Xml.Load(xml), "LogoutRequest"));
	}

	/// <summary>The ID of the request, which the response names in InResponseTo.</summary>
	public string Id { get; }

	/// <summary>The identity provider that sent the request; null when it names none.</summary>
	public EntityId Issuer { get; }

	/// <summary>The user whose session ends; null when the request names none.</summary>
	public Saml2NameIdentifier NameId { get; }

	/// <summary>The relay state the binding carried with the request, if any.</summary>
	public string RelayState { get; set; }
}
