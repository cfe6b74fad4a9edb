/*
 * Keeps list view data sources alive across HTTP requests. Add creates a cross-request scope whose
 * data source is built by the resolved factory, stores the scope under the request principal and
 * returns its Guid. Get resolves the stored instance and pings it, turning lookup and detachment
 * failures into ItemNotFoundException. Remove drops the stored scope.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

[ServiceRegistration(typeof(IListViewDataSourceProvider))]
public class ListViewDataSourceProvider : IListViewDataSourceProvider
{
	private readonly ICrossRequestScopeStorage scopeStorage;
	private readonly HttpRequestState requestState;
	private readonly ICrossRequestScopeFactory scopeFactory;

	public ListViewDataSourceProvider(ICrossRequestScopeStorage scopeStorage,
		HttpRequestState requestState, 
		ICrossRequestScopeFactory scopeFactory)
	{
		this.scopeStorage = scopeStorage;
		this.requestState = requestState;
		this.scopeFactory = scopeFactory;
	}

	public async Task<Guid> Add(CreateDataSourceRequest request)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));

		var dataSourceCreator = new ListViewDataSourceCreator(request);
		// The data source is created inside the new scope, so its dependencies come from that
		// scope rather than from the current request.
		var scope = await scopeFactory.CreateCrossRequestScope<IListViewDataSource>(requestState, scope =>
		{
			return dataSourceCreator.CreateDataSource(scope);
		});
		// The scope is stored together with the current principal; Get and Remove pass the
		// principal along with the id.
		return scopeStorage.Add(scope, requestState.Principal);
	}

	public IListViewDataSource Get(Guid id)
	{
		try
		{
			var instance = scopeStorage.Get(id, requestState.Principal).Resolve<CrossRequestDataHolder<IListViewDataSource>>().Instance;
			// The ping runs on every lookup, so a detached remote object fails here and is
			// reported as not found.
			instance.Ping();
			return instance;
		}
		catch (Common.RemoteObjectDetachedException ex)
		{
			throw new ItemNotFoundException(ex.Message, ex);
		}
		catch (CrossRequestScopeNotFoundException)
		{
			throw new ItemNotFoundException(Strings.ErrorDataSourceNotFound);
		}
	}

	public void Remove(Guid id)
	{
		scopeStorage.Remove(id, requestState.Principal);
	}

	/// <summary>
	/// Holds the request so the scope callback can resolve the factory from the new scope and
	/// create the data source with it.
	/// </summary>
	private class ListViewDataSourceCreator
	{
		private readonly CreateDataSourceRequest dataSourceParams;

		public ListViewDataSourceCreator(CreateDataSourceRequest dataSourceParams)
		{
			this.dataSourceParams = dataSourceParams;
		}

		public async Task<IListViewDataSource> CreateDataSource(ILifetimeScope scope)
		{
			var dataSource = await scope.Resolve<IListViewDataSourceFactory>().Create(dataSourceParams);
			return dataSource;
		}
	}
}
