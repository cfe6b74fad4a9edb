/*
 * Operators for expiration criteria, laid out as three groups of two.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
	public enum ExpirationOperatorType
	{
		WillExpire,
		Expired,

		HasExpired,
		HasNotExpired,

		NeverExpires,
		Expires
	}
}
