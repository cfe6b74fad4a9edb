using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Daldalio.Saml.Configuration;
using Daldalio.Saml.Tokens;

namespace Daldalio.Saml.Saml2P;

/// <summary>
/// Checks a SAML 2.0 response against the settings of the exchange and reads the user it
/// vouches for.
/// </summary>
public static class Saml2ResponseHelper
{
	/// <summary>How far the clocks of the identity provider and of this computer may differ.</summary>
	private static readonly TimeSpan AllowedClockSkew = TimeSpan.FromMinutes(5);

	/// <summary>
	/// The NameID of the subject of the response's assertion, once the response is found to be
	/// trusted: its status is Success, it is signed (the response or its assertion) by one of
	/// the identity provider's signing keys, it answers a request or unsolicited responses are
	/// allowed, the issuer and audience match the settings where these name them, and the
	/// assertion is within its validity period.
	/// </summary>
	/// <exception cref="InvalidOperationException">The response is not to be trusted or names no user.</exception>
	public static string GetNameIdentifier(Saml2Response response, SamlOptions options)
	{
		if (response == null)
		{
			throw new ArgumentNullException(nameof(response));
		}
		if (options == null)
		{
			throw new ArgumentNullException(nameof(options));
		}

		if (!Saml2StatusCodeNames.TryParse(response.StatusCodeUri, out Saml2StatusCode status) || status != Saml2StatusCode.Success)
		{
			throw new InvalidOperationException(string.IsNullOrEmpty(response.StatusMessage)
				? "The identity provider did not sign the user in (status " + (response.StatusCodeUri ?? "missing") + ")."
				: response.StatusMessage);
		}

		if (string.IsNullOrEmpty(response.InResponseTo) && !options.IdentityProvider.AllowUnsolicitedAuthnResponse)
		{
			throw new InvalidOperationException("The response answers no request, and unsolicited responses are not allowed.");
		}

		CheckIssuer(response.Issuer, options.IdentityProvider);

		List<X509Certificate2> signingCertificates = options.IdentityProvider.SigningKeys
			.Select(key => key.CreateCertificate())
			.ToList();
		if (signingCertificates.Count == 0)
		{
			throw new InvalidOperationException("No signing key of the identity provider is configured.");
		}

		bool responseSigned = CheckSignatureIfPresent(response.Element, signingCertificates);

		if (Saml2Xml.GetChild(response.Element, "EncryptedAssertion", Saml2Xml.AssertionNamespace) != null)
		{
			throw new NotSupportedException("Encrypted assertions are not supported.");
		}
		XmlElement assertion = Saml2Xml.GetChild(response.Element, "Assertion", Saml2Xml.AssertionNamespace)
			?? throw new InvalidOperationException("The response holds no assertion.");

		bool assertionSigned = CheckSignatureIfPresent(assertion, signingCertificates);
		if (!responseSigned && !assertionSigned)
		{
			throw new InvalidOperationException("Neither the response nor its assertion is signed.");
		}

		CheckIssuer(Saml2Xml.ReadIssuer(assertion), options.IdentityProvider);
		CheckConditions(assertion, options.ServiceProvider);

		XmlElement subject = Saml2Xml.GetChild(assertion, "Subject", Saml2Xml.AssertionNamespace);
		XmlElement nameId = subject == null ? null : Saml2Xml.GetChild(subject, "NameID", Saml2Xml.AssertionNamespace);
		string value = nameId?.InnerText.Trim();
		if (string.IsNullOrEmpty(value))
		{
			throw new InvalidOperationException("The assertion names no subject.");
		}
		return value;
	}

	private static void CheckIssuer(EntityId issuer, IdentityProviderOptions identityProvider)
	{
		if (issuer != null && identityProvider.EntityId != null && !string.IsNullOrEmpty(identityProvider.EntityId.Id)
			&& !string.Equals(issuer.Id, identityProvider.EntityId.Id, StringComparison.Ordinal))
		{
			throw new InvalidOperationException("The response was issued by '" + issuer.Id + "', not by the configured identity provider.");
		}
	}

	/// <summary>
	/// False when the element carries no signature; true when its signature covers the element
	/// itself (a single reference to its ID) and checks with one of the certificates.
	/// </summary>
	/// <exception cref="InvalidOperationException">The signature is present but does not check.</exception>
	private static bool CheckSignatureIfPresent(XmlElement element, IList<X509Certificate2> certificates)
	{
		XmlElement signature = Saml2Xml.GetChild(element, "Signature", SignedXml.XmlDsigNamespaceUrl);
		if (signature == null)
		{
			return false;
		}

		string id = element.GetAttribute("ID");
		var signedXml = new SignedXml(element);
		try
		{
			signedXml.LoadXml(signature);
		}
		catch (CryptographicException e)
		{
			throw new InvalidOperationException("The signature of the " + element.LocalName + " is malformed.", e);
		}

		// Only a signature over this very element is accepted, so that a signed element cannot
		// be moved under another one.
		if (string.IsNullOrEmpty(id) || signedXml.SignedInfo.References.Count != 1
			|| ((Reference)signedXml.SignedInfo.References[0]).Uri != "#" + id)
		{
			throw new InvalidOperationException("The signature of the " + element.LocalName + " does not cover it.");
		}

		foreach (X509Certificate2 certificate in certificates)
		{
			try
			{
				if (signedXml.CheckSignature(certificate, true))
				{
					return true;
				}
			}
			catch (CryptographicException)
			{
				// A reference that cannot be resolved or a key of another type: try the next key.
			}
		}
		throw new InvalidOperationException("The signature of the " + element.LocalName + " does not match any signing key of the identity provider.");
	}

	private static void CheckConditions(XmlElement assertion, ServiceProviderOptions serviceProvider)
	{
		XmlElement conditions = Saml2Xml.GetChild(assertion, "Conditions", Saml2Xml.AssertionNamespace);
		if (conditions == null)
		{
			return;
		}

		DateTime now = DateTime.UtcNow;
		string notBefore = conditions.GetAttribute("NotBefore");
		if (!string.IsNullOrEmpty(notBefore) && now + AllowedClockSkew < Saml2Xml.ParseInstant(notBefore))
		{
			throw new InvalidOperationException("The assertion is not valid yet.");
		}
		string notOnOrAfter = conditions.GetAttribute("NotOnOrAfter");
		if (!string.IsNullOrEmpty(notOnOrAfter) && now - AllowedClockSkew >= Saml2Xml.ParseInstant(notOnOrAfter))
		{
			throw new InvalidOperationException("The assertion has expired.");
		}

		if (serviceProvider.EntityId == null || string.IsNullOrEmpty(serviceProvider.EntityId.Id))
		{
			return;
		}
		foreach (XmlNode node in conditions.ChildNodes)
		{
			if (node is XmlElement restriction && restriction.LocalName == "AudienceRestriction"
				&& restriction.NamespaceURI == Saml2Xml.AssertionNamespace)
			{
				bool listed = restriction.ChildNodes.OfType<XmlElement>().Any(audience =>
					audience.LocalName == "Audience" && audience.NamespaceURI == Saml2Xml.AssertionNamespace
					&& string.Equals(audience.InnerText.Trim(), serviceProvider.EntityId.Id, StringComparison.Ordinal));
				if (!listed)
				{
					throw new InvalidOperationException("The assertion is meant for another audience than '" + serviceProvider.EntityId.Id + "'.");
				}
			}
		}
	}
}
