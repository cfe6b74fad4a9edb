using System.Xml;

namespace Daldalio.Saml.Saml2P;

/// <summary>
/// A SAML 2.0 AuthnRequest: asks the identity provider to authenticate the user and to send the
/// response to <see cref="AssertionConsumerServiceUrl"/> over <see cref="Binding"/>.
/// </summary>
public class Saml2AuthenticationRequest
{
	public Saml2AuthenticationRequest()
	{
		Id = Saml2Xml.NewId();
		IssueInstant = DateTime.UtcNow;
	}

	/// <summary>The ID of the request, which the response names in InResponseTo.</summary>
	public string Id { get; }

	public DateTime IssueInstant { get; }

	/// <summary>Where the identity provider sends its response.</summary>
	public Uri AssertionConsumerServiceUrl { get; set; }

	/// <summary>The binding the identity provider uses for its response.</summary>
	public Saml2BindingType? Binding { get; set; }

	/// <summary>The service provider; the request carries no Issuer when null.</summary>
	public EntityId Issuer { get; set; }

	/// <summary>The request as SAML 2.0 XML, not signed.</summary>
	public string ToXml()
	{
		var document = new XmlDocument();
		XmlElement root = document.CreateElement(Saml2Xml.ProtocolPrefix, "AuthnRequest", Saml2Xml.ProtocolNamespace);
		document.AppendChild(root);
		root.SetAttribute("xmlns:" + Saml2Xml.AssertionPrefix, Saml2Xml.AssertionNamespace);
		root.SetAttribute("ID", Id);
		root.SetAttribute("Version", Saml2Xml.Version);
		root.SetAttribute("IssueInstant", Saml2Xml.FormatInstant(IssueInstant));
		if (Binding.HasValue)
		{
			root.SetAttribute("ProtocolBinding", Binding.Value == Saml2BindingType.HttpPost
				? "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST"
				: "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect");
		}
		if (AssertionConsumerServiceUrl != null)
		{
			root.SetAttribute("AssertionConsumerServiceURL", AssertionConsumerServiceUrl.OriginalString);
		}
		if (Issuer != null && !string.IsNullOrEmpty(Issuer.Id))
		{
			XmlElement issuer = document.CreateElement(Saml2Xml.AssertionPrefix, "Issuer", Saml2Xml.AssertionNamespace);
			issuer.InnerText = Issuer.Id;
			root.AppendChild(issuer);
		}
		return Saml2Xml.ToXml(document);
	}
}
