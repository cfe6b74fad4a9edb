/*
 * Abstract base for pages about one directory object. It keeps the current object's info and
 * registers with PageBase as a query-string state client so that the object's path is written into
 * non-async navigation state.
 */
using System;
using System.Collections.Specialized;
using System.Web;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Pages
{
    public abstract class DirectoryObjectPage : PageBase, IDirectoryObjectPage, IQueryStringStateClient
    {
        private BoundDirectoryObjectInfo currentObjectInfo;
        /// <summary>
        /// Set by derived pages or presenters; when it is null, SaveQueryStringState falls back to
        /// the request's path parameter.
        /// </summary>
        public BoundDirectoryObjectInfo CurrentObjectInfo
        {
            get { return currentObjectInfo; }
            set { currentObjectInfo = value; }
        }

        /// <summary>
        /// Null means no control-specific key is given for this client.
        /// </summary>
        public string QueryStringControlKey
        {
            get { return null; } 
        }

        /// <summary>
        /// Empty by default; derived pages may read state here.
        /// </summary>
        public virtual void LoadQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {}

        /// <summary>
        /// Adds the path only for full navigation; async navigation state gets nothing from this
        /// base.
        /// </summary>
        public virtual void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            if (!forAsyncNavigating)
            {
                // For example, a null CurrentObjectInfo with a request of ?path=X still yields
                // path=X in the state; if the request has no path, a null value is added.
                if (this.CurrentObjectInfo != null)
                    state.Add("path", this.CurrentObjectInfo.Path.ToString());
                
                // if null, then set path from query string (that's meant to be the same)
                else state.Add("path", this.Request.QueryString["path"]);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Base init runs first; the page then registers itself, cast to PageBase, as a
            // query-string state client.
            base.OnInit(e);

            ((PageBase)this.Page).RegisterRequiresQueryStringState(this);
        }
    }
}
