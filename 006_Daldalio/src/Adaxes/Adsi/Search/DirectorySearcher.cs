using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// <para>Performs queries against a directory using LDAP syntax and retrieves properties from a directory.
    /// The second part of this class implements the Adaxes API for better control of the search</para>
    /// <note>This class generally can be used to search any directory, not only Active Directory</note>
    /// </summary>
    /// <remarks>
    /// Instances created by a default ctor do not have any accociated <see cref="SearchParameters"/> object.
    /// It is created the first time the <see cref="SearchParameters"/> property getter is called.
    /// </remarks>
    public class DirectorySearcher : IEnumerable<AdmSearchResult>, IAdmDirectorySearcher,
                                      IAggregatableDirectorySearcher
    {
        /// <summary>
        /// ADSI search parameters
        /// </summary>
        private SearchParameters searchParameters;
        /// <summary>
        /// Defines whether the search is executed in the context of the Adaxes service or the context of the client application
        /// </summary>
        private readonly ClientContext clientContext;
        /// <summary>
        /// When true, searches run through the command pipeline instead of directly, which requires
        /// a non-null client context.
        /// </summary>
        private readonly bool pipelined;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectorySearcher"/> class.
        /// </summary>
        public DirectorySearcher()
            : this(null, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectorySearcher"/> class
        /// performing the search in the context of <see paramref="clientContext"/>
        /// </summary>
        /// <exception cref="ArgumentException">If <see paramref="pipelined"/> is <c>true</c> and <see paramref="clientContext"/> is null</exception>
        public DirectorySearcher(ClientContext clientContext, bool pipelined)
        {
            // A pipelined search has to send a command on behalf of a client, so a pipelined
            // searcher without a context is rejected at construction.
            if (pipelined && clientContext == null)
            {
                throw new ArgumentException(Adaxes.Resources.AdsiStrings.ErrorPipelinedSearcherWithoutClientContext,
                                    nameof(clientContext));
            }

            // The stored context never carries the fast-bind flag; a caller's context that has it
            // is copied, not changed.
            this.clientContext = EnsureClientContextNotFastBound(clientContext);
            this.pipelined = pipelined;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectorySearcher"/> class
        /// using the specified search parameters and performing the search
        /// in the context of the specified client
        /// </summary>
        /// <exception cref="ArgumentException">If <see paramref="pipelined"/> is <c>true</c>
        /// and <see paramref="clientContext"/> is null</exception>
        public DirectorySearcher(SearchParameters searchParameters, ClientContext clientContext, bool pipelined)
        {
            // Same rule as the two-argument constructor: pipelined requires a client context.
            if (pipelined && clientContext == null)
            {
                throw new ArgumentException(Adaxes.Resources.AdsiStrings.ErrorPipelinedSearcherWithoutClientContext,
                                    nameof(clientContext));
            }

            // Unlike the default constructor, this one never creates parameters lazily, so null is
            // rejected here.
            this.searchParameters = searchParameters ?? throw new ArgumentNullException(nameof(searchParameters));
            this.clientContext = EnsureClientContextNotFastBound(clientContext);
            this.pipelined = pipelined;
        }

        #region IDirectorySearcher Members

        /// <summary>
        /// Gets or sets a value indicating whether to do directory search of the LDAP provider asynchronously.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the search will be asynchronous. The default is <see langword="false"/>.
        /// </returns>
        public bool Asynchronous
        {
            // Every option below reads or writes the shared SearchParameters, so the first access
            // by any of them creates the parameters object.
            get { return SearchParameters.Asynchronous; }
            set { SearchParameters.Asynchronous = value; }
        }

        /// <summary>
        /// Gets or sets the attribute to use to scope the search to only that attribute, which is
        /// then only searched to this scope instead of the entire entry.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> containing the name of the attribute to which to scope the
        /// search.
        /// </returns>
        public string AttributeScopeQuery
        {
            get { return SearchParameters.AttributeScopeQuery; }
            set { SearchParameters.AttributeScopeQuery = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to cache the results.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the results are to be cached. The default value is <see langword="true"/>.
        /// </returns>
        public bool CacheResults
        {
            get { return SearchParameters.CacheResults; }
            set { SearchParameters.CacheResults = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="T:System.TimeSpan"/> representing the client-side timeout for the search.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.TimeSpan"/> representing the client-side timeout for the search. The default is
        /// negative one, which means that no timeout is specified.
        /// </returns>
        public TimeSpan ClientTimeout
        {
            get { return SearchParameters.ClientTimeout; }
            set { SearchParameters.ClientTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:Daldalio.Adaxes.Interop.ADSI.ADS_DEREFENUM"/> value.
        /// </summary>
        /// <returns>
        /// One of the <see cref="T:Daldalio.Adaxes.Interop.ADSI.ADS_DEREFENUM"/> fields. The default is
        /// <see cref="F:Daldalio.Adaxes.Interop.ADSI.ADS_DEREFENUM.ADS_DEREF_NEVER"/>.
        /// </returns>
        public ADS_DEREFENUM DerefAlias
        {
            get { return SearchParameters.DerefAlias; }
            set { SearchParameters.DerefAlias = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether to do Active Directory synchronization. When <see cref="DirectorySynchronization"/>
        /// is <c>null</c> (by default), Active Directory synchronizaiton is not performed.
        /// </summary>
        /// <returns>
        /// An <see cref="AdmDirectorySynchronization"/> object.
        /// </returns>
        public AdmDirectorySynchronization DirectorySynchronization
        {
            get { return SearchParameters.DirectorySynchronization; }
            set { SearchParameters.DirectorySynchronization = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether to retrieve the distinguishedName attribute of
        /// the object in the extended format.
        /// </summary>
        /// <returns>
        /// One of the <see cref="Daldalio.Adaxes.Adsi.AdmExtendedDN"/> values.
        /// </returns>
        public AdmExtendedDN ExtendedDN
        {
            get { return SearchParameters.ExtendedDN; }
            set { SearchParameters.ExtendedDN = value; }
        }

        /// <summary>
        /// Gets or sets the search filter.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> containing the LDAP search filter.
        /// </returns>
        [Obsolete("Deprecated since Adaxes 2022. Use Criteria instead.")]
        public string SearchFilter
        {
            get { return FilterBuilder.Extract(this.SearchParameters.Criteria); }
            // A null or empty filter clears the criteria instead of storing an empty advanced
            // criteria; any other string is wrapped as advanced criteria over all object types
            // ("*").
            set { this.SearchParameters.Criteria = string.IsNullOrEmpty(value) ? null : Directory.Criteria.Criteria.CreateAdvanced(value, "*"); }
        }

        /// <summary>
        /// Replaces the criteria outright; use AddCriteria to combine with criteria already set.
        /// </summary>
        public Criteria Criteria
        {
            get { return this.SearchParameters.Criteria; }
            set { this.SearchParameters.Criteria = value; }
        }

        /// <summary>
        /// Gets or sets the page size for a paged search operation.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> containing the page size. The default is zero.
        /// </returns>
        public int PageSize
        {
            get { return SearchParameters.PageSize; }
            set { SearchParameters.PageSize = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies the paging information for the search.
        /// </summary>
        /// <returns>
        /// An <see cref="AdmSearchPagingInfo"/> that specifies the paging information for the search.
        /// </returns>
        public AdmSearchPagingInfo PagingInfo
        {
            get { return SearchParameters.PagingInfo; }
            set { SearchParameters.PagingInfo = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the search should retrieve only the names of
        /// attributes to which values have been assigned or the names and values of those
        /// attributes.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if only the names of attributes that have values are returned; <see langword="false" />
        /// if attribute names and their values are returned. The default is <see langword="false"/>.
        /// </returns>
        public bool PropertyNamesOnly
        {
            get { return SearchParameters.PropertyNamesOnly; }
            set { SearchParameters.PropertyNamesOnly = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:Daldalio.Adaxes.Interop.ADSI.ADS_CHASE_REFERRALS_ENUM"/> value.
        /// </summary>
        /// <returns>
        /// One of the <see cref="T:Daldalio.Adaxes.Interop.ADSI.ADS_CHASE_REFERRALS_ENUM"/> fields.
        /// </returns>
        public ADS_CHASE_REFERRALS_ENUM ReferralChasing
        {
            get { return SearchParameters.ReferralChasing; }
            set { SearchParameters.ReferralChasing = value; }
        }

        /// <summary>
        /// Gets or sets the scope of the search.
        /// </summary>
        /// <returns>
        /// One of the <see cref="T:Daldalio.Adaxes.Interop.ADSI.ADS_SCOPEENUM"/> fields.
        /// </returns>
        public ADS_SCOPEENUM SearchScope
        {
            get { return SearchParameters.SearchScope; }
            set { SearchParameters.SearchScope = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies the security settings for the objects returned.
        /// </summary>
        /// <returns>
        /// A member of the <see cref="T:Daldalio.Adaxes.Interop.ADSI.ADS_SECURITY_INFO_ENUM"/>.
        /// </returns>
        public ADS_SECURITY_INFO_ENUM SecurityMasks
        {
            get { return SearchParameters.SecurityMasks; }
            set { SearchParameters.SecurityMasks = value; }
        }

        /// <summary>
        /// Gets or sets the time limit for the search.
        /// </summary>
        /// <returns>A <see cref="T:System.TimeSpan"/> that indicates the maximum amount of time the server
        /// should search before returning results. The default is negative one, which indicates that
        /// no time limit is specified.</returns>
        public TimeSpan ServerTimeLimit
        {
            get { return SearchParameters.ServerTimeLimit; }
            set { SearchParameters.ServerTimeLimit = value; }
        }

        /// <summary>
        /// Gets or sets the maximum number of entries to search.
        /// </summary>
        /// <returns>An <see cref="T:System.Int32"/> indicating the maximum number of entries that should be returned
        /// in a search, also known as a size limit. The default is zero.</returns>
        public int SizeLimit
        {
            get { return SearchParameters.SizeLimit; }
            set { SearchParameters.SizeLimit = value; }
        }

        /// <summary>
        /// Gets or sets the sorting option for the search.
        /// </summary>
        /// <returns>
        /// A <see cref="AdmSortOption"/> that specifies the sorting options for the search.
        /// </returns>
        public AdmSortOption Sort
        {
            get { return SearchParameters.Sort; }
            set { SearchParameters.Sort = value; }
        }

        /// <summary>
        /// Gets or sets the value that specifies whether the DirectorySearcher object should return deleted objects.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the DirectorySearcher object should return deleted objects.
        /// If it is false, objects are not returned. The default is <see langword="false" />.
        /// </value>
        public bool Tombstone
        {
            get { return SearchParameters.Tombstone; }
            set { SearchParameters.Tombstone = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether to do a virtual list view search.
        /// </summary>
        public AdmDirectoryVirtualListView VirtualListView
        {
            get { return SearchParameters.VirtualListView; }
            set { SearchParameters.VirtualListView = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether search results
        /// should include Virtual Root objects.
        /// </summary>
        /// <returns>
        /// <c>true</c> if search results should include Virtual Root objects;
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool VirtualRoot
        {
            get { return SearchParameters.VirtualRoot; }
            set { SearchParameters.VirtualRoot = value; }
        }

        /// <summary>
        /// Gets the names of the properties to load so that you only request the properties that you are interested in.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> array.
        /// </returns>
        public string[] GetPropertiesToLoad()
        {
            // Returns a copy, so changing the array does not change the properties the search will
            // load.
            string[] result = new string[SearchParameters.PropertiesToLoad.Count];
            SearchParameters.PropertiesToLoad.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Sets the names of the properties to load so that you only request the properties that you are interested in.
        /// A <see langword="null"/> value clears the list.
        /// </summary>
        public void SetPropertiesToLoad(string[] value)
        {
            // The list is cleared first, so this replaces and never appends; null leaves it empty.
            SearchParameters.PropertiesToLoad.Clear();
            if (value != null)
                SearchParameters.PropertiesToLoad.AddRange(value);
        }

        /// <summary>
        /// Resets the <see cref="SearchParameters"/> object.
        /// </summary>
        public void ResetSearchParameters()
        {
            // Drops the whole parameters object; the next property access starts again from a new
            // default SearchParameters.
            ResetSearchParams();
        }

        /// <summary>
        /// Executes the search.
        /// </summary>
        /// <returns>
        /// SearchResult instance
        /// </returns>
        IAdmSearchResultIterator IAdmDirectorySearcher.ExecuteSearch()
        {
            return ExecuteSearch();
        }


        /// <summary>
        /// Returns the list items object instead of setting all the properties for every object and every item accessed.
        /// This method is intended for internal use, please do not use it.
        /// </summary>
        /// <param name="remainingItemsThresholdArg">
        /// Custom value that defines when loading of a new chunk of data from the server should be initiated, even if this chunk has not been requested.
        /// Normally, the value -1 should be used for better performance.
        /// See also <see cref="AdmListItemsSetting.RemainingItemsThreshold"/>.
        /// </param>
        public Interop.Adsi.ListItems.IAdmListItems ExecuteSearch2(int remainingItemsThresholdArg)
        {
            // -1 is the lowest allowed value; anything below it is rejected before any search is
            // built.
            if (remainingItemsThresholdArg < -1)
            {
                throw new ArgumentOutOfRangeException(nameof(remainingItemsThresholdArg));
            }

            // Put calculated attributes to PropertiesToLoad.
            var searchParams = new SearchParameters(SearchParameters);
            searchParams.PropertiesToLoad.Clear();
            foreach (var property in SearchParameters.PropertiesToLoad)
            {
                // A virtual column is not a stored attribute: it is replaced by the attributes it
                // is computed from. If it needs none, it adds nothing to load.
                var virtualColumn = VirtualColumns.Instance.GetColumn(property);
                if (virtualColumn != null)
                {
                    string[] addPropertiesToLoad = virtualColumn.GetPropertiesToLoad();
                    if (addPropertiesToLoad != null)
                        searchParams.PropertiesToLoad.AddRange(addPropertiesToLoad);
                }
                else
                {
                    searchParams.PropertiesToLoad.Add(property);
                }
            }

            // The expanded parameters go to a separate searcher with the same context and
            // pipelining, so both paths see identical settings.
            var searchResults = new DirectorySearcherBuilder(searchParams, clientContext, pipelined).Build();

            return new AdmSearchListItems(searchResults, remainingItemsThresholdArg, clientContext, pipelined);
        }

        /// <summary>
        /// Adds the searcher to the aggregator.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="aggregator"/> is <see langword="null"/>.
        /// </exception>
        public void AddTo(AdmDirectorySearchAggregator aggregator)
        {
            if (aggregator == null)
            {
                throw new ArgumentNullException(nameof(aggregator));
            }

            aggregator.AddSearcher(this);
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator over the search results.
        /// </summary>
        /// <returns>An enumerator over the search results.</returns>
        public IEnumerator<AdmSearchResult> GetEnumerator()
        {
            // ExecuteSearch runs each time, so enumerating the searcher twice runs the query
            // twice.
            return new SearchResultEnumerator(this.ExecuteSearch());
        }

        #region IEnumerator wrapper class
        /// <summary>
        /// SearchResultEnumerator wrapper class
        /// </summary>
        private class SearchResultEnumerator : IEnumerator<AdmSearchResult>
        {
            private ISearchResultIterator iterator;
            private bool disposed;

            /// <summary>
            /// Initializes a new instance of the <see cref="SearchResultEnumerator"/> class.
            /// </summary>
            /// <param name="iterator">The iterator.</param>
            public SearchResultEnumerator(ISearchResultIterator iterator)
            {
                this.iterator = iterator;
            }

            #region IEnumerator Members

            /// <summary>
            /// Gets the current.
            /// </summary>
            /// <returns>
            /// The current <see cref="AdmSearchResult"/> instance.
            /// </returns>
            public AdmSearchResult Current
            {
                get { ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(SearchResultEnumerator)); return iterator.Current; }
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>
            /// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
            /// </returns>
            public bool MoveNext()
            {
                ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(SearchResultEnumerator));

                // MoveNext returning false does not mean the end: with results still arriving, the
                // loop polls every millisecond until an item arrives or the search reports
                // completion.
                while (!((IAdmSearchResultIterator)iterator).MoveNext())
                {
                    // Only a completed search ends the enumeration; until then an empty batch
                    // means waiting.
                    if (iterator.IsSearchCompleted)
                    {
                        return false;
                    }

                    Thread.Sleep(1);
                }

                return true;

            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            public void Reset()
            {
                ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(SearchResultEnumerator));
                iterator.Reset();
            }

            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            /// <returns>
            /// The current element in the collection.
            /// </returns>
            object IEnumerator.Current
            {
                get { return Current; }
            }
            #endregion

            #region IDisposable Members

            /// <summary>
            /// Releases all resources used by <see cref="SearchResultEnumerator"/>
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Dispose(bool disposing) executes in two distinct scenarios.
            /// If disposing equals true, the method has been called directly
            /// or indirectly by a user's code. Managed and unmanaged resources
            /// can be disposed.
            /// If disposing equals false, the method has been called by the
            /// runtime from inside the finalizer and you should not reference
            /// other objects. Only unmanaged resources can be disposed.
            /// </summary>
            /// <param name="disposing">If true, disposes managed resources.</param>
            private void Dispose(bool disposing)
            {
                // Repeated Dispose calls are ignored; the iterator is released once and then
                // cleared.
                if (!disposed)
                {
                    if (disposing)
                    {
                        iterator.Dispose();
                        iterator = null;
                    }

                    disposed = true;
                }
            }
            #endregion

        }
        #endregion

        /// <summary>
        /// Explicit interface implementation for getting enumerator
        /// </summary>
        /// <returns>
        /// Enumerator for iterating search results
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        // Extensions
        public ClientContext ClientContext { get { return clientContext;} }

        public bool Pipelined { get { return pipelined; } }

        /// <summary>
        /// Search parameters
        /// </summary>
        public SearchParameters SearchParameters
        {
            // Lazily created on first access, so a searcher from the default constructor always
            // has parameters when read.
            get { return searchParameters ?? (searchParameters = new SearchParameters()); }
        }

        /// <summary>
        /// An unset base path reads back as an empty string, not null.
        /// </summary>
        public string BaseObjectPath
        {
            get
            {
                if (SearchParameters.BaseObjectPath != null)
                    return SearchParameters.BaseObjectPath.ToString();
                return string.Empty;
            }
            set
            {
                // A valid DN is turned into an Adaxes path to the domain that owns that DN; any
                // other text is parsed as a full ADsPath.
                if (DN.IsValid(value))
                {
                    var dn = new DN(value);
                    SearchParameters.BaseObjectPath = new AdsPath("Adaxes",
                                                 AdsiHelper.GetObjectDomain(dn), dn.ToString());
                }
                else
                {
                    SearchParameters.BaseObjectPath = new AdsPath(value);
                }
            }
        }

        /// <summary>
        /// Each call copies the parameters, so changing this searcher afterwards does not affect an
        /// iterator already returned.
        /// </summary>
        public ISearchResultIterator ExecuteSearch()
        {
            if (pipelined)
            {
                // In pipelined mode the search command first goes through the pipeline, which may
                // ask for extra properties and security descriptor parts; these are passed on to
                // the iterator.
                var searchAction = ProcessSearchActionCommand();
                return new SearchResultIteratorPipelined(
                    new SearchParameters(SearchParameters), clientContext, searchAction.AdditionalRequestedProperties.ToArray(),
                    searchAction.AdditionalSecurityDescriptorInfo);
            }

            return new SearchResultIterator(new SearchParameters(SearchParameters), clientContext);
        }

        /// <summary>
        /// An empty filter and the match-all filter "(objectClass=*)", compared without regard to
        /// case, are skipped so the existing criteria is not narrowed for nothing.
        /// </summary>
        [Obsolete("Use AddCriteria method instead.")]
        public void AppendFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter) || StringComparer.InvariantCultureIgnoreCase.Equals(filter, "(objectClass=*)"))
            {
                return;
            }

            AddCriteria(Directory.Criteria.Criteria.CreateAdvanced(filter, "*"));
        }

        /// <summary>
        /// Adds the specified criteria to an existing criteria.
        /// </summary>
        /// <param name="criteria">criteria to add</param>
        public void AddCriteria(Directory.Criteria.Criteria criteria)
        {
            // With no criteria yet, merging starts from an empty Criteria, so adding always leaves
            // a non-null result.
            Directory.Criteria.Criteria resultCriteria = this.SearchParameters.Criteria ?? new Directory.Criteria.Criteria();
            resultCriteria = resultCriteria.MergeWith(criteria, Directory.Criteria.LogicalOperator.And);
            this.SearchParameters.Criteria = resultCriteria;
        }


        /// <summary>
        /// Creates an ADsPath for search in the virtual objects.
        /// </summary>
        public static AdsPath GetVirtualRootSearchPath()
        {
            // The path points to RootDSE on the backend host and port, for example "host:389",
            // which is the start point for searching virtual objects.
            var serverName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;
            var port = BackendInfo.Instance.NtdsBasicInfo.PortNumber;

            var serverAddress = serverName + ":" + port;

            return new AdsPath("Adaxes", serverAddress, "RootDSE");
        }

        #region Internal members
        internal void ResetSearchParams()
        {
            searchParameters = null;
        }

        internal ISearchAction ProcessSearchActionCommand()
        {
            // With no base path set, the command is sent against the virtual root.
            var baseObjectPath = SearchParameters.BaseObjectPath ?? GetVirtualRootSearchPath();
            // Stays null when nothing is requested, rather than becoming an empty array.
            string[] requestedProperties = null;
            if (SearchParameters.PropertiesToLoad.Count > 0)
            {
                requestedProperties = new string[SearchParameters.PropertiesToLoad.Count];
                SearchParameters.PropertiesToLoad.CopyTo(requestedProperties, 0);
            }

            var requestAction = new SearchAction(clientContext, false) { RequestedProperties = requestedProperties };
            // The pipeline needs a bound base object to which the search command applies.
            var baseObject = AdmObjectBinder.BindToObject(baseObjectPath, clientContext, false);
            var command = requestAction.ToCommand(baseObject, Daldalio.Adaxes.CommandPipeline.CommandSender.Client, clientContext);
            // The pipeline processes the command, which fills in the action's extra requested
            // properties read by ExecuteSearch.
            PipelineProcessor.ProcessCommand(command);
            return requestAction;
        }
        #endregion

        private static ClientContext EnsureClientContextNotFastBound(ClientContext clientContext)
        {
            if (clientContext == null)
            {
                return null;
            }

            // The context is returned as is if the fast-bind flag is not set.
            if ((clientContext.AuthOptions & ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND) == 0)
            {
                return clientContext;
            }

            // Only the fast-bind bit is cleared; every other authentication option is kept.
            ADS_AUTHENTICATION_ENUM authOptions = clientContext.AuthOptions & ~ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND;
            return new ClientContext(clientContext) { AuthOptions = authOptions };
        }
    }
}
