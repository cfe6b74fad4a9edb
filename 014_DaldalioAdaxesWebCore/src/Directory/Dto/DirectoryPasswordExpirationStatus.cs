namespace Daldalio.Adaxes.Web.Core.Directory.Dto;

/// <summary>
/// Represents a directory password expiration status code.
/// </summary>
public enum DirectoryPasswordExpirationStatus
{
    /// <summary>
    /// The password expires.
    /// </summary>
    Expires = 0,

    /// <summary>
    /// The password never expires.
    /// </summary>
    NeverExpires = 1,

    /// <summary>
    /// No expiry, password must be changed.
    /// </summary>
    NoExpiryMustBeChanged = 2,

    /// <summary>
    /// No expiry, smart card required.
    /// </summary>
    NoExpirySmartCardRequired = 3,

    /// <summary>
    /// No expiry, inter-domain trust account.
    /// </summary>
    NoExpiryInterdomainTrustAccount = 4,
}
