// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /directory (DirectoryNamespace).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DirectoryNamespace
{
    public class DirectoryRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.DeletedItemsRequestBuilder DeletedItems => new global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.DeletedItemsRequestBuilder(PathParameters, RequestAdapter);

        public DirectoryRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directory", pathParameters)
        {
        }

        public DirectoryRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directory", rawUrl)
        {
        }
    }
}
