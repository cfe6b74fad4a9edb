/*
 * Wraps an IHttpContext in a detached copy whose changes can be replayed later. Session and Items
 * become CollectDictionary snapshots, Request becomes a CollectHttpRequest copy, and Response is a
 * fresh CollectHttpResponse that only records actions. PassChanges pushes the recorded session,
 * item and response changes onto a target context, in that order.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Security;

namespace Daldalio.Adaxes.Web.Common
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506",
        Justification = "Class library design.")]
    public sealed class CollectHttpContext : IHttpContext
    {
        ICache cache;
        UserIdentity currentUser;
        CollectDictionary items;
        CollectHttpRequest request;
        CollectHttpResponse response;
        CollectDictionary session;

        public CollectHttpContext(IHttpContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Cache and CurrentUser are taken over as they are, not wrapped, so PassChanges
            // replays nothing for them.
            this.cache = context.Cache;
            this.currentUser = context.CurrentUser;
            this.items = new CollectDictionary(context.Items);
            this.request = new CollectHttpRequest(context.Request);
            this.response = new CollectHttpResponse();
            this.session = new CollectDictionary(context.Session);
        }

        public ICache Cache
        {
            get { return cache; }
        }
        
        public UserIdentity CurrentUser
        {
            get { return currentUser; }
        }

        public IDictionary Items
        {
            get { return items; }
        }

        public IHttpRequest Request
        {
            get { return request; }
        }

        public IHttpResponse Response
        {
            get { return response; }
        }

        public IDictionary Session
        {
            get { return session; }
        }

        public void PassChanges(IHttpContext targetContext)
        {
            if (targetContext == null)
                throw new ArgumentNullException("targetContext");

            session.PassChanges(targetContext.Session);
            items.PassChanges(targetContext.Items);
            // Response goes last because replaying it may redirect the target. With endResponse
            // true, that can end processing before later steps run.
            response.PassChanges(targetContext.Response);
        }
    }
}
