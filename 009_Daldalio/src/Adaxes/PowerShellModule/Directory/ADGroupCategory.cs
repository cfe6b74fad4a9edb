namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Describes the possible Active Directory group categories.
/// </summary>
public enum ADGroupCategory
{
    /// <summary>
    /// Distribution group.
    /// </summary>
    Distribution,

    /// <summary>
    /// Security group.
    /// </summary>
    Security,

    /// <summary>
    /// Microsoft 365 group.
    /// </summary>
    Microsoft365,

    /// <summary>
    /// Mail-enabled security group.
    /// </summary>
    MailEnabledSecurity,

    /// <summary>
    /// Unknown group type.
    /// </summary>
    Unknown
}
