using Daldalio.Saml.Metadata;
using Daldalio.Saml.Tokens;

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

	/// <summary>Where the identity provider takes responses to its logout requests; null when it names none.</summary>
	public Uri SingleLogoutServiceResponseUrl { get; set; }

	/// <summary>
	/// Whether a response that answers no request of this service provider (IdP-initiated
	/// sign-in) is accepted.
	/// </summary>
	public bool AllowUnsolicitedAuthnResponse { get; set; }

	public SigningKeyCollection SigningKeys { get; } = new SigningKeyCollection();

	/// <summary>The settings that the metadata of an identity provider describes.</summary>
	public static IdentityProviderOptions ReadFromMetadata(EntityDescriptor entity)
	{
		if (entity == null)
		{
			throw new ArgumentNullException(nameof(entity));
		}

		var options = new IdentityProviderOptions
		{
			EntityId = new EntityId(entity.EntityId),
			SingleSignOnServiceUrl = entity.SingleSignOnServiceUrl,
			SingleLogoutServiceResponseUrl = entity.SingleLogoutServiceResponseUrl,
		};
		foreach (byte[] certificate in entity.SigningCertificates)
		{
			options.SigningKeys.AddConfiguredKey(new X509RawDataKeyIdentifierClause(certificate));
		}
		return options;
	}
}
