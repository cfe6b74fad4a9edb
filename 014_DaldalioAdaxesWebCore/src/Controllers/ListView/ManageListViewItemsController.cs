using System;

using System.Web.Http;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Http;
using System.Net.Http;

namespace Daldalio.Adaxes.Web.Core.Controllers.ListView
{
    /// <summary>
    /// List view managing management. Provides remove and reset data handlers.
    /// </summary>
    [RoutePrefix("api/listView/dataSources/{id}/items")]
    public class ManageListViewItemsController : ListViewControllerBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataSourceScopeStorage">Cross request list view scope storage.</param>
        /// <param name="requestState">Request state.</param>
        public ManageListViewItemsController(
            ICrossRequestScopeStorage dataSourceScopeStorage,
            HttpRequestState requestState
        )
            : base(dataSourceScopeStorage, requestState)
        {
        }

        /// <summary>
        /// Removes items and their children with list view items.
        /// </summary>
        /// <param name="id">Data source identifier.</param>
        /// <param name="itemIds">Identifiers of items to remove.</param>
        [HttpPost]
        [Route("remove")]
        public void RemoveItems(Guid id, int[] itemIds)
        {
            // Checked before the data source lookup, so a request with no item list is rejected
            // without the lookup ever running.
            if (itemIds == null) throw new ArgumentNullException("itemIds");

            IListViewDataSource dataSource = GetDataSource(id);

            // Only these two failures are translated; any other exception from the data source
            // propagates unchanged.
            try
            {
                dataSource.RemoveItems(itemIds);
            }
            catch (RemoteObjectDetachedException e)
            {
                // The handler builds the error to raise rather than throwing it, so the throw
                // stays inside this catch.
                throw HandleRemoteObjectDetachedException(e);
            }
            catch (ServiceUnavailableException e)
            {
                throw HandleServerUnavailableException(e);
            }
        }

        /// <summary>
        /// Reloads data from AD for all list view items including all fields and children.
        /// </summary>
        /// <param name="id">List view identifier.</param>
        /// <param name="itemIds">Identifiers of items to reload.</param>
        [HttpPost]
        [Route("resetData")]
        public void ResetItemsData(Guid id, int[] itemIds)
        {
            // As in RemoveItems, an absent item list is rejected before the data source is looked
            // up.
            if (itemIds == null) throw new ArgumentNullException("itemIds");

            IListViewDataSource dataSource = GetDataSource(id);

            try
            {
                // Failures are handled exactly as in RemoveItems, so both endpoints report a
                // detached remote object or an unavailable service the same way.
                dataSource.ResetItemsData(itemIds);
            }
            catch (RemoteObjectDetachedException e)
            {
                throw HandleRemoteObjectDetachedException(e);
            }
            catch (ServiceUnavailableException e)
            {
                throw HandleServerUnavailableException(e);
            }
        }
    }
}
