/*
 * Creates an ObjectGuidSearchResultSource for non-pipelined searches. When VirtualRoot is set, the
 * base path is passed as null, so the source searches each base object it is given instead of the
 * parameters' base path.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Search
{
    internal class ObjectGuidSearchResultSourceFactory : SearchResultSourceFactoryBase
    {
        private readonly IList<object> objectGuids;
        private readonly bool searchInBackend;

        public ObjectGuidSearchResultSourceFactory(IList<object> objectGuids, bool searchInBackend)
        {
            this.objectGuids = objectGuids;
            this.searchInBackend = searchInBackend;
        }

        protected override ISearchResultSource CreateNonPipelinedSource(SearchParameters searchParameters, ClientContext clientContext)
        {
            var baseObjectPath = searchParameters.VirtualRoot ? null : searchParameters.BaseObjectPath;
            return new ObjectGuidSearchResultSource(objectGuids, searchInBackend, baseObjectPath, clientContext);
        }
    }
}
