using System.Xml;

namespace Daldalio.Saml.Saml2P;

/// <summary>
/// A SAML 2.0 LogoutResponse that answers an identity provider's logout request.
/// </summary>
public class Saml2LogoutResponse
{
	public Saml2LogoutResponse(Saml2StatusCode status)
	{
		Status = status;
		Id = Saml2Xml.NewId();
		IssueInstant = DateTime.UtcNow;
	}

	public Saml2StatusCode Status { get; }

	public string Id { get; }

	public DateTime IssueInstant { get; }

	/// <summary>The ID of the logout request this response answers.</summary>
	public string InResponseTo { get; set; }

	/// <summary>The relay state to send back with the response, if any.</summary>
	public string RelayState { get; set; }

	/// <summary>The service provider; the response carries no Issuer when null.</summary>
	public EntityId Issuer { get; set; }

	/// <summary>The response as SAML 2.0 XML, not signed.</summary>
	public string ToXml()
	{
		var document = new XmlDocument();
		XmlElement root = document.CreateElement(Saml2Xml.ProtocolPrefix, "LogoutResponse", Saml2Xml.ProtocolNamespace);
		document.AppendChild(root);
		root.SetAttribute("xmlns:" + Saml2Xml.AssertionPrefix, Saml2Xml.AssertionNamespace);
		root.SetAttribute("ID", Id);
		root.SetAttribute("Version", Saml2Xml.Version);
		root.SetAttribute("IssueInstant", Saml2Xml.FormatInstant(IssueInstant));
		if (!string.IsNullOrEmpty(InResponseTo))
		{
			root.SetAttribute("InResponseTo", InResponseTo);
		}
		if (Issuer != null && !string.IsNullOrEmpty(Issuer.Id))
		{
			XmlElement issuer = document.CreateElement(Saml2Xml.AssertionPrefix, "Issuer", Saml2Xml.AssertionNamespace);
			issuer.InnerText = Issuer.Id;
			root.AppendChild(issuer);
		}
		XmlElement status = document.CreateElement(Saml2Xml.ProtocolPrefix, "Status", Saml2Xml.ProtocolNamespace);
		XmlElement statusCode = document.CreateElement(Saml2Xml.ProtocolPrefix, "StatusCode", Saml2Xml.ProtocolNamespace);
		statusCode.SetAttribute("Value", Saml2StatusCodeNames.ToUri(Status));
		status.AppendChild(statusCode);
		root.AppendChild(status);
		return Saml2Xml.ToXml(document);
	}
}
