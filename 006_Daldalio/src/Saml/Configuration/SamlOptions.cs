namespace Daldalio.Saml.Configuration;

/// <summary>
/// The settings of one SAML exchange: this service provider and the identity provider it trusts.
/// </summary>
public class SamlOptions
{
	public SamlOptions(ServiceProviderOptions serviceProvider, IdentityProviderOptions identityProvider)
	{
		ServiceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
		IdentityProvider = identityProvider ?? throw new ArgumentNullException(nameof(identityProvider));
	}

	public ServiceProviderOptions ServiceProvider { get; }

	public IdentityProviderOptions IdentityProvider { get; }
}
