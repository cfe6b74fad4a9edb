/*
 * Password expiration state: Expires is 0, and the other four values count upward implicitly.
 */
namespace Daldalio.Adaxes.Models.Directory
{
	public enum DirectoryPasswordExpirationStatus // ADM_PASSWORDEXPIRATIONSTATUS_ENUM
	{
		Expires = 0,
		NeverExpires,
		NoExpiryMustBeChanged,
		NoExpirySmartCardRequired,
		NoExpiryInterdomainTrustAccount
	}
}
