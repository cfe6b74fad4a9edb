/*
 * Defines a configurable directory search and the iterator that walks its results. Callers set
 * properties such as Criteria, SearchScope, PageSize, SizeLimit, time limits, sorting and the
 * properties to load, then call ExecuteSearch for an iterator or ExecuteSearch2 for an item list.
 * The iterator can step forward and back, fetch everything or page by page, synchronously or as a
 * Task, and reports whether the search completed or hit its size or time limit.
 */
using System;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

namespace Daldalio.Adaxes.Adsi.Search
{
    public interface IAdmDirectorySearcher
    {
        bool    Asynchronous
        {
            get;
            set;
        }

        string  AttributeScopeQuery
        {
            get;
            set;
        }

        bool    CacheResults
        {
            get;
            set;
        }

        /// <summary>
        /// ClientTimeout and ServerTimeLimit are separate TimeSpan settings; setting one does not
        /// set the other.
        /// </summary>
        TimeSpan    ClientTimeout
        {
            get;
            set;
        }

        Criteria    Criteria
        {
            get;
            set;
        }

        ADS_DEREFENUM   DerefAlias
        {
            get;
            set;
        }

        AdmDirectorySynchronization DirectorySynchronization
        {
            get;
            set;
        }

        AdmExtendedDN   ExtendedDN
        {
            get;
            set;
        }

        /// <summary>
        /// Obsolete without the error flag, so each use raises a compiler warning rather than
        /// failing the build.
        /// </summary>
        [Obsolete( "Deprecated since Adaxes 2022. Use Criteria instead." )]
        string  SearchFilter
        {
            get;
            set;
        }

        int PageSize
        {
            get;
            set;
        }

        AdmSearchPagingInfo PagingInfo
        {
            get;
            set;
        }

        bool    PropertyNamesOnly
        {
            get;
            set;
        }
       
        ADS_CHASE_REFERRALS_ENUM    ReferralChasing
        {
            get;
            set;
        }

        ADS_SCOPEENUM   SearchScope
        {
            get;
            set;
        }

        ADS_SECURITY_INFO_ENUM  SecurityMasks
        {
            get;
            set;
        }
       
        TimeSpan    ServerTimeLimit
        {
            get;
            set;
        }
        
        int SizeLimit
        {
            get;
            set;
        }

        AdmSortOption   Sort
        {
            get;
            set;
        }

        bool    Tombstone
        {
            get;
            set;
        }

        AdmDirectoryVirtualListView VirtualListView
        {
            get;
            set;
        }

        bool    VirtualRoot
        {
            get;
            set;
        }

        /// <summary>
        /// The properties to load are read and replaced as a whole array through these two methods,
        /// not through a property.
        /// </summary>
        string[]    GetPropertiesToLoad();

        void    SetPropertiesToLoad( string[] value );

        void    ResetSearchParameters();

        /// <summary>
        /// The returned iterator is IDisposable, so the caller owns it and should dispose it, for
        /// example with using, once done with the results.
        /// </summary>
        IAdmSearchResultIterator    ExecuteSearch();

        IAdmListItems   ExecuteSearch2( int remainingItemsThresholdArg );
    }

    /// <summary>
    /// Cursor over search results: MoveNext and MovePrevious move Current, FetchAll and GetNextPage
    /// return arrays, and AbandonSearch stops the search.
    /// </summary>
    public interface IAdmSearchResultIterator : IDisposable
    {
        int Count
        {
            get;
        }

        AdmSearchResult Current
        {
            get;
        }

        bool    IsSearchCompleted
        {
            get;
        }

        bool    IsSizeLimitExceeded
        {
            get;
        }

        bool    IsTimeLimitExceeded
        {
            get;
        }

        AdmDirectorySynchronization ResultDirectorySynchronization
        {
            get;
        }

        AdmSearchPagingInfo ResultPagingInfo
        {
            get;
        }

        AdmDirectoryVirtualListView ResultVirtualListView
        {
            get;
        }

        /// <summary>
        /// Referrals are nested: an outer collection whose items are groups of URIs.
        /// </summary>
        System.Collections.Generic.ICollection<System.Collections.Generic.ICollection<System.Uri>>  SearchReferences
        {
            get;
        }

        AdmSearchResult[]   FetchAll();

        System.Threading.Tasks.Task<AdmSearchResult[]> FetchAllAsync();

        bool    MoveNext();

        bool    MovePrevious();

        AdmSearchResult[]   GetNextPage();

        System.Threading.Tasks.Task<AdmSearchResult[]> GetNextPageAsync();

        void    Reset();

        void AbandonSearch();
    }
}
