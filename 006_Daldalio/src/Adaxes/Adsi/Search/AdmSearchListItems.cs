using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi.ListItems;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// List items filled with the results of a directory search.
    /// Items are loaded page by page in the background.
    /// </summary>
    public class AdmSearchListItems : Adsi.ListItems.AdmListItems
    {
        #region Instance members

        /// <summary>
        /// At most one page load runs at a time; loaders that cannot take the slot at once give up
        /// instead of waiting, and disposal uses the same slot so the iterator is never freed
        /// mid-load.
        /// </summary>
        private readonly SemaphoreSlim loadingSemaphore = new SemaphoreSlim(1, 1);
        private ISearchResultIterator searchResultIterator;
        private readonly int remainingItemsThreshold;
        private readonly string[] propertiesToLoad;
        private readonly int pageSize;
        private readonly AdsPath baseObjectPath;
        #endregion

        #region Constructor and destructor

        /// <summary>
        /// Initializes an instance of the AdmSearchListItems class.
        /// </summary>
        /// <param name="searcher">Item list based on which this listitems implementation has been created. Used for further property data fetches from Active Directory.</param>
        /// <param name="remainingItemsThreshold">Determines when pre-loading should start. When this amount of remaining items is reached then loading of new items is started. Negative value turns pre-loading off, zero means that new items will be loaded when the last element is indexed.</param>
        /// <param name="clientContext">The client context.</param>
        /// <param name="pipelined">Whether to perform AD queries page by page.</param>
        public AdmSearchListItems(IAdmDirectorySearcher searcher, int remainingItemsThreshold, ClientContext clientContext, bool pipelined) : base(clientContext, pipelined, null)
        {
            // Must run before the properties are read so the added attributes end up in the loaded
            // list.
            EnsureRequiredAttributesAdded(searcher);
            this.propertiesToLoad = searcher.GetPropertiesToLoad();
            this.pageSize = searcher.PageSize;
            // A page size of zero is replaced by 500 and written back to the searcher, so the
            // search and the loader agree on one page length.
            if (this.pageSize == 0)
            {
                this.pageSize = 500;
                searcher.PageSize = this.pageSize;
            }

            this.remainingItemsThreshold = remainingItemsThreshold;

            // The base path is kept only for a real base object on a DirectorySearcher; otherwise
            // it stays null, which later turns off the retry in FetchPropertyValuesFromAD.
            if (!searcher.VirtualRoot)
            {
                DirectorySearcher adsiSearcher = searcher as DirectorySearcher;
                if (adsiSearcher != null)
                {
                    baseObjectPath = adsiSearcher.SearchParameters.BaseObjectPath;
                }
            }

            // The search starts here and the first page is loaded on the thread pool, so the
            // constructor returns before any results arrive.
            this.searchResultIterator = (ISearchResultIterator)searcher.ExecuteSearch();
            ThreadPool.QueueUserWorkItem(LoadItemsAsync);
        }

        #endregion

        #region Overrides of AdmListItems

        /// <summary>
        /// Provides access to the subset of ListItem objects in the list.
        /// </summary>
        /// <param name="pageSizeArg">Specifies the number of list items to be returned.</param>
        /// <returns>
        /// An array containing the ID values of the list item objects.
        /// </returns>
        public override int[] GetNextIDs(int pageSizeArg)
        {
            int[] result = base.GetNextIDs(pageSizeArg);
            // Each read may push the unread count under the threshold, so a check for the next
            // page follows every call.
            StartLoadingIfThresholdReached();
            return result;
        }

        /// <summary>
        /// Returns the subset of ListItem objects in the list.
        /// </summary>
        /// <param name="pageSizeArg">Specifies the number of list items to be returned.</param>
        /// <returns>
        /// An array of the requested list item objects.
        /// </returns>
        public override IAdmListItem[] GetNext(int pageSizeArg)
        {
            IAdmListItem[] result = base.GetNext(pageSizeArg);
            StartLoadingIfThresholdReached();
            return result;
        }

        /// <summary>
        /// Aborts item list loading.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
            // Disposal is skipped if a load holds the slot; a later threshold check disposes the
            // iterator once it sees the list aborted or completed.
            EnsureIteratorDisposed();
        }
        #endregion

        #region Overrides of AdmListItems

        /// <summary>
        /// Pulls property values for objects with the specified <paramref name="guids"/> from Active Directory.
        /// </summary>
        /// <param name="propertyNames">The names of properties to fetch.</param>
        /// <param name="guids">GUIDs of objects whose property values are pulled from Active Directory.</param>
        /// <returns>A list of search results containing property values.</returns>
        protected override IList<AdmSearchResult> FetchPropertyValuesFromAD(HashSet<string> propertyNames, List<object> guids)
        {
            // The first attempt is limited to the original search base.
            var searcher = CreateSearcherToFetchPropertyValuesFromAD(guids, propertyNames, baseObjectPath);
            var searchResults = new List<AdmSearchResult>();
            foreach (var result in searcher)
            {
                searchResults.Add(result);
            }

            // doing second attempt if not all objectGUIDs returned for some reason
            if (baseObjectPath != null && searchResults.Count < guids.Count)
            {
                var foundObjectGuids = new HashSet<Guid>();
                foreach (var result in searchResults)
                {
                    var objectGuid = result.GetObjectGuid();
                    if (objectGuid.HasValue)
                    {
                        foundObjectGuids.Add(objectGuid.Value);
                    }
                }

                // Only byte-array ids can be matched against found GUIDs; ids of any other type
                // are never retried.
                var missingGuids = new List<object>(guids.Count - foundObjectGuids.Count);
                foreach (var id in guids)
                {
                    var guid = id as byte[];
                    if (guid != null)
                    {
                        Guid objectGuid = new Guid(guid);
                        if (!foundObjectGuids.Contains(objectGuid))
                        {
                            missingGuids.Add(id);
                        }
                    }
                }

                if (missingGuids.Count > 0)
                {
                    var missingGuidsSearcher = CreateSearcherToFetchPropertyValuesFromAD(missingGuids, propertyNames, null);
                    foreach (var result in missingGuidsSearcher)
                    {
                        searchResults.Add(result);
                    }
                }
            }

            return searchResults;
        }
        #endregion

        #region Overrides of AdmListItems

        /// <summary>
        /// Creates and returns a <see cref="IAdmListItemIterator"/>.
        /// </summary>
        /// <returns>Concrete instance of an AdmListItemIterator.</returns>
        public override IAdmListItemIterator CreateIterator()
        {
            return new SearchListItemIterator(this);
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// This iterator passes its own position to the threshold check, so preloading follows the
        /// iterator rather than the list's own cursor.
        /// </summary>
        private class SearchListItemIterator : AdmListItems.ListItemIterator
        {
            public SearchListItemIterator(AdmSearchListItems owner) : base(owner)
            {
            }

            public override int[] GetNextIDs(int pageSizeArg)
            {
                int[] result = base.GetNextIDs(pageSizeArg);
                ((AdmSearchListItems)this.Owner).StartLoadingIfThresholdReached(Index);
                return result;
            }
            
            public override IAdmListItem[] GetNext(int pageSizeArg)
            {
                IAdmListItem[] result = base.GetNext(pageSizeArg);
                ((AdmSearchListItems)this.Owner).StartLoadingIfThresholdReached(Index);
                return result;
            }
        }

        /// <summary>
        /// With a null index the list's own position is used. Once the list is aborted or
        /// completed, the only work left is releasing the iterator.
        /// </summary>
        private void StartLoadingIfThresholdReached(int? index = null)
        {
            if (Aborted || Completed)
            {
                EnsureIteratorDisposed();
                return;
            }

            // A negative threshold means a new page is queued on every call; otherwise only when
            // the unread items are at or below the threshold. Example: threshold 50 with 40 unread
            // queues a load.
            if (remainingItemsThreshold < 0 || GetRemainingItemCount(index) <= remainingItemsThreshold)
            {
                ThreadPool.QueueUserWorkItem(LoadItemsAsync, index);
            }
        }

        /// <summary>
        /// This is an async void method run from the thread pool, so every exception must be caught
        /// here; a failure is stored in Exception and ends the list.
        /// </summary>
        private async void LoadItemsAsync(object state)
        {
            try
            {
                int? index = (int?)state;

                // If another load already holds the slot, this call returns; that load checks the
                // threshold again when it finishes.
                if (!loadingSemaphore.Wait(0))
                {
                    return;
                }

                try
                {
                    // Reads at most one page of results per pass; a null iterator means it was
                    // disposed after abort or completion.
                    for (int i = 0; i < pageSize; ++i)
                    {
                        if (searchResultIterator == null)
                        {
                            break;
                        }

                        if (!await NextSearchResultAsync(searchResultIterator, propertiesToLoad, CancellationToken.None))
                        {
                            Completed = true;
                            break;
                        }

                        base.Add(searchResultIterator.Current, null, null);
                    }
                }
                finally
                {
                    // The slot is released before the next threshold check, so the next queued
                    // load can take it.
                    loadingSemaphore.Release();
                }

                // Loading continues until enough items are buffered beyond the reader's position
                // or the search ends.
                StartLoadingIfThresholdReached(index);
            }
            catch (Exception e)
            {
                Exception = e;
                Completed = true;
                EnsureIteratorDisposed();
            }
        }

        private void EnsureIteratorDisposed()
        {
            // Disposes only when no load is running, so the iterator is never freed while it is
            // being read.
            if (loadingSemaphore.Wait(0))
            {
                try
                {
                    if (searchResultIterator != null)
                    {
                        ((IDisposable)searchResultIterator).Dispose();
                        searchResultIterator = null;
                    }
                }
                finally
                {
                    loadingSemaphore.Release();
                }
            }
        }

        #endregion
    }
}
