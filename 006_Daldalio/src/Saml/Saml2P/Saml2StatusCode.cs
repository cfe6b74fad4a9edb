namespace Daldalio.Saml.Saml2P;

/// <summary>
/// The top-level status codes of SAML 2.0 responses (SAML core, 3.2.2.2).
/// </summary>
public enum Saml2StatusCode
{
	/// <summary>urn:oasis:names:tc:SAML:2.0:status:Success</summary>
	Success,

	/// <summary>urn:oasis:names:tc:SAML:2.0:status:Requester</summary>
	Requester,

	/// <summary>urn:oasis:names:tc:SAML:2.0:status:Responder</summary>
	Responder,

	/// <summary>urn:oasis:names:tc:SAML:2.0:status:VersionMismatch</summary>
	VersionMismatch,
}
