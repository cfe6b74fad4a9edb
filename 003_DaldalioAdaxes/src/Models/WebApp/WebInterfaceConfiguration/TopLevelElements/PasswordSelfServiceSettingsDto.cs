namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Password self-service settings.</summary>
public class PasswordSelfServiceSettingsDto
{
    /// <summary>Gets or sets a value indicating whether allow users to reset their password without signing in first.</summary>
    public bool ForgotPasswordEnabled { get; set; }

    /// <summary>Gets or sets password self-service component settings.</summary>
    public PasswordSelfServiceComponentSettingsDto Settings { get; set; }
}
