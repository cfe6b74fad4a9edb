/*
 * Supplies the directory search settings for a grid of approval requests: the search root is the
 * service's approval requests configuration container, searched over its whole subtree. The search
 * filter comes from one of three sources, tried in order: a filter of distinguished names for the
 * selected rows, a filter the view already holds, or a new OR of objectGuid values built from the
 * IDs that ApprovalRequestManager returns, which is then saved in the view. Paging cookies are
 * also read from and written to the view. Every member casts the view to IApprovalRequestGridView,
 * so Init must receive a view of that kind.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ApprovalRequests.Controls
{
    /// <summary>
    /// Provides operation of loading approval/approval requests.
    /// </summary>
    internal class LoadApprovalRequestOperation : DirectorySearcherLoadGridViewOperation
    {
        #region Constructors

        public LoadApprovalRequestOperation(PendingOperationStatus status)
            : base(status)
        {
        }


        #endregion


        #region Overrides

        protected override CollectGridView CreateCollectView(IGridView prototypeView)
        {
            // The prototype must implement IApprovalRequestGridView or this cast throws; the
            // returned view becomes this.View, which the other members cast back.
            return new CollectApprovalRequestGridView((IApprovalRequestGridView)prototypeView);
        }

        /// <summary>
        /// Gets the base object.
        /// </summary>
        protected override IAdmTop BaseObject
        {
            get
            {
                // This getter is evaluated on every read, so each read repeats the service lookup
                // and the object bind.
                IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(this.View.Context);
                string approvalRequestsContainer = service.Backend.GetConfigurationContainerPath("ApprovalRequests");

                return AdmObjectFactory.GetObject<IAdmTop>(
                    approvalRequestsContainer, this.View.Context, default(ADS_AUTHENTICATION_ENUM));
            }
        }


        /// <summary>
        /// Gets the value which indicates the scope of directory search.
        /// </summary>
        protected override ADS_SCOPEENUM SearchScope
        {
            get
            {
                // Subtree scope finds requests at any depth below the container, not only its
                // direct children.
                return ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            }
        }


        /// <summary>
        /// When overridden in the derived class, begins the asynchronous operations of creating search filter.
        /// </summary>
        /// <param name="parameters">The parameters which are used to fetch grid data items.</param>
        /// <param name="callback">The asynchronous operation callback.</param>
        /// <param name="state">The asynchronous operation state.</param>
        /// <returns>
        /// The <see cref="IAsyncResult"/> object.
        /// </returns>
        protected override IAsyncResult BeginCreateSearchFilter(FetchGridDataItemsParams parameters, AsyncCallback callback, object state)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            AsyncResult<string> asyncResult = new AsyncResult<string>(callback, state);

            string selectedObjectsFilter;
            // The selected-only path is used only when some, but not all, rows are selected; with
            // every row selected the full request filter is built instead.
            if (parameters.FetchOnlySelectedItems && !this.GridViewSelectRowColumn.AllRowsSelected)
            {
                // try create filter for operations.
                // NOTE: if there is not any object which can be filtered
                // then an empty filter will be returned!

                selectedObjectsFilter = this.CreateSelectedAvailableObjectsSearchFilter();
                if (selectedObjectsFilter == null)
                {
                    // A null filter means no selected key parsed as a DN path. The empty string
                    // makes the base class finish with zero rows without running a search; true
                    // marks synchronous completion.
                    asyncResult.SetAsCompleted(string.Empty, true);
                }
                else
                {
                    asyncResult.SetAsCompleted(selectedObjectsFilter, true);
                }

                return asyncResult;
            }

            IApprovalRequestGridView approvalRequestView =
                (IApprovalRequestGridView)this.View;

            // try to load filter
            string loadedFilter = approvalRequestView.LoadSearchFilter();
            if (loadedFilter != null)
            {
                asyncResult.SetAsCompleted(loadedFilter, true);
                return asyncResult;
            }

            this.AsyncCreateFilter(asyncResult);
            return asyncResult;
        }


        /// <summary>
        /// When overridden in the derived class, indicates the end of the asynchronous operation of creating search filter.
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation result.</param>
        protected override string EndCreateSearchFilter(IAsyncResult asyncResult)
        {
            AsyncResult<string> typedAsyncResult = (AsyncResult<string>)asyncResult;
            return typedAsyncResult.EndInvoke();
        }


        /// <summary>
        /// The base class reads this when building AdmSearchPagingInfo, so the next page continues
        /// from the cookie the view holds.
        /// </summary>
        protected override byte[] LoadSearchCookie()
        {
            IApprovalRequestGridView approvalRequestView =
                (IApprovalRequestGridView)this.View;

            return approvalRequestView.LoadSearchCookie();
        }

        /// <summary>
        /// The base class calls this after each paged search with the searcher's result cookie;
        /// keeping it in the view lets it carry over to later loads.
        /// </summary>
        protected override void SaveSearchCookie(byte[] cookie)
        {
            IApprovalRequestGridView approvalRequestView =
                (IApprovalRequestGridView)this.View;

            approvalRequestView.SaveSearchCookie(cookie);
        }

        #endregion


        #region Private members

        private void AsyncCreateFilter(AsyncResult<string> asyncResult)
        {
            AuthenticatedUserInfo currentUserInfo =
                AuthenticatedUserInfo.GetCurrentUserInfo(this.View.Context);

            // Without a directory object for the current user, an error is shown and an empty
            // filter completes, so the grid loads no rows.
            if (currentUserInfo.AdmObject == null)
            {
                OperationResult result = new OperationResult(
                    Strings.NotAllowedToReadProperties, OperationResultType.Error);
                this.View.Page.DisplayResult(result);

                asyncResult.SetAsCompleted(string.Empty, true);
                return;
            }

            IApprovalRequestGridView approvalRequestView =
                (IApprovalRequestGridView)this.View;

            ApprovalRequestManager approvalRequestManager =
                new ApprovalRequestManager(this.View.Context);

            AsyncOperationCallbackWrapper asyncCompleteHandler =
                new AsyncOperationCallbackWrapper(GetApprovalRequestsIDsComplete);

            // GridType picks which manager call starts; both pass the view's State and finish in
            // GetApprovalRequestsIDsComplete.
            if (approvalRequestView.GridType ==
                ApprovalRequestGridType.Approvals)
            {
                approvalRequestManager.BeginGetApprovals(
                    approvalRequestView.State,
                    asyncCompleteHandler.CompleteAsyncOperation,
                    new object[] { asyncResult, approvalRequestManager });
            }
            else
            {
                approvalRequestManager.BeginGetRequests(
                    approvalRequestView.State,
                    asyncCompleteHandler.CompleteAsyncOperation,
                    new object[] { asyncResult, approvalRequestManager });
            }
        }

        private void GetApprovalRequestsIDsComplete(IAsyncResult asyncResult)
        {
            // Runs as the manager's completion callback, so the result is completed asynchronously
            // (false) from here.
            object[] asyncState = (object[])asyncResult.AsyncState;
            AsyncResult<string> result = (AsyncResult<string>)asyncState[0];
            ApprovalRequestManager manager = (ApprovalRequestManager)asyncState[1];

            try
            {
                object[] approvalRequestsIDs =
                    manager.EndGetRequestsOrApprovals(asyncResult);

                string filter;
                // No IDs gives an empty filter, which the base class turns into an empty grid
                // without searching.
                if (approvalRequestsIDs.Length == 0)
                {
                    filter = string.Empty;
                }
                else
                {
                    List<byte[]> guidValues =
                        new List<byte[]>(approvalRequestsIDs.Length);

                    for (int i = 0; i < approvalRequestsIDs.Length; i++)
                    {
                        // Each ID must be a byte array or the cast throws into the catch below.
                        // Three IDs, for example, give one OR filter with three objectGuid terms.
                        guidValues.Add((byte[])approvalRequestsIDs[i]);
                    }

                    filter = FilterBuilder.CombineWithOr("objectGuid", guidValues);
                }

                IApprovalRequestGridView approvalRequestView =
                    (IApprovalRequestGridView)this.View;

                // The filter is saved before completing so a later BeginCreateSearchFilter on this
                // view finds it through LoadSearchFilter; an empty filter is saved as well.
                approvalRequestView.SaveSearchFilter(filter);

                result.SetAsCompleted(filter, false);
            }
            catch (Exception exc)
            {
                // The exception goes into the result, so the base class's EndCreateSearchFilter
                // call surfaces it and the fetch completes with that error.
                result.SetAsCompleted(exc, false);
            }
        }

        #endregion
    }
}
