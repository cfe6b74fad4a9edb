/*
 * Exposes two POST actions for the items of a list view data source kept in a cross-request scope:
 * one removes items by id, the other resets their data fields. Each action rejects a null id
 * array, looks the data source up through the base class by scope id and the caller's principal,
 * then forwards the ids to the data source.
 */
using System.Web.Http;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using System;
using System.Net;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Configuration;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Controllers
{
    public class ManageListViewItemsController : ListViewControllerBase
        {
            public ManageListViewItemsController(
                ICrossRequestScopeStorage dataSourceScopeStorage,
                ExecutionContext executionContext) :
                base(dataSourceScopeStorage, executionContext)
            {
            }

            /// <summary>
            /// Removes items corresponding to specified <paramref name="itemIds"/>
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="itemIds">Identifiers of items</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpPost]
            [ActionName("remove")]
            public void RemoveItems(Guid id, int[] itemIds)
            {
                if (itemIds == null)
                {
                    throw new ArgumentNullException("itemIds");
                }

                // Looks up the data source before any change is made. If the scope is missing, the
                // request ends here with a WebApiException carrying 404 Not Found, so nothing is
                // forwarded.
                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    dataSource.RemoveItems(itemIds);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    // A detached remote object is reported as 410 Gone with its original message,
                    // which keeps it distinct from the 404 returned for an unknown scope.
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Resets data fields of items.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="itemIds">Identifiers of items.</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpPost]
            [ActionName("resetData")]
            public void ResetItemsData(Guid id, int[] itemIds)
            {
                if (itemIds == null)
                {
                    throw new ArgumentNullException("itemIds");
                }

                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    // The ids are passed on as given. Only null is rejected above, so an empty
                    // array is still forwarded.
                    dataSource.ResetItemsData(itemIds);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }
        }
}
