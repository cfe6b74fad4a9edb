/*
 * Holds the outcome of one fetch: completion and limit flags, the results, referrals and the
 * synchronization, virtual list view and paging data. Instances come from
 * SearchFetchingResultBuilder.GetResult, and every field is readonly and exposed through getters
 * only.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using System.Collections.ObjectModel;


namespace Daldalio.Adaxes.Adsi.Search
{
    internal sealed class SearchFetchingResult
    {
        /// <summary>
        /// Stores the arguments without copying; collections from GetResult are read-only wrappers
        /// over the builder's lists, so a later Reset on that builder empties them here too.
        /// </summary>
        internal SearchFetchingResult(bool isSearchCompleted, bool isSizeLimitExceeded, bool isTimeLimitExceeded, ReadOnlyCollection<AdmSearchResult> searchResults,
            ReadOnlyCollection<ICollection<Uri>> searchReferences, AdmDirectorySynchronization resultDirectorySynchronization,
            AdmDirectoryVirtualListView resultVirtualListView, AdmSearchPagingInfo resultPagingInfo)
        {
            this.isSearchCompleted = isSearchCompleted;
            this.isSizeLimitExceeded = isSizeLimitExceeded;
            this.isTimeLimitExceeded = isTimeLimitExceeded;
            this.searchResults = searchResults;
            this.searchReferences = searchReferences;
            this.resultDirectorySynchronization = resultDirectorySynchronization;
            this.resultVirtualListView = resultVirtualListView;
            this.resultPagingInfo = resultPagingInfo;
        }


        /// <summary>
        /// Also true when a size or time limit was hit, since the builder's limit setters mark
        /// completion.
        /// </summary>
        public bool IsSearchCompleted
        {
            get { return this.isSearchCompleted; }
        }


        public bool IsSizeLimitExceeded
        {
            get { return this.isSizeLimitExceeded; }
        }


        public bool IsTimeLimitExceeded
        {
            get { return this.isTimeLimitExceeded; }
        }


        public ReadOnlyCollection<AdmSearchResult> SearchResults
        {
            get { return this.searchResults; }
        }


        /// <summary>
        /// Each entry is one referral's set of URIs, as added to the builder.
        /// </summary>
        public ReadOnlyCollection<ICollection<Uri>> SearchReferences
        {
            get { return this.searchReferences; }
        }


        public AdmDirectoryVirtualListView ResultVirtualListView
        {
            get { return this.resultVirtualListView; }
        }


        /// <summary>
        /// Null unless the fetcher set it on the builder; the paged source puts its search cookie
        /// here.
        /// </summary>
        public AdmSearchPagingInfo ResultPagingInfo
        {
            get { return this.resultPagingInfo; }
        }

        public AdmDirectorySynchronization ResultDirectorySynchronization
        {
            get { return this.resultDirectorySynchronization; }
        }


        #region Private fields

        private readonly bool isSearchCompleted;
        private readonly bool isSizeLimitExceeded;
        private readonly bool isTimeLimitExceeded;
        private readonly ReadOnlyCollection<AdmSearchResult> searchResults;
        private readonly ReadOnlyCollection<ICollection<Uri>> searchReferences;
        private readonly AdmDirectorySynchronization resultDirectorySynchronization;
        private readonly AdmDirectoryVirtualListView resultVirtualListView;
        private readonly AdmSearchPagingInfo resultPagingInfo;

        #endregion
    }
}
