namespace Daldalio.Saml;

/// <summary>
/// The SAML 2.0 bindings that carry messages between the service provider and the identity
/// provider.
/// </summary>
public enum Saml2BindingType
{
	/// <summary>urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect</summary>
	HttpRedirect = 1,

	/// <summary>urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST</summary>
	HttpPost = 2,
}
