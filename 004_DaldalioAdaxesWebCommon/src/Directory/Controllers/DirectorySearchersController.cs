/*
 * Runs directory searches that outlive a single HTTP request. CreateSearch builds a child Autofac
 * lifetime scope from the root scope, puts a configured IUserDirectorySearch into a per-scope
 * holder and hands the scope to cross-request storage, which returns a Guid. GetNextPage looks
 * that scope up by the Guid and the caller's principal and pulls one page from the same holder
 * instance. It removes the scope once paging ends or fails, and DeleteSearch removes it on demand.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Web.Http;
	using AccessControl.Http;
	using Autofac;
	using Autofac.Integration.WebApi;
	using Configuration;
	using Core;
	using ExecutionContext = Core.ExecutionContext;
	using Search;
	using Daldalio.Adaxes.Web.Common.Utils.Http;
	using System.Net;

	/// <summary>
	/// The controller for operating with directory searchers.
	/// </summary>
	[AdmAuthorize]
	[ConfigurationTypeRestrictFilter(new[] {
		WebUIConfigurationType.WebUIType,
		WebUIConfigurationType.Configurator })]
	public class DirectorySearchersController : ApiController
	{
		private readonly ExecutionContext executionContext;
		// Keeps the child lifetime scopes between requests; every add, lookup and removal passes
		// the current principal along with the id.
		private readonly ICrossRequestScopeStorage scopeStorage;

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySearchersController" /> class.
		/// </summary>
		/// <param name="scopeStorage">The scope storage.</param>
		/// <param name="executionContext">The execution context.</param>
		/// <exception cref="ArgumentNullException">
		/// Thrown when the scopeStorage is null.
		/// Or the executionContext is null.
		/// </exception>
		public DirectorySearchersController(ICrossRequestScopeStorage scopeStorage,
			ExecutionContext executionContext)
		{
			if (scopeStorage == null)
				throw new ArgumentNullException("scopeStorage");
			if (executionContext == null)
				throw new ArgumentNullException("executionContext");

			this.scopeStorage = scopeStorage;
			this.executionContext = executionContext;
		}

		/// <summary>
		/// Creates the user directory search.
		/// </summary>
		/// <param name="searchData">The search model.</param>
		/// <returns>
		/// Unique id of search.
		/// </returns>
		public Guid CreateSearch(CreateDirectorySearchModel searchData)
		{
			if (searchData == null)
				throw new ArgumentNullException("searchData");

			// The child scope starts from the root scope rather than the request scope, so it can
			// be kept after this request ends; its registrations come from
			// UserSearchServiceRegistrar.Register.
			var rootLifetimeScope = base.Configuration.DependencyResolver.GetRootLifetimeScope();
			var searchScopeRegistrar = new UserSearchServiceRegistrar(this);
			var child = rootLifetimeScope.BeginLifetimeScope(searchScopeRegistrar.Register);

			try
			{
				var dirObjectParamFactory = child.Resolve<CreateDirectoryObjectParametersFactory>();

				// A null scope from the client means searching everywhere.
				var scope = searchData.Scope ?? new EverywhereSearchScope();

				// When the client sends no Select data, null properties and thumbnail mode None
				// are passed to the factory.
				string[] propertiesToLoad = null;
				var thumbnailPhoto = FetchDirectoryObjectThumbnailMode.None;
				if (searchData.Select != null)
				{
					if (searchData.Select.Properties != null)
					{
						propertiesToLoad = searchData.Select.Properties.ToArray();
					}

					thumbnailPhoto = searchData.Select.ThumbnailPhoto;
				}

				var dirObjectParams = dirObjectParamFactory(propertiesToLoad, thumbnailPhoto);

				var searcher = child.Resolve<IDirectorySearcherFactory>()
					.CreateSearcher(scope, dirObjectParams, searchData.ObjectName, searchData.LdapFilter);

				searcher.SizeLimit = searchData.SizeLimit;
				searcher.PageSize = searchData.PageSize;

				var searchFactory = child.Resolve<Func<IDirectorySearcher, IUserDirectorySearch>>();

				// The holder is registered per lifetime scope, so GetNextPage resolves this same
				// instance from the stored child scope.
				child.Resolve<CrossRequestDataHolder<IUserDirectorySearch>>().Instance = searchFactory(searcher);
				// Any exception up to and including Add disposes the child scope below; after a
				// successful Add the storage owns it.
				return scopeStorage.Add(child, this.executionContext.Principal);
			}
			catch (Exception)
			{
				child.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Gets the directory search next page that is currently held on server in <see cref="scopeStorage"/>.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>
		/// Page of objects.
		/// </returns>
		[HttpGet]
		public async Task<DirectoryObject[]> GetNextPage(Guid id)
		{
			CrossRequestDataHolder<IUserDirectorySearch> holder;
			try
			{
				holder = scopeStorage.Get(id, this.executionContext.Principal)
					.Resolve<CrossRequestDataHolder<IUserDirectorySearch>>();
			}
			catch (CrossRequestScopeNotFoundException)
			{
				// A search scope that cannot be found is reported to the client as 404 Not Found.
				throw new WebApiException(Resources.Strings.ErrorNoSearchFound, HttpStatusCode.NotFound);
			}

			try
			{
				DirectoryObject[] nextPage;
				try
				{
					nextPage = await holder.Instance.GetNextPageAsync();
				}
				catch (Exception)
				{
					// Any failure ends the search and frees its scope before the exception
					// propagates. This includes SearchSizeLimitExceededException, which the outer
					// catch then turns into a null result.
					this.DeleteSearch(id);
					throw;
				}

				// A null page marks the end of results. The scope is removed, and the client gets
				// null, the same as when the size limit is exceeded.
				if (nextPage == null)
				{
					this.DeleteSearch(id);
				}

				return nextPage;
			}
			catch (SearchSizeLimitExceededException)
			{
				return null;
			}
		}

		/// <summary>
		/// Deletes the search.
		/// </summary>
		/// <param name="id">The identifier.</param>
		[HttpDelete]
		public void DeleteSearch(Guid id)
		{
			scopeStorage.Remove(id, this.executionContext.Principal);
		}

		private class UserSearchServiceRegistrar
		{
			private readonly DirectorySearchersController controller;

			/// <summary>
			/// Captures the controller so that Register, passed as a delegate to
			/// BeginLifetimeScope, can reach its execution context.
			/// </summary>
			public UserSearchServiceRegistrar(DirectorySearchersController controller)
			{
				this.controller = controller;
			}

			public void Register(Autofac.ContainerBuilder containerBuilder)
			{
				ServicesRegistrar.RegisterCrossRequestScopeServices(containerBuilder,
					this.controller.executionContext);

				containerBuilder.RegisterType<UserDirectorySearch>()
					.As<IUserDirectorySearch>();

				// One holder per child scope lets the search object set in CreateSearch survive
				// across requests that resolve it again.
				containerBuilder.RegisterType<CrossRequestDataHolder<IUserDirectorySearch>>()
					.InstancePerLifetimeScope();
			}
		}
	}
}
