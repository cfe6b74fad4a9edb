namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>SAML 2.0 sign-in settings.</summary>
public class SignInSamlSettingsDto
{
    /// <summary>Gets or sets service provider entity ID.</summary>
    public string EntityId { get; set; }

    /// <summary>Gets or sets identity provider entity ID.</summary>
    public string ProviderEntityId { get; set; }

    /// <summary>Gets or sets identity provider sign-in URL.</summary>
    public string ProviderSignInUrl { get; set; }

    /// <summary>Gets or sets identity provider sign-out URL.</summary>
    public string ProviderSignOutUrl { get; set; }

    /// <summary>Gets or sets identity provider X.509 PEM certificate.</summary>
    public string ProviderCertificate { get; set; }
}
