namespace Daldalio.Adaxes.Web.Configurator.Configuration.Dto;

/// <summary>
/// The saml identity provider information.
/// </summary>
public class SamlIdentityProviderInfoDto
{
    private readonly string providerEntityId;
    private readonly string providerSignInUrl;
    private readonly string providerSignOutUrl;
    private readonly string providerCertificate;

    /// <summary>
    /// An immutable holder for an identity provider's entity id, sign-in and sign-out URLs and
    /// certificate. Values are stored exactly as passed, without any validation.
    /// </summary>
    public SamlIdentityProviderInfoDto(string providerEntityId, string providerSignInUrl, string providerSignOutUrl, string providerCertificate)
    {
        this.providerEntityId = providerEntityId;
        this.providerSignInUrl = providerSignInUrl;
        this.providerSignOutUrl = providerSignOutUrl;
        this.providerCertificate = providerCertificate;
    }

    /// <summary>
    /// Gets the value of Provider Unique Identifier.
    /// </summary>
    public string ProviderEntityId => this.providerEntityId;

    /// <summary>
    /// Gets the value of URL of single sign on service provided the Identity Provider.
    /// </summary>
    public string ProviderSignInUrl => this.providerSignInUrl;

    /// <summary>
    /// Gets the value of URL of single logout service provided by the Identity Provider.
    /// </summary>
    public string ProviderSignOutUrl => this.providerSignOutUrl;

    /// <summary>
    /// Gets the value of X509 Certificate, reported by the Identity Provider.
    /// </summary>
    public string ProviderCertificate => this.providerCertificate;
}
