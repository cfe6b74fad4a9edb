namespace Daldalio.Saml.Configuration;

/// <summary>
/// The settings of an identity provider: where it signs users in, whether it may send responses
/// that answer no request, and the keys its responses are signed with.
/// </summary>
public class IdentityProviderOptions
{
	/// <summary>
	/// The entity ID of the identity provider; when set, a response or assertion issued by
	/// another party is refused.
	/// </summary>
	public EntityId EntityId { get; set; }

	public Uri SingleSignOnServiceUrl { get; set; }

	/// <summary>
	/// Whether a response that answers no request of this service provider (IdP-initiated
	/// sign-in) is accepted.
	/// </summary>
	public bool AllowUnsolicitedAuthnResponse { get; set; }

	public SigningKeyCollection SigningKeys { get; } = new SigningKeyCollection();
}
