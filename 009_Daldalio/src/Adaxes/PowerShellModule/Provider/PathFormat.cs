namespace Daldalio.Adaxes.PowerShellModule.Provider;

/// <summary>
/// Describes distinguished names format.
/// </summary>
public enum PathFormat
{
    /// <summary>
    /// LDAP format (X.500, RFC 2253).
    /// </summary>
    X500,

    /// <summary>
    /// Canonical name format.
    /// </summary>
    Canonical
}
