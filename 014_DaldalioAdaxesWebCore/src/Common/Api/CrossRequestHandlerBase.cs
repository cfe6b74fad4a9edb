/*
 * Base for request handlers that need the current HTTP request state and a storage of items kept
 * across requests; the constructor throws if either is null. Derived handlers reach both through
 * protected properties. DeleteItem removes a stored item by its id, passing along the principal of
 * the current request.
 */
using System;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.Common.Api
{
    public abstract class CrossRequestHandlerBase
    {
        private readonly HttpRequestState requestState;
        private readonly ICrossRequestScopeStorage scopeStorage;


        protected CrossRequestHandlerBase(HttpRequestState requestState, ICrossRequestScopeStorage scopeStorage)
        {
            if (requestState == null)
            {
                throw new ArgumentNullException(nameof(requestState));
            }

            if (scopeStorage == null)
            {
                throw new ArgumentNullException(nameof(scopeStorage));
            }

            this.requestState = requestState;
            this.scopeStorage = scopeStorage;
        }


        protected HttpRequestState RequestState => requestState;

        protected ICrossRequestScopeStorage ScopeStorage => scopeStorage;


        protected void DeleteItem(Guid id)
        {
            scopeStorage.Remove(id, requestState.Principal);
        }
    }
}
