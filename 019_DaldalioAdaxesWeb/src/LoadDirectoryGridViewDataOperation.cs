using System;
using System.Collections.Generic;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Loads directory search results into the grid. It can optionally prepend the built-in
        /// principals Everyone, Authenticated Users and Self ahead of the search rows.
        /// </summary>
        public class LoadDirectoryGridViewDataOperation : DirectorySearcherLoadGridViewOperation
        {
            private DirectoryObjectInfo[] wellKnownPrincipals;

            /// <summary>
            /// Initializes a new instance of the <see cref="LoadDirectoryGridViewDataOperation"/> class.
            /// </summary>
            /// <param name="status">The status.</param>
            public LoadDirectoryGridViewDataOperation(PendingOperationStatus status)
                : base(status)
            {
            }

            /// <summary>
            /// Creates the collect view.
            /// </summary>
            /// <param name="prototypeView">The prototype view.</param>
            /// <returns>New instance of <see cref="CollectGridView"/>.</returns>
            protected override CollectGridView CreateCollectView(IGridView prototypeView)
            {
                return new CollectDirectoryGridView((IDirectoryGridView)prototypeView);
            }

            /// <summary>
            /// Determines whether the <see cref="LoadGridViewOperation.View"/> has been sufficiently initialized
            /// to load its data.
            /// </summary>
            /// <returns>
            /// <c lang="cs">true</c> if <see cref="LoadGridViewOperation.View"/> has been sufficiently initialized;
            /// otherwise, <c lang="cs">false</c>.
            /// </returns>
            protected override bool IsViewInitialized()
            {
                // A view is ready when it has either a ready filter or a builder that can produce
                // one asynchronously.
                return !string.IsNullOrEmpty(View.SearchFilter) || View.SearchFilterAsyncBuilder != null;
            }

            /// <summary>
            /// Gets the search base object.
            /// </summary>
            /// <value>The search base object.</value>
            protected override IAdmTop BaseObject
            {
                get
                {
                    IDirectoryGridView view = View;
                    // A base object already set on the view takes priority over its path. With
                    // neither, the result is null.
                    if (view.BaseObject != null)
                    {
                        return view.BaseObject;
                    }
                    if (view.BaseObjectPath == null)
                    {
                        return null;
                    }
                    return AdmObjectFactory.GetObject<IAdmTop>(view.BaseObjectPath, view.Context);
                }
            }

            /// <summary>
            /// Gets the search scope.
            /// </summary>
            /// <value>The search scope.</value>
            protected override ADS_SCOPEENUM SearchScope
            {
                get { return View.SearchScope; }
            }

            /// <summary>
            /// Starts the async search filter builing.
            /// </summary>
            /// <param name="parameters">The fetch params.</param>
            /// <param name="callback">The callback.</param>
            /// <param name="state">The state.</param>
            /// <returns>The <see cref="T:System.IAsyncResult"/> that represents an asynchronous operation.</returns>
            protected override System.IAsyncResult BeginCreateSearchFilter(FetchGridDataItemsParams parameters, AsyncCallback callback, object state)
            {
                if (parameters == null)
                {
                    throw new ArgumentNullException("parameters");
                }

                AsyncResult<string> asyncResult = new AsyncResult<string>(callback, state);

                // When only selected items are requested, the filter is known at once, so the
                // result completes synchronously.
                if (parameters.FetchOnlySelectedItems)
                {
                    // Return the list of available objects if the select all button was clicked.
                    if (GridViewSelectRowColumn.AllRowsSelected)
                    {
                        asyncResult.SetAsCompleted(View.SearchFilter, true);
                        return asyncResult;
                    }

                    string filter = this.CreateSelectedAvailableObjectsSearchFilter();
                    // No selected objects: a negation of (objectClass=*) matches nothing, so the
                    // result is empty.
                    if (filter == null)
                    {
                        // An empty filter equals (objectClass=*), but it saves to do 
                        // the additional request to update an empty result anyway.
                        filter = FilterBuilder.CreateNegation("(objectClass=*)");
                    }
                    asyncResult.SetAsCompleted(filter, true);
                    return asyncResult;
                }

                if (View.SearchFilterAsyncBuilder == null)
                {
                    asyncResult.SetAsCompleted(View.SearchFilter, true);
                    return asyncResult;
                }

                // BuildFilterComplete completes asyncResult; it is passed as the state so the
                // callback can find it.
                View.SearchFilterAsyncBuilder.BeginBuildFilter(new AsyncCallback(this.BuildFilterComplete), asyncResult);

                return asyncResult;
            }

            /// <summary>
            /// Completes the async operation of the <see cref="BeginCreateSearchFilter"/> method.
            /// </summary>
            /// <param name="asyncResult">An <see cref="IAsyncResult"/> object that specifies this call.</param>
            /// <returns>The search filter.</returns>
            protected override string EndCreateSearchFilter(IAsyncResult asyncResult)
            {
                AsyncResult<string> filterAsyncResult = (AsyncResult<string>)asyncResult;
                return filterAsyncResult.EndInvoke();
            }

            /// <summary>
            /// Creates the search paging info.
            /// </summary>
            /// <param name="pagingInfo">The paging info.</param>
            /// <returns>A new instance of <see cref="AdmSearchPagingInfo"/>.</returns>
            protected override AdmSearchPagingInfo CreateSearchPagingInfo(FetchGridDataItemsPagingInfo pagingInfo)
            {
                if (pagingInfo == null)
                {
                    throw new ArgumentNullException("pagingInfo");
                }

                int firstRowIndex = pagingInfo.FirstRowIndex;
                // The principal rows come before the search rows, so a page that starts after them
                // is shifted back. Example: with 3 principals, FirstRowIndex 5 becomes 2, sent as
                // 3 after the 1-based shift.
                if (View.RetrieveWellKnownSidsObject)
                {
                    DirectoryObjectInfo[] wellKnownPrincipals = this.GetWellKnownPrincipals();
                    if (firstRowIndex >= wellKnownPrincipals.Length)
                    {
                        firstRowIndex -= wellKnownPrincipals.Length;
                    }
                    else
                    {
                        firstRowIndex = 0;
                    }
                }

                // AdmSearchPagingInfo requires rows indexes a 1-based.
                return new AdmSearchPagingInfo(firstRowIndex + 1,
                        pagingInfo.MaxRequiredRowIndex - pagingInfo.FirstRowIndex,
                        this.LoadSearchCookie());
            }

            /// <summary>
            /// Corrects the DirectoryObjects returned by the Searcher.
            /// </summary>
            /// <param name="parameters">The fetch parameters.</param>
            /// <param name="directoryObjects">The DirectoryObjects.</param>
            /// <returns>New instances of <see cref="T:System.Collections.Generic.IList"/> containing 
            /// corrected DirectoryObjects.</returns>
            protected override IList<DirectoryObjectInfo> CorrectDirectoryObjects(FetchGridDataItemsParams parameters,
                IList<DirectoryObjectInfo> directoryObjects)
            {
                if (parameters == null)
                {
                    throw new ArgumentNullException("parameters");
                }

                IList<DirectoryObjectInfo> corrected = base.CorrectDirectoryObjects(parameters, directoryObjects);

                if (View.RetrieveWellKnownSidsObject)
                {
                    DirectoryObjectInfo[] wellKnownPrincipals = this.GetWellKnownPrincipals();
                    // Principals are added only when the page starts inside their block, or when
                    // paging is absent and all rows are wanted.
                    if (parameters.PagingInfo == null || parameters.PagingInfo.FirstRowIndex < wellKnownPrincipals.Length)
                    {
                        int count;

                        if (parameters.PagingInfo == null)
                        {
                            count = wellKnownPrincipals.Length;
                        }
                        else
                        {
                            // Example: FirstRowIndex 1 with 3 principals gives count 2, so
                            // principals 1 and 2 are prepended.
                            count = wellKnownPrincipals.Length - parameters.PagingInfo.FirstRowIndex;
                        }

                        List<DirectoryObjectInfo> listWithPrincipals = new List<DirectoryObjectInfo>(corrected.Count + count);
                        // Takes the last count principals, so the page starts at the requested
                        // row.
                        for (int i = wellKnownPrincipals.Length - count; i < wellKnownPrincipals.Length; ++i)
                        {
                            listWithPrincipals.Add(wellKnownPrincipals[i]);
                        }

                        listWithPrincipals.AddRange(corrected);
                        return listWithPrincipals;
                    }
                }
                return corrected;
            }

            /// <summary>
            /// Loads the search cookie.
            /// </summary>
            /// <returns>The search cookie.</returns>
            protected override byte[] LoadSearchCookie()
            {
                return this.View.LoadSearchCookie();
            }

            /// <summary>
            /// Saves the search cookie.
            /// </summary>
            /// <param name="cookie">The search cookie.</param>
            protected override void SaveSearchCookie(byte[] cookie)
            {
                this.View.SaveSearchCookie(cookie);
            }

            /// <summary>
            /// Gets the <see cref="LoadGridViewOperation.View"/> as <see cref="IDirectoryGridView"/>.
            /// </summary>
            protected IDirectoryGridView View
            {
                get
                {
                    return (IDirectoryGridView)base.View;
                }
            }

            private void BuildFilterComplete(IAsyncResult asyncResult)
            {
                // The outer AsyncResult was passed as the builder's state in
                // BeginCreateSearchFilter.
                AsyncResult<string> filterAsyncResult = (AsyncResult<string>)asyncResult.AsyncState;

                try
                {
                    string filter = View.SearchFilterAsyncBuilder.EndBuildFilter(asyncResult);
                    OperationResult builderResult = View.SearchFilterAsyncBuilder.GetOperationResult();
                    // The view keeps a match-all filter when the builder returns null. The async
                    // result still receives the builder's raw value.
                    View.SearchFilter = filter ?? "(objectClass=*)";
                    if (builderResult != null)
                    {
                        View.Page.DisplayResult(builderResult);
                    }
                    // false: this completes on the builder's callback, not synchronously.
                    filterAsyncResult.SetAsCompleted(filter, false);
                }
                catch (Exception ex)
                {
                    // A builder failure is stored in the async result instead of being thrown on
                    // the callback thread.
                    filterAsyncResult.SetAsCompleted(ex, false);
                }
            }

            /// <summary>
            /// Built once per operation instance and cached. The array order sets the row order
            /// shown in the grid.
            /// </summary>
            private DirectoryObjectInfo[] GetWellKnownPrincipals()
            {
                if (this.wellKnownPrincipals == null)
                {
                    this.wellKnownPrincipals = new DirectoryObjectInfo[3];
                    this.wellKnownPrincipals[0] = new WellKnownPrincipalObjectInfo(WellKnownSidType.WorldSid, Strings.Everyone);
                    this.wellKnownPrincipals[1] = new WellKnownPrincipalObjectInfo(WellKnownSidType.AuthenticatedUserSid, Strings.AuthenticatedUsers);
                    this.wellKnownPrincipals[2] = new WellKnownPrincipalObjectInfo(WellKnownSidType.SelfSid, Strings.Self);
                }
                return this.wellKnownPrincipals;
            }

            /// <summary>
            /// A synthetic grid row for a built-in principal, addressed by its SID rather than a
            /// directory location.
            /// </summary>
            private class WellKnownPrincipalObjectInfo : DirectoryObjectInfo
            {
                public WellKnownPrincipalObjectInfo(WellKnownSidType sidType, string objectName)
                {
                    Sid sid = new Sid(sidType, null);
                    this.Path = new AdsPath("Adaxes", null, sid);
                    this.Name = objectName;
                    this.ObjectType = "adm-wellKnownPrincipals";
                    this.Icons = GetIcons(this.ObjectType, false, false);
                    byte[] sidbytes = new byte[sid.BinaryLength];
                    sid.GetBinaryForm(sidbytes, 0);
                    // objectSid is stored as a one-element array of SID bytes, matching a
                    // multi-valued attribute's shape.
                    this["objectSid"] = new object[] { sidbytes };
                }
            }
        }
    }
}
