namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Idle sign-out settings.</summary>
public class IdleSignOutSettingsDto
{
    /// <summary>Gets or sets a value indicating whether idle sign-out is enabled.</summary>
    public bool Enabled { get; set; }

    /// <summary>Gets or sets a period of inactivity after which the system will automatically sign the user out.</summary>
    public int? IdlePeriod { get; set; }
}
