// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /directory/deletedItems (DirectoryNamespace.DeletedItems).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems
{
    public class DeletedItemsRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.GraphUser.GraphUserRequestBuilder GraphUser => new global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.GraphUser.GraphUserRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.GraphGroup.GraphGroupRequestBuilder GraphGroup => new global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.GraphGroup.GraphGroupRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.Item.DirectoryObjectItemRequestBuilder this[string position]
        {
            get
            {
                var urlTplParams = new Dictionary<string, object>(PathParameters);
                urlTplParams.Add("directoryObject%2Did", position);
                return new global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.Item.DirectoryObjectItemRequestBuilder(urlTplParams, RequestAdapter);
            }
        }

        /// <summary>
        /// This template lacks the query part that the library's list template has. Its URLs are
        /// unaffected, because this builder sends nothing itself and its children take only
        /// PathParameters.
        /// </summary>
        public DeletedItemsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directory/deletedItems", pathParameters)
        {
        }

        public DeletedItemsRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directory/deletedItems", rawUrl)
        {
        }
    }
}
