/*
 * Collects one page of search results together with completion, size-limit and time-limit flags,
 * referrals and result metadata, then wraps them into a SearchFetchingResult. Fetchers add results
 * until IsPageFull or AddSearchResult returns false, and set the other state directly. A page size
 * of 0 means the page is never full, leaving the size limit as the only bound.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Search
{
    internal class SearchFetchingResultBuilder
    {
        /// <summary>
        /// A size limit of 0 is replaced by 1000; the page size is kept as given, including 0.
        /// </summary>
        public SearchFetchingResultBuilder(int pageSize, int sizeLimit)
        {
            this.pageSize = pageSize;
            if (sizeLimit == 0)
                this.sizeLimit = DefaultSizeLimit;
            else
                this.sizeLimit = sizeLimit;
        }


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

        public AdmDirectorySynchronization ResultDirectorySynchronization
        {
            get { return this.resultDirectorySynchronization; }
            set { resultDirectorySynchronization = value; }
        }


        public AdmDirectoryVirtualListView ResultVirtualListView
        {
            get { return this.resultVirtualListView; }
            set { this.resultVirtualListView = value; }
        }


        public AdmSearchPagingInfo ResultPagingInfo
        {
            get { return this.resultPagingInfo; }
            set { this.resultPagingInfo = value; }
        }


        public int SearchResultsCount
        {
            get { return searchResults.Count; }
        }


        public bool IsPageFull
        {
            // A page size of 0 means no page limit.
            get { return pageSize != 0 && searchResults.Count >= pageSize; }
        }


        protected int PageSize
        {
            get { return this.pageSize; }
        }


        protected int SizeLimit
        {
            get { return this.sizeLimit; }
        }


        /// <summary>
        /// The size limit is checked before the page, so a call past the limit flags the search as
        /// size-limited and completed, while a call on a full page only returns false.
        /// </summary>
        public virtual bool AddSearchResult(AdmSearchResult searchResult)
        {
            if (IsSizeLimitReached())
            {
                SetSizeLimitIsExceeded();
                return false;
            }

            if (IsPageFull) return false;

            searchResults.Add(searchResult);
            // Reset does not clear totalSearchResultCount, so the size limit counts results across
            // resets.
            totalSearchResultCount++;

            return true;
        }


        public void AddSearchReference(ICollection<Uri> searchReferenceToAdd)
        {
            searchReferences.Add(searchReferenceToAdd);
        }


        public void AddSearchReferences(ICollection<ICollection<Uri>> searchReferencesToAdd)
        {
            searchReferences.AddRange(searchReferencesToAdd);
        }


        public SearchFetchingResult GetResult()
        {
            // AsReadOnly wraps the live lists without copying them.
            return new SearchFetchingResult(
                this.isSearchCompleted,
                this.isSizeLimitExceeded,
                this.isTimeLimitExceeded,
                searchResults.AsReadOnly(),
                searchReferences.AsReadOnly(),
                this.resultDirectorySynchronization,
                this.resultVirtualListView,
                this.resultPagingInfo);
        }


        /// <summary>
        /// Exceeding either limit also completes the search.
        /// </summary>
        public void SetSizeLimitIsExceeded()
        {
            this.isSizeLimitExceeded = true;
            SetSearchIsCompleted();
        }


        public void SetTimeLimitIsExceeded()
        {
            this.isTimeLimitExceeded = true;
            SetSearchIsCompleted();
        }


        public void SetSearchIsCompleted()
        {
            this.isSearchCompleted = true;
        }


        /// <summary>
        /// Clears completion only; the limit flags stay set.
        /// </summary>
        public void ResetSearchIsComplete()
        {
            this.isSearchCompleted = false;
        }


        public void Reset()
        {
            this.isSearchCompleted = false;
            this.isSizeLimitExceeded = false;
            this.isTimeLimitExceeded = false;
            this.searchResults.Clear();
            this.searchReferences.Clear();
            this.resultDirectorySynchronization = null;
            this.resultVirtualListView = null;
            this.resultPagingInfo = null;

        }


        /// <summary>
        /// With a nonzero page size no larger than the limit this is always false; otherwise the
        /// limit is reached once the total hits it, e.g. page size 0 and limit 1000 set the
        /// exceeded flag on the 1001st call, and page size 50 with limit 20 on the 21st.
        /// </summary>
        protected virtual bool IsSizeLimitReached()
        {
            if (pageSize != 0 && pageSize <= sizeLimit) return false;
            return totalSearchResultCount >= sizeLimit;
        }


        #region Private fields

        private const int DefaultSizeLimit = 1000;

        private readonly int pageSize;
        private readonly int sizeLimit;
        private bool isSearchCompleted;
        private bool isSizeLimitExceeded;
        private bool isTimeLimitExceeded;
        private AdmDirectorySynchronization resultDirectorySynchronization;
        private AdmDirectoryVirtualListView resultVirtualListView;
        private AdmSearchPagingInfo resultPagingInfo;

        private int totalSearchResultCount;

        private readonly List<AdmSearchResult> searchResults = new List<AdmSearchResult>();
        private readonly List<ICollection<Uri>> searchReferences = new List<ICollection<Uri>>();

        #endregion
    }
}
