/*
 * Serves one offset/length page of search results at a time while the command pipeline hides some
 * raw results, and keeps per-search state between page requests in a static cache keyed by a Guid
 * that goes back to the caller as the paging cookie. OnBeforeFetch must run first: it requires
 * PagingInfo and finds or creates the cached PagedSearchInfo, which records hidden raw 1-based
 * indexes and how far the raw stream has been filtered. FetchCore then skips raw results up to the
 * requested position, filtering only the stretch not yet recorded, and fills the page from batches
 * that grow with the share of hidden results.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.CommandPipeline;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Resources;
using Task = System.Threading.Tasks.Task;


namespace Daldalio.Adaxes.Adsi.Search
{
    internal class PagedPipelinedSearchResultSource : PipelinedSearchResultSource, IPagedSearchCapability
    {
        public PagedPipelinedSearchResultSource(ClientContext clientContext, ISearchResultSource innerSource)
            : base(clientContext, innerSource)
        {
        }


        /// <summary>
        /// Must be set before fetching; Offset and Length choose the page, and the cookie links the
        /// request to an earlier search.
        /// </summary>
        public AdmSearchPagingInfo PagingInfo
        {
            get { return this.pagingInfo; }
            set { this.pagingInfo = value; }
        }


        protected override void Dispose(bool disposing)
        {
            // Nulling the iterator after disposal keeps a second Dispose call from disposing it
            // again.
            if (disposing && this.innerIterator != null)
            {
                this.innerIterator.Dispose();
                this.innerIterator = null;
            }
            base.Dispose(disposing);
        }


        protected override void OnBeforeFetch()
        {
            base.OnBeforeFetch();
            if (this.pagingInfo == null)
            {
                throw new InvalidOperationException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorFetcherForPagedSearchOnlyTemplate,
                    typeof(PagedPipelinedSearchResultSource).FullName));
            }
            // Only the first fetch on this instance resolves the cookie; later fetches reuse the
            // same search state.
            if (this.searchInfo == null)
            {
                byte[] cookieToken = this.pagingInfo.GetCookie();

                if (cookieToken != null)
                {
                    // new Guid(byte[]) throws ArgumentException unless the cookie is exactly 16
                    // bytes, and that case is treated like having no cookie.
                    try
                    {
                        this.searchId = new Guid(cookieToken);
                        this.searchInfo = (PagedSearchInfo)searchInfoCache.GetItem(this.searchId);
                    }
                    catch (ArgumentException)
                    {
                        //  Invalid guid
                    }
                }
                // Reached with no cookie, a malformed one, or one whose lookup yielded null, so a
                // fresh search state is started and registered under a new id.
                if (this.searchInfo == null)
                {
                    this.searchId = Guid.NewGuid();
                    this.searchInfo = new PagedSearchInfo();
                    searchInfoCache.AddItem(this.searchId, this.searchInfo);
                }
            }
        }


        protected override SearchFetchingResultBuilder CreateResultBuilder()
        {
            // The size limit is raised to at least the page length, e.g. Length 50 and SizeLimit
            // 20 give a builder with page size 50 and limit 50, for which the builder never
            // reports the limit as reached.
            return new SearchFetchingResultBuilder(this.pagingInfo.Length, Math.Max(this.SizeLimit, this.pagingInfo.Length));
        }


        protected override void InitInnerSource()
        {
            base.InitInnerSource();
            // The inner page size follows the requested length but is capped at 999, e.g. Length
            // 2000 gives inner pages of 999.
            InnerSource.PageSize = Math.Min(this.pagingInfo.Length, 999);
            this.innerIterator = new SearchResultIteratorImpl(InnerSource, false, false);
        }


        protected override void FetchCore(SearchFetchingResultBuilder resultBuilder)
        {
            //  Pass necessary count of search results and fill the cache by invisible elements information
            int neededIndex = this.searchInfo.CorrectIndex(this.pagingInfo.Offset);
            // Raw indexes up to this value already had their hidden items recorded, so they can be
            // read past without filtering.
            int lastIndexProcessedValue = this.searchInfo.LastIndexProcessed;

            int currentIndex = 1;
            // Indexes are 1-based; e.g. neededIndex 40 with lastIndexProcessedValue 25 gives
            // firstIndex 26, so raw results 1 to 25 are skipped unfiltered and 26 to 39 are
            // filtered below. If the iterator ends early, currentIndex stays below firstIndex.
            int firstIndex = Math.Min(neededIndex, lastIndexProcessedValue + 1);
            for (; currentIndex < firstIndex && innerIterator.MoveNext(); ++currentIndex)
            {
            }
            if (currentIndex < neededIndex)
            {
                // Filters the unrecorded stretch before the page so its hidden items get stored;
                // neededIndex is recomputed after each batch because CorrectIndex reads the
                // recorded state, and an empty batch means the raw results ran out.
                while (currentIndex < neededIndex)
                {
                    var searchResults = new AdmSearchResultCollection();
                    int firstIndexOfCurrentStep = currentIndex;
                    for (; currentIndex < neededIndex && innerIterator.MoveNext(); ++currentIndex)
                    {
                        searchResults.Add(innerIterator.Current);
                    }
                    if (searchResults.Count == 0) break;
                    var filteredSearchResults = new AdmSearchResultCollection(searchResults);
                    FilterByPipeline(filteredSearchResults);
                    var invisibleElements = DetermineInvisibleElements(searchResults, filteredSearchResults, firstIndexOfCurrentStep);
                    // The range is start-inclusive and end-exclusive, and the last argument is the
                    // last raw index read, e.g. 14 results from index 26 record 26 to 40 with last
                    // index 39.
                    searchInfo.AddInvisibleElements(
                        invisibleElements,
                        firstIndexOfCurrentStep,
                        firstIndexOfCurrentStep + searchResults.Count,
                        currentIndex - 1);

                    neededIndex = this.searchInfo.CorrectIndex(this.pagingInfo.Offset);
                }
            }

            //  Perform base fetching
            int count = this.pagingInfo.Length;
            // Loops until the page is full; an empty batch ends the loop only when the search is
            // completed, otherwise it waits one millisecond and polls again.
            while (!resultBuilder.IsPageFull)
            {
                var details = new AdmSearchResultCollection();
                int firstIndexOfStep = currentIndex;

                for (int remaining = count; remaining != 0 && innerIterator.MoveNext(); --remaining)
                {
                    details.Add(innerIterator.Current);
                    currentIndex++;
                }
                if (details.Count == 0)
                {
                    if (innerIterator.IsSearchCompleted) break;
                    Thread.Sleep(1);
                    continue;
                }

                AdmSearchResultCollection filteredDetails = new AdmSearchResultCollection(details);
                FilterByPipeline(filteredDetails);

                var invisibleElements = DetermineInvisibleElements(details, filteredDetails, firstIndexOfStep);
                // Hidden items of page batches are recorded too, so a later request with the same
                // cookie can place its offset.
                searchInfo.AddInvisibleElements(invisibleElements, firstIndexOfStep, firstIndexOfStep + details.Count, currentIndex - 1);

                // Batch size grows with the raw-to-visible ratio, at most fivefold per step, and
                // the next count is count*step capped at 500; e.g. 100 raw with 19 visible gives
                // step 101/20 = 5 and next count 500, while 100 raw all visible gives step 1 and
                // keeps 100.
                int step = (details.Count + 1) / (filteredDetails.Count + 1);
                step = Math.Min(step, 5);
                count = Math.Min(count * step, 500);

                foreach (AdmSearchResult detail in filteredDetails)
                {
                    // Visible results beyond the end of the page are dropped.
                    if (resultBuilder.IsPageFull) break;
                    resultBuilder.AddSearchResult(detail);
                }
            }

            // Completion is set whenever the loop ends, whether the page filled or the raw results
            // ran out.
            resultBuilder.SetSearchIsCompleted();
            resultBuilder.ResultDirectorySynchronization = innerIterator.ResultDirectorySynchronization;

            // The returned cookie is the search id's 16 bytes, so a follow-up request passing it
            // back reaches the same cached state while the cache still holds it.
            resultBuilder.ResultPagingInfo = new AdmSearchPagingInfo(
                this.pagingInfo.Offset,
                this.pagingInfo.Length,
                this.searchId.ToByteArray());
        }

        protected override Task FetchCoreAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
        {
            // Runs the synchronous fetch and returns an already completed task; the cancellation
            // token is not observed.
            FetchCore(resultBuilder);
            return Task.FromResult(0);
        }


        /// <summary>
        /// Shared by every instance so that separate page requests carrying the same cookie reach
        /// the same PagedSearchInfo; the cache is built with a five-minute TimeSpan.
        /// </summary>
        private static readonly ObjectCache<Guid, PipelinedSearchInfo> searchInfoCache =
            new ObjectCache<Guid, PipelinedSearchInfo>(TimeSpan.FromMinutes(5), true);


        /// <summary>
        /// Adds the highest raw index already filtered; it locks itself because concurrent requests
        /// with the same cookie can share one cached instance.
        /// </summary>
        private class PagedSearchInfo : PipelinedSearchInfo
        {
            public int LastIndexProcessed
            {
                get
                {
                    lock (this)
                    {
                        return this.lastIndexProcessed;
                    }
                }
            }


            public void AddInvisibleElements(ICollection<int> invisibleItems, int startIndex, int endIndex, int lastIndexProcessedValue)
            {
                lock (this)
                {
                    AddInvisibleElements(invisibleItems, startIndex, endIndex);
                    // lastIndexProcessed only moves forward, so a request that filtered a shorter
                    // stretch cannot shrink what another one recorded.
                    if (this.lastIndexProcessed < lastIndexProcessedValue)
                    {
                        this.lastIndexProcessed = lastIndexProcessedValue;
                    }
                }
            }


            private int lastIndexProcessed;
        }


        private SearchResultIteratorImpl innerIterator;
        /// <summary>
        /// searchId is what goes back as the cookie, and searchInfo is the cached state stored
        /// under it.
        /// </summary>
        private AdmSearchPagingInfo pagingInfo;
        private Guid searchId;
        private PagedSearchInfo searchInfo;
    }
}
