// A stand-in for the maker's SAML metadata library (Daldalio.Saml.Metadata), which is not available:
// an identity provider's entity as its SAML 2.0 metadata describes it, holding only what
// IdentityProviderOptions.ReadFromMetadata reads.
using System;
using System.Collections.Generic;

namespace Daldalio.Saml.Metadata
{
	public class EntityDescriptor
	{
		internal EntityDescriptor(
			string entityId,
			Uri singleSignOnServiceUrl,
			Uri singleLogoutServiceResponseUrl,
			IList<byte[]> signingCertificates)
		{
			EntityId = entityId;
			SingleSignOnServiceUrl = singleSignOnServiceUrl;
			SingleLogoutServiceResponseUrl = singleLogoutServiceResponseUrl;
			SigningCertificates = signingCertificates;
		}

		/// <summary>The entityID of the identity provider.</summary>
		public string EntityId { get; }

		/// <summary>The Location of its SingleSignOnService (the HTTP-POST one where it has one).</summary>
		public Uri SingleSignOnServiceUrl { get; }

		/// <summary>
		/// The ResponseLocation (else the Location) of its SingleLogoutService (the HTTP-POST one where
		/// it has one); null when it has none.
		/// </summary>
		public Uri SingleLogoutServiceResponseUrl { get; }

		/// <summary>The DER data of the X.509 certificates of its signing keys, in metadata order.</summary>
		public IList<byte[]> SigningCertificates { get; }
	}
}
