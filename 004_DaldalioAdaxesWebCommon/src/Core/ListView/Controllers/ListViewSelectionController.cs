using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using System;
using System.Net;
using System.Web.Http;
using Daldalio.Adaxes.Web.Core.ListView.Selection;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Controllers
{
    /// <summary>
    /// Serves selection state and changes to it for a stored list view data source, looked up by
    /// scope id.
    /// </summary>
    public class ListViewSelectionController : ListViewControllerBase
        {
            public ListViewSelectionController(
                ICrossRequestScopeStorage dataSourceScopeStorage,
                ExecutionContext executionContext) :
                base(dataSourceScopeStorage, executionContext)
            {
            }

            /// <summary>
		    /// Obtains details of current selection.
		    /// </summary>
		    /// <param name="id">Identifier of request scope.</param>
		    /// <returns>Details of current selection.</returns>
		    /// <exception cref="WebApiException">Request scope not found.</exception>
		    [HttpGet]
            [ActionName("status")]
            [NoSignIsAllowed]
            public ListViewSelectionStatus GetSelectionStatus(Guid id)
            {
                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    // Like every action in this controller, an unknown id yields 404 from
                    // GetDataSource, and a detached data source is mapped to 410 Gone.
                    return dataSource.GetSelectionStatus();
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
		    /// Obtains identifiers of selected items.
		    /// </summary>
		    /// <param name="id">Identifier of request scope.</param>
		    /// <returns>Identifiers of selected items.</returns>
		    /// <exception cref="WebApiException">Request scope not found.</exception>
		    [HttpGet]
            [ActionName("ids")]
            [NoSignIsAllowed]
            public int[] GetSelectedItemIds(Guid id)
            {
                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    // The ids are the same item identifiers that the items and dataFields actions
                    // accept.
                    return dataSource.GetSelectedItemIds();
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// <para>Selects items matched to the specified criterion
            /// and adds it to the current selection.</para>
            /// <para>Previous selection will be removed.</para>
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="criterion">Criterion of item selection.</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpPost]
            public void CreateItemSelection(Guid id, ListViewSelectItemCriterion criterion)
            {
                // A null criterion is rejected before any lookup, so no scope is touched for bad
                // input.
                if (criterion == null)
                {
                    throw new ArgumentNullException("criterion");
                }

                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    dataSource.CreateItemSelection(criterion);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Toggles specified <paramref name="anchor"/> item in the current selection.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="anchor">Anchor item.</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpPatch]
            public void ToggleItemSelection(Guid id, [FromBody] ListViewAnchor anchor)
            {
                if (anchor == null)
                {
                    throw new ArgumentNullException("anchor");
                }

                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    // Toggling the same anchor twice brings the selection back to its earlier
                    // state.
                    dataSource.ToggleItemSelection(anchor);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Clears current selection.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpDelete]
            public void ClearItemSelection(Guid id)
            {
                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    dataSource.ClearItemSelection();
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }
        }
}
