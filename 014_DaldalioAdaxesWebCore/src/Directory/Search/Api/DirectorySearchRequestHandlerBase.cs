using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api
{
    /// <summary>
    /// Provides base implementation for directory search API request handlers
    /// </summary>
    public abstract class DirectorySearchRequestHandlerBase
    {
        /// <summary>
        /// Base for search handlers whose searches are kept across requests and tied to the
        /// requesting principal.
        /// </summary>
        private readonly HttpRequestState requestState;
        private readonly ICrossRequestScopeStorage scopeStorage;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectorySearchRequestHandlerBase"/> class.
        /// </summary>
        /// <param name="requestState">State of the request.</param>
        /// <param name="scopeStorage">The scope storage.</param>
        /// <exception cref="ArgumentNullException">
        /// requestState
        /// or
        /// scopeStorage
        /// </exception>
        protected DirectorySearchRequestHandlerBase(
            HttpRequestState requestState,
            ICrossRequestScopeStorage scopeStorage)
        {
            // Both dependencies are required, because DeleteSearch uses them together.
            if (requestState == null)
            {
                throw new ArgumentNullException("requestState");
            }

            if (scopeStorage == null)
            {
                throw new ArgumentNullException("scopeStorage");
            }

            this.requestState = requestState;
            this.scopeStorage = scopeStorage;
        }

        /// <summary>
        /// Gets the state of the request.
        /// </summary>
        protected HttpRequestState RequestState
        {
            get
            {
                return this.requestState;
            }
        }

        /// <summary>
        /// Gets the scope storage.
        /// </summary>
        protected ICrossRequestScopeStorage ScopeStorage
        {
            get
            {
                return this.scopeStorage;
            }
        }

        /// <summary>
        /// Deletes the search with the specified identifier.
        /// </summary>
        protected void DeleteSearch(Guid searchId)
        {
            // The removal is keyed by the current principal as well as the id, so a search id only
            // reaches entries stored for that principal.
            this.scopeStorage.Remove(searchId, this.requestState.Principal);
        }
    }
}
