/*
 * Turns a create-data-source request that carries directory search parameters into a plain list
 * data provider. GetCreateProviderParams, overriding the generic base factory, builds fetch info
 * from the requested columns and derives directory object parameters from it. It then asks the
 * injected searcher factory for a searcher over the given scope and object name, runs it, and
 * wraps the returned items in the provider's create params.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
    [ServiceRegistration(typeof(IListViewDataProviderFactory))]
    public class DirectorySearchDataProviderFactory : ListViewDataProviderFactory<PlainListViewDataProviderCreateParams, PlainListViewDataProvider>
    {
        private readonly IDirectorySearcherFactory directorySearcherFactory;

        public DirectorySearchDataProviderFactory(
            IDirectorySearcherFactory directorySearcherFactory,
            ListViewDataProviderFactoryContext context) : base(context)
        {
            this.directorySearcherFactory = directorySearcherFactory;
        }

        protected override Task<PlainListViewDataProviderCreateParams> GetCreateProviderParams(
            CreateDataSourceRequest request,
            IListViewColumnAdapterProvider columnProvider)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            ExceptionHelper.ThrowIfNull(columnProvider, nameof(columnProvider));

            // Requests whose provider parameters are of any other type get a completed task with
            // null params instead of an exception.
            if (!(request.DataProvider is DirectorySearchDataProviderParamsDto dpParams))
            {
                return Task.FromResult<PlainListViewDataProviderCreateParams>(null);
            }

            var fetchInfo = BuildFetchInfo(request, columnProvider);

            // A missing scope falls back to searching everywhere.
            var scope = dpParams.Scope ?? new EverywhereScopeDto();
            var objectParameters = GetCreateDirectoryObjectParameters(fetchInfo);
            var searcher = directorySearcherFactory.CreateSearcher(
                scope, objectParameters, dpParams.ObjectName, null, Directory.Search.Scopes.CreateSearcherOptions.None);
            // The argument passed to Execute2 is -1 when the request asks for a total count and 30
            // otherwise.
            var items = searcher.Execute2(request.TotalCountRequired ? -1 : 30);
            return Task.FromResult<PlainListViewDataProviderCreateParams>(new PlainListViewDataProviderCreateParams(items));
        }
    }
}
