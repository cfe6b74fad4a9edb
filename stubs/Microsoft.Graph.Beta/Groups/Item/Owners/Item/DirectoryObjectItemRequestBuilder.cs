// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /groups/{group%2Did}/owners/{directoryObject%2Did} (Groups.Item.Owners.Item).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Groups.Item.Owners.Item
{
    public class DirectoryObjectItemRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.Groups.Item.Owners.Item.Ref.RefRequestBuilder Ref => new global::Microsoft.Graph.Beta.Groups.Item.Owners.Item.Ref.RefRequestBuilder(PathParameters, RequestAdapter);

        public DirectoryObjectItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/groups/{group%2Did}/owners/{directoryObject%2Did}", pathParameters)
        {
        }

        public DirectoryObjectItemRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/groups/{group%2Did}/owners/{directoryObject%2Did}", rawUrl)
        {
        }
    }
}
