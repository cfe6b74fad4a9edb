// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /directoryObjects (DirectoryObjects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DirectoryObjects
{
    public class DirectoryObjectsRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.DirectoryObjects.Item.DirectoryObjectItemRequestBuilder this[string position]
        {
            get
            {
                var urlTplParams = new Dictionary<string, object>(PathParameters);
                urlTplParams.Add("directoryObject%2Did", position);
                return new global::Microsoft.Graph.Beta.DirectoryObjects.Item.DirectoryObjectItemRequestBuilder(urlTplParams, RequestAdapter);
            }
        }

        public DirectoryObjectsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directoryObjects", pathParameters)
        {
        }

        public DirectoryObjectsRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directoryObjects", rawUrl)
        {
        }
    }
}
