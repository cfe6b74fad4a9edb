/*
 * Cursor over directory search results: callers set base path, criteria, scope, limits, sort,
 * paging size and properties to load, then call FetchNext or FetchNextAsync and read
 * CurrentResult. The settings follow the ADSI search preferences, such as alias dereferencing,
 * referral chasing and security masks.
 */
#nullable disable
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Search;

internal interface ISearchResultSource
{
	AdsPath BaseObjectPath { get; set; }

	ClientContext ClientContext { get; }

	TimeSpan ClientTimeout { get; set; }

	SearchFetchingResult CurrentResult { get; }

	ADS_DEREFENUM DerefAlias { get; set; }

	AdmExtendedDN ExtendedDN { get; set; }

	Criteria Criteria { get; set; }

	int PageSize { get; set; }

	/// <summary>
	/// Pipelined has no setter; the mode is chosen when ISearchResultSourceFactory.CreateSource is
	/// called with its pipelined argument.
	/// </summary>
	bool Pipelined { get; }

	/// <summary>
	/// PropertiesToLoad has no setter, so callers add names to the returned StringCollection rather
	/// than replacing it.
	/// </summary>
	StringCollection PropertiesToLoad { get; }

	bool PropertyNamesOnly { get; set; }

	ADS_CHASE_REFERRALS_ENUM ReferralChasing { get; set; }

	ADS_SCOPEENUM SearchScope { get; set; }

	ADS_SECURITY_INFO_ENUM SecurityMasks { get; set; }

	TimeSpan ServerTimeLimit { get; set; }

	int SizeLimit { get; set; }

	AdmSortOption Sort { get; set; }

	/// <summary>
	/// IDirectoryConnector.CreateSearchResultSource also yields an ISearchResultSource, so a source
	/// and its preferred connector share these types.
	/// </summary>
	IDirectoryConnector PreferredConnector { get; set; }

	bool FetchNext();

	Task<bool> FetchNextAsync(CancellationToken cancellationToken);

	void Reset();

	void SetSharedData(SearchResultSourceSharedData value);
}
