// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /directory/deletedItems/{directoryObject%2Did} (DirectoryNamespace.DeletedItems.Item).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.Item
{
    public class DirectoryObjectItemRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.Item.Restore.RestoreRequestBuilder Restore => new global::Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.Item.Restore.RestoreRequestBuilder(PathParameters, RequestAdapter);

        public DirectoryObjectItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directory/deletedItems/{directoryObject%2Did}{?%24expand,%24select}", pathParameters)
        {
        }

        public DirectoryObjectItemRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directory/deletedItems/{directoryObject%2Did}{?%24expand,%24select}", rawUrl)
        {
        }

        public async Task<global::Microsoft.Graph.Beta.Models.DirectoryObject> GetAsync(Action<RequestConfiguration<DirectoryObjectItemRequestBuilder.DirectoryObjectItemRequestBuilderGetQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            var requestInfo = ToGetRequestInformation(requestConfiguration);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.DirectoryObject>(requestInfo, global::Microsoft.Graph.Beta.Models.DirectoryObject.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<DirectoryObjectItemRequestBuilder.DirectoryObjectItemRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public class DirectoryObjectItemRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24expand")]
            public string[] Expand { get; set; }

            [QueryParameter("%24select")]
            public string[] Select { get; set; }
        }
    }
}
