/*
 * Virtual-list-view paging over an inner source whose rows are filtered by the pipeline, so some
 * directory rows never reach the client. Per-search state lives in a VlvSearchInfo kept in a
 * static cache under a GUID, and that GUID's bytes go back to the client as the context of the
 * result VLV, so the next page request finds the same state. OnBeforeFetch validates and
 * normalizes the request and then finds or creates that state. FetchCore picks the directory
 * offset, and FetchSearchResults requests windows widened for known invisible rows, keeps
 * requesting further rows until the page is full or the end is reached, and reports totals and
 * offsets in client terms.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Adsi.Search
{
    internal class VlvPipelinedSearchResultSource : PipelinedSearchResultSource, IVlvSearchCapability
    {
        /// <summary>
        /// Immutable bundle of one inner-source response: the entries, search references, the VLV
        /// the directory returned, and the size and time limit flags.
        /// </summary>
        private class VlvSearchResults
        {
            private readonly AdmSearchResultCollection entries;
            private readonly List<ICollection<Uri>> searchReferences;
            private readonly AdmDirectoryVirtualListView vlv;
            private readonly bool isSizeLimitExceeded;
            private readonly bool isTimeLimitExceeded;

            public VlvSearchResults(
                AdmSearchResultCollection entries,
                List<ICollection<Uri>> searchReferences,
                AdmDirectoryVirtualListView vlv,
                bool isSizeLimitExceeded,
                bool isTimeLimitExceeded)
            {
                this.entries = entries;
                this.searchReferences = searchReferences;
                this.vlv = vlv;
                this.isSizeLimitExceeded = isSizeLimitExceeded;
                this.isTimeLimitExceeded = isTimeLimitExceeded;
            }

            public AdmSearchResultCollection Entries
            {
                get { return this.entries; }
            }

            public List<ICollection<Uri>> SearchReferences
            {
                get { return this.searchReferences; }
            }

            public AdmDirectoryVirtualListView Vlv
            {
                get { return this.vlv; }
            }

            public bool IsSizeLimitExceeded
            {
                get { return this.isSizeLimitExceeded; }
            }

            public bool IsTimeLimitExceeded
            {
                get { return this.isTimeLimitExceeded; }
            }
        }

        /// <summary>
        /// Per-search state shared through the static cache, so several requests carrying the same
        /// context may reach one instance at once; the members shown here take lock(this) around
        /// their reads and writes.
        /// </summary>
        private class VlvSearchInfo : PipelinedSearchInfo
        {
            private byte[] directoryContextId;

            /// <summary>
            /// Approximate total from the latest directory response; it still counts invisible
            /// rows, which FetchSearchResults and FetchCore subtract.
            /// </summary>
            private int total;

            public int Total
            {
                get
                {
                    lock (this)
                    {
                        return this.total;
                    }
                }
                set
                {
                    lock (this)
                    {
                        this.total = value;
                    }
                }
            }

            /// <summary>
            /// Returns a copy, or null when nothing is stored, so callers cannot alter the stored
            /// bytes; SetDirectoryContextId copies its input for the same reason.
            /// </summary>
            public byte[] GetDirectoryContextId()
            {
                lock (this)
                {
                    if (this.directoryContextId == null)
                    {
                        return null;
                    }
                    byte[] result = new byte[directoryContextId.Length];
                    directoryContextId.CopyTo(result, 0);
                    return result;
                }
            }

            public void SetDirectoryContextId(byte[] value)
            {
                lock (this)
                {
                    if (value == null)
                    {
                        this.directoryContextId = null;
                    }
                    else
                    {
                        this.directoryContextId = new byte[value.Length];
                        value.CopyTo(directoryContextId, 0);
                    }
                }
            }

            /// <summary>
            /// Widens a before-count so that the window left of baseIndex still holds count rows
            /// once recorded invisible rows are dropped. The start is clamped to 1, and with no
            /// invisible rows in range the count comes back unchanged. Otherwise the start moves
            /// left one row at a time: a row equal to the next lower InvisibleItems entry is passed
            /// without using up the deficit, and any other row uses up one. Example: baseIndex 10,
            /// count 3, one invisible row in range, InvisibleItems [5, 8] and FindFloorOf(7) = 0;
            /// row 6 is not 5, so the start ends at 6 and 4 is returned.
            /// </summary>
            public int CorrectLeftOffset(int baseIndex, int count)
            {
                if (count == 0)
                {
                    return 0;
                }

                lock (this)
                {
                    int leftOffsetIndex = baseIndex - count;
                    if (leftOffsetIndex < 1)
                    {
                        leftOffsetIndex = 1;
                    }

                    int countInvisibles = this.GetCountInvisibleElement(leftOffsetIndex, baseIndex);
                    if (countInvisibles == 0)
                    {
                        return count;
                    }

                    int itemBelowIndex = this.FindFloorOf(leftOffsetIndex);
                    int newLeftOffsetIndex;
                    // When FindFloorOf returns -1, the start simply shifts left by the number of
                    // invisible rows.
                    if (itemBelowIndex == -1)
                    {
                        newLeftOffsetIndex = leftOffsetIndex - countInvisibles;
                    }
                    else
                    {
                        newLeftOffsetIndex = leftOffsetIndex;
                        while (countInvisibles > 0)
                        {
                            if (itemBelowIndex >= 0 && this.InvisibleItems[itemBelowIndex] == newLeftOffsetIndex - 1)
                            {
                                --itemBelowIndex;
                            }
                            else
                            {
                                --countInvisibles;
                            }

                            --newLeftOffsetIndex;
                        }
                    }

                    // Stepping left may pass row 1, so the start is clamped again, and the result
                    // can then be smaller than the widened count.
                    if (newLeftOffsetIndex < 1)
                    {
                        newLeftOffsetIndex = 1;
                    }

                    return baseIndex - newLeftOffsetIndex;
                }
            }

            /// <summary>
            /// Mirrors CorrectLeftOffset to the right of baseIndex, without an upper clamp. While
            /// the next higher InvisibleItems entry equals the current end row, that entry is
            /// passed without using up the deficit. Example: baseIndex 10, count 3, one invisible
            /// row in range, InvisibleItems [11, 20] and FindFloorOf(13) = 0; 20 is not 13, so the
            /// end moves to 14 and 4 is returned.
            /// </summary>
            public int CorrectRightOffset(int baseIndex, int count)
            {
                if (count == 0)
                {
                    return 0;
                }

                lock (this)
                {
                    int rightOffsetIndex = baseIndex + count;
                    int countInvisibles = this.GetCountInvisibleElement(baseIndex, rightOffsetIndex);
                    if (countInvisibles == 0)
                    {
                        return count;
                    }

                    int itemBelowIndex = this.FindFloorOf(rightOffsetIndex);
                    int newRightOffsetIndex;
                    if (itemBelowIndex == -1)
                    {
                        newRightOffsetIndex = rightOffsetIndex + countInvisibles;
                    }
                    else
                    {
                        newRightOffsetIndex = rightOffsetIndex;
                        while (countInvisibles > 0)
                        {
                            if (itemBelowIndex < (this.InvisibleItems.Count - 1) && this.InvisibleItems[itemBelowIndex + 1] == newRightOffsetIndex)
                            {
                                ++itemBelowIndex;
                            }
                            else
                            {
                                --countInvisibles;
                            }

                            ++newRightOffsetIndex;
                        }
                    }

                    return newRightOffsetIndex - baseIndex;
                }
            }
        }

        /// <summary>
        /// Static, so the state is shared by every instance and outlives a single page request;
        /// entries are keyed by search id and created with a five-minute span.
        /// </summary>
        private static readonly ObjectCache<Guid, PipelinedSearchInfo> searchResultCache =
            new ObjectCache<Guid, PipelinedSearchInfo>(TimeSpan.FromMinutes(5), true);

        /// <summary>
        /// The client's request; OnBeforeFetch clamps its counts and offset in place, so the caller
        /// sees the normalized values.
        /// </summary>
        private AdmDirectoryVirtualListView virtualListView;
        private VlvSearchInfo searchInfo;
        /// <summary>
        /// Its bytes become the context of the result VLV, and a later request that sends them back
        /// resolves to the same cached VlvSearchInfo.
        /// </summary>
        private Guid searchId;

        public VlvPipelinedSearchResultSource(ClientContext clientContext, ISearchResultSource innerSource)
            : base(clientContext, innerSource)
        {
        }

        public AdmDirectoryVirtualListView VirtualListView
        {
            get { return this.virtualListView; }
            set { this.virtualListView = value; }
        }

        protected override void OnBeforeFetch()
        {
            base.OnBeforeFetch();

            if (this.virtualListView == null)
            {
                throw new InvalidOperationException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorClassCanUsedForVlvSearchTemplate,
                    typeof(VlvPipelinedSearchResultSource).FullName));
            }

            // FetchEntriesNonPipelined casts the inner source to IVlvSearchCapability, so this
            // check has to come first.
            if (!(this.InnerSource is IVlvSearchCapability))
            {
                throw new NotSupportedException(AdsiStrings.ErrorVlvSearchNotSupported);
            }

            // Negative counts become 0 and an offset below 1 becomes 1, matching the lower bound
            // of 1 that CorrectLeftOffset also keeps.
            if (virtualListView.BeforeCount < 0)
            {
                virtualListView.BeforeCount = 0;
            }

            if (virtualListView.Offset < 1)
            {
                virtualListView.Offset = 1;
            }

            if (virtualListView.AfterCount < 0)
            {
                virtualListView.AfterCount = 0;
            }

            // Resolved only on the first fetch of this instance; later fetches reuse the same
            // state.
            if (this.searchInfo == null)
            {
                byte[] contextId = virtualListView.GetContext();
                if (contextId != null && contextId.Length > 0)
                {
                    // request next vlv page
                    try
                    {
                        // new Guid(byte[]) throws ArgumentException unless it gets exactly 16
                        // bytes, so a context of any other length falls through to a fresh search.
                        this.searchId = new Guid(contextId);
                        this.searchInfo = (VlvSearchInfo)searchResultCache.GetItem(this.searchId);
                    }
                    catch (ArgumentException)
                    {
                        // Invalid GUID passed as the context, suppress and create new search info
                        // on the next step
                    }
                }

                // Reached for an empty or unparsable context, or for a lookup that yields null.
                // The new entry is cached at once so that the returned context resolves on the
                // next page.
                if (this.searchInfo == null)
                {
                    // create new vlv
                    this.searchId = Guid.NewGuid();
                    this.searchInfo = new VlvSearchInfo();
                    searchResultCache.AddItem(this.searchId, this.searchInfo);
                }
            }
        }

        protected override SearchFetchingResultBuilder CreateResultBuilder()
        {
            // Sized for one page: a BeforeCount of 2 and an AfterCount of 5 give room for 8
            // results.
            return new SearchFetchingResultBuilder(
                virtualListView.BeforeCount + virtualListView.AfterCount + 1,
                this.SizeLimit);
        }


        /// <summary>
        /// The offset is a directory row index. The first request covers the corrected window
        /// around it. Rows the pipeline drops are then made up by follow-up requests that have no
        /// before-count, start just past the previous window and ask for the missing count times
        /// the round number. Example: if 3 rows are missing after the first request, the next asks
        /// for 3 plus correction; if 2 are still missing, the one after asks for 4.
        /// </summary>
        private void FetchSearchResults(int offset, SearchFetchingResultBuilder resultBuilder)
        {
            int initialOffset = offset;

            int leftOffsetCount = this.searchInfo.CorrectLeftOffset(offset, virtualListView.BeforeCount);
            int rightOffsetCount = this.searchInfo.CorrectRightOffset(offset, virtualListView.AfterCount);

            AdmDirectoryVirtualListView vlv = this.CreateVlv(offset, leftOffsetCount, rightOffsetCount);
            VlvSearchResults searchResults = FetchEntriesNonPipelined(vlv);

            // The window's first row is offset minus the corrected before-count, and that is where
            // its invisible rows get recorded.
            int nextPageItems = this.ProcessNonPipelinedResults(searchResults, offset - leftOffsetCount, resultBuilder);

            int pageCounter = 1;

            leftOffsetCount = 0;

            while (nextPageItems != 0)
            {
                offset += rightOffsetCount + 1; // add 1 to step over the row currently being displayed
                rightOffsetCount = this.searchInfo.CorrectRightOffset(offset, nextPageItems * pageCounter);

                vlv = this.CreateVlv(offset, leftOffsetCount, rightOffsetCount);
                searchResults = FetchEntriesNonPipelined(vlv);

                nextPageItems = this.ProcessNonPipelinedResults(searchResults, offset, resultBuilder);
                ++pageCounter;
            }

            // The limit flags come only from the last response.
            resultBuilder.SetSearchIsCompleted();
            if (searchResults.IsSizeLimitExceeded)
            {
                resultBuilder.SetSizeLimitIsExceeded();
            }
            if (searchResults.IsTimeLimitExceeded)
            {
                resultBuilder.SetTimeLimitIsExceeded();
            }

            // ApproximateTotal leaves out the invisible rows recorded so far, and Offset is
            // initialOffset mapped back through UncorrectIndex, so both are in client terms.
            resultBuilder.ResultVirtualListView = new AdmDirectoryVirtualListView(searchId.ToByteArray());
            resultBuilder.ResultVirtualListView.ApproximateTotal = this.searchInfo.Total - this.searchInfo.GetCountInvisibleElements();
            resultBuilder.ResultVirtualListView.Offset = searchInfo.UncorrectIndex(initialOffset);
        }

        /// <summary>
        /// Picks the directory offset in one of three ways: from a target, by scaling the client's
        /// position when it sends an ApproximateTotal, or from the plain client offset. The last
        /// two pass through CorrectIndex.
        /// </summary>
        protected override void FetchCore(SearchFetchingResultBuilder resultBuilder)
        {
            if (string.IsNullOrEmpty(virtualListView.Target))
            {
                if (virtualListView.ApproximateTotal != 0)
                {
                    // Calculate the last page and list it
                    int total = searchInfo.Total;

                    if (total == 0)
                    {
                        // We should have the "total" number in the cached info, but if the info is evicted from cache 
                        // (e.g. because of timeout if the client requested the results too late), we need to send a special
                        // search request to determine the total. We ask for no result entries to save the network bandwidth
                        AdmDirectoryVirtualListView vlvSetToZero = new AdmDirectoryVirtualListView();
                        vlvSetToZero.Offset = 1;
                        vlvSetToZero.BeforeCount = 0;
                        vlvSetToZero.AfterCount = 0;

                        total = this.FetchEntriesNonPipelined(vlvSetToZero).Vlv.ApproximateTotal;
                    }

                    total -= searchInfo.GetCountInvisibleElements();

                    if (total < 0)
                    {
                        total = 0;
                    }

                    // Keeps the client's relative position: 200 visible rows, Offset 50 and
                    // ApproximateTotal 100 give 100. Integer division rounds down.
                    int offset = (total * virtualListView.Offset) / virtualListView.ApproximateTotal;
                    this.FetchSearchResults(searchInfo.CorrectIndex(offset), resultBuilder);
                }
                else
                {
                    this.FetchSearchResults(searchInfo.CorrectIndex(virtualListView.Offset), resultBuilder);
                }
            }
            else
            {
                // use trick to find offset: first we find target, then use received offset 
                // whereas target - id with assert attribute

                AdmDirectoryVirtualListView findVlv = new AdmDirectoryVirtualListView();
                findVlv.Target = virtualListView.Target;
                findVlv.BeforeCount = 0;
                findVlv.AfterCount = 0;

                VlvSearchResults searchResults = this.FetchEntriesNonPipelined(findVlv);

                // The offset taken from the directory response is used without CorrectIndex.
                this.FetchSearchResults(searchResults.Vlv.Offset, resultBuilder);
            }
        }

        /// <summary>
        /// Runs the synchronous fetch on the calling thread and returns a task that is already
        /// complete.
        /// </summary>
        protected override Task FetchCoreAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
        {
            FetchCore(resultBuilder);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Resets the inner source, reruns it with the given VLV and drains every result through an
        /// iterator that is disposed before returning.
        /// </summary>
        private VlvSearchResults FetchEntriesNonPipelined(AdmDirectoryVirtualListView vlv)
        {
            this.InnerSource.Reset();
            IVlvSearchCapability vlvSearchCapability = (IVlvSearchCapability)this.InnerSource;
            vlvSearchCapability.VirtualListView = vlv;

            SearchResultIteratorImpl iterator = new SearchResultIteratorImpl(this.InnerSource, false, false);
            using (iterator)
            {
                AdmSearchResultCollection results = new AdmSearchResultCollection(iterator.FetchAll());
                List<ICollection<Uri>> searchReferences = new List<ICollection<Uri>>(iterator.SearchReferences);
                return new VlvSearchResults(results, searchReferences, iterator.ResultVirtualListView,
                    iterator.IsSizeLimitExceeded, iterator.IsTimeLimitExceeded);
            }
        }

        private AdmDirectoryVirtualListView CreateVlv(int offset, int beforeCount, int afterCount)
        {
            AdmDirectoryVirtualListView vlv = new AdmDirectoryVirtualListView();

            // Each request after the first carries the context the directory returned last, which
            // ProcessNonPipelinedResults stores.
            byte[] directoriContextId = this.searchInfo.GetDirectoryContextId();
            if (directoriContextId != null)
            {
                vlv.SetContext(directoriContextId);
            }

            vlv.Offset = offset;
            vlv.BeforeCount = beforeCount;
            vlv.AfterCount = afterCount;

            return vlv;
        }

        /// <summary>
        /// Returns how many rows the page still lacks, or 0 to stop further requests.
        /// </summary>
        private int ProcessNonPipelinedResults(VlvSearchResults searchResults, int pageStartIndex, SearchFetchingResultBuilder resultBuilder)
        {
            // Total and context are refreshed from every response, even an empty one.
            this.searchInfo.Total = searchResults.Vlv.ApproximateTotal;
            this.searchInfo.SetDirectoryContextId(searchResults.Vlv.GetContext());

            resultBuilder.AddSearchReferences(searchResults.SearchReferences);

            if (searchResults.Entries.Count == 0)
            {
                return 0;
            }

            // Copied before FilterByPipeline changes Entries in place, so the raw and filtered
            // lists can be compared to find which rows from pageStartIndex to pageStartIndex plus
            // the raw count were dropped.
            AdmSearchResultCollection rawResults = new AdmSearchResultCollection(searchResults.Entries);

            this.FilterByPipeline(searchResults.Entries);

            List<int> invisibleElements = DetermineInvisibleElements(rawResults, searchResults.Entries, pageStartIndex);
            this.searchInfo.AddInvisibleElements(invisibleElements, pageStartIndex, pageStartIndex + rawResults.Count);

            int pageSize = virtualListView.BeforeCount + virtualListView.AfterCount + 1;

            foreach (AdmSearchResult result in searchResults.Entries)
            {
                // Filtered rows beyond the page size are not added.
                if (resultBuilder.SearchResultsCount >= pageSize)
                {
                    break;
                }

                resultBuilder.AddSearchResult(result);
            }

            // Stops when the page is full or the window has reached the directory's approximate
            // total. Example: pageSize 8, 5 results added, pageStartIndex 20, 10 raw rows and a
            // total of 100 return 3.
            if (resultBuilder.SearchResultsCount >= pageSize || (pageStartIndex + rawResults.Count >= searchResults.Vlv.ApproximateTotal))
            {
                return 0;
            }

            return pageSize - resultBuilder.SearchResultsCount;
        }
    }
}
