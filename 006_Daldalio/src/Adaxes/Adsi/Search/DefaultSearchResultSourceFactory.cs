/*
 * Supplies the shared factory for search parameters that name no factory of their own. It checks
 * that a base object path is given unless the search targets the virtual root. It then builds
 * either a virtual-root source or a source created by a directory connector for the base path.
 */
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Directory.Connectors;

namespace Daldalio.Adaxes.Adsi.Search
{
    internal class DefaultSearchResultSourceFactory : SearchResultSourceFactoryBase
    {
        /// <summary>
        /// The instance of this class.
        /// </summary>
        private static readonly DefaultSearchResultSourceFactory instance = new DefaultSearchResultSourceFactory();

        public static DefaultSearchResultSourceFactory Instance
        {
            get
            {
                return instance;
            }
        }

        protected override void CheckSearchParameters(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                throw new System.ArgumentNullException("searchParameters");

            base.CheckSearchParameters(searchParameters);
            // A base object path may be null only for a virtual-root search, because the
            // non-pipelined source reads its server from that path.
            if (searchParameters.BaseObjectPath == null && !searchParameters.VirtualRoot)
                throw new System.ArgumentException(AdsiStrings.ErrorSearchBaseObjectNotSpecified, "searchParameters");
        }

        protected override ISearchResultSource CreateNonPipelinedSource(SearchParameters searchParameters, ClientContext clientContext)
        {
            if (searchParameters.VirtualRoot)
            {
                return new VirtualRootSearchResultSource(clientContext);
            }

            string serverName = searchParameters.BaseObjectPath.Server;
            // A preferred connector in the parameters overrides the lookup by the base object's
            // server name.
            IDirectoryConnector connector = searchParameters.PreferredConnector ?? DirectoryConnectorProvider.Instance.GetConnector(serverName);
            // The context passes the client, security masks and DNRecover setting through to the
            // connector's source.
            DirectoryConnectorOperationContext context = new DirectoryConnectorOperationContext();
            context.ClientContext = clientContext;
            context.SecurityInfo = searchParameters.SecurityMasks;
            context.DNRecover = searchParameters.DNRecover;
            
            return connector.CreateSearchResultSource(searchParameters.BaseObjectPath, context);
        }
    }
}
