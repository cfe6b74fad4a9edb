/*
 * Password expiry states; Expires is 0 and the rest follow implicitly as 1 to 4.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
    public enum DirectoryPasswordExpirationStatus
    {
        Expires = 0,
        NeverExpires,
        NoExpiryMustBeChanged,
        NoExpirySmartCardRequired,
        NoExpiryInterdomainTrustAccount
    }
}
