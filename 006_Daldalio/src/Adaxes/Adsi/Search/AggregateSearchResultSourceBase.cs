/*
 * Merges the results of several inner search sources into one paged stream of results. A single
 * strategy is created on the first fetch and kept for the object's lifetime. The successive
 * strategy drains the inner sources one at a time. The simultaneous strategy, used only from
 * FetchAsync, polls up to ConcurrencyLimit inner sources at once and buffers each source's
 * results. Both strategies fill a PageSearchResults, which can drop results whose AdsPath was
 * already returned. They then hand the page to AddSearchResults and report completion, size and
 * time limits, and referrals to the result builder.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Search result source that aggregates results from a set of inner sources.
    /// </summary>
    internal abstract class AggregateSearchResultSourceBase : SearchResultSource
    {
        #region Instance members

        /// <summary>
        /// Holds the AdsPath of every result returned so far, across all pages and all inner
        /// sources; it is null when duplicates are not tracked, and PageSearchResults then keeps
        /// every result.
        /// </summary>
        private HashSet<AdsPath> processedObjectPaths;
        /// <summary>
        /// Created lazily by the first Fetch or FetchAsync call and reused by later calls, so the
        /// choice made on the first call sticks.
        /// </summary>
        private FetchSearchResultStrategy fetchStrategy;

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateSearchResultSourceBase"/> class.
        /// </summary>
        /// <param name="trackDuplicates">Whether duplicates search results should be discarded.</param>
        /// <param name="clientContext">The client context to authorize search under, null for the currently logged in client.</param>
        protected AggregateSearchResultSourceBase(bool trackDuplicates, ClientContext clientContext) : base(clientContext)
        {
            if (trackDuplicates)
            {
                this.processedObjectPaths = new HashSet<AdsPath>();
            }
        }
        #endregion

        #region SearchResultSource overrides

        /// <summary>
        /// The synchronous path only ever creates SuccessiveStrategy. If FetchAsync created a
        /// SimultaneousStrategy first, this call reuses it, and its Fetch throws
        /// InvalidOperationException.
        /// </summary>
        protected override void Fetch(SearchFetchingResultBuilder resultBuilder)
        {
            if (fetchStrategy == null)
            {
                this.fetchStrategy = new SuccessiveStrategy(this);
            }

            this.fetchStrategy.Fetch(resultBuilder);
        }

        /// <summary>
        /// With simultaneous searches allowed and no strategy yet, the inner sources are searched
        /// in parallel. Otherwise the sources are searched one after another, or the strategy
        /// already created is reused.
        /// </summary>
        protected override Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
        {
            if (fetchStrategy == null)
            {
                this.fetchStrategy = this.SimultaneousSearchesAllowed ? new SimultaneousStrategy(this) : (FetchSearchResultStrategy)new SuccessiveStrategy(this);
            }

            return fetchStrategy.FetchAsync(resultBuilder, cancellationToken);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            
            if (disposing)
            {
                // Once a strategy exists, it owns the inner sources through its iterators and
                // enumerator, so disposal is delegated to it.
                if (fetchStrategy != null)
                {
                    fetchStrategy.Dispose();
                }
                else
                {
                    // No fetch has happened, so no iterator wraps the inner sources yet, and they
                    // are disposed directly here.
                    if (this.InnerSources != null)
                    {
                        foreach (var source in this.InnerSources)
                        {
                            (source as IDisposable)?.Dispose();
                        }
                    }
                }

                // Dropping the set releases the memory used for duplicate tracking;
                // PageSearchResults treats null as no tracking.
                this.processedObjectPaths = null;
            }
        }
        #endregion

        #region Extensibility

        /// <summary>
        /// The maximum number of inner sources SimultaneousStrategy waits on at once; sources past
        /// this count in the list are not polled until earlier ones finish.
        /// </summary>
        protected virtual int ConcurrencyLimit
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Returning true makes a COMException from an inner source end only that source, keeping
        /// what it returned so far and its limit and referral info, instead of failing the whole
        /// fetch.
        /// </summary>
        protected virtual bool CanSkipException(COMException exception)
        {
            return false;
        }

        /// <summary>
        /// Enumerated once per strategy: SuccessiveStrategy walks it with one enumerator, and
        /// SimultaneousStrategy wraps every element on its first fetch.
        /// </summary>
        protected abstract System.Collections.Generic.IEnumerable<ISearchResultSource> InnerSources { get; }

        protected abstract bool SimultaneousSearchesAllowed { get; }

        /// <summary>
        /// Receives each finished page, after duplicates have been dropped; derived classes can
        /// override it to filter or change results before they reach the builder.
        /// </summary>
        protected virtual void AddSearchResults(SearchFetchingResultBuilder resultBuilder, ICollection<AdmSearchResult> searchResults)
        {
            foreach (var searchResult in searchResults)
            {
                resultBuilder.AddSearchResult(searchResult);
            }
        }
        #endregion

        #region Nested types

        /// <summary>
        /// Holds the per-search state of one fetching mode; the owner reaches it only through
        /// Fetch, FetchAsync and Dispose.
        /// </summary>
        private abstract class FetchSearchResultStrategy : IDisposable
        {
            #region Instance members

            private AggregateSearchResultSourceBase owner;
            #endregion

            #region Constructor and destructor

            protected FetchSearchResultStrategy(AggregateSearchResultSourceBase owner)
            {
                this.owner = owner;
            }

            #endregion

            #region Properties

            protected AggregateSearchResultSourceBase Owner
            {
                get
                {
                    return this.owner;
                }
            }
            #endregion

            #region Methods

            /// <summary>
            /// Copies the owner's search settings onto the inner source before starting it, so
            /// every inner search runs with the same limits, paging, properties and sort as the
            /// aggregate.
            /// </summary>
            protected SearchResultIteratorImpl CreateIterator(ISearchResultSource source)
            {
                source.ClientTimeout = Owner.ClientTimeout;
                source.DerefAlias = Owner.DerefAlias;
                source.ExtendedDN = Owner.ExtendedDN;
                // The inner source keeps its own criteria and also gets the owner's criteria
                // joined with And.
                source.Criteria = source.Criteria.And(Owner.Criteria, true);
                source.PageSize = Owner.PageSize;
                // Properties are added to the source's own list rather than replacing it, so
                // properties the inner source already requests are kept.
                foreach (string propToLoad in Owner.PropertiesToLoad)
                {
                    source.PropertiesToLoad.Add(propToLoad);
                }
                source.PropertyNamesOnly = Owner.PropertyNamesOnly;
                source.ReferralChasing = Owner.ReferralChasing;
                source.SecurityMasks = Owner.SecurityMasks;
                source.ServerTimeLimit = Owner.ServerTimeLimit;
                source.SizeLimit = Owner.SizeLimit;
                source.Sort = Owner.Sort;

                // The iterator is created with closeSource: true, and disposing the iterator is
                // the only cleanup done here for sources already reached.
                return new SearchResultIteratorImpl(source, false, closeSource: true);
            }

            /// <summary>
            /// Called once an inner source has finished or been skipped, so its size limit, time
            /// limit and referral state carry over to the aggregate result.
            /// </summary>
            protected static void CopyCompletedSearchInfo(SearchResultIteratorImpl iterator, SearchFetchingResultBuilder resultBuilder)
            {
                if (iterator.IsSizeLimitExceeded)
                {
                    resultBuilder.SetSizeLimitIsExceeded();
                }

                if (iterator.IsTimeLimitExceeded)
                {
                    resultBuilder.SetTimeLimitIsExceeded();
                }

                resultBuilder.AddSearchReferences(iterator.SearchReferences);
            }
            #endregion

            #region Abstract members

            public abstract void Fetch(SearchFetchingResultBuilder resultBuilder);
            public abstract Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken);
            public abstract void Dispose();
            #endregion
        }

        /// <summary>
        /// Searches the inner sources in enumeration order; a source is started only after the
        /// previous one has finished or been skipped.
        /// </summary>
        private class SuccessiveStrategy : FetchSearchResultStrategy
        {
            #region Instance members
            private IEnumerator<ISearchResultSource> innerSourcesEnum;
            private SearchResultIteratorImpl currentIterator;
            #endregion

            #region Constructor and destructor

            public SuccessiveStrategy(AggregateSearchResultSourceBase owner) : base(owner)
            {
            }
            #endregion

            #region Methods

            /// <summary>
            /// Each call returns at most one page. A call can return an empty page when the current
            /// source ends; the next call then moves on to the next source.
            /// </summary>
            public override void Fetch(SearchFetchingResultBuilder resultBuilder)
            {
                PageSearchResults page = new PageSearchResults(this.Owner);
                while (!page.IsFull)
                {
                    SearchResultIteratorImpl iterator = GetCurrentIterator();
                    if (iterator == null)
                    {
                        // All inner sources are used up, so the aggregate search is complete.
                        resultBuilder.SetSearchIsCompleted();
                        break;
                    }

                    // MoveNext(true) is tried first; MoveNext(false) is used only when that gives
                    // nothing and the page is still empty.
                    if (!iterator.MoveNext(true))
                    {
                        // Results are already collected, so they are returned now rather than
                        // waiting for more.
                        if (!page.IsEmpty)
                        {
                            break;
                        }

                        bool moveNextResult;
                        try
                        {
                            moveNextResult = iterator.MoveNext(false);
                        }
                        catch (COMException exception)
                        {
                            // Unless the owner allows this exception to be skipped, it ends the
                            // whole fetch.
                            if (!this.Owner.CanSkipException(exception))
                            {
                                throw;
                            }

                            CopyCompletedSearchInfo(iterator, resultBuilder);
                            DisposeCurrentIterator();
                            break;
                        }

                        // Without a new result, the source is either finished or has nothing ready
                        // yet.
                        if (!moveNextResult)
                        {
                            // The finished source is disposed, so the next GetCurrentIterator call
                            // starts the next inner source.
                            if (iterator.IsSearchCompleted)
                            {
                                CopyCompletedSearchInfo(iterator, resultBuilder);
                                DisposeCurrentIterator();
                                break;
                            }

                            // Sleeps briefly and polls again, which keeps this synchronous wait
                            // from spinning the CPU while the source has nothing ready.
                            Thread.Sleep(1);
                            continue;
                        }
                    }

                    page.AddSearchResult(iterator.Current);
                }

                Owner.AddSearchResults(resultBuilder, page.GetSearchResults());
            }

            /// <summary>
            /// Same flow as Fetch, but awaits MoveNextAsync, checks the cancellation token on every
            /// pass, and retries at once without sleeping.
            /// </summary>
            public override async Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
            {
                PageSearchResults page = new PageSearchResults(this.Owner);
                while (!page.IsFull)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    SearchResultIteratorImpl iterator = GetCurrentIterator();
                    if (iterator == null)
                    {
                        resultBuilder.SetSearchIsCompleted();
                        break;
                    }

                    if (!iterator.MoveNext(true))
                    {
                        if (!page.IsEmpty)
                        {
                            break;
                        }

                        bool moveNextResult;
                        try
                        {
                            moveNextResult = await iterator.MoveNextAsync(cancellationToken);
                        }
                        catch (COMException exception)
                        {
                            if (!this.Owner.CanSkipException(exception))
                            {
                                throw;
                            }

                            CopyCompletedSearchInfo(iterator, resultBuilder);
                            DisposeCurrentIterator();
                            break;
                        }

                        if (!moveNextResult)
                        {
                            if (iterator.IsSearchCompleted)
                            {
                                CopyCompletedSearchInfo(iterator, resultBuilder);
                                DisposeCurrentIterator();
                                break;
                            }

                            continue;
                        }
                    }

                    page.AddSearchResult(iterator.Current);
                }

                Owner.AddSearchResults(resultBuilder, page.GetSearchResults());
            }

            /// <summary>
            /// Inner sources not reached yet have no iterator, so the rest of the enumerator is
            /// walked to dispose them before the enumerator itself is disposed.
            /// </summary>
            public override void Dispose()
            {
                DisposeCurrentIterator();

                if (innerSourcesEnum != null)
                {
                    while (innerSourcesEnum.MoveNext())
                    {
                        (innerSourcesEnum.Current as IDisposable)?.Dispose();
                    }
                    innerSourcesEnum.Dispose();
                }
            }

            /// <summary>
            /// Returns the iterator of the current source and moves to the next source only after
            /// DisposeCurrentIterator has cleared it; it returns null once the enumeration is used
            /// up.
            /// </summary>
            private SearchResultIteratorImpl GetCurrentIterator()
            {
                if (innerSourcesEnum == null)
                {
                    innerSourcesEnum = this.Owner.InnerSources.GetEnumerator();
                }

                if (currentIterator == null)
                {
                    if (!innerSourcesEnum.MoveNext())
                    {
                        return null;
                    }

                    ISearchResultSource source = innerSourcesEnum.Current;
                    currentIterator = CreateIterator(source);
                }

                return currentIterator;
            }

            private void DisposeCurrentIterator()
            {
                if (currentIterator != null)
                {
                    currentIterator.Dispose();
                    currentIterator = null;
                }
            }
            #endregion
        }

        /// <summary>
        /// Searches many inner sources at once, keeping a buffer of results per source; only the
        /// asynchronous path is supported.
        /// </summary>
        private class SimultaneousStrategy : FetchSearchResultStrategy
        {
            #region Instance members

            /// <summary>
            /// Sources that are still active, in their original order; a source is removed once its
            /// load task reports that it has no more results.
            /// </summary>
            private List<InnerSourceItem> items;
            /// <summary>
            /// An internal token source that outlives a single call, so loads started in one call
            /// can still be running in the next; it is recreated only after it has been cancelled.
            /// </summary>
            private CancellationTokenSource cancellationTokenSource;
            /// <summary>
            /// Limit flags are OR-ed over all finished sources and reported once, when the last
            /// source ends.
            /// </summary>
            private bool isSizeLimitExceeded;
            private bool isTimeLimitExceeded;
            #endregion

            #region Constructor and destructor

            public SimultaneousStrategy(AggregateSearchResultSourceBase owner) : base(owner)
            {
            }
            #endregion

            #region FetchSearchResultStrategy overrides

            public override void Fetch(SearchFetchingResultBuilder resultBuilder)
            {
                throw new InvalidOperationException();
            }

            public override async Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
            {
                // Every inner source is wrapped and started lazily on the first call only.
                if (items == null)
                {
                    items = new List<InnerSourceItem>();
                    foreach (ISearchResultSource source in this.Owner.InnerSources)
                    {
                        items.Add(new InnerSourceItem(CreateIterator(source)));
                    }
                }

                PageSearchResults page = new PageSearchResults(this.Owner);
                if (cancellationTokenSource == null || cancellationTokenSource.IsCancellationRequested)
                {
                    cancellationTokenSource?.Dispose();
                    cancellationTokenSource = new CancellationTokenSource();
                }

                // Cancelling the caller's token also cancels the internal source, and through it
                // every pending inner load.
                using (CancellationTokenRegistration registration = cancellationToken.Register(() => cancellationTokenSource.Cancel()))
                {
                    while (!page.IsFull)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        if (items.Count == 0)
                        {
                            break;
                        }

                        // Buffered results are moved into the page first; if any are available
                        // they are returned at once without starting new waits.
                        this.CommitItemsBuffer(page);
                        if (!page.IsEmpty)
                        {
                            break;
                        }

                        // Only the first ConcurrencyLimit items are polled. For example, with 25
                        // sources and the default limit of 10, items 0 to 9 run, and item 10 moves
                        // into the window only after an earlier item is removed.
                        int concurrencyCount = Math.Min(items.Count, this.Owner.ConcurrencyLimit);
                        List<Task<bool>> runningTasks = new List<Task<bool>>(concurrencyCount);
                        for (int i = 0; i < concurrencyCount; ++i)
                        {
                            InnerSourceItem item = items[i];
                            // An item with a load already pending returns that same task, so
                            // calling this on every pass does not start duplicate searches.
                            runningTasks.Add(item.LoadNextPage(cancellationTokenSource.Token));
                        }

                        Task<bool> finishedTask = await Task.WhenAny(runningTasks);
                        bool hasMoreResults;
                        try
                        {
                            hasMoreResults = await finishedTask;
                        }
                        catch (COMException exception)
                        {
                            if (!this.Owner.CanSkipException(exception))
                            {
                                throw;
                            }

                            // A skipped exception is handled like a source that has ended.
                            hasMoreResults = false;
                        }

                        // The position in runningTasks equals the position in items, because the
                        // tasks were built from items in order and nothing is removed before this
                        // lookup.
                        int finishedTaskIndex = runningTasks.IndexOf(finishedTask);
                        // A result of true means results were buffered or the source is not
                        // finished yet, so the item stays in the list and the loop commits or
                        // polls again.
                        if (finishedTaskIndex >= 0 && !hasMoreResults)
                        {
                            var finishedInnerTask = items[finishedTaskIndex];
                            items.RemoveAt(finishedTaskIndex);

                            isSizeLimitExceeded |= finishedInnerTask.IsSizeLimitExceeded;
                            isTimeLimitExceeded |= finishedInnerTask.IsTimeLimitExceeded;
                            finishedInnerTask.CopySearchReferences(resultBuilder);

                            finishedInnerTask.Dispose();
                        }
                    }
                }

                this.Owner.AddSearchResults(resultBuilder, page.GetSearchResults());

                // Completion and the accumulated limit flags are reported only after every inner
                // source has been removed.
                if (items.Count == 0)
                {
                    resultBuilder.SetSearchIsCompleted();

                    if (isSizeLimitExceeded)
                    {
                        resultBuilder.SetSizeLimitIsExceeded();
                    }

                    if (isTimeLimitExceeded)
                    {
                        resultBuilder.SetTimeLimitIsExceeded();
                    }
                }
            }
            #endregion

            #region Helper methods

            /// <summary>
            /// Earlier items are drained first, so sources near the front of the list fill the page
            /// before later ones.
            /// </summary>
            private void CommitItemsBuffer(PageSearchResults page)
            {
                foreach (InnerSourceItem item in this.items)
                {
                    item.CommitBuffer(page);
                    if (page.IsFull)
                    {
                        break;
                    }
                }
            }
            #endregion

            #region FetchSearchResultStrategy overrides

            public override void Dispose()
            {
                if (items != null)
                {
                    foreach (InnerSourceItem item in this.items)
                    {
                        item.Dispose();
                    }
                }

                cancellationTokenSource?.Dispose();
            }
            #endregion

            #region Nested type: InnerSourceItem

            /// <summary>
            /// Connects one inner iterator to the fetch loop: results are appended to the buffer by
            /// the fetch thread or by a task continuation, and they are taken out by CommitBuffer.
            /// </summary>
            private class InnerSourceItem : IDisposable
            {
                private SearchResultIteratorImpl iterator;
                private LinkedList<AdmSearchResult> buffer;
                /// <summary>
                /// The pending load, if any; it is non-null only while a MoveNextAsync call is
                /// outstanding and is cleared in its continuation.
                /// </summary>
                private TaskCompletionSource<bool> runningTaskSource;
                /// <summary>
                /// Guards buffer and runningTaskSource, which are touched both from the
                /// continuation thread and from the fetching thread.
                /// </summary>
                private readonly object syncRoot = new object();

                public InnerSourceItem(SearchResultIteratorImpl iterator)
                {
                    this.iterator = iterator;
                    this.buffer = new LinkedList<AdmSearchResult>();
                }

                public void Dispose()
                {
                    this.iterator.Dispose();
                }

                public bool IsSizeLimitExceeded
                {
                    get
                    {
                        return this.iterator.IsSizeLimitExceeded;
                    }
                }

                public bool IsTimeLimitExceeded
                {
                    get
                    {
                        return this.iterator.IsTimeLimitExceeded;
                    }
                }

                public void CopySearchReferences(SearchFetchingResultBuilder resultBuilder)
                {
                    resultBuilder.AddSearchReferences(this.iterator.SearchReferences);
                }

                public Task<bool> LoadNextPage(CancellationToken cancellationToken)
                {
                    Task<bool> resultTask;
                    lock(syncRoot)
                    {
                        if (runningTaskSource != null)
                        {
                            // Callers polling again while a load is pending share the one
                            // outstanding MoveNextAsync instead of starting a second one.
                            return runningTaskSource.Task;
                        }

                        // Results that MoveNext(true) returns are buffered at once, so no
                        // asynchronous call is needed when data is already there.
                        while (iterator.MoveNext(true))
                        {
                            this.buffer.AddLast(iterator.Current);
                        }

                        if (this.buffer.Count > 0)
                        {
                            return Task.FromResult(true);
                        }

                        // The promise is published under the lock, but MoveNextAsync is started
                        // after the lock is released.
                        this.runningTaskSource = new TaskCompletionSource<bool>();
                        resultTask = this.runningTaskSource.Task;
                    }

                    this.iterator.MoveNextAsync(cancellationToken).ContinueWith(prevTask =>
                    {
                        lock (this.syncRoot)
                        {
                            TaskCompletionSource<bool> promise = this.runningTaskSource;
                            // Clearing the field first lets the next LoadNextPage call start a
                            // fresh load once this promise is settled.
                            this.runningTaskSource = null;

                            try
                            {
                                if (prevTask.IsCanceled)
                                {
                                    promise.SetCanceled();
                                }
                                else if (prevTask.Exception != null)
                                {
                                    // The exception is unwrapped from the AggregateException, so
                                    // the COMException catch in FetchAsync can match it.
                                    promise.SetException(prevTask.Exception.GetBaseException());
                                }
                                else if (!prevTask.Result)
                                {
                                    // A false result with the search not yet completed becomes
                                    // true, which keeps the item in the list to be polled again;
                                    // only a completed search gives false and gets the item
                                    // removed.
                                    promise.SetResult(!this.iterator.IsSearchCompleted);
                                }
                                else
                                {
                                    // MoveNextAsync has already positioned the iterator on a
                                    // result, so Current is buffered before draining any further
                                    // ready results.
                                    this.buffer.AddLast(iterator.Current);
                                    while (iterator.MoveNext(true))
                                    {
                                        this.buffer.AddLast(iterator.Current);
                                    }

                                    promise.SetResult(true);
                                }
                            }
                            catch(Exception exception)
                            {
                                // The error is passed to the awaiting fetch; if the task is already completed, this does nothing.
                                promise.TrySetException(exception);
                            }
                        }
                    }, TaskScheduler.Default);

                    return resultTask;
                }

                /// <summary>
                /// Moves buffered results into the page in first-in, first-out order, stopping when
                /// the page is full; results left over stay for the next page.
                /// </summary>
                public void CommitBuffer(PageSearchResults page)
                {
                    lock (this.syncRoot)
                    {
                        while (!page.IsFull)
                        {
                            if (this.buffer.First == null)
                            {
                                break;
                            }

                            page.AddSearchResult(this.buffer.First.Value);
                            this.buffer.RemoveFirst();
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Collects one page of results, dropping duplicates when the owner tracks them.
        /// </summary>
        private class PageSearchResults
        {
            private AggregateSearchResultSourceBase owner;
            private List<AdmSearchResult> searchResults;
            private int pageSize;

            public PageSearchResults(AggregateSearchResultSourceBase owner)
            {
                this.owner = owner;
                this.pageSize = CalculateStepSize(owner); // Try to minimize looks if only limits are specified.
                searchResults = new List<AdmSearchResult>(this.pageSize);
            }

            /// <summary>
            /// Skipped duplicates do not count toward the size, so a page keeps filling past them.
            /// </summary>
            public bool IsFull
            {
                get
                {
                    return (this.searchResults.Count >= this.pageSize);
                }
            }

            public bool IsEmpty
            {
                get
                {
                    return (this.searchResults.Count == 0);
                }
            }

            public IList<AdmSearchResult> GetSearchResults()
            {
                return this.searchResults;
            }

            public void AddSearchResult(AdmSearchResult searchResult)
            {
                if (this.owner.processedObjectPaths == null)
                {
                    this.searchResults.Add(searchResult);
                }
                else
                {
                    // The path is recorded only when its result is first accepted, so a later
                    // result with the same AdsPath is dropped, even from a different inner source
                    // or page.
                    if (!this.owner.processedObjectPaths.Contains(searchResult.AdsPath))
                    {
                        this.searchResults.Add(searchResult);
                        this.owner.processedObjectPaths.Add(searchResult.AdsPath);
                    }
                }
            }

            /// <summary>
            /// Starts at 100 and is lowered by any non-zero PageSize or SizeLimit. For example,
            /// PageSize 500 and SizeLimit 30 give 30; both 0 give 100; PageSize 50 and SizeLimit 0
            /// give 50.
            /// </summary>
            private static int CalculateStepSize(AggregateSearchResultSourceBase owner)
            {
                int pageSize = 100;
                if (owner.PageSize != 0)
                {
                    pageSize = Math.Min(owner.PageSize, pageSize);
                }

                if (owner.SizeLimit != 0)
                {
                    pageSize = Math.Min(owner.SizeLimit, pageSize);
                }

                return pageSize;
            }
        }
        #endregion
    }
}
