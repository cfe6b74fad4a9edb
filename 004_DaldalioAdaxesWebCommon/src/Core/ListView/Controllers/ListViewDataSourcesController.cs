using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using System.Web.Http.ModelBinding;
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using System;
using System.Net;
using Daldalio.Adaxes.Web.Common.Core.ListView.SearchColumns;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using System.Collections.Generic;
using Autofac;
using Autofac.Integration.WebApi;
using System.Net.Http;
using Daldalio.Adaxes.Web.Common.Core.Http;
using System.Threading;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Controllers
{
    /// <summary>
    /// Web Api controller that wraps around <see cref="IListViewDataSource"/>.
    /// </summary>
    public class ListViewDataSourcesController : ListViewControllerBase
        {
            /// <summary>
            /// Initializes new instance of the <see cref="ListViewDataSourcesController"/>.
            /// </summary>
            /// <param name="dataSourceScopeStorage">Lifetime scope storage for <see cref="IListViewDataSource"/>.</param>
            /// <param name="executionContext">Context of the current execution.</param>
            public ListViewDataSourcesController(
                ICrossRequestScopeStorage dataSourceScopeStorage,
                ExecutionContext executionContext) :
                base(dataSourceScopeStorage, executionContext)
            {
            }

            /// <summary>
            /// Supplies the registrations for the per-data-source lifetime scope that is created in
            /// Create.
            /// </summary>
            private class ListViewDataSourceScopeServiceRegistrar
            {
                private ListViewDataSourcesController controller;
                private CreateListViewDataSourceModel createDataSourceModel;

                public ListViewDataSourceScopeServiceRegistrar(
                    ListViewDataSourcesController controller,
                    CreateListViewDataSourceModel createDataSourceModel)
                {
                    this.controller = controller;
                    this.createDataSourceModel = createDataSourceModel;
                }

                public void Register(ContainerBuilder containerBuilder)
                {
                    // Common cross-request services are registered before the list view types, so
                    // that the factory, data source and selection can resolve them from the same
                    // scope.
                    ServicesRegistrar.RegisterCrossRequestScopeServices(containerBuilder, controller.ExecutionContext);
                    containerBuilder.RegisterType<ListViewDataSourceFactory>()
                        .As<IListViewDataSourceFactory>();
                    containerBuilder.RegisterType<ListViewDataSource>()
                        .As<IListViewDataSource>();
                    containerBuilder.RegisterType<ListViewSelection>()
                        .As<IListViewSelection>();
                    // InstancePerLifetimeScope makes Create and later GetDataSource calls resolve
                    // the same holder, which is how the data source outlives a single request.
                    containerBuilder.RegisterType<CrossRequestDataHolder<IListViewDataSource>>()
                        .InstancePerLifetimeScope();
                }
            }

            /// <summary>
            /// Creates <see cref="IListViewDataSource"/> and stores it in new request scope.
            /// Returns identifier of created request scope.
            /// </summary>
            /// <param name="dataSourceParams">Params required for instantiating
            /// data source.</param>
            [HttpPost]
            public async Task<Guid> Create(CreateListViewDataSourceModel dataSourceParams)
            {
                // Null is rejected before the scope is opened, so a bad request never leaves a
                // scope behind.
                if (dataSourceParams == null)
                {
                    throw new ArgumentNullException("dataSourceParams");
                }

                ILifetimeScope rootLifetimeScope = Request
                    .GetConfiguration()
                    .DependencyResolver
                    .GetRootLifetimeScope();

                var registrar = new ListViewDataSourceScopeServiceRegistrar(this, dataSourceParams);

                IListViewDataSource dataSource;
                // The scope is a child of the root container, not of the request scope, so it
                // survives the end of this request. Its owner from here on is
                // DataSourceScopeStorage.
                ILifetimeScope newScope = rootLifetimeScope.BeginLifetimeScope(registrar.Register);
                try
                {
                    // Create may fill InitialItemLoadCount items up front, so the call can take
                    // time and can throw.
                    dataSource = await newScope.Resolve<IListViewDataSourceFactory>()
                        .Create(dataSourceParams);
                    CrossRequestDataHolder<IListViewDataSource> dataHolder = newScope.Resolve<CrossRequestDataHolder<IListViewDataSource>>();
                    // The holder is filled only after the data source has been built, so a failed
                    // Create never leaves a stored scope holding a null instance.
                    dataHolder.Instance = dataSource;
                    // The returned id is the handle the client passes to every later call. Once it
                    // has been added, the scope is released through Remove, not here.
                    return DataSourceScopeStorage.Add(newScope, ExecutionContext.Principal);
                }
                catch
                {
                    // When creation or storing fails, the scope is disposed here because nothing
                    // else has a reference to it.
                    newScope.Dispose();
                    throw;
                }
            }

            /// <summary>
            /// Changes sort columns.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="newValue">New sort settings.</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpPut]
            [ActionName("sortBy")]
            public void SetSortBy(Guid id, ListViewSortParams newValue)
            {
                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    dataSource.SetSortBy(newValue);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Changes group columns.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="newValue">New group settings.</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpPut]
            [ActionName("groupBy")]
            public void SetGroupBy(Guid id, ListViewGroupParams newValue)
            {
                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    dataSource.SetGroupBy(newValue);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Changes client filter.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="newValue">New client filter.</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpPut]
            [ActionName("filter")]
            public void SetFilter(Guid id, ListViewFilterParams newValue)
            {
                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    dataSource.SetFilter(newValue);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Collapses or expands group.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="parameters">
            /// Identifier of group and collapse flag. Null group identifier means to collapse
            /// and expand all the group at a time.
            /// </param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpPut]
            [ActionName("toggleGroup")]
            public void ToggleGroup(Guid id, SetListViewGroupStateModel parameters)
            {
                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    // A null GroupId applies the collapsed state to every group at once. A null
                    // parameters object fails at this point before the data source is touched.
                    if (parameters.GroupId.HasValue)
                    {
                        dataSource.ToggleGroup(parameters.GroupId.Value, parameters.IsCollapsed);
                    }
                    else
                    {
                        dataSource.ToggleAllGroups(parameters.IsCollapsed);
                    }
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Obtains viewport around specified anchor item:
            /// <paramref name="countBefore"/> items before anchor item and
            /// <paramref name="countAfter"/> items after anchor item.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="anchor">Anchor item.</param>
            /// <param name="countBefore">Count of items before anchor item.</param>
            /// <param name="countAfter">Count of items after anchor item.</param>
            /// <param name="cancellationToken">Object that allows to cancel listview retrieve process.</param>
            /// <returns>Viewport that assembled accordingly to specified params.</returns>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpGet]
            [ActionName("viewport")]
            [NoSignIsAllowed]
            public async Task<ListViewViewport> GetViewport(
                Guid id,
                ListViewAnchor anchor,
                int countBefore,
                int countAfter,
                CancellationToken cancellationToken)
            {
                // Arguments are validated before GetDataSource, so invalid input fails without a
                // scope lookup.
                if (anchor == null)
                {
                    throw new ArgumentNullException("anchor");
                }

                // Zero is valid on either side. For example, countBefore 0 with countAfter 50
                // returns the anchor followed by up to 50 items.
                if (countBefore < 0)
                {
                    throw new ArgumentOutOfRangeException("countBefore");
                }

                if (countAfter < 0)
                {
                    throw new ArgumentOutOfRangeException("countAfter");
                }

                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    // The token is passed on so that a client abort can stop the load of a long
                    // viewport.
                    return await dataSource.GetViewportAsync(anchor, countBefore, countAfter, cancellationToken);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Obtains groups by specified <paramref name="groupIds"/>.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="groupIds">Identifiers of groups to return.</param>
            /// <returns>Grouped items</returns>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpGet]
            [ActionName("groups")]
            [NoSignIsAllowed]
            public string[] GetGroups(
                Guid id,
                [ModelBinder(typeof(CommaDelimitedArrayModelBinder))] int[] groupIds)
            {
                // CommaDelimitedArrayModelBinder turns "1,2,3" into an array, and a missing query
                // value is rejected here.
                if (groupIds == null)
                {
                    throw new ArgumentNullException("groupIds");
                }

                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    return dataSource.GetGroups(groupIds);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Obtains items by specified <paramref name="itemIds"/>.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="itemIds">Identifiers of items to return.</param>
            /// <param name="cancellationToken">Object that allows to cancel listview retrieve process.</param>
            /// <returns>Items by specified identifiers.</returns>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpGet]
            [ActionName("items")]
            [NoSignIsAllowed]
            public async Task<ListItem[]> GetItems(
                Guid id,
                [ModelBinder(typeof(CommaDelimitedArrayModelBinder))] int[] itemIds,
                CancellationToken cancellationToken)
            {
                if (itemIds == null)
                {
                    throw new ArgumentNullException("itemIds");
                }

                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    return await dataSource.GetItemsAsync(itemIds, cancellationToken);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Obtains values of data fields for specified items.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <param name="itemIds">Identifiers of items to return.</param>
            /// <param name="dataFieldNames">Names of data fields to return.</param>
            /// <param name="cancellationToken">Object that allows to cancel listview retrieve process.</param>
            /// <returns>Data field values of items</returns>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpGet]
            [ActionName("dataFields")]
            [NoSignIsAllowed]
            public async Task<IDictionary<string, object>[]> GetDataFieldValues(
                Guid id,
                [ModelBinder(typeof(CommaDelimitedArrayModelBinder))]int[] itemIds,
                [ModelBinder(typeof(CommaDelimitedArrayModelBinder))]string[] dataFieldNames,
                CancellationToken cancellationToken)
            {
                if (itemIds == null)
                {
                    throw new ArgumentNullException("itemIds");
                }

                if (dataFieldNames == null)
                {
                    throw new ArgumentNullException("dataFieldNames");
                }

                IListViewDataSource dataSource = GetDataSource(id);

                ListViewFieldValue[][] fieldValuesGroup;
                try
                {
                    fieldValuesGroup = await dataSource.GetDataFieldValuesAsync(
                        itemIds,
                        dataFieldNames,
                        cancellationToken);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }

                // Each item's field list is turned into a dictionary so that the client gets a
                // JSON object per item, with results in the same order as fieldValuesGroup.
                var result = new IDictionary<string, object>[fieldValuesGroup.Length];

                for (int i = 0; i < fieldValuesGroup.Length; i++)
                {
                    ListViewFieldValue[] fieldValues = fieldValuesGroup[i];
                    // Field names are matched ignoring case. When two names differ only by case,
                    // the value that comes last wins instead of causing an error.
                    var d = new Dictionary<string, object>(
                        fieldValues.Length,
                        StringComparer.OrdinalIgnoreCase);
                    foreach (ListViewFieldValue fieldValue in fieldValues)
                    {
                        d[fieldValue.Name] = fieldValue.Value;
                    }

                    result[i] = d;
                }

                return result;
            }

            /// <summary>
            /// Returns whether list view has loaded all the items or not.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpGet]
            [ActionName("areAllItemsLoaded")]
            [NoSignIsAllowed]
            public Task<bool> AreAllItemsLoaded(Guid id, CancellationToken cancellationToken)
            {
                IListViewDataSource dataSource = GetDataSource(id);

                try
                {
                    // The task is returned without awaiting it, so a detached exception thrown
                    // inside the task is not mapped to 410 here. Only one thrown synchronously by
                    // the call is mapped.
                    return dataSource.WaitForLoadAllItems(cancellationToken);
                }
                catch (RemoteObjectDetachedException detachedException)
                {
                    throw new WebApiException(detachedException.Message, HttpStatusCode.Gone);
                }
            }

            /// <summary>
            /// Renews presence of data holder instance.
            /// </summary>
            /// <param name="id">Identifier of request scope</param>
            /// <exception cref="WebApiException">Request scope not found.</exception>
            [HttpHead]
            [NoSignIsAllowed]
            public void Renew(Guid id)
            {
                // Touches the data source, and a HEAD request for an unknown id answers 404
                // through GetDataSource.
                GetDataSource(id).Ping();
            }
            
            /// <summary>
            /// Removes request scope with corresponding id.
            /// </summary>
            /// <param name="id">Identifier of request scope.</param>
            [HttpDelete]
            public void Remove(Guid id)
            {
                // The scope is removed for this principal only. Whether an unknown id throws
                // depends on the storage.
                DataSourceScopeStorage.Remove(id, ExecutionContext.Principal);
            }
        }
}
