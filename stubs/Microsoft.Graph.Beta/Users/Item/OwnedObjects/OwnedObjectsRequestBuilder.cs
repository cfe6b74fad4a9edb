// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /users/{user%2Did}/ownedObjects (Users.Item.OwnedObjects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Users.Item.OwnedObjects
{
    public class OwnedObjectsRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.Users.Item.OwnedObjects.GraphGroup.GraphGroupRequestBuilder GraphGroup => new global::Microsoft.Graph.Beta.Users.Item.OwnedObjects.GraphGroup.GraphGroupRequestBuilder(PathParameters, RequestAdapter);

        public OwnedObjectsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}/ownedObjects", pathParameters)
        {
        }

        public OwnedObjectsRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}/ownedObjects", rawUrl)
        {
        }
    }
}
