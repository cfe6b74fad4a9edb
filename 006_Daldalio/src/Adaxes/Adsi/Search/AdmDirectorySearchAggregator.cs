using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using AdsPath = Daldalio.Adaxes.Adsi.AdsPath;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Defines a single directory search for both the <see cref="AdmObjectPicker"/>
    /// and the internal search platform that may combine several directory queries.
    /// </summary>
    public class AdmDirectorySearchAggregator : AdmMarshalByRefObject, IAdmDirectorySearchAggregator
    {
        private bool trackDuplicates;
        private bool simultaneousSearchesAllowed;
        private readonly ClientContext clientContext;
        private readonly bool pipelined;
        private readonly List<SearchParameters> innerParametersList;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmDirectorySearchAggregator"/> class.
        /// </summary>
        /// <param name="trackDuplicates">The value of <see cref="TrackDuplicates"/> that will be used.</param>
        /// <param name="clientContext">The original <see cref="ClientContext"/>
        /// to which the browsed object must belong, and by which the security rights of the browsed objects will be determined.
        /// Can be <see langword="null"/> only when <paramref name="pipelined"/> is <see langword="false"/>.
        /// </param>
        /// <param name="pipelined">
        /// <see langword="true"/> to asynchronously populate the search result as the user interacts with it,
        /// <see langword="false"/> to populate the search result initially and synchronously.
        /// </param>
        public AdmDirectorySearchAggregator(bool trackDuplicates, ClientContext clientContext, bool pipelined)
        {
            // Only the pipelined search requires a context; the synchronous builder accepts null.
            if (pipelined && clientContext == null)
            { 
                throw new ArgumentNullException("clientContext");
            }

            this.trackDuplicates = trackDuplicates;
            this.clientContext = clientContext;
            this.pipelined = pipelined;
            innerParametersList = new List<SearchParameters>();
        }

        /// <summary>
        /// Gets or sets whether to track and skip duplicates in the search results.
        /// </summary>
        public bool TrackDuplicates
        {
            get
            {
                return trackDuplicates;
            }
            set
            {
                trackDuplicates = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to allow simultaneous execution of queries of different searchers.
        /// </summary>
        public bool SimultaneousSearchesAllowed
        {
            get
            {
                return simultaneousSearchesAllowed;
            }
            set
            {
                simultaneousSearchesAllowed = value;
            }
        }

        #region Methods
        /// <summary>
        /// Adds the searcher to the result of the aggregation.
        /// </summary>
        /// <param name="searcherArg">The searcher to add.</param>
        public void Add(object searcherArg)
        {
            ExceptionHelper.ThrowIfNull(searcherArg, "searcherArg");

            var searcher = searcherArg as IAggregatableDirectorySearcher;
            // The same as checking searcher for null, since the as-cast gives null exactly when
            // the type check fails.
            if (!(searcherArg is IAggregatableDirectorySearcher))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.Strings.ErrorObjectNotImplementInterfaceTemplate, typeof(IAggregatableDirectorySearcher).FullName), "searcherArg");
            }

            // The searcher calls back into this aggregator, for example through AddSearcher, to
            // register its parameters.
            searcher.AddTo(this);
        }

        /// <summary>
        /// Builds a search that combines all added searchers.
        /// </summary>
        /// <returns>The aggregated search.</returns>
        public object GetResult()
        {
            var parameters = new SearchParameters();
            // Null when no common base exists; the search then falls back to the virtual RootDSE
            // root.
            parameters.BaseObjectPath = GetResultBasePath(innerParametersList);
            if (parameters.BaseObjectPath == null)
            {
                // A virtual RootDSE root allows the combined search to cover searches whose base
                // paths differ.
                parameters.BaseObjectPath = new AdsPath(BackendInfo.Instance.Server, "RootDSE");
                parameters.VirtualRoot = true;
            }
            // The inner searches run through this factory; TrackDuplicates and
            // SimultaneousSearchesAllowed are read at this point, so later changes do not affect
            // it.
            parameters.SearchResultSourceFactory = new AggregateSearchResultSourceFactory(innerParametersList, trackDuplicates, simultaneousSearchesAllowed);

            if (pipelined)
            {
                return new AdmDirectorySearchPipelined(parameters, clientContext);
            }
            else
            {
                return DirectorySearcherBuilder.WithParameters(parameters, clientContext, false).Build();
            }
        }

        internal void AddSearcher(DirectorySearcher directorySearcher)
        {
            // Copies the searcher's parameters, which fixes what gets combined at the moment it is
            // added.
            var parameters = new SearchParameters(directorySearcher.SearchParameters);
            innerParametersList.Add(parameters);
        }

        /// <summary>
        /// Returns a single shared base path, or null if there are no searchers, the paths differ,
        /// any base is virtual or missing, or any inner search is itself aggregated or pipelined.
        /// </summary>
        private static AdsPath GetResultBasePath(List<SearchParameters> innerParametersList)
        {
            AdsPath basePath = null;
            foreach (var innerParameters in innerParametersList)
            {
                if (innerParameters.SearchResultSourceFactory != null)
                {
                    // A pipelined / aggregated search cannot be part of a pipelined or aggregated search.
                    return null;
                }
                if (innerParameters.VirtualRoot || innerParameters.BaseObjectPath == null)
                {
                    return null;
                }
                if (basePath == null)
                {
                    basePath = innerParameters.BaseObjectPath;
                }
                else if (!basePath.Equals(innerParameters.BaseObjectPath))
                {
                    return null;
                }
            }
            return basePath;
        }
        #endregion
    }
}
