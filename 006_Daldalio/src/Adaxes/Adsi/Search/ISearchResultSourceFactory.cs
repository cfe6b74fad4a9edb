/*
 * Creates a result source from search parameters and client context, with a pipelined flag
 * matching the source's read-only Pipelined property.
 */
#nullable disable
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Adsi.Search;

internal interface ISearchResultSourceFactory
{
	Criteria ExtraCriteria { get; set; }

	ISearchResultSource CreateSource(SearchParameters searchParameters, ClientContext clientContext, bool pipelined);
}
