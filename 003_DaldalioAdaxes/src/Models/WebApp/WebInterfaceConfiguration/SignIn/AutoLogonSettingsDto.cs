using System.Xml.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Auto-logon settings.</summary>
public class AutoLogonSettingsDto
{
    /// <summary>Gets auto-logon authentication method.</summary>
    public AutoLogonType LogonType { get; set; }

    /// <summary>Gets or sets a web site authentication configuration name.</summary>
    public string ConfigurationName { get; set; }

    /// <summary>Gets or sets SAML settings.</summary>
    public SignInSamlSettingsDto SamlSettings { get; set; }

    /// <summary>Gets or sets TOTP settings.</summary>
    public SignInTotpSettingsDto TotpSettings { get; set; }
}
