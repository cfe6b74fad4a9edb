/*
 * Serves non-paged pipelined searches: each fetch pulls one batch of raw results from an iterator
 * over the inner source, filters it through the pipeline and hands what survives to the result
 * builder. Batch size follows the running ratio of fetched to visible results, so heavy filtering
 * pulls larger batches, capped at 300 unless the page size is larger. Attribute-scoped and
 * directory synchronization settings pass through to the inner source, and time-limit, referral
 * and synchronization results are copied out once the search is completed. Sync and async fetches
 * follow the same steps.
 */
using System;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Resources;
using System.Threading;
using System.Threading.Tasks;


namespace Daldalio.Adaxes.Adsi.Search
{
    internal class PlainPipelinedSearchResultSource : PipelinedSearchResultSource, IAttributeScopeSearchCapability,
        IDirectorySynchronizationCapability
    {
        public PlainPipelinedSearchResultSource(ClientContext clientContext, ISearchResultSource innerSource)
            : base(clientContext, innerSource)
        {
        }


        /// <summary>
        /// Forwards to the inner source and throws NotSupportedException on both get and set when
        /// it lacks the capability.
        /// </summary>
        public string AttributeScopeQuery
        {
            get
            {
                var search = InnerSource as IAttributeScopeSearchCapability;
                if (search == null)
                {
                    throw new NotSupportedException(AdsiStrings.AttributeScopedQueryNotSupported);
                }
                return search.AttributeScopeQuery;
            }
            set
            {
                var search = InnerSource as IAttributeScopeSearchCapability;
                if (search == null)
                {
                    throw new NotSupportedException(AdsiStrings.AttributeScopedQueryNotSupported);
                }
                search.AttributeScopeQuery = value;
            }
        }


        /// <summary>
        /// Forwards the same way as AttributeScopeQuery, with its own error message.
        /// </summary>
        public AdmDirectorySynchronization DirectorySynchronization
        {
            get
            {
                var search = InnerSource as IDirectorySynchronizationCapability;
                if (search == null)
                {
                    throw new NotSupportedException(AdsiStrings.DirSyncSearchNotSupported);
                }
                return search.DirectorySynchronization;
            }
            set
            {
                var search = InnerSource as IDirectorySynchronizationCapability;
                if (search == null)
                {
                    throw new NotSupportedException(AdsiStrings.DirSyncSearchNotSupported);
                }
                search.DirectorySynchronization = value;
            }
        }


        protected override void OnAfterFetch(SearchFetchingResultBuilder resultBuilder)
        {
            base.OnAfterFetch(resultBuilder);
            // Inner iterator outcomes are copied only on completion, so a fetch that leaves the
            // search open reports none of them.
            if (resultBuilder.IsSearchCompleted)
            {
                if (this.innerIterator.IsTimeLimitExceeded)
                {
                    resultBuilder.SetTimeLimitIsExceeded();
                }
                if (this.innerIterator.SearchReferences.Count > 0)
                {
                    resultBuilder.AddSearchReferences(this.innerIterator.SearchReferences);
                }
                resultBuilder.ResultDirectorySynchronization = this.innerIterator.ResultDirectorySynchronization;
            }
        }


        protected override void Dispose(bool disposing)
        {
            // Nulling the iterator keeps a second Dispose call from disposing it again.
            if (disposing && this.innerIterator != null)
            {
                this.innerIterator.Dispose();
                this.innerIterator = null;
            }

            base.Dispose(disposing);
        }


        protected override void InitInnerSource()
        {
            base.InitInnerSource();
            // The inner size limit is set to 1000 after the base setup, replacing any earlier
            // value; a page size still at 0 then becomes 1000 as well.
            InnerSource.SizeLimit = InnerSearchSizeLimit;
            if (InnerSource.PageSize == 0)
            {
                InnerSource.PageSize = InnerSource.SizeLimit;
            }
            innerIterator = new SearchResultIteratorImpl(InnerSource, false, false);
        }


        protected override void FetchCore(SearchFetchingResultBuilder resultBuilder)
        {
            int count = 0;
            // MaxIterationsCount is 1, so at most one batch is fetched and filtered per call:
            // count++ lets the first check pass with 0 and fails every later one.
            while (!resultBuilder.IsPageFull && !resultBuilder.IsSizeLimitExceeded && count++ < MaxIterationsCount)
            {
                var newCount = CalculateStepSearchResultCount();
                var searchResults = FetchEntriesNonPipelined(newCount);

                // An empty batch ends the call either way; only a completed iterator also marks
                // the search completed, otherwise the builder stays open.
                if (searchResults.Count == 0)
                {
                    if (innerIterator.IsSearchCompleted)
                    {
                        resultBuilder.SetSearchIsCompleted();
                        break;
                    }
                    break;
                }
                // Both counters feed CalculateStepSearchResultCount: fetched counts raw results
                // and visible counts those left after filtering.
                fetchedSearchResultCount += searchResults.Count;
                FilterByPipeline(searchResults);
                visibleSearchResultCount += searchResults.Count;
                if (searchResults.Count > 0)
                {
                    AddSearchResults(searchResults, resultBuilder);
                }


            }
        }

        protected override async Task FetchCoreAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
        {
            // Same single-pass loop as FetchCore, awaiting the inner iterator when no result is at
            // hand.
            for (int i = 0; !resultBuilder.IsPageFull && !resultBuilder.IsSizeLimitExceeded && i < MaxIterationsCount; i++)
            {
                var newCount = CalculateStepSearchResultCount();
                var searchResults = await FetchEntriesNonPipelinedAsync(newCount, cancellationToken);

                if (searchResults.Count == 0)
                {
                    if (innerIterator.IsSearchCompleted)
                    {
                        resultBuilder.SetSearchIsCompleted();
                        break;
                    }
                    break;
                }
                fetchedSearchResultCount += searchResults.Count;
                FilterByPipeline(searchResults);
                visibleSearchResultCount += searchResults.Count;
                if (searchResults.Count > 0)
                {
                    AddSearchResults(searchResults, resultBuilder);
                }
            }
        }

        /// <summary>
        /// A page size above 300 is used as is; otherwise the page size, or 500 when it is 0, is
        /// scaled by fetched/visible and capped at 300. E.g. page size 100 after 200 fetched and 50
        /// visible gives 100 * 201 / 51 = 394, capped to 300; on the first call both counters are
        /// 1, so page size 0 gives 500, capped to 300.
        /// </summary>
        private int CalculateStepSearchResultCount()
        {
            if (PageSize > maxPageSize)
                return PageSize;

            int newCount = DefaultStepCount;
            if (PageSize != 0)
            {
                newCount = PageSize;
            }
            newCount = newCount * fetchedSearchResultCount / visibleSearchResultCount;
            if (newCount > maxPageSize)
                newCount = maxPageSize;
            return newCount;

        }


        private AdmSearchResultCollection FetchEntriesNonPipelined(int count)
        {
            var searchResults = new AdmSearchResultCollection();
            for (int i = 0; i < count; ++i)
            {
                // MoveNext(true) is tried first; when it yields nothing, a request with a page
                // size that already holds results returns them, otherwise MoveNext(false) is tried
                // and the batch ends only if that fails too.
                if (!innerIterator.MoveNext(true) && ((PageSize > 0 && searchResults.Count > 0) || !innerIterator.MoveNext(false)))
                {
                    break;
                }

                searchResults.Add(innerIterator.Current);
            }

            return searchResults;
        }

        private async Task<AdmSearchResultCollection> FetchEntriesNonPipelinedAsync(int count, CancellationToken cancellationToken)
        {
            var searchResults = new AdmSearchResultCollection();
            for (int i = 0; i < count; ++i)
            {
                // Same order as the sync version, with MoveNextAsync and the token for the second
                // attempt.
                if (!innerIterator.MoveNext(true) &&
                    ((PageSize > 0 && searchResults.Count > 0) || !await innerIterator.MoveNextAsync(cancellationToken)))
                {
                    break;
                }

                searchResults.Add(innerIterator.Current);
            }

            return searchResults;
        }

        private const int MaxIterationsCount = 1;
        private const int maxPageSize = 300;
        private const int DefaultStepCount = 500;
        private const int InnerSearchSizeLimit = 1000;

        /// <summary>
        /// Both start at 1, so the first ratio is 1 and the division never sees zero.
        /// </summary>
        private int fetchedSearchResultCount = 1;
        private int visibleSearchResultCount = 1;

        private SearchResultIteratorImpl innerIterator;
    }
}
