using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Approval authentication settings.</summary>
public class SignInTotpSettingsDto
{
    /// <summary>Gets or sets a value indicating whether approval authentication is enabled.</summary>
    public bool Enabled { get; set; }

    /// <summary>Gets or sets a TOTP application settings.</summary>
    public ADM_TOTPENROLLMENTAPPLICATION_ENUM? TotpApplication { get; set; }
}
