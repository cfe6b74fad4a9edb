using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Creates search result sources whose results are retrieved from the
    /// lists of results. Each list is produced by another,
    /// nested, search result source.
    /// </summary>
    internal class AggregateSearchResultSourceFactory : SearchResultSourceFactoryBase
    {
        #region Instance members

        private readonly IList<SearchParameters> innerParametersList;
        private readonly bool trackDuplicates;
        private readonly bool simultaneousSearchesAllowed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateSearchResultSourceFactory"/> class.
        /// </summary>
        /// <param name="innerParametersList">The set of search parameters for nested search result sources. The searches take place in the order that the collection defines.</param>
        /// <param name="trackDuplicates">Whether duplicates search results should be discarded.</param>
        /// <param name="simultaneousSearchesAllowed">Whether nested search result sources may be searched simultaneously.</param>
        public AggregateSearchResultSourceFactory(IList<SearchParameters> innerParametersList, bool trackDuplicates, bool simultaneousSearchesAllowed = false)
        {
            this.innerParametersList = innerParametersList;
            this.trackDuplicates = trackDuplicates;
            this.simultaneousSearchesAllowed = simultaneousSearchesAllowed;
        }
        #endregion

        protected override ISearchResultSource CreateNonPipelinedSource(SearchParameters searchParameters, ClientContext clientContext)
        {
            // Each inner search may use its own factory; the default factory is used when none is
            // set.
            List<ISearchResultSource> innerSources = new List<ISearchResultSource>(this.innerParametersList.Count);
            try
            {
                foreach (SearchParameters innerParameters in this.innerParametersList)
                {
                    ISearchResultSourceFactory factory = innerParameters.SearchResultSourceFactory ?? DefaultSearchResultSourceFactory.Instance;
                    // Inner sources are always created non-pipelined, whatever the outer request
                    // is.
                    innerSources.Add(factory.CreateSource(innerParameters, clientContext, pipelined: false));
                }

                return new AggregateSearchResultSource(innerSources, this.simultaneousSearchesAllowed, this.trackDuplicates, clientContext);
            }
            catch(System.Exception)
            {
                // Adaxes COM component does not hold a reference to the IDisposable
                // instance and will not release it by its own, so make sure we
                // release resources when an exception is thrown.

                foreach (ISearchResultSource source in innerSources)
                {
                    (source as System.IDisposable)?.Dispose();
                }

                throw;
            }
        }
    }
}
