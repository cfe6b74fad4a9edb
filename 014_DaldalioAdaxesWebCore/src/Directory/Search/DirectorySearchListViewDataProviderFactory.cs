using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    /// <summary>
    /// Implements a list view data provider factory, that generates data provider based on directory search.
    /// </summary>
    [ServiceRegistration(typeof(IListViewDataProviderFactory))]
    public class DirectorySearchListViewDataProviderFactory : ListViewDataProviderFactory
    {
        /// <summary>
        /// Builds a list view provider from a directory search, and returns null when the
        /// parameters are of another kind.
        /// </summary>
        private readonly IDirectorySearcherFactory directorySearcherFactory;
        private readonly Func<IListItems, PlainListViewDataProvider> plainDataProviderCreator;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectorySearchListViewDataProviderFactory"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">directorySearcherFactory
        /// or
        /// plainDataProviderCreator</exception>
        public DirectorySearchListViewDataProviderFactory(
            IDirectorySearcherFactory directorySearcherFactory,
            Func<IListItems, PlainListViewDataProvider> plainDataProviderCreator,
            CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory)
            : base(createDirectoryObjectParamsFactory)
        {
            if (directorySearcherFactory == null)
            {
                throw new ArgumentNullException("directorySearcherFactory");
            }

            if (plainDataProviderCreator == null)
            {
                throw new ArgumentNullException("plainDataProviderCreator");
            }

            this.directorySearcherFactory = directorySearcherFactory;
            this.plainDataProviderCreator = plainDataProviderCreator;
        }

        /// <summary>
        /// Creates a list view data provider based on provider parameters.
        /// </summary>
        /// <returns>List view data provider. Return null if the provider is not applicable for the specified parameters.</returns>
        /// <exception cref="ArgumentNullException">createInfo</exception>
        public override Task<IListViewDataProvider> CreateAsync(CreateListViewDataProviderInfo createInfo)
        {
            if (createInfo == null)
            {
                throw new ArgumentNullException("createInfo");
            }

            // A null result from this factory means another factory should handle these
            // parameters, so a type mismatch is not an error.
            var parameters = createInfo.ProviderParams as DirectorySearchListViewDataProviderParams;
            if (parameters == null)
            {
                return Task.FromResult((IListViewDataProvider)null);
            }

            var fetchInfo = BuildFetchInfo(createInfo);

            // A null scope means search everywhere, which matches the documented meaning of a null
            // Scope in the parameters.
            var scope = parameters.Scope ?? new Dto.EverywhereScopeDto();
            var createObjectParams = GetCreateDirectoryObjectParameters(fetchInfo);
            var searcher = this.directorySearcherFactory.CreateSearcher(
                scope,
                createObjectParams,
                parameters.ObjectName);

            // Only InitialItemLoadCount items are fetched up front, and the plain provider wraps
            // that result.
            return Task.FromResult((IListViewDataProvider)this.plainDataProviderCreator(
                searcher.Execute2(createInfo.InitialItemLoadCount)));
        }
    }
}
