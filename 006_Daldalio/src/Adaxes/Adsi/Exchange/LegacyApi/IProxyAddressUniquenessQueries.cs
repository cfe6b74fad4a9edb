using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Represents an object that provides with possibility
	/// to query <a href="https://docs.microsoft.com/en-us/dotnet/api/microsoft.exchange.data.directory.management.proxyaddress"/>.
	/// </summary>
	internal interface IProxyAddressUniquenessQueries
	{
		/// <summary>
		/// Determines whether any other recipient (that is not the one specified by <paramref name="recipientAdsPath"/> argument)
		/// contains the specified proxy address.
		/// </summary>
		bool DoesAnotherRecipientContainProxyAddress(AdsPath recipientAdsPath, string proxyAddress);

		/// <summary>
		/// Returns a dictionary of search results, where the key is proxy address
		/// and the value are search results (a <see cref="AdmSearchResult"/>) with recipients that have such proxy address.
		/// </summary>
		/// <remarks>
		/// The results include all recipient types except from the specified one (see <paramref name="recipientAdsPath"/>).
		/// </remarks>
		IDictionary<string, AdmSearchResult> GetAnotherRecipientsWithProxyAddresses(AdsPath recipientAdsPath, ICollection<string> proxyAddresses);
	}
}
