/*
 * Declares group member queries, direct or all, with optional ADS paths and cancellation, a
 * membership filter over DNs, a per-domain check, and parent-group GUID lookup.
 */
using System.Collections.Generic;
using System.Threading;

namespace Daldalio.Adaxes.Adsi
{
	internal interface IDirectoryGroupMemberQueries
	{
		// returns (kv.key - object guid, kv.value - object adspath).
		IDictionary<System.Guid, AdsPath> GetMembers(bool directOnly, bool includeAdsPath, 
			bool removeSelfFromResult, CancellationToken cancellationToken);

		/// <summary>
		/// Takes and returns DNs as strings, so the result is a subset of the input forms.
		/// </summary>
		ICollection<string> FilterByMembership(ICollection<string> objectDNs, bool directOnly);

		bool CanHaveMembersInDomain(string domainName);
	}

	internal interface IDirectoryGroupMembershipQueries
	{
		System.Guid[] GetParentGroupGuids(bool directOnly);
	}
}
